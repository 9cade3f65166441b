/*
 * Drives a three-combo skill particle prefab (asset 173) placed hidden under a transform, with an
 * optional timed fade-out. Each particle renderer gets its own material instance, and Destroy
 * destroys these instances explicitly. StartFadeOut arms the fade, and the caller's per-frame
 * Update then dims all materials over 20000 ms. When the fade ends, Update hides the object,
 * restores alpha to 1 and zeroes the counter, so the effect can be played again.
 */
using System;
using brivovio;
using UnityEngine;
using System.Collections.Generic;

namespace Effect
{
	public class ThreeComboSkillEffect
	{
		private GameObject _go;
		private ParticleSystem[] _effects;
		private List<Material> _materials;

		/// <summary>
		/// _fadeTime is the elapsed fade time in milliseconds and is shared by all materials;
		/// _fadeOutFlg is true while a fade-out is running.
		/// </summary>
		public float _fadeTime;
		private bool _fadeOutFlg;

		public ThreeComboSkillEffect(Transform targetTransForm)
		{
			_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(173, false));
			_go.transform.parent = targetTransForm;

			_go.SetActive(false);

			_effects = _go.GetComponentsInChildren<ParticleSystem>();

			// Set UI
			_go.transform.localPosition = new Vector3(0, 0, 0);
			_go.transform.localScale = new Vector3(1, 1, 1);

			_fadeTime = 0f;
			_fadeOutFlg = false;

			_materials = new List<Material>();
			for (int i = 0; i < _effects.Length; i++)
			{
				Material mat = _effects[i].GetComponent<Renderer>().material;
				mat.shader = Shader.Find("00:Caltenex/TBEffectCommon");

				_materials.Add(mat);
			}
		}

		public void Destroy()
		{
			for (int i = 0; i < _materials.Count; i++)
			{
				UnityEngine.Object.DestroyImmediate(_materials[i]);
			}
			_materials.Clear();

			UnityEngine.Object.Destroy(_go);
			_go = null;
		}

		public void Update(float deltaTime)
		{
			bool isEnd = false;
			if (_fadeOutFlg)
			{
				// Returns true once any material's alpha has dropped to 0.
				isEnd = UpdateAlpha(deltaTime, 20000, 0);
				if (isEnd)
				{
					_fadeOutFlg = false;

					SetActiveFalse();
					// Alpha is restored after hiding so the next PlayEffect, which does not touch
					// alpha itself, starts opaque.
					InitAlpha();

					_fadeTime = 0f;
				}
			}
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

		public void StartFadeOut()
		{
			_fadeOutFlg = true;
		}
		/// <summary>
		/// Private here, so outside code can hide this effect only by letting a fade-out finish or
		/// by destroying it.
		/// </summary>
		private void SetActiveFalse()
		{
			_go.SetActive(false);
		}

		public static float UpdateAlpha(ref float elapsedTime, float deltaTime, float fadeTime, float fromAlpha)
		{
			elapsedTime += deltaTime * 1000;
			elapsedTime = (fadeTime < elapsedTime) ? fadeTime : elapsedTime;

			// Linear in the remaining time: fadeTime 20000 and elapsed 15000 leave a quarter of
			// fromAlpha, such as 0.25 from 1.
			float newAlpha = fromAlpha * (fadeTime - elapsedTime) / fadeTime;
			newAlpha = (0.001f > newAlpha) ? 0.0f : newAlpha;

			return newAlpha;
		}                    

		public bool UpdateAlpha(float deltaTime, float fadeTime, float toAlpha)
		{
			bool isEnd = false;

			float startTime = _fadeTime;
			Color color = new Color(1, 1, 1, 1);
			for (int i = 0; i < _materials.Count; i++)
			{
				if (_materials[i].HasProperty("_TintColor"))
				{
					color = _materials[i].GetColor("_TintColor");
				}
				else
				{
					color = _materials[i].color;
				}

				// Every material starts from the same saved time; each material fades from its own
				// current alpha.
				_fadeTime = startTime;
				float alpha = UpdateAlpha(ref _fadeTime, deltaTime, fadeTime, color.a);
				if (toAlpha >= alpha)
				{
					alpha = toAlpha;
					isEnd = true;
				}

				color.a = alpha;

				if (_materials[i].HasProperty("_TintColor"))
				{
					_materials[i].SetColor("_TintColor", color);
				}
				else
				{
					_materials[i].color = color;
				}
			}

			return isEnd;
		}
		private void InitAlpha()
		{
			Color color = new Color(1, 1, 1, 1);
			for (int i = 0; i < _materials.Count; i++)
			{
				if (_materials[i].HasProperty("_TintColor"))
				{
					color = _materials[i].GetColor("_TintColor");
				}
				else
				{
					color = _materials[i].color;
				}

				color.a = 1f;

				if (_materials[i].HasProperty("_TintColor"))
				{
					_materials[i].SetColor("_TintColor", color);
				}
				else
				{
					_materials[i].color = color;
				}
			}
		}
	}
}
