/*
 * Loads the settlement-unit payment detail rows through the Web_BType_Payment_Detail stored
 * procedure. Query reads every criterion from queryParams, and SetQueryParams changes only the
 * date range. AddSummaryItems chooses the columns that get totals.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Arap.APPaymentList.Detail
{
    [Serializable]
    public class PaymentListDetailDataProvider : ReportMemoryDataSource<PaymentListDetailPageParam>
    {
        public PaymentListDetailDataProvider(PaymentListDetailPageParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        protected override DataTable Query()
        {
            // String criteria such as dates and ID lists go through AsEmptyIfNull before being
            // sent. Integer IDs are sent as they are.
            var dbparam = new SqlDbParameters();
            dbparam.Add("@OperatorID", this.queryParams.OperatorID);
            dbparam.Add("@BillTypes", this.queryParams.BillTypes.AsEmptyIfNull());
            dbparam.Add("@CID", this.queryParams.CID);
            dbparam.Add("@StartDate", this.queryParams.StartDate.AsEmptyIfNull());
            dbparam.Add("@EndDate", this.queryParams.EndDate.AsEmptyIfNull());
            dbparam.Add("@CStartDate", this.queryParams.CStartDate.AsEmptyIfNull());
            dbparam.Add("@CEndDate", this.queryParams.CEndDate.AsEmptyIfNull());
            dbparam.Add("@EIDS", this.queryParams.EIDS.AsEmptyIfNull());
            dbparam.Add("@SIDS", this.queryParams.SIDS.AsEmptyIfNull());
            dbparam.Add("@BID", this.queryParams.BID);

            // A new context is made for each query, and the using block disposes it once the table
            // has been returned.
            using (IDbContext c = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return c.QueryDataTable("Web_BType_Payment_Detail", dbparam,
                    commandType: CommandType.StoredProcedure);
            }
        }
        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(PaymentListDetailPageParam argument)
        {
            // Only the two dates are copied from the argument. OperatorID, CID, BID, the bill
            // types and the ID lists keep their earlier values.
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("sum_total");
            items.Add("nsum_total");
            // After the two fixed totals, the base overload adds further items. The last argument
            // comes from the user setting IsUseDefineTextSum.
            AddSummaryItems(items, true, false, Config.UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "结算单位付款明细";
        }
    }
}
