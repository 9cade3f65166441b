/*
 * Builds and manages a scrollable list of beginner missions inside a panel prefab. Create finds
 * the close button, scroll view, grid and a hidden row template, then CreateMissionList sorts the
 * supplied missions and clones one row per mission, filling text, reward icon, reward digits,
 * progress gauge and clear mark from the mission parameter tables. Each row gets its own callback
 * object that carries its list index, so a click reaches the single listener set through
 * SetMissionButtonCallback. Create must run before the other members, since they rely on the
 * references it stores.
 */
using System;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using brivovio;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Beginner mission window.
	/// </summary>
	public class BeginnerMissionWindow : PanelBase
	{  
		/// <summary>
		/// The max digit.
		/// </summary>
		const int MAX_DIGIT = 5;
		
		/// <summary>
		/// The button close.
		/// </summary>
		private UIButton _buttonClose = null;

		/// <summary>
		/// The mission base.
		/// </summary>
		private GameObject _missionBase = null;

		/// <summary>
		/// The scroll view.
		/// </summary>
		private UIScrollView _scrollView = null;

		/// <summary>
		/// The grid.
		/// </summary>
		private UIGrid _grid = null;

		/// <summary>
		/// The callback list.
		/// </summary>
		private List<ISimpleCallback> _callbackList = null;

		/// <summary>
		/// The mission list.
		/// </summary>
		public List<NwoBeginnerData> _missionList = new List<NwoBeginnerData>();

		/// <summary>
		/// Mission button click event.
		/// </summary>
		private MissionButtonClickEvent _onMissionClick = new MissionButtonClickEvent();
		
		/// <summary>
		/// Create the specified go.
		/// </summary>
		/// <param name="go">Go.</param>
		public override void Create(GameObject go)
		{
			base.Create(go);
			
			_buttonClose = TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, "animation/close");
			_scrollView = TBmonoBehaviour.SearchAssignPass<UIScrollView>(_panel.transform, "animation/Mission_List/Scroll View");
			_grid = TBmonoBehaviour.SearchAssignPass<UIGrid>(_scrollView.transform, "Grid_mission");
			_missionBase = TBmonoBehaviour.SearchAssignPass(_scrollView.transform, "mission_listbtn");
			// The template stays inactive so only its clones appear in the grid; each clone is
			// activated after being instantiated.
			_missionBase.SetActive(false);
			
			_callbackList = new List<ISimpleCallback>();

            OutGameMessage.setLabelMessage(_panel, "animation/Description/text", (ushort)MessageType.CrewsMissionGet01);
            OutGameMessage.setLabelMessage(_panel, "animation/close/Txt_btn_close", (ushort)MessageType.ResultButtonClose);
            OutGameMessage.setLabelMessage(_missionBase, "reward/Txt_reward", (ushort)MessageType.CrewsMissionGet02);
        }

		/// <summary>
		/// Shows the missionWindo.
		/// </summary>
		/// <returns>The missionWindo.</returns>
		/// <param name="hide">If set to <c>true</c> hide.</param>
		/// <param name="option">Option.</param>
		public override void Show(bool hide = false, int option = 0)
		{
			base.Show(hide,option);
			if(!hide)
			{
				UIPanel panel = _panel.GetComponent<UIPanel>();
				// The half-black backdrop is placed one depth below this panel so it draws behind
				// the window.
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(panel.depth - 1);
			}
			else
			{
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
			}
		}


		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public override void Destroy()
		{
			// Rows are removed before the callback list is dropped and before the base teardown
			// runs.
			DestroyGridChild();
			if(_callbackList != null)
			{
				for(int i = 0 ; i < _callbackList.Count ; i++)
				{
					_callbackList[i] = null;
				}
				_callbackList = null;
			}
			
			base.Destroy();
		}

		/// <summary>
		/// Destroies the grid child.
		/// </summary>
		private void DestroyGridChild()
		{
			List<Transform> childList = _grid.GetChildList();
			for(int i = 0 ; i < childList.Count ; i++)
			{
				// Unity destroys objects only at the end of the frame, so detaching and removing
				// each row first keeps a later Reposition from still counting it.
				childList[i].parent = null;
				_grid.RemoveChild(childList[i]);
				GameObject.Destroy(childList[i].gameObject);
			}
			childList.Clear();
		}

		/// <summary>
		/// Creates the mission list.
		/// </summary>
		/// <param name="dataList">Data list.</param>
		public void CreateMissionList(List<NwoBeginnerData> dataList)
		{
            // Missions with state 1 are inserted at the front in their incoming order, and the
            // rest are appended after them. For states [0,1,0,1] on missions a,b,c,d the list
            // becomes b,d,a,c.
            _missionList.Clear();
			int insertIndex = 0;
			for (int i = 0; i < dataList.Count; i++)
			{
				if (dataList[i].state == 1)
				{
                    _missionList.Insert(insertIndex, dataList[i]);
					insertIndex++;
				}
				else
				{
                    _missionList.Add(dataList[i]);
				}
			}
			
			// Rows from any earlier call are cleared before new ones are built.
			DestroyGridChild();
			
			// The loop runs over dataList.Count but reads _missionList, which holds the same
			// number of entries because every mission is either inserted or appended.
			for (int i = 0; i < dataList.Count; i++)
			{
				GameObject missionBase = (GameObject)GameObject.Instantiate(_missionBase);
				missionBase.SetActive(true);
				missionBase.transform.SetParent(_grid.transform, false);

                int targetValue = TBsingleton<TBDBManager>.Instance._beginnerMissionParamAccessor.get_targetValue(_missionList[i].mission_id);
                int messageID = TBsingleton<TBDBManager>.Instance._beginnerMissionParamAccessor.get_message(_missionList[i].mission_id);
                string messageText = OutGameMessage.getMsgData(messageID, targetValue);
				UILabel messageLabel = TBmonoBehaviour.SearchAssignPass<UILabel>(missionBase.transform, "Txt_mission");
                OutGameMessage.setLabelMessage(missionBase, "Txt_mission", messageText);

				string spriteName = string.Empty;
                int category = TBsingleton<TBDBManager>.Instance._beginnerMissionParamAccessor.get_rewardCategory(_missionList[i].mission_id);
				if(category == (int)MissionRewardType.Sickle)
				{
					spriteName = "icn_item_015";
				}
				else
				{
                    int rewardItemID = TBsingleton<TBDBManager>.Instance._beginnerMissionParamAccessor.get_rewardItem(_missionList[i].mission_id);
                    spriteName = TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_spriteName(rewardItemID);
				}
				UISprite icon = TBmonoBehaviour.SearchAssignPass<UISprite>(missionBase.transform, "icn_item");
				icon.spriteName = spriteName;

				UIGrid numGrid = TBmonoBehaviour.SearchAssignPass<UIGrid>(missionBase.transform, "Grid_num");
                string rewardValue = TBsingleton<TBDBManager>.Instance._beginnerMissionParamAccessor.get_rewardNum(_missionList[i].mission_id).ToString();
				string numName = "1";
				// Digit slots are named num_1, num_10, num_100 and so on, filled from the
				// rightmost digit; the slot after the last digit shows a cross and the rest are
				// destroyed. For a reward of 250, num_1 gets 0, num_10 gets 5, num_100 gets 2,
				// num_1000 shows the cross and num_10000 is removed.
				for (int j = 0; j < MAX_DIGIT; j++)
				{
					UISprite num = TBmonoBehaviour.SearchAssignPass<UISprite>(numGrid.transform, "num_" + numName);
					if (j < rewardValue.Length)
					{
						num.gameObject.SetActive(true);
						num.spriteName = "font_sp_num_0" + rewardValue.Substring(rewardValue.Length - 1 - j, 1);
					}
					else if(j == rewardValue.Length)
					{
						num.gameObject.SetActive(true);
						num.spriteName = "font_sp_num_cross";
					}
					else
					{
						num.gameObject.transform.parent = null;
						GameObject.Destroy(num.gameObject);
					}

					numName += "0";
				}
				numGrid.Reposition();

                // Progress is the current value over the target, so a value of 3 with a target of
                // 10 gives a fill of 0.3 and the label "3/10".
                float rate = (float)_missionList[i].value / targetValue;
				UILabel gaugelabel = TBmonoBehaviour.SearchAssignPass<UILabel>(missionBase.transform, "gauge_base/Txt_progress");
                gaugelabel.text = _missionList[i].value.ToString() + "/" + targetValue.ToString();
				UISprite gauge = TBmonoBehaviour.SearchAssignPass<UISprite>(missionBase.transform, "gauge_base/gauge_bar");
				gauge.fillAmount = rate;

				GameObject complete = TBmonoBehaviour.SearchAssignPass(missionBase.transform, "clear");
                if (_missionList[i].state == 1)
                {
                    complete.SetActive(true);
                }
                else
                {
                    complete.SetActive(false);
                }

				UIEventTrigger trigger = missionBase.AddComponent<UIEventTrigger>();
				// The index stored is the row's position in the sorted _missionList, not in the
				// caller's dataList.
				ISimpleCallback callback = new MissionButtonCallback(this, i);
				_callbackList.Add(callback);
				EventDelegate.Set(trigger.onClick, callback.Excute);
			}
		
			// The scroll view and grid are reset only after every row has been added, so the
			// layout covers the full list.
			_scrollView.ResetPosition();
			_grid.Reposition();
		}

		/// <summary>
		/// Sets the callback.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void SetCallback(EventDelegate.Callback callback)
		{
			EventDelegate.Set(_buttonClose.onClick, callback);
		}

		/// <summary>
		/// Sets the mission button callback.
		/// </summary>
		/// <param name="buttonClick">Button click.</param>
		public void SetMissionButtonCallback(UnityEngine.Events.UnityAction<int> buttonClick)
		{
			// Earlier listeners are removed so that exactly one handler receives mission clicks.
			_onMissionClick.RemoveAllListeners();
			_onMissionClick.AddListener(buttonClick);
		}

		/// <summary>
		/// Raises the mission button event.
		/// </summary>
		/// <param name="index">Index.</param>
		private void OnMissionButton(int index)
		{
			_onMissionClick.Invoke(index);
		}

		/// <summary>
		/// Mission button click event.
		/// </summary>
		[Serializable]
		private class MissionButtonClickEvent : UnityEngine.Events.UnityEvent<int>
		{}

		/// <summary>
		/// Mission button callback.
		/// </summary>
		private class MissionButtonCallback : ISimpleCallback 
		{
			/// <summary>
			/// The _beginner mission window.
			/// </summary>
			private BeginnerMissionWindow _beginnerMissionWindow;

			/// <summary>
			/// The select number.
			/// </summary>
			private int selectNum;

			/// <summary>
			/// Callback.
			/// </summary>
			/// <param name="target">Target.</param>
			/// <param name="num">Number.</param>
			public MissionButtonCallback(BeginnerMissionWindow target, int num)
			{
				_beginnerMissionWindow = target;
				selectNum = num;
			}

			/// <summary>
			/// Excute this instance.
			/// </summary>
			public void Excute()
			{
				// Forwards the row index bound when the row was built, raising the window's
				// mission click event.
				_beginnerMissionWindow.OnMissionButton(selectNum);
			}
		}
	}
}   
