/*
 * Wraps a caller-owned effect object and re-shades each particle system's shared material. It
 * records each material's colour at full alpha and fades those materials out over time. fadeout
 * and fadeoutOff run a per-frame alpha ramp on SystemManager until time runs out or _run or
 * _faderun is cleared; fadeoutOff also hides the object at the end. reset restores the recorded
 * colours, shows the object and stops a running fade. Destroy restores the colours without
 * destroying the object. _colorDef is filled in step with _materials, and the colour methods index
 * one list by the other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Effect
{
    public class NursingEffect
    {
        GameObject _go;
        ParticleSystem[] _effects;

        List<Material> _materials;

        private bool _run;
        private bool _faderun;

        List<Color> _colorDef;
        public NursingEffect(GameObject go)
        {
            _go = go;
            _effects = _go.GetComponentsInChildren<ParticleSystem>();
            _go.transform.localPosition = new Vector3(0, 0, 0);
            _go.transform.localScale = new Vector3(1, 1, 1);
            _materials = new List<Material>();
            for (int i = 0; i < _effects.Length; i++)
            {
                // A system with no renderer or material throws here; the exception is dropped and
                // that system adds no material, so _materials can be shorter than _effects.
                try
                {
                    var mat = _effects[i].GetComponent<Renderer>().sharedMaterial;
                    mat.shader = Shader.Find("00:Caltenex/TBEffectCommon");
                    _materials.Add(mat);
                }
                catch (System.Exception e){ }
            }
            getDefColor();
            _run = true;
        }

        public void Destroy()
        {
            // Colours must be restored while _run is still true and the list is still full;
            // clearing first would leave the shared materials faded.
            resetDefColor();
            _materials.Clear();
            _run = false;
            _faderun = false;
        }

        public void SetRenderQueue(int queue)
        {
            Renderer rend;
            for (int i = 0; i < _effects.Length; i++)
            {
                rend = _effects[i].GetComponent<Renderer>();
                rend.sortingOrder = 0;
            }
            // _materials is walked on its own, since some effects may not have added a material.
            for (int i = 0; i < _materials.Count; i++)
            {
                _materials[i].renderQueue = queue;
            }
        }

        public void reset()
        {
            resetDefColor();
            _go.SetActive(true);
            // Clearing _faderun makes a running fade leave its loop on its next frame without
            // hiding the object.
            _faderun = false;
        }
        
        public void fadeout(float fadeTime)
        {
            _faderun = true;
            // The coroutine is hosted by SystemManager rather than _go, so deactivating the effect
            // object does not stop it.
            SystemManager.Instance.StartCoroutine(fadeoutControll(fadeTime,false));
        }

        public void fadeoutOff(float fadeTime)
        {
            _faderun = true;
            SystemManager.Instance.StartCoroutine(fadeoutControll(fadeTime, true));
        }

        IEnumerator fadeoutControll(float fadeTime ,bool off)
        {
            float time = fadeTime;
            // Worked example: fadeTime 2 with 0.5 s elapsed leaves time 1.5, so alpha is 0.75. The
            // loop exits once time reaches 0 or less, so a fadeTime of 0 or less never sets alpha.
            while (0 < (time -= Time.deltaTime) && _run && _faderun)
            {
                float fadeLevel = time / fadeTime;
                setAlpha(fadeLevel);
                yield return 0;
            }
            // Only a fade that is still marked running hides the object; after reset or Destroy
            // the object is left as it is.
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
        /// An effect with no particle systems reports false.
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
            // col lives outside the loop, so a material with neither property records the previous
            // entry's colour (white for the first). The entry is never applied, but it keeps both
            // lists aligned.
            Color col = new Color(1,1,1,1);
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
                // Alpha is forced to 1, so a reset always returns to full opacity.
                col.a = 1;
                _colorDef.Add(col);
            }
        }

        private void resetDefColor()
        {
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
