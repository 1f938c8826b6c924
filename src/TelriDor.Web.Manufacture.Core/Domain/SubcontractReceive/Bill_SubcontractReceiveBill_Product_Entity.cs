using System;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive
{
    //【外发加工入库单】[001342]                                                                                            Doc:《外发加工入库单_数据库设计说明.docx》
    /// <summary>                                                                         
    /// 【外发加工入库单表体】               
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractReceiveBill_Product", "")]
    public class Bill_SubcontractReceiveBill_Product_Entity : IEntity
    {
        public Bill_SubcontractReceiveBill_Product_Entity() { }

        /// <summary>
        /// 单据号码                               
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 产品单据类型                               
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 子件ID                               
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// FromFailBillID holds a source line id. It is a separate field from FromBillID, which
        /// points to the outbound subcontract line.
        /// </summary>
        public long FromFailBillID { get; set; }
        /// <summary>
        /// 来源的外发加工出库日  对应索引表的单据号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 来源的外发加工出库单子件表ID
        /// </summary>
        public long FromBillID { get; set; }

        /// <summary>
        /// 关联的加工计划BillNumberID
        /// </summary>
        public long TaskBillNumberID { get; set; }
        /// <summary>
        /// 关联的加工计划单据类型
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 关联的子件所在单据ID
        /// </summary>
        public long TaskBillID { get; set; }
        /// <summary>
        /// 产品ID                               
        /// </summary>
        ///外发加工的产品ID
        public int PID { get; set; }
        /// <summary>
        /// 外发出库仓库ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 配件仓库
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 配件ID                               
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 入库数量                               
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 物品单位                               
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 辅助数量                               
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 辅助换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅助单位                               
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅助单位换算方式                               
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 货物批次                               
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期                               
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期                               
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 行备注                               
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 外发加工类型
        /// </summary>
        public int SubcontractType { get; set; }

        /// <summary>
        /// 结束类型
        /// </summary>
        ///外发加工结案类型
        public int FinishType { get; set; }

        /// <summary>
        /// 实际工时
        /// </summary>
        public decimal ActualTime { get; set; }

        /// <summary>
        /// 单价                               
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 金额                               
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 本位币单价                               
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 本位币金额                               
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 含税价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 税额                               
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 本位币含税价                               
        /// </summary>
        public decimal NTaxPrice { get; set; }
        /// <summary>
        /// 本位币价税合计                               
        /// </summary>
        public decimal NTaxTotal { get; set; }
        /// <summary>
        /// 本位币税额                               
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 其他费用                               
        /// </summary>
        public decimal OtherFee { get; set; }

        /// <summary>
        /// 本位币其他费                               
        /// </summary>
        public decimal NOtherFee { get; set; }

        /// <summary>
        ///成本价                               
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 成本金额                               
        /// </summary>
        public decimal CostTotal { get; set; }



        /// <summary>
        /// 部门ID                               
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 草稿                               
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红蓝字                               
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 排序                               
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 关联的BOM父结构行号
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 序列号                               
        /// </summary>
        [IgnoreColumn]
        public string Serial { get; set; }
        /// <summary>
        /// 是否序列号                               
        /// </summary>
        [IgnoreColumn]
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度                               
        /// </summary>
        [IgnoreColumn]
        public int SerialLength { get; set; }
        /// <summary>
        /// 相关字段1                               
        /// </summary>
        [IgnoreColumn]
        public string Remarks1 { get; set; }
        /// <summary>
        /// 相关字段2                               
        /// </summary>
        [IgnoreColumn]
        public string Remarks2 { get; set; }



        /// <summary>
        /// 处理费合计                               
        /// </summary>
        public decimal FeeTotal { get; set; }
        /// <summary>
        /// 本位币处理费合计
        /// </summary>
        public decimal NFeeTotal { get; set; }

        /// <summary>
        /// 价格来源                               
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// ProductType and MainProductPID come before ShareRate, the ratio used when a cost is
        /// split across several products on one receipt.
        /// </summary>
        public int ProductType { get; set; }

        /// <summary>
        /// MainProductPID holds the product id of a main product, and it is read together with
        /// ShareRate.
        /// </summary>
        public int MainProductPID { get; set; }
        /// <summary>
        /// 配比率
        /// </summary>
        public decimal ShareRate { get; set; }

    }


}
