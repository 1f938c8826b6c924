/*
 * Holds the data returned when a sale order is loaded: SaleOrder_LoadBillOutputEntity carries the
 * header and SaleOrder_LoadBillOutputDetailEntity carries one row each, linked through the
 * header's Details list. Both add fields to their base models and contain only auto-properties,
 * with no logic or validation. Money mostly comes in pairs, a plain field and an N-prefixed one,
 * in the same way that the comments on TotalFee and NTotalFee mark original and local currency.
 * Most progress flags appear on both the header and the rows.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models.Bill.SaleModules;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain
{
    /// <summary>
    /// 加载销售订单，返回对象
    /// </summary>
    public class SaleOrder_LoadBillOutputEntity : SaleModules_IndexBaseModel
    {
        public int KID { get; set; }
        public string KFullName { get; set; }
        /// <summary>
        /// Dates such as ReachDate and DelayDate are strings rather than DateTime, so this class
        /// does no parsing or format checking.
        /// </summary>
        public string ReachDate { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal TotalQty { get; set; }
        public int Period { get; set; }
        public bool BillOver { get; set; }
        public decimal Discount { get; set; }
        public decimal Tax { get; set; }
        /// <summary>
        /// BillStatus is a string here, while SaleOrder_SaveBillEntity holds it as an int, so the
        /// two properties can't be assigned to each other directly.
        /// </summary>
        public string BillStatus { get; set; }
        public string WayMode { get; set; }
        public string WayBillCode { get; set; }
        public string ArticlesNumber { get; set; }
        public string PackWay { get; set; }
        public int CarrierUnitID { get; set; }
        public string CarrierunitFullname { get; set; }
        /// <summary>
        /// IfAudit is a plain int here, while the save entity types it as IfAuditStatus.
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// WithFile is an int rather than a bool, so any value other than 0 or 1 passes through
        /// unchanged.
        /// </summary>
        public int WithFile { get; set; }//是否有附件
        public bool CanAlert { get; set; }
        public int DelayType { get; set; }
        public int DelayDay { get; set; }
        public string DelayDate { get; set; }
        public string OrderState { get; set; }
        /// <summary>
        /// The header keeps only the long source bill number; the detail rows also carry
        /// FromBillID.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public decimal Deposit { get; set; }
        public decimal NDeposit { get; set; }
        public int PrePriceNum { get; set; }
        public decimal TotalinMoney { get; set; }
        public decimal NTotalinMoney { get; set; }
        public int CheckIndex { get; set; }
        public bool IsStop { get; set; }
        public bool IsGoodsBillRefer { get; set; }
        public bool IsMoneyBillRefer { get; set; }
        public bool IsDone { get; set; }

        /// <summary>
        /// 单据对应的会计科目(String), 金额（）,本币（）,项目大类ID（）,项目（），类型CType
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 子表数据
        /// </summary>
        public List<SaleOrder_LoadBillOutputDetailEntity> Details { get; set; }
        /// <summary>
        /// Each downstream process has a Refer flag, and most also have a Done flag: Allot,
        /// BuyOrder, SelfMade, Subcontract and BuyBill/BuyDone. IsMRPRefer has no Done partner
        /// here.
        /// </summary>
        public bool IsAllotBillRefer { get; set; }
        public bool IsAllotDone { get; set; }
        public bool IsBuyOrderRefer { get; set; }
        public bool IsBuyOrderDone { get; set; }
        public bool IsSelfMadeTaskRefer { get; set; }
        public bool IsSelfMadeDone { get; set; }
        public bool IsSubcontractTaskRefer { get; set; }
        public bool IsSubcontractDone { get; set; }
        public bool IsMRPRefer { get; set; }
        public bool IsBuyBillRefer { get; set; }
        public bool IsBuyDone { get; set; }
        /// <summary>
        /// IsRequest is an int here and on the rows, while the save entity declares it as long.
        /// </summary>
        public int IsRequest { get; set; }
        /// <summary>
        /// 费用科目
        /// </summary>
        public List<FeeAccountEntity> FeeAccount { get; set; }
        /// <summary>
        /// 费用明细
        /// </summary>
        public List<FeeDetailEntity> FeeDetails { get; set; }

        /// <summary>
        /// 费用主表付款状态
        /// </summary>
        public FeePayType FeePayType { get; set; }

        //订单总额（原币）
        public decimal? TotalFee { get; set; }
        //订单总额（本币）
        public decimal? NTotalFee { get; set; }
        //退扣金额 (原币)
        public decimal? PreferenceMoney { get; set; }
        //退扣金额 (本币)
        public decimal? NPreferenceMoney { get; set; }
    }

    /// <summary>
    /// 加载销售订单，返回对象
    /// </summary>
    public class SaleOrder_LoadBillOutputDetailEntity : SaleModules_DetailsBaseModel
    {
        /// <summary>
        /// BillType is an int on the row, while the save header uses the BillType type.
        /// </summary>
        public int BillType { get; set; }
        public string BillDate { get; set; }
        public string FromBillCode { get; set; }
        public bool CanAlert { get; set; }
        public int DelayType { get; set; }
        public int DelayDay { get; set; }
        public string DelayDate { get; set; }
        public bool IsStopAlarm { get; set; }
        public decimal BackQty { get; set; }
        public decimal BackFloatQty { get; set; }
        public string ReachDate { get; set; }
        public decimal ReachQty { get; set; }
        public decimal AllotQty { get; set; }
        public decimal ReachFloatQty { get; set; }
        public decimal ReachDiscountTotal { get; set; }
        public decimal ReachNDiscountTotal { get; set; }
        public decimal ReachTaxTotal { get; set; }
        public decimal ReachNTaxTotal { get; set; }
        public decimal ReferQty { get; set; }
        
        /// <summary>
        /// FromBillNumberID (long) and FromBillID (int) are read together; the save detail entity
        /// describes them as the source bill number and the source bill ID.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }

        // 来源单据类型
        public TelriDor.Web.Models.BillType FromBillType { get; set; }
        /// <summary>
        /// relationBilltype and relationBillNumberId are strings, unlike the typed FromBillType and
        /// the long FromBillNumberID, so nothing here ties their values to those fields.
        /// </summary>
        public string relationBilltype { get; set; }
        public string relationBillNumberId { get; set; }

        /// <summary>
        /// The same long number plus int ID pairing is used for the request bill and for the
        /// quotation (Ask) bill, as the save detail entity's comments name them.
        /// </summary>
        public long RequestBillNumberID { get; set; }
        public int RequestBillID { get; set; }
        public long AskBillNumberID { get; set; }
        public int AskBillID { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }

        public bool IsGift { get; set; }
        public bool IsStop { get; set; }
        public string StopReason { get; set; }
        public bool IsGoodsBillRefer { get; set; }
        public bool IsDone { get; set; }
        public bool IsAllotDone { get; set; }
        public bool IsAllotBillRefer { get; set; }
        /// <summary>
        /// These quantities are nullable, so an unset quantity stays null rather than becoming 0;
        /// code that reads them must handle null.
        /// </summary>
        public decimal? BuyOrderReferQty { get; set; }
        /// <summary>
        /// BomType has no initializer here and so starts at 0, whereas SaleOrderBillDetailEntity
        /// sets it to 1 by default.
        /// </summary>
        public int BomType { get; set; }

        public string BomStatus { get; set; }
        public bool IsSelfMadeTaskRefer { get; set; }
        public bool IsSelfMadeDone { get; set; }
        public decimal? SelfMadeTaskQty { get; set; }
        public bool IsSubcontractTaskRefer { get; set; }
        public bool IsSubcontractDone { get; set; }
        public decimal? SubcontractTaskQty { get; set; }
        public bool IsMRPRefer { get; set; }
        public bool IsBuyBillRefer { get; set; }

        public bool IsBuyDone { get; set; }
        public decimal? BuyBillReferQty { get; set; }

        public decimal? BuyBillReachQty { get; set; }

        public int IsRequest { get; set; }
        /// <summary>
        /// The row repeats BillCode and BillDate from its bill, so each row can be shown with its
        /// bill's code and date.
        /// </summary>
        public string BillCode { get; set; }
        
        /// <summary>
        /// 订单总额（原币）
        /// </summary>
        public decimal? TotalFee { get; set; }

        /// <summary>
        /// 订单总额（本币）
        /// </summary>
        public decimal? NTotalFee { get; set; }
    }
}
