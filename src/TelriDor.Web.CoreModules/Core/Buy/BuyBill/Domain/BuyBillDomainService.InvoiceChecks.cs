/*
 * Compares two versions of a purchase bill, billData and entity, and reports the first locked
 * field that differs through the ref string showError, which stays empty when the edit passes.
 * Each check first runs ModifyIndexCheck on the header, then compares footer amounts, then matches
 * detail rows by ID and compares their product, quantity, price, amount and tax fields.
 * IfInvoiceValidModify chooses the full or the partial invoice check from MakeOutMode, and
 * ifSettleBillInvalidModify applies similar rules with payment-settlement wording. Every check
 * returns at its first failure, so a caller sees one message per call, built around
 * promptbillcode.
 */
using Galbenia.Dependency;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Caches;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    /// <summary>
    /// 网页端【采购发票】领域层用于单据快速修改权限校验
    /// </summary>
    public partial class BuyBillDomainService : IBuyBillDomainService, ITransientDependency
    {
        #region 采购发票权限校验
        /// <summary>
        /// 全价开票金额校验
        /// </summary>
        public void FullInvoiceCheck(BuyBill_LoadBillEntity billData, BuyBillEntity entity, string promptbillcode, ref string showError)
        {
            // Every later stage runs only while showError is empty, so this reset keeps a value
            // left over from an earlier call from blocking or skipping the checks.
            showError = string.Empty;
            // BillName and optionType are used only to build messages. For example, a total change
            // reads "该单据已被采购发票【promptbillcode】等开票，不允许修改金额！".
            string BillName = "采购发票";
            string optionType = "开票";
            //表头字段不可修改，除开票完成状态、最后修改人
            this.ModifyIndexCheck(BillName, billData, entity, promptbillcode, ref showError);
            if (showError == string.Empty)
            {
                // The ID loop below only looks for billData rows inside entity, so an extra row in
                // entity would go unnoticed there. This count comparison is what rejects added
                // rows.
                if (billData.Details.Count != entity.Details.Count)
                {
                    showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，商品明细不允许添加、删除！";
                    return;
                }
            }
            //表尾字段不可修改
            if (showError == string.Empty)
            {
                // Amounts are compared with plain != on the stored values, so any difference at
                // all counts as a change; no rounding tolerance is applied.
                if (billData.NTotalMoney != entity.NTotalMoney)
                {
                    showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，不允许修改金额！";
                    return;
                }
                if (billData.NPreferenceMoney != entity.NPreferenceMoney)
                {
                    showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，不允许修改表尾抹零金额！";
                    return;
                }
            }
            //明细行字段不可修改
            if (showError == string.Empty)
            {
                // From here on, rows are taken in billData order, and that order gives the row
                // numbers shown in the messages.
                List<BuyBill_LoadBill_DetailEntity> dataDetails = billData.Details;
                List<BuyBillEntityDetail> entityDetails = entity.Details;
                // Every row of billData is searched for in entity by ID, which takes rows × rows
                // comparisons. The showError condition ends the loops as well, though every
                // failure also returns directly.
                for (int i = 0; i < dataDetails.Count && showError == string.Empty; i++)
                {
                    bool ifhave = false;
                    // This inner loop does not stop at the first matching ID. If entity held
                    // duplicate IDs, each copy would be compared in turn.
                    for (int j = 0; j < entityDetails.Count && showError == string.Empty; j++)
                    {
                        // The ID is read through the BillBase_DetailsModel view of the billData
                        // row and compared with the entity row's ID.
                        if (((BillBase_DetailsModel)dataDetails[i]).ID == entityDetails[j].ID)
                        {
                            ifhave = true;
                            // All of these fields must be equal for the row to pass. Unlike
                            // PTypeInvoiceCheck, Tax is included here, and unlike
                            // ifSettleBillInvalidModify, MQty is included too.
                            if (dataDetails[i].PID == entityDetails[j].PID
                              && dataDetails[i].Price == entityDetails[j].Price
                              && dataDetails[i].NPrice == entityDetails[j].NPrice
                              && dataDetails[i].Total == entityDetails[j].Total
                              && dataDetails[i].NTotal == entityDetails[j].NTotal
                              && dataDetails[i].DiscountPrice == entityDetails[j].DiscountPrice
                              && dataDetails[i].NDiscountPrice == entityDetails[j].NDiscountPrice
                              && dataDetails[i].DiscountTotal == entityDetails[j].DiscountTotal
                              && dataDetails[i].NDiscountTotal == entityDetails[j].NDiscountTotal
                              && dataDetails[i].TaxPrice == entityDetails[j].TaxPrice
                              && dataDetails[i].NTaxPrice == entityDetails[j].NTaxPrice
                              && dataDetails[i].TaxTotal == entityDetails[j].TaxTotal
                              && dataDetails[i].NTaxTotal == entityDetails[j].NTaxTotal
                              && dataDetails[i].NTaxMoney == entityDetails[j].NTaxMoney
                              && dataDetails[i].TaxMoney == entityDetails[j].TaxMoney
                              && dataDetails[i].Qty == entityDetails[j].Qty
                              && dataDetails[i].MQty == entityDetails[j].MQty
                              && dataDetails[i].FloatQty == entityDetails[j].FloatQty
                              && dataDetails[i].Discount == entityDetails[j].Discount
                              && dataDetails[i].Tax == entityDetails[j].Tax)
                            { }
                            else
                            {
                                // The row number is the 1-based position in billData.Details, so a
                                // mismatch at i = 2 reports row 【3】.
                                showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，明细行字段中商品编号、名称，以及数量、单价、金额等相关字段不可修改！原第【" + (i + 1) + "】行已被修改！";
                                return;
                            }
                        }
                    }
                    // No entity row carried this ID, so the row is treated as deleted. Because of
                    // the count check above, this fires when a row was swapped for one with a new
                    // ID.
                    if (!ifhave)
                    {
                        showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，明细行不能被删除！原第【" + (i + 1) + "】行已被修改！";
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 部分开票金额校验
        /// </summary>
        public void PTypeInvoiceCheck(BuyBill_LoadBillEntity billData, BuyBillEntity entity, string promptbillcode, ref string showError)
        {
            // Partial invoicing locks less than the full check. There is no row-count check and no
            // NTotalMoney check, so rows may be added and the total may change; only the rounding
            // amount and the invoiced rows are held fixed.
            showError = string.Empty;
            string BillName = "采购发票";
            string optionType = "开票";
            //表头字段不可修改，除开票完成状态、最后修改人
            this.ModifyIndexCheck(BillName, billData, entity, promptbillcode, ref showError);
            //表尾字段不可修改
            if (showError == string.Empty)
            {
                if (billData.NPreferenceMoney != entity.NPreferenceMoney)
                {
                    showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，不允许修改表尾抹零金额！";
                    return;
                }
            }
            //明细行字段不可修改
            if (showError == string.Empty)
            {
                List<BuyBill_LoadBill_DetailEntity> dataDetails = billData.Details;
                List<BuyBillEntityDetail> entityDetails = entity.Details;
                for (int i = 0; i < dataDetails.Count && showError == string.Empty; i++)
                {
                    // Rows whose IfInvoice is anything other than 1 are skipped entirely. They may
                    // be edited or removed freely.
                    if (dataDetails[i].IfInvoice == 1)//只判断已经开票的行
                    {
                        bool ifhave = false;
                        for (int j = 0; j < entityDetails.Count && showError == string.Empty; j++)
                        {
                            if (((BillBase_DetailsModel)dataDetails[i]).ID == entityDetails[j].ID)
                            {
                                ifhave = true;
                                // This compares the same fields as the full check except Tax,
                                // which is not compared on invoiced rows here.
                                if (dataDetails[i].PID == entityDetails[j].PID
                                  && dataDetails[i].Price == entityDetails[j].Price
                                  && dataDetails[i].NPrice == entityDetails[j].NPrice
                                  && dataDetails[i].Total == entityDetails[j].Total
                                  && dataDetails[i].NTotal == entityDetails[j].NTotal
                                  && dataDetails[i].DiscountPrice == entityDetails[j].DiscountPrice
                                  && dataDetails[i].NDiscountPrice == entityDetails[j].NDiscountPrice
                                  && dataDetails[i].DiscountTotal == entityDetails[j].DiscountTotal
                                  && dataDetails[i].NDiscountTotal == entityDetails[j].NDiscountTotal
                                  && dataDetails[i].TaxPrice == entityDetails[j].TaxPrice
                                  && dataDetails[i].NTaxPrice == entityDetails[j].NTaxPrice
                                  && dataDetails[i].TaxTotal == entityDetails[j].TaxTotal
                                  && dataDetails[i].NTaxTotal == entityDetails[j].NTaxTotal
                                  && dataDetails[i].NTaxMoney == entityDetails[j].NTaxMoney
                                  && dataDetails[i].TaxMoney == entityDetails[j].TaxMoney
                                  && dataDetails[i].Qty == entityDetails[j].Qty
                                  && dataDetails[i].MQty == entityDetails[j].MQty
                                  && dataDetails[i].FloatQty == entityDetails[j].FloatQty
                                  && dataDetails[i].Discount == entityDetails[j].Discount)
                                { }
                                else
                                {
                                    showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，明细行字段中商品编号、名称，以及数量、单价、金额等相关字段不可修改！原第【" + (i + 1) + "】行已被修改！";
                                    return;
                                }
                            }
                        }
                        // An invoiced row with no matching ID in entity is reported as deleted.
                        // Uninvoiced rows never reach this test.
                        if (!ifhave)
                        {
                            showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，明细行不能被删除！原第【" + (i + 1) + "】行已被修改！";
                            return;
                        }

                    }
                }
            }
        }
        /// <summary>
        /// 有付款单结算时，修改校验
        /// </summary>
        public void ifSettleBillInvalidModify(BuyBill_LoadBillEntity billData, BuyBillEntity entity, string promptbillcode, ref string showError)
        {
            // The rules here match the full invoice check: the header, the row count, NTotalMoney
            // and NPreferenceMoney are all locked. Only the message wording names the payment bill
            // and settlement.
            showError = string.Empty;
            string BillName = "付款单";
            string optionType = "结算";
            //表头字段不可修改，除开票完成状态、最后修改人
            this.ModifyIndexCheck(BillName, billData, entity, promptbillcode, ref showError);
            if (showError == string.Empty)
            {
                if (billData.Details.Count != entity.Details.Count)
                {
                    showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，商品明细不允许添加、删除！";
                    return;
                }
            }
            //表尾字段不可修改
            if (showError == string.Empty)
            {
                if (billData.NTotalMoney != entity.NTotalMoney)
                {
                    showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，不允许修改金额！";
                    return;
                }
                if (billData.NPreferenceMoney != entity.NPreferenceMoney)
                {
                    showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，不允许修改表尾抹零金额！";
                    return;
                }
            }
            //明细行字段不可修改
            if (showError == string.Empty)
            {
                List<BuyBill_LoadBill_DetailEntity> dataDetails = billData.Details;
                List<BuyBillEntityDetail> entityDetails = entity.Details;
                // ifhave is declared once for all rows but is reset at the start of each row, so a
                // match on one row never carries over to the next.
                bool ifhave = false;
                for (int i = 0; i < dataDetails.Count && showError == string.Empty; i++)
                {
                    ifhave = false;
                    // The !ifhave condition ends the search at the first entity row with a
                    // matching ID, so any later duplicates are not compared. The invoice checks,
                    // by contrast, keep scanning.
                    for (int j = 0; j < entityDetails.Count && showError == string.Empty && !ifhave; j++)
                    {
                        if (((BillBase_DetailsModel)dataDetails[i]).ID == entityDetails[j].ID)
                        {
                            ifhave = true;
                            // These are the full check's fields without MQty, so a change to MQty
                            // alone passes this settlement check.
                            if (dataDetails[i].PID == entityDetails[j].PID
                              && dataDetails[i].Price == entityDetails[j].Price
                              && dataDetails[i].NPrice == entityDetails[j].NPrice
                              && dataDetails[i].Total == entityDetails[j].Total
                              && dataDetails[i].NTotal == entityDetails[j].NTotal
                              && dataDetails[i].DiscountPrice == entityDetails[j].DiscountPrice
                              && dataDetails[i].NDiscountPrice == entityDetails[j].NDiscountPrice
                              && dataDetails[i].DiscountTotal == entityDetails[j].DiscountTotal
                              && dataDetails[i].NDiscountTotal == entityDetails[j].NDiscountTotal
                              && dataDetails[i].TaxPrice == entityDetails[j].TaxPrice
                              && dataDetails[i].NTaxPrice == entityDetails[j].NTaxPrice
                              && dataDetails[i].TaxTotal == entityDetails[j].TaxTotal
                              && dataDetails[i].NTaxTotal == entityDetails[j].NTaxTotal
                              && dataDetails[i].NTaxMoney == entityDetails[j].NTaxMoney
                              && dataDetails[i].TaxMoney == entityDetails[j].TaxMoney
                              && dataDetails[i].Qty == entityDetails[j].Qty
                              && dataDetails[i].FloatQty == entityDetails[j].FloatQty
                              && dataDetails[i].Discount == entityDetails[j].Discount
                              && dataDetails[i].Tax == entityDetails[j].Tax)
                            { }
                            else
                            {
                                showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，明细行字段中商品编号、名称，以及数量、单价、金额等相关字段不可修改！原第【" + (i + 1) + "】行已被修改！";
                                return;
                            }
                        }
                    }
                    if (!ifhave)
                    {
                        // This wording ends in 已被删除, while the invoice checks report the same case
                        // with 已被修改.
                        showError = "该单据已被" + BillName + "【" + promptbillcode + "】等" + optionType + "，明细行不能被删除！原第【" + (i + 1) + "】行已被删除！";
                        return;
                    }
                }
            }
        }
        #endregion

        #region 全部快速修改权限校验
        /// <summary>
        /// 开票状态
        /// </summary>
        public void IfInvoiceValidModify(BuyBill_LoadBillEntity billData, BuyBillEntity entity, int MakeOutMode, string promptbillcode, ref string showError)
        {
            // The reset here matters because the chosen check reads showError only after
            // ModifyIndexCheck has written it.
            showError = string.Empty;
            //开票状态
            if (MakeOutMode == 1)
            {
                // Only MakeOutMode 1 selects the full check. Any other value, including 0 or an
                // unexpected number, falls through to the partial check.
                FullInvoiceCheck(billData, entity, promptbillcode, ref showError);
            }
            else
            {
                PTypeInvoiceCheck(billData, entity, promptbillcode, ref showError);
            }
        }
        #endregion
    }
}
