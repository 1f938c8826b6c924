/*
 * Supplies the report types that a report's configuration can be copied to. Query builds SQL over
 * Sys_ReportName that drops report type 0 and the source type in queryParams.ReportType. It adds
 * further exclusions that depend on the version and product settings, and returns ReportType and
 * ReportTypeName columns. SetQueryParams copies new criteria into queryParams, which the next
 * Query reads.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.SysManage.ReportConfigurations.CopyToOtherReport
{
    /// <summary>
    /// 报表类型名称
    /// </summary>
    [Serializable]
    public class ReportTypeDataProvider : MemoryDataProviderBase<ReportTypePagerParams>
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        public ReportTypeDataProvider(ReportTypePagerParams queryParams) :
            base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        { }

        /// <summary>
        /// 数据来源方法
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {
            // The WHERE clauses are appended in order, so each optional block must start with AND
            // to extend the fixed filter.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(" SELECT	ReportType,ReportName as ReportTypeName ");
            builder.AppendLine(" FROM Sys_ReportName  WHERE reporttype<>0 ");

            // The source type is bound as @reportType and excluded, so a report is never offered
            // as a copy target of itself.
            builder.AppendLine(" and ReportType<>@reportType   ");

            // Under the S1 version, a fixed list of report types is also excluded.
            if (VersionInfo.IsS1Version())
            {
                builder.AppendLine(" AND reporttype not in(122001,122002,122003,122004,207001,207002,207003,207004,207005,207006,207007,207008,208001,208002,208003,208004,800006)");
            }
            // When ProdcutClassify equals "0", rows whose billmodule is 8 are left out.
            if (SysDataSetting.ProdcutClassify == "0")
            {
                builder.AppendLine(" AND billmodule!=8 ");
            }

            var parms = new SqlDbParameters();
            parms.Add("@reportType", queryParams.ReportType);

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {//执行sql文本
                // The context is disposed as soon as the table has been read; the returned
                // DataTable stays usable because it is filled in memory.
                return db.QueryDataTable(builder.ToString(), parms, db.Transaction);
            }
        }

        /// <summary>
        /// 设置查询参数方法
        /// </summary>
        /// <param name="argument">参数对象</param>
        public override void SetQueryParams(ReportTypePagerParams argument)
        {
            queryParams.AllReportTypes = argument.AllReportTypes;
            queryParams.ReportType = argument.ReportType;
        }
    }


    /// <summary>
    /// Serializable criteria for ReportTypeDataProvider; ReportType is the source report that the
    /// list excludes.
    /// </summary>
    [Serializable]
    public class ReportTypePagerParams : IPageParams
    {
        /// <summary>
        /// 报表类型
        /// </summary>
        public int ReportType { get; set; }

        /// <summary>
        /// 过滤掉指定报表类型，为空全部返回
        /// </summary>
        public string AllReportTypes { get; set; }
    }

}
