namespace TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto
{
    /// <summary>
    /// 业务数量位数设置单列的映射表
    /// </summary>
    public class DigitColumDto
    {
        /// <summary>
        /// 业务数量字段名
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// 业务数量位数名
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 业务数量单列小数位数
        /// </summary>
        public int DecimalDigit { get; set; }
        /// <summary>
        /// 业务数量单列四舍五入
        /// </summary>
        public int NumberFormat { get; set; }
    }
}
