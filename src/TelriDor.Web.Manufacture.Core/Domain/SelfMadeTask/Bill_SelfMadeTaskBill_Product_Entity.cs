using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask
{
    /// <summary>
    /// 自制任务单明细实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeTaskBill_Product", "")]
    public class Bill_SelfMadeTaskBill_Product_Entity : IEntity, IModel
    {
        /// <summary>
        /// This defaults to 1 and mirrors SelfMadeType on the order header (1 business edition, 2
        /// finance edition), so each product row created in code without setting it is saved as the
        /// business edition. It has no doc comment of its own, so keep any change to its default in
        /// step with the header's default. Because the entity is mapped by TableMapper, this
        /// property is also expected to exist as a column of Bill_SelfMadeTaskBill_Product.
        /// </summary>
        public int SelfMadeType { get; set; } = 1;
        /// <summary>
        /// 客户单号
        /// </summary>
        public long BillNumberID { set; get; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { set; get; }
        /// <summary>
        /// 识别码
        /// </summary>
        public long ID { set; get; }
       
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int SID { set; get; }
        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { set; get; }
        /// <summary>
        /// 父位置ID
        /// </summary>
        public int PID { set; get; }
        /// <summary>
        /// 货品ID
        /// </summary>
        public int ItemID { set; get; }
        /// <summary>
        /// 货品条码
        /// </summary>
        public string GoodsNumber { set; get; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { set; get; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int UID { set; get; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int ClientBID { set; get; }
        /// <summary>
        /// 交货日期
        /// </summary>
        public DateTime? StartDate { set; get; }
        /// <summary>
        /// 要求完工日
        /// </summary>
        public DateTime? EndDate { set; get; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { set; get; }
        /// <summary>
        /// 来源单据单号
        /// </summary>
        public long FromBillNumberID { set; get; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { set; get; }
        /// <summary>
        /// 来源ID
        /// </summary>
        public int FromBillID { set; get; }
        /// <summary>
        /// 负责制单人员
        /// </summary>
        public int EID { set; get; }
        /// <summary>
        /// 计划生产工时
        /// </summary>
        public decimal TaskTime { set; get; }
        /// <summary>
        /// 已达数量
        /// </summary>
        public decimal ReachQty { set; get; }
        /// <summary>
        /// 已收到
        /// </summary>
        public bool IsReceive { set; get; }
        /// <summary>
        /// 是否以基础单位计算
        /// </summary>
        public bool IsBaseUnitID { set; get; }
        /// <summary>
        /// 辅助单位
        /// </summary>
        public int FloatUID { set; get; }
        /// <summary>
        /// 辅助兑换率
        /// </summary>
        public decimal FloatUnitRate { set; get; }
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { set; get; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { set; get; }
        /// <summary>
        /// 关联明细表产品行ID
        /// </summary>
        public int RelativeProductRowID { set; get; }
        /// <summary>
        /// 完成方式
        /// </summary>
        public string FinishType { set; get; }
        /// <summary>
        /// 工序类型
        /// </summary>
        public int ProcedureType { set; get; }
        /// <summary>
        /// 工序流程ID
        /// </summary>
        public int ProcedureFlowID { set; get; }
        /// <summary>
        /// 合格数量计算方式 0按件数 1按重量
        /// </summary>
        public int PQType { get; set; }
        /// <summary>
        /// 成品合格比例
        /// </summary>
        public decimal PQRatio { get; set; }
       
    }
}
