/*
 * Searches shared bills by many filters and returns the result table for a selector report.
 * SelectSharedBillPageParam gathers the filters: its strings default to empty, SID defaults to 2,
 * and OperatorId is set from the session when the object is built. The provider copies most of
 * these fields in SetQueryParams and passes them to a single stored procedure in Query. The report
 * name depends on BillType, while the report type is always "bill".
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class SelectSharedBillPageParam : SelectBillPageBaseParams
    {
        public string EIDs { get; set; } = "";
        public string Makers { get; set; } = "";
        public string DIDs { get; set; } = "";
        public string DealBIDs { get; set; } = "";
        public string BIDs { get; set; } = "";
        /// <summary>
        /// Defaults to 2, and because SetQueryParams does not copy it, it stays at the value given
        /// to the constructor.
        /// </summary>
        public int SID { get; set; } = 2;
        public string PIDs { get; set; } = "";
        public string BillCode { get; set; } = "";
        public string Explain { get; set; } = "";
        public string Comment { get; set; } = "";
        public string Remarks { get; set; } = "";
        public string DiyConditon { get; set; } = "";
        public string BillTypes { get; set; } = "";
        /// <summary>
        /// OperatorId is filled from the session's EID at construction, so an instance keeps the
        /// operator of the session that built it.
        /// </summary>
        public SelectSharedBillPageParam()
        {
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public int BillType { get; set; }
        public bool NotIncludeShared { get; set; }
    }
    [Serializable]
    public class FillSharedSelectBillDataSourceProvider : ReportMemoryDataSource<SelectSharedBillPageParam>
    {
        public FillSharedSelectBillDataSourceProvider(SelectSharedBillPageParam queryParams)
        : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            var dt = new DataTable();

            using (DbHelper dbHelper = base.CreateDbHelper(base.ConnectionString, true))
            {

                // Most strings go through the null-to-empty step before binding, so a null filter
                // reaches the procedure as an empty string.
                dbHelper.AddParameter("@StartDate", queryParams.StartDate.AsEmptyIfNull());
                dbHelper.AddParameter("@EndDate", queryParams.EndDate.AsEmptyIfNull());
                dbHelper.AddParameter("@BIDs", queryParams.BIDs.AsEmptyIfNull());
                dbHelper.AddParameter("@DealBIDs", queryParams.DealBIDs.AsEmptyIfNull());
                dbHelper.AddParameter("@EIDs", queryParams.EIDs.AsEmptyIfNull());
                dbHelper.AddParameter("@DIDs", queryParams.DIDs.AsEmptyIfNull());
                dbHelper.AddParameter("@Makers", queryParams.Makers.AsEmptyIfNull());
                dbHelper.AddParameter("@SID", queryParams.SID);
                dbHelper.AddParameter("@PIDs", queryParams.PIDs.AsEmptyIfNull());
                // BillCode follows the same null-to-empty rule, written here as a conditional.
                dbHelper.AddParameter("@BillCode", queryParams.BillCode != null ? queryParams.BillCode : "");
                // The BillTypes list is sent under the name @SearchBillType, while the single
                // BillType goes as @BillType.
                dbHelper.AddParameter("@SearchBillType", queryParams.BillTypes.AsEmptyIfNull());
                dbHelper.AddParameter("@BillType", queryParams.BillType);
                // This value is read from the session at call time, not from the OperatorId
                // property.
                dbHelper.AddParameter("@OperatorId", SessionManager.EID);
                dbHelper.AddParameter("@comment", queryParams.Comment.AsEmptyIfNull());
                dbHelper.AddParameter("@explain", queryParams.Explain.AsEmptyIfNull());
                dbHelper.AddParameter("@remarks", queryParams.Remarks.AsEmptyIfNull());
                dbHelper.AddParameter("@isincludecompleted", queryParams.NotIncludeShared);
                // DiyConditon is the only string here passed without the null-to-empty step.
                dbHelper.AddParameter("@DiyConditon", queryParams.DiyConditon);
                dt = dbHelper.ExecuteProcedure("Gp_QuerySharedBillIndex");
            }
            return dt;
        }

        /// <summary>
        /// DealBIDs, SID and NotIncludeShared are not copied, so they keep the values given to the
        /// constructor.
        /// </summary>
        public override void SetQueryParams(SelectSharedBillPageParam argument)
        {
            // StartDate and EndDate come from the base params and are copied as they stand, null
            // included.
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.BIDs = argument.BIDs;
            queryParams.EIDs = argument.EIDs;
            queryParams.DIDs = argument.DIDs;
            queryParams.Makers = argument.Makers;
            queryParams.PIDs = argument.PIDs;
            queryParams.BillCode = argument.BillCode;
            queryParams.BillType = argument.BillType;
            queryParams.BillTypes = argument.BillTypes;
            queryParams.Comment = argument.Comment;
            queryParams.Explain = argument.Explain;
            queryParams.Remarks = argument.Remarks;
            queryParams.DiyConditon = argument.DiyConditon;
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }

        /// <summary>
        /// With BillType equal to BUYSHAREFEEBILL_VCHTYPE the name is "34,16"; any other value
        /// gives "11,305".
        /// </summary>
        public override string reportName()
        {
            if (queryParams.BillType == (int)BillType.BUYSHAREFEEBILL_VCHTYPE) return "34,16";
            return "11,305";
        }
    }
}
