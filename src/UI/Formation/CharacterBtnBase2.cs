/*
 * A second base for formation character buttons, without a hold timer. Create activates the target
 * and, like the first base, needs _collider assigned beforehand for its disabled event trigger.
 * ShowStatus opens the status window against FormationWindow2 and plays a tap sound. SetDirtLevel
 * chooses the dirt sprite and which tween group on the icon runs.
 */
using Caltenex;

namespace UI.Formation
{
    //キャラクターボタンベース2
    internal class CharacterBtnBase2
    {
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

        //角色ID
        protected int _charId;
        public int CharId
        {
            get
            {
                return _charId;
            }
        }

        //未解约
        protected bool _isNotRelease;

        //作成
        public virtual void Create( UnityEngine.GameObject target )
        {
            _go = target;
            // Unlike the first base, the target is activated here and no character id is stored.
            _go.SetActive( true );

            //触发器作成
            _trigger = _collider.gameObject.AddComponent<UIEventTrigger>();
            // The trigger is left disabled; nothing in this class enables it.
            _trigger.enabled = false;
        }

        //破坏
        public virtual void Destroy()
        {
            UnityEngine.Object.Destroy( _go );
        }

        //状態画面
        protected virtual void ShowStatus()
        {
            if ( _charId == ( int )WebNetwork.ConstValue.BlankCharID.ID_0 )
            {
                //空のボタンの場合ウインドウは開かない
                return;
            }

            //ウィンドウ情報取得
            FormationWindow2 window = OutGameManager.Instance.GetPanelInstance <FormationWindow2>( OutGameManager.PanelID.FormationWindow );
            window.SetBoxCollderInvalid();
            StatusWindow shatusWindow = OutGameManager.Instance.GetPanelInstance <StatusWindow>( OutGameManager.PanelID.StatusWindow );
            //ステータスウィンドウを取得してIDを揃えて開く
            shatusWindow.TargetCharId = _charId;
            shatusWindow.IsNotRelease = _isNotRelease;
            shatusWindow.Show();
            // The status window's back button re-enables the formation window colliders disabled
            // above.
            shatusWindow.SetBackButtonCallBack( window.SetBoxCollderEnabled );

            //タップ効果音
            SoundManager.Instance.PlaySE( ( int )SoundFile.SE_TAP );
        }

        //Dirty Levelの作成
        protected virtual void SetDirtLevel( int dirtValue )
        {
            //dirty取得
            int level = NursingData.getDirtLevel( dirtValue );

            //回転情報リセット
            _iconYogore.gameObject.transform.localRotation = UnityEngine.Quaternion.identity;
            // NURSING is the group used for levels below 4.
            int group = (int)EffectTweenProcess.NURSING;

            if ( 1 > level )
            {
                //おにぎり出す
                _iconYogore.spriteName = "ui_misson_form_017";
            }
            else if ( 4 > level )
            {
                // よごれまくり
                _iconYogore.spriteName = "ui_misson_form_018";
            }
            else if ( 4 == level )
            {
                //だめ～～～～～
                _iconYogore.spriteName = "ui_misson_form_019";
                // Level 4 keeps the third sprite and switches to NURSING_END; levels above 4 get a
                // fourth sprite and NURSING_END_ALL.
                group = (int)EffectTweenProcess.NURSING_END;
            }
            else
            {
                //S10-140 エフェクト値により、アイコン表示を切替
                _iconYogore.spriteName = "ui_mission_form_020";
                group = (int)EffectTweenProcess.NURSING_END_ALL;
            }

            //S10-140 エフェクト値により、アニメーション切替
            //(Memo)同一GameObjectに付けたUITweenerの場合、group 違いで呼ばないと箱が大きくなる
            UITweener[] tween = _iconYogore.GetComponents<UITweener>();
            for( int i = 0 ; i < tween.Length ; i++ )
            {
                // Every tweener in the chosen group is played and enabled and all others are
                // disabled, so a new level switches the running animation; level 2, for example,
                // runs only the NURSING tweeners.
                if( group == tween[i].tweenGroup)
                {
                    //スルー
                    tween[i].Play();
                    tween[i].enabled = true;
                }
                else
                {
                    //ストップ
                    tween[i].enabled = false;
                }
            }

        }
    }
}
