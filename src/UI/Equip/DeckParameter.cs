/*
 * Defines a Down/None/Up marker valued 0 to 2, a final-reset hook and a slot-index tap callback.
 */
using UnityEngine;

namespace UI.Equip
{
    public enum DeckPameterType
    {
        Down = 0,
        None,
        Up
    }


    public interface IFinalReset
    {
        void FinalReset();
    }


    public delegate void SlotTapCallback(int slot_index);
}
