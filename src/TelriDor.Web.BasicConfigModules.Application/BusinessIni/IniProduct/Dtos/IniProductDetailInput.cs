/*
 * Carries one detail row of an opening-stock product bill from the client; its CreateMapTo
 * attribute lets the mapper build an IniProductDetailEntity from it, as IniProductAppService.Save
 * does when it registers maps for this type.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniProduct.Domain;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct.Dtos;

/// <summary>
/// 明细请求类
/// </summary>
[CreateMapTo(typeof(IniProductDetailEntity))]
public class IniProductDetailInput
{
    /// <summary>
    /// 序号
    /// </summary>
    public int __rowIndex { get; set; }

    /// <summary>
    /// Every id and quantity is nullable, so an omitted value stays null instead of defaulting to
    /// zero; ProduceDate and ValidDate are carried as plain strings, not parsed dates.
    /// </summary>
    public int? ID { get; set; }
    public int? PID { get; set; }
    public string FullName { get; set; }
    public int? WID { get; set; }
    public int? CargoID { get; set; }
    public string CargoFullName { get; set; }
    public int? ItemID { get; set; }
    public string ItemName { get; set; }
    public string GoodsNumber { get; set; }
    public string ProduceDate { get; set; }
    public string ValidDate { get; set; }
    public decimal? Qty { get; set; }
    public decimal? FloatQty { get; set; }
    public decimal? CostPrice { get; set; }
    public decimal? CostTotal { get; set; }
    public string Serial { get; set; }
    public string Remarks1 { get; set; }
    public string Remarks2 { get; set; }
    public decimal? BaseQty { get; set; }
    public string hasSerial { get; set; }



}
