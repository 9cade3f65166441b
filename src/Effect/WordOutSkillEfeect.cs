/*
 * Creates one hidden skill particle effect, choosing among four prefabs by colorId. It offers the
 * same play, hide, render queue and destroy calls as the other effect wrappers. Shaders are
 * swapped on shared materials, so the change reaches every renderer that uses those material
 * assets.
 */
using System;
using brivovio;
using UnityEngine;
using System.Collections.Generic;

namespace Effect
{
	public class WordOutSkillEfeect
	{
		/// <summary>
		/// The int colorId is cast straight to this enum, so 0 to 3 map to RED, GREEN, BULE and
		/// THREE in declaration order.
		/// </summary>
		private enum ColorType
		{
			RED,
			GREEN,
			BULE,
			THREE
		}
		
		private GameObject _go;
		private ParticleSystem[] _effects;
		private List<Material> _materials;

		public WordOutSkillEfeect(Transform targetTransForm, int colorId)
		{
			// RED, GREEN, BULE and THREE load assets 168 to 171; values outside 0 to 3 fall to
			// default and assign nothing.
			switch((ColorType)colorId)
			{
				case ColorType.RED:
					_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(168, false));
					break;
					
				case ColorType.GREEN:
					_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(169, false));
					break;
					
				case ColorType.BULE:
					_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(170, false));
					break;
					
				case ColorType.THREE:
					_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(171, false));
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
			_materials.Clear();

			// Object.Destroy takes effect at the end of the frame, but _go is nulled at once, so
			// no method may be used on this wrapper afterwards.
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
	}
}
