/*
 * Static time helpers: a countdown measured from a stored UTC start, and the current Unix time in
 * milliseconds that is used to space out interstitials.
 */
using System;

public static class GlobalCountDown
{
    public static DateTime TimeStarted;
    public static TimeSpan TotalTime;

    public static void StartCountDown(TimeSpan totalTime)
    {
        TimeStarted = DateTime.UtcNow;
        TotalTime = totalTime;
    }

    public static TimeSpan TimeLeft
    {
        get
        {
            // Example: a 60 s countdown started 75 s ago gives -15 s, which is clamped to zero
            // below.
            TimeSpan timeLeft = TotalTime - (DateTime.UtcNow - TimeStarted);
            if (timeLeft.TotalSeconds <= 0)
            {
                return TimeSpan.Zero;
            }
            return timeLeft;
        }
    }

    private static DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Milliseconds since the Unix epoch, truncated by the cast; compared with values saved through
    /// PlayerPrefsX.
    /// </summary>
    public static long currentTimeMillis()
    {
        return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
    }

}
