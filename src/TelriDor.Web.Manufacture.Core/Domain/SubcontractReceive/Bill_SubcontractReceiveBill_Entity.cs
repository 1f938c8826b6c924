using System;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive
{
    //【外发加工入库单】[001342]                                                                                            Doc:《外发加工入库单_数据库设计说明.docx》
    /// <summary>                                                                         
    /// 【外发加工订单产品列表】               
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractReceiveBill", "")]
    public class Bill_SubcontractReceiveBill_Entity : IEntity
    {
        /// <summary>
        /// The parameterless constructor is used by the ORM and serializer to build rows.
        /// </summary>
        public Bill_SubcontractReceiveBill_Entity() { }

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
        public int PID { get; set; }

        /// <summary>
        /// 配件ID                               
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 入库数量                               
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        ///  //外发出库单价（因出入库的不同 会变成产成品入库的成本价）
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// //外发出库金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public float CostPrice { get; set; }

        /// <summary>
        /// 成本总额
        /// </summary>
        public float CostTotal { get; set; }
        /// <summary>
        /// 物品单位                               
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 换算单位价格                               
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// 转换单位ID                               
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 是否基本单位                               
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 换算比率                               
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 换算方式                               
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 换算数量                               
        /// </summary>
        public decimal MQty { get; set; }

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

    }


}
