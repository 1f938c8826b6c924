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

        /// <summary>
        /// The names the asset services use for the methods above: the straight-line pair with a
        /// fixed monthly amount (Static/Dynamic, StraightLine/Providing), the workload method
        /// (recomputed with the linear one), year-sum, double-declining and the manual method.
        /// </summary>
        平均年限法 = Average,
        线性法 = Average,
        StraightLine = Average,
        Static = Average,
        平均年限法二 = Average2,
        Providing = Average2,
        Dynamic = Average2,
        年数总和法 = SumOfYear,
        YearCount = SumOfYear,
        双倍余额递减法 = DoubleDecliningBalance,
        Double = DoubleDecliningBalance,
        工作量法 = Production,
        Workload = Production,
        WorkforceLife = Production,
        Manual = ManualDepreciation,
        // numbers not shown by the project
        onceSince = 8,
        byXXIX = 9,
        intactCapital = 10
    }
}
