/*
 * Permission items for the all-items page, labelled through the Power attribute. Adding Classify
 * and Stop shifts the numbering, so Delete is 5 here but 3 in the currency enum; values are not
 * interchangeable across these enums.
 */
using Galbenia;

using JalviTec.ORM;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList
{
    /// <summary>
    ///  所有项目权限
    /// </summary>
    public enum Ac_ItemsPagePowerItem
    {

        [Power("所有项目查看权限")]
        SeePage = 0,

        [Power("所有项目新增")]
        Add = 1,

        [Power("所有项目修改")]
        Modify = 2,

        [Power("所有项目分类")]
        Classify = 3,
        [Power("所有项目停用")]
        Stop = 4,

        [Power("所有项目删除")] 
        Delete = 5,

        [Power("所有项目打印")]
        Print = 6,

        [Power("所有项目导出")] 
        Export = 7



    }
}
