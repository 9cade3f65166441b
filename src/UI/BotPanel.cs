/*
 * Drives the lower in-game UI panel: the answer words in a grid, the word shown after a correct
 * answer, small icons made from correct words, the countdown effect, the skill start effects and
 * the start and end animations. Its owner calls Update every frame with the frame time, and that
 * call moves words, advances and removes icons, and runs the active skill effect. The start and
 * end animations run in two stages chained by finish callbacks, and IsPlayFlg and IsEndFlg become
 * true once those stages are reached. Destroy frees the words, icons, effects and the root object.
 */
using brivovio;
using System.Collections.Generic;
using UnityEngine;
using Effect;

namespace UI
{
    /// <summary>
    /// Holds its words, icons and effects in lists and a dictionary; _state picks which skill
    /// effect is running, and NONE has no dictionary entry.
    /// </summary>
    public class BotPanel
    {
        /// <summary>スキル種類</summary>
        private enum SkillInState { COLOR_RED, COLOR_GREEN, COLOR_BULE, THREE, NONE }

        #region variable
        /// <summary>ゲームオブジェクト</summary>
        private GameObject _go;
        ///<summary>再生状態</summary>
        private bool _isPlayEffect;
        ///<summary>開始演出再生フラグ</summary>
        private bool _isPlayFlg;
        ///<summary>終了演出再生フラグ</summary>
        private bool _isEndFlg;
        ///<summary>演出再生状態</summary>
        private SkillInState _state = SkillInState.NONE;
        ///<summary>開始演出(上UI)</summary>
        private UIPlayTween _startUpAnime;
        ///<summary>開始演出(下UI)</summary>
        private UIPlayTween _startDownAnime;
        ///<summary>終了演出(上UI)</summary>
        private UIPlayTween _endUpAnime;
        ///<summary>終了演出(下UI)</summary>
        private UIPlayTween _endDownAnime;
        ///<summary>終演出リスト</summary>
        private List<UITweener> _countDownAnimeList;
        ///<summary>回答ワードリスト</summary>
        private List<AnswerWord> _anserWordList;
        ///<summary>小サバリスト</summary>
        private List<SmallMount> _mountList;
        ///<summary>正解ワードエフェクト</summary>
        private WordRightEffect _wordRightEffect;
        ///<summary>発動演出辞書</summary>
        private Dictionary<SkillInState, SkillInEffect> _skillInEffectDic;
        ///<summary>回答フィールド</summary>
        private GameObject _answerField;
        ///<summary>古いワード親パネル</summary>
        private GameObject _old;
        ///<summary>小サバ親の親パネル</summary>
        private Transform _mountListTransForm;
        /// <summary>Grid</summary>
        private UIGrid _grid;
        #endregion

        #region property
        /// <summary>
        /// ゲームオブジェクト
        /// </summary>
        public GameObject gameObject
        {
            get { return _go; }
        }

        /// <summary>
        /// 開始演出再生可否判定
        /// </summary>
        public bool IsPlayFlg
        {
            get { return _isPlayFlg; }
        }

        /// <summary>
        /// 終了演出再生可否判定
        /// </summary>
        public bool IsEndFlg
        {
            get { return _isEndFlg; }
        }
        #endregion

        #region public function

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BotPanel()
        {
            //初期化
            _go = UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>((int)AssetBundleNo.UIPanel.DOWN));
            // Set under the UI root with false, so the prefab's local position, rotation and scale
            // stay as authored.
            _go.transform.SetParent(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false);
            _isPlayEffect = false;
            _isPlayFlg = false;
            _isEndFlg = false;

            // The grid, the Old holder and the icon parent are all looked up under AnswerField, so
            // that child must exist in the prefab.
            _answerField = _go.transform.SearchAssignPass("AnswerField");
            _grid = _answerField.transform.SearchAssignPass<UIGrid>("Grid");
            _old = _answerField.transform.SearchAssignPass("Old");
            _mountListTransForm = _answerField.transform.SearchAssignPass<Transform>("MountList");
            _wordRightEffect = new WordRightEffect(_answerField.transform);
            _wordRightEffect.SetActiveFalse();

            _anserWordList = new List<AnswerWord>();
            _mountList = new List<SmallMount>();
            _countDownAnimeList = new List<UITweener>();

            // Effects are made once here and hidden; PlaySkillInEffect only shows and restarts
            // them.
            SetSkillInEffect();
            //初期化
            InitAnime();
        }

        /// <summary>
        /// 発動演出情報格納
        /// </summary>
        private void SetSkillInEffect()
        {
            _skillInEffectDic = new Dictionary<SkillInState, SkillInEffect>();
            // THREE, COLOR_RED, COLOR_GREEN and COLOR_BULE each get their own effect. NONE gets
            // none, which is why Update and SkillInEffectFadeOut check ContainsKey first.
            SkillInEffect effect = new SkillInEffect(_go.transform, (int)AssetBundleNo.EffectInGame.IN_GAME_THREE_SKILL_IN_EFFECT);
            effect.SetActiveFalse();
            _skillInEffectDic.Add(SkillInState.THREE, effect);

            effect = new SkillInEffect(_go.transform, (int)AssetBundleNo.EffectInGame.IN_GAME_COLOR_RED_SKILL_IN_EFFECT);
            effect.SetActiveFalse();
            _skillInEffectDic.Add(SkillInState.COLOR_RED, effect);

            effect = new SkillInEffect(_go.transform, (int)AssetBundleNo.EffectInGame.IN_GAME_COLOR_GREEN_SKILL_IN_EFFECT);
            effect.SetActiveFalse();
            _skillInEffectDic.Add(SkillInState.COLOR_GREEN, effect);

            effect = new SkillInEffect(_go.transform, (int)AssetBundleNo.EffectInGame.IN_GAME_COLOR_BLUE_SKILL_IN_EFFECT);
            effect.SetActiveFalse();
            _skillInEffectDic.Add(SkillInState.COLOR_BULE, effect);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void InitAnime()
        {
            //秒読み関連アニメ初期化
            UITweener[] tweens = _go.GetComponentsInChildren<UITweener>();
            // Only tweens tagged with the countdown group are collected and switched off. Others
            // under the panel are left for the UIPlayTween components below.
            for (int i = 0; i < tweens.Length; i++)
            {
                if (tweens[i].tweenGroup == (int)AnimeTabType.BotPanel.COUNT_DOWN)
                {
                    tweens[i].enabled = false;
                    _countDownAnimeList.Add(tweens[i]);
                }
            }

            //開始
            GameObject syugyoukaisi = _go.transform.SearchAssignPass("syugyoukaisi");
            // Start and end each use two UIPlayTween components on the same target. Tween group 0
            // plays first, and its finish callback starts group 1.
            _startUpAnime = _go.AddComponent<UIPlayTween>();
            _startUpAnime.tweenTarget = syugyoukaisi;
            _startUpAnime.includeChildren = true;
            _startUpAnime.resetOnPlay = true;
            _startUpAnime.tweenGroup = 0;
            // When group 0 of the start animation finishes, ClauseStartSyugyou plays group 1 and
            // raises IsPlayFlg.
            EventDelegate.Add(_startUpAnime.onFinished, ClauseStartSyugyou);
            _startDownAnime = _go.AddComponent<UIPlayTween>();
            _startDownAnime.tweenTarget = syugyoukaisi;
            _startDownAnime.includeChildren = true;
            _startDownAnime.resetOnPlay = true;
            _startDownAnime.tweenGroup = 1;

            //終了
            GameObject syugyousyuuryou = _go.transform.SearchAssignPass("syugyousyuuryou");
            _endUpAnime = _go.AddComponent<UIPlayTween>();
            _endUpAnime.tweenTarget = syugyousyuuryou;
            _endUpAnime.includeChildren = true;
            _endUpAnime.resetOnPlay = true;
            _endUpAnime.tweenGroup = 0;
            EventDelegate.Add(_endUpAnime.onFinished, ClauseEndSyugyou);
            _endDownAnime = _go.AddComponent<UIPlayTween>();
            _endDownAnime.tweenTarget = syugyousyuuryou;
            _endDownAnime.includeChildren = true;
            _endDownAnime.resetOnPlay = true;
            _endDownAnime.tweenGroup = 1;
            // Only the end animation's second stage has a callback, so IsEndFlg turns true once
            // the whole end sequence has finished.
            EventDelegate.Add(_endDownAnime.onFinished, EndDownAnimeCallback);
        }

        /// <summary>
        /// 秒読み演出再生
        /// </summary>
        public void PlayCountDownAnime()
        {
            // The flag lets callers call this every frame without restarting the tweens or the
            // sound effect. Only StopCountDownAnime clears it.
            if (!_isPlayEffect)
            {
                //アニメ再生
                for (int i = 0; i < _countDownAnimeList.Count; i++)
                {
                    _countDownAnimeList[i].enabled = true;
                    _countDownAnimeList[i].ResetToBeginning();
                    _countDownAnimeList[i].PlayForward();
                }
                _isPlayEffect = true;

                //SE再生
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundConst.UIPanel.COUNT_DOWN);
            }
        }

        /// <summary>
        /// 秒読み演出停止
        /// </summary>
        public void StopCountDownAnime()
        {
            //アニメ停止
            for (int i = 0; i < _countDownAnimeList.Count; i++)
            {
                // Rewinds before disabling so the next PlayCountDownAnime starts from the first
                // frame.
                _countDownAnimeList[i].ResetToBeginning();
                _countDownAnimeList[i].enabled = false;
            }
            _isPlayEffect = false;

            //SE停止
            TBsingletonMonoBehaviour<SoundManager>.Instance.StopSE((int)SoundConst.UIPanel.COUNT_DOWN);
        }

        /// <summary>
        /// ワードエフェクト再生
        /// </summary>
        private void PlayWordRightEffect()
        {
            _wordRightEffect.PlayEffect();
        }

        /// <summary>
        /// 授業開始演出
        /// </summary>
        public void StartSyugyou()
        {
            _startUpAnime.Play(true);
        }

        /// <summary>
        /// 授業開始(仕様演出)
        /// </summary>
        private void ClauseStartSyugyou()
        {
            _startDownAnime.Play(true);
            // Raised when the second stage begins, not when it ends.
            _isPlayFlg = true;
        }

        /// <summary>
        /// 授業終了演出
        /// </summary>
        public void EndSyugyou()
        {
            _endUpAnime.Play(true);
        }

        /// <summary>
        /// 授業終了(使用演出)
        /// </summary>
        private void ClauseEndSyugyou()
        {
            _endDownAnime.Play(true);
        }

        /// <summary>
        /// 終了演出コールバック
        /// </summary>
        private void EndDownAnimeCallback()
        {
            _isEndFlg = true;
        }

        /// <summary>
        /// 回答ワード作成
        /// </summary>
        /// <param name="position">座標</param>
        /// <param name="wordId">ID</param>
        public void CreateAnserWord(Vector3 position, int wordId)
        {
            // Each word is built from AnswerField's own Word template and parented to the grid.
            AnswerWord anserWord = new AnswerWord(_answerField.transform, position, wordId);
            _anserWordList.Add(anserWord);

            //回答ワードが多いので、サイズを変更
            if (_anserWordList.Count >= 8)
            {
                //縮小
                _grid.transform.SetLocalScaleXYZ(
                _grid.transform.localScale.x - 0.05f,
                _grid.transform.localScale.y - 0.05f,
                _grid.transform.localScale.z - 0.05f);
            }

            //配置
            for (int i = 0; i < _anserWordList.Count; i++)
            {
                // Positions are recorded before the grid moves anything, and targets are read
                // after. This lets each word slide from its old place to its new slot.
                _anserWordList[i].SetNowPosition();
            }
            _grid.Reposition();
            for (int i = 0; i < _anserWordList.Count; i++)
            {
                _anserWordList[i].RePosition();
            }
        }

        /// <summary>
        /// 正解制作
        /// </summary>
        public void CorrectAnswer(int dictionaryId)
        {
            // Words are removed at once here, unlike IncorrectAnswer, which lets their animations
            // remove them.
            for (int i = 0; i < _anserWordList.Count; i++)
            {
                _anserWordList[i].Destroy();
            }
            ClearAnserWordList();

            //表示生成
            new CorrectWord(_answerField.transform, dictionaryId);

            //エフェクト再生
            PlayWordRightEffect();
        }

        /// <summary>
        /// 不正解制作
        /// </summary>
        public void IncorrectAnswer()
        {
            //古いワード削除
            for (int i = 0; i < _old.transform.childCount; i++)
            {
                UnityEngine.Object.Destroy(_old.transform.GetChild(i).gameObject);
            }

            //回答ワード演出再生
            for (int i = 0; i < _anserWordList.Count; i++)
            {
                _anserWordList[i].PlayAnime();
                // Moving the words to Old takes them out of the grid, so the next grid layout
                // ignores them while their animations finish.
                _anserWordList[i].ChangeParaentOld(_old.transform);
            }
            // Old copies the grid's shrunken scale before ClearAnserWordList resets it, so the
            // moved words keep their size.
            _old.transform.localScale = _grid.transform.localScale;

            ClearAnserWordList();
        }

        /// <summary>
        /// 回答ワードリストクリア
        /// </summary>
        private void ClearAnserWordList()
        {
            _anserWordList.Clear();
            // Also called after a correct answer, so the next set of words starts at the base
            // scale again.
            _grid.transform.SetLocalScaleXYZ(ValueConst.TRANSFORM_LOCALSCALE_1, ValueConst.TRANSFORM_LOCALSCALE_1, ValueConst.TRANSFORM_LOCALSCALE_1);
        }

        /// <summary>
        /// 正解したワードから小サバを作製
        /// </summary>
        /// <param name="wordList">ワードリスト</param>
        public void CreateMount(Word[] wordList)
        {
            //作製
            for (int i = 0; i < wordList.Length; i++)
            {
                // A word whose color has no skill gauge icon produces no small icon.
                GameObject icon = TBsingleton<InGame.CharacterManager>.Instance.GetSkillGaugeIcon(wordList[i].colorId);
                if (icon != null)
                {
                    // Each SmallMount starts at the word's object, moves toward the icon, and
                    // lives under the MountList transform.
                    SmallMount mount = new SmallMount(wordList[i].gameObject, icon, _mountListTransForm);
                    _mountList.Add(mount);
                }
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update(float deltaTime)
        {
            //ワード更新
            for (int i = 0; i < _anserWordList.Count; i++)
            {
                _anserWordList[i].Update();
            }

            //小サバUI管理
            for (int i = 0; i < _mountList.Count; i++)
            {
                _mountList[i].Update(deltaTime);
                // An icon that reports it is done is taken from the list and destroyed in the same
                // pass.
                if (_mountList[i].IsDestory)
                {
                    SmallMount mount = _mountList[i];
                    _mountList.Remove(mount);
                    mount.Destroy();
                }
            }

            //スキル演出
            if (_skillInEffectDic.ContainsKey(_state))
            {
                _skillInEffectDic[_state].Update(deltaTime);
                if (_skillInEffectDic[_state].IsEndEffect)
                {
                    _state = SkillInState.NONE;
                }
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Destroy()
        {
            for (int i = 0; i < _countDownAnimeList.Count; i++)
            {
                _countDownAnimeList[i] = null;
            }
            _countDownAnimeList.Clear();

            for (int i = 0; i < _anserWordList.Count; i++)
            {
                _anserWordList[i].Destroy();
            }
            _anserWordList.Clear();

            for (int i = 0; i < _mountList.Count; i++)
            {
                _mountList[i].Destroy();
            }

            //スキル演出
            List<SkillInState> keyList = new List<SkillInState>(_skillInEffectDic.Keys);
            for (int i = 0; i < keyList.Count; i++)
            {
                SkillInState key = keyList[i];
                _skillInEffectDic[key].Destroy();
            }
            _skillInEffectDic.Clear();
            keyList.Clear();

            _mountList.Clear();
            _wordRightEffect.Destroy();
            // Destroying the root also removes the UIPlayTween components added to it; their
            // finish callbacks are cleared below.
            UnityEngine.Object.Destroy(_go);

            _startUpAnime.onFinished.Clear();
            _startUpAnime = null;
            _startDownAnime.onFinished.Clear();
            _startDownAnime = null;
            _endUpAnime.onFinished.Clear();
            _endUpAnime = null;
            _endDownAnime.onFinished.Clear();
            _endDownAnime = null;
        }

        /// <summary>
        /// 発動演出再生
        /// </summary>
        /// <param name="colorId">ID</param>
        public void PlaySkillInEffect(int colorId, bool threeFlg)
        {
            // Hides the effect that is already showing so two skill effects never appear at once.
            if (_state != SkillInState.NONE)
            {
                _skillInEffectDic[_state].SetActiveFalse();
            }

            // The three flag wins over any color. A color other than red, green or blue starts
            // nothing and leaves _state unchanged.
            if (threeFlg)
            {
                _state = SkillInState.THREE;
                _skillInEffectDic[_state].PlayEffect();
            }
            else if (colorId == (int)ColorId.COLOR_ID.RED)
            {
                _state = SkillInState.COLOR_RED;
                _skillInEffectDic[_state].PlayEffect();
            }
            else if (colorId == (int)ColorId.COLOR_ID.GREEN)
            {
                _state = SkillInState.COLOR_GREEN;
                _skillInEffectDic[_state].PlayEffect();
            }
            else if (colorId == (int)ColorId.COLOR_ID.BLUE)
            {
                _state = SkillInState.COLOR_BULE;
                _skillInEffectDic[_state].PlayEffect();
            }
        }

        /// <summary>
        /// スキル発動演出停止
        /// </summary>
        public void SkillInEffectFadeOut()
        {
            // The effect only starts fading here; Update keeps running it until IsEndEffect turns
            // true, and then _state goes back to NONE.
            if (_skillInEffectDic.ContainsKey(_state))
            {
                _skillInEffectDic[_state].StartFadeOut();
            }
        }
        #endregion
    }
}
