/*
 * Sets up a panel from its child objects' UITweener components without calling the base Create: it
 * stores the panel, hides it, clears ready state and callbacks, then disables every tween and
 * sorts it by tweenGroup into loop, in and out lists. In and out tweens get finished callbacks,
 * and out tweens are set to their end factor. Tweens of any other group are disabled but kept in
 * no list. When GetChildren returns null, the three lists stay null.
 */
using System.Collections.Generic;
using UnityEngine;
using brivovio;

namespace UI
{
    public class PanelControllBase: PanelBase
    {
        public override void Create(GameObject panel)
        {
            _panel = panel;
            _panel.SetActive(false);
            _ready = false;

            _uiTwLoops              = null;
            _uiTwIns                = null;
            _uiTwOuts               = null;
            _userInCallback         = null;
            _userOutCallback        = null;

            GameObject[] children = _panel.GetChildren(false);
            if (children != null)
            {
                _uiTwLoops = new List<UITweener>();
                _uiTwIns = new List<UITweener>();
                _uiTwOuts = new List<UITweener>();

                for (int ii = 0; ii < children.Length; ii++)
                {
                    UITweener[] compAry = children[ii].GetComponents<UITweener>();
                    if (compAry != null)
                    {
                        for (int jj = 0; jj < compAry.Length; jj++)
                        {
                            UITweener comp = compAry[jj];
                            comp.enabled = false;
                            comp.ignoreTimeScale = false;

                            switch (comp.tweenGroup)
                            {
                                case (int)UIdefines.TWEEN_ID.LOOP:
                                    _uiTwLoops.Add(comp);
                                    break;

                                case (int)UIdefines.TWEEN_ID.IN:
                                    comp.SetOnFinished(OnInAnimeFinished);
                                    _uiTwIns.Add(comp);
                                    break;

                                case (int)UIdefines.TWEEN_ID.OUT:
                                    // An out tween starts at factor 1.0, its end state.
                                    comp.tweenFactor = 1.0f;
                                    comp.SetOnFinished(OnOutAnimeFinished);
                                    _uiTwOuts.Add(comp);
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
