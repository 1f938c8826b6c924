/*
 * Posts sale bills and, when a posted bill is fully modified, decides whether the edit is allowed
 * and whether it is material. For an ordinary bill, Pass reads the audit status and opens a
 * transaction. Inside it, Pass may save, runs audit verification, then calls PassCore and
 * AfterPassHandle before committing. For a full modification, Pass checks that the bill still
 * exists and applies the settlement and invoice configuration switches. It then loads the stored
 * bill through LoadBill, compares it with the edited entity in ifIsCruxDataModify, and hands the
 * resulting flags to AllModifyPass. The SaleBillEntity and IDbContext properties are set first, so
 * the core methods called later read the same bill and transaction.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using Galbenia.Web.Script;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    public partial class SaleBillDomainService : ISaleBillDomainService, ITransientDependency
    {
        /// <summary>检查内容是否变更</summary>
        public void ifIsCruxDataModify(SaleBill_LoadBillOutputEntity billData, SaleBillEntity entity, ref Boolean IsCruxDataModify, ref Boolean IsIndexInfoModify, ref Boolean IsBillDateModify)
        {
            // The three flags are ref in/out and are only ever set to true, never cleared. If the
            // caller passes IsCruxDataModify already true, every header, collection and detail
            // comparison is skipped. The index and date flags are also left as passed.
            if (IsCruxDataModify == false)
            {
                // billData is the stored copy and entity is the edited input. Any difference in
                // these header fields or amounts is a crux change.
                if ((billData.CID != entity.CID) ||
                    (billData.BID != entity.BID) ||
                    (billData.DealBID != entity.DealBID) ||
                    (billData.TotalMoney != entity.TotalMoney) ||
                    (billData.NTotalMoney != entity.NTotalMoney) ||
                    (billData.TotalInMoney != entity.TotalInMoney) ||
                    (billData.NTotalInMoney != entity.NTotalInMoney) ||
                    (billData.PreferenceMoney != entity.PreferenceMoney) ||
                    (billData.NPreferenceMoney != entity.NPreferenceMoney) ||
                    (billData.FeeTotalInMoney != entity.FeeTotalInMoney) ||
                    (billData.NFeeTotalInMoney != entity.NFeeTotalInMoney) ||
                    (billData.TotalFee != entity.TotalFee) ||
                    (billData.NTotalFee != entity.NTotalFee) ||
                    (billData.FeePayType != entity.FeePayType) ||
                    (billData.AID != entity.AID))
                {
                    IsCruxDataModify = true;
                }

                if (IsCruxDataModify == false)
                {
                    // The null and count rules are not symmetric. If the stored list is null, the
                    // input needs more than one entry to count as changed, so a null stored list
                    // against one input entry passes here. If the stored list is not null, an
                    // empty input list counts as a change.
                    if ((billData.MultAType == null && entity.MultAType.Count > 1) || (billData.MultAType != null && entity.MultAType.Count < 1))
                    {
                        IsCruxDataModify = true;
                    }
                    if (IsCruxDataModify == false)
                    {
                        // A null stored list skips this count check.
                        if (billData.MultAType != null && billData.MultAType.Count != entity.MultAType.Count)
                        {
                            IsCruxDataModify = true;
                        }
                    }
                }


                if (IsCruxDataModify == false)
                {
                    // Entries are matched by position. The same accounts in a different order
                    // count as a change. The loop stops at the first mismatch.
                    if ((billData.MultAType != null && entity.MultAType != null && billData.MultAType.Count == entity.MultAType.Count) && (billData.MultAType.Count > 0))
                    {
                        List<ATypeDetailEntity> billMultAType = billData.MultAType;
                        List<ATypeDetailEntity> entityMultAType = entity.MultAType;
                        for (int i = 0; (i < billMultAType.Count) && IsCruxDataModify == false; i++)
                        {
                            if ((billMultAType[i].AID != entityMultAType[i].AID) ||
                                (billMultAType[i].TotalInMoney != entityMultAType[i].TotalInMoney) ||
                                (billMultAType[i].NTotalInMoney != entityMultAType[i].NTotalInMoney))
                            {
                                IsCruxDataModify = true;
                                break;
                            }
                        }
                    }
                }

                if (IsCruxDataModify == false)
                {
                    if (IsCruxDataModify == false)
                    {
                        // A count difference in fee details is a change. A null stored list skips
                        // the check.
                        if ((billData.FeeDetails != null && billData.FeeDetails.Count != entity.FeeDetails.Count))
                        {
                            IsCruxDataModify = true;
                        }
                    }
                }

                if (IsCruxDataModify == false)
                {
                    // Fee details are compared position by position on fee account and both fee
                    // amounts.
                    if ((billData.FeeDetails != null && entity.FeeDetails != null && billData.FeeDetails.Count == entity.FeeDetails.Count) && (billData.FeeDetails.Count > 0))
                    {
                        List<FeeDetailEntity> billFeeDetails = billData.FeeDetails;
                        List<FeeDetailEntity> entityFeeDetails = entity.FeeDetails;
                        for (int i = 0; (i < billFeeDetails.Count) && IsCruxDataModify == false; i++)
                        {
                            if ((billFeeDetails[i].FeeAID != entityFeeDetails[i].FeeAID) ||
                                (billFeeDetails[i].TotalFee != entityFeeDetails[i].TotalFee) ||
                                (billFeeDetails[i].NTotalFee != entityFeeDetails[i].NTotalFee))
                            {
                                IsCruxDataModify = true;
                                break;
                            }
                        }
                    }
                }

                if (IsCruxDataModify == false)
                {
                    if (IsCruxDataModify == false)
                    {
                        // Same count rule as the fee details, applied to the fee-account rows.
                        if ((billData.FeeAccount != null && billData.FeeAccount.Count != entity.FeeAccount.Count))
                        {
                            IsCruxDataModify = true;
                        }
                    }
                }

                if (IsCruxDataModify == false)
                {
                    // Each fee-account row is compared on seven fields, then on its own nested
                    // multi-account list. A break at either level ends the outer loop.
                    if ((billData.FeeAccount != null && entity.FeeAccount != null && billData.FeeAccount.Count == entity.FeeAccount.Count) && (billData.FeeAccount.Count > 0))
                    {
                        List<FeeAccountEntity> billFeeAccount = billData.FeeAccount;
                        List<FeeAccountEntity> entityFeeAccount = entity.FeeAccount;
                        for (int i = 0; (i < billFeeAccount.Count) && IsCruxDataModify == false; i++)
                        {
                            if ((billFeeAccount[i].FeeAID != entityFeeAccount[i].FeeAID) ||
                                (billFeeAccount[i].TotalFee != entityFeeAccount[i].TotalFee) ||
                                (billFeeAccount[i].NTotalFee != entityFeeAccount[i].NTotalFee) ||
                                (billFeeAccount[i].FeeBID != entityFeeAccount[i].FeeBID) ||
                                (billFeeAccount[i].FeePayAID != entityFeeAccount[i].FeePayAID) ||
                                (billFeeAccount[i].TotalInMoney != entityFeeAccount[i].TotalInMoney) ||
                                (billFeeAccount[i].NTotalInMoney != entityFeeAccount[i].NTotalInMoney))
                            {
                                IsCruxDataModify = true;
                                break;
                            }
                            // The nested lists belong to the same index i. They are compared with
                            // the same null, count and position rules as the outer lists.
                            List<FeeMulAccountDetailEntity> billFeeMulAccountDetails = billFeeAccount[i].FeeMulAccountDetails;
                            List<FeeMulAccountDetailEntity> entityFeeMulAccountDetails = entityFeeAccount[i].FeeMulAccountDetails;

                            if (IsCruxDataModify == false)
                            {
                                // A nested count difference breaks the outer row loop at once.
                                if ((billFeeMulAccountDetails != null && billFeeMulAccountDetails.Count != entityFeeMulAccountDetails.Count))
                                {
                                    IsCruxDataModify = true;
                                    break;
                                }
                            }

                            if (IsCruxDataModify == false && (billFeeMulAccountDetails != null && entityFeeMulAccountDetails != null && billFeeMulAccountDetails.Count == entityFeeMulAccountDetails.Count) && (billFeeMulAccountDetails.Count > 0))
                            {
                                // Nested entries are matched by position on pay account and both
                                // amounts.
                                for (int j = 0; (j < billFeeMulAccountDetails.Count) && IsCruxDataModify == false; j++)
                                {
                                    if ((billFeeMulAccountDetails[j].FeePayAID != entityFeeMulAccountDetails[j].FeePayAID) ||
                                        (billFeeMulAccountDetails[j].TotalInMoney != entityFeeMulAccountDetails[j].TotalInMoney) ||
                                        (billFeeMulAccountDetails[j].NTotalInMoney != entityFeeMulAccountDetails[j].NTotalInMoney))
                                    {
                                        IsCruxDataModify = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Index info covers EID, DID and the bill date. This check runs even if a crux
                // change was found above, but only when the method was entered with
                // IsCruxDataModify false.
                if (IsIndexInfoModify == false)
                {
                    if ((billData.EID != entity.EID) || (billData.DID != entity.DID) || (billData.BillDate != entity.BillDate))
                    {
                        IsIndexInfoModify = true;
                    }
                }

                // A changed bill date sets both the index flag and the date flag.
                if (IsBillDateModify == false)
                {
                    if ((billData.BillDate != entity.BillDate))
                    {
                        IsBillDateModify = true;
                    }
                }
            }

            // The detail rows are compared only if no header or collection change was found.
            if (IsCruxDataModify == false)
            {
                List<SaleBillOutputDetailEntity> billDetails = billData.Details;
                List<SaleBillDetailEntity> inputDetails = entity.Details;
                // All serial rows of the stored bill are fetched once, before any null or count
                // test. They are filtered per detail inside the loop below.
                var serialProvider = new SerialProvider();
                IList<TelriDor.Web.Models.Serial.SerialDto> billSerials = serialProvider.GetSerialColumns(new SerialProvider_InParams
                {
                    BillNumberId = billData.BillNumberID.ToString(),
                    billtype = billData.BillType
                });

                // A change is flagged when exactly one side has a detail list. When both are null,
                // nothing is compared.
                if ((billDetails == null && inputDetails != null) || (billDetails != null && inputDetails == null))
                {
                    IsCruxDataModify = true;
                }

                if (IsCruxDataModify == false)
                {
                    if (((billDetails != null && inputDetails != null) && (billDetails.Count != inputDetails.Count)))
                    {
                        IsCruxDataModify = true;
                    }
                }

                if (IsCruxDataModify == false)
                {
                    if (((billDetails != null && inputDetails != null) && (billDetails.Count == inputDetails.Count) && (billDetails.Count > 0)))
                    {
                        // Rows are matched by position, so reordered rows count as a change. The
                        // stored FromBillType is cast to int to compare it with the input field.
                        for (int i = 0; (i < inputDetails.Count) && IsCruxDataModify == false; i++)
                        {
                            if ((billDetails[i].ID != inputDetails[i].ID) ||
                                (billDetails[i].PID != inputDetails[i].PID) ||
                                (billDetails[i].KID != inputDetails[i].KID) ||
                                (billDetails[i].CargoID != inputDetails[i].CargoID) ||
                                (billDetails[i].ItemID != inputDetails[i].ItemId) ||
                                (billDetails[i].GoodsNumber != inputDetails[i].GoodsNumber) ||
                                (billDetails[i].ProduceDate != inputDetails[i].ProduceDate) ||
                                (billDetails[i].ValidDate != inputDetails[i].ValidDate) ||
                                (billDetails[i].Price != inputDetails[i].Price) ||
                                (billDetails[i].NPrice != inputDetails[i].NPrice) ||
                                (billDetails[i].Total != inputDetails[i].Total) ||
                                (billDetails[i].NTotal != inputDetails[i].NTotal) ||
                                (billDetails[i].DiscountPrice != inputDetails[i].DiscountPrice) ||
                                (billDetails[i].NDiscountPrice != inputDetails[i].NDiscountPrice) ||
                                (billDetails[i].DiscountTotal != inputDetails[i].DiscountTotal) ||
                                (billDetails[i].NDiscountTotal != inputDetails[i].NDiscountTotal) ||
                                (billDetails[i].TaxPrice != inputDetails[i].TaxPrice) ||
                                (billDetails[i].NTaxPrice != inputDetails[i].NTaxPrice) ||
                                (billDetails[i].TaxTotal != inputDetails[i].TaxTotal) ||
                                (billDetails[i].NTaxTotal != inputDetails[i].NTaxTotal) ||
                                (billDetails[i].Qty != inputDetails[i].Qty) ||
                                (billDetails[i].MQty != inputDetails[i].MQty) ||
                                (billDetails[i].FloatQty != inputDetails[i].FloatQty) ||
                                (billDetails[i].Discount != inputDetails[i].Discount) ||
                                (billDetails[i].Tax != inputDetails[i].Tax) ||
                                (billDetails[i].TotalFee != inputDetails[i].TotalFee) ||
                                (billDetails[i].NTotalFee != inputDetails[i].NTotalFee) ||
                                (billDetails[i].OrderBillID != inputDetails[i].OrderBillID) ||
                                (billDetails[i].FromBillNumberID != inputDetails[i].FromBillNumberID) ||
                                ((int)billDetails[i].FromBillType != inputDetails[i].FromBillType) ||
                                (billDetails[i].FromBillID != inputDetails[i].FromBillID))
                            {
                                IsCruxDataModify = true;
                                break;
                            }

                            if (!IsCruxDataModify)
                            {
                                #region Check Serials
                                // Input serial text on a row while the stored bill has no serial
                                // rows at all is a change.
                                if (inputDetails[i].Serial.Trim() != "" && billSerials.Count == 0)
                                {
                                    IsCruxDataModify = true;
                                    break;
                                }
                                if (!IsCruxDataModify)
                                {
                                    // The input serial string is split on a single separator
                                    // character. The stored serial rows are selected by the
                                    // detail's ID.
                                    String[] entitySerial = inputDetails[i].Serial.Split(Convert.ToChar("я"));
                                    var tempBillSerial = billSerials.Where(item => (item.BillDetailID == inputDetails[i].ID)).ToList();
                                    // A blank input serial on a row that has stored serials is a
                                    // change. The opposite case is checked next.
                                    if (inputDetails[i].Serial.Trim() == "" && tempBillSerial.Count > 0)
                                    {
                                        IsCruxDataModify = true;
                                        break;
                                    }
                                    if (!IsCruxDataModify)
                                    {
                                        if (inputDetails[i].Serial.Trim() != "" && tempBillSerial.Count == 0)
                                        {
                                            IsCruxDataModify = true;
                                            break;
                                        }
                                    }
                                    // Only the first stored serial row for the detail is used. Its
                                    // string is split on the same separator as the input.
                                    if (tempBillSerial.Count > 0)
                                    {
                                        var tempBillSerial1 = tempBillSerial[0].Serial.Split(Convert.ToChar("я"));

                                        // A different number of serial tokens is a change.
                                        if (!IsCruxDataModify) { if (entitySerial.Count() != tempBillSerial1.Count()) { IsCruxDataModify = true; } }
                                        if (!IsCruxDataModify)
                                        {
                                            // Each stored token only has to appear somewhere in
                                            // the input, so order is ignored. For example, input
                                            // "A", "B" against stored "B", "A" is not flagged.
                                            for (int j = 0; (j < tempBillSerial1.Count()) && !IsCruxDataModify; j++)
                                            {
                                                if (!entitySerial.Contains(tempBillSerial1[j]))
                                                {
                                                    IsCruxDataModify = true; break;
                                                }
                                            }
                                        }
                                    }
                                }
                                #endregion Check Serials
                            }

                        }

                    }
                }
            }
        }


        /// <summary>不能存在日结后全面修改发票引起的账套期间内销售明细表金额变化</summary>
        public void canNotModifyTotalAfterInvoice(SaleBill_LoadBillOutputEntity billData, SaleBillEntity entity, int makeOutMode, string promptbillcode, ref string showError)
        {
            // The message is cleared before delegating, so a stale value cannot be read as a
            // refusal. Pass treats any non-empty message as one.
            showError = string.Empty;

            IfInvoiceValidModify(billData, entity, makeOutMode, promptbillcode, ref showError);
        }

        /// <summary>销售单不能存在已结算后修改引起资金期间表金额变化</summary>
        public void canNotModifyTotalAfterSettled(SaleBill_LoadBillOutputEntity billData, SaleBillEntity entity, string promptbillcode, ref string showError)
        {
            // Same contract as the invoice check: an empty message on return means the settled
            // bill may be modified.
            showError = string.Empty;
            ifSettleBillInvalidModify(billData, entity, promptbillcode, ref showError);
        }

        /// <summary>
        /// There are two paths. Ordinary posting runs inside one transaction and may stop early for
        /// audit confirmation. The full-modify path (IsAllModify) applies existence, settlement and
        /// invoice rules, then delegates to AllModifyPass. Validation failures come back as a
        /// BillHandleResult. Other exceptions are rethrown after rollback.
        /// </summary>
        public BillHandleResult Pass(SaleBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // Assigned before any other work, because SaveCore, PassCore and the audit mapping
            // read the bill from this property.
            SaleBillEntity = entity;



            // This stays NoNeedAudit on the full-modify path, which never queries the status.
            IfAuditStatus ifaudit = IfAuditStatus.NoNeedAudit;
            
            if (!entity.IsAllModify)
            {
                // The audit provider is resolved with an empty name and used both for the status
                // query and for Verify below.
                var service = IocInstance.Resolve<IBillAuditingProvider>("");
                // The status is read on a separate short-lived context, outside the posting
                // transaction.
                using (var Createdb = DbContextFacotry.Create())
                {
                    var querystatusdto = new QueryBillStatusDto()
                    {
                        BillnumberID = SaleBillEntity.BillNumberId,
                        BillType = SaleBillEntity.BillType
                    };
                    ifaudit = service.QueryBillStatus(Createdb, querystatusdto);
                    SaleBillEntity.IfAudit = ifaudit;
                    // The entity records both TurnDown and NoNeedAudit as NoNeedAudit. The local
                    // ifaudit keeps the raw value, so a turned-down bill is still verified below,
                    // because only AuditedPass skips verification.
                    if (ifaudit == IfAuditStatus.TurnDown || ifaudit == IfAuditStatus.NoNeedAudit)
                    {
                        SaleBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
                    }
                }
                string alert = string.Empty;
                //过账
                //开启事务
                using (IDbContext iDbContext = IDbContext = DbContextFacotry.Create())
                {
                    iDbContext.BeginTransaction();
                    try
                    {
                        // When either limit setting is on, the bill is saved inside the
                        // transaction. A later rollback undoes the save, but the audit-confirm
                        // commit below keeps it.
                        if (LimitSetting.LIMIT_SALE_BILL || LimitSetting.LIMIT_SALE_MODIFY) { SaveCore(true); }
                        if (ifaudit != IfAuditStatus.AuditedPass)
                        {
                            // The mapping is built on every call. The user-defined index and
                            // detail data are copied by hand after mapping.
                            var config = new MapperConfiguration(configExpression =>
                            {
                                configExpression.CreateMap<SaleBillEntity, AuditingReasonParams>();
                                configExpression.CreateMap<SaleBillDetailEntity, AuditingReasonDetailsParams>();

                            });
                            var mapper = config.CreateMapper();
                            AuditingReasonParams paramsVM = mapper.Map<AuditingReasonParams>(SaleBillEntity);
                            paramsVM.UserDefineIndex = this.SaleBillEntity.UserDefineIndex;
                            paramsVM.UserDefineDetail = this.SaleBillEntity.UserDefineDetail;
                            var verifyResult = service.Verify(paramsVM);
                            // An error verdict is thrown as BillHandleResultException. The catch
                            // below rolls back and returns its result.
                            if (verifyResult.Result(AuditingResult.Error))
                            {
                                throw new BillHandleResultException(new BillHandleResult()
                                {
                                    BillNumberid = SaleBillEntity.BillNumberId,
                                    Message = verifyResult.Msg,
                                    Type = MsgType.WithError
                                });
                            }
                            // On an audit-confirm verdict, the transaction is committed without
                            // posting. A NotFinished result is returned with the verify message as
                            // metadata, and its text reports the bill as saved.
                            if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                            {
                                iDbContext.Commit();
                                return new BillHandleResult()
                                {
                                    BillNumberid = SaleBillEntity.BillNumberId,
                                    State = BillHandleState.NotFinished,
                                    Type = MsgType.WithAuditConfirm,
                                    MetaData = verifyResult.Msg,
                                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                                };
                            }
                            else
                            {
                                // When no error and no confirmation is required, the stored audit
                                // status is set to NoNeedAudit inside the same transaction, so a
                                // rollback also undoes it.
                                var updateDto = new BillAuditUpdateDto()
                                {
                                    BillnumberID = SaleBillEntity.BillNumberId,
                                    BillType = SaleBillEntity.BillType,
                                    UpdateStatus = IfAuditStatus.NoNeedAudit
                                };
                                service.UpdateBillIfAudit(iDbContext, updateDto);
                            }
                        }

                        // The bill is posted and post-posting handling runs before the single
                        // commit. Any alert text filled in by PassCore is appended to the success
                        // message.
                        PassCore(ref alert);
                        AfterPassHandle(false);
                        iDbContext.Commit();
                    }
                    catch (BillHandleResultException e)
                    {
                        // Validation failures are returned as results, not thrown, after the whole
                        // transaction is undone.
                        iDbContext.Rollback();
                        return e.HandleResult;
                    }
                    catch (Exception e)
                    {
                        // Any other failure also rolls back everything, including a save from
                        // SaveCore, before being rethrown.
                        iDbContext.Rollback();
                        throw e;
                    }
                }
                return new BillHandleResult()
                {
                    BillNumberid = SaleBillEntity.BillNumberId,
                    BillCode = entity.BillCode,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) + "\n" + alert
                };
            }
            else
            {
                // This is the full-modify path. It runs with no transaction here and no
                // audit-status query.
                Int32 makeOutMode = 0;
                String settlementBillCode = String.Empty;
                String invoiceBillCode = String.Empty;
                Boolean isSettleBillInvalid = false;
                // A false return means the bill no longer exists. The ref outputs give the
                // make-out mode and the codes of settling and invoicing bills, which are empty
                // when there are none.
                isSettleBillInvalid = IfBillExists(entity, ref makeOutMode, ref settlementBillCode, ref invoiceBillCode);
                if (!isSettleBillInvalid)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = SaleBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = String.Format("单据{0}已不存在，不能审核过账！", SaleBillEntity.BillCode)
                    };
                }

                // If there is no config, all four switches stay 0, which means index-only checks
                // for a settled or invoiced bill.
                Galbenia.Web.Script.IHashObject configvalue = this.GetConfig(entity);
                Int32 billsettlementmodify = 0;
                Int32 billsettlementmodifyoption = 0;
                Int32 billinvoicemodify = 0;
                Int32 billinvoicemodifyoption = 0;
                if (configvalue != null)
                {
                    billsettlementmodify = configvalue.GetValue<Int32>("billsettlementmodify");
                    billsettlementmodifyoption = configvalue.GetValue<Int32>("billsettlementmodifyoption");
                    billinvoicemodify = configvalue.GetValue<Int32>("billinvoicemodify");
                    billinvoicemodifyoption = configvalue.GetValue<Int32>("billinvoicemodifyoption");
                }

                // Switch meaning, as shown by the branches here and below. With modify at 0, only
                // the index check runs. With modify at 1 and option at 0, totals are checked. With
                // both at 1, a settled bill is refused outright.
                if ((billsettlementmodify == 1) && (billsettlementmodifyoption == 1) && (settlementBillCode != String.Empty))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = SaleBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = String.Format("单据{0}已被收款单【{1}】等结算，请取消结算后再执行全面修改！", SaleBillEntity.BillCode, settlementBillCode)
                    };
                }
                // The same switch scheme applies to invoices. Both switches at 1 refuse any
                // invoiced bill.
                if ((billinvoicemodify == 1) && (billinvoicemodifyoption == 1) && (invoiceBillCode != String.Empty))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = SaleBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = String.Format("单据{0}已开销售发票【{1}】等，请取消开票后再执行全面修改！", SaleBillEntity.BillCode, invoiceBillCode)
                    };
                }

                // The bill is marked as a modified audit bill before the comparison. The flag is
                // set even if a later check refuses the change.
                SaleBillEntity.ModifyAuditBill = 1;
                // The stored copy is loaded on its own context and serves as the baseline for
                // every check below.
                SaleBill_LoadBillOutputEntity billData = LoadBill(entity.BillNumberId);
                Boolean isCruxDataModify = false;
                Boolean isIndexInfoModify = false;
                Boolean isBillDateModify = false;
                String showError = String.Empty;
                // The settlement check runs first. An error from it returns before the invoice
                // check runs.
                if (settlementBillCode != String.Empty)
                {
                    if (billsettlementmodify == 0)
                    {
                        this.ModifyIndexCheck("收款单", billData, entity, settlementBillCode, ref showError);
                    }
                    else if ((billsettlementmodifyoption == 0))
                    {
                        this.canNotModifyTotalAfterSettled(billData, entity, settlementBillCode, ref showError);
                    }

                    // Any non-empty message from the chosen check refuses the modification.
                    if (showError != String.Empty)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = entity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = showError
                        };
                    }
                }
                // Same pattern for invoices. The total check also receives the make-out mode from
                // IfBillExists.
                if (invoiceBillCode != string.Empty)
                {
                    if (billinvoicemodify == 0)
                    {
                        this.ModifyIndexCheck("销售发票", billData, entity, invoiceBillCode, ref showError);
                    }
                    else if (billinvoicemodifyoption == 0)
                    {
                        this.canNotModifyTotalAfterInvoice(billData, entity, makeOutMode, invoiceBillCode, ref showError);
                    }

                    if (showError != String.Empty)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = entity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = showError
                        };
                    }
                }

                // All three flags start false, so every comparison in ifIsCruxDataModify runs.
                this.ifIsCruxDataModify(billData, entity, ref isCruxDataModify, ref isIndexInfoModify, ref isBillDateModify);
                String allModifyPassInfoAll = String.Empty;
                // The crux flag is stored on the entity as well as passed directly, so
                // AllModifyPass and the code it calls can read it.
                entity.IsCruxDataModify = isCruxDataModify;
                BillHandleResult result = AllModifyPass(entity, isCruxDataModify, isIndexInfoModify, ref allModifyPassInfoAll);
                // A non-null result from AllModifyPass is returned as is. Null means success, and
                // the info text it produced is appended to the success message.
                if (result != null)
                {
                    return result;
                }
                else
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = SaleBillEntity.BillNumberId,
                        BillCode = entity.BillCode,
                        Type = MsgType.WithOk,
                        Message = String.Format("编号为：{0}的单据过账成功！", entity.BillCode + "\n" + allModifyPassInfoAll)
                    };
                }
            }
        }

        /// <summary>
        /// This posts an already-audited bill inside one transaction. It skips the status query,
        /// the limit save and verification.
        /// </summary>
        public BillHandleResult PassAudit(SaleBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            //开启事务
            using (IDbContext iDbContext = IDbContext = DbContextFacotry.Create())
            {
                iDbContext.BeginTransaction();
                try
                {

                    // The bill is assigned inside the try, so PassAuditCore reads it together with
                    // the shared context set above.
                    this.SaleBillEntity = entity;

                    PassAuditCore();
                    iDbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    iDbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception e)
                {
                    iDbContext.Rollback();
                    throw e;
                }
                return new BillHandleResult()
                {
                    BillNumberid = SaleBillEntity.BillNumberId,
                    BillCode = entity.BillCode,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };
            }
        }


        /// <summary>
        /// This opens and disposes its own context, so the stored copy is read outside any caller
        /// transaction.
        /// </summary>
        public SaleBill_LoadBillOutputEntity LoadBill(long billNumberID)
        {
            SaleBill_LoadBillOutputEntity output = new SaleBill_LoadBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                output = this.LoadBillDataSoure(billNumberID, output, db);
            }
            return output;
        }
        /// <summary>
        /// This reuses the caller's context and leaves disposing it to the caller, so many bills
        /// can be read on one connection.
        /// </summary>
        public SaleBill_LoadBillOutputEntity BacthPrintBill(long billNumberID, IDbContext db)
        {
            SaleBill_LoadBillOutputEntity output = new SaleBill_LoadBillOutputEntity();
            output = this.LoadBillDataSoure(billNumberID, output, db);
            return output;
        }
        /// <summary>
        /// The stored bill is read in order: header, details, fee details, fee accounts, then one
        /// extra query per fee-account row for its multi-account details. The bill type for the fee
        /// queries comes from the loaded header, not from the constant below.
        /// </summary>
        private SaleBill_LoadBillOutputEntity LoadBillDataSoure(long billNumberID, SaleBill_LoadBillOutputEntity outputEntity, IDbContext db)
        {
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@billNumberID", billNumberID);
            p.Add("@BillType", TelriDor.Web.Models.BillType.SALE_VCHTYPE);
            // Only billNumberID is sent. A missing header throws MessageException, so no partial
            // bill is returned.
            var bill = db.Query<SaleBill_LoadBillOutputEntity>("[Web_Stat_SaleBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
            if (bill == null) throw new MessageException("单据不存在");
            outputEntity = bill;

            var billDetails = db.Query<SaleBillOutputDetailEntity>("[Web_Stat_SaleBillDetailDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
            outputEntity.Details = billDetails;

            var fd = db.Query<FeeDetailEntity>("[Web_QueryBillFeeDetails]", new { billNumberID = billNumberID, billtype = (int)outputEntity.BillType }, commandType: CommandType.StoredProcedure).ToList();
            outputEntity.FeeDetails = fd;

            var feeAccount = db.Query<FeeAccountEntity>("[Web_QueryBillFeeAccount]", new { billNumberID = billNumberID, billtype = (int)outputEntity.BillType }, commandType: CommandType.StoredProcedure).ToList();
            outputEntity.FeeAccount = feeAccount;
            // Each fee-account row gets its nested list attached here, and ifIsCruxDataModify
            // compares it.
            foreach (var item in outputEntity.FeeAccount)
            {
                var feeMulAccountDetails = db.Query<FeeMulAccountDetailEntity>("[Web_QueryBillFeeMulAccountDetail]", new { FeeAccountID = item.FeeAccountID }, commandType: CommandType.StoredProcedure).ToList();
                item.FeeMulAccountDetails = feeMulAccountDetails;
            }
            return outputEntity;
        }
        /// <summary>
        /// This loads only the header and detail rows of the pre-promotion bill, through separate
        /// procedures. Fee details and fee accounts stay unset.
        /// </summary>
        public SaleBill_LoadBillOutputEntity LoadBeforePromoBill(long BeforePromoBillnumberID)
        {
            SaleBill_LoadBillOutputEntity output = new SaleBill_LoadBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@billNumberID", BeforePromoBillnumberID);
                p.Add("@BillType", TelriDor.Web.Models.BillType.SALE_VCHTYPE);
                // The header is taken with FirstOrDefault and assigned with no existence check,
                // unlike LoadBillDataSoure.
                var bill = db.Query<SaleBill_LoadBillOutputEntity>("[Web_Stat_LoadBeforePromoSaleBillQuery]", new { billNumberID = BeforePromoBillnumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();

                output = bill;

                var billDetails = db.Query<SaleBillOutputDetailEntity>("[Web_Stat_LoadBeforePromoSaleBillDetailDraftQuery]", new { billNumberID = BeforePromoBillnumberID }, commandType: CommandType.StoredProcedure).ToList();
                output.Details = billDetails;
            }
            return output;
        }

    }
}
