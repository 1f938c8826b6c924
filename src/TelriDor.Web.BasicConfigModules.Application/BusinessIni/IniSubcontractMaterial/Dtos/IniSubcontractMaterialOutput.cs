/*
 * Output DTOs that carry a loaded bill back to the caller: a header with item display fields, a
 * list of detail rows in PublicEntity and a flat list of serial entries. The mapper builds each
 * class from the output entity named in its CreateMapFrom attribute. Non-nullable numeric members
 * default to 0, so a value the source leaves unset reads as zero, unlike the nullable members of
 * the input DTOs.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniSubcontractMaterial.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniSubcontractMaterial.Dtos
{
    /// <summary>
    /// 受托来料
    /// </summary>
    [CreateMapFrom(typeof(IniSubcontractMaterialOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class IniSubcontractMaterialOutput  
    {

        /// <summary>
        /// 对应物品库存主表ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 对应物品库存从表表ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 实期库存数量
        /// </summary>
        public Decimal Qty { get; set; } = 0;
        /// <summary>
        /// 浮动库存数量
        /// </summary>
        public Decimal FloatQty { get; set; } = 0;
        /// <summary>
        /// 当时成本单价
        /// </summary>
        public Decimal CostPrice { get; set; } = 0;
        /// <summary>
        /// 当时成本金额
        /// </summary>
        public Decimal CostTotal { get; set; } = 0;
        #region 显示字段
        public string FullName { get; set; } //物品名称
        public string UserCode { get; set; } //物品代码
        public string ProducingArea { get; set; } //产地
        public string PtypeUnits { get; set; } //计价单位
        /// <summary>
        /// The input header has no UsefulLifeDay; it carries Costing, SumQty and FIFOStyle instead,
        /// so these display members don't match between loading and saving.
        /// </summary>
        public int UsefulLifeDay { get; set; }
        #endregion
        /// <summary>
        /// Serial entries sit in their own list on the header rather than inside each detail row,
        /// although each detail row also has its own Serial string.
        /// </summary>
        public List<IniSubcontractMaterialDetailOutput> PublicEntity { get; set; }//物品库存从表实体类
        public List<SerialOutput> SerialOutputEntity { get; set; }
    }

    /// <summary>
    /// Unlike the input detail row, ID, PID, ItemID and the quantity and cost members are
    /// non-nullable here, so a loaded row always exposes a number for each of them.
    /// </summary>
    [CreateMapFrom(typeof(IniSubcontractMaterialDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class IniSubcontractMaterialDetailOutput
    {
        public int ID { get; set; } //OID
        /// <summary>
        /// 对应物品库存主表ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// Display name, carried alongside ItemName.
        /// </summary>
        public string FullName { get; set; } //物品名称
        /// <summary>
        /// 对应物品库存从表表ID
        /// </summary>
        public int BID { get; set; } = 0;
        /// <summary>
        /// 货位OID
        /// </summary>
        public int CargoID { get; set; } = 0;
        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }
        /// <summary>
        /// 物品OID
        /// </summary>
        public int ItemID { get; set; }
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
        public Decimal Qty { get; set; } = 0;
        /// <summary>
        /// 浮动库存数量
        /// </summary>
        public Decimal FloatQty { get; set; } = 0;
        /// <summary>
        /// 当时成本单价
        /// </summary>
        public Decimal CostPrice { get; set; } = 0;
        /// <summary>
        /// 当时成本金额
        /// </summary>
        public Decimal CostTotal { get; set; } = 0;
        /// <summary>
        /// 序列号内容
        /// </summary>
        public string Serial { get; set; }
        public string Remarks1 { get; set; } //行备注
        public string Remarks2 { get; set; } //行备注

        #region 显示字段
        /// <summary>
        /// Defaults to 0 like the other quantities.
        /// </summary>
        public Decimal BaseQty { get; set; } = 0; //基本单位库存
        public string HasSerial { get; set; }
        #endregion

    }


    /// <summary>
    /// Unlike the header and detail outputs, this class has no EntityClass attribute.
    /// </summary>
    [CreateMapFrom(typeof(SerialOutputEntity))]
    public class SerialOutput
    {
        /// <summary>
        /// Non-nullable, so an unmapped value reads as 0.
        /// </summary>
        public int IniGoodsStockQTY_ID { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }
}
