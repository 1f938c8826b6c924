/*
 * Lists report types from Sys_ReportName for a selector. The list is narrowed by product version,
 * the VIP management setting, the product classification and an optional name filter.
 * SetQueryParams copies the filter before Query runs. Query appends each condition that applies to
 * a base statement, then orders the rows by report type.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class ChooseReportTypeDataProvider : MemoryDataProviderBase<ChooseReportTypePageParams>
    {
        public ChooseReportTypeDataProvider(ChooseReportTypePageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument)
        {

        }
        protected override DataTable Query()
        {
            
            // Report type 0 is always left out.
            string sql = string.Format("SELECT reporttype  as ReportType, reportname as ReportTypeName,IsHeader,IsDetail  FROM Sys_ReportName WHERE reporttype<>0 ");
            if (VersionInfo.IsS1Version())
            {
                // S1 versions hide a fixed set of report types.
                sql += string.Format(" AND reporttype not in(122001,122002,122003,122004,207001,207002,207003,207004,207005,207006,207007,207008,208001,208002,208003,208004,800006)");
            }
            //是否启用 VIP管理
            if (!UserConfigSetting.UseVipManage)
            {
                sql += string.Format(" AND reporttype not in(600001,601001,602001,603001)");
            }
            //配件服装模式为0 不显示加工类
            if (SysDataSetting.ProdcutClassify == "0")
            {
                sql += string.Format(" AND billmodule!=8 ");
            }
            var pms = new SqlDbParameters();
            // The filter is passed as a parameter, and the '%' on both sides matches it anywhere
            // in the name. For example, "sales" matches "monthly sales summary".
            if (!string.IsNullOrEmpty(queryParams.Filter))
            {
                sql += string.Format(" AND reportname LIKE '%' + @filter + '%' ");
                pms.Add("@filter", queryParams.Filter);
            }
            sql += " ORDER BY ReportType";
            // The context is disposed before the method returns, and the returned table stays
            // usable.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.QueryDataTable(sql, pms);
            }
            
        }

        public override void SetQueryParams(ChooseReportTypePageParams argument)
        {
            queryParams.Filter = argument.Filter;
            queryParams.ReportTypes = argument.ReportTypes;
        }

    }
}
