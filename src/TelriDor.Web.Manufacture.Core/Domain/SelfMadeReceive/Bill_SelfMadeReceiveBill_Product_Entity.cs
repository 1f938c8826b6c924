using System;

using TelriDor;

using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive
{
    /// <summary>
    /// 自制完工入库从(联产)品模型。
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeReceiveBill_Product")]
    public class Bill_SelfMadeReceiveBill_Product_Entity : IEntity, IModel
    {
        /// <summary>
        /// 单据编号ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据行ID
        /// </summary>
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
        /// 上一次执行关联操作的不合格品单唯一ID
        /// </summary>
        public long FromFailBillID { get; set; }
        /// <summary>
        /// 哪个单据的唯一ID
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public long FromBillID { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 仓库ID（默认产品仓）
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 库位ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 品名规格ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 总计
        /// </summary>
        public decimal Total { get; set; }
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
        /// 实际工时
        /// </summary>
        public decimal ActualTime { get; set; }
        /// <summary>
        /// 生产类型(自制还是外协)
        /// </summary>
        public int SelfMadeType { get; set; }
        /// <summary>
        /// 分摊直接人工
        /// </summary>
        public decimal ShareDirectLabour { get; set; }
        /// <summary>
        /// 分摊辅助生产
        /// </summary>
        public decimal ShareAidedProduction { get; set; }
        /// <summary>
        /// 分摊制造费用
        /// </summary>
        public decimal ShareFatoryBurden { get; set; }
        /// <summary>
        /// 分摊其他费用
        /// </summary>
        public decimal ShareOtherFee { get; set; }
        /// <summary>
        /// 完成类型
        /// </summary>
        public int FinishType { get; set; }
        /// <summary>
        /// 分摊金额
        /// </summary>
        public decimal ShareFee { get; set; }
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
        /// 其他费用
        /// </summary>
        public decimal OtherFee { get; set; }

        /// <summary>
        /// Mapped column; it tells main, co- and by-product rows apart in the product table.
        /// </summary>
        public int ProductType { get; set; }

        /// <summary>
        /// For a co- or by-product row, holds the product ID of the main product it was made with.
        /// It is a long while PID is an int, so compare with care.
        /// </summary>
        public long MainProductPID { get; set; }


        /// <summary>
        /// Share rate used to split costs among products. The four Share* amounts and ShareFee are
        /// stored as separate columns, so nothing here keeps them in step with this rate; whoever
        /// computes them has to.
        /// </summary>
        public decimal ShareRate { get; set; }

        /// <summary>
        /// Mapped column that sits alongside ProcedureID on the receipt row; it is stored exactly
        /// as given.
        /// </summary>
        public int ProcedureType { get; set; }

    }
}
