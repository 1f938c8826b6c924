namespace TelriDor.Web.BillPublicService.Costing
{
    /// <summary>
    /// 成本计算
    /// </summary>
    public interface ICostingCompute
    {
        /// <summary>
        /// 货品单据成本核算
        /// </summary>
        ResultOutput Compute(CostingInput costingInput);
    }
}
