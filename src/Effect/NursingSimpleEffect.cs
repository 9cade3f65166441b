/*
 * Wraps a caller-owned effect object: moves it to its parent's origin at unit scale and switches
 * each particle system's shared material to the common effect shader. The materials are only held
 * in a list that Destroy empties, and the object itself is never destroyed here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Effect
{
    public class NursingSimpleEffect
    {
        GameObject _go;

        List<Material> _materials;

        public NursingSimpleEffect(GameObject go)
        {
            _go = go;
            _go.name = go.name;
            ParticleSystem[] _effects = _go.GetComponentsInChildren<ParticleSystem>();
            _go.transform.localPosition = new Vector3(0, 0, 0);
            _go.transform.localScale = new Vector3(1, 1, 1);
            _materials = new List<Material>();
            for (int i = 0; i < _effects.Length; i++)
            {
                // A particle system whose renderer or material lookup throws is skipped silently
                // and leaves no entry in _materials.
                try
                {
                    var mat = _effects[i].GetComponent<Renderer>().sharedMaterial;
                    mat.shader = Shader.Find("00:Caltenex/TBEffectCommon");
                    _materials.Add(mat);
                }
                catch (System.Exception e) { }
            }
        }

        public void Destroy()
        {
            _materials.Clear();
        }
    }
}
