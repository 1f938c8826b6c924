/*
 * Feeds a paged, searchable list from the Web_SearchOneE stored procedure and a one-row lookup
 * through GP_ExactMatchInfoQuery. Both methods read the provider's queryParams, which
 * SetQueryParams updates between searches. IsMiniProgram changes both paths: the lookup receives
 * it as a parameter, and Query also reads a bas_employee record to extend its page and its total.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportEtypeSelector
{
    [System.SerializableAttribute]
    public class ReportETypeSelectorDataProvider : SelectorSpDataProviderBase<ReportETypeSelectorPageParam>
    {
        public ReportETypeSelectorDataProvider(ReportETypeSelectorPageParam queryParams)
            : base(queryParams) { }

        /// <summary>
        /// Flag 3 picks the employee lookup; a result is returned only on exactly one match.
        /// </summary>
        protected override DataTable QueryExactly()
        {
            // With no filter text there is nothing to look up, so the method returns null.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters parameters = new SqlDbParameters()
                    .Add("@Flag", 3)
                    .Add("@filter", queryParams.Filter.AsEmptyIfNull())
                    .Add("@OperatorId", SessionManager.EID)
                    .Add("@delete", queryParams.ifstop)
                    .Add("@IsLimit", queryParams.IsLimit)
                    .Add("@IsMiniProgram", queryParams.IsMiniProgram);
                DataTable dt = null;
                using (var dbcontext = DbContextFactory.Create())
                {
                     dt = dbcontext.QueryDataTable("GP_ExactMatchInfoQuery", parameters);
                }
                if (dt.Rows.Count == 1)
                {
                    return dt;
                }
            }
            return null;
        }

        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters()
                .Add("@intPageSize", count)
                .Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count))//页码
                .Add("@ParID", queryParams.ParId.AsEmptyIfNull())
                .Add("@Filter", queryParams.Filter.AsEmptyIfNull())
                .Add("@Mode", queryParams.Mode)
                .Add("@EID", SessionManager.EID)
                .Add("@IfStop", queryParams.ifstop)
                .Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output)
                .Add("@IsLimit", queryParams.IsLimit)
                .Add("@IsMiniProgram", queryParams.IsMiniProgram)
                .Add("@InCludeAdmin", queryParams.InCludeAdmin);
            DataTable dt = null;
            using (var dbcontext = base.DbContextFactory.Create())
            {
                // The rows come straight from the procedure. When IsMiniProgram is 1, the table
                // must have eid, fullname, usercode, typeid, parid and sonnum columns, because the
                // added row writes to them by name.
                dt = dbcontext.QueryDataTable("Web_SearchOneE", parameters, commandType: System.Data.CommandType.StoredProcedure);
                // For the cloud store, the system employee row (issys = 1) is added to every page.
                if (queryParams.IsMiniProgram == 1)
                {
                    //云店需要自动增加admin账号
                    DataRow row = dt.NewRow();
                    // SelectFirstRow is expected to find the issys row; the field reads below rely
                    // on it.
                    IHashObject sysEtypeRow = dbcontext.SelectFirstRow("select * from bas_employee where issys = 1 ");
                    row["eid"] = sysEtypeRow.GetValue<string>("eid");
                    row["fullname"] = sysEtypeRow.GetValue<string>("fullname");
                    row["usercode"] = sysEtypeRow.GetValue<string>("usercode");
                    row["typeid"] = sysEtypeRow.GetValue<string>("typeid");
                    row["parid"] = sysEtypeRow.GetValue<string>("parid");
                    // sonnum is set to 0 here rather than read from the record.
                    row["sonnum"] = 0;
                    // The added row goes after the procedure's rows, so a page of 20 can show 21
                    // rows.
                    dt.Rows.Add(row);
                }
                // Adds 1 to the count for the added admin row so the pager total matches the rows
                // shown.
                SetItemCount(queryParams.IsMiniProgram == 1 ? parameters.Get<int>("@intRowCount") + 1 : parameters.Get<int>("@intRowCount"));
            }
            return dt;
        }

        /// <summary>
        /// Copies ParId, Filter and ifstop; other fields keep their page setup values.
        /// </summary>
        public override void SetQueryParams(ReportETypeSelectorPageParam queryParams)
        {
            // AsEmptyIfNull turns a null ParId or Filter into an empty string before it reaches
            // the procedure parameters.
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.ifstop = queryParams.ifstop;
        }
    }
}
