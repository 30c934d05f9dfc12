/*
 * Builds the JSON entry that links an object's part to a mesh animator by name, with type "MA";
 * the part type is written, by enum name, only when it is not normal.
 */
using System;
using ni.animation.mesh;
using ni.serialization;

namespace ni.animation
{
    public class AnimatorPartSerializer
    {
        private JsonSerializer mySerializer = new JsonSerializer();

        public AnimatorPartSerializer(String meshAnimatorName, String partName, PartTypeEnum partType)
        {
            mySerializer.add("type", "MA");
            mySerializer.add("partName", partName);
            if (partType != PartTypeEnum.normal)
            {
                mySerializer.add("partType", Convert.ToString(partType));
            }

            mySerializer.add("name", meshAnimatorName);
        }

        public JsonSerializer Serializer
        {
            get { return mySerializer; }
        }
    }
}
