/*
 * Base for the formation screen's character buttons. A derived class must assign _collider before
 * calling Create, which adds a disabled UIEventTrigger to the collider's object and stores the
 * character id. Update marks the button as held once it has a character and is not held, selected
 * or flagged _isNotRelease. View and Reset swap between trigger input and button input, ShowStatus
 * opens the status window for the character, and SetDirtLevel picks the dirt icon.
 */
using Caltenex;

namespace UI.Formation
{
    //キャラクターボタンを全体管理するベース
    internal class CharacterBtnBase
    {
        //待ち時間
        protected const float WAIT_TIME = 0.0f;
        //游戯控件
        protected UnityEngine.GameObject _go;
        protected UIEventTrigger _trigger;
        protected UnityEngine.BoxCollider _collider;
        public UnityEngine.BoxCollider Collider
        {
            get
            {
                return _collider;
            }
        }
        protected UISprite _iconYogore;

        //要素
        protected float _touchTime;
        /// <summary>
        /// Update treats 0 as no character; ShowStatus, Reset and View compare with
        /// BlankCharID.ID_0 instead.
        /// </summary>
        protected int _charId;
        public int  CharId
        {
            get
            {
                return _charId;
            }
        }
        protected bool _isHold;
        public bool IsHold
        {
            get
            {
                return _isHold;
            }
        }
        protected bool _isSelect;
        protected bool _isNotRelease;

        //作成
        public virtual void Create(UnityEngine.GameObject target,int  charId)
        {
            _go = target;

            //触发器作成
            _trigger = _collider.gameObject.AddComponent<UIEventTrigger>();
            // The trigger starts disabled; View enables it and Reset disables it again.
            _trigger.enabled = false;

            //情報格納
            _charId = charId;
        }

        //たまに処理
        public virtual void Update()
        {
            //キャラが設定されていなければ抜ける
            if(0 == _charId)
            {
                return;
            }
            //すでに持たれていたらとまれぇぇええええい
            if(_isHold)
            {
                return;
            }
            //すでに選択されているキャラならIDを送らない
            if(_isSelect)
            {
                return;
            }
            if( _isNotRelease )
            {
                return;
            }

            //時間を進める
            _touchTime += UnityEngine.Time.deltaTime;

            //押されてる手続き
            _touchTime = UnityEngine.Mathf.Min(_touchTime, WAIT_TIME);
            // Because WAIT_TIME is 0, the Min pulls _touchTime back to 0 after adding the frame
            // time, so the first eligible Update sets _isHold.
            if (_touchTime == WAIT_TIME)
            {
                _isHold = true;
            }
        }

        //破壊
        public virtual void Destroy()
        {
            // Only the GameObject is destroyed; the references held here stay set.
            UnityEngine.Object.Destroy(_go);
        }

        //状態画面
        protected virtual void ShowStatus()
        {
            if (_charId == ( int )WebNetwork.ConstValue.BlankCharID.ID_0)
            {
                //空のボタンの場合ウインドウは開かない
                return ;
            }
            if(_isHold)
            {
                //移動の最中ならウインドウは開かない
                return;
            }
            if( _isSelect )
            {
                //偵察
                return;
            }

            //ウィンドウ情報取得
            FormationWindow window = OutGameManager.Instance.GetPanelInstance<FormationWindow>(OutGameManager.PanelID.FormationWindow);
            // The formation window's colliders are disabled while the status window is open and
            // re-enabled by the back-button callback set below.
            window.SetBoxCollderInvalid();
            StatusWindow shatusWindow = OutGameManager.Instance.GetPanelInstance<StatusWindow>(OutGameManager.PanelID.StatusWindow);
            //ステータスウィンドウを取得してIDを揃えて開く
            shatusWindow.TargetCharId = _charId;
            shatusWindow.IsNotRelease = _isNotRelease;
            shatusWindow.Show();
            shatusWindow.SetBackButtonCallBack(window.SetBoxCollderEnabled);
        }

        //コントロールを元に戻します
        public virtual void Reset()
        {
            // Blank buttons skip the component switch, but every button has its timer and hold
            // state cleared, so Update can set the hold again.
            if (_charId != (int)WebNetwork.ConstValue.BlankCharID.ID_0)
            {
                UIButton button = _go.GetComponent<UIButton>();
                if(null != button)
                {
                    button.enabled = true;
                }
                _trigger.enabled = false;
            }
            _touchTime = WAIT_TIME;
            _isHold = false;
        }

        //元に戻す
        public virtual void View()
        {
            // For non-blank buttons the UIButton is disabled and the event trigger enabled; the
            // hold state is left unchanged.
            if(_charId != (int)WebNetwork.ConstValue.BlankCharID.ID_0)
            {
                UIButton button = _go.GetComponent<UIButton>();
                if (null != button)
                {
                    button.enabled = false;
                }
                _trigger.enabled = true;
            }
        }

        //Dirty Levelの作成
        protected virtual void SetDirtLevel(int dirtValue)
        {
            //dirty取得
            int level = NursingData.getDirtLevel(dirtValue);

            //回転情報リセット
            _iconYogore.gameObject.transform.localRotation = UnityEngine.Quaternion.identity;
            // Rotation is reset so a tween that turned the icon doesn't leave it tilted. Levels
            // below 1 get the first sprite, 1 to 3 the second, and 4 or more the third.
            UITweener tween = _iconYogore.GetComponent<UITweener>();

            //dirtValue情報に応じて汚れ表示変更
            if (1 > level)
            {
                //おにぎり出す
                _iconYogore.spriteName = "ui_misson_form_017";
            }
            else if (4 > level)
            {
                // よごれまくり
                _iconYogore.spriteName = "ui_misson_form_018";
            }
            else
            {
                //だめ～～～～～
                _iconYogore.spriteName = "ui_misson_form_019";
            }

            //回ったりする奴
            if(5 == level)
            {
                // Only level 5 enables the icon's tween; every other level disables it.
                tween.enabled = true;
            }
            else
            {
                tween.enabled = false;
            }
        }
    }
}
