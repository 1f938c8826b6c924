namespace TelriDor.Web.CoreModules.UI.Workbench
{
    /// <summary>
    /// X轴选择项
    /// </summary>
    public enum XaxisValue
    {
        /// <summary>
        /// 产品
        /// </summary>
        PBFullName = 0,
        /// <summary>
        /// 部门
        /// </summary>
        PEFullName = 1,
        /// <summary>
        /// 仓库
        /// </summary>
        PKFullName = 2,
        /// <summary>
        /// 产品分类
        /// </summary>
        PDFullName = 3,
        /// <summary>
        /// 业务员
        /// </summary>
        PFullName = 4,
        /// <summary>
        /// 客户
        /// </summary>
        CFullName = 5,
        /// <summary>
        /// 供应商
        /// </summary>
        BFullName = 6
    }
}
