using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain
{
    public class AccountCredenceBillOutputEntityDetail
    {
        /// <summary>
        /// 行ID
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 凭证号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 会计科目Name
        /// </summary>
        public string Fullname { get; set; }
        /// <summary>
        /// 会计科目ID
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 客户科目Code
        /// </summary>
        public string CUserCode { get; set; }
        /// <summary>
        /// 客户科目Name
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 借方金额
        /// </summary>
        public decimal? J_Total { get; set; }
        /// <summary>
        /// 贷方金额
        /// </summary>
        public decimal? D_Total { get; set; }
        /// <summary>
        /// 摘要内容
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public int TeamNo { get; set; }
        /// <summary>
        /// 自身ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 借方金额台账
        /// </summary>
        public decimal? NJ_Total { get; set; }
        /// <summary>
        /// 贷方金额台账
        /// </summary>
        public decimal? ND_Total { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 当前汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 红冲标志
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 草稿标志
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }
    }

    /// <summary>
    /// 财务凭证实体
    /// </summary>
    public class AccountCredenceBillEntity
    {
        /// <summary>
        /// 财务凭证号
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 凭证日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 凭证代码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 业务员ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 相关附件
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 当前汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 制单ID
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 修改ID
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 过账ID
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime Posttime { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 总金额台账
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 期间
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 评论
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 审核标志
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        /// <summary>
        /// 红冲标志
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 核销标志
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 审核顺序
        /// </summary>
        public int CheckIndex { get; set; }
        /// <summary>
        /// 明细表
        /// </summary>
        public List<AccountCredenceBillEntityDetail> Details { get; set; }
        /// <summary>
        /// 自定义表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义表身
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 导入方式  0=清除原有表身数据  1=保留原有表身新增数据
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 0 for a voucher entered by hand (the validator limits only those)
        /// </summary>
        public int BillIsAuto { get; set; }

        /// <summary>
        /// The bill the voucher was made from (the purchase bill that makes its fee voucher)
        /// </summary>
        public int FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
    }

    /// <summary>
    /// 明细实体
    /// </summary>
    public class AccountCredenceBillEntityDetail
    {
        /// <summary>
        /// 行ID
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 财务凭证号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 会计科目ID
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 客户科目Code
        /// </summary>
        public string CUserCode { get; set; }
        /// <summary>
        /// 客户科目Name
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 借方金额
        /// </summary>
        public decimal J_Total { get; set; }
        /// <summary>
        /// 贷方金额
        /// </summary>
        public decimal D_Total { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public int TeamNo { get; set; }
        /// <summary>
        /// 自身ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 借方金额台账
        /// </summary>
        public decimal NJ_Total { get; set; }
        /// <summary>
        /// 贷方金额台账
        /// </summary>
        public decimal ND_Total { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 当前汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 红冲标志
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 草稿标志
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }

    }
}
