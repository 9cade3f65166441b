/*
 * Loads one of four particle effect prefabs from the asset bundle manager and places the instance
 * under a given parent. It stays hidden until PlayEffect shows it and starts every particle
 * system. The constructor caches the particle systems and their shared materials once, and the
 * other methods work on those cached arrays, so it must run first and Destroy should be last.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Effect
{
    public class FormationDropEffect
    {
        GameObject _go;
        ParticleSystem[] _effects;

        List<Material> _materials;
        public FormationDropEffect(Transform targetTransForm, int key)
        {
            // Worked choice: key 0 loads asset 130, key 1 loads 131, key 2 loads 132, and any
            // other key falls back to 133.
            int effectid = 133;
            if(key == (int)ColorState.RED)
            {
                effectid = 130;
            }
            else if (key == (int)ColorState.GREEN)
            {
                effectid = 131;
            }
            else if (key == (int)ColorState.BLUE)
            {
                effectid = 132;
            }
            _go = GameObject.Instantiate(brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(effectid, false));
            _go.transform.parent = targetTransForm;
            _go.SetActive(false);
            _effects = _go.GetComponentsInChildren<ParticleSystem>();
            // Assigning the parent keeps the world pose, so the local position and scale are reset
            // afterwards to put the effect on the parent's origin at unit scale.
            _go.transform.localPosition = new Vector3(0, 0, 0);
            _go.transform.localScale = new Vector3(1, 1, 1);
            _materials = new List<Material>();
            for (int i = 0; i < _effects.Length; i++)
            {
                // sharedMaterial is the material asset itself, so this shader swap and later
                // render queue changes reach every renderer using it; null materials are skipped
                // and stay out of _materials.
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
            GameObject.Destroy(_go);
            _go = null;
        }

        /// <summary>
        /// Every particle renderer goes to sorting order 0, so draw order is decided by the render
        /// queue set on each collected material.
        /// </summary>
        public void SetRenderQueue(int queue)
        {
            Renderer rend;
            for (int i = 0; i < _effects.Length; i++)
            {
                rend = _effects[i].GetComponent<Renderer>();
                rend.sortingOrder = 0;
            }
            for (int i = 0; i < _materials.Count; ++i)
            {
                _materials[i].renderQueue = queue;
            }
        }

        public void PlayEffect()
        {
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
        /// Maps the constructor key to an effect asset; values outside 0 to 2 get the default
        /// asset.
        /// </summary>
        enum ColorState
        {
            RED = 0,
            GREEN = 1,
            BLUE = 2,
        };
    }
}
