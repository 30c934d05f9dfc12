/*
 * Builds the JSON for one named sequence: its frame rate, its frames from AnimatorFrameSerializer
 * and its keyframes from AnimatorKeyFrameSerializer. The name is held only in the JSON, and Name
 * reads it back, returning an empty string if it is absent.
 */
using System;
using ni.serialization;

namespace ni.animation
{
    public class AnimatorSequenceSerializer
    {
        private JsonSerializer mySerializer = new JsonSerializer();
        private int myFPS = AnimatorRegistry.DefaultFPS;

        private JsonSerializer.Array myFrames;
        private JsonSerializer.Array myKeyFrames;

        public AnimatorSequenceSerializer(String name, int fps = AnimatorRegistry.DefaultFPS)
        {
            mySerializer.add("name", name);
            // Going through the FPS setter writes the "fps" key, so every sequence carries it,
            // with DefaultFPS (30) when no rate is given.
            FPS = fps;
            // Created eagerly, unlike the keyframes, so every sequence has a "frames" array even
            // when no frame is added.
            myFrames = mySerializer.addArray("frames");
        }

        public string Name
        {
            get
            {
                return mySerializer.getString("name", string.Empty);
            }
        }

        public int FPS
        {
            get { return myFPS; }
            set
            {
                myFPS = value;
                mySerializer.add("fps", myFPS);
            }
        }

        public void setCompositeFrameCount(int compositeFrameCount)
        {
            mySerializer.add("compositeFrameCount", compositeFrameCount);
        }

        public JsonSerializer Serializer
        {
            get { return mySerializer; }
        }

        public JsonSerializer.Array Frames
        {
            get { return myFrames; }
        }

        public void addFrame(AnimatorFrameSerializer frameSerializer)
        {
            myFrames.addItem(frameSerializer.Serializer);
        }

        public void addKeyFrame(AnimatorKeyFrameSerializer keyFrameSerializer)
        {
            KeyFrames.addItem(keyFrameSerializer.Serializer);
        }

        /// <summary>
        /// Private and lazy: the "keyframes" key appears only after the first addKeyFrame call.
        /// </summary>
        private JsonSerializer.Array KeyFrames
        {
            get
            {
                if (myKeyFrames == null)
                {
                    myKeyFrames = mySerializer.addArray("keyframes");
                }

                return myKeyFrames;
            }
        }
    }
}
