/*
 * Permission items for the currency page; each member's Power attribute carries its display label,
 * and values run 0 to 5 with explicit numbers, so reordering members keeps each member's number.
 */
using Galbenia;

using JalviTec.ORM;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.BasicConfigModules.Base.AC_Currency
{
    /// <summary>
    ///  币种权限
    /// </summary>
    public enum AC_CurrencyPagePowerItem
    {

        [Power("币种查看权限")]
        SeePage = 0,

        [Power("币种新增")]
        Add = 1,

        [Power("币种修改")]
        Modify = 2,

        [Power("币种删除")]
        Delete = 3,

        [Power("币种打印")] 
        Print = 4,

        [Power("币种导出")] 
        Export = 5
    }
}
