using System;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterial
{
    /// <inheritdoc />
    /// <summary>
    /// 领料单-明细
    /// </summary>
    [Serializable]
    [TableMapperAttribute("Bill_SubcontractMaterialBill", "")]
    public class SubcontractMaterialBill_Material_Entity : IEntity, IModel
    {
        #region Class Properties
        /// <summary>
        /// Position of the row in the submitted grid. It is never written to the table and is only
        /// passed to the task-order checks, so a failure can point the user at the offending row.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 表头笺号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 明细ID
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 任务单：单据号ID
        /// </summary>
        public long TaskBillNumberID { get; set; }
        /// <summary>
        /// 任务单：单据类型
        /// </summary>
        public int TaskBillType { get; set; }
        /// <summary>
        /// 任务单：明细ID
        /// </summary>
        public long TaskBillID { get; set; }
        /// <summary>
        /// 任务单：领料类型
        /// </summary>
        public int SubcontractType { get; set; }
        /// <summary>
        /// 品牌类别ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 生产批次ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 库位
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 领料成本价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 领料成本总金额
        /// </summary>
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 多单位ID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 是否基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 多单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 多单位换算提示
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 多单位数量计算
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 浮动单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 浮动单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 浮动单位换算提示
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 商家货号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; } = true;
        /// <summary>
        /// 是否为红单
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 关联组合件明细行号
        /// </summary>
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 串号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 是否串号档商品
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 定长串号的长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 启用次数
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 剩余次数
        /// </summary>
        public string Remarks2 { get; set; }
        #endregion
    }
}
