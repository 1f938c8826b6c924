/*
 * Defines the filter object shared by the subcontract task selectors, plus two data providers that
 * turn it into stored-procedure calls: one for the bill list and one for the lines of a chosen
 * bill. Controllers fill a SelectSubcontractTaskBillPageParam and pass it to a provider's
 * constructor, and SetQueryParams can replace it. Query reads queryParams to build named
 * parameters, turning null text filters into empty values. Both providers use report name "801"
 * but differ in report type and GetType code.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Dapper;
using System.Data;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractTask
{
    [Serializable]
    public class SelectSubcontractTaskBillPageParam : SelectBillPageBaseParams
    {
        public string DealBIDs { get; set; }
        public string TaskStatus { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string Makers { get; set; }
        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string ProductPIDs { get; set; }
        public string MaterialPIDs { get; set; }
        public string ProductRemarks { get; set; }
        public string MaterialRemarks { get; set; }
        public string DoneState { get; set; }
        public string ReworkState { get; set; }
        public int BillType { get; set; }
        public string BillID { get; set; }
        public int CID { get; set; }
        public string BillNumberID { get; set; }
        public string SubcontractType { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
        public string DealBName { get; set; }
        /// <summary>
        /// SID defaults to 2 when the caller does not set it.
        /// </summary>
        public int SID { get; set; } = 2;
        /// <summary>
        /// IsMain defaults to "99" and is passed to the list procedure unchanged.
        /// </summary>
        public string IsMain { get; set; } = "99";
        public string Status { get; set; }
    }

    [Serializable]
    public class SelectSubcontractTaskBillDataProvider : ReportMemoryDataSource<SelectSubcontractTaskBillPageParam>
    {
        public SelectSubcontractTaskBillDataProvider(SelectSubcontractTaskBillPageParam param)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, param)
        {
        }

        /// <summary>
        /// This is fixed at "801" whatever the bill type, unlike the index provider, which names
        /// its report after BillType.
        /// </summary>
        public override string reportName()
        {
            return "801";
        }
        public override string GetReportType()
        {
            return "selfbill";
        }
        public override int GetType()
        {
            return 0;
        }

        public override void SetQueryParams(SelectSubcontractTaskBillPageParam argument)
        {
            base.queryParams = argument;
        }
        /// <summary>
        /// 设置要查询的参数(订单号，单号编号、交货日期，客户编号、状态)
        /// </summary>
        /// <returns></returns>
        protected override System.Data.DataTable Query()
        {
            // Optional text filters are passed through AsEmptyIfNull. SubcontractType, IsMain,
            // CID, SID and BillType are passed as they stand, so a null SubcontractType stays
            // null.
            var param = new SqlDbParameters();
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@BillType", queryParams.BillType);
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@EndDate", queryParams.EndDate);
            param.Add("@SubcontractType", queryParams.SubcontractType);
            param.Add("@SID", queryParams.SID);
            param.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());
            param.Add("DIDs", queryParams.DIDs.AsEmptyIfNull());
            param.Add("Makers", queryParams.Makers.AsEmptyIfNull());
            param.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            param.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            param.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            param.Add("@TaskStatus", queryParams.TaskStatus.AsEmptyIfNull());
            param.Add("@DealBIDs", queryParams.DealBIDs.AsEmptyIfNull());
            param.Add("@ProductPIDs", queryParams.ProductPIDs.AsEmptyIfNull());
            param.Add("@MaterialPIDs", queryParams.MaterialPIDs.AsEmptyIfNull());
            param.Add("@ProductRemarks", queryParams.ProductRemarks.AsEmptyIfNull());
            param.Add("@MaterialRemarks", queryParams.MaterialRemarks.AsEmptyIfNull());
            param.Add("@DoneState", queryParams.DoneState.AsEmptyIfNull());
            param.Add("@ReworkState", queryParams.ReworkState.AsEmptyIfNull());
            param.Add("@IsMain", queryParams.IsMain);
            param.Add("@CID", queryParams.CID);
            param.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            dynamic result;
            // Opens a context from the container-resolved factory, runs the list procedure and
            // disposes the context before returning the table.
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
               result = dbcontext.QueryDataTable("Web_LoadSubcontractTaskBillIndex", param, commandType: CommandType.StoredProcedure);
            }
            return result;
        }
    }
    /// <summary>
    /// Loads the lines of one subcontract task bill for the detail grid.
    /// </summary>
    [Serializable]
    public class SelectSubcontractTaskBillDetailDataProvider : ReportMemoryDataSource<SelectSubcontractTaskBillPageParam>
    {
        public SelectSubcontractTaskBillDetailDataProvider(SelectSubcontractTaskBillPageParam param)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, param)
        {
        }

        public override void SetQueryParams(SelectSubcontractTaskBillPageParam argument)
        {
            base.queryParams = argument;
        }
        /// <summary>
        /// 设置要查询的参数(订单号，单号编号、交货日期，客户编号、状态)
        /// </summary>
        /// <returns></returns>
        protected override System.Data.DataTable Query()
        {
            // The procedure receives BillID and BillType plus the TaskStatus and material filters.
            // Null text filters become empty values.
            var param = new SqlDbParameters();
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@BillID", queryParams.BillID);
            param.Add("@BillType", queryParams.BillType);
            param.Add("@TaskStatus", queryParams.TaskStatus.AsEmptyIfNull());
            param.Add("@MaterialPIDs", queryParams.MaterialPIDs.AsEmptyIfNull());
            param.Add("@MaterialRemarks", queryParams.MaterialRemarks.AsEmptyIfNull());
            dynamic queryDy = new System.Data.DataTable();
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                queryDy = dbcontext.QueryDataTable("Web_LoadSubcontractTaskBillDetail", param, commandType: CommandType.StoredProcedure);
            }
            return queryDy;
        }
        public override string reportName()
        {
            return "801";
        }
        public override string GetReportType()
        {
            return "bill";
        }
        public override int GetType()
        {
            return 3;
        }
    }
}
