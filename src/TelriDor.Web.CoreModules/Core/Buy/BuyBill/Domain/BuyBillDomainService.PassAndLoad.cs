/*
 * Posts purchase bills in two ways and loads stored bills for comparison and printing. For an
 * ordinary post, Pass reads the audit status, optionally saves the bill, verifies audit rules, and
 * then posts and commits, all in one transaction held on the instance IDbContext field. For an
 * all-modify post, Pass loads the stored bill with LoadBill and uses ifIsCruxDataModify to compare
 * it with the submitted bill field by field. It then rejects the change when linked fee, payment
 * or invoice bills and the bill configuration forbid it, and otherwise hands off to AllModifyPass.
 * RevokeAuditBill runs a stored procedure and turns its return codes into results. LoadBill and
 * BacthPrintBill share LoadBillDataSoure and differ only in who owns the database context.
 */
using System;
using System.Transactions;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;
using TelriDor.Web.Logger;
using JalviTec.ORM;
using System.Linq;
using System.Collections.Generic;
using TelriDor.Web.Models.Auditing;
using AutoMapper;
using TelriDor.Web.BillPublicService.Auditing;
using Newtonsoft.Json;
using Dapper;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Models.Bill;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    /// <summary>
    /// 采购单--业务服务步骤
    /// </summary>
    public partial class BuyBillDomainService : IBuyBillDomainService, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// 判断【是否核心数据修改】
        /// </summary>
        public void ifIsCruxDataModify(BuyBill_LoadBillEntity billData, BuyBillEntity entity, ref bool IsCruxDataModify, ref bool IsIndexInfoModify, ref bool IsBillDateModify)
        {
            // The header, settlement, fee and index comparisons run only when the caller passes
            // IsCruxDataModify as false. IsIndexInfoModify and IsBillDateModify are set only
            // inside this block and are never reset to false, so callers start them at false, as
            // Pass does.
            if (IsCruxDataModify == false)
            {
                //修改单据--判断是否核心数据修改
                //先比较明细和核算账的核心字段
                bool isBCruxDataModify = billData.CID != entity.CID ||
                                            billData.BID != entity.BID ||
                                            billData.DealBID != entity.DealBID ||
                                            billData.TotalMoney != entity.TotalMoney ||
                                            billData.NTotalMoney != entity.NTotalMoney ||
                                            billData.TotalInMoney != entity.TotalInMoney ||
                                            billData.NTotalInMoney != entity.NTotalInMoney ||
                                            billData.PreferenceMoney != entity.PreferenceMoney ||
                                            billData.NPreferenceMoney != entity.NPreferenceMoney ||
                                            billData.FeeTotalInMoney != entity.FeeTotalInMoney ||
                                            billData.NFeeTotalInMoney != entity.NFeeTotalInMoney ||
                                            billData.TotalFee != entity.TotalFee ||
                                            billData.NTotalFee != entity.NTotalFee ||
                                            billData.AID != entity.AID;

                // A difference in CID, BID, DealBID, AID or any header money field marks the bill
                // as changed. Each money field is compared together with its N-prefixed twin.
                if (isBCruxDataModify)
                {
                    IsCruxDataModify = true;
                }

                #region --同时判断【统一结算】付款账户不匹配的情况
                // Count rule: a change is flagged when nothing is stored but more than one account
                // is submitted, or when accounts are stored but none are submitted. With no stored
                // list and exactly one submitted account, this check passes, and the pairwise
                // check below is skipped because it needs a stored list. entity.MultAType must be
                // non-null here.
                if (IsCruxDataModify == false)
                {
                    //判断笔数
                    if ((billData.MultAType == null && entity.MultAType.Count > 1) || (billData.MultAType != null && entity.MultAType.Count < 1))
                    {
                        IsCruxDataModify = true;
                    }

                    if (IsCruxDataModify == false && billData.MultAType != null && billData.MultAType.Count != entity.MultAType.Count)
                    {
                        IsCruxDataModify = true;
                    }
                }

                // Accounts are matched by position, not by AID. Stored [A1 100, A2 50] against
                // submitted [A2 50, A1 100] differs at index 0 and counts as a change, even though
                // the amounts are split the same way.
                if (IsCruxDataModify == false && billData.MultAType != null && billData.MultAType.Count == entity.MultAType.Count && billData.MultAType.Count > 0)
                {
                    //判断具体的账户和金额匹配Σ(っ °Д °;)っ
                    List<ATypeDetailEntity> multATypeDB = billData.MultAType;
                    List<ATypeDetailEntity> multATypeInput = entity.MultAType;

                    for (int i = 0; i < multATypeDB.Count && IsCruxDataModify == false; i++)
                    {
                        //当前记录不相等则统一结算互相占用金额不相等修改
                        if ((multATypeDB[i].AID != multATypeInput[i].AID) ||
                            (multATypeDB[i].TotalInMoney != multATypeInput[i].TotalInMoney) ||
                            (multATypeDB[i].NTotalInMoney != multATypeInput[i].NTotalInMoney))
                        {
                            IsCruxDataModify = true;
                            break;
                        }
                    }
                }
                #endregion


                //多方单位付款数据比较
                if (IsCruxDataModify == false)
                {
                    // A null stored FeeDetails list skips both fee-detail checks, so any submitted
                    // fee details are then not compared at all.
                    if (IsCruxDataModify == false && billData.FeeDetails != null && billData.FeeDetails.Count != entity.FeeDetails.Count)
                    {
                        IsCruxDataModify = true;
                    }
                }

                // Fee details are paired by index and must agree on FeeAID and both fee amounts.
                if (IsCruxDataModify == false && billData.FeeDetails != null && billData.FeeDetails.Count == entity.FeeDetails.Count && billData.FeeDetails.Count > 0)
                {
                    List<FeeDetailEntity> feeDetailDB = billData.FeeDetails;
                    List<FeeDetailEntity> feeDetailInput = entity.FeeDetails;

                    for (int i = 0; i < feeDetailDB.Count && IsCruxDataModify == false; i++)
                    {

                        //当前记录不相等则多方付款资料金额不相等修改
                        if ((feeDetailDB[i].FeeAID != feeDetailInput[i].FeeAID) ||
                            (feeDetailDB[i].TotalFee != feeDetailInput[i].TotalFee) ||
                            (feeDetailDB[i].NTotalFee != feeDetailInput[i].NTotalFee))
                        {
                            IsCruxDataModify = true;
                            break;
                        }
                    }
                }

                //各方费用核算账与费用账户分摊
                if (IsCruxDataModify == false)
                {
                    if (IsCruxDataModify == false && billData.FeeAccount != null && billData.FeeAccount.Count != entity.FeeAccount.Count)
                    {
                        IsCruxDataModify = true;
                    }
                }

                // Fee accounts are paired by index. When an entry's own fields all match, its
                // FeeMulAccountDetails sub-list is compared the same way: count first, then
                // position by position. A null stored sub-list skips that sub-check.
                if (IsCruxDataModify == false && billData.FeeAccount != null && billData.FeeAccount.Count == entity.FeeAccount.Count && billData.FeeAccount.Count > 0)
                {
                    List<FeeAccountEntity> SHFeeAccountDB = billData.FeeAccount;
                    List<FeeAccountEntity> SHFeeAccountInput = entity.FeeAccount;

                    for (int i = 0; i < SHFeeAccountDB.Count && IsCruxDataModify == false; i++)
                    {
                        //当前记录不相等则金额不相等修改
                        if ((SHFeeAccountDB[i].FeeAID != SHFeeAccountInput[i].FeeAID) ||
                            (SHFeeAccountDB[i].TotalFee != SHFeeAccountInput[i].TotalFee) ||
                            (SHFeeAccountDB[i].NTotalFee != SHFeeAccountInput[i].NTotalFee) ||
                            (SHFeeAccountDB[i].FeeBID != SHFeeAccountInput[i].FeeBID) ||
                            (SHFeeAccountDB[i].FeePayAID != SHFeeAccountInput[i].FeePayAID) ||
                            (SHFeeAccountDB[i].TotalInMoney != SHFeeAccountInput[i].TotalInMoney) ||
                            (SHFeeAccountDB[i].NTotalInMoney != SHFeeAccountInput[i].NTotalInMoney))
                        {
                            IsCruxDataModify = true;
                            break;
                        }
                        else
                        {
                            List<FeeMulAccountDetailEntity> SHFeeMulAccountDB = SHFeeAccountDB[i].FeeMulAccountDetails;
                            List<FeeMulAccountDetailEntity> SHFeeMulAccountInput = SHFeeAccountInput[i].FeeMulAccountDetails;

                            if (IsCruxDataModify == false && SHFeeMulAccountDB != null && SHFeeMulAccountDB.Count != SHFeeMulAccountInput.Count)
                            {
                                IsCruxDataModify = true;
                                // This break leaves the outer fee-account loop directly.
                                break;
                            }

                            if (IsCruxDataModify == false && SHFeeMulAccountDB != null && SHFeeMulAccountDB.Count == SHFeeMulAccountInput.Count &&
                                 SHFeeMulAccountDB.Count > 0)
                            {
                                for (int x = 0; x < SHFeeMulAccountDB.Count && IsCruxDataModify == false; x++)
                                {

                                    if ((SHFeeMulAccountDB[x].FeePayAID != SHFeeMulAccountInput[x].FeePayAID) ||
                                        (SHFeeMulAccountDB[x].TotalInMoney != SHFeeMulAccountInput[x].TotalInMoney) ||
                                        (SHFeeMulAccountDB[x].NTotalInMoney != SHFeeMulAccountInput[x].NTotalInMoney))
                                    {
                                        IsCruxDataModify = true;
                                        // This break leaves only the inner loop; the outer loop
                                        // then stops through its IsCruxDataModify condition.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Index information counts as changed when EID, DID or the bill date differ. This
                // check runs even if a crux change was already found above, so a date change sets
                // both this flag and IsBillDateModify. BillDate is read through the
                // BillBase_IndexModel view of the stored bill.
                if (entity.EID != billData.EID || entity.DID != billData.DID || ((BillBase_IndexModel)billData).BillDate != entity.BillDate)
                {
                    IsIndexInfoModify = true;
                }


                if (((BillBase_IndexModel)billData).BillDate != entity.BillDate)
                {
                    IsBillDateModify = true;
                }
            }

            //比较明细
            if (IsCruxDataModify == false)
            {
                //从数据库取出
                List<BuyBill_LoadBill_DetailEntity> myEntitydb = billData.Details;
                // The detail comparison is skipped entirely once any earlier check, or the caller,
                // has set the flag.
                List<BuyBillEntityDetail> inputDetails = entity.Details;

                // Serial rows for the whole bill are loaded once, by bill number and bill type.
                // They are then filtered per detail line below by BillDetailID.
                TelriDor.Web.BillPublicService.Serial.SerialProvider serialProvider = new TelriDor.Web.BillPublicService.Serial.SerialProvider();
                IList<TelriDor.Web.Models.Serial.SerialDto> myEntitySerial = serialProvider.GetSerialColumns(new SerialProvider_InParams
                {
                    BillNumberId = ((BillBase_IndexModel)billData).BillNumberID.ToString(),
                    billtype = ((BillBase_IndexModel)billData).BillType
                });

                // Exactly one of the two detail lists being null counts as a change. When both are
                // null, every detail check below is passed.
                if ((myEntitydb == null && inputDetails != null) || (myEntitydb != null && inputDetails == null))
                {
                    IsCruxDataModify = true;
                }

                if (IsCruxDataModify == false && myEntitydb != null && inputDetails != null && myEntitydb.Count != inputDetails.Count)
                {
                    IsCruxDataModify = true;
                }

                // Detail lines are paired by index and must agree on ID and every listed field:
                // identifiers, dates, prices, totals, quantities, discount, tax, fees and
                // source-bill links. Reordering the lines therefore counts as a change. ID is read
                // through the BillBase_DetailsModel view.
                if (IsCruxDataModify == false && myEntitydb != null && inputDetails != null && myEntitydb.Count == inputDetails.Count && myEntitydb.Count > 0)
                {
                    for (int i = 0; i < inputDetails.Count && IsCruxDataModify == false; i++)
                    {

                        if ((((BillBase_DetailsModel)myEntitydb[i]).ID != inputDetails[i].ID) ||
                            (myEntitydb[i].PID != inputDetails[i].PID) ||
                            (myEntitydb[i].KID != inputDetails[i].KID) ||
                            (myEntitydb[i].CargoID != inputDetails[i].CargoID) ||
                            (myEntitydb[i].ItemID != inputDetails[i].ItemID) ||
                            (myEntitydb[i].GoodsNumber != inputDetails[i].GoodsNumber) ||
                            (myEntitydb[i].ProduceDate != inputDetails[i].ProduceDate) ||
                            (myEntitydb[i].ValidDate != inputDetails[i].ValidDate) ||
                            (myEntitydb[i].Price != inputDetails[i].Price) ||
                            (myEntitydb[i].NPrice != inputDetails[i].NPrice) ||
                            (myEntitydb[i].Total != inputDetails[i].Total) ||
                            (myEntitydb[i].NTotal != inputDetails[i].NTotal) ||
                            (myEntitydb[i].DiscountPrice != inputDetails[i].DiscountPrice) ||
                            (myEntitydb[i].NDiscountPrice != inputDetails[i].NDiscountPrice) ||
                            (myEntitydb[i].DiscountTotal != inputDetails[i].DiscountTotal) ||
                            (myEntitydb[i].NDiscountTotal != inputDetails[i].NDiscountTotal) ||
                            (myEntitydb[i].TaxPrice != inputDetails[i].TaxPrice) ||
                            (myEntitydb[i].NTaxPrice != inputDetails[i].NTaxPrice) ||
                            (myEntitydb[i].TaxTotal != inputDetails[i].TaxTotal) ||
                            (myEntitydb[i].NTaxTotal != inputDetails[i].NTaxTotal) ||
                            (myEntitydb[i].Qty != inputDetails[i].Qty) ||
                            (myEntitydb[i].MQty != inputDetails[i].MQty) ||
                            (myEntitydb[i].FloatQty != inputDetails[i].FloatQty) ||
                            (myEntitydb[i].Discount != inputDetails[i].Discount) ||
                            (myEntitydb[i].Tax != inputDetails[i].Tax) ||
                            (myEntitydb[i].TotalFee != inputDetails[i].TotalFee) ||
                            (myEntitydb[i].NTotalFee != inputDetails[i].NTotalFee) ||
                            (myEntitydb[i].OrderBillID != inputDetails[i].OrderBillID) ||
                            (myEntitydb[i].FromBillNumberID != inputDetails[i].FromBillNumberID) ||
                            (myEntitydb[i].FromBillID != inputDetails[i].FromBillID) ||
                            (myEntitydb[i].FromBillType != inputDetails[i].FromBillType)
                            )
                        {
                            IsCruxDataModify = true;
                            break;
                        }


                        if (IsCruxDataModify == false)
                        {
                            // A non-blank submitted serial counts as a change when the bill has no
                            // stored serial rows at all. Each submitted detail's Serial is
                            // expected to be non-null, since Trim is called on it.
                            if (inputDetails[i].Serial.Trim() != "" && myEntitySerial.Count == 0)
                            {
                                IsCruxDataModify = true;
                                break;
                            }
                        }

                        if (IsCruxDataModify == false)
                        {
                            //与数据库的序列号进行比较
                            //传入序列号
                            var serialArray = inputDetails[i].Serial.Split(Convert.ToChar("я"));

                            //查询出来的单据信息
                            var myBillSerialColumns = myEntitySerial.Where(item => item.BillDetailID == inputDetails[i].ID).ToList();

                            //如果传入序列号为空，检索出来数据不为0，则不匹配
                            if (inputDetails[i].Serial.Trim() == "" && myBillSerialColumns.Count > 0)
                            {
                                IsCruxDataModify = true;
                                break;
                            }

                            if (IsCruxDataModify == false)
                            {
                                if (inputDetails[i].Serial.Trim() != "" && myBillSerialColumns.Count == 0)
                                {
                                    IsCruxDataModify = true;
                                    break;
                                }
                            }

                            // Only the first stored row for the detail is read, and its Serial is
                            // split with the same separator.
                            if (myBillSerialColumns.Count > 0)
                            {
                                var myEntitySerialArray = myBillSerialColumns[0].Serial.Split(Convert.ToChar("я"));
                                // The length check and the containment loop together compare
                                // serials without regard to order, so stored S1яS2 matches
                                // submitted S2яS1. Duplicates are not counted: stored S1яS1
                                // against submitted S1яS2 has equal length and every stored value
                                // is found, so no change is flagged.
                                if (IsCruxDataModify == false)
                                {
                                    if (serialArray.Count() != myEntitySerialArray.Count())
                                    {
                                        IsCruxDataModify = true;
                                    }
                                }

                                if (IsCruxDataModify == false)
                                {
                                    for (var x = 0; x < myEntitySerialArray.Count() && IsCruxDataModify == false; x++)
                                    {
                                        if (!serialArray.Contains<string>(myEntitySerialArray[x]))
                                        {
                                            IsCruxDataModify = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                    }//for

                }

            }


        }

        /// <summary>
        /// Runs the after-invoice total check. makeOutMode and the invoice code go straight to
        /// IfInvoiceValidModify, which reports any blocked change through showError.
        /// </summary>
        public void canNotModifyTotalAfterInvoice(BuyBill_LoadBillEntity billData, BuyBillEntity entity, int makeOutMode, string promptbillcode, ref string showError)
        {
            // Clearing first means that a non-empty showError after the call comes from this check
            // alone, which is what Pass tests.
            showError = String.Empty;


            IfInvoiceValidModify(billData, entity, makeOutMode, promptbillcode, ref showError);

        }

        /// <summary>
        /// Settlement counterpart of canNotModifyTotalAfterInvoice: it clears showError, then lets
        /// ifSettleBillInvalidModify fill it when the settled bill's totals may not change.
        /// </summary>
        public void canNotModifyTotalAfterSettled(BuyBill_LoadBillEntity billData, BuyBillEntity entity, string promptbillcode, ref string showError)
        {
            showError = String.Empty;
            ifSettleBillInvalidModify(billData, entity, promptbillcode, ref showError);
        }

        /// <summary>
        /// 【全面修改过账】
        /// 采购单--最终的业务操作--过账--插拔模板A扩展
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(BuyBillEntity entity)
        {
            // A null entity is rejected before any database work starts.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // The bill is kept on the instance because the later steps (SaveCore, PassCore and the
            // after-pass handlers) take no bill argument. This method also reads the bill back
            // through this field.
            this.BuyBillEntity = entity;

            // Ordinary post path: one transaction covers the optional save, the audit
            // verification, the status update and the posting.
            if (!entity.IsAllModify)
            {
                // status keeps the raw database value for the AuditedPass test below. The entity's
                // IfAudit gets an adjusted value instead: both NoNeedAudit and TurnDown are
                // presented as OriginalDraft.
                IfAuditStatus status = IfAuditStatus.OriginalDraft;
                var Provider = TelriDor.Web.FrameWorks.IocInstance.Resolve<IBillAuditingProvider>();
                // The status is read through its own short-lived context, outside the posting
                // transaction opened next.
                using (IDbContext db = DbContextFacotry.Create())
                {
                    status = Provider.QueryBillStatus(db, new QueryBillStatusDto() { BillnumberID = this.BuyBillEntity.BillNumberId, BillType = this.BuyBillEntity.BillType });

                    this.BuyBillEntity.IfAudit = status;
                    //已审核(1) 审核中(4) 审核不通过(3)

                    if (status == IfAuditStatus.NoNeedAudit || status == IfAuditStatus.TurnDown)
                    {
                        this.BuyBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                }

                // The context is also stored on this.IDbContext so the helper steps below join the
                // same transaction. It is disposed when the using block ends.
                using (IDbContext IDbContext = this.IDbContext = DbContextFacotry.Create())
                {
                    this.IDbContext.BeginTransaction();

                    try
                    {
                        //如果存在修改限制才调用保存方法
                        if ((TelriDor.Web.Config.LimitSetting.LIMIT_BUY_BILL || TelriDor.Web.Config.LimitSetting.LIMIT_BUY_MODIFY) && !entity.IfSkipSave)
                        {
                            // The save happens only when a buy-bill limit setting is on and the
                            // caller did not ask to skip it. It runs inside the transaction, so a
                            // later rollback undoes it too.
                            this.SaveCore(true);
                        }

                        // A bill whose stored status is already AuditedPass skips verification and
                        // goes straight to posting.
                        if (status != IfAuditStatus.AuditedPass)
                        {
                            // Bill and detail fields are mapped into the auditing parameters by
                            // matching names. The user-defined index and detail data are then
                            // copied explicitly.
                            var config = new AutoMapper.MapperConfiguration(configExpression =>
                            {
                                configExpression.CreateMap<BuyBillEntity, AuditingReasonParams>();
                                configExpression.CreateMap<BuyBillEntityDetail, AuditingReasonDetailsParams>();
                            });

                            var IMapper = config.CreateMapper();
                            var AuditingReasonParams = IMapper.Map<AuditingReasonParams>(this.BuyBillEntity);

                            AuditingReasonParams.UserDefineIndex = this.BuyBillEntity.UserDefineIndex;
                            AuditingReasonParams.UserDefineDetail = this.BuyBillEntity.UserDefineDetail;

                            AuditingVerifyResult result = Provider.Verify(AuditingReasonParams);


                            // An Error verdict throws BillHandleResultException. The first catch
                            // turns this into a rollback plus the carried result, so the earlier
                            // save is undone as well.
                            if (result.Result(AuditingResult.Error))
                            {
                                throw new BillHandleResultException(new BillHandleResult() { BillNumberid = this.BuyBillEntity.BillNumberId, Message = result.Msg, Type = MsgType.WithError });
                            }
                            // WithAuditConfirm commits what has been saved so far but skips
                            // posting. It returns NotFinished, with the verifier's message as
                            // MetaData.
                            if (result.Result(AuditingResult.WithAuditConfirm))
                            {
                                this.IDbContext.Commit();
                                return new BillHandleResult
                                {
                                    BillNumberid = this.BuyBillEntity.BillNumberId,
                                    State = BillHandleState.NotFinished,
                                    Type = MsgType.WithAuditConfirm,
                                    MetaData = result.Msg,
                                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                                };
                            }
                            // Once verification passes, the status is set to no audit needed inside
                            // the same transaction, so a later failure rolls it back together with
                            // the posting.
                            Provider.UpdateBillIfAudit(IDbContext, new BillAuditUpdateDto() { BillnumberID = this.BuyBillEntity.BillNumberId, BillType = this.BuyBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit });
                        }

                        //过账 
                        this.PassCore();

                        //过账后处理
                        this.AfterPassHandle(false);

                        // The commit comes after posting and after-pass handling, so a failure in
                        // either rolls both back. AfterPassCommitHandle runs only once the data is
                        // committed.
                        this.IDbContext.Commit();

                        //---提交事务之后-的后置业务
                        this.AfterPassCommitHandle();
                    }
                    catch (Exception e) when (e is BillHandleResultException)
                    {
                        // A business error becomes a returned result instead of an exception,
                        // after the rollback.
                        this.IDbContext.Rollback();
                        return ((BillHandleResultException)e).HandleResult;
                    }
                    catch (Exception e)
                    {
                        // Any other failure is rolled back and then rethrown to the caller.
                        IDbContext.Rollback();
                        throw e;
                    }
                }

                return new BillHandleResult
                {
                    BillNumberid = this.BuyBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{entity.BillCode}的单据过账成功！",

                };
            }
            else
            {
                // All-modify path for a bill that was already posted. IfBillExists fills these
                // codes with any linked settlement, invoice, other, fee, fee-settlement and
                // fee-verification bills. The checks below treat a non-empty code as a linked
                // bill.
                int makeOutMode = 0;
                string settleBillCode = string.Empty;
                string invoiceBillCode = string.Empty;
                string otherBillCode = string.Empty;
                string feeBillCode = string.Empty;
                string feeSettleBillCode = string.Empty;
                string feeVerifyBillCode = string.Empty;
                bool isExists = IfBillExists(entity, ref makeOutMode, ref settleBillCode, ref invoiceBillCode, ref otherBillCode, ref feeBillCode, ref feeSettleBillCode, ref feeVerifyBillCode);
                if (!isExists)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.BuyBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"单据{this.BuyBillEntity.BillCode}已不存在，不能全面修改！"
                    };
                }

                bool isCruxDataModify = false;
                bool isIndexInfoModify = false;
                bool isBillDateModify = false;
                // ModifyAuditBill is set on the shared entity before any check, so it stays set
                // even when a check below returns an error.
                this.BuyBillEntity.ModifyAuditBill = 1;
                // The stored bill is loaded through its own context and compared with the
                // submitted one. Only the crux flag is written back to the entity; the index flag
                // is passed on to AllModifyPass.
                BuyBill_LoadBillEntity billData = LoadBill(entity.BillNumberId);
                ifIsCruxDataModify(billData, entity, ref isCruxDataModify, ref isIndexInfoModify, ref isBillDateModify);
                entity.IsCruxDataModify = isCruxDataModify;

                // A fee bill that was settled or verified blocks the change only when crux data
                // changed. Edits limited to non-crux fields still pass these two checks.
                if (feeSettleBillCode != string.Empty && entity.IsAllModify && entity.IsCruxDataModify)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.BuyBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"单据{this.BuyBillEntity.BillCode}生成的费用单{feeBillCode}已被{feeSettleBillCode}结算，不能全面修改！"
                    };
                }
                if (feeVerifyBillCode != string.Empty && entity.IsAllModify && entity.IsCruxDataModify)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.BuyBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"单据{this.BuyBillEntity.BillCode}生成的费用单{feeBillCode}已被{feeVerifyBillCode}核销，不能全面修改！"
                    };
                }

                // Missing configuration leaves all four switches at 0, which selects the
                // index-only checks below.
                IHashObject billConfig = GetConfig(entity);
                int settlementModify = 0;
                int settlementModifyOption = 0;
                int invoiceModify = 0;
                int invoiceModifyOption = 0;
                if (billConfig != null)
                {
                    settlementModify = billConfig.GetValue<int>("billsettlementmodify");
                    settlementModifyOption = billConfig.GetValue<int>("billsettlementmodifyoption");
                    invoiceModify = billConfig.GetValue<int>("billinvoicemodify");
                    invoiceModifyOption = billConfig.GetValue<int>("billinvoicemodifyoption");
                }

                // With both the setting and its option at 1, any linked payment bill rejects the
                // change outright, whether or not crux data changed. The invoice rule below works
                // the same way.
                if (settlementModify == 1 && settlementModifyOption == 1 && settleBillCode != string.Empty)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.BuyBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"单据{this.BuyBillEntity.BillCode}已被付款单【{settleBillCode}】等结算，请取消结算后再执行全面修改！"
                    };
                }
                if (invoiceModify == 1 && invoiceModifyOption == 1 && invoiceBillCode != string.Empty)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.BuyBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"单据{this.BuyBillEntity.BillCode}已开采购发票【{invoiceBillCode}】等，请取消开票后再执行全面修改！"
                    };
                }

                string showError = string.Empty;
                // Choice of settlement check: setting 0 runs ModifyIndexCheck, and setting 1 with
                // option 0 runs canNotModifyTotalAfterSettled. Setting 1 with option 1 has already
                // returned above, and any other setting value runs no check. Example:
                // billsettlementmodify=1, billsettlementmodifyoption=0 and a linked payment bill
                // lead to the total check.
                if (settleBillCode != string.Empty)
                {
                    if (settlementModify == 0)
                    {
                        ModifyIndexCheck("付款单", billData, entity, settleBillCode, ref showError);
                    }
                    else if (settlementModifyOption == 0)
                    {
                        canNotModifyTotalAfterSettled(billData, entity, settleBillCode, ref showError);
                    }

                    if (showError != string.Empty)
                    {
                        return new BillHandleResult { BillNumberid = entity.BillNumberId, Type = MsgType.WithError, Message = showError };
                    }
                }

                // The invoice branch mirrors the settlement branch, with makeOutMode passed to the
                // total check. showError is still empty here, because a non-empty value after the
                // settlement branch has already returned.
                if (invoiceBillCode != string.Empty)
                {
                    if (invoiceModify == 0)
                    {
                        ModifyIndexCheck("采购发票", billData, entity, invoiceBillCode, ref showError);
                    }
                    else if (invoiceModifyOption == 0)
                    {
                        canNotModifyTotalAfterInvoice(billData, entity, makeOutMode, invoiceBillCode, ref showError);
                    }

                    if (showError != string.Empty)
                    {
                        return new BillHandleResult { BillNumberid = entity.BillNumberId, Type = MsgType.WithError, Message = showError };
                    }
                }

                // AllModifyPass returns null when it has nothing to report. Any non-null result is
                // returned unchanged in place of the default success message.
                BillHandleResult allModifyResult = AllModifyPass(entity, isCruxDataModify, isIndexInfoModify);
                if (allModifyResult != null)
                {
                    return allModifyResult;
                }

                return new BillHandleResult
                {
                    BillNumberid = this.BuyBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{entity.BillCode}的单据过账成功！"
                };
            }
        }


        /// <summary>
        /// [撤销审核]
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult RevokeAuditBill(BuyBillEntity entity)
        {

            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // This context comes from the IoC-resolved IDbContextFactory rather than
            // DbContextFacotry, and it is not stored on the instance.
            using (IDbContext IDbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    int retError = 0;//v5的硬编码机制，共享于过账  -7 为可编辑修改单据
                    var parameters = new SqlDbParameters();
                    parameters.Add("@OperatorID", SessionManager.EID);
                    parameters.Add("@BillNumberId", entity.BillNumberId);
                    parameters.Add("@BillType", (Int32)entity.BillType);
                    // The stored procedure runs inside an explicit transaction passed with the
                    // call. It receives the current operator from SessionManager together with the
                    // bill's number and type.
                    var trans = IDbContext.BeginTransaction();
                    // The procedure's return value is the outcome code tested below.
                    retError = IDbContext.ExecuteReturnValueProcedure("GP_RevokeAuditingBill", parameters, trans, 999);

                    // Codes -10, -11 and -12 are each logged and passed to
                    // BillHandleResultException.ThrowError. Any code that does not raise an
                    // exception, such as 0, reaches the commit and is reported as success.
                    if (retError == -10)
                    {
                        this.Logger.Error($"当前操作员不是该单据的制单人，不能撤销审核！");
                        BillHandleResultException
                            .ThrowError(true,
                                $"当前操作员不是本单据的制单人，不能撤销审核！");
                    }
                    if (retError == -11)
                    {
                        this.Logger.Error($"此单据的审核提交记录不存在，不能撤销审核！");

                        BillHandleResultException
                            .ThrowError(true,
                                $"此单据的审核提交记录不存在，无法撤销审核！");
                    }
                    if (retError == -12)
                    {
                        this.Logger.Error($"该单据已经有人审核了,不能撤销审核！");
                        BillHandleResultException
                            .ThrowError(true,
                                $"该单据已经有人审核了,不能撤销审核！");
                    }

                    IDbContext.Commit();

                    return new BillHandleResult
                    {
                        BillNumberid = entity.BillNumberId,
                        Type = MsgType.WithOk,
                        Message = $"单据撤销审核完成！"
                    };
                }

                catch (Exception e) when (e is BillHandleResultException)
                {
                    // Rollback undoes what the procedure changed in this transaction, and the
                    // error result is returned instead of thrown.
                    IDbContext.Rollback();
                    return ((BillHandleResultException)e).HandleResult;
                }

                catch (Exception e)
                {
                    IDbContext.Rollback();
                    throw e;
                }
            }
        }



        /// <summary>
        /// 加载单据数据A
        /// 结果集：
        /// 1.结果集第1张表为单据实体对象
        /// 2.结果集第2张表为明细实体集对象
        /// 3.结果集第3张表为付款账户
        /// 4.结果集第4张表为发票账户
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns></returns>
        public BuyBill_LoadBillEntity LoadBill(long billNumberID)
        {
            // A fresh entity is passed to LoadBillDataSoure and replaced by whatever that method
            // returns.
            var myRes = new BuyBill_LoadBillEntity();

            // The context is opened for this load only and disposed before returning, so the
            // result is read outside any transaction the caller holds. Pass uses this load for the
            // all-modify comparison.
            using (IDbContext db = DbContextFacotry.Create())
            {
                myRes = LoadBillDataSoure(billNumberID, myRes, db);
            }
            return myRes;
        }

        /// <summary>
        /// 加载单据数据A
        /// 结果集：
        /// 1.结果集第1张表为单据实体对象
        /// 2.结果集第2张表为明细实体集对象
        /// 3.结果集第3张表为付款账户
        /// 4.结果集第4张表为发票账户
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns></returns>
        public BuyBill_LoadBillEntity BacthPrintBill(long billNumberID, IDbContext db)
        {
            // Same load as LoadBill, but on the caller's context. The caller owns its lifetime, so
            // several bills can be loaded over one connection.
            var myRes = new BuyBill_LoadBillEntity();

            myRes = LoadBillDataSoure(billNumberID, myRes, db);
            return myRes;
        }

    }
}
