/*
 * Permission items for the area records page, labelled by the Power attribute, with explicit
 * values 0 to 8 including Import at 7; the trailing comma after Export is legal C# and adds no
 * member.
 */
using Galbenia;

using JalviTec.ORM;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.BasicConfigModules.Base.Area
{
    /// <summary>
    ///  地区档案权限
    /// </summary>
    public enum AreaPagePowerItem
    {

        [Power("地区档案查看权限")]
        SeePage = 0,

        [Power("地区档案新增")]
        Add = 1,

        [Power("地区档案修改")]
        Modify = 2,

        [Power("地区档案分类")]
        Classify = 3,
        [Power("地区档案停用")]
        Stop = 4,

        [Power("地区档案删除")] 
        Delete = 5,

        [Power("地区档案打印")]
        Print = 6,

        [Power("地区档案导入")]
        Import = 7,

        [Power("地区档案导出")]
        Export = 8,


    }
}
