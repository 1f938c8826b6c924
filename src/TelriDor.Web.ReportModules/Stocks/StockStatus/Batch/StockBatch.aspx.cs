/*
 * Serves the stock batch detail report for a single product and location. StockBatchPageParam
 * captures the session EID and the batch filters. The StockBatch constructor loads the columns
 * this EID may see for "stockStatus". Initialize creates the data provider and decides which batch
 * attributes the page shows (production date, batch number, valid date, free item), combining user
 * settings with the product's costing method and its own Bas_PType flags.
 */
using Galbenia.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using Galbenia.Web.Entity;
using Galbenia.Web.Models;
using Galbenia.Web.Ajax;
using Galbenia;
using System;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Config;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Batch
{
    [System.Serializable]
    public class StockBatchPageParam : PageBaseParams
    {
        public StockBatchPageParam()
        {
            // OperatorId is filled from the session when the object is created, so it reflects
            // whoever is logged in at that point.
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }

        public string SID { get; set; }
        public string KID { get; set; }

        public string KFullName { get; set; }

        /// <summary>
        /// 传为负数的時候可以改变showzerogoods的传值
        /// </summary>
        public int PID { get; set; }
        public string PFullName { get; set; }

        public string ItemID { get; set; }

        public int PSonNum { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public string GoodsNumber { get; set; }

        public string GoodsOrder { get; set; }

        public bool DisplayStop { get; set; }

        /// <summary>
        /// 包含多个情况：
        /// 1、时间点：2015-09
        /// 2、时间段：2015-09-01至2015-12-31
        /// 3、同时含以上两种情况：2015-09至2015-12-31
        /// </summary>
        public string SearchDate { get; set; }

        /// <summary>
        /// 0:只反审核的时候传0，查询的时候，显示所有商品不管库存有没有
        /// </summary>
        public int IsShowQtyZero { get; set; } = 1;
    }

    /// <summary>
    /// 库存批次.
    /// </summary>
    public class StockBatch : ReportBaseController<StockBatchPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["StockBatchDataSource"] = new StockBatchDataProvider(pageParams);
            // When PSonNum is positive, the product is not looked up: the page is treated as
            // costing-1 and the attribute flags come straight from the user settings.
            if (pageParams.PSonNum > 0)
            {
                Context["iscosting1"] = true;
                Context["pfullname"] = pageParams.PFullName;
                Context["kfullname"] = pageParams.KFullName;
                Context["isusedate"] = UserConfigSetting.IfUseProduceDate;
                Context["isusebatch"] = UserConfigSetting.IfUseGoodsNumber;
                Context["isusedateto"] = UserConfigSetting.IfUseValidDate;
                Context["isuseitem"] = UserConfigSetting.IsFreeItem;
            }
            else
            {
                // Costing 1 turns off the date, batch and valid-date columns; the free-item column
                // does not depend on costing.
                int costing = ApplicationUtil.GetCostingByPID(pageParams.PID);
                Context["iscosting1"] = costing == 1;
                Context["pfullname"] = pageParams.PFullName;
                Context["kfullname"] = pageParams.KFullName;
                Context["isusedate"] = UserConfigSetting.IfUseProduceDate && costing != 1;
                // The batch column needs three things: the user setting, the product's own batch
                // flag, and a costing other than 1.
                Context["isusebatch"] = UserConfigSetting.IfUseGoodsNumber && GetIfUseGoodsNumberByPID(pageParams.PID) && costing != 1;
                Context["isusedateto"] = UserConfigSetting.IfUseValidDate && costing != 1;
                Context["isuseitem"] = UserConfigSetting.IsFreeItem && GetIsFreeItemByPID(pageParams.PID);
            }
            //判断打印导出权限
            Context["isPrint"] = LimitSetting.LIMIT_GOODS_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_GOODS_EXPORT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "批次明细"
            };
        }

        /// <summary>
        /// 根据商品ID返回该商品是否启用商品批号
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        private bool GetIfUseGoodsNumberByPID(int PID)
        {
            // True only when the product's IfUseGoodsNum value equals 1.
            bool flag = true;
            string sql = @"SELECT top 1 IfUseGoodsNum FROM dbo.Bas_PType WHERE PID= @pid";
            var p = new SqlDbParameters();
            p.Add("@PID", PID);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                flag = dbContext.ExecuteScalar<int>(sql, p) == 1;
            }
            return flag;
        }

        /// <summary>
        /// 根据商品ID返回该商品是否启用自由项
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        private bool GetIsFreeItemByPID(int PID)
        {
            // True when the product's ItemTypeid is zero or greater; only a negative value turns
            // the free-item column off.
            bool flag = true;
            string sql = @"SELECT top 1 ItemTypeid  FROM dbo.Bas_PType  WHERE PID= @pid";
            var p = new SqlDbParameters();
            p.Add("@PID", PID);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                flag = dbContext.ExecuteScalar<int>(sql, p) >= 0;
            }
            return flag;
        }

        public IPublicAppService PublicAppService { get; }

        public StockBatch() : base()
        {
            PublicAppService = Resolve<IPublicAppService>();
            //获取可见性列
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("stockStatus", SessionManager.EID);
        }
    }
}
