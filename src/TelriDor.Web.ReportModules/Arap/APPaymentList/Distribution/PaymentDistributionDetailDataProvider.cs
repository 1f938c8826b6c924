/*
 * Loads payment distribution detail rows through the Web_Payment_Distribute_Detail stored
 * procedure. It takes a narrower set of criteria than the list detail provider: an @EId value
 * instead of the EIDS list, and no second date range. SetQueryParams refreshes only the two dates.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Arap.APPaymentList.Distribution
{
    [Serializable]
    public class PaymentDistributionDetailDataProvider : MemoryDataProviderBase<PaymentDistributionDetailPageParam>
    {
        public PaymentDistributionDetailDataProvider(PaymentDistributionDetailPageParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        protected override DataTable Query()
        {
            var dbparam = new SqlDbParameters();
            dbparam.Add("@OperatorID", this.queryParams.OperatorID);
            dbparam.Add("@BillTypes", this.queryParams.BillTypes.AsEmptyIfNull());
            dbparam.Add("@CID", this.queryParams.CID);
            dbparam.Add("@StartDate", this.queryParams.StartDate.AsEmptyIfNull());
            dbparam.Add("@EndDate", this.queryParams.EndDate.AsEmptyIfNull());
            dbparam.Add("@BID", this.queryParams.BID);
            dbparam.Add("@SIDS", this.queryParams.SIDS.AsEmptyIfNull());
            dbparam.Add("@EId", this.queryParams.EID);

            // The context is disposed by the using block after the table comes back.
            using (IDbContext c = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return c.QueryDataTable("Web_Payment_Distribute_Detail", dbparam, commandType: CommandType.StoredProcedure);
            }
        }
        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(PaymentDistributionDetailPageParam argument)
        {
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("sum_total");
            // nsum_total is added when a CID is chosen or foreign currency is off. Example: CID 0
            // with foreign currency on gives only sum_total, while CID 3 gives both.
            if (this.queryParams.CID != 0 || !Config.UserConfigSetting.IsForeignCurrency)
            {
                items.Add("nsum_total");
            }
        }
    }
}
