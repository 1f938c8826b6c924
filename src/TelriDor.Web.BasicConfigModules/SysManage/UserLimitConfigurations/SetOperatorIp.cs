/*
 * Backs the page that edits the allowed login IPs of selected operators. Initialize loads the ERP
 * logins for the employee ids in the page parameters: user code, name, EID and IP, ordered by user
 * code, with a blank IP shown as "any IP address". Save writes each edited IP back to
 * Sys_LoginUser in one transaction and turns that placeholder back into an empty string, so "no
 * restriction" survives the round trip. It returns false instead of throwing when anything fails.
 */
using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class SetOperatorIp : ParamsPagerController<SetOperatorIpBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["data"] = LoadData(base.pageParams);

        }
        /// <summary>
        /// 保存设置的信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public bool Save(IList data)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                try
                {
                    IDbTransaction tran = db.BeginTransaction();
                    HashObject vo;

                    // Every element must be a HashObject with eid and ipaddr keys. A null ipaddr
                    // throws, which rolls back all rows.
                    for (int i = 0; i < data.Count; i++)
                    {
                        vo = (HashObject)data[i];
                        param.Add("@eid", vo["eid"]);
                        param.Add("@IpAddr", vo["ipaddr"].ToString().ToLower() == "任意ip地址" ? string.Empty : (vo["ipaddr"].ToString()).Trim().Replace("；", ";"));

                        db.Execute("update Sys_LoginUser set IpAddr = @IpAddr where EID=@eid", param, tran);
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
        private OperatorIPResponse LoadData(SetOperatorIpBasePageParam param)
        {
            OperatorIPResponse operatorIpResponse = new OperatorIPResponse();
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql =@"
                        SELECT E.usercode,E.FullName,e.EID,L.ipaddr
                        FROM Sys_LoginUser L,Bas_Employee E
                        WHERE L.EID = E.EID
                        AND L.isErp=1
                        AND E.EID in (select a from dbo.f_split(@eids,',')) ORDER BY E.UserCode";
                // EIDs are joined into a comma list that dbo.f_split splits in SQL. Only logins
                // with isErp=1 are returned.
                operatorIpResponse.Details = db.Query<OperatorIP>(sql, new { eids = String.Join(",", ((SetOperatorIpBasePageParam)param).EIDs) }).ToList();
                foreach (OperatorIP ip in operatorIpResponse.Details)
                {
                    if (String.IsNullOrWhiteSpace(Convert.ToString(ip.IPAddr)))
                    {
                        ip.IPAddr = "任意IP地址";
                    }
                }
                return operatorIpResponse;
            }
        }
    }
}
