/*
 * Memory-backed report source for related bills. It runs the stored procedure named in ExecSql
 * with the operator, bill, direction and related bill type, and returns the resulting DataTable.
 * The base constructor receives the session connection string and the first-skip flag taken from
 * the parameters.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Newtonsoft.Json;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.Forms.associatedbill
{
    [Serializable]
    public class AssociatedBillQueryDataProvider : ReportMemoryDataSource<SelectQueryBillPageParam>
    {
        /// <summary> 构造函数.
        /// </summary>
        /// <param name="queryParams">查询参数.</param>
        public AssociatedBillQueryDataProvider(SelectQueryBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.firstSkipQuery)
        {
        }

        /// <summary> 执行查询，返回 <see cref="DataTable"/>.
        /// </summary>
        /// <returns> 结果数据.</returns>
        protected override DataTable Query()
        {
            // A non-positive bill ID returns an empty table without opening a database context.
            if (this.queryParams.BillNumberID <= 0)
            {
                return new DataTable();
            }

            DataTable dt = new DataTable();
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();

                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@BillNumberID", queryParams.BillNumberID);
                parameters.Add("@BillType", queryParams.BillType);
                parameters.Add("@IsUp", queryParams.IsUp);
                parameters.Add("@SubBillType", queryParams.QueryBillType);
                dt = context.QueryDataTable(queryParams.ExecSql, parameters, null, null, CommandType.StoredProcedure);
            }
            return dt;
        }

        public override void SetQueryParams(SelectQueryBillPageParam argument)
        {
            // A null argument keeps the previously stored parameters instead of clearing them.
            if (argument == null)
            {
                return;
            }
            queryParams = argument;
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
            // The report is named by the related bill type number as text, e.g. 34 becomes "34".
            return this.queryParams.QueryBillType.ToString();
        }
    }
}
