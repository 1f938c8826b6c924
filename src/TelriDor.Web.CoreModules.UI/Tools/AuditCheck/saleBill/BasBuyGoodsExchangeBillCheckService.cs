/*
 * Submits a supplier exchange bill for audit. CheckBacthAduit validates the header loaded by the
 * inherited CheckBasInfo, including both an incoming and an outgoing stock, and stops at the first
 * failing check. Auditing then reloads the full bill through IBuyGoodsExchangeBillAppService and
 * maps the header with AutoMapper. It fills Details from the outgoing rows and SourceDetails from
 * the incoming rows before passing everything to AuditingVerify. A successful "WaitAudit" verdict
 * triggers MakerPass, which runs the maker audit, logs each stage and may batch-pass a draft bill
 * at once. Failures and exceptions are all returned as an AuditResult with a message.
 */
using System;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    ///供应商换货单-审核
    /// </summary>
    [IocServiceNamed("BUYGOODS_EXCHANGE_VCHTYPE_AUDIT")]//新增时所传的VchType在具体业务中要传具体的。
    public class BasBuyGoodsExchangeBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Entry point for one exchange bill. billtype reaches only CheckBasInfo, while MakerPass
        /// later uses BillType.BUYGOODS_EXCHANGE_VCHTYPE.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var model = CheckBasInfo(BillNumberID, billtype, db);
            var result = new AuditResult();
            string err = "";
            // Without a header there is nothing to validate, so the inherited Error text is
            // returned at once.
            if (model == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;

            }
            // Each check writes its message to err, and only the first failure is reported. For
            // example, if the employee and department checks pass but the KInID stock check fails,
            // the caller gets that stock message and neither the KOutID nor the audit-status check
            // runs.
            if (!CheckEmployee(model.BillCode, model.EID, db, out err))
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            if (!CheckDepartment(model.BillCode, model.DID, db, out err))
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            // BID is checked with flag 0 and DealBID with flag 1, in that order.
            if (!CheckBType(model.BillCode, model.BID, db, 0, out err))
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            if (!CheckBType(model.BillCode, model.DealBID, db, 1, out err))
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            // Unlike the return bill, this bill has two stocks to check: KInID with flag 0 first,
            // then KOutID with flag 1.
            if (!CheckStock(model.BillCode, model.KInID, db, 0, out err))//换入仓库
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            if (!CheckStock(model.BillCode, model.KOutID, db, 1, out err))//换出仓库
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            // Audit status is checked last, only after every reference on the header is valid.
            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out err))
            {
                result.Issuccess = false;
                result.Message = err;
                return result;
            }

            //提交审核
            result = this.Auditing(model.BillCode, model.BillNumberID, db);

            return result;
        }

        /// <summary>
        /// 提交审核
        /// </summary>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            var result = new AuditResult();
            try
            {
                // The bill service is resolved by an empty name on every call.
                IBuyGoodsExchangeBillAppService billapp = IocInstance.Resolve<IBuyGoodsExchangeBillAppService>("");
                var model = billapp.LoadBill(billNumberID);

                if (model == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }

                // A bill that loads with a BillNumberID of zero or below is treated as missing.
                if (model.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }

                // A new mapper is configured on each call. The detail map is registered, but
                // Details and SourceDetails are overwritten below.
                AuditingReasonParams inputParams = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyGoodsExchange_LoadBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<BuyGoodsExchange_LoadBillOutput_Detail, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(model);

                // Details is rebuilt from DetailsOut, replacing anything the mapper put there.
                // Each row copies the listed fields, with FullName going into Fullname; any other
                // fields of AuditingReasonDetailsParams keep their defaults.
                inputParams.Details = (from a in model.DetailsOut
                                       select new AuditingReasonDetailsParams
                                       {
                                           ID = a.ID,
                                           Discount = a.Discount,
                                           DiscountPrice = a.DiscountPrice,
                                           Fullname = a.FullName,
                                           IsGift = a.IsGift,
                                           KID = a.KID,
                                           MDiscountPrice = a.MDiscountPrice,
                                           MPrice = a.MPrice,
                                           MTaxPrice = a.MTaxPrice,
                                           MUID = a.MUID,
                                           PID = a.PID,
                                           Qty = a.Qty,
                                           PriceSource = a.PriceSource,
                                           __RowIndex = a.__RowIndex

                                       }).ToList();

                // SourceDetails is filled from DetailsIn with the same field-by-field copy, so the
                // verifier sees the outgoing rows in Details and the incoming rows in
                // SourceDetails.
                inputParams.SourceDetails = (from a in model.DetailsIn
                                             select new AuditingReasonDetailsParams
                                             {
                                                 ID = a.ID,
                                                 Discount = a.Discount,
                                                 DiscountPrice = a.DiscountPrice,
                                                 Fullname = a.FullName,
                                                 IsGift = a.IsGift,
                                                 KID = a.KID,
                                                 MDiscountPrice = a.MDiscountPrice,
                                                 MPrice = a.MPrice,
                                                 MTaxPrice = a.MTaxPrice,
                                                 MUID = a.MUID,
                                                 PID = a.PID,
                                                 Qty = a.Qty,
                                                 PriceSource = a.PriceSource,
                                                 __RowIndex = a.__RowIndex

                                             }).ToList();

                // The verdict is computed from the header plus both row lists assembled above.
                AuditResult auditResult = this.AuditingVerify(model.BillCode, inputParams, db);

                // Only a successful verdict with AuditType "WaitAudit" starts the maker audit.
                // Either way, the returned result is the verification result.
                if (auditResult.Issuccess && auditResult.AuditType == "WaitAudit")
                {
                    this.MakerPass(billNumberID, model);
                }
                return auditResult;
            }
            catch (Exception)
            {
                // Any exception from loading, mapping, verifying or MakerPass ends here. A maker
                // audit or log write that already happened is not undone.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }

        }

        /// <summary>
        /// 执行制单审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public void MakerPass(long BillNumberId, BuyGoodsExchange_LoadBillOutput input)
        {
            // MakerAudit gets the bill id, the fixed exchange bill type and the maker. The
            // Auditing log follows whatever the outcome, and later steps run only when it
            // succeeded with AuditedPass.
            IBillAuditingActionManager enginee = IocInstance.Resolve<IBillAuditingActionManager>("");
            //执行制单审批
            MakerAuditResult result = enginee.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = BillType.BUYGOODS_EXCHANGE_VCHTYPE,
                Maker = input.Maker
            });
            //记录操作日志-提交审核
            this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            //校验制单审核结果
            if (result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录审核日志
                this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                //记录单据信息：当单据为草稿且设置为制单审核后自动审核时，执行审核操作
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // This block runs only for a draft bill whose maker audit passed while the
                    // auto-pass setting is on. The header is copied into a pass packet, converted
                    // by PacketPassBill and batch-passed with argument 0.
                    var packetPass = new BillBatchPassInfoDetail();
                    packetPass.BillNumberID = input.BillNumberID;
                    packetPass.BillType = input.BillType;
                    packetPass.BillCode = input.BillCode;
                    packetPass.BillDate = Convert.ToDateTime(input.BillDate);
                    packetPass.BillTime = input.BillTime;
                    packetPass.DealBID = input.DealBID;
                    packetPass.BID = input.BID;
                    packetPass.DID = input.DID;
                    packetPass.EID = input.EID;
                    packetPass.NTotalMoney = input.NTotalMoney;
                    var canPassBill = this.PacketPassBill(packetPass);//将原数据封装成用来审核的数据
                    var passResult = this.BatchPassBill(canPassBill, 0);//自动审核
                    // The AutoPass log entry is written only when the batch result type is WithOk.
                    // Any other result leaves the bill without that entry and raises nothing.
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);//自动审核时，记录批量审核操作日志
                    }
                }
            }
        }
    }
}
