namespace TelriDor.Web.Core.Pages
{
    /// <summary>
    /// 授权页面查询
    /// </summary>
    public interface ILimitPageID
    {
        /// <summary>
        /// 授权ID
        /// </summary>
        /// <returns></returns>
        string GetLimitPageID();
    }
}
