/*
 * Lists requirement plans that can be loaded into a bill by calling the stored procedure
 * Web_LoadRequestIndexFromBill. The call uses the session operator and the filters held in the
 * query parameter object. The constructor passes the session connection string and the parameters
 * to ReportMemoryDataSource. SetQueryParams copies new filter values onto that same object, and
 * each Query call builds the stored procedure parameters afresh from it. String filters go through
 * AsEmptyIfNull, while SID, the states, IsIni, Cid, DealBID and SuggestOrderDate are passed as
 * they stand. reportName, GetReportType and GetType return the same fixed values as the
 * order-detail pager.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 需求计划
    /// </summary>
    [Serializable]
    public class RequestPagerDataSourceProvider : ReportMemoryDataSource<TelriDor.Web.CommonModules.PageParam.Selectors.LoadRequestQueryParams>
    {
        public RequestPagerDataSourceProvider(TelriDor.Web.CommonModules.PageParam.Selectors.LoadRequestQueryParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {}

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters dp = new SqlDbParameters();
            // The operator id comes from the session, not from the query parameters.
            dp.Add("@OperatorId", SessionManager.EID);
            dp.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            dp.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            dp.Add("@RequestDate", queryParams.RequestDate.AsEmptyIfNull());
            dp.Add("@SID", queryParams.SID);
            dp.Add("@DID", queryParams.DID.AsEmptyIfNull());
            dp.Add("@EID", queryParams.EID.AsEmptyIfNull());
            dp.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dp.Add("@PID", queryParams.PID.AsEmptyIfNull());
            dp.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dp.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            // PlanState and AskState are sent without null normalisation, so the procedure
            // receives whatever value the parameter object holds.
            dp.Add("@PlanState", queryParams.PlanState);
            dp.Add("@AskState", queryParams.AskState);
            // The audit flag is always sent as 0.
            dp.Add("@IfAudit", 0);
            // IsIni is not updated by SetQueryParams, so this is always the value given to the
            // constructor.
            dp.Add("@IsIni", queryParams.IsIni);
            dp.Add("@cid", queryParams.Cid);
            dp.Add("@ARID", queryParams.ARID.AsEmptyIfNull());
            dp.Add("@CheckEID", queryParams.CheckEID.AsEmptyIfNull());
            // The source bill type is likewise fixed at construction, because SetQueryParams does
            // not copy BillType.
            dp.Add("@SourceBillType", queryParams.BillType);
            // DealBID also keeps its constructor value for the same reason.
            dp.Add("@DealBID", queryParams.DealBID);
            //增加两个字段查询
            dp.Add("@SuggestOrderDate", queryParams.SuggestOrderDate);
            dp.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            // A null custom condition is sent through AsEmptyIfNull like the other string filters.
            dp.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            System.Data.DataTable dt = null;
            // A new connection is opened for each query and disposed before the table is returned.
            using (var cn = base.DbContextFactory.Create())
            {
                dt = cn.QueryDataTable("Web_LoadRequestIndexFromBill", dp, null, null, System.Data.CommandType.StoredProcedure, true);
            }
            return dt;
        }

        /// <summary>
        /// Copies most filters, but not BillType, IsIni or DealBID, which keep their earlier values.
        /// </summary>
        public override void SetQueryParams(TelriDor.Web.CommonModules.PageParam.Selectors.LoadRequestQueryParams queryParams)
        {
            // Fields are assigned onto the existing parameter object one by one. Any field not
            // listed here survives from the constructor, so a filter added to Query must also be
            // copied here to be changeable.
            base.queryParams.IsIncludeCompleted = queryParams.IsIncludeCompleted;
            base.queryParams.ARID = queryParams.ARID;
            base.queryParams.PlanState = queryParams.PlanState;
            base.queryParams.AskState = queryParams.AskState;
            base.queryParams.StartDate = queryParams.StartDate;
            base.queryParams.EndDate = queryParams.EndDate;
            base.queryParams.RequestDate = queryParams.RequestDate;
            base.queryParams.SID = queryParams.SID;
            base.queryParams.DID = queryParams.DID;
            base.queryParams.BillCode = queryParams.BillCode;
            base.queryParams.Cid = queryParams.Cid;
            base.queryParams.OrderBillType = queryParams.OrderBillType;            
            base.queryParams.EID = queryParams.EID;
            base.queryParams.PID = queryParams.PID;
            base.queryParams.Explain = queryParams.Explain;
            base.queryParams.Comment = queryParams.Comment;
            base.queryParams.CheckEID = queryParams.CheckEID;
            base.queryParams.SuggestOrderDate = queryParams.SuggestOrderDate;
            base.queryParams.Remarks = queryParams.Remarks;
            base.queryParams.DiyConditon = queryParams.DiyConditon;
        }
        
        /// <summary>
        /// Shares report name "204" with the other requirement pagers.
        /// </summary>
        public override string reportName()
        {
            return "204";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Returns 1, the same as the order-detail pager.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }

    }
}
