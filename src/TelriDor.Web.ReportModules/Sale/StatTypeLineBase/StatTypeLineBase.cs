/*
 * Sets up a sales statistics line report whose captions, permission flags, titles and config key
 * all switch on pageParams.InputType: "P" for goods, "E" for employees, "B" for clients, and other
 * values get client, generic or empty choices. The constructor loads the visible grid columns.
 * Initialize fills the view Context. GetPageInfo and InitConfigId derive the page id and config
 * key, and ExportExcel writes every row of the paged source to Excel.
 */
using Galbenia.Language;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.ReportModules.Sale.StatTypeListBase.DataSource;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.ReportModules.Sale.StatTypeLineBase
{
    public class StatTypeLineBase : ReportBaseController<StatTypeLineBasePagaParams>
    {
        public IPublicAppService PublicAppService;
        public override void Initialize()
        {
            base.Initialize();

            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            // Grid type 4 turns on both the discount and tax columns; 2 gives discount only, 1
            // gives tax only, and any other value gives neither.
            Context["discountgridtype"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["taxgridtype"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["saleStatSource"] = new StatTypeLineBaseDataProvider(pageParams);
            // The salesman column text is supplied only for "BR"; BRIsVisible below is its
            // opposite and also needs the search permission.
            Context["SalesManText"] = pageParams.InputType == "BR" ? "业务员编号,业务员名称" : "";
            Context["BRIsVisible"] = pageParams.InputType != "BR" && LimitSetting.LIMIT_SALECOLLECTDETAIL_SALE_SEARCH;
            Context["ismulunit"] = UserConfigSetting.DoubleUnit;
            Context["isptype"] = pageParams.InputType == "P" ;
            Context["showcustomassist"] = pageParams.InputType == "P" && UserConfigSetting.DoubleUnit;
            // Each of the three permission flags maps "P" to goods, "E" to employee and every
            // other input type, including "B" and "BR", to the client permission.
            Context["SearchButton"] = pageParams.InputType == "P" ? LimitSetting.LIMIT_GOODS_SALE_STAT_SEARCH : pageParams.InputType == "E" ? LimitSetting.LIMIT_EMPLOYEE_SALE_STAT_SEARCH : LimitSetting.LIMIT_CLIENT_SALE_STAT_SEARCH;
            Context["PrintButton"] = pageParams.InputType == "P" ? LimitSetting.LIMIT_GOODS_SALE_STAT_PRINT : pageParams.InputType == "E" ? LimitSetting.LIMIT_EMPLOYEE_SALE_STAT_PRINT : LimitSetting.LIMIT_CLIENT_SALE_STAT_PRINT;
            Context["ExportButton"] = pageParams.InputType == "P" ? LimitSetting.LIMIT_GOODS_SALE_STAT_EXPORT : pageParams.InputType == "E" ? LimitSetting.LIMIT_EMPLOYEE_SALE_STAT_EXPORT : LimitSetting.LIMIT_CLIENT_SALE_STAT_EXPORT;
            Context["ReportSettingsDoubleUnit"] = UserConfigSetting.DoubleUnit && pageParams.InputType == "P";
            Context["showGoodsImg"] = pageParams.InputType == "P" && UserConfigSetting.PrintGoodsPic;
            Context["PrintName"] = GetPrintTitle();
            Context["showEtype"] = pageParams.InputType == "E";
            // Only the goods captions go through the language lookup, with the literal as
            // fallback; the employee and client captions are fixed literals.
            Context["strReportUserCode"] = (pageParams.InputType == "P" ? AppLanguage.GetText("PTYPE_USERCODE", "商品编号") 
                : pageParams.InputType == "E" ? "职员编号" 
                : "往来单位编号");
            Context["strReportFullName"] = (pageParams.InputType == "P" ? AppLanguage.GetText("PTYPE_FULLNAME", "商品名称") 
                : pageParams.InputType == "E" ? "职员名称" 
                : "往来单位名称");
            Context["isCustomer"] = pageParams.InputType == "B";
        }

        /// <summary>
        /// Unlike GetPageInfo, this falls back to a generic title when the input type is not "B",
        /// "P" or "E".
        /// </summary>
        private string GetPrintTitle()
        {
            if (pageParams.InputType == "B")
            {
                return "客户销售统计线性表";
            }
            if (pageParams.InputType == "P")
            {
                return "商品销售统计线性表";
            }
            if (pageParams.InputType == "E")
            {
                return "职员销售统计线性表";
            }
            return "销售统计线性表";
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The base key is kept only for input types other than "B", "P" and "E"; "_0" is then
            // appended, so "P" gives "LIMIT_GOODS_SALE_STAT_LINE_0".
            string limitCode = base.InitConfigId(entity);
            if (pageParams.InputType == "B")
            {
                limitCode = "LIMIT_CLIENT_SALE_STAT_LINE";
            }
            if (pageParams.InputType == "P")
            {
                limitCode = "LIMIT_GOODS_SALE_STAT_LINE";
            }
            if (pageParams.InputType == "E")
            {
                limitCode = "LIMIT_EMPLOYEE_SALE_STAT_LINE";
            }
            return string.Format("{0}_0", limitCode);

        }

        public override ReportPageInfo GetPageInfo()
        {
            // For any other input type, including "BR", the page id and title stay empty.
            var pageId = "";
            var pageTitle = "";
            if (pageParams.InputType == "B")
            {
                pageId = "LIMIT_CLIENT_SALE_STAT_LINE";
                pageTitle = "客户销售统计线性表";
            }
            if (pageParams.InputType == "P")
            {
                pageId = "LIMIT_GOODS_SALE_STAT_LINE";
                pageTitle = "商品销售统计线性表";
            }
            if (pageParams.InputType == "E")
            {
                pageId = "LIMIT_EMPLOYEE_SALE_STAT_LINE";
                pageTitle = "职员销售统计线性表";
            }
            return new ReportPageInfo()
            {
                PageID = pageId,
                PageTitle = pageTitle
            };
        }

        public StatTypeLineBase()
        {
            PublicAppService = Resolve<IPublicAppService>();

            // Visible columns come from the "saleOrder" grid setting for the session's employee
            // id, whatever the input type.
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("saleOrder", SessionManager.EID);
        }

        [WebMethod]
        public string ExportExcel(List<ColumnsInfo> CunInfo, string titleName, string pageId)
        {
            // The source registered under pageId must be a StatTypeLineBaseDataProvider; for any
            // other type the as cast yields null.
            var provider = GetPagerDataSource(pageId) as StatTypeLineBaseDataProvider;
            // Starting at row 0 with a page size of 999999999 asks for everything in one page, so
            // the export is not limited to the grid's current page.
            var dt = provider.GetDataTable(0, 999999999);
            SummaryItemCollection items = new SummaryItemCollection();
            ((IPagerDataSummary)provider).AddSummaryItems(items);

            string baseUrl = Request.Url.Authority;
            baseUrl = Request.Url.Scheme + "://" + baseUrl;
            return new ExcelHelper().Export(dt, CunInfo, titleName, baseUrl, items);
        }

    }
}
