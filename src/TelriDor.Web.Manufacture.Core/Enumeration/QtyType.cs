namespace TelriDor.Web.Manufacture.Core.Enumeration
{
    /// <summary>
    /// 完工验收单产成品的完工状态（FinishType）中先分摊成本的一类
    /// </summary>
    public enum QtyType
    {
        // numbers not shown by the project
        完工验收 = 4100,
    }
}
