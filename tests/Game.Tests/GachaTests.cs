using System.Linq;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using OutGame.Gacha;
using OutGame.MainMenu;
using UI;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// The gacha (draw once, ten times, again) and the character unlock reveal, driven from the
	/// started game against the server stand-in.
	/// </summary>
	public class GachaTests
	{
		/// <summary>The started game, on the idle home screen.</summary>
		static GameRun Home(out MainMenuFlow flow)
		{
			var run = new GameRun(true);
			run.ToMainMenu();
			flow = (MainMenuFlow)TBflowManager.Instance.GetTopFlow();
			Assert.True(run.RunUntil(HomeIdle, 30f));
			return run;
		}

		/// <summary>The home screen's gacha button, up to the gacha menu.</summary>
		static GameRun Gacha(out GachaFlow gacha)
		{
			MainMenuFlow home;
			var run = Home(out home);
			UICamera.StandInClick(Root(Panel<PanelBase>(OutGameManager.PanelID.MainMenu)).transform.Find("Footer/ButtonGrid/Gacha").gameObject);
			Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.Gacha), 20f));
			gacha = (GachaFlow)TBflowManager.Instance.GetTopFlow();
			var menu = Panel<GachaPanel>(OutGameManager.PanelID.GachaMain);
			Assert.True(run.RunUntil(() => menu.active && menu._state == GachaPanel.State.MENU, 20f));
			return run;
		}

		static NwoGachaButtonData Button(GachaFlow gacha, int cards)
		{
			return gacha.GetGachaDatas()[0].gacha_button.First(b => b.obtain_card_num == cards);
		}

		/// <summary>Clicks the draw button of the first page for this many cards.</summary>
		static void Draw(GachaFlow gacha, int cards)
		{
			var page = Root(Panel<GachaPanel>(OutGameManager.PanelID.GachaMain)).transform.Find("UIset/p0");
			var buttons = page.GetComponentsInChildren<UIButton>();
			UICamera.StandInClick(buttons[gacha.GetGachaDatas()[0].gacha_button.IndexOf(Button(gacha, cards))].gameObject);
		}

		/// <summary>Clicks the open dialog's button (com_btn_L yes, com_btn_R no, com_btn_C ok).</summary>
		static void DialogButton(GameRun run, string name)
		{
			Assert.True(run.RunUntil(() => UIDialogManager.Instance.IsShowDialog(), 10f));
			var button = UIDialogManager.GameObj.GetComponentsInChildren<Transform>().First(t => t.name == name);
			UICamera.StandInClick(button.gameObject);
		}

		/// <summary>One touch from the lower left to the upper right: the swipe of both draws.</summary>
		static void Swipe(GameRun run)
		{
			Play("touch 100,100 > 600,1000");
		}

		/// <summary>Runs until the condition, with a tap whenever a rare card panel waits for one.</summary>
		static bool RunTapping(GameRun run, GachaFlow gacha, System.Func<bool> condition)
		{
			return run.RunUntil(() => {
				if (gacha._gachaOpenRare3Panel.IsActWait() || gacha._gachaOpenRare4Panel.IsActWait()) {
					Input.StandInSetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(360, 640) });
				}
				return condition();
			}, 30f);
		}

		[Fact]
		public void SingleDrawPaysOnTheServerAddsTheCardAndItsMenuStillGoesHome()
		{
			GachaFlow gacha;
			using (var run = Gacha(out gacha)) {
				int stones = run.User.FreeCash + run.User.PaidCash;
				int cards = run.User.Cards.Count;
				Draw(gacha, 1);
				DialogButton(run, "com_btn_L");
				var lottery = Panel<GachaDrawLotteriesPanel>(OutGameManager.PanelID.GachaDrawLotteries);
				Assert.True(run.RunUntil(() => lottery._state == GachaDrawLotteriesPanel.State.DRAW01_START2, 20f));

				Assert.Equal(stones - 30, run.User.FreeCash + run.User.PaidCash);
				Assert.Equal(cards + 1, run.User.Cards.Count);
				Assert.Equal(cards + 1, UserInfoManger.Instance.GetCardNum());
				Assert.Equal(stones - 30, UserInfoManger.Instance.GetDiamond());
				Assert.Equal(run.User.Cards.Last().card_id, gacha.gachaResult[0].card_id);

				Swipe(run);
				var result = Panel<GachaResultPanel>(OutGameManager.PanelID.GachaResult);
				Assert.True(run.RunUntil(() => result._state == GachaResultPanel.State.ACTING_WAIT_TAP, 20f));
				Assert.True(result.active);

				// The card touched, then back on the menu: the common home button goes home again.
				Play("touch 360,640");
				Assert.True(RunTapping(run, gacha, () => result._state == GachaResultPanel.State.ACTING_OPENCARD_DONE));
				UICamera.StandInClick(Root(result).transform.Find("com_btn_001_next").gameObject);
				var menu = Panel<GachaPanel>(OutGameManager.PanelID.GachaMain);
				Assert.True(run.RunUntil(() => menu.active && menu._state == GachaPanel.State.MENU, 20f));
				Play("tap " + UI_ROOT + "ogcombtn/btn_home");
				Assert.True(run.RunUntil(HomeIdle, 30f));
			}
		}

		[Fact]
		public void TenDrawOffersAgainThenRefusesWhenStonesRunOut()
		{
			GachaFlow gacha;
			using (var run = Gacha(out gacha)) {
				run.User.FreeCash = 600;
				run.User.PaidCash = 0;
				var result = Panel<GachaResultPanel>(OutGameManager.PanelID.GachaResult);
				var lottery = Panel<GachaDrawLotteriesPanel>(OutGameManager.PanelID.GachaDrawLotteries);
				var allShow = Root(result).transform.Find("com_btn_001").gameObject;
				var next = Root(result).transform.Find("com_btn_001_next").gameObject;
				Draw(gacha, 10);
				DialogButton(run, "com_btn_L");

				for (int draw = 0; draw < 2; draw++) {
					Assert.True(run.RunUntil(() => lottery._state == GachaDrawLotteriesPanel.State.DRAW10_START2, 20f));
					Swipe(run);
					Assert.True(run.RunUntil(() => result._state == GachaResultPanel.State.ACTING_WAIT_TAP, 20f));
					Assert.Equal(10, gacha.gachaResult.Count);
					UICamera.StandInClick(allShow);
					Assert.True(RunTapping(run, gacha, () => result._state == GachaResultPanel.State.ACTING_OPENCARD_DONE));
					UICamera.StandInClick(next);
					if (draw == 0) {
						// 300 stones left: "again?"
						Assert.True(run.RunUntil(() => result._state == GachaResultPanel.State.ACTING_ASK_MORE, 10f));
						DialogButton(run, "com_btn_L");
					} else {
						// None left: back to the menu without asking.
						var menu = Panel<GachaPanel>(OutGameManager.PanelID.GachaMain);
						Assert.True(run.RunUntil(() => menu.active && menu._state == GachaPanel.State.MENU, 20f));
						Assert.False(gacha.CanTryMore());
					}
				}
				Assert.Equal(0, run.User.FreeCash + run.User.PaidCash);
				Assert.Equal(0, UserInfoManger.Instance.GetDiamond());
				Assert.Equal(run.User.Cards.Count, UserInfoManger.Instance.GetCardNum());
			}
		}

		[Fact]
		public void CardLooksFollowRarityAndAgainNeedsTenDrawStonesAndRoom()
		{
			GachaFlow gacha;
			using (var run = Gacha(out gacha)) {
				gacha.SetCardLooks(new[] { 1, 2, 3, 4 }.Select(r => new NwoGachaResultData { card_id = r, rarity = r }).ToList());
				Assert.Equal(new[] { 0, 0, 1, 2 }, gacha.cardUraId);
				Assert.Equal(new[] { 0, 1, 2, 2 }, gacha.cardGlowColors);
				Assert.True(gacha.isJizou);

				var user = UserInfoManger.Instance;
				user.SetFreeDiamond(1000);
				user.SetPaymentDiamond(0);
				Draw(gacha, 1);
				Assert.False(gacha.CanTryMore());
				DialogButton(run, "com_btn_R");
				var menu = Panel<GachaPanel>(OutGameManager.PanelID.GachaMain);
				Assert.True(run.RunUntil(() => !UIDialogManager.Instance.IsShowDialog(), 10f));

				Draw(gacha, 10);
				Assert.True(gacha.CanTryMore());
				user.SetFreeDiamond(299);
				Assert.False(gacha.CanTryMore());
				user.SetFreeDiamond(300);
				int holder = user.GetCardHolderNum();
				user.GetUserData().cardHolderNum = user.GetCardNum() + 9;
				Assert.False(gacha.CanTryMore());
				user.GetUserData().cardHolderNum = holder;

				// The server holds too few stones: its refusal is shown, nothing is drawn.
				run.User.FreeCash = 299;
				int cards = run.User.Cards.Count;
				DialogButton(run, "com_btn_L");
				Assert.True(run.RunUntil(() => UIDialogManager.Instance.IsShowDialog() && UIDialogManager.GameObj.GetComponentsInChildren<Transform>().Any(t => t.name == "com_btn_C"), 20f));
				DialogButton(run, "com_btn_C");
				Assert.True(run.RunUntil(() => !UIDialogManager.Instance.IsShowDialog(), 10f));
				Assert.Equal(cards, run.User.Cards.Count);
				Assert.Equal(299, run.User.FreeCash);
				Assert.True(menu.active);
				Draw(gacha, 1);
				Assert.True(run.RunUntil(() => UIDialogManager.Instance.IsShowDialog(), 10f));
			}
		}

		/// <summary>The status window of a locked character, and its unlock button.</summary>
		static void Unlock(GameRun run, int chara)
		{
			// The formation's box icons hold the owned characters by id, then the locked ones: here
			// character n is the n-th.
			Play("tap " + UI_ROOT + "mainmenupanel/Footer/ButtonGrid/Formation", "tap " + UI_ROOT + "formationwindow2/GameObject/Scroll View/chara_Grid_01(Clone)/ogComChrSele_01(Clone)[" + chara + "]");
			var status = Panel<StatusWindow>(OutGameManager.PanelID.StatusWindow);
			Assert.True(run.RunUntil(() => status.active && status.IsLoadEnd, 20f));
			UICamera.StandInClick(Root(status).transform.Find("GameObject/unlock_button").gameObject);
		}

		[Fact]
		public void TheUnitsAnUnlockBringsToTheDeviceComeWithTheirDirt()
		{
			MainMenuFlow home;
			using (var run = Home(out home)) {
				// The server holds unit 3 back from a relaunch's login and gives it, cared, after it: the
				// unlock's reply is the first to bring it to this device, and brings its dirt.
				var three = run.User.FindUnit(3);
				run.User.Units.Remove(three);
				run.Restart();
				run.ToMainMenu();
				Assert.True(run.RunUntil(HomeIdle, 30f));
				three.dirt_data = "{0,3,1}";
				run.User.Units.Add(three);
				Unlock(run, 4);
				Assert.True(run.RunUntil(() => UserInfoManger.Instance.GetCharIdList().Contains(4), 30f));
				Assert.Equal(new byte[] { 0, 3, 1 }, UserInfoManger.Instance.GetCharData(3).dirtData);
			}
		}

		[Fact]
		public void UnlockFromTheStatusWindowAddsTheUnitAndPlaysTheReveal()
		{
			MainMenuFlow home;
			using (var run = Home(out home)) {
				const int chara = 4;
				int souls = run.User.ItemNum(1);
				Assert.Null(run.User.FindUnit(chara));
				Unlock(run, chara);
				var open = Panel<CharaOpenPanel>(OutGameManager.PanelID.CharaOpenPanel);
				Assert.True(run.RunUntil(() => open.IsPlayed, 30f));
				Assert.NotNull(run.User.FindUnit(chara));
				Assert.Equal(souls - 100, run.User.ItemNum(1));
				Assert.Contains(chara, UserInfoManger.Instance.GetCharIdList());
				Assert.Equal(souls - 100, UserInfoManger.Instance.GetSoulNum());
				Assert.False(Panel<StatusWindow>(OutGameManager.PanelID.StatusWindow).active);

				Play("touch 360,640");
				Assert.True(run.RunUntil(() => !open.active && open.CharacterId == 0, 20f));
			}
		}
	}
}
