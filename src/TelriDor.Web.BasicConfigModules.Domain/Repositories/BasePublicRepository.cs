/*
 * Shared checks for base records, run through stored procedures. A problem is reported by throwing
 * an exception, not by a return value. CheckAllowAddChildClass opens and disposes its own context.
 * CheckSType runs its queries on the caller's context and inside the caller's transaction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories
{
    //跨模块使用或者程序内部使用 把它设置为内部类 不对外暴露

    /**
     * 档案的公共方法
     **/ 
    internal class BasePublicRepository
    {
        #region 判断停用档案
        /// <summary>
        /// Runs Gp_BaseInfoCheck for the parent id with type "bas_Btype" and mode 0. Nothing is
        /// returned, so the check only has an effect if the procedure raises an error.
        /// </summary>
        public static void CheckAllowAddChildClass(IDbContextFactory dbContextFacotry, string parid)
        {
            try
            {
                using (var dbContext = dbContextFacotry.Create())
                {

                    var baseInfoType = "bas_Btype";
                    var procName = "Gp_BaseInfoCheck";

                    var parames = new SqlDbParameters();
                    parames.Add("@baseinfotype", baseInfoType);
                    parames.Add("@typeid", parid);
                    parames.Add("@mode", 0);

                    dbContext.Execute(procName, param: parames, commandType: CommandType.StoredProcedure);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including one the procedure raises on purpose, reaches callers
                // wrapped in UnknownErrorException.
                throw new UnknownErrorException(ex);
            }
        }
        #endregion
        /// <summary>
        /// 检查分支机构
        /// </summary>
        /// <returns></returns>
        public static void CheckSType(IDbContext dbContext, string sfullnames, string sids)
        {
            // Each string picks its own separator: ';' if it contains one, otherwise ','. For
            // example, "A;B" with "1,2" still splits into two names and two ids.
            string[] sIDNames = sfullnames.Contains(";") ? sfullnames.Split(';') : sfullnames.Split(',');
            // When the branch setting is off, the method does nothing.
            if (UserConfigSetting.IfSType)
            {
                if (string.IsNullOrEmpty(sids))
                {
                    throw new BasicException("录单时必须填写分支机构信息，请确认后重试！");
                }
                if (sids != string.Empty)
                {
                    string[] sids2 = sids.Contains(";") ? sids.Split(';') : sids.Split(',');//分支机构的ID
                    int i = 0;
                    // Each id is paired with the name at the same position in sfullnames, and i
                    // tracks that position. If id "7" is second, the error message shows the
                    // second name.
                    foreach (string str in sids2)
                    {
                        var param = new SqlDbParameters();
                        param.Add("@SID", str);
                        param.Add("@EID", SessionManager.EID);
                        // The query runs in the caller's current transaction, and it is scoped to
                        // the session's EID. A null row means the branch is rejected.
                        dynamic checkStypeResult = dbContext.QueryFirstOrDefault("Web_QueryStypeValid", param, dbContext.Transaction, commandType: CommandType.StoredProcedure);//查询机构是否存在
                        if (checkStypeResult == null)
                        {
                            throw new BasicException(string.Format("[ {0} ] 不是一个有效的分支机构，或者该分支机构不在您的管辖范围内！", sIDNames[i]));
                        }
                        i++;
                    }
                }
                return;
            }
        }
    }
}
