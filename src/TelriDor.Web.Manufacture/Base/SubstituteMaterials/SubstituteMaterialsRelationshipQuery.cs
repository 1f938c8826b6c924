/*
 * Pages through the BOMs tied to a substitute-material relationship. The data source sends the
 * RefId from SubstituteMaterialsRelationshipQuery to Web_SubstituteMaterialsBomQuery, along with a
 * page number worked out from the grid's row offset. It then takes the total row count from an
 * output parameter.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;

namespace TelriDor.Web.Manufacture.Base.SubstituteMaterials
{
    [Serializable]
    public class SubstituteMaterialsRelationshipBomDataSource : SpDataProviderBase<SubstituteMaterialsRelationshipQuery>
    {
        public SubstituteMaterialsRelationshipBomDataSource(SubstituteMaterialsRelationshipQuery pQuery)
            : base(ConnectionUtils.GetSessionConnectionString, pQuery, false)
        {
        }

        public override void SetQueryParams(SubstituteMaterialsRelationshipQuery argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters cSqlDbParameters = new SqlDbParameters();
            decimal cPageNo = 1;
            if (count != 0)
            {
                // The page number is 1-based and taken from the first row index. For example,
                // first 20 with count 10 gives ceiling(21/10) = 3, and first 0 gives 1. A count of
                // 0 keeps page 1 and sends a page size of 0.
                cPageNo = Math.Ceiling((decimal)(first + 1) / (decimal)count);
            }
            cSqlDbParameters.Add("@refId", queryParams.RefId);
            cSqlDbParameters.Add("@PageNo", cPageNo);
            cSqlDbParameters.Add("@PageSize", count);
            cSqlDbParameters.Add("@StockColumnCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            DataTable dt;
            using (var ctx = DbContextFactory.Create())
            {
                dt = ctx.QueryDataTable("Web_SubstituteMaterialsBomQuery", cSqlDbParameters);
            }
            // Stored sums are cleared first. The output @StockColumnCount is read after the call
            // has run and becomes the item count for the pager.
            sumData.Clear();
            SetItemCount(cSqlDbParameters.Get<int>("@StockColumnCount"));
            return dt;
        }
    }

    /// <summary>
    /// 该类数据会提交到后台，因此属性名称不能大写
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubstituteMaterialsRelationshipQuery : IPageParams
    {
        public string RelationshipCode { get; set; } = string.Empty;
        public string OriginalPid { get; set; } = string.Empty;
        public string OrderBy { get; set; } = string.Empty;
        public string BomInfo { get; set; } = string.Empty;
        /// <summary>
        /// The only field this data source sends to the procedure.
        /// </summary>
        public long RefId { get; set; }
    }
}
