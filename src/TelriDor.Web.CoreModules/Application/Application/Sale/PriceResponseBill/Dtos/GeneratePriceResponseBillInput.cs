using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Application.Sale.PriceResponseBill.Dtos;
/// <summary>
/// Request to turn selected source documents into price-response documents. Its fields match the
/// sales order request; IsAllDetail likewise defaults to false.
/// </summary>
public class GeneratePriceResponseBillInput
{
    /// <summary>
    /// 转换完成是否通过标识
    /// </summary>
    public bool GenBillIsPass { get; set; }

    /// <summary>
    /// 生成参数
    /// </summary>
    public List<GenPriceResponseBillBillParams> GenPriceResponseBillBillParams { get; set; }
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
/// One document type with its document ids. Neither the list nor Ids is initialised here, so either
/// may arrive null.
/// </summary>
public class GenPriceResponseBillBillParams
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
