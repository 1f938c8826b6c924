/*
 * Supplies rows for the employee detail report. Query sends the filters to
 * Web_QueryMoneyETypeDetail and returns the table unchanged. SetQueryParams refreshes only the two
 * dates. AddSummaryItems always totals the base amount columns. It adds the n-prefixed columns
 * only under a currency condition, then hands the collection to the base implementation.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Data;
using System.IO;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Detail
{
    [Serializable]
    public class ArApEmpHkListDetailDataProvider : ReportMemoryDataSource<ArApEmpHkListDetailPageParam>
    {
        public ArApEmpHkListDetailDataProvider(ArApEmpHkListDetailPageParam argument) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }
        protected override DataTable Query()
        {
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@OperatorID", queryParams.OperatorID);
            // AsEmptyIfNull runs before the comparison, so null is sent as "" rather than the
            // default. "-1" is sent as the fifteen-code default, and "4" is sent as "4".
            sqlDbParameters.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull() == "-1" ? "305,215,11,45,160,116,115,189,4,450,36,93,159,181,312" : queryParams.BillTypes.AsEmptyIfNull());
            sqlDbParameters.Add("@CID", queryParams.CID);
            sqlDbParameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            sqlDbParameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());    
            sqlDbParameters.Add("@BIDS", queryParams.BIDS.AsEmptyIfNull());
            sqlDbParameters.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
            sqlDbParameters.Add("@EID", queryParams.EID);         
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable t = dbContext.QueryDataTable("Web_QueryMoneyETypeDetail", sqlDbParameters, null, null, CommandType.StoredProcedure);
                return t;
            }
        }
        /// <summary>
        /// Only the two dates are copied here. This method leaves BillTypes, CID, EID and the other
        /// filters of queryParams unchanged.
        /// </summary>
        public override void SetQueryParams(ArApEmpHkListDetailPageParam argument)
        {
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalmoney");
            items.Add("othertotal");
            items.Add("hk");
            items.Add("preferencemoney");
            items.Add("artotal");
            items.Add("aptotal");

            // The n-prefixed columns are added when a specific currency is chosen or foreign
            // currency is off. With foreign currency on and CID 0 they are skipped. With CID 2, or
            // with foreign currency off, they are added.
            if (queryParams.CID != 0 || !TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency)
            {
                items.Add("ntotalmoney");
                items.Add("nothertotal");
                items.Add("nhk");
                items.Add("npreferencemoney");
                items.Add("nartotal");
                items.Add("naptotal");
            }
            // The base call comes after this provider's own items have been added to the
            // collection.
            base.AddSummaryItems(items, true, false, false);
        }
        public override string reportName()
        {
            return "职员回款明细";
        }
    }
}
