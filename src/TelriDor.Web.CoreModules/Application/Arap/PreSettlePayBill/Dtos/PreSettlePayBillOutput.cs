/*
 * Shapes a saved pre-settle pay bill for return to the client, as a header class and a detail row
 * class. Each is filled by mapping from its output entity through CreateMapFrom, and both carry
 * EntityClass with LowerCaseKey set to true. The header extends BillBase_IndexModel and the rows
 * extend BillBase_DetailsModel, so shared bill fields come from those bases. Unlike the input
 * classes, most ids and amounts here are non-nullable. An absent value therefore comes back as 0,
 * false or DateTime.MinValue rather than null.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos
{
    /// <summary>
    /// The header is filled from PreSettlePayBillOutputEntity. Details and the user-defined members
    /// are separate properties, so they must be present on that entity for the mapping to fill
    /// them.
    /// </summary>
    [CreateMapFrom(typeof(PreSettlePayBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PreSettlePayBillOutput : BillBase_IndexModel
    {
        public int WithFile { get; set; }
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
        public int Poster { get; set; }
        public string PosterName { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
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
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public bool IfStopMoney { get; set; }
        /// <summary>
        /// The default of -999 matches ImportType on the input class when nothing is mapped in.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        /// <summary>
        /// The row list stays null unless the mapping or the caller assigns it.
        /// </summary>
        public List<PreSettlePayBillDetailOutput> Details { get; set; }
        #region 单据自定义输出

        /// <summary>
        /// These user-defined members hold entity types directly, whereas the input class carries
        /// DTO types for the same data.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        #endregion       
        /// <summary>
        /// These two totals have no counterpart on the input class, so they are set only through
        /// mapping or by the caller.
        /// </summary>
        public decimal NAPTotal { get; set; }


        /// <summary>
        /// 预付款转增应付款   预付款单转暂估应付款金额
        /// </summary>
        public decimal NPreAPTotal { get; set; }
    }



    /// <summary>
    /// Rows are filled from PreSettlePayBillDetailOutputEntity. OrderBillCode appears here but not
    /// on the input row.
    /// </summary>
    [CreateMapFrom(typeof(PreSettlePayBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PreSettlePayBillDetailOutput : BillBase_DetailsModel
    {
        public string Remarks { get; set; }
        public int AID { get; set; }
        public string AFullName { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public decimal Total { get; set; }
        public int TeamNo { get; set; }
        public int SID { get; set; }
        public int VipID { get; set; }
        public int OrderBillType { get; set; }
        public string OrderBillCode { get; set; }
        /// <summary>
        /// The -1 defaults mirror the input row, so an unmapped order link reads the same on both
        /// sides.
        /// </summary>
        public int OrderBillId { get; set; } = -1;
        public long OrderBillNumberID { get; set; } = -1;
        public decimal NTotal { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
    }
}
