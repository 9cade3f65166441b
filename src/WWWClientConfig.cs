/*
 * Static network settings: a table of named hosts with URLs, a default host looked up in it by
 * name, the current host taken from GameDataManager.destHost, and the timeout and retry limits
 * read by ApiCore.ConnectingCore.
 */
using UnityEngine;

using brivovio;

using Caltenex.WebNetwork;

public class WWWClientConfig
{
    static readonly HostData[] hostDataArray = new HostData[]
    {
    };

    /// <summary>
    /// Declared after hostDataArray so its static initializer sees the filled table; declared above
    /// it, the lookup would read a null array.
    /// </summary>
    public static readonly string DEFAULT_HOST_NAME = GetAccessUrl("WEBHOST_DEV_CALTENEX");
    public static string HOST_NAME = GameDataManager.destHost;
    /// <summary>
    /// Seconds without progress before ApiCore ends an attempt.
    /// </summary>
    public const float WWW_TIME_OUT_LIMIT = 30.0f;  // ！WWWタイムアウト時間
    public const int WWW_REQUEST_RETRY = 3;         // ！リトライ回数

    public const long ITUNES_APP_ID = 1276121059;

    /// <summary>
    /// Exact-name linear search; returns string.Empty when no entry matches.
    /// </summary>
    public static string GetAccessUrl(string hostName)
    {
        for (int i = 0; i < hostDataArray.Length; ++i)
        {
            if (hostDataArray[i].hostName == hostName)
            {
                return hostDataArray[i].url;
            }
        }

        return string.Empty;
    }
    public static int GetDataLength()
    {
        return hostDataArray.Length;
    }
    /// <summary>
    /// Returns false and leaves both ref arguments unchanged for an out-of-range index.
    /// </summary>
    public static bool TryGetSelectedHostData(int index, ref string hostName, ref string url)
    {
        if (index < 0 || index >= hostDataArray.Length)
        {
            return false;
        }

        hostName = hostDataArray[index].hostName;
        url = hostDataArray[index].url;
        return true;
    }


    private struct HostData
    {
        public HostData(string hostName, string url)
        {
            this.hostName = hostName;
            this.url = url;
        }

        public string hostName { get; private set; }
        public string url { get; private set; }
    }
}
