/*
 * Shows the combo count on the HUD as up to three digit sprites in a grid, as copies of a
 * ParentValue template. AddComboNum raises the real count, capped at 999. Each Update while the
 * combo is active raises the shown count by one toward it, sets the digit sprites and plays every
 * digit's tween. StartCombo opens a three-second window and makes the first digit. When the window
 * runs out, IsCombo turns false but the digits stay shown; StopCombo hides the counter, zeroes
 * both counts and destroys the digits.
 */
using InGame;
using brivovio;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// コンボクラス
    /// </summary>
    public class ComboCounter
    {
        //最大コンボ数
        private const int MAX_COMBO = 999;

        private InGameFlow _flow;                           //フロー
        private GameObject _go;                             //ゲームオブジェクト
        private GameObject _parentValue;                    //親パネルアクセス用
        private GameObject _digit3Object;                   //3桁目オブジェクト
        private GameObject _digit2Object;                   //2桁目オブジェクト
        private GameObject _digit1Object;                   //1桁目オブジェクト
        private UIGrid _grid;                               //grid
        private UISprite _Digit1;                           //1桁目スプライト
        private UISprite _Digit2;                           //2桁目スプライト
        private UISprite _Digit3;                           //3桁目スプライト
        private List<UIPlayTween> _valueAnim;               //アニメリスト

        /// <summary>
        /// _comboNum is the real count. _comboCount is the number on screen, which catches up by
        /// one per Update call.
        /// </summary>
        private int _comboNum;                              //コンボ数
        private int _comboCount;                            //コンボカウント
        private float _comboTime;                           //コンボ加算時間
        private bool _isCombo;                              //コンボ中かどうか

        #region general function
        /// <summary>
        /// コンストラクター
        /// </summary>
        public ComboCounter(InGameFlow flow)
        {
            _valueAnim = new List<UIPlayTween>();
            _flow = flow;
            _go = UnityEngine.Object.Instantiate(
                TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>((int)AssetBundleNo.PrefabUI.HUD_COMBO_COUNTER)
            );
            _go.transform.SetParent(_flow.FramePanel.gameObject.transform, false);
            _parentValue = _go.transform.SearchAssignPass("ParentValue");
            _grid = _go.GetComponentInChildren<UIGrid>();

            //初期化
            SetActive(false);
            _isCombo = false;
            _comboCount = 0;
        }

        /// <summary>
        /// コンボ数取得
        /// </summary>
        public int ComboNum
        {
            get { return _comboNum; }
        }

        /// <summary>
        /// コンボかどうかの判定
        /// </summary>
        public bool IsCombo
        {
            set { _isCombo = value; }
            get { return _isCombo; }
        }

        /// <summary>
        /// 3桁目作製
        /// </summary>
        private void CreateDigit3()
        {
            // Each digit is made only once per combo. StopCombo destroys it and sets the field to
            // null, so the next combo makes it again.
            if (_digit3Object == null)
            {
                _digit3Object = UnityEngine.Object.Instantiate(_parentValue);
                _digit3Object.transform.SetParent(_grid.gameObject.transform, false);
                _digit3Object.name = "digit3";
                _Digit3 = _digit3Object.GetComponentInChildren<UISprite>();
                // Sprite names are the digit characters, so "0" through "9" must exist in the
                // atlas.
                _Digit3.spriteName = "0";
                _digit3Object.SetActive(true);
                UIPlayTween _anim;
                _anim = _digit3Object.AddComponent<UIPlayTween>();
                _anim.tweenTarget = _digit3Object;
                _anim.includeChildren = true;
                _anim.resetOnPlay = true;
                _anim.tweenGroup = 0;
                _valueAnim.Add(_anim);
            }
        }

        /// <summary>
        /// 2桁目作製
        /// </summary>
        private void CreateDigit2()
        {
            if (_digit2Object == null)
            {
                _digit2Object = UnityEngine.Object.Instantiate(_parentValue);
                _digit2Object.transform.SetParent(_grid.gameObject.transform, false);
                _digit2Object.name = "digit2";
                _Digit2 = _digit2Object.GetComponentInChildren<UISprite>();
                _Digit2.spriteName = "0";
                _digit2Object.SetActive(true);
                UIPlayTween _anim;
                _anim = _digit2Object.AddComponent<UIPlayTween>();
                _anim.tweenTarget = _digit2Object;
                _anim.includeChildren = true;
                _anim.resetOnPlay = true;
                _anim.tweenGroup = 0;
                _valueAnim.Add(_anim);
            }
        }

        /// <summary>
        /// 1桁目作製
        /// </summary>
        private void CreateDigit1()
        {
            if (_digit1Object == null)
            {
                _digit1Object = UnityEngine.Object.Instantiate(_parentValue);
                _digit1Object.transform.SetParent(_grid.gameObject.transform, false);
                _digit1Object.name = "digit1";
                _Digit1 = _digit1Object.GetComponentInChildren<UISprite>();
                _Digit1.spriteName = "0";
                _digit1Object.SetActive(true);
                UIPlayTween _anim;
                _anim = _digit1Object.AddComponent<UIPlayTween>();
                _anim.tweenTarget = _digit1Object;
                _anim.includeChildren = true;
                _anim.resetOnPlay = true;
                _anim.tweenGroup = 0;
                _valueAnim.Add(_anim);
            }
        }

        /// <summary>
        /// 再配置
        /// </summary>
        private void Reposition()
        {
            _grid.Reposition();
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="deltaTime">時間</param>
        public void Update(float deltaTime)
        {
            if (_isCombo)
            {
                // Runs every frame so that digits added in this frame are laid out.
                Reposition();

                // _comboTime is set only in StartCombo, so this counts down a window that a new
                // StartCombo call restarts.
                _comboTime -= deltaTime;
                _comboTime = Mathf.Max(_comboTime, 0f);

                if (_comboTime <= 0f)
                {
                    _isCombo = false;
                    return;
                }

                // At the cap every digit shows 9 and counting stops. _comboNum cannot pass 999, so
                // _comboCount does not either.
                if (MAX_COMBO <= _comboCount)
                {
                    SetDigit1Num("9");
                    SetDigit2Num("9");
                    SetDigit3Num("9");
                    return;
                }

                //コンボチェック
                if (_comboNum <= _comboCount)
                {
                    return;
                }

                _comboCount++;
                string comboCount = _comboCount.ToString();
                // _Digit1 shows the leftmost character. For 123, digit1 gets "1", digit2 "2" and
                // digit3 "3". For 12, digit1 gets "1" and digit2 "2".
                SetDigit1Num(comboCount.Substring(0, 1));

                //桁が大きい場合
                if (comboCount.Length == ValueConst.COMBO_DIGIT_NUM_2)
                {
                    CreateDigit2();
                    SetDigit2Num(comboCount.Substring(comboCount.Length - 1, 1));
                }

                // At three digits the middle character moves into digit2, replacing the last digit
                // it showed before.
                if (comboCount.Length == ValueConst.COMBO_DIGIT_NUM_3)
                {
                    CreateDigit2();
                    SetDigit2Num(comboCount.Substring(comboCount.Length - 2, 1));
                    CreateDigit3();
                    SetDigit3Num(comboCount.Substring(comboCount.Length - 1, 1));
                }

                //アニメ再生
                for (int i = 0; i < _valueAnim.Count; i++)
                {
                    // Every digit made so far replays its tween on each count step, not only the
                    // digit that changed.
                    _valueAnim[i].Play(true);
                }
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Destroy()
        {
            UnityEngine.Object.Destroy(_go);
        }

        /// <summary>
        /// 表示可否設定
        /// </summary>
        /// <param name="_isActive">表示フラグ</param>
        public void SetActive(bool _isActive)
        {
            _go.SetActive(_isActive);
        }
        #endregion

        #region ComboCounter function

        /// <summary>
        /// コンボ数加算
        /// </summary>
        public void AddComboNum()
        {
            _comboNum++;
            // The real count stops at 999 even if more hits arrive.
            _comboNum = Mathf.Min(_comboNum, MAX_COMBO);

        }

        /// <summary>
        /// コンボ開始
        /// </summary>
        public void StartCombo()
        {
            _isCombo = true;
            SetActive(true);
            CreateDigit1();
            // Gives the display three seconds to count up. Calls while a combo is running refresh
            // this window, and CreateDigit1 does nothing if the digit already exists.
            _comboTime = 3f;

        }

        /// <summary>
        /// コンボ停止
        /// </summary>
        public void StopCombo()
        {
            SetActive(false);

            //値をリセット
            _isCombo = false;
            _comboNum = ValueConst.COUNT_NUM_0;
            _comboCount = ValueConst.COUNT_NUM_0;

            //GameObjectを破棄
            UnityEngine.Object.Destroy(_digit1Object);
            _digit1Object = null;
            UnityEngine.Object.Destroy(_digit2Object);
            _digit2Object = null;
            UnityEngine.Object.Destroy(_digit3Object);
            _digit3Object = null;

            // The tweens were components on the destroyed digits, so their references are dropped
            // with them.
            _valueAnim.Clear();
        }

        /// <summary>
        /// 3桁目の数字を変更
        /// </summary>
        /// <param name="numStr">変更する数値</param>
        private void SetDigit3Num(string numStr)
        {
            _Digit3.spriteName = numStr;
        }

        /// <summary>
        /// 2桁目の数字を変更
        /// </summary>
        /// <param name="numStr">変更する数値</param>
        private void SetDigit2Num(string numStr)
        {
            _Digit2.spriteName = numStr;
        }

        /// <summary>
        /// 1桁目の数字を変更
        /// </summary>
        /// <param name="numStr">変更する数値</param>
        private void SetDigit1Num(string numStr)
        {
            _Digit1.spriteName = numStr;
        }
        #endregion
    }
}
