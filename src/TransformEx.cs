/*
 * Destroys every child of a transform; Unity removes them at the frame's end.
 */
using UnityEngine;

public static class TransformEx
{
	public static void Clear(this Transform transform)
	{
		foreach (Transform child in transform)
			Object.Destroy(child.gameObject);
	}
}
