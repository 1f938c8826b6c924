/*
 * Builds the sales summary detail report page, choosing its page ids, titles, config id and report
 * template ids from the InputType page parameter ("B", "E", "P" or anything else). The constructor
 * loads the visible grid columns for "saleOrder" for the session's EID. Initialize fills the
 * shared Context dictionary with a default date range, user configuration switches, print and
 * export permissions, and a data provider built from the same pageParams. GetUserCodeAndName reads
 * the code and full name of one B, P or E record by id.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System.Linq;
using System.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Sale.SaleTypeGatherDetailBase
{
    public class SaleTypeGatherDetailBase
        : ReportBaseController<SaleTypeGatherDetailBasePagaParams>
    {

        #region override methods
        public override void Initialize()
        {
            base.Initialize();

            Context["style"] = "LabelStyle";
            // A null StartDate falls back to the first day of the month, and a null EndDate falls
            // back to the current date.
            Context["startdate"] =
                pageParams.StartDate ??
                UserConfigSetting.MothFirstDay;
            Context["enddate"] = pageParams.EndDate ?? UserConfigSetting.NowDate;
            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            // The provider gets the same pageParams object, so it queries with the filters this
            // page was opened with.
            Context["saleStatGatherDetailSource"] = new SaleTypeGatherDetailBaseDataProvider(pageParams);
            Context["isthirdpay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["usefreeitem"] = UserConfigSetting.IsFreeItem;
            Context["usegoodsnumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["usecargo"] = UserConfigSetting.mngcargospace;
            Context["useproducate"] = UserConfigSetting.IfUseProduceDate;
            Context["usevaliddate"] = UserConfigSetting.IfUseValidDate;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            // Gridtype 4 sets both the discount and the tax flags, 2 sets only the discount flag,
            // 1 sets only the tax flag, and any other value sets neither.
            Context["discountgridtype"] =
                UserConfigSetting.Gridtype == 2 ||
                UserConfigSetting.Gridtype == 4;
            Context["taxgridtype"] =
                UserConfigSetting.Gridtype == 1 ||
                UserConfigSetting.Gridtype == 4;
            if (pageParams.InputType == "B")
                Context["isBtype"] = true;
            else
                Context["isBtype"] = false;

            Context["PrintButton"] =
                LimitSetting.LIMIT_SALECOLLECTDETAIL_SALE_SEARCH_PRINT;
            Context["ExportButton"] =
                LimitSetting.LIMIT_SALECOLLECTDETAIL_SALE_SEARCH_EXPORT;

            // Goods images and double units are only offered when InputType is "P".
            Context["showGoodsImg"] = pageParams.InputType == "P" && UserConfigSetting.PrintGoodsPic;

            Context["ReportSettingsDoubleUnit"] = (UserConfigSetting.DoubleUnit && pageParams.InputType == "P");

            // 客户、供应商类型
            Context["isDealBCustomer"] = pageParams.InputType == "P" || pageParams.InputType == "B";
            // 供应商
            Context["isBCustomer"] = (pageParams.InputType == "P" || pageParams.InputType == "B") && UserConfigSetting.UsedThirdPartyPay;
        }

        public SaleTypeGatherDetailBase()
        {
            var publicAppService = Resolve<IPublicAppService>();

            // This runs in the constructor, before Initialize, so DtColumns is set before any
            // override uses it.
            DtColumns = publicAppService.GetReportGridVisibleControlRight("saleOrder", (SessionManager.EID));
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var configId = base.InitConfigId(entity);

            // Every branch replaces the base result, which is only computed for its side effects.
            // Any value other than "P" or "E", including "B" or null, gives the client id. For
            // example, "E" returns "LIMIT_EMPLOYEECOLLECTDETAIL_SALE_SEARCH_0".
            if (pageParams.InputType == "P")
            {
                configId = "LIMIT_SALECOLLECTDETAIL_SALE_SEARCH";
            }
            else if (pageParams.InputType == "E")
            {
                configId = "LIMIT_EMPLOYEECOLLECTDETAIL_SALE_SEARCH";
            }
            else
            {
                configId = "LIMIT_CLIENT_SALECOLLECTDETAIL_SALE_SEARCH";
            }

            return $"{configId}_0";
        }

        public override ReportPageInfo GetPageInfo()
        {
            // This check runs first, so a non-menu page always gets PageID "123", whatever its
            // InputType.
            if (!pageParams.IsMenu)
            {
                return new ReportPageInfo() { PageID = "123", PageTitle = "销售汇总明细表", ReportName = "销售汇总明细表" };
            }
            if (pageParams.InputType == "B")
            {
                return new ReportPageInfo() { PageID = "LIMIT_CLIENT_SALECOLLECTDETAIL", PageTitle = "客户销售汇总明细表", ReportName = "销售汇总明细表" };
            }
            else if (pageParams.InputType == "E")
            {
                return new ReportPageInfo() { PageID = "LIMIT_EMPLOYEECOLLECTDETAIL", PageTitle = "职员销售汇总明细表", ReportName = "销售汇总明细表" };
            }
            else
            {
                return new ReportPageInfo() { PageID = "LIMIT_SALECOLLECTDETAIL", PageTitle = "商品销售汇总明细表", ReportName = "销售汇总明细表" };
            }
        }
        #endregion

        #region ajax call

        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Hands the bill type straight to SelectorUtilsService and returns its result.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion

        #region 按数据源区分ReportID

        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            var reportIDList = base.GetPageConfigID(pageConfigID);
            // For "B", key "376" is only remapped if it is present. For "E", the indexer
            // assignment also adds the key when it is missing. Any other type returns the base
            // mapping unchanged.
            if (pageParams.InputType == "B")
            {
                if (reportIDList.Keys.Contains("376"))
                {
                    reportIDList["376"] = "377";
                }
            }
            else if (pageParams.InputType == "E")
            {
                reportIDList["376"] = "379";
            }
            return reportIDList;
        }

        #endregion 按数据源区分ReportID
        /// <summary>
        /// Returns a pair of empty strings when inputType is not B, P or E, or when no row matches.
        /// </summary>
        private Tuple<string, string> GetUserCodeAndName(string id, string inputType)
        {
            string sql = string.Empty;
            if (inputType == "B")
            {
                sql = "SELECT usercode,fullname FROM dbo.Bas_Btype WHERE BID = @id";
            }
            if (inputType == "P")
            {
                sql = "SELECT usercode,fullname FROM dbo.Bas_Ptype WHERE PID = @id";
            }
            if (inputType == "E")
            {
                sql = "SELECT usercode,fullname FROM dbo.Bas_employee WHERE EID = @id";
            }
            // The sql stays empty for unknown types, so no connection is opened.
            if (!sql.IsNullOrWhiteSpace())
            {
                using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var param = new SqlDbParameters();
                    // The id is bound as a parameter rather than joined into the SQL text.
                    param.Add("@id", id);
                    var item = conn.QueryFirstOrDefault(sql, param);
                    // The dynamic row's member names must match the selected column names usercode
                    // and fullname.
                    if (item != null) { return new Tuple<string, string>(item.usercode, item.fullname); }
                }
            }
            return new Tuple<string, string>("", "");
        }
    }
}
