/*
 * Maps a bill type to its default list of approval-check reason codes and returns the list as one
 * comma-separated string of the numeric values of AuditingReasonSet members. The single method
 * starts from an empty result, lets a switch over BillType assign one fixed list, and returns it
 * unchanged, so two calls with the same argument give equal strings. Most lists end with six head
 * and body custom-field codes, some add three down-body codes after those, and most put amount,
 * quantity or price checks between AllAuditing and the custom fields. Bill types with no case get
 * an empty string, and callers must treat that as "no defaults" rather than as a list with one
 * blank entry.
 */
using System.Web;
using Galbenia.Web;
namespace TelriDor.Web.Models.Auditing
{
    #region 复核原因实体类
    /// <summary>
    /// Static lookup of the default approval-check reasons for each bill type. It holds no state,
    /// so calls from any thread return the same string for the same bill type.
    /// </summary>
    public static class AuditingReasonEntity
    {
        /// <summary>
        /// 单类型默认原因
        /// </summary>
        /// <param name="billtype">单类型</param>
        /// <returns></returns>
        public static string GetDefaultAuditingReason(BillType billtype)
        {
            // Starting from the empty string is what makes unlisted bill types return "" rather
            // than null. The default branch relies on this and does not assign anything.
            string AuditingReasons = string.Empty;

            // Each case writes its list once and breaks, so the result depends only on the bill
            // type. Cases stacked without a body share exactly the same list. Removing a bill type
            // from a stack, or giving it its own body, changes only that type.
            switch (billtype)
            {
                #region 标题相关
                // Retail sale holds 18 codes. After AllAuditing come BillDiscount and BillIsGift,
                // then the nine sale-price codes, then the six head and body codes. The nine
                // sale-price codes are three price checks, their three Exceed variants, reference
                // cost, minimum cost price and recent sale-price rate. It has none of the
                // bill-level discount, tax or paid-in totals that the sale bill adds.
                case BillType.RETAILSALE_VCHTYPE:    //零售
                    // AllAuditing comes first in every list in this method. Code that reads the
                    // first entry as the "check everything" option depends on that position. Each
                    // value is cast to int and written with format "D", so the string holds the
                    // enum's numeric value, not its name. Renaming an enum member does not change
                    // stored lists, but renumbering it does. The remaining codes follow source
                    // order, and this order is the order the returned string keeps.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                    ((int)AuditingReasonSet.BillDiscount).ToString("D") + "," +
                    ((int)AuditingReasonSet.BillIsGift).ToString("D") + "," +
                    ((int)AuditingReasonSet.BillPtypeSalePrice).ToString("D") + "," +
                    ((int)AuditingReasonSet.BillPtypeSaleDiscountPrice).ToString("D") + "," +
                    ((int)AuditingReasonSet.BillPtypeSaleTaxPrice).ToString("D") + "," +
                    ((int)AuditingReasonSet.BillPtypeSalePriceExceed).ToString("D") + "," +
                    ((int)AuditingReasonSet.BillPtypeSaleDiscountPriceExceed).ToString("D") + "," +
                    ((int)AuditingReasonSet.BillPtypeSaleTaxPriceExceed).ToString("D") + "," +
                    ((int)AuditingReasonSet.BillReferenceCostEquals).ToString("D") + "," +
                    ((int)AuditingReasonSet.SaleMinCostPrice).ToString("D") + "," +
                    ((int)AuditingReasonSet.RecentlySalePriceDifferenceRate).ToString("D") + "," +
                    ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                    ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                    ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                    ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                    ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                    ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    // C# rejects falling from one non-empty case into the next, so each list must
                    // end with a break. Stacked labels with no body between them are the only way
                    // two bill types can share one body here.
                    break;
                // Same sale price checks as the retail case. CreditLimit and OverdueReceivables
                // are added after AllAuditing.
                case BillType.SALEORDER_VCHTYPE:    //销售订单
                    // Sale order holds 20 codes. CreditLimit and OverdueReceivables sit at
                    // positions 1 and 2, so BillDiscount moves from position 1 in the retail list
                    // to position 3 here. A caller that reads a code by its position instead of
                    // its value would get different codes for the two bill types.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.CreditLimit).ToString("D") + "," +
                                        ((int)AuditingReasonSet.OverdueReceivables).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillDiscount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillIsGift).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSalePrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleDiscountPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleTaxPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSalePriceExceed).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleDiscountPriceExceed).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleTaxPriceExceed).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillReferenceCostEquals).ToString("D") + "," +
                                        ((int)AuditingReasonSet.SaleMinCostPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.RecentlySalePriceDifferenceRate).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    // The sale-order string ends here with 20 codes joined by 19 commas. No
                    // separator is appended after BodyBasDefine, so the string has no trailing
                    // comma and splitting it on commas yields no empty last token.
                    break;
                // Purchase order uses the buy-price checks and the stock-limit check instead of
                // the sale-price checks.
                case BillType.BUYORDER_VCHTYPE:     //采购订单 
                    // Purchase order holds 14 codes. After AllAuditing come SuperiorStockLimit,
                    // the bill discount and tax totals, the three buy-price checks and
                    // RecentlyBuyPriceDifferenceRate. The buy side has no Exceed variants and no
                    // reference-cost or minimum-cost checks, unlike the sale-price group.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.SuperiorStockLimit).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillDisCountTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTaxTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyDiscountPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyTaxPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.RecentlyBuyPriceDifferenceRate).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    break;
                // The seven stock-movement bill types stacked here share one list: AllAuditing,
                // BillQtyCount and the six head/body custom-field reasons. A change to this body
                // applies to all seven.
                case BillType.SELFMADE_LOSS_VCHTYPE:    //报损单
                // This label and the next three are the self-made and subcontract loss and
                // overflow bills. Although they sit next to the functional loss, issue and
                // transfer labels, all seven return identical strings.
                case BillType.SELFMADE_OVERFLOW_VCHTYPE: //报溢单
                case BillType.SUBCONTRACT_LOSS_VCHTYPE:  //损耗报损单
                case BillType.SUBCONTRACT_OVERFLOW_VCHTYPE:  //损耗报溢单  
                case BillType.LOSE_VCHTYPE:    //职能报损
                case BillType.GET_VCHTYPE:     //职能领用
                case BillType.ALLOT_VCHTYPE:    //调拨单
                    // Eight codes, with BillQtyCount at position 1. The thirteen-type money stack
                    // further down uses BillTotalCount at that position. Moving a bill type
                    // between the two stacks therefore swaps a quantity check for an amount check.
                    // This list has no down-body codes.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillQtyCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    break;
                // This bill type gets only two codes and no custom-field reasons. Its string is
                // therefore AllAuditing, a comma, and BillTotalCount.
                case BillType.WLCancelAfterVerification://批发核销
                    // Two codes, so splitting on commas gives exactly two tokens. Code that
                    // expects the six head and body codes to be present for every listed bill type
                    // finds none of them for this type.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTotalCount).ToString("D");
                    break;
                // Material issue bills are the first lists here to include the DownBody
                // custom-field reasons. They also add GoodsExcessPicking, which the material
                // return case below leaves out.
                case BillType.SELFMADE_MATERIALBILL_VCHTYPE:   //自制加工领料单
                // The subcontract issue label has no body of its own, so it returns the same
                // 12-code list as the self-made issue bill.
                case BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE:  //委外加工领料单
                    // Twelve codes: AllAuditing, MaterialTotalQty, GoodsExcessPicking, the six
                    // head and body codes, then the three down-body codes. The down-body codes
                    // keep the same text, number and Bas order as the head and body groups.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.MaterialTotalQty).ToString("D") + "," +
                                        ((int)AuditingReasonSet.GoodsExcessPicking).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    // GoodsExcessPicking appears in no other list in this method, so only the two
                    // material issue bill types get it by default.
                    break;
                // Same as the material issue list above, minus GoodsExcessPicking.
                case BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE:  // 自制加工退料单
                case BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE:   //委外加工退料单
                    // Eleven codes. Because GoodsExcessPicking is missing, every later code sits
                    // one position earlier than in the issue list, and HeadTextDefine is at
                    // position 2 instead of 3.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.MaterialTotalQty).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    break;
                // Self-made finished-goods receipt checks both ProductTotalQty and
                // MaterialTotalQty.
                case BillType.SELFMADE_RECEIVEBILL_VCHTYPE:    //自制加工成品入库单
                    // Twelve codes. ProductTotalQty comes before MaterialTotalQty, followed by the
                    // nine head, body and down-body codes. It is the same length as the material
                    // issue list but differs in its second and third codes.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.ProductTotalQty).ToString("D") + "," +
                                        ((int)AuditingReasonSet.MaterialTotalQty).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    break;
                // The subcontract receipt adds the processing, other-fee and preference-money
                // checks on top of the self-made receipt list.
                case BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE:  //委外加工成品入库单
                    // Fifteen codes. After the two quantity totals come ProcessingTotalMoney,
                    // OtherFeesTotalMoney and BillPreferencemoney, then the nine custom-field
                    // codes. The receipt is one of only two lists that contain ProductTotalQty,
                    // MaterialTotalQty and ProcessingTotalMoney together; the subcontract return
                    // drops MaterialTotalQty.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.ProductTotalQty).ToString("D") + "," +
                                        ((int)AuditingReasonSet.MaterialTotalQty).ToString("D") + "," +
                                        ((int)AuditingReasonSet.ProcessingTotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.OtherFeesTotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPreferencemoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    // The subcontract receipt string ends here with 15 codes. That is the same
                    // count as the self-made fee allocation below, but the two share only
                    // AllAuditing, OtherFeesTotalMoney and the nine custom-field codes.
                    break;
                // The self-made fee allocation lists four cost totals, then BillTotalCount, before
                // the custom-field reasons.
                case BillType.SELFMADE_SHAREFEEBILL_VCHTYPE:    //自制加工费用分摊表
                    // Fifteen codes. DirectLaborTotalMoney, AssistProductionTotalMoney and
                    // ManufacturingCostsTotalMoney appear nowhere else in this method.
                    // OtherFeesTotalMoney also appears in the subcontract receipt and return
                    // lists. BillTotalCount follows the four cost totals.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DirectLaborTotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.AssistProductionTotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.ManufacturingCostsTotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.OtherFeesTotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    break;
                // Subcontract return has no MaterialTotalQty, unlike the subcontract receipt case.
                case BillType.SUBCONTRACT_BACKBILL_VCHTYPE:     //委外加工退货单
                    // Fourteen codes: AllAuditing, ProductTotalQty, the three money codes from the
                    // subcontract receipt in the same order, then the nine custom-field codes.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.ProductTotalQty).ToString("D") + "," +
                                        ((int)AuditingReasonSet.ProcessingTotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.OtherFeesTotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPreferencemoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    // Because the return and the receipt are separate bodies, a code added to one
                    // of them does not reach the other. Keep them in step by hand if they should
                    // match.
                    break;
                // Same shape as the stock-movement list, with BillTotalCount in place of
                // BillQtyCount and without the DownBody reasons.
                case BillType.SUBCONTRACT_FEEBILL_VCHTYPE:     //委外加验收失败处理单
                    // Eight codes. This list matches the thirteen-type money stack further down
                    // code for code and in the same order, but as a separate body it changes
                    // independently of that stack.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    break;
                // Subcontract fee allocation uses its own processing-fee totals rather than the
                // self-made cost totals.
                case BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE:    //委外加工费用分摊表
                    // Thirteen codes. ProcessingFeeTotalMoney and OtherProcessingFeeTotalMoney
                    // appear only here and are different members from the ProcessingTotalMoney and
                    // OtherFeesTotalMoney used by the subcontract receipt and return.
                    // BillTotalCount follows the fee totals, in the same place as in the self-made
                    // fee allocation.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.ProcessingFeeTotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.OtherProcessingFeeTotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    // Together the two fee allocation cases show the pattern these lists follow:
                    // type-specific totals first, then BillTotalCount, then the nine custom-field
                    // codes.
                    break;
                //增加原因为【工价】
                case BillType.SELFMADE_TICKET_VCHTYPE:  //自制加工工票单
                    // The SalarySum code is the reason added for this bill type.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.SalarySum).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    // The ticket list ends here with eight codes. SalarySum appears in no other
                    // case, and like the stock-movement and money stacks the ticket list has no
                    // down-body codes.
                    break;
                #endregion

                #region 标题相关
                // Sale bill has the longest list. It combines the sale-order checks with
                // ThanOrderQty, BtypeMinApplyMoney, the discount, tax and preference totals, and
                // the full sale-price group.
                case BillType.SALE_VCHTYPE:      //销售单
                    // Twenty-five codes, the most of any case. ThanOrderQty comes between
                    // AllAuditing and CreditLimit. BtypeMinApplyMoney comes after BillIsGift. Then
                    // come the discount, tax and preference totals, the nine sale-price codes and
                    // the six head and body codes. There are no down-body codes.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.ThanOrderQty).ToString("D") + "," +
                                        ((int)AuditingReasonSet.CreditLimit).ToString("D") + "," +
                                        ((int)AuditingReasonSet.OverdueReceivables).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillDiscount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillIsGift).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BtypeMinApplyMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillDisCountTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTaxTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPreferencemoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSalePrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleDiscountPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleTaxPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSalePriceExceed).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleDiscountPriceExceed).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleTaxPriceExceed).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillReferenceCostEquals).ToString("D") + "," +
                                        ((int)AuditingReasonSet.SaleMinCostPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.RecentlySalePriceDifferenceRate).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    // The sale string holds 24 commas. A caller that builds a fixed-size structure
                    // from this result must allow at least 25 entries for this bill type.
                    break;
                // Purchase receipt adds ThanOrderQty and BillPayTotalInMoney to the purchase-order
                // list.
                case BillType.BUY_VCHTYPE:      //采购入库单
                    // Sixteen codes. BillPayTotalInMoney comes after the tax total and before the
                    // three buy-price checks, and the list ends with
                    // RecentlyBuyPriceDifferenceRate and the six head and body codes.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.ThanOrderQty).ToString("D") + "," +
                                        ((int)AuditingReasonSet.SuperiorStockLimit).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillDisCountTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTaxTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPayTotalInMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyDiscountPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyTaxPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.RecentlyBuyPriceDifferenceRate).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    // Unlike the sale side, where the sale order lacks the bill-level totals that
                    // the sale bill adds, the purchase order already has the discount and tax
                    // totals that the purchase receipt keeps.
                    break;
                // Purchase return keeps only the discount and tax totals plus the custom-field
                // reasons. It has no price checks.
                case BillType.BUYBACK_VCHTYPE:      //采购退货单
                    // Nine codes: AllAuditing, BillDisCountTotalCount, BillTaxTotalCount and the
                    // six head and body codes.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillDisCountTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTaxTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    // The purchase return lacks BillPayTotalInMoney, while the sale return below
                    // includes it. The two return types are therefore not mirror images of each
                    // other.
                    break;
                // This list is the sale-price group without BillIsGift, SaleMinCostPrice or
                // RecentlySalePriceDifferenceRate.
                case BillType.PRICERESPONSE_VCHTYPE:
                    // Fifteen codes, with BillDiscount at position 1 as in the retail list.
                    // BillIsGift is left out, so BillPtypeSalePrice moves up to position 2. This
                    // case has no comment giving a Chinese bill name.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillDiscount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSalePrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleDiscountPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleTaxPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSalePriceExceed).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleDiscountPriceExceed).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeSaleTaxPriceExceed).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillReferenceCostEquals).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    // BillReferenceCostEquals is the last type-specific code in this list, just
                    // before HeadTextDefine.
                    break;
                // Sale return checks the paid-in total as well as the discount and tax totals.
                case BillType.SALEBACK_VCHTYPE:     //销售退货单
                    // Ten codes: AllAuditing, the discount and tax totals, BillPayTotalInMoney,
                    // and the six head and body codes.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillDisCountTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTaxTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPayTotalInMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    // The retail return further down keeps BillPayTotalInMoney but drops the
                    // discount and tax totals that this sale return has.
                    break;
                // Both fee bill types share this list. SharedFeeTotalMoney is the only check
                // specific to them.
                case BillType.SALESHAREFEEBILL_VCHTYPE:      //销售费用单
                // The purchase fee label has no body of its own, so sale and purchase fee bills
                // always return the same string.
                case BillType.BUYSHAREFEEBILL_VCHTYPE:  //购货费用单
                    // Eleven codes: AllAuditing, SharedFeeTotalMoney, then all nine head, body and
                    // down-body codes.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.SharedFeeTotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    break;
                // Sale exchange checks the receipt total and the recent sale-price difference
                // rate, and it includes the DownBody reasons.
                case BillType.SALEGOODS_EXCHANGE_VCHTYPE:   //销售换货单
                    // Twelve codes. BillReceiptTotalInMoney appears only in this list. The
                    // purchase exchange case uses BillPayTotalInMoney in the same position, along
                    // with the buy-side rate.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillReceiptTotalInMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.RecentlySalePriceDifferenceRate).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    // Both exchange cases carry the three down-body codes, unlike the plain sale
                    // and purchase returns.
                    break;
                // This bill type uses the min/max discount and tax totals rather than the
                // single-total codes used elsewhere.
                case BillType.PRICEQUERY_VCHTYPE:    //进价查询单
                    // Fourteen codes. The discount pair comes before the tax pair, and in each
                    // pair the minimum comes before the maximum. The three buy-price checks
                    // follow. RecentlyBuyPriceDifferenceRate is absent, so this list is not the
                    // purchase-order list with its totals replaced.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillMinDisCountTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillMaxDisCountTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillMinTaxTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillMaxTaxTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyDiscountPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyTaxPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    // The min and max total codes appear only in this list, so no other bill type
                    // gets range-style total checks by default.
                    break;
                // The purchase request uses AllSuperiorStockLimit, not the SuperiorStockLimit used
                // by the purchase order and purchase receipt.
                case BillType.BUYREQUESTBILL_VCHTYPE:    //采购申请单
                    // Fourteen codes. BillQtyCount sits at position 1, as in the stock-movement
                    // stack. AllSuperiorStockLimit is next, followed by the bill discount and tax
                    // totals and the three buy-price checks.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillQtyCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.AllSuperiorStockLimit).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillDisCountTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTaxTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyDiscountPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPtypeBuyTaxPrice).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    // Like the price query, the purchase request omits
                    // RecentlyBuyPriceDifferenceRate, which the purchase order and purchase
                    // receipt both include.
                    break;
                // Retail return checks only BillPayTotalInMoney beyond AllAuditing and the
                // head/body reasons.
                case BillType.RetailBackBill:     //零售退货单
                    // Eight codes: AllAuditing, BillPayTotalInMoney and the six head and body
                    // codes. There are no price or total-discount checks, unlike the retail sale
                    // list.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPayTotalInMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    break;
                // The exchange bill here uses the buy-side price difference rate, mirroring the
                // sale exchange case above.
                case BillType.BUYGOODS_EXCHANGE_VCHTYPE:  //换货出库单
                    // Twelve codes: AllAuditing, BillPayTotalInMoney,
                    // RecentlyBuyPriceDifferenceRate and the nine custom-field codes. The layout
                    // is the same as the sale exchange list, with the buy-side members swapped in.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPayTotalInMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.RecentlyBuyPriceDifferenceRate).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    break;
                // Receipt and payment share this list, including BillPreferencemoney.
                case BillType.GATHERING_VCHTYPE:     //收款单
                // The payment label has no body of its own, so receipts and payments always return
                // the same string.
                case BillType.PAYMENT_VCHTYPE:     //付款单
                    // Nine codes. This is the thirteen-type money list with BillPreferencemoney
                    // inserted at position 2, after BillTotalCount and before HeadTextDefine.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillPreferencemoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    break;
                // This bill type checks both quantity and total.
                case BillType.PRICE_ALLOT_VCHTYPE:   //售价调整单
                    // Nine codes. This is the only list holding both BillQtyCount and
                    // BillTotalCount, with the quantity check first at position 1 and the amount
                    // check at position 2.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillQtyCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    break;
                // The thirteen money and stock bill types stacked here share one list:
                // AllAuditing, BillTotalCount and the six head/body custom-field reasons.
                case BillType.OTHER_INCOME_VCHTYPE:   //其他收入单
                // The add and reduce variants of receipts, payments and processing fees each have
                // their own label, yet all thirteen labels in this stack return the same eight
                // codes.
                case BillType.EXPENSE_VCHTYPE:     //支出单
                case BillType.GETMONEY_ADD_VCHTYPE: //收款单(增加) 
                case BillType.GETMONEY_REDUCE_VCHTYPE:  //收款单(减少)
                case BillType.PUTMONEY_ADD_VCHTYPE:  //付款单(增加)
                case BillType.PUTMONEY_REDUCE_VCHTYPE:   //付款单(减少)
                case BillType.PROCESSINGFEE_ADD_VCHTYPE:  //加工单(增加)
                case BillType.PROCESSINGFEE_REDUCE_VCHTYPE:  //加工单(减少)
                case BillType.EXPENSE_CASH_VCHTYPE:    //费用单
                case BillType.PREGATHER_VCHTYPE:  //预收款单
                case BillType.PREPAY_VCHTYPE:   //预付款单
                // The two functional other in and out stock bills sit in this money stack, so they
                // get BillTotalCount rather than the BillQtyCount used by the stock-movement
                // stack.
                case BillType.OTHERINBILLL_VCHTYPE:  //职能其他入库单
                case BillType.OTHEROUTBILL_VCHTYPE: //职能其他出库单
                    // Eight codes: AllAuditing at position 0, BillTotalCount at position 1, and
                    // the six head and body codes at positions 2 to 7.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BillTotalCount).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    break;
                // These five bill types get only AllAuditing and the six head/body custom-field
                // reasons, with no amount or quantity check.
                case BillType.ALLOT_APPLY_VCHTYPE: //调拨申请单
                // These labels cover very different bills, from stock transfer requests to
                // financial vouchers and member operations. They share one list only because none
                // of them has a type-specific check here.
                case BillType.ACCOUNT_CREDENCE_VCHTYPE:  //财务凭证
                case BillType.CHANGE_PRICE_VCHTYPE:  //调价单
                case BillType.QP_CENTCHANGE_VCHTYPE: //积分变动单
                case BillType.QP_VIP_PLADDMONEY_VCHTYPE: //批量充值单 
                    // Seven codes. HeadTextDefine follows AllAuditing directly at position 1, so
                    // this is the shortest list that still carries the custom-field codes.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                                            ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                                            ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                                            ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                                            ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                                            ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                                            ((int)AuditingReasonSet.BodyBasDefine).ToString("D");
                    break;
                // The three money totals come before the custom-field reasons, and the DownBody
                // reasons are included.
                case BillType.MONEY_CHANGE_VCHTYPE:
                    // Thirteen codes. NtotalMoney, NtotalInMoney and NTotalFee appear only in this
                    // list, and their different capitalization is part of the member names. This
                    // case has no comment giving a Chinese bill name.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.NtotalMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.NtotalInMoney).ToString("D") + "," +
                                        ((int)AuditingReasonSet.NTotalFee).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    break;
                //加入客房充值单原因
                case BillType.QP_VIP_CZMONEY_VCHTYPE://客房充值
                    // Single code with no separator. The result is just the number for
                    // AllAuditing, with no comma to split on.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D");
                    // Apart from WLCancelAfterVerification, this is the only mapped bill type
                    // whose list has no head or body codes. Code that assumes the custom-field
                    // codes follow AllAuditing finds nothing after it.
                    break;
                // AllAuditing plus all nine custom-field reasons (head, body and down-body), with
                // no amount check.
                case BillType.PACKET_VCHTYPE:
                    // Ten codes. This is the five-type list from above with the three down-body
                    // codes appended, and it is the only list that has down-body codes but no
                    // type-specific check.
                    AuditingReasons = ((int)AuditingReasonSet.AllAuditing).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.HeadBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.BodyBasDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyTextDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyNumberDefine).ToString("D") + "," +
                                        ((int)AuditingReasonSet.DownBodyBasDefine).ToString("D");
                    break;
                #endregion

                // Any bill type not matched above keeps the initial empty string.
                default:
                    // Numeric values cast to BillType that match no named case also land here. A
                    // switch on an enum compares the raw value and does not check whether that
                    // value is a defined member.
                    break;
            }

            // Returns the list assigned by the matching case, or "" when no case matched.
            return AuditingReasons;
        }
    }
    #endregion
}
