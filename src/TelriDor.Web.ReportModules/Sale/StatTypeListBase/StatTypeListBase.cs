/*
 * Sets up a sales statistics report page whose grouping is chosen by pageParams.InputType. The
 * constructor resolves the public app service and loads which grid columns are visible for the
 * current EID. Initialize runs the base setup, then fills Context with print and export
 * permissions, grid display flags, the default date range, a data provider built from pageParams,
 * the print title, column captions and a default query built by FillDataSource. InitConfigId,
 * GetPrintTitle and GetPageInfo map the three values "B", "P" and "E" to their own ids and titles;
 * every other value gets a general or empty result.
 */
using Galbenia.Language;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Sale.StatTypeListBase.DataSource;
using TelriDor.Web.ReportModules.Sale.StatTypeListBase.PageParams;
using RC = TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.StatTypeListBase
{
    public class StatTypeListBase : ReportBaseController<StatTypeListBasePageParams>
    {
        /// <summary>
        /// Public field, set once in the constructor and read right after to load the column
        /// visibility.
        /// </summary>
        public IPublicAppService PublicAppService;

        public StatTypeListBase()
        {
            // Has to come first, because the next line calls through this service.
            PublicAppService = Resolve<IPublicAppService>();
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("saleOrder", SessionManager.EID);
        }

        public override void Initialize()
        {
            // Runs the base setup before any Context entry below is written, and the lines below
            // read pageParams.
            base.Initialize();
            // Example: "P" selects the goods print permission and "E" the employee one. Any other
            // value, including "B", "K" or null, falls through to the client permission. The
            // export line below follows the same pattern.
            Context["PrintButton"] = pageParams.InputType == "P" ? RC.LimitSetting.LIMIT_GOODS_SALE_STAT_PRINT : pageParams.InputType == "E" ? RC.LimitSetting.LIMIT_EMPLOYEE_SALE_STAT_PRINT : RC.LimitSetting.LIMIT_CLIENT_SALE_STAT_PRINT;
            Context["ExportButton"] = pageParams.InputType == "P" ? RC.LimitSetting.LIMIT_GOODS_SALE_STAT_EXPORT : pageParams.InputType == "E" ? RC.LimitSetting.LIMIT_EMPLOYEE_SALE_STAT_EXPORT : RC.LimitSetting.LIMIT_CLIENT_SALE_STAT_EXPORT;
            // Gridtype 4 turns on both discount and tax columns, 2 only discount, 1 only tax, and
            // any other value neither.
            Context["discountgridtype"] = RC.UserConfigSetting.Gridtype == 2 || RC.UserConfigSetting.Gridtype == 4;
            Context["taxgridtype"] = RC.UserConfigSetting.Gridtype == 1 || RC.UserConfigSetting.Gridtype == 4;
            // FillDataSource writes the same two values into its default query, so the shown range
            // and the query range start out equal.
            Context["startdate"] = RC.UserConfigSetting.MothFirstDay;
            Context["enddate"] = RC.UserConfigSetting.NowDate;
            Context["userDeRowCount"] = RC.UserInfoSetting.UserDeRowCount;
            // The provider receives the same pageParams instance that this page reads.
            Context["saleStatSource"] = new StatTypeListBaseDataProvider(pageParams);
            Context["PrintName"] = GetPrintTitle();
            Context["showStype"] = RC.UserConfigSetting.IfSType;
            GetColumnCaption(pageParams.InputType);
            // "BR" hides this entry even when the permission is granted.
            Context["BRIsVisible"] = (pageParams.InputType != "BR" && RC.LimitSetting.LIMIT_SALECOLLECTDETAIL_SALE_SEARCH);
            Context["ismulunit"] = RC.UserConfigSetting.DoubleUnit;
            Context["isptype"] = pageParams.InputType == "P";
            Context["isbtype"] = pageParams.InputType == "B";
            Context["showcustomassist"] = pageParams.InputType == "P" && RC.UserConfigSetting.DoubleUnit;
            Context["obj"] = FillDataSource();
            Context["showGoodsImg"] = pageParams.InputType == "P" && RC.UserConfigSetting.PrintGoodsPic;
            // Holds the same value as showcustomassist, stored under a second key.
            Context["ReportSettingsDoubleUnit"] = RC.UserConfigSetting.DoubleUnit && pageParams.InputType == "P";
            Context["showEtype"] = pageParams.InputType == "E";
            Context["isCustomer"] = pageParams.InputType == "B";
        }

        /// <summary>
        /// 获取指定inputtype的字段Caption
        /// </summary>
        /// <param name="inputType"></param>
        private void GetColumnCaption(string inputType)
        {
            var codeCaption = string.Empty;
            var fullNameCaption = string.Empty;
            // "E" and "BR" get the same captions. A value with no case, such as null, leaves both
            // captions as empty strings.
            switch (inputType)
            {
                case "B":
                    codeCaption = "往来单位编号";
                    fullNameCaption = "往来单位名称";
                    break;
                case "P":
                    // Only the "P" captions are looked up through AppLanguage by key; every other
                    // case uses a fixed literal.
                    codeCaption = AppLanguage.GetText("PTYPE_USERCODE", "商品编号");
                    fullNameCaption = AppLanguage.GetText("PTYPE_FULLNAME", "商品名称");
                    break;
                case "K":
                    codeCaption = "仓库编号";
                    fullNameCaption = "仓库名称";
                    break;
                case "S":
                    codeCaption = "业务员编号";
                    fullNameCaption = "业务员名称";
                    break;
                case "E":
                    codeCaption = "职员编号";
                    fullNameCaption = "职员名称";
                    break;
                case "BR":
                    codeCaption = "职员编号";
                    fullNameCaption = "职员名称";
                    break;
                case "A":
                    codeCaption = "地区编号";
                    fullNameCaption = "地区名称";
                    break;
            }
            Context["UserCodeCaptionName"] = codeCaption;
            Context["FullNameCaptionFullname"] = fullNameCaption;
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The base id is computed first but replaced for "B", "P" and "E". The "_0" suffix is
            // always added, so "P" gives "LIMIT_GOODS_SALE_STAT_0" and "K" gives the base id
            // followed by "_0".
            string str = base.InitConfigId(entity);
            if (pageParams.InputType == "B") str = "LIMIT_CLIENT_SALE_STAT";
            if (pageParams.InputType == "P") str = "LIMIT_GOODS_SALE_STAT";
            if (pageParams.InputType == "E") str = "LIMIT_EMPLOYEE_SALE_STAT";
            return string.Format("{0}_0", str);
        }

        private string GetPrintTitle()
        {
            // Every value other than "B", "P" and "E", including "BR", falls through to the
            // general title.
            if (pageParams.InputType == "B")
                return "客户销售统计表";
            if (pageParams.InputType == "P")
                return "商品销售统计表";
            if (pageParams.InputType == "E")
                return "职员销售统计表";
            return "销售统计表";
        }

        public override ReportPageInfo GetPageInfo()
        {
            var pageId = "";
            var pageTitle = "";
            // For any value other than "B", "P" or "E", both PageID and PageTitle stay as empty
            // strings. The ids match the ones InitConfigId uses.
            if (pageParams.InputType == "B")
            {
                pageId = "LIMIT_CLIENT_SALE_STAT";
                pageTitle = "客户销售统计树形表";
            }
            if (pageParams.InputType == "P")
            {
                pageId = "LIMIT_GOODS_SALE_STAT";
                pageTitle = "商品销售统计树形表";
            }
            if (pageParams.InputType == "E")
            {
                pageId = "LIMIT_EMPLOYEE_SALE_STAT";
                pageTitle = "职员销售统计树形表";
            }
            return new ReportPageInfo { PageID = pageId, PageTitle = pageTitle };
        }

        private IHashObject FillDataSource()
        {
            // The billtype and billname lists are kept in the same order with the same count, so
            // each position pairs a code with its name: five and five, plus two and two when
            // combination products are on.
            IHashObject param = new HashObject();
            // Retail pages get only the two retail codes and never the combination suffixes.
            if (pageParams.InputType == "BR")
            {
                param["billtype"] = "305,215";
                param["billname"] = "零售单,零售退货单";
            }
            else
            {
                // The leading comma lets these be appended directly onto the existing lists.
                var btypeStrForCombin = ",12,46";
                var billNameStrForCombin = ",组合品销售出库单,组合品销售退货单";

                // Both version branches write the same lists. Outside "BR", the lists are filled
                // only when one of these version checks matches or when InputType is "S".
                if (VersionInfo.IsS6Version() || VersionInfo.IsS1OrS3Version())
                {
                    param["billtype"] = "11,45,305,160,215";
                    param["billname"] = "销售出库单,销售退货单,零售单,销售换货单,零售退货单";
                }
                else if(VersionInfo.IsS9Version())
                {
                    param["billtype"] = "11,45,305,160,215";
                    param["billname"] = "销售出库单,销售退货单,零售单,销售换货单,零售退货单";
                }
                if (pageParams.InputType == "S")
                {
                    param["billtype"] = "11,45,305,160,215";
                    param["billname"] = "销售出库单,销售退货单,零售单,销售换货单,零售退货单";
                }
                if (RC.UserConfigSetting.CombinAtionProduct)
                {
                    // Example: on an S6 version with combination products on, billtype becomes
                    // "11,45,305,160,215,12,46".
                    param["billtype"] = param["billtype"] + btypeStrForCombin;
                    param["billname"] = param["billname"] + billNameStrForCombin;
                }
            }
            //商品属性默认商品
            param["ptypeproperty"] = "0";    
            // Same defaults as the Context startdate and enddate that Initialize writes.
            param["startdate"] = RC.UserConfigSetting.MothFirstDay;
            param["enddate"] = RC.UserConfigSetting.NowDate;
            // 是否为数据权限查询条件过滤
            param["ispass"] = true;
            return param;
        }
    }
}
