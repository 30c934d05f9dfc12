/*
 * Holds cursor textures loaded by name and switches the system cursor between them by list index
 * or by name, using cursorHotspot; index -1 means the default cursor.
 */
using AppGlobals;
using ni.utils.str;
using System.Collections.Generic;
using UnityEngine;

namespace ni.ui.cursor
{
    public class CursorManager
    {
        public Vector2 cursorHotspot = Vector2.zero;
        private Dictionary<string, Texture2D> myCursorTextures = new Dictionary<string, Texture2D>();
        private List<Texture2D> myTextures = new List<Texture2D>();
        private int myCurrentCursorIndex = -1;

        public CursorManager()
        {
        }

        public void resetCursor()
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            myCurrentCursorIndex = -1;
        }

        public void setCursor(int index)
        {
            // Indices follow load order; an index outside the list throws.
            Cursor.SetCursor(myTextures[index], cursorHotspot, CursorMode.Auto);
            myCurrentCursorIndex = index;
        }

        public void setCursor(string name)
        {
            // Unknown names are ignored and the current index is left unchanged.
            if (myCursorTextures.ContainsKey(name))
            {
                Texture2D texture = myCursorTextures[name];
                Cursor.SetCursor(texture, cursorHotspot, CursorMode.Auto);
                myCurrentCursorIndex = myTextures.IndexOf(texture);
            }
        }

        public int getCurrentCursorIndex()
        {
            return myCurrentCursorIndex;
        }

        public void readCursorTextures(List<string> cursorNames)
        {
            for (int i = 0; i < cursorNames.Count; i++)
            {
                Texture2D texture = Globals.Scene.TryGetAsset<Texture2D>(Str.create("Textures/ui/cursors/" + cursorNames[i])).Asset();
                // A duplicate name makes Dictionary.Add throw after the earlier names have been
                // loaded, before the texture reaches myTextures.
                myCursorTextures.Add(cursorNames[i], texture);
                myTextures.Add(texture);
            }
        }
    }
}
