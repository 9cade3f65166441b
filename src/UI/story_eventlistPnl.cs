/*
 * Shows a fixed list of event entries over a half-black backdrop and closes it again. Create
 * clones numOfTitle rows from a template under the grid and wires each row's button and the close
 * button. panelOpen raises the backdrop one depth below this panel. Selecting a row and pressing
 * close both play a sound, fade the backdrop out and call Show(true, 0); they differ only in the
 * sound.
 */
using UnityEngine;
using System.Collections.Generic;

using brivovio;

namespace UI
{
	/// <summary>
	/// ストーリーイベント一覧パネル.
	/// </summary>
	public class story_eventlistPnl : PanelBase {
		/// <summary>
		/// Number of rows Create clones; with 1 the list has a single entry.
		/// </summary>
		public const int	numOfTitle = 1;
		
		private GameObject _screllGridBase;
		private List<GameObject> _screllGridObj;

		private GameObject _scrollGrid;

		private UIButton _closeBtn;


		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public story_eventlistPnl() : base() {
		}


		/// <summary>
		/// パネル作成.
		/// </summary>
		/// <param name="go">パネル作成.</param>
		public override void Create( GameObject go ) {
			base.Create( go );

			_screllGridObj = new List<GameObject>();
			
			_screllGridBase = TBmonoBehaviour.SearchAssignPass( _panel.transform, "animation/event_list/Scroll View/event_Base_01" );
			
			_scrollGrid = TBmonoBehaviour.SearchAssignPass( _panel.transform, "animation/event_list/Scroll View/Grid" );

			OutGameMessage.setMsgData( _panel, "animation/Description/Txt_Description", 210 );

			for ( int i = 0; i < numOfTitle; i++ ) {
				GameObject	title = GameObject.Instantiate( _screllGridBase );

				title.transform.SetParent( _scrollGrid.transform, false );
				title.SetActive( true );
				_screllGridObj.Add( title );

				// A row whose "button" child has no UIButton stays visible but does nothing when
				// clicked.
				UIButton		button = TBmonoBehaviour.SearchAssignPass<UIButton>(title.transform, "button" );
				if ( null != button ) {
					EventDelegate.Set( button.onClick, eventSelButtonCallback );
				}
			}


			_closeBtn = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "animation/close" );
			EventDelegate.Set( _closeBtn.onClick, closeButtonCallback );
		}

		/// <summary>
		/// パネル表示.
		/// </summary>
		public void panelOpen() {
			UIPanel panel = _panel.GetComponent<UIPanel>();
			// depth - 1 places the backdrop directly behind this panel's UIPanel.
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime( panel.depth - 1 );
		}

		/// <summary>
		/// パネル解放.
		/// </summary>
		public override void Destroy() {
			resetStoryObj();

			base.Destroy();
		}

		/// <summary>
		/// Destroys and unparents each row at once, because Unity's Destroy is deferred to the end
		/// of the frame, then empties the list. If the list is null it is created instead.
		/// </summary>
		private void resetStoryObj() {
			if ( _screllGridObj != null ) {
				for ( int i = 0; i < _screllGridObj.Count; i++ ) {
					if ( null != _screllGridObj[i] ) {
						GameObject.Destroy( _screllGridObj[i] );
						_screllGridObj[i].transform.parent = null;
						_screllGridObj[i] = null;
					}
				}
				_screllGridObj.Clear();
			} else {
				_screllGridObj = new List<GameObject>();
			}
		}


		private void eventSelButtonCallback() {
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( SoundManager.SoundEffects.Decide );
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();

			// Follows the same path as closeButtonCallback except for the Decide sound.
			Show( true, 0 );
		}

		private void closeButtonCallback() {
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE( SoundManager.SoundEffects.Cancel );
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();

			Show( true, 0 );
		}
	}


}
