/*
 * Drives the sale or purchase invoice statistics detail page. Unlike the summary page, it takes
 * its type and date range from pageParams rather than the query string and hands them on to the
 * view and to a StatisticsInvoiceDetailDataProvider. It also offers two web methods for the page:
 * GetInvoiceId finds an invoice bill's number id from its bill code and type, and GetLoadUrl
 * returns the view URL for a bill type. GetPageInfo picks the page id and title from Type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Common.StatisticsInvoice
{
    /// <summary>
    /// 销售开票统计
    /// </summary>
    public class StatisticsInvoiceDetail : ReportBaseController<StatisticsInvoiceDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["userptypebrand"] = UserConfigSetting.UserPtypeBrand;
            // pageParams.Type must be non-null here, as Equals is called on it. Values other than
            // "sale" and "buy" set no title or button permissions.
            if (pageParams.Type.Equals("sale"))
            {
                Context["title"] = "销售";
                Context["PrintButton"] = LimitSetting.LIMIT_SALE_INVOICE_BILL_PRINT;
                Context["SearchButton"] = LimitSetting.LIMIT_SALE_INVOICE_BILL_SEARCH;
                Context["ExportButton"] = LimitSetting.LIMIT_SALE_INVOICE_BILL_EXPORT;
            }
            else if (pageParams.Type.Equals("buy"))
            {
                Context["PrintButton"] = LimitSetting.LIMIT_BUY_INVOICE_BILL_PRINT;
                Context["SearchButton"] = LimitSetting.LIMIT_BUY_INVOICE_BILL_SEARCH;
                Context["ExportButton"] = LimitSetting.LIMIT_BUY_INVOICE_BILL_EXPORT;
                Context["title"] = "采购";
            }
            if (UserConfigSetting.IsForeignCurrency)
            {
                Context["IsVisibleCID"] = true;
                // This is the same currency list as on the summary page: cid 0 "all currencies"
                // first, then the non-deleted currencies with the highest sysrow first.
                Context["CurrencyList"] = GetAC_CURRENCY();
            }
            else
            {
                Context["IsVisibleCID"] = false;
                Context["CurrencyList"] = null;
            }

            Context["type"] = pageParams.Type;
            // The dates pass through unchanged, so the view gets whatever range arrived in
            // pageParams, with no default applied.
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["DataSource"] = new StatisticsInvoiceDetailDataProvider(pageParams);
            Context["costlimit"] = LimitSetting.LIMIT_CHECKCOSTPRICE == true ? "" : "****";
            // Any Type other than "sale" uses the purchase permission.
            Context["ShowNotStatistics"] = pageParams.Type == "sale" ? LimitSetting.LIMIT_SALE_NOTINVOICE_BILL_SEARCH : LimitSetting.LIMIT_BUY_NOTINVOICE_BILL_SEARCH;
        }


        /// <summary>
        /// 获取币种信息
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var cidList = db.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency WHERE Deleted = 0 order by sysrow desc");
                cidList.Insert(
                     0,
                   new HashObject
                   {
                       {"cid",0 },
                       {"cfullname","所有币种" }
                   }
                );
                return cidList;
            }
        }

        /// <summary>
        /// 获取发票单据ID
        /// </summary>
        /// <param name="billcode"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetInvoiceId(string billcode, int billtype)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@billcode", billcode);
                p.Add("@billtype", billtype);
                // Both values go in as SQL parameters. There is no ORDER BY, so when several rows
                // match, which one comes first is up to the database.
                var data = db.Select("select BillNumberID,BillType from Bill_InvoiceIndex where BillCode=@billcode and BillType=@billtype", p);
                // Returns null, not an empty object, when the bill code and type match no index
                // row.
                if (data.Count > 0)
                {
                    return data[0];
                }
                return null;
            }
        }
        /// <summary>
        /// 通过单据类型获取对应的查看跳转路径
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        public override ReportPageInfo GetPageInfo()
        {
            // Every Type except "sale" gets the purchase detail page id and title.
            if (pageParams.Type == "sale")
            {
                return new ReportPageInfo
                {
                    PageID = "StatisticsInvoiceDetail-sale",
                    PageTitle = "销售开票统计明细"
                };
            }
            else
            {
                return new ReportPageInfo
                {
                    PageID = "StatisticsInvoiceDetail-buy",
                    PageTitle = "采购开票统计明细"
                };
            }
        }

    }

}
