/*
 * Appends timing lines to a fixed text file. Start resets the stopwatch and logs, End stops it and
 * logs, and WriteFile logs the total elapsed time, the milliseconds since the previous mark, an
 * id, and the caller's type and member.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Galbenia.Web;

public static class TestFile
{
    private static Stopwatch stopwatch;

    const string textFile = "1.txt";

    static TimeSpan preTime;

    public static void Start()
    {
        stopwatch = new Stopwatch();
        stopwatch.Start();

        preTime = stopwatch.Elapsed;

        File.AppendAllText("D:\\1.txt", preTime.ToString() + " [Start]\n");
    }

    public static void End()
    {
        stopwatch.Stop();

        File.AppendAllText("D:\\1.txt", stopwatch.Elapsed.ToString() + " [End]\n");
    }

    public static void WriteFile(string id, object callerInstance = null, [CallerMemberName] string methodName = "")
    {
        // WriteFile starts a stopwatch itself if Start was never called; End has no such check and
        // needs one of them to have run first.
        if (stopwatch == null)
        {
            stopwatch = new Stopwatch();
            stopwatch.Start();
        }

        var now = stopwatch.Elapsed;
        var totalMilliseconds = (now - preTime).TotalMilliseconds;
        preTime = now;

        File.AppendAllText("D:\\1.txt", stopwatch.Elapsed.ToString() + $" [{totalMilliseconds}]" + " [" + id + "]" + $" [{callerInstance?.GetType().Name}:{methodName}]\n");
    }
}
