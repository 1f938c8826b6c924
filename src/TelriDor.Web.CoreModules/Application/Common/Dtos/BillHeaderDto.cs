/*
 * Carries the header of one bill as a flat set of settable properties that callers fill and read.
 * No member computes or checks another, so each id and its matching name field, and each AR/AP
 * figure, must be kept consistent by whoever sets them. Three nested records hold location ids and
 * names for the header, the focused row and the body. Later members are grouped into a region
 * named for the IBill interface and a region of outbound-bill options, with defaults set by
 * initializers.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// Header carrier for a business document; EntityClass with LowerCaseKey keys its members in
    /// lower case when exchanged through Galbenia.Web, so renaming a property changes the key pages
    /// read.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BillHeaderDto : IBillUserDefineIndexAgreeOn
    {
        /// <summary>
        /// Name and id are set separately, and nothing here derives one from the other; the same
        /// holds for every id/name pair below.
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
        /// Dates travel as plain strings with no parsing here, so BillDate, StockQtyEndDate and
        /// ReachDate carry whatever format the sender writes.
        /// </summary>
        public string BillDate { get; set; }

        public string StockQtyEndDate { get; set; }

        public int GridType { get; set; }

        public decimal Tax { get; set; }

        public decimal Discount { get; set; }

        public BillType BillType { get; set; }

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

        public int SysRow { get; set;}

        public int BasisType { get;set;}

        public int ShareMode { get; set; }

        public string ReachDate { get; set; }

        public string VipCardNo { get; set; }

        public bool IsIni { get; set; }

        
        /// <summary>
        /// These reference-typed members have no initializer, so HeadKtype, focusedRowKtype,
        /// bodyKtype and MultAType stay null until assigned and must be null-checked before use.
        /// </summary>
        public HeadKtype HeadKtype { get; set; }

        
        public FocusedRowKtype focusedRowKtype { get; set; }


        
        public BodyKtype bodyKtype { get; set; }

        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// The totals and balances are independent decimals; nothing here keeps ArApBalance or
        /// ApArBalance in step with ARTotal, APTotal or the Pre totals.
        /// </summary>
        public decimal ARTotal { get; set; }

        public decimal APTotal { get; set; }

        public decimal PreARTotal { get; set; }

        public decimal PreAPTotal { get; set; }

        public decimal ArApBalance { get; set; }

        public decimal ApArBalance { get; set; }


        public int SettleStyle { get; set; }

        /// <summary>
        /// The N-prefixed set mirrors the six figures above one for one, and neither set is derived
        /// from the other.
        /// </summary>
        public decimal NARTotal { get; set; }

        public decimal NAPTotal { get; set; }

        public decimal NPreARTotal { get; set; }

        public decimal NPreAPTotal { get; set; }

        public decimal NArApBalance { get; set; }

        public decimal NApArBalance { get; set; }



        #region IBill接口

        /// <summary>
        /// Nullable but initialized to 0, so a new header reports 0 rather than null unless a
        /// caller sets null explicitly.
        /// </summary>
        public int? BID { get; set; } = 0;
        public int ChargeOffType { get; set; } = 0;//0 为审核，1为免审
        /// <summary>
        /// 账期类型 0==有账期 1==到款日 2== 微信下单日
        /// </summary>
        public int ARType { get; set; } = 1;

        /// <summary>
        /// AID and AlertDay have no initializer and start null, unlike BID, so an unset value stays
        /// distinct from 0.
        /// </summary>
        public int? AID { get; set; }

        public string AFullName { get; set; }
        public string TypeId { get; set; }
        public string ParId { get; set; }

        public string FileIDList { get; set; }
        public int? AlertDay { get; set; }

        public int PacketDiff {
            get;
            set;
             }

        public int OtherInOutType { get; set; }
        public string OtherTypeFullName { get; set; }
        //当用户设置了【其他入库单：前一次销售价格】时   
        //0表示取自默认值，1表示取自上次采购价，2表示取自本次采购价，也就是输入价
        public int DefaultPriceSelect { get; set; }
        public int IsAssetInit { get; set; }

        /// <summary>
        /// Eighteen string slots, Ud33 through Ud50, with no defaults, so each starts null.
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
        /// Slots Ud1 to Ud15 are strings and start null.
        /// </summary>
        public string BillDIY_Ud1{ get; set; }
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
        /// <summary>
        /// Ud16 to Ud25 are nullable decimals, so a blank slot stays null and can be told apart
        /// from an entered zero.
        /// </summary>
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

        /// <summary>
        /// Ud26 to Ud31 are nullable ints whose suffixes match the BillDIYFullname fields below;
        /// nothing links an id to its name, so both must be set together.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }

        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// Ud32 is a string again and has no Fullname counterpart.
        /// </summary>
        public string BillDIY_Ud32  { get; set; }
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        #endregion

        #region 出库单参数
        /// <summary>
        /// New headers start with MakeOutMode 1 and ModifyProductionMaterialQty true, while the
        /// other two flags start false.
        /// </summary>
        public int MakeOutMode { get; set; } = 1;
        public bool ModifyProductionMaterialQty { get; set; } = true;
        public bool IsAutoGenerateMaterBill { get; set; } = false;
        public bool IfTrashInStock { get; set; } = false;
        #endregion

    }

    /// <summary>
    /// Each nested record is also marked LowerCaseKey, so its members are keyed in lower case too;
    /// Kid starts at 0 and Kfullname at an empty string, so a fresh instance never holds a null
    /// name.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class HeadKtype
    {
        public int Kid { get; set; } = 0;

        /// <summary>
        /// 必须返回Kfullname
        /// </summary>
        public string Kfullname { get; set; } = string.Empty;
    }

    /// <summary>
    /// Adds a Cargoid/Cargofullname pair to the HeadKtype members, also defaulting to 0 and an
    /// empty string.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class FocusedRowKtype
    {
        public int Kid { get; set; } = 0;

        /// <summary>
        /// 必须返回Kfullname
        /// </summary>
        public string Kfullname { get; set; } = string.Empty;

        public int Cargoid { get; set; } = 0;

        /// <summary>
        /// 必须返回Cargofullname
        /// </summary>
        public string Cargofullname { get; set; } = string.Empty;
    }

    /// <summary>
    /// Holds the same members and defaults as FocusedRowKtype, as a separate type for the body
    /// position.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BodyKtype
    {
        public int Kid { get; set; } = 0;

        /// <summary>
        /// 必须返回Kfullname
        /// </summary>
        public string Kfullname { get; set; } = string.Empty;

        public int Cargoid { get; set; } = 0;

        /// <summary>
        /// 必须返回Cargofullname
        /// </summary>
        public string Cargofullname { get; set; } = string.Empty;
    }
}
