/*
 * Holds coded menu tips with descriptions; its single code is -1.
 */
using TelriDor;

namespace TelriDor.Web.Menus
{
    [EnumDescription("菜单提示")]
    public enum MenusTip
    {
        /// <summary>
        /// 操作员不存在
        /// </summary>
        [EnumDescription("操作员不存在")]NOT_EXIST_USER = -1, 
    }
}
