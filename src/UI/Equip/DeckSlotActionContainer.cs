/*
 * Turns taps and presses on one deck slot into callbacks carrying the slot index: a tap calls back
 * at once, while a press arms a 0.2 second timer that Update, called once per frame, counts down,
 * firing the long-press callback only if no release arrives first.
 */
using UnityEngine;



namespace UI.Equip
{
    internal class DeckSlotActionContainer
    {
        SlotTapCallback _callback = null;
        SlotTapCallback _longpress_callback = null;

        int _slot_index = -1;

        float _longpress_limit_sec = 0f;

        public DeckSlotActionContainer()
        {

        }

        public void Create(int index, SlotTapCallback callback, SlotTapCallback longpress_callback)
        {
            Destroy();

            _slot_index = index;
            _callback = callback;
            _longpress_callback = longpress_callback;
        }

        public void Destroy()
        {
            _slot_index = -1;
            _callback = null;
            _longpress_callback = null;
        }

        public void TapExcute()
        {
            if (_callback != null)
            {
                _callback.Invoke(_slot_index);
            }
        }

        public void PressExcute()
        {
            // At 60 frames per second about 0.0167 is removed per Update, so the callback fires
            // roughly 12 frames after the press.
            _longpress_limit_sec = 0.2f;
        }
        public void ReleaseExcute()
        {
            _longpress_limit_sec = 0f;
        }

        public void Update()
        {
            if (_longpress_limit_sec > 0f)
            {
                _longpress_limit_sec -= Time.deltaTime;

                if (_longpress_limit_sec < 0f)
                {
                    if (_longpress_callback != null)
                    {
                        _longpress_callback.Invoke(_slot_index);
                    }

                    // Zeroed so the callback fires once per press.
                    _longpress_limit_sec = 0f;
                }
            }
        }
    }
}
