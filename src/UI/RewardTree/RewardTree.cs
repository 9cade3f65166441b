/*
 * Runs the reward-tree screens as a two-level state machine. The outer states, indexed by the
 * State enum, step from idle to building the tree list, handling the list, loading and opening one
 * tree, handling that tree, and exiting, which either rebuilds the list or hands control back to
 * the owning flow. Each state reports an int type, and the public entry methods check it first so
 * calls made in the wrong state do nothing. The tree-handling state runs its own inner sequence
 * each frame: release dialog, network request, open animation, optional voice and story dialogs,
 * then a reward dialog. The outer object holds the shared data: the chosen character, the chosen
 * tree id, the exit destination and the resource list that is loaded on entering a tree and
 * unloaded on leaving it.
 */
using System;
using static Flow.FlowIDs;
using Caltenex.WebNetwork;

namespace UI.RewardTree
{
	public class RewardTree
	{
		/// <summary>
		/// The slots must follow the State enum order because ChangeState indexes _states by the
		/// enum value. Starting in None gives a current state of type 0, which is the only state
		/// StartSelectTreeView accepts.
		/// </summary>
		public RewardTree(global::OutGame.RewardTree.MainFlow owner)
		{
			m_ownerFlow = owner;
			_stateMachine = new brivovio.TBstateMachine<global::UI.RewardTree.RewardTree>(this);
			_states[0] = new global::UI.RewardTree.RewardTree.NoneState();
			_states[1] = new global::UI.RewardTree.RewardTree.InitSelectTreeState();
			_states[2] = new global::UI.RewardTree.RewardTree.UpdateSelectTreeState();
			_states[3] = new global::UI.RewardTree.RewardTree.InitTreeState();
			_states[4] = new global::UI.RewardTree.RewardTree.UpdateTreeState();
			_states[5] = new global::UI.RewardTree.RewardTree.ExitTreeState();
			_stateMachine = new brivovio.TBstateMachine<global::UI.RewardTree.RewardTree>(this);
			ChangeState(RewardTree.State.None);
		}

		/// <summary>
		/// Set only by StartSelectTreeView; it chooses the list's title buttons, the tree contents
		/// and the mini atlas that is loaded and unloaded.
		/// </summary>
		protected int TargetCharaCter
		{
			get
			{
				return _targetCharacterId;
			}
		}

		/// <summary>
		/// Written by the list's title-button callback just before it switches to InitTree, which
		/// reads it when building the tree.
		/// </summary>
		protected uint TargetTreeId
		{
			get
			{
				return _targetTreeInfoId;
			}
			set
			{
				_targetTreeInfoId = value;
			}
		}

		/// <summary>
		/// Must be called every frame; every state advances only by polling in its Execute, so
		/// nothing moves without it.
		/// </summary>
		public void OnUpdate(float deltaTime)
		{
			_stateMachine.Update(deltaTime);
		}

		/// <summary>
		/// The enum value is used directly as the array index, so State.Max, which equals the array
		/// length of 6, would throw an index-out-of-range exception.
		/// </summary>
		private void ChangeState(RewardTree.State state)
		{
			_stateMachine.ChangeState(_states[(int)state]);
		}

		/// <summary>
		/// Returns the current state's type number, 0 to 5, which matches the State enum order.
		/// </summary>
		public int GetCurrentState()
		{
			return _stateMachine.CurrentState.GetStateType();
		}

		/// <summary>
		/// Returns the field's own array, so a caller that changed it would alter what both
		/// InitTreeState loads and ExitTreeState unloads.
		/// </summary>
		protected int[] GetResources()
		{
			return _loadResources;
		}

		/// <summary>
		/// Ignored unless idle; for example, a call made while a tree is open (type 4) returns
		/// without storing charaId.
		/// </summary>
		public void StartSelectTreeView(int charaId)
		{
			if (_stateMachine.CurrentState.GetStateType() != 0)
			{
				return;
			}
			_targetCharacterId = charaId;
			ChangeState(RewardTree.State.InitSelectTree);
		}

		/// <summary>
		/// Only the list state (type 2) may leave this way. An Invalid previous flow falls back to
		/// MainMenu and Story is replaced by StoryBoy; when the destination is MainMenu, the status
		/// window is also flagged to open in the next flow.
		/// </summary>
		public void ReturnStatusWindow()
		{
			if (_stateMachine.CurrentState.GetStateType() != 2)
			{
				return;
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
			FlowID flowID = brivovio.TBsingleton<brivovio.TBflowManager>.Instance.GetPrevFrowID();
			if (flowID == FlowID.Invalid)
			{
				flowID = FlowID.MainMenu;
			}
			if (flowID == FlowID.Story)
			{
				flowID = FlowID.StoryBoy;
			}
			m_ownerFlow.BackFromWindow(flowID);
			if (flowID == FlowID.MainMenu)
			{
				brivovio.TBsingleton<brivovio.TBflowManager>.Instance.nextFlowNeedOpenWindows = OutGameManager.PanelID.StatusWindow;
			}
			ChangeState(RewardTree.State.None);
		}

		/// <summary>
		/// Only valid while a tree is open (type 4). The default Invalid destination makes
		/// ExitTreeState go back to the tree list instead of leaving the screen.
		/// </summary>
		public void ExitTreeMain(FlowID to = FlowID.Invalid)
		{
			if (_stateMachine.CurrentState.GetStateType() != 4)
			{
				return;
			}
			_to = to;
			ChangeState(RewardTree.State.ExitTree);
		}

		/// <summary>
		/// Undoes InitTreeState's loads in Enter by unloading the six resources and the character's
		/// mini atlas. Execute then routes on the stored destination: it goes to the owning flow
		/// and idles, or with none set it rebuilds the tree list.
		/// </summary>
		public class ExitTreeState : brivovio.TBstate<global::UI.RewardTree.RewardTree>
		{
			public ExitTreeState()
			{
			}

			public override void Enter(global::UI.RewardTree.RewardTree entity)
			{
				int[] resources = entity.GetResources();
				int i = 0;
				while (i < resources.Length)
				{
					brivovio.TBsingleton<AssetBundleFileManager>.Instance.Unload(resources[i]);
					i++;
				}
				// The atlas id is looked up again from the target character rather than taken from
				// InitTreeState, so the character must not change while a tree is open.
				int charaTreeMiniAtlas = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_miniAtlas(entity.TargetCharaCter);
				brivovio.TBsingleton<AssetBundleFileManager>.Instance.Unload(charaTreeMiniAtlas);
			}

			public override void Execute(global::UI.RewardTree.RewardTree entity, float delta_frame)
			{
				if (entity._to != FlowID.Invalid)
				{
					entity.m_ownerFlow.BackFromWindow(entity._to);
					entity.ChangeState(RewardTree.State.None);
					return;
				}
				entity.ChangeState(RewardTree.State.InitSelectTree);
			}

			public override void Exit(global::UI.RewardTree.RewardTree entity)
			{
			}

			public override int GetStateType()
			{
				return 5;
			}
		}

		/// <summary>
		/// Builds the tree-list panel over several frames, waiting on the panel at each step before
		/// moving to the next.
		/// </summary>
		public class InitSelectTreeState : brivovio.TBstate<global::UI.RewardTree.RewardTree>
		{
			public InitSelectTreeState()
			{
			}

			/// <summary>
			/// The old title buttons are cleared first, and Execute's INIT step waits until that
			/// clearing has finished before creating new ones.
			/// </summary>
			public override void Enter(global::UI.RewardTree.RewardTree entity)
			{
				m_panel = brivovio.TBsingleton<OutGameManager>.Instance.GetPanelInstance<UIRewardTreeSelectPanel>(OutGameManager.PanelID.RewardTreeList);
				m_panel.ClearPrevTitleButton();
				_stateInite = RewardTree.InitSelectTreeState.InitSelectTreeInnerState.INIT;
			}

			/// <summary>
			/// INIT waits for the cleared buttons, then activates the panel and creates buttons for
			/// the target character. CREATE waits until the elements are active in the hierarchy,
			/// then repositions the scroll and opens the window. FADEIN waits for Opend and moves
			/// the outer machine to UpdateSelectTree. NONE and INITIALIZED do nothing.
			/// </summary>
			public override void Execute(global::UI.RewardTree.RewardTree entity, float delta_frame)
			{
				switch (_stateInite)
				{
				case RewardTree.InitSelectTreeState.InitSelectTreeInnerState.INIT:
				{
					bool flag = m_panel.IsClearedTitleButton();
					if (flag)
					{
						this._stateInite = RewardTree.InitSelectTreeState.InitSelectTreeInnerState.CREATE;
						m_panel.PanelActive();
						m_panel.InitializeTitleButton(entity.TargetCharaCter);
					}
					break;
				}
				case RewardTree.InitSelectTreeState.InitSelectTreeInnerState.CREATE:
				{
					bool flag2 = m_panel.CheckElementHierarchyActive();
					if (flag2)
					{
						this._stateInite = RewardTree.InitSelectTreeState.InitSelectTreeInnerState.FADEIN;
						m_panel.ScrollReposition();
						m_panel.OpenWindow();
					}
					break;
				}
				case RewardTree.InitSelectTreeState.InitSelectTreeInnerState.FADEIN:
				{
					bool opend = m_panel.Opend;
					if (opend)
					{
						this._stateInite = RewardTree.InitSelectTreeState.InitSelectTreeInnerState.INITIALIZED;
						entity.ChangeState(RewardTree.State.UpdateSelectTree);
					}
					break;
				}
				}
			}

			/// <summary>
			/// Only the cached reference is dropped; Enter fetches the panel again on each visit.
			/// </summary>
			public override void Exit(global::UI.RewardTree.RewardTree entity)
			{
				m_panel = null;
			}

			public override int GetStateType()
			{
				return 1;
			}

			private UIRewardTreeSelectPanel m_panel;

			private RewardTree.InitSelectTreeState.InitSelectTreeInnerState _stateInite;

			private enum InitSelectTreeInnerState
			{
				NONE,
				INIT,
				CREATE,
				FADEIN,
				INITIALIZED
			}
		}

		/// <summary>
		/// Requests the tree's asset bundles in Enter and builds the tree only after every one
		/// reports loaded. It then waits two more frames before opening the tree and handing over
		/// to UpdateTree.
		/// </summary>
		public class InitTreeState : brivovio.TBstate<global::UI.RewardTree.RewardTree>
		{
			public InitTreeState()
			{
			}

			public override void Enter(global::UI.RewardTree.RewardTree entity)
			{
				m_panel = brivovio.TBsingleton<OutGameManager>.Instance.GetPanelInstance<UIRewardTreeMainPanel>(OutGameManager.PanelID.RewardTree);
				int[] resources = entity.GetResources();
				int i = 0;
				while (i < resources.Length)
				{
					brivovio.TBsingleton<AssetBundleFileManager>.Instance.Load(resources[i]);
					i++;
				}
				int charaTreeMiniAtlas = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_miniAtlas(entity.TargetCharaCter);
				brivovio.TBsingleton<AssetBundleFileManager>.Instance.Load(charaTreeMiniAtlas);
				// Kept so that the LOAD step polls the same atlas id that Enter requested.
				_miniCharaAtlasABFileId = charaTreeMiniAtlas;
				inistate = RewardTree.InitTreeState.iniState.LOAD;
			}

			public override void Execute(global::UI.RewardTree.RewardTree entity, float delta_frame)
			{
				switch (inistate)
				{
				case RewardTree.InitTreeState.iniState.LOAD:
				{
					// The flag starts true and is cleared by the first resource still loading; the
					// loop stops early, but the atlas is still checked afterwards. The out value
					// is not used.
					bool flag = true;
					int i;
					int[] resources = entity.GetResources();
					int j = 0;
					while (j < resources.Length)
					{
						bool flag2 = brivovio.TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2(resources[j], out i);
						bool flag3 = !flag2;
						if (flag3)
						{
							flag = false;
							break;
						}
						j++;
					}
					bool flag4 = !brivovio.TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2(_miniCharaAtlasABFileId, out i);
					if (flag4)
					{
						flag = false;
					}
					bool flag5 = flag;
					if (flag5)
					{
						m_panel.InitializeTree(entity.TargetTreeId, entity.TargetCharaCter);
						this.inistate = RewardTree.InitTreeState.iniState.CREATED;
					}
					break;
				}
				// CREATED and INITIALIZED each take one Execute call, so OpenTree runs two frames
				// after InitializeTree.
				case RewardTree.InitTreeState.iniState.CREATED:
					this.inistate = RewardTree.InitTreeState.iniState.INITIALIZED;
					break;
				case RewardTree.InitTreeState.iniState.INITIALIZED:
					this.inistate = RewardTree.InitTreeState.iniState.END;
					m_panel.OpenTree();
					entity.ChangeState(RewardTree.State.UpdateTree);
					break;
				}
			}

			public override void Exit(global::UI.RewardTree.RewardTree entity)
			{
			}

			public override int GetStateType()
			{
				return 3;
			}

			private UIRewardTreeMainPanel m_panel;

			private RewardTree.InitTreeState.iniState inistate;

			private int _miniCharaAtlasABFileId;

			private enum iniState
			{
				LOAD,
				CREATED,
				INITIALIZED,
				END
			}
		}

		/// <summary>
		/// Idle state with empty hooks. Its type 0 is what StartSelectTreeView requires.
		/// </summary>
		public class NoneState : brivovio.TBstate<global::UI.RewardTree.RewardTree>
		{
			public NoneState()
			{
			}

			public override void Enter(global::UI.RewardTree.RewardTree entity)
			{
			}

			public override void Execute(global::UI.RewardTree.RewardTree entity, float delta_frame)
			{
			}

			public override void Exit(global::UI.RewardTree.RewardTree entity)
			{
			}

			public override int GetStateType()
			{
				return 0;
			}
		}

		/// <summary>
		/// Handles the tree list: it wires the back and title-button callbacks and polls the device
		/// back key every frame.
		/// </summary>
		public class UpdateSelectTreeState : brivovio.TBstate<global::UI.RewardTree.RewardTree>
		{
			public UpdateSelectTreeState()
			{
			}

			/// <summary>
			/// The owner is cached because TreeTitleButtonCallback gets no entity argument.
			/// Resetting the click flag lets each visit accept one title click.
			/// </summary>
			public override void Enter(global::UI.RewardTree.RewardTree entity)
			{
				_owner = entity;
				m_panel = brivovio.TBsingleton<OutGameManager>.Instance.GetPanelInstance<UIRewardTreeSelectPanel>(OutGameManager.PanelID.RewardTreeList);
				m_panel.SetBackBtnCallback(new RewardTree.UpdateSelectTreeState.ReturnButtonCallback(entity));
				m_panel.SetTreeTitleCallback(new UnityEngine.Events.UnityAction<int>(TreeTitleButtonCallback));
				_clickedTitleBtn = false;
			}

			/// <summary>
			/// The device back key takes the same route as the panel's back button and is checked
			/// against type 2 inside ReturnStatusWindow.
			/// </summary>
			public override void Execute(global::UI.RewardTree.RewardTree entity, float delta_frame)
			{
				bool downBackKey = SystemManager.downBackKey;
				if (downBackKey)
				{
					_owner.ReturnStatusWindow();
				}
			}

			/// <summary>
			/// Closes the list window on any exit, both when a tree is chosen and when
			/// ReturnStatusWindow switches to None.
			/// </summary>
			public override void Exit(global::UI.RewardTree.RewardTree entity)
			{
				m_panel.CloseWindow();
				m_panel = null;
			}

			public override int GetStateType()
			{
				return 2;
			}

			/// <summary>
			/// Extra clicks after the first, and clicks arriving when the owner is not in type 2,
			/// are dropped. The id is cast to uint, so a negative value would wrap, for example -1
			/// becomes 4294967295.
			/// </summary>
			public void TreeTitleButtonCallback(int TreeInfoId)
			{
				if (_clickedTitleBtn)
				{
					return;
				}
				int currentState = _owner.GetCurrentState();
				if (currentState != 2)
				{
					return;
				}
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
				_clickedTitleBtn = true;
				_owner.TargetTreeId = (uint)TreeInfoId;
				_owner.ChangeState(RewardTree.State.InitTree);
			}

			/// <summary>
			/// Holds the RewardTree itself rather than the state; ReturnStatusWindow does its own
			/// type check.
			/// </summary>
			public class ReturnButtonCallback : ISimpleCallback
			{
				public ReturnButtonCallback(global::UI.RewardTree.RewardTree state)
				{
					_state = state;
				}

				public void Excute()
				{
					_state.ReturnStatusWindow();
				}

				private global::UI.RewardTree.RewardTree _state;
			}

			private UIRewardTreeSelectPanel m_panel;

			private global::UI.RewardTree.RewardTree _owner;

			private bool _clickedTitleBtn;
		}

		/// <summary>
		/// Runs an opened tree. Square clicks, dialog callbacks and the network response move
		/// _innerState, and Execute advances it through the release, opening and reward-dialog
		/// steps.
		/// </summary>
		public class UpdateTreeState : brivovio.TBstate<global::UI.RewardTree.RewardTree>
		{
			public UpdateTreeState()
			{
			}

			/// <summary>
			/// _to is reset so a destination from an earlier visit cannot carry over. Enter calls
			/// Show on the common button panel with false; ReturnButtonClickCallback and
			/// CallbackCheckDlg call it with true before fading out.
			/// </summary>
			public override void Enter(global::UI.RewardTree.RewardTree entity)
			{
				_to = FlowID.Invalid;
				m_panel = brivovio.TBsingleton<OutGameManager>.Instance.GetPanelInstance<UIRewardTreeMainPanel>(OutGameManager.PanelID.RewardTree);
				brivovio.TBsingleton<OutGameManager>.Instance.Show(OutGameManager.PanelID.CommonButton, false, 3);
				m_dlg = brivovio.TBsingleton<OutGameManager>.Instance.GetPanelInstance<UITreeSquareReleaseDlgPanel>(OutGameManager.PanelID.TreeSquareRelease);
				m_check_dlg = brivovio.TBsingleton<OutGameManager>.Instance.GetPanelInstance<UITreeSquareCheckDlgPanel>(OutGameManager.PanelID.RewardTreeCheckDlg);
				m_open_panel = brivovio.TBsingleton<OutGameManager>.Instance.GetPanelInstance<UIRewardTreeOpenPanel>(OutGameManager.PanelID.RewardTreeOpen);
				m_panel.SetSquareBtnCallback(new UnityEngine.Events.UnityAction<uint, int>(SquareClickCallback));
				ogComBtn panelInstance = brivovio.TBsingleton<OutGameManager>.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
				RewardTree.UpdateTreeState.ComReturnButtonCallback comReturnButtonCallback = new RewardTree.UpdateTreeState.ComReturnButtonCallback(this);
				panelInstance.SetButtonBack(new EventDelegate.Callback(comReturnButtonCallback.Excute));
				RewardTree.UpdateTreeState.ComHomeButtonCallback comHomeButtonCallback = new RewardTree.UpdateTreeState.ComHomeButtonCallback(this);
				panelInstance.SetButtonHome(new EventDelegate.Callback(comHomeButtonCallback.Excute));
				_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.Update;
			}

			/// <summary>
			/// ShowReleaseDlg, ShowingVoiceDlg and ShowingStroyDlg have no case here: they wait for
			/// their dialog callbacks. NetworkWait holds the request until the task worker is idle.
			/// NetworkResponseWait waits for ResponseTreeRelease to set _is_network_end.
			/// </summary>
			public override void Execute(global::UI.RewardTree.RewardTree entity, float delta_frame)
			{
				switch (_innerState)
				{
				case RewardTree.UpdateTreeState.TreeMainInnerState.Update:
					m_panel.OnUpdate();
					break;
				case RewardTree.UpdateTreeState.TreeMainInnerState.NetworkWait:
					if (!brivovio.TBsingleton<TaskWorker>.Instance.Working())
					{
						RequestTreeRelease();
						this._innerState = RewardTree.UpdateTreeState.TreeMainInnerState.NetworkResponseWait;
					}
					break;
				case RewardTree.UpdateTreeState.TreeMainInnerState.NetworkResponseWait:
				{
					// The flag is negated twice, so the body runs only once the response has
					// arrived.
					bool flag = !this._is_network_end;
					if (!flag)
					{
						bool is_network_sucessed = this._is_network_sucessed;
						if (is_network_sucessed)
						{
							m_panel.UpdateByOpen();
							m_open_panel.OpenPanel(_selected_squareLabel);
							this._innerState = RewardTree.UpdateTreeState.TreeMainInnerState.OpenStage;
						}
						else
						{
							// This returns to Update at once; CallbackErrorDlg may later switch to
							// FadeOut, depending on the server's control code.
							ErrorDlg();
							this._innerState = RewardTree.UpdateTreeState.TreeMainInnerState.Update;
						}
					}
					break;
				}
				case RewardTree.UpdateTreeState.TreeMainInnerState.OpenStage:
				{
					bool flag2 = m_open_panel.Ended;
					if (flag2)
					{
						m_open_panel.ClosePanel();
						this._innerState = RewardTree.UpdateTreeState.TreeMainInnerState.NeedShowStartVoiceDlg;
					}
					break;
				}
				case RewardTree.UpdateTreeState.TreeMainInnerState.NeedShowStartVoiceDlg:
				{
					// Only category 10 shows the voice dialog, and its callback moves on to the
					// story check; other categories skip straight to it.
					bool flag3 = HaveRewardVoice(_selected_squareLabel);
					bool flag4 = flag3;
					if (flag4)
					{
						SoundDlg();
						this._innerState = RewardTree.UpdateTreeState.TreeMainInnerState.ShowingVoiceDlg;
					}
					else
					{
						this._innerState = RewardTree.UpdateTreeState.TreeMainInnerState.NeedIfShowStartStroyDlg;
					}
					break;
				}
				case RewardTree.UpdateTreeState.TreeMainInnerState.NeedIfShowStartStroyDlg:
				{
					// Only category 12 opens the check dialog; other categories go on to the
					// reward dialog step.
					bool flag5 = HaveRewardStroy(_selected_squareLabel);
					bool flag6 = flag5;
					if (flag6)
					{
						m_check_dlg.InitializeSetting(_selected_squareId, _selected_squareLabel);
						m_check_dlg.SetBtnCallback(new UnityEngine.Events.UnityAction<bool>(CallbackCheckDlg));
						m_check_dlg.OpenDlg();
						this._innerState = RewardTree.UpdateTreeState.TreeMainInnerState.ShowingStroyDlg;
					}
					else
					{
						this._innerState = RewardTree.UpdateTreeState.TreeMainInnerState.CheckShowItemAndCardShowDlg;
					}
					break;
				}
				case RewardTree.UpdateTreeState.TreeMainInnerState.CheckShowItemAndCardShowDlg:
					// CheckShowItemAndCardShowDlg changes _innerState itself, so this case runs
					// only once per release.
					CheckShowItemAndCardShowDlg(_selected_squareLabel);
					break;
				case RewardTree.UpdateTreeState.TreeMainInnerState.FadeOut:
					m_panel.CloseTree();
					this._innerState = RewardTree.UpdateTreeState.TreeMainInnerState.End;
					break;
				// ExitTreeMain accepts this call because the current state is type 4. Setting None
				// afterwards stops it from running again, and None stays idle until Enter resets
				// it.
				case RewardTree.UpdateTreeState.TreeMainInnerState.End:
					entity.ExitTreeMain(_to);
					this._innerState = RewardTree.UpdateTreeState.TreeMainInnerState.None;
					break;
				}
			}

			/// <summary>
			/// The character id is the reward type only for category 10 and 0 otherwise, and
			/// HaveRewardVoice lets only category 10 reach here. A title id of 0 leaves the
			/// placeholder text in place.
			/// </summary>
			private void SoundDlg()
			{
				int rewardItemCategory = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemCategory(_selected_squareLabel);
				int rewardItemType = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemType(_selected_squareLabel);
				int char_id = 0;
				bool flag = rewardItemCategory == 10;
				if (flag)
				{
					char_id = rewardItemType;
				}
				ushort backNameMessage = brivovio.TBsingleton<TBDBManager>.Instance._voiceListAccessor.get_title(char_id);
				string result = "!voice_empty!";
				bool flag2 = backNameMessage > 0;
				if (flag2)
				{
					result = brivovio.TBsingleton<MessageManager>.Instance.GetMessage(backNameMessage);
				}
				string homeDesc = string.Empty;
				homeDesc = brivovio.TBsingleton<MessageManager>.Instance.GetMessage(318);
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(3);
				string characterName = RewardTreeUtility.GetCharacterNameByVoice(char_id);
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(brivovio.TBsingleton<MessageManager>.Instance.GetMessage(1916), OutGameMessage.getMsgData(291, new object[]
				{
					characterName,
					result
				}), homeDesc, new EventDelegate.Callback(CallbackSoundDlg), false);
			}

			/// <summary>
			/// Builds its text from the message id and result code that ResponseTreeRelease saved
			/// for the failed request.
			/// </summary>
			private void ErrorDlg()
			{
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(3);
				bool dlg_result = TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok, brivovio.TBsingleton<MessageManager>.Instance.GetMessage(4715), ApiCore.GetNetworkErrorMessage(_error_message_id, new string[]
				{
					_error_result_code
				}), new EventDelegate.Callback(CallbackErrorDlg), null, true);
			}

			/// <summary>
			/// Setting ShowingStroyDlg first stops Execute from calling this again while a dialog
			/// is up. Item and card categories pick between two messages by comparing the reward
			/// count with _remainderNumber, the room left before the server's counts were applied.
			/// Categories without a case fall through to the end, with no dialog.
			/// </summary>
			private void CheckShowItemAndCardShowDlg(int square_label)
			{
				_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.ShowingStroyDlg;
				int rewardItemCategory = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemCategory(square_label);
				uint rewardItemNum = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemNum(square_label);
				int rewardType = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemType(square_label);
				string homeDesc = brivovio.TBsingleton<MessageManager>.Instance.GetMessage(318);
				switch (rewardItemCategory)
				{
				case 2:
				case 3:
				case 4:
				// Category 18 reaches this branch, and ProcessSuccessReleaseTree sets its room
				// the same way as for the other item categories.
				case 13:
				case 16:
				case 18:
					{
						ushort backNameMessage = brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_name(rewardType);
						string Name = brivovio.TBsingleton<MessageManager>.Instance.GetMessage(backNameMessage);
						// The values are widened to long so the uint and int compare without
						// wrapping. For example, with a stock limit of 99 and 95 held, the
						// remainder is 4: a reward of 3 shows message 3069 and a reward of 5 shows
						// 4027.
						if ((long)((ulong)rewardItemNum) <= (long)_remainderNumber)
						{
							TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(brivovio.TBsingleton<MessageManager>.Instance.GetMessage(1916), OutGameMessage.getMsgData(3069, new object[]
							{
								Name,
								rewardItemNum
							}), homeDesc, new EventDelegate.Callback(CallBackRewardItemDlg), true);
						}
						else
						{
							TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(brivovio.TBsingleton<MessageManager>.Instance.GetMessage(1916), OutGameMessage.getMsgData(4027, new object[]
							{
								Name,
								rewardItemNum
							}), homeDesc, new EventDelegate.Callback(CallBackRewardItemDlg), true);
						}
						// Marks the remainder as used, so a later release has to compute it
						// afresh.
						_remainderNumber = -1;
						return;
					}
				case 14:
				{
					string s = RewardTreeUtility.GetRewardNameByLabel(square_label, false);
					// For example, with a card holder of 50 and 49 cards, the remainder is 1: a
					// reward of 1 gives 0 >= 0 and message 4029, while a reward of 2 gives -1 and
					// takes the other branch.
					bool flag = (long)_remainderNumber - (long)((ulong)rewardItemNum) >= 0L;
					if (flag)
					{
						TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok, brivovio.TBsingleton<MessageManager>.Instance.GetMessage(1916), OutGameMessage.getMsgData(4029, new object[]
						{
							s
						}), new EventDelegate.Callback(CallBackRewardItemDlg), null, true);
						// cardNum already holds the server's count (InitCardInfo in ResponseTreeRelease).
					}
					else
					{
						TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok, brivovio.TBsingleton<MessageManager>.Instance.GetMessage(1916), OutGameMessage.getMsgData(4125, new object[]
						{
							s
						}), new EventDelegate.Callback(CallBackRewardItemDlg), null, true);
						// In this branch the stored card count is set to the holder size.
						brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().cardNum = brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().cardHolderNum;
					}
					_remainderNumber = -1;
					return;
				}
				// ProcessSuccessReleaseTree leaves _remainderNumber alone for this category. In
				// C#, int minus uint is computed as long, so with a maximum of 100 and a reward of
				// 30 the second value is 70, and it cannot wrap.
				case 15:
				{
					int userMaxAp = brivovio.TBsingleton<UserInfoManger>.Instance.GetMaxAp(brivovio.TBsingleton<UserInfoManger>.Instance.GetLevel());
					TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok, brivovio.TBsingleton<MessageManager>.Instance.GetMessage(1916), OutGameMessage.getMsgData(4028, new object[]
					{
						rewardItemNum,
						userMaxAp - rewardItemNum,
						userMaxAp
					}), new EventDelegate.Callback(CallBackRewardItemDlg), null, true);
					return;
				}
				case 17:
				{
					ushort backNameMessage2 = brivovio.TBsingleton<TBDBManager>.Instance._songListAccessor.get_title(rewardType);
					// This placeholder text stays when the song's title id is 0.
					string songName = "!song_empty!";
					bool flag2 = backNameMessage2 > 0;
					if (flag2)
					{
						songName = brivovio.TBsingleton<MessageManager>.Instance.GetMessage(backNameMessage2);
					}
					TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialog(UIDialogManager.DialogType.Button_Ok, brivovio.TBsingleton<MessageManager>.Instance.GetMessage(1916), OutGameMessage.getMsgData(7389, new object[]
					{
						songName
					}), new EventDelegate.Callback(CallBackRewardItemDlg), null, true);
					return;
				}
				}
				// Reached only by categories without a case above, such as 10 and 12; it ends the
				// sequence silently.
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
				_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.Update;
			}

			/// <summary>
			/// Control code 0 keeps the tree open. Code 1 goes to title, 2 goes to the main menu,
			/// and any other value, including negatives, also goes to title. A real destination is
			/// stored in _to and reached through FadeOut, End, ExitTreeMain and ExitTreeState.
			/// </summary>
			private void CallbackErrorDlg()
			{
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
				FlowID flow = FlowID.Invalid;
				long control_code = _error_control_code;
				if (control_code >= 0L && control_code <= 2L)
				{
					switch ((int)control_code)
					{
					case 0:
						flow = FlowID.Invalid;
						break;
					case 1:
						flow = FlowID.ToTitle;
						break;
					case 2:
						flow = FlowID.MainMenu;
						break;
					}
				}
				else
				{
					flow = FlowID.ToTitle;
				}
				bool flag = flow != FlowID.Invalid;
				if (flag)
				{
					_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.FadeOut;
					_to = flow;
				}
			}

			/// <summary>
			/// Both flags are cleared before the task is queued, so NetworkResponseWait waits for
			/// this request's own response. The tree and square ids sent are looked up from the
			/// selected square label.
			/// </summary>
			private void RequestTreeRelease()
			{
				brivovio.TBsingleton<ConnectingAnime>.Instance.Play(true);
				_is_network_end = false;
				_is_network_sucessed = false;
				_app = new ApiTreeRelease();
				uint treeDbId = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_treeId(_selected_squareLabel);
				uint squareDbId = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_squareId(_selected_squareLabel);
				_app.SetRequest((int)treeDbId, (int)squareDbId);
				brivovio.TBsingleton<TaskWorker>.Instance.AddTask(_app.Connecting<ApiTreeRelease>(new Action<ApiTreeRelease>(ResponseTreeRelease)), false);
				_error_result_code = string.Empty;
				_error_control_code = 0L;
				_error_message_id = 0;
			}

			/// <summary>
			/// Runs when the queued task completes and is the only place that sets _is_network_end
			/// to true.
			/// </summary>
			private void ResponseTreeRelease(ApiTreeRelease res)
			{
				brivovio.TBsingleton<ConnectingAnime>.Instance.Stop();
				_is_network_end = true;
				ApiTreeRelease.RESULT_CODE resultCode = res.Result;
				if (resultCode != ApiTreeRelease.RESULT_CODE.SUCCESS)
				{
					_error_result_code = res._response.result_code;
					_error_control_code = res._response.control_code;
					_error_message_id = res._response.message_id;
					_is_network_sucessed = false;
				}
				else
				{
					// This runs before the item list and card info below are replaced, so
					// _remainderNumber is based on counts from before the reward was added.
					ProcessSuccessReleaseTree(res);
					NwoUserData user_info = res._response.respace.user_info;
					UserInfoManger.USER_DATA userData = brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData();
					userData.name = user_info.name;
					userData.status = user_info.status;
					userData.birthday = user_info.birthday;
					userData.exp = user_info.exp;
					userData.level = user_info.level;
					int favoriteCharId = brivovio.TBsingleton<UserInfoManger>.Instance.DBIdToCharacteId(user_info.fav_unit);
					userData.favoriteCharId = favoriteCharId;
					userData.playDays = user_info.play_days;
					userData.playCount = user_info.play_count;
					userData.nursingCount = user_info.nursing_count;
					userData.ap_Plus = user_info.ap_plus;
					userData.cardHolderNum = user_info.card_holder;
					userData.ap = user_info.ap;
					userData.apUpdatedAt = user_info.ap_updated_at;
					userData.lastLogin = user_info.last_login;
					userData.createdAt = user_info.created_at;
					userData.calcAp = 0;
					brivovio.TBsingleton<UserInfoManger>.Instance.SetUserData(userData);
					brivovio.TBsingleton<OutGameManager>.Instance.InitRecovery();
					brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().treeData.Update(res._response.respace.tree_list);
					brivovio.TBsingleton<UserInfoManger>.Instance.SetItemList(res._response.respace.item_list);
					brivovio.TBsingleton<UserInfoManger>.Instance.InitCardInfo(res._response.respace.card_info);
					_is_network_sucessed = true;
					// uid stays 0 when the table lookup below is skipped.
					int uid = 0;
					bool flag = (res.request.tree_id > 0) || (res.request.tree_id < (long)((ulong)brivovio.TBsingleton<TBDBManager>.Instance._RewardTreeInfoTableAccessor.GetSize()));
					if (flag)
					{
						uid = brivovio.TBsingleton<TBDBManager>.Instance._RewardTreeInfoTableAccessor.get_uid(res.request.tree_id);
					}
					Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.TreeOpen, new object[]
					{
						"Tree",
						uid
					});
				}
				_app = null;
			}

			/// <summary>
			/// Prepares data for the dialogs that follow the opening animation. Item categories
			/// store stock limit minus held count, and cards store holder size minus card count.
			/// Category 15 stores nothing. Category 12 only sends a story KPI, using the scenario
			/// uid.
			/// </summary>
			private void ProcessSuccessReleaseTree(ApiTreeRelease res)
			{
				int rewardItemCategory = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemCategory(_selected_squareLabel);
				uint rewardItemNum = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemNum(_selected_squareLabel);
				int rewardType = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemType(_selected_squareLabel);
				switch (rewardItemCategory)
				{
				case 2:
				case 3:
				case 4:
				case 13:
				case 16:
				case 18:
					_remainderNumber = (int)(brivovio.TBsingleton<TBDBManager>.Instance._itemParamAccessor.get_stockLimit(rewardType) - brivovio.TBsingleton<UserInfoManger>.Instance.GetItemNum(rewardType));
					break;
				case 14:
					_remainderNumber = brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().cardHolderNum - brivovio.TBsingleton<UserInfoManger>.Instance.GetUserData().cardNum;
					break;
				case 15:
					break;
				case 12:
				{
					int scenarioDbId = RewardTreeUtility.GetScenariolid(_selected_squareLabel);
					int scenarioId = brivovio.TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_uid(scenarioDbId);
					Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.StoryOpen, new object[]
					{
						"Story",
						scenarioId
					});
					break;
				}
				default:
					break;
				}
			}

			public override void Exit(global::UI.RewardTree.RewardTree entity)
			{
			}

			public override int GetStateType()
			{
				return 4;
			}

			/// <summary>
			/// True only for category 10.
			/// </summary>
			private bool HaveRewardVoice(int square_label)
			{
				int rewardItemCategory = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemCategory(square_label);
				int rewardItemType = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemType(square_label);
				bool flag = rewardItemCategory == 10;
				return flag;
			}

			/// <summary>
			/// True only for category 12.
			/// </summary>
			private bool HaveRewardStroy(int square_label)
			{
				int rewardItemCategory = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemCategory(square_label);
				int rewardItemType = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_rewardItemType(square_label);
				bool flag = rewardItemCategory == 12;
				return flag;
			}

			/// <summary>
			/// Clicks are taken only in Update, so a second square cannot be chosen partway through
			/// a release. The stored label drives every later table lookup for this release.
			/// </summary>
			private void SquareClickCallback(uint squareId, int squareLabel)
			{
				bool flag = _innerState != RewardTree.UpdateTreeState.TreeMainInnerState.Update;
				if (!flag)
				{
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
					_selected_squareId = squareId;
					_selected_squareLabel = squareLabel;
					_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.ShowReleaseDlg;
					m_dlg.InitializeSetting(squareId, squareLabel);
					m_dlg.SetBtnCallback(new UnityEngine.Events.UnityAction<bool>(CallbackReleaseDlg));
					m_dlg.OpenReleaeDlg();
				}
			}

			/// <summary>
			/// In Update it leaves the tree. Back leaves _to as Invalid, which returns to the tree
			/// list, and home sets MainMenu. In ShowReleaseDlg it cancels the release dialog, and
			/// in ShowingStroyDlg it closes the check dialog. In any other inner state, for example
			/// while waiting on the network, the press is ignored.
			/// </summary>
			private void ReturnButtonClickCallback(bool home = false)
			{
				switch (_innerState)
				{
				case RewardTree.UpdateTreeState.TreeMainInnerState.Update:
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
					brivovio.TBsingleton<OutGameManager>.Instance.Show(OutGameManager.PanelID.CommonButton, true, 3);
					_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.FadeOut;
					if (home)
					{
						_to = FlowID.MainMenu;
					}
					break;
				case RewardTree.UpdateTreeState.TreeMainInnerState.ShowReleaseDlg:
					_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.Update;
					m_dlg.CloseReleaseDlg(true);
					break;
				case RewardTree.UpdateTreeState.TreeMainInnerState.ShowingStroyDlg:
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
					_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.Update;
					m_check_dlg.CloseDlg();
					break;
				}
			}

			/// <summary>
			/// Acts only while the voice dialog is up, and passes the sequence on to the story
			/// check.
			/// </summary>
			private void CallbackSoundDlg()
			{
				bool flag = _innerState != RewardTree.UpdateTreeState.TreeMainInnerState.ShowingVoiceDlg;
				if (!flag)
				{
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
					_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.NeedIfShowStartStroyDlg;
				}
			}

			/// <summary>
			/// Ends every reward dialog by returning to Update, which allows square clicks again.
			/// </summary>
			private void CallBackRewardItemDlg()
			{
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
				_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.Update;
			}

			/// <summary>
			/// Reading now stores the scenario id when it is positive and fades out toward
			/// StoryBoy; declining returns to Update. Either way the unread story count goes up by
			/// one.
			/// </summary>
			private void CallbackCheckDlg(bool now_read)
			{
				bool flag = _innerState != RewardTree.UpdateTreeState.TreeMainInnerState.ShowingStroyDlg;
				if (!flag)
				{
					bool flag2 = m_check_dlg != null;
					if (flag2)
					{
						m_check_dlg.CloseDlg();
					}
					bool flag3 = now_read;
					if (flag3)
					{
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
						int scenarioId = RewardTreeUtility.GetScenariolid(_selected_squareLabel);
						bool flag4 = scenarioId > 0;
						if (flag4)
						{
							brivovio.TBsingleton<UserInfoManger>.Instance.SetScenarioId(scenarioId);
						}
						brivovio.TBsingleton<OutGameManager>.Instance.Show(OutGameManager.PanelID.CommonButton, true, 3);
						_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.FadeOut;
						_to = FlowID.StoryBoy;
					}
					else
					{
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
						_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.Update;
					}
					brivovio.TBsingleton<UserInfoManger>.Instance.SetUnreadStoryNum(brivovio.TBsingleton<UserInfoManger>.Instance.GetUnreadStoryNum() + 1u);
				}
			}

			/// <summary>
			/// Confirming queues the request through NetworkWait. CloseReleaseDlg receives true on
			/// cancel, the same argument the back button's cancel path passes.
			/// </summary>
			private void CallbackReleaseDlg(bool release)
			{
				bool flag = _innerState != RewardTree.UpdateTreeState.TreeMainInnerState.ShowReleaseDlg;
				if (!flag)
				{
					if (release)
					{
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
						_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.NetworkWait;
					}
					else
					{
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
						_innerState = RewardTree.UpdateTreeState.TreeMainInnerState.Update;
					}
					m_dlg.CloseReleaseDlg(!release);
				}
			}

			/// <summary>
			/// Forwards the common back button as ReturnButtonClickCallback(false); the state
			/// object is fixed when the callback is created in Enter.
			/// </summary>
			public class ComReturnButtonCallback : ISimpleCallback
			{
				public ComReturnButtonCallback(RewardTree.UpdateTreeState state)
				{
					_state = state;
				}

				public void Excute()
				{
					bool flag = _state != null;
					if (flag)
					{
						_state.ReturnButtonClickCallback(false);
					}
				}

				private RewardTree.UpdateTreeState _state;
			}

			/// <summary>
			/// Same as the back variant but passes true, which sets MainMenu as the destination.
			/// </summary>
			public class ComHomeButtonCallback : ISimpleCallback
			{
				public ComHomeButtonCallback(RewardTree.UpdateTreeState state)
				{
					_state = state;
				}

				public void Excute()
				{
					bool flag = _state != null;
					if (flag)
					{
						_state.ReturnButtonClickCallback(true);
					}
				}

				private RewardTree.UpdateTreeState _state;
			}

			/// <summary>
			/// The order of the cases in Execute follows this order: Update is the resting state,
			/// and End leads to None, where nothing runs.
			/// </summary>
			private enum TreeMainInnerState
			{
				None,
				Update,
				ShowReleaseDlg,
				NetworkWait,
				NetworkResponseWait,
				OpenStage,
				NeedShowStartVoiceDlg,
				ShowingVoiceDlg,
				NeedIfShowStartStroyDlg,
				ShowingStroyDlg,
				CheckShowItemAndCardShowDlg,
				FadeOut,
				End
			}

			private UIRewardTreeMainPanel m_panel;

			private UITreeSquareReleaseDlgPanel m_dlg;

			private UIRewardTreeOpenPanel m_open_panel;

			private UITreeSquareCheckDlgPanel m_check_dlg;

			/// <summary>
			/// Only the dialogs use this id; the label is the key for every table lookup.
			/// </summary>
			private uint _selected_squareId;

			private int _selected_squareLabel;

			/// <summary>
			/// Written by ResponseTreeRelease and read by Execute's NetworkResponseWait case.
			/// </summary>
			private bool _is_network_end;

			private bool _is_network_sucessed;

			/// <summary>
			/// Filled only on a failed response and read by ErrorDlg and CallbackErrorDlg.
			/// </summary>
			private long _error_control_code;

			private ushort _error_message_id;

			private ApiTreeRelease _app;

			private RewardTree.UpdateTreeState.TreeMainInnerState _innerState;

			private string _error_result_code = string.Empty;

			/// <summary>
			/// Destination chosen inside the tree. It is passed to ExitTreeMain, which copies it
			/// into the outer object's own _to.
			/// </summary>
			private FlowID _to = FlowID.Invalid;

			/// <summary>
			/// -1 means no remainder has been computed; it is reset after each item or card dialog.
			/// </summary>
			private int _remainderNumber = -1;
		}

		/// <summary>
		/// The values 0 to 5 match each state's GetStateType and its slot in _states. Max only
		/// gives the count and is not a valid state.
		/// </summary>
		private enum State
		{
			None,
			InitSelectTree,
			UpdateSelectTree,
			InitTree,
			UpdateTree,
			ExitTree,
			Max
		}

		private brivovio.TBstateMachine<global::UI.RewardTree.RewardTree> _stateMachine;

		private global::OutGame.RewardTree.MainFlow m_ownerFlow;

		private int _targetCharacterId;

		protected uint _targetTreeInfoId;

		/// <summary>
		/// The size 6 equals State.Max, one slot per real state.
		/// </summary>
		private brivovio.TBstate<global::UI.RewardTree.RewardTree>[] _states = new brivovio.TBstate<global::UI.RewardTree.RewardTree>[6];

		/// <summary>
		/// Asset bundle ids loaded by InitTreeState.Enter and unloaded by ExitTreeState.Enter, in
		/// that order.
		/// </summary>
		private int[] _loadResources = new int[]
		{
			111,
			112,
			110,
			113,
			114,
			115
		};

		/// <summary>
		/// Set by ExitTreeMain and read by ExitTreeState.Execute; Invalid sends the flow back to
		/// the tree list.
		/// </summary>
		private FlowID _to = FlowID.Invalid;
	}
}
