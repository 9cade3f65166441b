/*
 * Instantiates an effect prefab, chosen by a caller-supplied resource id, under a parent
 * transform. The instance stays inactive until PlayEffect turns it on and plays each particle
 * system. The particle systems and the re-shaded shared materials are cached once so that
 * SetRenderQueue and PlayEffect can reuse them. Destroy clears that cache and removes the
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Effect
{
    public class MainBG00Effect
    {
        GameObject _go;
        ParticleSystem[] _effects;

        List<Material> _materials;

        private int _lightIndex;
        public MainBG00Effect(Transform targetTransForm, int resource)
        {
            GameObject effectObject = brivovio.TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(resource, false);
            _go = GameObject.Instantiate(effectObject);
            // Copying the prefab name keeps the "(Clone)" suffix added by Instantiate off the
            // instance.
            _go.name = effectObject.name;
            _go.transform.parent = targetTransForm;
            _go.SetActive(false);
            _effects = _go.GetComponentsInChildren<ParticleSystem>();
            _go.transform.localPosition = new Vector3(0, 0, 0);
            _go.transform.localScale = new Vector3(1, 1, 1);
            _materials = new List<Material>();
            for (int i = 0; i < _effects.Length; i++)
            {
                var effect = _effects[i];
                // Changing a shared material affects every renderer using that asset; null
                // materials are not collected, so SetRenderQueue only touches real ones.
                var mat = effect.GetComponent<Renderer>().sharedMaterial;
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
            // After the first call _go is null, so a repeated Destroy skips the engine call.
            if(null != _go)
            {
                GameObject.Destroy(_go);
            }
            _go = null;
        }

        public void SetRenderQueue(int queue)
        {
            Renderer rend;
            for (int i = 0; i < _effects.Length; i++)
            {
                rend = _effects[i].GetComponent<Renderer>();
                // Sorting order is zeroed so the render queue below decides draw order.
                rend.sortingOrder = 0;
            }
            for (int i = 0; i < _materials.Count; ++i)
            {
                _materials[i].renderQueue = queue;
            }
        }

        public void PlayEffect()
        {
            // The object is activated before each particle system is told to play.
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
    }
}
