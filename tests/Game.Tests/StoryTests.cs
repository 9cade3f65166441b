using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using brivovio;
using Flow;
using UI;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// The story lists and the reading of a story, driven from the started game against the server
	/// stand-in. The scripts are data/scenario/scenario_310 (main story, row 0, episode 1) and 311
	/// (character 1's story, row 1, episode 2); their lines are in message groups 13 and 14.
	/// </summary>
	public class StoryTests
	{
		static readonly string[] MainLines = {
			"So this is where you grew up? It looks so quiet.",
			"Over here! Hurry, the [bridge lights] are coming on!",
			"Night already... we should head back before it's too late.",
		};
		static readonly string[] CharaLines = {
			"Thanks for staying with me today. It meant a lot.",
			"Hm? Did you hear that? Someone is out there...",
		};

		static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		static void Tap(GameObject go)
		{
			UICamera.StandInClick(go);
		}

		/// <summary>The started game at the main menu, then its footer's story button: the root list.</summary>
		static GameRun OpenStory()
		{
			var run = new GameRun(true);
			run.ToMainMenu();
			// The tutorial finished, as the login sets it: its dialog would cover home and the story.
			UserInfoManger.Instance.SetTutorialProgress(4);
			TutorialManager.Instance.Initialize();
			var home = (OutGame.MainMenu.MainMenuFlow)TBflowManager.Instance.GetTopFlow();
			Assert.True(run.RunUntil(() => Field<object>(home, "_state").ToString() == "Idle", 30f));
			StoryFromHome(run);
			return run;
		}

		/// <summary>Home's footer story button, tapped until home takes it: the root list.</summary>
		static void StoryFromHome(GameRun run)
		{
			var footer = Root(Panel<PanelBase>(OutGameManager.PanelID.MainMenu)).transform.Find("Footer/ButtonGrid/Story").gameObject;
			Assert.True(run.RunUntil(() => { Tap(footer); return At(FlowIDs.FlowID.Story); }));
			Assert.True(run.RunUntil(() => Panel<story_rootPnl>(OutGameManager.PanelID.StoryRoot).ready));
		}

		static GameObject Row(PanelBase list, int index)
		{
			return Root(list).transform.Find("btn_set/Scroll View/Grid").GetChild(index).gameObject;
		}

		/// <summary>What the scenario panel showed while a story played.</summary>
		class Play
		{
			public List<string> texts = new List<string>();		// every text the message label showed, in order
			public List<string> backgrounds = new List<string>();
			public bool rightOutAfterBgChange;
			public string tapped;		// the last whole line tapped on; the next line starts with it still shown
		}

		/// <summary>
		/// Taps a row and plays its scenario to the end, tapping the screen only when a line is
		/// shown whole, the start card and the end card, until the list is back.
		/// </summary>
		static Play ReadRow(GameRun run, GameObject row, PanelBase list, string[] lines)
		{
			var scenario = Panel<story_scenarioPnl>(OutGameManager.PanelID.StoryScenario);
			var start = Panel<scenario_startPnl>(OutGameManager.PanelID.ScenarioStart);
			var end = Panel<scenario_endPnl>(OutGameManager.PanelID.ScenarioEnd);
			var play = new Play();
			Tap(row);
			Assert.True(run.RunUntil(() => scenario.active));
			Assert.True(run.RunUntil(() => {
				if (scenario.active) {
					string text = Field<UILabel>(scenario, "_labelMessage").text ?? string.Empty;
					if (text.StartsWith(MessageManager.blackCode)) text = text.Substring(MessageManager.blackCode.Length);
					if (text.Length > 0 && (play.texts.Count == 0 || play.texts[play.texts.Count - 1] != text)) play.texts.Add(text);
					string bg = Field<UISprite>(scenario, "_bg").spriteName;
					if (play.backgrounds.Count == 0 || play.backgrounds[play.backgrounds.Count - 1] != bg) play.backgrounds.Add(bg);
					var stands = Field<Dictionary<int, CharacterStand>>(scenario, "_characters");
					if (play.backgrounds.Count > 1 && stands.ContainsKey(2) && !stands[2].IsShow() && stands[1].IsShow()) play.rightOutAfterBgChange = true;
					if (start.ready || (lines.Contains(text) && text != play.tapped)) {
						play.tapped = text;
						Tap(null);
					}
				}
				if (end.ready) Tap(UIDialogManager.GameObj.transform.Find("sys_half_black/black").gameObject);
				return !scenario.active && list.ready;
			}, 60f));
			return play;
		}

		[Fact]
		public void ReadingAMainStoryPlaysItsScriptMarksItReadAndPaysOnce()
		{
			using (var run = OpenStory()) {
				Tap(Root(Panel<story_rootPnl>(OutGameManager.PanelID.StoryRoot)).transform.Find("Story/Grid/main").gameObject);
				var main = Panel<story_mainPnl>(OutGameManager.PanelID.StoryMain);
				Assert.True(run.RunUntil(() => main.ready));
				Assert.True(Row(main, 0).transform.Find("Icn_new").gameObject.activeSelf);
				Assert.Equal(1u, UserInfoManger.Instance.GetUnreadStoryNum());
				int cash = run.User.FreeCash;

				var play = ReadRow(run, Row(main, 0), main, MainLines);
				Assert.Equal(MainLines, play.texts.Where(t => MainLines.Contains(t)));
				Assert.Equal(1, run.User.Stories[1]);
				Assert.Equal(cash + 5, run.User.FreeCash);
				Assert.Equal((uint)(cash + 5), UserInfoManger.Instance.GetUserData().freeDiamond);
				Assert.False(Row(main, 0).transform.Find("Icn_new").gameObject.activeSelf);
				Assert.Equal(0u, UserInfoManger.Instance.GetUnreadStoryNum());

				ReadRow(run, Row(main, 0), main, MainLines);
				Assert.Equal(cash + 5, run.User.FreeCash);
			}
		}

		/// <summary>
		/// The character list: a locked row gives its dialog and calls no server; once the episode
		/// is open on the server (as a reward tree square opens it), the list fetched again shows
		/// it new, and reading it returns to that character's list.
		/// </summary>
		[Fact]
		public void ACharacterStoryIsLockedUntilOpenedThenReadFromItsList()
		{
			using (var run = OpenStory()) {
				run.Tap("story_rootpnl/Story/Grid/chara");
				var chara = Panel<story_charaPnl>(OutGameManager.PanelID.StoryChar);
				run.Tap("story_popuppnl/animation/Scroll View/chara_Grid_01(Clone)/ogComChrSele_01(Clone)");
				Assert.True(run.RunUntil(() => chara.ready && chara.currentCharId == 1));
				Assert.True(Row(chara, 0).transform.Find("Icn_lock").gameObject.activeSelf);
				Tap(Row(chara, 0));
				Assert.True(run.RunUntil(() => UIDialogManager.Instance.IsShowDialog()));
				run.RunUntil(() => false, 1f);
				Assert.False(run.User.Stories.ContainsKey(2));
				Assert.False(Panel<story_scenarioPnl>(OutGameManager.PanelID.StoryScenario).active);
				run.Tap("UIDialogManger/sys_dialogpnl/com_btn_C");
				Assert.True(run.RunUntil(() => UIDialogManager.Instance.IsHideDialog()));

				run.User.Stories[2] = 0;
				var back = Root(Panel<PanelBase>(OutGameManager.PanelID.CommonButton)).transform.Find("btn_back").gameObject;
				Tap(back);
				Assert.True(run.RunUntil(() => Panel<story_rootPnl>(OutGameManager.PanelID.StoryRoot).ready));
				Tap(back);
				StoryFromHome(run);
				run.Tap("story_rootpnl/Story/Grid/chara");
				// The character chosen for a story is kept.
				Assert.True(run.RunUntil(() => chara.ready && chara.currentCharId == 1 && Row(chara, 0).transform.Find("Icn_new").gameObject.activeSelf));
				ReadRow(run, Row(chara, 0), chara, CharaLines);
				Assert.Equal(1, run.User.Stories[2]);
				Assert.Equal(1, chara.currentCharId);
				Assert.False(Row(chara, 0).transform.Find("Icn_new").gameObject.activeSelf);
			}
		}

		/// <summary>
		/// Talk types a line letter by letter at the saved text speed ("[..]" in one step), and
		/// Bulk shows it whole; the script's fade-out, background change and Out of the right
		/// character, the task that follows the last line, happen in order.
		/// </summary>
		[Fact]
		public void TalkTypesAtTheTextSpeedOrInBulkAndTheSceneChanges()
		{
			using (var run = OpenStory()) {
				Tap(Root(Panel<story_rootPnl>(OutGameManager.PanelID.StoryRoot)).transform.Find("Story/Grid/main").gameObject);
				var main = Panel<story_mainPnl>(OutGameManager.PanelID.StoryMain);
				Assert.True(run.RunUntil(() => main.ready));
				var play = ReadRow(run, Row(main, 0), main, MainLines);
				var partial = play.texts.Where(t => !MainLines.Contains(t)).ToList();
				Assert.NotEmpty(partial);
				Assert.All(partial, t => Assert.True(MainLines.Any(l => l.StartsWith(t)) && t.Count(c => c == '[') == t.Count(c => c == ']')));
				Assert.Equal(new[] { "bg_scenario_001", "bg_scenario_002" }, play.backgrounds.Where(b => b != null));
				Assert.True(play.rightOutAfterBgChange);

				SaveData.SetInt("MsgSpeed", (int)SaveDataValues.TextSpeed.Bulk);
				play = ReadRow(run, Row(main, 0), main, MainLines);
				Assert.Equal(MainLines, play.texts);
			}
		}
	}
}
