namespace TelriDor
{
    /// <summary>
    /// 返回数据接口
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    public interface IResultData<TData>
    {
        /// <summary>
        /// Implemented by CreateBillResultOutput and ResultDataException to carry a payload
        /// alongside the code.
        /// </summary>
        TData ResultData { get; set; }
    }
}
