/// <summary>
/// スレッドワーカークラス
/// </summary>
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Runs queued Work objects one at a time on a single background thread that CreateInstance starts;
/// Request may be called from any thread.
/// </summary>
public class ThreadWorker : brivovio.TBsingleton<ThreadWorker>
{
    /// <summary>
    /// ワークインターフェース
    /// </summary>
    public class Work
    {
        public bool isDone { get; protected set; }		/// ワークが終了したら立つフラグ
        public bool isError { get; protected set; }		/// ワークでエラーが起こったら立つフラグ
        bool cancelWork;		/// 今回処理で停止フラグ
        /// <summary>
        /// Writable from outside the class, but its getter is private, so code outside Work,
        /// subclasses included, cannot read it.
        /// </summary>
        public bool Cancel
        {
            private get { return cancelWork; }
            set { cancelWork = value; }
        }

        /// <summary>
        /// Override to do the job. Returning true puts the same object back at the end of the queue
        /// to run again; returning false drops it.
        /// </summary>
        public virtual bool DoWork()
        {
            return false;
        }
    }

    Queue<Work> _works;			/// ワーク待ちキュー

    /// <summary>
    /// スレッド間同期用のミューテックス
    /// スレッド制御
    /// </summary>
    Mutex _mutex;				/// ミューテックス・キューの衝突防止

    /// <summary>
    /// スレッドの処理待ちを行う
    /// スレッド制御
    /// </summary>
    ManualResetEvent _resetEvent;
    bool _threadLoop;

    /// <summary>
    /// スレッドへ渡すパラメータ
    /// </summary>
    internal class ThreadParam
    {
        public ThreadWorker _threadWorker;
        public bool _threadLoop;
        public int _id;

        public ThreadParam(ThreadWorker threadWorker)
        {
            _threadWorker = threadWorker;
        }
    }

    /// <summary>
    /// スレッド
    /// </summary>
    Thread _thread;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ThreadWorker()
    {

    }

    public static ThreadWorker CreateInstance()
    {
        var instance = brivovio.TBsingleton<ThreadWorker>.Instance;
        instance.Initialize();
        return instance;
    }

    public void DebugLog(string msg)
    {
        return;
    }

    void Initialize()
    {
        _works = new Queue<Work>();
        _mutex = new Mutex();
        // Starts unsignalled, so the worker blocks until the first Request.
        _resetEvent = new ManualResetEvent(false);
        _threadLoop = true;
        // The thread starts at once and receives this instance as its argument.
        _thread = new Thread(Worker);
        _thread.Start(this);
    }

    /// <summary>
    /// Enqueues under the mutex and sets the event so a waiting worker wakes up; the return value
    /// is always true.
    /// </summary>
    public bool Request(Work work)
    {
        //排他処理
        _mutex.WaitOne();

        _works.Enqueue(work);

        //起動させる
        _resetEvent.Set();

        //解放
        _mutex.ReleaseMutex();

        return true;
    }

    public void Abort()
    {
        _thread.Abort();
    }

    /// <summary>
    /// Counts only queued work; a job running in DoWork has already been dequeued and is not
    /// counted.
    /// </summary>
    public bool Working()
    {
        return (_works.Count == 0) ? false : true;
    }

    /// <summary>
    /// The worker holds the mutex at all times except while it waits for the event and while DoWork
    /// runs, so the queue is only touched under the mutex.
    /// </summary>
    static void Worker(object obj)
    {
        var threadWorker = obj as ThreadWorker;

        //ロック
        threadWorker._mutex.WaitOne();

        //メインループ
        while (threadWorker._threadLoop)
        {
            int works = threadWorker._works.Count;
            while (works <= 0)
            {
                //イベント待ち
                threadWorker._mutex.ReleaseMutex();
                threadWorker._resetEvent.WaitOne();
                threadWorker._mutex.WaitOne();

                // The reset happens after the mutex is taken back and the count is then read
                // again, so work queued by a Request in between is still found through the count.
                threadWorker._resetEvent.Reset();

                works = threadWorker._works.Count;
            }

            if (!threadWorker._threadLoop)
            {
                break;
            }

            //処理
            var work = threadWorker._works.Dequeue();

            //アンロック
            threadWorker._mutex.ReleaseMutex();

            //処理
            var requeue = work.DoWork();

            //ロック
            threadWorker._mutex.WaitOne();
            if (requeue)
            {
                //キューに戻して、もう一度同じ作業を行う
                threadWorker._works.Enqueue(work);
            }
            work = null;
        }

        //アンロック
        threadWorker._mutex.ReleaseMutex();
    }
}
