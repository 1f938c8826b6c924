/*
 * Base class for the database log handlers: subclasses implement Execute, and IsWrite consults the
 * same configuration entries that registration used.
 */
namespace TelriDor.Web.Logger
{
    using global::TelriDor.Web.FrameWorks.Configuration;
    using System;
    using System.Linq;

    public abstract class LoggerAction : ILoggerAction
    {
        public abstract bool Execute(LogData logData);
        /// <summary>
        /// 配置文件中是否配置记录此业务日志
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public bool IsWrite(string className)
        {
            // Returns the IsWriteLog flag of the first entry whose class name matches exactly and
            // case-sensitively. No section, no entries or no match all give false.
            TelriDorSection section = TelriDorSection.Section;
            if (section == null)
                return false;
            LogManagerCollection logs = section.LogManager;
            if (logs == null || logs.Count <= 0)
                return false;
            foreach (LogItemAssemblyInfo log in logs)
            {
                if (className.Equals(log.ClassName))
                {
                    return log.IsWriteLog;
                }
            }
            return false;
        }
    }

}
