namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack
{
    /// <summary>
    /// 加工类型（产成品行的 SubcontractType）
    /// </summary>
    public enum TaskBuildType
    {
        /// <summary>
        /// 未选择加工类型
        /// </summary>
        None = 0
    }
}
