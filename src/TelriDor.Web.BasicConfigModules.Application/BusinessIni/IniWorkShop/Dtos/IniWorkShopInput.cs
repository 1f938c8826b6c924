using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop.Dtos.Validation;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniWorkShop.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop.Dtos
{
    /// <summary>
    /// 工作中心输入实体类
    /// </summary>
    [CreateMapTo(typeof(IniWorkShopEntity))]
    [Validator(typeof(IniWorkShopHeaderValidator))]
    [Validator(typeof(IniWorkShopDetailValidator))]
    public class IniWorkShopInput: BillEntityDto
    {
        /// <summary>
        /// Nullable; these are the product and warehouse ids sent to the database check before any
        /// save.
        /// </summary>
        public int? PID { get; set; }
        public int? WID { get; set; }
        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal? Qty { get; set; }
        /// <summary>
        /// 未减数量
        /// </summary>
        public decimal? FloatQty { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal? CostPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal? CostTotal { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 产品编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 产地
        /// </summary>
        public string ProducingArea { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string PtypeUnits { get; set; }
        /// <summary>
        /// 是否成本分析
        /// </summary>
        public int Costing { get; set; }
        /// <summary>
        /// 合计出库数量
        /// </summary>
        public decimal SumQty { get; set; }

        /// <summary>
        /// 是否先进先出：0否，1 是
        /// </summary>
        public int FIFOStyle { get; set; }

        /// <summary>
        /// 明细列表
        /// </summary>
        public List<IniWorkShopDetailInput> PublicEntity { get; set; }
    }
}
