/*
 * Controller for the virtual stock detail page. Initialize places in Context a data provider, the
 * list of bill types, the export and print permissions, and display flags derived from
 * pageParams.SelectType, which names the quantity column being drilled into. GetBillTypeList
 * builds one SQL string: it starts from sys_BillName and adds exclusions based on the edition and
 * the user's settings. GetLoadUrl is an Ajax method that hands a bill type to the selector
 * service.
 */
namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Details
{
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.CommonModules.Selectors;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using System.Data;

    public class VirtualStockStatusDetail : ReportBaseController<VirtualStockStatusDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["StockStatusDetailDataSource"] = new VirtualStockStatusDetailDataProvider(base.pageParams);
            base.Context["billtypes"] = this.GetBillTypeList();
            base.Context["isExport"] = LimitSetting.LIMIT_VIRTUALSTOCKSTATUS_DETAIL_EXPORT;
            base.Context["isPrint"] = LimitSetting.LIMIT_VIRTUALSTOCKSTATUS_DETAIL_PRINT;
            // The value "crkqty" sets both isrqty and iscqty, so inbound and outbound sections
            // both show.
            base.Context["isrqty"] = (base.pageParams.SelectType == "rkqty") || (base.pageParams.SelectType == "crkqty");
            base.Context["iscqty"] = (base.pageParams.SelectType == "ckqty") || (base.pageParams.SelectType == "crkqty");
            base.Context["isorder"] = (base.pageParams.SelectType == "ycgdhqty") || (base.pageParams.SelectType == "yxsdhqty");
            // Any SelectType other than ycgdhqty gets the sales label, including types that are
            // not orders.
            base.Context["ordertype"] = base.pageParams.SelectType == "ycgdhqty" ? "采购" : "销售";
            // The cost price is masked with "****" only when the user lacks the cost-price
            // permission and is viewing ycgdhqty. Otherwise the setting is an empty string.
            base.Context["ReportSettings_CostPrice"] = ((!LimitSetting.LIMIT_CHECKCOSTPRICE && (base.pageParams.SelectType == "ycgdhqty")) ? "****" : "");
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageTitle = "虚拟库存明细表" };
        }

        private IHashObjectList GetBillTypeList()
        {
            // When Assets is not 1, the query renames billtypes 84, 85 and 78 with fixed labels
            // and keeps all other names from the table.
            string billNameSql = UserConfigSetting.Assets == 1 ? "select * from sys_billname " : "select Billtype, case billtype when 84 then '固定资产购买单'  when 85 then '固定资产变卖单' when 78 then '固定资产折旧单' else billname end as BillName,Billtype,BillName,SortId,detailTable from sys_BillName";
            if (VersionInfo.IsS9Version() || VersionInfo.IsS6Version())
            {
                // Each later condition starts with "and", so it depends on a "where" clause
                // having been added first; with neither edition a neutral one is added below.
                billNameSql = billNameSql + " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195)";
            }
            if (VersionInfo.IsS1OrS3Version())
            {
                billNameSql = billNameSql + " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195,165,166,167,168,169,170,171,172,173,174,175,148,150,149,151,139,126)";
            }
            if (!billNameSql.Contains(" where "))
            {
                billNameSql = billNameSql + " where 1=1";
            }
            // Each exclusion below is appended only when the matching feature is off or the
            // costing mode is non-zero.
            if (!UserConfigSetting.IfSType)
            {
                billNameSql = billNameSql + " and billtype not in (187,188)";
            }
            if (UserConfigSetting.Costing != 0)
            {
                billNameSql = billNameSql + " and billtype not in (205)";
            }
            if (!ApplicationSetting.CheckCanSerial())
            {
                billNameSql = billNameSql + " and billtype not in (203)";
            }
            if (!UserConfigSetting.IsInvoice)
            {
                billNameSql = billNameSql + " and billtype not in (400,401,402,403,404,405)";
            }
            // Billtypes 421 and 422 are excluded in every case.
            billNameSql = billNameSql + " and billtype not in(421,422) ";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Rows are returned as an IHashObjectList and placed in Context as "billtypes".
                return context.Select(billNameSql, null, null, null, CommandType.Text, true);
            }
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The URL used to open a bill of the given type comes entirely from
            // SelectorUtilsService.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
