// A plain stand-in for Unity's engine.
using System.Collections.Generic;

namespace UnityEngine
{
	// Projects orthographically along the camera's forward (+Z turned by its rotation).
	public class Camera : Behaviour
	{
		private static readonly List<Camera> ourCameras = new List<Camera>();

		private bool myHasCustomProjection;
		private Matrix4x4 myCustomProjection;

		public Camera()
		{
			ourCameras.Add(this);
		}

		public static Camera main
		{
			get
			{
				ourCameras.RemoveAll(camera => camera == null);
				List<Camera> active = ourCameras.FindAll(camera => camera.isActiveAndEnabled);
				Camera tagged = active.Find(camera => camera.tag == "MainCamera");
				// Unity gives null when no enabled camera is tagged MainCamera, but this stub
				// falls back to the first active camera.
				return tagged != null ? tagged : active.Count > 0 ? active[0] : null;
			}
		}

		/// <summary>
		/// Defaults to orthographic, unlike a new Unity camera, which starts in perspective.
		/// </summary>
		public bool orthographic { get; set; } = true;

		public float orthographicSize { get; set; } = 5f;

		public float nearClipPlane { get; set; } = 0.3f;

		public float farClipPlane { get; set; } = 1000f;

		public int cullingMask { get; set; } = -1;

		public Color backgroundColor { get; set; }

		public RenderTexture targetTexture { get; set; }

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (myHasCustomProjection)
				{
					return myCustomProjection;
				}
				Matrix4x4 matrix = new Matrix4x4();
				matrix.m00 = 1f / (orthographicSize * Aspect());
				matrix.m11 = 1f / orthographicSize;
				matrix.m22 = -2f / (farClipPlane - nearClipPlane);
				matrix.m23 = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
				matrix.m33 = 1f;
				return matrix;
			}
			set
			{
				myCustomProjection = value;
				myHasCustomProjection = true;
			}
		}

		public void ResetProjectionMatrix()
		{
			myHasCustomProjection = false;
		}

		/// <summary>
		/// Does nothing here, whereas Unity draws the camera's view into its target.
		/// </summary>
		public void Render()
		{
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 viewport = ScreenToViewportPoint(position);
			Matrix4x4 projection = projectionMatrix;
			Vector3 local = new Vector3((viewport.x * 2f - 1f) / projection.m00, (viewport.y * 2f - 1f) / projection.m11, viewport.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Matrix4x4 projection = projectionMatrix;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((local.x * projection.m00 + 1f) / 2f, (local.y * projection.m11 + 1f) / 2f, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.rotation * new Vector3(0f, 0f, 1f));
		}

		private float Aspect()
		{
			return (float)Screen.width / Screen.height;
		}
	}
}
