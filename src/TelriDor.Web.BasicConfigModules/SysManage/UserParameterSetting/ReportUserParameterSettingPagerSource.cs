/*
 * Supplies a column grid for the parameter pages. DoQuery returns no rows until a bill type is
 * chosen, then looks up that bill type's module table and reads its column definitions joined to a
 * plan. With Otype 1 the plan is the system plan; any other Otype, including null, uses the user
 * plan and adds the system plan's values as P-prefixed columns. For columns flagged
 * IsBillUserDefined, the names, display flag, required flag and data type come from the
 * user-defined column table instead.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.UserParameterSetting.Dtos;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserParameterSetting
{
    [Serializable]
    public class ReportUserParameterSettingPagerSource : DbPagerDataSource<UserParamSettingPageParams>
    {
        public ReportUserParameterSettingPagerSource(UserParamSettingPageParams pageParams)
        {
            this.queryParams = pageParams;
        }

        protected override DataTable DoQuery()
        {
            //用户没选择任何报表类型，直接退出，返回空记录集
            if (queryParams.BillType == null)
            {
                // A DataTable with no columns and no rows, so the grid shows nothing; no database
                // call is made.
                return new DataTable();
            }

            string sql = "";
            // The table name is looked up on every query and stored in the shared parameters; it
            // then becomes the FROM table in the format strings below.
            queryParams.PropertyName = GetPropertyTableName();
            if (string.IsNullOrEmpty(queryParams.PropertyName))
            {
                // A bill type with no module row gives an empty name, and the query stops here
                // instead of formatting SQL with an empty FROM table.
                return new DataTable();
            }

            if (queryParams.Otype == 1)//查看系统参数
            {
                // System-plan view: the alias up is Sys_Column_System_Plan, so the plan values are
                // the system defaults. The INNER JOINs keep only columns that have a plan row and
                // a module row. The WHERE keeps the chosen bill type and part where the
                // user-defined IsDisplay is null or 1. For example, an IsBillUserDefined 1 column
                // with a user-defined IsDisplay of 0 is dropped. An IsBillUserDefined 0 column
                // with no user-defined row stays and takes IsDisplay from the plan.
                sql = string.Format(@"
                    SELECT
                        CASE WHEN cp.IsBillUserDefined=1 THEN scu.DefaultName ELSE cp.DefaultName END AS DefaultName,   --预设列名
                        CASE WHEN cp.IsBillUserDefined=1 THEN scu.DisplayName ELSE cp.DisplayName END AS DisplayName,   --显示列名
                        cp.IsBillUserDefined,
                        cp.ColumnName,    --datafield
                        cp.IsExpression,  --是否计算
                        cm.DetailPart    ,--属于哪部份
                        up.ConfigModuleID,--模块ID
                        up.ColumnID,      --列ID
                        CASE WHEN cp.IsBillUserDefined=1 THEN scu.IsDisplay ELSE up.IsDisplay END AS IsDisplay,     --是否显示
                        up.IsModifiable,  --是否编辑
                        CASE WHEN cp.IsBillUserDefined=1 THEN scu.IsMustInput ELSE up.IsMustInput END AS IsMustInput,   --是否必填
                        up.ShowOrder,     --是否排序
                        up.IsSummary,     --是否汇总
                        up.IsMemory,      --是否记忆
                        up.Expression,    --定义公式
                        dbo.F_GetExpressionName(up.Expression,up.ConfigModuleID,1) AS expressionname,   --公式显示名称
                        up.Width,         --列宽
                        CASE WHEN cp.IsBillUserDefined=1 THEN udtype.DataTypeID ELSE dtype.DataTypeID END AS DataType,   --控件类型
                        CASE WHEN cp.IsBillUserDefined=1 THEN udtype.DataTypeName ELSE dtype.DataTypeName END AS DataTypeName   --数据类型
                    FROM  {0} cp
                    LEFT JOIN dbo.Sys_Column_UserDefine scu ON cp.ColumnID = scu.ColumnID AND cp.ConfigModuleID = scu.ConfigModuleID
                    INNER JOIN Sys_Column_System_Plan up ON  up.ColumnID=cp.ColumnID AND cp.ConfigModuleID=up.ConfigModuleID
                    LEFT  JOIN dbo.Sys_Column_UserDefine_DataType dtype ON dtype.DataTypeID=cp.DataType
                    LEFT  JOIN dbo.Sys_Column_UserDefine_DataType udtype ON scu.DataTypeID=udtype.DataTypeID
                    INNER  JOIN dbo.Sys_Column_ConfigMoudle cm ON cm.ConfigModuleID=up.ConfigModuleID
                    WHERE  cm.BillType=@billtype AND cm.DetailPart=@part AND (scu.IsDisplay IS NULL OR scu.IsDisplay=1)
                    ORDER BY up.showorder ASC", queryParams.PropertyName);
            }
            else
            {
                // User-plan view: up is now Sys_Column_User_Plan and the system plan joins as sp,
                // whose settings come back as PIsDisplay, PIsModifiable and the other P columns. A
                // column needs a row in both plans to appear; the filter and the ordering by the
                // user plan's show order match the branch above.
                sql = string.Format(@"
                    SELECT
                        CASE WHEN cp.IsBillUserDefined=1 THEN scu.DefaultName ELSE cp.DefaultName END AS DefaultName,   --预设列名
                        CASE WHEN cp.IsBillUserDefined=1 THEN scu.DisplayName ELSE cp.DisplayName END AS DisplayName,   --显示列名
                        cp.IsBillUserDefined,
                        cp.ColumnName,    --datafield
                        cp.IsExpression,  --是否计算
                        cm.DetailPart    ,--属于哪部份
                        up.ConfigModuleID,--模块ID
                        up.ColumnID,      --列ID
                        CASE WHEN cp.IsBillUserDefined=1 THEN scu.IsDisplay ELSE up.IsDisplay END AS IsDisplay,     --是否显示
                        up.IsModifiable,  --是否编辑
                        CASE WHEN cp.IsBillUserDefined=1 THEN scu.IsMustInput ELSE up.IsMustInput END AS IsMustInput,   --是否必填
                        up.ShowOrder,     --是否排序
                        up.IsSummary,     --是否汇总
                        up.IsMemory,      --是否记忆
                        up.Expression,    --定义公式
                        dbo.F_GetExpressionName(up.Expression,up.ConfigModuleID,1) AS expressionname,   --公式显示名称
                        up.Width,         --列宽
                        sp.IsDisplay AS PIsDisplay,       --是否显示
                        sp.IsModifiable AS PIsModifiable, --是否编辑
                        sp.IsMustInput AS PIsMustInput,   --是否必填
                        sp.ShowOrder AS PShowOrder,       --是否排序
                        sp.IsSummary AS PIsSummary,       --是否汇总
                        sp.IsMemory AS PIsmemory,         --是否记忆
                        sp.Expression AS PExpression,     --定义公式
                        sp.Width AS PWidth,
                        CASE WHEN cp.IsBillUserDefined=1 THEN udtype.DataTypeID ELSE dtype.DataTypeID END AS DataType,   --控件类型
                        CASE WHEN cp.IsBillUserDefined=1 THEN udtype.DataTypeName ELSE dtype.DataTypeName END AS DataTypeName   --数据类型
                    FROM  {0}  cp
                    LEFT JOIN dbo.Sys_Column_UserDefine scu ON cp.ColumnID = scu.ColumnID AND cp.ConfigModuleID = scu.ConfigModuleID
                     INNER JOIN Sys_Column_User_Plan up ON up.ColumnID=cp.ColumnID AND cp.ConfigModuleID=up.ConfigModuleID
                    INNER JOIN dbo.Sys_Column_System_Plan sp ON sp.ColumnID=cp.ColumnID AND cp.ConfigModuleID=sp.ConfigModuleID
                    LEFT  JOIN dbo.Sys_Column_UserDefine_DataType dtype ON dtype.DataTypeID=cp.DataType
                    LEFT  JOIN dbo.Sys_Column_UserDefine_DataType udtype ON scu.DataTypeID=udtype.DataTypeID
                    INNER  JOIN dbo.Sys_Column_ConfigMoudle cm ON cm.ConfigModuleID=up.ConfigModuleID
                    WHERE  cm.BillType=@billtype AND cm.DetailPart=@part AND (scu.IsDisplay IS NULL OR scu.IsDisplay=1)
                    ORDER BY up.showorder ASC", queryParams.PropertyName);
            }

            using (DbHelper dbHelper = this.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                dbHelper.AddParameter("@billtype", queryParams.BillType);
                // BillPart is matched against the module's DetailPart, so it selects which part of
                // the bill the columns belong to.
                dbHelper.AddParameter("@part", queryParams.BillPart);
                return dbHelper.ExecuteSQL(sql);
            }

        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // Only a non-null hash with no entries returns early and leaves the current parameters
            // untouched. Any other value goes to the base class and is then converted into a new
            // UserParamSettingPageParams that replaces the constructor's object.
            if (queryParams != null && queryParams.Count <= 0) return;
            base.SetQueryParams(queryParams);
            this.queryParams = this.ConvertToType<UserParamSettingPageParams>(queryParams);
        }

        /// <summary>
        /// Reads the module table name for the current BillType from Sys_Column_ConfigMoudle, using
        /// only the first row returned if several names exist. Returns an empty string when no row
        /// is found.
        /// </summary>
        public string GetPropertyTableName()
        {
            using (var session = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {

                string strSql = " SELECT distinct  moduletablename FROM dbo.Sys_Column_ConfigMoudle WHERE  billtype=@billtype  ";
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@billtype", queryParams.BillType);

                IHashObject r = session.SelectFirstRow(strSql, parms);
                if (r == null || r.Count == 0)
                {
                    return "";
                }
                return r.GetValue<string>("moduletablename", "");
            }
        }
    }

}
