/*
 * Optional cache logging, switched by one app setting that is read once when the class initializes
 * and defaults to off. When the setting is off, both methods return an empty string without
 * logging.
 */
using System;

namespace TelriDor.Web.Caches
{
    static class CacheLogInstanllExtensions
    {
        //true,false
        static readonly bool cacheLogWrite = Galbenia.Configuration.AppSettings.GetBool("LogModule.TelriDor.Web.Caches.CacheLogInstanllExtensions", false);

        public static string LogWithCache(this ILogger logger,  string msg, Exception e = null)
        {
            if (!cacheLogWrite)
            {
                return string.Empty;
            }
            if (e == null)
            {
                // Without an exception the message is logged as Info with a prefix; with one, it
                // goes to Error as given.
                return logger.Info($"缓存日志：{msg}", e);
            }
            else
            {
                return logger.Error($"{msg}", e);
            }
        }
        /// <summary>
        /// 缓存日志
        /// </summary>
        /// <param name="logMsg"></param>
        public static string LogWithCache(this string logMsg,Exception e=null)
        {
            if (!cacheLogWrite)
            {
                return string.Empty;
            }

            // Falls back to NullLogger when no default ILogger resolves.
            var logger = Galbenia.Web.App.ResolveDefault<ILogger>() ?? NullLogger.Instance;
            if(e==null)
            { 
            return logger.Info($"缓存日志：{logMsg}",e);
            }
            else
            {
                return logger.Error($"{logMsg}",e);
            }
        }
    }
}
