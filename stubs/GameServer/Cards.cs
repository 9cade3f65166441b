// Stand-in for the game server's unit and card calls: unit release, deck, slots, card info, grow,
// sell and holder extension.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// unit_label is the character's row in CharacterParam. Its unlockCondition 1 unlocks for
        /// nothing (as StatusWindow shows it); another names the CharacterUnlock row of the cost.
        /// </summary>
        Reply UnitRelease(Call c)
        {
            var u = c.User;
            int label = c.Int("unit_label");
            if (label <= 0 || u.FindUnit((ulong)label) != null) throw Fail(4030001);   // ERROR_EXIST_UNIT
            int costItem = ItemSoul, costNum = 100;
            var chars = Master.Get("CharacterParam");
            var unlock = Master.Get("CharacterUnlock");
            if (chars != null)
            {
                if (label >= chars.Count) throw Fail(4030004);   // ERROR_UNIT_LIST_NOT_FOUND
                int cond = chars.Int(label, "unlockCondition", -1);
                if (cond == 1) costNum = 0;
                else if (unlock != null)
                {
                    costItem = unlock.Int(cond, "costItem", costItem);
                    costNum = unlock.Int(cond, "costNum", costNum);
                }
            }
            if (!PayItem(u, costItem, costNum)) throw Fail(4030002);   // ERROR_SOUL_SHORTAGE
            AddUnit(u, label);
            return Ok(new { unit_list = u.Units, item_list = ItemList(u) });
        }

        /// <summary>new_info lists the cards got since the last card info.</summary>
        Reply CardInfoApi(Call c)
        {
            var reply = Ok(new { card_info = CardInfo(c.User) });
            c.User.NewCardIds.Clear();
            return reply;
        }

        void Unequip(UserState u, long cardId)
        {
            foreach (var unit in u.Units)
            {
                for (int i = 0; i < unit.deck.Length; i++)
                {
                    if (unit.deck[i] == cardId) unit.deck[i] = 0;
                }
                if (unit.costume_id == cardId) unit.costume_id = 0;
            }
            var card = u.Cards.FirstOrDefault(x => x.id == cardId);
            if (card != null) card.equip_unit = 0;
        }

        /// <summary>
        /// card_ids holds the five slots: -1 locked, 0 empty, else a card id. A card moves from the
        /// unit that had it. costume_id is a card id or 0.
        /// </summary>
        Reply UnitChangeDeck(Call c)
        {
            var u = c.User;
            var unit = u.FindUnit(c.ULong("unit_id"));
            if (unit == null) throw Fail(4040001);   // ERROR_UNIT_NOT_EXIST
            var slots = c.Longs("card_ids");
            long costume = c.Long("costume_id");
            if (slots.Length != unit.deck.Length) throw Fail(4040003);   // ERROR_CHANGE_DECK
            for (int i = 0; i < slots.Length; i++)
            {
                if ((unit.deck[i] == -1) != (slots[i] == -1)) throw Fail(4040002);   // ERROR_CAN_NOT_EQUIP_CARD
                if (slots[i] > 0 && !u.Cards.Any(x => x.id == slots[i])) throw Fail(4040002);
            }
            if (costume > 0 && !u.Cards.Any(x => x.id == costume)) throw Fail(4040002);
            foreach (var id in unit.deck.Where(d => d > 0).ToList()) Unequip(u, id);
            if (unit.costume_id > 0) Unequip(u, unit.costume_id);
            foreach (var id in slots.Where(d => d > 0)) Unequip(u, id);
            if (costume > 0) Unequip(u, costume);
            unit.deck = slots;
            unit.costume_id = (int)costume;
            foreach (var card in u.Cards.Where(x => slots.Contains(x.id) || x.id == costume)) card.equip_unit = unit.unit_id;
            return Ok(new { unit_list = u.Units, card_list = u.Cards });
        }

        /// <summary>The first locked slot opens for items 14, as many as the common key of that slot (else 1).</summary>
        Reply UnitExtendSlot(Call c)
        {
            var u = c.User;
            var unit = u.FindUnit(c.ULong("unit_id"));
            if (unit == null) throw Fail(4050001);   // ERROR_UNIT_NOT_FOUND
            int slot = Array.IndexOf(unit.deck, -1L);
            if (slot < 0) throw Fail(4050003);   // ERROR_EXTEND_SLOT
            if (!PayItem(u, ItemSlotKey, SlotCost(slot))) throw Fail(4050002);   // ERROR_ITEM_SHORTAGE
            unit.deck[slot] = 0;
            return Ok(new { unit_list = u.Units, item_list = ItemList(u) });
        }

        /// <summary>Common keys 18..22 as BREAK_CARDSLOT_01..05.</summary>
        int SlotCost(int slot)
        {
            return CommonKey(18 + slot, 1);
        }

        /// <summary>A grow item's ItemParam values: [0] exp it adds, [1] item 1 it costs (CardUtility.GetAddExp / GetExpupCostNum).</summary>
        int GrowItemValue(int itemId, int i)
        {
            var t = Master.Get("ItemParam");
            return t == null ? 0 : t.Int(itemId, "values", i, 0);
        }

        /// <summary>Common keys 41 + 42 per rarity (CardUtility).</summary>
        int CardLevelMax(int lid)
        {
            return CommonKey(41, 10) + CommonKey(42, 10) * CardRarity(lid);
        }

        /// <summary>One level per common key 40 exp, from 1 up to the max (CardUtility.GetLv).</summary>
        int CardLevel(int lid, int exp)
        {
            int per = CommonKey(40, 100);
            return Math.Max(1, Math.Min(CardLevelMax(lid), 1 + (per > 0 ? exp / per : 0)));
        }

        /// <summary>
        /// item_nums holds how many of the grow items 10, 11, 12 are used. Each adds its exp and
        /// costs its item 1 (ItemParam values); the level follows the exp up to the max.
        /// </summary>
        Reply CardBuildup(Call c)
        {
            var u = c.User;
            var card = u.Cards.FirstOrDefault(x => x.id == c.Long("card_id"));
            if (card == null) throw Fail(12020001);   // ERROR_CARD_NOT_EXIST
            var nums = c.Longs("item_nums");
            if (card.level >= CardLevelMax(card.card_id)) throw Fail(12020002);   // ERROR_CARD_LEVEL_MAX
            if (nums.Length > GrowItems.Length || nums.Any(n => n < 0) || nums.All(n => n == 0)) throw Fail(12020007);   // ERROR_UNEXPECTED_VALUE
            int exp = 0, cost = 0;
            for (int i = 0; i < nums.Length; i++)
            {
                if (u.ItemNum(GrowItems[i]) < nums[i]) throw Fail(12020003);   // ERROR_ITEM_SHORTAGE
                exp += GrowItemValue(GrowItems[i], 0) * (int)nums[i];
                cost += GrowItemValue(GrowItems[i], 1) * (int)nums[i];
            }
            if (u.ItemNum(ItemSoul) < cost) throw Fail(12020004);   // ERROR_SOUL_SHORTAGE
            for (int i = 0; i < nums.Length; i++) PayItem(u, GrowItems[i], (int)nums[i]);
            PayItem(u, ItemSoul, cost);
            card.exp += exp;
            card.level = CardLevel(card.card_id, card.exp);
            return Ok(new { card_list = u.Cards, item_list = ItemList(u) });
        }

        /// <summary>
        /// Unequipped cards are sold for item 1 (the client's IL_BRILLIANCE_COIN): common key 43 per
        /// rarity per level each (CardUtility.GetSellPrice), up to the stock limit.
        /// </summary>
        Reply CardExchange(Call c)
        {
            var u = c.User;
            var ids = c.Longs("card_ids");
            var cards = ids.Select(id => u.Cards.FirstOrDefault(x => x.id == id)).ToList();
            if (cards.Count == 0 || cards.Any(x => x == null || x.equip_unit != 0)) throw Fail(c.Code + 9001);
            int coins = cards.Sum(x => CommonKey(43, 10) * CardRarity(x.card_id) * CardLevel(x.card_id, x.exp));
            foreach (var card in cards) u.Cards.Remove(card);
            AddItem(u, ItemSoul, coins);
            return Ok(new { card_info = CardInfo(u), item_list = ItemList(u) });
        }

        /// <summary>Common keys 15 (holder max, else 200), 16 (added, else 10) and 17 (stones, else 10).</summary>
        Reply CardHolderExtend(Call c)
        {
            var u = c.User;
            int add = CommonKey(16, 10);
            if (u.CardHolder + add > CommonKey(15, 200)) throw Fail(12030003);   // ERROR_CARDHOLDER_LIMIT
            if (!PayStones(u, CommonKey(17, 10))) throw Fail(12030004);   // ERROR_ITEM_SHORTAGE
            u.CardHolder += add;
            return Ok(new { user_info = UserInfo(u), item_list = ItemList(u), cashpoint = Cashpoint(u) });
        }
    }
}
