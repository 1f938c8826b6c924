/*
 * Holds the values the user-parameter pages exchange. UpdateUserParamSettingDto is one edited grid
 * row posted to UserParameterSetting.SaveData. The page-parameter classes carry what the selector
 * page, the pager sources and the settings page read to choose a title, a query branch, and the
 * bill type and part bound into SQL.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserParameterSetting.Dtos
{
    /// <summary>
    /// SaveData copies only ConfigModuleID, ColumnID, IsDisplay, IsMustInput, IsModifiable,
    /// IsSummary, IsMemory, Expression, ShowOrder, Width and DisplayName into its table; the other
    /// properties are not read there.
    /// </summary>
    public class UpdateUserParamSettingDto
    {
        public string ConfigModuleID { get; set; }
        public int ColumnID { get; set; }
        public bool IsDisplay { get; set; }
        public bool IsMustInput { get; set; }
        public bool IsSummary { get; set; }
        public bool IsMemory { get; set; }
        public bool IsExpression { get; set; }
        public string Expression { get; set; }
        public bool IsSort { get; set; }
        public bool IsModifiable { get; set; }
        public int BillPart { get; set; }
        public int Width { get; set; }
        public bool DefaultDisplay { get; set; }
        public int ShowOrder { get; set; }
        public string DisplayName { get; set; }
        public bool PIsDisplay { get; set; }
        public bool PIsModifiable { get; set; }
    }

    [Serializable]
    public class LoginUserParamSettingPageParams : PageBaseParams
    {
        //1、报表类型选择，其他、单据类型选择
        public int Type { get; set; }
        public int? BillPart { get; set; }
        public int? Otype { get; set; }
        public int? BillType { get; set; }
        public int? EID { get; set; }

    }



    [Serializable]
    public class UserParamSettingPageParams : PageBaseParams
    {
        //1、报表类型选择，其他、单据类型选择
        public int Type { get; set; }
        public int? BillPart { get; set; }
        public int? Otype { get; set; }

        public string ConfigModuleID { get; set; }

        //账单类型
        public int? BillType{ get; set; }

        /// <summary>
        /// DoQuery overwrites this with the module table name looked up for BillType, then formats
        /// it into the FROM clause.
        /// </summary>
        public string PropertyName { get; set; }


    }
}
