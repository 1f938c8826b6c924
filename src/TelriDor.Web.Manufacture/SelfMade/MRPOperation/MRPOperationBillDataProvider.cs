/*
 * Feeds the MRP compute bill list by calling the Web_QueryMRPList stored procedure one page at a
 * time. The filter parameters set through SetQueryParams become procedure arguments, with null
 * strings sent as empty. The requested row window is turned into a page number and size, and the
 * total row count comes back through an output parameter.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Web;
using JalviTec.ORM;
using TelriDor.Web.Manufacture.Core;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation
{
    /// <summary>
    /// MRP计算单查询视图
    /// </summary>
    [Serializable]
    public class MRPOperationBillDataProvider : SpDataProviderBase<MRPOperationBillPageParams>
    {
        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="param"></param>
        public MRPOperationBillDataProvider(MRPOperationBillPageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        /// <summary>
        /// 设置子页面参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(MRPOperationBillPageParams argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// 执行查询sql语句
        /// </summary>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        protected override DataTable Query(int first, int count)
        {
            var args = new SqlDbParameters();
            args.Add("@OperatorID", SessionManager.EID);
            args.Add("@StartDate", queryParams.StartDate);
            args.Add("@EndDate", queryParams.EndDate);
            args.Add("@MRPBillCode", queryParams.MRPBillCode.AsEmptyIfNull());
            args.Add("@ComputeBillCode", queryParams.ComputeBillCode.AsEmptyIfNull());
            args.Add("@DoneProperty", queryParams.DoneProperty);
            args.Add("@StopProperty", queryParams.StopProperty);
            args.Add("@QtyStyle", queryParams.QtyStyle);
            args.Add("@Qty", queryParams.Qty);
            args.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            // A zero count would divide by zero below, so it is raised to 1.
            if (count == 0) count = 1;
            // Page numbers start at 1. First 20 with count 10 gives ceiling(21/10) = 3; first 0
            // gives page 1.
            args.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / (decimal)count));
            args.Add("@intPageSize", count);
            // An output parameter the procedure fills with the total number of matching rows.
            args.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output, null, null, null);
            DataTable dt;
            using (var conn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                // The procedure runs with 120 passed as the timeout argument.
                dt = conn.QueryDataTable("Web_QueryMRPList", args, null, 120, CommandType.StoredProcedure);
            }

            // Read after the call, so the list knows the full total for paging.
            SetItemCount(args.Get<int>("@intRowCount"));
            return dt;
        }
    }
}
