/*
 * Wander steering that keeps a target point on a circle of myWanderRadius and jitters it at random
 * each call, in proportion to the elapsed time. The circle is then placed myWanderDistance ahead
 * along objectDirection. init puts the first target at a random angle on the circle; without it,
 * the target starts at the circle's centre.
 */
using UnityEngine;
using ni.utils.math;

namespace ni.ai.steering.velocity
{
    public class WanderJitterController
    {
        private Vector3 myWanderTarget;

        private float myWanderRadius = 1.2f;
        private float myWanderDistance = 2f;
        private float myWanderJitter = 40f;

        public WanderJitterController(float wanderRadius, float wanderDistance, float wanderJitter)
        {
            this.myWanderRadius = wanderRadius;
            this.myWanderDistance = wanderDistance;
            this.myWanderJitter = wanderJitter;
        }

        public void init()
        {
            float theta = Random.value * 2.0f * Mathf.PI;
		    myWanderTarget = new Vector3(myWanderRadius * Mathf.Cos(theta), myWanderRadius * Mathf.Sin(theta), 0.0f);
        }

        public Vector3 calculate(Vector3 objectPosition, Vector3 objectDirection, float timeDelta)
        {
            float jitter = myWanderJitter * timeDelta;

            // Example: jitter 40 at a 0.02 s step gives up to ±0.8 per axis. Normalizing and
            // scaling by the radius then pulls the point back onto the circle.
            myWanderTarget += new Vector3((Random.Range(-1f, 1f) * jitter), Random.Range(-1f, 1f) * jitter, 0f);
            myWanderTarget.Normalize();
            myWanderTarget *= myWanderRadius;

            Vector3 targetWorld = objectPosition + (objectDirection * myWanderDistance) + myWanderTarget;

            return targetWorld;
        }
    }
}
