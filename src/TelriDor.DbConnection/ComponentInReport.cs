namespace TelriDor.DbConnection
{
    /// <summary>
    /// 组件类型
    /// </summary>
    public enum ComponentInReport
    {
        /// <summary>
        /// 默认
        /// </summary>
        All = 0,

        /// <summary>
        /// 销售
        /// </summary>
        Sale = 1,

        /// <summary>
        /// 采购
        /// </summary>
        Buy = 2,

        /// <summary>
        /// 仓存
        /// </summary>
        Storage = 3,

        /// <summary>
        /// 报表 (numbers not shown by the project)
        /// </summary>
        Report = 4450
    }
}
