/*
 * Header of a money-change bill, carrying totals, parties, account, currency rate, flags and its
 * detail, multi-account and custom-column lists. The domain service passes many of these fields to
 * the index stored procedures and uses BillNumberID to link every later write.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain
{
    /// <summary>
    /// 移动资金业务表的领域实体
    /// </summary>
    public class MoneyChangeBillEntity
    {

        /// <summary>
        /// A value of −1 marks a new bill; after saving, it holds the ID returned by the insert
        /// procedure.
        /// </summary>
        public long BillNumberID { get; set; }

        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        /// <summary>
        /// The service computes this flag from MultAType.Count instead of reading this property.
        /// </summary>
        public bool IfMulAccount { get; set; }

        public decimal TotalInMoney { get; set; }

        public decimal NTotalInMoney { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }

        public int? AID { get; set; }

        public string AFullName { get; set; }

        public int CID { get; set; }

        public string CName { get; set; }

        public decimal Rate { get; set; }

        public int Maker { get; set; }

        public string makername { get; set; }

        public int Reviser { get; set; }

        public int Poster { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        public int Period { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public string RedReason { get; set; }

        /// <summary>
        /// The index procedures receive a Draft value computed by the service, not this one.
        /// </summary>
        public bool Draft { get; set; }

        public int IfAudit { get; set; }

        public int RedWord { get; set; }

        /// <summary>
        /// Sent as-is to both index procedures unless the caller sets another value.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public int ATID { get; set; }

        public int ARAPACID { get; set; }

        public int WriteOff { get; set; }

        /// <summary>
        /// Must be non-null when saving, since its count is read; more than one entry marks the
        /// bill as multi-account.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        public DateTime WriteOffDate { get; set; }

        // 判断是否修改了审核前单据(0-否,1-是)
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 与移动资金单据明细表关联
        /// </summary>
        public List<MoneyChangeBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 与单据自定义索引信息
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 与单据自定义明细信息
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
}
