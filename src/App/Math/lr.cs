using UnityEngine;

namespace App.Math
{
    public abstract class lr : MonoBehaviour
    {
        public ColorPicker cqo;

        public abstract void A();

        public abstract void b();

        private void Awake()
        {
            A();
        }

        private void OnEnable()
        {
            if (cqo != null)
            {
                cqo.AddChangedListener(b);
                b();
            }
        }

        private void OnDisable()
        {
            if (cqo != null)
            {
                cqo.RemoveChangedListener(b);
            }
        }
    }
}
