namespace TelriDor
{
    /// <summary>
    /// 创建业务单据结果
    /// </summary>
    public interface ICreateBillResult
    {
        /// <summary>
        /// 输出结果:Success或Failure
        /// </summary>
        string Code { get; set; }

        /// <summary>
        /// 输出信息
        /// </summary>
        string Msg { get; set; }
        /// <summary>
        /// 源头单据编号
        /// </summary>
        string SourceBillCode { get; set; }
        /// <summary>
        /// 目标单据编号
        /// </summary>
        string TargetBillCode { get; set; }
    }
}
