/*
 * Loads one of two cut-in particle prefabs from the asset bundle manager and places a hidden copy
 * under the given transform. It then swaps the shader on the shared material of each child
 * particle renderer. Callers set the render queue, start the effect with PlayEffect, hide it with
 * SetActiveFalse and release it with Destroy. Destroy nulls the instance, so no other method may
 * be used after it.
 */
using System;
using brivovio;
using UnityEngine;
using System.Collections.Generic;

namespace Effect
{
	/// <summary>
	/// キャラクター出現演出
	/// </summary>
	public class CharaOpenEffect
	{
		public enum CutInState
		{
			CUTIN_00,
			CUTIN_01
		}

		private GameObject _go;
		private ParticleSystem[] _effects;
		private List<Material> _materials;

		public CharaOpenEffect(Transform targetTransForm, CutInState state)
		{
			int assetBundleId = 0;
			// CUTIN_00 loads asset 86 and CUTIN_01 loads asset 87; any other value leaves the id
			// at 0.
			switch(state)
			{
				case CutInState.CUTIN_00:
					assetBundleId = 86;
					break;
					
				case CutInState.CUTIN_01:
					assetBundleId = 87;
					break;

				default:
					break;
			}
			_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(assetBundleId, false));
			// Assigning transform.parent keeps the world transform, so the local position and
			// scale are reset after parenting.
			_go.transform.parent = targetTransForm;

			_go.SetActive(false);

			_effects = _go.GetComponentsInChildren<ParticleSystem>();

			// Set UI
			_go.transform.localPosition = new Vector3(0, 0, 0);
			_go.transform.localScale = new Vector3(1, 1, 1);
			
			_materials = new List<Material>();
			for (int i = 0; i < _effects.Length; i++)
			{
				Material mat = _effects[i].GetComponent<Renderer>().sharedMaterial;
				
				if(mat != null)
				{
					mat.shader = Shader.Find("00:Caltenex/TBEffectCommon");

					_materials.Add(mat);
				}
			}
		}

		public void  Destroy()
		{
			_materials.Clear();

			UnityEngine.Object.Destroy(_go);
			_go = null;
		}

		public void SetRenderQueue(int queue)
		{
			for (int i = 0; i < _effects.Length; i++)
			{
				Renderer renderer = _effects[i].GetComponent<Renderer>();
				renderer.sortingOrder = 0;
			}
			
			// Materials are walked in their own loop because the list skips renderers that had no
			// shared material and can be shorter than _effects.
			for (int i = 0; i < _materials.Count; i++)
			{
				_materials[i].renderQueue = queue;
			}
		}

		public void PlayEffect()
		{
			_go.SetActive(true);

			for (int effectNo = 0; effectNo < _effects.Length; effectNo++)
			{
				_effects[effectNo].Play();
			}
		}
		
		public void SetActiveFalse()
		{
			_go.SetActive(false);
		}
	}
}
