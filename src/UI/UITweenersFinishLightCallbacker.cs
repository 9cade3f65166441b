/*
 * Counts onFinished events from a fixed list of tweeners and raises a registered event once the
 * count reaches the list size during a run. The constructor adds OnFinished to each tweener's
 * onFinished list. CallbackStart zeroes the count and opens a run, and reaching the list size
 * closes it. Destroy removes those handlers and all subscribers.
 */
using System.Collections.Generic;
using System.Linq;

namespace UI
{
    /// <summary>
    /// UITweenersの終了コールバック軽量チェック機構
    /// </summary>
    public class UITweenersFinishLightCallbacker
    {
        public UITweenersFinishLightCallbacker(List<UITweener> finisher_list)
        {
            _finisher_list = finisher_list;
            
            //終了コールバックを設定
            for(int i = 0; i < _finisher_list.Count; i++)
                EventDelegate.Add(_finisher_list[i].onFinished, OnFinished);
        }

        public void Destroy()
        {
            foreach (UITweener uitween in _finisher_list)
                EventDelegate.Remove(uitween.onFinished,OnFinished);

            _event = null;
        }

        public int GetFinisherNum() { return _finisher_list.Count; }

        private event VoidDelegateCallback _event;
        public void EventRegister(VoidDelegateCallback callback) { _event += callback; } 
        public void EventRemove(VoidDelegateCallback callback) { _event -= callback;}
        public void EventAllRemove() { _event = null; }

        /// <summary>
        /// Finishes that arrive before CallbackStart or after CallbackStop are ignored, not
        /// counted.
        /// </summary>
        public void CallbackStart() { _finished_count = 0; _state = StartState.Start; }
        public void CallbackStop() { _state = StartState.Stop; }

        void OnFinished()
        {
            if (_state != StartState.Start)
                return;

            _finished_count += 1;

            // A tweener finishing twice counts twice. With no subscriber the run stays open, so
            // each later finish passes this check again. An empty list never calls OnFinished, so
            // the event never fires.
            if(_finished_count >= _finisher_list.Count)
            {
                if(null != _event)
                {
                    // Stops before firing so further finishes in the same run do not fire it
                    // again, and a handler may call CallbackStart for the next run.
                    _state = StartState.Stop;
                    _event();
                }
            }
        }

        private readonly List<UITweener> _finisher_list;
        private int _finished_count = 0;
        private StartState _state = StartState.Stop;
        private enum StartState
        {
            Stop,
            Start
        }
    }
}
