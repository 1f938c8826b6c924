/*
 * Defines the shapes returned when a send-for-inspection bill is read back. The header class holds
 * numbered user-defined slots plus the bill's own fields, and a Details list of detail row
 * objects. A small parameter class pairs a bill number ID with a list of IDs. The header and
 * detail classes carry attributes that reference OrdersQueryEntity and OrdersQueryDetailsEntity,
 * and each implements a shared interface from the models library. Several fields differ in type
 * from the matching input DTO fields, so values cannot be copied across one-to-one.
 */
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos
{
    /// <summary>
    /// 出参
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(OrdersQueryEntity))]
    public class BuyPQSendBillOutput : IBillUserDefineIndexAgreeOn

    {
        #region 自定义字段
        /// <summary>
        /// User-defined slots follow a fixed type layout by number: Ud1 to Ud15 are strings, Ud16
        /// to Ud25 nullable decimals, Ud26 to Ud31 nullable ints, Ud32 a string, and Ud33 to Ud50
        /// strings under the BillDisplay_ prefix.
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
        /// <summary>
        /// Nullable decimal slots, Ud16 through Ud25, so an unfilled slot stays null rather than
        /// zero.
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
        /// Nullable int slots, Ud26 through Ud31; each has a BillDIYFullname_ string with the same
        /// number further down.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }

        public int? BillDIY_Ud27 { get; set; }

        public int? BillDIY_Ud28 { get; set; }

        public int? BillDIY_Ud29 { get; set; }

        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// Name strings numbered to match the int slots Ud26 to Ud31, one per slot.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        public string BillDIYFullname_Ud27 { get; set; }

        public string BillDIYFullname_Ud28 { get; set; }

        public string BillDIYFullname_Ud29 { get; set; }

        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }

        /// <summary>
        /// Ud32 returns to the string type after the int range and is the last slot with the
        /// BillDIY_ prefix.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// From Ud33 the prefix changes to BillDisplay_ and continues through Ud50, all strings.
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
        #endregion
        public int WithFile { get; set; }
        public long BillNumberID { get; set; }
        /// <summary>
        /// SID is a plain int and BillDate a DateTime here, whereas the input DTO takes SID as int?
        /// and BillDate as a string, so both need conversion when moving between the two.
        /// </summary>
        public int SID { get; set; }
        public DateTime BillDate { get; set; }
        public BillType BillType { get; set; }
        public string BillCode { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public string DealBName { get; set; }
        public int DealBID { get; set; }
        public int IfAudit { get; set; }
        /// <summary>
        /// No initializer, so Details stays null until assigned, unlike the input DTO, which starts
        /// with an empty list.
        /// </summary>
        public List<BuyPQBillDetail> Details { get; set; }

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// Draft is int? here but bool on the input DTO and on each detail row.
        /// </summary>
        public int? Draft { get; set; }
        public int Maker { get; set; }
        public string MakerName { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int Reviser { get; set; }
        public string ReviserName { get; set; }
        public string AuditorName { get; set; }

        /// <summary>
        /// 是否有引用单据
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// Defaults to -999, the same default the input DTO gives ImportType.
        /// </summary>
        public int ImportType { get; set; } = -999;

    }


    /// <summary>
    /// One detail row of the bill; it extends BillBase_DetailsModel and adds source-bill links,
    /// product settings, quantity figures and inspection-bill references.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(OrdersQueryDetailsEntity))]

    public class BuyPQBillDetail : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int
    {
        public string BillCode { get; set; }
        /// <summary>
        /// Two sets of source links sit side by side, the Order-prefixed fields and the
        /// From-prefixed fields, each made of a number ID, a bill ID and a bill type.
        /// </summary>
        public long OrderBillNumberID { get; set; }
        public int OrderBillID { get; set; }
        public int OrderBillType { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        public string FromBillCode { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int CostingMethod { get; set; }
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        public bool IsService { get; set; }
        public bool IfUseGoodsNum { get; set; }

        public int ItemTypeID { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public string munit { get; set; }
        public decimal? buymqty { get; set; }
        /// <summary>
        /// Quantities come in pairs, one plain and one in the floating unit: pqreachqty with
        /// pqreachfloatqty, QCPQReachQty with QCPQReachFloatQty, qcqty with qcfloatqty, reachqty
        /// with reachfloatqty, and pqrejectqty with pqrejectfloatqty.
        /// </summary>
        public decimal? pqreachqty { get; set; }
        /// <summary>
        /// 送检合格数量
        /// </summary>
        public decimal? QCPQReachQty { get; set; }
        /// <summary>
        /// 送检合格数量(浮动单位)
        /// </summary>
        public decimal? QCPQReachFloatQty { get; set; }
        public string floatunit { get; set; }
        public int FloatUID { get; set; }
        public decimal? buyfloatqty { get; set; }
        public decimal? pqreachfloatqty { get; set; }
        /// <summary>
        /// qty, floatqty and floatunitrate are non-nullable, so they read as zero when not filled,
        /// while many of the other quantity fields are nullable.
        /// </summary>
        public decimal qty { get; set; }
        public decimal floatqty { get; set; }
        public decimal floatunitrate { get; set; }

        public string FloatUnitMsg { get; set; }
        public decimal? qcqty { get; set; }
        public decimal reachqty { get; set; }
        public decimal? pqrejectqty { get; set; }
        public decimal? qcfloatqty { get; set; }
        public decimal reachfloatqty { get; set; }
        public decimal? pqrejectfloatqty { get; set; }
        public int PQType { get; set; }
        public decimal PQRatio { get; set; }
        /// <summary>
        /// Inspection-bill reference; BuyQcBillNumberid is a string here, although the bill number
        /// IDs elsewhere in this file are long.
        /// </summary>
        public string BuyQCBillCode { get; set; }
        public int BuyQCBilltype { get; set; }
        public string BuyQcBillNumberid { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// 是否有引用单据
        /// </summary>
        public bool IsBillRefer { get; set; }
    }

    /// <summary>
    /// Pairs one bill number ID with a list of further IDs; Ids has no initializer and is null
    /// unless set.
    /// </summary>
    public class GenQCBillParams
    {
        /// <summary>
        /// 转单单据流水号
        /// </summary>
        public long BillnumberId { get; set; }
        /// <summary>
        /// 批量变化单Ids
        /// </summary>
        public List<long> Ids { get; set; }
    }

}
