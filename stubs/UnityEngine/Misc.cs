// Stand-in for the Unity 4.6 engine: Ray, LayerMask, UIVertex and the engine's small enums.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

		public Vector3 GetPoint(float distance)
		{
			return m_Origin + m_Direction * distance;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction);
		}
	}

	public struct LayerMask
	{
		// The layers every project has; the rest are unnamed here.
		static readonly string[] s_LayerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.m_Mask = intVal;
			return m;
		}

		/// <summary>
		/// Only the built-in layer names above are known, so a layer the project names gives -1
		/// here, unlike Unity, which also finds the layers named in the project's settings.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_LayerNames.Length; i++)
			{
				if (s_LayerNames[i] == layerName)
					return i;
			}
			return -1;
		}
	}

	/// <summary>
	/// One vertex of UI geometry as a CanvasRenderer takes it.
	/// </summary>
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;

		/// <summary>
		/// A white vertex at the origin, the start of every generated vertex.
		/// </summary>
		public static readonly UIVertex simpleVert = new UIVertex
		{
			position = Vector3.zero,
			color = new Color32(255, 255, 255, 255),
			uv0 = Vector2.zero,
			uv1 = Vector2.zero,
		};
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight,
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSave = 4,
		NotEditable = 8,
		HideAndDontSave = HideInHierarchy | DontSave | NotEditable,
		DontUnloadUnusedAsset = 32,
	}

	public enum Space
	{
		World,
		Self,
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception,
	}

	public enum HorizontalWrapMode
	{
		Wrap,
		Overflow,
	}

	public enum VerticalWrapMode
	{
		Truncate,
		Overflow,
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace,
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Color = 2,
		Depth = 3,
		Nothing = 4,
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
	}
}
