/*
 * Loads the tree for one order BOM line by running Web_OrderBomTree with Pid, BillNumberId and Id
 * from the page parameters, returning the whole result for the in-memory provider base.
 * SetQueryParams swaps in the parameters for the next load.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    [Serializable]
    public class IntroduceOrderBomTreeDataSource : MemoryDataProviderBase<IntroduceOrderBomPageParams>
    {
        public IntroduceOrderBomTreeDataSource(IntroduceOrderBomPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
        }

        public override void SetQueryParams(IntroduceOrderBomPageParams argParams)
        {
            queryParams = argParams;
        }

        protected override DataTable Query()
        {
            var parm = new SqlDbParameters();
            // All three values go through unchanged; BillNumberId is a long and Id an int, and
            // both are 0 when not set.
            parm.Add("@pid", queryParams.Pid);
            parm.Add("@billnumberid", queryParams.BillNumberId);
            parm.Add("@id", queryParams.Id);
            DataTable treeTable;
            using (var context = DbContextFactory.Create())
            {
                treeTable = context.QueryDataTable("Web_OrderBomTree", parm,
                    commandType: CommandType.StoredProcedure);
            }
            return treeTable;
        }
    }
}
