/*
 * Creates a hidden particle effect for a full gauge from one of three prefabs picked by colorId
 * and attaches it under a transform. The shader on each renderer's shared material is replaced in
 * place, so the change is visible on every user of that material asset. After construction,
 * callers set the queue, play, hide and finally Destroy it.
 */
using System;
using brivovio;
using UnityEngine;
using System.Collections.Generic;

namespace Effect
{
	public class SkillGaugeMaxEffect
	{
		private GameObject _go;
		private ParticleSystem[] _effects;
		private List<Material> _materials;

		public SkillGaugeMaxEffect(Transform targetTransForm, int colorId)
		{
			// colorId 0, 1 and 2 load assets 178, 179 and 180; other values leave _go unassigned.
			switch(colorId)
			{
				case 0:
					_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(178, false));
					break;
					
				case 1:
					_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(179, false));
					break;
					
				case 2:
					_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(180, false));
					break;
					
				default:
					break;
			}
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
			// Only references are dropped; the shared material assets themselves outlive this
			// wrapper.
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

				// _materials[i] is paired with _effects[i], so both must have the same length and
				// order.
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
