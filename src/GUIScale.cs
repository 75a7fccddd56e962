/*
 * IMGUI sizes are laid out for a 1280x720 screen. UpdateScale takes the screen size and keeps the
 * ratio that fits the design into it (the smaller of the two axis ratios); Scale turns a design
 * size into screen pixels. GUIUtils.ScaleSkin scales the font sizes of the skin's standard styles.
 */
using UnityEngine;

public static class GUIScale
{
	public const int DESIGN_WIDTH = 1280;
	public const int DESIGN_HEIGHT = 720;

	static float _scale = 1f;

	public static void UpdateScale(int width, int height)
	{
		_scale = Mathf.Min((float)width / DESIGN_WIDTH, (float)height / DESIGN_HEIGHT);
	}

	public static int Scale(int v)
	{
		return Mathf.RoundToInt(v * _scale);
	}
}

public static class GUIUtils
{
	// Custom styles keep their sizes: their users copy and scale them themselves.
	public static void ScaleSkin(GUISkin skin)
	{
		GUIStyle[] styles = { skin.box, skin.label, skin.textField, skin.textArea, skin.button, skin.toggle, skin.window };
		foreach (GUIStyle style in styles)
		{
			style.fontSize = GUIScale.Scale(style.fontSize);
		}
	}
}
