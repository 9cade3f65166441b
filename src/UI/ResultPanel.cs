/*
 * Builds a result screen from a prefab and reveals it section by section under a per-frame state
 * machine. Callers supply targets through SetScore, SetSoul, SetItem, SetCard and SetNewCharData,
 * start the in-animation with PlayInAnime, and call Update every frame; the in-animation's finish
 * callback begins counting. Update moves through score counting, soul counting, per-character bond
 * gauges, dirt meter changes and a one-by-one item reveal, handing control to the StateResult
 * entity at fixed points to open dialogs or run checks. Clearing _isCount acts as a pause: Update
 * then waits out _stopTime before the next stage, and taps are handled only while counting.
 */
using brivovio;
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace UI {
public class ResultPanel {
    /// <summary>
    /// Stages run in declaration order from Score to END. NONE has no case in Update, so nothing
    /// counts until CountStart sets Score. Each Play/Wait pair uses a one-frame step that starts
    /// the animations and a step that polls until every deck character has finished.
    /// </summary>
    private enum CountState {
        NONE,
        // スコア
        Score,
        // 招魂
        Syokon,
        // イベント報酬
        EventReward,
        // 絆演出再生
        PlayKizunaAnime,
        // 絆演出待ち
        WaitKizunaAnime,
        // 絆
        CharKizuna,
        // けがれ
        CharDirt,
        // けがれ増加演出待ち
        WaitCharDirt,
        // 消費アイテム表示
        Item,
        // 終了
        END
    }

    /// <summary>
    /// One deck slot's panel. It holds the bond experience counted from the value read at
    /// construction toward the target set by SetNewCharData, the bond level index into the
    /// experience table, and the dirt value shown on the meter. ResultPanel polls IsCount,
    /// IsPlayAnime and IsDirtMaxDialog to decide when a stage ends.
    /// </summary>
    private class CharData {
        // キャラデータオブジェクト
        private GameObject _go;

        // レベルアップ
        private GameObject _levelUp;

        // 絆ゲージ
        private UISprite _kizunaGauge;
        // 絆数字1
        private UISprite _kizunaNum1;
        // 絆数字2
        private UISprite _kizunaNum2;
        // 分子
        private UILabel _numerator;
        // 分母
        private UILabel _denominator;
        // 獲得数
        private UILabel _getNum;
        // けがれ度メータ
        private UISprite _yogoremeter;

        // レベルアップ演出
        private UIPlayTween _popUpAnime;
        // けがれ増加演出
        private UIPlayTween _addAnime;
        /// <summary>
        /// Pops the gained-amount label; its finish callback, EndKizunaAnime, clears _isPlayAnime.
        /// </summary>
        private UIPlayTween _kizunaPopUpAnime;

        // キャラID
        private int _characterId;
        // 目的経験値
        private int _targetExp;
        // カウント経験値
        private int _countExp;
        // カウント絆レベルID
        private int _levelId;
        // けがれ度
        private int _dirt;

        // カウント中
        private bool _isCount;
        // けがれダイアログ表示
        private bool _isDirtMaxDialog;
        // 演出再生中
        private bool _isPlayAnime;

        /// <summary>
        /// Child widgets are found by fixed names under go. Experience starts at the stored
        /// bondsExp, so if this runs before SetNewCharData the count begins at the pre-result
        /// value. Dirt also starts at the stored value and is drawn at once by SetDirtLevel.
        /// </summary>
        public CharData(GameObject go, int charId) {
            // 各種GameObject
            _go = go;

            int uid = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid(charId);
            var iconSprite = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "char_icon");
            // The uid is zero-padded to three digits, so uid 7 gives chr007_statusicon.
            iconSprite.spriteName = "chr" + uid.ToString("000") + "_statusicon";

            _levelUp = TBmonoBehaviour.SearchAssignPass(_go.transform, "levelup_icon");
            // The level-up icon stays hidden until Update crosses a level threshold.
            _levelUp.SetActive(false);

            _kizunaGauge = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "gauge_bar");
            _kizunaNum1 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "kizuna_number_1");
            _kizunaNum2 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "kizuna_number_2");
            _numerator = TBmonoBehaviour.SearchAssignPass<UILabel>(_go.transform, "Numerator");
            _denominator = TBmonoBehaviour.SearchAssignPass<UILabel>(_go.transform, "Denominator");
            _getNum = TBmonoBehaviour.SearchAssignPass<UILabel>(_go.transform, "get_num");
            _yogoremeter = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "yogoremeter");

            // 変数の初期化
            _characterId = charId;
            UserInfoManger.CHAR_DATA charData = TBsingleton<UserInfoManger>.Instance.GetCharData(_characterId);
            // 目的経験値
            _targetExp = 0;
            // カウント経験値:開始時の経験値
            _countExp = charData.bondsExp;
            // カウント絆レベルID
            _levelId = 0;
            // けがれ度
            _dirt = charData.dirtValue;

            // カウント中
            _isCount = false;
            // ダイアログ表示
            _isDirtMaxDialog = false;
            // 演出再生中
            _isPlayAnime = false;

            // アニメの作成
            InitAnime();

            // 表示の初期化
            InitView();

            // 初期のけがれ表示
            SetDirtLevel();
        }

        /// <summary>
        /// False means this character is finished for the CharKizuna stage, either because the
        /// target was reached or because the level is at the top of the table.
        /// </summary>
        public bool IsCount {
            get {
                return _isCount;
            }
        }

        /// <summary>
        /// Set by SetNewCharData when dirt newly reaches MAX; nothing here sets it back to false.
        /// </summary>
        public bool IsDirtMaxDialog {
            get {
                return _isDirtMaxDialog;
            }
        }

        /// <summary>
        /// Shared by the bond pop-up and the dirt meter animation. Each sets it when played and
        /// clears it in its finish callback, and the Wait stages poll it.
        /// </summary>
        public bool IsPlayAnime {
            get {
                return _isPlayAnime;
            }
        }

        // アニメの作成
        private void InitAnime() {
            // All three players use GROUP_3 with resetOnPlay, so each Play restarts its target's
            // GROUP_3 tweens from the beginning.
            _popUpAnime = _go.AddComponent<UIPlayTween>();
            _popUpAnime.tweenTarget = _levelUp;
            _popUpAnime.includeChildren = true;
            _popUpAnime.resetOnPlay = true;
            _popUpAnime.tweenGroup = (int)GROUP_ALL.GROUP_3;

            _addAnime = _go.AddComponent<UIPlayTween>();
            _addAnime.tweenTarget = _yogoremeter.gameObject;
            _addAnime.includeChildren = true;
            _addAnime.resetOnPlay = true;
            _addAnime.tweenGroup = (int)GROUP_ALL.GROUP_3;
            // The meter sprite changes to the new dirt level only when this animation finishes.
            EventDelegate.Add(_addAnime.onFinished, SetDirtLevel);

            _kizunaPopUpAnime = _go.AddComponent<UIPlayTween>();
            _kizunaPopUpAnime.tweenTarget = _getNum.gameObject;
            _kizunaPopUpAnime.includeChildren = true;
            _kizunaPopUpAnime.resetOnPlay = true;
            _kizunaPopUpAnime.tweenGroup = (int)GROUP_ALL.GROUP_3;
            // Clearing _isPlayAnime here lets WaitKizunaAnime move on.
            EventDelegate.Add(_kizunaPopUpAnime.onFinished, EndKizunaAnime);
        }

        // 表示の初期化
        private void InitView() {
            // 開始時の絆枠を設定
            int maxExp = 0;
            // Finds the first table index whose threshold exceeds the current experience, so
            // experience exactly on a threshold counts as the next level. If no entry is larger,
            // _levelId ends equal to the table size, which marks the top level.
            _levelId = 0;
            while (_levelId < TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.GetSize()) {
                maxExp = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_exp(_levelId);
                if (maxExp > _countExp) {
                    break;
                }
                ++_levelId;
            }

            // The level shown belongs to the threshold just passed, which is _levelId - 1.
            var levelId = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_level(_levelId - 1);
            var lvStr = levelId.ToString();
            // A one-digit level hides the first digit sprite and draws into the second. A
            // two-digit level uses both, so 12 gives chrstatus_1 and chrstatus_2.
            if (lvStr.Length == 1) {
                _kizunaNum1.gameObject.SetActive(false);
                _kizunaNum2.spriteName = "chrstatus_" + lvStr.Substring(0, 1);
            }
            else {
                _kizunaNum1.gameObject.SetActive(true);
                _kizunaNum1.spriteName = "chrstatus_" + lvStr.Substring(0, 1);
                _kizunaNum2.spriteName = "chrstatus_" + lvStr.Substring(1, 1);
            }
            // Example with thresholds 100, 250, 450 and 180 experience: _levelId is 1, prevExp is
            // 100, total is 150 and progress is 80. The gauge fills to 80/150 and message 3379
            // receives 150.
            if (_levelId < TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.GetSize()) {
            var prevExp = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_exp(Mathf.Max(_levelId - 1, 0));
			var total = maxExp - prevExp;
			var denominator = (_countExp - prevExp) % total;
            _kizunaGauge.fillAmount = ((float)denominator / (float)total);
            _numerator.text = denominator.ToString();
			_denominator.text = OutGameMessage.getMsgData(3379, new object[] { total.ToString() });

                _isCount = true;
            }
            else {
                // At the top level the gauge is emptied and the counter text is replaced by
                // wid_7662. IsCount stays false, so this character is skipped while counting.
                _kizunaGauge.fillAmount = 0f;
                _numerator.text = string.Empty;
                OutGameMessage.setLabelMessage(_go, "Denominator", eft.wid_7662);
                _isCount = false;
            }
        }

        // 更新
        public void Update() {
            // 現在の絆レベルを設定
            var levelId = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_level(_levelId - 1);
            // Called once per frame during CharKizuna. The level digits are redrawn from _levelId
            // - 1 first, so a level reached through Tap shows before any counting.
            var lvStr = levelId.ToString();
            if (lvStr.Length == 1) {
                _kizunaNum1.gameObject.SetActive(false);
                _kizunaNum2.spriteName = "chrstatus_" + lvStr.Substring(0, 1);
            }
            else {
                _kizunaNum1.gameObject.SetActive(true);
                _kizunaNum1.spriteName = "chrstatus_" + lvStr.Substring(0, 1);
                _kizunaNum2.spriteName = "chrstatus_" + lvStr.Substring(1, 1);
            }
            // At the top level, emptying the gauge, stopping the looping count sound 78 and
            // clearing IsCount ends this character's count.
            if (_levelId >= TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.GetSize()) {
                _kizunaGauge.fillAmount = 0f;
                _numerator.text = string.Empty;
                OutGameMessage.setLabelMessage(_go, "Denominator", eft.wid_7662);
                TBsingletonMonoBehaviour<SoundManager>.Instance.StopSE(78);
                _isCount = false;
                return;
            }
            // Experience rises by one per frame, clamped to the target, so SetNewCharData must
            // have set _targetExp before this runs.
            ++_countExp;
            _countExp = Mathf.Min(_countExp, _targetExp);

			var index = Mathf.Max(_levelId - 1, 0);
            var prevExp = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_exp(index);
            var total = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_exp(_levelId) - prevExp;
			// Experience moves one step at a time, so it never passes exp[_levelId]. On the frame
			// it equals that threshold the modulo returns 0, and the gauge shows empty instead of
			// full.
			var denominator = (_countExp - prevExp) % total;

			_kizunaGauge.fillAmount = (float)denominator / (float)total;
            _numerator.text = denominator.ToString();
			_denominator.text = OutGameMessage.getMsgData(3379, new object[] { total.ToString() });

            if (!TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlaySE(78)) {
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(78);
            }
            // レベルアップ演出
            int levelUpCount = (_countExp - prevExp) / total;

            // The quotient is 1 only when experience sits exactly on the next threshold: prev 100,
            // next 250 and count 250 give 150 / 150 = 1. The level index then advances, the icon
            // pops with sound 80, and the digits are redrawn for the new level.
            if (levelUpCount == 1) {
                ++_levelId;
                _levelUp.SetActive(true);
                _popUpAnime.Play(true);
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(80);
                
                levelId = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_level(_levelId - 1);
                lvStr = levelId.ToString();
                if (lvStr.Length == 1) {
                    _kizunaNum1.gameObject.SetActive(false);
                    _kizunaNum2.spriteName = "chrstatus_" + lvStr.Substring(0, 1);
                }
                else {
                    _kizunaNum1.gameObject.SetActive(true);
                    _kizunaNum1.spriteName = "chrstatus_" + lvStr.Substring(0, 1);
                    _kizunaNum2.spriteName = "chrstatus_" + lvStr.Substring(1, 1);
                }
                // Reaching the end of the table stops counting at once, as in the check at the top
                // of Update.
                if (_levelId >= TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.GetSize()) {
                    _kizunaGauge.fillAmount = 0f;
                    _numerator.text = string.Empty;
                    OutGameMessage.setLabelMessage(_go, "Denominator", eft.wid_7662);
                    TBsingletonMonoBehaviour<SoundManager>.Instance.StopSE(78);
                    _isCount = false;
                }
                
            }

            // Counting also ends when the target is reached. If the target equals the starting
            // value, this happens on the first frame.
            if (_countExp == _targetExp) {
                // 絆終了
                TBsingletonMonoBehaviour<SoundManager>.Instance.StopSE(78);
                _isCount = false;
            }
        }

        // けがれ増加演出再生
        public void AddDirtAnime() {
            // Sound 79 and the meter tween start together. _dirt already holds the new value, but
            // the sprite changes only in SetDirtLevel when the tween finishes.
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(79);
            _addAnime.Play(true);

            _isPlayAnime = true;
        }

        // 増加アニメ終了後のけがれ表示
        private void SetDirtLevel() {
            // The sprite colour follows the level's position relative to NORMAL and WARNING, and
            // anything above WARNING shows black. goNone picks the tween group to play: GROUP_5
            // for red, GROUP_4 for black, and 0 otherwise.
            int level = NursingData.getDirtLevel(_dirt);
            var goNone = 0;
            if (level < (int)NursingController.DIRT_LEVEL.NORMAL) {
                _yogoremeter.spriteName = "yogore_level_green";
            }
            else if (level < (int)NursingController.DIRT_LEVEL.WARNING) {
                _yogoremeter.spriteName = "yogore_level_yellow";
            }
            else if (level == (int)NursingController.DIRT_LEVEL.WARNING) {
                _yogoremeter.spriteName = "yogore_level_red";
                goNone = (int)GROUP_ALL.GROUP_5;
            }
            else {
                _yogoremeter.spriteName = "yogore_level_black";
                goNone = (int)GROUP_ALL.GROUP_4;
            }
            // Tweens in the chosen group are restarted and enabled, and tweens in other groups are
            // disabled. GROUP_3, the group _addAnime plays, is left untouched.
            UITweener[] tweens = _yogoremeter.GetComponents<UITweener>();
            for (int i = 0; i < tweens.Length; i++) {
                if (goNone == tweens[i].tweenGroup) {
                    tweens[i].Play(true);
                    tweens[i].enabled = true;
                }
                else if (tweens[i].tweenGroup != (int)GROUP_ALL.GROUP_3) {
                    tweens[i].enabled = false;
                }
            }
            // This also runs as _addAnime's finish callback, so clearing the flag here releases
            // WaitCharDirt.
            _isPlayAnime = false;
        }

        // 新しいキャラのデータを設定
        public void SetNewCharData() {
            // The updated record is compared with the dirt value held since construction to decide
            // whether the max-dirt dialog is needed.
            UserInfoManger.CHAR_DATA charData = TBsingleton<UserInfoManger>.Instance.GetCharData(_characterId);

            // 現在のけがれレベルを保持する
            int oldLevel = NursingData.getDirtLevel(_dirt);

            // 値を変更
            _dirt = charData.dirtValue;

            // 変更後の値を取得
            int newLevel = NursingData.getDirtLevel(_dirt);

            // 最大けがれダイアログを表示するか
            if (newLevel == (int)NursingController.DIRT_LEVEL.MAX && oldLevel != newLevel) {
                // Only a change into MAX raises the flag; a character already at MAX before the
                // result does not.
                _isDirtMaxDialog = true;
            }

            // 目的経験値を取得
            _targetExp = charData.bondsExp;

            // 獲得数
            int getValue = _targetExp - _countExp;
            // The gain is the target minus the experience counted so far. For example, 180 before
            // and 230 after gives 50, which is passed to message 309.
            _getNum.text = OutGameMessage.getMsgData(309, new object[] { getValue });
        }

        // タップされた
        public void Tap() {
            // Jumps the count to the target, then advances _levelId past thresholds below it. The
            // loop stops on a threshold equal to the target, using >= where InitView uses >, so
            // the next Update sees a quotient of 1 and plays one level-up: with thresholds 100,
            // 250, 450 and target 250 it stops at index 1, and Update moves to 2. Levels skipped
            // in between get no pop-up.
            _countExp = _targetExp;
            // カウント絆レベルID
            while (_levelId < TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.GetSize()) {
                int nextExp = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_exp(_levelId);
                if (nextExp >= _countExp) {
                    break;
                }
                ++_levelId;
            }
        }

        // 絆演出再生
        public void PlayKizunaAnime() {
            // EndKizunaAnime clears _isPlayAnime when this pop-up finishes.
            _kizunaPopUpAnime.Play(true);

            _isPlayAnime = true;
        }

        // 絆演出終了時コールバック
        private void EndKizunaAnime() {
            _isPlayAnime = false;
        }
    }

    /// <summary>
    /// Current stage of the counting sequence.
    /// </summary>
    private CountState _state;

    /// <summary>
    /// Root of the instantiated prefab; Destroy destroys it and sets this field to null.
    /// </summary>
    private UnityEngine.GameObject _go;
    /// <summary>
    /// Hidden template cloned for every item or card entry. Clones start hidden too, which keeps
    /// them out of view until they are revealed.
    /// </summary>
    private UnityEngine.GameObject _itemBase;

    // スコア数
    private List<GameObject> _scoreList;
    // スコアカンマ
    private List<GameObject> _scoreCommaList;
    // 招魂数
    private List<GameObject> _syokonList;
    // 招魂カンマ
    private List<GameObject> _syokonCommaList;

    // アイテム表示リスト
    private List<GameObject> _itemList;

    // デッキ情報
    private List<int> _deck;

    // けがれダイアログ対象キャラリスト
    private List<int> _dirtMaxCharList;

    // ボタン　
    private UIButton _button = null;

    // アイテム表示グリッド
    private UIGrid _grid;

    /// <summary>
    /// Maps a deck character id to its panel. Only non-zero ids in the first MAX_DECK_NUM deck
    /// slots are present, so loops over _deck check ContainsKey.
    /// </summary>
    private Dictionary<int, CharData> _charList;

    // インアニメ
    private UIPlayTween _inAnime;
    /// <summary>
    /// Runs parallel to _itemList: index i in both refers to the same grid entry.
    /// </summary>
    private List<UIPlayTween> _itemInAnimeList;

    // 上限
    private const int MAX_ITEM = 7;   // 最大アイテム
    /// <summary>
    /// Number of StatusChar_ panels that the constructor fills from the deck.
    /// </summary>
    private const int MAX_DECK_NUM = 3;

    // スコア動的変数
    private int _targetScore;
    /// <summary>
    /// Displayed score, stepped toward _targetScore by CountScore.
    /// </summary>
    private int _countScore;

    // 招魂変数
    private int _targetSyokon;
    /// <summary>
    /// Displayed soul count, stepped toward _targetSyokon by CountSoul.
    /// </summary>
    private int _countSyokon;

    // アイテム変数
    private int _countItem;

    /// <summary>
    /// Becomes true when the in-animation finishes and counting starts.
    /// </summary>
    private bool _isView;
    /// <summary>
    /// While true, Update runs the current stage and handles taps. While false, Update only counts
    /// down _stopTime.
    /// </summary>
    private bool _isCount;
    /// <summary>
    /// Pause in seconds before the next stage. It is reset to 1.0 each time counting resumes and
    /// set to 0.5 after the bond pop-up.
    /// </summary>
    private float _stopTime;

    /// <summary>
    /// True while one item's in-animation is playing, so items are revealed one at a time.
    /// </summary>
    private bool _isPlayAnime;

    /// <summary>
    /// Phase of the first touch, read again at the start of every Update.
    /// </summary>
    private TBinput.TouchPhase _touchPhase = TBinput.TouchPhase.DoNot;

    /// <summary>
    /// Asset 161 is instantiated under the UI root. The OK button widget stays hidden and disabled
    /// until SetButtonCallback.
    /// </summary>
    public ResultPanel() {
        _state = CountState.NONE;

        var resource = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(161, false);
        _go = GameObject.Instantiate(resource);
        _go.name = resource.name;
        _go.transform.SetParent(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false);

        var widget = TBmonoBehaviour.SearchAssignPass(_go.transform, "widget");
        widget.SetActive(false);
        _button = TBmonoBehaviour.SearchAssignPass<UIButton>(widget.transform, "com_btn_001");
        _button.isEnabled = false;

        // スコア
        var scorePlate = TBmonoBehaviour.SearchAssignPass(_go.transform, "ScorePlate/Score");
        _scoreList = new List<GameObject>();
        _scoreCommaList = new List<GameObject>();
        // Digit slots are collected from Grid_3 down to Grid_1, three per grid, followed by the
        // extra score_number. So _scoreList[0] shows the ones digit, and ten slots cover any
        // non-negative int. Commas are stored in the order comma_3, comma_2, comma_1.
        for (int i = 3; 0 < i; i--) {
            var magnification = TBmonoBehaviour.SearchAssignPass(scorePlate.transform, "Grid_" + i.ToString());
            magnification.SetActive(true);
            var commaObj = TBmonoBehaviour.SearchAssignPass(scorePlate.transform, "comma_" + i.ToString());
            commaObj.SetActive(false);
            _scoreCommaList.Add(commaObj);
            for (int j = 1; j < 4; j++) {
                var numberObj = TBmonoBehaviour.SearchAssignPass(magnification.transform, "score_number_" + j.ToString());
                numberObj.SetActive(false);
                _scoreList.Add(numberObj);
            }
        }
        var obj = TBmonoBehaviour.SearchAssignPass(scorePlate.transform, "score_number");
        obj.SetActive(false);
        _scoreList.Add(obj);

        // These tweens are set to follow the game time scale. GetComponentsInChildren without
        // includeInactive skips inactive objects, so tweens under widget and under the digits
        // deactivated above keep their own setting.
        var tween = _go.GetComponentsInChildren<UITweener>();
        for (int i = 0; i < tween.Length; i++) {
            tween[i].ignoreTimeScale = false;
        }

        // 招魂
        var syokonPlate = TBmonoBehaviour.SearchAssignPass(_go.transform, "ScorePlate/Syokon");
        _syokonList = new List<GameObject>();
        _syokonCommaList = new List<GameObject>();
        for (int i = 3; 0 < i; i--) {
            var magnification = TBmonoBehaviour.SearchAssignPass(syokonPlate.transform, "Grid_" + i.ToString());
            magnification.SetActive(true);
            var commaObj = TBmonoBehaviour.SearchAssignPass(syokonPlate.transform, "comma_" + i.ToString());
            commaObj.SetActive(false);
            _syokonCommaList.Add(commaObj);
            for (int j = 1; j < 4; j++) {
                var numberObj = TBmonoBehaviour.SearchAssignPass(magnification.transform, "score_number_" + j.ToString());
                numberObj.SetActive(false);
                _syokonList.Add(numberObj);
            }
        }
        obj = TBmonoBehaviour.SearchAssignPass(syokonPlate.transform, "score_number");
        obj.SetActive(false);
        _syokonList.Add(obj);

        // キャラ結果オブジェクト
        _charList = new Dictionary<int, CharData>();

        _deck = TBsingleton<UserInfoManger>.Instance.GetDeck();

        // Panel StatusChar_n belongs to deck slot n-1. A slot past the end of the deck, or one
        // holding 0, hides its panel and gets no CharData. Dictionary.Add throws if the same id
        // appears in two slots.
        for (int i = 0; i < MAX_DECK_NUM; ++i) {
            var go = TBmonoBehaviour.SearchAssignPass(_go.transform, "Status/StatusChar_" + (i + 1).ToString());
            if (_deck.Count <= i) {
                go.SetActive(false);
                continue;
            }
            if (_deck[i] == 0) {
                go.SetActive(false);
                continue;
            }

            CharData data = new CharData(go, _deck[i]);
            _charList.Add(_deck[i], data);
        }

        _dirtMaxCharList = new List<int>();

        _grid = TBmonoBehaviour.SearchAssignPass<UIGrid>(_go.transform, "Item/Grid");

        // Hidden after lookup so that clones made by SetItem and SetCard start hidden.
        _itemBase = TBmonoBehaviour.SearchAssignPass(_go.transform, "Item/item_icon_base");
        _itemBase.SetActive(false);

        _itemList = new List<GameObject>();

        _targetScore = 0;
        _countScore = 0;

        // 招魂変数
        _targetSyokon = 0;
        _countSyokon = 0;

        // アイテム変数
        _countItem = 0;

        _isView = false;
        _isCount = false;

        // Initial pause length, the same value that is restored whenever counting resumes.
        _stopTime = 1.0f;

        _isPlayAnime = false;

        // アニメの作成
        InitAnime();
    }

    public bool IsView {
        get {
            return _isView;
        }
    }

    /// <summary>
    /// Plays every GROUP_1 tween under the root, and its finish starts counting through CountStart.
    /// It also creates _itemInAnimeList, which SetItem and SetCard append to, so it must run before
    /// them; the constructor calls it.
    /// </summary>
    public void InitAnime() {
        _inAnime = _go.AddComponent<UIPlayTween>();
        _inAnime.tweenTarget = _go;
        _inAnime.includeChildren = true;
        _inAnime.resetOnPlay = true;
        _inAnime.tweenGroup = (int)GROUP_ALL.GROUP_1;
        EventDelegate.Add(_inAnime.onFinished, CountStart);

        _itemInAnimeList = new List<UIPlayTween>();
    }

    // アクティブの設定
    public void SetActive(bool active) {
        _go.SetActive(active);
    }

    // 更新
    public void Update(InGame.InGameFlow.StateResult entity, float deltaTime) {
        // The touch is read every frame, but Tap is reached only while counting, so taps during a
        // pause are ignored.
        _touchPhase = TBinput.GetTouchPhase(0);
        // カウント中
        if (_isCount) {
            if (_touchPhase == TBinput.TouchPhase.Began) {
                // Tap runs before the stage step, so a skipped score or soul count is drawn and
                // finished in the same frame.
                Tap();
            }

            switch (_state) {
                // スコアカウント
                case CountState.Score:
                    CountScore();
                    break;
                // 招魂カウント
                case CountState.Syokon:
                    CountSoul();
                    break;
                // イベント報酬
                case CountState.EventReward:
                    // Hands off to the entity to open the event reward dialog, then moves on next
                    // frame without a pause.
                    entity.ChangeCreateEventRewardDialog();
                    _state = CountState.PlayKizunaAnime;
                    break;
                // 絆演出再生
                case CountState.PlayKizunaAnime:
                    // Starts the pop-up on every present character in the same frame.
                    for (int i = 0; i < _deck.Count; ++i) {
                        var charId = _deck[i];
                        if (_charList.ContainsKey(charId)) {
                            _charList[charId].PlayKizunaAnime();
                        }
                    }
                    _state = CountState.WaitKizunaAnime;
                    break;
                // 絆演出終了待ち
                case CountState.WaitKizunaAnime:
                    // Returns while any character's pop-up is still playing. Once all have
                    // finished, a 0.5 s pause comes before bond counting.
                    for (int i = 0; i < _deck.Count; ++i) {
                        var charId = _deck[i];
                        if (!_charList.ContainsKey(charId)) {
                            continue;
                        }
                        if (_charList[charId].IsPlayAnime) {
                            return;
                        }
                    }
                    _state = CountState.CharKizuna;
                    _isCount = false;
                    _stopTime = 0.5f;
                    break;
                // キャラ絆
                case CountState.CharKizuna:
                    // A character is finished if it has no panel or its IsCount is false. Only
                    // when every deck entry is finished does the stage move on and ask the entity
                    // to check character level-ups. For example, a deck of 3 with one empty slot
                    // and one character still counting gives 2, so the stage repeats.
                    int charKizunaEnd = 0;
                    for (int i = 0; i < _deck.Count; ++i) {
                        var charId = _deck[i];
                        if (!_charList.ContainsKey(charId)) {
                            ++charKizunaEnd;
                            continue;
                        }
                        if (!_charList[charId].IsCount) {
                            ++charKizunaEnd;
                            continue;
                        }
                        _charList[charId].Update();
                    }
                    if (charKizunaEnd == _deck.Count) {
						_state = CountState.CharDirt;
						entity.ChangeCheckCharLevelUp ();
                    }
					break;
                // キャラけがれ
                case CountState.CharDirt:
                    // Starts every dirt meter animation in one frame and collects the ids flagged
                    // for the max-dirt dialog. This stage runs once, so each id is added at most
                    // once.
                    for (int i = 0; i < _deck.Count; ++i) {
                        var charId = _deck[i];
                        if (!_charList.ContainsKey(charId)) {
                            continue;
                        }
                        _charList[charId].AddDirtAnime();
                        if (_charList[charId].IsDirtMaxDialog) {
                            _dirtMaxCharList.Add(charId);
                        }
                    }
                    _state = CountState.WaitCharDirt;
                    break;
                // キャラけがれ増加終了待ち
                case CountState.WaitCharDirt:
                    // Waits for all meter animations to finish, then pauses and passes the
                    // collected list to the entity, which receives it even when it is empty.
                    for (int i = 0; i < _deck.Count; ++i) {
                        var charId = _deck[i];
                        if (!_charList.ContainsKey(charId)) {
                            continue;
                        }
                        if (_charList[charId].IsPlayAnime) {
                            return;
                        }
                    }
                    _isCount = false;
                    _state = CountState.Item;
                    entity.ChangeCreateDirtMaxDialog(_dirtMaxCharList);
                    break;
                // 消費アイテム
                case CountState.Item:
                    // Items are revealed in the order they were added. Each pass starts the next
                    // item only when none is playing, and the finish callback advances _countItem.
                    // With no items the stage ends at once, and the entity checks the user
                    // level-up.
                    if (_countItem < _itemList.Count) {
                        PlayItemInAnime();
                        return;
                    }
                    _state = CountState.END;
                    entity.ChangeCheckUserLevelUp();
                    break;
                case CountState.END:
                    break;
            }
        }
        // 処理再開
        else {
            // During a pause, frame time is subtracted and clamped at 0. When it runs out,
            // counting resumes and the pause length returns to 1 s.
            _stopTime -= deltaTime;
            _stopTime = Mathf.Max(_stopTime, 0f);

            if (_stopTime <= 0f) {
                _isCount = true;

                _stopTime = 1.0f;

                _touchPhase = TBinput.TouchPhase.DoNot;
            }
        }
    }

    // タップ
    private void Tap() {
        // Skips the current stage to its end; stages without a case ignore the tap.
        switch (_state) {
            // スコア
            case CountState.Score:
                // Setting the count to the target lets CountScore, which runs right after, finish
                // the stage.
                _countScore = _targetScore;
                break;
            // 魂
            case CountState.Syokon:
                _countSyokon = _targetSyokon;
                break;
            // キャラ絆
            case CountState.CharKizuna:
                // Every character with a panel jumps to its target, including those that have
                // already finished counting.
                for (int i = 0; i < _deck.Count; ++i) {
                    var charId = _deck[i];
                    if (!_charList.ContainsKey(charId)) {
                        continue;
                    }
                    _charList[charId].Tap();
                }
                break;
            // アイテム
            case CountState.Item:
                // Every still-hidden entry is shown and its in-animation started at once. Setting
                // _countItem to the count makes the Item stage end at its next check, and later
                // finish callbacks only push _countItem further past it.
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(82);
                for (int i = 0; i < _itemList.Count; ++i) {
                    if (!_itemList[i].activeSelf) {
                        _itemList[i].SetActive(true);
                        _itemInAnimeList[i].Play(true);
                    }
                }
                _countItem = _itemList.Count;
                break;
        }
    }

    // 削除
    public void Destroy() {
        // Grid children are detached, removed from the grid and destroyed before the lists are
        // cleared and the root is destroyed; afterwards _go is null.
        var grid = _grid.GetChildList();
        for (int i = 0; i < grid.Count; ++i) {
            grid[i].parent = null;
            _grid.RemoveChild(grid[i]);
            GameObject.Destroy(grid[i].gameObject);
        }
        grid.Clear();

        _scoreList.Clear();
        _scoreCommaList.Clear();

        _syokonList.Clear();
        _syokonCommaList.Clear();

        _itemList.Clear();

        _itemInAnimeList.Clear();

        GameObject.Destroy(_go);
        _go = null;
    }

    // UIインアニメ再生
    public void PlayInAnime() {
        // Counting starts only when this in-animation finishes.
        _inAnime.Play(true);
    }

    // スコアカウント再生
    private void CountStart() {
        // Finish callback of _inAnime: starts the score stage and marks the panel as shown.
        _state = CountState.Score;

        _isView = true;
        _isCount = true;
    }

    // スコアのセット
    public void SetScore(int score) {
        // Must be set before the score stage, because CountScore reads it every frame.
        _targetScore = score;
    }

    // スコアの加算を行う
    private void CountScore() {
        // The step shrinks as the gap closes: above 10000 it adds 1111, above 1000 it adds 111,
        // above 100 it adds 11, and otherwise 1. Going from 0 to 250 takes 14 frames of 11,
        // reaching 154, then 96 frames of 1.
        if (_targetScore - _countScore > 10000) {
            _countScore += 1111;
        }
        else if (_targetScore - _countScore > 1000) {
            _countScore += 111;
        }
        else if (_targetScore - _countScore > 100) {
            _countScore += 11;
        }
        else {
            ++_countScore;
        }
        _countScore = Mathf.Min(_countScore, _targetScore);
        var str = _countScore.ToString();
        // Digit i from the right goes into _scoreList[i], and slots stay shown once shown because
        // the count only grows. A comma appears at every third digit: index 3 shows comma_3 and
        // index 6 shows comma_2.
        for (int i = 0; i < str.Length; i++) {
            _scoreList[i].SetActive(true);
            UISprite sp = _scoreList[i].GetComponent<UISprite>();
            sp.spriteName = "result_" + str.Substring((str.Length - (i + 1)), 1);
            int index = i / 3 - 1;
            if (i != 0 && i % 3 == 0 && index < _scoreCommaList.Count) {
                _scoreCommaList[index].SetActive(true);
            }
        }
        // Sound 81 loops while counting and is stopped when the target is reached.
        if (!TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlaySE(81)) {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(81);
        }
        if (_countScore == _targetScore) {
            // スコア終了
            TBsingletonMonoBehaviour<SoundManager>.Instance.StopSE(81);
            // The soul count follows after a pause.
            _state = CountState.Syokon;
            _isCount = false;
        }
    }

    // 招魂のセット
    public void SetSoul(int soul) {
        // Target for the soul count, read during the Syokon stage.
        _targetSyokon = soul;
    }

    // 招魂の加算を行う
    private void CountSoul() {
        // Uses the same stepping and digit layout as CountScore, drawn into the Syokon plate. When
        // it finishes, the stage moves to EventReward after a pause.
        if (_targetSyokon - _countSyokon > 10000) {
            _countSyokon += 1111;
        }
        else if (_targetSyokon - _countSyokon > 1000) {
            _countSyokon += 111;
        }
        else if (_targetSyokon - _countSyokon > 100) {
            _countSyokon += 11;
        }
        else {
            ++_countSyokon;
        }
        _countSyokon = Mathf.Min(_countSyokon, _targetSyokon);
        var str = _countSyokon.ToString();
        for (int i = 0; i < str.Length; i++) {
            _syokonList[i].SetActive(true);
            UISprite sp = _syokonList[i].GetComponent<UISprite>();
            sp.spriteName = "result_" + str.Substring((str.Length - (i + 1)), 1);
            int index = i / 3 - 1;
            if (i != 0 && i % 3 == 0 && index < _syokonCommaList.Count) {
                _syokonCommaList[index].SetActive(true);
            }
        }
        if (!TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlaySE(81)) {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(81);
        }
        if (_countSyokon == _targetSyokon) {
            // 招魂終了
            TBsingletonMonoBehaviour<SoundManager>.Instance.StopSE(81);
            _state = CountState.EventReward;
            _isCount = false;
        }
    }

    // アイテムのセット
    public void SetItem(int itemId, int num) {
        // Entries with a zero id or a zero count are dropped and take no slot in _itemList.
        if (num == 0 || itemId == 0) {
            return;
        }

        // The clone of the hidden template stays hidden until the Item stage or a tap shows it.
        // Both number labels get the same +count text, and the card sprite is hidden.
        var item = GameObject.Instantiate(_itemBase);
        item.transform.SetParent(_grid.transform, false);
        UISprite sprite = TBmonoBehaviour.SearchAssignPass<UISprite>(item.transform, "item");
        UILabel label = TBmonoBehaviour.SearchAssignPass<UILabel>(item.transform, "item/number_1");
        label.text = "+" + num;
        label = TBmonoBehaviour.SearchAssignPass<UILabel>(item.transform, "item/number_2");
        label.text = "+" + num;
        sprite.spriteName = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName(itemId);
        GameObject card = TBmonoBehaviour.SearchAssignPass(item.transform, "card");
        card.SetActive(false);

        // Each entry gets its own GROUP_3 in-animation whose finish advances the reveal. It is
        // stored at the same index as the entry.
        UIPlayTween inAnime = item.AddComponent<UIPlayTween>();
        inAnime.tweenTarget = item;
        inAnime.includeChildren = true;
        inAnime.resetOnPlay = true;
        inAnime.tweenGroup = (int)GROUP_ALL.GROUP_3;
        EventDelegate.Add(inAnime.onFinished, ItemInAnimeCollback);
        _itemInAnimeList.Add(inAnime);

        _itemList.Add(item);
        _grid.Reposition();
    }

    // カードのセット
    public void SetCard(int cardId) {
        // Works like SetItem but shows the card thumbnail from the atlas asset given by the card's
        // table entry, and hides the item icon instead.
        var item = GameObject.Instantiate(_itemBase);
        item.transform.SetParent(_grid.transform, false);

        int iconAtlas = TBsingleton<TBDBManager>.Instance._cardParamAccessor.get_thumbAtlas(cardId);
        GameObject go = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(iconAtlas, false);
        UIAtlas atlas = go.GetComponent<UIAtlas>();
        UISprite sprite = TBmonoBehaviour.SearchAssignPass<UISprite>(item.transform, "card");
        sprite.atlas = atlas;
        sprite.spriteName = SpriteNameUtility.GetCardThumbnailName(cardId);
        GameObject itemIcon = TBmonoBehaviour.SearchAssignPass(item.transform, "item");
        itemIcon.SetActive(false);

        UIPlayTween inAnime = item.AddComponent<UIPlayTween>();
        inAnime.tweenTarget = item;
        inAnime.includeChildren = true;
        inAnime.resetOnPlay = true;
        inAnime.tweenGroup = (int)GROUP_ALL.GROUP_3;
        EventDelegate.Add(inAnime.onFinished, ItemInAnimeCollback);
        _itemInAnimeList.Add(inAnime);

        _itemList.Add(item);
        _grid.Reposition();
    }

    /// <summary>
    /// Starts the entry at _countItem only when no reveal is running, so repeated calls in the Item
    /// stage reveal one entry at a time.
    /// </summary>
    private void PlayItemInAnime() {
        if (!_isPlayAnime) {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(82);
            _itemList[_countItem].SetActive(true);
            _itemInAnimeList[_countItem].Play(true);
            _isPlayAnime = true;
        }
    }

    /// <summary>
    /// Finish callback of each entry's in-animation: frees the reveal and moves on to the next
    /// index.
    /// </summary>
    private void ItemInAnimeCollback() {
        _isPlayAnime = false;
        ++_countItem;
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an id without a panel, such as 0 or
    /// an id beyond the first three deck slots.
    /// </summary>
    public void SetNewCharData(int charId) {
        _charList[charId].SetNewCharData();
    }

    /// <summary>
    /// Shows and enables the OK button, which the constructor leaves hidden and disabled.
    /// </summary>
    public void SetButtonCallback(EventDelegate.Callback callback) {
        // The button's parent is the widget object hidden in the constructor. EventDelegate.Set
        // replaces any earlier click callback instead of adding another.
        _button.transform.parent.gameObject.SetActive(true);
        _button.isEnabled = true;
        EventDelegate.Set(_button.onClick, callback);
    }
}
}
