/*
 * Holds a list of banner entries, downloads each entry's image in priority order, and limits how
 * often the list may be refreshed. A caller runs RequestInfo to clear the list. It refuses while
 * fewer than INTERVAL seconds have passed since _updateTime. The caller then adds entries with
 * AddInfo and calls RequestDownloadImage, which sorts by _priority and queues a coroutine on
 * TaskWorker. The coroutine fills each entry's _texture and _requested in turn, then stores a
 * rounded-down timestamp in _updateTime; index readers see the sorted order.
 */
using System.Collections;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using brivovio;

public class BannerManager : TBsingleton<BannerManager> {

    /// <summary>
    /// Value type: reading an element out of _infos gives a separate copy, so any change must be
    /// stored back into the list, as RequestCorutine does.
    /// </summary>
    public struct Info
    {
        internal byte _priority;
        public int _transit;
        public float _dispTime;
        public string _fileName;
        public string _urn;
        public long _startDate;
        public long _endDate;
        public UnityEngine.Texture _texture;
        public bool _requested;

        public Info(byte priority, int transit, float dispTime, string fileName, string urn, long startDate, long endDate)
        {
            _priority = priority;
            _transit = transit;
            _dispTime = dispTime;
            _fileName = fileName;
            _urn = urn;
            _startDate = startDate;
            _endDate = endDate;
            _texture = null;
            _requested = false;
        }
    }

    List<Info> _infos = new List<Info>();
    
    const int INTERVAL = 60;// APIのリクエスト間隔
    /// <summary>
    /// Zero until the first download pass completes, so the first RequestInfo call proceeds for any
    /// current Unix time; afterwards it holds a multiple of INTERVAL.
    /// </summary>
    private long _updateTime;

	public Info GetInfo(int index)
	{
		return _infos[index];
	}
    
    public void AddInfo(Info info)
    {
        _infos.Add(info);
    }
    
    static int CompareByPriority(Info info1, Info info2)
    {
        // Bytes widen to int, so the difference stays within -255 to 255; sorts ascending, e.g.
        // priorities 3 and 1 give 2, placing 1 first.
        return info1._priority - info2._priority;
    }

    public bool IsRequestInfoFinished { get; private set; }


    public bool RequestInfo()
    {
        long timeStamp = LocalTimeUtility.GetNowUnixTimeStamp();

        // 最後に取得したときから１分経っていない場合は更新しない
        if (_updateTime + INTERVAL > timeStamp)
            return false;

        IsRequestInfoFinished = false;
        // Reached only once the interval has passed; the list is emptied so the caller can refill
        // it with AddInfo.
        _infos.Clear();

        return true;
    }

    public int numOfInfo
    {
        get { return _infos.Count; }
    }

    public int numOfRotation
    {
        get
        {
            int num = 0;
            for (int n = 0; n < _infos.Count; n++)
            {
                Info info = _infos[n];
                // Entries with _transit 1 or 2 are counted here and 3 or 4 in numOfSmall; any
                // other value is in neither, so the two counts can sum to less than numOfInfo.
                if ((info._transit == 1) || (info._transit == 2))
                {
                    num++;
                }
            }
            return num;
        }
    }

    public int numOfSmall
    {
        get
        {
            int num = 0;
            for (int n = 0; n < _infos.Count; n++)
            {
                Info info = _infos[n];
                if( (info._transit == 3) || (info._transit == 4))
                {
                    num++;
                }
            }
            return num;
        }
    }

    public bool IsRequestFinished(int index)
    {
        return _infos[index]._requested;
    }

    public UnityEngine.Texture GetTexture(int index)
    {
        return _infos[index]._texture;
    }

	public void RequestDownloadImage()
    {
        // List.Sort is not stable, so equal priorities may swap; sorting before the coroutine
        // starts keeps GetTexture and IsRequestFinished indices in download order.
        _infos.Sort(CompareByPriority);

        TaskWorker.Instance.AddTask(RequestCorutine(), false);
    }

    IEnumerator RequestCorutine()
    {
        DownloadImage dlimage = DownloadImage.MakeInstance();
        for (int n = 0; n < _infos.Count; n++)
        {
            Info info = _infos[n];

            System.Text.StringBuilder strBuild = new System.Text.StringBuilder(GlobalData.banner_url);
            strBuild.Append("/");
            strBuild.Append(info._fileName);
            string dlFile =  strBuild.ToString();

            // 画像リクエスト
            dlimage.Request(dlFile);

            yield return TBUnityUtility.WaitForEndOfFrame;

            while (dlimage.IsFinished == false)
            {
                if (dlimage.IsError)
                    break;

                yield return TBUnityUtility.WaitForEndOfFrame;
            }

            // On error _texture keeps its earlier value, null from the constructor, yet _requested
            // is still set below, so _requested means the attempt ended, not that it succeeded.
            if (!dlimage.IsError)
                info._texture = dlimage.texture;

            dlimage.Dispose();

            info._requested = true;
            // Writes the modified struct copy back; without it the list keeps the old values.
            _infos[n] = info;
        }

        dlimage.Destroy();
        dlimage = null;

        // 最後に取得した時のＵＴＣを保存
        _updateTime = LocalTimeUtility.GetNowUnixTimeStamp();

        // 1分間で取得できる用に切り下げておく
        long divid = _updateTime / INTERVAL;
        // Rounds down to a multiple of INTERVAL: finishing at 1000125 gives 16668 * 60 = 1000080,
        // so RequestInfo accepts again from 1000140, 15 seconds later.
        _updateTime = divid * INTERVAL;

        yield break;
    }
}
