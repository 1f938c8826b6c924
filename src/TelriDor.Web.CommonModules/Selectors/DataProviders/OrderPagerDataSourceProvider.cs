/*
 * Loads the rows for an order selector from the stored procedure Web_LoadOrderIndexFromBill,
 * filtering by the values held in queryParams. The base class receives the session connection
 * string getter and the initial parameters. Later searches change the held parameters through
 * SetQueryParams, and Query reads them into SQL parameters each time it runs. reportName,
 * GetReportType and GetType return fixed answers, and the report name is chosen from
 * OrderBillType.
 */
using System;
using System.Data;
using System.Web;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 订单选择器数据提供
    /// </summary>
    [Serializable]
    public class OrderPagerDataSourceProvider : ReportMemoryDataSource<LoadOrderQueryParams>
    {
        public OrderPagerDataSourceProvider(LoadOrderQueryParams queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }
        /// <summary>
        /// Builds one parameter per filter and runs the procedure. Each call opens and disposes its
        /// own context, so no connection is held between calls.
        /// </summary>
        protected override DataTable Query()
        {
            TelriDor.DbConnection.SqlDbParameters parms = new DbConnection.SqlDbParameters();
            // @OperatorId is always the signed-in session's EID, which is separate from the @EID
            // filter taken from queryParams.
            parms.Add("@OperatorId", SessionManager.EID);

            // OrderBillType, SID, OrderState, IsIni, BillProperty, Cid and BillType are bound as
            // they are, while the other filters pass through AsEmptyIfNull first.
            parms.Add("@orderBillType", queryParams.OrderBillType);
            parms.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            parms.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());

            parms.Add("@ReachDate", queryParams.ReachDate.AsEmptyIfNull());

            parms.Add("@SID", queryParams.SID);
            parms.Add("@KID", queryParams.KID.AsEmptyIfNull());
            parms.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());

            parms.Add("@BID", queryParams.BID.AsEmptyIfNull());
            parms.Add("@EID", queryParams.EID.AsEmptyIfNull());

            parms.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            parms.Add("@PID", queryParams.PID.AsEmptyIfNull());

            parms.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parms.Add("@Comment", queryParams.Comment.AsEmptyIfNull());

            parms.Add("@OrderState", queryParams.OrderState);
            // @IfAudit is fixed at 0 whatever queryParams holds.
            parms.Add("@IfAudit", 0);
            parms.Add("@IsIni", queryParams.IsIni);
            parms.Add("@billproperty", queryParams.BillProperty);
            parms.Add("@cid", queryParams.Cid);
            parms.Add("@ARID", queryParams.ARID.AsEmptyIfNull());
            parms.Add("@CheckEID", queryParams.CheckEID.AsEmptyIfNull());
            // The bool is sent as an int: true becomes 1 and false becomes 0.
            parms.Add("@CompletedNotClude", queryParams.IsIncludeCompleted ? 1 : 0);
            parms.Add("@SourceBillType", queryParams.BillType);
            parms.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());


            // DiyConditon is bound as a parameter value, like the other filters.
            parms.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            DataTable dt = null;
            using (var context = DbContextFactory.Create())
            {
                dt = context.QueryDataTable("Web_LoadOrderIndexFromBill", parms);
            }
            // dt is filled inside the using block and returned after the context is disposed; the
            // DataTable stays usable because it holds its rows in memory.
            return dt;
        }
        /// <summary>
        /// Copies only the filters a later query may change; IsIni, BillProperty, BillType and BID
        /// keep their constructor values, so a new value for any of them needs a line here.
        /// </summary>
        public override void SetQueryParams(LoadOrderQueryParams queryParams)
        {
            // Assigns into the existing queryParams instance field by field rather than replacing
            // it.
            this.queryParams.IsIncludeCompleted = queryParams.IsIncludeCompleted;
            this.queryParams.ARID = queryParams.ARID;
            this.queryParams.OrderState = queryParams.OrderState;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.ReachDate = queryParams.ReachDate;

            this.queryParams.SID = queryParams.SID;
            this.queryParams.KID = queryParams.KID;
            this.queryParams.DealBID = queryParams.DealBID;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.Cid = queryParams.Cid;
            this.queryParams.OrderBillType = queryParams.OrderBillType;

            this.queryParams.EID = queryParams.EID;
            this.queryParams.PID = queryParams.PID;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.CheckEID = queryParams.CheckEID;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.DiyConditon = queryParams.DiyConditon;
        }
        /// <summary>
        /// 按单类型获取不同报表
        /// </summary>
        public override string reportName()
        {
            // Example: an OrderBillType of BUYORDER_VCHTYPE gives "301", and any other value gives
            // "300".
            switch (queryParams.OrderBillType) {
                case BillType.BUYORDER_VCHTYPE:
                    return "301";
                default:
                    return "300";
            }
        }
        /// <summary>
        /// These values are fixed and do not depend on queryParams.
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
