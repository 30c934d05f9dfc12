/*
 * Builds the JSON for one keyframe, keyed by frame number, part name, sequence name and camera,
 * which the constructor writes at once. The "commands" and "tweens" arrays are created only on
 * first access, so a keyframe that never touches them carries neither key, and callers fill the
 * returned arrays directly.
 */
using System;
using ni.serialization;

namespace ni.animation
{
    public class AnimatorKeyFrameSerializer
    {
        private JsonSerializer.Array myCommands;
        private JsonSerializer.Array myTweens;

        private JsonSerializer mySerializer = new JsonSerializer();

        private int myFrame;
        private String myPartName;
        private String mySequence;
        private int myCamera;

        public AnimatorKeyFrameSerializer(int frame, String partName, String sequence, int camera)
        {
            myFrame = frame;
            myPartName = partName;
            mySequence = sequence;
            myCamera = camera;

            mySerializer.add("frame", myFrame);
            mySerializer.add("partName", myPartName);
            mySerializer.add("sequence", mySequence);
            mySerializer.add("camera", myCamera);
        }

        public JsonSerializer.Array Commands
        {
            get
            {
                // Lazy creation keeps the array returned here and the one inside the serializer as
                // the same instance on every call.
                if (myCommands == null)
                {
                    myCommands = mySerializer.addArray("commands");
                }

                return myCommands;
            }
        }

        public JsonSerializer.Array Tweens
        {
            get
            {
                if (myTweens == null)
                {
                    myTweens = mySerializer.addArray("tweens");
                }

                return myTweens;
            }
        }

        public JsonSerializer Serializer
        {
            get { return mySerializer; }
        }
    }
}
