namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.LoadBill;

/// <summary>
/// Options for loading order bills into in-house work tasks. It has the same fields as the
/// outsourced task loader, including the supplier and receiving warehouse fields, so the two stay
/// aligned when the loading code handles both the same way.
/// </summary>
public class SelfMadeTaskBill_LoadOrderBillDto
{
    /// <summary>
    /// BillNumberID
    /// </summary>
    public long BillNumberID { get; set; }
    /// <summary>
    /// DetailID
    /// </summary>
    public string DetailID { get; set; }
    /// <summary>
    /// 显示最后一次领料
    /// </summary>
    public int IfGetLastMatr { get; set; }
    /// <summary>
    /// 分包供应商ID
    /// </summary>
    public int KID { get; set; }
    /// <summary>
    /// 供应商名称
    /// </summary>
    public string KFullName { get; set; }
    /// <summary>
    /// 收料仓ID
    /// </summary>
    public int CargoID { get; set; }
    /// <summary>
    /// 收料仓名称
    /// </summary>
    public string CargoFullName { get; set; }
    /// <summary>
    /// 生成订单
    /// </summary>
    public int IfGen { get; set; }
}
