using System.Linq;
using System.Reflection;
using brivovio;
using Caltenex.WebNetwork;
using UI;
using UI.RewardTree;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// The reward tree, entered from the started game's status window, against the server stand-in.
	/// Tree 1 (character 1): root 1; square 2 (items 1×200, gives item 5) and square 3 (items 1×300
	/// and 3×1) under it; square 4 (no cost, gives card 1) under square 2; square 5 (bond level 5);
	/// square 6 (no cost, gives character 1's locked story, episode 2). Their table rows (square
	/// labels) are 2, 3, 5, 6 and 7.
	/// </summary>
	public class RewardTreeTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		static object Field(object o, string name)
		{
			return o.GetType().GetField(name, Private).GetValue(o);
		}

		static RewardTree Tree
		{
			get {
				var flow = TBflowManager.Instance.GetTopFlow() as OutGame.RewardTree.MainFlow;
				return flow == null ? null : (RewardTree)Field(flow, "_tree");
			}
		}

		static bool InState(int state)
		{
			RewardTree tree = Tree;
			return tree != null && tree.GetCurrentState() == state;
		}

		/// <summary>The open tree is idle: no dialog, no request.</summary>
		static bool TreeIdle()
		{
			if (!InState(4)) {
				return false;
			}
			var machine = (TBstateMachine<RewardTree>)Field(Tree, "_stateMachine");
			return Field(machine.CurrentState, "_innerState").ToString() == "Update";
		}

		static GameObject OkButton()
		{
			Transform root = UIDialogManager.GameObj.transform;
			return root.GetComponentsInChildren<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == "com_btn_C" && g.activeInHierarchy);
		}

		/// <summary>From the idle home, the character's status window and its tree button, up to the tree list.</summary>
		static void OpenList(GameRun run, int charId)
		{
			var status = Panel<StatusWindow>(OutGameManager.PanelID.StatusWindow);
			status.TargetCharId = charId;
			OutGameManager.Instance.Show(OutGameManager.PanelID.StatusWindow, false, 0);
			Assert.True(run.RunUntil(() => status.active && status.IsLoadEnd));
			UICamera.StandInClick(Root(status).transform.Find("GameObject/common/profile_status/Status/common_button/Grid/tree_button").gameObject);
			Assert.True(run.RunUntil(() => InState(2)), "tree list");
		}

		/// <summary>The character's only tree, chosen in the list.</summary>
		static void ChooseTree(GameRun run)
		{
			Transform grid = Root(Panel<UIRewardTreeSelectPanel>(OutGameManager.PanelID.RewardTreeList)).transform.Find("Grid");
			Assert.Equal(1, grid.childCount);
			UICamera.StandInClick(grid.GetChild(0).Find("button").gameObject);
			Assert.True(run.RunUntil(TreeIdle), "tree");
		}

		/// <summary>The started game, on character 1's open tree (tree 1).</summary>
		static GameRun OpenTree()
		{
			var run = new GameRun(true);
			run.ToMainMenu();
			Assert.True(run.RunUntil(HomeIdle, 30f));
			OpenList(run, 1);
			ChooseTree(run);
			return run;
		}

		static UITreeSquareParts Square(uint id)
		{
			return Panel<UIRewardTreeMainPanel>(OutGameManager.PanelID.RewardTree).GetSquareParts(id);
		}

		/// <summary>Taps the square and returns the release button of the dialog it opens.</summary>
		static UIButton TapSquare(GameRun run, uint id)
		{
			var go = (GameObject)Field(Square(id), "_go");
			UICamera.StandInClick(go.transform.Find("squares_S").gameObject);
			var dlg = Panel<UITreeSquareReleaseDlgPanel>(OutGameManager.PanelID.TreeSquareRelease);
			Assert.True(run.RunUntil(() => dlg.active));
			return Root(dlg).transform.Find("button_L").GetComponent<UIButton>();
		}

		/// <summary>Releases the square through its dialog and closes the reward dialog.</summary>
		static void Release(GameRun run, uint id)
		{
			UICamera.StandInClick(TapSquare(run, id).gameObject);
			GameObject ok = null;
			Assert.True(run.RunUntil(() => (ok = OkButton()) != null), "reward dialog");
			UICamera.StandInClick(ok);
			Assert.True(run.RunUntil(() => TreeIdle() && OkButton() == null));
		}

		static bool CanOpen(int square_label)
		{
			return RewardTreeData.CanOpen(UserInfoManger.Instance.GetUserData(), square_label);
		}

		[Fact]
		public void ReleasingASquarePaysItsItemsAndAddsItsReward()
		{
			using (var run = OpenTree()) {
				var user = run.User;
				int soul = user.ItemNum(1);
				int apItem = user.ItemNum(5);

				Release(run, 2);
				Assert.Equal(soul - 200, user.ItemNum(1));
				Assert.Equal(apItem + 1, user.ItemNum(5));
				Assert.Contains(user.Trees, t => t.tree_id == 1 && t.square_id == 2);
				Assert.Equal(soul - 200, UserInfoManger.Instance.GetItemNum(1));
				Assert.Equal(apItem + 1, UserInfoManger.Instance.GetItemNum(5));
				Assert.True(UserInfoManger.Instance.GetUserData().treeData.IsOpened(1, 2));
				Assert.Equal(2, Square(2).GetState);

				// Its child, a card, is released next; the card count is the server's.
				int cards = user.Cards.Count;
				Release(run, 4);
				Assert.Equal(cards + 1, user.Cards.Count);
				Assert.Equal(1, user.Cards.Last().card_id);
				Assert.Equal(cards + 1, UserInfoManger.Instance.GetUserData().cardNum);
			}
		}

		/// <summary>A finger pressed inside the tree and moved down scrolls its squares down with it.</summary>
		[Fact]
		public void ADragInsideTheTreeScrollsItsSquares()
		{
			using (var run = OpenTree()) {
				Transform square = ((GameObject)Field(Square(2), "_go")).transform;
				float y = square.localPosition.y;
				Play("touch 360,640 > 360,560");
				Assert.True(square.localPosition.y < y);
			}
		}

		[Fact]
		public void AStoryRewardReadNowGoesToTheStory()
		{
			using (var run = OpenTree()) {
				uint unread = UserInfoManger.Instance.GetUnreadStoryNum();
				UICamera.StandInClick(TapSquare(run, 6).gameObject);
				var check = Panel<UITreeSquareCheckDlgPanel>(OutGameManager.PanelID.RewardTreeCheckDlg);
				Assert.True(run.RunUntil(() => check.active), "story dialog");
				UICamera.StandInClick(Root(check).transform.Find("button_L").gameObject);
				Assert.True(run.RunUntil(() => GameRun.TopFlow == Flow.FlowIDs.FlowID.StoryBoy));

				Assert.Equal(0, run.User.Stories[2]);
				Assert.Equal(1, UserInfoManger.Instance.GetScenarioId());
				Assert.Equal(unread + 1, UserInfoManger.Instance.GetUnreadStoryNum());
			}
		}

		[Fact]
		public void BackLeadsToTheListThenHomeWithTheStatusWindowAndHomeLeadsHome()
		{
			using (var run = OpenTree()) {
				var buttons = Panel<ogComBtn>(OutGameManager.PanelID.CommonButton);
				UICamera.StandInClick(((UIButton)Field(buttons, "_btnBack")).gameObject);
				Assert.True(run.RunUntil(() => InState(2)));

				UICamera.StandInClick(Root(Panel<UIRewardTreeSelectPanel>(OutGameManager.PanelID.RewardTreeList)).transform.Find("close").gameObject);
				var status = Panel<StatusWindow>(OutGameManager.PanelID.StatusWindow);
				Assert.True(run.RunUntil(() => HomeIdle() && status.active && status.IsLoadEnd));
				Assert.Equal(1, OutGameManager.Instance.getCurrentChara());

				OpenList(run, 1);
				ChooseTree(run);
				UICamera.StandInClick(((UIButton)Field(buttons, "_btnHome")).gameObject);
				Assert.True(run.RunUntil(HomeIdle));
				Assert.False(status.active);
			}
		}

		[Fact]
		public void SquaresShowTheirStateAndOnlyOpenableOnesAreReleased()
		{
			using (var run = OpenTree()) {
				// Square states (1 = bond locked) and the open rule, by row.
				Assert.Equal(new[] { 0, 0, 0, 1 }, new uint[] { 2, 3, 4, 5 }.Select(id => Square(id).GetState));
				Assert.Equal(new[] { true, false, false, false }, new[] { 2, 3, 5, 6 }.Select(CanOpen));

				// Short items: the dialog's release button is off, and the server refuses too.
				Assert.False(TapSquare(run, 3).isEnabled);
				UICamera.StandInClick(Root(Panel<UITreeSquareReleaseDlgPanel>(OutGameManager.PanelID.TreeSquareRelease)).transform.Find("button_R").gameObject);
				Assert.True(run.RunUntil(TreeIdle));
				var user = run.User;
				int soul = user.ItemNum(1);
				foreach (int square in new[] { 3, 4, 5 }) {
					ApiTreeRelease api = null;
					TaskWorker.Instance.AddTask(new ApiTreeRelease(1, square).Connecting<ApiTreeRelease>(a => api = a), false);
					Assert.True(run.RunUntil(() => api != null));
					Assert.Equal(ApiTreeRelease.RESULT_CODE.ERROR_SQUARE_RELEASE, api.Result);
				}
				Assert.Equal(soul, user.ItemNum(1));
				Assert.DoesNotContain(user.Trees, t => t.square_id > 1);

				// Once its parent is open, square 4 can be released.
				Release(run, 2);
				Assert.True(CanOpen(5));
				Assert.Equal(0, Square(4).GetState);
			}
		}
	}
}
