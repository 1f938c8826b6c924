namespace TelriDor.Web.Models
{
    /// <summary>
    /// 商品的检验方式（PQType: 0 不启用，1 全检，2 抽检，3 免检）中需要送检的两种
    /// </summary>
    public enum PQTypeEnum
    {
        /// <summary>
        /// 全检
        /// </summary>
        SC_RCJY = 1,

        /// <summary>
        /// 抽检
        /// </summary>
        SC_WRCJY = 2,
    }
}
