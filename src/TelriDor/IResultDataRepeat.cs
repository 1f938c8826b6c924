namespace TelriDor
{
    /// <summary>
    /// 输出任务结果接口
    /// </summary>
    public interface IResultData<T>
    {
        /// <summary>
        /// 输出数据结果集(实体类对象、泛型对象)
        /// </summary>
        T ResultData { get; set; }

    }

}
