/*
 * Plays a particle prefab chosen by asset id under a transform, lets the caller fade it out and
 * reports when it has finished. Each renderer gets its own material instance, which Destroy
 * destroys explicitly. PlayEffect restores full alpha and clears IsEndEffect. After StartFadeOut,
 * each call to Update fades every material toward zero over 5000 ms, then hides the object and
 * sets IsEndEffect.
 */
using System;
using brivovio;
using UnityEngine;
using System.Collections.Generic;

namespace Effect
{
	public class SkillInEffect
	{
		private GameObject _go;
		private ParticleSystem[] _effects;
		private List<Material> _materials;

		public float _fadeTime;
		private bool _fadeOutFlg;

		/// <summary>
		/// Starts false, turns true when a fade-out completes, and is cleared again by every
		/// PlayEffect.
		/// </summary>
		private bool _isEndEffect;
		public bool IsEndEffect {
			get {
				return _isEndEffect;
			}
		}

		public SkillInEffect(Transform targetTransForm, int assetBundleId)
		{
			_go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(assetBundleId, false));
			_go.transform.parent = targetTransForm;

			_go.SetActive(false);

			_effects = _go.GetComponentsInChildren<ParticleSystem>();

			// Set UI
			_go.transform.localPosition = new Vector3(0, 0, 0);
			_go.transform.localScale = new Vector3(1, 1, 1);

			_fadeTime = 0f;
			_fadeOutFlg = false;
			_isEndEffect = false;

			_materials = new List<Material>();
			for (int i = 0; i < _effects.Length; i++)
			{
				// Renderer.material hands back a per-renderer copy, so alpha edits here never
				// reach other users of the source material.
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
				// With deltaTime 0.1, each call moves the shared counter on by 100 ms, so an
				// uninterrupted fade takes 50 calls at most.
				isEnd = UpdateAlpha(deltaTime, 5000, 0);
				if (isEnd)
				{
					_fadeOutFlg = false;
					_isEndEffect = true;

					SetActiveFalse();

					// Alpha stays at its faded value; PlayEffect restores it through InitAlpha
					// before the next run.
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
			// Restoring alpha before activation keeps a replay after a finished fade from starting
			// invisible.
			InitAlpha();

			_go.SetActive(true);

			for (int effectNo = 0; effectNo < _effects.Length; effectNo++)
			{
				_effects[effectNo].Play();
			}

			_isEndEffect = false;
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
			// Example with fadeTime 5000: elapsed 4000 plus deltaTime 0.5 gives 4500, and
			// fromAlpha 0.8 yields 0.8 × 500 / 5000 = 0.08. Once elapsed reaches 5000 the result
			// is 0.
			elapsedTime += deltaTime * 1000;
			elapsedTime = (fadeTime < elapsedTime) ? fadeTime : elapsedTime;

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

				// Resetting to startTime gives every material the same elapsed time, so after the
				// loop the counter has moved on by one deltaTime, not one per material.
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
