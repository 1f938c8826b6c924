/*
 * Daily cash and bank journal report. Initialize fills the page context with a default
 * month-to-date range, configuration and permission flags, a currency list and the default
 * currency, and creates the data provider. The provider's Query passes the filter parameters and
 * the logged-in operator's ID to the stored procedure Web_AccountCashBankStreamReport and returns
 * its result. SetQueryParams copies the five filters across before that.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Selectors;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using System;
using System.Linq;
using JalviTec.ORM;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;


namespace TelriDor.Web.ReportModules.Expense.Finance.CashBankBase
{
    /// <summary>
    /// 现金银行日流水
    /// </summary>
    public class CashBankStream : ReportBaseController<CashBankStreamPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            HashObject obj = new HashObject();

            var dateNow = DateTime.Now;
            // The default range runs from the first of the current month to today, both as
            // yyyy-MM-dd strings kept in obj rather than directly in the context.
            var startDate = new DateTime(dateNow.Year, dateNow.Month, 1).ToString("yyyy-MM-dd");
            var endDate = dateNow.ToString("yyyy-MM-dd");
            obj["startDate"] = startDate;
            obj["endDate"] = endDate;
            Context["obj"] = obj;
            Context["isstype"] = VersionInfo.IsS9Version();
            Context["combinAtionProduct"] = Config.UserConfigSetting.CombinAtionProduct;
            Context["useTransport"] = Config.UserConfigSetting.UseTransport;
            Context["DataSource"] = new CashBankStreamDataProvider(this.pageParams);
            Context["totalMoneyVisible"] = true;
            Context["atypeVisible"] = false;
            Context["productName"] = VersionInfo.ProductTag.ToString();
            // The label for the partner column switches when third-party payment is in use.
            Context["btypename"] = Config.UserConfigSetting.UsedThirdPartyPay ? "结算单位" : "往来单位";
            Context["LIMIT_PRINT"] = Config.LimitSetting.LIMIT_ACCOUNT_CASHBANK_STREAM_REPORT_PRINT;
            Context["LIMIT_EXPORT"] = Config.LimitSetting.LIMIT_ACCOUNT_CASHBANK_STREAM_REPORT_EXPORT;
            Context["LIMIT_DETAIL"] = Config.LimitSetting.LIMIT_ACCOUNT_CASHBANK_STREAM_DETAIL_SEARCH;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // A synthetic row with CID 0 and the all-currencies label is placed on top. Its
                // basistype of -1 sorts it ahead of any currency with a non-negative basistype.
                // The real currency rows are limited to those not deleted.
                Context["cidDataSource"] = db.Select("select 0 AS CID,'全部' AS CNAME,-1 as basistype,'' as usercode UNION ALL\r\n                                                       select CId,FullName AS cname,BasisType,UserCode from Ac_Currency a where a.Deleted = 0\r\n                                                       order by basistype,usercode ");
                // The currency with basistype 0 becomes the default selection, stored both in obj
                // for the view and in pageParams.CID.
                var DefaultCid = db.QueryFirstOrDefault<int>("select cid from Ac_Currency where basistype = 0 ");
                obj["cid"] = DefaultCid;
                pageParams.CID = DefaultCid;
            }

        }
        /// <summary>
        /// Marked as not needing login; it forwards the bill type to the selector service to get
        /// the URL for loading that bill.
        /// </summary>
        [WebMethod(NeedLogin = false)]
        public TelriDor.Web.CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_ACCOUNT_CASHBANK_STREAM_REPORT",
                PageTitle = "现金银行日流水"
            };
        }
    }
    [Serializable]
    public class CashBankStreamDataProvider : ReportMemoryDataSource<CashBankStreamPageParam>
    {
        /// <summary>
        /// Holds the last result of Query and is replaced on each call.
        /// </summary>
        DataTable table = new DataTable();
        public CashBankStreamDataProvider(CashBankStreamPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
            table = new System.Data.DataTable();
        }

        protected override System.Data.DataTable Query()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters dbParms = new SqlDbParameters();
                dbParms.Add("@BillDateBegin", queryParams.BillDateBegin);
                dbParms.Add("@BillDateEnd", queryParams.BillDateEnd);
                // The operator ID comes from the session, not from the page parameters, so the
                // procedure receives the current user's identity on every query.
                dbParms.Add("@OperatorID", SessionManager.EID);
                dbParms.Add("@CID", queryParams.CID);
                dbParms.Add("@ATypeID", queryParams.ATypeID);
                dbParms.Add("@ShowAll", queryParams.ShowAll);

                table = db.QueryDataTable("Web_AccountCashBankStreamReport", dbParms, null, commandType: CommandType.StoredProcedure);

                return table;
            }

        }
        /// <summary>
        /// Copies the five filter fields; nothing else on the argument is carried over.
        /// </summary>
        public override void SetQueryParams(CashBankStreamPageParam argument)
        {
            queryParams.BillDateBegin = argument.BillDateBegin;
            queryParams.BillDateEnd = argument.BillDateEnd;
            queryParams.ATypeID = argument.ATypeID;
            queryParams.CID = argument.CID;
            queryParams.ShowAll = argument.ShowAll;
        }

        /// <summary>
        /// Fixed report title returned to the base class.
        /// </summary>
        public override string reportName()
        {
            return "现金银行日流水";
        }
    }
    [Serializable]
    public class CashBankStreamPageParam : PageBaseParams
    {
        public CashBankStreamPageParam()
        {
        }
        /// <summary>
        /// 币种ID
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string BillDateBegin { get; set; }
        /// <summary>
        /// 截止日期
        /// </summary>
        public string BillDateEnd { get; set; }

        /// <summary>
        /// 总账类型
        /// </summary>
        public string ATypeID { get; set; }


        /// <summary>
        /// 包含未审核单据
        /// </summary>
        public int ShowAll { get; set; }


    }
}
