using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniSubcontractMaterial.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial.Dtos.Validation;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial.Dtos
{
    /// <summary>
    /// 表头
    /// </summary>
    [CreateMapTo(typeof(IniSubcontractMaterialEntity))]
    [Validator(typeof(IniSubcontractMaterialHeaderValidator))]
    [Validator(typeof(IniSubcontractMaterialDetailValidator))]
    public class IniSubcontractMaterialInput : BillEntityDto
    {
        /// <summary>
        /// 对应物品库存主表ID
        /// </summary>
        public int? PID { get; set; }
        /// <summary>
        /// 对应物品库存从表表ID
        /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// 实期库存数量
        /// </summary>
        public Decimal? Qty { get; set; }
        /// <summary>
        /// 浮动库存数量
        /// </summary>
        public Decimal? FloatQty { get; set; }
        /// <summary>
        /// 当时成本单价
        /// </summary>
        public Decimal? CostPrice { get; set; }
        /// <summary>
        /// 当时成本金额
        /// </summary>
        public Decimal? CostTotal { get; set; }
        #region 显示字段
        /// <summary>
        /// Display fields in this region are carried for the page and are not checked by the save
        /// procedure.
        /// </summary>
        public string FullName { get; set; } //物品名称
        public string UserCode { get; set; } //物品代码
        public string ProducingArea { get; set; } //产地
        public string PtypeUnits { get; set; } //计价单位
        /// <summary>
        /// Costing is a non-nullable int, so it is 0 when the client omits it.
        /// </summary>
        public int Costing { get; set; }
        #endregion
        /// <summary>
        /// SumQty is not nullable and defaults to 0 when absent from the request.
        /// </summary>
        public decimal SumQty { get; set; } //累计即期库存数量
        public int FIFOStyle { get; set; }

        /// <summary>
        /// Detail rows are mapped to detail entities together with the header; a null list passes
        /// to the mapper as null.
        /// </summary>
        public List<IniSubcontractMaterialDetailInput> PublicEntity { get; set; }//物品库存从表实体类
    }
    /// <summary>
    /// Each detail row maps to a detail entity under the same automatic attribute maps as the
    /// header.
    /// </summary>
    [CreateMapTo(typeof(IniSubcontractMaterialDetailEntity))]
    public class IniSubcontractMaterialDetailInput
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int __rowIndex { get; set; }

        /// <summary>
        /// ID is nullable, so a row sent without an ID reaches the mapper as null.
        /// </summary>
        public int? ID { get; set; } //OID
        /// <summary>
        /// 对应物品库存主表ID
        /// </summary>
        public int? PID { get; set; }
        public string FullName { get; set; } //物品名称
                                             /// <summary>
                                             /// 对应物品库存从表表ID
                                             /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// 货位OID
        /// </summary>
        public int? CargoID { get; set; }
        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }
        /// <summary>
        /// 物品OID
        /// </summary>
        public int? ItemID { get; set; }
        /// <summary>
        /// 物品名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 出厂日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 保质截至日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 实期库存数量
        /// </summary>
        public Decimal? Qty { get; set; }
        /// <summary>
        /// 浮动库存数量
        /// </summary>
        public Decimal? FloatQty { get; set; }
        /// <summary>
        /// 当时成本单价
        /// </summary>
        public Decimal? CostPrice { get; set; }
        /// <summary>
        /// 当时成本金额
        /// </summary>
        public Decimal? CostTotal { get; set; }
        /// <summary>
        /// 序列号串
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// Both remark fields are free text and are mapped as given.
        /// </summary>
        public string Remarks1 { get; set; } //行备注
        public string Remarks2 { get; set; } //行备注

        #region 显示字段
        /// <summary>
        /// BaseQty is a display value and stays nullable on input.
        /// </summary>
        public Decimal? BaseQty { get; set; } //基本单位库存
        /// <summary>
        /// The lower-case name differs from HasSerial on the output row, so the two do not share a
        /// property name.
        /// </summary>
        public string hasSerial { get; set; }
        #endregion

    }


}
