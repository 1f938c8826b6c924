/*
 * Builds the grid-configuration permission set from the current limit and user settings. Each flag
 * is copied straight from Config on every call, so a new entity reflects the settings at the
 * moment it is asked for.
 */
using Galbenia.Web;
using Galbenia.Web.UI.Grid;

namespace TelriDor.Web
{
    /// <summary>
    /// 表格权限数据提供商实现
    /// </summary>
    public class GridConfigLimitProvider : IGridConfigLimitProvider
    {
        /// <summary>
        /// 权限
        /// </summary>
        /// <returns></returns>
        public GridConfigLimitEntity Limit()
        {
            GridConfigLimitEntity rst = new GridConfigLimitEntity();


            // One setting drives both toggling column visibility and resetting the layout, so the
            // two permissions are always granted or withheld together.
            rst.IsToggleVisible = rst.IsReset = Config.LimitSetting.LIMIT_GRIDCONFIG_VISIBLE_RESTOR;

            rst.IsModifyCaption = Config.LimitSetting.LIMIT_GRIDCONFIG_MODIFYCAPTION;

            rst.IsReportFormul = Config.LimitSetting.LIMIT_REPORT_FORMULASET;

            rst.IsFormula = Config.LimitSetting.LIMIT_BILL_FORMULASET;


            rst.ReportFormulaVersion = Config.UserConfigSetting.ReportFormulaVersion;
            return rst;
        }
    }
}
