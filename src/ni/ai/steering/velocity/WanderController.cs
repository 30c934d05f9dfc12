/*
 * Produces a wander target point on a circle placed myWanderOffset ahead of the object along its
 * orientation. The target's angle on that circle drifts at random with each call, and orientations
 * are in radians.
 */
using UnityEngine;
using ni.utils.math;

namespace ni.ai.steering.velocity
{
    public class WanderController
    {
        private float myWanderOrientation = 0f;
        private float myWanderOffset = 1.5f;
        private float myWanderRadius = 4f;
        private float myWanderRate = 0.4f;


        public WanderController(float wanderRadius, float wanderOffset, float wanderRate, float wanderOrientation = 0f)
        {
            this.myWanderRadius = wanderRadius;
            this.myWanderOrientation = wanderOrientation;
            this.myWanderOffset = wanderOffset;
            this.myWanderRate = wanderRate;
        }

        public Vector3 calculate(Vector3 objectPosition, float characterOrientation)
        {
            // Each call nudges the stored angle by a randomBinomial value scaled by myWanderRate
            // and keeps the result, so the angle drifts over calls instead of being drawn fresh.
            myWanderOrientation += NIMathUtils.randomBinomial() * myWanderRate;

            float target = myWanderOrientation + characterOrientation;

            Vector3 target1 = objectPosition + SteeringVelocityUtils.orientationToVector(characterOrientation) * myWanderOffset;
            return target1 + SteeringVelocityUtils.orientationToVector(target) * myWanderRadius;
        }
    }
}
