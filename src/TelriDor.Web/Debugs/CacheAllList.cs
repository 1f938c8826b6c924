/*
 * Numbers the cached setting groups 1 through 8, each tagged with an EnumDescription text; no
 * member is 0, so default(CacheAllList) matches none of them.
 */
using TelriDor;

namespace TelriDor.Web.Debugs
{
    public enum CacheAllList
    {
        [EnumDescription("用户信息")]UserInfoSetting = 1,

        [EnumDescription("多仓库配置")]MultStockSetting = 2,

        [EnumDescription("系统配置")]UserConfigSetting = 3,

        [EnumDescription("核心配置")]SysInfoSetting = 4,


        [EnumDescription("权限菜单配置")]SysDataSetting = 5,

        [EnumDescription("价格跟踪配置")]PriceTrackSetting = 6,

        [EnumDescription("小数位数配置")]DigitConfigSetting = 7,
        /// <summary>
        /// 操作员权限
        /// </summary>	
        [EnumDescription("操作员权限")]LimitSetting = 8,
    }
}
