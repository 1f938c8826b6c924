namespace TelriDor.Web.Core.Pages
{
    /// <summary>
    /// 构建页面接口
    /// </summary>
    public interface IPageBuildManager
    {
        /// <summary>
        /// 构建源输出类型
        /// </summary>
        string SourceLoadType();

        /// <summary>
        /// 构建页面输出
        /// </summary>
        string Build();
    }
}
