// Stand-in for the game server's shop calls: stone products and store payment, item shop, AP
// recovery and gacha.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GameServer
{
    public sealed partial class Server
    {
        sealed class StoneProduct
        {
            public int Id;
            public string Identifier;
            public int Stones;
            public int Price;
        }

        static readonly StoneProduct[] StoneProducts =
        {
            new StoneProduct { Id = 1, Identifier = "stone_60", Stones = 60, Price = 120 },
            new StoneProduct { Id = 2, Identifier = "stone_300", Stones = 300, Price = 600 },
            new StoneProduct { Id = 3, Identifier = "stone_1000", Stones = 1000, Price = 1960 },
        };

        sealed class ShopProduct
        {
            public int Lid;
            public int PayCategory;     // 3 stones, 2 souls
            public int Price;
            public int Category;
            public int Item;
            public int Amount;
        }

        static readonly ShopProduct[] ShopProducts =
        {
            new ShopProduct { Lid = 1, PayCategory = 3, Price = 10, Category = CategoryItem, Item = 5, Amount = 1 },
            new ShopProduct { Lid = 2, PayCategory = 3, Price = 50, Category = CategoryItem, Item = ItemCopyBrush, Amount = 1 },
            new ShopProduct { Lid = 3, PayCategory = 2, Price = 300, Category = CategoryItem, Item = 10, Amount = 5 },
            new ShopProduct { Lid = 4, PayCategory = 3, Price = 20, Category = CategoryItem, Item = ItemSlotKey, Amount = 1 },
        };

        /// <summary>The stone products, as NwoProductData.</summary>
        static object Products()
        {
            return StoneProducts.Select((p, i) => new
            {
                id = p.Id,
                identifier_in_pf = p.Identifier,
                name = p.Stones + " stones",
                retail_price = p.Price,
                active_from = 0,
                active_to = 0,
                event_flag = 0,
                display_order = i + 1,
                icon_image_index = i + 1,
                comment = string.Empty,
                flag_add1 = 0,
                flag_add2 = 0,
                content_list = new[] { new { id = p.Id, content_type = ItemStone, content_id = ItemStone, amount = p.Stones, sales_price = p.Price } },
            }).ToList();
        }

        /// <summary>No birth date, or under 18 on the server's date: stones cannot be bought (ERROR_AGE).</summary>
        static bool AgeRefused(UserState u, long now)
        {
            if (u.Birthday == null) return true;
            DateTime today = DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime.Date;
            int age = today.Year - u.Birthday.year;
            if (today.Month < u.Birthday.month || (today.Month == u.Birthday.month && today.Day < u.Birthday.day)) age--;
            return age < 18;
        }

        Reply PaymentList(Call c)
        {
            if (AgeRefused(c.User, c.Now)) throw Fail(17020001);   // ERROR_AGE
            return Ok(new { product_list = Products() });
        }

        /// <summary>Issues a payload for the product; the store's receipt must carry it back.</summary>
        Reply PaymentAndroidPurchase(Call c)
        {
            var u = c.User;
            int id = c.Int("platform_product_id");
            var product = StoneProducts.FirstOrDefault(p => p.Id == id);
            if (product == null) throw Fail(17030001);   // ERROR_PRODUCT
            if (AgeRefused(u, c.Now)) throw Fail(17020001);   // ERROR_AGE (the payment list's code; this call has none of its own)
            if ((long)u.FreeCash + u.PaidCash + product.Stones > StockLimit(ItemStone)) throw Fail(17030003);   // ERROR_CASHPOINT_OVER
            string payload = Guid.NewGuid().ToString("N");
            u.Payloads[payload] = id;
            return Ok(new { payload = payload });
        }

        /// <summary>The fields of the store's receipt that the check reads.</summary>
        sealed class StoreReceipt
        {
            public string TransactionID;
            public string ProductId;
            public string Payload;
        }

        /// <summary>
        /// A receipt is accepted only when it carries a payload this server issued to this user, for
        /// the product the receipt names, once.
        /// </summary>
        Reply PaymentAndroidFinish(Call c)
        {
            var u = c.User;
            StoreReceipt receipt;
            try
            {
                receipt = JsonConvert.DeserializeObject<StoreReceipt>(c.Str("receipt"));
            }
            catch (JsonException)
            {
                receipt = null;
            }
            if (receipt == null || string.IsNullOrEmpty(receipt.Payload)) throw Fail(17040001);   // ERROR_ILLEGAL_RECEIPT
            if (u.UsedPayloads.Contains(receipt.Payload)) throw Fail(17040003);   // ERROR_USED_RECEIPT
            int id;
            if (!u.Payloads.TryGetValue(receipt.Payload, out id)) throw Fail(17040001);   // ERROR_ILLEGAL_RECEIPT
            var product = StoneProducts.First(p => p.Id == id);
            if (receipt.ProductId != product.Identifier) throw Fail(17040002);   // ERROR_PAYLOAD_MISMATCH
            u.Payloads.Remove(receipt.Payload);
            u.UsedPayloads.Add(receipt.Payload);
            u.PaidCash += product.Stones;
            return Ok(new { cashpoint = Cashpoint(u) });
        }

        int ItemMessage(int itemId, string column)
        {
            var t = Master.Get("ItemParam");
            return t == null ? 0 : t.Int(itemId, column, 0);
        }

        Reply ShopList(Call c)
        {
            return Ok(new
            {
                product_list = ShopProducts.Select(p => new
                {
                    lid = p.Lid,
                    uid = p.Lid,
                    paymentItemCategory = p.PayCategory,
                    numOfPayments = p.Price,
                    product_set_list = new[] { new { category = p.Category, item = p.Item, amount = p.Amount } },
                    prodcutName = ItemMessage(p.Item, "name"),
                    productDetail = ItemMessage(p.Item, "description"),
                    end_time = 0L,
                }).ToList(),
            });
        }

        Reply ShopPurchase(Call c)
        {
            var u = c.User;
            int id = c.Int("product_id");
            var p = ShopProducts.FirstOrDefault(x => x.Lid == id);
            if (p == null) throw Fail(15020001);   // ERROR_EXPIRED
            if (p.Category != CategoryCard && p.Item != ItemStone && u.ItemNum(p.Item) + p.Amount > StockLimit(p.Item)) throw Fail(15020003);   // ERROR_POSSESSION_OVER
            bool paid = p.PayCategory == 3 ? PayStones(u, p.Price) : PayItem(u, ItemSoul, p.Price);
            if (!paid) throw Fail(15020002);   // ERROR_POSSESSION_MISSING
            AddReward(u, p.Category, p.Item, p.Amount, c.Now);
            return Ok(new { user_info = UserInfo(u), item_list = ItemList(u), cashpoint = Cashpoint(u) });
        }

        /// <summary>
        /// cost_type 0 pays stones (common key 11) for a full refill; 1 uses one item_lid, which
        /// refills its percentage (item values[1], else 100) of the maximum.
        /// </summary>
        Reply ShopRecoveryAp(Call c)
        {
            var u = c.User;
            int costType = c.Int("cost_type");
            int itemLid = c.Int("item_lid");
            int max = MaxAp(u);
            if (u.Ap >= max) throw Fail(15030001);   // ERROR_NOT_NEED_RECOVERY
            int percent = 100;
            if (costType == 0)
            {
                if (!PayStones(u, CommonKey(11, 5))) throw Fail(c.Code + 9001);
            }
            else
            {
                if (itemLid < 5 || itemLid > 7 || !PayItem(u, itemLid, 1)) throw Fail(c.Code + 9001);
                var t = Master.Get("ItemParam");
                if (t != null) percent = t.Int(itemLid, "values", 1, 100);
            }
            u.Ap = Math.Min(max, u.Ap + max * percent / 100);
            u.ApUpdatedAt = c.Now;
            return Ok(new { user_info = UserInfo(u), item_list = ItemList(u), cashpoint = Cashpoint(u) });
        }

        // ---- gacha ----

        sealed class GachaButton
        {
            public int ButtonId;
            public int CostType;    // 1 stones
            public int Cost;
            public int Count;
            public int Limit;       // draws a user may make
        }

        static readonly GachaButton[] GachaButtons =
        {
            new GachaButton { ButtonId = 1, CostType = 1, Cost = 30, Count = 1, Limit = 999 },
            new GachaButton { ButtonId = 2, CostType = 1, Cost = 300, Count = 10, Limit = 99 },
        };

        const int GachaId = 1;

        /// <summary>The gacha list as this user sees it: executable_count is the draws left.</summary>
        object GachaListOf(UserState u)
        {
            return new[]
            {
                new
                {
                    id = (ulong)GachaId,
                    gacha_id = GachaId,
                    priority = 1,
                    title = 0,
                    explain_text = 0,
                    mascot_text = 0,
                    gacha_button = GachaButtons.Select(b => new
                    {
                        sprite_id = b.ButtonId,   // button set btnSet001, btnSet002
                        cost_type = b.CostType,
                        button_id = b.ButtonId,
                        cost = b.Cost,
                        obtain_card_num = b.Count,
                        ticket_list = new int[0],
                        executable_count = b.Limit - u.GachaDraws.GetValueOrDefault(b.ButtonId),
                    }).ToList(),
                    end_time = 0u,
                    top_image_url = string.Empty,
                    provide_url = BaseUrl + "/web/gacha_rates",
                    gacha_type = 1,
                },
            };
        }

        Reply GachaList(Call c)
        {
            return Ok(new { gacha_list = GachaListOf(c.User) });
        }

        /// <summary>Draws from the card table, weighted by rarity (60/30/8/2 for rarity 1-4).</summary>
        Reply GachaExecute(Call c)
        {
            var u = c.User;
            int gachaId = c.Int("gacha_id");
            int buttonId = c.Int("button_id");
            var b = GachaButtons.FirstOrDefault(x => x.ButtonId == buttonId);
            if (gachaId != GachaId || b == null) throw Fail(14020004);   // ERROR_GACHA_INFO
            if (u.GachaDraws.GetValueOrDefault(b.ButtonId) >= b.Limit) throw Fail(14020002);   // ERROR_NOT_EXECUTABLE
            if (u.Cards.Count + b.Count > u.CardHolder) throw Fail(14020007);   // ERROR_CARD_NUM_LIMIT
            if (!PayStones(u, b.Cost)) throw Fail(14020006);   // ERROR_ITEM_SHORTAGE
            u.GachaDraws[b.ButtonId] = u.GachaDraws.GetValueOrDefault(b.ButtonId) + 1;
            TutorialStep(u, 4);   // GachaHome: the tutorial's draw, then its Home button

            var lids = CardLids();
            int[] weights = { 0, 60, 30, 8, 2 };
            var results = new List<object>();
            for (int i = 0; i < b.Count; i++)
            {
                int total = lids.Sum(l => weights[Math.Max(0, Math.Min(4, CardRarity(l)))]);
                int pick = _random.Next(Math.Max(1, total));
                int lid = lids[0];
                foreach (var l in lids)
                {
                    pick -= weights[Math.Max(0, Math.Min(4, CardRarity(l)))];
                    if (pick < 0)
                    {
                        lid = l;
                        break;
                    }
                }
                bool owned = u.Cards.Any(x => x.card_id == lid);
                AddCard(u, lid, c.Now);
                results.Add(new { card_id = lid, rarity = CardRarity(lid), state = owned ? 1 : 0 });
            }
            return Ok(
                new { gacha_list = GachaListOf(u), item_list = ItemList(u), card_info = CardInfo(u), cashpoint = Cashpoint(u) },
                new { result_list = results });
        }
    }
}
