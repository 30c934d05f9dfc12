/*
 * Collects one animation frame's pivot, size, atlas UV rectangle and rotation flag as JSON keys
 * for AnimatorSequenceSerializer.addFrame, and AnimatorRegistry.readFrame reads the same keys
 * back. Each property setter stores the value and then writes it into the serializer, so a key
 * exists only for properties that have been assigned.
 */
using ni.animation.mesh;
using ni.serialization;
using UnityEngine;

namespace ni.animation
{
    public class AnimatorFrameSerializer
    {
        private JsonSerializer mySerializer = new JsonSerializer();

        public AnimatorFrameSerializer()
        {
        }

        public JsonSerializer Serializer
        {
            get { return mySerializer; }
        }

        /// <summary>
        /// Stored as an int; readFrame treats only the value 1 as rotated.
        /// </summary>
        public int Rotation { get { return myRotation; } set
        {
            myRotation = value;
            mySerializer.add("r", myRotation);
        }}

        public float CU { get { return myCU; } set
        {
            myCU = value;
            mySerializer.add("cu", myCU);
        }}

        public float CV { get { return myCV; } set
        {
            myCV = value;
            mySerializer.add("cv", myCV);
        }}

        public float H { get { return myH; } set
        {
            myH = value;
            mySerializer.add("h", myH);
        }}

        public float PX { get { return myPX; } set
        {
            myPX = value;
            mySerializer.add("px", myPX);
        }}

        public float PY { get { return myPY; } set
        {
            myPY = value;
            mySerializer.add("py", myPY);
        }}

        public float U { get { return myU; } set
        {
            myU = value;
            mySerializer.add("u", myU);
        }}

        public float V { get { return myV; } set
        {
            myV = value;
            mySerializer.add("v", myV);
        }}

        public float W { get { return myW; } set
        {
            myW = value;
            mySerializer.add("w", myW);
        }}

        /// <summary>
        /// The getters return these initial values before any assignment, but the values are not
        /// written to the JSON, and readFrame falls back to 0 for absent keys.
        /// </summary>
        private float myPX = 0.5f;
        private float myPY = 0.5f;
        private float myW = 1f;
        private float myH = 1f;
        private float myU;
        private float myV;
        private float myCU = 1f;
        private float myCV = 1f;
        private int myRotation;
    }
}
