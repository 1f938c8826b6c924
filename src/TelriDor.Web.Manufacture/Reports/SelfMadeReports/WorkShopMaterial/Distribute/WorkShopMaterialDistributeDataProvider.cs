/*
 * Loads the workshop stock distribution report with one call to the Web_WorkShopStockDistribute
 * procedure, passing no paging arguments, so the whole result comes back in one table. It marks
 * qty and total as summed columns. WorkShopMaterialDistributePageParams carries the filters and
 * takes the operator from the session when it is built.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.Distribute
{
    [Serializable]
    public class WorkShopMaterialDistributeDataProvider : MemoryDataProviderBase<WorkShopMaterialDistributePageParams>
    {
        public WorkShopMaterialDistributeDataProvider(WorkShopMaterialDistributePageParams pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            IsFirstSkipQuery = false;//非外层菜单默认直接查询
        }

        public override void SetQueryParams(WorkShopMaterialDistributePageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            SqlDbParameters param = new SqlDbParameters();
            // The operator is read from the session here, not from queryParams.OperatorId;
            // StartDate is sent as the procedure's @EndDatePoint, and ParId as @pid.
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@ntype", queryParams.nFlag);
            param.Add("@pid", queryParams.ParId.AsEmptyIfNull());
            param.Add("@EndDatePoint", queryParams.StartDate);
            param.Add("@WID", queryParams.WID.AsEmptyIfNull());
            param.Add("@SID", queryParams.SID.AsEmptyIfNull());
            param.Add("@isshowstop", queryParams.DisplayStop);
            // Always 1; only isshowstop changes, following DisplayStop.
            param.Add("@showstockstop", 1);
            param.Add("@ItemID", queryParams.ItemID.AsEmptyTrimIfNull());
            param.Add("@GoodsNumber", queryParams.GoodsNumber.AsEmptyTrimIfNull());

            DataTable dt = null;
            using (var db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_WorkShopStockDistribute", param, commandType: CommandType.StoredProcedure, retainConnectionOpenAfterCommand: false);
            }
            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // qty and total are the columns summed for the summary row.
            items.Add("qty");
            items.Add("total");
        }
    }

    [Serializable]
    public class WorkShopMaterialDistributePageParams : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public WorkShopMaterialDistributePageParams()
        {
            // Each new instance starts with the session's operator.
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public int nFlag { get; set; } = 0;
        public string SID { get; set; }
        public string WID { get; set; }
        public string StartDate { get; set; }
        public bool DisplayStop { get; set; }
        public int PID { get; set; }
        public string ParId { get; set; }
        public string ItemID { get; set; }
        public string GoodsNumber { get; set; }
    }
}
