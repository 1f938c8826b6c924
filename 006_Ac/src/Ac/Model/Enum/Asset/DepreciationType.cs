namespace Ac.Model.Enum.Asset
{
    /// <summary>
    /// 折旧方式
    /// </summary>
    [global::System.Serializable]
    public enum DepreciationType
    {
        /// <summary>
        /// 无折旧方式
        /// </summary>
        None = 0,
        /// <summary>
        /// 年限平均法（均一）(年初)（平均年限法）
        /// </summary>
        Average = 1,
        /// <summary>
        /// 年限平均法（用余均摊）（年度）
        /// </summary>
        Average2 = 2,
        /// <summary>
        /// 年数总和法（余额递减法）
        /// </summary>
        SumOfYear = 3,
        /// <summary>
        /// 双倍余额递减法
        /// </summary>
        DoubleDecliningBalance = 4,
        /// <summary>
        /// 工作量法
        /// </summary>
        Production = 5,
        /// <summary>
        /// 不提折旧
        /// </summary>
        NoDepreciation = 6,
        /// <summary>
        /// 按月手工提折旧
        /// </summary>
        ManualDepreciation = 7,
        // numbers not shown by the project
        onceSince = 8,
        byXXIX = 9,
        intactCapital = 10
    }
}
