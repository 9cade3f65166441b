/*
 * Adds Transform extension methods. The search methods pass straight through to the static methods
 * of brivovio.TBmonoBehaviour, and the setters change single components of localPosition or
 * replace localScale.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Transform helpers: the path searches of TBmonoBehaviour as extension methods, and setters for
/// the local position and scale.
/// </summary>
public static class TBtransform
{
	public static GameObject SearchAssignPass(this Transform t, string pass)
	{
		return brivovio.TBmonoBehaviour.SearchAssignPass(t, pass);
	}

	public static T SearchAssignPass<T>(this Transform t, string pass) where T : Component
	{
		return brivovio.TBmonoBehaviour.SearchAssignPass<T>(t, pass);
	}

	public static Transform SearchTrnasform(this Transform t, string name)
	{
		return brivovio.TBmonoBehaviour.SearchTrnasform(t, name);
	}

	public static void SearchTrnasform<T>(this Transform t, ref List<T> ref_components) where T : Component
	{
		brivovio.TBmonoBehaviour.SearchTrnasform<T>(t, ref ref_components);
	}

	public static void SetLocalPositionX(this Transform t, float x)
	{
		// localPosition returns a copy of the Vector3 struct, so the component is changed on a
		// local and then assigned back; assigning t.localPosition.x directly does not compile.
		Vector3 pos = t.localPosition;
		pos.x = x;
		t.localPosition = pos;
	}

	public static void SetLocalPositionY(this Transform t, float y)
	{
		Vector3 pos = t.localPosition;
		pos.y = y;
		t.localPosition = pos;
	}

	public static void SetLocalScaleXYZ(this Transform t, float x, float y, float z)
	{
		t.localScale = new Vector3(x, y, z);
	}
}
