using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask
{
    /// <summary>
    /// 自制任务单明细实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeTaskBill", "")]
    public class Bill_SelfMadeTaskBill_Entity : IEntity, IModel
    {
        /// <summary>
        /// 订单号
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
        /// 来源ID
        /// </summary>
        public int SID { set; get; }
        /// <summary>
        /// 系列
        /// </summary>
        public int KID { set; get; }
        /// <summary>
        /// 颜色
        /// </summary>
        public int CargoID { set; get; }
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
        /// 生产日期
        /// </summary>
        public string ProduceDate { set; get; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { set; get; }
        /// <summary>
        /// 数量
        /// </summary> 
        public decimal Qty { set; get; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int UID { set; get; }
        /// <summary>
        /// 物料用量
        /// </summary>
        public decimal MaterialQty { set; get; }
        /// <summary>
        /// 物料退料
        /// </summary>
        public decimal MaterialBackQty { set; get; }
        /// <summary>
        /// 使用量
        /// </summary>
        public decimal UseQty { set; get; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { set; get; }
        /// <summary>
        /// 物料单位
        /// </summary>
        public int MUID { set; get; }
        /// <summary>
        /// 是否以基础单位计算
        /// </summary>
        public bool IsBaseUnitID { set; get; }
        /// <summary>
        /// 物料数量
        /// </summary>
        public decimal MQty { set; get; }
        /// <summary>
        /// 物料兑换率
        /// </summary>
        public decimal MUnitRate { set; get; }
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
        /// 物料来源
        /// </summary>
        public string MaterialSource { set; get; }
        /// <summary>
        /// 基于BOM参考用量
        /// </summary>
        public decimal BomRefQty { set; get; }
        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { set; get; }
        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { set; get; }
    } 
}
