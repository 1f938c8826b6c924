/*
 * Lists the selected ERP operators with the mobile device addresses they may log in from, and
 * saves edited addresses. LoadData reads the operators for the page parameter's EIDs and shows an
 * empty address as a placeholder label meaning any mobile device. Save turns that label back into
 * an empty string before writing each row to Sys_LoginUser inside one transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.OpManage;
using TelriDor.Web.OpManage.Core;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class SetOperatorApp : Core.Pages.ParamsPagerController<SetOperatorAPPPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["data"] = LoadData(pageParams);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public bool Save(IList datas)
        {
            using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                HashObject oneData;
                try
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    // All updates share one transaction, which is committed after the loop. On any
                    // exception the error is logged, the transaction is rolled back and false is
                    // returned.
                    var trans = context.BeginTransaction();
                    for (var i = 0; i < datas.Count; i++)
                    {
                        oneData = (HashObject)datas[i];
                        dbParameters.Add("@eid", oneData["eid"]);
                        // The placeholder label is stored as an empty string. Other values are
                        // trimmed and full-width semicolons are replaced with ASCII ones, so "a；b
                        // " becomes "a;b".
                        dbParameters.Add("@appmacaddress", oneData["appmacaddress"].ToString().ToLower() == "任意移动设备" ? string.Empty : oneData["appmacaddress"].ToString() .Trim().Replace("；", ";"));
                        string sql= "update Sys_LoginUser set appmacaddress = @appmacaddress where EID=@eid";
                        context.Execute(sql, dbParameters, trans);
                    }

                    if (context.HasBeginTransaction())
                    {
                        context.Commit();
                    }

                    return true;
                }
                catch (Exception e)
                {
                    LogWrite.Exception(e);
                    if(context.HasBeginTransaction())
                    {
                        context.Rollback();
                    }

                    return false;
                }

            }
        }

        private OperatorAPPResponse LoadData(SetOperatorAPPPageParam param)
        {
            OperatorAPPResponse res = new OperatorAPPResponse();
            using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                string sql = @"
                        SELECT E.usercode,E.FullName,e.EID,L.appmacaddress
                        FROM Sys_LoginUser L,Bas_Employee E
                        WHERE L.EID = E.EID
                        AND L.isErp=1
                        AND E.EID in (select a from dbo.f_split(@eids,',')) ORDER BY E.UserCode";
          
                // The ids are joined into one comma string, so [3, 7] becomes "3,7", which f_split
                // breaks apart in SQL. Only logins with isErp = 1 are returned, ordered by user
                // code.
                res.Details = context.Query<OperatorAPP>(sql, new { eids = string.Join(",", param.EIDs) }).ToList();
                foreach (var op in res.Details)
                {
                    if (String.IsNullOrWhiteSpace(Convert.ToString(op.APPMacAddress)))
                        op.APPMacAddress = "任意移动设备";
                }
                return res;
            }
        }
    }
    /// <summary>
    /// Page parameters that carry the employee ids chosen for editing.
    /// </summary>
    [Serializable]
    public class SetOperatorAPPPageParam : PageBaseParams
    {
        public List<int> EIDs { get; set; }
    }
}
