// Stand-in for Unity's Camera and Screen (no engine here: projection math only, nothing is rendered)
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;

		float? _aspect;

		/// <summary>Width / height; follows the screen unless set.</summary>
		public float aspect { get => _aspect ?? (float)Screen.width / Screen.height; set => _aspect = value; }

		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		/// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera any = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (!c.isActiveAndEnabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (any == null) any = c;
				}
				return any;
			}
		}

		// Camera space: x right, y up, z = distance in front of the camera.
		Vector3 ToCameraSpace(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = ToCameraSpace(position);
			float halfHeight = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (halfHeight == 0f) return new Vector3(0.5f, 0.5f, p.z);
			return new Vector3(p.x / (halfHeight * aspect) * 0.5f + 0.5f, p.y / halfHeight * 0.5f + 0.5f, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
	}

	/// <summary>The phone screen; the host may set its size (a portrait 1080x1920 phone by default).</summary>
	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}
}
