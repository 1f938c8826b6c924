/*
 * Supplies paged rows to the product-type selector grid by calling Web_SearchPType with values
 * from the page parameters, then passes the procedure's total row count to the base class through
 * SetItemCount. QueryExactly looks up a non-empty filter through GP_ExactMatchInfoQuery and
 * returns the result only when exactly one row matches; otherwise it returns null. SetQueryParams
 * copies the filter values sent by the client onto the provider's own parameter object,
 * normalizing the parent id and the filter.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;
using System;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPTypeSelector
{

    [Serializable]
    internal class ReportPTypeSelectorDataProvider : SelectorSpDataProviderBase<ReportPTypeSelectorPageParam>
    {
        public ReportPTypeSelectorDataProvider(ReportPTypeSelectorPageParam queryParams)
            : base(queryParams)
        {
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters pars = new SqlDbParameters();

            pars.Add("@OperatorID", SessionManager.EID);
            pars.Add("@BillType", queryParams.BillType);
            pars.Add("@SID",  queryParams.Sid);
            pars.Add("@Parid", queryParams.ParId.IsNullOrEmpty() ? "00000" : queryParams.ParId);
            pars.Add("@Filter", (queryParams.Filter).AsEmptyIfNull());
            // Converts a zero-based row offset into a one-based page number. With count 20, first
            // 0 gives ceil(1/20)=1, first 20 gives ceil(21/20)=2 and first 40 gives 3. The decimal
            // casts prevent integer division from truncating, and a count of 0 throws
            // DivideByZeroException.
            pars.Add("@intPageNo", Math.Ceiling((((decimal)first + 1) / (decimal)count)));
            pars.Add("@intPageSize", count);
            pars.Add("@isShowService", queryParams.ExcService.AsEmptyIfNull());
            pars.Add("@isCombination", queryParams.ExcCombine.AsEmptyIfNull());
            pars.Add("@mode", queryParams.Mode.AsEmptyIfNull());
            pars.Add("@IsStop", queryParams.IfStop);
            pars.Add("@IsTree", queryParams.IsTree);
            pars.Add("@IsReport", 1);
            // The report query type chosen for the page is passed to the procedure as its bill
            // query type.
            pars.Add("@billquerytype", queryParams.ReportQueryType);
            pars.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            DataTable dt = null;
            using (var dbContext = DbContextFactory.Create())
            {
                dt = dbContext.QueryDataTable("Web_SearchPType", pars, null, null, CommandType.StoredProcedure);
                // The count is read inside the using block, after the query has filled the output
                // parameter.
                this.SetItemCount(pars.Get<int>("@intRowCount"));
            }
            return dt;
        }

        protected override DataTable QueryExactly(int first, int count)
        {
            // The exact-match lookup is skipped when there is no filter or when the client has set
            // skipQueryExactly.
            if (queryParams.Filter.IsNotNullOrEmpty() && !queryParams.skipQueryExactly)
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@Flag", 1);
                pars.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                pars.Add("@OperatorId", SessionManager.EID);
                pars.Add("@IsService", 0);
                pars.Add("@IsCombination", 0);
                pars.Add("@BillType", queryParams.BillType);
                DataTable dt = null;
                using (var dbContext = DbContextFactory.Create())
                {
                    dt = dbContext.QueryDataTable("GP_ExactMatchInfoQuery", pars, null, null, CommandType.StoredProcedure);
                }

                // When there are zero matches or several, control falls through and null is
                // returned.
                if (dt.Rows.Count == 1)
                {
                    return dt;
                }
            }
            return null;
        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        public override void SetQueryParams(ReportPTypeSelectorPageParam queryParams)
        {
            // Only these six fields are copied. BillType, Sid, IfStop and IsTree keep the values
            // the provider was constructed with.
            this.queryParams.ParId = queryParams.ParId.IsNullOrEmpty() ? "00000" : queryParams.ParId;
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.ExcCombine = queryParams.ExcCombine;
            this.queryParams.ExcService = queryParams.ExcService;
            this.queryParams.ReportQueryType = queryParams.ReportQueryType;
            this.queryParams.skipQueryExactly = queryParams.skipQueryExactly;
        }
    }
}
