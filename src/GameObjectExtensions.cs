/*
 * GameObject versions of the same helpers, plus a layer setter that walks the transform hierarchy
 * depth first, recursing into each child.
 */
using System.Linq;
using UnityEngine;

public static class GameObjectExtensions
{
	public static GameObject[] GetChildren(this GameObject self, bool includeInactive = false)
	{
		// GetComponentsInChildren returns the whole subtree, so the result holds all descendants,
		// not just direct children.
		return self.GetComponentsInChildren<Transform>(includeInactive).Where(c => c != self.transform).Select(c => c.gameObject).ToArray();
	}

	/// <summary>   
	/// 指定のGameObjectおよびその子のレイヤーを再帰的に設定する   
	/// </summary>   
	/// <param name="layer">>新しく設定するレイヤー</param>   
	/// <param name="needSetChildrens">子のレイヤーを設定するかどうかのフラグ。falseの場合は最上位のレイヤーのみ設定する</param>   
	public static void SetLayer(this GameObject self, int layer, bool needSetChildrens = true)
	{
		if (null == self)
		{
			return;
		}
		self.layer = layer;
		if (!needSetChildrens)
		{
			return;
		}
		
		// Enumerating a Transform yields its direct children; the recursive call handles each
		// child's own subtree.
		foreach (Transform trans in self.transform) 
		{ 
			SetLayer(trans.gameObject, layer, needSetChildrens); 
		}   
	}

	/// <summary>
	/// コンポーネントを削除する拡張メソッド
	/// </summary>
	/// <param name="self"></param>
	/// <typeparam name="T"></typeparam>
	public static void RemoveComponent<T>(this GameObject self) where T : Component
	{
		// Only the first component of type T is destroyed, and Destroy takes effect after the
		// current Update loop.
		var comp = self.GetComponent<T>();
		MonoBehaviour.Destroy(comp);
		comp = null;
	}
}
