/*
 * Supplies rows for the line report by running the Web_QueryMoneyETypeLine stored procedure.
 * SetQueryParams refreshes the dates and the employee-type code and name from the page argument.
 * Query turns queryParams into procedure parameters and returns the table. AddSummaryItems names
 * the columns to total, and adds the n-prefixed set only under the currency rule below.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Line
{
	[Serializable]
    public class ArApEmpHkListLineDataProvider : MemoryDataProviderBase<ArApEmpHkListLinePageParam>
    {
        public ArApEmpHkListLineDataProvider(ArApEmpHkListLinePageParam argument)
			: base(ConnectionUtils.GetSessionConnectionString, argument, false) { }

        /// <summary>
        /// 重载Query函数，调用SP查询条目结果集
        /// </summary>
        /// <returns></returns>
        protected override System.Data.DataTable Query()
        {
            #region

            // String parameters go through AsEmptyIfNull and the int parameters OperatorID and CID
            // pass as they are; TypeId is a string but is sent to @ETypeId without that fallback.
            SqlDbParameters QueryPara = new SqlDbParameters();
            QueryPara.Add("@OperatorID", queryParams.OperatorID);
            QueryPara.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());
            QueryPara.Add("@CID", queryParams.CID);
            QueryPara.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            QueryPara.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            QueryPara.Add("@BIDS", queryParams.BIDS.AsEmptyIfNull());
            QueryPara.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
            QueryPara.Add("@ETypeId", queryParams.TypeId);
            QueryPara.Add("@ETypeCode", queryParams.ETypeCode.AsEmptyIfNull());
            QueryPara.Add("@ETypeName", queryParams.ETypeName.AsEmptyIfNull());
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.QueryDataTable("Web_QueryMoneyETypeLine", QueryPara, commandType: System.Data.CommandType.StoredProcedure);
            }

            #endregion
        }

        /// <summary>
        /// 设置查询参数函数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(ArApEmpHkListLinePageParam argument)
        {
            // Only the dates, code and name are refreshed here; OperatorID, BillTypes, CID, BIDS,
            // SIDS and TypeId keep whatever queryParams already held when Query runs.
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            queryParams.ETypeCode =( argument.ETypeCode).AsEmptyIfNull();
            queryParams.ETypeName = (argument.ETypeName).AsEmptyIfNull();
        }

        /// <summary>
        /// 添加合计字段
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("xs");
            items.Add("othertotal");
            items.Add("preferencemoney");
            items.Add("hk");
            items.Add("adar");
            items.Add("ar");
            items.Add("xjhk");
            items.Add("yhhk");
            // The n-prefixed totals are added when CID is nonzero or foreign currency is off. For
            // example, with foreign currency on and CID 0, only the eight base columns are
            // totalled; with CID 2, all sixteen are.
            if (queryParams.CID != 0 || !UserConfigSetting.IsForeignCurrency)
            {
                items.Add("nxs");
                items.Add("nothertotal");
                items.Add("npreferencemoney");
                items.Add("nhk");
                items.Add("nadar");
                items.Add("nar");
                items.Add("nxjhk");
                items.Add("nyhhk");
            }
        }
    }
}
