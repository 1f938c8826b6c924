/*
 * Describes the shape of a member top-up bill as it is read back for output. Compared with the
 * input entity, BillDate is a DateTime, BillType and IfAudit are plain ints, the n-prefixed totals
 * are non-nullable, and VipId is a string. MultAType and IfMulAccount can be set only from inside
 * the declaring assembly.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Domain
{
    public class VipAddMoneyBillOutputEntity
    {
        public int ID { get; set; }

        public long BillNumberId { get; set; }

        public int BillType { get; set; }

        /// <summary>
        /// Unlike the input entity's string BillDate, this is a DateTime, so an unset value is
        /// DateTime.MinValue.
        /// </summary>
        public DateTime BillDate { get; set; }

        public string BillCode { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public int AID { get; set; }

        public string AFullName { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int BID { get; set; }

        public string BFullName { get; set; }

        public int Maker { get; set; }

        public string MakerName { get; set; }

        /// <summary>
        /// The member id is a string here, while the input entity uses an int vipid.
        /// </summary>
        public string VipId { get; set; }

        public string VipCardCode { get; set; }

        public string Name { get; set; }

        public string State { get; set; }

        public int? AlertDay { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// These n-prefixed totals are non-nullable, so a null from the input entity has no direct
        /// representation and must be mapped to a number.
        /// </summary>
        public decimal NTotalMoney { get; set; }

        public decimal NTotalInMoney { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }

        public decimal vipczmoney { get; set; }

        public decimal vipczhmoney { get; set; }

        public int cid { get; set; }

        public string fullname { get; set; }

        public decimal rate { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// The internal setter lets only code in this assembly fill the account lines. The list
        /// stays null unless it is assigned.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; internal set; }

        /// <summary>
        /// This flag is an int here, while the input entity uses a bool IfMulAccount.
        /// </summary>
        public int IfMulAccount { get; internal set; }

        public string EndDate { get; set; }

        /// <summary>
        /// 核销后本次金额
        /// </summary>
        public decimal? NChargeoffTotal { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }
    }
}
