namespace TelriDor.DbConnection
{
    /// <summary>
    /// 组件类型
    /// </summary>
    public enum ComponentInBasicComponents
    {
        /// <summary>
        /// 默认
        /// </summary>
        Default = 0,

        /// <summary>
        /// 图片组件
        /// </summary>
        Images = 1,

        /// <summary>
        /// 重算组件
        /// </summary>
        CostingRerun = 2,

        /// <summary>
        /// 需求计算组件
        /// </summary>
        MRPCompute = 3,

        // numbers not shown by the project
        /// <summary>
        /// 基础组件
        /// </summary>
        Basic = 4
    }
}
