/*
 * Supplies the fixed list of base-info modules, as id and name pairs, for the table selector. The
 * page parameters and the session connection string go to the base class. Query does not read
 * them: it runs one constant select of eleven UNION ALL rows through a database context taken from
 * the IoC container, so every call returns the same eleven rows.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.BaseInfoUserParameterSetting.Dtos;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.SysManage.BaseInfoUserParameterSetting
{
    /// <summary>
    /// 基础资料表选择数据源
    /// </summary>
    [Serializable]
    public class BaseInfoUserParamSettingTableSource : MemoryDataProviderBase<BaseInfoUserParamSettingPageParams>
    {
        public BaseInfoUserParamSettingTableSource(BaseInfoUserParamSettingPageParams pageParams) : 
            base(ConnectionUtils.GetSessionConnectionString, pageParams, false) 
        {
            // The page parameters are also kept in queryParams, which SetQueryParams later
            // replaces.
            queryParams = pageParams;
        }

        protected override DataTable Query()
        {
            // The rows are literals inside the SQL, so no table is read. UNION ALL takes its
            // column names from the first select, so a new module needs one more UNION ALL row
            // giving an int id and a name in the same order.
            string strsql = @"SELECT 344 AS ConfigModuleID,'商品档案' AS ConfigModuleName
                            UNION ALL
                            SELECT 347 AS ConfigModuleID,'商品多单位信息' AS ConfigModuleName
                            UNION ALL
                            SELECT 348 AS ConfigModuleID,'客户档案' AS ConfigModuleName
                            UNION ALL
                            SELECT 351 AS ConfigModuleID,'供货商档案' AS ConfigModuleName
                            UNION ALL
                            SELECT 354 AS ConfigModuleID,'往来单位档案' AS ConfigModuleName
                            UNION ALL
                            SELECT 355 AS ConfigModuleID,'分支机构档案' AS ConfigModuleName
                            UNION ALL
                            SELECT 358 AS ConfigModuleID,'地区档案' AS ConfigModuleName
                            UNION ALL
                            SELECT 361 AS ConfigModuleID,'部门档案' AS ConfigModuleName
                            UNION ALL
                            SELECT 364 AS ConfigModuleID,'职员档案' AS ConfigModuleName
                            UNION ALL
                            SELECT 365 AS ConfigModuleID,'存货仓库' AS ConfigModuleName
                            UNION ALL
                            SELECT 367 AS ConfigModuleID,'货位档案' AS ConfigModuleName";
            // The context is disposed when the using block ends, after the DataTable has been
            // filled and returned.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.QueryDataTable(strsql, null, null, null, CommandType.Text);
            }
        }

        public override void SetQueryParams(BaseInfoUserParamSettingPageParams argumnet)
        {
            // A null argument keeps the parameters already set instead of clearing them.
            if (argumnet == null)
            {
                return;
            }
            queryParams = argumnet;
        }

    }
}
