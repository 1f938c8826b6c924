/*
 * Reads and saves, for each report type, three flags in Report_StockConfig that say whether goods,
 * workshop and subcontract stock are counted. Initialize calls GetConfig with the page's
 * ReportType and copies the flags into Context. SaveStockconfig updates the row for a report type
 * or inserts it, inside a transaction, and on failure it logs the error and rolls back without
 * rethrowing.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using System.Data.Common;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockDoneCompute
{
    public class StockDoneConfig : ReportBaseController<StockDoneConfig.StockDoneConfigPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            // These starting values never reach Context unchanged, because GetConfig assigns all
            // three flags on every path.
            bool includeGoodsStock = true;
            bool includeWorkShopStock = true;
            bool includeSubcontracStock = true;
            GetConfig(ref includeGoodsStock, ref includeWorkShopStock, ref includeSubcontracStock);
            this.Context["includegoodsstock"] = includeGoodsStock;
            this.Context["includeworkshopstock"] = includeWorkShopStock;
            this.Context["includesubcontractstock"] = includeSubcontracStock;
        }

        //读取库存设置
        [WebMethod]
        public void GetConfig(ref bool includeGoodsStock, ref bool includeWorkShopStock, ref bool includeSubcontracStock)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParams = new SqlDbParameters();
                // The filter uses the page's own pageParams.ReportType, not a value passed to this
                // method.
                dbParams.Add("@reporttype", pageParams.ReportType);

                // TOP 1 takes at most one settings row, and a null result means no row exists for
                // this report type.
                var stockDoneConfig = dbContext.SelectFirstRow(@"SELECT TOP 1 includegoodsstock,includeworkshopstock,includesubcontractstock FROM dbo.Report_StockConfig WHERE ReportType=@reporttype ", dbParams);
                if (null == stockDoneConfig)
                    stockDoneConfig = new HashObject();

                // With no stored row the defaults are goods stock only: workshop and subcontract
                // are false. This differs from the true fallback used below when a row exists.
                if (null == stockDoneConfig || stockDoneConfig.Count == 0)
                {
                    includeGoodsStock = true;
                    includeWorkShopStock = false;
                    includeSubcontracStock = false;
                }
                else
                {
                    // When a row exists, each flag is read with true passed as the fallback value
                    // to GetValue.
                    includeGoodsStock = stockDoneConfig.GetValue<bool>("includegoodsstock", true);
                    includeWorkShopStock = stockDoneConfig.GetValue<bool>("includeworkshopstock", true);
                    includeSubcontracStock = stockDoneConfig.GetValue<bool>("includesubcontractstock", true);
                }
            }
        }

        //保存库存设置
        [WebMethod]
        public void SaveStockconfig(StockDoneConfigPageParams pageParams)
        {
            // The parameter is named pageParams and hides the page's field of the same name, so
            // the report type and flags saved here all come from the caller's argument.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // A transaction is opened only if the context does not already have one, so
                    // the update or insert and the commit run as one unit.
                    if (!dbContext.HasBeginTransaction())
                    {
                        dbContext.BeginTransaction();
                    }

                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@reporttype", pageParams.ReportType);
                    dbParams.Add("@IncludeGoodsStock", pageParams.IncludeGoodsStock);
                    dbParams.Add("@IncludeWorkShopStock", pageParams.IncludeWorkShopStock);
                    dbParams.Add("@IncludeSubcontractStock", pageParams.IncludeSubcontractStock);

                    // The update-or-insert keeps one row per ReportType whenever it is written
                    // through this method. Each save sets LastUpdateTime to the database server's
                    // time.
                    dbContext.Execute(@" IF EXISTS(SELECT TOP 1 1 FROM dbo.Report_StockConfig WHERE ReportType=@reporttype)
                    BEGIN
		                UPDATE dbo.Report_StockConfig
		                SET LastUpdateTime=GETDATE(),
			                IncludeGoodsStock=@IncludeGoodsStock,
			                IncludeWorkShopStock=@IncludeWorkShopStock,
                            IncludeSubcontractStock=@IncludeSubcontractStock
		                WHERE ReportType=@reporttype
                    END
                    ELSE
                    BEGIN
		                INSERT INTO dbo.Report_StockConfig
		                        ( ReportType ,
		                          LastUpdateTime ,
		                          IncludeGoodsStock,
                                  IncludeWorkShopStock,
                                  IncludeSubcontractStock
		                        )
		                VALUES  ( @reporttype , 
		                          GETDATE() , 
		                          @IncludeGoodsStock,
                                  @IncludeWorkShopStock,
                                  @IncludeSubcontractStock
		                        )
                    END", dbParams, dbContext.Transaction, null, CommandType.Text);

                    // The commit runs only if a transaction is open. Without it the changed row
                    // would be lost when the context is disposed.
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Commit();
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and any open transaction is rolled back. The method then
                    // returns normally, so the caller gets no sign that the save failed.
                    var msg = IocInstance.Log.Error("保存齐套库存设置异常：" + ex.Message);
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                    }

                }
            }
        }
     
        //获取页面信息
        public override ReportPageInfo GetPageInfo()
        {
            // Returns a page info object with no values set.
            return new ReportPageInfo { };
        }

        //库存设置参数
        [Serializable]
        public class StockDoneConfigPageParams : PageBaseParams
        {
            /// <summary>
            /// 是否包括配件库存
            /// </summary>
            public bool IncludeGoodsStock { get; set; }
            /// <summary>
            /// 是否包括车间库存
            /// </summary>
            public bool IncludeWorkShopStock { get; set; }
            /// <summary>
            /// 是否包括委外库存
            /// </summary>
            public bool IncludeSubcontractStock { get; set; }
            /// <summary>
            /// 报表类型
            /// </summary>
            public int ReportType { get; set; }
        }
    }
}
