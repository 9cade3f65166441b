/*
 * Wraps a cloned UI panel prefab and drives its show and hide tweens. Create clones the prefab
 * under the UI root and leaves it inactive. It then sorts the UITweeners on the clone and on each
 * object from GetChildren into Loop, In and Out lists, by tweenGroup 0, 1 and 2. PlayAnime starts
 * one list, disables the other and counts finishes down through OnInAnimeFinished or
 * OnOutAnimeFinished. When the count runs out, the panel becomes ready after In or is deactivated
 * after Out, and the callbacks given to SetUserCallback run. Create must run before Show, depth or
 * active.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class PanelBase
    {
        protected GameObject _panel;
        protected UIPanel _uipanel;
        /// <summary>
        /// Filled by Create through AddInOutTweenr, and null before Create and after Destroy. This
        /// is why every loop over them tests for null first.
        /// </summary>
        protected List<UITweener> _uiTwLoops;
        protected List<UITweener> _uiTwIns;
        protected List<UITweener> _uiTwOuts;
        /// <summary>
        /// Runs when the In finish count reaches zero, or at once inside PlayAnime when there are
        /// no In tweeners.
        /// </summary>
        protected EventDelegate.Callback _userInCallback;
        protected EventDelegate.Callback _userOutCallback;
        /// <summary>
        /// Set false at the start of every PlayAnime call, in either direction. It becomes true
        /// only when an In run completes, so it stays false after an Out run.
        /// </summary>
        protected bool _ready;
        protected enum AnimeType { Loop, In, Out };
        /// <summary>
        /// Number of In finishes still awaited. Each finish decrements it, and the panel counts as
        /// ready once it drops to zero or below.
        /// </summary>
        protected int _inAnimeCount;
        protected int _outAnimeCount;

        /// <summary>
        /// Reads the UIPanel found in Create, so reading it before Create, or on a prefab without a
        /// UIPanel, throws a NullReferenceException.
        /// </summary>
        public int depth { get { return _uipanel.depth; } }
        public virtual bool active { get { return _panel.activeSelf; } }
        public bool ready { get { return _ready; } }


        public PanelBase() { }

        public virtual void Create(GameObject go)
        {
            // The name is copied back because Instantiate adds a "(Clone)" suffix to the copy's
            // name.
            _panel = GameObject.Instantiate(go);
            _panel.name = go.name;
            // Passing false keeps the prefab's local position, rotation and scale under the UI
            // root instead of preserving its world placement.
            _panel.transform.SetParent(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false);
            _panel.SetActive(false);
            //UIPanelを取得
            _uipanel = _panel.GetComponent<UIPanel>();
            // Clears flags and callbacks so the new clone starts with no ready state and no user
            // callbacks. The lists are then replaced with fresh empty ones.
            _ready = false;
            _uiTwLoops = null;
            _uiTwIns = null;
            _uiTwOuts = null;
            _userInCallback = null;
            _userOutCallback = null;

            _uiTwLoops = new List<UITweener>();
            _uiTwIns = new List<UITweener>();
            _uiTwOuts = new List<UITweener>();

            // Both finish handlers belong to this instance, so every In tweener decrements
            // _inAnimeCount and every Out tweener decrements _outAnimeCount.
            AddInOutTweenr(_panel, _uiTwIns, _uiTwOuts, _uiTwLoops, OnInAnimeFinished, OnOutAnimeFinished);
        }

        /// <summary>
        /// オブジェクト破棄
        /// </summary>
        public virtual void Destroy()
        {
            // Lists are cleared and dropped before the clone goes. After this, an In request would
            // still touch _panel, so Show needs a fresh Create first.
            if (null != _uiTwOuts)
                _uiTwOuts.Clear();
            _uiTwOuts = null;

            if (null != _uiTwIns)
                _uiTwIns.Clear();
            _uiTwIns = null;

            if (null != _uiTwLoops)
                _uiTwLoops.Clear();
            _uiTwLoops = null;

           
            if (null != _panel)
            {
                // Unity destroys the object at the end of the current frame, while the reference
                // is dropped at once below.
                GameObject.Destroy(_panel);
            }
            _panel = null;
        }

        public virtual void Update() { }

        ///<summary>
        ///UIフレーム表示
        ///<param name="hide">隠蔽中から元にもどす</para>
        ///<param name="option">可変引数</para>
        ///</summary>
        public virtual void Show(bool hide = false, int option = 0)
        {
            // True plays the Out list and false plays the In list, with no tweeners excluded from
            // the finish count.
            AnimeType animeType = hide ? AnimeType.Out : AnimeType.In;
            PlayAnime(animeType, 0);
        }

        /// <summary>
        /// アニメ再生
        /// </summary>
        /// <param name="animeType">再生クリップ</para>
        /// <param name="numOfIgnore">無視する数</para>
        protected void PlayAnime(AnimeType animeType, int numOfIgnore = 0)
        {
            _ready = false;

            if (AnimeType.In == animeType)
            {
                //この段階でOutは引っ込めておく
                if (null != _uiTwOuts && 0 < _uiTwOuts.Count)
                {
                    for (int i = 0; i < _uiTwOuts.Count; i++)
                    {
                        _uiTwOuts[i].enabled = false;
                    }
                }
                // The panel is activated before the tweeners start, since components on an
                // inactive object receive no Update and would not advance.
                _panel.SetActive(true);

                if (null != _uiTwLoops)
                {
                    for (int i = 0; i < _uiTwLoops.Count; i++)
                    {
                        _uiTwLoops[i].enabled = true;
                        // ResetToBeginning followed by PlayForward restarts each tween from its
                        // start, even if it was stopped halfway.
                        _uiTwLoops[i].ResetToBeginning();
                        _uiTwLoops[i].PlayForward();
                    }
                }

                _inAnimeCount = 0;
                if (null != _uiTwIns && 0 < _uiTwIns.Count)
                {
                    // Example: with 3 In tweeners and numOfIgnore 1 the count is 2, so the panel
                    // is ready after the second finish.
                    _inAnimeCount = _uiTwIns.Count - numOfIgnore;
                    for (int i = 0; i < _uiTwIns.Count; i++)
                    {
                        _uiTwIns[i].enabled = true;
                        _uiTwIns[i].ResetToBeginning();
                        _uiTwIns[i].PlayForward();
                    }
                }
                else
                {
                    // With no In tweeners there is nothing to wait for, so ready and the user
                    // callback happen synchronously inside this call.
                    _ready = true;
                    if (null != _userInCallback)
                        _userInCallback();
                }
            }
            else if (AnimeType.Out == animeType)
            {
                if (null != _uiTwIns && 0 < _uiTwIns.Count)
                {
                    for (int i = 0; i < _uiTwIns.Count; i++)
                    {
                        _uiTwIns[i].enabled = false;
                    }
                }

                _outAnimeCount = 0;
                if (null != _uiTwOuts && 0 < _uiTwOuts.Count)
                {
                    // Uses the same count rule as In. For example, 2 Out tweeners and numOfIgnore
                    // 0 deactivate the panel on the second finish.
                    _outAnimeCount = _uiTwOuts.Count - numOfIgnore;
                    for (int i = 0; i < _uiTwOuts.Count; i++)
                    {
                        _uiTwOuts[i].enabled = true;
                        _uiTwOuts[i].ResetToBeginning();
                        _uiTwOuts[i].PlayForward();
                    }
                }
                else
                {
                    // With no Out tweeners the panel hides at once and the out callback runs
                    // inside this call.
                    _panel.SetActive(false);
                    if (null != _userOutCallback)
                        _userOutCallback();
                }

                // Loop tweens stop only after Out has started, and the next In run restarts them
                // from the beginning.
                if (null != _uiTwLoops)
                {
                    for (int i = 0; i < _uiTwLoops.Count; i++)
                    {
                        _uiTwLoops[i].enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Should be called before PlayAnime, because an empty list makes PlayAnime invoke the
        /// callback synchronously. Either argument may be null, since every caller site checks
        /// before invoking.
        /// </summary>
        protected void SetUserCallback(EventDelegate.Callback userInCallback, EventDelegate.Callback userOutCallback)
        {
            _userInCallback = userInCallback;
            _userOutCallback = userOutCallback;
        }

        protected void OnInAnimeFinished()
        {
            // Pre-decrement means a count of 1 fires on the first finish. A count already at or
            // below zero, when numOfIgnore is at least the list size, fires on every finish, so
            // the callback can run more than once.
            if (0 >= (--_inAnimeCount))
            {
                _ready = true;
                if (null != _userInCallback)
                    _userInCallback();
            }
        }

        protected void OnOutAnimeFinished()
        {
            // Follows the same countdown rule as the In handler, but ends by hiding the panel
            // instead of setting ready.
            if (0 >= (--_outAnimeCount))
            {
                _panel.SetActive(false);
                if (null != _userOutCallback)
                    _userOutCallback();
            }
        }

        /// <summary>
        /// Every UITweener on go is disabled with ignoreTimeScale off, even those in other groups.
        /// Only those whose tweenGroup equals twGroup get the factor and finish handler and are
        /// appended to uiTws, in GetComponents order.
        /// </summary>
        private void AddTweener(GameObject go, int twGroup, List<UITweener> uiTws, float twFactor, EventDelegate.Callback OnFinished)
        {
            UITweener[] uiTw = go.GetComponents<UITweener>();
            if (null != uiTw && 0 < uiTw.Length)
            {
                for (int i = 0; i < uiTw.Length; i++)
                {
                    UITweener tw = uiTw[i];
                    tw.enabled = false;
                    // With ignoreTimeScale false the tweens advance on scaled time, so a
                    // Time.timeScale of zero freezes them.
                    tw.ignoreTimeScale = false;
                    if (twGroup == tw.tweenGroup)
                    {
                        tw.tweenFactor = twFactor;
                        tw.ignoreTimeScale = false;
                        tw.SetOnFinished(OnFinished);
                        uiTws.Add(tw);
                    }
                }
            }
        }
        /// <summary>
        /// UITweenningをオブジェクト配下ぜんぶに設定する
        /// </summary>
        /// <param name="go">親オブジェクト</para>
        /// <param name="twGroup">[Loop]0:[In]1:[Out]2</para>
        /// <param name="ui">UITweenningリスト</para>
        /// <param name="twFactor">Loop=0Out=1</para>
        /// <param name="OnFinished">終了コールバック</para>
        protected void AddAllTweenr(GameObject go, int twGroup, List<UITweener> uiTws, float twFactor = 0f, EventDelegate.Callback OnFinished = null)
        {

            AddTweener(go, twGroup, uiTws, twFactor, OnFinished);

            GameObject[] goch = go.GetChildren();
            if (null != goch && 0 < goch.Length)
            {
                for (int j = 0; j < goch.Length; j++)
                {
                    GameObject gozz = goch[j];
                    AddTweener(gozz, twGroup, uiTws, twFactor, OnFinished);
                }
            }
        }

        /// <summary>
        /// UITweenningを配下ぜんぶに設定する
        /// </summary>
        /// <param name="go">親オブジェクト</para>
        /// <param name="twIns">UITweenningの[In]リスト</para>
        /// <param name="twOuts">UITweenningの[Out]リスト</para>
        /// <param name="twLoops">UITweenningの[Loop]リスト</para>
        /// <param name="OnInsFinished">[In]終了コールバック</para>
        /// <param name="OnOutsfinished">[Out]終了コールバック</para>
        protected void AddInOutTweenr(GameObject go, List<UITweener> twIns, List<UITweener> twOuts, List<UITweener> twLoops, EventDelegate.Callback OnInsFinished, EventDelegate.Callback OnOutsFinished)
        {
            AddTweener(go, 0, twLoops, 0f, null);
            AddTweener(go, 1, twIns, 0f, OnInsFinished);
            AddTweener(go, 2, twOuts, 1f, OnOutsFinished);

            GameObject[] goch = go.GetChildren();
            if (null != goch && 0 < goch.Length)
            {
                for (int j = 0; j < goch.Length; j++)
                {
                    GameObject gozz = goch[j];

                    AddTweener(gozz, 0, twLoops, 0f, null);
                    AddTweener(gozz, 1, twIns, 0f, OnInsFinished);
                    AddTweener(gozz, 2, twOuts, 1f, OnOutsFinished);
                }
            }
        }

        /// <summary>
        /// Restarts every tweener in the list from its beginning. It changes no counter, ready flag
        /// or panel activity.
        /// </summary>
        protected void PlayAnimation(int animeType, List<UITweener> uiTws)
        {
            if (null != uiTws && 0 < uiTws.Count)
            {
                for (int i = 0; i < uiTws.Count; i++)
                {
                    UITweener uiTw = uiTws[i];
                    uiTw.enabled = true;
                    uiTw.ResetToBeginning();
                    uiTw.PlayForward();
                }
            }
        }
        /// <summary>
        /// Only disables the tweeners, which leaves each at whatever factor it had reached.
        /// </summary>
        protected void StopAnimation(int animeType, List<UITweener> uiTws)
        {
            if (null != uiTws && 0 < uiTws.Count)
            {
                for (int i = 0; i < uiTws.Count; i++)
                {
                    UITweener uiTw = uiTws[i];

                    uiTw.enabled = false;
                }
            }
        }
        /// <summary>
        /// Runs the same In/Out switch as PlayAnime on caller-supplied lists, setting the shared
        /// counters to the full list size. Unlike PlayAnime, it leaves _ready and the panel's
        /// active state alone and never calls the user callbacks for an empty list. The counters
        /// count down only for tweeners wired to OnInAnimeFinished or OnOutAnimeFinished, such as
        /// those added by AddInOutTweenr.
        /// </summary>
        protected void PlayInOutAnimation(PanelBase.AnimeType animeType, List<UITweener> twIns, List<UITweener> twOuts, List<UITweener> twLoops)
        {
            if (AnimeType.In == animeType)
            {
                //この段階でOutは引っ込めておく
                if (null != twOuts && 0 < twOuts.Count)
                {
                    for (int i = 0; i < twOuts.Count; i++)
                    {
                        twOuts[i].enabled = false;
                    }
                }
                if (null != twLoops)
                {
                    for (int i = 0; i < twLoops.Count; i++)
                    {
                        UITweener uiTw = twLoops[i];
                        uiTw.enabled = true;
                        uiTw.ResetToBeginning();
                        uiTw.PlayForward();
                    }
                }

                _inAnimeCount = 0;
                if (null != twIns && 0 < twIns.Count)
                {
                    _inAnimeCount = twIns.Count;
                    for (int i = 0; i < twIns.Count; i++)
                    {
                        UITweener uiTw = twIns[i];
                        uiTw.enabled = true;
                        uiTw.ResetToBeginning();
                        uiTw.PlayForward();
                    }
                }
            }
            else if (AnimeType.Out == animeType)
            {
                if (null != twIns && 0 < twIns.Count)
                {
                    for (int i = 0; i < twIns.Count; i++)
                    {
                        twIns[i].enabled = false;
                    }
                }

                _outAnimeCount = 0;
                if (null != twOuts && 0 < twOuts.Count)
                {
                    _outAnimeCount = twOuts.Count;
                    for (int i = 0; i < twOuts.Count; i++)
                    {
                        UITweener uiTw = twOuts[i];
                        uiTw.enabled = true;
                        uiTw.ResetToBeginning();
                        uiTw.PlayForward();
                    }
                }

                if (null != twLoops)
                {
                    for (int i = 0; i < twLoops.Count; i++)
                    {
                        twLoops[i].enabled = false;
                    }
                }
            }
        }
    }
}
