/*
 * Fills a model from the game's JSON configuration. unSerialize reads a resources array into a map
 * keyed by each resource's name and, for each entry of gameObjectsDescriptors, loads another JSON
 * file from the descriptors folder. Each such file feeds roles into the global descriptor
 * registry, craft entries into the craft registry, and calcvars into main logic as float
 * variables. The model also records which file each role descriptor came from, and getResource and
 * getGameObjectDescriptorFileName answer lookups from these maps.
 */
using ni.serialization;
using ni.utils.str;
using ni.game.logic;
using System;
using ni.game.gameresources;
using App.Collections;
using AppGlobals;

namespace ni.core
{
    public class DataModel : ISerializable
    {
        /// <summary>
        /// Files are loaded relative to descriptorsPath, but the map records descriptorsFullPath
        /// plus the file name. For example, units.json loads from Config/descriptors/units.json and
        /// is recorded as Resources/Common/Config/descriptors/units.json.
        /// </summary>
        private static string descriptorsPath = "Config/descriptors/";
        private static string descriptorsFullPath = "Resources/Common/Config/descriptors/";

        private HashMap<Str, GameResource> myResourcesMap = new HashMap<Str, GameResource>();
        private HashMap<GameObjectDescriptor, string> myGameObjectDescriptorFileMap = new HashMap<GameObjectDescriptor, string>();

        public DataModel()
        {
        }

        public GameResource getResource(Str name)
        {
            return myResourcesMap.GetValue(name);
        }

        public virtual void serialize(JsonSerializer serializer)
        {
         
        }

        /// <summary>
        /// A missing resources or gameObjectsDescriptors array is skipped, so an empty
        /// configuration leaves both maps empty.
        /// </summary>
        public virtual void unSerialize(JsonSerializer serializer)
        {
            JsonSerializer.Array resources = serializer.getArray("resources");

            if (resources != null)
            {
                for (int i = 0; i < resources.size(); i++)
                {
                    JsonSerializer item = resources.getItem(i);

                    GameResource resource = new GameResource();
                    resource.unSerialize(item);

                    myResourcesMap.Put(resource.getName(), resource);
                }
            }

            JsonSerializer.Array descriptors = serializer.getArray("gameObjectsDescriptors");

            if (descriptors != null)
            {
                for (int i = 0; i < descriptors.size(); i++)
                {
                    JsonSerializer item = descriptors.getItem(i);

                    // An entry without a file key yields an empty string, which
                    // loadGameObjectsDescriptor ignores.
                    loadGameObjectsDescriptor(item.getString("file", string.Empty));
                }
            }
        }

        /// <summary>
        /// Returns quietly when the name is empty or the text file gives no serializer. The roles,
        /// craft and calcvars arrays are each optional.
        /// </summary>
        private void loadGameObjectsDescriptor(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return;
            }

            JsonSerializer serializer = JsonSerializer.createFromTextFile(Str.create(descriptorsPath + file));

            if (serializer == null)
            {
                return;
            }

            JsonSerializer.Array roleDescriptors = serializer.getArray("roles");

            if (roleDescriptors != null)
            {
                for (int i = 0; i < roleDescriptors.size(); i++)
                {
                    JsonSerializer item = roleDescriptors.getItem(i);

                    GameObjectDescriptor descriptor = new GameObjectDescriptor();
                    descriptor.unSerialize(item);
                    
                    Globals.Descriptors.registerDescriptor(descriptor);

                    myGameObjectDescriptorFileMap.SetValue(descriptor, descriptorsFullPath + file);
                }
            }

            JsonSerializer.Array craftDescriptors = serializer.getArray("craft");

            if (craftDescriptors != null)
            {
                for (int i = 0; i < craftDescriptors.size(); i++)
                {
                    JsonSerializer item = craftDescriptors.getItem(i);

                    Globals.Descriptors.registerCraftDescriptor(item);
                }
            }

            JsonSerializer.Array calcvars = serializer.getArray("calcvars");

            if (calcvars != null)
            {
                for (int i = 0; i < calcvars.size(); i++)
                {
                    JsonSerializer item = calcvars.getItem(i);

                    // Each calc variable is added with the clearAfterLevelLoading tag and its
                    // float value.
                    Globals.MainLogic.addVariableFloat(item.getStr("name"), Str.create("clearAfterLevelLoading"), item.getFloat("value"));
                }
            }
        }

        /// <summary>
        /// Unknown descriptors give an empty string rather than null.
        /// </summary>
        public string getGameObjectDescriptorFileName(GameObjectDescriptor descriptor)
        {
            if (myGameObjectDescriptorFileMap.ContainsKey(descriptor))
            {
                return myGameObjectDescriptorFileMap.GetValue(descriptor);
            }

            return string.Empty;
        }
    }
}
