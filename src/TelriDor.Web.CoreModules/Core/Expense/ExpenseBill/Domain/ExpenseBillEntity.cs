/*
 * Holds an expense bill in its saved form: header fields for dates, code, parties, account,
 * currency rate and money totals, plus workflow flags, detail rows, and user-defined index and
 * detail data. IsAllModify and IsCoreDataModify are marked IgnoreColumn, so the SqlSugar mapper
 * does not treat them as columns. Details, UserDefineDetail and MultAType are not initialised, so
 * each stays null until a caller fills it. FromBillType and FromBillNumberID point to the bill
 * this one came from.
 */
using Galbenia;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using SqlSugar;
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain
{
    public class ExpenseBillEntity : IEntity, IModel
    {
        #region 英文属性

        /// <summary>
        /// 单据唯一ID标识单号
        /// </summary>
        public long BillNumberID { get; set; }

        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        public int BID { get; set; }

        public string BFullName { get; set; }

        public bool IfMulAccount { get; set; }

        /// <summary>
        /// Defaults to 9999 when the caller sets nothing. The output type uses a nullable int
        /// instead, so an unset value reads as null there.
        /// </summary>
        public int AlertDay { get; set; } = 9999;

        public List<ATypeDetailEntity> MultAType { get; set; }

        public int AID { get; set; }

        public string AFullName { get; set; }

        public int DealBID { get; set; }

        public string DealBName { get; set; }

        public int EID { get; set; }

        public string FileIDList { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }

        public int CID { get; set; }

        public string CName { get; set; }

        public decimal Rate { get; set; }

        public int Maker { get; set; }

        public string makername { get; set; }

        public int Reviser { get; set; }

        public int Poster { get; set; }

        public string ReviserName { get; set; }

        public string PosterName { get; set; }

        /// <summary>
        /// These DateTime fields are non-nullable, so any that are left unset hold
        /// DateTime.MinValue. BillDate, by contrast, is kept as a string.
        /// </summary>
        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        /// <summary>
        /// Each amount has an N-prefixed twin that is stored separately, and nothing in this type
        /// keeps the two in step.
        /// </summary>
        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        public decimal TotalInMoney { get; set; }

        public decimal NTotalInMoney { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }

        public decimal CompleteTotal { get; set; }

        public decimal NCompleteTotal { get; set; }

        public int ChargeOffBID { get; set; }

        public int ChargeOffType { get; set; }

        public decimal NChargeOffTotal { get; set; }

        public decimal ChargeOffTotal { get; set; }

        public int Period { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        public int IfStopMoney { get; set; }

        /// <summary>
        /// Typed as the IfAuditStatus enum here, while the output entity exposes the same value as
        /// a plain int.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        public int RedWord { get; set; }

        public int IfYearBill { get; set; }

        public bool IsIni { get; set; }

        public int SettleStyle { get; set; }

        public int SettleState { get; set; }

        public bool IsImport { get; set; }

        public int Atid { get; set; }

        public int ARAPACID { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public int IsCheckAccount { get; set; }

        public int Reconciliation { get; set; }

        public int ModifyAuditBill { get; set; }



        /// <summary>
        /// 是否全部修改
        /// </summary>
        [IgnoreColumn]
        public bool IsAllModify { get; set; } = false;

        /// <summary>
        /// 核心数据修改，这里是需要重传的。
        /// </summary>
        [IgnoreColumn]
        public bool IsCoreDataModify { get; set; } = false;

        /// <summary>
        /// 单据定义数据明细
        /// </summary>
        public List<ExpenseBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 自定义
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        //自定义子单据
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 来源类型
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// 来源ID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// Defaults to 0, and each detail row also carries its own ShareFee. ImportType below
        /// defaults to -999, the same default the output entity uses.
        /// </summary>
        public decimal ShareFee { get;set;} = 0;

        //付款物流单主要是excel导入新增用到
        public int ImportType { get; set; } = -999;

        #endregion
    }
}
