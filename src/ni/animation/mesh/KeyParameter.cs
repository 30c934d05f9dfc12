/*
 * Tweenable parameter groups for mesh keyframes and the absolute per-keyframe transform values. In
 * JSON a tween list is an array of one-key items, and unSerialize merges each item into the single
 * TransformParameter or ColorParameter of the list, creating it on first use. processTween on a
 * start parameter eases each field toward the finish parameter with EasingFunctions.Sine and
 * writes the result to the animator's transform or renderer. KeyParameters keeps a presence flag
 * for every value, so only the values that were read are written back or applied.
 */
using System.Collections.Generic;
using EditorFactories;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.animation.mesh
{
    public abstract class KeyParameter
    {
        /// <summary>
        /// A named parameter with value 0 whose processTween is the empty base method.
        /// </summary>
        public class Nope : KeyParameter
        {
            public Nope() : base(str_nope, 0) { }
        }

        /// <summary>
        /// Tweens local position, scale, the z-axis angle and the y-axis angle of a part together.
        /// </summary>
        public class TransformParameter : KeyParameter
        {

            private float myX;
            private float myY;
            private float myZ;
            /// <summary>
            /// When set, serialize omits "z" and processTween keeps the transform's current z.
            /// </summary>
            private bool mySuppressZ;

            /// <summary>
            /// Scale defaults to 1 so a group built only from position keys doesn't collapse the
            /// part.
            /// </summary>
            private float myScaleX = 1;
            private float myScaleY = 1;
            private float myAngle;
            private float myXZAngle;

            public TransformParameter() : base(str_transform, 0) { }

            public float Angle { get { return myAngle; } set { myAngle = value; } }
            public float ScaleX { get { return myScaleX; } set { myScaleX = value; } }
            public float ScaleY { get { return myScaleY; } set { myScaleY = value; } }
            public float X { get { return myX; } set { myX = value; } }
            public float XZAngle { get { return myXZAngle; } set { myXZAngle = value; } }
            public float Y { get { return myY; } set { myY = value; } }
            public float Z { get { return myZ; } set { myZ = value; } }
            public bool SuppressZ { get { return mySuppressZ; } set { mySuppressZ = value; } }

            /// <summary>
            /// Writes each field as its own one-key item, the same shape unSerialize reads back.
            /// </summary>
            public override void serialize(JsonSerializer.Array serializerItem)
            {
                serializerItem.addItem().add("x", myX);
                serializerItem.addItem().add("y", myY);
                if (!mySuppressZ) serializerItem.addItem().add("z", myZ);

                serializerItem.addItem().add("scaleX", myScaleX);
                serializerItem.addItem().add("scaleY", myScaleY);

                serializerItem.addItem().add("angle", myAngle);
                serializerItem.addItem().add("xzAngle", myXZAngle);
            }

            /// <summary>
            /// Each field gets the elapsed frame, the total frames, the start value and the change
            /// to the finish value. finishTweenParam must be a TransformParameter despite its null
            /// default; the shown callers always pass one.
            /// </summary>
            public override void processTween(MeshAnimatorImpl ma, int frame, int framesCount, KeyParameter startTweenParam, KeyParameter finishTweenParam = null)
            {
                TransformParameter startTweenTransform = (TransformParameter)startTweenParam;
                TransformParameter finishTweenTransform = (TransformParameter)finishTweenParam;

                float newX = EasingFunctions.Sine(frame, framesCount, startTweenTransform.X, finishTweenTransform.X - startTweenTransform.X);
                float newY = EasingFunctions.Sine(frame, framesCount, startTweenTransform.Y, finishTweenTransform.Y - startTweenTransform.Y);
                float newZ;
                // The SuppressZ flag of the parameter this is called on decides, not the finish
                // parameter's.
                if (mySuppressZ)
                {
                    newZ = ma.transform.localPosition.z;
                }
                else
                {
                    newZ = EasingFunctions.Sine(frame, framesCount, startTweenTransform.Z, finishTweenTransform.Z - startTweenTransform.Z);
                }
                float newScaleX = EasingFunctions.Sine(frame, framesCount, startTweenTransform.ScaleX, finishTweenTransform.ScaleX - startTweenTransform.ScaleX);
                float newScaleY = EasingFunctions.Sine(frame, framesCount, startTweenTransform.ScaleY, finishTweenTransform.ScaleY - startTweenTransform.ScaleY);
                float newAngle = EasingFunctions.Sine(frame, framesCount, startTweenTransform.Angle, finishTweenTransform.Angle - startTweenTransform.Angle);
                float newXZAngle = EasingFunctions.Sine(frame, framesCount, startTweenTransform.myXZAngle, finishTweenTransform.myXZAngle - startTweenTransform.myXZAngle);

                ma.transform.localPosition = new Vector3(newX, newY, newZ);
                // Scale z is always 1, and rotation is rebuilt with x at 0, the y angle from
                // XZAngle and the z angle from Angle.
                ma.transform.localScale = new Vector3(newScaleX, newScaleY, 1);
                ma.transform.localRotation = Quaternion.Euler(0, newXZAngle, newAngle);
            }
        }

        /// <summary>
        /// Tweens hue, saturation, brightness and alpha together with red, green and blue tint and
        /// a tint amount.
        /// </summary>
        public class ColorParameter : KeyParameter
        {

            private float myAlpha;

            private float myRedTint;
            private float myGreenTint;
            private float myBlueTint;
            private float myTint;

            private float myHue;
            private float mySaturation;
            private float myBrightness;

            public ColorParameter() : base(str_color, 0) { }

            public float Alpha { get { return myAlpha; } set { myAlpha = value; } }
            public float BlueTint { get { return myBlueTint; } set { myBlueTint = value; } }
            public float Brightness { get { return myBrightness; } set { myBrightness = value; } }
            public float GreenTint { get { return myGreenTint; } set { myGreenTint = value; } }
            public float Hue { get { return myHue; } set { myHue = value; } }
            public float RedTint { get { return myRedTint; } set { myRedTint = value; } }
            public float Saturation { get { return mySaturation; } set { mySaturation = value; } }
            public float Tint { get { return myTint; } set { myTint = value; } }

            /// <summary>
            /// Writes each field as a one-key item under the names unSerialize matches.
            /// </summary>
            public override void serialize(JsonSerializer.Array serializerItem)
            {
                serializerItem.addItem().add("hue", Hue);
                serializerItem.addItem().add("saturation", Saturation);
                serializerItem.addItem().add("brightness", Brightness);

                serializerItem.addItem().add("alpha", Alpha);

                serializerItem.addItem().add("redTint", RedTint);
                serializerItem.addItem().add("greenTint", GreenTint);
                serializerItem.addItem().add("blueTint", BlueTint);
                serializerItem.addItem().add("tint", Tint);
            }

            /// <summary>
            /// Eases all eight values with the same curve and pushes them to the renderer holder as
            /// two vectors; finishTweenParam must be a ColorParameter.
            /// </summary>
            public override void processTween(MeshAnimatorImpl ma, int frame, int framesCount, KeyParameter startTweenParam, KeyParameter finishTweenParam = null)
            {
                ColorParameter startTweenColor = (ColorParameter)startTweenParam;
                ColorParameter finishTweenColor = (ColorParameter)finishTweenParam;

                float newAlpha = EasingFunctions.Sine(frame, framesCount, startTweenColor.Alpha, finishTweenColor.Alpha - startTweenColor.Alpha);

                float newHue = EasingFunctions.Sine(frame, framesCount, startTweenColor.Hue, finishTweenColor.Hue - startTweenColor.Hue);
                float newSaturation = EasingFunctions.Sine(frame, framesCount, startTweenColor.Saturation, finishTweenColor.Saturation - startTweenColor.Saturation);
                float newBrightness = EasingFunctions.Sine(frame, framesCount, startTweenColor.Brightness, finishTweenColor.Brightness - startTweenColor.Brightness);

                float newRedTint = EasingFunctions.Sine(frame, framesCount, startTweenColor.RedTint, finishTweenColor.RedTint - startTweenColor.RedTint);
                float newGreenTint = EasingFunctions.Sine(frame, framesCount, startTweenColor.GreenTint, finishTweenColor.GreenTint - startTweenColor.GreenTint);
                float newBlueTint = EasingFunctions.Sine(frame, framesCount, startTweenColor.BlueTint, finishTweenColor.BlueTint - startTweenColor.BlueTint);
                float newTint = EasingFunctions.Sine(frame, framesCount, startTweenColor.Tint, finishTweenColor.Tint - startTweenColor.Tint);

                // Component order is hue, saturation, brightness, alpha, and red, green, blue,
                // tint.
                Vector4 hsba = new Vector4(newHue, newSaturation, newBrightness, newAlpha);
                Vector4 rgbt = new Vector4(newRedTint, newGreenTint, newBlueTint, newTint);

                ma.RendererHolder.setHSBA(hsba);
                ma.RendererHolder.setRGBT(rgbt);
            }
        }

        private static Str str_nope = Str.create("nope");
        private static Str str_color = Str.create("color");
        private static Str str_transform = Str.create("transform");

        private Str myName;
        private float myValue;

        public KeyParameter(Str name, float value)
        {
            myName = name;
            myValue = value;
        }
        public Str getName() { return myName; }
        public float getValue() { return myValue; }

        /// <summary>
        /// Base tween does nothing; subclasses that animate override it.
        /// </summary>
        public virtual void processTween(MeshAnimatorImpl ma, int frame, int framesCount, KeyParameter startTweenParam, KeyParameter finishTweenParam = null)
        {

        }

        /// <summary>
        /// Writes the parameter as a single item keyed by its name.
        /// </summary>
        public virtual void serialize(JsonSerializer.Array serializerItem)
        {
            serializerItem.addItem().add(myName.String, myValue);
        }


        /// <summary>
        /// Returns the list's first color parameter, or appends and returns a new one, so items
        /// read through unSerialize share one color group.
        /// </summary>
        private static ColorParameter getColorParameter(List<KeyParameter> tweenParameters)
        {
            for (int i = 0; i < tweenParameters.Count; ++i)
            {
                KeyParameter parameter = tweenParameters[i];
                if (parameter is ColorParameter)
                {
                    return (ColorParameter)parameter;
                }
            }
            ColorParameter newParameter = new ColorParameter();
            tweenParameters.Add(newParameter);
            return newParameter;
        }

        /// <summary>
        /// Same lookup for the transform group; a new group starts with scale 1 and every other
        /// field at 0.
        /// </summary>
        private static TransformParameter getTransformParameter(List<KeyParameter> tweenParameters)
        {
            for (int i = 0; i < tweenParameters.Count; ++i)
            {
                KeyParameter parameter = tweenParameters[i];
                if (parameter is TransformParameter)
                {
                    return (TransformParameter)parameter;
                }
            }
            TransformParameter newParameter = new TransformParameter();
            tweenParameters.Add(newParameter);
            return newParameter;
        }

        /// <summary>
        /// Reads one item holding one key. Example: items {"x":1}, {"y":2}, {"hue":0.5} leave the
        /// list with a transform group (X 1, Y 2) and a color group (Hue 0.5), created in the order
        /// their first key appears.
        /// </summary>
        public static void unSerialize(List<KeyParameter> tweenParameters, JsonSerializer serializer)
        {
            string nodeKey = serializer.getNodeKey(0);
            // The value is read as a float with default 0 under the item's first key.
            float value = serializer.getFloat(serializer.getNodeKey(0), 0);

            // Keys not listed below are ignored and add nothing to the list.
            switch (nodeKey)
            {
                case "x":
                    getTransformParameter(tweenParameters).X = value;
                    break;
                case "y":
                    getTransformParameter(tweenParameters).Y = value;
                    break;
                case "z":
                    getTransformParameter(tweenParameters).Z = value;
                    break;
                case "scaleX":
                    getTransformParameter(tweenParameters).ScaleX = value;
                    break;
                case "scaleY":
                    getTransformParameter(tweenParameters).ScaleY = value;
                    break;
                case "angle":
                    getTransformParameter(tweenParameters).Angle = value;
                    break;
                case "xzAngle":
                    getTransformParameter(tweenParameters).XZAngle = value;
                    break;

                case "hue":
                    getColorParameter(tweenParameters).Hue = value;
                    break;
                case "saturation":
                    getColorParameter(tweenParameters).Saturation = value;
                    break;
                case "brightness":
                    getColorParameter(tweenParameters).Brightness = value;
                    break;
                case "alpha":
                    getColorParameter(tweenParameters).Alpha = value;
                    break;
                case "redTint":
                    getColorParameter(tweenParameters).RedTint = value;
                    break;
                case "greenTint":
                    getColorParameter(tweenParameters).GreenTint = value;
                    break;
                case "blueTint":
                    getColorParameter(tweenParameters).BlueTint = value;
                    break;
                case "tint":
                    getColorParameter(tweenParameters).Tint = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Absolute transform values of a keyframe; each value has a flag telling whether it was
    /// present in the JSON.
    /// </summary>
    public class KeyParameters : ISerializable
    {
        public float myX;
        public bool myIsX;

        public float myY;
        public bool myIsY;

        public float myZ;
        public bool myIsZ;

        public float myScaleX;
        public bool myIsScaleX;

        public float myScaleY;
        public bool myIsScaleY;

        public float myAngle;
        public bool myIsAngle;

        public float myXZAngle;
        public bool myIsXZAngle;

        public virtual void unSerialize(JsonSerializer serializer)
        {
            // x and y are read through the rounding variant and the rest without rounding; each
            // flag is the result of its read call.
            myIsX = serializer._getFloatRounded2("x", out myX, 0);
            myIsY = serializer._getFloatRounded2("y", out myY, 0);
            myIsZ = serializer._getFloat("z", out myZ, 0);

            myIsScaleX = serializer._getFloat("scaleX", out myScaleX, 0);
            myIsScaleY = serializer._getFloat("scaleY", out myScaleY, 0);

            myIsAngle = serializer._getFloat("angle", out myAngle, 0);
            myIsXZAngle = serializer._getFloat("xzAngle", out myXZAngle, 0);
        }

        /// <summary>
        /// Writes only the values whose flag is set, so absent keys stay absent after a round trip.
        /// </summary>
        public virtual void serialize(JsonSerializer serializer)
        {
            if (myIsX) serializer.add("x", myX);
            if (myIsY) serializer.add("y", myY);
            if (myIsZ) serializer.add("z", myZ);

            if (myIsScaleX) serializer.add("scaleX", myScaleX);
            if (myIsScaleY) serializer.add("scaleY", myScaleY);

            if (myIsAngle) serializer.add("angle", myAngle);
            if (myIsXZAngle) serializer.add("xzAngle", myXZAngle);
        }

        /// <summary>
        /// Writes the present values over the part's local transform and keeps its current values
        /// for the rest.
        /// </summary>
        public void applyTransform(MeshAnimator ma)
        {
            Transform t = ma.transform;
            Vector3 p = t.localPosition;

            float x = myIsX ? myX : p.x;
            float y = myIsY ? myY : p.y;
            float z = myIsZ ? myZ : p.z;
            t.localPosition = new Vector3(x, y, z);

            Vector3 s = t.localScale;
            float xSc = myIsScaleX ? myScaleX : s.x;
            float ySc = myIsScaleY ? myScaleY : s.y;
            // Scale z is forced to 1 even when neither scale value is present.
            t.localScale = new Vector3(xSc, ySc, 1);

            // The angle replaces the rotation and keeps the current y angle but drops any x
            // rotation.
            if (myIsAngle) t.localRotation = Quaternion.Euler(0, t.localRotation.eulerAngles.y, myAngle);
            // Runs after the angle step, so it keeps the z angle just set. Example: angle 30 and
            // xzAngle 45 end near Euler(0, 45, 30).
            if (myIsXZAngle) t.localRotation = Quaternion.Euler(0, myXZAngle, t.localRotation.eulerAngles.z);
        }
    }
}
