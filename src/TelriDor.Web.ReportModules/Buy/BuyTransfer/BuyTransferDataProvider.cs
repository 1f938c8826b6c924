/*
 * Loads the whole QC transfer report in one call to the stored procedure Web_Buy_Transfer, with no
 * paging arguments. It passes the session EID as the operator along with the filters from
 * BuyTransferPageParams. The summary row totals the ordinary and transferred quantities, plus
 * whatever the base class adds.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;


namespace TelriDor.Web.ReportModules.Buy.BuyTransfer
{
    [Serializable]
    public class BuyTransferDataProvider : ReportMemoryDataSource<BuyTransferPageParams>
    {
        public BuyTransferDataProvider(BuyTransferPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        /// <summary>
        /// Replaces queryParams, which Query reads the next time it runs.
        /// </summary>
        public override void SetQueryParams(BuyTransferPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            // The operator comes from the session, while @EID is the filter value taken from the
            // page parameters.
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            // The string filters pass through AsEmptyIfNull. The dates, TransferType and
            // TransferOp are passed as they are.
            parameters.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            parameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            parameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            parameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            parameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            parameters.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            parameters.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            parameters.Add("@BuyQCBillCode", queryParams.BuyQCBillCode.AsEmptyIfNull());
            parameters.Add("@BuyOrderBillCode", queryParams.BuyOrderBillCode.AsEmptyIfNull());
            parameters.Add("@BuyPQSendBillCode", queryParams.BuyPQSendBillCode.AsEmptyIfNull());
            parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameters.Add("@TransferType", queryParams.TransferType);
            parameters.Add("@TransferOp", queryParams.TransferOp);
            

            parameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            //执行
            DataTable dataSource;
            // The context is disposed right after the call, so only the DataTable is kept.
            using (var db = DbContextFactory.Create())
            {
           
                dataSource = db.QueryDataTable("Web_Buy_Transfer", parameters, null,120,
                                                                  CommandType.StoredProcedure, true);
            }            
            return dataSource;
        }

        /// <summary>
        /// Names the four quantity columns to total, then calls the base overload. The last flag of
        /// that call follows the user's IsUseDefineTextSum setting.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("floatqty");
            items.Add("transferqty");//转单数量
            items.Add("transferfloatqty");//转单辅助数量
            AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// The same fixed title is used for the page and the print name in BuyTransfer.
        /// </summary>
        public override string reportName()
        {
            return "采购质检结果转单";
        }
    }
}
