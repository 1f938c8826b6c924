/*
 * Supplies the data for a daily cash and bank report and builds the bill-type choices for its
 * query page. CashBankDayBaseDataProvider gets its filters through SetQueryParams. Query then
 * binds them as stored procedure parameters and picks one of two procedures by the format field.
 * AddSummaryItems reads the same format value to decide how totals are registered.
 * CashBankDayBaseParam carries the filters and stamps the operator from the session.
 * QueryCashBankBillConfig splits the offered bill types into two alternating lists and exposes the
 * codes that start out selected.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Expense.Finance.CashBankBase
{
    /// <summary>
    /// Report source whose format parameter decides both which procedure runs and how summaries are
    /// added, so format must already be copied into queryParams before Query or AddSummaryItems is
    /// used.
    /// </summary>
    [Serializable]
    public class CashBankDayBaseDataProvider : ReportMemoryDataSource<CashBankDayBaseParam>
    {

        /// <summary>
        /// Holds the most recent result of Query and is reset to an empty table by the constructor.
        /// </summary>
        private DataTable table = new DataTable();
        public CashBankDayBaseDataProvider(CashBankDayBaseParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            table = new DataTable();
        }
        /// <summary>
        /// Runs one stored procedure on a fresh context, which is disposed when the using block
        /// ends. Every filter is bound by name, including the operator id that SetQueryParams takes
        /// from the session.
        /// </summary>
        protected override System.Data.DataTable Query()
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters ps = new SqlDbParameters();
                ps.Add("@BillDateBegin", queryParams.BillDateBegin);
                ps.Add("@BillDateEnd", queryParams.BillDateEnd);
                ps.Add("@OperatorID", queryParams.OperatorID);
                ps.Add("@StypeID", queryParams.StypeID);
                ps.Add("@BTypeID", queryParams.BTypeID);
                ps.Add("@ETypeID", queryParams.ETypeID);
                ps.Add("@ATypeID", queryParams.ATypeID);
                ps.Add("@DTypeID", queryParams.DTypeID);
                ps.Add("@BillType", queryParams.BillType);
                ps.Add("@Comment", queryParams.Comment);
                ps.Add("@Explain", queryParams.Explain);
                ps.Add("@SortField", queryParams.SortField);

                // Format 0 selects the detail procedure. Any other value, such as 1, selects the
                // day report, and only that call gets the extra @hidezero parameter, so hidezero
                // has an effect only when format is not 0.
                if (queryParams.format == 0)
                {
                    table = ctx.QueryDataTable("Web_AccountCashBankReportDetail", ps, null, null, CommandType.StoredProcedure, true);
                    return table;
                }
                else
                {
                    ps.Add("@hidezero", queryParams.hidezero);

                    table = ctx.QueryDataTable("Web_AccountCashBankDayReport", ps, null, null, CommandType.StoredProcedure, true);
                    return table;
                }

            }
        }

        private void SetSummary(DataTable dt)
        { 

        }

        /// <summary>
        /// The same five total columns are registered in both formats. The only difference is the
        /// third argument to the base call: true for format 0 and false for every other value.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalmoney");
            items.Add("totalinmoney_ar");
            items.Add("totalmoney_ar");
            items.Add("totalinmoney_ap");
            items.Add("totalmoney_ap");

            if (queryParams.format == 0)
            {
                base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            else
            {
                base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
            }

        }

        /// <summary>
        /// Copies each filter from the incoming argument except OperatorID, which always comes from
        /// the current session's EID and never from the argument.
        /// </summary>
        public override void SetQueryParams(CashBankDayBaseParam argument)
        {
            queryParams.BillDateBegin = argument.BillDateBegin;
            queryParams.BillDateEnd = argument.BillDateEnd;
            queryParams.OperatorID = SessionManager.EID;
            queryParams.StypeID = argument.StypeID;
            queryParams.BTypeID = argument.BTypeID;
            queryParams.ETypeID = argument.ETypeID;
            queryParams.ATypeID = argument.ATypeID;
            queryParams.DTypeID = argument.DTypeID;

            queryParams.BillType = argument.BillType;
            queryParams.Comment = argument.Comment;
            queryParams.Explain = argument.Explain;
            queryParams.hidezero = argument.hidezero;

            queryParams.SortField = argument.SortField;
            queryParams.format = argument.format;

        }

        public override string reportName()
        {
            return "现金银行日报表";

        }
    }

    /// <summary>
    /// Filter values for the daily report. Dates and type ids are kept as strings and passed to the
    /// procedures unchanged, while hidezero and format are integers.
    /// </summary>
    [Serializable]
    public class CashBankDayBaseParam : PageBaseParams
    {
        /// <summary>
        /// Stamps the session's operator id at construction, so a new instance carries it even
        /// before SetQueryParams runs.
        /// </summary>
        public CashBankDayBaseParam()
        {
            this.OperatorID = SessionManager.EID;
        }

        public int OperatorID { get; set; }
        public string BillDateBegin { get; set; }
        public string BillDateEnd { get; set; }
        public string StypeID { get; set; }
        public string BTypeID { get; set; }
        public string ETypeID { get; set; }
        public string ATypeID { get; set; }
        public string DTypeID { get; set; }
        public string BillType { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int hidezero { get; set; }
        public string SortField { get; set; }
        public int format { get; set; }
    }

    public class QueryCashBankBillConfig : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // billType is read from the page parameters as a comma-separated list of codes. When
            // it is missing or empty, a default is chosen further down.
            string billType = this.pageParams.GetValue<string>("billType", string.Empty);

            string queryBillType = string.Empty;
            string queryBillTypeName = string.Empty;
  
            // queryBillType and queryBillTypeName must keep the same number of comma-separated
            // entries, because the loop below pairs them by position. Each base list holds 18
            // entries.
            if (UserConfigSetting.Assets == 1)
            {
                queryBillType = "305,215,34,11,6,45,161,160,66,4,36,93,158,159,181,189,190,312";
                queryBillTypeName = "零售单,零售退货单,采购入库单,销售出库单,采购退货单,销售退货单,采购换货单,销售换货单,付款单,收款单,费用单,其他收入单,现金费用单,会计凭证,会员储值充值单,预收款单,预付款单,会员批量储值充值单";
                if (VersionInfo.IsS1OrS3Version())
                {
                    queryBillType = "305,215,34,11,6,45,161,160,66,4,36,93,158,159,181,189,190,312";
                    queryBillTypeName = "零售单,零售退货单,采购入库单,销售出库单,采购退货单,销售退货单,采购换货单,销售换货单,付款单,收款单,费用单,其他收入单,现金费用单,会计凭证,会员储值充值单,预收款单,预付款单,会员批量储值充值单";
                }
            }
            else
            {
                queryBillType = "305,215,34,11,6,45,161,160,66,4,36,93,158,159,181,189,190,312";
                queryBillTypeName = "零售单,零售退货单,采购入库单,销售出库单,采购退货单,销售退货单,采购换货单,销售换货单,付款单,收款单,费用单,其他收入单,现金费用单,会计凭证,会员储值充值单,预收款单,预付款单,会员批量储值充值单";
                if (VersionInfo.IsS1OrS3Version())
                {
                    queryBillType = "305,215,34,11,6,45,161,160,66,4,36,93,158,159,181,189,190,312";
                    queryBillTypeName = "零售单,零售退货单,采购入库单,销售出库单,采购退货单,销售退货单,采购换货单,销售换货单,付款单,收款单,费用单,其他收入单,现金费用单,会计凭证,会员储值充值单,预收款单,预付款单,会员批量储值充值单";
                }
            }
            // Optional entries are appended to both lists together to keep them aligned.
            // Combination products add 2 and transport adds 1, so with both settings on there are
            // 21 entries.
            if (UserConfigSetting.CombinAtionProduct)
            {
                queryBillType += ",12,46";
                queryBillTypeName += ",组合品销售出库单,组合品销售退货单";
            }
            if (UserConfigSetting.UseTransport)
            {
                queryBillType += ",414";
                queryBillTypeName += ",运输配送单";
            }
            // The default selected set depends on the Assets setting and, when Assets is 1, on the
            // version check. It is used only when the page parameter gave nothing.
            if (string.IsNullOrEmpty(billType))
            {
                if (UserConfigSetting.Assets == 1)
                {
                    billType = "305,214,34,11,6,45,161,160,66,4,145,141,36,93,84,85,212,213,5,150,148,149,151,77,158,159,167,168,170,172,181,189,190,312,423,424,426";
                    if (VersionInfo.IsS1OrS3Version())
                    {
                        billType = "305,214,34,11,6,45,161,160,66,4,145,141,36,93,84,85,212,213,5,77,158,159,181,189,190,312,423,424,426";
                    }
                }
                else
                {
                    billType = "305,214,34,11,6,45,161,160,66,4,145,141,36,93,84,85,5,150,148,149,151,77,158,159,167,168,170,172,181,189,190,312,423,424,426";
                }
            }
            
            // Each flag tests whether the code's text occurs anywhere in the billType string,
            // using a substring search over the whole comma-separated text.
            this.Context["saleBill"] = billType.IndexOf("11") >= 0;
            this.Context["retailBill"] = billType.IndexOf("305") >= 0;
            this.Context["commissionBill"] = billType.IndexOf("141") >= 0;
            this.Context["saleBackBill"] = billType.IndexOf("45") >= 0;
            this.Context["changeBill"] = billType.IndexOf("160") >= 0;
            this.Context["saleChangeVisible"] = true;

            IHashObjectList left = new HashObjectList();
            IHashObjectList right = new HashObjectList();

            string[] billTypes = queryBillType.Split(',');
            string[] billTypeNames = queryBillTypeName.Split(',');
            // Entries alternate by index, with even positions going to left and odd positions to
            // right. So 18 entries split 9 and 9, and 21 entries split 11 and 10. Each item stores
            // the code as dvalue and the matching name as dtext.
            for (int i = 0; i < billTypes.Length; i++)
            {
                IHashObject dv = new HashObject();
                dv["dvalue"] = billTypes[i];
                dv["dtext"] = billTypeNames[i];
                if (i % 2 == 0)
                {
                    left.Add(dv);
                }
                else
                {
                    right.Add(dv);
                }
            }


            
            string[] arrValue = new string[34];
            // The initially selected codes are exposed as a string array with one element per
            // comma-separated entry of billType.
            arrValue = billType.Split(',');
            this.Context["arrValue"] = arrValue;

            this.Context["list"] = left;
            this.Context["list1"] = right;
        }
    }
}
