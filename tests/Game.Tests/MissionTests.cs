using System.Collections.Generic;
using System.Linq;
using brivovio;
using Flow;
using InGame;
using UI;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// Mission select, party formation and the word round, driven from the started game against
	/// the server stand-in. The words traced are the mounts' dictionary rows of the mission word
	/// the server sent (see Mount); none of them read backwards is in the dictionary.
	/// </summary>
	public class MissionTests
	{
		/// <summary>The started game at the main menu, then mission select.</summary>
		static GameRun OpenMissionSelect()
		{
			var run = new GameRun(withServer: true);
			run.ToMainMenu();
			// The tutorial over, as a login reports it, so START is the plain button.
			UserInfoManger.Instance.SetTutorialProgress(4);
			TutorialManager.Instance.Initialize();
			Assert.True(run.RunUntil(() => {
				UICamera.StandInClick(UnityEngine.GameObject.Find(GameRun.UI_ROOT + "mainmenupanel/Footer/null_start/StartButton"));
				return At(FlowIDs.FlowID.MissionSelect);
			}, 30f), "start");
			Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.MissionSelect) && Panel.active && !OutGameManager.Instance.IsHide(OutGameManager.PanelID.MissionSelect)), "mission select");
			return run;
		}

		static MissionSelectPanel Panel
		{
			get { return OutGameManager.Instance.GetPanelInstance<MissionSelectPanel>(OutGameManager.PanelID.MissionSelect); }
		}

		static void TapDialog(GameRun run, string button)
		{
			Assert.True(run.RunUntil(() => UIDialogManager.Instance.IsShowDialog()), "dialog");
			UICamera.StandInClick(UIDialogManager.GameObj.GetComponentsInChildren<Transform>().First(t => t.name == button).gameObject);
			Assert.True(run.RunUntil(() => !UIDialogManager.Instance.IsShowDialog()), "dialog closed");
		}

		static InGameFlow Round
		{
			get { return (InGameFlow)TBflowManager.Instance.GetTopFlow(); }
		}

		/// <summary>START on mission select, up to the first playable frame of the round.</summary>
		static void StartRound(GameRun run)
		{
			Tap(Panel, "button/start");
			Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.InGame)), "in game");
			Assert.True(run.RunUntil(() => Round.BotPanel != null && Round.BotPanel.IsPlayFlg && InGameManager.Instance.IsStart), "play");
		}

		static Transform Find(Transform root, string name)
		{
			return root.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name);
		}

		/// <summary>
		/// Traces the tiles of these ids on the field with one finger, one tile a frame, and lifts it.
		/// </summary>
		static void Trace(GameRun run, params int[] ids)
		{
			Transform field = Find(Round.BotPanel.gameObject.transform, "WordField");
			Camera camera = TBmonoBehaviour.SearchAssignPass<Camera>(UIRootPanelManager.Instance.GetUIRoot().transform, "Camera");
			var used = new List<Transform>();
			var points = new List<Vector2>();
			foreach (int id in ids) {
				string sprite = TBDBManager.Instance._wordParamAccessor.get_sprite_name(id);
				Transform tile = null;
				Assert.True(run.RunUntil(() => {
					tile = Enumerable.Range(0, field.childCount).Select(i => field.GetChild(i))
						.FirstOrDefault(t => !used.Contains(t) && !t.GetComponent<WordCollision>().GetIsAnime() && Find(t, "font").GetComponent<UISprite>().spriteName == sprite);
					return tile != null;
				}), "tile " + id);
				used.Add(tile);
				Vector3 p = camera.WorldToScreenPoint(tile.position);
				points.Add(new Vector2(p.x, p.y));
			}
			// Tiles dealt after an answer wait before they can be picked.
			Frames(GameDataManager.playWaitTime + 0.1f);
			for (int i = 0; i < points.Count; i++) {
				Input.StandInSetTouches(new Touch { position = points[i], phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
				StandInPlayer.Step();
			}
			Input.StandInSetTouches(new Touch { position = points[points.Count - 1], phase = TouchPhase.Ended });
			StandInPlayer.Step();
		}

		/// <summary>Runs the frames of this much game time.</summary>
		static void Frames(float seconds)
		{
			for (int i = 0; i < seconds / StandInPlayer.frameTime; i++) {
				StandInPlayer.Step();
			}
		}

		/// <summary>The tiles of the mount of this colour: the dictionary row the mission word gives it.</summary>
		static int[] Mount(int color)
		{
			int row = TBDBManager.Instance._missionWordParamAccessor.get_words(Field<int>(WordManager.Instance, "_recode"), color);
			return Enumerable.Range(0, 8).Select(j => (int)TBDBManager.Instance._dictionaryParamAccessor.get_word(row, j)).TakeWhile(w => w != 0).ToArray();
		}

		/// <summary>The three skill gauges, 0 to 100.</summary>
		static int[] Gauges(GameRun run)
		{
			Transform root = UIRootPanelManager.Instance.GetUIRoot().transform;
			return Enumerable.Range(1, 3).Select(i => {
				Transform bust = Find(root, "CharBust_" + i);
				return Mathf.RoundToInt(Find(Find(bust, "SkillGauge"), "Gauge").GetComponent<UISprite>().fillAmount * 100);
			}).ToArray();
		}

		/// <summary>The combo count the counter shows.</summary>
		static string ComboShown()
		{
			Transform digit = Find(Round.FramePanel.gameObject.transform, "digit1");
			return digit == null || !digit.gameObject.activeInHierarchy ? "" : digit.GetComponentInChildren<UISprite>().spriteName;
		}

		/// <summary>The seconds the timer shows.</summary>
		static string TimeShown()
		{
			Transform grid = Find(Find(Round.FramePanel.gameObject.transform, "time").parent, "Grid");
			return string.Concat(Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i))
				.Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<UISprite>().spriteName.Replace("time_", "")));
		}

		[Fact]
		public void StartingANormalMissionPaysApAndStartsTheRound()
		{
			using (var run = OpenMissionSelect()) {
				Tap(Panel, "GameObject/MainSelect/nanido/yoyu");
				Assert.Equal(2, UserInfoManger.Instance.GetDifficultyId());
				int ap = UserInfoManger.Instance.GetAp();
				StartRound(run);
				Assert.Equal(ap - TBDBManager.Instance._difficultyTableAccessor.get_ap(2), run.User.Ap);
				Assert.Equal(run.User.Ap, UserInfoManger.Instance.GetAp());
				Assert.Equal(run.User.ResultId, UserInfoManger.Instance.GetResultId());
				Assert.NotEqual(0UL, UserInfoManger.Instance.GetResultId());
			}
		}

		[Fact]
		public void ACorrectWordScoresAndFillsTheGaugesAndAWrongOneDoesNot()
		{
			using (var run = OpenMissionSelect()) {
				StartRound(run);
				int[] word = Mount(0);
				Assert.Equal(2, word.Length);
				Trace(run, word.Reverse().ToArray());
				Frames(0.5f);
				Assert.Equal(0, Round.ScoreValue);
				Assert.Equal(new[] { 0, 0, 0 }, Gauges(run));

				Trace(run, word);
				Assert.True(run.RunUntil(() => Round.ScoreValue > 0), "score");
				Assert.Equal(1, Round.AchieveWord);
				// Every gauge gains 3 for a two-tile word; the red one (the first member's) also
				// gains 10 (common key 25) for each of the red mount's tiles.
				Assert.Equal(new[] { 3 + 2 * 10, 3, 3 }, Gauges(run));
			}
		}

		[Fact]
		public void TheComboCountsWordsWithinThreeSecondsAndStartsOverAfter()
		{
			using (var run = OpenMissionSelect()) {
				StartRound(run);
				Trace(run, Mount(0));
				Trace(run, Mount(1));
				Assert.True(run.RunUntil(() => ComboShown() == "2"), "combo 2");
				Frames(3.5f);
				Trace(run, Mount(2));
				Assert.True(run.RunUntil(() => ComboShown() == "1"), "combo 1");
			}
		}

		[Fact]
		public void TheTimerCountsDownOnlyWhileNotPausedAndEndsTheRoundAtZero()
		{
			using (var run = OpenMissionSelect()) {
				StartRound(run);
				Assert.Equal(GameDataManager.remitTime.ToString(), TimeShown());
				Frames(1.5f);
				Assert.Equal((GameDataManager.remitTime - 1).ToString(), TimeShown());

				// Losing the focus pauses the round, and the dialog's button resumes it.
				SystemManager.Instance.SendMessage("OnApplicationFocus", false);
				Assert.True(Round.IsPaused);
				string shown = TimeShown();
				Frames(2f);
				Assert.Equal(shown, TimeShown());
				TapDialog(run, "com_btn_C");
				Assert.False(Round.IsPaused);

				Assert.True(run.RunUntil(() => InGameManager.Instance.IsEnd, 120f), "time up");
				Assert.Equal("0", TimeShown());
			}
		}

		static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);
		}

		[Fact]
		public void TheEndSendsTheScoreAndShowsTheResultsThenGoesBackToMissionSelect()
		{
			using (var run = OpenMissionSelect()) {
				StartRound(run);
				int souls = run.User.Items[1], plays = run.User.PlayCount;
				Trace(run, Mount(0));
				Assert.True(run.RunUntil(() => Round.ScoreValue > 0), "score");
				int score = Round.ScoreValue;

				Assert.True(run.RunUntil(() => Field<ResultPanel>(Round, "_resultPanel") != null, 120f), "results");
				Assert.Equal(plays + 1, run.User.PlayCount);
				Assert.Equal(souls + score / 10, run.User.Items[1]);
				Assert.Equal(0UL, run.User.ResultId);
				Assert.Equal(run.User.Exp, UserInfoManger.Instance.GetExp());
				Assert.Equal(score, run.User.Knows[1].progress);

				// Touches skip the counts and close the rank-up panels; OK goes back.
				UIButton ok = Field<UIButton>(Field<ResultPanel>(Round, "_resultPanel"), "_button");
				Assert.True(run.RunUntil(() => {
					if (UIDialogManager.Instance.IsShowDialog()) {
						UICamera.StandInClick(UIDialogManager.GameObj.GetComponentsInChildren<Transform>().First(t => t.name == "com_btn_C").gameObject);
					}
					Input.StandInSetTouches(new Touch { phase = TouchPhase.Began });
					return ok.isEnabled && ok.gameObject.activeInHierarchy;
				}, 60f), "ok " + Field<object>(Round, "_state") + " " + Field<object>(Field<ResultPanel>(Round, "_resultPanel"), "_state") + " " + Field<bool>(Field<ResultPanel>(Round, "_resultPanel"), "_isCount") + " " + Field<bool>(Round, "_waitingPanel") + " " + Field<bool>(Round, "_waitingDialog"));
				UICamera.StandInClick(ok.gameObject);
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.MissionSelect)), "back");
			}
		}

		[Fact]
		public void AnEventMissionAddsToTheEventScoreAndPaysTheRewardsItReaches()
		{
			using (var run = OpenMissionSelect()) {
				// The server holds an event (data/server/operation.json); a swipe to its page makes
				// START an event mission at the event's difficulty.
				Root(Panel).transform.Find("GameObject").GetComponent<UIPanel>().clipOffset = new Vector2(780f, 0f);
				Assert.True(run.RunUntil(() => Panel.MissionCategory == 2 && Field<UIButton>(Panel, "_startButton").isEnabled));
				int coins = run.User.Items[3];
				StartRound(run);
				Assert.True(run.User.ResultIsEvent);
				Assert.Equal(run.Server.Operation.event_mission.difficulty_lid, UserInfoManger.Instance.GetDifficultyId());
				Trace(run, Mount(0));
				Assert.True(run.RunUntil(() => Round.ScoreValue > 0), "score");
				Assert.True(run.RunUntil(() => Field<ResultPanel>(Round, "_resultPanel") != null, 120f), "results");

				// The first reward (score 1) is reached and paid; the second (100,000) is not.
				Assert.Equal(Round.ScoreValue, run.User.EventScore);
				Assert.Equal(new[] { 0 }, run.User.EventRewards);
				Assert.Equal(coins + 100, run.User.Items[3]);
				Assert.Equal(1, Field<int>(Round, "_eventRewardCount"));
			}
		}

		[Fact]
		public void AKnowTaskRewardIsReceivedAndASongPlays()
		{
			using (var run = OpenMissionSelect()) {
				var know = run.User.Knows[1];
				know.progress = TBDBManager.Instance._knowParamAccessor.get_target_value(1);
				know.state = 1;
				// Mission select again, to read the task list.
				Tap(Panel, "button/hensei");
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.Formation)));
				Assert.True(run.RunUntil(() => !OutGameManager.Instance.IsHide(OutGameManager.PanelID.FormationWindow)), "formation");
				Tap(OutGameManager.Instance.GetPanelInstance<FormationWindow2>(OutGameManager.PanelID.FormationWindow), "GameObject/com_btn_003");
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.MissionSelect) && !OutGameManager.Instance.IsHide(OutGameManager.PanelID.MissionSelect) && Panel._knowDataList.Count > 0 && Panel._knowDataList[0].state == 1), "know list");

				int cash = run.User.FreeCash;
				Tap(Panel, "GameObject/MainSelect/kokoroe/Grid/mission_01/item_icn");
				Assert.True(run.RunUntil(() => Panel._knowDataList[0].state == 2), "received");
				Assert.Equal(2, know.state);
				Assert.True(run.User.FreeCash > cash);
				Assert.Equal((uint)run.User.FreeCash, UserInfoManger.Instance.GetUserData().freeDiamond);

				// The song list: the songs not locked, and a tap plays one as the BGM.
				Tap(Panel, "button/song");
				var songs = OutGameManager.Instance.GetPanelInstance<SongSelectWindow>(OutGameManager.PanelID.SongSelectWindow);
				Assert.True(run.RunUntil(() => !OutGameManager.Instance.IsHide(OutGameManager.PanelID.SongSelectWindow) && songs.ready), "songs");
				Transform grid = Field<UIGrid>(songs, "_grid").transform;
				Assert.Equal(2, grid.childCount);
				UICamera.StandInClick(Find(grid.GetChild(0), "button").gameObject);
				Assert.True(run.RunUntil(() => Field<int>(songs, "_playBGMLabel") == TBDBManager.Instance._songListAccessor.get_Song(1)), "song plays");
			}
		}

		[Fact]
		public void APartySaveReachesTheServerAndAnEmptyOneIsRefused()
		{
			using (var run = OpenMissionSelect()) {
				Tap(Panel, "button/hensei");
				var window = OutGameManager.Instance.GetPanelInstance<FormationWindow2>(OutGameManager.PanelID.FormationWindow);
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.Formation) && !OutGameManager.Instance.IsHide(OutGameManager.PanelID.FormationWindow)), "formation");

				// Each member dragged to the remove area leaves an empty party, which is refused.
				string slot = UI_ROOT + "formationwindow2/GameObject/Position/Character/Grid/Chara_0";
				Play(Enumerable.Range(1, 3).Select(i => "drag " + slot + i + " > " + UI_ROOT + "formationwindow2/GameObject/remove_area").ToArray());
				Tap(window, "GameObject/com_btn_002");
				TapDialog(run, "com_btn_C");
				Assert.Equal(new ulong[] { 1, 2, 3 }, run.User.Parties[0]);

				// The third character's box icon onto the first slot, the first's onto the second,
				// then the second slot's member swapped onto the third.
				string box = UI_ROOT + "formationwindow2/GameObject/Scroll View/chara_Grid_01(Clone)/ogComChrSele_01(Clone)";
				Play("drag " + box + "[3] > " + slot + "1", "drag " + box + " > " + slot + "2", "drag " + slot + "2 > " + slot + "3");
				Tap(window, "GameObject/com_btn_002");
				TapDialog(run, "com_btn_C");
				Assert.Equal(new ulong[] { run.User.Units.First(u => u.unit_id == 3).id, 0, run.User.Units.First(u => u.unit_id == 1).id }, run.User.Parties[0]);
				Assert.Equal(new List<int> { 3, 0, 1 }, UserInfoManger.Instance.GetDeck());
				Assert.True(run.RunUntil(() => At(FlowIDs.FlowID.MissionSelect)), "back");
			}
		}

		[Fact]
		public void HardStaysLockedBelowTheUnlockLevel()
		{
			using (var run = OpenMissionSelect()) {
				Assert.True(UserInfoManger.Instance.GetLevel() < TBDBManager.Instance._commonKeyValueTableAccessor.get_value(26));
				Tap(Panel, "GameObject/MainSelect/nanido/yoyu");
				Tap(Panel, "GameObject/MainSelect/nanido/kitsui");
				TapDialog(run, "com_btn_C");
				Assert.Equal(2, UserInfoManger.Instance.GetDifficultyId());
			}
		}
	}
}
