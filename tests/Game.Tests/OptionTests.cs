/*
 * Exercises the option flow opened from the home header's config button. Local Tap, Find and Type
 * helpers address objects by path under a panel's root. FlowState reads OptionFlow's private
 * _state as text to tell which sub-screen is active. Each test starts from Options, which brings a
 * fresh GameRun with the server home and waits for state Main. Results are checked on the server
 * user, in UserInfoManger, SoundManager and SaveData, and for outside links in the web dialog's
 * URL or in console output. Two tests start a second GameRun to show state carrying over: the save
 * file, and a transfer code entered on a fresh device's title screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using brivovio;
using Flow;
using OutGame;
using UI;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// The option screen opened from home, driven from the started game against the server
	/// stand-in.
	/// </summary>
	public class OptionTests
	{
		/// <summary>
		/// Flags for the private instance fields read through reflection.
		/// </summary>
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		static Transform Find(PanelBase panel, string path)
		{
			return Root(panel).transform.Find(path);
		}

		/// <summary>
		/// Being a member of this class, this Tap is found before any Tap imported with using
		/// static.
		/// </summary>
		static void Tap(PanelBase panel, string path)
		{
			UICamera.StandInClick(Find(panel, path).gameObject);
		}

		/// <summary>Types into the input on the given object, as the keyboard does.</summary>
		static void Type(PanelBase panel, string path, string text)
		{
			// Only sets the value; callers let a short run of frames pass before tapping, so the
			// panel sees the text.
			Find(panel, path).GetComponent<UIInput>().value = text;
		}

		static OptionFlow Flow
		{
			get { return TBflowManager.Instance.GetTopFlow() as OptionFlow; }
		}

		static string FlowState
		{
			// The enum's name, such as "Main", "User" or "Inventory".
			get { return typeof(OptionFlow).GetField("_state", Private).GetValue(Flow).ToString(); }
		}

		static string DialogText(string label)
		{
			// Text of the active label with that name in the open dialog.
			return Active(UIDialogManager.GameObj.transform, label).GetComponent<UILabel>().text;
		}

		/// <summary>The idle home screen of a started game.</summary>
		static void ToHome(GameRun run)
		{
			run.ToMainMenu();
			Assert.True(run.RunUntil(HomeIdle, 30f));
		}

		/// <summary>Taps the home header's config button and waits for the option main panel.</summary>
		static void OpenOptions(GameRun run)
		{
			Tap(Panel<MainMenuPanel>(OutGameManager.PanelID.MainMenu), "Header/null_Config/Config");
			// Both the Option flow and its Main state are required, because the flow switches
			// before its panel is shown.
			Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.Option) && FlowState == "Main"));
			Assert.True(Panel<Option_mainPnl>(OutGameManager.PanelID.OptionMain).active);
		}

		static GameRun Options()
		{
			var run = new GameRun(true);
			ToHome(run);
			OpenOptions(run);
			return run;
		}

		static void Back(GameRun run)
		{
			Tap(Panel<ogComBtn>(OutGameManager.PanelID.CommonButton), "btn_back");
		}

		/// <summary>
		/// Format for the other-functions buttons: 1 gives com_btn_001 and 6 gives com_btn_006.
		/// </summary>
		const string Other = "null_other/com_btn_{0:D3}";

		static object TitleField(string name)
		{
			// Reads a private field of the top flow as a TitleFlow; used only while the title is
			// on top.
			return typeof(TitleFlow).GetField(name, Private).GetValue(TBflowManager.Instance.GetTopFlow());
		}

		/// <summary>
		/// On the title screen, enters the code and password in the transfer dialog.
		/// </summary>
		static void TakeOver(GameRun run, string code, string pass)
		{
			// A longer limit, since a fresh device must start up before the title waits for a tap.
			Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.Title) && TitleField("_state").ToString() == "WaitTap", 60f));
			// com_btn_002 on the title panel opens the transfer dialog.
			Tap((PanelBase)TitleField("_titlePanel"), "com_btn_002");
			var dialog = (ModelChangeDialog)TitleField("_modelChangeDialog");
			Assert.True(run.RunUntil(() => dialog.IsShow()));
			Transform go = ((GameObject)typeof(ModelChangeDialog).GetField("_go", Private).GetValue(dialog)).transform;
			Active(go, "Txt_input_code").GetComponent<UIInput>().value = code;
			Active(go, "Txt_input_pass").GetComponent<UIInput>().value = pass;
			// The condition is never true, so this only runs frames for 0.1 and lets the inputs
			// settle; its result is ignored.
			run.RunUntil(() => false, 0.1f);
			UICamera.StandInClick(Active(go, "com_btn_L"));
			// The result dialog closes, and the transfer dialog must hide before the test goes on.
			CloseDialog(run);
			Assert.True(run.RunUntil(() => dialog.IsHide()));
		}

		[Fact]
		public void VolumesAndSettingsAreSavedOnLeavingAndRestoredOnARestart()
		{
			using (var run = Options()) {
				var main = Panel<Option_mainPnl>(OutGameManager.PanelID.OptionMain);
				const string VOLUME = UI_ROOT + "option_mainpnl/null_volume/";
				// Music follows a drag on its bar at once.
				Play("drag " + VOLUME + "slider_01/slider_base_01 > 260,640");
				Assert.True(run.RunUntil(() => Math.Abs(SoundManager.Instance.GetBGMVolume() - 0.25f) < 0.01f));
				// The effect and voice volumes apply when their handle is let go (its press scale drops back).
				Play("drag " + VOLUME + "slider_02/slider_base_02/slider_handle_02 > 360,640");
				Assert.True(run.RunUntil(() => Math.Abs(SoundManager.Instance.GetSEVolume() - 0.5f) < 0.01f));
				Play("drag " + VOLUME + "slider_03/slider_base_03/slider_handle_03 > 200,640");
				Assert.True(run.RunUntil(() => Math.Abs(SoundManager.Instance.GetVoiceVolume() - 0.1f) < 0.01f));
				// Switches push notification off and sets message speed to fast, as the restart
				// checks below read back.
				Tap(main, "null_function/push/com_fn_btn_01");
				Tap(main, "null_function/message/com_fn_btn_02");
				// Leaving the screen writes the settings to the save file.
				Back(run);
				Assert.True(run.RunUntil(HomeIdle, 30f));

				// The same device started again: its save data is kept.
				string saved = File.ReadAllText(Path.Combine(run.Folder, "persistent", "savedata.json"));
				using (var restart = new GameRun()) {
					Directory.CreateDirectory(Path.Combine(restart.Folder, "persistent"));
					File.WriteAllText(Path.Combine(restart.Folder, "persistent", "savedata.json"), saved);
					// Waits until SystemManager has initialized, since the saved settings are
					// loaded by then.
					Assert.True(restart.RunUntil(() => SystemManager.InstanceExist() && SystemManager.Instance.IsInitialize()));
					Assert.Equal(0.25f, SoundManager.Instance.GetBGMVolume(), 2);
					Assert.Equal(0.5f, SoundManager.Instance.GetSEVolume(), 2);
					Assert.Equal(0.1f, SoundManager.Instance.GetVoiceVolume(), 2);
					// The default passed here is 1, so reading 0 proves the setting was stored.
					Assert.Equal(0, SaveData.GetInt("PushNotify", 1));
					Assert.Equal((int)SaveDataValues.TextSpeed.Fast, SaveData.GetInt("MsgSpeed", 1));
				}
			}
		}

		[Fact]
		public void ARenameReachesTheServerAndARefusedOneIsRestored()
		{
			using (var run = Options()) {
				Tap(Panel<Option_mainPnl>(OutGameManager.PanelID.OptionMain), string.Format(Other, 1));
				var user = Panel<Option_UserPnl>(OutGameManager.PanelID.OptionUser);
				Assert.True(run.RunUntil(() => user.active && FlowState == "User"));
				// The name input of the user panel.
				var input = Find(user, "null_User_info/user_base_01/null_fn_btn_01/com_fn_btn_01").GetComponent<UIInput>();
				input.value = "Renamed";
				input.Submit();
				Assert.True(run.RunUntil(() => run.User.Name == "Renamed" && UserInfoManger.Instance.GetName() == "Renamed"));
				// A name the server refuses shows its dialog and puts the old name back.
				input.value = "   ";
				input.Submit();
				CloseDialog(run);
				Assert.Equal("Renamed", run.User.Name);
				Assert.Equal("Renamed", input.value);
				Tap(user, "null_close_btn/com_btn_001");
				// Closing the user panel returns the flow to Main.
				Assert.True(run.RunUntil(() => !user.active && FlowState == "Main"));
			}
		}

		/// <summary>
		/// The first transfer sets a password, and the code shown takes the user over from the
		/// title of a fresh device.
		/// </summary>
		[Fact]
		public void ATransferCodeSetOnOneUserTakesItOverOnAFreshDevice()
		{
			using (var run = Options()) {
				// Kept to show that the fresh device gets another UUID while keeping the user.
				string uuid = UserInfoManger.Instance.GetUUID();
				long userId = run.User.UserId;
				Tap(Panel<Option_mainPnl>(OutGameManager.PanelID.OptionMain), string.Format(Other, 2));
				var pass = Panel<Option_McngPass>(OutGameManager.PanelID.OptionMCngPass);
				Assert.True(run.RunUntil(() => pass.ready));
				Type(pass, "animation/null_contents_01/input_pass_01/Txt_input_pass_01", "abcd1234");
				// The same password in both fields, as confirmation requires.
				Type(pass, "animation/null_contents_01/input_pass_02/Txt_input_pass_02", "abcd1234");
				run.RunUntil(() => false, 0.1f);
				Tap(pass, "animation/null_btn_set/com_btn_002");
				var codePanel = Panel<Option_McngCode>(OutGameManager.PanelID.OptionMCngCode);
				Assert.True(run.RunUntil(() => codePanel.ready));
				string code = run.User.RemovalCode;
				Assert.Equal(12, code.Length);
				Assert.Equal("abcd1234", run.User.RemovalPassword);
				// EndsWith allows the label to show text in front of the code.
				Assert.EndsWith(code, Find(codePanel, "animation/null_contents_02/code_base/Txt_code").GetComponent<UILabel>().text);
				Tap(codePanel, "animation/null_btn_set/com_btn_003");
				// Registered now: the root menu opens, and its close button ends the transfer.
				var root = Panel<Option_McngRoot>(OutGameManager.PanelID.OptionMCngRoot);
				Assert.True(run.RunUntil(() => root.ready));
				// com_btn_003 on the root menu closes it and ends the transfer.
				Tap(root, "animation/null_btn_set/com_btn_003");
				Assert.True(run.RunUntil(() => FlowState == "Main" && !root.active));

				using (var fresh = new GameRun()) {
					// Both hosts are pointed at the first run's server before the fresh device
					// makes any call.
					GameDataManager.destHost = run.Server.BaseUrl;
					WWWClientConfig.HOST_NAME = run.Server.BaseUrl;
					TakeOver(fresh, code, "abcd1234");
					ToHome(fresh);
					Assert.NotEqual(uuid, UserInfoManger.Instance.GetUUID());
					// The old UUID is no longer known to the server once the user is taken over.
					Assert.Null(run.Server.GetUser(uuid));
					Assert.Equal(userId, run.User.UserId);
					// The fresh device shows the first user's name, "Tester".
					Assert.Equal("Tester", UserInfoManger.Instance.GetName());
				}
			}
		}

		[Fact]
		public void AWrongPasswordFormatOrAMismatchGivesItsErrorWithoutACall()
		{
			using (var run = Options()) {
				Tap(Panel<Option_mainPnl>(OutGameManager.PanelID.OptionMain), string.Format(Other, 2));
				var pass = Panel<Option_McngPass>(OutGameManager.PanelID.OptionMCngPass);
				Assert.True(run.RunUntil(() => pass.ready));
				// The hyphen makes the format invalid, and the error text must match message table
				// entry 261, 8, 16.
				Type(pass, "animation/null_contents_01/input_pass_01/Txt_input_pass_01", "abcd-1234");
				Type(pass, "animation/null_contents_01/input_pass_02/Txt_input_pass_02", "abcd-1234");
				run.RunUntil(() => false, 0.1f);
				Tap(pass, "animation/null_btn_set/com_btn_002");
				Assert.True(run.RunUntil(() => Active(UIDialogManager.GameObj.transform, "com_btn_C") != null));
				Assert.Equal(OutGameMessage.getMsgData(261, 8, 16), DialogText("Txt_contents"));
				CloseDialog(run);
				// The fields now differ, which gives message 263 instead.
				Type(pass, "animation/null_contents_01/input_pass_02/Txt_input_pass_02", "abcd12345");
				Type(pass, "animation/null_contents_01/input_pass_01/Txt_input_pass_01", "abcd1234");
				Tap(pass, "animation/null_btn_set/com_btn_002");
				Assert.True(run.RunUntil(() => Active(UIDialogManager.GameObj.transform, "com_btn_C") != null));
				Assert.Equal(OutGameMessage.getMsgData(263), DialogText("Txt_contents"));
				CloseDialog(run);
				Assert.True(pass.active);
				// No password was stored, which shows neither error reached the server.
				Assert.Null(run.User.RemovalPassword);
			}
		}

		[Fact]
		public void TheBelongingsListShowsTheServersItems()
		{
			using (var run = Options()) {
				var items = run.User.Items;
				Assert.NotEmpty(items);
				// Clearing the client's list first proves it is refilled from the server when the
				// window opens.
				UserInfoManger.Instance.GetUserData().itemList.Clear();
				Tap(Panel<Option_mainPnl>(OutGameManager.PanelID.OptionMain), string.Format(Other, 3));
				var inventory = Panel<InventoryWindow>(OutGameManager.PanelID.InventoryWindow);
				Assert.True(run.RunUntil(() => inventory.active && FlowState == "Inventory"));
				Assert.Equal(items.Count, UserInfoManger.Instance.GetUserData().itemList.Count);
				Transform grid = Find(inventory, "GameObject/InventoryList/Scroll View/Grid");
				var rows = Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).name).ToList();
				foreach (int item in items.Keys) {
					// Rows are named item_ plus the item's priority in three digits; priority 7
					// gives item_007.
					Assert.Contains("item_" + TBDBManager.Instance._itemParamAccessor.get_itemPriority(item).ToString("000"), rows);
				}
				Tap(inventory, "GameObject/close");
				Assert.True(run.RunUntil(() => FlowState == "Main"));
			}
		}

		static string WebUrl()
		{
			object web = typeof(UIDialogManager).GetField("_webDialog", Private).GetValue(UIDialogManager.Instance);
			var view = (WebViewObject)web.GetType().GetField("_webViewObject", Private).GetValue(web);
			// Null unless the web dialog is shown and its view exists.
			return UIDialogManager.Instance.IsShowWebDialog() && view != null ? view.Url : null;
		}

		[Fact]
		public void HelpSupportAndTwitterOpenTheirPagesAndBackShowsTheMainPanel()
		{
			using (var run = Options()) {
				var main = Panel<Option_mainPnl>(OutGameManager.PanelID.OptionMain);
				// Button 5 opens help, and button 4 below opens support.
				Tap(main, string.Format(Other, 5));
				var help = Panel<Option_HelpPanel>(OutGameManager.PanelID.OptionHelp);
				Assert.True(run.RunUntil(() => help.active && !main.active));
				Tap(help, "null_help/Scroll View/Grid/com_btn_001");
				Assert.True(run.RunUntil(() => WebUrl() == Caltenex.WebNetwork.GlobalData.helptop_url));
				CloseDialog(run, "com_btn_close");
				Back(run);
				Assert.True(run.RunUntil(() => main.active && !help.active && FlowState == "Main"));

				Tap(main, string.Format(Other, 4));
				var support = Panel<Option_SupportPanel>(OutGameManager.PanelID.OptionSupport);
				Assert.True(run.RunUntil(() => support.active && !main.active));
				Tap(support, "null_support/com_btn_002");
				Assert.True(run.RunUntil(() => WebUrl() == Caltenex.WebNetwork.GlobalData.q_and_a_url));
				CloseDialog(run, "com_btn_close");
				Back(run);
				Assert.True(run.RunUntil(() => main.active && FlowState == "Main"));

				// Console output is redirected to catch the log lines that opening the outside
				// link writes. The original writer is restored in finally, even if the tap throws.
				var log = new StringWriter();
				TextWriter stdout = Console.Out;
				Console.SetOut(log);
				try {
					Tap(main, string.Format(Other, 6));
				} finally {
					Console.SetOut(stdout);
				}
				Assert.Contains("OpenURL: " + Caltenex.WebNetwork.GlobalData.twitter_url, log.ToString());
				// The link also sends the OptionLink analytics event.
				Assert.Contains("Analytics.CustomEvent: OptionLink", log.ToString());
			}
		}
	}
}
