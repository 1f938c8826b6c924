/*
 * Loads the current operator's top-selling chart settings for the customer profile and exposes
 * them as Context["Config"]. A default row is inserted the first time.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.CustomerProfile;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    /// <summary>
    /// 客户画像销售TOP 图形配置
    /// </summary>
    public class SaleTopConfig : Page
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
        private CustomerSaleTopConfigData GetConfigData()
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters operateID = new SqlDbParameters();
                operateID.Add("@operateid", SessionManager.EID);
                string sql = $"select * from Report_Cus_Config_CustomerSaleTop where eid=@operateid";
                CustomerSaleTopConfigData configData = ctx.QueryFirstOrDefault<CustomerSaleTopConfigData>(sql, operateID);
                if (configData == null)
                {
                    // A new object has ChartStyle 0, SearchType 0 (top five), SearchRule 0 (amount
                    // descending) and an empty NotChartSelect. Only EID is set before the insert.
                    configData = new CustomerSaleTopConfigData();
                    configData.EID = SessionManager.EID;
                    // This insert names its columns, so it does not depend on the table's column
                    // order.
                    sql = $"insert into Report_Cus_Config_CustomerSaleTop ( ChartStyle,SearchType ,SearchRule,EID,NotChartSelect) values ( @ChartStyle,@SearchType ,@SearchRule,@EID,@NotChartSelect)";
                    ctx.Execute(sql, configData);
                }
                return configData;
            }
        }
    }
}
