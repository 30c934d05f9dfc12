/*
 * Maps an input x onto a response curve between points A and B, shaping the change between their y
 * values with an easing function called as (elapsed, duration, start, change). x is clamped to the
 * range A.x..B.x before easing, and the eased result goes through TransformUtils.Clamp.
 */
using System;
using ni.utils.math;
using App.Math;
using EditorFactories;
using UnityEngine;

namespace ni.ai.utility.evaluators
{
    public class Evaluator
    {
        public class EvaluatorDxZeroException : Exception { }
        public class EvaluatorXaGreaterThanXbException : Exception { }

        private Vector2 myPointA;
        private Vector2 myPointB;
        private FloatCombiner myTweenEaseFunc;

        public Evaluator(FloatCombiner tweenEaseFunc = null)
        {
            var pointA = new Vector2(0f, 0f);
            var pointB = new Vector2(1f, 1f);
            // Without an easing function, the curve runs from (0,0) to (1,1) using
            // EasingFunctions.Linear.
            var func = (tweenEaseFunc == null) ? (FloatCombiner)EasingFunctions.Linear : tweenEaseFunc;
            
            _init(pointA, pointB, func);
        }

        public Evaluator(Vector2 pointA, Vector2 pointB, FloatCombiner tweenEaseFunc)
        {
            _init(pointA, pointB, tweenEaseFunc);
        }

        private void _init(Vector2 pointA, Vector2 pointB, FloatCombiner tweenEaseFunc)
        {
            // The points need distinct x values with A on the left, because MaxX - MinX becomes
            // the easing duration.
            if (NIMathUtils.equal(pointA.x, pointB.x))
            {
                throw new EvaluatorDxZeroException();
            }

            if (pointA.x > pointB.x)
            {
                throw new EvaluatorXaGreaterThanXbException();
            }

            if (tweenEaseFunc == null)
            {
                throw new ModuleConfigException("tweenEaseFunc cannot be null");
            }

            // Only the y values are clamped; x keeps the range it was given.
            myPointA = new Vector2(pointA.x, TransformUtils.Clamp(pointA.y));
            myPointB = new Vector2(pointB.x, TransformUtils.Clamp(pointB.y));
            myTweenEaseFunc = tweenEaseFunc;
        }

        public Vector2 PointA
        {
            get { return myPointA; }
        }

        public Vector2 PointB
        {
            get { return myPointB; }
        }

        public float MinX
        {
            get { return myPointA.x; }
        }

        public float MaxX
        {
            get { return myPointB.x; }
        }

        /// <summary>
        /// MinY and MaxY sort the two y values, since a falling curve has A.y above B.y.
        /// </summary>
        public float MinY
        {
            get { return ((myPointA.y < myPointB.y) ? myPointA.y : myPointB.y); }
        }

        public float MaxY
        {
            get { return ((myPointA.y > myPointB.y) ? myPointA.y : myPointB.y); }
        }

        public virtual float evaluate(float x)
        {
            // Shifts x so the easing sees the elapsed distance from A. Example: with A.x 2 and B.x
            // 6, x = 7 clamps to 6 and becomes 4, the full duration, so an easing that ends at
            // start plus change returns B.y.
            x = TransformUtils.Clamp(x, MinX, MaxX) - MinX; // between 0 and MaxX - MinX

            var yValue = myTweenEaseFunc(
                x,
                MaxX - MinX,
                myPointA.y,
                myPointB.y - myPointA.y
            );

            return TransformUtils.Clamp(yValue);
        }
    }
}
