/*
 * Runs pre-audit checks on a buy order bill and, if they pass, audits the bill and may generate
 * and auto-post a related deposit bill. CheckBacthAduit rejects stopped or referenced orders and
 * checks the audit status first. It then checks the employee, department, both business units and
 * the stock, and returns the first failure. Auditing loads the order, maps it to
 * AuditingReasonParams and verifies it with AuditingVerify. On a "WaitAudit" verdict it logs,
 * calls MakerAudit and, for a passed order, builds extra text that is appended to the returned
 * message.
 */
using System;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.BuyModules;
using AutoMapper;
using System.Text;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.orderbill
{
    /// <summary>
    /// The class is registered with the container under this key and declares no fields.
    /// </summary>
    [IocServiceNamed("BUYORDER_VCHTYPE_AUDIT")]
    public class BasBuyOrderBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// The three checks that take no db argument (stop flag, reference flag, audit status) run
        /// before any employee, department, business unit or stock check. The first failure returns
        /// its message and skips the rest. A null header returns Error.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            var dto = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult auditResult = new AuditResult();
            string str = "";

            if (dto == null)
            {
                auditResult.Issuccess = false;
                auditResult.Message = Error;
                return auditResult;
            }
            if (!CheckIsStop(dto.BillCode, dto.IsStop, out str))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }
            // Any nonzero IsGoodsBillRefer rejects the order. The message is IsReferError
            // formatted with BillCode as its only argument.
            if (dto.IsGoodsBillRefer != 0)
            {
                auditResult.Issuccess = false;
                auditResult.Message = String.Format(IsReferError, dto.BillCode);

                return auditResult;
            }


            if (!CheckAuditStutas(dto.BillCode, dto.IfAudit, out str))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }
            if (!CheckEmployee(dto.BillCode, dto.EID, db, out str))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }
            if (!CheckDepartment(dto.BillCode, dto.DID, db, out str))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }
            if (!CheckBType(dto.BillCode, dto.BID, db, 0, out str, false))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }
            if (!CheckBType(dto.BillCode, dto.DealBID, db, 1, out str, false))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }
            // The stock id KID is checked with flag 0, the same flag the back bill uses for KInID.
            if (!CheckStock(dto.BillCode, dto.KID, db, 0, out str))
            {
                auditResult.Issuccess = false;
                auditResult.Message = str;
                return auditResult;
            }

            // Auditing reloads the order by id; it uses BillCode only for its catch message.
            auditResult = Auditing(dto.BillCode, dto.BillNumberID, db);
            return auditResult;
        }
        /// <summary>
        /// Loads the order and verifies it. On a successful "WaitAudit" verdict it also audits the
        /// order, may create a deposit bill and appends any resulting text to the verdict's
        /// message. A null order, or one whose BillNumberID is zero or less, returns Error. An
        /// exception outside the inner catches returns a failed result naming BillCode, even if
        /// MakerAudit has already run.
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult result = new AuditResult();
            try
            {


                // The order application service is resolved with an empty name on every call.
                var _BuyOrderBillAppSer = IocInstance.Resolve<IBuyOrderBillAppService>("");
                BuyOrderBillOutput buyOrderBillOutput = _BuyOrderBillAppSer.LoadBill(billNumberID);
                if (buyOrderBillOutput == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                if (buyOrderBillOutput.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }

                // The mapping configuration is built per call, with a map for the detail type as
                // well as the header.
                var mapper = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyOrderBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<BuyOrderBillOutputDetail, AuditingReasonDetailsParams>();
                }).CreateMapper();
                //审核预处理
                var auditingParam = mapper.Map<BuyOrderBillOutput, AuditingReasonParams>(buyOrderBillOutput);
                //根据单据状态处理消息
                var auditResult = AuditingVerify(buyOrderBillOutput.BillCode, auditingParam, db);
                //修改单据
                if (auditResult.Issuccess && auditResult.AuditType == "WaitAudit")
                {
                    // Unlike the retail checkers, this writes the Auditing log before MakerAudit
                    // runs, so the log exists even if MakerAudit throws.
                    RecordBillOperationLog(billNumberID, (int)buyOrderBillOutput.BillType, buyOrderBillOutput.BillCode, buyOrderBillOutput.BillDate, buyOrderBillOutput.DealBID, buyOrderBillOutput.BID, buyOrderBillOutput.EID, buyOrderBillOutput.DID, buyOrderBillOutput.NTotalMoney, BillOperationType.Auditing, true);
                    var auditor = IocInstance.Resolve<IBillAuditingActionManager>("");
                    // Only the IfAudit field of MakerAudit's result is read below.
                    var Auditingmsg = auditor.MakerAudit(new AuditingWayOfMakerParams()
                    {
                        BillNumberID = billNumberID,
                        BillType = BillType.BUYORDER_VCHTYPE,
                        Maker = buyOrderBillOutput.Maker
                    });

                    // handlemsg stays empty unless IfAudit is AuditedPass or EndPassed. For any
                    // other status, an empty string is appended to the message.
                    var handlemsg = new StringBuilder();
                    IBuyOrderBillDomainService _buyOrderBillDomainService = IocInstance.Resolve<IBuyOrderBillDomainService>("");

                    // A deposit bill is generated on either AuditedPass or EndPassed, not only on final approval
                    // as in the retail checkers.
                    if (Auditingmsg.IfAudit == IfAuditStatus.AuditedPass || Auditingmsg.IfAudit == IfAuditStatus.EndPassed)
                    {
                        // The empty AppendLine puts a line break first, so the deposit text starts
                        // on its own line after the verification message.
                        handlemsg.AppendLine("");
                        try
                        {
                            // The deposit bill is requested for this order with BUYORDER_VCHTYPE.
                            // A WithOk result adds its Message as a related-bill line.
                            var _billresult = _buyOrderBillDomainService.GenerateDepositBill(billNumberID, BillType.BUYORDER_VCHTYPE);
                            if (_billresult.Type == MsgType.WithOk)
                            {
                                handlemsg.AppendLine($"订金生成关联单据:{_billresult.Message}");
                            }


                            // Auto-posting needs WithOk, a positive generated BillNumberid and a
                            // nonempty Message. A WithOk result with id 0 still adds its line, but
                            // nothing is posted.
                            if (_billresult.Type == MsgType.WithOk && _billresult.BillNumberid > 0 && !string.IsNullOrEmpty(_billresult.Message))
                            {
                                try
                                {
                                    //订单生单自动过账
                                    if (UserConfigSetting.AllowAutoPostBuy)
                                    {
                                        // AllowAutoCreatBuyItem selects the bill to post. With 0
                                        // and LIMIT_PAY_PASS, a payment bill is posted. With any
                                        // nonzero value and LIMIT_PREPAY_PASS, a prepay bill is
                                        // posted. Example: 1 with LIMIT_PREPAY_PASS off posts
                                        // nothing and adds no text.
                                        if (UserConfigSetting.AllowAutoCreatBuyItem == 0 && LimitSetting.LIMIT_PAY_PASS)
                                        {
                                            _buyOrderBillDomainService.AutoPostPaymentBill(_billresult.BillNumberid);
                                        }
                                        else if (UserConfigSetting.AllowAutoCreatBuyItem != 0 && LimitSetting.LIMIT_PREPAY_PASS)
                                        {
                                            _buyOrderBillDomainService.AutoPostPrePayBill(_billresult.BillNumberid);
                                        }
                                    }

                                }
                                catch (BillHandleResultException bex)
                                {
                                    // The leading \n plus AppendLine leaves a blank line before
                                    // the failure text. Any other exception here, or from deposit
                                    // generation in the outer catch below, leaves handlemsg
                                    // unchanged and the verdict successful.
                                    handlemsg.AppendLine($"\n订单生单自动过账失败:{bex.HandleResult.Message}");
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    // By this point the order has already been audited, whatever text was
                    // collected.
                    auditResult.Message += handlemsg.ToString();
                }
                return auditResult;
            }
            catch (Exception ex)
            {
                // Any exception not caught by the inner handlers ends here and replaces the
                // verdict with a failure that names BillCode.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }
        }
    }
}
