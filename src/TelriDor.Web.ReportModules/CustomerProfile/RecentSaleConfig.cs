/*
 * Loads the current operator's recent-sales settings for the customer profile and puts them in
 * Context["Config"] for the page. A default row is created the first time.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.CustomerProfile;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    /// <summary>
    /// 客户画像最近销售配置
    /// </summary>
    public class RecentSaleConfig : Page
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
        private CustomerLatelySaleConfigData GetConfigData()
        {
            // The row is looked up by the session operator ID. QueryFirstOrDefault yields null
            // when no row exists.
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters operateID = new SqlDbParameters();
                operateID.Add("@operateid", SessionManager.EID);
                string sql = $"select * from Report_Cus_Config_CustomerRecentSale where eid=@operateid";
                CustomerLatelySaleConfigData configData = ctx.QueryFirstOrDefault<CustomerLatelySaleConfigData>(sql, operateID);
                if (configData == null)
                {
                    configData = new CustomerLatelySaleConfigData();
                    configData.EID = SessionManager.EID;
                    // The insert has no column list, so the four values must match the table's
                    // column order: IsShowDetail, SearchType, SearchRule, EID.
                    sql = $"insert into Report_Cus_Config_CustomerRecentSale values ( @IsShowDetail,@SearchType ,@SearchRule,@EID)";
                    ctx.Execute(sql, configData);
                }
                // Returns either the newly inserted defaults or the stored row, so the page always
                // gets a non-null config.
                return configData;
            }
        }
    }
}
