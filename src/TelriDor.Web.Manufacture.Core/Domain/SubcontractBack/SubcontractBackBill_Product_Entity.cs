using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractBack
{
    /// <summary>
    /// 加工费单本体（商品）
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractBackBill_Product", "")]

    public class SubcontractBackBill_Product_Entity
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
        ///商品明细ID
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
        ///商品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        ///数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        ///仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        ///规格ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        ///加工性质0-外加工,1-内加工-B2B
        /// </summary>
        public int SubcontractType { get; set; } = 0;

        /// <summary>
        ///价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        ///金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        ///合计金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        ///税值
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        ///本位币未税金额
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        ///含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        ///本位币含税单价
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        ///含税金额
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        ///本位币含税金额
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        ///税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        ///本位币税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        ///单位ID
        /// </summary>
        public int UID { get; set; }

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
        public int SID { get; set; } = 0;

        /// <summary>
        ///草稿标识。true表示不是草稿，false表示是草稿 
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        ///排序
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

        /// <summary>
        /// 其他费用 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal OtherFee { get; set; } = 0;

        /// <summary>
        /// 其他费用 本位币 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal NOtherFee { get; set; } = 0;

        /// <summary>
        /// 合计费用 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal TotalFee { get; set; } = 0;

        /// <summary>
        /// 合计费用本位币 后续将BillNumberIDIndexPlanTime废弃，使用0存储
        /// </summary>
        public decimal NTotalFee { get; set; } = 0;

        /// <summary>
        /// 商品类型 0 成品 1 半成品
        /// </summary>
        public int ProductType { get; set; }

        /// <summary>
        /// 主产品内码 
        /// </summary>
        public int MainProductPID { get; set; }
        /// <summary>
        /// 用于分摊时的比例数据,半成品需要填写为1.
        /// </summary>
        public decimal ShareRate { get; set; }
    }
}
