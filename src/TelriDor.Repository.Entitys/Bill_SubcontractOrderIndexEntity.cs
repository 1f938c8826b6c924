using System;
using JalviTec.ORM;
namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 委外订单主表
    /// </summary>
    [TableMapper("Bill_SubcontractOrderIndex", "")]
    [Serializable]
    public class Bill_SubcontractOrderIndexEntity
    {
        #region	构造函数
        /// <summary>
        /// 委外订单主表
        /// </summary>
        public Bill_SubcontractOrderIndexEntity()
        {
        }

        #endregion
        #region	字段和属性定义
        /// <summary>
        /// 自增单据编号
        /// </summary>
        [ColumnMapper(ColumnName="BillNumberID",ColumnDataType="INT",IsPrimaryKey = true,IsIdentity =true)]
        public int BillNumberID{get;set;}
        
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName="BillType",ColumnDataType="INT")]
        public int BillType{get;set;}
        
        /// <summary>
        /// 单据日期
        /// </summary>
        [ColumnMapper(ColumnName="BillDate",ColumnDataType="DATETIME")]
        public DateTime BillDate{get;set;}
        
        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName="BillCode",ColumnDataType="NVARCHAR(200)")]
        public String BillCode{get;set;}
        
        /// <summary>
        /// 分支机构ID
        /// </summary>
        [ColumnMapper(ColumnName="SID",ColumnDataType="INT")]
        public int SID{get;set;}
        
        /// <summary>
        /// 往来单位ID
        /// </summary>
        [ColumnMapper(ColumnName="DealBID",ColumnDataType="INT")]
        public int DealBID{get;set;}
        
        /// <summary>
        /// 职员ID
        /// </summary>
        [ColumnMapper(ColumnName="EID",ColumnDataType="INT")]
        public int EID{get;set;}
        
        /// <summary>
        /// 部门ID
        /// </summary>
        [ColumnMapper(ColumnName="DID",ColumnDataType="INT")]
        public int DID{get;set;}
        
        /// <summary>
        /// 说明
        /// </summary>
        [ColumnMapper(ColumnName="Explain",ColumnDataType="NVARCHAR(600)")]
        public String Explain{get;set;}
        
        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName="Comment",ColumnDataType="NVARCHAR(600)")]
        public String Comment{get;set;}
        
        /// <summary>
        /// 币种
        /// </summary>
        [ColumnMapper(ColumnName="CID",ColumnDataType="INT")]
        public int CID{get;set;}
        
        /// <summary>
        /// 汇率
        /// </summary>
        [ColumnMapper(ColumnName="Rate",ColumnDataType="NUMERIC(28,8)")]
        public decimal Rate{get;set;}
        
        /// <summary>
        /// 税率
        /// </summary>
        [ColumnMapper(ColumnName="Tax",ColumnDataType="NUMERIC(28,8)")]
        public decimal Tax{get;set;}
        
        /// <summary>
        /// 是否因故终止
        /// </summary>
        [ColumnMapper(ColumnName="IsStop",ColumnDataType="BIT")]
        public bool IsStop{get;set;}
        
        /// <summary>
        /// 终止原因
        /// </summary>
        [ColumnMapper(ColumnName="StopReason",ColumnDataType="NVARCHAR(600)")]
        public String StopReason{get;set;}
        
        /// <summary>
        /// 是否已经完成
        /// </summary>
        [ColumnMapper(ColumnName="IsDone",ColumnDataType="BIT")]
        public bool IsDone{get;set;}
        
        /// <summary>
        /// 是否已经收料
        /// </summary>
        [ColumnMapper(ColumnName="IsReceive",ColumnDataType="BIT")]
        public bool IsReceive{get;set;}
        
        /// <summary>
        /// 是否被下游单据引用
        /// </summary>
        [ColumnMapper(ColumnName="IsBillRefer",ColumnDataType="BIT")]
        public bool IsBillRefer{get;set;}
        
        /// <summary>
        /// 订单基本单位总数量
        /// </summary>
        [ColumnMapper(ColumnName="TotalQty",ColumnDataType="NUMERIC(28,8)")]
        public decimal TotalQty{get;set;}
        
        /// <summary>
        /// 是否审核
        /// </summary>
        [ColumnMapper(ColumnName="IfAudit",ColumnDataType="TINYINT")]
        public byte IfAudit{get;set;}
        
        /// <summary>
        /// 单据来源 参照系统单据类型=OBLERO.SupplyChain.Model.BillTypeEnum 采购订单导入、采购报价单导入、手工新增
        /// </summary>
        [ColumnMapper(ColumnName="ImportType",ColumnDataType="INT")]
        public int ImportType{get;set;}
        
        /// <summary>
        /// 单据时间用来排序用，后台自动的
        /// </summary>
        [ColumnMapper(ColumnName="BillTime",ColumnDataType="DATETIME")]
        public DateTime BillTime{get;set;}
        
        /// <summary>
        /// 制单人
        /// </summary>
        [ColumnMapper(ColumnName="Maker",ColumnDataType="INT")]
        public int Maker{get;set;}
        
        /// <summary>
        /// 修改人
        /// </summary>
        [ColumnMapper(ColumnName="Reviser",ColumnDataType="INT")]
        public int Reviser{get;set;}
        
        /// <summary>
        /// 创建时间
        /// </summary>
        [ColumnMapper(ColumnName="CreateDate",ColumnDataType="DATETIME")]
        public DateTime CreateDate{get;set;}
        
        /// <summary>
        /// 最后一次修改时间
        /// </summary>
        [ColumnMapper(ColumnName="LastUpdateTime",ColumnDataType="DATETIME")]
        public DateTime LastUpdateTime{get;set;}
        
        /// <summary>
        /// 委外类型 委外类型（0=材料委外、1=成品委外）
        /// </summary>
        [ColumnMapper(ColumnName="SubcontractType",ColumnDataType="TINYINT")]
        public byte SubcontractType{get;set;}
        
        /// <summary>
        /// 审核时间
        /// </summary>
        [ColumnMapper(ColumnName="AuditTime",ColumnDataType="DATETIME")]
        public DateTime AuditTime{get;set;}
        
        /// <summary>
        /// 审核人
        /// </summary>
        [ColumnMapper(ColumnName="Auditor",ColumnDataType="INT")]
        public int Auditor{get;set;}
        
        /// <summary>
        /// 是否被委外收料单引用
        /// </summary>
        [ColumnMapper(ColumnName="IsReceiveRefer",ColumnDataType="BIT")]
        public bool IsReceiveRefer{get;set;}
        
        /// <summary>
        /// 是否被委外发料单引用
        /// </summary>
        [ColumnMapper(ColumnName="IsMaterialRefer",ColumnDataType="BIT")]
        public bool IsMaterialRefer{get;set;}
        
        /// <summary>
        /// 是否被委外退料单引用
        /// </summary>
        [ColumnMapper(ColumnName="IsMaterialBackRefer",ColumnDataType="BIT")]
        public bool IsMaterialBackRefer{get;set;}
        
        /// <summary>
        /// 是否被委外MRP申请单引用
        /// </summary>
        [ColumnMapper(ColumnName="IsMRPRefer",ColumnDataType="BIT")]
        public bool IsMRPRefer{get;set;}
        
        /// <summary>
        /// 保留小数位数
        /// </summary>
        [ColumnMapper(ColumnName="PrePriceNum",ColumnDataType="TINYINT")]
        public byte PrePriceNum{get;set;}
        
        /// <summary>
        /// 是否直接取材料清单最新材料
        /// </summary>
        [ColumnMapper(ColumnName="IfGetLastMatr",ColumnDataType="BIT")]
        public bool IfGetLastMatr{get;set;}
        
        /// <summary>
        /// 是否与父单据主商品一起下单
        /// </summary>
        [ColumnMapper(ColumnName="IsMain",ColumnDataType="BIT")]
        public bool IsMain{get;set;}
        
        /// <summary>
        /// 工序合并是否生成？
        /// </summary>
        [ColumnMapper(ColumnName="IsCombineGenerated",ColumnDataType="BIT")]
        public bool IsCombineGenerated{get;set;}
        
        /// <summary>
        /// 工序合并类型(逗号隔开)
        /// </summary>
        [ColumnMapper(ColumnName="CombineType",ColumnDataType="NVARCHAR(100)")]
        public String CombineType{get;set;}

        /// <summary>
        /// 单据附件
        /// </summary>
        [ColumnMapper(ColumnName="WithFile",ColumnDataType="BIT")]
        public bool WithFile{get;set;}
        
        /// <summary>
        /// 质检是否完成
        /// </summary>
        [ColumnMapper(ColumnName="IsPQDone",ColumnDataType="TINYINT")]
        public byte IsPQDone{get;set;}

        /// <summary>
        /// 是否质检完成
        /// </summary>
        [ColumnMapper(ColumnName="IsQCDone",ColumnDataType="TINYINT")]
        public byte IsQCDone{get;set;}

        /// <summary>
        /// 是否被送检单引用
        /// </summary>
        [ColumnMapper(ColumnName="IsPQBillRefer",ColumnDataType="BIT")]
        public bool IsPQBillRefer{get;set;}

        /// <summary>
        /// 是否被质检单引用
        /// </summary>
        [ColumnMapper(ColumnName="IsQCBillRefer",ColumnDataType="BIT")]
        public bool IsQCBillRefer{get;set;}
        
        #endregion
    }
    
}
