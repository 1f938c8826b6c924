/*
 * Plain data for the bill's header, its detail rows and its user-defined field values, with no
 * behaviour of its own. The header fields travel with a list of PreSettleBillDetailEntity rows.
 * The shape closely parallels PreSettleBillOutputEntity, which differs in some types, names and
 * fields.
 */
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain
{
public class PreSettleBillEntity
    {
        //单据基础信息
        public long BillNumberId { get; set; }

        /// <summary>
        /// The bill date is held as a string, while CreateDate, LastUpdateTime and BillTime are
        /// DateTime. Any date comparison on it needs parsing first, and nothing here checks its
        /// format.
        /// </summary>
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        public int BID { get; set; }

        public string BFullName { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int DealBID { get; set; }

        public string DealBName { get; set; }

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

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }


        public DateTime Posttime { get; set; }

        /// <summary>
        /// Amounts come in plain and N-prefixed pairs, such as TotalMoney with NTotalMoney and
        /// PreferenceMoney with NPreferenceMoney. This type stores each value independently and
        /// derives neither one from the other.
        /// </summary>
        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }

        public int ChargeOffBID { get; set; }

        public int ChargeOffType { get; set; }

        public decimal ChargeOffTotal { get; set; }

        public decimal NChargeOffTotal { get; set; }

        public decimal CompleteTotal { get; set; }

        public decimal NCompleteTotal { get; set; }

        public int Period { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// Typed as the IfAuditStatus enum here, whereas the output header holds IfAudit as a plain
        /// int.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        public int RedWord { get; set; }

        public bool IfYearBill { get; set; }

        public bool IsIni { get; set; }

        public bool IfStopMoney { get; set; }

        public int SettleStyle { get; set; }

        public int SettleState { get; set; }

        public int ImportType { get; set; }

        public int ATID { get; set; }

        public int ARAPACID { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public bool IsCheckAccount { get; set; }

        public int Reconciliation { get; set; }

        public DateTime BillTime { get; set; }

        /// <summary>
        /// This list has no initializer, and neither do UserDefineIndex and UserDefineDetail, so
        /// all three stay null until assigned. Code that enumerates them on a freshly built entity
        /// must assign them first.
        /// </summary>
        public List<PreSettleBillDetailEntity> Details { get; set; }
        
        /// <summary>
        /// 基础资料自定义参数传参
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 交易资料自定义参数传参
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 附件ID串
        /// </summary>
        public string FileIDList { get; set; }
    }
}
