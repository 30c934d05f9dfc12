/*
 * Holds a chosen string for a named list from Globals, and falls back to that list's first entry
 * when nothing is chosen.
 */
using System;
using System.Collections.Generic;
using AppGlobals;

namespace App.Collections
{
    [Serializable]
    public class EnumDropDownList
    {
        private readonly string myEnumName;
        private string myValue;

        public EnumDropDownList(string enumName)
        {
            myEnumName = enumName;
        }

        public string Value
        {
            get
            {
                // Until a value is set, the list's first entry is returned, or null if the list is
                // empty. The fallback is not stored, so it is looked up again on every read.
                if (myValue == null)
                {
                    List<string> entries = Globals.GetStringList(myEnumName);
                    if (entries.Count > 0)
                    {
                        return entries[0];
                    }
                }
                return myValue;
            }
            set { myValue = value; }
        }
    }
}
