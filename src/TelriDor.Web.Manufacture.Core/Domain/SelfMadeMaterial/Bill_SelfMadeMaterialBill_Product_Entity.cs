using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using System;
using System.Collections.Generic;
using JalviTec.ORM;

// ReSharper disable All
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial
{
    /// <summary>
    /// 加工单-产品
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeMaterialBill_Product", "")]
    public class Bill_SelfMadeMaterialBill_Product_Entity : IEntity
    {
        /// <summary>
        /// New product rows also start as drafts.
        /// </summary>
        public bool Draft { get; set; } = true;

        /// <summary>
        /// Product row of a processing bill, mapped to the table Bill_SelfMadeMaterialBill_Product.
        /// Note that TaskBillID is Int32 here but Int64 on the material row, so values copied
        /// between them can overflow.
        /// </summary>
        public Bill_SelfMadeMaterialBill_Product_Entity()
        {
        }

        #region 对象实体属性
        /// <summary>
        /// 表体行号
        /// </summary>
        public Int32 __RowIndex { get; set; }

        /// <summary>
        /// 单据主键
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public Int32 BillType { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public Int64 ID { get; set; }


        /// <summary>
        /// 加工任务ID
        /// </summary>
        public Int64 TaskBillNumberID { get; set; }

        /// <summary>
        /// 加工任务ID类型
        /// </summary>
        public Int32 TaskBillType { get; set; }

        /// <summary>
        /// 加工任务单据ID
        /// </summary>
        public Int32 TaskBillID { get; set; }

        /// <summary>
        /// 自制件计划主键
        /// </summary>
        public Int64 FromBillNumberID { get; set; }

        /// <summary>
        /// 自制件计划类型
        /// </summary>
        public Int32 FromBillType { get; set; }

        /// <summary>
        /// 自制件计划单据ID
        /// </summary>
        public Int64 FromBillID { get; set; }

        /// <summary>
        /// 自制件类型(1自制计划加工任务，2生产工单，3委外工单
        /// </summary>
        public Int32 SelfMadeType { get; set; }

        /// <summary>
        /// 车间ID
        /// </summary>
        public Int32 SID { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public Int32 PID { get; set; }

        /// <summary>
        /// 材料ID
        /// </summary>
        public Int32 ItemID { get; set; }

        /// <summary>
        /// 物料数量
        /// </summary>
        public Decimal Qty { get; set; }
        /// <summary>
        /// 基本单位
        /// </summary>
        public Int32 UID { get; set; }

        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public Int32 FloatUID { get; set; }

        /// <summary>
        /// 浮动单位的转换率
        /// </summary>
        public Decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位的说明
        /// </summary>
        public String FloatUnitMsg { get; set; }

        /// <summary>
        /// 浮动单位的数量
        /// </summary>
        public Decimal FloatQty { get; set; }

        /// <summary>
        /// 物料箱号
        /// </summary>
        public String GoodsNumber { get; set; }

        /// <summary>
        /// 物料生产日期
        /// </summary>
        public String ProduceDate { get; set; }

        /// <summary>
        /// 物料保质期（天数；物料入库日期+物料保质期 = 到期日期）
        /// </summary>
        public String ValidDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Remarks { get; set; }

        /// <summary>
        /// 红蓝字行
        /// </summary>
        public Int32 RedWord { get; set; }

        /// <summary>
        /// 显示排序
        /// </summary>
        public Int32 ShowOrder { get; set; }

        /// <summary>
        /// 相关单据行ID
        /// </summary>
        public Int32 RelativeProductRowID { get; set; }
        /// <summary>
        /// 加工方式ID
        /// </summary>
        public Int32 ProcedureType { get; set; }
        /// <summary>
        /// Per-procedure material quantities travel with the product row as a list. Whether the ORM
        /// persists this list to the mapped table depends on its own rules.
        /// </summary>
        public List<SelfMadeMaterialBillProductMaterialQtyDto> ProcedureMaterial { get; set; }
        #endregion

    }
}
