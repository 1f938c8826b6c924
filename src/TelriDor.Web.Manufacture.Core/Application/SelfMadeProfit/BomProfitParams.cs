namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit;

/// <summary>
/// Inputs for a BOM profit lookup. The names are lower case, so they bind to the keys as they are
/// written. bomtype 0 selects the finished-goods profit BOM and 1 selects the in-house or
/// outsourced plan profit BOM.
/// </summary>
public class BomProfitParams
{
    /// <summary>
    /// BOMID
    /// </summary>
    public int bomid { get; set; }
    /// <summary>
    /// 父存货
    /// </summary>
    public int pid { get; set; }
    /// <summary>
    /// BOM类型 0表示成品利润BOM 1表示自制件或委外计划利润BOM
    /// </summary>
    public int bomtype { get; set; }
}
