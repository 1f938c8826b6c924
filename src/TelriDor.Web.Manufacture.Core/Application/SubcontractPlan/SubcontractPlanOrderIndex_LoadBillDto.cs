/*
 * Holds one bill header together with its detail rows as a single serializable object: identity
 * and dates, numeric references paired with display names, quantities, audit and status flags, and
 * a block of user-defined slots. It has no behaviour, since every member is an auto-property. The
 * only logic is the initial values a fresh instance gets before a caller or serializer assigns its
 * own. The detail rows hang under the header as a list of SubcontractPlanBill_LoadBillDto objects.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPlan
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractPlanOrderIndex_LoadBillDto : INewBillResponse, IBillUserDefineIndexAgreeOn
    {


        public string BillCode { get; set; }
        /// <summary>
        /// BillDate is a string while BillTime is a DateTime, and nothing here converts one into
        /// the other, so the two can disagree unless whoever fills the object sets both.
        /// </summary>
        public string BillDate { get; set; }

        public int WithFile { get; set; }
        /// <summary>
        /// The initializer reads the local clock once per instance at construction. A later
        /// assignment, such as one made during deserialization, replaces it, so an instance never
        /// given a value keeps the moment it was created.
        /// </summary>
        public System.DateTime CreateDate { get; set; } = System.DateTime.Now;
       
        /// <summary>
        /// A new instance counts as a draft until something sets this to false.
        /// </summary>
        public bool Draft { get; set; } = true;
       
        /// <summary>
        /// This is a separate DateTime.Now call from CreateDate, so on a fresh instance the two
        /// values can differ by a few ticks.
        /// </summary>
        public System.DateTime BillTime { get; set; } = System.DateTime.Now;
       
        public string MUnitCode { get; set; }
     
        /// <summary>
        /// There is no initializer, so this stays null until assigned, and code that iterates the
        /// rows must handle null.
        /// </summary>
        public List<SubcontractPlanBill_LoadBillDto> Details { get; set; }
       
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int PID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int UPPID { get; set; }
        public string UPPFullName { get; set; }
        public string UPPUserCode { get; set; }
        public int UID { get; set; }
        public string UnitName { get; set; }
        public string ItemName { get; set; }
        public decimal Qty { get; set; }
        public decimal MQty { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
       
        public string Explain { get; set; }
      
        public string Comment { get; set; }
        public int ImportType { get; set; }
        public int Maker { get; set; }

        public string MakerName { get; set; }
        public int Reviser { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        /// <summary>
        /// TotalQty is set independently, and nothing in this class sums Qty or the rows in Details
        /// into it.
        /// </summary>
        public decimal TotalQty { get; set; }

        public bool IfAudit { get; set; }

        public bool IsStop { get; set; }

        public bool IsDone { get; set; }
        /// <summary>
        /// Null here means no value was recorded, which keeps it distinct from DateTime.MinValue;
        /// the same holds for AuditTime.
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
       
        public DateTime? AuditTime { get; set; }
        public int Auditor { get; set; }

        public string AuditorName { get; set; }
      
        /// <summary>
        /// This starts at 1 rather than the int default of 0, so a missing value in incoming data
        /// leaves 1, not 0.
        /// </summary>
        public int SelfMadeType { get; set; } = 1;

        public int GridType { get; set; }
        public BillType BillType { get; set; }
        public long BillNumberID { get; set; }
        public string ReviserName { get; set; }
        
        public bool IsBillRefer { get; set; }

        public bool IsMRPRefer { get; set; }

        /// <summary>
        /// Slots Ud1 to Ud15 hold text, Ud16 to Ud25 nullable decimals and Ud26 to Ud31 nullable
        /// ints. A null in the numeric ones means the slot is unset, which is not the same as zero.
        /// </summary>
        public string BillDIY_Ud1 { get; set; }

        public string BillDIY_Ud2 { get; set; }

        public string BillDIY_Ud3 { get; set; }

        public string BillDIY_Ud4 { get; set; }

        public string BillDIY_Ud5 { get; set; }

        public string BillDIY_Ud6 { get; set; }

        public string BillDIY_Ud7 { get; set; }

        public string BillDIY_Ud8 { get; set; }

        public string BillDIY_Ud9 { get; set; }

        public string BillDIY_Ud10 { get; set; }

        public string BillDIY_Ud11 { get; set; }

        public string BillDIY_Ud12 { get; set; }

        public string BillDIY_Ud13 { get; set; }

        public string BillDIY_Ud14 { get; set; }

        public string BillDIY_Ud15 { get; set; }

        public decimal? BillDIY_Ud16 { get; set; }

        public decimal? BillDIY_Ud17 { get; set; }

        public decimal? BillDIY_Ud18 { get; set; }

        public decimal? BillDIY_Ud19 { get; set; }

        public decimal? BillDIY_Ud20 { get; set; }

        public decimal? BillDIY_Ud21 { get; set; }

        public decimal? BillDIY_Ud22 { get; set; }

        public decimal? BillDIY_Ud23 { get; set; }

        public decimal? BillDIY_Ud24 { get; set; }

        public decimal? BillDIY_Ud25 { get; set; }

        public int? BillDIY_Ud26 { get; set; }

        public int? BillDIY_Ud27 { get; set; }

        public int? BillDIY_Ud28 { get; set; }

        public int? BillDIY_Ud29 { get; set; }

        public int? BillDIY_Ud30 { get; set; }

        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// Each BillDIYFullname field shares its number suffix, 26 to 31, with one of the nullable
        /// int slots above, carrying a string beside that number.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        public string BillDIYFullname_Ud27 { get; set; }

        public string BillDIYFullname_Ud28 { get; set; }

        public string BillDIYFullname_Ud29 { get; set; }

        public string BillDIYFullname_Ud30 { get; set; }

        public string BillDIYFullname_Ud31 { get; set; }

        /// <summary>
        /// Ud32 returns to a plain string after the int block.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// Slots Ud33 to Ud50 are strings under the BillDisplay prefix instead of BillDIY,
        /// continuing the same numbering.
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }

        public string BillDisplay_Ud34 { get; set; }

        public string BillDisplay_Ud35 { get; set; }

        public string BillDisplay_Ud36 { get; set; }

        public string BillDisplay_Ud37 { get; set; }

        public string BillDisplay_Ud38 { get; set; }

        public string BillDisplay_Ud39 { get; set; }

        public string BillDisplay_Ud40 { get; set; }

        public string BillDisplay_Ud41 { get; set; }

        public string BillDisplay_Ud42 { get; set; }

        public string BillDisplay_Ud43 { get; set; }

        public string BillDisplay_Ud44 { get; set; }

        public string BillDisplay_Ud45 { get; set; }

        public string BillDisplay_Ud46 { get; set; }

        public string BillDisplay_Ud47 { get; set; }

        public string BillDisplay_Ud48 { get; set; }

        public string BillDisplay_Ud49 { get; set; }

        public string BillDisplay_Ud50 { get; set; }
    }
}
