/*
 * Reads the custom column setup that basic-data pages use per module. GetCustomControls and
 * GetCustomData both append one more AND condition to the shared ColumnsSql. GetCodeValue gives
 * the value list of a combo column by its CodeTypeID, and GetUserParamSettingPlan reads one
 * sys_userconfig entry. Every call opens and disposes its own context, so no state is kept between
 * calls.
 */
using Galbenia.Web.Script;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign.Dtos;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.CustomDesign
{
    /// <summary>
    /// 基本资料的自定义字段: 一个模块(ConfigModuleID: 1 商品, 2 往来单位, 3 品牌, 5 部门, 6 职员, 7 仓库,
    /// 8 分支机构, 100 质检项目...)的自定义列, 组合列的值域, 用户参数设置方案.
    /// </summary>
    public static class CustomDesignHelper
    {
        /// <summary>
        /// 地区的模块号. // number not shown by the project
        /// </summary>
        public const string AreaTable = "4";

        /// <summary>
        /// This is the base query for one module's rows. Callers append " AND ..." right after it,
        /// so any change here must keep the WHERE clause last and add no ORDER BY.
        /// </summary>
        const string ColumnsSql = @"SELECT ConfigModuleID,ColumnID,UserDefineColumnName,DefaultName,DisplayName,DataTypeID,CodeTypeID,IsUsed,IsNullable,ShowOrder
                                    FROM Sys_Column_UserDefine WHERE ConfigModuleID=@ConfigModuleID";

        /// <summary>
        /// 模块启用的自定义列(userdefinecolumnname, displayname, defaultname...), 按显示顺序.
        /// </summary>
        public static IHashObjectList GetCustomControls(string configModuleId)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var p = new SqlDbParameters();
                p.Add("@ConfigModuleID", configModuleId);
                // Only enabled columns (IsUsed=1) come back. They are ordered by ShowOrder and
                // then ColumnID, so equal ShowOrder values still keep a fixed order.
                return context.Select(ColumnsSql + " AND IsUsed=1 ORDER BY ShowOrder,ColumnID", p);
            }
        }

        /// <summary>
        /// 模块的一个自定义列(按列名), 没有时 null.
        /// </summary>
        public static CustomDesignDto GetCustomData(string configModuleId, string field)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The anonymous object supplies @ConfigModuleID and @field by property name.
                // FirstOrDefault gives null when the module has no column with that name.
                return context.Query<CustomDesignDto>(ColumnsSql + " AND UserDefineColumnName=@field",
                    new { ConfigModuleID = configModuleId, field }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 组合自定义列的值域(未删除的, 按显示顺序).
        /// </summary>
        public static DataTable GetCodeValue(int codeTypeID)
        {
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                dbHelper.AddParameter("@codeTypeID", codeTypeID);
                return dbHelper.ExecuteSQL("select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder");
            }
        }

        /// <summary>
        /// 用户参数设置方案(sys_userconfig 的 IfUserParamSetting, UserParameterSetting 的 SaveUserParamSettingPlan 存它), 没有时 0.
        /// </summary>
        public static int GetUserParamSettingPlan()
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var p = new SqlDbParameters();
                p.Add("@name", "IfUserParamSetting");
                // When no row comes back, the null-conditional yields null and ?? turns it into 0.
                // A row without a usable value also falls back to 0 through the GetValue default.
                return context.SelectFirstRow("select value from sys_userconfig where ConfigName=@name", p)?.GetValue<int>("value", 0) ?? 0;
            }
        }
    }
}
