/*
 * Supplies the rows for the production-task selector grids by running the listing stored procedure
 * with the page's filters. SetQueryParams replaces those filters. Query runs the procedure only
 * when IsQuery is set and otherwise returns an empty table, which lets the controller build
 * several sources of which only one loads. reportName, GetReportType and GetType give the fixed
 * identifiers used for reports.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeTask
{
    /// <summary>
    /// 选择生产任务单
    /// 数据源
    /// </summary>
    [System.Serializable]
    public class SelectSelfMadeTaskBillDataProvider : ReportMemoryDataSource<SelectSelfMadeTaskBillPageParams>
    {
        /// <summary>
        /// 构造 
        /// </summary>
        /// <param name="argument"></param>
        public SelectSelfMadeTaskBillDataProvider(SelectSelfMadeTaskBillPageParams argument)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        /// <summary>
        /// The whole params object is replaced. No earlier filter value is kept or merged.
        /// </summary>
        public override void SetQueryParams(SelectSelfMadeTaskBillPageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            //无工序派工  情况下 立单查询 报工状态
            if (!this.queryParams.IsQuery)
            {
                // With IsQuery false the result is a new table with no columns and no database
                // call is made.
                return new DataTable();
            }
            #region 读取 dataset
            var dbPara = new SqlDbParameters();
            // Unlike the controller's web method, operator, SID and IsMain come from the params.
            // BillCode is not trimmed, and @DiyConditon is sent in place of @Filter and @IsApp.
            dbPara.Add("@OperatorId", this.queryParams.OperatorId);
            dbPara.Add("@BillType", this.queryParams.BillType);
            dbPara.Add("@StartDate", this.queryParams.StartDate);
            dbPara.Add("@EndDate", this.queryParams.EndDate);
            dbPara.Add("@SelfModeType", this.queryParams.SelfModeType);
            dbPara.Add("@SID", this.queryParams.SID);
            dbPara.Add("@EIDs", this.queryParams.EIDs.AsEmptyIfNull());
            dbPara.Add("@DIDs", this.queryParams.DIDs.AsEmptyIfNull());
            dbPara.Add("@Makers", this.queryParams.Makers.AsEmptyIfNull());
            dbPara.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            dbPara.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            dbPara.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            dbPara.Add("@TaskStatus", this.queryParams.TaskStatus.AsEmptyIfNull());
            dbPara.Add("@WIDs", this.queryParams.WIDs);
            dbPara.Add("@IsMain", this.queryParams.IsMain);
            dbPara.Add("@ProductPIDs", this.queryParams.ProductPIDs.AsEmptyIfNull());
            dbPara.Add("@MaterialPIDs", this.queryParams.MaterialPIDs.AsEmptyIfNull());
            dbPara.Add("@ProductRemarks", this.queryParams.ProductRemarks.AsEmptyIfNull());
            dbPara.Add("@MaterialRemarks", this.queryParams.MaterialRemarks.AsEmptyIfNull());
            dbPara.Add("@DoneState", this.queryParams.DoneState.AsEmptyIfNull());
            dbPara.Add("@ReworkState", this.queryParams.ReworkState.AsEmptyIfNull());
            dbPara.Add("@ProcedureTypes", this.queryParams.ProcedureTypes.AsEmptyIfNull());
            dbPara.Add("@ProcedureIds", this.queryParams.ProcedureIds.AsEmptyIfNull());
            dbPara.Add("@ProcedureRemarks", this.queryParams.ProcedureRemarks.AsEmptyIfNull());
            dbPara.Add("@DiyConditon", this.queryParams.DiyConditon.AsEmptyIfNull());

            DataTable re = new DataTable();
            // The context is disposed when the using block ends, before the table is returned.
            using (var fac = DbContextFactory.Create())
            {
                re = fac.QueryDataTable("Web_LoadSelfMadeTaskBillIndex", dbPara, commandType: CommandType.StoredProcedure);
            }
            #endregion
            return re;
        }

        public override string reportName()
        {
            // Rework, NoProcedureTrus, Issue, IssueMaterial and ReachIn all report under the
            // numeric value of GP_SelfMadeTaskBill. Trus and any other type use their own value.
            var billType = this.queryParams.BillType;
            if (this.queryParams.BillType == BillType.GP_SelfMadeTaskBill_Rework ||
                this.queryParams.BillType == BillType.GP_SelfMadeTaskBill_NoProcedureTrus ||
                this.queryParams.BillType == BillType.GP_SelfMadeTaskBill_Issue||
                this.queryParams.BillType == BillType.GP_SelfMadeTaskBill_IssueMaterial||
                this.queryParams.BillType == BillType.GP_SelfMadeTaskBill_ReachIn
                )
                return ((int)BillType.GP_SelfMadeTaskBill).ToString();
            return ((int)billType).ToString();
        }

        public override string GetReportType()
        {
            // Every instance returns the same report type whatever its bill type.
            return "selfbill";
        }

        public override int GetType()
        {
            // Always 0.
            return 0;
        }
    }
}
