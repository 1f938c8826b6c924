/*
 * Feeds the paged order BOM list. Each Query call turns the requested row window into a 1-based
 * page number and runs Web_IntroduceOrderBomList with the filters and the session operator id. It
 * then records the total row count that the procedure reports through an output parameter. DoSum
 * returns the base class's summary data together with its stored row count.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using JalviTec.ORM;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    [Serializable]
    public class IntroduceOrderBomDataSource : SpDataProviderBase<IntroduceOrderBomPageParams>
    {
        public IntroduceOrderBomDataSource(IntroduceOrderBomPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
        }

        public override void SetQueryParams(IntroduceOrderBomPageParams argParams)
        {
            queryParams = argParams;
        }

        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            decimal pageIndex = decimal.One;
            if (count != 0)
            {
                // first is a zero-based row offset. With count 20, first 0 gives ceiling(1/20) = 1
                // and first 40 gives ceiling(41/20) = 3. A count of 0 keeps page 1 and avoids a
                // division by zero.
                pageIndex = Math.Ceiling((first + decimal.One) / count);
            }
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@dealBid", queryParams.DealBid);
            parameters.Add("@Pid", queryParams.Pid);
            parameters.Add("@Eid", queryParams.Eid);
            parameters.Add("@Comment", queryParams.Comment);
            parameters.Add("@IfAudit", queryParams.IfAudit);
            parameters.Add("@ifattachfiles", queryParams.IfAttachFiles);
            parameters.Add("@PageNo", pageIndex);
            // A count of 0 is passed on as a page size of 0.
            parameters.Add("@PageSize", count);
            parameters.Add("@OrderBy", queryParams.OrderBy);
            parameters.Add("@SumCount", 0, DbType.Int32, ParameterDirection.Output);

            DataTable detailTable;
            using (var context = DbContextFactory.Create())
            {
                detailTable = context.QueryDataTable("Web_IntroduceOrderBomList", parameters, commandType: CommandType.StoredProcedure);
            }
            // The output value is read after the context is disposed and handed to SetItemCount as
            // the total.
            SetItemCount(parameters.Get<int>("@SumCount"));
            return detailTable;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // itemCount comes from the intRowCount entry of rowCount, with 0 given as the fallback
            // value.
            itemCount = rowCount.GetValue("intRowCount", 0);
            return sumData;
        }
    }
}
