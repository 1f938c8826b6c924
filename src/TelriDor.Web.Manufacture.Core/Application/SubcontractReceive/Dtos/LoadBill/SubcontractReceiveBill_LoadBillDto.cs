/*
 * Defines the data that loads a subcontract receive bill: a header object holding two row lists,
 * products and details, plus user-defined header and row data. Product rows and material rows each
 * point back to a task bill and to a source bill through their TaskBill* and FromBill* fields, and
 * both carry RelativeProductRowID. The types hold no logic and no validation, so whoever builds
 * them must fill every total, name and ID consistently. Some fields with the same role differ in
 * type or casing between the two row classes, which matters when copying values from one to the
 * other.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill
{
    /// <summary>
    /// Header of the loaded bill; it is the only class here marked Serializable, and it implements
    /// INewBillResponse and the four user-define interfaces listed below.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractReceiveBillIndex_LoadBillDto
        : BillBase_IndexModel,INewBillResponse
        , IBillUserDefineIndexAgreeOn
           , IBillUserDefineNumberAgreeOn
           , IBillUserDefineBaseSelectorAgreeOn
           , IBillUserDefineStringAgreeOn

    {
        /// <summary>
        /// Product rows of the bill; no initializer, so the list is null until assigned.
        /// </summary>
        public List<SubcontractReceiveBill_Product_LoadBillDto> products { get; set; }
        /// <summary>
        /// Despite its name this holds material rows (SubcontractReceiveBill_Material_LoadBillDto),
        /// not product rows; it is also null until assigned.
        /// </summary>
        public List<SubcontractReceiveBill_Material_LoadBillDto> details { get; set; }
        /// <summary>
        /// User-defined header values; the detail-level values sit in the separate UserDefineDetail
        /// list, not inside each row.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        public int GridType { get; set; }

        public int WithFile { get; set; }

        /// <summary>
        /// Draft is a bool while RedWord and IfAudit below are ints, so these flags are set and
        /// compared differently.
        /// </summary>
        public bool Draft { get; set; }

        public int RedWord { get; set; }

        public int IfAudit { get; set; }


        public int SID { get; set; }

        public string SFullName { get; set; }




        #region 转入仓库
        /// <summary>
        /// KInId and KInFullName, like the other ID and FullName pairs below, are independent
        /// properties; nothing here keeps them in step, so set both together.
        /// </summary>
        public int KInId { get; set; }

        public string KInFullName { get; set; }
        #endregion

        public bool IsAutoGenerateMaterBill { get; set; }

        #region 转出仓库
        /// <summary>
        /// Spelled KOutID, while the in-warehouse field is KInId; code that maps properties by name
        /// must use each exact casing.
        /// </summary>
        public int KOutID { get; set; }

        public string KOutFullName { get; set; }

        #endregion


        public int CargoID { get; set; }

        public string CargoFullName { get; set; }




        public int EID { get; set; }

        public string EFullName { get; set; }

        #region 部门

        public int DID { get; set; }

        public string DFullName { get; set; }

        #endregion

        public int OtherInOutType { get; set; }
        public string OtherTypeFullName { get; set; }

        /// <summary>
        /// Cid, DealBid and Bid differ in casing from CId, DealBId and BId on
        /// SubTaskBillQueryInput, so name-based copying between the two classes will not match them
        /// unless matching ignores case.
        /// </summary>
        public int Cid { get; set; }

        public decimal Rate { get; set; }

        public int DealBid { get; set; }

        public string DealBname { get; set; }

        public int Bid { get; set; }
        public string Bfullname { get; set; }

        public int SysRow { get; set; }
        public int BasisType { get; set; }

        /// <summary>
        /// Element type ATypeDetailEntity comes from the MultipleAccount namespace imported above;
        /// the list is null until assigned.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 本币合计
        /// </summary>
        public decimal? TotalInMoney { get; set; }
        /// <summary>
        /// 自动获取最后成本价
        /// </summary>
        public int IfGetLastMatr { get; set; }

        public int IfTrashInStock { get; set; }
        /// <summary>
        /// Nullable like TotalInMoney, so a null total means not set and differs from 0; AlertDay
        /// below is nullable too.
        /// </summary>
        public decimal? NTotalInMoney { get; set; }
        public int? AlertDay { get; set; }

        public bool IfMulAccount { get; set; }

        public int AId { get; set; }
        public string Afullname { get; set; }
        /// <summary>
        /// 整单优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// Unlike TotalInMoney and NTotalInMoney, these amounts are non-nullable and default to 0
        /// when not set.
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        public decimal AfterPreference { get; set; }
        public decimal Tax { get; set; }
        public decimal TotalQty { get; set; }

        public decimal NTotalMoney { get; set; }
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }

        /// <summary>
        /// ARTotal, APTotal and their Pre* counterparts are plain stored amounts; AparBalance is
        /// not computed from them here.
        /// </summary>
        public decimal ARTotal { get; set; }
        public decimal APTotal { get; set; }
        public decimal PreARTotal { get; set; }
        public decimal PreAPTotal { get; set; }
        public decimal AparBalance { get; set; }
        public bool ModifyProductionMaterialQty { get; set; }

        public int ImportType { get; set; }
    }

    /// <summary>
    /// One product row of the bill; it implements IPtypePropertyAgreeOn in addition to the serial
    /// interface, which the material row does not.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractReceiveBill_Product_LoadBillDto : BillBase_DetailsModel, IBillSerialEntityAgreeOn, IPtypePropertyAgreeOn
    {
        /// <summary>
        /// TaskBillNumberID is long but TaskBillID is int, while the material row has both as long;
        /// copying a material row's TaskBillID into this one needs an explicit cast.
        /// </summary>
        public long TaskBillNumberID { get; set; }
        public int TaskBillID { get; set; }
        public int TaskBillType { get; set; }
        /// <summary>
        /// FromBillID is int here but long on the material row, with FromBillNumberID long on both.
        /// </summary>
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromFailBillID { get; set; }
        /// <summary>
        /// Present with the same name and int type on both row classes.
        /// </summary>
        public int RelativeProductRowID { get; set; }
        //price来源
        public string PriceSource { get; set; }
        public int CargoId { get; set; }
        public string CargoFullName { get; set; }

        public int KID { get; set; }
        /// <summary>
        /// 物料仓库
        /// </summary>
        public string KFullName { get; set; }

        public string TaskBillCode { get; set; }

        /// <summary>
        /// Dates are kept as strings here, as are ProduceDate and ValidDate; this class does no
        /// parsing or format check.
        /// </summary>
        public string TaskBillDate { get; set; }
        /// <summary>
        /// 生产部门
        /// </summary>
        public string BFullName { get; set; }

        public int SubcontractType { get; set; }
        public int FinishType { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnit { get; set; }
        public int FloatUid { get; set; }
        /// <summary>
        /// Lowercase floatqty; the material row spells it FloatQty and spells FloatUid as FloatUID,
        /// so name-based mapping must allow for the casing.
        /// </summary>
        public decimal floatqty { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// These three codes start as empty strings, so on a new instance they are non-null, unlike
        /// the other string properties.
        /// </summary>
        public string FromBillCode { get; set; } = "";
        public string SaleOrderBillcode { get; set; } = "";
        public string PlanBillCode { get; set; } = "";

        public int SID { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int ItemTypeid { get; set; }
        public int Uid { get; set; }
        public string Unit { get; set; }
        public string MunitCode { get; set; }
        public decimal Qty { get; set; }
        public decimal TaskQty { get; set; }

        public decimal ActualTime { get; set; }
        public decimal MaterialQty { get; set; }

        public decimal NPrice { get; set; }
        public decimal NTotal { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }

        public decimal Tax { get; set; }
        public decimal FeeTotal { get; set; }
        public decimal NFeeTotal { get; set; }
        public decimal NTaxPrice { get; set; }
        public decimal TaxPrice { get; set; }
        public decimal TaxMoney { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal NTaxMoney { get; set; }
        public decimal NTaxTotal { get; set; }
        public decimal NOtherFee { get; set; }
        public decimal OtherFee { get; set; }
        public decimal Discount { get; set; }
        public decimal NdiscountTotal { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        /// <summary>
        /// CostingMethod, IfSerial and Iscombinationproduct are ints on both row classes.
        /// </summary>
        public int CostingMethod { get; set; }

        public int IfSerial { get; set; }

        public int SerialCount { get; set; }

        public int Iscombinationproduct { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public string Serial { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        public long SaleOrderBillnumberId { get; set; }
        public int SaleOrderBillType { get; set; }


        public int PlanBillType { get; set; }
        public long PlanBillnumberId { get; set; }

        public int SerialLength { get; set; }

        public bool IsService { get; set; }

        /// <summary>
        /// A bool here but an int on the material row, so copying it between rows needs a
        /// conversion.
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        public decimal ShareRate { get; set; }

        public int Producttype { get; set; }
        public int MainProductPID { get; set; }
        public string MainProductUsercode { get; set; }
        public string MainProductName { get; set; }
        public int IfInvoice { get; set; }
        public decimal ReachQty { get; set; }
    }

    /// <summary>
    /// One material row; it shares many field names with the product row but not always their
    /// types.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractReceiveBill_Material_LoadBillDto : BillBase_DetailsModel, IBillSerialEntityAgreeOn
    {
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public long FromBillID { get; set; }
        public long TaskBillNumberID { get; set; }
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// Typed as the BillType enum here, while the product row and SubTaskBillQueryInput use
        /// int; assigning between them needs a cast.
        /// </summary>
        public BillType TaskBillType { get; set; }
        public long TaskProductDetailID { get; set; }
        public long TaskBillID { get; set; }
        public int SID { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }

        public string FullName { get; set; }
        public string PFullName { get; set; }
        public int ItemID { get; set; }
        public decimal Qty { get; set; }
        /// <summary>
        /// MUID, MunitCode, MUnit, MQty and MUnitRate form a group separate from UID and Unit
        /// below; this class does not relate the two sets.
        /// </summary>
        public int MUID { get; set; }
        public string MunitCode { get; set; }

        public int KID { get; set; }

        public string MUnit { get; set; }
        public int UID { get; set; }

        public string Unit { get; set; }
        public string Remarks { get; set; }

        public int SubcontractType { get; set; }

        public bool IsBaseUnitID { get; set; }

        public decimal MQty { get; set; }

        public decimal MUnitRate { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public decimal FloatQty { get; set; }

        public string FloatUnit { get; set; }

        public decimal MaterialQty { get; set; }

        public decimal UseQty { get; set; }

        public decimal TaskQty { get; set; }

        public decimal NoUseQty { get; set; }

        /// <summary>
        /// Nullable, unlike the other quantities here, so null and 0 are distinct values.
        /// </summary>
        public decimal? SubcontractQty { get; set; }

        public string TaskBillCode { get; set; }

        public decimal CostPrice { get; set; }

        public decimal CostTotal { get; set; }

        public int ItemTypeid { get; set; }

        public string ItemName { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public int CostingMethod { get; set; }

        public int IfSerial { get; set; }

        public int SerialCount { get; set; }

        public int IfUseGoodsNum { get; set; }

        public int Iscombinationproduct { get; set; }

        public string Serial { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }


        /// <summary>
        /// The header also has a DealBid; this row-level value is a separate property and is not
        /// filled from the header by this class.
        /// </summary>
        public int DealBid { get; set; }
        //领料来源
        public string MaterialSource { get; set; }
        //生产数量
        public decimal ProductQty { get; set; }
    }
}
