/*
 * Supplies the rows for the subcontract-back bill selection list. The constructor hands the
 * session connection string and the page parameters to the ReportMemoryDataSource base, and
 * SetQueryParams replaces queryParams with whatever argument it is given. Query turns queryParams
 * into named parameters for the stored procedure Web_LoadSubcontractBackBill and returns its
 * DataTable. reportName, GetReportType and GetType return fixed values.
 */
using System;

using System.Data;

using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor;
using Galbenia.Web.Ajax;

using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;



namespace TelriDor.Web.Manufacture.Subcontract.SubcontractBack
{
    [Serializable()]
    public class LoadSubcontractBackBillDataProvider : ReportMemoryDataSource<LoadSubcontractBackPageParam>
    {
        public LoadSubcontractBackBillDataProvider(LoadSubcontractBackPageParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param)
        {

        }

        public override void SetQueryParams(LoadSubcontractBackPageParam argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// String filters go through AsEmptyIfNull before they are added. The int fields CID, SID
        /// and IfRedword are added as they are, so their default of 0 reaches the procedure when
        /// the client sets nothing.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters sql = new SqlDbParameters();

            // The operator comes from SessionManager.EID and not from the page parameters, so the
            // client cannot choose it.
            sql.Add("@OperatorID", SessionManager.EID);
            sql.Add("@StartDate", queryParams.StartDate);
            sql.Add("@EndDate", queryParams.EndDate);
            sql.Add("@SID", queryParams.SID);
            sql.Add("@DealBIDs", queryParams.DealBIDs.AsEmptyIfNull());
            sql.Add("@CID", queryParams.CID);
            sql.Add("@ClientBIDs", queryParams.ClientBIDs.AsEmptyIfNull());
            sql.Add("@BIDs", queryParams.BIDs.AsEmptyIfNull());
            sql.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());
            sql.Add("@DIDs", queryParams.DIDs.AsEmptyIfNull());  //部门单据列表增加此内容
            sql.Add("@KIDs", queryParams.KIDs.AsEmptyIfNull());
            sql.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            sql.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            sql.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            sql.Add("@ifredword", queryParams.IfRedword);
            sql.Add("@ProductRemarks", queryParams.ProductRemarks.AsEmptyIfNull());
            sql.Add("@MaterialRemarks", queryParams.MaterialRemarks.AsEmptyIfNull());
            sql.Add("@Makers", queryParams.Makers.AsEmptyIfNull());
            sql.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            DataTable result;

            // A fresh context is created for each call and disposed once the procedure returns;
            // the DataTable is returned after disposal.
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                result = ctx.QueryDataTable("Web_LoadSubcontractBackBill", sql, null, default(int?), CommandType.StoredProcedure);
            }

            return result;
        }
        /// <summary>
        /// Fixed identifiers read by the report base class; they do not change with the query
        /// parameters.
        /// </summary>
        public override string reportName()
        {
            return "805";
        }

        public override string GetReportType()
        {
            return "bill";
        }
        public override int GetType()
        {
            return 1;
        }

    }

}
