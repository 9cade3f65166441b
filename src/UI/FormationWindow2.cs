/*
 * Runs a three-slot team formation panel. Create collects the released characters, binds the fixed
 * UI parts, and builds the three deck slots (MiniCharacter) plus two shared drag sprites
 * (DragMiniCharacter). Each Show fills the slots from _nowDeck and builds paged grids of eight
 * BoxIcon entries: owned characters first, then released but unowned ones as locked icons. Hiding
 * the panel destroys those pages through Clear. Dragging an icon or a slot moves the matching drag
 * sprite, and its Close calls back into SetPositionFace or SetPositionMiniCharacter, which update
 * _nowDeck, the slots and the icons through _boxIconKeyDic. ResorceLoad and IsResorceLoad request
 * and poll the mini atlases that SetCharData later fetches with Get.
 */
namespace UI {
	using Flow;
	using Effect;
	using Formation;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using brivovio;
	using UnityEngine;

	/// <summary>
	/// Create must run once before Show. Show builds the pages each time the panel opens, and Clear
	/// tears them down when it closes. The slots and drag sprites live until Destroy.
	/// </summary>
	public class FormationWindow2 : PanelBase {
		//--Fields
		//--static const
		private const Int32	MAX_BOX_ICON_NUM		= 8;		//箱に入っているトーくるアイコンの数
		/// <summary>
		/// Number of deck slots. When the deck is read from the user, CreateMiniCharaList pads or
		/// cuts it to this length, so _nowDeck indexes one-to-one with _miniCharaList.
		/// </summary>
		private const Int32	MEMBER_NUM				= 3;		//メンバーの数
		/// <summary>
		/// Horizontal spacing between page grids inside the scroll view. Page i is placed at i
		/// times this value, so the third page (index 2) sits at x = 1960.
		/// </summary>
		private const Single NEXT_GRID_POSITION_X	= 980.0f;	//180＊表示数で計算
		/// <summary>
		/// Maximum ray distance passed to each collider Raycast when finding where a dragged
		/// character was released. A slot or remove area farther along the ray is not hit.
		/// </summary>
		private const Single TOUCH_RANGE			= 20.0f;	//タッチ判定範囲

		//--fields
		//--button
		private UIButton			_closeButton;	//閉じるボタン
		private UIButton			_saveButton;	//決定ボタン
		private UIButton			_left;			//左ボタン
		private UIButton			_right;			//右ボタン
		//grid
		private UIGrid				_pageGrid;		//ページのグリッド
		private UIScrollView		_scrollView;	//タッチで移動させるグリッドが含まれるスクロールビュー
		//other
		private UnityEngine.Camera _camera;			//タッチの位置を調べるために必要なUIカメラ

		//list
		private Dictionary<Int32, Int32>		_boxIconKeyDic;		//辞書：[キャラクターID, リスト番号]
		private List<BoxIcon>					_boxIconList;		//箱型アイコンのリスト
		private List<MiniCharacter>				_miniCharaList;		//デッキに入っているミニキャラクターのリスト
		private List<UIGrid>					_gridList;			//グリッドのリスト
		private List<GameObject>				_pageList;			//ページのリスト
		/// <summary>
		/// Filled once in Create. It sets both the page count and which atlases are loaded and
		/// unloaded.
		/// </summary>
		private List<Int32>						_viewCharIdList;	//表示するキャラクターのリスト
		/// <summary>
		/// Holds 0 for an empty slot. Clear leaves it alone and only ResorceUnLoad empties it, so
		/// reopening without unloading shows the edited deck rather than re-reading the user's
		/// saved deck.
		/// </summary>
		private List<Int32>						_nowDeck;			//編成中キャラクター情報格納用リスト

		//ドラッグ
		private DragMiniCharacter				_dragMiniFace;		//タッチで移動させるミニキャラクタのボタン。BoxIconからドラッグ
		/// <summary>
		/// Shared by the three slots. Its Base state makes Close call SetPositionMiniCharacter with
		/// the source slot index.
		/// </summary>
		private DragMiniCharacter				_dragMiniBase;		//WindowBase上のMiniCharacterからドラッグ

		//game objects
		private GameObject			_grid;			//グリッドのゲームオブジェクト
		private GameObject			_boxIcon;		//箱型アイコンのゲームオブジェクト
		private GameObject			_pageBase;		//ページのベースゲームオブジェクト

		/// <summary>
		/// Kept inside the page range by the arrow callbacks and reset to 0 by Clear.
		/// </summary>
		private int					_nowPage;		//現在のページ
		/// <summary>
		/// Starts as Invalid and is changed only by GetFlowId.
		/// </summary>
		private FlowIDs.FlowID		_flowId			= FlowIDs.FlowID.Invalid; //ローカル保持しているフローID

		//--Constructors
		//--Properties
		//--Methods
		public FormationWindow2() {
		}

		//--Accessor
		public List<Int32> NowDeck {
			// Returns the live list rather than a copy, so callers see slot edits as they happen.
			get {
				return this._nowDeck;
			}
		}

		#region PanelBase
		//初期化処理
		public override void Create(GameObject go) {
			base.Create(go);

			this._boxIconKeyDic		= new Dictionary<int, int>();
			this._boxIconList		= new List<BoxIcon>();
			this._miniCharaList		= new List<MiniCharacter>();
			this._gridList			= new List<UIGrid>();
			this._pageList			= new List<GameObject>();
			this._nowDeck			= new List<int>();

			//フローIDをリセット
			this._viewCharIdList	= new List<int>();
			this._nowPage			= 0;
			this._flowId			= FlowIDs.FlowID.Invalid;

			//解放されているキャラクターを取得
			var charaAcc = TBsingleton<TBDBManager>.Instance._characterParamAccessor;
			var size = charaAcc.GetSize();
			// The accessor index doubles as the character ID. ID 0 is skipped because the whole
			// panel uses 0 to mean an empty slot or icon.
			for (var i = 0; i < size; ++i) {
			  if (i == 0) {
			    continue;
			  }
				// A character is listed only when its release flag is 1 and its unlock condition
				// is nonzero.
				if (charaAcc.get_release(i) == 1 && charaAcc.get_unlockCondition(i) != 0) {
					this._viewCharIdList.Add(i);
				}
			}

			// All later button and part lookups in Create are relative to this child.
			var positionObj = brivovio.TBmonoBehaviour.SearchAssignPass(this._panel.transform, "GameObject");

			//ボタンをアサイン
			this._closeButton	= brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(positionObj.transform, "com_btn_003");
			this._saveButton	= brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(positionObj.transform, "com_btn_002");

			//バーツアサイン
			this._camera		= brivovio.TBmonoBehaviour.SearchTrnasform<UnityEngine.Camera>(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, "Camera");
			var facePos			= brivovio.TBmonoBehaviour.SearchAssignPass(positionObj.transform, "Position");

			var dragMiniFaceObj		= brivovio.TBmonoBehaviour.SearchAssignPass(positionObj.transform, "null_chara_btn/mini_face");
			// Reparenting with worldPositionStays false keeps the sprite's local transform values
			// under the Position node. The same holds for the base drag sprite below.
			dragMiniFaceObj.transform.SetParent(facePos.transform, false);
			this._dragMiniFace		= new DragMiniCharacter(this, dragMiniFaceObj, this._camera, DragMiniCharacter.MiniState.Face);

			var dragMiniBaseObj			= brivovio.TBmonoBehaviour.SearchAssignPass(positionObj.transform, "null_chara_btn/mini_remove");
			dragMiniBaseObj.transform.SetParent(facePos.transform, false);
			this._dragMiniBase			= new DragMiniCharacter(this, dragMiniBaseObj, this._camera, DragMiniCharacter.MiniState.Base);

			//WindowBase上のMiniCharacter
			for (var i = 0; i < MEMBER_NUM; ++i) {
				// Slot index 0 uses the suffix 01, so it binds Chara_01, skill_01 and empty_01.
				// The index is also passed on as the slot's list key and its effect color key.
				var numStr			= (i + 1).ToString("00");
				var midiObj			= brivovio.TBmonoBehaviour.SearchAssignPass(this._panel.transform, "GameObject/Position/Character/Grid/Chara_" + numStr);
				var skillObj		= brivovio.TBmonoBehaviour.SearchAssignPass(this._panel.transform, "GameObject/Position/skill_" + numStr);
				var emptyObj		= brivovio.TBmonoBehaviour.SearchAssignPass(this._panel.transform, "GameObject/Position/empty_" + numStr);

				var miniChara		= new MiniCharacter(midiObj, skillObj, emptyObj, this._dragMiniBase, i);
				this._miniCharaList.Add(miniChara);
			}

			//左右ボタンのイベント
			this._left			= brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(positionObj.transform, "left");
			// EventDelegate.Set replaces any existing onClick handlers instead of adding to them.
			EventDelegate.Set(this._left.onClick, new EventDelegate.Callback(this.LeftButtonCallback));

			this._right			= brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(positionObj.transform, "right");
			EventDelegate.Set(this._right.onClick, new EventDelegate.Callback(this.RightButtonCallback));

			//スクロールビューをアサイン
			this._scrollView	= brivovio.TBmonoBehaviour.SearchAssignPass<UIScrollView>(positionObj.transform, "Scroll View");

			//グリッドをアサイン→Windowベースに移動させておく
			this._grid			= brivovio.TBmonoBehaviour.SearchAssignPass(positionObj.transform, "null_chara_btn/chara_Grid_01");

			//ボックス型アイコンをアサイン→Windowベースに移動させておく
			this._boxIcon		= brivovio.TBmonoBehaviour.SearchAssignPass(positionObj.transform, "null_chara_btn/ogComChrSele_01");

			//ページをアサイン
			this._pageGrid		= brivovio.TBmonoBehaviour.SearchAssignPass<UIGrid>(positionObj.transform, "null_page/page_Grid");
			// The page indicator grid is moved under the base object and activated. The grid, box
			// icon and page templates found around it are never shown themselves;
			// CreateMiniCharaList only clones them.
			this._pageGrid.transform.SetParent(positionObj.transform, false);
			this._pageGrid.gameObject.SetActive(true);

			//ページベースをアサイン→Windowベースに移動させておく
			this._pageBase		= brivovio.TBmonoBehaviour.SearchAssignPass(positionObj.transform, "null_page/page_off_01");

			OutGameMessage.setMsgData(this._panel, "GameObject/Description/text", 196);
			OutGameMessage.setMsgData(this._panel, "GameObject/com_btn_002/Txt_btn", 3148);	//けってい
			OutGameMessage.setMsgData(this._panel, "GameObject/com_btn_003/Txt_btn", 87);	//もどる
			OutGameMessage.setMsgData(this._panel, "GameObject/syoji_count/moji", 3150);	//しょじすう
			// These count arguments are placeholders. CreateMiniCharaList overwrites them with the
			// owned and total counts on every Show.
			OutGameMessage.setMsgData(this._panel, "GameObject/syoji_count/count", 3151, new object[]{ "1", "1" });	//01/05
			OutGameMessage.setMsgData(this._panel, "GameObject/sort_button/text", 3152);	//おきにいりアイコンでならびかえ

			OutGameMessage.setMsgData(this._panel, "GameObject/Position/TeamName/team", 3153);
			OutGameMessage.setMsgData(this._panel, "GameObject/Position/skill_01/kizuna", 3154);
			OutGameMessage.setMsgData(this._panel, "GameObject/Position/skill_02/kizuna", 3154);
			OutGameMessage.setMsgData(this._panel, "GameObject/Position/skill_03/kizuna", 3154);
		}

		//定期処理
		public override void Update() {
			//スクロール中はタッチしないようにする
			if (active) {
				// While the panel is active this runs every frame and keeps the scroll view off,
				// so touch drags on icons do not scroll it. Only the hide branch of Show turns it
				// back on.
				this._scrollView.enabled = false;
			}
		}
		#endregion PanelBase

		#region IPanel
		//ウィンドウの表示と非表示の処理（option：0通常表示）
		public override void Show(Boolean hide = false, Int32 option = 0) {
			base.Show(hide, option);

			// Order matters here. The deck is filled before the team name is built from it. All
			// colliders are then enabled, and SetPageOnIcon runs last so colliders on pages other
			// than the current one are switched off again.
			if (!hide) {
				//表示時
				this.CreateMiniCharaList();
				this.SetTeamName();
				//boxcollider有効化
				this.SetBoxCollderEnabled();

				this.SetPageOnIcon();
			} else {
				//非表示時
				this._scrollView.enabled = true;
				this._scrollView.ResetPosition();
				this.Clear();
			}
		}

		//終了処理
		public override void Destroy() {
			// Clear runs first because it still uses _miniCharaList and the drag sprites, which
			// are destroyed below.
			this.Clear();

			if (this._miniCharaList != null) {
				for (var i = 0; i < this._miniCharaList.Count; ++i) {
					this._miniCharaList[i].Destroy();
					this._miniCharaList[i] = null;
				}
				this._miniCharaList.Clear();
			}
			this._dragMiniFace.Destroy();
			this._dragMiniBase.Destroy();

			this._boxIconList = null;
			this._miniCharaList = null;
			this._gridList = null;
			this._pageList = null;
			this._nowDeck = null;
			base.Destroy();
		}

		//終了処理
		private void Clear() {

			// Clear removes only what each Show creates. The slots, the drag sprites and the
			// templates are kept for the next Show.
			if (this._boxIconList != null) {
				for (var i = 0; i < this._boxIconList.Count; ++i) {
					this._boxIconList[i].Destroy();
					this._boxIconList[i] = null;
				}
				this._boxIconList.Clear();
			}

			if (this._gridList != null) {
				for (var i = 0; i < this._gridList.Count; ++i) {
					// Each page's icon objects are detached and destroyed before the page grid
					// object itself.
					this.DestroyGridChild(this._gridList[i]);
					UnityEngine.Object.Destroy(this._gridList[i].gameObject);
					this._gridList[i] = null;
				}
				this._gridList.Clear();
			}

			if (this._pageList != null) {
				for (var i = 0; i < this._pageList.Count; ++i) {
					UnityEngine.Object.Destroy(this._pageList[i]);
					this._pageList[i] = null;
				}
				this._pageList.Clear();
			}

			// Slot drop effects are turned off, but the slots keep their character data.
			for (var i = 0; i < this._miniCharaList.Count; ++i) {
				this._miniCharaList[i].StopEffect();
			}
			// The indicator dots are children of _pageGrid, which itself persists across shows.
			this.DestroyGridChild(this._pageGrid);
			this._dragMiniFace.Show(false);
			this._dragMiniBase.Show(false);
			this._boxIconKeyDic.Clear();
			this._nowPage = 0;
		}

		public void ResorceLoad() {
			// Requests the mini atlas of every released character, owned or not. It depends on
			// _viewCharIdList, so Create must have run.
			for (var i = 0; i < this._viewCharIdList.Count; ++i) {
			  var atlas = TBsingleton<TBDBManager>.
              Instance._characterParamAccessor.get_miniAtlas(this._viewCharIdList[i]);
        TBsingleton<AssetBundleFileManager>.Instance.Load((Int32)atlas);
			}
		}

		/// <summary>
		/// Returns false at the first atlas that is not yet loaded. An empty list returns true, and
		/// the size output is not used.
		/// </summary>
		public Boolean IsResorceLoad() {
			var totalFize	= 0;
			for (var i = 0; i < this._viewCharIdList.Count; ++i) {
        var atlas = TBsingleton<TBDBManager>.
              Instance._characterParamAccessor.get_miniAtlas(this._viewCharIdList[i]);
        if (!TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2((Int32)atlas, out totalFize)) {
					return false;
				}
			}
			return true;
		}

		public void ResorceUnLoad() {
			for (var i = 0; i < this._viewCharIdList.Count; ++i) {
        var atlas = TBsingleton<TBDBManager>.
              Instance._characterParamAccessor.get_miniAtlas(this._viewCharIdList[i]);
        TBsingleton<AssetBundleFileManager>.Instance.Unload((Int32)atlas);
			}
			// Emptying _nowDeck makes the next Show read the deck from UserInfoManger again.
			this._nowDeck.Clear();
		}

		//グリッドの子オブジェクトを除去
		private void DestroyGridChild(UIGrid grid) {
			// Each child is detached, removed from the grid and destroyed, and then the returned
			// list is cleared.
			var child	= grid.GetChildList();
			for (var i = 0; i  < child.Count; ++i) {
				child[i].parent = null;
				grid.RemoveChild(child[i]);
				UnityEngine.Object.Destroy(child [i].gameObject);
			}
			child.Clear();
		}

		//フローIDの取得
		public FlowIDs.FlowID GetFlowId() {
			// Only these two previous flows update the stored ID. Any other previous flow returns
			// the last stored value, which is Invalid until one of them is seen after Create.
			FlowIDs.FlowID	nowFlowID	= TBsingleton<TBflowManager>.Instance.GetPrevFrowID();
			if (nowFlowID == FlowIDs.FlowID.MainMenu || nowFlowID == FlowIDs.FlowID.MissionSelect) {
				this._flowId = nowFlowID;
			}
			return this._flowId;
		}

		//閉じるボタンが押されたときのコールバックの設定
		public void SetCloseCallback(ISimpleCallback callback) {
			// Replaces any earlier close handler. A click runs the callback object's Excute.
			EventDelegate.Set(this._closeButton.onClick, new EventDelegate.Callback(callback.Excute));
		}

		//決定ボタンが押されたときのコールバックの設定
		public void SetSaveCallback(EventDelegate.Callback callback) {
			EventDelegate.Set(this._saveButton.onClick, callback);
		}
		#endregion IPanel

		//左ボタンのコールバックの設定
		private void LeftButtonCallback() {
			var panel		= this._scrollView.GetComponent<UIPanel>();
			var center		= this._scrollView.GetComponent<UICenterOnChild>();
			// On page 0 of 3, decrementing gives -1, which the clamp turns back to 0, so the view
			// re-centers on the first grid.
			--this._nowPage;
			this._nowPage	= Mathf.Clamp(this._nowPage, 0, this._pageList.Count - 1);
			// UICenterOnChild scrolls the chosen page grid to the center. SetPageOnIcon then
			// updates the dots, colliders and arrows to match.
			center.CenterOn(this._gridList[this._nowPage].transform);
			this.SetPageOnIcon();
		}

		//右ボタンのコールバックの設定
		private void RightButtonCallback() {
			var panel		= this._scrollView.GetComponent<UIPanel>();
			var center		= this._scrollView.GetComponent<UICenterOnChild>();
			// On the last page of 3 (index 2), incrementing gives 3, which is clamped back to 2.
			++this._nowPage;
			this._nowPage	= Mathf.Clamp(this._nowPage, 0, this._pageList.Count - 1);
			center.CenterOn(this._gridList[this._nowPage].transform);
			this.SetPageOnIcon();
		}

		//表示・非表示とボックスコライダーの設定
		private void SetPageOnIcon() {
			// Indicator i and grid i share an index. With fewer than two pages there are no
			// indicators, so this loop does nothing and leaves colliders and arrows as they were.
			for (var i = 0; i < this._pageList.Count; ++i) {
				var col = this._gridList[i].GetComponentsInChildren<BoxCollider>();
				if (i == this._nowPage) {
					this._pageList[i].SetActive(true);
					// Only the current page's icons can be touched. Every other page's colliders
					// are disabled in the else branch.
					for (var c = 0; c < col.Length; ++c) {
						col[c].enabled = true;
					}

					// The left arrow appears only when an earlier page exists and the right arrow
					// only when a later one does. On page 0 of 3, only the right arrow shows.
					if (i - 1 >= 0) {
						this._left.gameObject.SetActive(true);
					} else {
						this._left.gameObject.SetActive(false);
					}

					if (i + 1 < this._pageList.Count) {
						this._right.gameObject.SetActive(true);
					} else {
						this._right.gameObject.SetActive(false);
					}
				} else {
					this._pageList[i].SetActive(false);
					for (var c = 0; c < col.Length; ++c) {
						col[c].enabled = false;
					}
				}
			}
		}

		//チーム名を変更する
		private void SetTeamName() {
			var n = string.Empty;
			// Names of the filled slots are joined in slot order with no separator. An all-empty
			// deck gives an empty label.
			for (var i = 0; i < this._nowDeck.Count; ++i) {
				if (this._nowDeck[i] == 0) {
					continue;
				}

			  var nameId = TBsingleton<TBDBManager>.
              Instance._characterParamAccessor.get_name(this._nowDeck[i]);
        n += OutGameMessage.getMsgData(nameId);
			}
			OutGameMessage.setLabelMessage(this._panel, "GameObject/Position/TeamName/team_name", n);
		}

		//表示するキャラクター情報を作成する
		private void CreateMiniCharaList() {
			if (this._nowDeck.Count == 0) {
				// The deck is read only when _nowDeck is empty. The first MEMBER_NUM entries are
				// taken and missing ones become 0, so a user deck of [5, 9] becomes [5, 9, 0].
				var deck = TBsingleton<UserInfoManger>.Instance.GetDeck();
				for (var i = 0; i < FormationWindow2.MEMBER_NUM; ++i) {
					if (deck.Count > i) {
						this._nowDeck.Add(deck[i]);
					}
					else {
						this._nowDeck.Add(0);
					}
				}
			}

			for (var i = 0; i < this._miniCharaList.Count; ++i) {
				//self参考にセット
				if (this._nowDeck.Count <= i)
				{
					// A slot with no deck entry is shown empty.
					this._miniCharaList[i].SetCharData(0);
				}
				else
				{
					this._miniCharaList[i].SetCharData(this._nowDeck[i]);
				}
			}

			//保持キャラクターリスト参考に作成

			//キャラクターIDを1から順に並び替え
			var charList    = TBsingleton<UserInfoManger>.Instance.GetCharIdList();
			// After sorting, owned icons appear in ascending ID order across all pages.
			charList.Sort();

			//所持していないキャラクターのリストを作成
			var disableList = new List<Int32>();
			// Released characters the user does not own; they fill icons after the owned ones and
			// are drawn locked.
			for (var i = 0; i < this._viewCharIdList.Count; ++i) {
				if (!charList.Contains(this._viewCharIdList[i])) {
					disableList.Add(this._viewCharIdList[i]);
				}
			}

            //一番最後のページのキャラクターの数から、表示数8で割り切れない余りを計算する
            var num			= FormationWindow2.MAX_BOX_ICON_NUM - this._viewCharIdList.Count % FormationWindow2.MAX_BOX_ICON_NUM;
            var categoryNum	= (this._viewCharIdList.Count + num) / FormationWindow2.MAX_BOX_ICON_NUM;

            //キャラの数だけループ
            var charKey	= 0;
            var listKey	= 0;

            // charKey walks the owned list and listKey walks the unowned list. Owned icons come
            // first, then unowned ones, and any icons left over keep an ID of 0.
            for (var i = 0; i < categoryNum; ++i) {
				//カテゴリごとに作成
				//カテゴリを作成
				var categoryObj = UnityEngine.Object.Instantiate(this._grid) as GameObject;
				categoryObj.transform.SetParent(this._scrollView.transform, false);
				// Each page grid is cloned into the scroll view at its own horizontal offset and
				// activated.
				categoryObj.transform.localPosition = new Vector3(i * NEXT_GRID_POSITION_X, 0.0f, 0.0f);
				categoryObj.SetActive(true);
				var grid = categoryObj.GetComponent<UIGrid>();

				for (var j = 0; j < FormationWindow2.MAX_BOX_ICON_NUM; ++j) {
					var singleCharObj	= UnityEngine.Object.Instantiate(this._boxIcon) as GameObject;
					singleCharObj.transform.SetParent(categoryObj.transform, false);

					var boxIcon	= new BoxIcon(singleCharObj, this._dragMiniFace);
					if (charList.Count > charKey) {
						var flg = false;
						// An owned character already in the deck is drawn selected, which blocks
						// dragging it a second time.
						if (this._nowDeck.Contains(charList[charKey])) {
							flg = true;
						}
						boxIcon.SetCharData(charList[charKey], flg, false);
						++charKey;

						// The stored value is the index this icon gets from the Add below.
						// Dictionary.Add throws if the same character ID is added twice.
						this._boxIconKeyDic.Add(boxIcon.CharId, this._boxIconList.Count);
					}
					else if (disableList.Count > listKey) {
						boxIcon.SetCharData(disableList[listKey], false, true);
						++listKey;

						this._boxIconKeyDic.Add(boxIcon.CharId, this._boxIconList.Count);
					}

					// Every icon is added, filled or not, so an icon's index in _boxIconList is
					// page * 8 + position.
					this._boxIconList.Add(boxIcon);
				}
				grid.Reposition();
				this._gridList.Add(grid);
			}

			//枚数が2枚以上のときだけ矢印ページページの表示
			if (categoryNum >= 2) {
				for (var i = 0; i < categoryNum; ++i) {
					var pageObj = UnityEngine.Object.Instantiate(this._pageBase) as GameObject;
					pageObj.transform.SetParent(this._pageGrid.transform, false);
					pageObj.SetActive(true);
					// The stored entry is the page_on_01 child, not the cloned page object, so
					// SetPageOnIcon toggles the lit marker.
					var pageO = TBmonoBehaviour.SearchAssignPass(pageObj.transform, "page_on_01");
					pageO.SetActive(false);
					if (i == 0) {
						pageO.SetActive(true);
					}
					this._pageList.Add(pageO);
				}
			}

			this._pageGrid.Reposition();

			//所持キャラクター数と表示キャラクター数を表示する
			var all		= this._viewCharIdList.Count;
			// The owned count goes in the first argument and the released count in the second.
			// Owning 5 of 13 released characters gives the arguments "5" and "13".
			var disable	= charList.Count;
			OutGameMessage.setMsgData(this._panel, "GameObject/syoji_count/count", 3151, new object[]{ disable.ToString(), all.ToString() });
		}

		//boxコライダーを非表示にする
		public void SetBoxCollderInvalid() {
			// Switches off every collider under the scroll view and under the slot area, which
			// blocks all icon and slot touches until SetBoxCollderEnabled runs.
			BoxCollider[] col = this._scrollView.GetComponentsInChildren<BoxCollider>();
			for (int i = 0; i < col.Length; ++i) {
				col[i].enabled = false;
			}

			GameObject facePos = TBmonoBehaviour.SearchAssignPass(this._panel.transform, "GameObject/Position");
			col = facePos.GetComponentsInChildren<BoxCollider>();
			for (int i = 0; i < col.Length; ++i) {
				col[i].enabled = false;
			}
		}

		//boxコライダーを表示する
		public void SetBoxCollderEnabled() {
			BoxCollider[] col = this._scrollView.GetComponentsInChildren<BoxCollider>();
			for (int i = 0; i < col.Length; ++i) {
				col[i].enabled = true;
			}

			// Enables every collider, including those on off-screen pages. Show calls
			// SetPageOnIcon afterwards to narrow this to the current page.
			GameObject facePos = TBmonoBehaviour.SearchAssignPass(this._panel.transform, "GameObject/Position");
			col = facePos.GetComponentsInChildren<BoxCollider>();
			for (int i = 0; i < col.Length; ++i) {
				col[i].enabled = true;
			}
		}

		//ドロップしたミニキャラクターをセットする
		private void SetPositionFace(UnityEngine.Vector2 o_pos, Int32 charId) {
			Boolean chk = false;
			// The indexer throws if charId has no icon entry. Only owned, unselected icons with a
			// nonzero ID start a drag, and those always have an entry.
			Int32 key = this._boxIconKeyDic[charId];
			// The screen position saved by the drag sprite becomes a ray from the UI camera, which
			// is tested against each slot collider.
			Ray ray = this._camera.ScreenPointToRay(new Vector3(o_pos.x, o_pos.y, 0.0f));

			{
				RaycastHit hit;

				// The loop does not stop at the first hit, so every slot collider the ray hits is
				// given the dragged character.
				for (var i = 0; i < this._miniCharaList.Count; ++i) {
					if (this._miniCharaList[i].Collider.Raycast(ray, out hit, FormationWindow2.TOUCH_RANGE)) {
						var key1  = this._miniCharaList[i].CharId;
						var chara = this._boxIconList[key].CharId;
						// The character the slot held before has its icon returned to unselected.
						// An empty slot holds ID 0, which has no entry, so nothing is released.
						if (this._boxIconKeyDic.ContainsKey(key1)) {
							var key2 = this._boxIconKeyDic[key1];
							this._boxIconList[key2].SetCharData(key1, false, false);
						}

						this._boxIconList[key].SetCharData(chara, true, false);
						this._miniCharaList[i].SetCharData(chara);
						//ドロップエフェクト
						this._miniCharaList[i].PlayEffect();
						this._nowDeck[i] = chara;
						chk = true;
					}
				}
			}

			// The formation voice plays only after a successful drop, and not when the character's
			// dirt level is 5.
			if (chk == true) {
				//おだやかだったら
				UserInfoManger.CHAR_DATA cData	= TBsingleton<UserInfoManger>.Instance.GetCharData(charId);
				var level		= NursingData.getDirtLevel(cData.dirtValue);
				if (level == 5) {
					return;
				}

			  var voiceTable = TBsingleton<TBDBManager>.Instance.
                _characterParamAccessor.get_voiceTable(charId);
        var voiceId = TBsingleton<TBDBManager>.Instance.
                _characterVoiceAccessor.get_formation(voiceTable);
        TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice((Int32)voiceId);
			}
		}

		//ドロップしたミニキャラクターをセットする
		private void SetPositionMiniCharacter(UnityEngine.Vector2 o_pos, Int32 charId, Int32 listKey) {
			// Three outcomes are possible: dropping on a slot swaps two slots, dropping on the
			// remove area empties the source slot, and anything else restores the source slot.
			Boolean chk = false;
			Ray ray = this._camera.ScreenPointToRay(new Vector3(o_pos.x, o_pos.y, 0.0f));

			{
				RaycastHit hit;

				//あわせる
				for (var i = 0; i < this._miniCharaList.Count; ++i) {
					// The first slot hit is swapped with the source slot listKey. Dropping back on
					// the source slot swaps it with itself, which only redraws it.
					if (this._miniCharaList[i].Collider.Raycast(ray, out hit, FormationWindow2.TOUCH_RANGE)) {
						//いれかえる
						Int32 chara1 = this._miniCharaList[i].CharId;
						Int32 chara2 = this._miniCharaList[listKey].CharId;

						this._miniCharaList[i].SetCharData(chara2);
						this._nowDeck[i] = chara2;

						this._miniCharaList[listKey].SetCharData(chara1);
						this._nowDeck[listKey] = chara1;

						chk = true;
						break;
					}
				}
			}

			if (chk == false) {
				// The remove area is looked up on every drop that misses the slots.
				BoxCollider	remove_area	= TBmonoBehaviour.SearchAssignPass<BoxCollider>(this._panel.transform, "GameObject/remove_area");
				UnityEngine.RaycastHit hit;
				if (remove_area.Raycast(ray, out hit, FormationWindow2.TOUCH_RANGE)) {
					//さげる
					var chara = this._miniCharaList[listKey].CharId;
					// The removed character's icon becomes unselected again so it can be dragged
					// back in. The lookup requires the character to have an icon entry.
					var rKey = this._boxIconKeyDic[chara];
					this._boxIconList[rKey].SetCharData(chara, false, false);
					this._miniCharaList[listKey].SetCharData(0);
					this._nowDeck[listKey] = 0;

					chk = true;
				}
			}

			//もとにもどす
			if (chk == false) {
				// Calling SetCharData with the slot's own ID restores the bubble and sprites that
				// OnDragStart hid.
				var charId2 = this._miniCharaList[listKey].CharId;
				this._miniCharaList[listKey].SetCharData(charId2);
			}
		}

		//--Nested class
		//--DragMiniCharacter	タッチ時に移動させるミニキャラクター
		private class DragMiniCharacter {
			//--Fields
			// -types
			public enum MiniState {		//状態
				/// <summary>
				/// Neither drag sprite is built in this state. A sprite set in any state other than
				/// Face or Base gets an empty sprite name.
				/// </summary>
				NONE		= 0,		//無し ※Nullチェックもこの状態で判断する
				Face		= 1,		//ボックスから移動する
				Base		= 2,		//移動中のキャラクター
			}

			// -other
			private MiniState			_state;		//現在の状態
			private FormationWindow2	_window;	//処理する画面
			private GameObject			_go;		//セット中のゲームオブジェクト
			private UnityEngine.Camera	_camera;	//タッチ位置を算出するために使用するカメラ
			/// <summary>
			/// Screen coordinates of the latest touch recorded by Move. Close uses this as the drop
			/// point.
			/// </summary>
			private UnityEngine.Vector2	_pos;		//移動を離した座標を保存
			private Int32				_charId;	//セットしているキャラクターID
			/// <summary>
			/// -1 means the drag did not start from a slot. Close then skips the slot handling for
			/// a Base sprite.
			/// </summary>
			private Int32				_listKey	= -1;	//ドラック元のリストの番号

			//--Constructors
			public DragMiniCharacter(FormationWindow2 window, GameObject target, UnityEngine.Camera camera, MiniState state) {
				this._window	= window;
				this._go		= target;
				this._camera	= camera;
				this._state		= state;
				// Both drag sprites start hidden and are shown only when SetCharData receives a
				// nonzero ID.
				this.Show(false);
			}

			//--Methods
			//キャラデータのセット
			public void SetCharData(Int32 charId, Int32 listKey = -1) {
				this._charId = charId;
				this._listKey = listKey;

				// ID 0 only stores the value and returns, leaving the sprite and its visibility
				// unchanged.
				if (this._charId == 0) {
					return;
				}

				UISprite sp = this._go.GetComponent<UISprite>();

			  var atlas = TBsingleton<TBDBManager>.
              Instance._characterParamAccessor.get_miniAtlas(charId);
				var a = TBsingleton<AssetBundleFileManager>.
              Instance.Get<UnityEngine.GameObject>((Int32)atlas, false).GetComponent<UIAtlas>();
				sp.atlas = a;
				// A Face sprite uses the face sprite name and a Base sprite uses the full mini
				// character sprite, both from the character's mini atlas.
				if (this._state == MiniState.Face) {
					sp.spriteName  = SpriteNameUtility.GetMiniCharaFace01SpName(charId);
				} else if (this._state == MiniState.Base) {
					sp.spriteName  = SpriteNameUtility.GetMiniCharaSpName(charId);
				} else {
					sp.spriteName = string.Empty;
				}

				this.Show(true);

				//押した位置にミニキャラクターを配置したい
				var vector	= TBUnityUtility.Vector2Zero;
				// The sprite snaps to the current touch right away so it does not first appear at
				// an old position before the first Move.
				if (TBsingleton<TBinput>.Instance.GetTouch(0, ref vector)) {
					this._go.transform.position = this._camera.ScreenToWorldPoint(new Vector3(vector.x, vector.y, 0.0f));
				}
			}

			//表示非表示
			public void Show(Boolean active) {
				this._go.SetActive(active);
			}

			//終了処理
			public void Destroy() {
				UnityEngine.Object.Destroy(this._go);
			}

			//移動
			public void Move() {
				// Nothing happens until a drag has set a character.
				if (this._charId == 0) {
					return;
				}

				//押した位置にミニキャラクターを配置したい
				Vector2	vector	= TBUnityUtility.Vector2Zero;
				if (TBsingleton<TBinput>.Instance.GetTouch(0, ref vector)) {
					this._go.transform.position = this._camera.ScreenToWorldPoint(new Vector3(vector.x, vector.y, 0.0f));
				}
				// If no touch is read, vector stays at zero and _pos is set to zero as well.
				this._pos = vector;
			}

			//押した位置から対象のBoxIconの座標位置を探して差し替えを行います。
			public void Close() {

				// A drag end without a character set, such as one from a locked or selected icon,
				// is ignored.
				if (this._charId == 0) {
					return;
				}

				if (this._window != null) {

					if (this._state == MiniState.Face) {
						this._window.SetPositionFace(this._pos, this._charId);

					} else if (this._state == MiniState.Base && this._listKey != -1) {
						this._window.SetPositionMiniCharacter(this._pos, this._charId, this._listKey);
					}
					// The drop sound plays whether or not the drop hit a slot.
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(20);
				}

				this.Show(false);
				// Resetting to 0 makes stray Move or Close calls do nothing until the next drag
				// start. The team name is then rebuilt from _nowDeck.
				this._charId = 0;
				this._window.SetTeamName();
			}
		}

		//--BoxIcon	ドラッグできるBoxアイコン
		private class BoxIcon : CharacterBtnBase2 {
			//Fields
			//other
			private bool	_isSelect;

			//game objects
			private DragMiniCharacter _dragMiniFace;

			//--Constructors
			public BoxIcon(GameObject target, DragMiniCharacter dragMiniFace) {
				this._dragMiniFace	= dragMiniFace;
				// The collider is stored before Create, which builds _trigger.
				this._collider		= target.transform.GetComponent<BoxCollider>();
				this.Create(target);
				// All three drag events go to the shared face sprite: the start sets its
				// character, each drag moves it, and the end performs the drop.
				EventDelegate.Set(this._trigger.onDragStart,	new EventDelegate.Callback(this.OnDragStart));
				EventDelegate.Set(this._trigger.onDrag,			new EventDelegate.Callback(this._dragMiniFace.Move));
				EventDelegate.Set(this._trigger.onDragEnd,		new EventDelegate.Callback(this._dragMiniFace.Close));

				this.SetCharData(this._charId, false, false);
			}

			//--Methods

			//キャラクター情報のセット
			public void SetCharData(Int32 charId, bool isSelect, bool isNotRelease) {
				// StatusCharList holds the IDs whose status has been opened. The icon_sin_01
				// marker stays visible on an owned, unselected icon until its ID is in that list.
				var sinboleArray = SaveData.GetList<int>("StatusCharList", new List<int>());
				this._charId = charId;
				this._isNotRelease = isNotRelease;
				this._isSelect = isSelect;
				Int32  level = 0;

				// All three overlays and the button are reset on every call, then switched back on
				// to match the state, so an icon can be reused for any character.
				this._iconYogore = TBmonoBehaviour.SearchAssignPass<UISprite>(this._go.transform, "icon_yogore_01");
				this._iconYogore.gameObject.SetActive(false);
				GameObject icon = TBmonoBehaviour.SearchAssignPass(this._go.transform, "icon_sin_01");
				icon.SetActive(false);
				GameObject _iconSin = TBmonoBehaviour.SearchAssignPass(this._go.transform, "icon_lock_01");
				_iconSin.SetActive(false);

				UISprite sp = this._go.GetComponent<UISprite>();
				UIButton btn = this._go.GetComponent<UIButton>();
				btn.enabled = false;
				EventDelegate.Set(btn.onClick,	new EventDelegate.Callback(this.ShowStatus));
				this._trigger.enabled = false;

				String spriteName = SpriteNameUtility.GetMiniCharaBtnSpName(this._charId);

				// A locked character shows icon_lock_01. A selected one uses the select sprite
				// with its button off. An unselected owned one shows the yogore overlay and, if
				// not yet viewed, the icon_sin_01 marker.
				if (this._charId != 0) {
					UserInfoManger.CHAR_DATA data = TBsingleton<UserInfoManger>.Instance.GetCharData(this._charId);
					level = data.dirtValue;

					btn.enabled = true;
					if (this._isNotRelease) {
						_iconSin.SetActive(true);
					} else {
						if (this._isSelect) {
							spriteName = SpriteNameUtility.GetMiniCharaBtnSelectSpName(this._charId);
							btn.enabled = false;
							this._trigger.enabled = false;
						} else {
							this._iconYogore.gameObject.SetActive(true);

							if (!sinboleArray.Contains(this._charId)) {
								icon.SetActive(true);
							}
						}
					}
				}

				// All four button states use the same sprite, so pressing the icon does not change
				// its look.
				btn.normalSprite	= spriteName;
				btn.hoverSprite		= spriteName;
				btn.pressedSprite	= spriteName;
				btn.disabledSprite	= spriteName;
				sp.spriteName		= spriteName;

				// Receives the raw dirtValue, or 0 for an empty icon.
				this.SetDirtLevel(level);
			}

			//アイコンが押されたときの処理
			protected override void ShowStatus() {
				var sinboleArray = SaveData.GetList<int>("StatusCharList", new List<int>());
				// The first time an owned icon's status is opened, its ID is saved and its marker
				// hidden. Locked icons are never recorded.
				if (!sinboleArray.Contains(this._charId) && !this._isNotRelease) {
					sinboleArray.Add(this._charId);
					SaveData.SetList("StatusCharList", sinboleArray);
					SaveData.Save();

					GameObject icon = TBmonoBehaviour.SearchAssignPass(this._go.transform, "icon_sin_01");
					icon.SetActive(false);
				}
				base.ShowStatus();
			}

			//タッチ開始
			private void OnDragStart() {
				// A drag starts only from an owned, unselected icon with a nonzero ID.
				if (this._dragMiniFace == null) {
					return;
				}
				if (this._charId == 0) {
					return;
				}

				if (this._isNotRelease) {
					return;
				}

				if (this._isSelect) {
					return;
				}

				this._dragMiniFace.SetCharData(this._charId);
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(19);
			}
		}

		//--MiniCharacter	ゲームフィールドで動かすミニキャラクター
		private class MiniCharacter : CharacterBtnBase2 {
			//--fields
			private GameObject			_skill;			//スキルのオブジェクト
			private GameObject			_empty;			//空オブジェクト
			private GameObject			_hugidashi;		//吹き出しのオブジェクト
			private GameObject			_posMini;		//ミニアイコンのオブジェクト
			private GameObject			_posHiragana;	//文字のオブジェクト
			private GameObject			_drag;			//つかめるオブジェクト
			private DragMiniCharacter	_dragMiniBase;	//ドラッグ時に使用するオブジェクト

			private FormationDropEffect _effect;

			/// <summary>
			/// Computed by NursingData from the raw dirt value. At level 5 the slot shows the text
			/// sprite instead of the mini character, and the voice on bubble click is skipped.
			/// </summary>
			private Int32				_dirtLevel;		//キャラクターの汚れレベル
			/// <summary>
			/// This slot's index in _miniCharaList and _nowDeck, given to the drag sprite so a drop
			/// knows its source slot.
			/// </summary>
			private Int32				_listKey		= -1;	//この配列の番号

			//--Constructors
			public MiniCharacter(GameObject target, GameObject skill, GameObject empty, DragMiniCharacter dragMiniBase, Int32 colorKey) {
				this._skill			= skill;
				this._empty			= empty;
				this._dragMiniBase	= dragMiniBase;

				this._hugidashi		= TBmonoBehaviour.SearchAssignPass(target.transform, "Hugidashi");
				GameObject clickObj	= TBmonoBehaviour.SearchAssignPass(this._hugidashi.transform, "bg");
				// An event trigger is added to the bubble background so clicking the bubble plays
				// a voice.
				UIEventTrigger trigger = clickObj.AddComponent<UIEventTrigger>();
				EventDelegate.Set(trigger.onClick, new EventDelegate.Callback(this.ClickHukidashi));

				this._posMini		= TBmonoBehaviour.SearchAssignPass(target.transform, "pos_mini");
				this._posHiragana	= TBmonoBehaviour.SearchAssignPass(target.transform, "pos_hiragana");
				this._drag			= TBmonoBehaviour.SearchAssignPass(target.transform, "Drag");
				this._iconYogore	= TBmonoBehaviour.SearchAssignPass<UISprite>(skill.transform, "yogore_lv");

				this._collider		= target.GetComponent<BoxCollider>();
				// The drop effect is keyed by slot index so each slot can have its own color.
				this._effect		= new FormationDropEffect(target.transform, colorKey);

				this._listKey		= colorKey;

				this.Create(target);
				EventDelegate.Set(this._trigger.onDragStart,	new EventDelegate.Callback(this.OnDragStart));
				EventDelegate.Set(this._trigger.onDrag,			new EventDelegate.Callback(this._dragMiniBase.Move));
				EventDelegate.Set(this._trigger.onDragEnd,		new EventDelegate.Callback(this._dragMiniBase.Close));

				// Tapping a slot opens the status of its character.
				EventDelegate.Set(this._trigger.onClick,		new EventDelegate.Callback(this.ShowStatus));

				this.SetCharData(this._charId);
			}

			//終了処理
			public override void Destroy() {
				this._effect.Destroy();
				base.Destroy();
			}

			//キャラクター情報のセット
			public void SetCharData(Int32 charId) {
				var level = 0;
				UILabel tuyosa = TBmonoBehaviour.SearchAssignPass<UILabel>(this._skill.transform, "kizuna");
				UILabel count = TBmonoBehaviour.SearchAssignPass<UILabel>(this._skill.transform, "kizuna_count");
				count.text = "-";
				UILabel label = TBmonoBehaviour.SearchAssignPass<UILabel>(this._skill.transform, "skill_name");
				label.text = string.Empty;

				//if文で飛ばさず、最初に初期化しておく
				this._skill.SetActive(false);
				// Because everything is first reset to the empty look, SetCharData(0) is how the
				// window empties a slot.
				this._empty.SetActive(true);
				this._hugidashi.SetActive(false);
				this._posMini.SetActive(false);
				this._posHiragana.SetActive(false);
				this._drag.SetActive(true);

				//初期化で0を入れておく
				//データ入ったときの処理を実行する
				if (charId != 0) {
					this._skill.SetActive(true);
					this._empty.SetActive(false);
					this._hugidashi.SetActive(true);
					this._drag.SetActive(false);
					// The raw dirtValue goes to SetDirtLevel, and the bond level fills the count
					// label.
					UserInfoManger.CHAR_DATA manager = TBsingleton<UserInfoManger>.Instance.GetCharData(charId);
					level = manager.dirtValue;

					//名前
					UISprite moji = TBmonoBehaviour.SearchAssignPass<UISprite>(this._hugidashi.transform, "moji");

				  var wordId = TBsingleton<TBDBManager>.
                  Instance._characterParamAccessor.get_word_id(charId);
          moji.spriteName = TBsingleton<TBDBManager>.
                  Instance._wordParamAccessor.get_sprite_name(wordId);

					//ミニキャラ
					UISprite mini = TBmonoBehaviour.SearchAssignPass<UISprite>(this._posMini.transform, "mini");
					var atlas = TBsingleton<TBDBManager>.
                  Instance._characterParamAccessor.get_miniAtlas(charId);
					var a = TBsingleton<AssetBundleFileManager>.
                  Instance.Get<UnityEngine.GameObject>((Int32)atlas, false).GetComponent<UIAtlas>();
					mini.atlas = a;
					mini.spriteName		= SpriteNameUtility.GetMiniCharaSpName(charId);

					//文字
					UISprite hiragana = TBmonoBehaviour.SearchAssignPass<UISprite>(this._posHiragana.transform, "hiragana");
					hiragana.spriteName = TBsingleton<TBDBManager>.
                  Instance._wordParamAccessor.get_sprite_name(wordId);

					//好感度
					count.text = manager.bondsLevel.ToString();

					//汚れ状態の表示非表示
					this._dirtLevel = NursingData.getDirtLevel(level);
					// Exactly one of the text or mini character sprites is shown for a filled
					// slot.
					if (this._dirtLevel == 5) {
						this._posHiragana.SetActive(true);
					} else {
						this._posMini.SetActive(true);
					}
				}

				// Set last. The window reads this ID for swaps and removal, and OnDragStart and
				// ClickHukidashi read it too.
				this._charId = charId;
				this.SetDirtLevel(level);
			}

			//タッチ開始
			private void OnDragStart() {
				if (this._dragMiniBase == null) {
					return;
				}

				if (this._charId == 0) {
					return;
				}

				// Passing the slot index lets the drop swap or empty this slot. The parts hidden
				// below come back when the window calls SetCharData on drop.
				this._dragMiniBase.SetCharData(this._charId, this._listKey);

				//タッチ時に操作を安全にするために一旦消す
				this._hugidashi.SetActive(false);
				this._posMini.SetActive(false);
				this._posHiragana.SetActive(false);
				this._drag.SetActive(true);

				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(19);
			}

			//吹き出しをクリックした時の処理
			private void ClickHukidashi() {
				//おだやかだったらデータを聞かない
				if (this._dirtLevel == 5) {
					return;
				}

				// A voice already playing is not interrupted or stacked.
				if (TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlayVoice()) {
					return;
				}

			  var voiceTable = TBsingleton<TBDBManager>.
                Instance._characterParamAccessor.get_voiceTable(this._charId);
				var voiceId = TBsingleton<TBDBManager>.
                Instance._characterVoiceAccessor.get_enlist(voiceTable);
        TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice((Int32)voiceId);
			}

			//エフェクト
			public void PlayEffect() {
				this._effect.PlayEffect();
			}

			public void StopEffect() {
				this._effect.SetActiveFalse();
			}
		}
	}
}
