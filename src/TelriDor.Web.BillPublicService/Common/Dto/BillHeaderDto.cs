/*
 * Defines the data shape of a bill header and the small holder types it nests. All of them are
 * plain auto-properties with no logic, so every value is stored exactly as assigned and nothing is
 * validated or derived. BillHeaderDto combines id/name pairs, AR/AP totals, flags and numbered
 * user-defined slots. It also references nine holder classes that describe a Ktype, Wtype or Btype
 * choice at head, focused-row and body level. Reference-type members without initializers start as
 * null.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// The class implements four interfaces and declares only auto-properties, so any property
    /// those interfaces require is one of these. Renaming or retyping a property can stop the class
    /// compiling.
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class BillHeaderDto : IBillUserDefineIndexAgreeOn,IBillUserDefineStringAgreeOn,IBillUserDefineNumberAgreeOn,IBillUserDefineBaseSelectorAgreeOn
    {

        #region IP传过来的

        /// <summary>
        /// Id and name pairs such as Maker/MakerName, EID/EFullName and DID/DFullName are
        /// independent properties. Nothing keeps a name in step with its id, so updating one leaves
        /// the other unchanged.
        /// </summary>
        public string MakerName { get; set; }
        public int Maker { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }  
        public string BFullName { get; set; }   
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }  
        public int SID { get; set; }
        public string SFullName { get; set; }  
        public string PriceType { get; set; }
        /// <summary>
        /// Dates are carried as strings here (BillDate, StockQtyEndDate and later ReachDate), so
        /// nothing checks their format. InSearchPTypeDto holds StockQtyEndDate as a DateTime, so
        /// moving the value between the two needs a conversion.
        /// </summary>
        public string BillDate { get; set; }  
        public string StockQtyEndDate { get; set; }  
        public int GridType { get; set; } = 0;
        public decimal Tax { get; set; }
        public decimal Discount { get; set; }

        public BillType BillType{ get; set; }
        public bool PriceTrack { get; set; }
        public decimal DefaultQty { get; set; }
        public long BillNumberId { get; set; }
        public int CheckIndex { get; set; }
        public int PrePriceNum { get; set; }
        public int BuyPrice { get; set; }
        public string BillCode { get; set; }  
        public int ARAPACID { get; set; }
        public string ARAPACIDName { get; set; } 
        public int KID { get; set; }      
        public string KFullName { get; set; }  
        public int KInID { get; set; }

        public string KInFullName { get; set; }   
        public int KOutID { get; set; }

        public string KOutFullName { get; set; } 

        public int CID { get; set; }

        public decimal Rate { get; set; }
        public int SysRow { get; set; }
        public int BasisType { get; set; }

        public int WID { get; set; }   

        public string WFullName { get; set; }  
        public int WInID { get; set; }   

        public string WInFullName { get; set; } 

        public int WOutID { get; set; }   

        public string WOutFullName { get; set; }   
        /// <summary>
        /// BID is nullable but initialized to 0, so new BillHeaderDto().BID.HasValue is true and
        /// null appears only if assigned. AID and AlertDay have no initializer and start null.
        /// </summary>
        public int? BID { get; set; } = 0;
        public int ShareMode { get; set; }
        public string ReachDate { get; set; }
        public string VipCardNo { get; set; }   


        public bool IsIni { get; set; }
        #endregion
        /// <summary>
        /// These nine holder properties have no initializers, so each is null on a new header and
        /// must be checked before reading Kid, WID or DealBID through it. The focusedRow and body
        /// names start lower-case, unlike the Head ones.
        /// </summary>
        public HeadKtype HeadKtype{ get; set; }
        public FocusedRowKtype focusedRowKtype { get; set; }
        public BodyKtype bodyKtype { get; set; }     
        public HeadWtype HeadWtype { get; set; }
        public FocusedRowWtype focusedRowWtype { get; set; }
        public BodyWtype bodyWtype { get; set; }    

        public HeadBtype HeadBtype { get; set; }
        public FocusedRowBtype focusedRowBtype { get; set; }
        public BodyBtype bodyBtype { get; set; }
        /// <summary>
        /// MultAType is not initialized, so a new header holds null rather than an empty list.
        /// Check it before iterating.
        /// </summary>
        public List<MultipleAccount.ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// Each AR/AP figure has an N-prefixed twin, from ARTotal/NARTotal through
        /// ApArBalance/NApArBalance. The class computes none of them from the others.
        /// </summary>
        public decimal ARTotal { get; set; }
        public decimal APTotal { get; set; }
        public decimal PreARTotal { get; set; }
        public decimal PreAPTotal { get; set; }
        public decimal ArApBalance { get; set; }
        public decimal ApArBalance { get; set; }
        /// <summary>
        /// SettleStyle and ChargeOffType default to 0, while ARType and MakeOutMode default to 1. A
        /// header whose caller never sets them therefore reads 1 for the latter two.
        /// </summary>
        public int SettleStyle { get; set; } = 0;
        public decimal NARTotal { get; set; }
        public decimal NAPTotal { get; set; }
        public decimal NPreARTotal { get; set; }
        public decimal NPreAPTotal { get; set; }
        public decimal NArApBalance { get; set; }
        public decimal NApArBalance { get; set; }
        public int ChargeOffType { get; set; } = 0;
        public int? AID { get; set; }
        public string AFullName { get; set; } 
        public int ARType { get; set; } = 1;
        public int MakeOutMode { get; set; } = 1;
        public string TypeId { get; set; }
        public string ParId { get; set; }
        public string FileIDList { get; set; }
        public int? AlertDay { get; set; }      
        public int PacketDiff { get; set; }
        public int OtherInOutType { get; set; }

        public string OtherTypeFullName { get; set; }    
        public int IfTrashInStock { get; set; }
        public int IsAutoGenerateMaterBill { get; set; }
        public int ModifyProductionMaterialQty { get; set; }
        public int DefaultPriceSelect { get; set; }
        public int IsAssetInit { get; set; }
        /// <summary>
        /// BillDisplay_Ud33 to BillDisplay_Ud50 continue the numbering after BillDIY_Ud32, and all
        /// of them are strings.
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
        /// <summary>
        /// BillDIY_Ud1 to Ud15 and Ud32 are strings, Ud16 to Ud25 are nullable decimals and Ud26 to
        /// Ud31 are nullable ints, so unset numeric slots read null, not 0. Each of Ud26 to Ud31
        /// has a BillDIYFullname_ string with the same number beside it.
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
        public string BillDIY_Ud32 { get; set; }
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }



    }
    /// <summary>
    /// HeadKtype carries only Kid and Kfullname, while FocusedRowKtype and BodyKtype add Cargoid
    /// and Cargofullname. Every member here starts at 0 or string.Empty, so these strings are not
    /// null unless set to null.
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class HeadKtype
    {
        public int Kid { get; set; } = 0;
        public string Kfullname { get; set; } = string.Empty;
    }
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class FocusedRowKtype
    {
        public int Kid { get; set; } = 0;
        public string Kfullname { get; set; } = string.Empty;
        public int Cargoid { get; set; } = 0;
        public string Cargofullname { get; set; } = string.Empty;
    }
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class BodyKtype
    {
        public int Kid { get; set; } = 0;
        public string Kfullname { get; set; } = string.Empty;
        public int Cargoid { get; set; } = 0;
        public string Cargofullname { get; set; } = string.Empty;
    }
    /// <summary>
    /// The three Wtype holders have identical members, as do the three Btype holders below. They
    /// are still separate types, so moving a value between them means copying field by field.
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class HeadWtype
    {
        public int WID { get; set; } = 0;
        public string WFullName { get; set; } = string.Empty;
    }
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class FocusedRowWtype
    {
        public int WID { get; set; } = 0;
        public string WFullName { get; set; } = string.Empty;
    }
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class BodyWtype
    {
        public int WID { get; set; } = 0;
        public string WFullName { get; set; } = string.Empty;
    }
    /// <summary>
    /// Unlike the other eight holder classes, HeadBtype has no EntityClass attribute.
    /// </summary>
    public class HeadBtype
    {
        public int DealBID { get; set; } = 0;
        public string DealBName { get; set; } = string.Empty;
    }
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class FocusedRowBtype
    {
        public int DealBID { get; set; } = 0;
        public string DealBName { get; set; } = string.Empty;
    }
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class BodyBtype
    {
        public int DealBID { get; set; } = 0;
        public string DealBName { get; set; } = string.Empty;
    }
}
