namespace TelriDor.Web.Manufacture.Core.Application
{
    /// <summary>
    /// 工序计价方式 (a procedure row's PricingType), numbered as the procedure imports store it:
    /// 0 计件 (by the piece), 1 计时 (by the standard hours, whose cost is hours × rate × quantity)
    /// </summary>
    public enum ProcedurePricingType
    {
        PRODUCTION = 1
    }
}
