/*
 * Feeds the account-type selector from stored procedures. QueryExactly looks for a single exact
 * match on the filter, Query fetches one page and records the total count, and SetQueryParams
 * copies ParId and Filter from a new request into the stored parameters. Both queries open their
 * own context from DbContextFactory and dispose it before returning.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportATypeSelector
{
    [Serializable]
    public class ReportATypeSelectorDataProvider : SelectorSpDataProviderBase<ReportATypeSelecotrPageParam>
    {
        public ReportATypeSelectorDataProvider(ReportATypeSelecotrPageParam queryParams)
            : base(queryParams)
        {

        }
        /// <summary>
        /// Returns the table only when GP_ExactMatchInfoQuery yields exactly one row; zero or
        /// several rows, or a Filter that fails IsNotNullOrEmpty, give null.
        /// </summary>
        protected override DataTable QueryExactly()
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                var parameters = new SqlDbParameters();
                int Flag = 5;
                // Type picks the @Flag value: income and income_otherin give 7, expense gives 6,
                // gathering gives 100, and any other or null Type keeps 5.
                switch (queryParams.Type.AsEmptyIfNull())
                {
                    case "income":
                    case "income_otherin":
                        Flag = 7;
                        break;
                    case "expense":
                        Flag = 6;
                        break;
                    case "gathering":
                        Flag = 100;
                        break;
                    default:
                        Flag = 5;
                        break;
                }
                parameters.Add("@Flag", Flag);
                parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                parameters.Add("@OperatorId", SessionManager.EID);
                DataTable dataTable = null;
                using (IDbContext eassisdbContext = DbContextFactory.Create())
                {
                    dataTable = eassisdbContext.QueryDataTable("GP_ExactMatchInfoQuery", parameters);
                }
                if (dataTable.Rows.Count == 1)
                {
                    return dataTable;
                }
            }
            return null;
        }
        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("chvQueryType", queryParams.Type.AsEmptyIfNull());
            parameters.Add("pretype", queryParams.PreType.AsEmptyIfNull());  //记录类
            parameters.Add("billtype", queryParams.BillType);   //业务类型
            parameters.Add("chvParid", queryParams.ParId.AsEmptyIfNull()); //类别主键
            parameters.Add("chvPOS", queryParams.Filter.AsEmptyIfNull()); //查询名称
            // The page number comes from the zero-based first index: first 20 with count 10 gives
            // ceiling(21/10) = 3. A count of zero throws DivideByZeroException.
            parameters.Add("intPageNo", Math.Ceiling(((decimal)first + 1) / count));    //页数
            parameters.Add("intPageSize", count);   //每页最大记录数
            parameters.Add("chvOperatorID", queryParams.OperatorId);
            parameters.Add("sid", queryParams.SID);
            parameters.Add("typename", "");

            parameters.Add("@cid", queryParams.Cid);
            parameters.Add("@denominated", queryParams.BID);

            parameters.Add("gathertag", queryParams.GatherTag.AsEmptyIfNull());

            // @intRowCount is an output parameter; it is read after the procedure runs, still
            // inside the using block, to set the pager's total item count.
            parameters.Add("@intRowCount", 0, dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
            DataTable dataTable = null;
            using (IDbContext eassisdbContext = DbContextFactory.Create())
            {
                dataTable = eassisdbContext.QueryDataTable("Web_SearchOneAGalbenia", parameters);
                SetItemCount(parameters.Get<int>("@intRowCount"));
            }
            return dataTable;
        }

        /// <summary>
        /// Only ParId and Filter are taken from the incoming parameters; Type, BillType, PreType
        /// and the rest keep the values they had when the provider was built.
        /// </summary>
        public override void SetQueryParams(ReportATypeSelecotrPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }

    }
}
