/*
 * Backs a selector page that lists subcontract loss bills so that one can be picked for loading.
 * The controller's Initialize sets default dates and SID on pageParams, then builds a
 * LoadSubcontractLossDataSource from them and stores it as Context["DataSource"]. Query sends each
 * filter, plus the session operator, to the stored procedure Web_LoadSubcontractStockBill and
 * returns the resulting DataTable. SetQueryParams swaps in the params object that Query reads, and
 * GetLoadUrl lets the client ask which URL loads a chosen bill type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractLoss
{
    public class LoadSubcontractLossBill : SelectBillBaseController<LoadSubcontractLossBillPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The default range runs from the month-processing date to today, formatted by
            // FormatCN. These lines run after base.Initialize, so they replace any values it set
            // for the same fields.
            pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            pageParams.EndDate = DateTime.Now.FormatCN();
            // Sets a default SID of 2, which the query below sends as @SID.
            pageParams.SID = 2;
            // The data source is built only after the defaults are assigned, so the params object
            // it receives already carries them.
            Context["DataSource"] = new LoadSubcontractLossDataSource(pageParams);
            // passWordText is an empty string when LIMIT_CHECKCOSTPRICE is true and a
            // four-asterisk mask otherwise.
            Context["passWordText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }

        /// <summary>
        /// The dates are recomputed from the setting and the clock rather than copied from
        /// pageParams. They match Initialize only as long as neither has changed in between.
        /// billtype is sent as the number itself.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("billtype", pageParams.BillType);
        }

        /// <summary>
        /// Client-callable; it passes the bill type straight to SelectorUtilsService and returns
        /// its BillLoadUrl unchanged.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    [Serializable]
    public class LoadSubcontractLossDataSource : ReportMemoryDataSource<LoadSubcontractLossBillPageParams>
    {

        public LoadSubcontractLossDataSource(LoadSubcontractLossBillPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams)
        {

        }
        /// <summary>
        /// Only the reference is stored, so later changes to argument are seen by the next Query.
        /// </summary>
        public override void SetQueryParams(LoadSubcontractLossBillPageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            // SID comes from the page parameters.
            parameters.Add("@SID", queryParams.SID);
            parameters.Add("@DealBID", queryParams.DealBID);
            parameters.Add("@EID", queryParams.EID);
            parameters.Add("@DID", queryParams.DID);
            parameters.Add("@Maker", queryParams.Maker);
            parameters.Add("@BillCode", queryParams.BillCode);
            parameters.Add("@Explain", queryParams.Explain);
            parameters.Add("@Comment", queryParams.Comment);
            parameters.Add("@IfRedWord", queryParams.IfRedword);
            // Remarks and DiyConditon go through AsEmptyIfNull, while the other string filters,
            // such as Maker or BillCode, are sent as they are.
            parameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            // The db context is disposed when the using block ends, after the table has been read.
            using (var db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_LoadSubcontractStockBill", parameters, null, null, CommandType.StoredProcedure, true);
            }

        }
        /// <summary>
        /// The report name is the bill type as text; for example, BillType 45 gives "45".
        /// </summary>
        public override string reportName()
        {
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

    /// <summary>
    /// SID is nullable here, unlike in the draft params, and Remarks and DiyConditon start as empty
    /// strings, not null.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class LoadSubcontractLossBillPageParams : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        public int? SID { get; set; }
        public string DealBID { get; set; }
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
