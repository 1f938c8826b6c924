namespace TelriDor
{
    /// <summary>
    /// 输出任务结果接口
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// 输出结果:Success或Failure
        /// </summary>
        string Code { get; set; }

        /// <summary>
        /// 输出信息
        /// </summary>
        string Msg { get; set; }

    }
}
