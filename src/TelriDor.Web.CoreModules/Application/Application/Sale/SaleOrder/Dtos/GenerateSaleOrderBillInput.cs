using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Application.Sale.SaleOrder.Dtos;
/// <summary>
/// Request to turn selected source documents into sales orders. Each params entry pairs one
/// document type with its ids. IsAllDetail starts false unless the caller sets it, so line
/// selection applies by default.
/// </summary>
public class GenerateSaleOrderBillInput
{
    /// <summary>
    /// 转换完成是否通过标识
    /// </summary>
    public bool GenBillIsPass { get; set; }

    /// <summary>
    /// 生成参数
    /// </summary>
    public List<GenSaleOrderBillBillParams> GenSaleOrderBillBillParams { get; set; }
    /// <summary>
    /// 用户
    /// </summary>
    public int UserId { get; set; }
    /// <summary>
    /// 用户
    /// </summary>
    public string UserName { get; set; }
    /// <summary>
    /// 记录
    /// </summary>
    public bool Record { get; set; }

    /// <summary>
    /// 当前页面ID
    /// </summary>
    public string PageId { get; set; }

    /// <summary>
    /// 明细是否生成全部明细
    /// </summary>
    public bool IsAllDetail { get; set; } = false; //默认false


}

/// <summary>
/// One source document type and the ids of the documents of that type; Ids is not initialised, so
/// it is null unless the caller sets it.
/// </summary>
public class GenSaleOrderBillBillParams
{
    /// <summary>
    /// 单据类型
    /// </summary>
    public long BillnumberId { get; set; }
    /// <summary>
    /// 单据id
    /// </summary>
    public List<long> Ids { get; set; }
}
