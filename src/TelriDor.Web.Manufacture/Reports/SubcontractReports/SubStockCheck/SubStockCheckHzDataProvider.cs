/*
 * Loads the rows of the subcontract stock-check summary grid by calling the
 * Gp_SubcontractCheckHzBill procedure with the current operator and the filters from
 * SubStockCheckHzPageParam. The page creates it in Initialize, SetQueryParams replaces selected
 * filters before a later query, and AddSummaryItems names the columns listed as summary items.
 */
using System;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    [Serializable]

    public class SubStockCheckHzDataProvider : MemoryDataProviderBase<SubStockCheckHzPageParam>
    {
        public SubStockCheckHzDataProvider(SubStockCheckHzPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Null text filters are sent as empty strings, an unset Flag as 1 and an unset
        /// ifserialcheck as -1, so the procedure always receives a value for each.
        /// </summary>
        protected override DataTable Query()
        {
            var param = new SqlDbParameters();
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            param.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            param.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            param.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            param.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            param.Add("@Flag", queryParams.Flag.HasValue ? queryParams.Flag : 1);
            param.Add("@StypeId", queryParams.Sid.AsEmptyIfNull());
            param.Add("@ifserialcheck", queryParams.ifserialcheck.HasValue ? queryParams.ifserialcheck : -1);
            DataTable dt = new DataTable();

            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                param.Add("@StypeId", UserInfoSetting.SID);
                dt = dbCtx.QueryDataTable("Gp_SubcontractCheckHzBill", param);
            }
            return dt;
        }

        /// <summary>
        /// Copies only these eight filters from the incoming argument; Sid, BFullName and
        /// ifserialcheck keep the values the provider already holds.
        /// </summary>
        public override void SetQueryParams(SubStockCheckHzPageParam argument)
        {
            queryParams.DealBID = argument.DealBID;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.BillType = argument.BillType;
            queryParams.Flag = argument.Flag;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
        }

        /// <summary>
        /// Each name added here must match a column returned by Gp_SubcontractCheckHzBill for that
        /// column to be summarized.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("mqty");
            items.Add("floatqty");
            items.Add("stockmqty");
            items.Add("stockqty");
            items.Add("stockfloatqty");
            items.Add("overmqty");
            items.Add("overqty");
            items.Add("overnqty");
            items.Add("losemqty");
            items.Add("loseqty");
            items.Add("losenqty");
            items.Add("countmqty");
            items.Add("countqty");
            items.Add("countnqty");
            items.Add("qtymoney");
            items.Add("countmoney");
        }
    }
}
