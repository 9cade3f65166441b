/*
 * Runs a team-formation panel where the player picks up to three characters for a party and sends
 * the result to the server. Create builds the panel once, and SetCloseCallback wires the close and
 * save buttons. ViewWindow queues a coroutine that loads every needed mini-character atlas, then
 * fills the three deck slots and five pages of box icons. Each Update works out the current page
 * from the scroll spring and passes touch input to a drag state machine. That state machine uses
 * _listKey, _state, _isHold, _isDragView and _oldPos across frames, and edits _nowDeck, which
 * SaveDeck sends; CloseWindow unloads the atlases and clears the pages.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Effect;
using Flow;
using Caltenex;
using brivovio;
using UI;
using Caltenex.WebNetwork;



namespace UI
{

	public class FormationWindow : PanelBase
	{


		/// <summary>
		/// Face marks a drag that began on a box icon and Base one that began on a deck slot; NONE
		/// means there is no candidate. The same values also choose which sprite a
		/// DragMiniCharacter shows.
		/// </summary>
		public enum MiniState
		{
			NONE = 0,
			Face,
			Base,
		}

		/// <summary>
		/// ミニキャラ（フェイス）
		/// </summary>
		private class DragMiniCharacter
		{
			private MiniState _state;
			private GameObject _go = null;
			private Camera _camera = null;
			private int _charId = 0;
			/// <summary>
			/// ボックスに入っているイラスト付きのアイコンをドラックした時に表示するイラスト.
			/// </summary>
			/// <param name="target"></param>
			/// <param name="camera"></param>
			/// <param name="state"></param>
			public DragMiniCharacter(GameObject target,Camera camera,MiniState state)
			{
				// The preview starts hidden, so it appears only after SetCharData has been given a
				// nonzero id.
				_go = target;
				_camera = camera;
				_state = state;
				_go.SetActive(false);
			}

			public int CharId
			{
				get { return _charId; }
			}

			/// <summary>
			/// キャラIDとステータスにそったアトラスを表示する.
			/// </summary>
			/// <param name="charId"></param>
			public void SetCharData(int charId)
			{
				// Id 0 stands for an empty slot, so picking up an empty slot shows no preview at
				// all.
				if(charId == 0)return;

				UISprite sprite = _go.GetComponent<UISprite>();
				// The atlas is looked up by the character's atlas key, and its bundle must already
				// be loaded; LoadAssetBundle does this for every id in _viewCharIdList.
				int atlasKey = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_miniAtlas(charId);
				UIAtlas atlas = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(atlasKey).GetComponent<UIAtlas>();
				sprite.atlas = atlas;



				// A Face preview uses the face sprite and a Base preview uses the full mini
				// sprite; any other state clears the sprite name.
				if(_state == MiniState.Face){
					sprite.spriteName = SpriteNameUtility.GetMiniCharaFace01SpName(charId);
				}else if(_state == MiniState.Base){
					sprite.spriteName = SpriteNameUtility.GetMiniCharaSpName(charId);
				}else{
					sprite.spriteName = string.Empty;
				}
				// View both activates the preview and snaps it to the current touch, so it does
				// not flash at its old position for one frame.
				View();

			}

			public void Destroy()
			{
				UnityEngine.Object.Destroy(_go);
			}

			/// <summary>
			/// 駒のミニキャラ画像を表示する.
			/// </summary>
			public void Move()
			{
				// When GetTouch reports no touch, the preview stays where it was last placed; the
				// screen point goes through the UI camera with z fixed at 0.
				Vector2 pos = TBUnityUtility.Vector2Zero;
				if(TBsingleton<TBinput>.Instance.GetTouch(0,ref pos))
				{
					_go.transform.position = _camera.ScreenToWorldPoint(new Vector3(pos.x,pos.y,0));
				}
			}

			/// <summary>
			/// 駒のミニキャラ画像が見えるようにする.
			/// </summary>
			private void View()
			{
				// Same placement as Move, plus the activation that Move leaves out.
				_go.SetActive(true);
				Vector2 pos = TBUnityUtility.Vector2Zero;
				if(TBsingleton<TBinput>.Instance.GetTouch(0,ref pos))
				{
					_go.transform.position = _camera.ScreenToWorldPoint(new Vector3(pos.x,pos.y,0));
				}
			}

			/// <summary>
			/// 駒のミニキャラ画像を非表示にする.
			/// </summary>
			public void Close()
			{
				_go.SetActive(false);
			}
		}

		/// <summary>
		/// チーム画面にある慣れ親しんだアイコン.
		/// </summary>
		private class BoxIcon : UI.Formation.CharacterBtnBase{

			/// <summary>
			/// 駒を外すアイコンのボタンと全て外すの二つのみ.
			/// </summary>
			public enum IconState{
				/// <summary>
				/// なし　未使用
				/// </summary>
				NONE,			// 未使用

				/// <summary>
				/// 外す
				/// </summary>
				RELEASED,

				/// <summary>
				/// 全て外す
				/// </summary>
				OPENABLE,

				/// <summary>
				/// 解放条件を満たしていない
				/// </summary>
				LOCK,
			}

			
			private IconState _state = IconState.NONE;
			private FormationWindow.DragMiniCharacter _dragMiniFace = null;
			/// <summary>
			/// Every box icon is given the same face preview object, so only one preview can exist
			/// at a time.
			/// </summary>
			public BoxIcon(GameObject target,int charId,bool isSelect,bool isNotRelease,FormationWindow.DragMiniCharacter dragMiniFace)
			{
				_dragMiniFace = dragMiniFace;
				_collider = target.transform.GetComponent<BoxCollider>();
				this.Create(target,charId);

				// Dragging the icon drags the shared face preview, and ending the drag hides it,
				// whatever the drop outcome is.
				EventDelegate.Set(_trigger.onDrag,_dragMiniFace.Move);
				EventDelegate.Set(_trigger.onDragEnd,_dragMiniFace.Close);


				// Runs the full per-character setup right after Create, so each icon starts in a
				// consistent visual state.
				SetCharData(charId,isSelect,isNotRelease);

			}
			/// <summary>
			/// キャラクター固有の情報を設定.
			/// </summary>
			/// <param name="charId">キャラID.</param>
			/// <param name="isSelect">すでに隊列に設定されているか.</param>
			/// <param name="isNotRelease">解放条件を満たしているか.</param>
			public void SetCharData(int charId,bool isSelect,bool isNotRelease){

				// This stays 0 for an empty cell, so SetDirtLevel gets 0 when no character is
				// shown.
				int dirtValue = 0;

				// The overlays are hidden on every call because the same icon is set up again
				// after swaps and removals; without this, a lock or dirt overlay from the previous
				// character would remain.
				_iconYogore = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform,"icon_yogore_01");
				_iconYogore.gameObject.SetActive(false);

				GameObject iconSin = TBmonoBehaviour.SearchAssignPass(_go.transform,"icon_sin_01");
				iconSin.SetActive(false);

				GameObject iconLock = TBmonoBehaviour.SearchAssignPass(_go.transform,"icon_lock_01");
				iconLock.SetActive(false);

				UISprite icon = _go.GetComponent<UISprite>();
				UIButton iconBtn = _go.GetComponent<UIButton>();
				// EventDelegate.Set replaces earlier click handlers, so repeated calls do not
				// stack ShowStatus.
				EventDelegate.Set(iconBtn.onClick,this.ShowStatus);

				string key = charId.ToString("000");
				// An empty cell gets the plain button sprite for id 0 and a disabled button.
				if(charId==0)
				{
					icon.spriteName = SpriteNameUtility.GetMiniCharaBtnSpName(charId);
					iconBtn.enabled = false;

				}else{
					// A character already in the deck shows the selected sprite and cannot be
					// pressed; it stays greyed out until a drop or a removal resets it with
					// isSelect false.
					if(isSelect)	//登録済み
					{
						icon.spriteName = SpriteNameUtility.GetMiniCharaBtnSelectSpName(charId);
						iconBtn.enabled = false;
					}else{		//未登録
						// In this code, isNotRelease true shows the lock overlay;
						// CreateBoxIconList passes true for displayable characters the player does
						// not own. Otherwise the dirt overlay is shown.
						if(isNotRelease){		//解放条件を満たしてないなら
							iconLock.SetActive(true);
						}else{
							_iconYogore.gameObject.SetActive(true);
						}
						icon.spriteName = SpriteNameUtility.GetMiniCharaBtnSpName(charId);
						iconBtn.enabled = true;
					}

					// Character data is read for every nonzero id, including locked ones, to get
					// the dirt value.
					UserInfoManger.CHAR_DATA data = TBsingleton<UserInfoManger>.Instance.GetCharData(charId);
					dirtValue = data.dirtValue;


				}
				// All four button states use one sprite, so hovering or pressing does not swap the
				// image.
				iconBtn.normalSprite = icon.spriteName;
				iconBtn.hoverSprite = icon.spriteName;
				iconBtn.pressedSprite = icon.spriteName;
				iconBtn.disabledSprite = icon.spriteName;

				// The base fields hold the current id and flags; CheckHoldAction reads the id
				// through CharId when a drop happens.
				_charId = charId;
				_isSelect = isSelect;
				_isNotRelease = isNotRelease;

				SetDirtLevel(dirtValue);
				this.Reset();
			}



			/// <summary>
			/// Called once when a hold turns into a drag. The base behaviour runs first, and then
			/// the shared face preview is loaded with this icon's character.
			/// </summary>
			public override void View()
			{
				base.View();
				_dragMiniFace.SetCharData(_charId);
			}


		}


		/// <summary>
		/// 駒にセットされているミニキャラ.
		/// </summary>
		private class MiniCharacter : UI.Formation.CharacterBtnBase{


			private GameObject _skill;
			private GameObject _empty;
			private GameObject _hugidashi;
			private GameObject _posMini;
			private GameObject _drag;
			private FormationWindow.DragMiniCharacter _dragMiniBase = null;

			private Effect.FormationDropEffect _effect = null;

			/// <summary>
			/// colorKey is the slot index (0 to 2) that CreateMiniCharacter passes, so each slot
			/// gets its own drop-effect colour.
			/// </summary>
			public MiniCharacter(GameObject target,GameObject skill,GameObject empty,int charId,FormationWindow.DragMiniCharacter dragMiniBase,int colorKey)
			{

				_skill = skill;
				_empty = empty;
				_dragMiniBase = dragMiniBase;
				_hugidashi = TBmonoBehaviour.SearchAssignPass(target.transform,"Hugidashi");
				_posMini = TBmonoBehaviour.SearchAssignPass(target.transform,"pos_mini");
				_drag = TBmonoBehaviour.SearchAssignPass(target.transform,"Drag");
				// The dirt sprite for a slot sits under its skill panel, not under the slot
				// itself.
				_iconYogore = TBmonoBehaviour.SearchAssignPass<UISprite>(skill.transform,"yogore_lv");
				_collider = target.GetComponent<BoxCollider>();
				_effect = new Effect.FormationDropEffect(target.transform,colorKey);
				this.Create(target,charId);

				// Unlike BoxIcon, a slot binds click on the trigger rather than on a UIButton.
				// Drag events move the shared base preview.
				EventDelegate.Set(_trigger.onDrag,_dragMiniBase.Move);
				EventDelegate.Set(_trigger.onDragEnd,_dragMiniBase.Close);
				EventDelegate.Set(_trigger.onClick,this.ShowStatus);


				// CreateMiniCharacter passes 0 here, so every slot starts empty until
				// SetMiniCharacterList fills it.
				SetCharData(charId);

			}

			public override void Destroy(){
				// The drop effect is destroyed before the base object so that it does not outlive
				// the slot it belongs to.
				_effect.Destroy();
				base.Destroy();
			}

			/// <summary>
			/// キャラクター固有の情報を設定.
			/// </summary>
			/// <param name="charId">キャラID.</param>
			public void SetCharData(int charId)
			{


				int dirtValue = 0;
				UILabel kizuna = TBmonoBehaviour.SearchAssignPass<UILabel>(_skill.transform,"kizuna");
				UILabel kizunaCount = TBmonoBehaviour.SearchAssignPass<UILabel>(_skill.transform,"kizuna_count");
				// The label defaults to "-", and only SetKizuna replaces it, which happens only
				// for a nonzero id.
				kizunaCount.text = "-";
				UILabel skillNameLabel = TBmonoBehaviour.SearchAssignPass<UILabel>(_skill.transform, "skill_name");
				skillNameLabel.text = string.Empty;
				// A filled slot shows the skill panel, the "Hugidashi" object and the mini image,
				// and hides the empty marker and the drag placeholder; an empty slot does the
				// reverse.
				if(charId !=0)
				{
					_skill.SetActive(true);
					_empty.SetActive(false);
					_hugidashi.SetActive(true);
					_posMini.SetActive(true);
					_drag.SetActive(false);


					UserInfoManger.CHAR_DATA data = TBsingleton<UserInfoManger>.Instance.GetCharData(charId);
					dirtValue = data.dirtValue;

					UISprite moji = TBmonoBehaviour.SearchAssignPass<UISprite>(_hugidashi.transform,"moji");
					// The slot's word sprite goes through two tables: character to word id, then
					// word id to sprite name.
					int wordKey = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_word_id(charId);
					moji.spriteName = TBsingleton<TBDBManager>.Instance._wordParamAccessor.get_sprite_name(wordKey);


					UISprite miniImage = TBmonoBehaviour.SearchAssignPass<UISprite>(_posMini.transform,"mini");
					// This uses the same atlas lookup as DragMiniCharacter, so it also expects the
					// bundle to be loaded already.
					int atlasKey = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_miniAtlas(charId);
					UIAtlas atlas = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(atlasKey).GetComponent<UIAtlas>();
					miniImage.atlas = atlas;


					miniImage.spriteName = SpriteNameUtility.GetMiniCharaSpName(charId);


					SetKizuna(data.bondsExp);

				}else{

					_skill.SetActive(false);
					_empty.SetActive(true);
					_hugidashi.SetActive(false);
					_posMini.SetActive(false);
					_drag.SetActive(true);
				}
				_charId = charId;

				// Empty slots pass 0, which clears whatever dirt level the previous character had.
				SetDirtLevel(dirtValue);

				this.Reset();
			}

			/// <summary>
			/// Finds the first exp-table row whose exp is greater than the character's exp, then
			/// shows the level of the row before it. With row exps 0, 100, 300 and exp 150, the
			/// loop stops at row 2 and shows row 1's level. An exp below row 0 clamps to row 0, and
			/// an exp at or above every row runs off the end and shows the last row.
			/// </summary>
			private void SetKizuna(int exp)
			{

				int kizunaExp = 0;
				int count = 0;
				for(count = 0; count< TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.GetSize(); count++)
				{
					kizunaExp = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_exp(count);

					if(kizunaExp>exp)
					{
						break;
					}
				}

				count = Mathf.Max(count-1,0);
				UILabel kizunaLabel = TBmonoBehaviour.SearchAssignPass<UILabel>(_skill.transform,"kizuna_count");
				kizunaLabel.text = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_level(count).ToString();

			}

			/// <summary>
			/// While a slot is being dragged, its own mini and speech object are hidden and the
			/// drag placeholder is shown. Any later SetCharData for this slot, including the
			/// restore on a failed drop, brings them back.
			/// </summary>
			public override void View()
			{
				base.View();
				_dragMiniBase.SetCharData(_charId);
				_hugidashi.SetActive(false);
				_posMini.SetActive(false);
				_drag.SetActive(true);
			}

			public void PlayEffect()
			{
				_effect.PlayEffect();
			}

			public void StopEffect()
			{
				_effect.SetActiveFalse();
			}
			
		}


		/// <summary>
		/// Box icons per page.
		/// </summary>
		private const int MAX_BOX_ICON_NUM = 8;
		/// <summary>
		/// Deck slots; this also sets the length of _nowDeck and of the request list.
		/// </summary>
		private const int MEMBER_NUM = 3;
		/// <summary>
		/// Page width in NGUI units. Page grids are placed at multiples of it, and Update divides
		/// the spring target by it to get the page index.
		/// </summary>
		private const float NEXT_GRID_POSITION_X = 980.0f;		//NGUI上で隣のページが見えるように設定しているもの
		/// <summary>
		/// Maximum ray length for every collider hit test on touch and drop.
		/// </summary>
		private const float TOUCH_RANGE = 20.0f;

		private UIButton _closeButton;
		private UIButton _saveButton;
		private UIButton _left;
		private UIButton _right;
		private UILabel _teamName;



		private UIGrid _pageGrid;
		private UIScrollView _scrollView;
		private Camera _camera;
		private SpringPanel _springPnl;
		private BoxCollider _removeArea;




		private FormationWindow.DragMiniCharacter _dragMiniFace;
		private FormationWindow.DragMiniCharacter _dragMiniBase;
		
		/// <summary>
		/// Maps a character id to its index in _boxIconList. It holds entries only for cells that
		/// show a nonzero id, so id 0 is never a key.
		/// </summary>
		private Dictionary<int,int> _boxIconKeyDic;
		private List<FormationWindow.BoxIcon> _boxIconList;
		private List<FormationWindow.MiniCharacter> _miniCharaList;
		private List<UIGrid> _gridList;
		private List<GameObject> _pageList;
		/// <summary>
		/// _deck is the stored deck read when the window opens; _nowDeck is the edited copy,
		/// index-aligned with _miniCharaList and sent on save.
		/// </summary>
		private List<int> _deck;
		private List<int> _nowDeck;
		/// <summary>
		/// Ids from the parameter table that can appear in the box, built once in Create.
		/// </summary>
		private List<int> _viewCharIdList;

		
		private GameObject _grid;
		private GameObject _boxIcon;
		private GameObject _pageBase;



		private ISimpleCallback _closeCallback;
		private Vector2 _oldPos = TBUnityUtility.Vector2Zero;
		/// <summary>
		/// Index of the current drag candidate: it points into _boxIconList when _state is Face and
		/// into _miniCharaList when _state is Base, and -1 means there is none.
		/// </summary>
		private int _listKey = -1;
		private int _depth = 0;
		private int _nowPage = 0;
		/// <summary>
		/// _isHold latches once the candidate reports a long press; _isDragView latches once its
		/// preview has been shown, so View runs only once per drag.
		/// </summary>
		private bool _isHold = false;
		private bool _isDragView = false;
		private MiniState _state = MiniState.NONE;

		private FlowIDs.FlowID _flowId = FlowIDs.FlowID.Invalid;	//どのフローから呼ばれたか

		private ApiPartyOrganization _apiPartyOrganization;

		public override void Create(GameObject go)
		{
			base.Create(go);


			GameObject button = TBmonoBehaviour.SearchAssignPass(_panel.transform,"GameObject");
			_closeButton = TBmonoBehaviour.SearchAssignPass<UIButton>(button.transform,"com_btn_003");
			_saveButton = TBmonoBehaviour.SearchAssignPass<UIButton>(button.transform,"com_btn_002");
			// The UI root camera turns touch points into rays and into preview positions.
			_camera = TBmonoBehaviour.SearchTrnasform<Camera>(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform,"Camera");



			_boxIconKeyDic = new Dictionary<int, int>();
			_boxIconList = new List<BoxIcon>();
			_miniCharaList = new List<MiniCharacter>();
			_gridList = new List<UIGrid>();
			_pageList = new List<GameObject>();
			_deck = new List<int>();
			_nowDeck = new List<int>();
			_viewCharIdList = new List<int>();


			//表示するキャラクターのIDを取得する	あらかじめアトラス情報だけでも読み込む必要がある
			DBaccessor.CharacterParam_accessor charaParamTable = TBsingleton<TBDBManager>.Instance._characterParamAccessor;
			// The row index is used as the character id. Row 0 is skipped because id 0 means empty
			// everywhere else. A row is listed only when its release value is 1 and its unlock
			// condition is nonzero.
			uint charaParamTableSize = charaParamTable.GetSize();
			for(int count=0; count < charaParamTableSize; count++)
			{
				if(count == 0)
				{
					continue;
				}
				
				if( charaParamTable.get_release((int)count)==1 &&  charaParamTable.get_unlockCondition((int)count) != 0)
				{
					_viewCharIdList.Add(count);
				}
			}



			//駒より前面に表示されるor操作が優先される
			_removeArea = TBmonoBehaviour.SearchAssignPass<BoxCollider>(button.transform,"remove_area");


			_scrollView = TBmonoBehaviour.SearchAssignPass<UIScrollView>(button.transform,"Scroll View");


			_grid = TBmonoBehaviour.SearchAssignPass(button.transform,"null_chara_btn/chara_Grid_01");
			_boxIcon = TBmonoBehaviour.SearchAssignPass(button.transform,"null_chara_btn/ogComChrSele_01");

			_pageGrid = TBmonoBehaviour.SearchAssignPass<UIGrid>(button.transform,"null_page/page_Grid");
			// The page indicator grid is moved directly under the button root, with its local
			// transform kept (worldPositionStays false).
			_pageGrid.transform.SetParent(button.transform,false);
			_pageGrid.gameObject.SetActive(true);

			_pageBase = TBmonoBehaviour.SearchAssignPass(button.transform,"null_page/page_off_01");


			//隊列の名前を表示する
			GameObject position = TBmonoBehaviour.SearchAssignPass(button.transform,"Position");
			GameObject miniCharF = TBmonoBehaviour.SearchAssignPass(button.transform,"null_chara_btn/mini_face");
			// Two previews are copied from the templates: a face preview shared by all box icons
			// and a base preview shared by the three slots.
			GameObject mFace = GameObject.Instantiate<GameObject>(miniCharF);
			mFace.transform.SetParent(position.transform,false);
			_dragMiniFace = new DragMiniCharacter(mFace,_camera,MiniState.Face);
			GameObject miniCharB = TBmonoBehaviour.SearchAssignPass(button.transform,"null_chara_btn/mini_remove");
			GameObject mBase = GameObject.Instantiate<GameObject>(miniCharB);
			mBase.transform.SetParent(position.transform,false);
			_dragMiniBase = new DragMiniCharacter(mBase,_camera,MiniState.Base);
			UILabel posLabel = TBmonoBehaviour.SearchAssignPass<UILabel>(position.transform,"TeamName/team");
			_teamName = TBmonoBehaviour.SearchAssignPass<UILabel>(position.transform,"TeamName/team_name");




			// This must run after _dragMiniBase exists, because every slot binds that preview's
			// Move and Close.
			CreateMiniCharacter();

			_left = TBmonoBehaviour.SearchAssignPass<UIButton>(button.transform,"left");
			EventDelegate.Set(_left.onClick,LeftButtonCallback);
			_right = TBmonoBehaviour.SearchAssignPass<UIButton>(button.transform,"right");
			EventDelegate.Set(_right.onClick,RightButtonCallback);


			//最前面に表示するため
			_depth = _panel.GetComponent<UIPanel>().depth;

			//変数初期化
			_listKey = -1;
			_nowPage = 0;
			_isHold = false;
			_isDragView = false;
			_flowId = FlowIDs.FlowID.Invalid;

			//メッセージウィンドウ（汎用）
			OutGameMessage.setMsgData (_panel, "GameObject/Description/text", 196);						// チーム編成
			OutGameMessage.setMsgData (_panel, "GameObject/com_btn_002/Txt_btn", 3148);						// 更新
			OutGameMessage.setMsgData (_panel, "GameObject/com_btn_003/Txt_btn", 87);					// 戻る

			OutGameMessage.setMsgData (_panel, "GameObject/syoji_count/moji", 3150);				// 所持キャラクター
			// The count arguments here are placeholders; CreateBoxIconList overwrites them with
			// the owned and total counts.
			OutGameMessage.setMsgData (_panel, "GameObject/syoji_count/count", 3151, new string[] { "1", "1" });				// 7/70
			OutGameMessage.setMsgData (_panel, "GameObject/sort_button/text",  3152);						// ソート

			OutGameMessage.setMsgData (_panel, "GameObject/Position/TeamName/team",  3153);							// チーム発動特性

			OutGameMessage.setMsgData (_panel, "GameObject/Position/skill_01/kizuna",  3154);								// 絆
			OutGameMessage.setMsgData (_panel, "GameObject/Position/skill_02/kizuna",  3154);
			OutGameMessage.setMsgData (_panel, "GameObject/Position/skill_03/kizuna",  3154);

		}

		public override void Destroy()
		{
			// Clear runs first, while the lists are still present. The lists are set to null
			// afterwards, so any later Clear skips them.
			Clear();

			if(_miniCharaList != null)
			{
				for(int count=0; count< _miniCharaList.Count; count++)
				{
					_miniCharaList[count].Destroy();
					_miniCharaList[count] = null;
				}
				_miniCharaList.Clear();
			}
			// These destroy the preview copies that Create instantiated.
			_dragMiniFace.Destroy();
			_dragMiniBase.Destroy();

			_boxIconList = null;
			_miniCharaList = null;
			_gridList = null;
			_pageList = null;

			base.Destroy();

		}


		/// <summary>
		/// リスト初期化(チーム名を登録するボタンをだしたまま、覚醒や覚醒キャンセルするときに情報を取り直すため)
		/// </summary>
		private void Clear(){

			if(_boxIconList != null)
			{
				for(int count=0; count < _boxIconList.Count; count++)
				{
					_boxIconList[count].Destroy();
					_boxIconList[count] = null;
				}
				_boxIconList.Clear();
			}
			
			

			if(_gridList != null)
			{
				for(int count=0; count < _gridList.Count; count++)
				{					
					// Each grid's icons are destroyed before the grid object itself.
					DestroyGridChild(_gridList[count]);
					GameObject.Destroy(_gridList[count].gameObject);
					_gridList[count] = null;
				}
				_gridList.Clear();
			}
			
			if(_pageList != null)
			{
				for(int count=0; count< _pageList.Count; count++)
				{
					// _pageList holds only each indicator's "page_on_01" child. The indicator
					// objects themselves are removed by the DestroyGridChild call on the page grid
					// just below.
					GameObject.Destroy(_pageList[count]);
					_pageList[count] = null;
				}
				_pageList.Clear();
			}
			
			DestroyGridChild(_pageGrid);


			_boxIconKeyDic.Clear();
			// _nowDeck must be empty before SetMiniCharacterList appends to it again, or it would
			// grow past three entries.
			_nowDeck.Clear();

			_oldPos = Vector2.zero;
			_nowPage = 0;

		}
		
		
		
		
		/// <summary>
		/// PanelBaseを継承しているので使用.
		/// </summary>
		/// panelにアタッチさrているスクリプトではこの関数を通しての実装は必須?
		/// 管理側も同じ実装でなければいけない?
		public override void Update()
		{
			if(active == true)
			{
				base.Update();

				// The scroll view is switched off at the start of each frame. CheckHoldAction
				// turns it back on when a touch ends and pages exist.
				_scrollView.enabled = false;		//スクロールバー的なものが常に非表示であることを保障
				// Until the scroll view has a SpringPanel, the method returns before page tracking
				// and touch handling, so no drag is processed until then.
				if( null == _springPnl)
				{
					_springPnl = _scrollView.GetComponent<SpringPanel>();
					if(null == _springPnl)return;
				}
				// The spring target moves negative when scrolling left. A target of -1960 gives
				// -2, then page 2; -1500 truncates to -1, then page 1.
				_nowPage = (int)(_springPnl.target.x / NEXT_GRID_POSITION_X)* (-1);		//左スクロールがマイナスの値で入ってくるためマイナスで入ったほうがなんだか分かりやすい
				
				SetPageOnIcon();
				CheckHoldAction();

			}
			
		}


		public FlowIDs.FlowID GetFlowId()
		{
			// Only MainMenu or MissionSelect as the previous flow replaces the stored value; any
			// other previous flow returns the last stored value, which is Invalid after Create.
			FlowIDs.FlowID preFlow = TBsingleton<TBflowManager>.Instance.GetPrevFrowID();
			if(preFlow == FlowIDs.FlowID.MainMenu ||
			   preFlow == FlowIDs.FlowID.MissionSelect)
			{
				_flowId = preFlow;
			}

			return _flowId;
		}
		

		/// <summary>
		/// 隊列を保存する命令があったときに呼ばれるコールバックを渡します.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void SetCloseCallback(ISimpleCallback callback)
		{
			// Must be called before the close or save buttons do anything, and before a save
			// succeeds, because DeckSaveDialog invokes _closeCallback. Set replaces earlier
			// handlers.
			_closeCallback = callback;
			EventDelegate.Set(_closeButton.onClick,_closeCallback.Excute);
			EventDelegate.Set(_saveButton.onClick,SaveDeck);
		}


		/// <summary>
		/// 次ページに行くのに使用するボタンがおされた時に呼ばれる.
		/// </summary>
		private void LeftButtonCallback()
		{

			UIPanel panel = _scrollView.GetComponent<UIPanel>();
			UICenterOnChild center = _scrollView.GetComponent<UICenterOnChild>();

			// The page is clamped to the indicator range. After CenterOn starts the spring, the
			// next Update derives the page from the spring target again.
			_nowPage--;
			_nowPage = Mathf.Clamp(_nowPage,0,_pageList.Count-1);
			center.CenterOn(_gridList[_nowPage].transform);
			SetPageOnIcon();

		}

		/// <summary>
		/// 前ページに行くのに使用するボタンが押された時に使用される.
		/// </summary>
		private void RightButtonCallback()
		{
			UIPanel panel = _scrollView.GetComponent<UIPanel>();
			UICenterOnChild center = _scrollView.GetComponent<UICenterOnChild>();
			
			// Mirrors LeftButtonCallback, one page forward.
			_nowPage++;
			_nowPage = Mathf.Clamp(_nowPage,0,_pageList.Count-1);
			center.CenterOn(_gridList[_nowPage].transform);
			SetPageOnIcon();
		}



		/// <summary>
		/// GridChildの初期化処理(オプション項目解除などの時に使う)
		/// </summary>
		/// <param name="grid">Grid.</param>
		private void DestroyGridChild(UIGrid grid)
		{
			List<Transform> iconList = grid.GetChildList();
			for(int count=0; count< iconList.Count; count++)
			{
				// Each child is detached before Destroy because Unity destroys objects at the end
				// of the frame; otherwise the grid would still list the child and a later
				// Reposition would count it.
				iconList[count].parent = null;
				grid.RemoveChild(iconList[count]);
				GameObject.Destroy(iconList[count].gameObject);
			}
			iconList.Clear();
		}



		/// <summary>
		/// UIScrollView初期位置に移動させる.
		/// </summary>
		private void ResetPosition()
		{
			_scrollView.ResetPosition();
		}




		public void ViewWindow()
		{			
			// The window content is built only after the coroutine has loaded the atlases, so it
			// appears at least one frame later.
			TBsingleton<TaskWorker>.Instance.AddTask(LoadAssetBundle());
		}
		
		public void CloseWindow()
		{

			//ミニキャララグ対策
			for(int count=0; count < _miniCharaList.Count; count++)
			{
				// The drop effects are stopped before tearing down, so none stays visible on the
				// next open.
				_miniCharaList[count].StopEffect();
			}

			ResetPosition();
			base.Show(true);

			this.UnloadAssetBundle();
			this.Clear();

		}

		public void SetBoxCollderInvalid()
		{
			// Toggles every collider under the panel, including slots and the remove area. On the
			// next Update, SetPageOnIcon disables the icons on pages that are not current again.
			BoxCollider[] colliderList = _panel.GetComponentsInChildren<BoxCollider>();
			
			for(int count=0; count< colliderList.Length; count++)
			{
				colliderList[count].enabled = false;
			}
		}

		public void SetBoxCollderEnabled()
		{
			BoxCollider[] colliderList = _panel.GetComponentsInChildren<BoxCollider>();
			
			for(int count=0; count < colliderList.Length; count++)
			{
				colliderList[count].enabled = true;
			}
		}

		private IEnumerator LoadAssetBundle()
		{
			//ミニキャラ（コイン）ロード
			_deck = TBsingleton<UserInfoManger>.Instance.GetDeck();
			for(int count=0; count < _viewCharIdList.Count; count++)
			{
				int assetBundleId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_miniAtlas(_viewCharIdList[count]);
				TBsingleton<AssetBundleFileManager>.Instance.Load(assetBundleId);
				int errorno = 0;
				// Atlases load one at a time; each load is polled once per frame until IsLoaded2
				// reports it done, before the next starts.
				while(TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2(assetBundleId,out errorno) == false)
				{
					yield return TBUnityUtility.WaitForEndOfFrame;
					
				}
			}
			
			// The order matters: slots fill _nowDeck, which SetTeamName reads, and the box icons
			// use _deck to mark selected characters.
			SetMiniCharacterList();
			CreateBoxIconList();
			SetTeamName();

			SetBoxCollderEnabled();

			base.Show(false);
		}
		
		private void UnloadAssetBundle()
		{
			for(int count=0; count< _viewCharIdList.Count; count++)
			{
				// Unloading looks up get_miniAtlas, the same as loading.
				int assetBundleId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_miniAtlas(_viewCharIdList[count]);
				TBsingleton<AssetBundleFileManager>.Instance.Unload(assetBundleId);
			}
		}

		/// <summary>
		/// 駒にセットされているキャラクターをいる表示にするための手配.
		/// </summary>
		private void CreateMiniCharacter()
		{
			for(int count=0; count < MEMBER_NUM; count++)
			{
				// Slots are found by name as Chara_01 to Chara_03, with matching skill and empty
				// objects; count also becomes the effect colour key.
				int addNum = count+1;

				string key = addNum.ToString("00");
				GameObject target = TBmonoBehaviour.SearchAssignPass(_panel.transform,"GameObject/Position/Character/Grid/Chara_"+key);
				GameObject skill = TBmonoBehaviour.SearchAssignPass(_panel.transform,"GameObject/Position/skill_"+key);
				GameObject empty = TBmonoBehaviour.SearchAssignPass(_panel.transform,"GameObject/Position/empty_"+key);
				MiniCharacter chara = new MiniCharacter(target,skill,empty,0,_dragMiniBase,count);
				_miniCharaList.Add(chara);
			}

		}

		/// <summary>
		/// ミニキャラにチーム編成を反映する.
		/// </summary>
		private void SetMiniCharacterList()
		{
			for(int count=0; count< _miniCharaList.Count;count++)
			{
				// A deck shorter than three leaves the remaining slots empty. Deck [12,5] gives
				// slots 12, 5, 0 and _nowDeck [12,5,0].
				if(_deck.Count <= count)
				{
					_miniCharaList[count].SetCharData(0);
				}else{
					_miniCharaList[count].SetCharData(_deck[count]);					
				}
				_nowDeck.Add(_miniCharaList[count].CharId);
			}
		}

		/// <summary>
		/// ボックスに表示するボタンだす.
		/// </summary>
		private void CreateBoxIconList()
		{

			//ソートした情報からアイコンだす---------------------------
			List<int> charIdList = TBsingleton<UserInfoManger>.Instance.GetCharIdList();
			// Owned ids are sorted ascending, so the box lists them in id order ahead of the
			// unowned ones.
			charIdList.Sort();//ソートめっちゃ大事

			List<int> viewCharIdList = new List<int>();
			// Keeps only the displayable ids the player does not own; these are shown locked after
			// all owned ones.
			for(int count = 0; count< _viewCharIdList.Count; count++)
			{
				if(charIdList.Contains(_viewCharIdList[count]) == false)
				{
					viewCharIdList.Add(_viewCharIdList[count]);
				}
			}

			int emptyCount = MAX_BOX_ICON_NUM-_viewCharIdList.Count;

			//********グリッド生成********
			int iconNum = 5;
			int countId = 0;
			int countVId = 0;
			for(int count=0; count < iconNum; count++)
			{
				GameObject grid = GameObject.Instantiate<GameObject>(_grid);
				grid.transform.SetParent(_scrollView.transform,false);
				// Page n sits at n times the page width, matching the division in Update.
				grid.transform.localPosition = new Vector3((float)count*NEXT_GRID_POSITION_X,0,0);
				grid.SetActive(true);
				UIGrid gd = grid.GetComponent<UIGrid>();
				
				//アイコン生成
				for(int count2=0; count2 < MAX_BOX_ICON_NUM; count2++)
				{
					GameObject icon = GameObject.Instantiate<GameObject>(_boxIcon);
					icon.transform.SetParent(grid.transform,false);
					icon.SetActive(true);					
					
					//キャラクターを作った瞬間だけ作成したい
					BoxIcon bIcon = new BoxIcon(icon,0,false,false,_dragMiniFace);
					if(charIdList.Count > countId)
					{
						bool isSelect = false;
						bool isNotRelease = false;
						
						// Selection is taken from the stored deck, which at build time matches the
						// slots.
						if(_deck.Contains(charIdList[countId]) == true)
						{
							isSelect = true;	//表示のみ
						}
						
						
						bIcon.SetCharData(charIdList[countId],isSelect,isNotRelease);						
						// The value is the index this icon is about to take in _boxIconList.
						// Dictionary.Add throws on a repeated key, so an id must appear only once
						// across both lists; the unowned list already excludes owned ids.
						_boxIconKeyDic.Add(bIcon.CharId,_boxIconList.Count);
						countId++;
					}else if(viewCharIdList.Count > countVId){
						bool isSelect = false;
						bool isNotRelease = true;

						bIcon.SetCharData(viewCharIdList[countVId],isSelect,isNotRelease);						
						_boxIconKeyDic.Add(bIcon.CharId,_boxIconList.Count);
						countVId++;
					}
					_boxIconList.Add(bIcon);
				}
				
				gd.Reposition();
				_gridList.Add(gd);				
			}
			
			CreatePageIcon(iconNum);
			int allCharNum = _viewCharIdList.Count;
			int haveCharNum = charIdList.Count;
			// The owned count covers every owned id, while the total counts only displayable ids.
			OutGameMessage.setMsgData (_panel, "GameObject/syoji_count/count",  3151, new string[] { haveCharNum.ToString(), allCharNum.ToString() });				// 7/70
			
		}
		
		/// <summary>
		/// ページ数分だけオブジェクト生成.
		/// </summary>
		/// <param name="pageNum">Page number.</param>
		private void CreatePageIcon(int pageNum)
		{
			
			// With fewer than two pages, no indicators are created and _pageList stays empty.
			// SetPageOnIcon then changes nothing, and the scroll view stays disabled after each
			// touch ends.
			if(pageNum < 2)
				return;
			
			for(int count=0; count< pageNum; count++)
			{
				GameObject pageObj = GameObject.Instantiate<GameObject>(_pageBase);
				pageObj.transform.SetParent(_pageGrid.transform,false);
				pageObj.SetActive(true);
				GameObject pageOn = TBmonoBehaviour.SearchAssignPass(pageObj.transform,"page_on_01");
				
				//初期化
				pageOn.SetActive(false);
				if(count==0)
				{
					// The first indicator starts lit to match the scroll view's starting position.
					pageOn.SetActive(true);
					
				}
				_pageList.Add(pageOn);
			}
			
			_pageGrid.Reposition();
		}
		
		/// <summary>
		/// ページの表示設定.
		/// </summary>
		private void SetPageOnIcon()
		{
			// Relies on _pageList and _gridList having the same length, which both do here with
			// five. Only the current page's icons keep colliders. With five pages, page 0 hides
			// the left arrow and page 4 hides the right one.
			for(int count=0; count< _pageList.Count; count++)
			{
				BoxCollider[] colliderList  = _gridList[count].GetComponentsInChildren<BoxCollider>();
				if(count == _nowPage)
				{
					_pageList[count].SetActive(true);
					for(int count2=0; count2 < colliderList.Length; count2++)
					{
						//アイコン押せるように
						colliderList[count2].enabled = true;
					}
					
					if(count-1 >= 0)
					{
						_left.gameObject.SetActive(true);
					}else{
						_left.gameObject.SetActive(false);
					}
					
					if(count+1 < _pageList.Count)
					{
						_right.gameObject.SetActive(true);
					}else{
						_right.gameObject.SetActive(false);
					}
					
				}else{
					
					_pageList[count].SetActive(false);
					for(int count2=0; count2 < colliderList.Length; count2++)
					{
						//アイコン押せないように（ミス防止
						colliderList[count2].enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// 隊列の名前を設定する.
		/// </summary>
		private void SetTeamName()
		{

			// Names of the filled slots are joined in slot order with no separator; with all slots
			// empty, the label becomes an empty string.
			string teamName = string.Empty;
			for(int count = 0; count< _nowDeck.Count; count++)
			{
				if(_nowDeck[count]==0)continue;

				int textKey = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(_nowDeck[count]);
				teamName += OutGameMessage.getMsgData(textKey);

				
			}


			_teamName.text = teamName;
		}

		/// <summary>
		/// マウスクリック処理(ドラッグしてる時の表示もココから)
		/// </summary>
		private void CheckHoldAction() //BoxIcon()
		{
			
			Vector2 pos = TBUnityUtility.Vector2Zero;
			// A candidate is tracked only while a touch is down and before a hold has latched.
			if(TBsingleton<TBinput>.Instance.GetTouch(0,ref pos) == true && _isHold == false)
			{
				//押したとき
				if(TBinput.GetTouchPhase(0) == TBinput.TouchPhase.Began)// 0 = down
				{
					_oldPos = pos;
					return;
				}else{

					
					// Any movement cancels the candidate, so a moving finger scrolls the pages.
					// _oldPos is then zero, so this branch keeps firing until the next touch-down,
					// and a press that has moved cannot become a hold.
					if( _oldPos != pos || _oldPos == TBUnityUtility.Vector2Zero)//ドラッグしてるとき　Vector2Zero対策
					{
						//前回対象とした場所と違うのに選択したキャラ(_charId)がいるならそのキャラのアイコンのドラック状態を解除する
						if(_listKey != -1)
						{
							switch(_state)
							{
							case MiniState.Face:
								_boxIconList[_listKey].Reset();//止められてる可能性
								break;
							case MiniState.Base:
								_miniCharaList[_listKey].Reset();
								break;
							}
						}
						
						_listKey = -1;
						_oldPos = TBUnityUtility.Vector2Zero;
						_state = MiniState.NONE;
						return;
						
					}else{

						Ray ray = _camera.ScreenPointToRay( new Vector3(pos.x,pos.y,0));

						// Box icons are tested first, then slots. The first hit in each loop wins,
						// and misses before it are reset. When both are hit, the slot loop runs
						// last and overwrites the candidate with Base.
						if(_listKey == -1)
						{

							RaycastHit hit;


							for(int count=0; count< _boxIconList.Count;count++)
							{
								if(_boxIconList[count].Collider.Raycast(ray,out hit,TOUCH_RANGE))
								{
									_boxIconList[count].Update();
									_listKey = count;
									_state = MiniState.Face;
									break;
								}else{
									_boxIconList[count].Reset();
								}
							}
							
							for(int count=0; count< _miniCharaList.Count;count++)
							{
								if(_miniCharaList[count].Collider.Raycast(ray,out hit,TOUCH_RANGE))
								{
									_miniCharaList[count].Update();
									_listKey = count;									
									_state = MiniState.Base;
									break;
								}else{
									_miniCharaList[count].Reset();
								}
							}
						}else{


							// The candidate's own Update runs each stationary frame; once its
							// IsHold turns true, _isHold latches for the rest of the touch.
							switch(_state)
							{
							case MiniState.Face:
								_boxIconList[_listKey].Update();
								if(_boxIconList[_listKey].IsHold){
									_isHold = true;
								}
								break;
							case MiniState.Base:
								_miniCharaList[_listKey].Update();
								if(_miniCharaList[_listKey].IsHold){
									_isHold = true;
								}
								break;
							}							
						}
					}
				}
			}

			
			//ドラグが一定の時間続いるとき
			if(_isHold == true && _isDragView == false)
			{
				_scrollView.enabled = false;
				switch(_state)
				{
				case MiniState.Face:
					_boxIconList[_listKey].View();
					break;
				case MiniState.Base:
					_miniCharaList[_listKey].View();
					break;
				}
				_isDragView = true;
			}

			//ドラッグ中に表示しているイラストの更新処理
			if(_isDragView == true)
			{
				// The latest touch point is kept so the drop ray uses the last position seen while
				// dragging.
				if(TBsingleton<TBinput>.Instance.GetTouch(0,ref pos))
				{
					_oldPos = pos;
				}

				
			}
			
			//押してたのを離したとき
			if(TBinput.GetTouchPhase(0) == TBinput.TouchPhase.Ended)// 2=up
			{
				
				//_charIdはボックスに入っていたアイコンに表示されていたイラスト
				if(_listKey != -1)
				{
					
					// For a tap that never became a drag, _oldPos is still the touch-down point,
					// and neither case changes the deck.
					Ray ray = _camera.ScreenPointToRay(new Vector3(_oldPos.x,_oldPos.y,0));
					RaycastHit hit;
					

					switch(_state)
					{
					case MiniState.Face:
						if(_isDragView == true)//一定時間以上押している場合
						{
							// There is no break, so every slot the ray hits receives the dragged
							// character. Example: slot 1 holds 5 and icon 12 is dropped on it;
							// icon 5 becomes selectable again, icon 12 turns selected, slot 1
							// shows 12 and _nowDeck[1] becomes 12.
							for(int count=0; count < _miniCharaList.Count;count++)
							{
								if(_miniCharaList[count].Collider.Raycast(ray,out hit,TOUCH_RANGE))
								{
									int hitCharId = _miniCharaList[count].CharId;
									int copyCharId = _boxIconList[_listKey].CharId;
									
									//駒をかえる
									
									//boxの中身を消去（相互の関係があるため下記記載）
									if(_boxIconKeyDic.ContainsKey(hitCharId))//次選択したい対象の駒キャラがボックス内のIconに記載されていたら
									{
										
										int keyId = _boxIconKeyDic[hitCharId];
										_boxIconList[keyId].SetCharData(hitCharId,false,false);
									}
									
									_boxIconList[_listKey].SetCharData(copyCharId,true,false);//対象のボックス内に記載されたIconのボタンを押せないようにしてチームに登録していることを認識できるように
									
									_miniCharaList[count].SetCharData(copyCharId);
									_miniCharaList[count].PlayEffect();
									_nowDeck[count] = copyCharId;
								}
							}				
						}
						
						
						//ミニキャラ画像の中身を更新
						_boxIconList[_listKey].Reset();
						break;
					case MiniState.Base:
						bool dragWindowChange = false;
						if(_isDragView == true)//一定時間以上押している場合
						{
							// Swaps the dragged slot with the first slot hit. Dragging slot 0 (12)
							// onto empty slot 2 gives _nowDeck [0, x, 12]. Dropping a slot on
							// itself sets the same id twice, which just restores it.
							for(int count=0; count < _miniCharaList.Count;count++)
							{
								if(_miniCharaList[count].Collider.Raycast(ray,out hit,TOUCH_RANGE))
								{
									int hitCharId = _miniCharaList[count].CharId;
									int copyCharId = _miniCharaList[_listKey].CharId;
									
									//駒をかえる									
									
									_miniCharaList[count].SetCharData(copyCharId);
									_nowDeck[count] = copyCharId;
									
									_miniCharaList[_listKey].SetCharData(hitCharId);
									_nowDeck[_listKey] = hitCharId;
									dragWindowChange = true;
									break;
								}
								
							}

							//キャラを選択解除したいとき
							if(dragWindowChange == false)
							{
								if(_removeArea.Raycast(ray,out hit,TOUCH_RANGE))
								{

									int releaseCharId = _miniCharaList[_listKey].CharId;
									// The box icon is updated only when one exists. Deck
									// characters come from the owned list, so they have entries
									// whenever they fitted in the generated pages.
									if(_boxIconKeyDic.ContainsKey(releaseCharId))
									{
										int releaseIconKey = _boxIconKeyDic[releaseCharId];
										_boxIconList[releaseIconKey].SetCharData(releaseCharId,false,false);
									}
									// The slot is emptied, which also hides its mini and shows the
									// empty marker.
									_miniCharaList[_listKey].SetCharData(0);
									_nowDeck[_listKey] = 0;
									dragWindowChange = true;
								}
								
							}

							//エフェクト前の位置に戻す
							if(dragWindowChange == false)
							{
								int copyCharId = _miniCharaList[_listKey].CharId;
								// Without this call, a failed drop would leave the slot's mini
								// hidden, because View hid it.
								_miniCharaList[_listKey].SetCharData(copyCharId);
							}
							
							
						}
						break;
					}					

					// The name is recomputed after every drop attempt, since any branch above may
					// have changed _nowDeck.
					SetTeamName();

					
					
				}
				
				_oldPos = TBUnityUtility.Vector2Zero;
				_listKey = -1;
				_isHold = false;
				_isDragView = false;
				_dragMiniFace.Close();
				_dragMiniBase.Close();
				_scrollView.enabled = true;
				_state = MiniState.NONE;

				// The scroll view is re-enabled only when pages exist.
				if(_pageList.Count == 0)//ページがない場合
				{
					_scrollView.enabled = false;
				}else{
					_scrollView.enabled = true;//1ページない場合動いてしまうので（情報入ってくる前にクリックしてしまうと）
				}

			}
			
		}

		/// <summary>
		/// 指定したキャラクターIdを外す.
		/// 外したときは、フルベリーに変更しないと表示バグるので注意.
		/// </summary>
		public void ReleaseIconBox(int characterId)
		{
			//boxの中身を消去（相互の関係があるため下記記載）			
			for(int count=0; count< _boxIconList.Count; count++)
			{
				if( _boxIconList[count].CharId == characterId)//次選択したい対象の駒キャラがボックス内のIconに記載されていたら
				{
					_boxIconList[count].SetCharData(characterId,false,false);
					break;
				}
			}
		}


		/// <summary>
		/// CBTで登録したいキャラクターのみ登録する.
		/// 駒が1個も設定されていないと登録できない.
		/// </summary>
		private void SaveDeck()
		{
			// Saving needs at least one filled slot: [0,7,0] sends the request, while [0,0,0]
			// opens the cancel dialog.
			int emptyCount =0;
			for(int count=0; count< _nowDeck.Count; count++)
			{
				if(_nowDeck[count]==0){
					emptyCount++;
				}
			}

			if(emptyCount < _nowDeck.Count)
			{
				//デッキ更新リクエスト送る
				RequestParyOrganization();
			}else{
				
				TBsingleton<TaskWorker>.Instance.AddTask(DeckSaveCancelDialog());
			}
		}

		private void RequestParyOrganization(){

			// Slot positions are kept: an empty slot becomes DB id 0 and a filled one becomes that
			// character's DB id, for example [12,0,5] to [id(12),0,id(5)].
			List<ulong> dbIdList = new List<ulong>();
			for(int count=0; count < _nowDeck.Count; count++){
				if(_nowDeck[count]==0){
					dbIdList.Add(0);	//空き駒					
				}else{
					UserInfoManger.CHAR_DATA charData = TBsingleton<UserInfoManger>.Instance.GetCharData(_nowDeck[count]);
					dbIdList.Add(charData.id);
				}
			}

			// The connecting animation started here is stopped by Success or by Failed.
			TBsingleton<ConnectingAnime>.Instance.Play(true);
			//デッキ補成通信
			_apiPartyOrganization = new ApiPartyOrganization();
			int partyIndex = 1;	//CBTはパーティ1枠しか使わないので固定.
			_apiPartyOrganization.SetRequest(partyIndex,dbIdList);
			// The request runs as a TaskWorker task, and PartyOrganization receives the response.
			TBsingleton<TaskWorker>.Instance.AddTask(_apiPartyOrganization.Connecting<ApiPartyOrganization>(PartyOrganization));
		}



		private void PartyOrganization(ApiPartyOrganization res){

			ApiPartyOrganization.RESULT_CODE resCode = res.Result;
			// A non-success result only stops the animation; no dialog is shown, and the edited
			// _nowDeck stays on screen.
			if(resCode != ApiPartyOrganization.RESULT_CODE.SUCCESS){
				Failed();
				_apiPartyOrganization = null;
				return;
			}

			
			try{
				List<int> deckList = new List<int>();
				// The stored deck is rebuilt from the first party in the response, converted back
				// from DB ids to character ids, rather than copied from _nowDeck. Any exception
				// here, such as an empty party list, is treated as a failure.
				ulong[] dbCharId = res._response.respace.party_list[0].member;
				for(int count=0; count< dbCharId.Length; count++){
					int brivovioCharId = TBsingleton<UserInfoManger>.Instance.DBIdToCharacteId(dbCharId[count]);
					deckList.Add(brivovioCharId);
				}
				//デッキ情報を書き換える
				TBsingleton<UserInfoManger>.Instance.SetDeck(deckList);
				//ここUI戻す
				Success();
			}catch(Exception){
				Failed();
			}
			_apiPartyOrganization = null;
		}

		private void Success(){
			TBsingleton<ConnectingAnime>.Instance.Stop();
			
			// The completion dialog's OK button runs the close callback, so a successful save ends
			// with the window closing.
			TBsingleton<TaskWorker>.Instance.AddTask(DeckSaveDialog());
		}

		private void Failed(){
			TBsingleton<ConnectingAnime>.Instance.Stop();
		}

		/// <summary>
		/// ユニットが1個も設定されていないとき表示するウィンドウ.
		/// </summary>
		/// <returns>The save cancel dialog.</returns>
		private IEnumerator DeckSaveCancelDialog()
		{
			
			// CreateDialogOk returns false when it does not open the dialog; the loop tries again
			// each frame until it does.
			bool viewDialog = TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(string.Empty,OutGameMessage.getMsgData(236),OutGameMessage.getMsgData(318),null,true);
			while(viewDialog == false)
			{
				yield return TBUnityUtility.WaitForEndOfFrame;
				viewDialog = TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(string.Empty,OutGameMessage.getMsgData(236),OutGameMessage.getMsgData(318),null,true);
				
			}
			
		}
		
		
		/// <summary>
		/// 隊列を登録完了したときに表示するウィンドウ
		/// </summary>
		/// <returns>The save dialog.</returns>
		private IEnumerator DeckSaveDialog()
		{
			
			// Uses the same per-frame retry as DeckSaveCancelDialog, with _closeCallback as the OK
			// handler, so SetCloseCallback must have been called first.
			bool viewDialog = TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(string.Empty,OutGameMessage.getMsgData(1485),OutGameMessage.getMsgData(87),_closeCallback.Excute,true);
			while(viewDialog == false)
			{
				yield return TBUnityUtility.WaitForEndOfFrame;
				viewDialog = TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(string.Empty,OutGameMessage.getMsgData(1485),OutGameMessage.getMsgData(87),_closeCallback.Excute,true);
				
			}
			
		}

	}


}
