/*
 * Keeps a stack of reusable mesh animators for each resource name. pushMeshAnimator parks an
 * animator under a hidden holder object. popMeshAnimator returns the most recently parked live
 * animator, or creates a new one from the resource when none is left. The static constructor
 * builds the holder on first use of the class.
 */
using ni.animation;
using ni.animation.mesh;
using ni.utils.str;
using System.Collections.Generic;
using UnityEngine;
using App.Collections;
using AppGlobals;

namespace ni.game.based
{
    public static class MeshAnimatorPool
    {
        static readonly private HashMap<Str, Stack<MeshAnimatorImpl>> myMeshAnimatorPool;
        /// <summary>
        /// Inactive parent for pooled animators, so parked animators are hidden. It is registered
        /// with Globals only if a root object exists when the class is first used.
        /// </summary>
        static readonly private BaseObject meshAnimatorsHolder;

        static MeshAnimatorPool()
        {
            myMeshAnimatorPool = new HashMap<Str, Stack<MeshAnimatorImpl>>();
            meshAnimatorsHolder = BaseObject.createObject<BaseObject>();
            meshAnimatorsHolder.name = "MeshAnimatorsHolder";
            if (Globals.GetRootObject() != null)
            {
                Globals.RegisterObject(meshAnimatorsHolder);
            }
            meshAnimatorsHolder.setActive(false);
        }

        public static void pushMeshAnimator(Str resName, MeshAnimatorImpl meshAnimator)
        {
            // Dead animators and empty names are dropped rather than pooled.
            if (!meshAnimator.isAlive()) { return; }
            if (Str.isNullOrEmpty(resName)) { return; }

            meshAnimatorsHolder.addChild(meshAnimator);
            // The layer is reset to Default, so a reused animator does not keep the layer it had
            // before it was pooled.
            meshAnimator.gameObject.layer = LayerMask.NameToLayer("Default");

            Stack<MeshAnimatorImpl> pool = getMeshAnimatorPool(resName);
            pool.Push(meshAnimator);
        }

        public static MeshAnimatorImpl popMeshAnimator(Str resName, bool returnNull = false)
        {
            Stack<MeshAnimatorImpl> pool = getMeshAnimatorPool(resName);
            // animators pooled by objects of an unloaded scene went down with it
            while (pool.Count > 0 && !pool.Peek().isAlive()) { pool.Pop(); }
            if (pool.Count == 0)
            {
                // With an empty pool, a new animator is created from the resource. returnNull is
                // passed through to the registry.
                return AnimatorRegistry.createFromResource(resName, false, returnNull) as MeshAnimatorImpl;
            }
            
            return pool.Pop();
        }

        /// <summary>
        /// Creates and stores an empty stack the first time a resource name is seen.
        /// </summary>
        private static Stack<MeshAnimatorImpl> getMeshAnimatorPool(Str resName)
        {
            Stack<MeshAnimatorImpl> result = myMeshAnimatorPool.GetValue(resName);
            if (result == null)
            {
                result = new Stack<MeshAnimatorImpl>();
                myMeshAnimatorPool.SetValue(resName, result);
            }
            return result;
        }

    }
}
