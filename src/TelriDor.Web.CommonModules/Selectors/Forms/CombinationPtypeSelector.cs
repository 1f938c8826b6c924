/*
 * Lets a page pick combination product sets through a paged stored-procedure query. The controller
 * puts a CombinationPtypeSelectorDataProvider built from its page params into Context. The param
 * object captures the current operator id when it is constructed, and SetQueryParams later copies
 * in the id list and filter. Query then sends all of these, with a page number and page size, to
 * Web_GetCombinationPtype.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 选择组合产品套装
    /// </summary>
    public class CombinationPtypeSelector : ParamsPagerController<CombinationPtypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["CombinationPtypeSource"] = new CombinationPtypeSelectorDataProvider(pageParams);
        }
    }

    [Serializable]
    public class CombinationPtypeSelectorPageParam : PageBaseParams
    {
        public CombinationPtypeSelectorPageParam()
        {
            // The operator is fixed when the params object is created, and SetQueryParams does not
            // change it.
            OperatorId=SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string CombinationPIds { get; set; }
        public string Filter { get; set; }
    }

    [Serializable]
    public class CombinationPtypeSelectorDataProvider : SelectorSpDataProviderBase<CombinationPtypeSelectorPageParam>
    {
        public CombinationPtypeSelectorDataProvider(CombinationPtypeSelectorPageParam queryParams) : base(queryParams)
        {
        }

        protected override DataTable Query(int first, int count)
        {
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@combinationptypeidstr", queryParams.CombinationPIds.AsEmptyIfNull());
            sqlParams.Add("operator", queryParams.OperatorId);
            // Converts the zero-based first row into a one-based page number. First 0 with count
            // 10 gives ceil(0.1) = 1, and first 20 gives ceil(2.1) = 3. A count of 0 makes the
            // decimal division throw.
            sqlParams.Add("intPageNo", Math.Ceiling((first + 1M) / count));
            sqlParams.Add("@intPageSize", count);
            sqlParams.Add("@usercode", queryParams.Filter.AsEmptyIfNull());
            sqlParams.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);

            using (IDbContext db= DbContextFactory.Create())
            {
                DataTable dtSrc = db.QueryDataTable("Web_GetCombinationPtype", sqlParams, commandType: CommandType.StoredProcedure);
                // The item count is set from the number of rows this call returned.
                SetItemCount(dtSrc.Rows.Count);
                return dtSrc;
            }
        }

        public override void SetQueryParams(CombinationPtypeSelectorPageParam queryParams)
        {
            // Only the id list and the filter are taken from the incoming params, with null turned
            // into an empty string. OperatorId keeps its constructor value.
            this.queryParams.CombinationPIds = queryParams.CombinationPIds.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }
}
