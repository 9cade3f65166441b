/*
 * Wraps a caller-owned effect object and fades the materials of both its trail renderers and its
 * particle systems; PlayEffect and isPlay cover only the particle systems. The constructor gathers
 * trail materials first and particle materials after them, switches them to the common shader, and
 * records each colour at full alpha. fadeout and fadeoutOff run a per-frame alpha ramp on
 * SystemManager, and fadeoutOff also hides the object at the end. reset restores the colours,
 * shows the object and cancels a fade. Destroy restores the colours and blocks further colour
 * writes without destroying the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Effect
{
    public class NursingInkEffect
    {
        GameObject _go;
        ParticleSystem[] _effects;

        List<Material> _materials;

        private bool _run;
        private bool _faderun;

        List<Color> _colorDef;
        public NursingInkEffect(GameObject go)
        {
            _go = go;
            _go.name = go.name;
            _go.transform.localPosition = TBUnityUtility.Vector3Zero;
            _go.transform.localScale = TBUnityUtility.Vector3One;
            _materials = new List<Material>();

            var trails = _go.GetComponentsInChildren<TrailRenderer>();
            for (int j = 0; j < trails.Length; j++)
            {
                // Every non-null entry of a trail's sharedMaterials is collected, so one trail can
                // add several materials.
                var materials = trails[j].GetComponent<Renderer>().sharedMaterials;
                for (int i = 0; i < materials.Length; ++i)
                {
                    if (null != materials[i])
                    {
                        materials[i].shader = Shader.Find("00:Caltenex/TBEffectCommon");
                        _materials.Add(materials[i]);
                    }
                }

            }

            _effects = _go.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < _effects.Length; i++)
            {
                // A particle system whose renderer or material lookup throws is skipped, so it
                // adds no material and no default colour.
                try
                {
                    var mat = _effects[i].GetComponent<Renderer>().sharedMaterial;
                    mat.shader = Shader.Find("00:Caltenex/TBEffectCommon");
                    _materials.Add(mat);
                }
                catch (System.Exception e) { }
            }

            // Defaults are read after the shader swap, one per collected material in the same
            // order.
            getDefColor();
            _run = true;
        }

        public void Destroy()
        {
            // Restoring must come before clearing the list and dropping _run, or the shared
            // materials would keep their faded alpha.
            resetDefColor();
            _materials.Clear();
            _run = false;
            _faderun = false;
        }

        /// <summary>
        /// Unlike the particle-only wrappers, sorting orders are left alone; only the queue of each
        /// collected material, trails included, changes.
        /// </summary>
        public void SetRenderQueue(int queue)
        {
            for (int i = 0; i < _materials.Count; ++i)
            {
                _materials[i].renderQueue = queue;
            }
        }

        public void reset()
        {
            resetDefColor();
            _go.SetActive(true);
            // A fade still running sees _faderun false on its next frame and stops without hiding
            // the object.
            _faderun = false;
        }

        public void fadeout(float fadeTime)
        {
            _faderun = true;
            SystemManager.Instance.StartCoroutine(fadeoutControll(fadeTime, false));
        }

        public void fadeoutOff(float fadeTime)
        {
            _faderun = true;
            // The coroutine runs on SystemManager, so hiding _go does not cancel it.
            SystemManager.Instance.StartCoroutine(fadeoutControll(fadeTime, true));
        }

        IEnumerator fadeoutControll(float fadeTime, bool off)
        {
            float time = fadeTime;
            // Worked example: fadeTime 1 and a steady deltaTime of 0.25 give alpha 0.75, 0.5 and
            // 0.25 on successive frames, then time reaches 0 and the loop ends.
            while (0 < (time -= Time.deltaTime) && _run && _faderun)
            {
                float fadeLevel = time / fadeTime;
                setAlpha(fadeLevel);
                yield return 0;
            }
            // Hiding happens only for fadeoutOff, and only if no reset or Destroy cleared _faderun
            // during the fade.
            if (off && _faderun)
            {
                try
                {
                    _go.SetActive(false);
                }
                catch (System.Exception e) { }
            }
            yield return null;
        }

        public void PlayEffect()
        {
            for (int i = 0; i < _effects.Length; i++)
            {
                _effects[i].Play();
            }
        }

        /// <summary>
        /// True while at least one particle system is playing; trail renderers are not checked.
        /// </summary>
        public bool isPlay()
        {
            for (int i = 0; i < _effects.Length; i++)
            {
                if (_effects[i].isPlaying)
                    return true;
            }
            return false;
        }

        private void getDefColor()
        {
            // A material with neither property inherits the previous entry's colour (white for the
            // first); that entry is never applied but keeps the lists aligned.
            Color col = new Color(1, 1, 1, 1);
            _colorDef = new List<Color>();
            for (int i = 0; i < _materials.Count; ++i)
            {
                if (_materials[i].HasProperty("_TintColor"))
                {
                    col = _materials[i].GetColor("_TintColor");
                }
                else if (_materials[i].HasProperty("_Color"))
                {
                    col = _materials[i].color;
                }
                col.a = 1;
                _colorDef.Add(col);
            }
        }

        private void resetDefColor()
        {
            // Once Destroy has run (_run false), colours are no longer written.
            if (!_run && null != _colorDef)
                return;

            for (int i = 0; i < _materials.Count; ++i)
            {
                if (_materials[i].HasProperty("_TintColor"))
                {
                    _materials[i].SetColor("_TintColor", _colorDef[i]);
                }
                else if (_materials[i].HasProperty("_Color"))
                {
                    _materials[i].color = _colorDef[i];
                }
            }
        }

        /// <summary>
        /// Only alpha changes and the current RGB is kept; _TintColor takes priority over _Color
        /// when a material has both.
        /// </summary>
        private void setAlpha(float alpha)
        {
            if (!_run)
                return;
            Color col = new Color(1, 1, 1, 1);
            for (int i = 0; i < _materials.Count; ++i)
            {
                if (_materials[i].HasProperty("_TintColor"))
                {
                    col = _materials[i].GetColor("_TintColor");
                    col.a = alpha;
                    _materials[i].SetColor("_TintColor", col);
                }
                else if (_materials[i].HasProperty("_Color"))
                {
                    col = _materials[i].color;
                    col.a = alpha;
                    _materials[i].color = col;
                }
            }
        }

    }
}
