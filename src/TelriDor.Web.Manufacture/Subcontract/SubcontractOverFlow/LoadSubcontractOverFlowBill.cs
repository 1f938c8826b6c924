/*
 * Serves the page for choosing an existing subcontract stock bill to load. Initialize puts a
 * default date range and SID on the page parameters. It then stores a
 * LoadSubcontractOverFlowDataSource built from those parameters in Context. That data source's
 * Query sends the filters and the session operator to the Web_LoadSubcontractStockBill stored
 * procedure. GetLoadUrl turns a chosen bill type into its load URL.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using System.ComponentModel.DataAnnotations;
using System.Data;
using Galbenia.Web.Script;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractOverFlow
{
    public class LoadSubcontractOverFlowBill : SelectBillBaseController<LoadSubcontractOverFlowBillPageParams>
    {
        public override void Initialize()
        {
            // Runs before the defaults below, so anything base.Initialize writes to the same
            // fields is replaced by them.
            base.Initialize();
            pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            pageParams.EndDate = DateTime.Now.FormatCN();
            // The SID on the page starts at 2; Query sends it as @SID.
            pageParams.SID = 2;
            // Built after the defaults are set, so the data source is created from parameters that
            // already hold them.
            Context["DataSource"] = new LoadSubcontractOverFlowDataSource(pageParams);
            // Mask text for the client: ten asterisks when LIMIT_CHECKCOSTPRICE is true, four
            // otherwise.
            Context["passWordText"] = LimitSetting.LIMIT_CHECKCOSTPRICE? "**********": "****";
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // These repeat the Initialize defaults for the client: the month-process date as start
            // and today, formatted by FormatCN, as end.
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);
            item.AddContext("billtype", pageParams.BillType, false);
        }
        #region webmethod

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion
    }

    [Serializable()]
    public class LoadSubcontractOverFlowDataSource : ReportMemoryDataSource<LoadSubcontractOverFlowBillPageParams>
    {
        public LoadSubcontractOverFlowDataSource(LoadSubcontractOverFlowBillPageParams pageParams) : base(ConnectionUtils.GetSessionConnectionString, pageParams)
        {
        }

        public override void SetQueryParams(LoadSubcontractOverFlowBillPageParams argument)
        {
            // Replaces the parameters wholesale for the next Query call; nothing is merged with
            // the earlier set.
            base.queryParams = argument;
        }

        protected override DataTable Query()
        {
            var parm = new SqlDbParameters();
            // @OperatorID always comes from the session, while @EID below comes from the page
            // filter, so the two can differ.
            parm.Add("@OperatorID", SessionManager.EID);
            parm.Add("@BillType", queryParams.BillType);
            parm.Add("@StartDate", queryParams.StartDate);
            parm.Add("@EndDate", queryParams.EndDate);
            parm.Add("@SID", queryParams.SID);  
            parm.Add("@DealBID", queryParams.DealBID);
            parm.Add("@EID", queryParams.EID);
            parm.Add("@DID", queryParams.DID);
            parm.Add("@Maker", queryParams.Maker);
            parm.Add("@BillCode", queryParams.BillCode);
            parm.Add("@Explain", queryParams.Explain);
            parm.Add("@Comment", queryParams.Comment);            
            parm.Add("@IfRedWord", this.queryParams.IfRedword);
            // Only Remarks and DiyConditon are mapped from null to empty here; the other string
            // filters are sent as they are.
            parm.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());       
            parm.Add("@DiyConditon", this.queryParams.DiyConditon.AsEmptyIfNull());
            // The context is disposed when the block ends, and the DataTable it produced is what
            // Query returns.
            using (var db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_LoadSubcontractStockBill", parm, commandType: CommandType.StoredProcedure);
            }
        }
        public override string reportName()
        {
            // The report name is the numeric bill type as text, so a BillType of 5 gives "5".
            return queryParams.BillType.ToString();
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
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class LoadSubcontractOverFlowBillPageParams : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        /// <summary>
        /// Nullable here, so a request may leave SID unset; Initialize starts it at 2.
        /// </summary>
        public int? SID { get; set; }
        public string DealBID { get; set; }
        public string EID { get; set; }
        public string DID { get; set; }
        public string Maker { get; set; }
        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }              
        public int IfRedword { get; set; }
        /// <summary>
        /// Both default to empty, and Query also turns a null into empty.
        /// </summary>
        public string Remarks { get; set; } = "";
        public string DiyConditon { get; set; } = "";
    }

}
