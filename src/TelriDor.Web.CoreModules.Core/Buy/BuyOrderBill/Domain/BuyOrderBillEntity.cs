/*
 * Holds one purchase order as a flat, writable record: header fields, the Details line list, the
 * MultAType list and the user-defined index and detail data, with no logic of its own. Every
 * property is a plain auto-property, so nothing here checks that the totals agree with Details or
 * that the list properties are non-null. Callers fill and read it as a whole. ImportType is the
 * only property with a non-default starting value.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    public class BuyOrderBillEntity
    {

        public long BillNumberId { get; set; }

        public bool IfMulAccount { get; set; }


        public int AID { get; set; }

        public int BID { get; set; }

        public int EID { get; set; }

        public int KID { get; set; }

        public int SID { get; set; }

        public string BillDate { get; set; }

        public string ReachDate { get; set; }

        public string Billcode { get; set; }

        /// <summary>
        /// BillType and FromBillType use the BillType enum here, while
        /// BuyOrderBillOutputDetailEntity carries BillType as a plain int, so the two need a cast
        /// to compare.
        /// </summary>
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

        public int Reviser { get; set; }

        public decimal Discount { get; set; }

        public decimal Tax { get; set; }

        public int BillStatus { get; set; }

        public string WayMode { get; set; }

        public string WayBillCode { get; set; }

        public string ArticlesNumber { get; set; }

        public string PackWay { get; set; }

        public int CarrierUnitID { get; set; }

        /// <summary>
        /// IfAudit is typed as IfAuditStatus here, but BuyOrderBillOutputEntity carries the same
        /// name as an int, so copying between them needs a conversion.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        public int DID { get; set; }

        public bool CanAlert { get; set; }

        public string DelayType { get; set; }

        public int DelayDay { get; set; }

        /// <summary>
        /// DelayDate is a DateTime, while BillDate and ReachDate are strings that hold whatever
        /// text the caller supplies, with no parsing at this level.
        /// </summary>
        public DateTime DelayDate { get; set; }

        public int FromBillNumberID { get; set; }

        public BillType FromBillType { get; set; }

        public decimal Deposit { get; set; }

        public decimal NDeposit { get; set; }

        public int CID { get; set; }

        public decimal Rate { get; set; }

        public int PrePriceNum { get; set; }

        public int DealBID { get; set; }

        /// <summary>
        /// TotalinMoney and TotalInMoney further down differ only in letter case; C# keeps them as
        /// two separate properties, so setting one leaves the other unchanged.
        /// </summary>
        public decimal TotalinMoney { get; set; }

        public decimal NTotalinMoney { get; set; }

        /// <summary>
        /// Details has no initializer and is null on a new instance, as are MultAType and
        /// UserDefineDetail, so code that iterates them must create or check them first.
        /// </summary>
        public List<BuyOrderBillDetailEntity> Details { get; set; }

        public int CheckIndex { get; set; }

        public bool IsStop { get; set; }

        public bool IsGoodsBillRefer { get; set; }

        public bool IsMoneyBillRefer { get; set; }

        public bool IsDone { get; set; }



        public List<ATypeDetailEntity> MultAType { get; set; }


        /// <summary>
        /// 自定义表保存参数
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }


        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        public string FileIDList { get; set; }
        public int IsImport { get; set; }
        /// <summary>
        /// Starts at -999 rather than int's default of 0, so a new instance reports 0 here only if
        /// it is set explicitly.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public decimal DiscountMoney { get; set; }

        public decimal NDiscountMoney { get; set; }



        public decimal ServiceDiscountMoney { get; set; }

        public decimal NServiceDiscountMoney { get; set; }



        public decimal TaxMoney { get; set; }

        public decimal NTaxMoney { get; set; }


        /// <summary>
        /// Separate from TotalinMoney above despite the near-identical name, so each must be set on
        /// its own.
        /// </summary>
        public decimal TotalInMoney { get; set; }

        public decimal NTotalInMoney { get; set; }
    }

}
