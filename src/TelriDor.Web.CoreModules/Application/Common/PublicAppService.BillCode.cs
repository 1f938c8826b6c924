/*
 * Decides whether a bill needs a code and produces one, using Sys_CodeConfig, Sys_Userconfig and a
 * manager lookup function over connections from _dbConnectionFacotry. IfReGetBillCode and
 * IfAutoBillCode read the code configuration for a bill type to decide whether a code should be
 * generated or regenerated. GetBillCode gets the code from the Gp_GetBillCode stored procedure
 * through an output parameter. IsEmployeeOper checks a person against a branch. Each method opens
 * and disposes its own connection, so they share no state and can be called in any order.
 */
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.IServices.CodeConfigs.DTO;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService: IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 对于单据的操作，比如加入/踢出购物车，来生成单据编码的更改状态，判断是否需要重新生成单据编码
        /// </summary>
        private bool IfReGetBillCode(int billtype, string triggerName)
        {
            // The fixed branch trigger name returns true when UserConfigSetting.IfSType is set,
            // without querying the database.
            if (triggerName == "分支机构" && UserConfigSetting.IfSType)
            {
                return true;
            }
            string sql = "SELECT * FROM Sys_CodeConfig WHERE billtype=@billtype";
            using (var db = this._dbConnectionFacotry.Create())
            {
                var list = db.Query(sql, new { billtype });
                // Splits triggerName on '|' and drops empty pieces, so "A||B" gives {A, B}; a null
                // or empty name gives an empty set, and the method then returns false.
                var triggerNames = new HashSet<string>((triggerName ?? string.Empty).Split('|').Where(item => !string.IsNullOrEmpty(item)));
                foreach (var item in list)
                {
                    // Each row is enumerated as column name/value pairs, so a string value in any
                    // column of any row for this bill type that equals a trigger name means the
                    // code must be regenerated.
                    foreach (dynamic info in item)
                    {
                        if (info.Value is string && triggerNames.Contains(info.Value))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        private string CheckBillInfo(BillType billType, int InputOption, int OutputOption)
        {
            // Passes both options unchanged to BillType.BillSettings and returns its result as is.
            return billType.BillSettings(InputOption, OutputOption);
        }

        /// <summary>
        /// 检测是否为新建
        /// </summary>
        private bool IfAutoBillCode(int billType)
        {
            using (var db = this._dbConnectionFacotry.Create())
            {
                var value = db.Query("SELECT TOP 1 value FROM Sys_Userconfig WHERE ConfigName='BillCodeConfig'").FirstOrDefault();
                // Without a BillCodeConfig row, automatic coding is off; with one, its value must
                // be "1" and the bill type needs at least one Sys_CodeConfig row.
                if (value == null)
                {
                    return false;
                }
                var codecofings = db.Query("SELECT TOP 1 * FROM Sys_CodeConfig WHERE BillType=@billType", new { billType }).ToList();
                if (codecofings.Count > 0 && (value.value == "1"))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// 调用sql server存储过程，生成单据编号
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="szMonth">月份简写</param>
        /// <param name="szDay">每月天数简写</param>
        /// <param name="billdate">单据日期</param>
        /// <param name="szBillFlag">单据标记列表</param>
        /// <param name="sid">分支机构</param>
        /// <param name="billNumberId">单据类型对象Id</param>
        /// <param name="dfullname">对应供应商Id</param>
        /// <param name="markerName">创建人</param>
        /// <param name="dealBFullName">经手人</param>
        public string GetBillCode(int billType, string szMonth, string szDay, string billdate
            , string szBillFlag, int sid, long billNumberId, string dfullname, string markerName = "", string dealBFullName = "", bool needUpdateCodeSeed = false)
        {
            string result = string.Empty;

            var ps = new SqlDbParameters();
            // @BCode is an output parameter that Gp_GetBillCode fills; it is read only after the
            // procedure has run.
            ps.Add("@BCode", string.Empty, DbType.String, ParameterDirection.Output);
            ps.Add("@BType", billType);
            ps.Add("@Month", szMonth);
            ps.Add("@Day", szDay);
            ps.Add("@BillDate", billdate);
            ps.Add("@BillFlag", szBillFlag);
            ps.Add("@sid", sid);
            ps.Add("@DFullName", dfullname);
            ps.Add("@CEFullName", markerName);
            ps.Add("@DealBFullName", dealBFullName);
            ps.Add("@BillNumberId", billNumberId);
            ps.Add("@needUpdateCodeSeed", needUpdateCodeSeed);
            using (var db = this._dbConnectionFacotry.Create())
            {
                var list = db.Query("Gp_GetBillCode", ps, null, true, null, CommandType.StoredProcedure);
                // Returns whatever the procedure wrote to @BCode; the rows returned by the query
                // itself are not used.
                result = ps.Get<string>("@BCode");
                return result;
            }
        }        

        /// <summary>
        /// 判断当前eid（人员id）是否为did（分支机构id）的人员
        /// </summary>
        private bool IsEmployeeOper(int did, int eid)
        {
            // Counts the ids returned by F_GetAllManagerBaseTypeId for the person that equal did.
            string sql = $"SELECT COUNT(id) as count FROM F_GetAllManagerBaseTypeId('',9,@UserId) WHERE id =@did";

            using (var db = this._dbConnectionFacotry.Create())
            {
                dynamic info = db.Query(sql, new { UserId = eid, did }).FirstOrDefault();
                if (info == null)
                {
                    return false;
                }
                else
                {
                    // Any nonzero count converts to true, so one or more matches means did is
                    // among the ids returned for eid.
                    int count = Convert.ToInt32(info.count);
                    return Convert.ToBoolean(count);
                }
            }
        }
    }
}
