/*
 * Static steering helpers for objects moving in the XY plane: turning toward a direction, limiting
 * speed increases, seek and arrive velocities, separation pushes away from nearby bodies, and
 * raycast obstacle detection and avoidance. Rotation is about the z axis, and seek and arrive
 * flatten z so that motion stays in the plane. findObstacle and avoidObstacle work as a pair: the
 * first returns the hit of the first probe that touches something, and the second turns that hit
 * into a point to steer toward.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ni.ai.steering
{
    public static class SteeringUtils
    {
        /// <summary>
        /// Turns the rigidbody's transform about z toward the direction's angle, going the fraction
        /// angle of the way each call through LerpAngle, which takes the shorter way round.
        /// Normalize leaves a tiny vector at zero, so the check skips directions that have no
        /// angle.
        /// </summary>
        public static void lookAtDirection(Vector2 direction, Rigidbody rb, float angle)
        {
            direction.Normalize();

            if (direction.sqrMagnitude > 0.001f)
            {
                float targetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                float nextAngle = Mathf.LerpAngle(rb.transform.rotation.eulerAngles.z, targetAngle, angle);
                rb.transform.rotation = Quaternion.Euler(0f, 0f, nextAngle);
            }
        }

        /// <summary>
        /// Only increases are limited. Example: current 2, desired 8, max 10, maxAcceleration 3
        /// gives 5. Slowing from 8 to 2 returns 2 at once, because a negative change is never
        /// clamped.
        /// </summary>
        public static float adjustSpeed(float currentSpeed, float desiredSpeed, float maxSpeed, float maxAcceleration)
        {
            if (desiredSpeed > maxSpeed)
            {
                desiredSpeed = maxSpeed;
            }

            float acceleration = desiredSpeed - currentSpeed;

            if (acceleration > maxAcceleration)
            {
                acceleration = maxAcceleration;
                currentSpeed += acceleration;
            }
            else
            {
                currentSpeed = desiredSpeed;
            }

            return currentSpeed;
        }

        public static Vector3 seek(Vector3 objectPosition, Vector3 targetPosition, float maxVelocity)
        {
            // Radii of -1 are always below the distance, so seek never stops and never slows,
            // always returning maxVelocity toward the target.
            return arrive(objectPosition, targetPosition, -1, -1, maxVelocity);
        }

        public static Vector3 arrive(Vector3 objectPosition, Vector3 targetPosition, float targetRadius, float slowRadius, float maxVelocity)
        {
            Vector3 result = targetPosition - objectPosition;
            result.z = 0f;

            float distance = result.magnitude;

            if (distance < targetRadius)
            {
                return Vector3.zero;
            }

            float targetVelocity;

            if (distance > slowRadius)
            {
                targetVelocity = maxVelocity;
            }
            else
            {
                // Inside slowRadius, speed scales with distance: slowRadius 4, distance 1 and
                // maxVelocity 8 give 2.
                targetVelocity = maxVelocity * (distance / slowRadius);
            }

            result.Normalize();
            result *= targetVelocity;

            return result;
        }

        public static Vector3 separation(Vector3 objectPosition, float objectRadius, Vector3 targetPosition, float targetRadius, float maxSepDist, float sepMaxAcceleration)
        {
            Vector3 vector = objectPosition - targetPosition;
            float magnitude = vector.magnitude;

            if (magnitude < maxSepDist)
            {
                // Strength falls linearly to zero at maxSepDist, and the divisor is the gap
                // between maxSepDist and touching distance. Example: maxSepDist 5, radii 1 and 1,
                // sepMaxAcceleration 6 and distance 2 give 6 * 3 / 3 = 6.
                float strength = sepMaxAcceleration * (maxSepDist - magnitude) / (maxSepDist - objectRadius - targetRadius);
                vector.Normalize();
                return vector * strength;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Sums the push from each body within maxSepDist, using the body's sphere-collider radius
        /// as its size.
        /// </summary>
        public static Vector3 separation(Vector3 objectPosition, float objectRadius, ICollection<Rigidbody> targets, float maxSepDist, float sepMaxAcceleration)
        {
            Vector3 result = Vector3.zero;

            foreach (Rigidbody rb in targets)
            {
                Vector3 vector = objectPosition - rb.position;
                float magnitude = vector.magnitude;

                if (magnitude < maxSepDist)
                {

                    result += separation(objectPosition, objectRadius, rb.position, getBoundingRadius(rb.transform), maxSepDist, sepMaxAcceleration);
                }
            }

            return result;
        }

        public static Vector3 avoidObstacle(Vector3 velocity, RaycastHit hit, float wallAvoidDistance)
        {
            return avoidObstacle(velocity, hit.point, hit.normal, wallAvoidDistance);
        }

        public static Vector3 avoidObstacle(Vector3 velocity, Vector3 hitPoint, Vector3 hitNormal, float wallAvoidDistance)
        {
            // The target sits wallAvoidDistance out from the hit along the surface normal. When
            // velocity is nearly parallel to the normal (head-on) or nearly zero, the normal
            // turned 90 degrees in XY is added so the object is steered off to one side.
            Vector3 targetPosition = hitPoint + (hitNormal * wallAvoidDistance);

            if (Vector3.Cross(velocity, hitNormal).magnitude < 0.005f)
            {
                targetPosition += new Vector3(-hitNormal.y, hitNormal.x, hitNormal.z);
            }

            return targetPosition;
        }

        public static float getBoundingRadius(Transform t)
        {
            var dd = t.GetComponent<SphereCollider>();
            // Uses the largest local scale axis so the radius covers the widest axis; localScale
            // leaves out parent scaling.
            return Mathf.Max(t.localScale.x, t.localScale.y, t.localScale.z) * dd.radius;
        }

        /// <summary>
        /// Probe 0 uses mainProbeLength and the rest use sideProbeLength. Probes are tried in array
        /// order and the first hit wins, even if a later probe would hit closer. Each probe is
        /// drawn as a debug line.
        /// </summary>
        public static bool findObstacle(Vector3 objectPosition, Vector3[] rayDirs, float mainProbeLength, float sideProbeLength, out RaycastHit firstHit)
        {
            firstHit = new RaycastHit();
            bool hasHit = false;

            for (int i = 0; i < rayDirs.Length; i++)
            {
                float length = (i == 0) ? mainProbeLength : sideProbeLength;
                Debug.DrawLine(objectPosition, objectPosition + rayDirs[i] * length);

                RaycastHit hit;
                if (Physics.Raycast(objectPosition, rayDirs[i], out hit, length))
                {
                    hasHit = true;
                    firstHit = hit;
                    break;
                }
            }

            return hasHit;
        }

        /// <summary>
        /// Returns radians, unlike lookAtDirection, which works in degrees; orientationToVector
        /// maps back to a unit vector in XY.
        /// </summary>
        public static float vectorToOrientation(Vector3 vector)
        {
            return Mathf.Atan2(vector.y, vector.x);
        }

        public static Vector3 orientationToVector(float orientation)
        {
            return new Vector3(Mathf.Cos(orientation), Mathf.Sin(orientation), 0f);
        }
    }
}
