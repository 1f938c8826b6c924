/*
 * Loads the current operator's recent-visit settings for the customer profile and places them in
 * Context["Config"]. Defaults are inserted when nothing is stored.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.CustomerProfile;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    /// <summary>
    /// 客户画像最近外访配置
    /// </summary>
    public class VisitConfig : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Config"] = GetConfigData();
        }
        /// <summary>
        /// 获取配置数据
        /// </summary>
        /// <returns></returns>
        private CustomerVisitConfigData GetConfigData()
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters operateID = new SqlDbParameters();
                operateID.Add("@operateid", SessionManager.EID);
                string sql = $"select * from Report_Cus_Config_CustomerVisit where eid=@operateid";
                CustomerVisitConfigData configData = ctx.QueryFirstOrDefault<CustomerVisitConfigData>(sql, operateID);
                if (configData == null)
                {
                    // The defaults are SearchType 0 (this month) with null custom start and end
                    // dates. EID is set from the session.
                    configData = new CustomerVisitConfigData();
                    configData.EID = SessionManager.EID;
                    // There is no column list, so the values must follow the table's order:
                    // SearchType, StartDate, EndDate, EID.
                    sql = $"insert into Report_Cus_Config_CustomerVisit values (@SearchType ,@StartDate ,@EndDate ,@EID)";
                    ctx.Execute(sql, configData);
                }
                return configData;
            }
        }
    }
}
