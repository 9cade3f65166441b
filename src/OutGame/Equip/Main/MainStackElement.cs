/*
 * Drives the main equip screen as a state machine that advances once per Update call on a stack of
 * screen elements. Panel callbacks are accepted only while the element is in Update; each one
 * records a request and switches state. The next Update turns that request into preparing a window
 * and pushing the matching stack element, then the state drops back to Update. PushInit starts the
 * Init and WaitShow sequence, which opens the panel and binds its callbacks once the panel reports
 * ready. PeekInit refreshes the panel when the element above is popped, and PopInit and End close
 * the panel and unbind every callback.
 */
using UnityEngine;
using brivovio;

namespace OutGame.Equip.Main
{
	/// <summary>
	/// メイン画面フロー内で動作するスタック要素
	/// </summary>
	public class MainStackElement : EquipElement
	{
		#region プロパティ

		/// <summary>
		/// 状態
		/// </summary>
		private enum State
		{
			Init,
			WaitShow,
			Update,
			CostumeTap,
			OnSlotTap,
			OnHaveListTap,
			OnExtendTap,
			OnCardLongPress,

		}

		/// <summary>
		/// 状態
		/// </summary>
		private State _state = State.Update;

		/// <summary>
		/// Slot chosen by the last accepted slot tap, read on the following Update.
		/// </summary>
		private int _slot_index = 0;
		/// <summary>
		/// Card id from the last accepted long press, passed on to the detail window.
		/// </summary>
		private long _longpress_card_data_id = 0;

		#endregion
		#region メソッド

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MainStackElement(StackManager stack, MainFlow owner)
			: base(stack, owner)
		{
		}
		
		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void PushInit()
		{
			_state = State.Init;
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		public override void Update()
		{
			switch(_state)
			{
				case State.Init:
					{
						MainPanelIns.InitByUserData(_owner.GetLoadCancelIns());
						// Show(false) starts opening the panel, and End passes true to close it;
						// callbacks wait until the panel reports ready.
						MainPanelIns.Show(false);
						_state = State.WaitShow;
					}
					break;
				case State.WaitShow:
					{
						// Callbacks are bound only after the panel is ready, so taps are routed
						// here only once it is set up.
						if(MainPanelIns.ready == true)
						{
							MainPanelIns.SetCostumeCardTapCallback(OnCostumeTap);
							MainPanelIns.SetSlotTapCallback(OnSlotTap);
							MainPanelIns.SetHaveListBtnCallback(OnHaveListTap);
							MainPanelIns.SetCardLongPressCallback(OnCardLongPress);
							MainPanelIns.SetExtensionBtnCallback(OnExtendTap);
							_state = State.Update;
						}
					}
					break;
				// Idle state: nothing runs until a callback changes the state, and CanTap allows
				// taps only here.
				case State.Update:
					{
					}
					break;
				case State.CostumeTap:
					{
						// The costume window gets a fresh copy of the owner's card list before its
						// element is pushed.
						CostumeListWinIns.InitByUserData(_owner.GetNewCardListCopy(),_owner.GetLoadCancelIns());
						_stack.Push(new CosStackElement(_stack, _owner));
						_state = State.Update;
					}
					break;
				case State.OnSlotTap:
					{
						// State is reset first so that every early return or break below leaves
						// the element idle and tappable again.
						_state = State.Update;
						int charid = TBsingleton<OutGameManager>.Instance.getCurrentChara();
						UserInfoManger.CHAR_DATA char_table = UserInfoManger.Instance.GetCharData(charid);
						if(char_table.id == 0)
						{	// キャラクターなしは処理しない
							return;
						}
						long[] slots = char_table.cardSlots;
						if(slots == null)
						{	// スロットデータがなければ処理しない
							return;
						}
						// Indexes outside the character's slot array are ignored.
						if(_slot_index >= slots.Length ||
						   _slot_index < 0)
						{	// 未拡張スロットならスロット拡張しない
							return;
						}
						// -1 marks a locked slot: locked slots lead to the unlock flow, and open
						// ones lead to card equipping.
						if(slots[_slot_index] == -1)
						{	// スロット解放ウィンドウ表示
							// Slots open in order, so the cost is the first locked slot's, as the
							// window shows and charges. A negative count means no cost: nothing opens.
							int release_num = UI.EquipReleaseSlotWindow.GetReleaseItemNum(System.Array.IndexOf(slots, -1L));
							if(release_num < 0)
							{
								return;
							}
							int have_itemnum = UserInfoManger.Instance.GetItemNum(14);
							// Example: holding 3 items against a cost of 5 gives -2, so the
							// shortage dialog is pushed with both counts instead of the unlock
							// window.
							int value = have_itemnum - release_num;
							if(value < 0)
							{	// アイテムが足りなかったらダイアログで表示
								_stack.Push(new ShortageReleaseSlotStackElement(_stack, _owner,have_itemnum,release_num));
								// break leaves the switch, and nothing follows it in Update, so it
								// ends the frame just like return.
								break;
							}

							ReleaseSlotWinIns.InitData(char_table.id);
							_stack.Push(new ReleaseSlotStackElement(_stack, _owner));
							break;
						}
						//情報をコピー
						EquipCardListIns.InitByUserData(_owner.GetNewCardListCopy(),_owner.GetLoadCancelIns());
						_stack.Push(new EquipStackElement(_stack, _owner));
					}
					break;
				case State.OnHaveListTap:
					{
						HaveCardListIns.InitByUserData(_owner.GetNewCardListCopy(),_owner.GetLoadCancelIns());
						_stack.Push(new HaveStackElement(_stack, _owner));
						_state = State.Update;
					}
					break;
				case State.OnExtendTap:
					{
						_state = State.Update;
						// Both limits below are read from this accessor, so without it the tap
						// does nothing.
						if(TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor == null)
						{	// テーブルデータがなければ処理しない
							return;
						}
						//取得カード数
						int haveNum = UserInfoManger.Instance.GetUserData().cardHolderNum;
						//現在の最大カード取得数
						int maxHaveNum = TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value(15);
						// At or above the limit, the maximum-reached element is pushed instead of
						// offering an extension.
						if (haveNum >= maxHaveNum)
						{
							_stack.Push(new ExtendNumMaxStackElement(_stack, _owner));
							break;
						}
						//ダイヤモンド所持
						long diamond = UserInfoManger.Instance.GetDiamond();
						//増やす数1回のパック価格
						int extendNumByDiamond = TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value(17);

						// Example: 40 diamonds against a price of 50 gives -10 and shows the
						// shortage dialog; an exact match still opens the extension window.
						if(diamond - extendNumByDiamond < 0)
						{
							_stack.Push(new ShortageExtendNumStackElement(_stack, _owner));
						}
						else
						{
							ExtendHaveNumWinIns.InitDataByUserData();
							_stack.Push(new ExtendNumStackElement(_stack, _owner));
						}
					}
					break;
				case State.OnCardLongPress:
					{
						CardDateilWinIns.InitData(_longpress_card_data_id, true,_owner.GetLoadCancelIns());
						_stack.Push(new DetailStackElement(_stack, _owner));
						_state = State.Update;
					}
					break;
			}
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void PopInit()
		{
			// Popping this element closes the panel through the same path as End.
			End();
		}
		
		/// <summary>
		/// 終了処理
		/// </summary>
		public override void End()
		{
			MainPanelIns.Show(true);
			MainPanelIns.SetCostumeCardTapCallback(null);
			MainPanelIns.SetSlotTapCallback(null);
			MainPanelIns.SetHaveListBtnCallback(null);
			MainPanelIns.SetCardLongPressCallback(null);
			MainPanelIns.SetExtensionBtnCallback(null);
		}

		/// <summary>
		/// 戻ってきた時の初期化処理
		/// </summary>
		public override void PeekInit()
		{
			// Re-reads user data on return, so the panel reflects anything changed while another
			// element was on top.
			MainPanelIns.InitByUserData(_owner.GetLoadCancelIns());
		}

		private void OnCostumeTap()
		{
			if (CanTap() == false)
			{
				return;
			}
			_state = State.CostumeTap;
		}

		/// <summary>
		/// Only records the tapped index; its range is checked in Update.
		/// </summary>
		private void OnSlotTap(int slot_index)
		{
			if (CanTap() == false)
			{
				return;
			}
			_slot_index = slot_index;
			_state = State.OnSlotTap;
		}

		private void OnHaveListTap()
		{
			if (CanTap() == false)
			{
				return;
			}
			_state = State.OnHaveListTap;

		}

		private void OnExtendTap()
		{
			if (CanTap() == false)
			{
				return;
			}
			_state = State.OnExtendTap;
		}

		private void OnCardLongPress(long card_data_id)
		{
			if (CanTap() == false)
			{
				return;
			}
			_longpress_card_data_id = card_data_id;
			_state = State.OnCardLongPress;
		}

		/// <summary>
		/// Taps are refused while a request or the opening sequence is pending, so only one request
		/// is handled at a time; the base class can also refuse.
		/// </summary>
		public override bool CanTap()
		{
			if (_state != State.
			    Update)
			{
				return false;
			}
			return base.CanTap ();
		}
		#endregion
	}
}
