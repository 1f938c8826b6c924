using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct.Dtos.Validation;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniProduct.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct.Dtos;

/// <summary>
/// 请求类
/// </summary>
[CreateMapTo(typeof(IniProductEntity))]
[Validator(typeof(IniProductHeaderValidator))]
[Validator(typeof(IniProductDetailValidator))]
public class IniProductInput : BillEntityDto
{
    public int? PID { get; set; }
    /// <summary>
    /// 仓库
    /// </summary>
    public int? WID { get; set; }
    /// <summary>
    /// 数量
    /// </summary>
    public decimal? Qty { get; set; }
    /// <summary>
    /// 奇数量
    /// </summary>
    public decimal? FloatQty { get; set; }
    /// <summary>
    /// 成本价
    /// </summary>
    public decimal? CostPrice { get; set; }
    /// <summary>
    ///  金额
    /// </summary>
    public decimal? CostTotal { get; set; }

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
    /// 成本模式
    /// </summary>
    public int Costing { get; set; }
    /// <summary>
    /// 主单明细数量
    /// </summary>
    public decimal SumQty { get; set; }

    /// <summary>
    /// Copied to the entity by attribute mapping along with the other members. It is not used
    /// anywhere in the service shown.
    /// </summary>
    public int FIFOStyle { get; set; }

    /// <summary>
    /// 单据明细列表
    /// </summary>
    public List<IniProductDetailInput> PublicEntity { get; set; }


}
