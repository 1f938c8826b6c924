/*
 * Builds the line view of goods payment and receipt settlement analysis. The controller sets the
 * page title and puts a data provider into Context; that provider keeps the pageParams instance it
 * was built with. Query sends that instance's filters to the Web_QueryGoodCompleteTotalLine stored
 * procedure and returns the filled DataTable. SetQueryParams must run before a re-query so that
 * new filter values reach the held instance.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.IO;
using System.Web;

namespace TelriDor.Web.ReportModules.Arap.PTypeJsCxList
{
    /// <summary>
    /// Line view. Its title depends on Type, not QueryType, so the two must be set together to
    /// match.
    /// </summary>
    public class PTypeJsCxLine : ReportBaseController<PTypeJsCxLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // No default dates are set here, so StartDate and EndDate come only from the page
            // parameters.
            Context["PTypeJsCxLine"] = new PTypeJsCxLineDataProvider(pageParams);
            Context["title"] =pageParams.Type == 1?"商品付款结算分析(线性表)":"商品收款结算分析(线性表)";
        }

        /// <summary>
        /// The same Type test as in Initialize is repeated here, so the page title and the Context
        /// title agree only while both checks stay the same.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageTitle = pageParams.Type == 1 ? "商品付款结算分析(线性表)" : "商品收款结算分析(线性表)" };
        }
    }
    [Serializable]
    public class PTypeJsCxLineDataProvider : MemoryDataProviderBase<PTypeJsCxLinePageParam>
    {
        public PTypeJsCxLineDataProvider(PTypeJsCxLinePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override System.Data.DataTable Query()
        {
            var paras = new SqlDbParameters();
            // The operator sent to the procedure is read from the session on every query, not from
            // queryParams.OperatorId, so copying OperatorId in SetQueryParams does not change this
            // value.
            paras.Add("@OperatorID", SessionManager.EID);
            paras.Add("@StartDate", this.queryParams.StartDate);
            paras.Add("@EndDate", this.queryParams.EndDate);
            paras.Add("@Eid", this.queryParams.Eid.AsEmptyIfNull());
            // Parameter names differ from the detail view: BId goes to @GBTypeId, and Kid, Pid and
            // Did go to @KTypeId, @PTypeId and @DTypeId, so the names here must match this
            // procedure's signature.
            paras.Add("@GBTypeId", this.queryParams.BId.AsEmptyIfNull());
            paras.Add("@KTypeId", this.queryParams.Kid.AsEmptyIfNull());
            paras.Add("@PTypeId", this.queryParams.Pid.AsEmptyIfNull());
            paras.Add("@DTypeId", this.queryParams.Did.AsEmptyIfNull());
            paras.Add("@STypeId", this.queryParams.Sid.AsEmptyIfNull());
            paras.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            // QueryType is passed through unchanged, while the title is chosen from Type, so a
            // request with QueryType 1 and Type 0 fetches payment rows under the receipt title.
            paras.Add("@QueryType", this.queryParams.QueryType);
            paras.Add("@BillTypeId", this.queryParams.BillType.AsEmptyIfNull());
            paras.Add("@CID", this.queryParams.Cid);
            // PUserCode and PFullName are filters that only the line view has.
            paras.Add("@PUserCode", this.queryParams.PUserCode.AsEmptyIfNull());
            paras.Add("@PFullName", this.queryParams.PFullName.AsEmptyIfNull());
            paras.Add("@BillTypeId", this.queryParams.QueryType == 1 ? (int)TelriDor.Web.Models.BillType.PAYMENT_VCHTYPE : (int)TelriDor.Web.Models.BillType.GATHERING_VCHTYPE);
            paras.Add("@CID", this.queryParams.Cid ?? 0);
            // A null IncludeInit is sent as 0, so leaving the filter unset and choosing 0 give the
            // same query.
            paras.Add("@IncludeInit", this.queryParams.IncludeInit ?? 0);
            // The context is disposed after the fill, and only the DataTable is returned.
            System.Data.DataTable data = new System.Data.DataTable();
            using (var dbContext = DbContextFactory.Create())
            {
                data = dbContext.QueryDataTable("Web_QueryGoodCompleteTotalLine", paras, commandType: System.Data.CommandType.StoredProcedure);
            }
            return data;
        }

        /// <summary>
        /// Copies the incoming filters onto the held parameters before the query runs again.
        /// </summary>
        public override void SetQueryParams(PTypeJsCxLinePageParam argument)
        {
            // Only the fields listed here are refreshed; PUserCode, PFullName, Type and Option
            // keep the values the held instance was built with, so changing them between queries
            // has no effect through this method.
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Sid = argument.Sid;
            queryParams.BId = argument.BId;
            queryParams.Cid = argument.Cid;
            queryParams.Did = argument.Did;
            queryParams.Kid = argument.Kid;
            queryParams.Pid = argument.Pid;
            queryParams.QueryType = argument.QueryType;
            queryParams.BillType = argument.BillType;
            queryParams.BillCode = argument.BillCode;
            this.queryParams.OperatorId = argument.OperatorId;
            this.queryParams.IncludeInit = argument.IncludeInit;
            this.queryParams.Eid = argument.Eid;
        }
    }
    /// <summary>
    /// Serializable filter set for the line view. The operator defaults to the session's employee.
    /// </summary>
    [Serializable]
    public class PTypeJsCxLinePageParam : PageBaseParams
    {
        public PTypeJsCxLinePageParam()
        {
            // The session's employee id is read once, when the object is built, and is not looked
            // up again afterwards.
            OperatorId = SessionManager.EID;
        }

        public Int32 OperatorId { get; set; }
        public string BId { get; set; }
        public int? Option { get; set; }
        public string Eid { get; set; }
        public string Sid { get; set; }
        public int? Cid { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string GBTypeId { get; set; }
        public string Kid { get; set; }
        public string Did { get; set; }
        public string Pid { get; set; }
        public string BillCode { get; set; }
        public string BillType { get; set; }
        public int? CID { get; set; }
        public int? IncludeInit { get; set; }
        public int QueryType { get; set; }
        /// <summary>
        /// Type is read only by the controller to pick the title; Query never sends it to the
        /// database.
        /// </summary>
        public int Type { get; set; }
        public string PUserCode { get; set; }
        public string PFullName { get; set; }
    }
}
