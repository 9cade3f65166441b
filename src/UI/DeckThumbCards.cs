/*
 * Holds a fixed row of five SlotControl objects, each built with its own index, and forwards every
 * lifecycle call to all of them in turn. Create tears down any earlier state first, and Destroy
 * runs Reset before calling each slot's Destory.
 */
using UnityEngine;
using brivovio;


namespace UI
{
namespace Equip
{
//デッキプレビュー画面で使う
public class DeckThumbCards
{
	//
	//定数
	//
	private const int SLOT_NUM = 5;	//スロット数

	//
	//変数
	//
	private SlotControl[] _slots;

	//
	//公開
	//

	public DeckThumbCards()
	{
		_slots = new SlotControl[SLOT_NUM];
		for(int i = 0; i < _slots.Length; i++){
			_slots[i] = new SlotControl(i);
		}
	}

	public void Create(DeckThumbs thumb)
	{
		Destroy();
		
		for(int i = 0; i < _slots.Length; i++){
			_slots[i].Create(thumb);
		}
	}

	public void Reset()
	{
		for(int i = 0; i < _slots.Length; i++){
			_slots[i].Reset();
		}
	}

	public void Destroy()
	{
		Reset();

		for(int i = 0; i < _slots.Length; i++){
			_slots[i].Destory();
		}
	}

	/// <summary>
	/// Each of the three arrays must hold at least five entries, because slot i reads index i; a
	/// shorter array throws partway through the loop.
	/// </summary>
	public void Init(int[] card_lids, int[] card_lvs, bool[] select_effects, LoadingHandleCancelManage cancel_ref)
	{
		Reset();
		for(int i = 0; i < _slots.Length; i++){
			_slots[i].Init(card_lids[i], card_lvs[i], select_effects[i], cancel_ref);
		}
	}

	public void Set(int slot_index, int card_lid, int card_lv, bool select_effect, LoadingHandleCancelManage cancel_ref)
	{
		if(slot_index < 0 || slot_index >= SLOT_NUM){ return; }
		_slots[slot_index].Set(card_lid, card_lv, select_effect, cancel_ref);
	}
}
}
}
