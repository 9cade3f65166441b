/*
 * Builds a hidden gauge particle effect from one of three prefabs chosen by colorId and parents it
 * under the given transform. It edits each renderer's shared material in place. The shader swap
 * and render queue therefore also reach other renderers that use the same material asset, and
 * Destroy only drops the list instead of destroying the materials.
 */
using System;
using brivovio;
using UnityEngine;
using System.Collections.Generic;

namespace Effect
{
	public class SkillGaugeEffect
	{
		private GameObject _go;
		private ParticleSystem[] _effects;
		private List<Material> _materials;

		public SkillGaugeEffect(Transform targetTransForm, int colorId)
		{
			// colorId 0, 1 and 2 select assets 174, 175 and 176; no other value assigns _go.
			switch(colorId)
			{
				case 0:
					_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(174, false));
					break;
					
				case 1:
					_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(175, false));
					break;
					
				case 2:
					_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(176, false));
					break;

				default:
					break;
			}
			// Parenting keeps the world transform, which is why the local position and scale are
			// reset afterwards.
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

		public void Destroy()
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

				// Materials are indexed by particle system position, which matches _effects only
				// while every renderer has a shared material.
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
