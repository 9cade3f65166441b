/*
 * Loads the mini-character tap effect prefab, instantiates it hidden under a given transform and
 * drives its particle systems together. The constructor caches the systems and their materials
 * once, and the other methods reuse those caches. PlayEffect shows the effect and starts each
 * system, and isPlay lets a caller poll for the end. Destroy must come last because it drops the
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Effect
{
	public class MiniCharTapEffect
	{
		GameObject _go;
		ParticleSystem[] _effects;
		List<Material> _materials;

		public MiniCharTapEffect(Transform targetTransForm)
		{
			// ゲームオブジェクトに張り付ける
			GameObject rootEffect = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>((int)AssetBundleFileConfig.Kind.Effect_Mini_Char_Tap, false);
			_go = GameObject.Instantiate(rootEffect) as GameObject;
			_go.transform.parent = targetTransForm;
			_go.SetActive(false);

			// エフェクト取得
			_effects = _go.GetComponentsInChildren<ParticleSystem>();

			// 座標設定
			_go.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			_go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			// マテリアル初期化
			_materials = new List<Material>();
			for (int n = 0; n < _effects.Length; ++n)
			{
				Material material = _effects[n].GetComponent<Renderer>().sharedMaterial;
				if (null != material)
				{
					// The shader is assigned on the shared material, so all renderers that use
					// that material asset get this shader too.
					material.shader = Shader.Find("00:Caltenex/TBEffectCommon");
					_materials.Add(material);
				}
			}
		}
		public void Destroy()
		{
			_materials.Clear();
			GameObject.Destroy(_go);
			_go = null;
		}
		public void SetRenderQueue(int queue)
		{
			for (int n = 0; n < _effects.Length; ++n)
			{
				Renderer render = _effects[n].GetComponent<Renderer>();
				render.sortingOrder = 0;
			}
			// _materials holds only the renderers that had a material, so it is walked on its own.
			for (int n = 0; n < _materials.Count; ++n)
			{
				_materials[n].renderQueue = queue;
			}
		}
		public void PlayEffect()
		{
			_go.SetActive(true);
			for (int n = 0; n < _effects.Length; ++n)
			{
				_effects[n].Play();
			}
		}
		public void SetActiveFalse()
		{
			_go.SetActive(false);
		}
		public bool isPlay()
		{
			// Returns true as soon as any system is still playing. It returns false once all
			// systems have stopped, or when the prefab has no particle systems.
			for (int i = 0; i < _effects.Length; i++)
			{
				if (_effects[i].isPlaying == true)
				{
					return true;
				}
			}
			return false;
		}
	}
}
