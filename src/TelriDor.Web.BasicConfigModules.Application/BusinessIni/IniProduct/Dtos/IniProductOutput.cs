/*
 * Defines the read-side shapes returned by IniProductAppService.LoadBill: a header for one product
 * in one warehouse, its detail rows and its serial rows. Each class is filled by the mapper from
 * the domain output entity named in its CreateMapFrom attribute, and the header's two list
 * properties carry the nested rows, so all three maps take part in a full conversion. The header
 * and detail types carry EntityClass with LowerCaseKey set, which SerialOutput does not.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniProduct.Domain;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct.Dtos;

[CreateMapFrom(typeof(IniProductOutputEntity))]
[EntityClass(LowerCaseKey = true)]
public class IniProductOutput
{
    /// <summary>
    /// Fields here are non-nullable, unlike those on IniProductInput, so a caller always receives a
    /// number for each id and quantity.
    /// </summary>
    public int PID { get; set; }
    /// <summary>
    /// 仓库
    /// </summary>
    public int WID { get; set; }
    /// <summary>
    /// 数量
    /// </summary>
    public decimal Qty { get; set; }
    /// <summary>
    /// 奇数量
    /// </summary>
    public decimal FloatQty { get; set; }
    /// <summary>
    /// 成本价
    /// </summary>
    public decimal CostPrice { get; set; }
    /// <summary>
    ///  金额
    /// </summary>
    public decimal CostTotal { get; set; }

    /// <summary>
    /// 商品
    /// </summary>
    public string FullName { get; set; }
    /// <summary>
    ///商品编号
    /// </summary>
    public string UserCode { get; set; }

    /// <summary>
    /// 产地
    /// </summary>
    public string ProducingArea { get; set; }
    /// <summary>
    ///计量单位
    /// </summary>
    public string PtypeUnits { get; set; }
    /// <summary>
    /// 有效期
    /// </summary>
    public int UsefulLifeDay { get; set; }
    /// <summary>
    /// 单据明细列表
    /// </summary>
    public List<IniProductDetailOutput> PublicEntity { get; set; }
    /// <summary>
    /// 串号明细列表
    /// </summary>
    public List<SerialOutput> SerialOutputEntity { get; set; }
}

/// <summary>
/// Mirrors IniProductDetailInput field for field, except that it has no __rowIndex, CargoID or
/// CargoFullName, and its ids and quantities are non-nullable.
/// </summary>
[CreateMapFrom(typeof(IniProductDetailOutputEntity))]
[EntityClass(LowerCaseKey = true)]
public class IniProductDetailOutput
{


    public int ID { get; set; }
    public int PID { get; set; }
    public string FullName { get; set; }
    public int WID { get; set; }
    public int ItemID { get; set; }
    public string ItemName { get; set; }
    public string GoodsNumber { get; set; }
    public string ProduceDate { get; set; }
    public string ValidDate { get; set; }
    public decimal Qty { get; set; }
    public decimal FloatQty { get; set; }
    public decimal CostPrice { get; set; }
    public decimal CostTotal { get; set; }
    public string Serial { get; set; }
    public string Remarks1 { get; set; }
    public string Remarks2 { get; set; }
    public decimal BaseQty { get; set; }
    public string HasSerial { get; set; }
}


/// <summary>
/// A serial row holds only IniGoodsStockQTY_ID, a serial and two remarks, with no PID or WID of its
/// own, so it is tied to the header only by sitting in its SerialOutputEntity list.
/// </summary>
[CreateMapFrom(typeof(SerialOutputEntity))]
public class SerialOutput
{
    public int IniGoodsStockQTY_ID { get; set; }

    public string Serial { get; set; }
    public string Remarks1 { get; set; }
    public string Remarks2 { get; set; }
}
