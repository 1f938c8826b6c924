/*
 * Carries other-receivable bill data between the web layer and the domain entities: one input row
 * type for entry and two output types for reading a bill back. Input rows map onto
 * PayReduceBillDetailEntity, and the outputs are filled from PayReduceBillOutputEntity and
 * AddebtBillDetailOutputEntity through the Galbenia auto-mapper attributes. Input fields are
 * mostly nullable so the detail validator can tell a blank cell from a zero. The output types use
 * non-nullable numbers, so a missing database value reads as 0. The header output holds its detail
 * rows, multi-account entries and user-defined data as nested lists.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Arap.PayReduceBill.Dtos
{
    /// <summary>
    /// 其他应收款录入业务实体
    /// </summary>
    [CreateMapTo(typeof(PayReduceBillDetailEntity))]
    public class PayReduceBillInputDetail
    {       
        
        /// <summary>
        /// Zero-based position of the row on the entry grid; the detail validator adds 1 to it for
        /// every row number it reports, so row 0 shows as "row 1".
        /// </summary>
        public int __RowIndex { get; set; }
             
      
        /// <summary>
        /// Nullable so a new row with no bill record yet can be told apart from one that already
        /// has an id.
        /// </summary>
        public long? BillNumberId { get; set; }
             
      
        public string Remarks { get; set; }
             
      
        public int? BID { get; set; }
             
      
        public string FullName { get; set; }
             
      
        public int? RedWord { get; set; }
             
      
        public int? TeamNo { get; set; }
             
      
        public int? ID { get; set; }
             
      
        public int? SID { get; set; }
             
      
        /// <summary>
        /// Left nullable so a blank local-currency amount is caught: the validator rejects null
        /// here but accepts 0.
        /// </summary>
        public decimal? Total { get; set; }
             
      
        /// <summary>
        /// Original-currency amount; the validator rejects both null and 0, so every saved row
        /// carries a non-zero value here.
        /// </summary>
        public decimal? NTotal { get; set; }
             
      
        public decimal? CompleteTotal { get; set; }
             
      
        /// <summary>
        /// Settled original-currency amount; a row fails validation when NTotal is less than this,
        /// e.g. NTotal 100 with 120 settled.
        /// </summary>
        public decimal? NCompleteTotal { get; set; }
             
      
        public decimal? IniCompleteTotal { get; set; }
             
      
        public decimal? IniNCompleteTotal { get; set; }
             
      
        public decimal? ChargeOffTotal { get; set; }
             
      
        public decimal? NChargeOffTotal { get; set; }


        /// <summary>
        /// Defaults to 9999, the largest value the detail validator allows; the validator also
        /// turns an explicit null back into 9999.
        /// </summary>
        public int? AlertDay { get; set; } = 9999;


        public bool IfStopMoney{ get; set; }

         
     
       
        public int? ShowOrder { get; set; }

        public bool Draft { get; set; }

        public bool IsIni { get; set; }

        /// <summary>
        /// Carried per row so each line can hold its own bill type alongside the header's.
        /// </summary>
        public BillType BillType { get; set; }

        public ModifyAuditBillDetailState BillDetailState { get; set; }

    }




    /// <summary>
    /// Read model for one bill header, built from PayReduceBillOutputEntity and extending
    /// BillBase_IndexModel. The collections below are not initialised, so they stay null unless the
    /// mapper or caller fills them.
    /// </summary>
    [CreateMapFrom(typeof(PayReduceBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PayReduceBillOutput: BillBase_IndexModel
    {

    
        public int BID { get; set; }
             
      
        public string BFullName { get; set; }
             
      
        public int EID { get; set; }
             
      
        public string EFullName { get; set; }
             
      
        public int DID { get; set; }
             
      
        public string DFullName { get; set; }

        public int DealBID { get; set; }

        public string DealBName { get; set; }

        
        public int WithFile { get; set; }
             
      
        public int SID { get; set; }
             
      
        public string SFullName { get; set; }
             
      
        public int CID { get; set; }
             
      
        public string CName { get; set; }
             
      
        /// <summary>
        /// Exchange rate between the bill currency and the local currency, kept beside the paired
        /// Total/NTotal style amounts.
        /// </summary>
        public decimal Rate { get; set; }
             
      
        public string makername { get; set; }
             
      
        public int Poster { get; set; }
             
      
        public string PosterName { get; set; }
             
      
        public DateTime CheckTime { get; set; }
             
      
        public DateTime Posttime { get; set; }
             
      
        /// <summary>
        /// Local-currency total; NTotalMoney is the same figure in the bill currency, following the
        /// N-prefix pairing used throughout these types.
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
             
      
        public string RedReason { get; set; }
             
      
        public bool Draft { get; set; }
             
      
        public int IfAudit { get; set; }
             
      
        public int RedWord { get; set; }
             
      
        public bool IfYearBill { get; set; }
             
      
        public bool IfStopMoney { get; set; }
             
      
        public int SettleStyle { get; set; }
             
      
        public int SettleState { get; set; }
             
      
        public int ATID { get; set; }

        public int ARAPACID { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// Starts at -999 rather than 0, so an output that never had this field set can be told
        /// apart from one explicitly given 0.
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 对账状态
        /// </summary>
        public bool IsCheckAccount { get; set;}
        /// <summary>
        ///（对账对象）0未勾对，1已核销，2待核销
        /// </summary>
        public int Reconciliation { get; set; }
        /// <summary>
        /// 原始单据：0,正常，1...原始单据。 
        /// </summary>
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 多账户结算分录
        /// </summary>
           
        public List< ATypeDetailEntity > MultAType { get; set; }

        /// <summary>
        /// Detail rows for this header, each an AddebtBillDetailOutput; null until mapped or
        /// assigned.
        /// </summary>
        public List<AddebtBillDetailOutput> Details { get; set; }

        /// <summary>
        /// 自定义信息
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义明细
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }


    }



    /// <summary>
    /// Read model for one detail line, built from AddebtBillDetailOutputEntity. Unlike
    /// PayReduceBillInputDetail, its amounts and ids are non-nullable, so absent values show as 0
    /// instead of null.
    /// </summary>
    [CreateMapFrom(typeof(AddebtBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class AddebtBillDetailOutput : BillBase_DetailsModel
    {

             
      
        public string Remarks { get; set; }

        public int BID { get; set; }

        public string FullName { get; set; }

             
      
        /// <summary>
        /// Present only on the output row; the input row identifies the unit by BID and FullName
        /// alone.
        /// </summary>
        public string UserCode { get; set; }
             
      
        public int RedWord { get; set; }
             
      
        public int TeamNo { get; set; }
             
      
        public int SID { get; set; }
             
      
        public decimal Total { get; set; }
             
      
        public decimal NTotal { get; set; }

        public decimal CompleteTotal { get; set; }
             
      
        public decimal NCompleteTotal { get; set; }
             
      
        public decimal IniCompleteTotal { get; set; }
             
      
        public decimal IniNCompleteTotal { get; set; }
             
      
        public decimal ChargeOffTotal { get; set; }
             
      
        public decimal NChargeOffTotal { get; set; }
             
      
        /// <summary>
        /// Stays nullable with no default here, unlike the input row's 9999, so a read-back row may
        /// report no term at all.
        /// </summary>
        public int? AlertDay { get; set; }


        public bool IfStopMoney { get; set; }

        public bool Draft { get; set; }

        public BillType BillType { get; set; }

        public ModifyAuditBillDetailState BillDetailState { get; set; }

    }
}
