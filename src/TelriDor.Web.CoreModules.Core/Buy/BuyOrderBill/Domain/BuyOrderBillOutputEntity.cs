/*
 * Read model of a purchase order header. It repeats most of BuyOrderBillEntity's fields and adds
 * display text beside linked IDs (AFullName, BFullName, EFullName, SFullName, MakerName,
 * DFullName, CarrierunitFullname, DealBName), plus ModifyAuditBill and the allot flags. Several
 * fields change type or spelling against the entity, so filling it takes explicit conversion
 * rather than a name-for-name copy. Its Details list holds BuyOrderBillOutputDetailEntity lines.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.BuyModules;
using System;
using System.Collections.Generic;


namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    public class BuyOrderBillOutputEntity : BuyModules_DetailsBaseModel
    {
        public bool ModifyAuditBill { get; set; }


        public bool IfMulAccount { get; set; }


        public int AID { get; set; }

        public string AFullName { get; set; }

        public int BID { get; set; }

        public string BFullName { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }

        public string BillDate { get; set; }

        public string ReachDate { get; set; }

        /// <summary>
        /// Named BillCode here but Billcode on BuyOrderBillEntity, so a case-sensitive name match
        /// will not pair them.
        /// </summary>
        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        public int Period { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public int Maker { get; set; }

        public string MakerName { get; set; }

        public int Reviser { get; set; }

        /// <summary>
        /// BillStatus is a string here but an int on BuyOrderBillEntity.
        /// </summary>
        public string BillStatus { get; set; }

        public string WayMode { get; set; }

        public string WayBillCode { get; set; }

        public string ArticlesNumber { get; set; }

        public string PackWay { get; set; }

        public int CarrierUnitID { get; set; }

        public string CarrierunitFullname { get; set; }

        /// <summary>
        /// IfAudit is an int here rather than the IfAuditStatus enum used by BuyOrderBillEntity.
        /// </summary>
        public int IfAudit { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public bool CanAlert { get; set; }

        /// <summary>
        /// DelayType is an int and DelayDate is a string here, whereas the entity uses string and
        /// DateTime.
        /// </summary>
        public int DelayType { get; set; }

        public int DelayDay { get; set; }

        public string DelayDate { get; set; }

        public int FromBillNumberID { get; set; }

        public decimal Deposit { get; set; }

        public decimal NDeposit { get; set; }

        public int CID { get; set; }

        public decimal Rate { get; set; }

        public int PrePriceNum { get; set; }

        public int DealBID { get; set; }

        public string DealBName { get; set; }

        /// <summary>
        /// Only the lower-case TotalinMoney pair exists here; the entity's TotalInMoney,
        /// discount-money and tax-money fields have no counterpart in this class.
        /// </summary>
        public decimal TotalinMoney { get; set; }

        public decimal NTotalinMoney { get; set; }

        public int CheckIndex { get; set; }

        public bool IsStop { get; set; }

        public bool IsGoodsBillRefer { get; set; }

        public bool IsMoneyBillRefer { get; set; }

        public bool IsDone { get; set; }



        public List<ATypeDetailEntity> MultAType { get; set; }


        public List<BuyOrderBillOutputDetailEntity> Details { get; set; }

        /// <summary>
        /// Starts at -999, the same as on BuyOrderBillEntity.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public bool IsAllotBillRefer { get; set; }
        public bool IsAllotDone { get; set; }
    }

}
