namespace TelriDor.Web.Api.Encryptions
{
    /// <summary>
    /// 加密内容提供程序管理
    /// </summary>
    public interface IEncryptionContentManager
    {
        /// <summary>
        /// 查询加密提供程序
        /// </summary>
        /// <param name="encryType">加密类型</param>
        /// <returns>加密内容提供程序</returns>
        IEncryptionContent Invoker(string encryType);


    }
}
