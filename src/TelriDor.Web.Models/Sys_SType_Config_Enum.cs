namespace TelriDor.Web.Models
{
    /// <summary>
    /// The values start at 1. They are used as config keys, so do not change them.
    /// </summary>
    public enum Sys_SType_Config_Enum
    {
        /// <summary>
        /// 可否修改期初库存
        /// </summary>
        StypeInicanModify = 1,

        /// <summary>
        /// 会计年度
        /// </summary>
        FYear = 2,

        /// <summary>
        /// 最大期间
        /// </summary>
        Period = 3
    }
}
