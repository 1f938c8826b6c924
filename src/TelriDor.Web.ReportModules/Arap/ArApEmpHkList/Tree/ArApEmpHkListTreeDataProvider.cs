/*
 * Supplies rows for the tree report through the Web_QueryMoneyEtypeList stored procedure.
 * SetQueryParams copies the filters from the page argument into queryParams. Query turns them into
 * procedure parameters, with fallbacks for nulls. AddSummaryItems picks the totalled columns.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Tree
{
	[Serializable]
    public class ArApEmpHkListTreeDataProvider : MemoryDataProviderBase<ArApEmpHkListTreePageParam>
    {
        public ArApEmpHkListTreeDataProvider(ArApEmpHkListTreePageParam argument)
			: base(ConnectionUtils.GetSessionConnectionString, argument, true) { }


        protected override System.Data.DataTable Query()
        {
            #region

            SqlDbParameters QueryPara = new SqlDbParameters();
            QueryPara.Add("@OperatorID", queryParams.OperatorID);
            // A null BillTypes becomes "-1" and a null BIDS or SIDS becomes "0"; an empty string
            // is not null, so it passes through unchanged.
            QueryPara.Add("@BillTypes", (queryParams.BillTypes == null) ? "-1" : queryParams.BillTypes);
            QueryPara.Add("@CID", queryParams.CID);
            QueryPara.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            QueryPara.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            QueryPara.Add("@BIDS", (queryParams.BIDS == null) ? "0" : queryParams.BIDS);
            QueryPara.Add("@SIDS", (queryParams.SIDS == null) ? "0" : queryParams.SIDS);
            QueryPara.Add("@EID", (queryParams.EID == 0) ? 0 : queryParams.EID);
            QueryPara.Add("@ParID", queryParams.ParID.AsEmptyIfNull());
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.QueryDataTable("Web_QueryMoneyEtypeList", QueryPara, commandType: System.Data.CommandType.StoredProcedure);
            }

            #endregion
        }

        /// <summary>
        /// 设置查询参数函数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(ArApEmpHkListTreePageParam argument)
        {
            // Every filter is copied except OperatorID, which keeps whatever queryParams already
            // holds.
            queryParams.BillTypes = (argument.BillTypes).AsEmptyIfNull();
            queryParams.CID = argument.CID;
            queryParams.StartDate = (argument.StartDate).AsEmptyIfNull();
            queryParams.EndDate = (argument.EndDate).AsEmptyIfNull();
            queryParams.BIDS = (argument.BIDS).AsEmptyIfNull();
            queryParams.SIDS = (argument.SIDS).AsEmptyIfNull();
            queryParams.EID = argument.EID;
            queryParams.ParID = argument.ParID.AsEmptyIfNull();
        }

        /// <summary>
        /// Same columns as the line provider, with hk listed before preferencemoney; each figure
        /// has a base and an n-prefixed form, so a new figure usually needs both entries.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("xs");
            items.Add("othertotal");
            items.Add("hk");
            items.Add("preferencemoney");
            items.Add("adar");
            items.Add("ar");
            items.Add("xjhk");
            items.Add("yhhk");
            // With foreign currency on and CID 0, which is the all-currencies entry in the tree
            // page's currency list, only the eight base columns are totalled. A nonzero CID, or
            // foreign currency off, also adds the n-prefixed eight.
            if (queryParams.CID != 0 || !UserConfigSetting.IsForeignCurrency)
            {
                items.Add("nxs");
                items.Add("nothertotal");
                items.Add("nhk");
                items.Add("npreferencemoney");
                items.Add("nadar");
                items.Add("nar");
                items.Add("nxjhk");
                items.Add("nyhhk");
            }
        }
    }
}
