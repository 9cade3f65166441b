/*
 * Base MonoBehaviour with static helpers for creating a GameObject with a component and for
 * finding transforms or components in a hierarchy. Lookups go either by exact name through a
 * depth-first recursive walk or by a relative path through Transform.Find.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace brivovio
{
	//	@B シーン中で利用する基本クラス
	public class TBmonoBehaviour : MonoBehaviour
	{
		//------------------------------------------------------------------------------
		/// <summary>
		/// シーン上にGameObjectを作成
		/// </summary>
		/// <returns>シーンオブジェクト</returns>
		/// <param name="name">GameObject名</param>
		/// <param name="parent">親Object</param>
		/// <typeparam name="T">追加するコンポーネント型</typeparam>
		//------------------------------------------------------------------------------
		public static T CreateGameObject<T>(string name, GameObject parent = null) where T : TBmonoBehaviour
		{
			GameObject gameObj = new GameObject(name);
			
			T obj = gameObj.AddComponent<T>();
			if(parent != null) {
				// Assigning transform.parent keeps the new object's world position; with no parent
				// it stays at the scene root.
				gameObj.transform.parent = parent.transform;
			}
			return obj;
		}
		
		public static Transform SearchTrnasform(Transform t, string name)
		{
			// 自分と名前が同じかどうか・・・
			if(t.name.Equals(name) == true) {
				return t;
			}
			// 子供がいるかどうか・・・
			for(int i = 0; i < t.childCount; ++i) {
				Transform child = t.GetChild(i);
				if(child != null) {
					Transform rest = SearchTrnasform(child, name);
					if(rest != null) {
						return rest;
					}
				}
			}
			return null;
		}
		
		public static T SearchTrnasform<T>(Transform t, string name)
		{
			// 自分と名前が同じかどうか・・・
			if(t.name.Equals(name) == true) {
				// The first name match ends the search and returns whatever GetComponent gives
				// there, possibly null, without looking further.
				T obj = t.GetComponent<T>();
				return obj;
			}
			// 子供がいるかどうか・・・
			for(int i = 0; i < t.childCount; ++i) {
				Transform child = t.GetChild(i);
				if(child != null) {
					T obj = SearchTrnasform<T>(child, name);
					if(obj != null) {
						return obj;
					}
				}
			}
			return default(T);
		}

		public static T SearchAssignPass<T>(Transform t, string pass) where T : UnityEngine.Component
		{
			// pass is a slash-separated path relative to t, as Transform.Find expects; a missing
			// path returns null.
			var child = t.Find(pass);
			if(child != null) {
				var obj = child.GetComponent<T>();
				return obj;
			}
			return null;
		}

		public static GameObject SearchAssignPass(Transform t, string pass)
		{
			var child = t.Find(pass);
			if(child != null) {
				return child.gameObject;
			}
			return null;
		}

		public static void SearchTrnasform<T>(Transform i_t, ref List<T> ref_components) where T : Component
		{
			// コンポーネント
			T[] components = i_t.GetComponents<T>();
			
			if(components != null &&
			   components.Length > 0) {
				// Appends without clearing, so the caller's list must exist and keeps earlier
				// entries. Results come parent first, then each child's subtree, inactive objects
				// included.
				ref_components.AddRange(components);
			}
			
			// 子供がいるかどうか・・・
			for(int i = 0; i < i_t.childCount; ++i) {
				Transform child = i_t.GetChild(i);
				if(child != null) {
					SearchTrnasform<T>(child, ref ref_components);
				}
			}
		}
	}
}
