/*
 * Three classes run the same audit path for three stock bill types, each registered under its own
 * service name. CheckBacthAduit loads an index record and runs the base-data checks in a fixed
 * order, returning at the first failure. It then calls Auditing, which loads the full bill, maps
 * it to AuditingReasonParams and passes it to AuditingVerify. Only a successful "WaitAudit"
 * outcome goes on to MakerPass, which submits the maker audit, writes operation logs and may
 * auto-pass a draft. None of the classes has fields of its own; the Error message and every check,
 * log and pass helper come from CommonCheckAudit.
 */
using AutoMapper;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.Auditing;
using Galbenia.Dependency;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService;
using TelriDor.DbConnection;
using JalviTec.ORM;
using System;
using TelriDor.Web.Models;
using Galbenia.Web;
using System.Web;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    /// 溢余原料/辅料/包装材料入库单审核
    /// </summary>
    [IocServiceNamedAttribute(ServiceName = "GET_VCHTYPE_AUDIT")]
    public class BasOverFlowBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 溢余原料/辅料/包装材料入库单【批量审核检查】
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="billtype"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null index record ends the check with the inherited Error text, the only exit here
            // that does not carry a message from a specific check.
            BillIndexDto model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            // msg is overwritten by each check in turn, so a failed result carries the text of
            // whichever check failed first.
            string msg = "";
            if (model == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }
            //业务员检查
            if (!CheckEmployee(model.BillCode, model.EID, db, out msg))
            {
                // Employee, department, stock and status checks run in this order, and a later
                // check is never reached once an earlier one fails.
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //部门检查
            if (!CheckDepartment(model.BillCode, model.DID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //转入仓库检查
            if (!CheckStock(model.BillCode, model.KInID, db, 0, out msg))
            {
                // This bill checks KInID and passes 0, while both outbound classes check KOutID
                // and pass 1; keep the ID and the literal matched as a pair when editing.
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //审核状态检查
            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out msg))
            {
                // The status check comes last, so the full bill is loaded only after every
                // base-data check has passed.
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            // The ID comes from the index record rather than from the BillNumberID argument, and
            // the result of Auditing is returned unchanged.
            result = Auditing(model.BillCode, model.BillNumberID, db);
            return result;
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="BillCode">单据编号</param>
        /// <param name="billNumberID">单据编号ID</param>
        /// <param name="db">数据库上下文连接</param>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            // sult is used only on the early-failure and exception paths; on success the caller
            // receives the result of AuditingVerify.
            AuditResult sult = new AuditResult();
            try
            {
                // Everything from this load through MakerPass runs inside the try, so an exception
                // at any point becomes the generic failure message below.
                OverFlowBillOutput model = IocInstance.Resolve<IOverFlowBillAppService>().LoadBill(billNumberID);

                if (model == null)
                {
                    sult.Issuccess = false;
                    sult.Message = Error;
                    return sult;
                }
                else
                {
                    // A loaded bill whose BillNumberID is 0 or negative is treated exactly like a
                    // missing bill.
                    if (model.BillNumberID <= 0)
                    {
                        sult.Issuccess = false;
                        sult.Message = Error;
                        return sult;
                    }
                }
                // A new mapper is built on every call, and AutoMapper matches members by name, so
                // renaming a field on either side silently stops it being copied. The detail map
                // lets members of the detail type convert to AuditingReasonDetailsParams.
                IMapper mapper = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<OverFlowBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<OverFlowBillDetailOutput, AuditingReasonDetailsParams>();
                }).CreateMapper();
                AuditingReasonParams input = mapper.Map<AuditingReasonParams>(model);
                // The verify call gets model.BillCode, not the BillCode argument, so its messages
                // use the code stored on the loaded bill.
                AuditResult result = AuditingVerify(model.BillCode, input, db);
                if (result.Issuccess)
                {
                    // Any other AuditType on a successful result is returned as is, without
                    // calling MakerPass.
                    if (result.AuditType == "WaitAudit")
                    {
                        MakerPass(billNumberID, model);
                    }
                }
                // MakerPass returns nothing, so its outcome cannot change this result; only an
                // exception thrown inside it reaches the catch.
                return result;
            }
            catch (Exception)
            {
                // The exception itself is discarded, and the message uses the BillCode argument: a
                // BillCode of "A001" yields a message beginning "【A001】".
                sult.Issuccess = false;
                sult.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return sult;
            }
        }

        /// <summary>
        /// 审核通过
        /// </summary>
        /// <param name="BillNumberId"></param>
        /// <param name="input"></param>
        public void MakerPass(long BillNumberId, OverFlowBillOutput input)
        {
            // The maker audit always uses this class's fixed BillType together with the Maker
            // recorded on the bill, whatever BillType the bill itself holds.
            var resultInfo = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.GET_VCHTYPE,
                Maker = input.Maker
            });

            // This Auditing log is written before resultInfo is inspected, so it is recorded
            // whether or not MakerAudit succeeded. The two zeros sit where
            // BasOtherOutBillCheckService passes DealBID and BID.
            RecordBillOperationLog(BillNumberId, Convert.ToInt32(input.BillType), input.BillCode, input.BillDate,0, 0, input.EID, input.DID, input.TotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.Auditing);//记录操作日志
            if (resultInfo.IsSuccess())
            {
                // A successful audit whose status is anything other than AuditedPass ends here,
                // with only the Auditing log entry written.
                if (resultInfo.IfAudit == IfAuditStatus.AuditedPass)
                {
                    RecordBillOperationLog(BillNumberId, Convert.ToInt32(input.BillType), input.BillCode, input.BillDate,0, 0, input.EID, input.DID, input.TotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.AuditedPass);
                    // Auto-pass needs both the bill's Draft flag and the
                    // LIMIT_AUDIT_BILL_AUTO_PASS setting; if either is false, the bill stays at
                    // AuditedPass.
                    if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        BillBatchPassInfoDetail billbatch = new BillBatchPassInfoDetail();
                        billbatch.BillNumberID = input.BillNumberID;
                        billbatch.BillType = input.BillType;
                        billbatch.BillCode = input.BillCode;
                        // When MakerPass is called from Auditing, a BillDate that
                        // Convert.ToDateTime cannot convert throws into Auditing's catch. The
                        // caller then sees the generic failure even though MakerAudit has already
                        // run.
                        billbatch.BillDate = Convert.ToDateTime(input.BillDate);
                        billbatch.BillTime = input.BillTime;
                        // This bill type carries no DealBID or BID, so both are packed as 0.
                        billbatch.DealBID = 0;
                        billbatch.BID = 0;
                        billbatch.DID = input.DID;
                        billbatch.EID = input.EID;
                        billbatch.NTotalMoney = input.TotalMoney;
                        // The AutoPass log entry is written only when the batch pass reports
                        // WithOk; otherwise the bill stays audited and nothing more is logged.
                        var message = BatchPassBill(PacketPassBill(billbatch), 0);
                        if (message.Result.Type == MsgType.WithOk) {
                            RecordBillOperationLog(BillNumberId, Convert.ToInt32(input.BillType), input.BillCode, input.BillDate,0, 0, input.EID, input.DID, input.TotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.AutoPass, false);//记录操作日志
                        } 
                    }
                }
            }

        }
    }

    /// <summary>
    /// 报损原料/辅料/包装材料出库单【审核检查】
    /// </summary>
    [IocServiceNamedAttribute(ServiceName = "LOSE_VCHTYPE_AUDIT")]
    public class BasLoseCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 报损原料/辅料/包装材料出库单【批量审核检查】
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="billtype"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // Same sequence as the overflow bill, except that the stock check below looks at the
            // outbound warehouse.
            BillIndexDto model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string msg = "";
            if (model == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }
            //业务员检查
            if (!CheckEmployee(model.BillCode, model.EID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //部门检查
            if (!CheckDepartment(model.BillCode, model.DID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //转出仓库检查
            if (!CheckStock(model.BillCode, model.KOutID, db, 1, out msg))
            {
                // KOutID is checked here with the literal 1; the inbound KInID field is not looked
                // at for this bill.
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //审核状态检查
            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            // As with the overflow bill, the index record's BillNumberID drives the full load.
            result = Auditing(model.BillCode, model.BillNumberID, db);
            return result;
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="BillCode">单据编号</param>
        /// <param name="billNumberID">单据编号ID</param>
        /// <param name="db">数据库上下文连接</param>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult sult = new AuditResult();
            try
            {
                // The loss bill is loaded through ILoseBillAppService with only the ID, unlike the
                // other-outbound loader, which takes a second argument.
                TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos.LoseBillOutput model = IocInstance.Resolve<CoreModules.Application.Stocks.LoseBill.ILoseBillAppService>().LoadBill(billNumberID);

                if (model == null)
                {
                    sult.Issuccess = false;
                    sult.Message = Error;
                    return sult;
                }
                else
                {
                    if (model.BillNumberID <= 0)
                    {
                        sult.Issuccess = false;
                        // A non-positive ID on a loaded bill gives the same Error result as a null
                        // bill.
                        sult.Message = Error;
                        return sult;
                    }
                }
                IMapper mapper = new MapperConfiguration(configExpression =>
                {
                    // Both the header and detail maps must name the LoseBill DTO types; a map left
                    // pointing at another bill's types would not apply to this model.
                    configExpression.CreateMap<TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos.LoseBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos.LoseBillDetailOutput, AuditingReasonDetailsParams>();
                }).CreateMapper();
                // mapper.Map needs the header map above, so the detail map alone would not be
                // enough.
                AuditingReasonParams input = mapper.Map<AuditingReasonParams>(model);
                AuditResult result = AuditingVerify(model.BillCode, input, db);
                if (result.Issuccess)
                {
                    if (result.AuditType == "WaitAudit")
                    {
                        // The loaded LoseBillOutput is passed on so that MakerPass can log and
                        // auto-pass from the same values that were verified.
                        MakerPass(billNumberID, model);
                    }
                }
                return result;
            }
            catch (Exception)
            {
                sult.Issuccess = false;
                // The same generic text is used for any exception, whether it comes from loading,
                // mapping, verifying or MakerPass.
                sult.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return sult;
            }
        }

        /// <summary>
        /// 审核通过
        /// </summary>
        /// <param name="BillNumberId"></param>
        /// <param name="input"></param>
        public void MakerPass(long BillNumberId, TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos.LoseBillOutput input)
        {
            // LOSE_VCHTYPE is fixed here, so this service submits every bill it handles under that
            // type.
            var resultInfo = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.LOSE_VCHTYPE,
                Maker = input.Maker
            });

            // As in the overflow service, the Auditing log precedes the success check, and the
            // counterpart fields are logged as zeros.
            RecordBillOperationLog(BillNumberId, Convert.ToInt32(input.BillType), input.BillCode, input.BillDate,0, 0, input.EID, input.DID, input.TotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.Auditing);//记录操作日志
            if (resultInfo.IsSuccess())
            {
                if (resultInfo.IfAudit == IfAuditStatus.AuditedPass)
                {
                    RecordBillOperationLog(BillNumberId, Convert.ToInt32(input.BillType), input.BillCode, input.BillDate,0, 0, input.EID, input.DID, input.TotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.AuditedPass);
                    // Reached only after a successful MakerAudit that returned AuditedPass.
                    if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        BillBatchPassInfoDetail billbatch = new BillBatchPassInfoDetail();
                        billbatch.BillNumberID = input.BillNumberID;
                        billbatch.BillType = input.BillType;
                        billbatch.BillCode = input.BillCode;
                        // A conversion failure here happens after MakerAudit and the AuditedPass
                        // log, so the bill may already be audited when Auditing reports failure.
                        billbatch.BillDate = Convert.ToDateTime(input.BillDate);
                        billbatch.BillTime = input.BillTime;
                        billbatch.DealBID = 0;
                        billbatch.BID = 0;
                        billbatch.DID = input.DID;
                        billbatch.EID = input.EID;
                        billbatch.NTotalMoney = input.TotalMoney;
                        // The second argument is the literal 0 in all three services.
                        var message = BatchPassBill(PacketPassBill(billbatch), 0);
                        if (message.Result.Type == MsgType.WithOk) {
                            // The trailing false appears only on the AutoPass log call.
                            RecordBillOperationLog(BillNumberId, Convert.ToInt32(input.BillType), input.BillCode, input.BillDate,0, 0, input.EID, input.DID, input.TotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.AutoPass, false);//记录操作日志
                        }

                    }
                }
            }

        }
    }

    /// <summary>
    /// 其他出库单【审核检查】
    /// </summary>
    [IocServiceNamedAttribute(ServiceName = "OTHEROUTBILL_VCHTYPE_AUDIT")]
    public class BasOtherOutBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {

        /// <summary>
        /// 其他出库单【批量审核检查】
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="billtype"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // This bill adds two conditional BType checks between the department check and the
            // stock check.
            BillIndexDto model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string msg = "";
            if (model == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }
            //业务员检查
            if (!CheckEmployee(model.BillCode, model.EID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //部门检查
            if (!CheckDepartment(model.BillCode, model.DID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            // The BType checks are skipped when BID or DealBID is 0 or negative, so a bill without
            // them can still pass.
            if (model.BID > 0)
            {
                // BID is checked with 0 and DealBID with 1, both with a final false; swapping the
                // literals would change which rule each ID is checked under.
                if (!CheckBType(model.BillCode, model.BID, db, 0, out msg, false))
                {
                    result.Issuccess = false;
                    result.Message = msg;
                    return result;
                }
            }
            //往来单位检查
            if (model.DealBID > 0)
            {
                if (!CheckBType(model.BillCode, model.DealBID, db, 1, out msg,false))
                {
                    result.Issuccess = false;
                    result.Message = msg;
                    return result;
                }
            }

            //转出仓库检查
            if (!CheckStock(model.BillCode, model.KOutID, db, 1, out msg))
            {
                // The stock check uses KOutID with 1, as in the loss bill.
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //审核状态检查
            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            // Auditing is reached only after all the conditional and fixed checks have passed.
            result = Auditing(model.BillCode, model.BillNumberID, db);
            return result;
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="BillCode">单据编号</param>
        /// <param name="billNumberID">单据编号ID</param>
        /// <param name="db">数据库上下文连接</param>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult sult = new AuditResult();
            try
            {
                // This loader takes the literal 201 as a second argument in addition to the ID.
                TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos.OtherOutBillOutput model = IocInstance.Resolve<CoreModules.Application.Stocks.OtherOutBill.IOtherOutBillAppService>().LoadBill(billNumberID, 201);

                if (model == null)
                {
                    sult.Issuccess = false;
                    sult.Message = Error;
                    return sult;
                }
                else
                {
                    // The loaded model's own ID is checked, so a loader that returns an empty
                    // object rather than null is also rejected.
                    if (model.BillNumberID <= 0)
                    {
                        sult.Issuccess = false;
                        sult.Message = Error;
                        return sult;
                    }
                }
                IMapper mapper = new MapperConfiguration(configExpression =>
                {
                    // The maps target the OtherOutBill DTOs, which carry DealBID and BID through
                    // to AuditingReasonParams when the names match.
                    configExpression.CreateMap<CoreModules.Application.Stocks.OtherOutBill.Dtos.OtherOutBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<CoreModules.Application.Stocks.OtherOutBill.Dtos.OtherOutBillDetailOutput, AuditingReasonDetailsParams>();
                }).CreateMapper();
                AuditingReasonParams input = mapper.Map<AuditingReasonParams>(model);
                AuditResult result = AuditingVerify(model.BillCode, input, db);
                if (result.Issuccess)
                {
                    if (result.AuditType == "WaitAudit")
                    {
                        // billNumberID here is the argument, while the log calls inside MakerPass
                        // also read fields from the loaded model.
                        MakerPass(billNumberID, model);
                    }
                }
                return result;
            }
            catch (Exception)
            {
                sult.Issuccess = false;
                // The text matches the other two services, so callers cannot tell which bill type
                // failed except by the code shown in it.
                sult.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return sult;
            }
        }

        /// <summary>
        /// 审核通过
        /// </summary>
        /// <param name="BillNumberId"></param>
        /// <param name="input"></param>
        public void MakerPass(long BillNumberId, CoreModules.Application.Stocks.OtherOutBill.Dtos.OtherOutBillOutput input)
        {
            // OTHEROUTBILL_VCHTYPE is fixed for the maker audit regardless of the bill's stored
            // BillType.
            var resultInfo = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.OTHEROUTBILL_VCHTYPE,
                Maker = input.Maker
            });

            // Unlike the other two services, the log calls pass the bill's own DealBID and BID.
            RecordBillOperationLog(BillNumberId, Convert.ToInt32(input.BillType), input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.TotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.Auditing);//记录操作日志
            if (resultInfo.IsSuccess())
            {
                if (resultInfo.IfAudit == IfAuditStatus.AuditedPass)
                {
                    // The AuditedPass entry repeats the same field values as the Auditing entry,
                    // differing only in operation type.
                    RecordBillOperationLog(BillNumberId, Convert.ToInt32(input.BillType), input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.TotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.AuditedPass);
                    if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        BillBatchPassInfoDetail billbatch = new BillBatchPassInfoDetail();
                        billbatch.BillNumberID = input.BillNumberID;
                        billbatch.BillType = input.BillType;
                        billbatch.BillCode = input.BillCode;
                        billbatch.BillDate = Convert.ToDateTime(input.BillDate);
                        billbatch.BillTime = input.BillTime;
                        // The real DealBID and BID are packed, so the batch pass receives the
                        // counterpart values that were validated earlier in CheckBacthAduit.
                        billbatch.DealBID = input.DealBID;
                        billbatch.BID = input.BID;
                        billbatch.DID = input.DID;
                        billbatch.EID = input.EID;
                        billbatch.NTotalMoney = input.TotalMoney;
                        // PacketPassBill wraps the single detail, and a result other than WithOk
                        // leaves the bill audited without an AutoPass log entry.
                        var message = BatchPassBill(PacketPassBill(billbatch), 0);
                        if (message.Result.Type == MsgType.WithOk)
                        {
                            // The AutoPass entry is the last step, written only after a WithOk
                            // batch pass.
                            RecordBillOperationLog(BillNumberId, Convert.ToInt32(input.BillType), input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.TotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.AutoPass, false);//记录操作日志
                        }
                    }
                }
            }

        }
    }
}
