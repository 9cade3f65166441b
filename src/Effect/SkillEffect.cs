/*
 * Plays a skill particle prefab (asset 172) under a transform and can fade it out over time. The
 * constructor takes a per-renderer material instance for each particle system, so alpha changes
 * touch only this effect, and Destroy must destroy those materials itself. After StartFadeOut,
 * each call to Update lowers every material's alpha. When a material reaches zero, Update hides
 * the object and restores alpha to 1, so a later PlayEffect starts opaque.
 */
using System;
using System.Collections.Generic;
using brivovio;
using UnityEngine;

namespace Effect
{
	public class SkillEffect
	{
		private GameObject _go;
		private ParticleSystem[] _effects;
		private List<Material> _materials;

		/// <summary>
		/// _fadeTime is the elapsed fade time in milliseconds; _fadeOutFlg is set by StartFadeOut
		/// and cleared when the fade ends.
		/// </summary>
		public float _fadeTime;private bool _fadeOutFlg;

		public SkillEffect(Transform targetTransForm)
		{
			_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(172, false));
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
				// Renderer.material returns an instance for this renderer, so the list holds one
				// material per particle system in the same order as _effects.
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
				// Fades toward alpha 0 over 20000 ms; nothing happens until StartFadeOut has set
				// the flag.
				isEnd = UpdateAlpha(deltaTime, 20000, 0);
				if (isEnd)
				{
					_fadeOutFlg = false;

					SetActiveFalse();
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
		public void SetActiveFalse()
		{
			_go.SetActive(false);
		}

		public static float UpdateAlpha(ref float elapsedTime, float deltaTime, float fadeTime, float fromAlpha)
		{
			// Turns deltaTime from seconds into milliseconds, caps the total at fadeTime and
			// scales fromAlpha by the time left. Values under 0.001 snap to 0. Example: fadeTime
			// 20000, elapsed 0, deltaTime 0.5 and fromAlpha 1 give elapsed 500 and alpha 0.975.
			elapsedTime += deltaTime * 1000;
			elapsedTime = (fadeTime < elapsedTime) ? fadeTime : elapsedTime;

			float newAlpha = fromAlpha * (fadeTime - elapsedTime) / fadeTime;
			newAlpha = (0.001f > newAlpha) ? 0.0f : newAlpha;

			return newAlpha;
		}                    

		/// <summary>
		/// All materials share the single _fadeTime counter, which advances once per call
		/// regardless of how many materials there are.
		/// </summary>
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

				// The current alpha is passed in as fromAlpha, so each frame scales the value that
				// has already faded. isEnd becomes true once any material is at or below toAlpha;
				// with no materials it stays false.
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
