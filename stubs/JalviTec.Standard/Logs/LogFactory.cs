// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// the log, written to the process's trace listeners.
using System;
using System.Diagnostics;

namespace JalviTec.Standard.Logs
{
    public class LogFactory
    {
        public static LogFactory Instance { get; } = new LogFactory();

        public void Debug(string msg)
        {
            Trace.WriteLine(msg, "DEBUG");
        }

        public void Error(string msg, Exception ex)
        {
            Trace.WriteLine(msg + Environment.NewLine + ex, "ERROR");
        }
    }
}
