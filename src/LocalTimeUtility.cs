/*
 * Keeps a clock aligned with the server. SetSeerverTime stores, in seconds, the difference between
 * a server Unix timestamp and the device's UTC clock, and every "now" value adds that shared
 * offset. The other helpers convert between DateTime and whole Unix seconds, and build UTC
 * midnights from the adjusted now. Until SetSeerverTime has run, the offset is 0 and all results
 * follow the device clock.
 */
using System;

/// <summary>
/// サーバー基準の時刻を扱うユーティリティです 
/// Util for server-adjusted time
/// <para> DateTime型をUnixTimeに変換する = ToUnixTime </para>
/// <para> UnixTimeをDateTimeに変換する = FromUnixTime </para>
/// <para> DateTimeで現在時刻を取得する = GetNowTimeStamp </para>
/// <para> UnixTimeで現在時刻を取得する = GetNowUnixTimeStamp </para>
/// </summary>
public static class LocalTimeUtility
{
    static readonly DateTime UNIX_EPOCH = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// サーバーのUnixタイムスタンプとのズレ
    /// </summary>
    public static long ServerUnixTimeOffset = 0;
    
    /// <summary>
    /// サーバー基準の現在時刻を取得するメソッド
    /// </summary>
    /// <returns>現在時刻(UTC)・datetime</returns>
    public static DateTime GetNowTimeStamp ()
    {
        long unixTime = GetNowUnixTimeStamp ();
        return FromUnixTime (unixTime);
    }
    
    /// <summary>
    /// サーバー基準の現在時刻を取得するメソッド
    /// </summary>
    /// <returns>現在時刻・Unixタイムスタンプ</returns>
    public static long GetNowUnixTimeStamp ()
    {
        TimeSpan span = DateTime.UtcNow - UNIX_EPOCH;
        long value = (long)span.TotalSeconds;
        // The cast drops fractional seconds before the offset is added, so 12.9 elapsed seconds
        // count as 12.
        return value + ServerUnixTimeOffset;
    }

    /// <summary>
    /// サーバーとのズレを計算する
    /// </summary>
    /// <param name="server_time">サーバーの時間 (Unix タイムスタンプ)</param>
    public static void SetSeerverTime(ulong server_time)
    {
        TimeSpan span = DateTime.UtcNow - UNIX_EPOCH;
        long client_time_unix_timestamp = (long)span.TotalSeconds;
        // Example: a server value of 1000000 against a device value of 999940 gives an offset of
        // 60, so later "now" values run 60 seconds ahead of the device. A value above
        // long.MaxValue wraps to a negative number in the unchecked cast.
        long time_diff = (long)server_time - client_time_unix_timestamp;
        
        ServerUnixTimeOffset = time_diff;
    }

    /// <summary>
    /// DateTime型をUnixTimeに変換する処理です。
    /// </summary>
    /// <returns>Unixタイムスタンプ.</returns>
    /// <param name="dateTime">Date time.</param>
    public static long ToUnixTime (DateTime dateTime)
    {
        // Local and Unspecified values are shifted to UTC first, with Unspecified treated as
        // local; a Utc value passes through unchanged. The result drops fractional seconds.
        dateTime = dateTime.ToUniversalTime ();
        TimeSpan span = (TimeSpan)(dateTime - UNIX_EPOCH);
        return (long)span.TotalSeconds;
    }

    /// <summary>
    /// UnixTimeをUTCに変換する処理です。
    /// </summary>
    /// <returns>UTC時間.</returns>
    /// <param name="unixTime">Unixタイムスタンプ.</param>	
    public static DateTime FromUnixTime (long unixTime)
    {
        // The epoch is UTC, so the sum is already UTC, and a negative count gives a time before
        // 1970.
        DateTime dt = UNIX_EPOCH.AddSeconds (unixTime);
        return dt.ToUniversalTime ();
    }

    /// <summary>
    /// 今日のUnixタイムスタンプ（0時0分0秒）を取得する処理です。
    /// </summary>
    /// <returns>今日のUnixタイムスタンプ.</returns>
    public static long TodayUnitTime ()
    {
        DateTime now = FromUnixTime (GetNowUnixTimeStamp ());
        // Midnight is taken on the UTC calendar day of the server-adjusted now, not on the
        // device's local day.
        DateTime today = new DateTime (now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Utc);
        return ToUnixTime (today);
    }

    public static DateTime TodayTimeStamp (DateTimeKind dtk)
    {
        DateTime now = FromUnixTime (GetNowUnixTimeStamp ());
        // The date parts come from the UTC day and dtk only labels the result, so passing Local
        // does not give local midnight.
        DateTime today = new DateTime (now.Year, now.Month, now.Day, 0, 0, 0, dtk);
        return today;
    }

    /// <summary>
    /// value日後のUnixタイムスタンプ（0時0分0秒）を取得する処理です。
    /// </summary>
    /// <returns>value日後のUnixタイムスタンプ.</returns>
    /// <param name="value">日数</param>
    public static long FromTodayUnitTime (double value)
    {
        DateTime dayTimeStamp = FromUnixTime (GetNowUnixTimeStamp ());
        // Days are added before the time is truncated. Example: 1.5 days from 20:00 UTC reaches
        // 08:00 two days later, then drops to that day's midnight.
        dayTimeStamp = dayTimeStamp.AddDays (value);
        DateTime day = new DateTime (dayTimeStamp.Year, dayTimeStamp.Month, dayTimeStamp.Day,
                           0, 0, 0, DateTimeKind.Utc);
        return ToUnixTime (day);
    }

    /// <summary>
    /// value年後のUnixタイムスタンプ（0時0分0秒）を取得する処理です。
    /// </summary>
    /// <returns>value年後のUnixタイムスタンプ.</returns>
    /// <param name="value">年数</param>
    public static long FromTodayYearUnitTime (int value)
    {
        DateTime yearTimeStamp = FromUnixTime (GetNowUnixTimeStamp ());
        // AddYears keeps the month and day, except that 29 February becomes 28 February when the
        // target year is not a leap year.
        yearTimeStamp = yearTimeStamp.AddYears (value);
        DateTime year = new DateTime (yearTimeStamp.Year, yearTimeStamp.Month, yearTimeStamp.Day,
                            0, 0, 0, DateTimeKind.Utc);
        return ToUnixTime (year);
    }
}
