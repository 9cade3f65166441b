using System;
using InGame;
using brivovio;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Word.
    /// </summary>
    [Serializable]
    public class Word
    {
        /// <summary>
        /// The _go.
        /// </summary>
        private GameObject _go;

        /// <summary>
        /// The _first bonus base.
        /// </summary>
        private GameObject _firstBonusBase;

        /// <summary>
        /// The color of the _flower sprite.
        /// </summary>
        private UISprite _flowerSprite;

        /// <summary>
        /// The _collision.
        /// </summary>
        private WordCollision _collision;

        /// <summary>
        /// The _sprite.
        /// </summary>
        private UISprite _sprite;

        /// <summary>
        /// The _label.
        /// </summary>
        private UILabel _label;

        /// <summary>
        /// The _grid.
        /// </summary>
        private UIGrid _grid;

        /// <summary>
        /// The _pop anime.
        /// </summary>
        private UIPlayTween _popAnime;

        /// <summary>
        /// The _wait anime.
        /// </summary>
        private UIPlayTween _waitAnime;

        /// <summary>
        /// The _select anime.
        /// </summary>
        private UIPlayTween _selectAnime;

        /// <summary>
        /// The _delete anime.
        /// </summary>
        private UIPlayTween _deleteAnime;

        /// <summary>
        /// The _score in anime.
        /// </summary>
        private UIPlayTween _scoreInAnime;

        /// <summary>
        /// The _score out anime.
        /// </summary>
        private UIPlayTween _scoreOutAnime;

        /// <summary>
        /// The _word out effect.
        /// </summary>
        private Effect.WordOutEffect _wordOutEffect;

        /// <summary>
        /// The _word out skill effect.
        /// </summary>
        private Effect.WordOutSkillEfeect _wordOutSkillEffect;

        /// <summary>
        /// The _ripple effect.
        /// </summary>
        private Effect.RippleEffect _rippleEffect;

        /// <summary>
        /// The word_id.
        /// </summary>
        [SerializeField]
        private int word_id;

        /// <summary>
        /// The color_id.
        /// </summary>
        [SerializeField]
        private int color_id;

        /// <summary>
        /// The _is top word.
        /// </summary>
        bool _isTopWord;

        /// <summary>
        /// Initializes a new instance of the <see cref="UI.Word"/> class.
        /// </summary>
        /// <param name="parentPanel">Parent panel.</param>
        /// <param name="position">Position.</param>
        /// <param name="wordId">Word identifier.</param>
        /// <param name="update">If set to <c>true</c> update.</param>
        public Word(Transform parentPanel, Vector2 position, int wordId, bool update = false)
        {
            // Get prefab
            _go = (GameObject)UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(AssetBundleDataType.PrefabWord200, false));

            // Add collider
            _collision = _go.AddComponent<WordCollision>();
            // Without the update flag the selection delay is zeroed, so a new tile can be picked
            // at once. Tiles built with update true wait out GameDataManager.playWaitTime first.
            if (!update)
            {
                _collision.SetTimeZreo();
            }

            // Load
            _sprite = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "font");
            _label = TBmonoBehaviour.SearchAssignPass<UILabel>(_go.transform, "score");
            _grid = TBmonoBehaviour.SearchAssignPass<UIGrid>(_go.transform, "WordBonus/Grid");
            _firstBonusBase = TBmonoBehaviour.SearchAssignPass(_go.transform, "WordBonus/value");
            // This is only a template: SetFirstBounsScore clones it once per character, and the
            // original stays hidden.
            _firstBonusBase.SetActive(false);
            GameObject flowerSet = TBmonoBehaviour.SearchTrnasform(_go.transform, "flower_set").gameObject;
            _flowerSprite = TBmonoBehaviour.SearchAssignPass<UISprite>(flowerSet.transform, "flower");
            // Colour and top state are read from WordManager when the tile is built, so the
            // manager must hold the intended values before construction. SetMountColor below
            // relies on both.
            color_id = WordManager.Instance.FlowerColorId;
            _isTopWord = WordManager.Instance.IsTopWord;

            // parent
            Transform fieldPanel = TBmonoBehaviour.SearchTrnasform(parentPanel, "WordField");
            // Passing false keeps the prefab's local transform, and the local position is then
            // overwritten just below.
            _go.transform.SetParent(fieldPanel, false);

            // position
            _go.transform.localPosition = position;

            // set sprite name
            _sprite.spriteName = TBsingleton<TBDBManager>.Instance._wordParamAccessor.get_sprite_name(wordId);
            word_id = wordId;
            // These tweens follow Time.timeScale, so pausing or slowing the game also pauses or
            // slows the tile animations.
            var tweener = _go.GetComponentsInChildren<UITweener>();
            for (int i = 0; i < tweener.Length; i++)
            {
                tweener[i].ignoreTimeScale = false;
            }

            // Word電剥し演出
            _wordOutEffect = new Effect.WordOutEffect(_go.transform);
            // Effects are created hidden and only shown when played.
            _wordOutEffect.SetActiveFalse();

            // Ripple effect
            _rippleEffect = new Effect.RippleEffect(_go.transform);
            _rippleEffect.SetActiveFalse();

            // mount color
            SetMountColor();

            // Tweens chain on finish: pop leads to wait, and score-out leads to delete, which
            // leads to Destroy. Each tween here must exist before any Play call.
            InitAnime();
        }

        /// <summary>
        /// Gets the game object.
        /// </summary>
        /// <value>The game object.</value>
        public GameObject gameObject
        {
            get { return _go; }
        }

        /// <summary>
        /// Gets the collision.
        /// </summary>
        /// <value>The collision.</value>
        public WordCollision collision
        {
            get { return _collision; }
        }

        /// <summary>
        /// Gets the word identifier.
        /// </summary>
        /// <value>The word identifier.</value>
        public int wordId
        {
            get { return word_id; }
        }

        /// <summary>
        /// Gets the color identifier.
        /// </summary>
        /// <value>The color identifier.</value>
        public int colorId
        {
            get { return color_id; }
        }

        public bool IsTopWord
        {
            get
            {
                return _isTopWord;
            }
        }

        /// <summary>
        /// Inits the anime.
        /// </summary>
        public void InitAnime()
        {
            // Each UIPlayTween drives only the child tweens whose tweenGroup matches its own, so
            // the prefab's groups must line up with WordManager.AnimeGroup.
            _popAnime = _go.AddComponent<UIPlayTween>();
            _popAnime.tweenTarget = _go;
            _popAnime.includeChildren = true;
            _popAnime.resetOnPlay = true;
            _popAnime.tweenGroup = (int)WordManager.AnimeGroup.Pop;
            // Once the pop finishes, the tile goes straight into its idle wait loop.
            EventDelegate.Add(_popAnime.onFinished, PlayWaitAnime);

            _waitAnime = _go.AddComponent<UIPlayTween>();
            _waitAnime.tweenTarget = _go;
            _waitAnime.includeChildren = true;
            _waitAnime.resetOnPlay = true;
            _waitAnime.tweenGroup = (int)WordManager.AnimeGroup.Wait;

            _selectAnime = _go.AddComponent<UIPlayTween>();
            _selectAnime.tweenTarget = _go;
            _selectAnime.includeChildren = true;
            _selectAnime.resetOnPlay = true;
            _selectAnime.tweenGroup = (int)WordManager.AnimeGroup.Select;

            _deleteAnime = _go.AddComponent<UIPlayTween>();
            _deleteAnime.tweenTarget = _go;
            _deleteAnime.includeChildren = true;
            _deleteAnime.resetOnPlay = true;
            _deleteAnime.tweenGroup = (int)WordManager.AnimeGroup.Delete;
            // The delete tween finishing is what tears the tile down.
            EventDelegate.Add(_deleteAnime.onFinished, Destroy);

            _scoreOutAnime = _go.AddComponent<UIPlayTween>();
            _scoreOutAnime.tweenTarget = _go;
            _scoreOutAnime.includeChildren = true;
            _scoreOutAnime.resetOnPlay = true;
            _scoreOutAnime.tweenGroup = (int)WordManager.AnimeGroup.ScoreOut;
            // Score-out hands over to delete, so a single PlayScoreOutAnime call runs the whole
            // exit.
            EventDelegate.Add(_scoreOutAnime.onFinished, PlayDeleteAnime);
        }

        private void SetMountColor()
        {
            // Colours 0 to 2 have a separate top-row sprite, colour 3 uses one sprite either way,
            // and any other id keeps the prefab's sprite.
            switch (color_id)
            {
                case 0: //紅
                    if (_isTopWord)
                    {
                        _flowerSprite.spriteName = "sakura_koubai_top";
                    }
                    else
                    {
                        _flowerSprite.spriteName = "sakura_koubai";
                    }
                    break; 
                case 1: //萌
                    if (_isTopWord)
                    {
                        _flowerSprite.spriteName = "sakura_moegi_top";
                    }
                    else
                    {
                        _flowerSprite.spriteName = "sakura_moegi";
                    }
                    break;
                case 2: //青
                    if (_isTopWord)
                    {
                        _flowerSprite.spriteName = "sakura_aofuji_top";
                    }
                    else
                    {
                        _flowerSprite.spriteName = "sakura_aofuji";
                    }
                    break;
                case 3: //橙
                    _flowerSprite.spriteName = "flower_001a";
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sets the word out skill effect.
        /// </summary>
        /// <param name="colorId">Color identifier.</param>
        public void SetWordOutSkillEffect(int colorId)
        {
            _wordOutSkillEffect = new Effect.WordOutSkillEfeect(_go.transform, colorId);
            _wordOutSkillEffect.SetActiveFalse();
        }

        /// <summary>
        /// Destroy this instance.
        /// </summary>
        public void Destroy()
        {
            // delete gameobject
            UnityEngine.Object.Destroy(_go);

            // Object.Destroy takes effect at the end of the frame, so these components can still
            // be reached here. This method nulls the fields, so it must run only once.
            _popAnime.onFinished.Clear();
            _popAnime = null;

            _waitAnime.onFinished.Clear();
            _waitAnime = null;

            _selectAnime.onFinished.Clear();
            _selectAnime = null;

            _deleteAnime.onFinished.Clear();
            _deleteAnime = null;

            // The score-in tween exists only after PlayScoreInAnime has been called, so it may be
            // null.
            if (_scoreInAnime != null)
            {
                _scoreInAnime.onFinished.Clear();
                _scoreInAnime = null;
            }

            _scoreOutAnime.onFinished.Clear();
            _scoreOutAnime = null;

            _rippleEffect.Destroy();
            _rippleEffect = null;

            _collision.Destory();
            _collision = null;
        }

        /// <summary>
        /// Sets the callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void SetCallback(ISimpleCallback callback)
        {
            _collision.SetCallback(callback);
        }

        /// <summary>
        /// Sets the select.
        /// </summary>
        public void SetSelect()
        {
            _collision.SetSelect();
        }

        /// <summary>
        /// Sets the anime.
        /// </summary>
        public void SetAnime()
        {
            _collision.SetAnime();
        }

        /// <summary>
        /// Sets the score.
        /// </summary>
        /// <param name="score">Score.</param>
        public void SetScore(int score)
        {
            // The "#,0" format groups thousands, for example 12345 becomes "12,345".
            _label.text = score.ToString("#,0");
        }

        /// <summary>
        /// Sets the first bouns score.
        /// </summary>
        /// <param name="score">Score.</param>
        public void SetFirstBounsScore(int score)
        {
            // A score of zero or less adds no bonus digits.
            if (score > 0)
            {
                //"，"は2個目のスコアを入れる前にPositionY変えて起きたい。
                GameObject _comma = null;

                string str = score.ToString("#,0");

                // Every character becomes its own sprite. For example, 1200 gives "1,200", which
                // is five sprites, one of them the comma.
                for (int i = 0; i < str.Length; i++)
                {
                    GameObject obj = (GameObject)UnityEngine.Object.Instantiate(_firstBonusBase);
                    obj.transform.SetParent(_grid.transform, false);
                    obj.SetActive(true);

                    UISprite bonusSprite = obj.GetComponent<UISprite>();
                    if (str.Substring(i, 1) == ","){
                        bonusSprite.spriteName = "WordBonus_comma";
                        _comma = obj;
                        continue;
                    }
                    else
                    {
                        bonusSprite.spriteName = "WordBonus_" + str.Substring(i, 1);
                    }
                }
                // Reposition rewrites every child's position, so the comma is lowered to -35 only
                // after it.
                _grid.Reposition();

                if (_comma != null)
                {
                    TBtransform.SetLocalPositionY(_comma.transform, -35);
                }
            }
        }

        /// <summary>
        /// Plays the pop anime.
        /// </summary>
        public void PlayPopAnime()
        {
            _popAnime.Play(true);
        }

        /// <summary>
        /// Plaies the wait anime.
        /// </summary>
        public void PlayWaitAnime()
        {
            // Entering the wait loop hides any ripple that is still showing.
            StopRippleEffect();
            _waitAnime.Play(true);
        }

        /// <summary>
        /// Plaies the select anime.
        /// </summary>
        public void PlaySelectAnime()
        {
            // All wait tweens in the hierarchy are switched off so they do not fight the select
            // tween.
            UITweener[] compList = _go.GetComponentsInChildren<UITweener>();
            for (int i = 0; i < compList.Length; i++)
            {
                if (compList[i].tweenGroup == (int)WordManager.AnimeGroup.Wait)
                {
                    compList[i].enabled = false;
                }
            }
            _selectAnime.Play(true);
        }

        /// <summary>
        /// Plaies the score in anime.
        /// </summary>
        public void PlayScoreInAnime()
        {
            // A fresh component is added on each call, and Destroy clears only the last one.
            _scoreInAnime = _go.AddComponent<UIPlayTween>();
            _scoreInAnime.tweenTarget = _go;
            _scoreInAnime.includeChildren = true;
            _scoreInAnime.resetOnPlay = true;
            _scoreInAnime.tweenGroup = (int)WordManager.AnimeGroup.ScoreIn;
            _scoreInAnime.Play(true);
        }

        /// <summary>
        /// Plaies the score out anime.
        /// </summary>
        public void PlayScoreOutAnime()
        {
            _scoreOutAnime.Play(true);
        }

        /// <summary>
        /// Plaies the delete anime.
        /// </summary>
        public void PlayDeleteAnime()
        {
            _deleteAnime.Play(true);
        }


        /// <summary>
        /// Plaies the size anime.
        /// </summary>
        public void PlaySizeAnime()
        {
            // Only tweens on the root object are searched here, not those on children.
            UITweener[] compList = _go.GetComponents<UITweener>();
            for (int i = 0; i < compList.Length; i++)
            {
                if (compList[i].tweenGroup == (int)WordManager.AnimeGroup.Size)
                {
                    compList[i].enabled = true;
                    compList[i].ResetToBeginning();
                    compList[i].PlayForward();
                }
            }
        }

        /// <summary>
        /// Stops the size anime.
        /// </summary>
        public void StopSizeAnime()
        {
            UITweener[] compList = _go.GetComponents<UITweener>();
            for (int i = 0; i < compList.Length; i++)
            {
                if (compList[i].tweenGroup == (int)WordManager.AnimeGroup.Size)
                {
                    compList[i].enabled = false;
                    // A factor of 1 leaves the tile fixed at the size tween's end state.
                    compList[i].tweenFactor = 1.0f;
                }
            }
        }

        /// <summary>
        /// Plaies the effect.
        /// </summary>
        /// <param name="comboNum">Combo number.</param>
        /// <param name="isSkill">If set to <c>true</c> is skill.</param>
        public void PlayEffect(int comboNum, bool isSkill)
        {
            // A skill effect plays only if SetWordOutSkillEffect was called before. Otherwise
            // nothing plays, and the normal effect is skipped too.
            if (isSkill)
            {
                if (_wordOutSkillEffect != null)
                {
                    _wordOutSkillEffect.PlayEffect();
                }
                return;
            }

            // Combos 0 to 9 use the first effect, and 10 or more use the second.
            if (comboNum < 10)
            {
                _wordOutEffect.PlayEffect_01();
            }
            else
            {
                _wordOutEffect.PlayEffect_02();
            }
        }

        /// <summary>
        /// Plaies the ripple effect.
        /// </summary>
        public void PlayRippleEffect()
        {
            _rippleEffect.PlayEffect();
            SoundManager.Instance.PlaySE(SoundData.InGameSeWordFlutter);
        }

        /// <summary>
        /// Stops the ripple effect.
        /// </summary>
        public void StopRippleEffect()
        {
            _rippleEffect.SetActiveFalse();
        }
    }
}
