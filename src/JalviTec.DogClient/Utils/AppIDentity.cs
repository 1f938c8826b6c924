/*
 * Gathers the values that identify an installation: a network reachability check, a company or
 * machine ID, and an encrypted value derived from the master connection string. GetInfo combines
 * UUID and DBGuid into an IdentifierInfo. UUID takes the company's YunCID from the master database
 * in SaaS mode and the OsIdentifier device ID otherwise. The database value is AES-encrypted text
 * built from the Data Source segment and the database name. GetDBGuidHistory returns the V10 and
 * V20 forms of it, in that order.
 */
using System.Threading.Tasks;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using JalviTec.DogClient.Repositorys;
using JalviTec.Standard.Extensions;
using JalviTec.Standard.Logs;

namespace JalviTec.DogClient.Utils
{
    /// <summary>
    /// 注册信息
    /// </summary>
    internal class AppIDentity
    {
        /// <summary>
        /// 是否存在可用的网络接口
        /// </summary>
        public static bool IsNetworkInterfaceAvailable()
        {
            // 获取所有网络接口
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up && // 状态为启用
                              !nic.NetworkInterfaceType.HasFlag(NetworkInterfaceType.Loopback) && // 排除环回接口（如127.0.0.1）
                              !nic.NetworkInterfaceType.HasFlag(NetworkInterfaceType.Tunnel) && // 排除隧道接口（如VPN虚拟接口）
                              nic.GetIPProperties().UnicastAddresses
                                 .Any(ua => !IPAddress.IsLoopback(ua.Address) && ua.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork))
                .Any(); // 是否存在符合条件的接口
        }

        /// <summary>
        /// 通过HTTP请求检测网络连接
        /// </summary>
        public static async Task<bool> IsConnectedViaHttpAsync()
        {
            // The license host (the HostUrl setting when given) is tried first and the public site
            // second; the first success status code ends the probe.
            string licenseHost = Launcher.Configuration?.HostUrl?.TrimEnd('/') ?? "http://license.example";
            // The public site is a fallback, so the result is true when either host answers with
            // success, even if the license host is down.
            string[] testUrls = {  licenseHost + "/dog/IsConn", @"https://www.baidu.com/favicon.ico" };
            // Each request is capped at 3 seconds, so when both hosts fail the call can take about
            // 6 seconds in total.
            var _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

            foreach (var url in testUrls)
            {
                try
                {
                    using var response = await _httpClient.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        return true;
                    }

                }
                catch (Exception)
                {
                    // Timeouts, DNS failures and other request exceptions count like a non-success
                    // status. The next URL is tried, and false is returned only after both have
                    // failed.
                    continue;
                }
            }
            return false;
        }

        /// <summary>
        /// 创建
        /// </summary>
        /// <returns></returns>
        /// <exception cref="JalviTec.Standard.Exceptions.MessageException"></exception>
        internal static IdentifierInfo GetInfo(IAccountConfiguration configuration)
        {
            // UUID may query the master database, while DBGuid only parses and encrypts the
            // connection string. Exceptions from UUID reach the caller.
            string uuid = UUID(configuration);
            string dBGuid = DBGuid(configuration);
            return new IdentifierInfo() { UUID = uuid, DBGuid = dBGuid };
        }
        /// <summary>
        /// 机器识别号
        /// </summary>
        /// <param name="accountConfiguration"></param>
        /// <returns></returns>
        /// <exception cref="JalviTec.Standard.Exceptions.MessageException"></exception>
        public static string UUID(IAccountConfiguration accountConfiguration)
        {
            string cid;
            // SaaS mode needs both IsSaas equal to 999 and a positive CompanyID. A SaaS
            // configuration with CompanyID 0 falls back to the machine ID.
            if (accountConfiguration.IsSaas == 999 && accountConfiguration.CompanyID > 0)
            {
                // A new client is created on the master connection for this single lookup and
                // disposed when the block ends.
                using (var _db = SqlSugerDatabase.Db(accountConfiguration.MasterConnectionString))
                {
                    var _dbObj = new FMD_CompanyRepository(_db);
                    // In SaaS mode the company's YunCID becomes the identifier in place of the
                    // machine ID.
                    cid = _dbObj.Query(accountConfiguration.CompanyID).YunCID;
                }
            }
            else
            {
                // The singleton's ID, already turned into an empty string when it could not be
                // read.
                return OsIdentifier.Instance.UUID ?? "";
            }
            return cid;
        }
        /// <summary>
        /// 数据库唯一值
        /// </summary>
        /// <param name="accountConfiguration"></param>
        /// <returns></returns>
        public static string DBGuid(IAccountConfiguration accountConfiguration)
        {
            var instanceName = accountConfiguration.MasterConnectionString;
            // Only the V20 form is used for the current value. The database name comes from
            // auto-detection, which returns an empty string for connection strings it cannot
            // classify.
            return GetDBGuidV20(instanceName, DbConnectionStringParser.GetDatabaseNameAutoDetect(instanceName));
        }

        /// <summary>
        /// 数据库唯一值-历史
        /// </summary>
        /// <param name="accountConfiguration"></param>
        /// <returns></returns>
        public static string[] GetDBGuidHistory(IAccountConfiguration accountConfiguration)
        {
            // Both entries are computed from the same master connection string, V10 first and V20
            // second.
            return [GetDBGuidV10(accountConfiguration.MasterConnectionString, DbConnectionStringParser.GetDatabaseNameAutoDetect(accountConfiguration.MasterConnectionString)),
                GetDBGuidV20(accountConfiguration.MasterConnectionString, DbConnectionStringParser.GetDatabaseNameAutoDetect(accountConfiguration.MasterConnectionString))];
        }

        /// <summary>
        /// V10版本
        /// </summary>
        /// <param name="masterConnectionString"></param>
        /// <param name="masterDbName"></param>
        /// <returns></returns>
        internal static string GetDBGuidV10(string masterConnectionString, string masterDbName)
        {
            string instanceName = string.Empty;
            var oriConn = masterConnectionString;
            if (!string.IsNullOrWhiteSpace(oriConn))
            {
                // Value is the whole match, including the "Data Source" prefix and the semicolon:
                // "Data Source=SRV01;Initial Catalog=Master;" yields "Data Source=SRV01;". The
                // pattern is case-sensitive and needs a following semicolon; otherwise the
                // instance part stays empty.
                instanceName = System.Text.RegularExpressions.Regex.Match(oriConn, "Data Source(.*?);").Value;
            }

            if (!string.IsNullOrWhiteSpace(instanceName))
            {
                instanceName = instanceName.Trim();
            }

            if (!string.IsNullOrWhiteSpace(masterDbName))
            {
                masterDbName = masterDbName.Trim();
            }
            string key = "YOUR_DB_GUID_KEY";
            // V10 keeps the original letter case, so the example is encrypted as "Data
            // Source=SRV01;※Master". The same server written with different casing gives a
            // different value.
            string dbUniqueID = JalviTec.Standard.Encrypt.AES.AESUtils.Encrypt(instanceName + "※" + masterDbName, key);
            LogFactory.Instance.Debug($"V12实例名：{instanceName}，masterdbName：{masterDbName},GetDBGuid的值：{dbUniqueID}");
            return dbUniqueID;
        }

        /// <summary>
        /// 获取16位长度的数据库唯一值
        /// </summary>
        /// <param name="masterConnectionString">masterdb的数据库连接字符串,从连接字符串体里取实例名</param>
        /// <param name="masterDbName">masterdb的数据库名</param>
        /// <returns>16位长度字符串</returns>
        private static string GetDBGuidV20(string masterConnectionString, string masterDbName)
        {
            try
            {
                string instanceName = "";
                if (!string.IsNullOrWhiteSpace(masterConnectionString))
                {
                    instanceName = System.Text.RegularExpressions.Regex.Match(masterConnectionString, "Data Source(.*?);").Value;
                }

                if (!string.IsNullOrWhiteSpace(instanceName))
                {
                    // V20 lowercases both parts, so the same example becomes "data
                    // source=srv01;※master" before encryption, making the value independent of
                    // letter case.
                    instanceName = instanceName.Trim().ToLower();
                }

                if (!string.IsNullOrWhiteSpace(masterDbName))
                {
                    masterDbName = masterDbName.Trim().ToLower();
                }
                string key = "YOUR_DB_GUID_KEY";
                string dbUniqueID = JalviTec.Standard.Encrypt.AES.AESUtils.Encrypt(instanceName + "※" + masterDbName, key);
                LogFactory.Instance.Debug($"V20实例名：{instanceName}，masterdbName：{masterDbName},GetDBGuid的值：{dbUniqueID}");
                return dbUniqueID;
            }
            catch (Exception e)
            {
                LogFactory.Instance.Error("狗：GetDBGuidV20时异常", e);
                // On failure the error is logged, and the database name (possibly already trimmed
                // and lowercased) is returned in place of the encrypted value.
                return masterDbName;
            }
        }

        /// <summary>
        /// 获取实例名称
        /// </summary>
        /// <param name="masterConnectionString"></param>
        /// <returns></returns>
        private static string getInstanceName(string masterConnectionString)
        {
            string instanceName = "";
            if (!string.IsNullOrWhiteSpace(masterConnectionString))
            {
                instanceName = System.Text.RegularExpressions.Regex.Match(masterConnectionString, "Data Source(.*?);").Value;
            }
            // Same extraction as the DBGuid methods, with trimming and lowercasing: "Data
            // Source=SRV01;..." gives "data source=srv01;", and no match gives an empty string.
            return instanceName.Trim().ToLower();
        }
    }
}
