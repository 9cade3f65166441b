/*
 * Shows an OK-button dialog built from _dlg_title and _dlg_text once this element is pushed.
 * Update retries the dialog request each call until it reports true, then idles; tapping OK plays
 * a sound and pops this element from the stack.
 */
using UnityEngine;

namespace OutGame.Equip.Main
{
    public class WaitWinStackElement : EquipElement
    {
        private enum State
        {
            Update,
            WaitDialog,
        }

        /** 現在の状態 */
        private State _state;
        protected string _dlg_title = string.Empty;
        protected string _dlg_text = string.Empty;

        public WaitWinStackElement(StackManager stack, MainFlow owner) : base(stack, owner)
        {

        }
        public override void PushInit()
        {
            _state = State.WaitDialog;
        }
        public override void Update()
        {
            switch (_state)
            {
                case State.Update: break;
                case State.WaitDialog:

                    // Runs every Update while in WaitDialog; once CreateDialog returns true the
                    // state moves to Update, so the dialog is not requested again.
                    bool dialog_is_end = UI.UIDialogManager.Instance.CreateDialog(UI.UIDialogManager.DialogType.Button_Ok, _dlg_title
                        , _dlg_text, new EventDelegate.Callback(this.OnCloseTap));

                    if (dialog_is_end)
                    {
                        SoundManager.Instance.PlaySE(3);
                        _state = State.Update;
                    }

                    break;
            }
        }
        public override void PopInit()
        {
            End();
        }
        public override void End()
        {
            
        }
        public override void PeekInit()
        {
            
        }

        /// <summary>
        /// Callback handed to the dialog; removes this element from _stack.
        /// </summary>
        private void OnCloseTap()
        {
            SoundManager.Instance.PlaySE(2);

            // 1つ戻る
            _stack.Pop(this);
        }
    }
}
