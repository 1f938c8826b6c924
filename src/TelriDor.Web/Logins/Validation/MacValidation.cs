/*
 * Checks a login against the operator's allowed MAC addresses stored in Sys_LoginUser. The
 * client's MAC arrives through the obj argument as a string. It is compared case-insensitively
 * with each semicolon-separated entry, and a failure throws an EnCodeException with code
 * USER_ERROR.
 */
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Logins.Validation
{

    public class MacValidation :ILoginValidationBase
    {
        public void Excute(string connectionString, long eId, string userName, object obj = null)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionString))
            {
                var parms = new SqlDbParameters();
                parms.Add("@eid", eId);
                string sql = "select macaddress from  Sys_LoginUser where eid=@eid";
                var count = db.QueryFirstOrDefault<string>(sql, parms);

                // No stored MAC list means no restriction, so the MAC argument is checked only
                // when a list exists.
                if (string.IsNullOrWhiteSpace(count))
                    return;

                var mac = obj as string;

                if (string.IsNullOrWhiteSpace(mac))
                {
                    // The message asks the user to check that the print manager is running and
                    // current.
                    throw new EnCodeException("USER_ERROR", string.Format("当前登录操作员MC地址未能获取到，请检查打印管理器是否启动或是最新版本", userName));
                }

                // Both sides are uppercased and trimmed, so "aa-bb" in the list matches a reported
                // "AA-BB ".
                if (count.Split(';').Any(a => a.ToUpper().Trim() == mac.ToUpper().Trim()))
                    return;

                throw new EnCodeException("USER_ERROR", string.Format("当前登录操作员不在允许登录MAC地址范围内",userName));
            }
        }

        private string GetMac()
        {
            return "";
        }
    }
}
