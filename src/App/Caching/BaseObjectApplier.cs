/*
 * Two serializable holders of an object reference. BaseObjectApplier forwards apply to its
 * BaseObject's applyModifications. MeshAnimatorPatch keeps a MeshAnimator that callers set and
 * read back through its setter and getter.
 */
using ni.game.based;
using System;

namespace App.Caching
{
    [Serializable]
    public class BaseObjectApplier
    {
        private BaseObject target;

        public BaseObjectApplier(BaseObject target)
        {
            this.target = target;
        }

        public void apply()
        {
            this.target.applyModifications();
        }
    }

    [Serializable]
    public class MeshAnimatorPatch
    {
        private ni.animation.mesh.MeshAnimator animator;

        public MeshAnimatorPatch()
        {
        }

        public void SetAnimator(ni.animation.mesh.MeshAnimator value)
        {
            animator = value;
        }

        public ni.animation.mesh.MeshAnimator GetAnimator()
        {
            return animator;
        }

        public void apply()
        {
        }
    }
}
