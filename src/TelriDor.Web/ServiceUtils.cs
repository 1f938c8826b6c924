/*
 * Static helpers that build display strings: the product name with its version tag, a fixed
 * app-domain version, a fixed solution name, and a licence summary. GetUserNumInfo first reads the
 * offline flag through GetSysOffline, then opens a second database context to call the Gp_Validate
 * stored procedure for the user count.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web
{
    public static class ServiceUtils
    {
        public static String GetProductName()
        {
            return String.Format("管家婆天通ERP {0}", TelriDor.Web.Core.VersionInfo.ProductTag.ToString());
        }

        public static string GetAppDomainVersion()
        {
            return "5.2.0.0";
        }

        /// <summary>
        /// Returns the subvalue of the sys_sysdata row named 'OffLine'. It returns an empty string
        /// when that row is missing or its value is null.
        /// </summary>
        static string GetSysOffline()
        {
            var subValue = "";
            using (DbConnection.IDbContext conn = IocInstance.Resolve<DbConnection.IDbContextFactory>().Create(""))
            {
                var queryInfo = conn.ExecuteFirstRowSQL("select subvalue from sys_sysdata where subname = 'OffLine'");
                if(queryInfo != null)
                    subValue = (queryInfo["subvalue"] ?? "").ToString();
            }
            return subValue;
        }

        /// <summary>
        /// 获取当前登录用户信息
        /// </summary>
        /// <returns></returns>
        public static string GetUserNumInfo()
        {
            string vipmode = GetSysOffline();
            string vipBank = TelriDor.Versions.TelriDorConditional.VersionTagText();//天通
            using (DbConnection.IDbContext conn = IocInstance.Resolve<DbConnection.IDbContextFactory>().Create(""))
            {
                //总的用户数
                var dbps = new SqlDbParameters();
                dbps.Add("@subNo", 1006);
                // Output parameter: the stored procedure writes the licensed user count into
                // @flag.
                dbps.Add("@flag", 0, DbType.Int32, ParameterDirection.Output);
                conn.Execute("Gp_Validate", dbps, null, null, CommandType.StoredProcedure);
                int numUser = dbps.Get<int>("@flag");
                numUser = numUser == 0 ? 1 : numUser;//无限制就默认为1
                // "1" and "0" pick the first two edition labels. Any other value, including the
                // empty result when the OffLine row is missing, picks the third label, the one
                // tested on the next line.
                string isVer = vipmode == "1" ? "离线版" : vipmode == "0" ? "正式版" : "试用版";//天通
                // That third edition always shows 5 users, whatever Gp_Validate returned.
                numUser = isVer == "试用版" ? 5 : numUser;

                // Example: @flag 0 with vipmode "0" gives 1 and the single-user format. @flag 10
                // with vipmode "1" gives the "10" user format.
                if (numUser == 1)
                {
                    return string.Format("单用户({0}{1}) ", vipBank, isVer);
                }
                else
                {
                    return string.Format("{0}用户({1}{2}) ", numUser, vipBank, isVer);
                }
                
            }
        }

        /// <summary>
        /// 获取方案名称
        /// </summary>
        /// <returns></returns>
        public static string GetSolutionName()
        {
            //天通固定返回
            return "标准解决方案";
        }
    }
}
