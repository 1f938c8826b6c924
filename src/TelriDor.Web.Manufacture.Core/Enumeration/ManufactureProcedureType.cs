namespace TelriDor.Web.Manufacture.Core.Enumeration
{
    /// <summary>
    /// 产成品的工序类型（ProcedureType）
    /// </summary>
    public enum ManufactureProcedureType
    {
        /// <summary>
        /// 不启用工序流程管理
        /// </summary>
        DISABLED = 1,

        /// <summary>
        /// 启用工序流程管理（按交接数量）
        /// </summary>
        ENABLED = 2
    }
}
