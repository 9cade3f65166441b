using System.Linq;
using brivovio;
using Flow;
using OutGame.Gacha;
using UI;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// A new player's tutorial, played through the host's input lines against the server stand-in.
	/// </summary>
	public class TutorialTests
	{
		const string DIALOG = "tutorial_dialog/animation/under_btn/button_";

		/// <summary>Taps these objects under the UI root, each once it is there.</summary>
		static void TapAll(params string[] paths)
		{
			Play(paths.Select(p => "tap " + UI_ROOT + p).ToArray());
		}

		static bool Shown(string path)
		{
			return GameObject.Find(UI_ROOT + path) != null;
		}

		[Fact]
		public void ANewPlayerPlaysTheTutorialToAnIdleHomeAndARelaunchGoesStraightHome()
		{
			using (var run = new GameRun(true)) {
				run.ToMainMenu();
				// The prologue played to its end.
				Assert.False(TutorialManager.IsTutorial(TutorialManager.Flow.Prologue));
				// Home's dialog and START guide; mission select's three pages and its start guide.
				TapAll(DIALOG + "C", "tutorial_guide_002/null_start/StartButton", DIALOG + "R", DIALOG + "R", DIALOG + "C", "tutorial_guide_003/null_mission/start");
				// The round runs out; OK goes back to mission select, Home to the care's dialog and guides.
				Assert.True(run.RunUntil(() => Shown("ingame_result/widget/com_btn_001"), 150f), "results");
				TapAll("ingame_result/widget/com_btn_001");
				Assert.True(run.RunUntil(MissionSelectShown), "mission select");
				TapAll("ogcombtn/btn_home", DIALOG + "C", "tutorial_guide_004/null_nursing/Nursing", "tutorial_guide_005/null_sumi/null_sumi_btn/sumi_btn", "UIDialogManger/sys_dialogpnl/com_btn_L");
				Assert.True(run.RunUntil(() => Panel<NursingPanel>(OutGameManager.PanelID.Nursing)._state == NursingPanel.State.DIRT), "care");
				// Wiped edge to edge, row by row; the results close on taps, then the care's Home leaves an idle home.
				Wipe(20);
				Assert.True(run.RunUntil(() => { Play("touch 360,640"); return Shown("tutorial_guide_006/null_home/btn_home"); }, 60f), "care home");
				TapAll("tutorial_guide_006/null_home/btn_home");
				Assert.True(run.RunUntil(HomeIdle), "home after care");
				// The gacha's dialog and guides: one draw, swiped up, its card touched (a rare one's reveal waits for a touch).
				TapAll(DIALOG + "C", "tutorial_guide_007/null_gacha/Gacha", "tutorial_guide_008/null_gacha_play/1_btnSet/1_btn");
				Assert.True(run.RunUntil(() => Panel<GachaDrawLotteriesPanel>(OutGameManager.PanelID.GachaDrawLotteries)._state == GachaDrawLotteriesPanel.State.DRAW01_START2), "draw");
				Play("touch " + UI_ROOT + "gachadrawlotteriespanel/arrow_vertical > 360,1100");
				Assert.True(run.RunUntil(() => Panel<GachaResultPanel>(OutGameManager.PanelID.GachaResult)._state == GachaResultPanel.State.ACTING_WAIT_TAP), "result");
				Play("touch " + UI_ROOT + "gachadrawlotteriespanel/null_card_fry_01/null_card_all/null_card_01");
				var gacha = (GachaFlow)TBflowManager.Instance.GetTopFlow();
				Assert.True(run.RunUntil(() => {
					if (gacha._gachaOpenRare3Panel.IsActWait() || gacha._gachaOpenRare4Panel.IsActWait()) {
						Play("touch 360,640");
					}
					return Shown("gacharesultpanel/com_btn_001_next");
				}), "card");
				// Next, the gacha's Home guide and the equipment dialog; the last dialog comes on the next visit home.
				TapAll("gacharesultpanel/com_btn_001_next", "tutorial_guide_006/null_home/btn_home", DIALOG + "C", "mainmenupanel/Footer/null_start/StartButton");
				Assert.True(run.RunUntil(MissionSelectShown), "mission select again");
				TapAll("ogcombtn/btn_home", DIALOG + "C_red");
				Assert.True(run.RunUntil(HomeIdle), "home");
				Assert.Equal(4, run.User.TutorialProgress);

				// PRESENT, the header's level and AP, and the status card each open their window.
				var answers = new[] {
					("mainmenupanel/Header/null_present/Present", OutGameManager.PanelID.PresentMain, "presentpanel/GameObject/Close"),
					("ogcomheader/HeadPlate/gauge_Lv_base", OutGameManager.PanelID.OptionUser, "option_userpnl/null_close_btn/com_btn_001"),
					("ogcomheader/HeadPlate/null_HP_gauge", OutGameManager.PanelID.RecoveryAp, "shoppanel[2]/animation/close"),
					("ogcomchrinfo/CharInfoBG", OutGameManager.PanelID.StatusWindow, "statuswindow/GameObject/close"),
				};
				foreach (var (open, id, close) in answers) {
					TapAll(open);
					Assert.True(run.RunUntil(() => Panel<PanelBase>(id).active), open);
					TapAll(close);
					Assert.True(run.RunUntil(() => !Panel<PanelBase>(id).active && HomeIdle()), close);
				}

				// A relaunch logs in to the home screen with no prologue and no tutorial.
				bool prologue = false;
				run.Restart();
				Assert.True(run.RunUntil(() => {
					prologue |= At(FlowIDs.FlowID.Prologue);
					Play("tap");
					return TopFlow == FlowIDs.FlowID.MainMenu && HomeIdle();
				}, 60f), "relaunch");
				Assert.False(prologue);
				Assert.True(TutorialManager.IsTutorialFinished());
			}
		}
	}
}
