/*
 * Shorthands that read the width, height and size of a RectTransform's own rect rather than its
 * sizeDelta.
 */
using UnityEngine;

public static class RectTransformExtensions
{
	public static float GetWidth(this RectTransform rt)
	{
		return rt.rect.width;
	}

	public static float GetHeight(this RectTransform rt)
	{
		return rt.rect.height;
	}

	public static Vector2 GetSize(this RectTransform rt)
	{
		return rt.rect.size;
	}
}
