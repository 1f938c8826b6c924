namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos.LoadBill;

/// <summary>
/// Options for loading order bills into outsourced work tasks. DetailID is a string so it can carry
/// more than one detail id, and the int fields IfGetLastMatr and IfGen act as on or off switches.
/// Its shape matches the self-made task loader field for field, so a change here likely belongs in
/// both.
/// </summary>
public class SubcontractTaskBill_LoadOrderBillDto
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
