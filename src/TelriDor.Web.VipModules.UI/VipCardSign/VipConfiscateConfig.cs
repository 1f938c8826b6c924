/*
 * Backs the per-operator settings for reporting a VIP card lost on a member's behalf. Initialize
 * loads the logged-in operator's saved employee, store and department, with their names, into
 * Context["data"]. Save writes the three ids through QP_Gp_SaveVipConfiscateConfig. Both methods
 * key the settings by the session EID.
 */
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.VipModules.UI.VipCardSign.DataSource;
using System;

namespace TelriDor.Web.VipModules.UI.VipCardSign
{
    /// <summary>
    /// VIP会员代卡挂失配置
    /// </summary>
    public class VipConfiscateConfig : DbPage
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["data"] = GetCzData();
        }

        /// <summary>
        /// 获取挂失人信息
        /// </summary>
        private IHashObject GetCzData()
        {
            // The LEFT JOINs keep the settings row even when an id has no match, in which case
            // that name is null.
            string strSql = @"SELECT   a.EID ,
                                    a.SID ,
                                    a.DID ,
                                    e.fullname AS efullname ,
                                    s.fullname AS sfullname ,
                                    d.fullname AS dfullname
                                    FROM    dbo.Bas_VipConfiscateConfig a
                                    LEFT JOIN dbo.Bas_Employee e ON a.EID = e.EID
                                    LEFT JOIN dbo.Bas_SType s ON a.SID = s.SID
                                    LEFT JOIN dbo.Bas_Department d ON a.DID = d.DID
                                    where operatorid=@userid";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@userid", SessionManager.EID);
                IHashObjectList list = context.Select(strSql, parms);
                // Returns null when the operator has no saved settings. If several rows exist,
                // only the first is used.
                if (list.Count == 0)
                {
                    return null;
                }
                else
                {
                    return list[0];
                }
            }
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int Save(IHashObject data)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@operatorid", SessionManager.EID);
                // The ids are passed as received from the client, without conversion.
                parms.Add("@eid", data["eid"]);
                parms.Add("@sid", data["sid"]);
                parms.Add("@did", data["did"]);
                try
                {
                    context.ExecuteNonQueryProcedure("QP_Gp_SaveVipConfiscateConfig", parms);
                }
                catch (Exception)
                {

                    // The procedure's error is replaced by a generic message. On success the
                    // method always returns 0.
                    throw new Exception("保存失败！");
                }
                return 0;
            }
        }
    }
}
