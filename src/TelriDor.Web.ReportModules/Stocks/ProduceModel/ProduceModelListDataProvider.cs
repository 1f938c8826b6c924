/*
 * Supplies the template list grid one page at a time. It calls the stored procedure
 * Web_QueryProduceModelList with the current operator, the text filters from
 * ProduceModelListPageParam and the paging values. The procedure returns that page's rows, and
 * through the @RowCount output it returns the total match count, which SetItemCount passes to the
 * base class for the pager.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Stocks.ProduceModel
{
    [Serializable]
    public class ProduceModelListDataProvider : SpDataProviderBase<ProduceModelListPageParam>
    {
        public ProduceModelListDataProvider(ProduceModelListPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }
        public override void SetQueryParams(ProduceModelListPageParam arguemnt)
        {
            // Replaces the held parameter object by reference, so Query reads whatever values that
            // object holds when it runs.
            this.queryParams = arguemnt;
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@ModelName", queryParams.ModelName.AsEmptyIfNull());
            param.Add("@PUserCode", queryParams.ProPUserCode.AsEmptyIfNull());
            param.Add("@PFullName", queryParams.ProPFullName.AsEmptyIfNull());
            param.Add("@KInIDs", queryParams.KInIDs.AsEmptyIfNull());
            param.Add("@KOutIDs", queryParams.KOutIDs.AsEmptyIfNull());
            param.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            param.Add("@DraftType",queryParams.DraftType);
            #region SqlServer翻页

            param.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            // Protects the division below: a count of 0 is treated as a page size of 1, and then
            // the page number equals first + 1.
            if (count == 0) count = 1;
            // Turns the zero-based row offset into a one-based page number: first=20 with count=10
            // gives ceil(21/10)=3, and first=0 gives page 1.
            param.Add("@PageNo", Math.Ceiling((decimal)(first + 1) / count));
            param.Add("@PageSize", count);
            param.Add("@RowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);

            #endregion

            DataTable datatable = null;
            using (var context = DbContextFactory.Create())
            {
                datatable = context.QueryDataTable("Web_QueryProduceModelList", param);
            }
            // Read after the context is disposed, from the output parameter; the value becomes the
            // total item count used for paging.
            SetItemCount(param.Get<int>("@RowCount"));
            return datatable;
        }
    }
}
