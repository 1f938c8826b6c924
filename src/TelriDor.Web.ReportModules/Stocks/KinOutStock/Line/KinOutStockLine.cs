/*
 * Controller for the in/out stock total line report. Initialize places a
 * KinOutStockLineDataProvider in the context and applies version-dependent visibility flags. It
 * then reads the Sys_StockInOut_Config row for the session EID to decide whether the in, out,
 * stock and quantity columns are shown, showing all four when there is no row.
 * GetKinOutStockConfigBill separately asks Web_QueryKinOutStockConfig about one bill type and
 * returns true when the answer is 0.
 */
namespace TelriDor.Web.ReportModules.Stocks.KinOutStock.Line
{
    using TelriDor.DbConnection;
    using TelriDor.Web.BaseModules;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.ReportModules.Common.ExpandColumn;
    using System;
    using System.Data;
    using JalviTec.ORM;

    public class KinOutStockLine : ReportBaseController<KinOutStockLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["inOutStockLineDataSource"] = new KinOutStockLineDataProvider(base.pageParams);
            this.ShowT9();
            #region 根据配置决定是否显示入库数量,出库数量,库存
            bool isShowInStock = true, isShowOutStock = true, isShowStock = true, isShowNQty = true;
            // This instance is used only to call GetKinOutStockConfig, which filters on the
            // session EID and not on the page parameters.
            var kinOutStockLineDataProvider = new KinOutStockLineDataProvider(base.pageParams);
            var kinOutStockConfig = kinOutStockLineDataProvider.GetKinOutStockConfig();
            if (kinOutStockConfig != null)
            {
                // Convert.ToBoolean accepts bool values and "True"/"False" text; a DBNull value in
                // any of these columns makes it throw.
                if (!Convert.ToBoolean(kinOutStockConfig["IsShowInStock"]))
                {
                    isShowInStock = false;
                }
                if (!Convert.ToBoolean(kinOutStockConfig["IsShowOutStock"]))
                {
                    isShowOutStock = false;
                }
                if (!Convert.ToBoolean(kinOutStockConfig["IsShowStock"]))
                {
                    isShowStock = false;
                }
                if (!Convert.ToBoolean(kinOutStockConfig["IsShowNQty"]))
                {
                    isShowNQty = false;
                }
            }
            this.Context["showinstock"] = isShowInStock;
            this.Context["showoutstock"] = isShowOutStock;
            this.Context["showstock"] = isShowStock;
            // Quantity columns need both the config flag and the double-unit setting; for example,
            // IsShowNQty true with DoubleUnit off gives false, while shownqty1 follows DoubleUnit
            // alone.
            this.Context["shownqty"] = isShowNQty && UserConfigSetting.DoubleUnit;
            this.Context["shownqty1"] = UserConfigSetting.DoubleUnit;
            #endregion
            this.Context["IsInvoice"] = UserConfigSetting.IsInvoice;
            this.Context["isExport"] = LimitSetting.LIMIT_GOODS_INOUTSTOCK_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_GOODS_INOUTSTOCK_PRINT;
            this.Context["IsDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }

        public override ReportPageInfo GetPageInfo()
        {
            var pageParam = new ReportPageInfo
            {
                PageTitle = "出入库汇总线性表"
            };
            return pageParam;
        }

        /// <summary>
        /// Sets nothing for the S9 version; otherwise innerInStock_v is true, and the S1 or S3
        /// version turns it back to false and sets T3Hide to false.
        /// </summary>
        private void ShowT9()
        {
            if (VersionInfo.IsS9Version())
            {
                return;
            }
            bool v = !VersionInfo.IsS9Version();
            Context["innerInStock_v"] = v;

            if (VersionInfo.IsS1OrS3Version())
            {
                this.Context["T3Hide"] = false;
                Context["innerInStock_v"] = false;
            }

        }

        private bool ConvertUserChecked(bool isNull, bool value)
        {
            if (isNull)
            {
                return !value;
            }
            return value;
        }
        /// <summary>
        /// Returns true only when the procedure's first value is 0; an empty result also yields 0
        /// through QueryFirstOrDefault&lt;int&gt;, so it returns true as well.
        /// </summary>
        public bool GetKinOutStockConfigBill(int billType)
        {
            int intGetshow;
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@EID", SessionManager.EID);
                    param.Add("@billType", billType);
                    intGetshow = context.QueryFirstOrDefault<int>("dbo.Web_QueryKinOutStockConfig", param, context.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (MessageException ex)
                {
                    // Only MessageException is logged and replaced by a generic exception with a
                    // fixed message; any other exception propagates unchanged.
                    Log.Log(TelriDor.LogLevel.Error, ex.Message, ex);
                    throw new Exception("读取用户配置信息失败！");
                }
                if (intGetshow == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

    }
}
