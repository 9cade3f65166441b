/*
 * Maps a flow ID to a flow object for the flow manager to run. Each flow is a static instance
 * created once, when the class is first used, so every request for an ID returns the same object,
 * shared by all factory instances. The four story IDs return one StoryFlow and differ only in the
 * start mode set on it before it is returned. The last requested ID is kept for GetNowFlowID even
 * when no flow is returned.
 */
namespace Flow
{
	/// <summary>
	/// フローファクトリー
	/// </summary>
	public class FlowFactory : brivovio.TBflowFactory
	{
		/// <summary>
		/// Holds the ID from the most recent CreateFlow call, whether or not that call returned a
		/// flow, and stays Invalid until the first call.
		/// </summary>
		private FlowIDs.FlowID _nowFlowID = FlowIDs.FlowID.Invalid;


		#region MEMBER_FLOW

		/// <summary>
		/// These instances are static and reused on every request, so a field left on a flow by an
		/// earlier visit remains unless that flow or this factory resets it.
		/// </summary>
		private static OutGame.TitleFlow _titleFlow = new OutGame.TitleFlow();
		private static OutGame.DownloadFlow _downloadFlow = new OutGame.DownloadFlow();
		private static Initialize.InitializeGameFlow _initializeGameFlow = new Initialize.InitializeGameFlow();

		private static OutGame.PrologueFlow _prologueFlow = new OutGame.PrologueFlow();
		private static OutGame.MainMenu.MainMenuFlow _mainMenuFlow = new OutGame.MainMenu.MainMenuFlow();
		private static OutGame.MissionSelect.MissionSelectFlow _missionSelectFlow = new OutGame.MissionSelect.MissionSelectFlow();
		private static OutGame.Thanks.ThanksFlow _thanksFlow = new OutGame.Thanks.ThanksFlow();
		private static OutGame.Nursing.NursingFlow _nursingFlow = new OutGame.Nursing.NursingFlow();
		private static OutGame.Shop.ShopFlow _shopFlow = new OutGame.Shop.ShopFlow();
		private static OutGame.Story.StoryFlow _storyFlow = new OutGame.Story.StoryFlow();
		private static OutGame.OptionFlow _optionFlow = new OutGame.OptionFlow();
		private static OutGame.RewardTree.MainFlow _rewardTreeMainFlow = new OutGame.RewardTree.MainFlow();
		private static OutGame.Equip.MainFlow _equipMainFlow = new OutGame.Equip.MainFlow();
		private static OutGame.Formation.FormationFlow _formationFlow = new OutGame.Formation.FormationFlow();

		private static OutGame.Gacha.GachaFlow _gachaFlow = new OutGame.Gacha.GachaFlow();

		private static InGame.InGameFlow _inGameFlow = new InGame.InGameFlow();
		
		private static ToTitle.ToTitleFlow _toTitleFlow = new ToTitle.ToTitleFlow();

		#endregion


		public override brivovio.TBflow CreateFlow(FlowIDs.FlowID flowID)
		{
			// This is recorded before the switch, so an ID with no flow (Advertise, Invalid, Num)
			// still becomes the current ID.
			_nowFlowID = flowID;
			switch (_nowFlowID)
			{
				#region FLOW_CREATE

				//-----------------
				// 広告
				//-----------------
				case FlowIDs.FlowID.Advertise:
					{
						// No flow is defined for Advertise, so breaking out here leads to the null
						// return at the end.
						break;
					}

				//-----------------
				// タイトル
				//-----------------
				case FlowIDs.FlowID.Title:
					{
						return _titleFlow;
					}

				//-----------------
				// ダウンロード
				//-----------------
				case FlowIDs.FlowID.Download:
					{
						return _downloadFlow;
					}

				//-----------------
				// ゲーム初期化
				//-----------------
				case FlowIDs.FlowID.InitializeGame:
					{
						return _initializeGameFlow;
					}

				//-----------------
				// プロローグ
				//-----------------
				case FlowIDs.FlowID.Prologue:
					{
						return _prologueFlow;
					}

				//-----------------
				// メインメニュー
				//-----------------
				case FlowIDs.FlowID.MainMenu:
					{
						return _mainMenuFlow;
					}

				//-----------------
				// クエスト選択
				//-----------------
				case FlowIDs.FlowID.MissionSelect:
					{
						return _missionSelectFlow;
					}

				//-----------------
				// サンクス
				//-----------------
				case FlowIDs.FlowID.Thanks:
					{
						return _thanksFlow;
					}

				//-----------------
				// 隠子
				//-----------------
				case FlowIDs.FlowID.Nursing:
					{
						return _nursingFlow;
					}

				//-----------------
				// ショップ
				//-----------------
				case FlowIDs.FlowID.Shop:
					{
						// Resets ap on the shared ShopFlow on every request, because the reused
						// instance would otherwise keep the value from an earlier visit.
						_shopFlow.ap = false;

						return _shopFlow;
					}

				//-----------------
				// ストーリーイベント
				//-----------------
				case FlowIDs.FlowID.Story:
					{
						// Story, StoryMain, StoryBoy and StoryEvent all return this same
						// StoryFlow, and only the startMode written first differs. For example,
						// StoryBoy sets Boys.
						_storyFlow.startMode = OutGame.Story.StoryFlow.StartMode.Normal;

						return _storyFlow;
					}
				case FlowIDs.FlowID.StoryMain:
					{
						_storyFlow.startMode = OutGame.Story.StoryFlow.StartMode.Main;

						return _storyFlow;
					}
				case FlowIDs.FlowID.StoryBoy:
					{
						_storyFlow.startMode = OutGame.Story.StoryFlow.StartMode.Boys;

						return _storyFlow;
					}
				case FlowIDs.FlowID.StoryEvent:
					{
						_storyFlow.startMode = OutGame.Story.StoryFlow.StartMode.Event;

						return _storyFlow;
					}

				//-----------------
				// オプション
				//-----------------
				case FlowIDs.FlowID.Option:
					{
						return _optionFlow;
					}

				//-----------------
				// 報酬ツリー
				//-----------------
				case FlowIDs.FlowID.RewardTree:
					{
						return _rewardTreeMainFlow;
					}

				//-----------------
				// 装備編集
				//-----------------
				case FlowIDs.FlowID.Equip:
					{
						return _equipMainFlow;
					}
					 
				//-----------------
				// 上書き陣形
				//-----------------
				case FlowIDs.FlowID.Formation:
					{
						return _formationFlow;
					}

				//------------
				// ガチャ
				//------------
				case FlowIDs.FlowID.Gacha:
					{
						return _gachaFlow;
					}

				//-----------------
				// インゲーム
				//-----------------
				case FlowIDs.FlowID.InGame:
					{
						return _inGameFlow;
					}

				//-----------------
				// タイトルに戻る
				//-----------------
				case FlowIDs.FlowID.ToTitle:
					{
						return _toTitleFlow;
					}

				#endregion

				// Invalid, Num and any value outside the enum end up here and produce null.
				default:
					{
						break;
					}
			}

			// Reached only from Advertise and the default case, so callers receive null for those
			// IDs.
			return null;
		}

		/// <summary>
		/// Returns the ID last passed to CreateFlow, which may be one that produced null.
		/// </summary>
		public FlowIDs.FlowID GetNowFlowID()
		{
			return _nowFlowID;
		}
	}
}
