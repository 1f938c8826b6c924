/*
 * Checks a login against the operator's allowed client IP addresses stored in Sys_LoginUser.
 * Excute reads the semicolon-separated list for the eid and resolves the caller's address with
 * GetIp. When the caller is local, it also accepts the server's own IPv4 address from
 * GetLocalIpAddress. A match returns normally, and anything else throws an EnCodeException with
 * code USER_ERROR.
 */
using System.Linq;
using System.Web;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Logins.Validation
{
    public class IPValidation : ILoginValidationBase
    {
        public void Excute(string connectionString, long eId, string userName, object obj = null)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionString))
            {
                var parms = new SqlDbParameters();
                parms.Add("@eid", eId);
                string sql = "select ipaddr from dbo.Sys_LoginUser where eid=@eid";

                var count = db.QueryFirstOrDefault<string>(sql, parms);

                // An empty or missing ipaddr value means no IP restriction, so the login is
                // allowed.
                if (string.IsNullOrWhiteSpace(count))
                    return;

                var ip = GetIp();

                var ips = count.Split(';');

                if (ip == "::1" || ip == "127.0.0.1" || ip == "localhost")
                {
                    ip = "127.0.0.1";
                    if (ips.Any(a => a.Trim() == ip.Trim() || a.Trim() == GetLocalIpAddress().Trim()))
                        return;
                }

                // Each entry is compared as an exact trimmed string, so a list entry cannot
                // express a range or mask.
                if (ips.Any(a => a.Trim() == ip.Trim()))
                    return;

                throw  new EnCodeException("USER_ERROR",string.Format("当前登录操作员不在允许登录IP地址范围内",userName));
            }
        }

        private string GetIp()
        {
            HttpRequest request = HttpContext.Current.Request;

            // On SaaS, a REMOTEADDR request header takes priority over the socket address.
            if (MasterConfigSettings.IsSaas && request.Headers.ContainsKey("REMOTEADDR"))
            {
                return request.Headers["REMOTEADDR"];

            }
            string ip = request.ServerVariables["REMOTE_ADDR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = "0.0.0.0";
            }
            return ip;
           
        }

        /// <summary>
        /// 获取本机IP地址
        /// </summary>
        /// <returns></returns>
        private string GetLocalIpAddress()
        {
            var addressList = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());

            for (int i = 0; i < addressList.Length; ++i)
            {
                // The first address whose family is InterNetwork (IPv4) wins, and an empty string
                // comes back when the host has none.
                if (addressList[i].AddressFamily.ToString() == "InterNetwork")
                {
                    return addressList[i].ToString();
                }
            }
            return "";
        }
    }
}
