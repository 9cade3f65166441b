/*
 * Instantiates the tap effect prefab from the asset bundle manager under a parent and keeps it
 * hidden until PlayEffect moves it to a world position, shows it and restarts every particle
 * system. Callers can poll IsStoped, hide the effect with SetActiveFalse and play it again.
 * Destroy removes the instance and clears the cached materials.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Effect
{
    public class Tap00Effect
    {
        GameObject _go;
        ParticleSystem[] _effects;

        List<Material> _materials;
        public Tap00Effect(Transform targetTransForm)
        {
            GameObject effectObject = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(AssetBundleFileConfig._efTap, false, true);
            _go = GameObject.Instantiate(effectObject);
            // Copying the prefab name keeps the "(Clone)" suffix off the instance.
            _go.name = effectObject.name;
            _go.transform.parent = targetTransForm;
            _go.SetActive(false);
            _effects = _go.GetComponentsInChildren<ParticleSystem>();
            _go.transform.localPosition = new Vector3(0, 0, 0);
            _go.transform.localScale = new Vector3(1, 1, 1);
            _materials = new List<Material>();
            for (int i = 0; i < _effects.Length; i++)
            {
                // The shader swap changes the shared asset for every renderer using it; null
                // materials are not collected.
                var mat = _effects[i].GetComponent<Renderer>().sharedMaterial;
                if (mat != null)
                {
                    mat.shader = Shader.Find("00:Caltenex/TBEffectCommon");
                    _materials.Add(mat);
                }
            }
        }

        public void Destroy()
        {
            _materials.Clear();
            if (null != _go)
            {
                GameObject.Destroy(_go);
            }
            _go = null;
        }

		public void SetRenderQueue(int queue)
		{
			Renderer rend;
			// _materials is indexed by particle system index here, so this relies on every
			// particle system having added a material in the constructor.
			for (int i = 0; i < _effects.Length; i++)
			{
				rend = _effects[i].GetComponent<Renderer>();
				rend.sortingOrder = 0;
				_materials[i].renderQueue = queue;
			}
		}

		public void PlayEffect(ref Vector3 pos)
        {
            // pos is applied as a world position, not relative to the parent, and is only read.
            _go.transform.position = pos;
            _go.SetActive(true);
            for (int i = 0; i < _effects.Length; i++)
            {
                _effects[i].Play();
            }
        }
        public void SetActiveFalse()
        {
            _go.SetActive(false);
        }
        /// <summary>
        /// Returns true when the object is inactive, or when at least one particle system has
        /// stopped even if others still play. An active effect with no particle systems reports
        /// false.
        /// </summary>
        public bool IsStoped()
        {
            if(!_go.activeSelf)
            {
                return true;
            }
            bool bRet = false;

            for (int i = 0; i < _effects.Length; i++)
            {
                if (_effects[i].isStopped)
                {
                    bRet = true;
                    break;
                }
            }
            return bRet;
        }
    }
}
