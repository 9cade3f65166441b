using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// The debug scene starts, run by name as the host runs them.
	/// </summary>
	public class DebugSceneTests
	{
		[Fact]
		public void TestEncodeGivesBackItsText()
		{
			TextWriter console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try {
				using (var run = new GameRun(startScript: "TestEncode")) {
					run.RunUntil(() => log.ToString().Length > 0, 5f);
				}
			} finally {
				Console.SetOut(console);
			}
			Assert.Contains("速いアーカイバはなぜ嬉しいか。", log.ToString());
			Assert.Contains("復旧速度に効いてくるからである。", log.ToString());
		}

		[Fact]
		public void DebugDallatecDrawsAndErasesWithTheInkBrush()
		{
			using (var run = new GameRun(withServer: true)) {
				// The brush's bundles and the master database come with a first launch's download.
				run.ToMainMenu();
				run.Restart(startScript: typeof(DebugDallatec));
				GameObject tip = null;
				Assert.True(run.RunUntil(() => (tip = GameObject.Find("UI Root/InkBrush/ef_ink_brush")) != null), "brush");
				Vector3 parking = tip.transform.position;
				var trail = GameObject.Find("UI Root/InkBrush/ef_ink_line").GetComponent<TrailRenderer>();
				Play("touch 360,640 > 390,650");
				Assert.Equal(float.PositiveInfinity, trail.time);
				Assert.Equal(GameObject.Find("UI Root/Camera").GetComponent<Camera>().ScreenToWorldPoint(new Vector3(390, 650)).x, tip.transform.position.x, 3);

				// A right click erases: the ink fades, the brush goes back to its parking spot and
				// is ready to draw again.
				Play("key Mouse1");
				Assert.True(run.RunUntil(() => trail.time == 0f, 5f), "erased");
				Assert.Equal(parking, tip.transform.position);
			}
		}

		[Fact]
		public void TestPurificationLeavesEachWipeBehind()
		{
			using (var run = new GameRun(startScript: "TestPurification")) {
				Transform dirtPanel = GameObject.Find("DirtPanel").transform;
				var from = new Vector2(Screen.width / 2f, Screen.height / 2f);
				run.RunUntil(() => false, 0.2f);
				Touch(TouchPhase.Began, from);
				Touch(TouchPhase.Moved, from + new Vector2(40f, 0f));
				Touch(TouchPhase.Ended, from + new Vector2(40f, 0f));
				Touch(TouchPhase.Began, from);
				Touch(TouchPhase.Ended, from);

				// Each finished stroke stays on its towel; a copy carries the next one.
				var towels = dirtPanel.GetComponentsInChildren<TrailRenderer>();
				Assert.Equal(new[] { float.PositiveInfinity, float.PositiveInfinity, 0f }, towels.Select(t => t.time));
				Assert.Equal(Camera.main.ScreenToWorldPoint(from + new Vector2(40f, 0f)).x, towels[0].transform.position.x, 3);
				Assert.Equal(dirtPanel.Find("HandTowelSP").position, towels[1].transform.position);
			}
		}

		[Fact]
		public void TestSoundPlaysEachNewTitleOnTheOtherChannel()
		{
			using (var run = new GameRun(startScript: "TestSound")) {
				Assert.True(run.RunUntil(() => SoundManager.InstanceExist() && SoundManager.Instance.initialized, 5f));
				GUI.StandInPress("bgm_title");
				Assert.True(run.RunUntil(() => SoundManager.Instance.IsPlayBGM(0), 5f));
				GUI.StandInPress("bgm_main");
				Assert.True(run.RunUntil(() => SoundManager.Instance.IsPlayBGM(1) && !SoundManager.Instance.IsPlayBGM(0), 5f));
			}
		}

		[Fact]
		public void TestFadePlaysAndStopsTheConnectingAnimation()
		{
			// Its start asks for a stop while nothing plays; the buttons still work after it.
			using (var run = new GameRun(startScript: "TestFade")) {
				Assert.True(run.RunUntil(() => ConnectingAnime.Instance.initialized && ConnectingAnime.Instance.IsStop, 5f));
				run.RunUntil(() => false, 0.5f);
				GUI.StandInPress("Fade In");
				Assert.True(run.RunUntil(() => ConnectingAnime.Instance.IsPlay, 5f));
				GUI.StandInPress("Fade Out");
				Assert.True(run.RunUntil(() => ConnectingAnime.Instance.IsStop, 5f));
			}
		}

		[Fact]
		public void TestDirtFlowReadsTheCareScreenIntoADirtTable()
		{
			using (var run = new GameRun(true, "TestDirtFlow")) {
				run.ToMainMenu();
				UserInfoManger.Instance.SetTutorialProgress(4);
				TutorialManager.Instance.Initialize();
				Assert.True(run.RunUntil(HomeIdle, 30f));
				Tap(Panel<UI.PanelBase>(OutGameManager.PanelID.MainMenu), "Footer/ButtonGrid/Nursing");
				Assert.True(run.RunUntil(() => GameRun.TopFlow == Flow.FlowIDs.FlowID.Nursing));
				foreach (string button in new[] { "DirtDeb", "読込", "生成" }) {
					GUI.StandInPress(button);
					run.RunUntil(() => false, 0.5f);
				}
			}
			// The stand-in draws nothing, so the screen reads dark: every cell from the start row
			// (3) down is over the threshold, 60 tab-separated fields in all.
			Assert.Equal(string.Join("\t", new string[18].Select(x => "").Concat(Enumerable.Repeat("1", 42))), GUIUtility.systemCopyBuffer);
		}

		static void Touch(TouchPhase phase, Vector2 position, int frames = 1)
		{
			for (int i = 0; i < frames; i++) {
				Input.StandInSetTouches(new UnityEngine.Touch { position = position, phase = phase });
				StandInPlayer.Step();
			}
		}

		[Fact]
		public void TestPaymentCreatesTheUserWithItsBirthDateAndItsPurchaseGetsTheStoresAnswer()
		{
			using (var run = new GameRun(withServer: true, startScript: "TestPayment")) {
				string uuid = null;
				Assert.True(run.RunUntil(() => (uuid = SaveData.GetString("uuid", string.Empty)) != string.Empty
					&& run.Server.GetUser(uuid) != null && run.Server.GetUser(uuid).Birthday != null));
				var birthday = run.Server.GetUser(uuid).Birthday;
				Assert.Equal(new[] { 1970, 1, 1 }, new[] { birthday.year, birthday.month, birthday.day });

				// The product list starts the store with its products; a purchase of the first one
				// gets the server's payload, then the store's answer: unpaid.
				var test = GameObject.Find("TestPayment").GetComponent<TestPayment>();
				FieldInfo log = typeof(TestPayment).GetField("debugMessage", BindingFlags.Instance | BindingFlags.NonPublic);
				GUI.StandInPress("商品リスト取得");
				Assert.True(run.RunUntil(() => ((string)log.GetValue(test)).Contains("commPaymentListRes")));
				run.RunUntil(() => false, 0.2f);
				GUI.StandInPress("購入処理");
				Assert.True(run.RunUntil(() => ((string)log.GetValue(test)).Contains("stoneBuyProductNG")), (string)log.GetValue(test));
			}
		}
	}
}
