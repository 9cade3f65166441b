using System.Linq;
using brivovio;
using Flow;
using OutGame.MainMenu;
using UI;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// The care screen and the thanks scene, driven from the started game against the server
	/// stand-in; wiping goes through the stand-in's touch input.
	/// </summary>
	public class NursingTests
	{
		/// <summary>Clicks a button of the open dialog: com_btn_L (yes), com_btn_R (no) or com_btn_C.</summary>
		static void TapDialog(GameRun run, string button)
		{
			Transform btn = null;
			Assert.True(run.RunUntil(() => (btn = UIDialogManager.GameObj.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == button)) != null));
			UICamera.StandInClick(btn.gameObject);
		}

		static NursingPanel Nursing
		{
			get { return Panel<NursingPanel>(OutGameManager.PanelID.Nursing); }
		}

		static bool FlowIdle()
		{
			var flow = TBflowManager.Instance.GetTopFlow();
			return flow != null && typeof(OutGame.Nursing.NursingFlow).GetField("_state", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(flow).ToString() == "Idle";
		}

		/// <summary>The started game, from the home screen's Nursing button to the idle care screen.</summary>
		static GameRun Open(System.Action<GameRun> before = null)
		{
			var run = new GameRun(true);
			run.ToMainMenu();
			// The tutorial finished, as the login sets it, so its guides stay off the care screen.
			UserInfoManger.Instance.SetTutorialProgress(4);
			TutorialManager.Instance.Initialize();
			Assert.True(run.RunUntil(HomeIdle, 30f));
			if (before != null) {
				before(run);
			}
			Tap(Panel<PanelBase>(OutGameManager.PanelID.MainMenu), "Footer/ButtonGrid/Nursing");
			Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.Nursing) && FlowIdle() && Nursing._state == NursingPanel.State.MENU && FavoriteCharacter.Instance.IsShowCharacter()));
			return run;
		}

		/// <summary>The clean button, then yes in the care dialog.</summary>
		static void StartCare(GameRun run)
		{
			Tap(Panel<PanelBase>(OutGameManager.PanelID.NursingSumi), "sumi_btn");
			TapDialog(run, "com_btn_L");
			Assert.True(run.RunUntil(() => Nursing._state == NursingPanel.State.DIRT));
		}

		[Fact]
		public void AFullCareCleansTheCharacterOnTheServerAndTheClientAndPaysAp()
		{
			using (var run = Open()) {
				var chara = Nursing.getCurrentCharData();
				var unit = run.User.FindUnit(chara.id);
				int ap = run.User.Ap, exp = unit.tie_exp;
				StartCare(run);
				Wipe(20);
				var care = Panel<CarePanel>(OutGameManager.PanelID.NursingCare);
				Assert.True(run.RunUntil(() => care.active));
				Assert.Equal(0, unit.dirt_value);
				Assert.Equal(0, chara.dirtValue);
				Assert.All(chara.dirtData, b => Assert.Equal(0, b));
				Assert.Equal(ap - 10, run.User.Ap);
				Assert.Equal(run.User.Ap, UserInfoManger.Instance.GetUserData().ap);
				// 30 wiped off below 50 is a normal care: half of it plus 10.
				Assert.Equal(exp + 25, unit.tie_exp);
				Assert.Equal("+25", Root(care).transform.Find("Object/Txt_num_exp").GetComponent<UILabel>().text);
			}
		}

		/// <summary>A single tap on the screen, then a frame without touches.</summary>
		static void TapScreen(GameRun run)
		{
			Play("touch 10,10");
		}

		[Fact]
		public void AMissionDirtiesACleanedUnitAgainAndTheNextFullCareCleansIt()
		{
			using (var run = Open()) {
				var unit = run.User.FindUnit(Nursing.getCurrentCharData().id);
				StartCare(run);
				Wipe(20);
				Assert.True(run.RunUntil(() => { TapScreen(run); return FlowIdle() && Nursing._state == NursingPanel.State.MENU; }, 60f), "care");
				// Home, an easy mission played out (the favourite is in the party), home and the care again.
				Play("tap " + UI_ROOT + "ogcombtn/btn_home");
				Assert.True(run.RunUntil(HomeIdle), "home");
				Play("tap " + UI_ROOT + "mainmenupanel/Footer/null_start/StartButton", "tap " + UI_ROOT + "missionselectpanel/GameObject/MainSelect/nanido/yoyu");
				var start = Root(Panel<MissionSelectPanel>(OutGameManager.PanelID.MissionSelect)).transform.Find("button/start").GetComponent<UIButton>();
				Assert.True(run.RunUntil(() => MissionSelectShown() && start.isEnabled), "mission select");
				Play("tap " + UI_ROOT + "missionselectpanel/button/start");
				UIButton ok = null;
				Assert.True(run.RunUntil(() => (ok = GameObject.Find(UI_ROOT + "ingame_result/widget/com_btn_001")?.GetComponent<UIButton>()) != null, 150f), "results");
				Assert.Equal(10, unit.dirt_value);
				Assert.True(run.RunUntil(() => { TapScreen(run); return ok.isEnabled; }, 60f), "ok");
				Play("tap " + UI_ROOT + "ingame_result/widget/com_btn_001");
				Assert.True(run.RunUntil(MissionSelectShown), "mission select again");
				Play("tap " + UI_ROOT + "ogcombtn/btn_home");
				Assert.True(run.RunUntil(HomeIdle), "home again");
				Play("tap " + UI_ROOT + "mainmenupanel/Footer/ButtonGrid/Nursing");
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.Nursing) && FlowIdle() && Nursing._state == NursingPanel.State.MENU), "care again");
				Assert.Contains(Nursing.getCurrentCharData().dirtData, b => b != 0);
				StartCare(run);
				Wipe(20);
				Assert.True(run.RunUntil(() => Panel<CarePanel>(OutGameManager.PanelID.NursingCare).active));
				Assert.Equal(0, unit.dirt_value);
				Assert.Equal(2, run.User.CareCounts[unit.id]);
			}
		}

		[Fact]
		public void ACancelledCareSendsTheRemainingPercentage()
		{
			using (var run = Open()) {
				var chara = Nursing.getCurrentCharData();
				// Dirt row 5 and below is out of reach of a stroke over the top ten touch rows.
				int left = chara.dirtData.Skip(30).Count(b => b != 0);
				Assert.True(0 < left && left < chara.dirtData.Count(b => b != 0));
				StartCare(run);
				Wipe(10);
				Tap(Panel<PanelBase>(OutGameManager.PanelID.NursingStop), "btn");
				TapDialog(run, "com_btn_L");
				var care = Panel<CarePanel>(OutGameManager.PanelID.NursingCare);
				Assert.True(run.RunUntil(() => care.active));
				// Every slot of the character's dirt table counts: 20 of them.
				Assert.Equal(left * 100 / 20, run.User.FindUnit(chara.id).dirt_value);
				Assert.Equal(left * 100 / 20, chara.dirtValue);
				Assert.False(Root(care).transform.Find("Object/Grid").gameObject.activeSelf);
			}
		}

		[Fact]
		public void TooLittleApLeadsToTheApRecoveryPanel()
		{
			using (var run = Open()) {
				UserInfoManger.Instance.GetUserData().ap = 5;
				Tap(Panel<PanelBase>(OutGameManager.PanelID.NursingSumi), "sumi_btn");
				TapDialog(run, "com_btn_L");
				var recovery = Panel<RecoveryApPanel>(OutGameManager.PanelID.RecoveryAp);
				Assert.True(run.RunUntil(() => recovery.active && Nursing._state == NursingPanel.State.APRECOVERY));
			}
		}

		[Fact]
		public void ARestoreUsesTheBrushAndThePickerChangesTheCharacter()
		{
			using (var run = Open(r => {
				// The favourite in its dirty form, on both sides.
				r.User.FindUnit(1).dirt_value = 95;
				UserInfoManger.Instance.GetCharData(1).dirtValue = 95;
			})) {
				var chara = Nursing.getCurrentCharData();
				Assert.Equal(5, NursingData.getDirtLevel(chara.dirtValue));
				Tap(Panel<PanelBase>(OutGameManager.PanelID.NursingUtsushi), "utusihude_button");
				TapDialog(run, "com_btn_L");
				Assert.True(run.RunUntil(() => Nursing._state == NursingPanel.State.BOYENDVOICEWAIT || Nursing._state == NursingPanel.State.MENU && FlowIdle(), 30f));
				Assert.Equal(0, run.User.ItemNum(4));
				Assert.Equal(0, UserInfoManger.Instance.GetItemNum(4));
				Assert.Equal(0, run.User.FindUnit(1).dirt_value);
				Assert.Equal(0, chara.dirtValue);
				Assert.True(run.RunUntil(() => Nursing._state == NursingPanel.State.MENU && FlowIdle(), 30f));
				// Another character from the picker: its icons show a dirt mark, the current one not.
				Tap(Panel<PanelBase>(OutGameManager.PanelID.NursingDanshi), "danshi_sentaku_button");
				Assert.Equal(NursingPanel.State.SELECT, Nursing._state);
				var icon = Root(Nursing).transform.Find("DanshiPanel/GameObject/Scroll View").GetComponentsInChildren<UIButton>().First(b => b.transform.Find("icon_yogore_01").gameObject.activeSelf);
				UICamera.StandInClick(icon.gameObject);
				Assert.True(run.RunUntil(() => Nursing._state == NursingPanel.State.MENU));
				Assert.NotEqual(chara.charaId, Nursing.getCurrentCharData().charaId);
				Assert.Equal(Nursing.getCurrentCharData().charaId, OutGameManager.Instance.getCurrentChara());
				// The home button that the picker hid and showed again still goes home.
				Play("tap " + UI_ROOT + "ogcombtn/btn_home");
				Assert.True(run.RunUntil(HomeIdle), "home");
			}
		}

		[Fact]
		public void AThirdFullCareFromHalfDirtyIsGreatAndPlaysTheThanksSceneThenComesBack()
		{
			using (var run = Open(r => {
				r.User.CareCounts[1] = 2;
				r.User.FindUnit(1).dirt_value = 50;
				UserInfoManger.Instance.GetCharData(1).dirtValue = 50;
			})) {
				var chara = Nursing.getCurrentCharData();
				int souls = run.User.ItemNum(1);
				StartCare(run);
				Wipe(20);
				// Fully clean from 50: great, half of it plus 20.
				var great = Panel<CareGreatPanel>(OutGameManager.PanelID.NursingCareGreat);
				Assert.True(run.RunUntil(() => great.active));
				Assert.Equal("+45", Root(great).transform.Find("Object/Txt_num_exp").GetComponent<UILabel>().text);
				// The result and the bond rank-up each stay up for 7 s before a tap closes them.
				var kansha = Panel<KanshaPanel>(OutGameManager.PanelID.KanshaPanel);
				Assert.True(run.RunUntil(() => { TapScreen(run); return At(FlowIDs.FlowID.Thanks) && kansha.active; }, 40f));
				Assert.Equal(souls + 100, run.User.ItemNum(1));
				Assert.Equal(souls + 100, UserInfoManger.Instance.GetItemNum(1));
				var dialog = Panel<KanshaDialogPanel>(OutGameManager.PanelID.KanshaDialog);
				Assert.True(run.RunUntil(() => { TapScreen(run); return dialog.active; }, 30f));
				Tap(dialog, "animation/button");
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.Nursing) && FlowIdle() && Nursing._state == NursingPanel.State.MENU));
				Assert.Equal(chara.charaId, Nursing.getCurrentCharData().charaId);
			}
		}

		[Fact]
		public void AFailedCareLeavesForTheHomeScreen()
		{
			using (var run = Open()) {
				// The server has no AP left, the client still thinks it has.
				run.User.Ap = 0;
				StartCare(run);
				Wipe(20);
				TapDialog(run, "com_btn_C");
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.MainMenu)));
				Assert.Equal(30, run.User.FindUnit(Nursing.getCurrentCharData().id).dirt_value);
			}
		}

		[Fact]
		public void DirtLevelsAndSpotsFollowTheMasterTables()
		{
			using (var run = Open()) {
				// DirtParam thresholds 10, 30, 50, 70, 90.
				Assert.Equal(new[] { 0, 1, 1, 2, 4, 5 }, new[] { 9, 10, 29, 30, 89, 90 }.Select(NursingData.getDirtLevel).ToArray());
				// Character 1's dirt table allows the 20 slots of columns 2 and 3; patterns are rows 1..3.
				for (int n = 0; n < 100; n++) {
					var c = new UserInfoManger.CHAR_DATA { charaId = 1, dirtValue = 30, dirtData = new System.Collections.Generic.List<byte>() };
					NursingData.addDirtLevelData(c);
					Assert.Equal(60, c.dirtData.Count);
					// 20 slots at threshold 30: (20 * 30 + 76) / 100 = 6 spots.
					Assert.Equal(6, c.dirtData.Count(b => b != 0));
					Assert.All(Enumerable.Range(0, 60).Where(i => c.dirtData[i] != 0), i => Assert.InRange(i % 6, 2, 3));
					Assert.All(c.dirtData.Where(b => b != 0), b => Assert.InRange(b, 1, 3));
					// A lower level clears the spots and draws (20 * 10 + 76) / 100 = 2 again.
					c.dirtValue = 10;
					NursingData.addDirtLevelData(c);
					Assert.Equal(2, c.dirtData.Count(b => b != 0));
				}
			}
		}
	}
}
