// Stand-in replacement for the SqlSugar library: the caller frames of the statement being run.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SqlSugar
{
    public class StackTraceInfo
    {
        public List<StackTraceInfoItem> MyStackTraceList { get; } = new List<StackTraceInfoItem>();
        public string FirstFileName => MyStackTraceList.FirstOrDefault()?.FileName;
        public int FirstLine => MyStackTraceList.FirstOrDefault()?.Line ?? 0;
        public string FirstMethodName => MyStackTraceList.FirstOrDefault()?.MethodName;

        /// <summary>The frames of the current call outside this library, innermost first.</summary>
        internal static StackTraceInfo Capture()
        {
            var info = new StackTraceInfo();
            foreach (var frame in new StackTrace(true).GetFrames())
            {
                var method = frame.GetMethod();
                if (method?.DeclaringType == null || method.DeclaringType.Assembly == typeof(StackTraceInfo).Assembly) continue;
                info.MyStackTraceList.Add(new StackTraceInfoItem { FileName = frame.GetFileName(), Line = frame.GetFileLineNumber(), MethodName = method.Name });
            }
            // The logging hook reads the second frame, so the list keeps at least two.
            while (info.MyStackTraceList.Count < 2) info.MyStackTraceList.Add(new StackTraceInfoItem());
            return info;
        }
    }
}
