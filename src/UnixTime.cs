/*
 * Converts Unix seconds to and from DateTime with a fixed eight-hour shift, and formats second
 * counts as clock text.
 */
using System;

public static class UnixTime
{
    static DateTime baseTime = new DateTime(1970, 1, 1);

    public static DateTime UnixTimeToDateTime(long timeStamp)
    {
        // Shifts by 28800 seconds before converting to ticks, so timeStamp 0 gives 08:00 on the
        // base day.
        return new DateTime((timeStamp + 8 * 60 * 60) * 10000000L + baseTime.Ticks);
    }

    public static long DateTimeToUnixTime(DateTime dateTime)
    {
        // Inverse of the conversion above; integer division drops sub-second ticks before the
        // eight hours are removed.
        return (dateTime.Ticks - baseTime.Ticks) / 10000000L - 8 * 60 * 60;
    }

    /// <summary>
    /// 将秒数转换成指定时分秒
    /// </summary>
    public static string ConvertoStringTime(int time)
    {
        // Seconds become ticks from day zero, so 3661 gives 01:01:01 and whole days wrap away.
        return Convert.ToDateTime(new DateTime(time*TimeSpan.TicksPerSecond)).ToString("HH:mm:ss");
    }

    /// <summary>
    /// 将秒数转换成指定枚举类型的时间
    /// </summary>
    public static string ConvertoStringTime(int time, TimeType type)
    {
        if(type == TimeType.Hour)
        {
            return ConvertoStringTime(time);
        }
        else if(type == TimeType.Minute)
        {
            return Convert.ToDateTime(new DateTime(time * TimeSpan.TicksPerSecond)).ToString("mm:ss");
        }
        else
        {
            return Convert.ToDateTime(new DateTime(time * TimeSpan.TicksPerSecond)).ToString("ss");
        }
    }
}
