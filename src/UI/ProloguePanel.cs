/*
 * Runs the prologue as a series of tween groups on one panel. Create hands each AnimeGroup's list
 * and finish callback to AddAllTweenr, and replaces the base class's out tweens with group Out.
 * The caller starts a phase with a Play method and polls its IsFinished flag before starting the
 * next. Every counted phase shares one _animeCount, so only one such phase may run at a time or
 * they corrupt each other's count.
 */
using UnityEngine;
using System.Collections.Generic;

using brivovio;

namespace UI
{
    /// <summary>
    /// プロローグパネル
    /// </summary>
    public class ProloguePanel : PanelBase
    {

	    /// <summary>
	    /// The values match each tweener's tweenGroup number on the panel; group 1 is not used
	    /// here.
	    /// </summary>
	    private enum AnimeGroup
	    {
		    Loop		= 0,
		    Out         = 2,
		    FirstWord   = 3,
		    ChangeBG    = 4,
		    SecondWord  = 5,
		    TherdWord   = 6,
		    Particle    = 7,
		}

        private List<UITweener> _uiTwFirstWord;
        private List<UITweener> _uiTwChangeBG;
        private List<UITweener> _uiTwSecondWord;
        private List<UITweener> _uiTwTherdWord;
        private List<UITweener> _uiTwParticle;
        /// <summary>
        /// Shared by every counted phase; each Play method resets it to its group's size.
        /// </summary>
        private int _animeCount = 0;

        public bool IsFinishedFirstWord { get; private set; }
        public bool IsFinishedChangeBG { get; private set; }
        public bool IsFinishedSecondWord { get; private set; }
        public bool IsFinishedTherdWord { get; private set; }
        public bool IsFinishedOut { get; private set; }

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="go">Root Object</param>
        override public void Create(GameObject go)
        {
            base.Create(go);

            _uiTwFirstWord = new List<UITweener>();
            AddAllTweenr(_panel, (int)AnimeGroup.FirstWord, _uiTwFirstWord,
                         0.0f, new EventDelegate.Callback(OnFirstWordFinished));

            _uiTwChangeBG = new List<UITweener>();
	        AddAllTweenr(_panel, (int)AnimeGroup.ChangeBG, _uiTwChangeBG,
	                     0.0f, new EventDelegate.Callback(OnChangeBGFinished));
        
	        _uiTwSecondWord = new List<UITweener>();
	        AddAllTweenr(_panel, (int)AnimeGroup.SecondWord, _uiTwSecondWord,
	                     0.0f, new EventDelegate.Callback(OnSecondWordFinished));
        
	        _uiTwTherdWord = new List<UITweener>();
	        AddAllTweenr(_panel, (int)AnimeGroup.TherdWord, _uiTwTherdWord,
	                     0.0f, new EventDelegate.Callback(OnTherdWordFinished));
            
	        _uiTwParticle = new List<UITweener>();
	        AddAllTweenr(_panel, (int)AnimeGroup.Particle, _uiTwParticle,
	                     0.0f, null);

	        // Clearing first leaves only group Out tweens in the base out list.
	        _uiTwOuts.Clear();		// プロローグは、アウトアニメを変更する。

	        AddAllTweenr(_panel, (int)AnimeGroup.Out, _uiTwOuts,
	                     1.0f, new EventDelegate.Callback(OnOutFinished));
        }

        // 最初の文字アニメ
        public void PlayFirstWord()
        {
            IsFinishedFirstWord = false;
            // Each finished tween decrements the counter and the flag is set at zero. Example:
            // three tweens count 3, 2, 1, 0, and the third finish sets the flag.
            _animeCount = _uiTwFirstWord.Count;
            PlayAnimation((int)AnimeGroup.FirstWord, _uiTwFirstWord);
        }
        private void OnFirstWordFinished()
        {
            // Using <= keeps the flag true if more finish callbacks arrive than were counted.
            if(0 >= --_animeCount)
            {
                IsFinishedFirstWord = true;
            }
        }

        // 背景変化
        public void PlayChangeBG()
        {
            IsFinishedChangeBG = false;
            _animeCount = _uiTwChangeBG.Count;
            PlayAnimation((int)AnimeGroup.ChangeBG, _uiTwChangeBG);
        }
        private void OnChangeBGFinished()
        {
            if(0 >= --_animeCount)
            {
                IsFinishedChangeBG = true;
            }
        }

        // 2回目以降の文字アニメ
        public void PlaySecondWord()
        {
            IsFinishedSecondWord = false;
            _animeCount = _uiTwSecondWord.Count;
            PlayAnimation((int)AnimeGroup.SecondWord, _uiTwSecondWord);
        }
        private void OnSecondWordFinished()
        {
            if(0 >= --_animeCount)
            {
                IsFinishedSecondWord = true;
            }
        }
        
        // 女神文字アニメ
        public void PlayTherdWord()
        {
            IsFinishedTherdWord = false;
            _animeCount = _uiTwTherdWord.Count;
            PlayAnimation((int)AnimeGroup.TherdWord, _uiTwTherdWord);
        }
        private void OnTherdWordFinished()
        {
            if(0 >= --_animeCount)
            {
                IsFinishedTherdWord = true;
            }
        }

        // パーティクルアニメ
        public void PlayParticle()
        {
            // Plays alongside other phases without resetting any flag or the counter.
            PlayAnimation((int)AnimeGroup.Particle, _uiTwParticle);
        }

	    /// <summary>
        /// OUTアニメ
        /// </summary>
	    public void PlayOut()
	    {
		    IsFinishedOut = false;
		    // Counts the group Out tweens that Create placed in _uiTwOuts.
		    _animeCount = _uiTwOuts.Count;
		    PlayAnimation((int)AnimeGroup.Out, _uiTwOuts);
	    }
	    private void OnOutFinished()
	    {
		    if(0 >= --_animeCount)
		    {
			    IsFinishedOut = true;
		    }
	    }
    }
}
