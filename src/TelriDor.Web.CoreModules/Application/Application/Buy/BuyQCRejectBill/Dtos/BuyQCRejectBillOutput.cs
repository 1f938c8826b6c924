/*
 * Defines the shapes returned when a reject bill is read back: a header with user-defined columns
 * and a list of detail rows. The header's BillDate is a DateTime, Draft is an int? and
 * UserDefineIndex is an entity type, where the input uses a string, a bool and a DTO. Each detail
 * row carries links to its order, its source bill and its inquiry bill, together with product,
 * unit and batch data.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos
{
    /// <summary>
    /// The BillDIY_ and BillDisplay_ properties follow a typed layout. Ud1 to Ud15 are strings,
    /// Ud16 to Ud25 nullable decimals and Ud26 to Ud31 nullable ints, each paired with a
    /// BillDIYFullname_ string. Ud32 is a string, and Ud33 to Ud50 are BillDisplay_ strings.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BuyQCRejectBillOutput : IBillUserDefineIndexAgreeOn
    {
        #region 自定义栏目(属性)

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
        /// Ud16 to Ud25 are nullable decimals, so an unset numeric column stays null rather than 0.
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
        /// Ud26 to Ud31 hold ids, and each one's name sits in the matching BillDIYFullname_
        /// property below.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }

        public int? BillDIY_Ud27 { get; set; }

        public int? BillDIY_Ud28 { get; set; }

        public int? BillDIY_Ud29 { get; set; }

        public int? BillDIY_Ud30 { get; set; }

        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// Names for Ud26 to Ud31, matched by number; for example, Ud28 pairs with
        /// BillDIYFullname_Ud28.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        public string BillDIYFullname_Ud27 { get; set; }

        public string BillDIYFullname_Ud28 { get; set; }

        public string BillDIYFullname_Ud29 { get; set; }

        public string BillDIYFullname_Ud30 { get; set; }

        public string BillDIYFullname_Ud31 { get; set; }

        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// Ud33 to Ud50 use the BillDisplay_ prefix and are all strings.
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

        public long BillNumberID { get; set; }

        public int SID { get; set; }

        /// <summary>
        /// A DateTime here, whereas BuyQCRejectBillInput sends BillDate as a string.
        /// </summary>
        public DateTime BillDate { get; set; }

        public BillType BillType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }

        public string EFullName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        public string DFullName { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public int DealBID { get; set; }

    
        /// <summary>
        /// Has no initializer, unlike the input's Details, so it is null until assigned.
        /// </summary>
        public List<BuyQCRejectBillDetail> Details { get; set; }
        /// <summary>
        /// Uses the entity type, while the input carries UserDefineBillIndexDto.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get ; set ; }
     
        /// <summary>
        /// Declared alongside DealBName, so the header has two supplier name properties.
        /// </summary>
        public string DealBFullName { get ; set ; }

        /// <summary>
        /// Nullable int here, while the input's Draft is a bool.
        /// </summary>
        public int? Draft { get ; set ; }

        public int Maker { get ; set ; }

        public string MakerName { get ; set ; }

        public string Comment { get ; set ; }

        public string Explain { get ; set ; }

        public int Reviser { get ; set ; }

        public string ReviserName { get ; set ; }

        public int ImportType { get; set; }

        public int  WithFile { get; set ; }
    }


    /// <summary>
    /// Each row links to three other bills through separate id sets: the purchase order
    /// (OrderBill*), the source bill (FromBill*, FromFailBillID) and the inquiry bill
    /// (BuyPQSendBill*).
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BuyQCRejectBillDetail : Models.Bill.BillBase_DetailsModel, IPtypeEntityAgreeOn_Int, IPtypePropertyAgreeOn
    {
       
        public string BillCode { get; set; }

       
        public string BuyOrderBillCode { get; set; }

      
        /// <summary>
        /// OrderBillNumberID, OrderBillID and OrderBillType together locate the order line this row
        /// came from.
        /// </summary>
        public long OrderBillNumberID { get; set; }

      
        public int OrderBillID { get; set; }

      
        public int OrderBillType { get; set; }

       
        public string GoodsNumber { get; set; }

       
        public string ProduceDate { get; set; }

       
        public string ValidDate { get; set; }

       
        /// <summary>
        /// FromBillNumberID, FromBillID and FromBillType identify the source bill line, and
        /// FromBillCode gives its code.
        /// </summary>
        public long FromBillNumberID { get; set; }

      
        public int FromBillID { get; set; }

      
        /// <summary>
        /// Corresponds to the input detail's FromFailBillID, the value the validator checks for
        /// duplicates.
        /// </summary>
        public int FromFailBillID { get; set; }

       
        public int FromBillType { get; set; }

       
        public string FromBillCode { get; set; }

       
        public string BuyPQSendBillCode { get; set; }

      
        /// <summary>
        /// BuyPQSendBillNumberID, BuyPQSendBillType and BuyPQSendBillCode identify the inquiry bill
        /// linked to this row.
        /// </summary>
        public long BuyPQSendBillNumberID { get; set; }

     
        public int BuyPQSendBillType { get; set; }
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

        public string MUnit { get; set; }

        public string FloatUnit { get; set; }

        public int FloatUID { get; set; }

        /// <summary>
        /// Named qty in lowercase here, while BuyQCRejectBillInputDetail names it Qty.
        /// </summary>
        public  decimal qty { get; set; }

        public decimal FloatQty { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FailResult { get; set; }

        /// <summary>
        /// 采购订单到货数量
        /// </summary>
      
        public decimal OrderReachQty { get; set; }

        /// <summary>
        /// 采购订单到货数量
        /// </summary>

        public decimal OrderReachFloatQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>

        public string Remarks { get; set; }


    }
}
