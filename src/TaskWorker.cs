/*
 * Runs IEnumerator coroutines in a pool of sky.Task slots, advancing each one by one MoveNext per
 * Excute call. AddTask hands out a nonzero key and puts the routine in a free slot whose index
 * comes from the _taskIndexMgr queue, growing the pool when no index is free. If Excute is in its
 * loop at that moment, the routine waits in _waitQueue instead and is placed at the end of that
 * Excute. Cancel only queues a key, and the matching task is cancelled at the start of the next
 * Excute. CreateInstance must run first to build the pool and the queues.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TaskWorker : brivovio.TBsingleton<TaskWorker>
{
    /// <summary>
    /// The pool starts with one slot; Resize grows it in steps of four.
    /// </summary>
    const int InitialSize = 1;
    bool _running = false;
    Queue<int> _taskIndexMgr;
    sky.Task[] _tasks;
    /// <summary>
    /// Guards _running, _taskKey and the wait and cancel queues, while _arrayLock guards the slots
    /// and the free-index queue; when Excute needs both it takes them in that order.
    /// </summary>
    readonly object _runningAndQueueLock = new object();
    readonly object _arrayLock = new object();
    uint _taskKey = 0;

    static readonly sky.Task _initTask = new sky.Task();

    struct WaitTask
    {
        public uint _key;
        public IEnumerator _routine;
        public bool _startBack;

        public WaitTask(uint taskKey, IEnumerator routine, bool startBack)
        {
            _key = taskKey;
            _routine = routine;
            _startBack = startBack;
        }
    }

    Queue<WaitTask> _waitQueue;
    Queue<uint> _cancelQueue;

    public enum TaskState
    {
        Init,
        Running,
        Done,
        Cancelled,
        Error
    }

    public TaskWorker()
    {

    }

    public static TaskWorker CreateInstance()
    {
        var instance = brivovio.TBsingleton<TaskWorker>.Instance;
        instance.Initialize();
        return instance;
    }

    void Initialize()
    {
        _taskKey = 0;
        _running = false;
        _taskIndexMgr = new Queue<int>();
        _tasks = new sky.Task[InitialSize];
        for(int i = 0; i < _tasks.Length; ++i)
        {
            _tasks[i] = new sky.Task();
            _taskIndexMgr.Enqueue(i);
        }
        _waitQueue = new Queue<WaitTask>();
        _cancelQueue = new Queue<uint>();
    }

    /// <summary>
    /// タスクの実行処理
    /// </summary>
    /// <param name="delta_time">このメソッドに到達するまでの経過時間</param>
    public void Excute(float delta_time)
    {
        uint[] cancelTaskKeys;

        lock(_runningAndQueueLock)
        {
            _running = true;
            cancelTaskKeys = _cancelQueue.ToArray();
            _cancelQueue.Clear();
        }

        lock (_arrayLock)
        {
            for (int i = 0; i < _tasks.Length; ++i)
            {
                var task = _tasks[i];
                if (task.innerRoutine == null)
                {
                    continue;
                }
                // A matched key is set to 0 so it cannot cancel another slot in this pass; keys
                // that match nothing are dropped when the pass ends.
                for (int cc = 0; cc < cancelTaskKeys.Length; ++cc)
                {
                    if (task.key == cancelTaskKeys[cc])
                    {
                        task.Cancel();
                        cancelTaskKeys[cc] = 0;
                        break;
                    }
                }

                // When MoveNext returns false, the slot is reset from _initTask and its index goes
                // back to the free queue.
                if (task.MoveNext() == false)
                {
                    _tasks[i].Copy(_initTask);
                    _taskIndexMgr.Enqueue(i);
                }
            }
        }

        // Both locks are held so AddTask cannot place routines while the waiting ones are moved
        // in, and _running is cleared only after the wait queue is empty.
        lock(_runningAndQueueLock)
        lock(_arrayLock)
        {
            while (0 < _waitQueue.Count)
            {
                if (_taskIndexMgr.Count == 0)
                {
                    Resize();
            }

                var waitTask = _waitQueue.Dequeue();
                var index = _taskIndexMgr.Dequeue();
                _tasks[index].SetRoutine(waitTask._key, waitTask._routine, waitTask._startBack);
            }

            _running = false;
        }
    }

    void Resize()
    {
        // Example: 1 slot grows to 4, 4 grows to 8, and 5 grows to 8.
        int currentLength = _tasks.Length;
        //要素数の倍々で増加してしまうと、5000→10000→なんて増え方もするので4の倍数単位で拡張する。
        System.Array.Resize<sky.Task>(ref _tasks, ((currentLength / 4) + 1) * 4);

        // Only the new slots are created and added to the free queue.
        for(int i = currentLength; i < _tasks.Length; ++i)
        {
            _tasks[i] = new sky.Task();
            _taskIndexMgr.Enqueue(i);
        }
    }

    /// <summary>
    /// タスクを追加
    /// </summary>
    /// <param name="routine">タスク開始時に呼ばれるメソッドのコルーチン</param>
    public uint AddTask(IEnumerator routine, bool startBack = false)
    {
        uint key;
        lock(_runningAndQueueLock)
        {
            ++_taskKey;

            //オーバーフロー対策
            _taskKey = _taskKey == 0 ? (uint)1 : _taskKey;
            key = _taskKey;

            //ExcuteでのForループ中なので予約
            if (_running)
            {
                _waitQueue.Enqueue(new WaitTask(_taskKey, routine, startBack));
                return _taskKey;
            }
        }

        lock(_arrayLock)
        {
            if (_taskIndexMgr.Count == 0)
            {
        Resize();
        }

            var index = _taskIndexMgr.Dequeue();
            _tasks[index].SetRoutine(key, routine, startBack);
        }

        return key;
    }

    /// <summary>
    /// Key 0 is never issued, so it is ignored; any other key, including an unknown one, is queued
    /// until the next Excute.
    /// </summary>
    public void Cancel(uint taskKey)
    {
        if(taskKey == 0)
        {
            return;
        }

        lock(_runningAndQueueLock)
        {
            _cancelQueue.Enqueue(taskKey);
        }
    }

    /// <summary>
    /// Scans every slot for the key; a task still waiting in the wait queue is reported as not
    /// alive.
    /// </summary>
    public bool IsAlive(uint taskKey)
    {
        var result = false;
        if(taskKey == 0)
        {
            return result;
        }

        lock (_arrayLock)
        {
            for (int i = 0; i < _tasks.Length; ++i)
            {
                var task = _tasks[i];
                if(taskKey == task.key)
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// True if any slot holds a routine; routines still in the wait queue are not counted.
    /// </summary>
    public bool Working()
    {
        var task = false;
        for (int i = 0; i < _tasks.Length; ++i)
        {
            var work = _tasks[i];
            if (work.innerRoutine != null)
            {
                task = true;
                break;
            }
        }
        return task;
    }

    public static void SetState(IEnumerator task, string state)
    {
    }
}
