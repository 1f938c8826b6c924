/*
 * Holds the header of a self-made product cost bill and maps it to the Bill_SelfMadeProfitIndex
 * table, where each stored property names its column and SQL type through ColumnMapper.
 * BillNumberID is the identity primary key, and the product, detail, procedure-flow and fee row
 * types each carry their own long BillNumberID and BillType that point back to this header. The
 * child row lists and the user-defined field collections are marked IgnoreColumn, so they travel
 * with the header object without being columns of this table.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeProfit
{
    /// <summary>
    /// 自制品成本核算单据主表
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeProfitIndex", "")]
    public class Bill_SelfMadeProfitIndex_Entity : IBillIndexEntity
    {
        /// <summary>
        /// The parameterless constructor leaves every property at its default; all list properties
        /// and UserDefineIndex stay null until assigned, so callers must check or fill them before
        /// iterating.
        /// </summary>
        public Bill_SelfMadeProfitIndex_Entity() : base() { }


        /// <summary>
        /// BIGINT matches the long type and is an identity column, so the database assigns the
        /// number on insert; child rows copy this value into their own BillNumberID.
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberID", ColumnDataType = "BIGINT", IsIdentity = true, IsPrimaryKey = true)]
        public long BillNumberID { get; set; }

        /// <summary> BillTypeID </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT")]
        public int BillType { get; set; }
        /// <summary>
        /// NVARCHAR(200) caps the bill code at 200 characters.
        /// </summary>
        [ColumnMapper(ColumnName = "BillCode", ColumnDataType = "NVARCHAR(200)")]
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// BillDate and BillTime are non-nullable, so an unassigned value is DateTime's default
        /// rather than null.
        /// </summary>
        [ColumnMapper(ColumnName = "BillDate", ColumnDataType = "DATETIME")]
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }
        [ColumnMapper(ColumnName = "BillTime", ColumnDataType = "DATETIME")]
        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }
        /// <summary> 制单人EID </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT")]
        public int EID { get; set; }
        /// <summary>
        /// Mapped as a plain INT; zero is what an unset department holds.
        /// </summary>
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "INT")]
        /// <summary>
        /// 业务部门DID
        /// </summary>
        public int DID { get; set; }
        /// <summary> 卖方方案多方案时引用的SID </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT")]
        public int SID { get; set; }
        /// <summary> 供应商CID </summary>
        [ColumnMapper(ColumnName = "CID", ColumnDataType = "INT")]
        public int CID { get; set; }
        /// <summary>
        /// NUMERIC(28,8) keeps eight digits after the decimal point and twenty before it, for
        /// example 7.12345678; the header's other decimal columns use the same scale.
        /// </summary>
        [ColumnMapper(ColumnName = "Rate", ColumnDataType = "NUMERIC(28,8)")]
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        [ColumnMapper(ColumnName = "BID", ColumnDataType = "INT")]
        /// <summary>
        /// 界面查看人员id
        /// </summary>
        public int BID { get; set; }
        [ColumnMapper(ColumnName = "DealBID", ColumnDataType = "INT")]
        /// <summary>
        /// 处理人员id
        /// </summary>
        public int DealBID { get; set; }
        [ColumnMapper(ColumnName = "KID", ColumnDataType = "INT")]
        /// <summary>
        /// 仓储ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// Stored at the same NUMERIC(28,8) scale as the header's money columns; nothing in this
        /// class links it to Profit or TotalMoney.
        /// </summary>
        [ColumnMapper(ColumnName = "ProfitRate", ColumnDataType = "NUMERIC(28,8)")]
        /// <summary>
        /// 表头净利润率
        /// </summary>
        public decimal ProfitRate { get; set; }
        [ColumnMapper(ColumnName = "Tax", ColumnDataType = "NUMERIC(28,8)")]
        /// <summary>
        /// 成本估价税率
        /// </summary>
        public decimal Tax { get; set; }
        [ColumnMapper(ColumnName = "Discount", ColumnDataType = "NUMERIC(28,8)")]
        /// <summary>
        /// 成本估价折扣
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// TotalMoney and NTotalMoney are kept as separate columns; nothing in this class derives
        /// one from the other or from Tax.
        /// </summary>
        [ColumnMapper(ColumnName = "TotalMoney", ColumnDataType = "NUMERIC(28,8)")]
        /// <summary>
        /// 含税总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        [ColumnMapper(ColumnName = "NTotalMoney", ColumnDataType = "NUMERIC(28,8)")]
        /// <summary>
        /// 不含税总金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        [ColumnMapper(ColumnName = "TotalQty", ColumnDataType = "NUMERIC(28,8)")]
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// Unlike the nullable CostTotal on the detail, fee, flow and product rows, the header
        /// total is a plain decimal and reads 0 when unset.
        /// </summary>
        [ColumnMapper(ColumnName = "CostTotal", ColumnDataType = "NUMERIC(28,8)")]
        /// <summary>
        /// 成本价计算金额
        /// </summary>
        public decimal CostTotal { get; set; }
        [ColumnMapper(ColumnName = "Profit", ColumnDataType = "NUMERIC(28,8)")]
        /// <summary>
        /// 成本毛利润额
        /// </summary>
        public decimal Profit { get; set; }
        /// <summary>
        /// Maker is stored as an INT like Reviser and Auditor.
        /// </summary>
        [ColumnMapper(ColumnName = "Maker", ColumnDataType = "INT")]
        public int Maker { get; set; }
        [ColumnMapper(ColumnName = "Reviser", ColumnDataType = "INT")]
        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }
        [ColumnMapper(ColumnName = "Auditor", ColumnDataType = "INT")]
        /// <summary>
        /// 审核人ID
        /// </summary>
        public int Auditor { get; set; }
        /// <summary>
        /// Nullable, so a bill can carry no audit time, unlike CreateDate below which always holds
        /// a value.
        /// </summary>
        [ColumnMapper(ColumnName = "AuditTime", ColumnDataType = "DateTime")]
        /// <summary>
        /// 审核日期时间
        /// </summary>
        public DateTime? AuditTime { get; set; }
        /// <summary>
        /// Nullable in the same way as the LastEstimateTime on each child row type; the header
        /// value is a column of its own.
        /// </summary>
        [ColumnMapper(ColumnName = "LastEstimateTime", ColumnDataType = "DateTime")]
        /// <summary>
        /// 最近估价日期
        /// </summary>
        public DateTime? LastEstimateTime { get; set; }
        /// <summary>
        /// Non-nullable, so it reads DateTime's default when never assigned.
        /// </summary>
        [ColumnMapper(ColumnName = "CreateDate", ColumnDataType = "DateTime")]
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// Nullable, so it can hold no value when the bill has not been updated.
        /// </summary>
        [ColumnMapper(ColumnName = "LastUpdateTime", ColumnDataType = "DateTime")]
        /// <summary>
        /// 最近更改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// Explain and Comment each allow up to 600 characters.
        /// </summary>
        [ColumnMapper(ColumnName = "Explain", ColumnDataType = "NVARCHAR(600)")]
        /// <summary>
        /// 单据说明
        /// </summary>
        public string Explain { get; set; }
        [ColumnMapper(ColumnName = "Comment", ColumnDataType = "NVARCHAR(600)")]
        /// <summary>
        /// 单据备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// BIT maps to bool, so the flag is only true or false.
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT")]
        /// <summary>
        /// 是否临时保存
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// Held as a plain int rather than an enum, so any integer can be assigned; only the listed
        /// codes carry a meaning.
        /// </summary>
        [ColumnMapper(ColumnName = "IfAudit", ColumnDataType = "INT")]
        /// <summary>
        /// 是否审批 
        /// 0--未审批  
        /// 1--一级通过 
        /// 2--二级通过
        /// 3--拒绝
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// Also a plain int, so the listed import codes are a convention and nothing in this class
        /// enforces them.
        /// </summary>
        [ColumnMapper(ColumnName = "ImportType", ColumnDataType = "INT")]
        /// <summary>
        /// 单据导入方式
        /// 0 -> 手动录入,
        /// 1 -> 销售转换,
        /// 2 -> 采购需求转换
        /// </summary>
        public int ImportType { get; set; }
        /// <summary>
        /// BIT column read as bool, defaulting to false when unset.
        /// </summary>
        [ColumnMapper(ColumnName = "WithFile", ColumnDataType = "BIT")]
        /// <summary>
        /// 是否有文件应用
        /// </summary>
        public bool WithFile { get; set; }
        /// <summary>
        /// IsPriceResponseRefer and IsSaleOrderRefer are independent booleans; nothing in this
        /// class stops both being true at once.
        /// </summary>
        [ColumnMapper(ColumnName = "IsPriceResponseRefer", ColumnDataType = "BIT")]
        /// <summary>
        /// 是否引用报价单生成
        /// </summary>
        public bool IsPriceResponseRefer { get; set; }
        /// <summary>
        /// The last mapped column; every property after it is marked IgnoreColumn.
        /// </summary>
        [ColumnMapper(ColumnName = "IsSaleOrderRefer", ColumnDataType = "BIT")]
        /// <summary>
        /// 是否引用销售订单生成
        /// </summary>
        public bool IsSaleOrderRefer { get; set; }

        /// <summary>
        /// 自制品产成品产品表
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeProfitProduct_Entity> Products { get; set; }

        /// <summary>
        /// 自制品产品关联材料及工艺明细
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeProfitBill_Entity> Details { get; set; }
        /// <summary>
        /// 自制品工序流
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeProfitProcedureFlow_Entity> ProcedureFlows { get; set; }
        /// <summary>
        /// 费用支出
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeProfitFee_Entity> Fees { get; set; }
        /// <summary>
        /// 自制品表表头ds_userdefineDetail
        /// </summary>
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自制品关联材料及工艺ds_userdefineDetail
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 完成产品ds_userdefineDetail
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineProduct { get; set; }
        /// <summary>
        /// 自制品工序流ds_userdefineDetail
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> ProcedureFlowUserDefineDetail { get; set; }
        /// <summary>
        /// 费用支出ds_userdefineDetail
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> FeeUserDefineDetail { get; set; }
    }
}
