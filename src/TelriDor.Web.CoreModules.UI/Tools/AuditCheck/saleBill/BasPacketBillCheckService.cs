/*
 * Checks a packet bill's employee, department, in-side and out-side stock, and audit state. It
 * then loads the full bill, turns it into audit-reason parameters and runs audit verification.
 * CheckBacthAduit runs the checks in a fixed order and stops at the first failure, so each call
 * reports only one problem. When verification answers "WaitAudit", MakerPass submits the bill
 * under its maker and writes operation logs. If the audit passes at once, a draft bill can also be
 * passed automatically when the auto-pass setting is on.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using Galbenia.Dependency;
using System;
using System.Collections.Generic;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Stocks.PacketBill;
using TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos;
using AutoMapper;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    /// 配装单据具体实现
    /// </summary>
    [IocServiceNamed("PACKET_VCHTYPE_AUDIT")]
    public class BasPacketBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        #region 批量审核实现
        /// <summary>
        /// 批量审核
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {

            // CheckBasInfo supplies the indexed header fields used by every later check. A null
            // here ends the call with the inherited Error value as the message.
            BillIndexDto billcode = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string msg = "";
            if (billcode == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }
            // Each check writes its reason into msg, and the first false return ends the method.
            // The order is employee, department, in-side stock, out-side stock, then audit status,
            // so later checks and the audit never run after a failure.
            if (!base.CheckEmployee(billcode.BillCode, billcode.EID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            if (!base.CheckDepartment(billcode.BillCode, billcode.DID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            // A packet bill is checked against two warehouses: KInID as the in side and KOutID as
            // the out side. Unlike the sale bills, no customer or contact check is made.
            if (!base.CheckStock(billcode.BillCode, billcode.KInID, db, (int)BillKtypeEnum.In, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            if (!base.CheckStock(billcode.BillCode, billcode.KOutID, db, (int)BillKtypeEnum.Out, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            // The audit state is checked last, so a bad employee, department or stock reference is
            // reported before an already-audited state.
            if (!base.CheckAuditStutas(billcode.BillCode, billcode.IfAudit, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //审核
            result = Auditing(billcode.BillCode, billcode.BillNumberID, db);
            return result;
        }
        #endregion

        #region 审核
        /// <summary>
        /// 审核
        /// <summary>
        ///1、提交审核
        ///2、通过审核 
        ///3、退回+结束
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            // This result is used only on the failure paths. On success the verification result
            // res is returned instead.
            AuditResult result = new AuditResult();
            // The try covers loading, mapping, verification and MakerPass. Any exception there,
            // even one thrown while submitting or logging after verification succeeded, becomes
            // the generic message naming BillCode.
            try
            {
                IPacketBillAppService MasterPackageBill_Service = IocInstance.Resolve<IPacketBillAppService>();
                PacketBillOutput Item = MasterPackageBill_Service.LoadBill(billNumberID);
                // A missing bill and a bill with BillNumberID of 0 or less are treated the same:
                // both return the inherited Error value and skip verification.
                if (Item == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                else if (Item.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                // A new AutoMapper configuration is built on every call. Header fields map by
                // matching member names, and the detail map lets any matching
                // PacketBillOutputDetail collections convert as well.
                AuditingReasonParams input = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<PacketBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<PacketBillOutputDetail, AuditingReasonDetailsParams>();
                }).CreateMapper()
                    .Map<AuditingReasonParams>(Item);
                // In-side rows are copied by hand into SourceDetails, keeping only the row index,
                // PID and FullName. They are appended to whatever the mapper already put there.
                foreach (var detail in Item.DetailsIn)
                {
                    AuditingReasonDetailsParams mode = new AuditingReasonDetailsParams();
                    mode.__RowIndex = detail.__RowIndex;
                    mode.PID = detail.PID;
                    mode.Fullname = detail.FullName;
                    input.SourceDetails.Add(mode);
                }
                // Details is replaced by a new list, dropping anything the mapper filled in, and
                // is then refilled from the out-side rows with the same three fields. For example,
                // two in rows and three out rows give two source entries and three detail entries.
                input.Details = new List<AuditingReasonDetailsParams>();
                foreach (var detail in Item.DetailsOut)
                {
                    AuditingReasonDetailsParams mode = new AuditingReasonDetailsParams();
                    mode.__RowIndex = detail.__RowIndex;
                    mode.PID = detail.PID;
                    mode.Fullname = detail.FullName;
                    input.Details.Add(mode);
                }
                // Verification uses the loaded bill's BillCode. The BillCode parameter appears
                // only in the exception message.
                AuditResult res = AuditingVerify(Item.BillCode, input, db);//验证审核  
                // Only a successful result whose AuditType is exactly "WaitAudit" leads to
                // submission. Every other result is returned unchanged.
                if (res.Issuccess && res.AuditType == "WaitAudit")//调用提交审核
                {
                    MakerPass(billNumberID, Item);
                }
                return res;
            }
            catch (Exception)
            {
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }
        }

        /// <summary>
        /// The result of the maker audit is not returned to the caller. Its only effects are the
        /// logs and the possible automatic pass.
        /// </summary>
        public void MakerPass(long BillNumberId, PacketBillOutput input)
        {
            MakerAuditResult res = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.PACKET_VCHTYPE,
                Maker = input.Maker
            });
            //记录报审单据日志
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, BillOperationType.Auditing, true);
            // The AuditedPass log and the auto-pass step need both a successful call and an
            // IfAudit of AuditedPass. A submission that only waits for approval is logged once.
            if (res.IsSuccess() && res.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录审核日志
                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, BillOperationType.AuditedPass, true);
                //自动通过处理
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // An automatic pass needs both Draft and LIMIT_AUDIT_BILL_AUTO_PASS to be
                    // true. A non-draft bill stops after the AuditedPass log.
                    var dModel = new BillBatchPassInfoDetail();
                    dModel.BillNumberID = input.BillNumberID;
                    dModel.BillType = input.BillType;
                    dModel.BillCode = input.BillCode;
                    dModel.BillDate = Convert.ToDateTime(input.BillDate);
                    dModel.BillTime = input.BillTime;
                    // Packet bills carry zero for DealBID and BID here and in every log call,
                    // which matches the lack of customer checks above.
                    dModel.DealBID = 0;
                    dModel.BID = 0;
                    dModel.DID = input.DID;
                    dModel.EID = input.EID;
                    dModel.NTotalMoney = input.TotalMoney;
                    // The pass log is written only when the batch pass reports MsgType.WithOk. Any
                    // other outcome is dropped without a message.
                    if (BatchPassBill(PacketPassBill(dModel), 0).Result.Type == MsgType.WithOk)
                    {
                        //记录通过日志
                        RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, BillOperationType.Pass, false);
                    }

                }
            }
        }
        #endregion

    }



}
