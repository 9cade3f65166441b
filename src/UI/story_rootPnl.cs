/*
 * Holds the three story category buttons (main, chara, event), each with a new mark, and lets the
 * caller attach click handlers. Create finds the buttons and marks by path and stores them in
 * fixed slots 0, 1 and 2. Each Set*Click method keeps the delegate returned by EventDelegate.Set
 * in _evs so Destroy can remove it. panelOpen stores the StoryFlow and hides all marks, and
 * panelStart then shows a mark for each category the StoryFlow reports unread, so panelOpen must
 * come first.
 */
using System.Collections.Generic;


using brivovio;

namespace UI
{
	/// <summary>
	/// ストーリールートパネル.
	/// </summary>
	public class story_rootPnl : PanelBase {
		private global::OutGame.Story.StoryFlow		_storyFlow;
		/// <summary>
		/// Slot 0 is main, 1 is chara and 2 is event; _newMarks and _evs use the same indices.
		/// </summary>
		private UIButton[]							_buttons = new UIButton[3];
		private UnityEngine.GameObject[]							_newMarks = new UnityEngine.GameObject[3];

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public story_rootPnl() : base() {}


		/// <summary>
		/// パネル作成.
		/// </summary>
		/// <param name="go"></param>
		public override void Create( UnityEngine.GameObject go ) {
			base.Create( go );

			UnityEngine.GameObject button;
			UnityEngine.GameObject tmpGo = TBmonoBehaviour.SearchAssignPass( _panel.transform, "Story" );
			UnityEngine.GameObject tmpGo2 = TBmonoBehaviour.SearchAssignPass( tmpGo.transform, "Grid" );

			button = TBmonoBehaviour.SearchAssignPass( tmpGo2.transform, "main" );
			_buttons[0] = button.GetComponent<UIButton>();
			_newMarks[0] = TBmonoBehaviour.SearchAssignPass( button.transform, "new" );

			button = TBmonoBehaviour.SearchAssignPass( tmpGo2.transform, "chara" );
			_buttons[1] = button.GetComponent<UIButton>();
			_newMarks[1] = TBmonoBehaviour.SearchAssignPass( button.transform, "new" );

			button = TBmonoBehaviour.SearchAssignPass( tmpGo2.transform, "event" );
			_buttons[2] = button.GetComponent<UIButton>();
			_newMarks[2] = TBmonoBehaviour.SearchAssignPass( button.transform, "new" );
		}

		/// <summary>
		/// パネル解放.
		/// </summary>
		public override void Destroy() {
			// Removes only the handlers that were set through Set*Click, then clears every slot.
			for ( int i = 0; i < 3; i++ ) {
				if ( _evs[i] != null ) {
					EventDelegate.Remove( _buttons[i].onClick, _evs[i] );
				}
				_evs[i] = null;
				_newMarks[i] = null;
				_buttons[i] = null;
			}
			base.Destroy();
		}

		/// <summary>
		/// パネル表示.
		/// </summary>
		/// <param name="storyFlow"></param>
		public void panelOpen( global::OutGame.Story.StoryFlow storyFlow ) {
			_storyFlow = storyFlow;

			// All marks start hidden; panelStart decides which ones to show.
			_newMarks[0].SetActive( false );
			_newMarks[1].SetActive( false );
			_newMarks[2].SetActive( false );
		}

		/// <summary>
		/// パネル表示開始.
		/// </summary>
		public void panelStart() {
			if ( _storyFlow.getUnread( global::OutGame.Story.StoryFlow.PanelID.main ) ) {
				_newMarks[0].SetActive( true );
			}
			// The chara mark shows if any of kizuna, sub or unlock is unread.
			if ( _storyFlow.getUnread( global::OutGame.Story.StoryFlow.PanelID.kizuna )
			  || _storyFlow.getUnread( global::OutGame.Story.StoryFlow.PanelID.sub )
			  || _storyFlow.getUnread( global::OutGame.Story.StoryFlow.PanelID.unlock ) ) {
				_newMarks[1].SetActive( true );
			}
			if ( _storyFlow.getUnread( global::OutGame.Story.StoryFlow.PanelID.evt ) ) {
				_newMarks[2].SetActive( true );
			}
		}

		/// <summary>
		/// Delegate returned by EventDelegate.Set for each slot, kept for removal in Destroy. A
		/// slot stays null until its Set*Click call.
		/// </summary>
		private EventDelegate[]		_evs = new EventDelegate[3];
		/// <summary>
		/// メインストーリーコールバック.
		/// </summary>
		/// <param name="click"></param>
		public void SetMainClick( EventDelegate.Callback click ) {
			// Set replaces any earlier onClick handler on the button. Create must have filled
			// _buttons first.
			_evs[0] = EventDelegate.Set( _buttons[0].onClick, click );
		}

		/// <summary>
		/// キャラストーリーコールバック.
		/// </summary>
		/// <param name="click"></param>
		public void SetCharClick( EventDelegate.Callback click ) {
			_evs[1] = EventDelegate.Set( _buttons[1].onClick, click );
		}

		/// <summary>
		/// イベントストーリーコールバック.
		/// </summary>
		/// <param name="click"></param>
		public void SetEventClick( EventDelegate.Callback click ) {
			_evs[2] = EventDelegate.Set( _buttons[2].onClick, click );
		}
	}


}
