/*
 * Holds two static connection strings, master and tenant, shared process-wide and empty until
 * assigned.
 */
using Galbenia.Web.Script;
using Newtonsoft.Json;



namespace TtFxTSeriesSecurity
{
    public class dbInfo
    {
        public dbInfo()
        { }

        //存储当前MasterDB库连接字符串
        public static string masterDbConStr = string.Empty;
        //存储当前租户库连接字符串
        public static string produceDbConStr = string.Empty;
    }
}
