/*
 * Serves the invoice search report page in two variants, sale or buy, chosen by the "type" query
 * string. Initialize runs first: it sets pageParams.Type and fills Context with the title,
 * permission settings, the currency list and a default date range. Last, it creates a
 * SearchInvoiceDataProvider over the same pageParams instance, so later queries and GetPageInfo
 * see the Type set here. The Ajax methods work on bills already listed: DeleteBill calls a stored
 * procedure and turns its count into a message, and BatchAudit stamps audit fields before passing
 * the batch to the invoice service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices.ComTypes;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.CoreModules.Application.Application.Arap.InvoiceBill;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.Models;
using StringExtensions = TelriDor.StringExtensions;
using TelriDor;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Common.SearchInvoice
{
    /// <summary>
    /// 发票查询
    /// </summary>
    [NeedLogin]
    public class SearchInvoice : ReportBaseController<SearchInvoicePageParam>
    {
        public SearchInvoice()
        {
            
        }

        /// <summary>
        /// 类型
        /// </summary>
        public BillType BillTypes
        {
            get
            {
                // The match is exact and case-sensitive: only "sale" gives the sale invoice type,
                // and any other value, including a missing parameter, gives the buy type.
                return Request.Query["type"].ToString().Equals("sale")? BillType.INVOICE_SALE_VCHTYPE : BillType.INVOICE_BUY_VCHTYPE;
            }
        }
        
        public override void Initialize()
        {
            base.Initialize();
            // The sale and buy branches below fill the same Context keys. A value that is neither
            // sets no title or permission keys and leaves pageParams.Type as it was.
            var activeType = Request.Query["type"].ToString();
            if (activeType.Equals("sale"))
            {
                pageParams.Type = "sale";
                Context["title"] = "销售发票查询";
                Context["isDel"] = LimitSetting.LIMIT_SALE_INVOICE_DELETE; 
                Context["ExportButton"] = LimitSetting.LIMIT_SALE_INVOICE_SEARCH_EXPORT;
                Context["PrintButton"] = LimitSetting.LIMIT_SALE_INVOICE_SEARCH_PRINT;
                Context["auditabled"] = LimitSetting.LIMIT_AUDIT_REAUDIT_SALEINVOICE;
            }
            else if (activeType.Equals("buy"))
            {

                Context["title"] = "采购发票查询";
                Context["PrintButton"] = LimitSetting.LIMIT_BUY_INVOICE_SEARCH_PRINT;
                Context["ExportButton"] = LimitSetting.LIMIT_BUY_INVOICE_SEARCH_EXPORT;
                Context["isDel"] = LimitSetting.LIMIT_BUY_INVOICE_DELETE;
                pageParams.Type = "buy";
                Context["auditabled"] = LimitSetting.LIMIT_AUDIT_REAUDIT_BUYINVOICE;
            }
            // The currency picker is shown only with foreign currency enabled; otherwise
            // CurrencyList is set to null, so no query runs.
            if (UserConfigSetting.IsForeignCurrency)
            {
                Context["IsVisibleCID"] = true;
                Context["CurrencyList"] = GetAC_CURRENCY();
            }
            else
            {
                Context["IsVisibleCID"] = false;
                Context["CurrencyList"] = null;
            }
            Context["type"] = activeType;
            Context["startdate"] =UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["IsVisibleModifyBill"] = false;
            Context["IsVisibleSType"] = false;
            // Must stay after pageParams.Type is set, because the provider holds this pageParams
            // instance and reads Type for its @type parameter and report name.
            Context["DataSource"] = new SearchInvoiceDataProvider(pageParams);
        }

        /// <summary>
        /// Returns non-deleted currencies, newest sysrow first, with an added row at index 0 whose
        /// cid is 0 and which has no rate. For example, two stored currencies give three rows, the
        /// cid 0 row first.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                IHashObjectList result = dbcontext.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency WHERE Deleted = 0 order by sysrow desc");
                result.Insert(0, new HashObject { { "cid", 0 }, { "cfullname", "所有币种" } });
                return result;
            }
        }
        
        #region Ajax方法

        /// <summary>
        /// 获取单据加载Url
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        [WebMethod]
        public BillOutput DeleteBill(List<int> BillNumberIDList, int BillType)
        {
            var t = 0;
            var result = new BillOutput();
            // The IDs reach the procedure as one comma-joined string, e.g. [12, 15] becomes
            // "12,15".
            var strBillNumberIDList = string.Join(",", BillNumberIDList);
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // businesstype is 1 when BillType is the sale or buy invoice type and 2 for
                    // any other value, including unknown codes.
                    int businesstype = 0;
                    List<int> typeList = new List<int> { (int)TelriDor.Web.Models.BillType.INVOICE_SALE_VCHTYPE, (int)TelriDor.Web.Models.BillType.INVOICE_BUY_VCHTYPE };
                    if (typeList.Contains(BillType))
                    {
                        businesstype = 1;
                    }
                    else
                    {
                        businesstype = 2;
                    }
                    SqlDbParameters dbparms = new SqlDbParameters();
                    dbparms.Add("@OperatorId",SessionManager.EID);
                    dbparms.Add("@BillNumberIDs", strBillNumberIDList);
                    dbparms.Add("@businesstype", businesstype);
                    // The procedure's return value counts the deleted bills. For example, 3 IDs
                    // with t = 2 gives Result true with 3 requested, 2 succeeded and 1 failed; t =
                    // 0 gives Result false.
                    t = dbcontext.ExecuteReturnValueProcedure("UpdateFaPiaoState", dbparms);
                    if (t > 0)
                    {
                        result.Result = true;
                        result.Message =
                            $"本次操作共删除了{BillNumberIDList.Count}张发票，删除成功{t}张发票,失败{BillNumberIDList.Count - t}张发票！";
                    }
                    else
                    {
                        result.Result = false;
                        result.Message =
                            $"本次操作共删除了{BillNumberIDList.Count}张发票，删除成功{t}张发票，失败{BillNumberIDList.Count - t}张发票！";
                    }
                }
                catch (Exception e)
                {
                    result.Result = false;
                    result.Message = "删除发票失败!";
                    Log.Log(LogLevel.Warn, e.Message, e);
                }
                return result;
            }
        }

        /// <summary>
        /// Binds the invoice service to the given bill type, then changes the passed object in
        /// place. It is stamped with the current time and operator; IfAudit 0 instead clears
        /// Auditor to 0 and CheckTime to null before the batch is handed on.
        /// </summary>
        [WebMethod]
        public IList<ResultOutput> BatchAudit(InvoiceBatchAudit BillList, int billtype)
        {
            var appservice = Resolve<IInvoiceBillAppService>();
            appservice.Bind((BillType)billtype);
            BillList.CheckTime = DateTime.Now;
            BillList.Auditor = SessionManager.EID;
            if (BillList.IfAudit == 0)
            {
                BillList.Auditor = 0;
                BillList.CheckTime = null;
            }
            return appservice.BatchAudit(BillList);
        }
        
        #endregion Ajax方法
        
        /// <summary>
        /// Only a Type of exactly "sale" gives the sale page ID and title; every other value,
        /// including unset, gives the buy page.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            if (pageParams.Type == "sale")
            {
                return new ReportPageInfo
                    {
                        PageID = "SearchInvoice-sale",
                        PageTitle = "销售发票查询",
                    };
            }

            return new ReportPageInfo
                {
                    PageID = "SearchInvoice-buy",
                    PageTitle = "采购发票查询"
                };
        }
    }
}
