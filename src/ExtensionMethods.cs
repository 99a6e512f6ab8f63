/*
 * Holds a transform reset helper and a distance measured on the ground plane.
 */
using UnityEngine;


public static class ExtensionMethods
{
	//Reset position and rotation of transform
    public static void ResetTransformation(this Transform trans)
	{
		trans.position = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
	}

	public static float DistanceXZ(this Vector3 a, Vector3 b)
	{
		// Height is dropped, e.g. from (0,5,0) to (3,0,4) gives 5.
		return Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));
	}
}
