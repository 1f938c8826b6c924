namespace TelriDor.DbConnection
{
    /// <summary>
    /// 组件类型
    /// </summary>
    public enum ComponentInBill
    {
        /// <summary>
        /// 默认
        /// </summary>
        Default = 0,

        /// <summary>
        /// 审核
        /// </summary>
        Auditing = 1
    }
}
