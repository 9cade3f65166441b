/*
 * Runs an IEnumerator routine as a state machine that a caller steps through MoveNext, letting the
 * routine move between the caller's thread and a ThreadWorker job. Each MoveNext runs the handler
 * in _states for the current state, in a loop that continues until a handler clears _loop. A
 * handler either does one unit of work and stops, or changes state and lets the next handler run
 * within the same call. MoveNextUnity advances the innermost routine, descends into yielded
 * IEnumerators through a stack, and turns yields of the TaskObject markers into PendingYield so
 * that the next step switches sides. Done and Error are final: ChangeState ignores every later
 * transition.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using brivovio;

namespace sky
{
    /// <summary>
    ///     IEnumeratorをステートに従って実行するタスク
    /// </summary>
    public class Task : IEnumerator
    {
        /// <summary>
        /// Set only when STPendingYield publishes a non-marker pending value; MoveNextUnity never
        /// copies the routine's own Current here.
        /// </summary>
        public object Current { get; private set; }

        /// ステートごとの処理
        private readonly STBase[] _states = new STBase[8] {
            new STInit (),            // 初期化
            new STRunningAsync (),    // 非同期
            new STPendingYield (),    // イテレータのyieldで待ち受け中
            new STToBackground (),    // 非同期に移行する
            new STRunningSync (),     // 同期
            new STCancellationRequested (), // タスクのキャンセル要求を受領
            new STDone (),            // タスク終了
            new STError () };         // エラー

        /// <summary>
        /// Used as an index into _states, so the order of the State values and the array must stay
        /// in step. Done and Error must remain the highest values, because ChangeState compares
        /// against Done.
        /// </summary>
        private Task.State _state;
        private Task.State _prevState;
        /// <summary>
        /// Holds a marker yielded by the routine until STPendingYield acts on it. It is written
        /// under a lock because BGWorker's step can set it.
        /// </summary>
        private object _pendingCurrent;
        private System.Collections.IEnumerator _innerRoutine;
        /// <summary>
        /// Holds the parents of nested routines; when a child finishes, MoveNextUnity pops its
        /// parent back instead of ending the task.
        /// </summary>
        private System.Collections.Generic.Stack< System.Collections.IEnumerator > _routines =
                new System.Collections.Generic.Stack< System.Collections.IEnumerator >();
        /// <summary>
        /// Fixed in SetRoutine; true makes STInit go straight to ToBackground.
        /// </summary>
        private bool _startBack;
        /// <summary>
        /// Every handler that wants OnMoveNext to return sets this to false.
        /// </summary>
        private bool _loop;
        /// <summary>
        /// Set by BGWorker after its step; STCancellationRequested waits on it before finishing.
        /// </summary>
        private bool _asyncDone;

        // 非同期に移行する
        private class STToBackground : STBase
        {
            private class BGWorker : ThreadWorker.Work
            {
                Task _task;

                public BGWorker (Task task)
                {
                    _task = task;
                }

                public override bool DoWork ()
                {


                    // Runs one step of the routine inside the ThreadWorker job; a marker yield
                    // here moves the task to PendingYield.
                    _task.MoveNextUnity ();

                    _task._asyncDone = true;
                    this.isDone = true;
                    return false;
                }
            }

            public override bool DoTask (Task task)
            {
                // The state changes before the job is requested, so MoveNext calls made while the
                // job runs hit STRunningAsync and return at once.
                task.ChangeState (State.RunningAsync);
                task._asyncDone = false;
                TBsingleton<ThreadWorker>.Instance.Request (new BGWorker (task));
                task._loop = false;
                return true;
            }
        }

        // タスク完了
        private class STDone : STBase
        {
            public override bool DoTask (Task task)
            {
                // Dropping the routine makes every later MoveNext return false at the null check
                // in OnMoveNext. STError does the same.
                task._innerRoutine = null;
                task._loop = false;
                return false;
            }
        }

        // エラー
        private class STError : STBase
        {
            public override bool DoTask (Task task)
            {
                task._innerRoutine = null;
                task._loop = false;
                return false;
            }
        }

        // 初期化
        private class STInit : STBase
        {
            public override bool DoTask (Task task)
            {
                // Init never stops the loop: it picks a state and lets that state's handler run in
                // the same MoveNext call.
                if (task._startBack) {
                    task.ChangeState (State.ToBackground);
                }
                else {
                    task.ChangeState (State.RunningSync);
                }
                return true;
            }
        }

        // 非同期
        private class STRunningAsync : STBase
        {
            public override bool DoTask (Task task)
            {
                // While the job runs, each MoveNext returns true without touching the routine,
                // until the job changes the state.
                task._loop = false;
                return true;
            }
        }

        private void ChangeState(State state)
        {
            // An unchanged state returns here, before the lock is taken or the state is reported.
            if(_state == state)
            {
                return;
            }
            
            lock(this)
            {
                // Once the current state is Done or Error, no change is applied, so a late
                // cancellation or error cannot revive a finished task.
                if(_prevState < State.Done && _state < State.Done)
                {
                    _prevState = _state;
                    _state = state;
                    TaskWorker.SetState(_innerRoutine, _state.ToString());
                }
            }
        }

        private void SetPendingCurrentObject( object current )
        {
            lock(this)
            {
                _pendingCurrent = current;
            }
        }
        
        // ペンディング
        private class STPendingYield : STBase
        {
            public override bool DoTask (Task task)
            {
                 // Markers are compared by reference. Example: a sync routine yields
                 // JumpToBackGround, so that call ends in PendingYield; the next call runs this
                 // handler, then ToBackground, and stops once the job is requested.
                 if(task._pendingCurrent == TaskObject.JumpToBackGround)
                 {
                    task.ChangeState(State.ToBackground);
                 }
                 else if(task._pendingCurrent == TaskObject.JumpToUnity)
                 {
                    task.ChangeState(State.RunningSync);
                 }
                 else
                 {
                    // Any other pending value is exposed as Current for one call. The pending slot
                    // then holds the marker for the side the task came from, so the following call
                    // returns to that side.
                    task.Current = task._pendingCurrent;
                    if(task._prevState == State.RunningAsync)
                    {
                        task._pendingCurrent = TaskObject.JumpToBackGround;
                    }
                    else
                    {
                        task._pendingCurrent = TaskObject.JumpToUnity;
                    }

                    task._loop = false;
                 }
                return true;
            }
        }

        // 同期
        private class STRunningSync : STBase
        {
            public override bool DoTask (Task task)
            {
                // Advances the routine by one step per MoveNext call; MoveNextUnity may change the
                // state for the next call.
                task.MoveNextUnity ();
                task._loop = false;
                return true;
            }
        }

        private class STCancellationRequested : STBase {
            public override bool DoTask (Task task)
            {
                bool same = true;

                if(task._prevState == State.RunningAsync)
                {
                    task._loop = false;

                    // While a background step may still be running, the task stays in this state
                    // and returns; a later MoveNext finishes it once the job has set _asyncDone.
                    if(! task._asyncDone)
                    {
                        same = false;
                    }
                }

                if(same)
                {
                    // If the previous state was not RunningAsync, _loop is still true, so STDone
                    // runs in this same call and MoveNext returns false.
                    task.ChangeState(State.Done);
                }
                return true;
            }
        }

        private enum State
        {
            Init = 0,           // 初期化
            RunningAsync,       // 非同期
            PendingYield,       // イテレータのyieldで待ち受け中
            ToBackground,       // 非同期に移行する
            RunningSync,        // 同期
            CancellationRequested, // タスクのキャンセル要求を受領
            Done,               // タスク終了
            Error,              // エラー
        }

        public bool MoveNext ()
        {
            return OnMoveNext ();
        }

        public void Reset ()
        {
            throw new System.NotSupportedException ("Not support calling Reset() on iterator.");
        }

        /// ステートパターン実装のベース
        private abstract class STBase
        {
            public abstract bool DoTask (Task task);
        }

        public TaskWorker.TaskState TaskWorkState
        {
            get {
                // RunningAsync, PendingYield, ToBackground and RunningSync all report Running.
                switch (_state) {
                case State.CancellationRequested:
                    return TaskWorker.TaskState.Cancelled;
                case State.Done:
                    return TaskWorker.TaskState.Done;
                case State.Error:
                    return TaskWorker.TaskState.Error;
                case State.Init:
                    return TaskWorker.TaskState.Init;
                default:
                    return TaskWorker.TaskState.Running;
                }
            }
        }

        public Exception Exception {
            get;
            private set;
        }

        public uint key {
            get;
            private set;
        }

        public IEnumerator innerRoutine
        {
            get
            {
                return _innerRoutine;
            }
        }

        /// <summary>
        ///     別のタスクの内容をコピーします。
        /// </summary>
        public void Copy (Task task)
        {
            // Copies only the routine, the start mode, both states and the key. The nested-routine
            // stack, pending marker, Current and Exception keep this task's own values.
            _innerRoutine = task._innerRoutine;
            _startBack = task._startBack;
            _state = task._state;
            _prevState = task._prevState;
            key = task.key;
            TaskWorker.SetState(_innerRoutine,_state.ToString());
        }

        // 初期化
        public void SetRoutine (uint taskKey, IEnumerator routine, bool startBack)
        {
            _innerRoutine = routine;
            _startBack = startBack;
            // Resetting both states to Init lets ChangeState apply changes again, even on a task
            // that had reached Done or Error.
            _state = State.Init;
            _prevState = State.Init;
            key = taskKey;
        }

        // キャンセル
        public void Cancel ()
        {
            // Only a running task can be cancelled; a call in Init, Done, Error or an existing
            // cancellation is ignored.
            if (TaskWorkState == TaskWorker.TaskState.Running) {
                ChangeState (State.CancellationRequested);
            }
        }

    private bool OnMoveNext ()
    {
        bool keep_iterate = false;

        // A finished or failed task, or one never given a routine, returns false here.
        if (_innerRoutine == null) {
            return keep_iterate;
        }

        _loop = true;
        while (_loop) {
            try
            {
                // An exception thrown by a handler ends the call with false and leaves the state
                // unchanged.
                keep_iterate = _states[(int)_state].DoTask(this);
            }
            catch (Exception){
                return false;
            }
        }

        return keep_iterate;
    }

        // メインスレッドでUnityのイテレータを処理してステートを遷移させる.
        private void MoveNextUnity ()
        {
            try {
            // Exceptions from the routine are caught below; they set Exception and move the task
            // to Error.
            bool  keep_iterate = _innerRoutine.MoveNext ();

                if (keep_iterate)
                {
                    // ネストしたイテレータは再帰する
                    IEnumerator routine = _innerRoutine.Current as IEnumerator;
                    // A yielded IEnumerator becomes the active routine, but its first step runs on
                    // the next call; a parent that yields a child spends one call descending.
                    if(routine != null)
                    {
                        _routines.Push(_innerRoutine);
                        _innerRoutine = routine;
                    }
                    else
                    {
                        // Any other yielded value, including null, leaves the state unchanged, so
                        // the task returns and continues on the next call.
                        if (TaskObject.JumpToBackGround == _innerRoutine.Current || TaskObject.JumpToUnity == _innerRoutine.Current)
                        {
                            // A marker reached during a cancellation ends the task instead of
                            // switching sides.
                            if(_state == State.CancellationRequested)
                            {
                                ChangeState(State.Done);
                            }
                            else
                            {
                                SetPendingCurrentObject(_innerRoutine.Current);
                                ChangeState(State.PendingYield);
                            }
                        }
                    }
                }
                else
                {
                    if (0 < _routines.Count) {
                        // The parent resumes on the next call, from just after the point where it
                        // yielded the child.
                        _innerRoutine = _routines.Pop();
                    }
                    else {
                        ChangeState (State.Done);
                    }
                }
            } catch (System.Exception exp) {
                Exception = exp;
                ChangeState (State.Error);
            }
        }
    }

    public static class TaskObject
    {
        /// <summary>
        /// Yielding JumpToBackGround moves later steps into a ThreadWorker job; yielding
        /// JumpToUnity brings them back to MoveNext's caller.
        /// </summary>
        public static readonly object JumpToUnity = new object ();
        public static readonly object JumpToBackGround = new object ();
    }
}
