/*
 * Manages three separate particle prefabs (assets 165, 166 and 167), each created hidden under the
 * same transform and started independently by PlayEffect, PlayEffect_01 and PlayEffect_02. Each
 * keeps its own particle array and shared-material list. SetRenderQueue applies one queue value to
 * all three. SetActiveFalse hides only the first object, so the other two stay active once played
 * until Destroy removes all three.
 */
using System;
using brivovio;
using UnityEngine;
using System.Collections.Generic;

namespace Effect
{
	public class WordOutEffect
	{
		/// <summary>
		/// _go, _go_01 and _go_02 are the instances of assets 165, 166 and 167; the _effects and
		/// _materials fields with the same suffix belong to each instance.
		/// </summary>
		private GameObject _go;
		private GameObject _go_01;
		private GameObject _go_02;
		private ParticleSystem[] _effects;
		private ParticleSystem[] _effects_01;
		private ParticleSystem[] _effects_02;
		private List<Material> _materials;
		private List<Material> _materials_01;
		private List<Material> _materials_02;

		public WordOutEffect(Transform targetTransForm)
		{
			_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(165, false));
			// Parenting keeps the world transform, so each instance gets its local position and
			// scale reset after it is attached.
			_go.transform.parent = targetTransForm;

			_go.SetActive(false);

			_effects = _go.GetComponentsInChildren<ParticleSystem>();

			// Set UI
			_go.transform.localPosition = new Vector3(0, 0, 0);
			_go.transform.localScale = new Vector3(1, 1, 1);
			
			_materials = new List<Material>();
			for (int i = 0; i < _effects.Length; i++)
			{
				// Shared materials are changed in place, so the shader swap persists on the
				// material asset and affects its other users.
				Material mat = _effects[i].GetComponent<Renderer>().sharedMaterial;
				
				if(mat != null)
				{
					mat.shader = Shader.Find("00:Caltenex/TBEffectCommon");

					_materials.Add(mat);
				}
			}
			
			// The second and third instances repeat the first one's setup: parent, hide, collect
			// particles, reset the local transform and swap shaders.
			_go_01 = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(166, false));
			_go_01.transform.parent = targetTransForm;

			_go_01.SetActive(false);

			_effects_01 = _go_01.GetComponentsInChildren<ParticleSystem>();

			// Set UI
			_go_01.transform.localPosition = new Vector3(0, 0, 0);
			_go_01.transform.localScale = new Vector3(1, 1, 1);

			_materials_01 = new List<Material>();
			for (int i = 0; i < _effects_01.Length; i++)
			{
				Material mat = _effects_01[i].GetComponent<Renderer>().sharedMaterial;
				
				if(mat != null)
				{
					mat.shader = Shader.Find("00:Caltenex/TBEffectCommon");

					_materials_01.Add(mat);
				}
			}
			
			_go_02 = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(167, false));
			_go_02.transform.parent = targetTransForm;

			_go_02.SetActive(false);

			_effects_02 = _go_02.GetComponentsInChildren<ParticleSystem>();

			// Set UI
			_go_02.transform.localPosition = new Vector3(0, 0, 0);
			_go_02.transform.localScale = new Vector3(1, 1, 1);

			_materials_02 = new List<Material>();
			for (int i = 0; i < _effects_02.Length; i++)
			{
				Material mat = _effects_02[i].GetComponent<Renderer>().sharedMaterial;
				
				if(mat != null)
				{
					mat.shader = Shader.Find("00:Caltenex/TBEffectCommon");

					_materials_02.Add(mat);
				}
			}
		}

		public void Destroy()
		{
			// Clearing only drops references; the shared material assets are not destroyed.
			_materials.Clear();
			_materials_01.Clear();
			_materials_02.Clear();

			UnityEngine.Object.Destroy(_go);
			UnityEngine.Object.Destroy(_go_01);
			UnityEngine.Object.Destroy(_go_02);
			
			_go = null;
			_go_01 = null;
			_go_02 = null;
		}

		public void SetRenderQueue(int queue)
		{
			// Each group's materials are indexed by particle position, so every renderer in all
			// three prefabs needs a shared material.
			for (int i = 0; i < _effects.Length; i++)
			{
				Renderer renderer = _effects[i].GetComponent<Renderer>();
				renderer.sortingOrder = 0;

				_materials[i].renderQueue = queue;
			}
			
			for (int i = 0; i < _effects_01.Length; i++)
			{
				Renderer renderer = _effects_01[i].GetComponent<Renderer>();
				renderer.sortingOrder = 0;

				_materials_01[i].renderQueue = queue;
			}
			
			for (int i = 0; i < _effects_02.Length; i++)
			{
				Renderer renderer = _effects_02[i].GetComponent<Renderer>();
				renderer.sortingOrder = 0;

				_materials_02[i].renderQueue = queue;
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
		
		/// <summary>
		/// Works without PlayEffect having been called; each instance is activated on its own.
		/// </summary>
		public void PlayEffect_01()
		{
			_go_01.SetActive(true);

			for (int effectNo = 0; effectNo < _effects_01.Length; effectNo++)
			{
				_effects_01[effectNo].Play();
			}
		}
		
		public void PlayEffect_02()
		{
			_go_02.SetActive(true);

			for (int effectNo = 0; effectNo < _effects_02.Length; effectNo++)
			{
				_effects_02[effectNo].Play();
			}
		}

		public void SetActiveFalse()
		{
			_go.SetActive(false);
		}
	}
}
