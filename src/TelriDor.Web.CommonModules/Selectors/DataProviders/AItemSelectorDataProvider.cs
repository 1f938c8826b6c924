/*
 * Supplies rows for an item selector from two stored procedures. QueryExactly runs an exact-match
 * lookup with the current filter and returns a table only when exactly one row matches. Query runs
 * a search and records its total row count, read from an output parameter, through SetItemCount.
 * SetQueryParams copies the filter and type into this provider's queryParams, which QueryExactly
 * reads.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;


namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    public class AItemSelectorDataProvider : SelectorSpDataProviderBase<AItemSelectorPageParam>
    {
        protected override DataTable QueryExactly()
        {
            // An empty filter skips the database call entirely and returns null.
            if (string.IsNullOrEmpty(this.queryParams.Filter) == false)
            {
                var para = new SqlDbParameters();
                para.Add("@Flag", 9);//全部匹配
                para.Add("@filter", this.queryParams.Filter.AsEmptyIfNull());
                para.Add("@OperatorId", SessionManager.EID);
                using (IDbContext dbContext = this.DbContextFactory.Create())
                {
                    var dt = dbContext.QueryDataTable("GP_ExactMatchInfoQuery", para, commandType: CommandType.StoredProcedure);
                    // Only an unambiguous match counts: a filter matching 0 or 2 rows falls
                    // through to null.
                    if (dt.Rows.Count == 1)
                    {
                        return dt;
                    }

                }
            }
            return null;
        }
        protected override DataTable Query(int first, int count)
        {
            var para = new SqlDbParameters();
            // This output parameter starts at 0; the procedure fills it with the total row count.
            para.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            using (IDbContext dbContext = this.DbContextFactory.Create())
            {
                var dt = dbContext.QueryDataTable("Web_SearchOneD", para, commandType: CommandType.StoredProcedure);
                // The output value can be read only after QueryDataTable has run the procedure.
                this.SetItemCount(para.Get<int>("@intRowCount"));
                return dt;
            }
        }
        /// <summary>
        /// Copies only Filter and type. Filter is normalised so that a null becomes empty, which
        /// keeps QueryExactly from seeing a null.
        /// </summary>
        public override void SetQueryParams(AItemSelectorPageParam queryParams)
        {
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.type = queryParams.type;
        }

       
        public AItemSelectorDataProvider(AItemSelectorPageParam argument) : base(argument)
        {
        }
    }
}
