/*
 * Builds the batch-detail report page for one product at one subcontract party. It stores a data
 * provider built from the page parameters in the view context. It then reads the product's
 * settings from Bas_PType to decide which columns the view shows: production date, batch number,
 * expiry date and free item. It also passes on the print and export permissions. The costing
 * method is read first, because a costing method of 1 hides the date, batch and expiry columns.
 * Each product lookup opens and disposes its own database context.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Other.Batch
{
    [NeedLogin]
    public class SubcontractMaterialBatchDetail : ReportBaseController<SubcontractMaterialBatchDetailPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            this.Context["StockBatchDataSource"] = new SubcontractMaterialBatchDetailDataProvider(pageParams);

            //商品成本核算方式
            int iscosting = GetCostingByPid(pageParams.PId);
            // Only a costing method of 1 gives true; 2, or -1 for a product that was not found,
            // gives false.
            this.Context["iscosting1"] = iscosting == 1 ? true : false;
            this.Context["pfullname"] = pageParams.PFullName;

            this.Context["dealbfullname"] = pageParams.DealBFullName;

            // With IfUseProduceDate on and costing method 1 the column is hidden; with costing
            // method 2 it is shown.
            this.Context["isusedate"] = UserConfigSetting.IfUseProduceDate && iscosting != 1;//是否启用生产日期
            // Three conditions must all hold: the global setting is on, the product's
            // IfUseGoodsNum is 1, and costing is not 1. Short-circuiting means the product lookup
            // runs only when the global setting is on.
            this.Context["isusebatch"] = UserConfigSetting.IfUseGoodsNumber && GetIfUseGoodsNumberByPID(pageParams.PId) && iscosting != 1; //是否启用批号
            this.Context["isusedateto"] = UserConfigSetting.IfUseValidDate && iscosting != 1;//是否启用有效期
            // Unlike the date and batch flags, the free-item flag ignores the costing method.
            this.Context["isuseitem"] = UserConfigSetting.IsFreeItem && GetIsFreeItemByPID(pageParams.PId); //是否启用自由项
            this.Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALLIST_PRINT;
            this.Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALLIST_EXPORT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }

        /// <summary>
        /// Returns true only when the first IfUseGoodsNum value read for the product equals 1; the
        /// initial true is always overwritten by the query result.
        /// </summary>
        private bool GetIfUseGoodsNumberByPID(string pid)
        {
            bool result = true;
            string sql = "SELECT top 1 IfUseGoodsNum FROM dbo.Bas_PType WHERE PID= @pid";
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@PID", pid);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                result = dbContext.ExecuteScalar<int>(sql, p) == 1;
            }
            return result;
        }

        /// <summary>
        /// 获取商品成本核算方式
        /// <para>1:移动加权平均 2：参考成本</para>
        /// <para>-1表示没有找到相关商品</para>
        /// </summary>
        /// <param name="pid">商品id</param>
        /// <returns></returns>
        public static int GetCostingByPid(string pid)
        {
            // Stays -1 when no Bas_PType row matches the pid; otherwise it takes the row's
            // CostingMethod.
            int cost = -1;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pic = new SqlDbParameters();
                pic.Add("@pid", pid);
                var o = dbContext.QueryFirstOrDefault("SELECT CostingMethod FROM dbo.Bas_PType WHERE pid=@pid", pic);
                if (o != null)
                {
                    cost = o.CostingMethod;
                }
            }
            return cost;
        }

        private bool GetIsFreeItemByPID(string pid)
        {
            bool result = true;
            string sql = "SELECT top 1 ItemTypeid  FROM dbo.Bas_PType  WHERE PID= @pid";
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@PID", pid);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Any ItemTypeid of zero or more counts as free items enabled; only a negative
                // value gives false.
                result = dbContext.ExecuteScalar<int>(sql, p) >= 0;
            }
            return result;
        }
    }
}
