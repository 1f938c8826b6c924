
namespace TelriDor.Web.Models.BaseInfoCache
{
    /// <summary>
    /// 基础信息数据缓存类型
    /// </summary>
    public enum BaseInfoCacheType
    {
        /// <summary>
        /// 物料版本信息
        /// </summary>
        [EnumDescription("bas_ptype", "pid")]
        Bas_Ptype = 1,
        /// <summary>
        /// BOM版本信息
        /// </summary>
        [EnumDescription("bas_btype", "bid")]
        Bas_Btype = 2
    }
}
