using System;

using TelriDor;

using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive
{
    /// <summary>
    /// 完工入库单。
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeReceiveBill")]
    public class Bill_SelfMadeReceiveBill_Entity : IEntity, IModel
    {
        /// <summary>
        /// 单据编号ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据行ID
        /// </summary>
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public int ID { get; set; }
        /// <summary>
        /// 流程单据号ID
        /// </summary>
        public long TaskBillNumberID { get; set; }
        /// <summary>
        /// 流程任务单据类型
        /// </summary>
        public int TaskBillType { get; set; }
        /// <summary>
        /// 该行从哪个前单完成
        /// </summary>
        public long TaskBillID { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 仓库ID（默认产品仓）
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 品名规格ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 数量_副单位
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 仅当IsBaseUnitID=0有效，(副)单位转化率,本单位数量=Qty*UnitRate
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 仅当IsBaseUnitID=0有效，单位数量计算公式（以换算数量为优先）
        /// </summary>
        public decimal MUnitMsg { get; set; }
        /// <summary>
        /// 仅当IsBaseUnitID=0有效，单位id,(副单位)
        /// </summary>
        public decimal MUID { get; set; }
        /// <summary>
        /// 是否是本单位，1=是，0=否
        /// </summary>
        public int IsBaseUnitID { get; set; }
        /// <summary>
        /// 单位id
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 浮动数量(多单位)
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 浮动单位转换率(多单位)
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 浮动单位ID(多单位)
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 浮动单位数量公式(多单位)
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 批次号
        /// [关联1]ITEM_批次表
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// [关联2]ITEM_批次表
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// [关联3]ITEM_批次表
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红里单号
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 界面显示行序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 关联产品所在是行号
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 批次号
        /// [关联4]ITEM__SerialNoTransaction
        /// </summary>
        [IgnoreColumn]
        public string Serial { get; set; }

        /// <summary>
        /// 是否启用序列号管理ITEM_SERIAL.IfSerial
        /// </summary>
        [IgnoreColumn]
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号长度ITEM_SERIAL.SerialLength
        /// </summary>
        [IgnoreColumn]
        public int SerialLength { get; set; }

        /// <summary>
        /// 扩展属性1
        /// </summary>
        [IgnoreColumn]  
        public string Remarks1 { get; set; }
        /// <summary>
        /// 扩展属性2
        /// </summary>
        [IgnoreColumn]
        public string Remarks2 { get; set; }

        /// <summary>
        /// Has no IgnoreColumn attribute, so it is mapped as a column of Bill_SelfMadeReceiveBill
        /// even though it has no summary; any rename has to match the table.
        /// </summary>
        public int ProcedureID { get; set; }
    }
}
