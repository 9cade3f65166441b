/*
 * Wraps one particle prefab (asset 183) created hidden under a transform, with play, hide, render
 * queue and destroy calls. It also offers isPlay, so a caller can poll whether the effect is still
 * running.
 */
using System;
using brivovio;
using UnityEngine;
using System.Collections.Generic;

namespace Effect
{
	public class WordRightEffect
	{
		private GameObject _go;
		private ParticleSystem[] _effects;
		private List<Material> _materials;

		public WordRightEffect(Transform targetTransForm)
		{
			_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(183, false));
			// Parenting keeps the world transform, hence the local position and scale reset that
			// follows.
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
					// The shader swap stays on the shared material asset after Destroy.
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
		
		
		public bool isPlay()
		{
			// Stops at the first particle system still playing; returns false when none are
			// playing or there are no particle systems.
			bool isPlay = false;
			
            for (int effectNo = 0; effectNo < _effects.Length; effectNo++)
			{
				if(_effects[effectNo].isPlaying)
				{
					isPlay = true;
					break;
				}
			}
			
			return isPlay;
		}
	}
}
