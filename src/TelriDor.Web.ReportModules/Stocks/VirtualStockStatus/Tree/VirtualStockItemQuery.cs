/*
 * Serves the free-item virtual stock query page. The controller hands its page parameters to a
 * memory-backed data provider. The provider copies the filter fields and runs the
 * Web_VirtureItemsQuery stored procedure on the session connection, returning the procedure's
 * table unchanged.
 */
using System;
using System.Data;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Tree
{
    public class VirtualStockItemQuery : ReportBaseController<VirtualStockItemQueryPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The provider is built from pageParams here; SetQueryParams later copies SID, KID,
            // PID and ShowStockStop into the provider's own queryParams, which is what Query
            // reads.
            Context["PtypeItemSearchDataSource"] = new VirtualStockItemQueryDataProvider(pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "自由项虚拟库存查询"
            };
        }
    }

    [Serializable]
    public class VirtualStockItemQueryDataProvider : MemoryDataProviderBase<VirtualStockItemQueryPageParam>
    {
        public VirtualStockItemQueryDataProvider(VirtualStockItemQueryPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(VirtualStockItemQueryPageParam argument)
        {
            queryParams.SID = argument.SID;
            queryParams.KID = argument.KID;
            queryParams.PID = argument.PID;
            queryParams.ShowStockStop = argument.ShowStockStop;
        }

        protected override DataTable Query()
        {
            SqlDbParameters args = new SqlDbParameters();
            // The operator comes from the session EID, not from the page parameters.
            args.Add("@OperatorId", SessionManager.EID);
            args.Add("@SID", queryParams.SID.AsEmptyIfNull());
            args.Add("@KID", queryParams.KID.AsEmptyIfNull());
            args.Add("@PID", queryParams.PID.AsEmptyIfNull());
            args.Add("@showstockstop", queryParams.ShowStockStop);
            // The virtual-quantity SQL setting from user configuration is passed to the procedure
            // alongside the filters.
            args.Add("@virtualqtysql", UserConfigSetting.VirtualQtySQL);

            DataTable queryTable = null;
            using (var db = DbContextFactory.Create())
            {
               queryTable = db.QueryDataTable("Web_VirtureItemsQuery", args, null, null, CommandType.StoredProcedure);
            }

            return queryTable;
        }
    }

    [Serializable]
    public class VirtualStockItemQueryPageParam : PageBaseParams
    {
        public string SID { get; set; }
        public string KID { get; set; }
        public string PID { get; set; }
        public int ShowStockStop { get; set; }
    }
}
