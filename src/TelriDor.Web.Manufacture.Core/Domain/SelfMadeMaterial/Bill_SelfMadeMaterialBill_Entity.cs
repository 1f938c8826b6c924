using System;
using JalviTec.ORM;

// ReSharper disable All
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial
{
    /// <summary>
    /// 加工单-材料
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeMaterialBill", "")]
    public class Bill_SelfMadeMaterialBill_Entity : IEntity
    {
        /// <summary>
        /// New rows start as drafts. Set Draft to false explicitly for a row that is meant to be
        /// final.
        /// </summary>
        public bool Draft { get; set; } = true;

        /// <summary>
        /// Material row of a processing bill. It is mapped to the table Bill_SelfMadeMaterialBill
        /// and, through its bill key and bill type, is read by the posting procedures.
        /// </summary>
        public Bill_SelfMadeMaterialBill_Entity()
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
        public Int64 TaskBillID { get; set; }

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
        /// 仓位ID
        /// </summary>
        public Int32 KID { get; set; }

        /// <summary>
        /// 仓位ID
        /// </summary>
        public Int32 CargoID { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public Decimal CostPrice { get; set; }

        /// <summary>
        /// 成本金额
        /// </summary>
        public Decimal CostTotal { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public Int32 WID { get; set; }

        /// <summary>
        /// 是否手输成本单价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 手输成本单价
        /// </summary>
        public Decimal InputCostPrice { get; set; }
        /// <summary>
        /// 基本单位
        /// </summary>
        public Int32 UID { get; set; }

        /// <summary>
        /// 理论数量单位ID
        /// </summary>
        public Int32 MUID { get; set; }

        /// <summary>
        /// 是否基本单位
        /// </summary>
        public Boolean IsBaseUnitID { get; set; }

        /// <summary>
        /// 理论数量转换率
        /// </summary>
        public Decimal MUnitRate { get; set; }

        /// <summary>
        /// 理论数量转换说明
        /// </summary>
        public String MUnitMsg { get; set; }

        /// <summary>
        /// 理论数量
        /// </summary>
        public Decimal MQty { get; set; }

        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public Int32 FloatUID { get; set; }

        /// <summary>
        /// 浮动单位的转换率
        /// </summary>
        public Decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位的数量
        /// </summary>
        public Decimal FloatQty { get; set; }

        /// <summary>
        /// 浮动单位的说明
        /// </summary>
        public String FloatUnitMsg { get; set; }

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
        /// 显示排序
        /// </summary>
        public Int32 ShowOrder { get; set; }

        /// <summary>
        /// 红蓝字行
        /// </summary>
        public Int32 RedWord { get; set; }

        /// <summary>
        /// 相关单据行ID
        /// </summary>
        public Int32 RelativeProductRowID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public String Remarks { get; set; }
        /// <summary>
        /// Serial-number fields and two extra remarks. They carry no summary, and nothing shown
        /// here reads them.
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// Plain int flag next to Serial. Its meaning is not settled by anything shown here.
        /// </summary>
        public int IfSerial { set; get; }
        public int SerialLength { set; get; }
        public string Remarks1 { set; get; }
        public string Remarks2 { set; get; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public Int32 ProcedureID { get; set; }
        #endregion
    }
}
