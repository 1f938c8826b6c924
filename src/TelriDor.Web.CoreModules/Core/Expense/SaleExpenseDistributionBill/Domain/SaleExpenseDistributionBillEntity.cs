using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain
{
    /// <summary>
    /// Input model for saving or posting; BillNumberId is -1 for a new bill.
    /// </summary>
    public class SaleExpenseDistributionBillEntity
    {
        /// <summary>
        /// 单据号内容 
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据编码 
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 员工内码 
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门内码 
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 制单员名称
        /// </summary>
        public string makername { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 审核人名称
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 过账人名称
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 录单时间 (Smalldatatime)
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 最后修改时间 (Smalldatatime)
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 审核时间 (Smalldatatime)
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账时间 (Smalldatatime)
        /// </summary>
        public DateTime Posttime { get; set; }
        /// <summary>
        /// 总金额  
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 账套会计期
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注说明  
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 原因说明  
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿标识 
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 审核标识 
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 正负标识  
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 0 按实际发生金额 
        ///  1 按发票金额 
        /// </summary>
        public int ShareMode { get; set; }
        /// <summary>
        /// 核销标识    
        /// 0 未核销 
        /// 1 部分核销 
        /// 2 已核销 
        /// 3 核销不符
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 审核后修改标识：
        /// 0-否：不能保存 
        /// 1-是：已审核单据可以修改并保存
        /// </summary>
        public bool IsRevisedAfterChecked { get; set; }
        /// <summary>
        /// 是否附加成本
        /// </summary>
        public bool IsAppended { get; set; }
        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }
        /// <summary>
        /// Expense lines, the upper table; must not be null when saving.
        /// </summary>
        public List<SaleExpenseDistributionBillFeeDetailEntity> detailsin { get; set; }
        /// <summary>
        /// Source sales lines, the lower table, with each line's share of the fee; must not be null
        /// when saving.
        /// </summary>
        public List<SaleExpenseDistributionBillSaleDetailEntity> detailsout { get; set; }
        /// <summary>
        /// Custom header and detail columns, saved through BaseDomainService after both detail
        /// tables.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
    /// <summary>
    /// Upper table line. On save, BillNumberId and ID become FromBillNumberID and FromBillID; the
    /// From fields, ShowOrder and Total here are not sent.
    /// </summary>
    public class SaleExpenseDistributionBillFeeDetailEntity
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 源单单据号  
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 源单id
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 支出单id
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 正负      
        /// 1-蓝字 
        /// -1-红字 
        /// 单据录入时必须输入：业务配置 按金额摊时配置是 该字段自动同指标单据一致
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 费用金额
        /// </summary>
        public decimal? Total { get; set; }
    }
    /// <summary>
    /// Lower table line. On save, BillNumberID, ID, FromBillType, ShareFee, Remarks, RedWord and
    /// IsIni are sent; Draft is always stored as true and ShowOrder comes from __RowIndex.
    /// </summary>
    public class SaleExpenseDistributionBillSaleDetailEntity
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据号码 
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 源单单据号  
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 源单id
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 源单类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 支出单id
        /// </summary>
        public int ID { get; set; }


        /// <summary>
        /// 分摊费用
        /// </summary>
        public decimal ShareFee { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }


        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }


        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 正负      
        /// </summary>
        public int RedWord { get; set; }


        /// <summary>
        /// 草稿标识      
        /// </summary>
        public bool IsIni { get; set; }
    }

    /// <summary>
    /// Loaded view of the bill: the header from Web_Query_ExpenseDistributionBillIndex plus both
    /// detail lists and the custom columns.
    /// </summary>
    public class SaleExpenseDistributionBillOutputEntity
    {

        /// <summary>
        /// 单据号内容
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 员工内码
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门内码
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 制单员名称
        /// </summary>
        public string makername { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 审核人名称
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 过账人名称
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 录单时间(Smalldatatime)    
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 最后修改时间(Smalldatatime) 
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 审核时间 (Smalldatatime)     
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账时间(Smalldatatime) 
        /// </summary>
        public DateTime Posttime { get; set; }
        /// <summary>
        /// 总金额     
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 账套会计期
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 摘要 
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注说明     
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 原因说明     
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿标识    
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 审核标识    
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 正负标识     
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 0 按实际发生金额 
        /// 1 按发票金额 
        /// </summary>
        public int ShareMode { get; set; }
        /// <summary>
        /// 核销标识     
        /// 0 未核销 
        /// 1 部分核销 
        /// 2 已核销 
        /// 3 核销不符
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期 
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 审核后修改标识：
        /// 0-否：不能保存 
        /// 1-是：已审核单据可以修改并保存 
        /// </summary>
        public bool IsRevisedAfterChecked { get; set; }
        /// <summary>
        /// 是否附加成本
        /// </summary>
        public bool IsAppended { get; set; }
        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }
        /// <summary>
        /// Filled from Web_Query_ShareFeeBillDetail; the list may be empty but is not null after
        /// LoadBill.
        /// </summary>
        public List<SaleExpenseDistributionBillFeeDetailOutputEntity> detailsin { get; set; }
        /// <summary>
        /// Filled from Web_Query_ShareSourceBillDetail; the list may be empty but is not null after
        /// LoadBill.
        /// </summary>
        public List<SaleExpenseDistributionBillBuyOrDerDetailOutputEntity> detailsout { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
    /// <summary>
    /// Loaded expense line, with the source bill's date, code, customer, staff, department and
    /// extra-fee details added for display.
    /// </summary>
    public class SaleExpenseDistributionBillFeeDetailOutputEntity
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 源单单据号       
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 源单id
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 支出单id
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 正负      
        /// 1-蓝字 
        /// -1-红字 
        /// 单据录入时必须输入：业务配置 按金额摊时配置是 该字段自动同指标单据一致
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据编码 
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 客户内码 
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 员工内码 
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门内码 
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        ///  附加费用：业务单据保存和保存并新增时
        ///  从当前业务单据取附加费用类别为“附加”的金额
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 附加费用名称
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 费用金额
        /// </summary>
        public decimal Total { get; set; }

    }
}
