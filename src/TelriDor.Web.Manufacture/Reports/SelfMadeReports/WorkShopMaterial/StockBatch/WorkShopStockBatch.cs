/*
 * Sets up the workshop material batch stock report for one material and warehouse. It places an
 * in-memory data provider and the material and warehouse names into the page context. It looks up
 * the material's costing method and its batch and free-item settings in Bas_PType. It combines
 * these with user configuration to decide which batch, date and free-item columns appear.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;

using TelriDor.DbConnection;
using  TelriDor.Web.FrameWorks;
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.StockBatch
{
    /// <summary>
    /// 自制件车间物料批次库存表
    /// </summary>
    
    public class WorkShopStockBatch : ReportBaseController<WorkShopStockBatchPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["StockBatchDataSource"] = new WorkShopStockBatchDataProvider(pageParams);

            // Looked up once and reused for every flag below. It is -1 when the material has no
            // row.
            int Costing = GetCostingByPID(pageParams.PID);

            // When the costing method is 1, the produce date, batch and valid date flags below are
            // all false.
            Context["iscosting1"] = (Costing == 1);

            Context["pfullname"] = pageParams.PFullName;
            Context["kfullname"] = pageParams.WFullName;
            Context["isusedate"] = (Config.UserConfigSetting.IfUseProduceDate && !(Costing == 1));
            Context["isusebatch"] = (Config.UserConfigSetting.IfUseGoodsNumber && GetIfUseGoodsNumberByPID(pageParams.PID) && !(Costing == 1));
            Context["isusedateto"] = (Config.UserConfigSetting.IfUseValidDate && !(Costing == 1));
            Context["isuseitem"] = (Config.UserConfigSetting.IsFreeItem && GetIsFreeItemByPID(pageParams.PID));

            Context["isPrint"] = Config.LimitSetting.LIMIT_WORKSHOPMATERIALLIST_PRINT;
            Context["isExport"] = Config.LimitSetting.LIMIT_WORKSHOPMATERIALLIST_EXPORT;
        }

        /// <summary>
        /// Reads IfUseGoodsNum from the first Bas_PType row for the PID. It returns true only when
        /// that value equals 1.
        /// </summary>
        private bool GetIfUseGoodsNumberByPID(int PID)
        {
            bool ret = true;

            string sql = "SELECT top 1 IfUseGoodsNum FROM dbo.Bas_PType WHERE PID= @pid";
            var dbParams = new DbConnection.SqlDbParameters();
            dbParams.Add("@PID", PID);

            // The factory comes from the IoC container, because this controller has no
            // provider-owned DbContextFactory.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                ret = dbContext.ExecuteScalar<int>(sql, dbParams) == 1;
            }

            return ret;
        }

        /// <summary>
        /// 根据料品得到核算方式
        /// </summary>
        public static int GetCostingByPID(int pid)
        {
            int costingMethod = -1;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParameters = new DbConnection.SqlDbParameters();
                dbParameters.Add("@pid", pid);

                var ptypeCostingMethod = dbContext.QueryFirstOrDefault("SELECT CostingMethod FROM dbo.Bas_PType WHERE pid=@pid", dbParameters);
                if (ptypeCostingMethod != null)
                {
                    costingMethod = ptypeCostingMethod.CostingMethod;
                }
            }

            return costingMethod;
        }

        /// <summary>
        /// Returns true when the first matching row's ItemTypeid is 0 or greater.
        /// </summary>
        private bool GetIsFreeItemByPID(int PID)
        {
            bool ret = true;

            string sql = "SELECT top 1 ItemTypeid  FROM dbo.Bas_PType  WHERE PID= @pid";
            var dbParams = new DbConnection.SqlDbParameters();
            dbParams.Add("@PID", PID);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                ret = dbContext.ExecuteScalar<int>(sql, dbParams) >= 0;
            }

            return ret;
        }

        /// <summary>
        /// Returns a page info with no page ID or title set.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }
    }
}
