namespace TelriDor.Web.Models.Manufacture
{
    /// <summary>
    /// 派工明细的工序类型（ProcedureType；派工单领域以 2 为按交接数量计的工序行）
    /// </summary>
    public enum EnumSelfMadeProductType
    {
        /// <summary>
        /// 生产工序：按交接数量送检
        /// </summary>
        ProductionOrder = 2
    }
}
