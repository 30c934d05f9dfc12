/*
 * Holds a level scene made of three display layers (background, grid and foreground) plus its
 * scenario content: foreword and afterword briefings, foreword and afterword comics, named
 * dialogs, scripts and an optional property list. save builds a JsonSerializer through serialize
 * and writes its text to a file. load, loadFromFile and loadFromDirectFile record the path and
 * pass a parsed serializer to unSerialize, and _unSerializeImpl reads the same layout back. All
 * scenario items share one "scenarios" array, and loading tells them apart by their "name" and
 * "type" fields, not by position. The three layer fields are used without null checks, so a
 * subclass must assign them before any save, load or add*Element call.
 */
using System;
using System.Collections.Generic;
using App.Collections;
using AppGlobals;
using EditorFactories;
using ni.game.briefings;
using ni.manuscript;
using ni.serialization;
using ni.ui;
using ni.utils.calc;
using ni.utils.debug;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
    public abstract class SceneBaseObject : BaseObject, ILevelObject
    {
        protected DisplayObject myBackground;
        protected DisplayObject myGridground;
        protected DisplayObject myForeground;

        /// <summary>
        /// Dialogs are keyed by their scenario "name". A later entry with the same name replaces an
        /// earlier one, and serialize writes them in the dictionary's enumeration order.
        /// </summary>
        protected Dictionary<string, Dialog> myDialogs = new Dictionary<string, Dialog>();

        protected Briefing myBriefing;
        protected Briefing myAfterword;

        protected Comics myForewordComics;
        protected Comics myAfterwordComics;

        /// <summary>
        /// Created lazily. Each of the three property accessors creates an empty list on first use,
        /// and serialize writes a "properties" object whenever this is non-null, even when the list
        /// is empty.
        /// </summary>
        private VariablesList myPropertyValues;

        /// <summary>
        /// Kept in the order added, and serialized in that order after all dialogs.
        /// </summary>
        protected List<Manuscript> myScripts = new List<Manuscript>();

        /// <summary>
        /// Set by the loadFrom* methods before parsing, so it already holds the new path if parsing
        /// then throws. save does not change it.
        /// </summary>
        private Str myPath;

        protected SceneBaseObject()
        {
        }

        public DisplayObject getBackgroundLayer()
        {
            return myBackground;
        }

        public DisplayObject getGridLayer()
        {
            return myGridground;
        }

        public DisplayObject getForegroundLayer()
        {
            return myForeground;
        }

        public Briefing getForeword()
        {
            return myBriefing;
        }

        public void setForeword(Briefing foreword)
        {
            myBriefing = foreword;
        }

        public Briefing getAfterword()
        {
            return myAfterword;
        }

        public void setAfterword(Briefing afterword)
        {
            myAfterword = afterword;
        }

        /// <summary>
        /// Returns null for an unknown name. A null name throws from the dictionary lookup.
        /// </summary>
        public Dialog getDialog(string name)
        {
            if (myDialogs.ContainsKey(name))
            {
                return myDialogs[name];
            }

            return null;
        }

        /// <summary>
        /// The last one wins: a duplicate name overwrites the stored dialog instead of throwing the
        /// way Dictionary.Add would.
        /// </summary>
        private void addDialog(string dialogName, Dialog dialog)
        {
            if (!myDialogs.ContainsKey(dialogName))
            {
                myDialogs.Add(dialogName, dialog);
            }
            else
            {
                myDialogs[dialogName] = dialog;
            }
        }

        public Comics getAfterwordComics()
        {
            return myAfterwordComics;
        }

        public void setAfterwordComics(Comics afterword)
        {
            myAfterwordComics = afterword;
        }

        public Comics getForewordComics()
        {
            return myForewordComics;
        }

        public void setForewordComics(Comics foreword)
        {
            myForewordComics = foreword;
        }

        public void addScript(Manuscript script)
        {
            myScripts.Add(script);
        }

        /// <summary>
        /// The whole JSON tree is built in memory before the file writer is created, so if
        /// serialize throws, the file writer is never created.
        /// </summary>
        public void save(string path)
        {
            JsonSerializer serializer = new JsonSerializer();
            serialize(serializer);

            TextFileWriter file = new TextFileWriter(path);
            file.write(serializer.serialize());
        }

        public virtual void load(string path)
        {
            loadFromFile(Str.create(path));
        }

        public void loadFromFile(Str path)
        {
            myPath = path;

            JsonSerializer serializer = JsonSerializer.createFromTextFile(path, true);
            unSerialize(serializer);
        }

        /// <summary>
        /// Same flow as loadFromFile, but the serializer comes from JsonSerializer.create with the
        /// Str's string and a false flag, not from createFromTextFile.
        /// </summary>
        public void loadFromDirectFile(Str path)
        {
            myPath = path;

            JsonSerializer serializer = JsonSerializer.create(path.String, false);
            unSerialize(serializer);
        }

        public Str getPath()
        {
            return myPath;
        }

        public virtual void prepareForEditor(int xSize, int ySize)
        {
        }

        /// <summary>
        /// Creates a sprite, parents it under the background layer and only then sets its position
        /// to zero, so the position is applied once it has its parent.
        /// </summary>
        public void addBackgroundElement()
        {
            SpriteObject spriteObject = createObject<SpriteObject>();
            myBackground.addChild(spriteObject);
            spriteObject.TransformDataComponent.SetPosition(Vector3.zero);
        }

        /// <summary>
        /// Same as addBackgroundElement, but the sprite goes under the grid layer.
        /// </summary>
        public void addGridgroundElement()
        {
            SpriteObject spriteObject = createObject<SpriteObject>();
            myGridground.addChild(spriteObject);
            spriteObject.TransformDataComponent.SetPosition(Vector3.zero);
        }

        /// <summary>
        /// Same as addBackgroundElement, but the sprite goes under the foreground layer.
        /// </summary>
        public void addForegroundElement()
        {
            SpriteObject spriteObject = createObject<SpriteObject>();
            myForeground.addChild(spriteObject);
            spriteObject.TransformDataComponent.SetPosition(Vector3.zero);
        }

        /// <summary>
        /// Children get the event first. The base implementation sees it only when no child reports
        /// it handled.
        /// </summary>
        public override bool dispatchEvent(WindowEvent _event)
        {
            if (dispatchEventInChildren(_event))
                return true;

            return base.dispatchEvent(_event);
        }

        /// <summary>
        /// Layout: an optional "properties" object, then "background", "gridground" and
        /// "foreground", then a "scenarios" array. The array is written only when at least one
        /// scenario item exists, so a scene with none has no such key.
        /// </summary>
        public override void serialize(JsonSerializer serializer)
        {
            if (myPropertyValues != null)
            {
                JsonSerializer info = serializer.addObject("properties");
                myPropertyValues.serialize(info);
            }

            JsonSerializer bs = serializer.addObject("background");
            myBackground.serialize(bs);

            JsonSerializer gs = serializer.addObject("gridground");
            myGridground.serialize(gs);

            JsonSerializer fs = serializer.addObject("foreground");
            myForeground.serialize(fs);

            if (myBriefing != null || myAfterword != null || myForewordComics != null || myAfterwordComics != null ||
                myDialogs.Count > 0 || myScripts.Count > 0)
            {
                // Items are written in a fixed order: foreword, afterword, foreword comics,
                // afterword comics, every dialog, then every script. Loading does not depend on
                // this order.
                JsonSerializer.Array ss = serializer.addArray("scenarios", null);

                if (myBriefing != null)
                {
                    JsonSerializer js = ss.addItem();
                    myBriefing.serialize(js);
                }

                if (myAfterword != null)
                {
                    JsonSerializer js = ss.addItem();
                    myAfterword.serialize(js);
                }

                if (myForewordComics != null)
                {
                    JsonSerializer js = ss.addItem();
                    myForewordComics.serialize(js);
                }

                if (myAfterwordComics != null)
                {
                    JsonSerializer js = ss.addItem();
                    myAfterwordComics.serialize(js);
                }

                // The dictionary key itself is not written, so loading recovers each dialog's key
                // from the item's own "name" field.
                var keys = new string[myDialogs.Keys.Count];
                myDialogs.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                {
                    JsonSerializer js = ss.addItem();
                    myDialogs[keys[i]].serialize(js);
                }

                for (int i = 0; i < myScripts.Count; i++)
                {
                    Manuscript script = myScripts[i];
                    JsonSerializer js = ss.addItem();
                    script.serialize(js);
                }
            }
        }

        /// <summary>
        /// Reads scenarios first, then properties, then the three layers. onCreated is called last,
        /// when requested, so it sees a fully loaded scene. Fields for items missing from the data
        /// keep their previous values. Loading into an already loaded object appends scripts and
        /// merges dialogs by name.
        /// </summary>
        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            JsonSerializer.Array ss = serializer.getArray("scenarios");

            if (ss != null)
            {
                for (int i = 0; i < ss.size(); i++)
                {
                    JsonSerializer js = ss.getItem(i);

                    string name = js.getString("name", string.Empty);
                    string type = js.getString("type", string.Empty);

                    // Items are classified by name first. "foreword" and "afterword" become
                    // briefings. Anything named forewordDialog or afterwordDialog, or typed
                    // "dialog", becomes a dialog. The two comics names fill the comics slots, and
                    // every other item falls through to the script branch.
                    if (name == "foreword")
                    {
                        myBriefing = new Briefing(null);
                        myBriefing.unSerialize(js);
                    }
                    else if (name == "afterword")
                    {
                        myAfterword = new Briefing(null);
                        myAfterword.unSerialize(js);
                    }
                    else
                    if (name == "forewordDialog" ||
                        name == "afterwordDialog" ||
                        type == "dialog")
                    {
                        Dialog dialog = new Dialog(null);
                        dialog.unSerialize(js);
                        addDialog(name, dialog);
                    } else if (name == "forewordComics")
                    {
                        myForewordComics = new Comics();
                        myForewordComics.unSerialize(js);
                    }
                    else
                    if (name == "afterwordComics")
                    {
                        myAfterwordComics = new Comics();
                        myAfterwordComics.unSerialize(js);
                    }
                    else 
                    if (GameSettings.DebugMode() &&
                        !DebugConfig.getBool("ShowComicsAndDialogs", true) &&
                        !Globals.IsPaused() &&
                        name.StartsWith("dialog_")
                        )
                    {

                    }
                    else
                    {
                        // Fallback: ManuscriptEngine parses the item as a script and it is
                        // appended to the list.
                        Manuscript script = ManuscriptEngine.loadScript(js);
                        myScripts.Add(script);
                    }
                }
            }

            JsonSerializer propertiesInfo = serializer.getObject("properties");
            if (propertiesInfo != null)
            {
                myPropertyValues = new VariablesList();
                myPropertyValues.unSerialize(propertiesInfo);
            }

            // The layer fields must already exist, since unSerialize is called on them directly.
            myBackground.unSerialize(serializer.getObject("background"));
            myGridground.unSerialize(serializer.getObject("gridground"));
            myForeground.unSerialize(serializer.getObject("foreground"));

            if (callOnCreate)
            {
                onCreated();
            }
        }

        /// <summary>
        /// Creates the list on first use, then adds a Variable pairing the key and value.
        /// </summary>
        public void setPropertyValue(Str key, IComparable value)
        {
            if (myPropertyValues == null)
            {
                myPropertyValues = new VariablesList();
            }

            myPropertyValues.addVariable(new Variable(key, value));
        }

        /// <summary>
        /// Even a plain read on a scene without properties allocates an empty list before the
        /// lookup.
        /// </summary>
        public object getPropertyValue(Str key)
        {
            if (myPropertyValues == null)
            {
                myPropertyValues = new VariablesList();
            }

            return myPropertyValues.getVariableValue(key);
        }

        /// <summary>
        /// Because of the lazy creation, a scene with no stored properties still returns the
        /// contents of an empty list instead of failing on a missing one.
        /// </summary>
        public List<Variable> getProperties()
        {
            if (myPropertyValues == null)
            {
                myPropertyValues = new VariablesList();
            }

            return myPropertyValues.getVariablesList();
        }
    }
}
