/*
 * Builds and writes one animator file: the atlas path, a version, the format from the AnimatorType
 * name, and the "objects" and "animations" arrays. Both arrays are created on first use, so a file
 * may lack either one, and AnimatorRegistry's loader checks each for null.
 */
using System;
using EditorFactories;
using ni.animation.mesh;
using ni.serialization;
using UnityEngine;

namespace ni.animation
{
    public class AnimatorSerializer
    {
        private JsonSerializer mySerializer = new JsonSerializer();

        private JsonSerializer.Array myObjects;
        private JsonSerializer.Array myAnimations;

        public AnimatorSerializer(String atlasPath, AnimatorType animatorType)
        {
            mySerializer.add("atlas", atlasPath);
            mySerializer.add("ver", "1.0");
            mySerializer.add("format", Convert.ToString(animatorType));
        }

        private JsonSerializer.Array Objects
        {
            get
            {
                if (myObjects == null)
                {
                    myObjects = mySerializer.addArray("objects");
                }

                return myObjects;
            }
        }

        /// <summary>
        /// Public so callers can append entries directly; the registry loads these entries as
        /// spline animations with category "splineAnimator".
        /// </summary>
        public JsonSerializer.Array Animations
        {
            get
            {
                if (myAnimations == null)
                {
                    myAnimations = mySerializer.addArray("animations");
                }

                return myAnimations;
            }
        }

        public void addObject(AnimatorObjectSerializer animatorObject)
        {
            Objects.addItem(animatorObject.Serializer);
        }

        public void writeToFile(string filePath, bool format = false)
        {
            TextFileWriter text = new TextFileWriter(filePath);
            if (format)
            {
                text.write(mySerializer.serialize());
            }
            else
            {
                // The compact form removes every newline and carriage return from the unindented
                // output, giving single-line text.
                text.write(mySerializer.serializeWithoutIndent().Replace("\n", string.Empty).Replace("\r", string.Empty));
            }
        }
    }
}
