/*
 * Pages VIP card rows for a selector through the Web_VipCardSelectorQuery stored procedure,
 * passing the text filters from the page parameters as empty strings when they are null. Query
 * passes the total from an output parameter to SetItemCount. SetQueryParams updates only the four
 * text filters and leaves EndDate, IsCz and SID as they were constructed.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;
using DbConnection = TelriDor.DbConnection.ConnectionUtils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class VipCardSelectorDataProvider : SelectorSpDataProviderBase<VipCardSelectorPageParam>
    {
        public VipCardSelectorDataProvider(VipCardSelectorPageParam queryParams)
            : base(queryParams)
        {
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("vipcardcode", queryParams.VipCardCode.AsEmptyIfNull());
            parameters.Add("bname", queryParams.BName.AsEmptyIfNull());
            parameters.Add("btel", queryParams.BTel.AsEmptyIfNull());
            parameters.Add("bidcard", queryParams.BidCard.AsEmptyIfNull());
            parameters.Add("enddate", queryParams.EndDate.AsEmptyIfNull());
            parameters.Add("iscz", queryParams.IsCz.AsEmptyIfNull());
            // iscs is always sent as the fixed list "0,1".
            parameters.Add("iscs", "0,1");
            parameters.Add("sid", queryParams.SID);
            // First 0 and count 10 give page 1; first 10 gives ceiling(11/10) = 2. A count of 0
            // throws DivideByZeroException.
            parameters.Add("intPageNo", Math.Ceiling((first + 1) / (decimal)count));
            parameters.Add("intPageSize", count);
            parameters.Add("@intRowCount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);

            string strSpName = "Web_VipCardSelectorQuery";
            using (var dbContext = DbContextFactory.Create())
            {
                var dt = dbContext.QueryDataTable(strSpName, parameters, commandType: CommandType.StoredProcedure);
                // The total row count is read from the output parameter once the procedure has
                // executed.
                SetItemCount(parameters.Get<int>("@intRowCount"));
                return dt;
            }

        }

        public override void SetQueryParams(VipCardSelectorPageParam argument)
        {
            queryParams.VipCardCode = argument.VipCardCode.AsEmptyIfNull();
            queryParams.BName = argument.BName.AsEmptyIfNull();
            queryParams.BTel = argument.BTel.AsEmptyIfNull();
            queryParams.BidCard = argument.BidCard.AsEmptyIfNull();
        }
    }
}
