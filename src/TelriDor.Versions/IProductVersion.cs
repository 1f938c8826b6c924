namespace TelriDor.Versions
{
    /// <summary>
    /// Members return product metadata; ProductID is read-only to callers.
    /// </summary>
    public interface IProductVersion
    {
        string Version();

        string ReleaseTime { get; }

        VersionTagText VersionText();

        /// <summary>
        /// 产品ID
        /// </summary>
        /// <returns></returns>
        int ProductID { get; }

        /// <summary>
        /// 获取生产分类
        /// 0 宽板         
        /// 1 窄板         
        /// 2 感应式
        /// 3 新窄板
        /// </summary>
        /// <param name="tenantID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        int ProdcutClassify(int tenantID, long companyID);
    }
}
