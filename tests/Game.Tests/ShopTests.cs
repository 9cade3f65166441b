using System.Collections.Generic;
using System.Reflection;
using brivovio;
using Flow;
using OutGame.Shop;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// The shop, stone purchases through the store and AP recovery, driven from the started game
	/// against the server stand-in.
	/// </summary>
	public class ShopTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		static UI.Dialog Dialog()
		{
			return (UI.Dialog)typeof(UI.UIDialogManager).GetField("_dialog", Private).GetValue(UI.UIDialogManager.Instance);
		}

		static string DialogText()
		{
			return TBmonoBehaviour.SearchAssignPass<UILabel>(Dialog().gameObject.transform, "Txt_contents").text;
		}

		/// <summary>Waits for the dialog to be in, then taps one of its buttons (com_btn_L, _R or _C).</summary>
		static void TapDialog(GameRun run, string button)
		{
			Assert.True(run.RunUntil(() => Dialog().IsShow() && Dialog().inAnimeFinished));
			UICamera.StandInClick(TBmonoBehaviour.SearchAssignPass(Dialog().gameObject.transform, button));
		}

		/// <summary>From the home screen, the shop through its button (taps wait for the home screen to be idle).</summary>
		static ShopFlow OpenShop(GameRun run)
		{
			GameObject button = Root(Panel<UI.MainMenuPanel>(OutGameManager.PanelID.MainMenu)).transform.Find("Footer/ButtonGrid/Shop").gameObject;
			Assert.True(run.RunUntil(() => {
				UICamera.StandInClick(button);
				return At(FlowIDs.FlowID.Shop);
			}, 30f));
			return (ShopFlow)TBflowManager.Instance.GetTopFlow();
		}

		/// <summary>The started game at home, then the shop with both lists loaded.</summary>
		static GameRun Shop(out ShopFlow shop)
		{
			var run = new GameRun(true);
			run.ToMainMenu();
			var flow = shop = OpenShop(run);
			Assert.True(run.RunUntil(() => flow.getStoneProductData() != null && flow.getItemProductData() != null));
			return run;
		}

		/// <summary>
		/// A panel's list of rows once this run has drawn it. Panels outlive a run, so a list left
		/// from an earlier run holds destroyed rows until the panel draws again.
		/// </summary>
		static List<GameObject> Drawn(object rows)
		{
			var list = (List<GameObject>)rows;
			return list != null && list.Count > 0 && list.TrueForAll(row => row) ? list : null;
		}

		/// <summary>The objects of one of the shop panel's lists (_tabObjList, _stoneObjList, _itemObjList).</summary>
		static List<GameObject> Rows(string list)
		{
			return Drawn(typeof(UI.ShopPanel).GetField(list, Private).GetValue(Panel<UI.ShopPanel>(OutGameManager.PanelID.ShopMain)));
		}

		/// <summary>Taps the buy button of the first stone product and confirms.</summary>
		static void BuyFirstStoneProduct(GameRun run)
		{
			Assert.True(run.RunUntil(() => Rows("_stoneObjList") != null));
			UICamera.StandInClick(Rows("_stoneObjList")[0].transform.Find("button").gameObject);
			TapDialog(run, "com_btn_L");
		}

		/// <summary>The item tab, then the stone button of one of its rows.</summary>
		static void TapItemStoneButton(GameRun run, int row)
		{
			Assert.True(run.RunUntil(() => Panel<UI.ShopPanel>(OutGameManager.PanelID.ShopMain).ready));
			// The item tab is the second of the two tabs of one name.
			Play("tap " + UI_ROOT + "shoppanel/animation/Tab/tab_01(Clone)[2]");
			Assert.True(run.RunUntil(() => Rows("_itemObjList") != null));
			UICamera.StandInClick(Rows("_itemObjList")[row].transform.Find("buy_btn_stone").gameObject);
		}

		[Fact]
		public void AProductPaidInSoulsOnTheStoneButtonIsPricedAndPaidInSouls()
		{
			ShopFlow shop;
			using (var run = Shop(out shop)) {
				var u = run.User;
				int stones = u.FreeCash + u.PaidCash;
				int souls = u.ItemNum(1);
				// No stone product pairs with it: it has a row of its own, under the row's stone button.
				int row = shop.getItemProductData().FindIndex(p => p.paymentItemCategory == 2);
				var product = shop.getItemProductData()[row];
				TapItemStoneButton(run, row);
				Assert.True(run.RunUntil(() => Dialog().IsShow() && DialogText().Contains(OutGameMessage.getMsgData(2318))));
				Assert.DoesNotContain(OutGameMessage.getMsgData(2304), DialogText());

				var log = new System.IO.StringWriter();
				System.IO.TextWriter stdout = System.Console.Out;
				System.Console.SetOut(log);
				try {
					TapDialog(run, "com_btn_L");
					Assert.True(run.RunUntil(() => UserInfoManger.Instance.GetSoulNum() == souls - product.numOfPayments));
				} finally {
					System.Console.SetOut(stdout);
				}
				Assert.DoesNotContain("StoneUse", log.ToString());
				Assert.Equal(souls - product.numOfPayments, u.ItemNum(1));
				Assert.Equal(stones, u.FreeCash + u.PaidCash);
			}
		}

		[Fact]
		public void BuyingAnItemWithStonesPaysThePriceAndAddsTheItem()
		{
			ShopFlow shop;
			using (var run = Shop(out shop)) {
				var u = run.User;
				int stones = u.FreeCash + u.PaidCash;
				var product = shop.getItemProductData()[0];
				int item = product.productSetList[0].item;
				int before = u.ItemNum(item);
				TapItemStoneButton(run, 0);
				TapDialog(run, "com_btn_L");

				Assert.True(run.RunUntil(() => u.ItemNum(item) == before + product.productSetList[0].amount));
				Assert.Equal(stones - product.numOfPayments, u.FreeCash + u.PaidCash);
				Assert.True(run.RunUntil(() => UserInfoManger.Instance.GetItemNum(item) == before + product.productSetList[0].amount));
				Assert.Equal(stones - product.numOfPayments, UserInfoManger.Instance.GetDiamond());
				TapDialog(run, "com_btn_C");
				Assert.True(run.RunUntil(() => !Dialog().IsShow()));
			}
		}

		[Fact]
		public void BuyingStonesWithTheUnpaidStoreEndsInTheFailureDialog()
		{
			ShopFlow shop;
			using (var run = Shop(out shop)) {
				var u = run.User;
				int paid = u.PaidCash;
				long diamonds = UserInfoManger.Instance.GetDiamond();
				BuyFirstStoneProduct(run);

				Assert.True(run.RunUntil(() => Dialog().IsShow() && DialogText().Contains(PurchaseFailureReason.PaymentDeclined.ToString())));
				Assert.Equal(paid, u.PaidCash);
				Assert.Empty(u.UsedPayloads);
				Assert.Equal(diamonds, UserInfoManger.Instance.GetDiamond());
				Assert.Null(PurchasingManager.Instance.getReceipt());
				// Every stone product the shop lists was registered with the store.
				Assert.All(shop.getStoneProductData(), p => Assert.Contains(p.identifier, StandInStore.products));
			}
		}

		[Fact]
		public void BuyingStonesWithAPayingStoreIsFinishedByTheServer()
		{
			ShopFlow shop;
			using (var run = Shop(out shop)) {
				var u = run.User;
				int paid = u.PaidCash;
				long diamonds = UserInfoManger.Instance.GetDiamond();
				StandInStore.payNextPurchase = true;
				BuyFirstStoneProduct(run);

				// The stones are the server's last write for the purchase.
				Assert.True(run.RunUntil(() => u.UsedPayloads.Count == 1 && u.PaidCash > paid));
				int added = u.PaidCash - paid;
				Assert.True(added > 0);
				Assert.True(run.RunUntil(() => UserInfoManger.Instance.GetDiamond() == diamonds + added));
				Assert.Null(PurchasingManager.Instance.getReceipt());
				TapDialog(run, "com_btn_C");
				Assert.True(run.RunUntil(() => !Dialog().IsShow()));
			}
		}

		[Fact]
		public void ApIsRecoveredWithAnItemFromTheHeaderGauge()
		{
			using (var run = new GameRun(true)) {
				run.ToMainMenu();
				// The header gauge answers only once the tutorial is over: finish it as the login does.
				UserInfoManger.Instance.SetTutorialProgress(4);
				TutorialManager.Instance.Initialize();
				// AP spent, as after missions.
				var u = run.User;
				u.Ap = 0;
				UserInfoManger.Instance.SetAp(0);
				int items = u.ItemNum(5);
				int max = UserInfoManger.Instance.GetMaxAp(UserInfoManger.Instance.GetLevel());

				GameObject gauge = Root(Panel<UI.ogComHeader>(OutGameManager.PanelID.CommonHeader)).transform.Find("HeadPlate/null_HP_gauge").gameObject;
				var panel = Panel<UI.RecoveryApPanel>(OutGameManager.PanelID.RecoveryAp);
				var rows = typeof(UI.RecoveryApPanel).GetField("_staminaObjList", Private);
				Assert.True(run.RunUntil(() => {
					if (!panel.active) UICamera.StandInClick(gauge);
					return panel.ready && Drawn(rows.GetValue(panel)) != null && Drawn(rows.GetValue(panel)).Count == 4;
				}, 30f));
				// The recovery panel is the second object named shoppanel.
				Play("tap " + UI_ROOT + "shoppanel[2]/animation/Shop_List/Scroll View/Grid_AP/Shop_AP(Clone)/button");
				TapDialog(run, "com_btn_L");

				int ap = max * TBDBManager.Instance._itemParamAccessor.get_values(5, 1) / 100;
				Assert.True(run.RunUntil(() => UserInfoManger.Instance.GetItemNum(5) == items - 1));
				Assert.Equal(items - 1, u.ItemNum(5));
				Assert.Equal(ap, u.Ap);
				Assert.Equal(ap, UserInfoManger.Instance.GetAp());
				TapDialog(run, "com_btn_C");
			}
		}

		[Fact]
		public void AnUnder18UserGetsTheAgeErrorAndNoStoneList()
		{
			using (var run = new GameRun(true)) {
				run.ToMainMenu();
				run.User.Birthday = new GameServer.Birthday { year = System.DateTime.UtcNow.Year - 10, month = 1, day = 1 };
				var shop = OpenShop(run);

				Assert.True(run.RunUntil(() => Dialog().IsShow() && DialogText().Contains("17020001")));
				Assert.Null(shop.getStoneProductData());
				Assert.NotNull(shop.getItemProductData());
			}
		}

		[Fact]
		public void AnItemTheUserCannotAffordIsRefusedAndNothingChanges()
		{
			ShopFlow shop;
			using (var run = Shop(out shop)) {
				var u = run.User;
				u.FreeCash = 0;
				u.PaidCash = 0;
				var product = shop.getItemProductData().Find(p => p.paymentItemCategory == 3);
				int before = u.ItemNum(product.productSetList[0].item);
				shop.itemPurchaseChekck(product, true);
				TapDialog(run, "com_btn_L");

				Assert.True(run.RunUntil(() => Dialog().IsShow() && DialogText().Contains("15020002")));
				Assert.Equal(before, u.ItemNum(product.productSetList[0].item));
				Assert.Equal(before, UserInfoManger.Instance.GetItemNum(product.productSetList[0].item));
			}
		}
	}
}
