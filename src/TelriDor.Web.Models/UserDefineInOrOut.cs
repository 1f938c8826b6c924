namespace TelriDor.Web.Models
{
    /// <summary>
    /// 质检单自定义字段所属的明细表（InOrOut）
    /// </summary>
    public enum UserDefineInOrOut
    {
        /// <summary>
        /// 送检明细
        /// </summary>
        in_Detail = 0,

        /// <summary>
        /// 不合格明细
        /// </summary>
        in_QCFailDetail = 1,

        /// <summary>
        /// 检验项目明细
        /// </summary>
        in_QCItemsDetail = 2,

        /// <summary>
        /// 第二个明细表（原材料）: the number the project shows, InOrOut = 1 as the manufacture app services set it for the material rows
        /// </summary>
        OutIndex = 1,
    }
}
