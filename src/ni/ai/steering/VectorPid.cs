/*
 * PID controller on 3D error vectors. Each update adds the error times the elapsed time to a
 * running integral, takes the change in error since the last call divided by the elapsed time as
 * the derivative, and returns the three terms weighted by the public gains.
 */
using UnityEngine;

namespace ni.ai.steering
{
    public class VectorPid
    {
        public float pFactor, iFactor, dFactor;
        private Vector3 integral;
        private Vector3 lastError;

        public VectorPid(float pFactor, float iFactor, float dFactor)
        {
            this.pFactor = pFactor;
            this.iFactor = iFactor;
            this.dFactor = dFactor;
        }

        public Vector3 update(Vector3 currentError, float timeFrame)
        {
            integral += currentError * timeFrame;
            // timeFrame must be nonzero. On the first call, the derivative is measured against a
            // zero last error.
            Vector3 deriv = (currentError - lastError) / timeFrame;
            lastError = currentError;
            return currentError * pFactor //P
                + integral * iFactor //I
                + deriv * dFactor; //D
        }
    }
}
