/*
 * Backs the page that edits the allowed MAC addresses of selected operators. Initialize loads the
 * ERP logins for the employee ids in the page parameters, ordered by user code, with a blank MAC
 * shown as "any MAC address". Save writes each edited value back to Sys_LoginUser.macaddress in
 * one transaction and turns the placeholder back into an empty string. It logs any failure, rolls
 * back every row and returns false rather than throwing.
 */
using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Logger;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class SetOperatorMacAndDisk : ParamsPagerController<SetOperatorMacAndDiskPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["data"] = LoadData(base.pageParams);
        }

        /// <summary>
        /// 保存设置的信息
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public bool Save(IList datas)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                try
                {
                    IDbTransaction tran = db.BeginTransaction();
                    // Each element is cast to HashObject by the foreach, and one that is not a
                    // HashObject throws, which rolls back the whole save.
                    foreach (HashObject data in datas)
                    {
                        param.Add("@eid", data["eid"]);
                        // A null macaddress is stored as empty, just like the any-MAC placeholder.
                        // Other values are trimmed and full-width semicolons become ';'.
                        param.Add("@macaddress", data["macaddress"] == null || data["macaddress"].ToString().ToLower() == "任意mac地址" ? string.Empty : data["macaddress"].ToString().Trim().Replace("；", ";"));
                        
                        db.Execute("update Sys_LoginUser set macaddress = @macaddress where EID=@eid", param, tran);
                    }

                    if (db.HasBeginTransaction())
                    {
                        db.Commit();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogWrite.Exception(ex);
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    return false;
                }
            }
        }

        private OperatorMacResponse LoadData(SetOperatorMacAndDiskPageParam param)
        {
            OperatorMacResponse operatorMacResponse = new OperatorMacResponse();
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql =@"
                        SELECT E.usercode,E.FullName,e.EID,L.macaddress
                        FROM Sys_LoginUser L,Bas_Employee E
                        WHERE L.EID = E.EID
                        AND L.isErp=1
                        AND E.EID in (select a from dbo.f_split(@eids,',')) ORDER BY E.UserCode";
                // EIDs are joined into a comma list that dbo.f_split splits in SQL. Only logins
                // with isErp=1 are returned.
                operatorMacResponse.Details = db.Query<OperatorMac>(sql, new { eids = String.Join(",", ((SetOperatorMacAndDiskPageParam)param).EIDs) }).ToList();
                foreach (OperatorMac MacAddress in operatorMacResponse.Details)
                {
                    // Convert.ToString turns null into an empty string, so both null and blank
                    // addresses get the placeholder.
                    if (String.IsNullOrWhiteSpace(Convert.ToString(MacAddress.MacAddress)))
                    {
                        MacAddress.MacAddress = "任意MAC地址";
                    }
                }
                return operatorMacResponse;
            }
        }
    }
}
