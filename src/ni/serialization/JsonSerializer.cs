/*
 * Wraps a JSONObject so that data can be written with typed add methods and read back with typed
 * getters that fall back to defaults. Serializers returned by addObject, getObject and the nested
 * Array wrap nodes inside the same tree, so writes through them appear in the parent's output.
 * Static factories build a serializer from a file path, raw text, or a Resources text asset. The
 * "out" getter variants return whether the key was present.
 */
using System;
using System.Collections.Generic;
using EditorFactories;
using ni.utils.json;
using ni.utils.math;
using UnityEngine;
using Str = ni.utils.str.Str;
namespace ni.serialization
{
    public class JsonSerializer : ISerializer
    {
        /// <summary>
        /// The wrapped root. It is replaced wholesale by unSerialize; child serializers made
        /// earlier keep pointing at the old tree.
        /// </summary>
        private JSONObject myObject;
        
        /// <summary>
        /// Default parent folder used by the single-path createFromTextFile overload.
        /// </summary>
        private static readonly Str str_Common = Str.create("Common");

        public JsonSerializer(JSONObject jsonObject)
        {
            myObject = jsonObject;
        }

        public JsonSerializer()
        {
            myObject = new JSONObject();
        }

        public bool containsKey(String key)
        {
            return myObject.containsKey(key);
        }

        public void add(String key, Str value)
        {
            // Null is rejected with the offending key in the message rather than stored as an
            // empty string.
            if (value == null)
            {
                throw new ModuleConfigException("Value must be not null, key == " + key);
            }
            myObject.Add(key, new JSONString(value.String));
        }

        public void add(String key, String value)
        {
            if (value == null)
            {
                throw new ModuleConfigException("Value must be not null, key == " + key);
            }
            myObject.Add(key, new JSONString(value));
        }

        /// <summary>
        /// Non-float values whose text parses as a long are stored as longs; everything else is
        /// converted to float with the invariant culture. For example, int 42 gives "42", which is
        /// stored as long 42, whereas 3f is excluded up front and stays a float even though "3"
        /// would parse. A null value throws on GetType.
        /// </summary>
        public void add(String key, IComparable value)
        {
            long longValue = 0;
            if (value.GetType() != typeof(float) && NIMathUtils.TryParse(value.ToString(), out longValue))
                add(key, longValue);
            else
                add(key, Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Inserts an empty child object and returns a serializer over it; filling that serializer
        /// fills this tree.
        /// </summary>
        public JsonSerializer addObject(String key)
        {
            
            var jsonObject = new JSONObject();
            myObject.Add(key, jsonObject);
            return new JsonSerializer(jsonObject);
        }

        /// <summary>
        /// Attaches the other serializer's node itself and returns the same instance, so later
        /// writes through it still appear here.
        /// </summary>
        public JsonSerializer addObject(String key, JsonSerializer objSerializer)
        {
            myObject.Add(key, objSerializer.myObject);
            return objSerializer;
        }

        public void add(String key, float value)
        {
            myObject.Add(key, new JSONNumber(value));
        }

        /// <summary>
        /// Ints are stored as JSONLong, the same node type as longs.
        /// </summary>
        public void add(String key, int value)
        {
            myObject.Add(key, new JSONLong(value));
        }

        public void add(String key, long value)
        {
            myObject.Add(key, new JSONLong(value));
        }

        public void add(String key, Boolean value)
        {
            myObject.Add(key, new JSONBool(value));
        }

        public void remove(String key)
        {
            myObject.Remove(key);
        }

        public String getNodeKey(int index)
        {
            return myObject.getKey(index);
        }

        public String getNode(int index)
        {
            return (String)myObject[index];
        }

        /// <summary>
        /// Walks indices until the indexer yields null, so the list ends at the first null entry.
        /// </summary>
        public List<JSONNode> getNodes()
        {
            var returnList = new List<JSONNode>();
            int i = 0;
            while (true)
            {
                var value = myObject[i];
                if (value == null)
                    break;

                returnList.Add(value);
                i++;
            }
            return returnList;

        }

        /// <summary>
        /// Same walk as getNodes, stopping at the first null key.
        /// </summary>
        public List<string> getKeys()
        {
            var returnList = new List<string>();
            int i = 0;
            while (true)
            {
                string key = myObject.getKey(i);
                if (key == null)
                    break;

                returnList.Add(key);
                i++;
            }
            return returnList;
        }

        /// <summary>
        /// Chooses the numeric type by whether the text contains a dot. "12" returns long 12 and
        /// "1.5" returns float 1.5; text that fails the chosen parse reaches the exception.
        /// </summary>
        public object getValue(String key)
        {
            String valueStr = (String)myObject.getValue(key);

            if (valueStr.IndexOf(".") == -1)
            {
                long longValue = 0;
                if (NIMathUtils.TryParse(valueStr, out longValue))
                    return longValue;

            }
            else
            {
                float floatValue = 0;
                if (NIMathUtils.TryParse(valueStr, out floatValue)) 
                    return floatValue;
            }
   

            throw new NotImplementedException("ask Morgan how to implement");
        }

        /// <summary>
        /// A missing key returns the default; otherwise the result comes from the node's conversion
        /// to float.
        /// </summary>
        public float getFloat(String key, float defaultValue = 0)
        {
            JSONNode strValue = myObject.getValue(key);
            if (strValue == null)
            {
                return defaultValue;
            }
            return strValue;
        }

        /// <summary>
        /// Returns false and assigns the default when the key is missing.
        /// </summary>
        public bool _getFloat(String key, out float value, float defaultValue = 0)
        {
            JSONNode strValue = myObject.getValue(key);
            if (strValue == null)
            {
                value = defaultValue;
                return false;
            }
            value = strValue;
            return true;
        }

        /// <summary>
        /// Both the stored value and the default are passed through two-digit rounding.
        /// </summary>
        public float getFloatRounded2(String key, float defaultValue = 0)
        {
            JSONNode strValue = myObject.getValue(key);
            if (strValue == null)
            {
                return NIMathUtils.roundXdigits(defaultValue, 2);
            }
            return NIMathUtils.roundXdigits(strValue, 2);
        }

        public bool _getFloatRounded2(String key, out float value, float defaultValue = 0)
        {
            JSONNode strValue = myObject.getValue(key);
            if (strValue == null)
            {
                value = NIMathUtils.roundXdigits(defaultValue, 2);
                return false;
            }
            value = NIMathUtils.roundXdigits(strValue, 2);
            return true;
        }

        public int getInt(String key, int defaultValue = 0)
        {
            JSONNode strValue = myObject.getValue(key);
            if (strValue == null)
            {
                return defaultValue;
            }
            return strValue;
        }

        /// <summary>
        /// Returns false and assigns the default when the key is missing; on success the node is
        /// converted to int.
        /// </summary>
        public bool getInt(String key, out int value, int defaultValue = 0)
        {
            JSONNode strValue = myObject.getValue(key);
            if (strValue == null)
            {
                value = defaultValue;
                return false;
            }
            else
            {
                value = strValue;
                return true;
            }
        }

        public long getLong(String key, long defaultValue = 0)
        {
            JSONNode strValue = myObject.getValue(key);
            if (strValue == null)
            {
                return defaultValue;
            }
            return strValue;
        }

        public bool getLong(String key, out long value, long defaultValue = 0)
        {
            JSONNode strValue = myObject.getValue(key);
            if (strValue == null)
            {
                value = defaultValue;
                return false;
            }
            else
            {
                value = strValue;
                return true;
            }
        }

        public Boolean getBool(String key, Boolean defaultValue = false)
        {
            JSONNode strValue = myObject.getValue(key);
            if (strValue == null)
            {
                return defaultValue;
            }
            return strValue;
        }

        public Boolean getBool(String key, out Boolean value, Boolean defaultValue = false)
        {
            JSONNode strValue = myObject.getValue(key);
            if (strValue == null)
            {
                value = defaultValue;
                return false;
            }
            else
            {
                value = strValue;
                return true;
            }
        }

        public JSONNode getJSONNode(String key)
        {
            return myObject.getValue(key);
        }

        /// <summary>
        /// Returns null when the key is missing; a value that is not an object fails the cast.
        /// </summary>
        public JsonSerializer getObject(String key)
        {
            JSONNode jsonValue = myObject.getValue(key);
            if (jsonValue == null)
            {
                return null;
            }

            return new JsonSerializer((JSONObject)jsonValue);
        }

        /// <summary>
        /// Presence is judged by getValue returning non-null, whereas containsKey defers to
        /// JSONObject.containsKey.
        /// </summary>
        public bool hasKey(String key)
        {
            return myObject.getValue(key) != null;
        }

        /// <summary>
        /// A missing key yields Str.Empty instead of null.
        /// </summary>
        public Str getStr(String key)
        {
            JSONNode value = myObject.getValue(key);
            if (value == null)
            {
                return Str.Empty;
            }

            return Str.create((String)value);
        }

        public Str getStr(String key, Str defaultValue)
        {
            JSONNode value = myObject.getValue(key);
            if (value == null)
            {
                return defaultValue;
            }

            return Str.create((String)value);
        }

        public bool getStr(String key, out Str value, Str defaultValue)
        {
            JSONNode strValue = myObject.getValue(key);
            if (strValue == null)
            {
                value = defaultValue;
                return false;
            }
            else
            {
                value = Str.create((String)strValue);
                return true;
            }
        }

        public String getString(String key, String defaultValue = "")
        {
            var value = myObject.getValue(key);
            if (value == null)
            {
                return defaultValue;
            }

            return (String)value;
        }

        /// <summary>
        /// Returns false and assigns the default when the key is missing; the default itself
        /// defaults to the empty string.
        /// </summary>
        public bool getString(String key, out String value, String defaultValue = "")
        {
             var strValue = myObject.getValue(key);
            if (strValue == null)
            {
                value = defaultValue;
                return false;
            }
            else
            {
                value = strValue;
                return true;
            }
        }

        /// <summary>
        /// Attaches the given array, or a new empty one, and returns a wrapper around that same
        /// instance for appending items.
        /// </summary>
        public Array addArray(String key, JSONArray array = null)
        {
            if (array == null)
                array = new JSONArray();
            myObject.Add(key, array);
            return new Array(array);
        }

        /// <summary>
        /// Uses an "as" cast, so a value that is not an array returns null, as a missing key does.
        /// </summary>
        public Array getArray(String key)
        {
            JSONArray jsonArray = myObject.getValue(key) as JSONArray;
            if (jsonArray == null)
            {
                return null;
            }

            return new Array(jsonArray);
        }

        /// <summary>
        /// Pretty-prints with four-space indentation; serializeWithoutIndent uses the parameterless
        /// ToString.
        /// </summary>
        public String serialize()
        {

            return myObject.ToString("    ");
        }

        public String serializeWithIndent(string indent)
        {

            return myObject.ToString(indent);
        }

        public String serializeWithoutIndent()
        {
 
            return myObject.ToString();
        }

        /// <summary>
        /// Replaces the root; parsed text whose top level is not an object fails the cast.
        /// </summary>
        public void unSerialize(String text)
        {
            myObject = (JSONObject)JSON.Parse(text);
        }

        /// <summary>
        /// Checks only that a root exists, not its contents.
        /// </summary>
        public bool validate()
        {
            return myObject != null;
        }

        /// <summary>
        /// Uses the throwing form of create and returns the same object it was given, already
        /// filled.
        /// </summary>
        public static TSerializable unSerialize<TSerializable>(String filePath, TSerializable obj)
            where TSerializable : ISerializable
        {
            JsonSerializer serializer = JsonSerializer.create(filePath);
            obj.unSerialize(serializer);
            return obj;
        }

        /// <summary>
        /// When the file is missing, safe returns null instead of throwing FileNotFoundException.
        /// </summary>
        public static JsonSerializer create(String filePath, bool safe = false)
        {
            TextFileWriter file = new TextFileWriter(filePath);
            if (!file.exists())
            {
                if (safe)
                    return null;
                throw new System.IO.FileNotFoundException("Cannot find file: " + filePath);
            }
            var text = file.read();
            var serializer = new JsonSerializer();
            serializer.unSerialize(text);
            return serializer;
        }

        /// <summary>
        /// Unserialize using a text file
        /// </summary>
        public static TSerializable unSerializeAsText<TSerializable>(String filePath, TSerializable obj)
           where TSerializable : ISerializable
        {
            JsonSerializer serializer = JsonSerializer.createFromTextFile(Str.create(filePath));
            obj.unSerialize(serializer);
            return obj;
        }

        public static JsonSerializer createFromText(String text)
        {
            var serializer = new JsonSerializer();
            serializer.unSerialize(text);
            return serializer;
        }
        /// <summary>
        /// Search in Assets/Reseources/Common folder
        /// </summary>
        public static JsonSerializer createFromTextFile(Str resPath, bool mustExist = true)
        {
            return createFromTextFile(JsonSerializer.str_Common, resPath, mustExist);
        }

        public static JsonSerializer createFromTextFile(Str parentPath, Str resPath, bool mustExist = true)
        {
            return createFromTextFile(parentPath.String, resPath.String, mustExist);
        }

        /// <summary>
        /// First tries the file on disk, then Resources.Load without the extension. For example,
        /// parent "Common" and res "lvl/a" try "Assets/Resources/Common/lvl/a.txt", then
        /// "Common/lvl/a". A null parent uses res alone. When both lookups miss, the method returns
        /// null if mustExist is false and throws otherwise.
        /// </summary>
        public static JsonSerializer createFromTextFile(string parentPath,string resPath, bool mustExist = true)
        {
            var pathAndFileName = parentPath == null ? resPath : parentPath + "/" + resPath;

            JsonSerializer serializer = null;
            if((serializer = JsonSerializer.create("Assets/Resources/" + pathAndFileName + ".txt", true)) != null)
            {
               return serializer;
            }
            TextAsset textAsset = Resources.Load<TextAsset>(pathAndFileName);
            if (textAsset == null)
            {
                if (mustExist)
                    throw new System.IO.FileNotFoundException("Cannot find file: " + pathAndFileName);
                return null;
            }
            return createFromText(textAsset.text);
        }

        /// <summary>
        /// Wraps a JSONArray; getItem and removeItem expect object elements and fail the cast on
        /// any other node.
        /// </summary>
        public class Array
        {
            private JSONArray myArray;

            public Array(JSONArray array)
            {
                this.myArray = array;
            }

            public JSONArray getJSONArray()
            {
                return myArray;
            }

            /// <summary>
            /// Appends an empty object and returns a serializer that writes into it.
            /// </summary>
            public JsonSerializer addItem()
            {
                var jsonObject = new JSONObject();
                myArray.Add(jsonObject);
                return new JsonSerializer(jsonObject);
            }

            /// <summary>
            /// Appends the serializer's own node and returns the same serializer.
            /// </summary>
            public JsonSerializer addItem(JsonSerializer objectSerializer)
            {
                var jsonObject = objectSerializer.myObject;
                myArray.Add(jsonObject);
                return objectSerializer;
            }

            public JsonSerializer getItem(int index)
            {
                return new JsonSerializer((JSONObject)myArray[index]);
            }

            /// <summary>
            /// Removes the element at the index and wraps the removed node.
            /// </summary>
            public JsonSerializer removeItem(int index)
            {
                return new JsonSerializer((JSONObject)myArray.Remove(index));
            }

            public JSONNode getNode(int index)
            {
                return myArray[index];
            }

            public int size()
            {
                return myArray.Count;
            }
        }
    }

}
