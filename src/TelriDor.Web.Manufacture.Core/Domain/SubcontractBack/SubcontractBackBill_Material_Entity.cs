using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractBack
{
    /// <summary>
    /// 加工费单本体（材料）
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractBackBill", "")]

    public class SubcontractBackBill_Material_Entity
    {
        /// <summary>
        /// 单据id
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        ///材料明细ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        ///容器单据ID
        /// </summary>
        public Int64 ReceiveBillNumberID { get; set; }

        /// <summary>
        ///容器单据类型
        /// </summary>
        public int ReceiveBillType { get; set; }

        /// <summary>
        ///容器单明细ID
        /// </summary>
        public int ReceiveBillID { get; set; }

        /// <summary>
        ///纸皮ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        ///材料ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        ///数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        ///加工性质0-外加工,1-内加工-B2B
        /// </summary>
        public int SubcontractType { get; set; }

        /// <summary>
        ///单价（成本价）
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        ///成本金额
        /// </summary>
        public decimal CostTotal { get; set; }

        /// <summary>
        ///单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        ///库存量单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        ///表达方式：true表示‘运算单位’ 为1 和批次都未启用；false表示‘辅助属性’或者批次启用
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        ///转化系数
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        ///单位信息
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        ///库存量单位的数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        ///辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        ///辅助单位比例   用于辅助单位和库存量单位的转换
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        ///辅助单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        ///辅助单位信息
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        ///生产批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        ///操作日期1
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        ///操作日期2
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        ///备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        ///供应商ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///草稿标识。true表示不是草稿，false表示是草稿 
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        ///0--单据正常，1--红字作废
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///序号ID
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 相关产品明细行ID
        /// </summary>
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 是否使用序列号
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号标识长度
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 设备序列号
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 设备状态
        /// </summary>
        public string Remarks2 { get; set; }
    }
}
