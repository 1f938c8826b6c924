/*
 * Fills the expense bill selector by sending the filters in queryParams to the
 * Web_QuerySelectExpense stored procedure and returning the DataTable it produces. Several filters
 * are comma-separated id lists passed as single strings. Query builds the parameters and runs them
 * on a context from the base DbContextFactory. SetQueryParams writes new filter values onto the
 * held instance beforehand, so the next Query uses them. GetReportType, GetType and reportName
 * return fixed identifiers.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using System;
using System.Data;
using JalviTec.ORM;
using TelriDor.Web;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 费用单选择列表查询数据源
    /// </summary>    
    [Serializable]
    public class SelectExpenseBillDataProvider : ReportMemoryDataSource<SelectExpenseBillPageParam>
    {
        /// <summary>
        /// Gives the base class the session connection string accessor, the initial filters and a
        /// false flag.
        /// </summary>
        public SelectExpenseBillDataProvider(SelectExpenseBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        { }

        protected override DataTable Query()
        {
            #region 定义参数
            SqlDbParameters parameters = new SqlDbParameters();
            // Here the operator id comes from queryParams, not from SessionManager as in the AR/AP
            // audit provider.
            parameters.Add("@OperatorId", queryParams.OperatorId);//操作员id

            parameters.Add("@SID", queryParams.SID);//账套Id

            // A list of ids goes in one string parameter, for example "3,7,12" for three accounts,
            // not one parameter per id.
            parameters.Add("@AIDs", queryParams.AIDs.AsEmptyIfNull());//科目ID字符串(以逗号隔开)

            parameters.Add("@DIDs", queryParams.DIDs.AsEmptyIfNull());//部门ID字符串(以逗号隔开)

            parameters.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());//业务员ID字符串(以逗号隔开)

            parameters.Add("@DealBIDs", queryParams.DealBIDs.AsEmptyIfNull());//客户ID字符串(以逗号隔开)

            parameters.Add("@BIDs", queryParams.BIDs.AsEmptyIfNull());//往来单位ID字符串(以逗号隔开)

            parameters.Add("@Makers", queryParams.Makers.AsEmptyIfNull());

            parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());//摘要

            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());//备注

            parameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());//备注

            // Bill types are also passed as a single string.
            parameters.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());

            parameters.Add("@startdate", queryParams.StartDate.AsEmptyIfNull());

            parameters.Add("@enddate", queryParams.EndDate.AsEmptyIfNull());

            parameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());

            
            parameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());

            parameters.Add("@DiyConditon", queryParams.DiyConditon);

            #endregion

            #region 查询数据
            DataTable data = new DataTable();
            // The context lives only for this call, and the returned table is used after the
            // context is disposed.
            using (IDbContext conn = this.DbContextFactory.Create())
            {
                data = conn.QueryDataTable("Web_QuerySelectExpense", parameters);
            }
            return data;
            #endregion
        }

        public override void SetQueryParams(SelectExpenseBillPageParam queryParams)
        {
            // Fields are copied onto the existing queryParams object, so the constructor's
            // instance is changed in place.
            this.queryParams.SID = queryParams.SID;
            this.queryParams.AIDs = queryParams.AIDs;
            this.queryParams.DealBIDs = queryParams.DealBIDs;
            this.queryParams.BIDs = queryParams.BIDs;
            this.queryParams.DIDs = queryParams.DIDs;
            this.queryParams.EIDs = queryParams.EIDs;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.Makers = queryParams.Makers;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.BillTypes = queryParams.BillTypes;
        }
        public override string GetReportType()
        {
            return "bill";
        }
        public override int GetType()
        {
            return 1;
        }
        public override string reportName()
        {
            // The same fixed name is returned whatever BillTypes holds.
            return "36,158";
        }
    }
}
