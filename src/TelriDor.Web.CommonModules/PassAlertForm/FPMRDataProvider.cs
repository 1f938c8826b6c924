/*
 * Serves a list already in memory as a report data source: Query turns FPMRDataSource from the
 * current parameters into a DataTable, and no database query runs.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.PassAlertForm
{
    /// <summary>
    /// 物料产成品控制数据源 
    /// </summary>
    [Serializable]
    public class FPMRDataProvider : ReportMemoryDataSource<FPMRControlPageParam>
    {
        protected string BillType = "";

        public FPMRDataProvider(FPMRControlPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument)
        {
        }

        #region IReportDataSourceProvider Members
        protected override DataTable Query()
        {
            // Reads whatever list the latest SetQueryParams call or the constructor argument
            // supplied.
            return queryParams.FPMRDataSource.ToDataTable();
        }

        /// <summary>
        /// Replaces the whole parameter object, so the next Query uses the new list.
        /// </summary>
        public override void SetQueryParams(FPMRControlPageParam argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// 报表名
        /// </summary>
        /// <returns></returns>
        public override string reportName()
        {
            return "物料产成品控制";
        }
        #endregion
    }
}
