/*
 * Keeps one static dictionary of tags shared by all callers, each with a single start mark.
 * Elapsed Stopwatch ticks between StartProfile and EndProfile are added to that tag's total.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

/// <summary>
/// Named time sections: StartProfile/EndProfile add up time and calls per tag, PrintResults logs them.
/// </summary>
public static class Profile
{
    class ProfilePoint
    {
        public long started;
        public long totalTicks;
        public int totalCalls;
    }

    static readonly Dictionary<string, ProfilePoint> points = new Dictionary<string, ProfilePoint>();
    /// <summary>
    /// Started once, when the class is first used; every mark and the total in PrintResults read
    /// this one clock.
    /// </summary>
    static readonly Stopwatch clock = Stopwatch.StartNew();

    public static void StartProfile(string tag)
    {
        ProfilePoint point;
        if (!points.TryGetValue(tag, out point))
            points[tag] = point = new ProfilePoint();
        // A repeated StartProfile before EndProfile moves the mark, so only the last start is
        // measured.
        point.started = clock.ElapsedTicks;
    }

    public static void EndProfile(string tag)
    {
        ProfilePoint point;
        if (!points.TryGetValue(tag, out point))
        {
            UnityEngine.Debug.LogError("Can only end profiling for a tag which has already been started (tag was " + tag + ")");
            return;
        }
        point.totalTicks += clock.ElapsedTicks - point.started;
        point.totalCalls++;
    }

    public static void PrintResults()
    {
        double total = clock.Elapsed.TotalMilliseconds;
        var output = new StringBuilder("Profile results (" + total.ToString("F3") + " ms since start):");
        foreach (var pair in points)
        {
            // Ticks become ms through Stopwatch.Frequency: 2,000,000 ticks at a 10 MHz frequency
            // give 200 ms.
            double ms = pair.Value.totalTicks * 1000.0 / Stopwatch.Frequency;
            // A tag that was started but never ended shows 0 ms avg instead of dividing by zero.
            // Its share of time is taken against the time since the clock started.
            output.Append("\n" + pair.Key + ": " + ms.ToString("F3") + " ms total, " + pair.Value.totalCalls + " calls, "
                + (pair.Value.totalCalls > 0 ? ms / pair.Value.totalCalls : 0).ToString("F3") + " ms avg, "
                + (total > 0 ? ms * 100 / total : 0).ToString("F1") + "% of time");
        }
        UnityEngine.Debug.Log(output.ToString());
    }
}
