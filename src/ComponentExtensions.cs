/*
 * Extension helpers on any Component: list every descendant GameObject, or destroy a component of
 * a given type on the same GameObject.
 */
using System.Linq;
using UnityEngine;

public static class ComponentExtensions
{
	public static GameObject[] GetChildren(this Component self, bool includeInactive = false)
	{
		// Includes grandchildren and deeper descendants; only the component's own transform is
		// filtered out.
		return self.GetComponentsInChildren<Transform>(includeInactive).Where(c => c != self.transform).Select(c => c.gameObject).ToArray();
	}
	
	/// <summary>
	/// コンポーネントを削除する拡張メソッド
	/// </summary>
	/// <param name="self"></param>
	/// <typeparam name="T"></typeparam>
	public static void RemoveComponent<T>(this Component self) where T : Component
	{
		var comp = self.GetComponent<T>();
		MonoBehaviour.Destroy(comp);
		comp = null;
	}
}
