/*
 * Declares the behavior-tree contract for an actor's steering, looking and target position, a
 * Str-keyed Node lookup, and the Success, Failure and Running results.
 */
using ni.utils.str;
using UnityEngine;

namespace ni.ai.b3
{
    //=========================================
    //				IActor
    //=========================================
    public interface IActor
    {
        void addSteerDirection(Vector3 direction);
        void lookAt(Vector3 direction);
        Vector3 getPosition();
        Vector3 getTarget();
        void setTarget(Vector3 target);
    }

    public interface ILookupTable
    {
        Node get(Str key);
    }

    public enum NodeResult
    {
        Success = 0,
        Failure = 1,
        Running = 2,
    }
}
