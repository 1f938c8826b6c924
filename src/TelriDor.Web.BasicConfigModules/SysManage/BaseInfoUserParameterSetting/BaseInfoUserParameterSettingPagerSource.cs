/*
 * Loads the column settings of one base-info config module for the settings grid. DoQuery returns
 * an empty table when no module id is set. Otherwise it picks one of two SQL texts by Otype: the
 * system plan alone, or the user plan joined with the system plan. Both queries keep only modules
 * whose DetailPart is 1, drop user-defined columns marked as hidden, and sort by ShowOrder. The
 * query runs with the module id bound as a parameter over the session connection string.
 * SetQueryParams rebuilds the typed parameters from a hash object, and the next DoQuery reads
 * them.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.BaseInfoUserParameterSetting.Dtos;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.SysManage.BaseInfoUserParameterSetting
{
    /// <summary>
    /// 基础资料设置数据源
    /// </summary>
    [Serializable]
    public class BaseInfoUserParameterSettingPagerSource : DbPagerDataSource<BaseInfoUserParamSettingPageParams>
    {
        /// <summary>
        /// Only the parameters are stored here. If they are null, DoQuery throws at its first
        /// check.
        /// </summary>
        public BaseInfoUserParameterSettingPagerSource(BaseInfoUserParamSettingPageParams pageParams)
        {
            queryParams = pageParams;
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        protected override DataTable DoQuery()
        {

            // With no module id, an empty table with no columns is returned and no database call
            // is made.
            if (queryParams.ConfigModuleId == null)
            {
                return new DataTable();
            }
            string strSql = string.Empty;

            // Otype is nullable. A null compared with 1 is false, so a null Otype takes the
            // user-plan branch just like any value other than 1.
            if (queryParams.Otype == 1)
            {
                // For user-defined columns (cd.IsUserDefined=1), the names, display and must-input
                // flags and data type come from Sys_Column_UserDefine and its data type row. For
                // other columns they come from the display-name table and the system plan. Because
                // scu is left-joined, a column with no user-defined row has a null scu.IsDisplay
                // and is kept by the WHERE test. Only user-defined rows whose IsDisplay is not 1
                // are dropped.
                strSql =
                       @"
                    SELECT
                        CASE WHEN cd.IsUserDefined=1 THEN scu.DefaultName ELSE cd.DefaultName END AS DefaultName,   --预设列名
                        CASE WHEN cd.IsUserDefined=1 THEN scu.DisplayName ELSE cd.DisplayName END AS DisplayName,   --显示列名
                        cd.IsUserDefined,
                        cd.ColumnName,    --datafield
                        cp.IsExpression,  --是否计算
                        cm.DetailPart    ,--属于哪部份
                        up.ConfigModuleID,--模块ID
                        up.ColumnID,      --列ID
                        CASE WHEN cd.IsUserDefined=1 THEN scu.IsDisplay ELSE up.IsDisplay END AS IsDisplay,     --是否显示
                        up.IsModifiable,  --是否编辑
                        CASE WHEN cd.IsUserDefined=1 THEN scu.IsMustInput ELSE up.IsMustInput END AS IsMustInput,   --是否必填
                        up.ShowOrder,     --是否排序
                        up.IsSummary,     --是否汇总
                        up.IsMemory,      --是否记忆
                        up.Expression,    --定义公式
                        dbo.F_GetExpressionName(up.Expression,up.ConfigModuleID,1) AS expressionname,   --公式显示名称
                        up.Width,         --列宽
                        CASE WHEN cd.IsUserDefined=1 THEN udtype.DataTypeID ELSE dtype.DataTypeID END AS DataType,   --控件类型
                        CASE WHEN cd.IsUserDefined=1 THEN udtype.DataTypeName ELSE dtype.DataTypeName END AS DataTypeName   --数据类型
                    FROM  Sys_Column_BasInfoProperty cp
                    LEFT JOIN dbo.Sys_Column_UserDefine scu ON cp.ColumnID = scu.ColumnID AND cp.ConfigModuleID = scu.ConfigModuleID
                    INNER JOIN Sys_Column_BasInfoDisplayName cd ON  cp.ColumnID=cd.ColumnID
                    INNER JOIN Sys_Column_System_Plan up ON  up.ColumnID=cp.ColumnID AND cp.ConfigModuleID=up.ConfigModuleID
                    LEFT  JOIN dbo.Sys_Column_UserDefine_DataType dtype ON dtype.DataTypeID=cp.DataType
                    LEFT  JOIN dbo.Sys_Column_UserDefine_DataType udtype ON scu.DataTypeID=udtype.DataTypeID
                    INNER  JOIN dbo.Sys_Column_ConfigMoudle cm ON cm.ConfigModuleID=up.ConfigModuleID
                    WHERE  cp.ConfigModuleID = @ConfigModuleID AND cm.DetailPart=1 AND (scu.IsDisplay IS NULL OR scu.IsDisplay=1)
                    ORDER BY up.showorder ASC
                    ";

            }
            else
            {
                // Same columns as the system query, plus the system plan's values under P-prefixed
                // aliases beside the user plan's values from up. Both plans are inner-joined, so a
                // column appears only if it has a row in both plans for the module. Filtering on
                // cm.ConfigModuleID matches the module id of cp through the joins.
                strSql =
                       @"
                     SELECT
                        CASE WHEN cd.IsUserDefined=1 THEN scu.DefaultName ELSE cd.DefaultName END AS DefaultName,   --预设列名
                        CASE WHEN cd.IsUserDefined=1 THEN scu.DisplayName ELSE cd.DisplayName END AS DisplayName,   --显示列名
                        cd.IsUserDefined,
                        cd.ColumnName,    --datafield
                        cp.IsExpression,  --是否计算
                        cm.DetailPart    ,--属于哪部份
                        up.ConfigModuleID,--模块ID
                        up.ColumnID,      --列ID
                        CASE WHEN cd.IsUserDefined=1 THEN scu.IsDisplay ELSE up.IsDisplay END AS IsDisplay,     --是否显示
                        up.IsModifiable,  --是否编辑
                        CASE WHEN cd.IsUserDefined=1 THEN scu.IsMustInput ELSE up.IsMustInput END AS IsMustInput,   --是否必填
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
                        CASE WHEN cd.IsUserDefined=1 THEN udtype.DataTypeID ELSE dtype.DataTypeID END AS DataType,   --控件类型
                        CASE WHEN cd.IsUserDefined=1 THEN udtype.DataTypeName ELSE dtype.DataTypeName END AS DataTypeName   --数据类型
                    FROM  Sys_Column_BasInfoProperty  cp
                    LEFT JOIN dbo.Sys_Column_UserDefine scu ON cp.ColumnID = scu.ColumnID AND cp.ConfigModuleID = scu.ConfigModuleID
                    INNER JOIN Sys_Column_BasInfoDisplayName cd ON  cp.ColumnID=cd.ColumnID
                    INNER JOIN Sys_Column_User_Plan up ON up.ColumnID=cp.ColumnID AND cp.ConfigModuleID=up.ConfigModuleID
                    INNER JOIN dbo.Sys_Column_System_Plan sp ON sp.ColumnID=cp.ColumnID AND cp.ConfigModuleID=sp.ConfigModuleID
                    LEFT  JOIN dbo.Sys_Column_UserDefine_DataType dtype ON dtype.DataTypeID=cp.DataType
                    LEFT  JOIN dbo.Sys_Column_UserDefine_DataType udtype ON scu.DataTypeID=udtype.DataTypeID
                    INNER  JOIN dbo.Sys_Column_ConfigMoudle cm ON cm.ConfigModuleID=up.ConfigModuleID
                    WHERE  cm.ConfigModuleID= @ConfigModuleID AND cm.DetailPart=1 AND (scu.IsDisplay IS NULL OR scu.IsDisplay=1)
                    ORDER BY up.showorder ASC";
            }

            using (var dbHelper = CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                // The module id is bound as a parameter rather than placed into the SQL text.
                dbHelper.AddParameter("@ConfigModuleID", queryParams.ConfigModuleId);
                dbHelper.AddParameter("@part", queryParams.ConfigModulePart);


                var dt = dbHelper.ExecuteSQL(strSql);
                return dt;
            }
        }
        public override void SetQueryParams(IHashObject queryParams)
        {
            // A non-null but empty hash returns early and keeps the current parameters. A
            // non-empty hash, or a null one, goes on to the base and to the conversion below.
            if (queryParams != null && queryParams.Count <= 0)
            {
                return;
            }
            base.SetQueryParams(queryParams);
            // After this, DoQuery reads ConfigModuleId and Otype from the object converted from
            // the hash.
            this.queryParams =
                ConvertToType<BaseInfoUserParamSettingPageParams>(queryParams);
        }

    }
}
