/*
 * Runs the batch-audit path for purchase bills. CheckBacthAduit loads the bill's index record and
 * runs a fixed sequence of inherited checks, stopping at the first failure and returning its
 * message. A bill that passes every check goes to Auditing, which reloads the full bill, maps it
 * onto the audit-rule parameters and runs the shared verification. A verified result marked
 * "WaitAudit" goes on to MakerPass, which records the maker's approval, writes operation logs and,
 * for drafts with auto-posting enabled, posts the bill. Failures come back as an AuditResult
 * rather than as a thrown exception.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    /// <para>************************************************</para>
    /// <para>* 功能描述:采购单批量审核基础检测逻辑实现类</para>
    /// <para>* 创始时间：2018-03-27 16:09</para>
    /// </summary>
    [IocServiceNamed("BUY_VCHTYPE_AUDIT")]
    public class BasBuyBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 检测单据前进行基础检测
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // The index record supplies every ID checked below; a null record means the bill could
            // not be read and yields the inherited Error message.
            BillIndexDto basInfo = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult res = new AuditResult();
            string msg = "";
            if (basInfo == null) { res.Issuccess = false; res.Message = Error; return res; }

            // Each check reports its own text through msg, and only the first failing check's
            // message reaches the caller, e.g. a bill with both a bad employee and a bad stock
            // reports only the employee.
            if (!CheckEmployee(basInfo.BillCode, basInfo.EID, db, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            if (!CheckDepartment(basInfo.BillCode, basInfo.DID, db, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            // BID and DealBID both go through CheckBType, told apart only by the 0 or 1 argument.
            if (!CheckBType(basInfo.BillCode, basInfo.BID, db, 0, out msg, false)) { res.Issuccess = false; res.Message = msg; return res; }

            if (!CheckBType(basInfo.BillCode, basInfo.DealBID, db, 1, out msg, false)) { res.Issuccess = false; res.Message = msg; return res; }

            if (!CheckStock(basInfo.BillCode, basInfo.KInID, db, 0, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            // Audit status is the last base check, so an already-audited bill whose references are
            // also invalid reports the reference error first.
            if (!CheckAuditStutas(basInfo.BillCode, basInfo.IfAudit, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            // Only a bill passing every check reaches Auditing, and whatever it returns, success
            // or failure, goes back to the caller as is.
            res = Auditing(basInfo.BillCode, basInfo.BillNumberID, db);
            return res;
        }

        /// <summary>
        /// 采购单审核
        /// </summary>
        /// <param name="BillCode"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult validateReult = new AuditResult();
            try
            {
                // The bill is reloaded by number through the buy application service rather than
                // taken from the index record, so the maker, totals and detail rows come from the
                // full bill.
                var modelApp = IocInstance.Resolve<IBuyBillAppService>();
                var model = modelApp.LoadBill(billNumberID, BillType.BUY_VCHTYPE);
                if (model == null)
                {
                    validateReult.Issuccess = false;
                    validateReult.Message = Error;
                    return validateReult;
                }
                // A loaded bill with a non-positive number is treated the same as a missing one.
                if (model.BillNumberID <= 0)
                {
                    validateReult.Issuccess = false;
                    validateReult.Message = Error;
                    return validateReult;
                }
                // The mapping is configured anew on every call; it copies the bill header into
                // AuditingReasonParams and the BuyBillDetail rows into the detail parameters.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyBill_LoadBillDto, AuditingReasonParams>();
                    configExpression.CreateMap<BuyBillDetail, AuditingReasonDetailsParams>();
                });
                var mapper = config.CreateMapper();
                var collectReason = mapper.Map<AuditingReasonParams>(model);
                // AuditingVerify applies the audit rules and sets AuditType; only a passing result
                // marked WaitAudit triggers the maker approval, and any other result is returned
                // untouched.
                AuditResult result = AuditingVerify(model.BillCode, collectReason, db);
                //更改审核结果1、校验成功且不为直接审核则默认制单人审核2、校验失败
                if (result.Issuccess && result.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, model);
                }
                return result;
            }
            catch (Exception)
            {
                // Any exception inside the try ends here, including one thrown by MakerPass after
                // verification had already passed, and the message names the caller's BillCode.
                validateReult.Issuccess = false;
                validateReult.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return validateReult;
            }
        }
        /// <summary>
        /// 制单人审核处理
        /// </summary>
        /// <param name="BillNumberId">单据编号</param>
        public void MakerPass(long BillNumberId, BuyBill_LoadBillDto input)
        {
            // The maker audit is requested first, and the Auditing log entry that follows is
            // written whatever its outcome.
            MakerAuditResult maResult = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(
                new AuditingWayOfMakerParams
                {
                    BillNumberID = BillNumberId,
                    BillType = BillType.BUY_VCHTYPE,
                    Maker = input.Maker,
                });
            //增加操作日志
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            // Only a successful maker audit that leaves the bill at AuditedPass logs AuditedPass
            // and may post the bill; otherwise the method ends after the first log entry.
            if (maResult.IsSuccess() && maResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                //审核通过后草稿单据自动过账
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // The posting data is copied field by field from the loaded bill, with
                    // BillDate converted through Convert.ToDateTime.
                    BillBatchPassInfoDetail passInfo = new BillBatchPassInfoDetail();
                    passInfo.BillNumberID = input.BillNumberID;
                    passInfo.BillType = input.BillType;
                    passInfo.BillCode = input.BillCode;
                    passInfo.BillDate = Convert.ToDateTime(input.BillDate);
                    passInfo.BillTime = input.BillTime;
                    passInfo.DealBID = input.DealBID;
                    passInfo.BID = input.BID;
                    passInfo.DID = input.DID;
                    passInfo.EID = input.EID;
                    passInfo.NTotalMoney = input.NTotalMoney;
                    // The AutoPass entry is logged only when the batch post reports WithOk; a
                    // failed post leaves the bill audited but unposted, with no extra log entry.
                    if (BatchPassBill(PacketPassBill(passInfo), 0).Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
