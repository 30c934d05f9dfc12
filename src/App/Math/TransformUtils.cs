/*
 * Static Unity helpers: vector copies with one part replaced or offset, setters that write those
 * copies back to a transform's position or local position, uniform scaling, RectTransform sizing,
 * component lookup, hierarchy walks, clamping, mouse button state and placing a transform in front
 * of the main camera.
 */
using UnityEngine;

namespace App.Math
{
    public static class TransformUtils
    {
        /// <summary>
        /// Vector3 is a struct, so each of these helpers returns a changed copy and leaves the
        /// argument as it was.
        /// </summary>
        public static Vector3 WithX(Vector3 vector, float x)
        {
            return new Vector3(x, vector.y, vector.z);
        }

        public static Vector3 WithY(Vector3 vector, float y)
        {
            return new Vector3(vector.x, y, vector.z);
        }

        public static Vector3 WithZ(Vector3 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }

        /// <summary>
        /// Adds the offset to one part only; for example, (1, 2, 3) with offset 2 becomes (3, 2,
        /// 3).
        /// </summary>
        public static Vector3 IncrementX(Vector3 vector, float offset)
        {
            return new Vector3(vector.x + offset, vector.y, vector.z);
        }

        public static Vector3 AddY(Vector3 vector, float offset)
        {
            return new Vector3(vector.x, vector.y + offset, vector.z);
        }

        /// <summary>
        /// transform.position hands back a copy, so one part cannot be set in place; the whole
        /// vector is rebuilt and assigned again.
        /// </summary>
        public static void SetPositionX(Transform transform, float x)
        {
            transform.position = WithX(transform.position, x);
        }

        public static void SetPositionY(Transform transform, float y)
        {
            transform.position = WithY(transform.position, y);
        }

        public static void SetPositionZ(Transform transform, float z)
        {
            transform.position = WithZ(transform.position, z);
        }

        /// <summary>
        /// Works in the parent's space, not in world space.
        /// </summary>
        public static void SetLocalY(Transform transform, float y)
        {
            transform.localPosition = WithY(transform.localPosition, y);
        }

        public static void SetLocalZ(Transform transform, float z)
        {
            transform.localPosition = WithZ(transform.localPosition, z);
        }

        public static void SetScale(Transform transform, float scale)
        {
            transform.localScale = new Vector3(scale, scale, scale);
        }

        /// <summary>
        /// sizeDelta is the width only when the anchors do not stretch horizontally; otherwise it
        /// is what gets added to the span between the anchors.
        /// </summary>
        public static void setWidth(RectTransform rect, float width)
        {
            rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
        }

        public static void setHeight(RectTransform rect, float height)
        {
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
        }

        /// <summary>
        /// Adds the component only when GetComponent finds none, so a second call returns the same
        /// component.
        /// </summary>
        public static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }

        public static T GetOrAddComponent<T>(Component owner) where T : Component
        {
            return GetOrAddComponent<T>(owner.gameObject);
        }

        /// <summary>
        /// With the default false the child keeps its local position, rotation and scale, so its
        /// place in the world follows the new parent.
        /// </summary>
        public static void AttachChild(GameObject parent, GameObject child, bool worldPositionStays = false)
        {
            child.transform.SetParent(parent.transform, worldPositionStays);
        }

        /// <summary>
        /// Only direct children are searched; the first one with an exactly equal name wins, and
        /// null comes back if none matches.
        /// </summary>
        public static Transform GetChildByName(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the whole subtree recursively, so every descendant gets the layer too.
        /// </summary>
        public static void SetLayer(Transform transform, int layer)
        {
            transform.gameObject.layer = layer;
            for (int i = 0; i < transform.childCount; i++)
            {
                SetLayer(transform.GetChild(i), layer);
            }
        }

        /// <summary>
        /// Limits the value to 0 through 1; for example, 1.5 becomes 1 and -0.2 becomes 0.
        /// </summary>
        public static float Clamp(float value)
        {
            return Mathf.Clamp01(value);
        }

        public static float Clamp(float value, float min, float max)
        {
            return Mathf.Clamp(value, min, max);
        }

        /// <summary>
        /// True on every frame when the left mouse button is not held, not just on the frame it is
        /// let go.
        /// </summary>
        public static bool IsReleased()
        {
            return !Input.GetMouseButton(0);
        }

        // Keeps the elements under the root a fixed depth in front of (negative) or behind it.
        public static void ForceUpdateUIElements(Transform root, float depth)
        {
            // Only direct children are moved, and only their local z changes.
            for (int i = 0; i < root.childCount; i++)
            {
                SetLocalZ(root.GetChild(i), depth);
            }
        }

        // Centres the transform on the main camera's view, at the given distance in front of the camera.
        public static void lookAtWindow(Transform transform, float distance)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                // Without a main camera the transform is left where it is.
                return;
            }
            Vector3 cameraPosition = camera.transform.position;
            // The distance is added along world z, not along the camera's facing, and the rotation
            // is not changed; for example, a camera at (1, 2, -10) with distance 10 puts the
            // transform at (1, 2, 0).
            transform.position = new Vector3(cameraPosition.x, cameraPosition.y, cameraPosition.z + distance);
        }
    }
}
