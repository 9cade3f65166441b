/*
 * Drives the started game to its idle home screen and checks presents, beginner missions, the
 * tutorial, the status window, the favourite, renames, menu buttons, the login bonus, the banner,
 * notices and the profile. Each check is made against the client state in UserInfoManger and the
 * server's user in run.User. Most tests build their run through Home and end it with its using
 * block. Each step taps a panel path or clicks a found transform, then asserts that RunUntil
 * reached a condition, so later asserts see the settled state. Private fields of managers and
 * panels are read by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using brivovio;
using Flow;
using OutGame.MainMenu;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// The home screen and what hangs off it, driven from the started game against the server
	/// stand-in.
	/// </summary>
	public class HomeTests
	{
		/// <summary>
		/// Reads private instance fields such as _tutorialDlg, _voice and _webDialog. A renamed
		/// field makes GetField return null, and the chained GetValue then throws.
		/// </summary>
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>
		/// The started game, on the idle home screen. The tutorial is set finished as the login does
		/// (its dialog and guides would cover the home screen and the status card ignores taps).
		/// </summary>
		static GameRun Home(bool tutorial = false)
		{
			// The run is built with its server, so run.User holds the server side of every later
			// request.
			var run = new GameRun(true);
			run.ToMainMenu();
			if (!tutorial) {
				// Initialize comes after the progress is set, so the tutorial state is rebuilt
				// from 4. With tutorial: true both calls are skipped and the new user's tutorial
				// runs.
				UserInfoManger.Instance.SetTutorialProgress(4);
				TutorialManager.Instance.Initialize();
			}
			// A limit of 30 is given here, while the later waits in this class pass none.
			Assert.True(run.RunUntil(HomeIdle, 30f));
			return run;
		}

		/// <summary>
		/// Returns the active children of the grid found under the panel root, in sibling order.
		/// Inactive rows are dropped, so the count matches what is shown. The present test indexes
		/// this list by a present's position in run.User.Presents. A missing grid path makes g
		/// null, and childCount then throws.
		/// </summary>
		static List<Transform> Rows(UI.PanelBase panel, string grid)
		{
			Transform g = Root(panel).transform.Find(grid);
			return Enumerable.Range(0, g.childCount).Select(i => g.GetChild(i)).Where(t => t.gameObject.activeSelf).ToList();
		}

		[Fact]
		public void HomeInfoSetsTheBadgesAndShowsTheFavourite()
		{
			using (var run = Home()) {
				var panel = Panel<UI.MainMenuPanel>(OutGameManager.PanelID.MainMenu);
				Assert.True(panel.active);
				// The server user must hold at least one present, and the client's count must
				// already equal it once home is idle.
				int presents = run.User.Presents.Count;
				Assert.True(presents > 0);
				Assert.Equal((uint)presents, UserInfoManger.Instance.GetPresentNum());
				Transform badge = Root(panel).transform.Find("Header/null_present/Present/NumOfNotice");
				// The badge is waited for separately because it may turn on after the idle check;
				// only then is its label compared.
				Assert.True(run.RunUntil(() => badge.gameObject.activeSelf));
				Assert.Equal(presents.ToString(), badge.GetComponent<UILabel>().text);
				Assert.True(Root(panel).transform.Find("Header/null_Beginner/Beginner").gameObject.activeSelf);
				Assert.True(FavoriteCharacter.Instance.IsShowCharacter());
				Assert.Equal(UserInfoManger.Instance.GetFavoriteCharId(), FavoriteCharacter.Instance.FavoriteCharacterId);
			}
		}

		[Fact]
		public void ReceivingAPresentAddsItsItemAndEmptiesItOnTheServer()
		{
			using (var run = Home()) {
				var main = Panel<UI.MainMenuPanel>(OutGameManager.PanelID.MainMenu);
				var present = Panel<UI.PresentPanel>(OutGameManager.PanelID.PresentMain);
				// First throws if no present has category 4, so the server data must hold one.
				GameServer.PresentData gift = run.User.Presents.First(p => p.category_id == 4);
				// The present's index in the server list is used as the row index, which assumes
				// the grid lists presents in the server's order.
				int index = run.User.Presents.IndexOf(gift);
				int before = UserInfoManger.Instance.GetItemNum(gift.item_id);
				Tap(main, "Header/null_present/Present");
				// Waits until the grid shows one active row per server present, so the index above
				// is valid.
				Assert.True(run.RunUntil(() => present.active && Rows(present, "GameObject/Scroll View/Grid").Count == run.User.Presents.Count));

				// Clicking the row's own button receives just that present. The result dialog is
				// closed before anything is checked.
				UICamera.StandInClick(Rows(present, "GameObject/Scroll View/Grid")[index].Find("button").gameObject);
				CloseDialog(run);
				Assert.DoesNotContain(run.User.Presents, p => p.id == gift.id);
				// The item count grows by the present's item_num. For example, holding 5 and
				// receiving a present of 3 gives 8.
				Assert.Equal(before + gift.item_num, UserInfoManger.Instance.GetItemNum(gift.item_id));
				// The client's present count follows the server's list after the removal.
				Assert.Equal((uint)run.User.Presents.Count, UserInfoManger.Instance.GetPresentNum());

				Tap(present, "GameObject/Close");
				Assert.True(run.RunUntil(HomeIdle));
			}
		}

		[Fact]
		public void ReceivingAllPresentsPaysStonesAndCards()
		{
			using (var run = Home()) {
				var main = Panel<UI.MainMenuPanel>(OutGameManager.PanelID.MainMenu);
				var present = Panel<UI.PresentPanel>(OutGameManager.PanelID.PresentMain);
				// Stones are the summed item_num of item_id 2 presents outside category 14. Each
				// category 14 present adds one card, whatever its item_num. For example, item 2
				// presents of 50 and 30 plus two category 14 presents expect diamonds +80 and
				// cards +2.
				int stones = run.User.Presents.Where(p => p.item_id == 2 && p.category_id != 14).Sum(p => p.item_num);
				int cards = run.User.Presents.Count(p => p.category_id == 14);
				long diamonds = UserInfoManger.Instance.GetDiamond();
				int cardNum = UserInfoManger.Instance.GetCardNum();
				Tap(main, "Header/null_present/Present");
				Assert.True(run.RunUntil(() => present.active && Rows(present, "GameObject/Scroll View/Grid").Count > 0));

				// This button receives every present at once, so the server list must end empty.
				Tap(present, "GameObject/button");
				CloseDialog(run);
				Assert.Empty(run.User.Presents);
				Assert.Equal(diamonds + stones, UserInfoManger.Instance.GetDiamond());
				Assert.Equal(cardNum + cards, UserInfoManger.Instance.GetCardNum());
				Assert.Equal(0u, UserInfoManger.Instance.GetPresentNum());
			}
		}

		[Fact]
		public void ARefusedReceiptShowsTheErrorAndKeepsTheBoxOpen()
		{
			using (var run = Home()) {
				var main = Panel<UI.MainMenuPanel>(OutGameManager.PanelID.MainMenu);
				var present = Panel<UI.PresentPanel>(OutGameManager.PanelID.PresentMain);
				Tap(main, "Header/null_present/Present");
				Assert.True(run.RunUntil(() => present.active && Rows(present, "GameObject/Scroll View/Grid").Count > 0));
				// The item list is copied before the attempt so the later compare can see whether
				// any count changed.
				Dictionary<int, int> items = new Dictionary<int, int>(UserInfoManger.Instance.GetUserData().itemList);
				// The presents expire on the server while the box is open.
				foreach (var p in run.User.Presents) {
					// Only the server's copies are changed. The rows the box already loaded stay
					// shown and clickable.
					p.period = 0;
				}

				UICamera.StandInClick(Rows(present, "GameObject/Scroll View/Grid")[0].Find("button").gameObject);
				CloseDialog(run);
				// No item count moved, and after the error dialog the box is still open.
				Assert.Equal(items, UserInfoManger.Instance.GetUserData().itemList);
				Assert.True(present.active);
				Tap(present, "GameObject/Close");
				Assert.True(run.RunUntil(HomeIdle));
				// Closing the box still leaves the flow on the main menu, not the title.
				Assert.True(At(FlowIDs.FlowID.MainMenu));
			}
		}

		[Fact]
		public void AnUnknownUserIsSentBackToTheTitle()
		{
			using (var run = Home()) {
				// The server no longer knows this device's user: its error has control code 1.
				UserInfoManger.Instance.SetUUID("unknown-device");
				// Opening the present box serves only to send a request with the unknown UUID. The
				// error dialog follows, and closing it leads to Title.
				Tap(Panel<UI.MainMenuPanel>(OutGameManager.PanelID.MainMenu), "Header/null_present/Present");
				CloseDialog(run);
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.Title)));
			}
		}

		[Fact]
		public void ANewUsersTutorialLeadsFromHomeToTheMissions()
		{
			using (var run = Home(tutorial: true)) {
				Assert.True(TutorialManager.IsTutorial(TutorialManager.Flow.MainMenu));
				// The tutorial dialog is read from TutorialManager's private field, since the test
				// needs its buttons.
				var dialog = (UI.PanelBase)typeof(TutorialManager).GetField("_tutorialDlg", Private).GetValue(TutorialManager.Instance);
				// The pages are turned to the last one, whose centre button closes the dialog.
				Assert.True(run.RunUntil(() => {
					GameObject close = Active(Root(dialog).transform, "button_C");
					UICamera.StandInClick(close ?? Active(Root(dialog).transform, "button_R"));
					// The frame that finds an active button_C clicks it and ends the wait. Every
					// earlier frame clicks button_R instead. A null from Active means that button
					// is not shown.
					return close != null;
				}));
				UI.PanelBase guide = null;
				// The guide field is read again each frame and checked for null before active, as
				// it need not be set when the dialog closes.
				Assert.True(run.RunUntil(() => (guide = (UI.PanelBase)typeof(TutorialManager).GetField("_tutorialGuide", Private).GetValue(TutorialManager.Instance)) != null && guide.active));

				Tap(guide, "null_start/StartButton");
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.MissionSelect)));
			}
		}

		[Fact]
		public void ABeginnerMissionIsAchievedThenItsRewardReceived()
		{
			using (var run = Home()) {
				var main = Panel<UI.MainMenuPanel>(OutGameManager.PanelID.MainMenu);
				var window = Panel<UI.BeginnerMissionWindow>(OutGameManager.PanelID.BeginnerMissionWindow);
				long diamonds = UserInfoManger.Instance.GetDiamond();
				Tap(main, "Header/null_Beginner/Beginner");
				Assert.True(run.RunUntil(() => window.active && window._missionList.Count > 0));
				// The first mission's id is kept so later checks find it by id rather than by
				// position.
				int first = window._missionList[0].mission_id;

				// The first click on the first row achieves the mission: state 1 in the window
				// list and on the server, and a beginner count of 1.
				UICamera.StandInClick(Rows(window, "animation/Mission_List/Scroll View/Grid_mission")[0].gameObject);
				Assert.True(run.RunUntil(() => window._missionList.Any(m => m.mission_id == first && m.state == 1)));
				Assert.Equal(1u, run.User.Beginners[first].state);
				Assert.Equal(1u, UserInfoManger.Instance.GetBeginnerNum());

				// A second click on the same row receives the reward. That gives state 2, 10 more
				// diamonds and a beginner count back to 0.
				UICamera.StandInClick(Rows(window, "animation/Mission_List/Scroll View/Grid_mission")[0].gameObject);
				CloseDialog(run);
				Assert.Equal(2u, run.User.Beginners[first].state);
				Assert.Equal(diamonds + 10, UserInfoManger.Instance.GetDiamond());
				Assert.Equal(0u, UserInfoManger.Instance.GetBeginnerNum());

				Tap(window, "animation/close");
				Assert.True(run.RunUntil(HomeIdle));
			}
		}

		/// <summary>
		/// Opens the status window for a character. The favourite is opened by tapping the common
		/// character card, and any other id by setting TargetCharId and showing the window
		/// directly. It returns only once the window is active and loaded.
		/// </summary>
		static UI.StatusWindow OpenStatus(GameRun run, int charId)
		{
			var status = Panel<UI.StatusWindow>(OutGameManager.PanelID.StatusWindow);
			if (charId == UserInfoManger.Instance.GetFavoriteCharId()) {
				Tap(Panel<UI.ogComChrInfo>(OutGameManager.PanelID.CommonCharInfo), "CharInfoBG");
			} else {
				// TargetCharId is set before Show so the window loads that character and not the
				// last one.
				status.TargetCharId = charId;
				OutGameManager.Instance.Show(OutGameManager.PanelID.StatusWindow, false, 0);
			}
			Assert.True(run.RunUntil(() => status.active && status.IsLoadEnd));
			return status;
		}

		[Fact]
		public void ARenameReachesTheServerAndARefusedOneIsRestored()
		{
			using (var run = Home()) {
				int charId = UserInfoManger.Instance.GetFavoriteCharId();
				var status = OpenStatus(run, charId);
				UIInput input = Root(status).transform.Find("GameObject/common/profile_status/Status/nickname/pen").GetComponent<UIInput>();

				input.value = "Mimi";
				input.Submit();
				// The wait needs both the finished status and the server's unit nickname, so the
				// client check below runs after the reply.
				Assert.True(run.RunUntil(() => OutGameManager.Instance.Status.isFinished && run.User.Units.First(u => u.unit_id == charId).nickname == "Mimi"));
				Assert.Equal("Mimi", UserInfoManger.Instance.GetCharData(charId).nickName);

				// A blank name is refused. After its dialog the server keeps Mimi, and the input
				// shows Mimi again.
				input.value = "   ";
				input.Submit();
				CloseDialog(run);
				Assert.True(OutGameManager.Instance.Status.isFinished);
				Assert.Equal("Mimi", run.User.Units.First(u => u.unit_id == charId).nickname);
				Assert.Equal("Mimi", input.value);
			}
		}

		[Fact]
		public void TheFavouriteIsChangedAndShownAtHomeAndARefusalKeepsTheOldOne()
		{
			using (var run = Home()) {
				int fav = UserInfoManger.Instance.GetFavoriteCharId();
				int other = UserInfoManger.Instance.GetCharIdList().First(id => id != fav);
				var status = OpenStatus(run, other);
				// The server does not know the unit: the change is refused and the old favourite stays.
				GameServer.UnitData unit = run.User.Units.First(u => u.unit_id == other);
				// The unit object is kept so it can be added back unchanged for the second
				// attempt.
				run.User.Units.Remove(unit);
				Tap(status, "GameObject/common/home_entry/btn");
				CloseDialog(run);
				Assert.True(OutGameManager.Instance.Status.isFinished);
				Assert.Equal(fav, UserInfoManger.Instance.GetFavoriteCharId());

				run.User.Units.Add(unit);
				Tap(status, "GameObject/common/home_entry/btn");
				// FavUnit holds the unit's id, not the character id, hence the compare with
				// GetCharData(other).id.
				Assert.True(run.RunUntil(() => OutGameManager.Instance.Status.isFinished && run.User.FavUnit == UserInfoManger.Instance.GetCharData(other).id));
				Assert.Equal(other, UserInfoManger.Instance.GetFavoriteCharId());
				Assert.True(run.RunUntil(() => FavoriteCharacter.Instance.FavoriteCharacterId == other && FavoriteCharacter.Instance.IsShowCharacter()));
			}
		}

		[Fact]
		public void EachButtonReachesItsFlow()
		{
			// Each entry pairs a main menu button path with the flow it must open.
			var buttons = new (string path, FlowIDs.FlowID flow)[] {
				("Footer/null_start/StartButton", FlowIDs.FlowID.MissionSelect),
				("Header/null_Config/Config", FlowIDs.FlowID.Option),
				("Footer/ButtonGrid/Story", FlowIDs.FlowID.Story),
				("Footer/ButtonGrid/Nursing", FlowIDs.FlowID.Nursing),
				("Footer/ButtonGrid/Shop", FlowIDs.FlowID.Shop),
				("Footer/ButtonGrid/Gacha", FlowIDs.FlowID.Gacha),
				("Footer/ButtonGrid/Formation", FlowIDs.FlowID.Formation),
			};
			using (var run = Home()) {
				var main = Panel<UI.MainMenuPanel>(OutGameManager.PanelID.MainMenu);
				foreach (var b in buttons) {
					Tap(main, b.path);
					// The path is passed as the failure message, naming the button that did not
					// reach its flow.
					Assert.True(run.RunUntil(() => At(b.flow)), b.path);
					// Flow info 1 must be the main menu, the flow under the opened one, so
					// ReturnFlow comes back home before the next button.
					Assert.Equal(FlowIDs.FlowID.MainMenu, TBflowManager.Instance.GetFlowInfo(1).GetFlowID());
					TBflowManager.Instance.ReturnFlow();
					Assert.True(run.RunUntil(HomeIdle), b.path);
				}

				// The header's diamond "+" opens the shop as well.
				Tap(Panel<UI.ogComHeader>(OutGameManager.PanelID.CommonHeader), "HeadPlate/NumOfDiamond/DiamondPlusButton");
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.Shop)));
			}
		}

		[Fact]
		public void TheStatusWindowTreeButtonOpensTheTreeAndReturnReopensIt()
		{
			using (var run = Home()) {
				int charId = UserInfoManger.Instance.GetFavoriteCharId();
				var status = OpenStatus(run, charId);
				Tap(status, "GameObject/common/profile_status/Status/common_button/Grid/tree_button");
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.RewardTree)));

				// This is set before ReturnFlow. The test then expects the return home to reopen
				// the status window on the same character.
				TBflowManager.Instance.nextFlowNeedOpenWindows = OutGameManager.PanelID.StatusWindow;
				TBflowManager.Instance.ReturnFlow();
				Assert.True(run.RunUntil(() => HomeIdle() && status.active && status.IsLoadEnd));
				Assert.Equal(charId, OutGameManager.Instance.getCurrentChara());

				// The reopened window's equip button is then checked to reach its flow.
				Tap(status, "GameObject/common/profile_status/Status/common_button/Grid/equip_button");
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.Equip)));
			}
		}

		[Fact]
		public void TheVoiceListShowsTheVoicesTheServerReleased()
		{
			using (var run = Home()) {
				int charId = UserInfoManger.Instance.GetFavoriteCharId();
				var status = OpenStatus(run, charId);
				Tap(status, "GameObject/common/profile_status/Status/common_button/Grid/voice_button");
				object voice = typeof(UI.StatusWindow).GetField("_voice", Private).GetValue(status);
				// The list is fetched once and held by reference, so the wait below sees it fill
				// when the server reply lands.
				var released = (List<int>)voice.GetType().GetField("_releaseVoiceList", Private).GetValue(voice);
				// Every voice of the character is unlocked in the table, so the server releases them all.
				var table = brivovio.TBDBManager.Instance._voiceListAccessor;
				// Expected holds the table row indexes whose character is charId, in row order.
				// For example, rows 4, 5 and 9 for a character with three voices. Released must
				// match exactly, order included.
				var expected = Enumerable.Range(0, (int)table.GetSize()).Where(r => table.get_character(r) == charId).ToList();
				Assert.NotEmpty(expected);
				Assert.True(run.RunUntil(() => OutGameManager.Instance.Status.isFinished && released.Count > 0));
				Assert.Equal(expected, released);
			}
		}

		[Fact]
		public void ALoginOnALaterDayShowsTheBonusWindowOnce()
		{
			using (var run = Home()) {
				// The next launch comes a day later, with the tutorial done on the server.
				GameServer.UserState user = run.User;
				// LastLogin is moved back by 24 × 3600, one day if it counts seconds, so the
				// restart is a later day.
				user.LastLogin -= 24 * 3600;
				user.TutorialProgress = 4;
				run.Restart();
				run.ToMainMenu();
				// LoginDays[1] reaching 2 shows the restart counted a second login day.
				Assert.Equal(2, user.LoginDays[1]);

				var window = Panel<UI.LoginBonusWindow>(OutGameManager.PanelID.LoginBonusWin);
				Assert.True(run.RunUntil(() => window.active, 30f));
				// The displayed flag is still false while the window is up, and only turns true
				// once it has been dismissed.
				Assert.False(UserInfoManger.Instance.GetUserData().participateStatusData.IsDisplayed);
				// Each tap moves the window on, until it closes and the home screen is idle.
				Assert.True(run.RunUntil(() => {
					UICamera.StandInClick(Root(window).transform.Find("null_col").gameObject);
					return HomeIdle();
				}, 30f));
				Assert.False(window.active);
				Assert.True(UserInfoManger.Instance.GetUserData().participateStatusData.IsDisplayed);

				// Coming home again does not show it again.
				TBflowManager.Instance.nextFlowID = FlowIDs.FlowID.MainMenu;
				TBflowManager.Instance.JumpFlow();
				Assert.True(run.RunUntil(() => !HomeIdle()));
				Assert.True(run.RunUntil(HomeIdle));
				Assert.False(window.active);
			}
		}

		/// <summary>
		/// A login bonus event wraps the login count over its days only when its table row repeats:
		/// the fourth login of a repeating three-day event is its first day again, and the first
		/// login of a one-day event that does not repeat is its day.
		/// </summary>
		[Fact]
		public void ALoginBonusWrapsItsDaysOnlyWhenItsEventRepeats()
		{
			// Row 0 lasts 3 days and repeats; row 1 lasts 1 day and does not. Reason 0 pays 10, 20
			// and 30 on days 1 to 3, and reason 1 pays 40 on day 1.
			var tables = DBaccessor.DBTable.ParseAll(
				"[LoginBonusTable]\n#\tdisply_type\tui_id\tnum_days\trepeat\tstart_datetime\tend_datetime\n0\t1\t1\t3\t1\t\t\n1\t1\t1\t1\t0\t\t\n" +
				"[LoginBonusDistribution]\n#\treason\tdate_n\titem_category\titem_id\titem_num\n0\t0\t1\t2\t1\t10\n1\t0\t2\t2\t1\t20\n2\t0\t3\t2\t1\t30\n3\t1\t1\t2\t1\t40\n");
			// Both accessors are replaced, so the bonus classes below read only these rows.
			TBDBManager.Instance._loginBonusTableAccessor = new DBaccessor.LoginBonusTable_accessor(tables["LoginBonusTable"]);
			TBDBManager.Instance._loginBonusDistributionAccessor = new DBaccessor.LoginBonusDistribution_accessor(tables["LoginBonusDistribution"]);

			var repeating = new UserInfoManger.PARTICIPATE_STATUS_DATA.Data(0, 4, 0);
			var normal = new UI.LoginBonus.NormalBounusData(repeating);
			// Per the summary, login 4 of the three-day event wraps to day 1 paying 10, with day 2
			// paying 20 next.
			Assert.Equal(new[] { 10, 20 }, new[] { normal.dist.reward_num, normal.next_dist.reward_num });
			var total = new UI.LoginBonus.TotalBonusData(repeating);
			Assert.True(total.is_receive);
			// The total day counts do not wrap: 4 now, 5 next.
			Assert.Equal(new[] { 4, 5 }, new[] { total.dist_total_days, total.next_dist_total_days });

			var oneDay = new UserInfoManger.PARTICIPATE_STATUS_DATA.Data(1, 1, 0);
			// The one-day event that does not repeat pays its only row, 40, at its first login.
			Assert.Equal(40, new UI.LoginBonus.NormalBounusData(oneDay).dist.reward_num);
			Assert.True(new UI.LoginBonus.TotalBonusData(oneDay).is_receive);
		}

		[Fact]
		public void TheServersSaleAndBannerShowAndTheBannerOpensItsScreen()
		{
			using (var run = Home()) {
				// The server holds a sale and one banner to mission select (data/server/operation.json).
				var main = Panel<UI.MainMenuPanel>(OutGameManager.PanelID.MainMenu);
				// An active Shop_news marks the sale the server holds.
				Assert.True(Root(main).transform.Find("Footer/ButtonGrid/Shop_news").gameObject.activeSelf);
				UITexture banner = null;
				// Waits for a DownloadTex whose texture has loaded. Its parent is the object that
				// takes the click.
				Assert.True(run.RunUntil(() => (banner = Root(main).GetComponentsInChildren<UITexture>().FirstOrDefault(t => t.name == "DownloadTex" && t.mainTexture != null)) != null));
				UICamera.StandInClick(banner.transform.parent.gameObject);
				// Mission select opens on the event page, and START is enabled there.
				var select = Panel<UI.MissionSelectPanel>(OutGameManager.PanelID.MissionSelect);
				// Category 2 is the page the banner must open, and START must be enabled there.
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.MissionSelect) && select.MissionCategory == 2 && Root(select).transform.Find("button/start").GetComponent<UIButton>().isEnabled));
			}
		}

		[Fact]
		public void NoticeOpensTheNoticePage()
		{
			using (var run = Home()) {
				Tap(Panel<UI.MainMenuPanel>(OutGameManager.PanelID.MainMenu), "Header/null_Notice/NoticeIcon");
				object web = typeof(UI.UIDialogManager).GetField("_webDialog", Private).GetValue(UI.UIDialogManager.Instance);
				WebViewObject view = null;
				Assert.True(run.RunUntil(() => (view = (WebViewObject)web.GetType().GetField("_webViewObject", Private).GetValue(web)) != null && view.Url != null));
				// The web view's URL must equal the notice URL from the global data. The view is
				// read by reflection and waited for until its URL is set.
				Assert.Equal(Caltenex.WebNetwork.GlobalData.notice_url, view.Url);
				CloseDialog(run, "com_btn_close");
				Assert.True(run.RunUntil(HomeIdle));
			}
		}

		[Fact]
		public void TheLevelGaugeOpensTheProfileWhereTheNameIsChanged()
		{
			using (var run = Home()) {
				Tap(Panel<UI.ogComHeader>(OutGameManager.PanelID.CommonHeader), "HeadPlate/gauge_Lv_base");
				var user = Panel<UI.Option_UserPnl>(OutGameManager.PanelID.OptionUser);
				Assert.True(run.RunUntil(() => user.active));
				// The path of the profile's name input under UI_ROOT, which the script types Hero
				// into and then submits.
				string input = UI_ROOT + "option_userpnl/null_User_info/user_base_01/null_fn_btn_01/com_fn_btn_01";
				Play("type " + input + " Hero", "submit " + input);
				// Both the server's name and the client's must read Hero before the panel is
				// closed.
				Assert.True(run.RunUntil(() => run.User.Name == "Hero" && UserInfoManger.Instance.GetName() == "Hero"));
				Tap(user, "null_close_btn/com_btn_001");
				Assert.True(run.RunUntil(() => OutGameManager.Instance.IsOptionUserFinished));
			}
		}
	}
}
