/*
 * Validates an all-modify edit of a subcontract back bill against the documents already linked to
 * it, and raises a bill error on the first conflict. Each check runs one query through a single
 * database context. The first check compares the new party and currency with the subcontract
 * receive bills its products reference. The next two compare the new settlement unit and currency
 * with linked payment bills and purchase invoices, found by the stored bill's number and type. The
 * last stops invoiced product rows from being removed or given a different product.
 */
using System;
using System.Linq;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractBack;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
    public partial class SubcontractBackBillSavePassProvider : SubcontractBaseBillPassVchProvider<Dtos.Save.SubcontractBackBillIndex_SaveDto, Domain.SubcontractBack.SubcontractBackBillIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// input carries the edited bill, and its AllModifyInput carries the stored version, cast
        /// to the same DTO type and used below as DBInput.
        /// </summary>
        protected override void AllModifyCoreValidation(Dtos.Save.SubcontractBackBillIndex_SaveDto input)
        {
            using (var context = dbFactory.Create())
            {
                try
                {
                    // DBInput supplies the stored bill's key for the payment and invoice lookups
                    // and the stored product rows for the invoice checks.
                    var DBInput = input.AllModifyInput as Dtos.Save.SubcontractBackBillIndex_SaveDto;

                    // Collected before any query so the invoice deletion check can compare against
                    // the product row IDs kept in the edit.
                    var inputProductIds = input.Products.Select(a => a.ID).ToList();
                    var inputIds = input.Details.Select(a => a.ID).ToList();
                    var sql = string.Empty;


                    //校验往来单位和币种：委外完工验收单
                    sql = @"select a.BillNumberID,a.BillType,a.ID,PID,Qty,FloatQty,b.BillCode,b.DealBid,b.Cid from Bill_SubcontractReceiveBill_Product a inner join Bill_SubcontractIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.BillNumberID in (select a from dbo.f_split(@ReceiveBillNumberIDs,',')) and a.BillType in (select a from dbo.f_split(@ReceiveBillTypes,',')) and a.ID in (select a from dbo.f_split(@ReceiveBillIds,','));";
                    // The three ID lists are sent as comma-joined strings and split in SQL, and
                    // each column is matched against its own list independently. A row passes when
                    // its number ID, type and ID each appear somewhere in the sets, not as matched
                    // triples.
                    var SubcontractInfo = context.Query(sql, new
                    {
                        ReceiveBillNumberIDs = string.Join(",", input.Products.Select(a => a.ReceiveBillNumberID)),
                        ReceiveBillTypes = string.Join(",", input.Products.Select(a => a.ReceiveBillType)),
                        ReceiveBillIds = string.Join(",", input.Products.Select(a => a.ReceiveBillID)),
                    });
                    // No result, or an empty one, skips this check.
                    if (SubcontractInfo != null && SubcontractInfo.Any())
                    {
                        //往来单位校验
                        if (SubcontractInfo.Any(a => a.DealBid != input.DealBID) || SubcontractInfo.Any(a => a.Cid != input.CID))
                        {
                            var ex = true;
                            var err = "关联了委外完工验收单【{0}】，往来单位和币种必须一致！";
                            // Only the first mismatching receive bill's code is named in the
                            // message, whether the party or the currency differs.
                            BillHandleResultException.ThrowError(ex, string.Format(err, SubcontractInfo.FirstOrDefault(a => a.DealBid != input.DealBID || a.Cid != input.CID).BillCode));
                        }
                    }

                    //校验结算单位和币种：付款单
                    sql = @"select GoodsBillNumberID ReceiveBillNumberID,a.BillType ReceiveBillType,b.BillCode,ABS(a.NCompleteTotal) NCompleteTotal,b.BID,B.CID,B.Draft,B.RedWord from Bill_CompleteTotal a inner join Bill_ARAPIndex b on a.MoneyBillNumberID=b.BillNumberId where a.GoodsBillNumberID=@ReceiveBillNumberID and a.BillType=@ReceiveBillType;";
                    // Payment bills are found through completion totals whose goods bill is the
                    // stored bill, so this uses DBInput's key rather than the edit's.
                    var ARAPInfo = context.Query(sql, new
                    {
                        ReceiveBillNumberID = DBInput.BillNumberID,
                        ReceiveBillType = DBInput.BillType,
                    });
                    if (ARAPInfo != null && ARAPInfo.Any())
                    {
                        // Settlement unit is checked before currency, so a bill differing in both
                        // reports the unit error.
                        if (ARAPInfo.Any(a => a.BID != input.BID))
                        {
                            var ex = true;
                            var err = "关联了付款单【{0}】结算单位必须一致！";
                            BillHandleResultException.ThrowError(ex, string.Format(err, ARAPInfo.FirstOrDefault(a => a.BID != input.BID).BillCode));
                        }
                        if (ARAPInfo.Any(a => a.CID != input.CID))
                        {
                            var ex = true;
                            var err = "关联了付款单【{0}】币种必须一致！";
                            BillHandleResultException.ThrowError(ex, string.Format(err, ARAPInfo.FirstOrDefault(a => a.CID != input.CID).BillCode));
                        }
                    }

                    //校验结算单位和币种：采购发票
                    sql = @"select FromBillNumberID ReceiveBillNumberID,FromBillType ReceiveBillType,FromBillID ReceiveBillID,PID,b.BillCode,b.BID,B.CID,B.makeoutmode from Bill_Invoice_PType a inner join Bill_InvoiceIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.FromBillNumberID=@ReceiveBillNumberID and a.FromBillType=@ReceiveBillType
                            union all
                            select FromBillNumberID ReceiveBillNumberID,FromBillType ReceiveBillType,0 ReceiveBillID,0 PID,b.BillCode,b.BID,B.CID,B.makeoutmode from Bill_InvoiceBill a inner join Bill_InvoiceIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.FromBillNumberID=@ReceiveBillNumberID and a.FromBillType=@ReceiveBillType;";

                    // The second half of the union returns 0 for ReceiveBillID and PID, so
                    // whole-bill invoice links take part in the unit and currency checks. They do
                    // not match a real product row in the checks that follow.
                    var InvoiceInfo = context.Query(sql, new
                    {
                        ReceiveBillNumberID = DBInput.BillNumberID,
                        ReceiveBillType = DBInput.BillType,
                    });
                    if (InvoiceInfo != null && InvoiceInfo.Any())
                    {
                        if (InvoiceInfo.Any(a => a.BID != input.BID))
                        {
                            var ex = true;
                            var err = "关联了采购发票【{0}】结算单位必须一致！";
                            BillHandleResultException.ThrowError(ex, string.Format(err, InvoiceInfo.FirstOrDefault(a => a.BID != input.BID).BillCode));
                        }
                        if (InvoiceInfo.Any(a => a.CID != input.CID))
                        {
                            var ex = true;
                            var err = "关联了采购发票【{0}】币种必须一致！";
                            BillHandleResultException.ThrowError(ex, string.Format(err, InvoiceInfo.FirstOrDefault(a => a.CID != input.CID).BillCode));
                        }

                        //已开票的明细不能删除、不能修改商品
                        var invoiceBillId = InvoiceInfo.Where(a => a.makeoutmode == 2).Select(a => (int)a.ReceiveBillID).ToList();
                        // Invoiced IDs missing from the edit are rows the user deleted. For
                        // example, invoiced [5, 7] and kept [5, 9] leave 7, so stored product 7 is
                        // named in the error.
                        var exceptIds = invoiceBillId.Except(inputProductIds);
                        if (exceptIds.Any())
                        {
                            var p = DBInput.Products.FirstOrDefault(a => a.ID == exceptIds.First());
                            var ex = true;
                            var err = "关联了采购发票【{0}】，原单商品【{1}】【{2}】已进行开票，不允许删除！";
                            BillHandleResultException.ThrowError(ex, string.Format(err, InvoiceInfo.FirstOrDefault(a => a.ReceiveBillID == exceptIds.First()).BillCode, p.UserCode, p.FullName));
                        }
                        // Runs only after the deletion check, so each invoiced stored row has a
                        // matching row in the edit and SingleOrDefault finds it. Two edit rows
                        // with the same ID would make SingleOrDefault throw instead.
                        foreach (var item in DBInput.Products.Where(a => invoiceBillId.Contains(a.ID)))
                        {
                            // Only the product ID is compared, so quantity or price changes on
                            // invoiced rows are not blocked here.
                            if (item.PID != input.Products.SingleOrDefault(a => a.ID == item.ID).PID)
                            {
                                var t = DBInput.Products.FirstOrDefault(a => a.ID == item.ID);
                                var ex = true;
                                var err = "关联了采购发票【{0}】，原单商品【{1}】【{2}】已进行开票，不允许修改该产成品！";
                                BillHandleResultException.ThrowError(ex, string.Format(err, InvoiceInfo.FirstOrDefault(a => a.ReceiveBillID == item.ID).BillCode, t.UserCode, t.FullName));
                            }
                        }
                    }
                    return;
                }
                catch (Exception ex)
                {
                    // Validation errors and database failures both reach the caller, and the using
                    // block disposes the context in either case.
                    throw ex;
                }
            }
        }
    }
}
