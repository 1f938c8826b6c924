/*
 * Loads line rows for the receive bills the user has picked. It sends the session operator, the
 * bill ids, the share-fee and scrap flags, Remarks and the Wid/Pid filters to
 * Web_LoadSelfMadeReceiveBillDetail and returns the table. It shares report "705" with the index
 * source and has GetType 2.
 */
using System;
using System.Data;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeReceive
{
    [Serializable]
    public class SelectSelfMadeReceiveDetailDataSource : ReportMemoryDataSource<SelectSelfMadeReceiveBillPageParams>
    {
       

        public SelectSelfMadeReceiveDetailDataSource(SelectSelfMadeReceiveBillPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams)
        {
        }
        /// <summary>
        /// SetQueryParams replaces the parameter object. The next Query reads the new one.
        /// </summary>
        public override void SetQueryParams(SelectSelfMadeReceiveBillPageParams argument)
        {
            queryParams = argument;
        }
       
        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            // BillNumberId is read here only. It starts empty, so an unset value is sent as an
            // empty string.
            parameters.Add("@BillNumberId", queryParams.BillNumberId);
            parameters.Add("@ShowShareFee", queryParams.ShowShareFee);
            parameters.Add("@ShowScrap", queryParams.ShowScrap);
            parameters.Add("@Remarks", queryParams.Remarks);
            // The single Wid and Pid values are sent under the plural names @WIDs and @PIDs.
            parameters.Add("@WIDs", queryParams.Wid);
            parameters.Add("@PIDs", queryParams.Pid);
            DataTable dataTable;
            using (var connection = DbContextFactory.Create())
            {
                dataTable = connection.QueryDataTable("Web_LoadSelfMadeReceiveBillDetail", parameters,
                commandType: CommandType.StoredProcedure);
            }
            return dataTable;
        }
        public override string reportName()
        {
            return "705";
        }

        public override string GetReportType()
        {
            return "bill";
        }
        /// <summary>
        /// GetType returns 2, which marks this as the detail source next to the index source's 1.
        /// </summary>
        public override int GetType()
        {
            return 2;
        }
    }
}
