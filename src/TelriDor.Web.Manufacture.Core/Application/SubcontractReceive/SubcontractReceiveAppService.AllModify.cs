/*
 * Guards the full modify of a subcontract receive bill that payments or invoices already
 * reference, and routes saves to savePassProvider. SavePass reloads the stored bill, maps it to
 * the save DTO and passes both copies to canAllModify. That method reads the make-out mode and the
 * earliest linked codes through IfBillExists, and four user settings through GetConfig. A link
 * whose switch and option are both 1 blocks the modify; otherwise header keys or totals are
 * compared. The row checks match incoming and stored product rows by ID. Every check reports
 * through a ref string, where empty means pass, and the first failure ends it.
 */
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    /// <summary>
    /// The receive bill's save-and-pass and its full-modify checks (settled and invoiced bills), as
    /// the subcontract return bill holds them over the same Bill_SubcontractIndex.
    /// </summary>
    public partial class SubcontractReceiveAppService
    {
        /// <summary>
        /// 二级权限：所有信息都可以修改
        /// </summary>
        /// <param name="billData">已保存单据（前端传入）</param>
        /// <param name="entity">实际最新单据</param>
        /// <param name="msg">返回验证消息</param>
        /// <returns>是否成功</returns>
        public bool canAllModify(SubcontractReceiveBillIndex_SaveDto billData, SubcontractReceiveBillIndex_SaveDto entity, ref string msg)
        {
            // The ref arguments need definite assignment, and IfBillExists resets all three before
            // querying.
            int makeOutMode = 0;
            string settleBillCode = string.Empty;
            string invoiceBillCode = string.Empty;
            // Reads the current make-out mode and the earliest linked payment and invoice codes.
            // An empty code means there is no link.
            var idsValid = IfBillExists(entity, ref makeOutMode, ref settleBillCode, ref invoiceBillCode);
            //实际单据不存在
            if (!idsValid)
            {
                // The message names the incoming BillCode, since no stored row is left to read.
                msg = string.Format("单据{0}已不存在，不能审核过账！", billData.BillCode);
                return false;
            }

            IHashObject config = GetConfig(entity);
            int billSettlementModify = 0;
            int billSettlementModifyOption = 0;
            int billInvoiceModify = 0;
            int billInvoiceModifyOption = 0;
            // A missing config row or value counts as 0, which means only the header-key checks
            // apply.
            if (config != null)
            {
                // Example: with no Sys_Userconfig rows all four settings are 0, so a linked
                // payment or invoice triggers only the header-key comparison.
                billSettlementModify = config.GetValue<int>("billsettlementmodify", 0);
                billSettlementModifyOption = config.GetValue<int>("billsettlementmodifyoption", 0);
                billInvoiceModify = config.GetValue<int>("billinvoicemodify", 0);
                billInvoiceModifyOption = config.GetValue<int>("billinvoicemodifyoption", 0);
            }
            //验证是否允许修改
            if ((billSettlementModify == 1) && (billSettlementModifyOption == 1) && (settleBillCode != string.Empty))
            {
                // Both settlement settings at 1 with any linked payment block the full modify, and
                // the message names the earliest payment code. This test comes first, so when
                // payment and invoice would both block, only the payment message is returned.
                msg = string.Format("单据{0}已被付款单【{1}】等结算，请取消结算后再执行全面修改！", billData.BillCode, settleBillCode);
                return false;
            }
            else if ((billInvoiceModify == 1) && (billInvoiceModifyOption == 1) && (invoiceBillCode != string.Empty))
            {
                // The same rule for invoices, reached only when the payment rule did not block.
                msg = string.Format("单据{0}已开采购发票【{1}】等，请取消开票后再执行全面修改！", billData.BillCode, invoiceBillCode);
                return false;
            }
            else
            {
                //修改后已付款，确定可能需要验证关键字段不允许修改
                string showError = string.Empty;
                // msg is cleared so that a non-empty value after each check means that check
                // failed.
                msg = string.Empty;
                if (settleBillCode != string.Empty)
                {
                    // Example with a linked payment: switch 0 runs only the header-key comparison,
                    // and switch 1 with option 0 runs the settled-total check; switch 1 with
                    // option 1 was already blocked above.
                    if (billSettlementModify == 0)
                    {
                        // ModifyIndexCheck appends the payment code in brackets to this label.
                        ModifyIndexCheck("付款单", billData, entity, settleBillCode, ref msg);
                    }
                    else if (billSettlementModifyOption == 0)
                    {
                        canNotModifyTotalAfterSettled(billData, entity, settleBillCode, ref msg);
                    }
                    if (msg != string.Empty)
                    {
                        // Returning here skips the invoice checks.
                        return false;
                    }
                }

                //修改后已开票，确定可能需要验证关键字段不允许修改
                if (invoiceBillCode != string.Empty)
                {
                    // The invoice branch mirrors the payment branch; its totals check also
                    // receives the make-out mode.
                    if (billInvoiceModify == 0)
                    {
                        ModifyIndexCheck("采购发票", billData, entity, invoiceBillCode, ref msg);
                    }
                    else if (billInvoiceModifyOption == 0)
                    {
                        canNotModifyTotalAfterInvoice(billData, entity, makeOutMode, invoiceBillCode, ref msg);
                    }
                    if (msg != string.Empty)
                    {
                        return false;
                    }
                }
            }
            // True means the bill still exists and no linked document forbids the change.
            return true;
        }
        
        /// <summary>
        /// Dispatches a save. A full modify is checked against the stored bill and sent to
        /// AllModify; any other save goes straight to savePassProvider.SavePass without these
        /// checks.
        /// </summary>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            // Any DTO type other than the subcontract receive save DTO is rejected with an
            // exception, not with a failed result.
            var input = obj as SubcontractReceiveBillIndex_SaveDto;
            // Any other BillInputDto type, or a null argument, fails this cast.
            if (input == null)
            {
                BillHandleResult result = new BillHandleResult();
                // The message carries the expected DTO type name.
                result.Message = "参数{0}错误。".FormatString(nameof(SubcontractReceiveBillIndex_SaveDto));
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }

            // A full modify compares the incoming bill with a fresh load from the database. The
            // loaded copy is also passed on as AllModifyInput.
            if (input.IsAllModify)
            {
                // The stored bill is loaded by the input's BillNumberID and BillType, so it
                // reflects the database before this save.
                SubcontractReceiveBillIndex_LoadBillDto loaddata = this.LoadBill(new LoadBillInputDto() { BillNumberID = input.BillNumberID, BillType = input.BillType });
                // Mapping to the save DTO gives both copies the same Products row type for the
                // comparisons.
                SubcontractReceiveBillIndex_SaveDto entity = _mapper.Map<SubcontractReceiveBillIndex_SaveDto>(loaddata);
                // AllModifyInput is set before the check; on failure the method returns without
                // calling the provider.
                input.AllModifyInput = entity;
                string msg = string.Empty;
                if (!this.canAllModify(input, entity, ref msg))
                {
                    // A rejected full modify comes back as a failed result with the check message
                    // appended, not as an exception.
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = string.Format(@"单据过账失败,请确认后重试！{0}", msg)
                    });
                }
                // AllModify receives the input carrying the stored copy in AllModifyInput.
                return savePassProvider.AllModify(input);
            }
            return savePassProvider.SavePass(input);
        }
        /// <summary>
        /// 验证单据是否存在，并返回修改模式MakeOutMode
        /// </summary>
        /// <returns></returns>
        public bool IfBillExists(SubcontractReceiveBillIndex_SaveDto entity, ref int makeOutMode, ref string settleBillCode, ref string invoiceBillCode)
        {
            // The ref outputs are reset first, so a missing bill leaves mode 0 and empty codes.
            makeOutMode = 0;
            settleBillCode = string.Empty;
            invoiceBillCode = string.Empty;
            // Each call opens its own database context, which is disposed when the using block
            // ends.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Both parameters are bound to the bill's number ID and type, which the outer
                // query and every subquery filter on.
                SqlDbParameters dbParames = new SqlDbParameters();
                // Each subquery takes the earliest non-red payment (by date, then code) and the
                // earliest invoice from product-line or whole-bill invoices. Invoices are looked
                // up only when MakeOutMode is not 0. ISNULL turns "none" into an empty string.
                var sql = @"
                    SELECT Top 1 a.BillNumberID,a.MakeOutMode,ISNULL(b.SettleBillCode,'') SettleBillCode,ISNULL(c.InvoiceBillCode,'') InvoiceBillCode
	                FROM Bill_SubcontractIndex a
	                LEFT JOIN 
	                (
		                SELECT TOP 1 a.BillNumberID,a.BillType,a.MakeOutMode,ISNULL(c.BillCode,'') SettleBillCode
		                FROM Bill_SubcontractIndex a
		                LEFT JOIN Bill_CompleteTotal b
		                ON a.BillNumberID=b.GoodsBillNumberID AND a.BillType=b.BillType
		                LEFT JOIN Bill_ARAPIndex	c
		                ON b.MoneyBillNumberID=c.BillNumberID	
		                WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType AND	c.RedWord=0
		                ORDER BY c.BillDate,c.BillCode
	                ) b
	                ON	a.BillNumberId=b.BillNumberId AND a.BillType=b.BillType
	                LEFT JOIN
	                (
		                SELECT TOP 1 a.BillNumberId,a.BillType,ISNULL(b.BillCode,'') InvoiceBillCode
                        FROM Bill_SubcontractIndex a
                        LEFT JOIN
                        (
	                        SELECT TOP 1 b.FromBillNumberID,b.FromBillType,b.BillCode
	                        FROM
	                        (
		                        SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate 
		                        FROM Bill_Invoice_PType b
		                        INNER JOIN Bill_InvoiceIndex c
		                        ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                        WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
		                        UNION
		                        SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate
		                        FROM Bill_InvoiceBill b
		                        INNER JOIN Bill_InvoiceIndex c
		                        ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                        WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
	                        ) b
	                        ORDER BY b.BillDate,b.BillCode
                        ) b
                        ON a.BillNumberId=b.FromBillNumberID AND a.BillType=b.FromBillType
                        WHERE a.BillNumberID = @billnumberid AND a.BillType=@billtype
                        AND a.MakeOutMode<> 0
	                ) c
	                ON	a.BillNumberId=c.BillNumberId AND a.BillType=c.BillType
	                WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType

                "; dbParames.Add("@billnumberid", entity.BillNumberID); dbParames.Add("@billtype", entity.BillType);
                // No row means the bill no longer exists.
                IHashObject row = db.SelectFirstRow(sql, dbParames);
                if (row == null)
                {
                    return false;
                }
                // makeOutMode comes from the bill row itself, not from the invoice subquery, and
                // is passed on to the invoice totals check.
                makeOutMode = row.GetValue<int>("makeoutmode");
                // The payment subquery keeps only rows with RedWord 0 in its WHERE. A bill with no
                // payments, or only red-word ones, therefore yields an empty settlement code.
                settleBillCode = row.GetValue<string>("settlebillcode");
                // UNION drops duplicate invoice rows before the earliest one is taken.
                invoiceBillCode = row.GetValue<string>("invoicebillcode");
                return true;
            }
        }

        /// <summary>
        /// 获取全面修改配置
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public IHashObject GetConfig(SubcontractReceiveBillIndex_SaveDto entity)
        {
            // Four scalar subqueries in a SELECT without FROM give one row whose column names are
            // the keys canAllModify reads. If one ConfigName has more than one row, SQL Server
            // rejects its subquery with an error.
            string sql = @"
                                SELECT
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='subcontractbillinvoicemodify'
                                )   billinvoicemodify,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='subcontractbillinvoicemodifyoption'
                                )   billinvoicemodifyoption,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='subcontractbillsettlementmodify'
                                )   billsettlementmodify,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='subcontractbillsettlementmodifyoption'
                                )   billsettlementmodifyoption

                                
                                
                                ";
            // A new context per call, as in IfBillExists.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Each value comes from a scalar subquery, so a missing setting is NULL and reads
                // as the default.
                IHashObject row = db.SelectFirstRow(sql);
                if (row == null)
                {
                    // The empty HashObject keeps the result non-null for callers.
                    row = new HashObject();
                }
                return row;
            }
        }

        /// <summary>
        /// 共用（关键字段变化验证）
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="showError"></param>
        public void ModifyIndexCheck(string checkMode, SubcontractReceiveBillIndex_SaveDto billData, SubcontractReceiveBillIndex_SaveDto entity, string promptbillcode, ref string showError)
        {
            // Clearing first overwrites the caller's message, so an unchanged header returns an
            // empty string.
            showError = string.Empty;
            // The linked code is wrapped in 【】 after the label, as in label【P1】, for use inside
            // the message.
            checkMode = checkMode + "【" + promptbillcode + "】";
            // The first change found among currency, then settlement unit, then dealing unit sets
            // the message. All three produce the same text.
            if (billData.CID != entity.CID)
            {
                showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，往来单位，币种），不能全面修改该单据！";
            }
            if (showError == string.Empty)
            {
                if (billData.BID != entity.BID)
                {
                    showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，往来单位，币种），不能全面修改该单据！";
                }
            }
            if (showError == string.Empty)
            {
                if (billData.DealBID != entity.DealBID)
                {
                    showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，往来单位，币种），不能全面修改该单据！";
                }
            }
        }

        /// <summary>
        /// 财务关联单据的修改
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="promptbillcode">有效的关联单据编号</param>
        /// <param name="showError"></param>
        public void FullInvoiceCheck(SubcontractReceiveBillIndex_SaveDto billData, SubcontractReceiveBillIndex_SaveDto entity, string promptbillcode, ref string showError)
        {
            // Strictest invoice check: header keys, then row count, then header totals, then every
            // row. Each step runs only if the one before left no message, and the first failure
            // returns.
            showError = string.Empty;
            string checkMode = "采购发票";
            string afterMode = "开票";
            ModifyIndexCheck(checkMode, billData, entity, promptbillcode, ref showError);
            if (showError == string.Empty)
            {
                // Both Products lists must be non-null, as their Count is read directly. Any count
                // difference fails before amounts or rows are compared.
                if (billData.Products.Count != entity.Products.Count)
                {
                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细不允许添加、删除！";
                    return;
                }
            }
            if (showError == string.Empty)
            {
                // Totals are compared by exact inequality, so any difference fails.
                if ((billData.NPreferenceMoney != entity.NPreferenceMoney) || (billData.NTotalMoney != entity.NTotalMoney) || (billData.NTotalFee != entity.NTotalFee) || (billData.NOtherFee != entity.NOtherFee))
                {
                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，不允许修改金额、表尾抹零金额！";
                    return;
                }
            }
            if (showError == string.Empty)
            {
                List<SubcontractReceiveBill_Product_SaveDto> a = billData.Products;
                List<SubcontractReceiveBill_Product_SaveDto> b = entity.Products;
                // Every incoming row must match a stored row by ID, with all quantity, price, tax
                // and fee fields equal. New rows are caught earlier by the count check.
                for (int i = 0; i < a.Count && showError == string.Empty; i++)
                {
                    bool ifExist = false;
                    for (int j = 0; j < b.Count && showError == string.Empty; j++)
                    {
                        if (a[i].ID == b[j].ID)
                        {
                            ifExist = true;
                            // A matched row must keep PID and every listed quantity, price,
                            // amount, tax and fee field equal. continue here only advances the
                            // inner loop.
                            if (a[i].PID == b[j].PID && a[i].Qty == b[j].Qty && a[i].FloatQty == b[j].FloatQty && a[i].NPrice == b[j].NPrice && a[i].Price == b[j].Price && a[i].NTotal == b[j].NTotal && a[i].Total == b[j].Total && a[i].NTaxPrice == b[j].NTaxPrice && a[i].TaxPrice == b[j].TaxPrice && a[i].NTaxTotal == b[j].NTaxTotal && a[i].TaxTotal == b[j].TaxTotal && a[i].NTaxMoney == b[j].NTaxMoney && a[i].TaxMoney == b[j].TaxMoney && a[i].NOtherFee == b[j].NOtherFee && a[i].OtherFee == b[j].OtherFee)
                            {//逐一比较明细行
                                continue;
                            }
                            else
                            {//修改了商品编号、名称，以及数量、单价、金额、费用等相关字段
                                // The row number is the 1-based position in the incoming list, i +
                                // 1.
                                showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行字段中商品编号、名称，以及数量、单价、金额、费用等相关字段不可修改！原第【" + (i + 1) + "】行已被修改！";
                                return;
                            }
                        }
                    }
                    if (!ifExist)
                    {//删除
                        // With counts equal, an incoming ID absent from the stored rows means a
                        // stored row was replaced. Example: stored IDs 5 and 7 with incoming 5 and
                        // 9 fails at row 2.
                        showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行不能被删除！原第【" + (i + 1) + "】行已被修改！";
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 财务关联单据的修改
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="promptbillcode">有效的关联单据编号</param>
        /// <param name="showError"></param>
        public void PTypeInvoiceCheck(SubcontractReceiveBillIndex_SaveDto billData, SubcontractReceiveBillIndex_SaveDto entity, string promptbillcode, ref string showError)
        {
            // Partial-invoice check: header keys, then the rounding amount NPreferenceMoney, then
            // only the incoming rows with IfInvoice 1. Totals and row count are not compared.
            showError = string.Empty;
            string checkMode = "采购发票";
            string afterMode = "开票";
            ModifyIndexCheck(checkMode, billData, entity, promptbillcode, ref showError);
            if (showError == string.Empty)
            {
                // Under this mode the header totals may change; only NPreferenceMoney is locked.
                if (billData.NPreferenceMoney != entity.NPreferenceMoney)
                {
                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，不允许修改抹零金额！";
                    return;
                }
            }
            if (showError == string.Empty)
            {
                List<SubcontractReceiveBill_Product_SaveDto> a = billData.Products;
                List<SubcontractReceiveBill_Product_SaveDto> b = entity.Products;
                for (int i = 0; i < a.Count && showError == string.Empty; i++)
                {
                    // Only rows that were invoiced are checked, so rows that were not invoiced can
                    // be edited or added freely.
                    if (a[i].IfInvoice == 1)
                    {
                        // Example: an added row with IfInvoice 0 passes, while an invoiced second
                        // row with a changed Qty fails, naming row 2.
                        bool ifExist = false;
                        for (int j = 0; j < b.Count && showError == string.Empty; j++)
                        {
                            if (a[i].ID == b[j].ID)
                            {
                                ifExist = true;
                                // The same field list as FullInvoiceCheck decides whether an
                                // invoiced row changed.
                                if (a[i].PID == b[j].PID && a[i].Qty == b[j].Qty && a[i].FloatQty == b[j].FloatQty && a[i].NPrice == b[j].NPrice && a[i].Price == b[j].Price && a[i].NTotal == b[j].NTotal && a[i].Total == b[j].Total && a[i].NTaxPrice == b[j].NTaxPrice && a[i].TaxPrice == b[j].TaxPrice && a[i].NTaxTotal == b[j].NTaxTotal && a[i].TaxTotal == b[j].TaxTotal && a[i].NTaxMoney == b[j].NTaxMoney && a[i].TaxMoney == b[j].TaxMoney && a[i].NOtherFee == b[j].NOtherFee && a[i].OtherFee == b[j].OtherFee)
                                {//逐一比较明细行
                                    continue;
                                }
                                else
                                {//修改了商品编号、名称，以及数量、单价、金额、费用等相关字段                             
                                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行字段中商品编号、名称，以及数量、单价、金额、费用等相关字段不可修改！原第【" + (i + 1) + "】行已被修改！";
                                    return;
                                }
                            }
                        }
                        if (!ifExist)
                        {//删除
                            // An invoiced incoming row whose ID has no stored match fails with the
                            // deletion message.
                            showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行不能被删除！原第【" + (i + 1) + "】行已被修改！";
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 财务关联单据的修改
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="promptbillcode">有效的关联单据编号</param>
        /// <param name="showError"></param>
        public void ifSettleBillInvalidModify(SubcontractReceiveBillIndex_SaveDto billData, SubcontractReceiveBillIndex_SaveDto entity, string promptbillcode, ref string showError)
        {
            // The same sequence as FullInvoiceCheck, applied to a linked payment with the payment
            // labels: header keys, row count, header totals, then every row by ID.
            showError = string.Empty;
            string checkMode = "付款单";
            string afterMode = "结算";
            ModifyIndexCheck(checkMode, billData, entity, promptbillcode, ref showError);
            if (showError == string.Empty)
            {
                if (billData.Products.Count != entity.Products.Count)
                {
                    // An added or removed row fails here, before any amounts are compared.
                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细不允许添加、删除！";
                    return;
                }
            }
            if (showError == string.Empty)
            {
                if ((billData.NPreferenceMoney != entity.NPreferenceMoney) || (billData.NTotalMoney != entity.NTotalMoney) || (billData.NTotalFee != entity.NTotalFee) || (billData.NOtherFee != entity.NOtherFee))
                {
                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，不允许修改金额、表尾抹零金额！";
                    return;
                }
            }
            if (showError == string.Empty)
            {
                List<SubcontractReceiveBill_Product_SaveDto> a = billData.Products;
                List<SubcontractReceiveBill_Product_SaveDto> b = entity.Products;
                // ifExist is declared once and reset for each incoming row.
                bool ifExist = false;
                for (int i = 0; i < a.Count && showError == string.Empty; i++)
                {
                    ifExist = false;
                    // !ifExist stops the inner scan at the first row with a matching ID.
                    for (int j = 0; j < b.Count && showError == string.Empty && !ifExist; j++)
                    {
                        // Example: stored IDs 5 and 7 with incoming 7 and 5, fields unchanged,
                        // passes, because rows match by ID, not by position.
                        if (a[i].ID == b[j].ID)
                        {
                            ifExist = true;
                            if (a[i].PID == b[j].PID && a[i].Qty == b[j].Qty && a[i].FloatQty == b[j].FloatQty && a[i].NPrice == b[j].NPrice && a[i].Price == b[j].Price && a[i].NTotal == b[j].NTotal && a[i].Total == b[j].Total && a[i].NTaxPrice == b[j].NTaxPrice && a[i].TaxPrice == b[j].TaxPrice && a[i].NTaxTotal == b[j].NTaxTotal && a[i].TaxTotal == b[j].TaxTotal && a[i].NTaxMoney == b[j].NTaxMoney && a[i].TaxMoney == b[j].TaxMoney && a[i].NOtherFee == b[j].NOtherFee && a[i].OtherFee == b[j].OtherFee)
                            {//逐一比较明细行
                                // The row matched unchanged, so the scan moves on to the next
                                // incoming row.
                                continue;
                            }
                            else
                            {//修改了商品编号、名称，以及数量、单价、金额、费用等相关字段
                                showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行字段中商品编号、名称，以及数量、单价、金额、费用等相关字段不可修改！原第【" + (i + 1) + "】行已被修改！";
                                return;
                            }
                        }
                    }
                    if (!ifExist)
                    {//删除
                        showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行不能被删除！原第【" + (i + 1) + "】行已被删除！";
                        return;
                    }
                }
            }
        }



        /// <summary>
        /// 以发票验证的共用方法
        /// </summary>
        /// <param name="MakeOutMode"></param>
        /// <returns></returns>
        public void IfInvoiceValidModify(SubcontractReceiveBillIndex_SaveDto billData, SubcontractReceiveBillIndex_SaveDto entity, int MakeOutMode, string promptbillcode, ref string showError)
        {
            // The chosen check writes its own message, and an empty result means it passed.
            showError = string.Empty;
            // Mode 1 (full amount) locks totals, row count and every row. Any other mode locks
            // only the rounding amount and the rows with IfInvoice == 1.
            if (MakeOutMode == 1)
            {
                // Example: MakeOutMode 1 runs FullInvoiceCheck, while 0, 2 or any other value runs
                // PTypeInvoiceCheck.
                FullInvoiceCheck(billData, entity, promptbillcode, ref showError);
            }
            else
            {
                PTypeInvoiceCheck(billData, entity, promptbillcode, ref showError);
            }
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="obj"></param>
    }
}
