/*
 * Sets up the sale or purchase invoiced-goods statistics report page. Initialize reads
 * pageParams.Type and fills the view Context with permission flags, the currency list, a default
 * date range, the title and a StatisticsNotInvoiceDataProvider built from the same parameters.
 * GetAC_CURRENCY is called only when foreign currency is enabled. GetPageInfo returns an ID and
 * title chosen by the same Type value. GetLoadUrl is an Ajax web method that passes the
 * bill-selector URL lookup to SelectorUtilsService.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.ReportModules.Common.StatisticsNotInvoice
{
    public class StatisticsNotInvoice : ReportBaseController<StatisticsNotInvoicePageParam>
    {
        /// <summary>
        /// 默认初始化界面。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Type must not be null, because Equals is called on it. Only "sale" and "buy" set the
            // three button permissions; any other value leaves PrintButton, SearchButton and
            // ExportButton unset.
            var type = pageParams.Type;
            Context["userptypebrand"] = UserConfigSetting.UserPtypeBrand;
            if (type.Equals("sale"))
            {
                this.Context["PrintButton"] = LimitSetting.LIMIT_SALE_NOTINVOICE_BILL_PRINT;
                this.Context["SearchButton"] = LimitSetting.LIMIT_SALE_NOTINVOICE_BILL_SEARCH;
                this.Context["ExportButton"] = LimitSetting.LIMIT_SALE_NOTINVOICE_BILL_EXPORT;
            }
            else if (type.Equals("buy"))
            {
                this.Context["ExportButton"] = LimitSetting.LIMIT_BUY_NOTINVOICE_BILL_EXPORT;
                this.Context["SearchButton"] = LimitSetting.LIMIT_BUY_NOTINVOICE_BILL_SEARCH;
                this.Context["PrintButton"] = LimitSetting.LIMIT_BUY_NOTINVOICE_BILL_PRINT;
            }
           
            if (UserConfigSetting.IsForeignCurrency)//如果启动外币计算
            {
                // The currency column flag and the currency list go together: the list is loaded
                // only when foreign currency is on, and it is null otherwise.
                Context["IsVisibleCID"] = true;
                Context["CurrencyList"] = GetAC_CURRENCY();
            }
            else
            {
                Context["IsVisibleCID"] = false;
                Context["CurrencyList"] = null;
            }
            // Any Type other than "sale" gets the purchase wording. For example, "buy" produces
            // the title 采购开票商品统计.
            var billtypeName = type.Equals("sale") ? "销售" : "采购";
            Context["billtypename"] = billtypeName;
            this.Context["title"] = $"{billtypeName}开票商品统计";
            // The default range runs from the first day of the current month to today, both taken
            // from user config.
            this.Context["startdate"] = UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = UserConfigSetting.NowDate;
            this.Context["type"] = type;
            this.Context["IsVisibleSType"] = false;
            Context["IsVisibleBusinessType"] = UserConfigSetting.IsInvoice;
            // The data provider is built from the same pageParams object that the page was opened
            // with.
            Context["invoiceDataSource"] = new StatisticsNotInvoiceDataProvider(pageParams);
            // An empty string lets cost price show. Without the cost-price permission, the view
            // gets the mask "****" instead.
            this.Context["costlimit"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";   //控制成本价权限
        }

        /// <summary>
        /// 获取币种
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetAC_CURRENCY()
        {
            // The context is disposed when the using block exits, after the list has been built
            // and returned.
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Deleted currencies are skipped and rows are ordered by sysrow descending. The
                // alias cfullname is the same key the inserted entry uses.
                IHashObjectList list = ctx.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency WHERE Deleted = 0 order by sysrow desc");
                // Adds an "all currencies" entry with cid 0 at the top of the list that is
                // returned.
                list.Insert(0, new HashObject { { "cid", 0 }, { "cfullname", "所有币种" } });
                return list;
            }
        }

        /// <summary>
        /// 获取单据选择器 url
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 获取报表信息。
        /// 
        /// 报表需要实现此方法，否则在订阅、报表权限设置功能时，无法获取报表名称等必要信息。
        /// </summary>
        /// <returns>报表信息内容。</returns>
        public override ReportPageInfo GetPageInfo()
        {
            // This uses == rather than Equals, so a null Type falls to the buy branch here instead
            // of throwing.
            if (pageParams.Type == "sale")
            {
                return new ReportPageInfo()
                {
                    PageID = "StatisticsNotInvoice-sale",
                    PageTitle = "销售开票商品统计",
                };
            }
            else
            {
                return new ReportPageInfo()
                {
                    PageID = "StatisticsNotInvoice-buy",
                    PageTitle = "采购开票商品统计",
                };
            }
        }
    }
}
