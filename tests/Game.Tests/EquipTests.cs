/*
 * Drives the equipment screens of a started game through taps and checks each result on two sides:
 * the test server's user state (run.User), and the client's UserInfoManger cache and panel fields.
 * Every test starts from OpenEquip, which reaches the equip main screen by way of the main menu
 * and character 1's status window. Tests then chain helpers such as EquipFirstCard, OpenHaveList
 * and OpenGrow. Each helper waits with RunUntil until the expected element is on top of the
 * MainFlow stack and takes taps, and only then does the next tap happen. Top and several asserts
 * read private fields by reflection, so they depend on those field names.
 */
using System.Linq;
using System.Reflection;
using brivovio;
using OutGame.Equip.Main;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// The equipment screen (jobs 30-34) from the started game against the server stand-in.
	/// </summary>
	public class EquipTests
	{
		/// <summary>
		/// Character whose status window and deck every test uses; the deck assertions look up the
		/// server unit whose unit_id equals this value.
		/// </summary>
		const int Chara = 1;

		/// <summary>Main menu, character 1's status window, its equip button: the equip main screen.</summary>
		static GameRun OpenEquip()
		{
			var run = new GameRun(withServer: true);
			run.ToMainMenu();
			// This first wait covers startup and login, so it gets a longer limit than the later
			// waits. Panels must not be driven before the home screen is idle.
			Assert.True(run.RunUntil(HomeIdle, 30f));
			// The manager's current character and the window's TargetCharId are both set before
			// Show, so the status window, and the equip screen opened from it, work on character
			// 1.
			OutGameManager.Instance.setCurrentChara(Chara);
			var status = OutGameManager.Instance.GetPanelInstance<UI.StatusWindow>(OutGameManager.PanelID.StatusWindow);
			status.TargetCharId = Chara;
			OutGameManager.Instance.Show(OutGameManager.PanelID.StatusWindow, false, 0);
			// The equip button is tapped only once the window is active and has finished loading.
			Assert.True(run.RunUntil(() => status.active && status.IsLoadEnd));
			Tap(status, "GameObject/common/profile_status/Status/common_button/Grid/equip_button");
			// Returns only when the main element is on top and accepts taps, so callers can tap
			// the main panel immediately.
			Assert.True(run.RunUntil(() => Top<MainStackElement>()));
			return run;
		}

		/// <summary>The collider of the i-th thumb under a grid (equip slots or a card list).</summary>
		static GameObject Thumb(GameRun run, UI.PanelBase panel, string grid, int i)
		{
			// The grid is looked up once, and the wait then polls its child count, because list
			// thumbs are added after the screen appears.
			Transform g = Root(panel).transform.Find(grid);
			Assert.True(run.RunUntil(() => g.childCount > i));
			// Clicks go to the child named "colider" (spelled as in the prefab), not to the thumb
			// root.
			return g.GetChild(i).Find("colider").gameObject;
		}

		/// <summary>Whether the top screen of the equip stack is a T taking taps.</summary>
		static bool Top<T>() where T : EquipElement
		{
			// False whenever the top flow is not a MainFlow, for example while the equip flow is
			// still loading or after back has left it.
			var flow = TBflowManager.Instance.GetTopFlow() as MainFlow;
			if (flow == null) {
				return false;
			}
			// Reads MainFlow's private _stack field; renaming that field breaks every wait in this
			// class.
			var stack = (StackManager)typeof(MainFlow).GetField("_stack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(flow);
			// The "as T" cast yields null for any other element type, so Top<T> is false while a
			// different screen is on top.
			var top = stack.Peek() as T;
			return top != null && top.CanTap();
		}

		/// <summary>
		/// Returns the server-side id of the first owned card whose card_id is lid, and throws if
		/// there is none. The first test uses it to learn which id should land in slot 0.
		/// </summary>
		static long CardOf(GameServer.UserState user, int lid)
		{
			return user.Cards.First(c => c.card_id == lid).id;
		}

		/// <summary>Taps a button of the open dialog (com_btn_L yes, com_btn_C ok).</summary>
		static void TapDialog(GameRun run, string button)
		{
			// The dialog is searched again on each frame, because its buttons are created or
			// activated after the tap that opens it.
			GameObject btn = null;
			Assert.True(run.RunUntil(() => {
				btn = UI.UIDialogManager.GameObj.GetComponentsInChildren<Transform>().Select(t => t.gameObject)
					.FirstOrDefault(g => g.name == button && g.activeInHierarchy);
				// Both an active button with that name and an open dialog are required, so a
				// leftover button from a closed dialog is not clicked.
				return btn != null && UI.UIDialogManager.Instance.IsShowDialog();
			}));
			// btn holds the object from the search that made the wait succeed.
			UICamera.StandInClick(btn);
		}

		/// <summary>
		/// Grid path shared by the equip card list and the owned card list windows.
		/// </summary>
		const string ListGrid = "GameObject/Scroll/Scroll View/Grid";

		/// <summary>Slot 0, the first card of the equip list, decide: back on the main screen.</summary>
		static void EquipFirstCard(GameRun run)
		{
			// Tapping slot 0 of the "deck" grid opens the equip card list (EquipStackElement).
			UICamera.StandInClick(Thumb(run, EquipElement.MainPanelIns, "deck", 0));
			Assert.True(run.RunUntil(() => Top<EquipStackElement>()));
			// The first thumb selects a card, and com_btn_002 confirms the choice.
			UICamera.StandInClick(Thumb(run, EquipElement.EquipCardListIns, ListGrid, 0));
			Tap(EquipElement.EquipCardListIns, "GameObject/window/com_btn_002");
			Assert.True(run.RunUntil(() => Top<MainStackElement>()));
		}

		static void OpenHaveList(GameRun run)
		{
			// com_btn_001 on the main panel opens the owned card list.
			Tap(EquipElement.MainPanelIns, "com_btn_001");
			Assert.True(run.RunUntil(() => Top<HaveStackElement>()));
		}

		/// <summary>Owned list, tap on its first card, grow button of the detail: the grow window.</summary>
		static void OpenGrow(GameRun run)
		{
			OpenHaveList(run);
			UICamera.StandInClick(Thumb(run, EquipElement.HaveCardListIns, ListGrid, 0));
			Assert.True(run.RunUntil(() => Top<DetailStackElement>()));
			// com_btn_003 on the card detail window opens the grow window.
			Tap(EquipElement.CardDateilWinIns, "GameObject/window/com_btn_003");
			Assert.True(run.RunUntil(() => Top<GrowStackElement>()));
		}

		[Fact]
		public void EquippingACardInASlotReachesTheServerAndShowsOnTheMainPanel()
		{
			using (var run = OpenEquip()) {
				// Taken before equipping: the id of the owned card with card_id 1.
				long card = CardOf(run.User, 1);
				EquipFirstCard(run);

				// -1 marks a locked slot and 0 an open empty slot, as the unlock test shows when
				// slot 2 turns from -1 to 0. Here only slot 0 has changed, to the card.
				Assert.Equal(new long[] { card, 0, -1, -1, -1 }, run.User.Units.First(u => u.unit_id == Chara).deck);
				Assert.Equal(card, UserInfoManger.Instance.GetCharData(Chara).cardSlots[0]);
				// Reads the main panel's private array so the check covers what the panel shows,
				// not only the cached character data.
				var shown = (long[])typeof(UI.EquipMainPanel).GetField("_slot_card_data_ids", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(EquipElement.MainPanelIns);
				Assert.Equal(card, shown[0]);
			}
		}

		[Fact]
		public void GrowingACardWithItemsRaisesItsExpAndPaysTheItems()
		{
			using (var run = OpenEquip()) {
				OpenGrow(run);
				// Two taps choose two of the first grow item.
				Tap(EquipElement.CardGrowWinIns, "GameObject/item01/plus_btn");
				Tap(EquipElement.CardGrowWinIns, "GameObject/item01/plus_btn");
				Tap(EquipElement.CardGrowWinIns, "GameObject/window/decide_btn");
				// com_btn_L is the yes button of the confirmation dialog that the decide button
				// opens.
				TapDialog(run, "com_btn_L");
				var user = run.User;
				// The client's items change with the reply, so the server has finished the call.
				Assert.True(run.RunUntil(() => UserInfoManger.Instance.GetItemNum(10) == 3));

				// Single fails if no card, or more than one card, has 200 exp, so exactly the
				// grown card must have reached it.
				var card = user.Cards.Single(c => c.exp == 200);
				Assert.Equal(3, card.level);
				Assert.Equal(3, user.ItemNum(10));
				// Each chosen item costs 10 of item 1: 2 × 10 = 20, so 500 drops to 480.
				Assert.Equal(500 - 2 * 10, user.ItemNum(1));
				// The client's card record is polled separately, since it may update after the
				// item counts the earlier wait relied on.
				Assert.True(run.RunUntil(() => UserInfoManger.Instance.GetCardDataByDataid(card.id).totalExp == 200));
				Assert.Equal(480, UserInfoManger.Instance.GetItemNum(1));
			}
		}

		[Fact]
		public void TheGrowWindowShowsACardsEffectAtItsLevelAndTheNextFromTheData()
		{
			using (var run = OpenEquip()) {
				// The owned list's first card is card 1 (the older of two at level 1): its CardEffect
				// row is funcParam 1 (message 21401), 10 at level 1 and 14 at level 3.
				OpenGrow(run);
				Tap(EquipElement.CardGrowWinIns, "GameObject/item01/plus_btn");
				Tap(EquipElement.CardGrowWinIns, "GameObject/item01/plus_btn");
				Transform effect = Root(EquipElement.CardGrowWinIns).transform.Find("GameObject/effect01/01");
				// The three labels are the effect name, its value at the current level, and its
				// value at the level the chosen items reach. Two items take the card from level 1
				// to level 3, as the grow test shows, so the after value is 14.
				Assert.Equal(new[] { "Score", "10", "14" }, new[] { "effectname", "num_before", "num_after" }.Select(l => effect.Find(l).GetComponent<UILabel>().text));
			}
		}

		[Fact]
		public void GrowItemsStopAtTheHeldCountAndTheCostAddsUp()
		{
			using (var run = OpenEquip()) {
				OpenGrow(run);
				var plus = Root(EquipElement.CardGrowWinIns).transform.Find("GameObject/item01/plus_btn").GetComponent<UIButton>();
				var decide = Root(EquipElement.CardGrowWinIns).transform.Find("GameObject/window/decide_btn").GetComponent<UIButton>();
				// With nothing chosen, decide is disabled. In this data the second item's plus
				// button starts disabled as well.
				Assert.False(decide.isEnabled);
				Assert.False(Root(EquipElement.CardGrowWinIns).transform.Find("GameObject/item02/plus_btn").GetComponent<UIButton>().isEnabled);
				// Six taps, one more than the five held, to show the extra tap changes nothing.
				for (int i = 0; i < 6; i++) {
					UICamera.StandInClick(plus.gameObject);
				}
				// 5 held: the fifth tap disables plus, the sixth is refused.
				Assert.False(plus.isEnabled);
				Assert.True(decide.isEnabled);
				// The cost label totals the items: 5 × 10 = 50.
				Assert.Equal("50", Root(EquipElement.CardGrowWinIns).transform.Find("GameObject/window/decide_btn/num").GetComponent<UILabel>().text);
			}
		}

		[Fact]
		public void SellingACardAddsCoinsAndRemovesTheCard()
		{
			using (var run = OpenEquip()) {
				var user = run.User;
				// A copy of the list, because the server's Cards list itself shrinks when the sale
				// goes through.
				var before = user.Cards.ToList();
				OpenHaveList(run);
				// com_btn_004 puts the owned list into sale selection. com_btn_005 then confirms
				// the selection and opens the sale window.
				Tap(EquipElement.HaveCardListIns, "GameObject/window/com_btn_004");
				UICamera.StandInClick(Thumb(run, EquipElement.HaveCardListIns, ListGrid, 0));
				Tap(EquipElement.HaveCardListIns, "GameObject/window/com_btn_005");
				Assert.True(run.RunUntil(() => Top<SellCardStackElement>()));
				Tap(EquipElement.SellCardWinIns, "animation/button_L");
				// Waits for both the return to the owned list and one fewer card on the server, so
				// the sale call has completed.
				Assert.True(run.RunUntil(() => Top<HaveStackElement>() && user.Cards.Count == before.Count - 1));

				// The sold card is the one entry of the old list whose id is gone from the new
				// one.
				var sold = before.Single(b => user.Cards.All(c => c.id != b.id));
				// Common key 43 (10) per rarity per level, paid in item 1.
				Assert.Equal(500 + 10 * TBDBManager.Instance._cardParamAccessor.get_rarity(sold.card_id), user.ItemNum(1));
				// Looking up the sold id on the client now gives a record whose dataId is 0.
				Assert.Equal(0, UserInfoManger.Instance.GetCardDataByDataid(sold.id).dataId);
				Assert.Equal(user.ItemNum(1), UserInfoManger.Instance.GetItemNum(1));
			}
		}

		[Fact]
		public void AnEquippedCardCannotBeSelectedForSale()
		{
			using (var run = OpenEquip()) {
				EquipFirstCard(run);
				// The id that EquipFirstCard put in slot 0, read from the client.
				long equipped = UserInfoManger.Instance.GetCharData(Chara).cardSlots[0];
				OpenHaveList(run);
				Tap(EquipElement.HaveCardListIns, "GameObject/window/com_btn_004");
				// The window's private display list is in the same order as the grid's children,
				// so an index into it is also a thumb index.
				var list = (System.Collections.Generic.List<UI.Equip.Thumbs.BaseConvert>)typeof(UI.EquipHaveCardListWindow)
					.GetField("_thumb_con_display_list", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(EquipElement.HaveCardListIns);
				int index = list.FindIndex(c => ((UI.Equip.Thumbs.CardConvert)c).Data.CardData.dataId == equipped);
				UICamera.StandInClick(Thumb(run, EquipElement.HaveCardListIns, ListGrid, index));
				var decide = Root(EquipElement.HaveCardListIns).transform.Find("GameObject/window/com_btn_005").GetComponent<UIButton>();
				Assert.False(decide.isEnabled);
				// 1 - index picks the other of the first two thumbs. This only works while the
				// equipped card is at index 0 or 1, as it is with the two owned cards.
				UICamera.StandInClick(Thumb(run, EquipElement.HaveCardListIns, ListGrid, 1 - index));
				Assert.True(decide.isEnabled);
			}
		}

		[Fact]
		public void UnlockingASlotPaysItsCost()
		{
			using (var run = OpenEquip()) {
				// Slot 2 is the first slot that OpenEquip's deck shows as locked (-1).
				UICamera.StandInClick(Thumb(run, EquipElement.MainPanelIns, "deck", 2));
				Assert.True(run.RunUntil(() => Top<ReleaseSlotStackElement>()));
				// button_L confirms the unlock, and com_btn_C closes the result dialog that
				// follows.
				Tap(EquipElement.ReleaseSlotWinIns, "animation/button_L");
				TapDialog(run, "com_btn_C");
				Assert.True(run.RunUntil(() => Top<MainStackElement>()));

				var user = run.User;
				// Slot 2 becomes 0, which means open and empty.
				Assert.Equal(new long[] { 0, 0, 0, -1, -1 }, user.Units.First(u => u.unit_id == Chara).deck);
				// The unlock used all of item 14 on the server, and the client's count agrees.
				Assert.Equal(0, user.ItemNum(14));
				Assert.Equal(0, UserInfoManger.Instance.GetCharData(Chara).cardSlots[2]);
				Assert.Equal(0, UserInfoManger.Instance.GetItemNum(14));
			}
		}

		[Fact]
		public void ALockedSlotCostsTheFirstLockedSlotsItemsAndShortageShowsADialog()
		{
			using (var run = OpenEquip()) {
				// Slot 4 is tapped; slot 2 opens first and costs key 20 (2), which the user holds.
				UICamera.StandInClick(Thumb(run, EquipElement.MainPanelIns, "deck", 4));
				Assert.True(run.RunUntil(() => Top<ReleaseSlotStackElement>()));
				Tap(EquipElement.ReleaseSlotWinIns, "animation/button_L");
				TapDialog(run, "com_btn_C");
				Assert.True(run.RunUntil(() => Top<MainStackElement>()));

				// Now slot 3 costs key 21 (4) with none held: the shortage dialog, nothing sent.
				UICamera.StandInClick(Thumb(run, EquipElement.MainPanelIns, "deck", 4));
				// A shortage element rather than the release element opens, and its dialog is
				// closed with com_btn_C.
				Assert.True(run.RunUntil(() => Top<ShortageReleaseSlotStackElement>()));
				TapDialog(run, "com_btn_C");
				Assert.True(run.RunUntil(() => Top<MainStackElement>()));
				// The unchanged deck shows that no unlock reached the server.
				Assert.Equal(new long[] { 0, 0, 0, -1, -1 }, run.User.Units.First(u => u.unit_id == Chara).deck);
			}
		}

		[Fact]
		public void ExtendingTheCardHolderPaysStones()
		{
			using (var run = OpenEquip()) {
				var user = run.User;
				// The stone total is free plus paid, because the cost may be taken from either.
				int stones = user.FreeCash + user.PaidCash;
				// com_btn_002 on the main panel opens the card holder extension window.
				Tap(EquipElement.MainPanelIns, "com_btn_002");
				Assert.True(run.RunUntil(() => Top<ExtendNumStackElement>()));
				Tap(EquipElement.ExtendHaveNumWinIns, "animation/title_btn/button_L");
				TapDialog(run, "com_btn_C");
				Assert.True(run.RunUntil(() => Top<MainStackElement>()));

				// The holder grows from 50 to 100.
				Assert.Equal(50 + 50, user.CardHolder);
				Assert.Equal(stones - 10, user.FreeCash + user.PaidCash);
				Assert.Equal(100, UserInfoManger.Instance.GetCardHolderNum());
				// GetDiamond returns a long holding the combined total, hence the cast.
				Assert.Equal((long)(stones - 10), UserInfoManger.Instance.GetDiamond());
			}
		}

		[Fact]
		public void SortByRarityAscendingThenDescendingOrdersTheOwnedList()
		{
			using (var run = OpenEquip()) {
				OpenHaveList(run);
				var list = (System.Collections.Generic.List<UI.Equip.Thumbs.BaseConvert>)typeof(UI.EquipHaveCardListWindow)
					.GetField("_thumb_con_display_list", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(EquipElement.HaveCardListIns);
				// Evaluated on each call, so every check sees the list order after the most recent
				// sort.
				System.Func<int[]> rarities = () => list.OfType<UI.Equip.Thumbs.CardConvert>()
					.Select(c => TBDBManager.Instance._cardParamAccessor.get_rarity(c.Data.CardData.lid)).ToArray();
				// "button2" sorts ascending and "button1" descending, as the assertion below
				// expects.
				foreach (var order in new[] { "button2", "button1" }) {
					Tap(EquipElement.HaveCardListIns, "GameObject/window/com_btn_003");
					Assert.True(run.RunUntil(() => Top<SortStackElement>()));
					// category_01/button2 selects the sort key whose order is checked here,
					// rarity.
					Tap(EquipElement.SortWinIns, "animation/title_btn/category_01/button2");
					Tap(EquipElement.SortWinIns, "animation/title_btn/category_02/" + order);
					Tap(EquipElement.SortWinIns, "animation/title_btn/button_L");
					Assert.True(run.RunUntil(() => Top<HaveStackElement>()));
					var r = rarities();
					Assert.Equal(order == "button2" ? r.OrderBy(x => x) : r.OrderByDescending(x => x), r);
					// The first and last rarities must differ; otherwise the order checks would
					// pass on any list.
					Assert.NotEqual(r.First(), r.Last());
				}
			}
		}

		[Fact]
		public void BackClosesAnOpenListFirstThenReturnsToTheStatusWindowOnTheMainMenu()
		{
			using (var run = OpenEquip()) {
				// The common button panel that holds the shared back button.
				var back = OutGameManager.Instance.GetPanelInstance<UI.ogComBtn>(OutGameManager.PanelID.CommonButton);
				OpenHaveList(run);
				Tap(back, "btn_back");
				// After the common back, the list's own back is tapped, and only then is the main
				// element expected on top, still inside the Equip flow.
				Tap(EquipElement.HaveCardListIns, "GameObject/window/btn_back");
				Assert.True(run.RunUntil(() => Top<MainStackElement>()));
				Assert.Equal(Flow.FlowIDs.FlowID.Equip, GameRun.TopFlow);

				// A second common back leaves the equip flow for the main menu, where the status
				// window shows again.
				Tap(back, "btn_back");
				var status = OutGameManager.Instance.GetPanelInstance<UI.StatusWindow>(OutGameManager.PanelID.StatusWindow);
				Assert.True(run.RunUntil(() => GameRun.TopFlow == Flow.FlowIDs.FlowID.MainMenu && status.active && status.IsLoadEnd));
				Assert.False(EquipElement.MainPanelIns.active);
			}
		}
	}
}
