namespace App.Data
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class SelectGameObjectSystem : BaseSystem
    {
        private GameObject mySelected;

        protected override void update(float deltaTime)
        {
            if (!Input.GetMouseButtonDown(0) || EventSystem.current == null || EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            GameObject selected = null;
            if (ServiceLocator.Instance != null)
            {
                Events.TransformController transform = ServiceLocator.Instance.GetMember<Events.TransformController>(Events.TransformController.TypeId);
                if (transform != null && transform.BaseObject != null)
                {
                    selected = transform.BaseObject._sys_gameObject;
                }
            }

            if (selected != mySelected)
            {
                mySelected = selected;
                EventSystem.current.SetSelectedGameObject(selected, null);
            }
        }

        protected override void onUnload()
        {
            mySelected = null;
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null, null);
            }
        }
    }
}
