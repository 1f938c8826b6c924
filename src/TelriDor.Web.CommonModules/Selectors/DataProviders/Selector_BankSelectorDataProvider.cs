/*
 * Fills a bank list selector from the Web_QueryTe_BankList procedure using only a search filter.
 * The file also defines the page parameter type that carries that filter.
 */
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    using Galbenia.Web.Script;
    using Dapper;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.CommonModules.PageParam.Selectors;
    using TelriDor.Web.Core.DataProviderQuery;
    using TelriDor.Web.Core.Pages;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using JalviTec.ORM;

    [Serializable]
    public class BankSelectorDataProvider : SelectorSpDataProviderBase<BankSelectorPageParam>
    {
        public BankSelectorDataProvider(BankSelectorPageParam queryparams) : base(queryparams)
        {
        }

        /// <summary>
        /// First and count are not sent, so the full matching list comes back and the item count
        /// equals its row count.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var p = new SqlDbParameters();
            p.Add("@Search", queryParams.Filter.AsEmptyIfNull());
            using (var db = DbContextFactory.Create())
            {
                var dt = db.QueryDataTable("Web_QueryTe_BankList", p);
                SetItemCount(dt.Rows.Count);
                return dt;
            }
        }
        public override void SetQueryParams(BankSelectorPageParam queryParams)
        {
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }

    /// <summary>
    /// Adds only Filter to PageBaseParams, and SetQueryParams copies that one field.
    /// </summary>
    [Serializable]
    public class BankSelectorPageParam:PageBaseParams
    {
        public string Filter { get; set; }
    }
}
