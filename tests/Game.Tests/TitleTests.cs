/*
 * Tests drive the title screen through a GameRun backed by a server, checking first-launch user
 * creation, a repeat login without a second download, account transfer by code and password,
 * refusal once the account has moved to another device, and the teardown when returning to the
 * title. Each test first calls ToMainMenu("Tester") to create a user. It then reads shared
 * singletons such as UserInfoManger.Instance and SaveData, or edits the server's user record
 * directly.
 */
using System.IO;
using Caltenex.WebNetwork;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TitleTests
	{
		/// <summary>
		/// Path prefix of the transfer dialog's controls. Tap and Type take it as is, while
		/// GameObject.Find also needs GameRun.UI_ROOT in front.
		/// </summary>
		const string MODEL_CHANGE = "UIDialogManger/sys_modelchange_dialogpnl/";

		[Fact]
		public void FirstLaunchCreatesTheUserWithNameAndBirthDateThenReachesTheMainMenu()
		{
			using (var run = new GameRun(withServer: true)) {
				run.ToMainMenu("Tester");
				string uuid = UserInfoManger.Instance.GetUUID();
				var user = run.Server.GetUser(uuid);
				Assert.Equal("Tester", user.Name);
				Assert.Equal(1990, user.Birthday.year);
				Assert.Equal(5, user.Birthday.day);
				// The uuid held in memory must also be saved under "uuid", where later launches
				// look for it.
				Assert.Equal(SaveData.GetString("uuid", ""), uuid);
				// The login reply reached its holders, the favourite found among the units.
				Assert.Equal("Tester", UserInfoManger.Instance.GetName());
				Assert.Equal(user.Units.Count, UserInfoManger.Instance.GetCharIdList().Count);
				// The server's FavUnit is matched against a unit's id, but the client reports that
				// unit's unit_id, so the two ids differ.
				Assert.Equal(user.Units.Find(u => u.id == user.FavUnit).unit_id, UserInfoManger.Instance.GetFavoriteCharId());
				Assert.Equal(user.FreeCash, UserInfoManger.Instance.GetDiamond());
			}
		}

		[Fact]
		public void ASecondLaunchLogsTheSameUserInWithoutDownloadingAgain()
		{
			using (var run = new GameRun(withServer: true)) {
				run.ToMainMenu("Tester");
				string uuid = UserInfoManger.Instance.GetUUID();
				string manifest = Path.Combine(Application.persistentDataPath, "downloadmanifest");
				// The test takes an unchanged write time of this manifest as proof that the second
				// launch downloaded nothing.
				var downloaded = File.GetLastWriteTimeUtc(manifest);

				run.Restart();
				run.ToMainMenu();
				Assert.Equal(uuid, UserInfoManger.Instance.GetUUID());
				Assert.Equal("Tester", UserInfoManger.Instance.GetName());
				Assert.Equal(downloaded, File.GetLastWriteTimeUtc(manifest));
			}
		}

		[Fact]
		public void ATransferWithAWrongCodeShowsItsErrorAndTheRightOneTakesTheUserOver()
		{
			using (var run = new GameRun(withServer: true)) {
				run.ToMainMenu("Tester");
				var user = run.Server.GetUser(UserInfoManger.Instance.GetUUID());
				// Setting the code on the server record directly lets a later transfer succeed
				// without issuing one through the UI.
				user.RemovalCode = "ABCDEF123456";
				user.RemovalPassword = "password1";

				run.Restart(keepData: false);
				Assert.True(run.RunUntil(() => GlobalData.url != null));
				// A password cut short again disables the confirm button that the full one enabled.
				run.Tap("title_mainpnl/com_btn_002");
				run.Type(MODEL_CHANGE + "input_code/Txt_input_code", "ABCDEF654321");
				run.Type(MODEL_CHANGE + "input_pass/Txt_input_pass", "password");
				// The condition never holds, so this only lets the game run for 0.2 seconds so
				// that the input can be processed.
				run.RunUntil(() => false, 0.2f);
				run.Type(MODEL_CHANGE + "input_pass/Txt_input_pass", "passwor");
				run.RunUntil(() => false, 0.2f);
				Assert.False(GameObject.Find(GameRun.UI_ROOT + MODEL_CHANGE + "com_btn_L").GetComponent<UIButton>().isEnabled);
				// The code's digits differ from the server's, so the transfer fails, an error
				// dialog shows, and the saved uuid stays empty.
				TryCode(run, "ABCDEF654321", "password1");
				Assert.True(run.RunUntil(() => UI.UIDialogManager.Instance.IsShowDialog()));
				Assert.Equal("", SaveData.GetString("uuid", ""));
				run.Tap("UIDialogManger/sys_dialogpnl/com_btn_C");

				TryCode(run, "ABCDEF123456", "password1");
				Assert.True(run.RunUntil(() => SaveData.GetString("uuid", "") != ""));
				Assert.Equal("Tester", run.Server.GetUser(SaveData.GetString("uuid", "")).Name);
				Assert.True(run.RunUntil(() => UI.UIDialogManager.Instance.IsShowDialog()));
				// Pauses for half a second before dismissing the dialog.
				run.RunUntil(() => false, 0.5f);
				run.Tap("UIDialogManger/sys_dialogpnl/com_btn_C");
				run.ToMainMenu();
				Assert.Equal("Tester", UserInfoManger.Instance.GetName());
			}
		}

		[Fact]
		public void ADeviceWhoseAccountMovedAwayIsRefusedOnceAndSentBackToTheTitle()
		{
			using (var run = new GameRun(withServer: true)) {
				run.ToMainMenu("Tester");
				var user = run.Server.GetUser(UserInfoManger.Instance.GetUUID());
				user.RemovalCode = "ABCDEF123456";
				user.RemovalPassword = "password1";
				// Another device takes the account over.
				using (var http = new System.Net.Http.HttpClient()) {
					// new_uuid becomes the account's uuid on the server, as
					// GetUser("other-device") then confirms.
					var body = new System.Net.Http.StringContent("code=ABCDEF123456&password=password1&new_uuid=other-device");
					http.PostAsync(run.Server.BaseUrl + "/api/removal/removal", body).Result.EnsureSuccessStatusCode();
				}
				Assert.NotNull(run.Server.GetUser("other-device"));

				run.Restart();
				Assert.True(run.RunUntil(() => GlobalData.url != null));
				Assert.True(run.RunUntil(() => {
					UICamera.StandInClick(null);
					return UI.UIDialogManager.Instance.IsShowDialog();
				}, 60f), "login refused");
				// This reference is kept so that a different title object later shows the title
				// was built again.
				GameObject title = GameObject.Find(GameRun.UI_ROOT + "title_mainpnl");
				run.Tap("UIDialogManger/sys_dialogpnl/com_btn_C");
				// The title starts again and waits for a tap; no dialog comes back.
				Assert.True(run.RunUntil(() => GameObject.Find(GameRun.UI_ROOT + "title_mainpnl") is GameObject again && again != title, 30f));
				// RunUntil returns false when its time runs out, so this asserts that no dialog
				// appears within 5 seconds.
				Assert.False(run.RunUntil(() => UI.UIDialogManager.Instance.IsShowDialog(), 5f));
				Assert.Equal(Flow.FlowIDs.FlowID.Title, GameRun.TopFlow);
			}
		}

		/// <summary>
		/// Opens the transfer dialog, fills in both fields, and waits 0.2 seconds before tapping
		/// confirm. It does not wait for the result, so callers do that.
		/// </summary>
		static void TryCode(GameRun run, string code, string pass)
		{
			run.Tap("title_mainpnl/com_btn_002");
			run.Type(MODEL_CHANGE + "input_code/Txt_input_code", code);
			run.Type(MODEL_CHANGE + "input_pass/Txt_input_pass", pass);
			run.RunUntil(() => false, 0.2f);
			run.Tap(MODEL_CHANGE + "com_btn_L");
		}

		[Fact]
		public void ReturningToTheTitleTearsTheOutGameDownAndTheTitleLogsInAgain()
		{
			using (var run = new GameRun(withServer: true)) {
				run.ToMainMenu("Tester");
				// nextFlowID is set first, then JumpFlow is called to move to that flow.
				brivovio.TBflowManager.Instance.nextFlowID = Flow.FlowIDs.FlowID.ToTitle;
				brivovio.TBflowManager.Instance.JumpFlow();
				Assert.True(run.RunUntil(() => GameRun.TopFlow == Flow.FlowIDs.FlowID.Title));
				// Back at the title, the flow stack holds one entry, the unit list is cleared and
				// OutGameManager is no longer initialized.
				Assert.Equal(1, brivovio.TBflowManager.Instance.GetFlowStackSize());
				Assert.Empty(UserInfoManger.Instance.GetCharIdList());
				Assert.False(OutGameManager.Instance.initialized);

				run.ToMainMenu();
				Assert.Equal("Tester", UserInfoManger.Instance.GetName());
			}
		}
	}
}
