/*
 * Serves the in/out stock summary report page. Initialize stores a KinOutStockDataProvider in the
 * page context, reads the user's saved display flags through a second provider, and passes those
 * flags with version, double-unit, invoice, export and print settings to the client and template
 * context. KinOutStockPageParam carries the date, filter, row-paging and warehouse-column-paging
 * values that the provider sends to its stored procedure. GetKinOutStockConfigBill reads the
 * visibility of a single bill type through its own procedure.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using System;
using System.Data;
using System.Web;

namespace TelriDor.Web.ReportModules.Stocks.KinOutStock.Tree
{
    /// <summary>
    /// 出入库汇总表
    /// </summary>
    [NeedLogin]
    public class KinOutStockList : ReportBaseController<KinOutStockPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The provider keeps this pageParams as its queryParams until SetQueryParams replaces
            // them on later requests.
            this.Context["inOutStockDataSource"] = new KinOutStockDataProvider(base.pageParams);
            ShowT9();
            // All four columns default to shown when the user has no saved settings row.
            bool showInstock = true;
            bool showOutstock = true;
            bool showstock = true;
            bool shownqty = true;
            // A second provider is built only to read the saved settings row.
            DataRow userConfig = new KinOutStockDataProvider(base.pageParams).GetKinOutStockConfig();
            if (userConfig != null)
            {

                // Convert.ToBoolean reads these columns as boolean values or "True"/"False" text,
                // whereas ExpandColumn reads the same columns by lower-cased string comparison.
                if (!System.Convert.ToBoolean(userConfig["IsShowInStock"]))
                {
                    showInstock = false;
                }
                if (!System.Convert.ToBoolean(userConfig["IsShowOutStock"]))
                {
                    showOutstock = false;
                }
                if (!System.Convert.ToBoolean(userConfig["IsShowStock"]))
                {
                    showstock = false;
                }
                if (!System.Convert.ToBoolean(userConfig["IsShowNQty"]))
                {
                    shownqty = false;
                }
            }
            AddClientContext("showT6Cscj", SysDataSetting.IsShowT6Cscj, true);
            AddClientContext("showinstock", showInstock, true);
            AddClientContext("showoutstock", showOutstock, true);
            AddClientContext("showstock", showstock, true);
            // Quantity is shown only with both the saved flag and double units on.
            AddClientContext("shownqty", (shownqty && UserConfigSetting.DoubleUnit), true);
            // Unlike shownqty, shownqty1 reflects only the double-unit setting and ignores the
            // saved quantity flag.
            Context["shownqty1"] = UserConfigSetting.DoubleUnit;
            Context["IsInvoice"] = UserConfigSetting.IsInvoice;
            Context["isExport"] = LimitSetting.LIMIT_GOODS_INOUTSTOCK_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_GOODS_INOUTSTOCK_PRINT;
            Context["IsDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // This uses the same classification rule that makes the provider append the production
            // bill types 703 to 805.
            Context["ShowProduct"] = SysDataSetting.ProdcutClassify == "1"||SysDataSetting.ProdcutClassify=="999";
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_GOODS_InOutStock_SEARCH",
                PageTitle = "出入库汇总表"
            };
        }

        private void ShowT9()
        {
            // On S9 the method returns at once, leaving innerInStock_v, cxs_v and T3Hide unset.
            if (VersionInfo.IsS9Version())
            {
                return;
            }
            // Past the S9 return this always evaluates to true, so innerInStock_v stays true
            // except on S1/S3, where it is set to false below.
            bool isInnerInStockHide = !VersionInfo.IsS9Version();
            Context["innerInStock_v"] = isInnerInStockHide;
            Context["cxs_v"] = UserConfigSetting.CombinAtionProduct;
            if (VersionInfo.IsS1OrS3Version())

            {
                Context["T3Hide"] = false;
                Context["innerInStock_v"] = false;
            }
        }

        /// <summary>
        /// Inverts value only when isNull is set, so (true, true) returns false and (false, true)
        /// returns true.
        /// </summary>
        private bool ConvertUserChecked(bool isNull, bool value)
        {
            if (isNull)
            {
                return !value;
            }
            return value;
        }

        /// <summary>
        /// Same mapping as the config page: a procedure result of 0 means shown.
        /// </summary>
        public bool GetKinOutStockConfigBill(int billType)
        {
            int queryResult;
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Only MessageException is logged and replaced with a generic read-failure
                // exception; any other exception passes up unchanged.
                try
                {
                    SqlDbParameters parms = new SqlDbParameters();
                    parms.Add("@EID", SessionManager.EID);
                    parms.Add("@billType", billType);
                    queryResult = context.QueryFirstOrDefault<int>("dbo.Web_QueryKinOutStockConfig", parms, context.Transaction, null, CommandType.StoredProcedure);
                }
                catch (MessageException ex)
                {
                    base.Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("读取用户配置信息失败！");
                }
                // A result of 0 means the bill type is shown, and any other value means it is
                // hidden.
                if (queryResult == 0)
                {
                    return true;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// The provider is Serializable and stores this object as its queryParams, so this class
    /// carries the attribute too.
    /// </summary>
    [Serializable]
    public class KinOutStockPageParam : PageBaseParams
    {
        public int operatorid { get; set; }
        /// <summary>
        /// Five warehouses per column page unless the client sends another positive size.
        /// </summary>
        public int ColumnPageSize { get; set; } = 5;
        public int ColumnPageIndex { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string parid { get; set; }
        public string KID { get; set; }
        public string PID { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string StockTypeID { get; set; }
        public string Flag { get; set; } = "0";
        public int Print { get; set; }
        public int SID { get; set; }
        /// <summary>
        /// Unit conversion mode sent to the procedure as text, default "3".
        /// </summary>
        public string UnitConvert { get; set; } = "3";
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string EntryCode { get; set; }
        public string ProducingArea { get; set; }
        public string Type { get; set; }
        public string Standard { get; set; }

    }
}
