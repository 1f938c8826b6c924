/*
 * Lists sale or purchase invoices so that one can be picked and loaded. Initialize takes the bill
 * type from the page parameters and fills in a default date range. It puts a title and a data
 * provider into the page context, and the provider shares the same parameter object. When the
 * report data is needed, the provider sends every filter in that object, together with the session
 * operator ID, to the stored procedure Web_QueryInvoiceBill. InitializeContext supplies the client
 * defaults and a currency list whose first entry is blank.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;
using System.Data;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Arap.SaleInvoiceBill
{
    /// <summary>
    /// 载入销售发票\采购发票单据
    /// </summary>
    public class LoadInvoiceBill : SelectBillBaseController<LoadInovicePageParam>
    {
        public override void Initialize()
        {
            // pageParams is read only after the base initialization has run.
            base.Initialize();
            var billType = this.pageParams.BillType;
            // The default range runs from the configured month-processing date to today, formatted
            // with FormatCN.
            var startDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.StartDate = startDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();
            this.Context["billtype"] = billType;
            // Only the purchase and sale invoice types get a title; any other bill type leaves
            // "title" unset in the context.
            if (billType == (int)BillType.INVOICE_BUY_VCHTYPE)
            {
                this.Context["title"] = "采购发票列表";
            }
            else if (billType == (int)BillType.INVOICE_SALE_VCHTYPE)
            {
                this.Context["title"] = "销售发票列表";
            }
            // The provider holds this same pageParams instance, so the dates written above become
            // its @StartDate and @EndDate.
            this.Context["DataSource"] = new LoadInvoiceBillDataProvider(this.pageParams);
            // The key is built from the numeric bill type, so a bill type of 5 would give
            // "LoadInvoiceBill5".
            this.Context["LoadInvoiceBill"] = "LoadInvoiceBill" + billType;
        }

        /// <summary>
        /// Sends the client the same default dates as Initialize, plus the currency list and the
        /// stype and foreign-currency flags from user configuration.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            //开始日期
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate);
            //结束日期
            item.AddContext("EndDate", DateTime.Now.FormatCN());
            item.AddContext("showStype", UserConfigSetting.IfSType);
            item.AddContext("Currencies", SetMoneyType());
            item.AddContext("IsForeignCurrency", UserConfigSetting.IsForeignCurrency);
        }

        /// <summary>
        /// Loads the non-deleted currencies with the highest CID first, then puts an entry with
        /// every column set to an empty string at position 0, ahead of all real currencies.
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList t_MoneyType = new HashObjectList();
            string r_sql = "SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            // The connection is opened for this one query and disposed as soon as the rows are
            // read.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                t_MoneyType = db.Select(r_sql);
            }
            var addmodel = new Dictionary<string, object>()
                        {
                            {"cid",""},
                            { "usercode","" },
                            { "fullname","" },
                             { "Sysrow",""},
                             { "basistype",""},
                             { "rate","" }
                        };
            t_MoneyType.Insert(0, new HashObject(addmodel));
            return t_MoneyType;
        }

        /// <summary>
        /// 取得联查设置
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates to the selector service for the linked-lookup settings of the given bill
            // type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
    /// <summary>
    /// 载入销售发票\采购发票查询条件
    /// </summary>
    [Serializable]
    public class LoadInovicePageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据类码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 开票方式
        /// </summary>
        public string InvoiceWay { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string BIDs { get; set; }
        /// <summary>
        /// 经办人
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string Makers { get; set; }
        /// <summary>
        /// 结算方式ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 审核
        /// </summary>
        public string AuditState { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// 币种CID
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 发票号
        /// </summary>
        public string InvoiceCode { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 自定义栏位搜索条件
        /// </summary>
        public string DiyConditon { get; set; }
    }

    /// <summary>
    /// 载入销售发票\采购发票数据源
    /// </summary>
    [Serializable]
    public class LoadInvoiceBillDataProvider : ReportMemoryDataSource<LoadInovicePageParam>
    {
        /// <summary>
        /// The connection string comes from the current session.
        /// </summary>
        public LoadInvoiceBillDataProvider(LoadInovicePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Maps each filter onto a parameter of the stored procedure Web_QueryInvoiceBill and
        /// returns its result table.
        /// </summary>
        protected override DataTable Query()
        {
            var dt = new DataTable();
            var param = new SqlDbParameters();
            // The operator comes from the session, not from the page parameters.
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@StartDate", this.queryParams.StartDate);
            param.Add("@EndDate", this.queryParams.EndDate);
            param.Add("@BIDs", this.queryParams.BIDs);
            param.Add("@EIDs", this.queryParams.EIDs);
            param.Add("@DIDs", this.queryParams.DIDs);
            param.Add("@Makers", this.queryParams.Makers);
            // A null BillCode is sent as an empty string; other string filters such as Explain or
            // InvoiceCode are passed as they are.
            param.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            param.Add("@Explain", this.queryParams.Explain);
            param.Add("@Comment", this.queryParams.Comment);
            param.Add("@BillType", this.queryParams.BillType);
            param.Add("@InvoiceWay", this.queryParams.InvoiceWay);
            param.Add("@CID", this.queryParams.CID);
            param.Add("@AuditState", this.queryParams.AuditState);
            param.Add("@InvoiceCode", this.queryParams.InvoiceCode);
            param.Add("@remarks", this.queryParams.Remarks.AsEmptyIfNull());
            // A null or empty custom-column condition is always sent as "".
            param.Add("@DiyConditon", this.queryParams.DiyConditon.IsNullOrEmpty() ? "" : this.queryParams.DiyConditon);
            // The context is disposed before the table is returned.
            using (var db = this.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_QueryInvoiceBill", param, null, null, CommandType.StoredProcedure);
            }
            return dt;
        }

        /// <summary>
        /// Replaces the whole parameter object, so later Query calls use only the new filters.
        /// </summary>
        public override void SetQueryParams(LoadInovicePageParam argument)
        {
            this.queryParams = argument;
        }

        /// <summary>
        /// 报表模板名称
        /// </summary>
        /// <returns></returns>
        public override string reportName()
        {
            // The report template is named by the numeric bill type, so purchase and sale invoices
            // use different templates.
            return this.queryParams.BillType.ToString();
        }

        /// <summary>
        /// The report type is always "bill".
        /// </summary>
        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }
}
