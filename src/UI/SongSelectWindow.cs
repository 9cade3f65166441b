/*
 * Lists songs the player may preview, each row with a play button that switches the BGM to that
 * song. CreateInventoryList clones a row template per listed song and attaches a
 * PlayButtonCallback holding the song label and the button's text label. Playback runs as a
 * TaskWorker coroutine. While _taskKey is nonzero, further play clicks are ignored, and every exit
 * of the coroutine sets it back to 0. _playBGMLabel records the playing label, with BGM_HOME_MENU
 * meaning no preview. Hiding clears the callbacks, plays out the backdrop, starts SoundRetrunBGM
 * and destroys the rows.
 */
using UnityEngine;

namespace UI
{
	public class SongSelectWindow : PanelBase
	{
		private const string BUTTON_CLOSE = "GameObject/close";
		private const string INVENTORY_BASE = "GameObject/InventoryList_02/Scroll View/Inventory_Base_01";
		private const string GRID = "GameObject/InventoryList_02/Scroll View/Grid";
		private const string TXT_CLOSE = "GameObject/close/text";
		private const string TXT_DESCRIPTION = "GameObject/Description/text";
		private const string TXT_PLAY_BUTTON = "button/text";
		private const string INVENTORY_SONG_NAME = "song_name";
		private const string INVENTORY_SETSUMEI = "setsumei";

		private const int BGM_HOME_MENU = 85;

		private GameObject _inventoryBase;
		private UIGrid _grid;
		private UIButton _closeButton;

		private System.Collections.Generic.List<PlayButtonCallback> _callBackList;

		private uint _taskKey;

		/// <summary>
		/// Compared against each row's label to decide whether a click stops the current preview or
		/// starts a new one.
		/// </summary>
		private int _playBGMLabel = BGM_HOME_MENU;

		public override void Create(GameObject go)
		{
			base.Create(go);

			_closeButton = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, BUTTON_CLOSE);
			_inventoryBase = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, INVENTORY_BASE);
			// The template is hidden; CreateInventoryList activates each clone.
			_inventoryBase.SetActive(false);
			_grid = brivovio.TBmonoBehaviour.SearchAssignPass<UIGrid>(_panel.transform, GRID);
			_callBackList = new System.Collections.Generic.List<PlayButtonCallback>();

			_playBGMLabel = BGM_HOME_MENU;

			OutGameMessage.setMsgData(_panel, TXT_CLOSE, 87);
			OutGameMessage.setMsgData(_panel, TXT_DESCRIPTION, 3705);
			OutGameMessage.setMsgData(_inventoryBase, TXT_PLAY_BUTTON, 30);
		}

		public override void Destroy()
		{
			DestroyGridChild();

			// リストクリア
			if (_callBackList != null)
			{
				_callBackList = null;
			}

			base.Destroy();
		}

		public override void Show(bool hide = false, int option = 0)
		{
			base.Show(hide, option);

			// The backdrop plays in one depth below this window's UIPanel so it sits behind the
			// window.
			if (hide == false)
			{
				UIPanel panel = _panel.GetComponent<UIPanel>();
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(panel.depth - 1);

				_playBGMLabel = BGM_HOME_MENU;
			}
			else
			{
				//削除するのでコールバック解除
				if (_callBackList != null)
				{
					for (int i = 0; i < _callBackList.Count; i++)
					{
						_callBackList[i] = null;
					}
					_callBackList.Clear();
				}

				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();

				// Restores the home BGM through a task. _taskKey is reset so the next show does
				// not treat a play as pending.
				brivovio.TBsingleton<TaskWorker>.Instance.AddTask(this.SoundRetrunBGM(), false);

				DestroyGridChild();

				_taskKey = 0;
			}
		}

		/// <summary>
		/// Each frame, retries RetrunBGM with a 0.1 s fade until it succeeds, then marks the home
		/// BGM as playing. If no preview is playing, it exits at once.
		/// </summary>
		private System.Collections.IEnumerator SoundRetrunBGM()
		{
			while (_playBGMLabel != BGM_HOME_MENU)
			{
				yield return TBUnityUtility.WaitForEndOfFrame;

				bool flg = TBsingletonMonoBehaviour<SoundManager>.Instance.RetrunBGM(0.1f);
				if (flg == true)
				{
					_playBGMLabel = BGM_HOME_MENU;
				}
			}
		}

		/// <summary>
		/// Each child is detached from the grid before it is destroyed, so the grid's list no
		/// longer includes it.
		/// </summary>
		private void DestroyGridChild()
		{
			System.Collections.Generic.List<Transform> children = _grid.GetChildList();
			for (int i = 0; i < children.Count; i++)
			{
				children[i].parent = null;
				_grid.RemoveChild(children[i]);
				GameObject.Destroy(children[i].gameObject);
			}
			children.Clear();
		}

		public void SetCallback(EventDelegate.Callback callback)
		{
			EventDelegate.Set(_closeButton.onClick, callback);
		}

		public void SetCloseBtnEnabled(bool active)
		{
			// Toggles only the UIButton component, not the button's GameObject.
			_closeButton.enabled = active;
		}

		/// <summary>
		/// Index 0 is skipped. A song is listed when its locked value is 0 or its index is in
		/// songLabelList. Rows are added to any already present, then the grid is laid out again.
		/// </summary>
		public void CreateInventoryList(System.Collections.Generic.List<int> songLabelList)
		{
			DBaccessor.SongList_accessor songListAccessor = brivovio.TBsingleton<TBDBManager>.Instance._songListAccessor;
			uint size = songListAccessor.GetSize();

			for (int i = 0; i < size; ++i)
			{
				if (i == 0)
				{
					continue;
				}

				//解放されているか
				int locked = songListAccessor.get_locked(i);
				if (locked == 0 || songLabelList.Contains(i) == true)
				{
					int label = brivovio.TBsingleton<TBDBManager>.Instance._songListAccessor.get_Song(i);

					GameObject obj = GameObject.Instantiate(_inventoryBase);
					obj.SetActive(true);
					obj.transform.SetParent(_grid.transform, false);

					UIButton button = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(obj.transform, "button");
					UILabel buttonText = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(button.transform, "text");

					PlayButtonCallback call = new PlayButtonCallback(this, label, buttonText);
					_callBackList.Add(call);
					EventDelegate.Set(button.onClick, call.Excute);

					//楽曲名
					OutGameMessage.setLabelMessage(obj, INVENTORY_SONG_NAME, brivovio.TBsingleton<TBDBManager>.Instance._songListAccessor.get_title(i));
					//説明文
					OutGameMessage.setLabelMessage(obj, INVENTORY_SETSUMEI, brivovio.TBsingleton<TBDBManager>.Instance._songListAccessor.get_description(i));
				}
			}

			_grid.Reposition();
		}

		/// <summary>
		/// Resets every row's button text to message 30, the same text the template uses, before
		/// the newly playing row is relabelled.
		/// </summary>
		private void SetPlayButtonMsg()
		{
			if (ready == false)
			{
				return;
			}

			for (int i = 0; i < _callBackList.Count; i++)
			{
				_callBackList[i].SetButtonMsg();
			}
		}

		#region コールバック
		private class PlayButtonCallback : ISimpleCallback
		{
			private SongSelectWindow _window = null;
			private UILabel _label = null;
			private int _soundLabel = 0;
			
			private float _playTime = 0;
			
			// 再生できるインターバル
			const float _playInterval = 0.5f;

			public PlayButtonCallback(SongSelectWindow window, int soundLabel, UILabel label)
			{
				_window = window;
				_label = label;
				_soundLabel = soundLabel;
				_playTime = 0f;
			}

			//###### ISimpleCallback ######

			public void Excute()
			{
				// Ignores clicks within 0.5 s of this button's last accepted click, while another
				// play task runs, or while the window is not ready. Example: accepted at 10.0, a
				// click at 10.3 fails because 10.0 + 0.5 > 10.3.
				float checkTime = Time.realtimeSinceStartup;
				if (_playTime + _playInterval > checkTime)
				{
					return;
				}

				if (_window._taskKey != 0)
				{
					return;
				}

				if (_window.ready == false)
				{
					return;
				}

				_window._taskKey = brivovio.TBsingleton<TaskWorker>.Instance.AddTask(PlayBGM(), false);

				_playTime = Time.realtimeSinceStartup;
			}

			/// <summary>
			/// Clicking the row that is already playing returns to the home BGM with a 0.2 s fade
			/// and resets its text. Otherwise any other preview is cut with no fade, and the task
			/// waits while IsPlayBGM reports true for both 0 and 1. It then retries OverBGM each
			/// frame until it succeeds, records the label and marks this row with message 29. Any
			/// wait aborts if the window stops being ready.
			/// </summary>
			private System.Collections.IEnumerator PlayBGM()
			{
				//フェードタイム
				float fadeTime = 0.2f;

				bool flg = false;

				//停止処理
				if (_soundLabel == _window._playBGMLabel)
				{
					flg = TBsingletonMonoBehaviour<SoundManager>.Instance.RetrunBGM(fadeTime);
					if (flg == false)
					{
						_window._taskKey = 0;
						yield break;
					}

					_window._playBGMLabel = BGM_HOME_MENU;

					SetButtonMsg();
				}
				//再生処理
				else
				{
					if (_window._playBGMLabel != BGM_HOME_MENU)
					{
						fadeTime = 0.0f;

						flg = TBsingletonMonoBehaviour<SoundManager>.Instance.RetrunBGM(fadeTime);
						if (flg == false)
						{
							_window._taskKey = 0;
							yield break;
						}

						_window._playBGMLabel = BGM_HOME_MENU;
					}

					//再生が二つ行われていないか
					while (TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlayBGM(0) && TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlayBGM(1))
					{
						yield return TBUnityUtility.WaitForEndOfFrame;
					}

					if (_window.ready == false)
					{
						_window._taskKey = 0;
						yield break;
					}

					flg = TBsingletonMonoBehaviour<SoundManager>.Instance.OverBGM(_soundLabel, fadeTime);
					while (flg == false)
					{
						yield return TBUnityUtility.WaitForEndOfFrame;

						if (_window.ready == false)
						{
							_window._taskKey = 0;
							yield break;
						}

						flg = TBsingletonMonoBehaviour<SoundManager>.Instance.OverBGM(_soundLabel, fadeTime);
					}

					_window._playBGMLabel = _soundLabel;

					_window.SetPlayButtonMsg();

					if (_label != null)
					{
						_label.text = OutGameMessage.getMsgData(29);
					}
				}

				_window._taskKey = 0;
			}

			public void SetButtonMsg()
			{
				_label.text = OutGameMessage.getMsgData(30);
			}
		}
		#endregion
	}
}
