namespace TelriDor.Web.Core.Billings.Exceptions
{
    /// <summary>
    /// 对于出现错误的类型信息进行分类
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// 过帐错误
        /// </summary>
        PassError = 1,
    }
}
