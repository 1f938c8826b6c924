/*
 * Builds the linear purchase statistics report page, either for goods (InputType "G") or for
 * suppliers (any other value). The constructor resolves the public app service and loads the
 * visible grid columns. Initialize then fills the view Context with captions, dates, column
 * visibility flags, permissions and a data provider built from the page parameters. GetPageInfo
 * and InitConfigId derive the title and config id from the same InputType check. ExportExcel looks
 * up the paged data source by page id and writes all of its rows plus the summary totals to Excel.
 */
using System.Collections.Generic;
using System.Data;
using Galbenia.Language;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Buy.BuyCount.Line
{
    /// <summary>
    /// 线性表进货统计
    /// </summary>
    public class StatTypeBuyLineBase : ReportBaseController<StatTypeBuyLineBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Cost-related figures are masked with "****" in the view unless the user holds the
            // check-cost-price permission; an empty string lets the real value show.
            string passWordText = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";

            // Captions switch on InputType: "G" uses localized goods code and name texts with
            // Chinese fallbacks, and every other value gets fixed supplier captions.
            Context["strReportUserCode"] = pageParams.InputType == "G" ? AppLanguage.GetText("PTYPE_USERCODE", "商品编号") : "供货商编号";
            Context["strReportFullName"] = pageParams.InputType == "G" ? AppLanguage.GetText("PTYPE_FULLNAME", "商品名称") : "供货商名称";

            Context["startDate"] = pageParams.StartDate;
            Context["endDate"] = pageParams.EndDate;
            // Only the value 1 turns these flags on; 0 or any other integer yields false.
            Context["isdraft"] = pageParams.IsDraft == 1 ? true : false;
            Context["ispass"] = pageParams.IsPass == 1 ? true : false;
            HashObject obj = new HashObject();
            // The bill type list is passed through unchanged, together with the input type, in one
            // HashObject for the view.
            obj["billType"] = "34,6,161";
            obj["inputType"] = pageParams.InputType;
            Context["obj"] = obj;

            Context["sum_qtyVisible"] = true;
            Context["priceVisible"] = true;
            Context["sum_totalVisible"] = true;
            Context["sum_taxtotalVisible"] = true;
            Context["taxgeVisible"] = true;
            Context["zeropriceqtyVisible"] = true;
            Context["nqtyVisible"] = true;
            Context["saleTotalVisible"] = true;
            Context["discountgeVisible"] = true;

            Context["IsVisibleTotalDetail"] = LimitSetting.LIMIT_BUYCOLLECTDETAIL_BUY_SEARCH;
            Context["passWordText"] = passWordText;
            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            Context["ptVisible"] = false;
            Context["unitVisible"] = pageParams.InputType == "G";
            Context["pfVisible"] = false;
            Context["pfJbVisible"] = false;
            Context["isadvantagetotal"] = false;
            Context["ispricetotal"] = false;
            // The view reads its rows from this provider, which receives the same page parameters,
            // so the filters chosen for the page reach the query.
            Context["BuyLineDataSource"] = new StatTypeBuyLineBaseDataProvider(pageParams);
            Context["unitRelation"] = UserConfigSetting.DoubleUnit && UserConfigSetting.IfUsePUnitRate;
            Context["useddoubleunit"] = pageParams.InputType == "G" && UserConfigSetting.DoubleUnit;

            // The two flags are used as named: InputPorJ is true for "G" and InputPorG is true for
            // "J"; for any other type both are false.
            Context["InputPorJ"] = pageParams.InputType == "G";
            Context["InputPorG"] = pageParams.InputType == "J";
            Context["title"] = $"{(pageParams.InputType == "G" ? "商品" : "供货商")}采购统计线性表";
            // Print and export rights come from separate goods and supplier permissions; any
            // InputType other than "G" falls into the supplier branch.
            if (pageParams.InputType == "G")
            {
                Context["isPrint"] = LimitSetting.LIMIT_GOODS_BUY_STAT_PRINT;
                Context["isExport"] = LimitSetting.LIMIT_GOODS_BUY_STAT_EXPORT;
            }
            else
            {
                Context["isPrint"] = LimitSetting.LIMIT_SUPPLY_BUY_STAT_PRINT;
                Context["isExport"] = LimitSetting.LIMIT_SUPPLY_BUY_STAT_EXPORT;
            }
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageTitle = $"{(pageParams.InputType == "G" ? "商品" : "供货商")}采购统计线性表" };
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The base id survives only when InputType is neither "G" nor "J"; "_0" is always
            // appended, so "G" yields "LIMIT_GOODS_BUYLINE_STAT_0".
            var configId = base.InitConfigId(entity);
            if (pageParams.InputType == "G")
            {
                configId = "LIMIT_GOODS_BUYLINE_STAT";
            }
            if (pageParams.InputType == "J")
            {
                configId = "LIMIT_SUPPLY_BUYLINE_STAT";
            }
            return $"{configId}_0";
        }

        public IPublicAppService PublicAppService { get; }

        public StatTypeBuyLineBase()
        {
            PublicAppService = Resolve<IPublicAppService>();
            // Grid column visibility is fetched once per instance, using the "buyOrder" key and
            // the current session EID.
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("buyOrder", SessionManager.EID);
        }

        [WebMethod]
        public string ExportExcel(List<ColumnsInfo> CunInfo, string titleName, string pageId)
        {
            // The provider is looked up by the page id the client sends, so the export uses the
            // same provider instance and parameters as the report already shown.
            var dataSource = GetPagerDataSource(pageId) as StatTypeBuyLineBaseDataProvider;

            // Rows 0 to 999999999 are requested so that the export covers the whole result instead
            // of a single page.
            DataTable dt = dataSource.GetDataTable(0, 999999999);
            // 统计数据
            SummaryItemCollection itemCollection = new SummaryItemCollection();
            ((IPagerDataSummary)dataSource).AddSummaryItems(itemCollection);
            string hosturl = Request.Url.Authority;
            hosturl = Request.Url.Scheme + "://" + hosturl;

            return new ExcelHelper().Export(dt, CunInfo, titleName, hosturl, itemCollection);
        }
    }
}
