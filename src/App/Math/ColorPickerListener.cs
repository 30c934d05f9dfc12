/*
 * Base for components that mirror a ColorPicker. Initialize runs once on Awake. While the
 * component is enabled it is subscribed to the picker's change event, and it refreshes on enable
 * so it starts in sync.
 */
using UnityEngine;

namespace App.Math
{
    public abstract class ColorPickerListener : MonoBehaviour
    {
        public ColorPicker cqo;

        public abstract void Initialize();

        public abstract void OnColorChanged();

        private void Awake()
        {
            Initialize();
        }

        private void OnEnable()
        {
            if (cqo != null)
            {
                cqo.AddChangedListener(OnColorChanged);
                OnColorChanged();
            }
        }

        private void OnDisable()
        {
            if (cqo != null)
            {
                cqo.RemoveChangedListener(OnColorChanged);
            }
        }
    }
}
