/*
 * Runs the login bonus dialog as a state machine that advances one step per frame. ShowStart takes
 * the player's login bonus entries and picks the first entry of display type 1 (normal reward with
 * a stamp card) and of type 2 (cumulative reward). It builds their icon and stamp objects and sets
 * the state to WaitInitEnd. Update then steps through the intro, the normal reward, the next
 * normal reward, the cumulative reward and the close. Tap waits read a flag that the full-screen
 * collider's click handler sets and each tap-prompt step clears. Create must run before ShowStart,
 * because it looks up the panel's widgets and allocates the list that owns every cloned object,
 * which Reset and Destroy tear down.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using ArrayList = System.Collections.ArrayList;
using DateTime = System.DateTime;
using brivovio;

namespace UI
{
    /// <summary>
    /// Panel that shows the login bonus. Its widgets are found by path under the panel in Create,
    /// and every object it clones is kept in _obj_list so that Reset can destroy it.
    /// </summary>
    public class LoginBonusWindow : PanelBase
    {
        /// <summary>
        /// Steps of the dialog sequence in the order they play. Update runs one step handler per
        /// frame. Each handler either returns and is retried next frame, or moves _state forward;
        /// the Init* handlers may skip ahead.
        /// </summary>
        enum State
        {
            Init,

            WaitInitEnd,

            In,                 // ダイアログイン

            WaitIn,             // ダイアログイン待ち

            InitNormal,         // 通常報酬演出の初期化

            NormalIn,           // 通常報酬演出の開始

            WaitNormalInEnd,    // 通常報酬演出終了待ち

            InitNormalTap,      // 通常報酬演出中の初期化

            WaitNormalTap,      // 通常報酬演出中の終了待ち

            InitNextNormal,     // 次通常報酬演出の初期化

            NextNormalIn,       // 次通常報酬演出の開始

            WaitNextNormalInEnd, // 次通常報酬演出終了待ち

            InitNextNormalTap,  // 次通常報酬演出中の初期化

            WaitNextNormalTap,  // 次通常報酬演出中の終了待ち

            InitTotal,          // 累積報酬演出の初期化

            InitPreTotalTap,    // 累積報酬演出中の初期化

            WaitPreTotalTap,    // 累積報酬演出中の終了待ち

            TotalIn,            // 累積報酬演出の開始

            WaitTotalInEnd,     // 累積報酬演出終了待ち

            InitTotalTap,       // 累積報酬演出中の初期化

            WaitTotalTap,       // 累積報酬演出中の終了待ち

            Out,                // ダイアログアウト

            End,
        }

        /// <summary>
        /// Reports the panel as active only while _is_show is true. ShowStart sets it, and the hide
        /// path of Show and Create clear it.
        /// </summary>
        override public bool active
        {
            get {
                if ( _is_show ) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Calls Destroy first, so a repeated Create drops icons, stamps and references left from
        /// an earlier build before the base class binds the new GameObject.
        /// </summary>
        override public void Create(GameObject go)
        {
            Destroy();

            base.Create(go);

            // The panel's NGUI depth is kept so that ShowStart can put the half-black backdrop at
            // one below it.
            if (_panel != null) {
                UIPanel uiPanel = _panel.GetComponent<UIPanel>();
                if( uiPanel != null )
                {
                    _depth = uiPanel.depth;
                }
            }

            // These lookups use paths relative to the panel. A missing child leaves its field
            // null, and later uses check for null.
            _date_label         = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "null_title/Txt_date");
            _ballon_label       = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "null_Ballon/Txt_Ballon");
            _next_go            = TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_Ballon/next");
            _total_days_label   = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "null_total/Txt_total_num");
            _next_days_label    = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "null_total/Txt_next");
            _next_explain_label = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "null_total/Txt_next_name");

            UILabel caution_label = null;
            caution_label = TBmonoBehaviour.SearchAssignPass<UILabel>(_panel.transform, "null_total/Txt_caution");
            if( caution_label != null ) {
                // The caution text is set once here from message id 7431. Reset does not touch it,
                // so it stays for every later show until Create runs again.
                OutGameMessage.setLabelMessage(caution_label.gameObject, string.Empty, (ushort)7431);
            }

            _ballon_item_trans  = _panel.transform.Find("null_Ballon/pos_item");
            _stamp_grid         = TBmonoBehaviour.SearchAssignPass<UIGrid>( _panel.transform, "null_stamp/Grid_stamp" );
            _total_item_trans   = _panel.transform.Find("null_total/pos_item");
            // _item_icon_ins and _stamp_ins are templates that InnerCopyIconInManage and ShowStart
            // clone; this class never shows them itself.
            _item_icon_ins      = TBmonoBehaviour.SearchAssignPass(_panel.transform, "item_icon");
            _stamp_ins          = TBmonoBehaviour.SearchAssignPass(_panel.transform, "null_stamp/null_stamp");
            _touch_sp           = TBmonoBehaviour.SearchAssignPass<UISprite>(_panel.transform, "null_touch/touch");
            if( _touch_sp != null ) {
                // A zero scale hides the touch prompt. The prompt steps set it to one, and the tap
                // waits return it to zero.
                _touch_sp.transform.localScale = Vector3.zero;
            }
            _title_sp           = TBmonoBehaviour.SearchAssignPass<UISprite>(_panel.transform, "null_title/title");

            // Clicks on the collider under null_col only set _tapped; which step consumes the tap
            // depends on the current state.
            BoxCollider box_collider = TBmonoBehaviour.SearchAssignPass<BoxCollider>(_panel.transform, "null_col");
            if( box_collider != null ) {
                _col_liner = UIEventListener.Get(box_collider.gameObject);
                _col_liner.onClick += OnTap;
            }

            // Allocated here rather than in the field declaration, so ShowStart and
            // InnerCopyIconInManage need Create to have run before they add clones to it.
            _obj_list = new List<GameObject>();

            _total_bonus           = null;
            _normal_bonus          = null;
            _normal_now_icon       = null;
            _normal_next_icon      = null;
            _total_now_icon        = null;
            _total_now_icon_receive = null;
            _total_next_icon       = null;
            _now_stamp_index       = -1;

            _stamp_icon_obj_array  = null;

            _is_show = false;
        }

        /// <summary>
        /// Reset runs first while the widget references are still set, so it can destroy clones and
        /// blank the labels. The references are dropped after that, and the base class tears down
        /// the panel last.
        /// </summary>
        override public void Destroy() {
            Reset();

            _date_label         = null;
            _ballon_label       = null;
            _total_days_label   = null;
            _next_days_label    = null;
            _next_explain_label = null;
            _ballon_item_trans  = null;
            _stamp_grid         = null;
            _total_item_trans   = null;
            _item_icon_ins      = null;
            _stamp_ins          = null;
            _col_liner          = null;

            _total_bonus           = null;
            _normal_bonus          = null;
            _normal_now_icon       = null;
            _normal_next_icon      = null;
            _total_now_icon        = null;
            _total_now_icon_receive = null;
            _total_next_icon       = null;
            _stamp_icon_obj_array  = null;
            _touch_sp              = null;
            _next_go               = null;
            _title_sp              = null;

            base.Destroy();
        }

        /// <summary>
        /// Returns the window to an empty state. Every clone in _obj_list is destroyed, each icon
        /// object gets its own Destroy call before its field is nulled, and the five dynamic labels
        /// are blanked. It may run before Create has allocated _obj_list, which is then skipped.
        /// _state and _tapped are left as they are.
        /// </summary>
        public void Reset()
        {
            if (_obj_list != null)
            {
                for(int loop = 0; loop < _obj_list.Count; loop++)
                {
                    // Unity's equality treats already destroyed objects as null, so clones
                    // destroyed elsewhere are skipped here.
                    if(_obj_list[loop] == null)
                    {
                        continue;
                    }

                    GameObject.Destroy(_obj_list[loop]);
                }
                _obj_list.Clear();
            }

            _total_bonus = null;

            _normal_bonus = null;

            if (_normal_now_icon != null)
            {
                _normal_now_icon.Destroy();
            }
            _normal_now_icon = null;

            if (_normal_next_icon != null)
            {
                _normal_next_icon.Destroy();
            }
            _normal_next_icon = null;

            if (_total_now_icon != null)
            {
                _total_now_icon.Destroy();
            }
            _total_now_icon = null;

            if (_total_now_icon_receive != null)
            {
                _total_now_icon_receive.Destroy();
            }
            _total_now_icon_receive = null;

            if (_total_next_icon != null)
            {
                _total_next_icon.Destroy();
            }
            _total_next_icon = null;

            if (_stamp_icon_obj_array != null)
            {
                for(int loop = 0; loop < _stamp_icon_obj_array.Length; loop++)
                {
                    if(_stamp_icon_obj_array[loop] == null)
                    {
                        continue;
                    }

                    _stamp_icon_obj_array[loop].Destroy();
                    _stamp_icon_obj_array[loop] = null;
                }
            }
            _stamp_icon_obj_array = null;

            if (_date_label != null)
            {
                _date_label.text = string.Empty;
            }

            if (_ballon_label != null)
            {
                _ballon_label.text = string.Empty;
            }

            if (_total_days_label != null)
            {
                _total_days_label.text = string.Empty;
            }

            if (_next_days_label != null)
            {
                _next_days_label.text = string.Empty;
            }

            if (_next_explain_label != null)
            {
                _next_explain_label.text = string.Empty;
            }
        }

        /// <summary>
        /// Prepares a show and returns true only when something will be displayed. It returns false
        /// for a null or empty array, or when no entry has elapsed_days_since_last of at least 1
        /// together with display type NORMAL_TYPE or TOTAL_TYPE. On success it builds the bonus
        /// data, clones the icons and one stamp cell per stamp_list entry, starts the backdrop and
        /// sets WaitInitEnd; Update does the rest.
        /// </summary>
        public bool ShowStart(UserInfoManger.PARTICIPATE_STATUS_DATA.Data[] login_datas)
        {
            // Reset comes first, so even a call that returns false leaves no objects or text from
            // the previous show.
            Reset();

            if(login_datas == null)
            {
                return false;
            }

            if(login_datas.Length == 0)
            {
                return false;
            }

            //  表示するログインボーナスイベントがあるか？
            bool disp_flag = false;

            // This scan only decides whether to show. The entries actually used come from
            // InnerGetEventData, which takes the first entry of each type without checking elapsed
            // days.
            for(int loop = 0; loop < login_datas.Length; loop++)
            {
                if(login_datas[loop] == null)
                {
                    continue;
                }

                int disply_type = TBDBManager.Instance._loginBonusTableAccessor.get_disply_type(login_datas[loop].event_lid);

                if(login_datas[loop].elapsed_days_since_last < 1)
                {
                    continue;
                }

                if(disply_type != NORMAL_TYPE &&
                   disply_type != TOTAL_TYPE)
                {
                    continue;
                }

                disp_flag = true;

                break;
            }

            if(disp_flag == false)
            {
                return false;
            }

            // Either bonus may be absent. For example, an array holding only a type 2 entry leaves
            // _normal_bonus null, and every later step that needs it is skipped.
            UserInfoManger.PARTICIPATE_STATUS_DATA.Data total_data = InnerGetEventData(TOTAL_TYPE, login_datas);
            if(total_data != null)
            {
                _total_bonus = new LoginBonus.TotalBonusData(total_data);
            }

            UserInfoManger.PARTICIPATE_STATUS_DATA.Data normal_data = InnerGetEventData(NORMAL_TYPE, login_datas);
            if(normal_data != null)
            {
                _normal_bonus = new LoginBonus.NormalBounusData(normal_data);
            }

            // -1 means no stamp matches the current day count, in which case ProcessNormalInState
            // plays no stamp animation.
            _now_stamp_index = -1;

            if((_normal_bonus != null) && (_ballon_item_trans != null)
               )
            {
                // Both normal icons share the balloon position and start inactive, and the state
                // machine shows one at a time. A null dist or next_dist gives a null icon, which
                // later steps treat as nothing to play.
                _normal_now_icon = InnerCopyIconInManage(_normal_bonus.dist, _ballon_item_trans, false, false);

                _normal_next_icon = InnerCopyIconInManage(_normal_bonus.next_dist, _ballon_item_trans, false, false);
            }

            if( (_total_bonus != null) && (_total_item_trans != null) )
            {
                // Two copies of the current cumulative reward are made. One sits in the total area
                // and is shown from the intro; the other sits in the balloon and replaces it when
                // the reward is received in ProcessTotalIn.
                _total_now_icon = InnerCopyIconInManage(
                    _total_bonus.dist, _total_item_trans, false, false);

                if (_ballon_item_trans != null)
                {
                    _total_now_icon_receive = InnerCopyIconInManage(
                        _total_bonus.dist, _ballon_item_trans, false, false);
                }

                _total_next_icon = InnerCopyIconInManage(
                    _total_bonus.next_dist, _total_item_trans, false, false);
            }

            if(_normal_bonus != null)
            {
                if(_normal_bonus.stamp_list != null)
                {
                    // The icon array is parallel to stamp_list, so the cell added at index loop
                    // matches entry loop here, and _now_stamp_index can address it.
                    _stamp_icon_obj_array = new LoginBonus.LoginBonusIconObj[_normal_bonus.stamp_list.Count];
                }

                if((_item_icon_ins != null) && (_stamp_ins != null) &&
                   (_stamp_grid != null) && (_obj_list != null)
                   )
                {
                    for(int loop = 0; loop < _normal_bonus.stamp_list.Count; loop++)
                    {
                        LoginBonus.StampData stamp_data = _normal_bonus.stamp_list[loop];

                        bool is_stamp_init = false;
                        // Stamps for days already passed are created stamped. For example, with
                        // normal_days 3 and stamps for days 1 to 7, days 1 and 2 start stamped.
                        // Day 3 becomes _now_stamp_index 2 and is stamped by the animation, and
                        // days 4 to 7 stay blank.
                        if (_normal_bonus.normal_days > stamp_data.normal_days)
                        {
                            is_stamp_init = true;
                        }
                        else
                        if (_normal_bonus.normal_days == stamp_data.normal_days)
                        {
                            _now_stamp_index = loop;
                        }

                        // Each stamp cell is cloned from the template, activated and registered in
                        // _obj_list so that Reset destroys it.
                        GameObject ins_go = GameObject.Instantiate(_stamp_ins) as GameObject;
                        ins_go.SetActive(true);
                        _obj_list.Add(ins_go);

                        UILabel i_date_label = TBmonoBehaviour.SearchAssignPass<UILabel>(ins_go.transform, "Txt_date");
                        if (i_date_label != null)
                        {
                            i_date_label.text = OutGameMessage.getMsgData(7426, stamp_data.normal_days);
                        }

                        Transform item_pos_trans = ins_go.transform.Find("pos_item");
                        if (item_pos_trans != null)
                        {
                            // Stamp icons are created active, unlike the reward icons. A cell
                            // without pos_item leaves its array entry null, which the wait and
                            // stamp steps skip.
                            _stamp_icon_obj_array[loop] = InnerCopyIconInManage(stamp_data.dist, item_pos_trans.transform, true, is_stamp_init);
                        }

                        UI.Equip.Common.InitTrans(_stamp_grid.transform, ins_go.transform);

                        _stamp_grid.AddChild(ins_go.transform);
                    }

                    // Lays the grid children out once, after all cells have been added.
                    _stamp_grid.Reposition();
                }
            }

            // Set before the backdrop starts, so a later hide through Show plays the matching out
            // animation.
            _is_show = true;

            // ハーフブラックのインアニメ
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(_depth-1);


            // The panel is not shown yet; ProcessInState calls Show once every icon has finished
            // creating.
            _state = State.WaitInitEnd;

            return true;
        }

        /// <summary>
        /// The option argument is ignored and 0 is passed to the base. Hiding plays the backdrop
        /// out animation only if the window was shown, keeping one out per in. It also re-enables
        /// FavoriteCharacter.enableSkinShip, which stays disabled while the window is visible.
        /// </summary>
        override public void Show(bool hide = false, int option = 0)
        {
            base.Show( hide, 0 );
            if(hide)
            {
                if(_is_show)
                    TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
                _is_show = false;
                FavoriteCharacter.Instance.enableSkinShip = true;
            }
            else
            {
                FavoriteCharacter.Instance.enableSkinShip = false;
            }
        }

        /// <summary>
        /// Runs the handler for the current state. A handler does one step and may change _state,
        /// so the next step runs on the following frame; base.Update runs after it.
        /// </summary>
        public override void Update()
        {
            switch(_state)
            {
            case State.Init:

                break;

            case State.WaitInitEnd:
                ProcessWaiteInitState();
                break;

            case State.In: // ダイアログイン
                 ProcessInState();
             break;

            case State.WaitIn: // ダイアログイン待ち
                ProcessWaitInState();
                break;

            case State.InitNormal: // 通常報酬演出の初期化
                ProcessInitNormalState();
                break;

            case State.NormalIn: // 通常報酬演出の開始
                ProcessNormalInState();
                break;

            case State.WaitNormalInEnd: // 通常報酬演出終了待ち
                ProcessWaitNormalInEndState();
                break;

            case State.InitNormalTap: // 通常報酬演出中の初期化
                ProcessInitNormalTap();
                break;

            case State.WaitNormalTap: // 通常報酬演出中の終了待ち
                ProcessWaitNormalTap();
                break;

            case State.InitNextNormal: // 次通常報酬演出の初期化
                ProcessInitNextNormal();
                break;

            case State.NextNormalIn: // 次通常報酬演出の開始
                ProcessNextNormalIn();
                break;

            case State.WaitNextNormalInEnd: // 次通常報酬演出終了待ち
                ProcessWaitNextNormalInEnd();
                break;

            case State.InitNextNormalTap: // 次通常報酬演出中の初期化
                ProcessInitNextNormalTap();
                break;

            case State.WaitNextNormalTap: // 次通常報酬演出中の終了待ち
                ProcessWaitNextNormalTap();
                break;

            case State.InitTotal: // 累積報酬演出の初期化
                ProcessInitTotal();
                break;

            case State.InitPreTotalTap: // 累積報酬演出中の初期化
                ProcessInitPreTotalTap();
                break;

            case State.WaitPreTotalTap: // 累積報酬演出中の終了待ち
                ProcessWaitPreTotalTap();
                break;

            case State.TotalIn: // 累積報酬演出の開始
                ProcessTotalIn();
                break;

            case State.WaitTotalInEnd: // 累積報酬演出終了待ち
                ProcessWaitTotalInEnd();
                break;

            case State.InitTotalTap: // 累積報酬演出中の初期化
                ProcessInitTotalTap();
                break;

            case State.WaitTotalTap: // 累積報酬演出中の終了待ち
                ProcessWaitTotalTap();
                break;

            case State.Out: // ダイアログアウト
                // Hides the window and moves to End in the same frame, so the closing sound plays
                // once. End then idles until ShowStart sets WaitInitEnd again.
                Show(true, 0);
                _state = State.End;

                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
                break;

            case State.End:
                break;
            }

            base.Update();
        }

        /// <summary>
        /// Waits until every icon reports IsCreated. Null icons and null stamp entries count as
        /// done, so a show with no icons passes on the first frame.
        /// </summary>
        private void ProcessWaiteInitState()
        {
            if ((_normal_now_icon != null) && (_normal_now_icon.IsCreated() == false)) {
                return;
            }
            if ((_normal_next_icon != null) && (_normal_next_icon.IsCreated() == false)) {
                return;
            }
            if ((_total_now_icon != null) && (_total_now_icon.IsCreated() == false)) {
                return;
            }
            if ((_total_now_icon_receive != null) && (_total_now_icon_receive.IsCreated() == false)) {
                return;
            }
            if ((_total_next_icon != null) && (_total_next_icon.IsCreated() == false)) {
                return;
            }
            if (_stamp_icon_obj_array != null) {
                for(int loop = 0; loop < _stamp_icon_obj_array.Length; loop++) {
                    if (_stamp_icon_obj_array[loop] == null) {
                        continue;
                    }
                    if (_stamp_icon_obj_array[loop].IsCreated() == false) {
                        return;
                    }
                }
            }

            _state = State.In;
        }

        /// <summary>
        /// Runs once, when all icons are ready. It shows the panel and fills the header labels, the
        /// cumulative labels and the current cumulative icon, then waits for the panel's ready
        /// flag.
        /// </summary>
        private void ProcessInState()
        {
            Show(false, 0);

            if ((_title_sp != null) && (_normal_bonus != null)) {
                // The part after the last underscore of the title sprite name is replaced by the
                // normal bonus ui_id, padded to three digits. For example, "name_001" with ui_id
                // 12 becomes "name_012". A name with no underscore, or with one only at index 0,
                // is left unchanged.
                string tex_name = _title_sp.spriteName;
                int last_char_index = tex_name.LastIndexOf("_");
                if (last_char_index > 0) {
                    tex_name = tex_name.Remove(last_char_index);
                    tex_name += string.Format("_{0:D3}", _normal_bonus.ui_id);
                    _title_sp.spriteName = tex_name;
                }
            }

            if (_ballon_label != null) {
                _ballon_label.text = string.Empty;
            }

            if( _next_go != null )
            {
                _next_go.SetActive(false);
            }

            if( (_date_label != null) && (_normal_bonus != null))
            {
                OutGameMessage.setLabelMessage(_date_label.gameObject, string.Empty,
                                               OutGameMessage.getMsgData(7424, _normal_bonus.start, _normal_bonus.end));
            }

            if(_total_bonus != null)
            {
                if(_total_days_label != null)
                {
                    OutGameMessage.setLabelMessage(_total_days_label.gameObject, string.Empty,
                                                   OutGameMessage.getMsgData(7428, _total_bonus.total_day));
                }

                if(_next_days_label != null)
                {
                    // During the intro this label shows dist_last_days plus one.
                    // ProcessInitNormalTap later writes the plain value, so the count steps down
                    // by one after the normal reward appears; a dist_last_days of 3 shows 4, then
                    // 3.
                    OutGameMessage.setLabelMessage(_next_days_label.gameObject, string.Empty,
                                                   OutGameMessage.getMsgData(7429, _total_bonus.dist_last_days + 1));
                }
                    
                if( (_next_explain_label != null) && (_total_bonus.dist != null) )
                {
                    // The reward name is built from the cumulative dist's category, id and amount,
                    // and is paired with dist_total_days in message 7430.
                    string item_name = GameInfo.LoginBonusUtility.GetRewardName(_total_bonus.dist.reward_cate, _total_bonus.dist.reward_id, _total_bonus.dist.reward_num);
                    OutGameMessage.setLabelMessage(_next_explain_label.gameObject, string.Empty,
                                                   OutGameMessage.getMsgData(7430, _total_bonus.dist_total_days, item_name));
                }

                if( _total_now_icon != null)
                {
                    _total_now_icon.SetGOActive(true);
                }
            }

            // SE再生
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(3);

            _state = State.WaitIn;
        }

        private void ProcessWaitInState()
        {
            // ready comes from the base class. Until it is true, no reward step starts.
            if(ready == false)
            {
                return;
            }

            _state = State.InitNormal;
        }

        /// <summary>
        /// Plays the normal reward only when the bonus, its reward, its icon and the stamp array
        /// all exist. Otherwise it goes straight to the next-reward check.
        /// </summary>
        private void ProcessInitNormalState()
        {
            if( (_normal_bonus != null) && (_normal_bonus.dist != null) &&
                (_normal_now_icon != null) && (_stamp_icon_obj_array != null) )
            {
                _state = State.NormalIn;
            }
            else
            {
                _state = State.InitNextNormal;
            }
        }

        private void ProcessNormalInState()
        {
            if (_normal_now_icon != null)
            {
                _normal_now_icon.SetGOActive(true);

                _normal_now_icon.PlayAnime(LoginBonus.LoginBonusIconObj.AnimeType.NormalIn);
            }

            // The stamp animates only when _now_stamp_index addresses a created entry. With -1 or
            // a null entry, the reward icon still plays alone.
            if((_stamp_icon_obj_array != null) && (_now_stamp_index >= 0) && (_now_stamp_index < _stamp_icon_obj_array.Length) &&
               (_stamp_icon_obj_array[_now_stamp_index] != null))
            {
                _stamp_icon_obj_array[_now_stamp_index].PlayAnime(LoginBonus.LoginBonusIconObj.AnimeType.Stamp);

                // 押印SE
                TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(13);
            }

            _state = State.WaitNormalInEnd;
        }

        private void ProcessWaitNormalInEndState()
        {
            // Only the reward icon's animation is waited for; the stamp animation is not checked.
            if( (_normal_now_icon != null) && ( ! _normal_now_icon.IsAnimeEnd()))
            {
                return;
            }

            _state = State.InitNormalTap;
        }

        /// <summary>
        /// Shows the received normal reward text and the tap prompt. The next-days label and the
        /// balloon text are written only when a cumulative bonus exists. _tapped is cleared just
        /// before the wait, so taps made during the animation do not skip it.
        /// </summary>
        private void ProcessInitNormalTap()
        {
            if(_total_bonus != null)
            {
                if(_next_days_label != null)
                {
                    OutGameMessage.setLabelMessage(_next_days_label.gameObject, string.Empty,
                                                   OutGameMessage.getMsgData(7429, _total_bonus.dist_last_days));
                }

                if( (_ballon_label != null) && (_normal_bonus.dist != null))
                {
                    string item_name = GameInfo.LoginBonusUtility.GetRewardName(_normal_bonus.dist.reward_cate, _normal_bonus.dist.reward_id, _normal_bonus.dist.reward_num);
                    OutGameMessage.setLabelMessage(_ballon_label.gameObject, string.Empty,
                                                   OutGameMessage.getMsgData(7425, item_name));
                }
            }

            if (_touch_sp != null)
            {
                _touch_sp.transform.localScale = Vector3.one;
            }

            if( _next_go != null )
            {
                _next_go.SetActive(true);
            }

            // ボイス再生
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(6);

            _tapped = false;

            _state = State.WaitNormalTap;
        }

        /// <summary>
        /// Each tap wait has the same shape: idle until OnTap has set _tapped, then hide the prompt
        /// and arrow, play the button sound and move on. _tapped stays true until the next prompt
        /// step clears it.
        /// </summary>
        private void ProcessWaitNormalTap()
        {
            if(_tapped == false)
            {
                return;
            }

            if( _touch_sp != null )
            {
                _touch_sp.transform.localScale = Vector3.zero;
            }

            if( _next_go != null )
            {
                _next_go.SetActive(false);
            }

            // ボタンSE再生
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);

            _state = State.InitNextNormal;
        }

        /// <summary>
        /// When there is no next normal reward, this jumps to WaitNextNormalTap without clearing
        /// _tapped. That wait then passes on the next frame if an earlier tap is still recorded;
        /// otherwise it waits for a new tap while the prompt stays hidden.
        /// </summary>
        private void ProcessInitNextNormal()
        {
            if((_normal_bonus != null) && (_normal_bonus.next_dist != null)&&
               (_normal_next_icon != null) )
            {
                _state = State.NextNormalIn;
            }
            else
            {
                _state = State.WaitNextNormalTap;
            }
        }

        /// <summary>
        /// The current normal icon is hidden before the next one is shown, since both sit at the
        /// same balloon position.
        /// </summary>
        private void ProcessNextNormalIn()
        {
            if(_normal_now_icon != null)
            {
                _normal_now_icon.SetGOActive(false);
            }

            if(_normal_next_icon != null )
            {
                _normal_next_icon.SetGOActive(true);

                _normal_next_icon.PlayAnime(LoginBonus.LoginBonusIconObj.AnimeType.NormalIn);
            }

            _state = State.WaitNextNormalInEnd;
        }

        private void ProcessWaitNextNormalInEnd()
        {
            if((_normal_next_icon != null)&&
               (_normal_next_icon.IsAnimeEnd() == false) )
            {
                return;
            }

            _state = State.InitNextNormalTap;
        }

        /// <summary>
        /// The balloon text for the next normal reward uses message 7631 with that reward's name.
        /// The prompt then waits for a tap before the cumulative part.
        /// </summary>
        private void ProcessInitNextNormalTap()
        {
            if ((_normal_bonus != null) && (_ballon_label != null) && (_normal_bonus.next_dist != null))
            {
                string item_name = GameInfo.LoginBonusUtility.GetRewardName(_normal_bonus.next_dist.reward_cate, _normal_bonus.next_dist.reward_id, _normal_bonus.next_dist.reward_num);
                OutGameMessage.setLabelMessage(_ballon_label.gameObject, string.Empty,
                                               OutGameMessage.getMsgData(7631, item_name));
            }

            if (_touch_sp != null)
            {
                _touch_sp.transform.localScale = Vector3.one;
            }

            if( _next_go != null )
            {
                _next_go.SetActive(true);
            }

            _tapped = false;

            _state = State.WaitNextNormalTap;
        }

        private void ProcessWaitNextNormalTap()
        {
            if(_tapped == false)
            {
                return;
            }

            if( _touch_sp != null )
            {
                _touch_sp.transform.localScale = Vector3.zero;
            }

            if( _next_go != null )
            {
                _next_go.SetActive(false);
            }

            // ボタンSE再生
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);

            _state = State.InitTotal;
        }

        /// <summary>
        /// The cumulative reward plays only when is_receive is true and both the balloon copy and
        /// the next icon exist; otherwise the dialog closes.
        /// </summary>
        private void ProcessInitTotal()
        {
            if((_total_bonus != null) && 
               (_total_bonus.is_receive) &&
               (_total_now_icon_receive != null) && (_total_next_icon != null) )
            {
                _state = State.InitPreTotalTap;
            }
            else
            {
                _state = State.Out;
            }
        }

        /// <summary>
        /// Removes both normal icons from the balloon and shows message 7632 with dist_total_days
        /// before the cumulative reward appears.
        /// </summary>
        private void ProcessInitPreTotalTap()
        {
            if((_ballon_label != null) && (_total_bonus != null))
            {
                OutGameMessage.setLabelMessage(_ballon_label.gameObject, string.Empty,
                                               OutGameMessage.getMsgData(7632, _total_bonus.dist_total_days));
            }

            if(_normal_now_icon != null)
            {
                _normal_now_icon.SetGOActive(false);
            }

            if(_normal_next_icon != null)
            {
                _normal_next_icon.SetGOActive(false);
            }

            if (_touch_sp != null)
            {
                _touch_sp.transform.localScale = Vector3.one;
            }

            if( _next_go != null )
            {
                _next_go.SetActive(true);
            }

            // ボイス再生
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(6);

            _tapped = false;

            _state = State.WaitPreTotalTap;
        }

        private void ProcessWaitPreTotalTap()
        {
            if(_tapped == false)
            {
                return;
            }

            if( _touch_sp != null )
            {
                _touch_sp.transform.localScale = Vector3.zero;
            }

            if( _next_go != null )
            {
                _next_go.SetActive(false);
            }

            // ボタンSE再生
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);

            _state = State.TotalIn;
        }

        /// <summary>
        /// Swaps the total area's current icon for the next one, while the balloon copy of the
        /// current reward plays its receive animation. Both visible icons use the TotalIn
        /// animation.
        /// </summary>
        private void ProcessTotalIn()
        {
            if ( _total_now_icon_receive != null)
            {
                _total_now_icon_receive.SetGOActive(true);

                _total_now_icon_receive.PlayAnime(LoginBonus.LoginBonusIconObj.AnimeType.TotalIn);
            }

            if ( _total_now_icon != null)
            {
                _total_now_icon.SetGOActive(false);
            }
            

            if ( _total_next_icon != null)
            {
                _total_next_icon.SetGOActive(true);

                _total_next_icon.PlayAnime(LoginBonus.LoginBonusIconObj.AnimeType.TotalIn);
            }

            _state = State.WaitTotalInEnd;
        }

        private void ProcessWaitTotalInEnd()
        {
            // Only the balloon copy is waited for, so the next icon's animation may still be
            // running when the prompt appears.
            if((_total_now_icon_receive != null)&&
               (_total_now_icon_receive.IsAnimeEnd() == false) )
            {
                return;
            }

            _state = State.InitTotalTap;
        }

        /// <summary>
        /// After receiving, the cumulative labels move on to the next reward. The next-days label
        /// uses next_dist_last_days, and the explanation uses next_dist_total_days with the next
        /// reward's name.
        /// </summary>
        private void ProcessInitTotalTap()
        {
            if(_total_bonus != null)
            {
                if((_ballon_label != null) && (_total_bonus.dist != null))
                {
                    string item_name = GameInfo.LoginBonusUtility.GetRewardName(_total_bonus.dist.reward_cate, _total_bonus.dist.reward_id, _total_bonus.dist.reward_num);
                    OutGameMessage.setLabelMessage(_ballon_label.gameObject, string.Empty,
                                                   OutGameMessage.getMsgData(7633, item_name));
                }

                if(_next_days_label != null)
                {
                    OutGameMessage.setLabelMessage(_next_days_label.gameObject, string.Empty,
                                                   OutGameMessage.getMsgData(7429, _total_bonus.next_dist_last_days));
                }

                if( (_next_explain_label != null) && (_total_bonus.next_dist != null) )
                {
                    string item_name = GameInfo.LoginBonusUtility.GetRewardName(_total_bonus.next_dist.reward_cate, _total_bonus.next_dist.reward_id, _total_bonus.next_dist.reward_num);
                    OutGameMessage.setLabelMessage(_next_explain_label.gameObject, string.Empty,
                                                   OutGameMessage.getMsgData(7430, _total_bonus.next_dist_total_days,item_name));
                }
            }

            if (_touch_sp != null)
            {
                _touch_sp.transform.localScale = Vector3.one;
            }

            if( _next_go != null )
            {
                _next_go.SetActive(true);
            }

            // ボイス再生
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(6);

            _tapped = false;

            _state = State.WaitTotalTap;
        }

        /// <summary>
        /// The last tap leads to Out, which hides the window on the following frame.
        /// </summary>
        private void ProcessWaitTotalTap()
        {
            if(_tapped == false)
            {
                return;
            }

            if( _touch_sp != null )
            {
                _touch_sp.transform.localScale = Vector3.zero;
            }

            if( _next_go != null )
            {
                _next_go.SetActive(false);
            }

            // ボタンSE再生
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);

            _state = State.Out;
        }

        /// <summary>
        /// Click handler for the full-screen collider. It only records the tap; a tap made in a
        /// state that is not waiting stays recorded until a prompt step clears the flag.
        /// </summary>
        private void OnTap(GameObject go)
        {
            _tapped = true;
        }

        /// <summary>
        /// Returns the first non-null entry whose event's display type in the login bonus table
        /// equals target_type. It returns null when none matches or the array is null, and does not
        /// check elapsed days.
        /// </summary>
        private UserInfoManger.PARTICIPATE_STATUS_DATA.Data InnerGetEventData(int target_type, UserInfoManger.PARTICIPATE_STATUS_DATA.Data[] login_datas)
        {
            if(login_datas == null)
            {
                return null;
            }

            UserInfoManger.PARTICIPATE_STATUS_DATA.Data ret = null;

            for(int loop = 0; loop < login_datas.Length; loop++)
            {
                if(login_datas[loop] == null)
                {
                    continue;
                }

                int disply_type = TBDBManager.Instance._loginBonusTableAccessor.get_disply_type(login_datas[loop].event_lid);

                if(disply_type == target_type)
                {
                    ret = login_datas[loop];
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Clones the item icon template, sets its active state and registers the clone in
        /// _obj_list so that Reset destroys it. It then wraps the clone in a LoginBonusIconObj
        /// built from the reward's category, id and amount, and hands parent_trans and the clone to
        /// InitTrans. A null item returns null, which callers store as is.
        /// </summary>
        private LoginBonus.LoginBonusIconObj InnerCopyIconInManage(LoginBonus.ItemData item, Transform parent_trans, bool active, bool init_stamp)
        {
            if(item == null)
            {
                return null;
            }

            GameObject ins_go     = GameObject.Instantiate(_item_icon_ins) as GameObject;
            ins_go.SetActive(active);
            _obj_list.Add(ins_go);

            LoginBonus.LoginBonusIconObj icon_obj = new LoginBonus.LoginBonusIconObj();
            icon_obj.Create(ins_go, item.reward_cate, item.reward_id, item.reward_num, init_stamp);

            UI.Equip.Common.InitTrans(parent_trans, ins_go.transform);

            return icon_obj;
        }


        //--------
        private const int NORMAL_TYPE = 1;
        /// <summary>
        /// Display types read from the login bonus table: NORMAL_TYPE for the normal reward with
        /// stamps, TOTAL_TYPE for the cumulative reward.
        /// </summary>
        private const int TOTAL_TYPE = 2;

        private VoidDelegateCallback _on_close_callback;

        /// <summary>
        /// NGUI depth of the panel, read in Create. The backdrop is placed at this value minus one.
        /// </summary>
        private int _depth = 0;

        private UILabel _date_label;
        private UILabel _ballon_label;
        private UILabel _total_days_label;
        private UILabel _next_days_label;
        private UILabel _next_explain_label;
        private Transform _ballon_item_trans = null;
        private UIGrid _stamp_grid = null;
        private Transform _total_item_trans = null;
        private GameObject _item_icon_ins = null;
        private GameObject _stamp_ins = null;
        private UISprite _touch_sp;
        private GameObject _next_go;
        private UISprite _title_sp;

        UIEventListener _col_liner;

        /// <summary>
        /// True from a successful ShowStart until the window is hidden. It backs the active
        /// property and guards the backdrop out animation.
        /// </summary>
        private bool _is_show = false;
        /// <summary>
        /// Owns every GameObject cloned for a show; Reset destroys them all and clears the list.
        /// </summary>
        private List<GameObject> _obj_list;

        /// <summary>
        /// Set by OnTap and cleared by each prompt step. Reset and ShowStart do not clear it.
        /// </summary>
        private bool _tapped = false;

        /// <summary>
        /// Starts at Init, where Update does nothing until ShowStart moves it to WaitInitEnd.
        /// </summary>
        private State _state = State.Init;

        private LoginBonus.TotalBonusData _total_bonus = null;

        private LoginBonus.NormalBounusData _normal_bonus = null;

        private LoginBonus.LoginBonusIconObj _normal_now_icon = null;

        private LoginBonus.LoginBonusIconObj _normal_next_icon = null;

        private LoginBonus.LoginBonusIconObj _total_now_icon = null;

        /// <summary>
        /// Balloon copy of the current cumulative reward, used only for the receive animation.
        /// _total_now_icon is the copy shown in the total area.
        /// </summary>
        private LoginBonus.LoginBonusIconObj _total_now_icon_receive = null;

        private LoginBonus.LoginBonusIconObj _total_next_icon = null;

        /// <summary>
        /// Parallel to the normal bonus stamp_list; an entry is null where a stamp cell had no
        /// pos_item.
        /// </summary>
        private LoginBonus.LoginBonusIconObj[] _stamp_icon_obj_array = null;

        /// <summary>
        /// Index into _stamp_icon_obj_array of the stamp whose day equals normal_days, or -1 when
        /// none does.
        /// </summary>
        private int _now_stamp_index = -1;
    }
}
