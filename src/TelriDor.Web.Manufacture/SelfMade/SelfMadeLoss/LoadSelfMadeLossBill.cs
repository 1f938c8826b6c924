/*
 * Lists self-made loss bills that can be loaded into another bill, filtered by date range,
 * warehouse, employee, department, maker, code and similar fields. Initialize fills default
 * filters into the page's pageParams and puts a data source that holds that same object into
 * Context under "DataSource". When the data source runs Query, it sends every filter, plus the
 * current session operator, to the stored procedure Web_LoadSelfMadeStockBill and returns the
 * resulting table. SetQueryParams swaps in a new filter object, and later queries read that one.
 */
using System;
using System.Data;

using Galbenia.Web.Ajax;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.DataProviderQuery;


using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeLoss
{
    /// <summary>
    /// 自制报损单 调入
    /// </summary>
    public class LoadSelfMadeLossBill : SelectBillBaseController<LoadSelfMadeLossBillPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The range defaults to the month-process date through today; InitializeContext sends
            // the same two values separately to the client.
            this.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();
            this.pageParams.SID = 2;
            this.Context["DataSource"] = new LoadSelfMadeLossDataSource(this.pageParams);
            // Cost prices are masked as "****" unless the operator holds the cost-price check
            // limit, in which case the mask text is empty.
            this.Context["passWordText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }

        /// <summary>
        /// These values are computed again here, not read from pageParams, so a change to the
        /// default dates has to be made in both places.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("billtype", this.pageParams.BillType);
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The client passes a bill type code, and the URL for loading that type comes entirely
            // from SelectorUtilsService.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    /// <summary>
    /// 调入自制报损单 DataSource
    /// </summary>
    [Serializable]
    public class LoadSelfMadeLossDataSource : ReportMemoryDataSource<LoadSelfMadeLossBillPageParams>
    {
        public LoadSelfMadeLossDataSource(LoadSelfMadeLossBillPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
        }

        public override void SetQueryParams(LoadSelfMadeLossBillPageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            SqlDbParameters sqlparameter = new SqlDbParameters();
            // @OperatorID is the logged-in session's EID; the employee filter chosen on the page
            // goes separately to @EID below.
            sqlparameter.Add("@OperatorID", SessionManager.EID);
            sqlparameter.Add("@BillType", queryParams.BillType);
            sqlparameter.Add("@StartDate", queryParams.StartDate);
            sqlparameter.Add("@EndDate", queryParams.EndDate);
            // SID is taken from the page's SID field, which Initialize sets to 2.
            sqlparameter.Add("@SID", this.queryParams.SID);
            sqlparameter.Add("@WID", this.queryParams.WID);
            sqlparameter.Add("@EID", this.queryParams.EID);
            sqlparameter.Add("@DID", this.queryParams.DID);
            sqlparameter.Add("@Maker", this.queryParams.Maker);
            sqlparameter.Add("@BillCode", this.queryParams.BillCode);
            sqlparameter.Add("@Explain", this.queryParams.Explain);
            sqlparameter.Add("@Comment", this.queryParams.Comment);
            sqlparameter.Add("@IfRedWord", this.queryParams.IfRedword);
            // Only Remarks and DiyConditon are turned from null into empty strings; the other
            // string filters are passed as they are, null included.
            sqlparameter.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());
            sqlparameter.Add("@DiyConditon", this.queryParams.DiyConditon.AsEmptyIfNull());

            // The context is disposed when the using block ends, after the DataTable has been
            // returned.
            using (IDbContext dbContext = DbContextFactory.Create())
            {
                return dbContext.QueryDataTable("Web_LoadSelfMadeStockBill", sqlparameter, commandType: CommandType.StoredProcedure);
            }
        }

        public override string reportName()
        {
            // The report name is just the numeric bill type as text, so for example BillType 5
            // gives "5".
            return this.queryParams.BillType.ToString();
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }

    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class LoadSelfMadeLossBillPageParams : SelectBillPageBaseParams
    {
        public int BillType { get; set; }

        public int? SID { get; set; }

        public string WID { get; set; }

        public string EID { get; set; }

        public string DID { get; set; }

        public string Maker { get; set; }

        public string BillCode { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public int IfRedword { get; set; }

        public string Remarks { get; set; } = "";

        public string DiyConditon { get; set; } = "";
    }
}
