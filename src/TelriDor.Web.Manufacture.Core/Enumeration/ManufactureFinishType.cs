namespace TelriDor.Web.Manufacture.Core.Enumeration
{
    /// <summary>
    /// 完工类型（FinishType）
    /// </summary>
    public enum ManufactureFinishType
    {
        /// <summary>
        /// 合格品
        /// </summary>
        GOOD = 0,

        /// <summary>
        /// 次品
        /// </summary>
        BAD = 1,

        /// <summary>
        /// 废品
        /// </summary>
        WASTE = 2
    }
}
