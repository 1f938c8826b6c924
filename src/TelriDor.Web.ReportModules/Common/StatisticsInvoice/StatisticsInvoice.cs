/*
 * Sets up the sale or purchase invoice statistics report page. Initialize reads the type query
 * value and fills the view Context with labels, permission flags, default dates and an optional
 * currency list. It then builds the StatisticsInvoiceDataProvider the page reads from, so
 * pageParams.Type has to be set before that point, because the provider keeps that Type for its
 * lifetime. GetPageInfo picks the page id and title from the same Type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Common.StatisticsInvoice
{
    /// <summary>
    /// 销售开票统计
    /// </summary>
    public class StatisticsInvoice : ReportBaseController<StatisticsInvoicePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Only the exact, case-sensitive values "sale" and "buy" set labels and permissions.
            // Any other value leaves those Context keys unset and pageParams.Type unchanged.
            string type = Request.Query["type"].ToString();
            Context["userptypebrand"] = UserConfigSetting.UserPtypeBrand;
            if (type.Equals("sale"))
            {
                pageParams.Type = "sale";
                Context["billtypename"] = "销售";
                Context["PrintName"] = "销售开票统计表";
                Context["PrintButton"] = LimitSetting.LIMIT_SALE_INVOICE_BILL_PRINT;
                Context["SearchButton"] = LimitSetting.LIMIT_SALE_INVOICE_BILL_SEARCH;
                Context["ExportButton"] = LimitSetting.LIMIT_SALE_INVOICE_BILL_EXPORT;               
            }
            else if (type.Equals("buy"))
            {
                Context["ExportButton"] = LimitSetting.LIMIT_BUY_INVOICE_BILL_EXPORT;
                Context["SearchButton"] = LimitSetting.LIMIT_BUY_INVOICE_BILL_SEARCH;
                Context["PrintButton"] = LimitSetting.LIMIT_BUY_INVOICE_BILL_PRINT;
                Context["PrintName"] = "采购开票统计表";
                pageParams.Type = "buy";
                Context["billtypename"] = "采购";
            }
            if (UserConfigSetting.IsForeignCurrency)
            {
                Context["IsVisibleCID"] = true;
                // The list begins with a cid 0 "all currencies" entry, ahead of the stored
                // currencies.
                Context["CurrencyList"] = GetAC_CURRENCY();
            }
            else
            {
                Context["IsVisibleCID"] = false;
                Context["CurrencyList"] = null;
            }            
            // The summary page always opens on the span from the first day of the month to today,
            // while the detail page takes its dates from its params.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["type"] = pageParams.Type;
            Context["IsVisibleSType"] = false;

            Context["IsVisibleBusinessType"] = UserConfigSetting.IsInvoice;
            Context["invoiceDataSource"] = new StatisticsInvoiceDataProvider(pageParams);
            // Users without the cost-price permission get the mask "****"; users with it get an
            // empty string.
            Context["costlimit"] = LimitSetting.LIMIT_CHECKCOSTPRICE == true ? "" : "****";
            // Any Type other than "sale", including an unset one, falls back to the purchase
            // permission.
            Context["ShowNotStatistics"] = pageParams.Type == "sale" ? LimitSetting.LIMIT_SALE_NOTINVOICE_BILL_SEARCH : LimitSetting.LIMIT_BUY_NOTINVOICE_BILL_SEARCH;

        }

        /// <summary>
        /// 获取币种信息
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetAC_CURRENCY()
        {
            // Deleted currencies are left out and the highest sysrow comes first. The row inserted
            // at index 0 has no rate field; it carries only cid and cfullname.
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

        public override ReportPageInfo GetPageInfo()
        {
            // Every Type except "sale" gets the purchase page id and title.
            if (pageParams.Type == "sale")
            {
                return new ReportPageInfo
                {
                    PageID = "StatisticsInvoice-sale",
                    PageTitle = "销售开票统计"
                };
            }
            else
            {
                return new ReportPageInfo
                {
                    PageID = "StatisticsInvoice-buy",
                    PageTitle = "采购开票统计"
                };
            }
        }

    }

}
