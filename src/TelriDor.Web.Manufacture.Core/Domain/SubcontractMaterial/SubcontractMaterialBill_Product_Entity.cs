using System;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterial
{
    /// <inheritdoc />
    /// <summary>
    /// 领料单-明细
    /// </summary>
    [Serializable]
    [TableMapperAttribute("Bill_SubcontractMaterialBill_Product", "")]
    public class SubcontractMaterialBill_Product_Entity : IEntity, IModel
    {
        #region Class Properties
        /// <summary>
        /// Defaults to true, so a product row built in code stays a draft until something sets it
        /// otherwise.
        /// </summary>
        public bool Draft { get; set; } = true;

        #endregion

        /// <summary>
        /// Position of the row in the submitted grid, passed to the task-order product check so an
        /// error can name the row. It is not copied into any saved column.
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
        /// 哪个客户ID
        /// </summary>
        public int ClientBID { get; set; }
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
        /// Nullable, unlike ItemID on material rows, so a product row may carry no batch at all.
        /// Code reading it must allow for null.
        /// </summary>
        public int? ItemID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 浮动单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 浮动单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public int FloatUID { get; set; }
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
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 是否为红单
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 关联组合件明细行号
        /// </summary>
        public int RelativeProductRowID { get; set; }
    }
}
