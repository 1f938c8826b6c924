/*
 * Audits one expense adjustment bill in a batch. CheckBacthAduit loads the index row and runs the
 * employee, department, fee-account and audit-status checks in order, stopping at the first
 * failure, before calling Auditing. Auditing loads the full bill from IMoveMoneyBillAppService,
 * maps it straight into AuditingReasonParams and has AuditingVerify judge the audit direction. On
 * a successful WaitAudit result, MakerPass runs the maker audit, writes operation logs and, for a
 * draft bill when LIMIT_AUDIT_BILL_AUTO_PASS is set, passes it in a one-bill batch. This bill's
 * DealBID and BID are carried into every log and pass record.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill;
using TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;
using AutoMapper;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill;
using TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill.Dtos;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Expense
{
    /// <summary>
    /// 调整单
    /// </summary>
    [IocServiceNamed("MONEY_CHANGE_VCHTYPE_AUDIT")]
    public class BasMoveMoneyBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 费用调整单 批量审核
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID,int billtype, IDbContext db)
        {
            
            // A null index row is reported with the inherited Error text; the other checks report
            // the message they put into error.
            BillIndexDto entity = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string error = "";
           
            if (entity == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }

            // Each failing check ends the method with its own message; later checks and the audit
            // are skipped.
            if (!CheckEmployee(entity.BillCode, entity.EID, db, out error))
            {
                result.Issuccess = false;
                result.Message = error;
                return result;
            }

            if (!CheckDepartment(entity.BillCode, entity.DID, db, out error))
            {
                result.Issuccess = false;
                result.Message = error;
                return result;
            }

           
            
            // The fee account is checked only when FeeAID is above 0; a bill with FeeAID 0 skips
            // CheckAtype and goes on to the status check.
            if (entity.FeeAID>0 && !CheckAtype(entity.BillCode, entity.FeeAID, db, out error))
            {
                result.Issuccess = false;
                result.Message = error;
                return result;
            }

            if (!CheckAuditStutas(entity.BillCode, entity.IfAudit, out error))
            {
                result.Issuccess = false;
                result.Message = error;
                return result;
            }

            // Auditing takes its BillNumberID from the index row, not from the argument.
            result = Auditing(entity.BillCode, entity.BillNumberID, db);
            return result;
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="BillCode"></param>
        /// <param name="billNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult obj = new AuditResult();

            try
            {
                IMoveMoneyBillAppService moveappprovider = IocInstance.Resolve<IMoveMoneyBillAppService>("");
                // LoadBill here takes only the id; the bill type is fixed later in MakerPass.
                MoveMoneyBillOutput input = moveappprovider.LoadBill(billNumberID);

                if (input == null)
                {
                    obj.Issuccess = false;
                    obj.Message = Error;
                    return obj;
                }
                // An id of zero or below is treated like a missing bill.
                if (input.BillNumberID <= 0)
                {
                    obj.Issuccess = false;
                    obj.Message = Error;
                    return obj;
                }
                // Source rows are not rebuilt by hand here; AuditingReasonParams, its
                // SourceDetails included, gets only what AutoMapper produces from same-named
                // members of the loaded bill.
                var _mapper = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<MoveMoneyBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<MoveMoneyBillDetailOutput, AuditingReasonDetailsParams>();
                }).CreateMapper();

                //用于审核是否指向合法判断和审核时记录审核指向等参数
                AuditingReasonParams savedAuditingReasonParams = _mapper.Map<AuditingReasonParams>(input);

                //处理审核指向合法判断
                AuditResult auditResult = AuditingVerify(input.BillCode, savedAuditingReasonParams, db);
                // MakerPass runs only for a successful WaitAudit result, and the verify result is
                // returned as it is whatever MakerPass does.
                if (auditResult.Issuccess == true && auditResult.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, input);
                }
                return auditResult;
            }
            catch (Exception)
            {
                // Any exception, including one thrown inside MakerPass, becomes this fixed message
                // built around the bill code.
                obj.Issuccess = false;
                obj.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return obj;
            }
        }

        /// <summary>
        /// Returns nothing; a failed maker audit or pass changes no result the caller sees.
        /// </summary>
        public void MakerPass(long BillNumberId, MoveMoneyBillOutput input)
        {

            //审核过程开始
            IBillAuditingActionManager billAuditingActionManager = IocInstance.Resolve<IBillAuditingActionManager>("");
            AuditingWayOfMakerParams audit = new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = BillType.MONEY_CHANGE_VCHTYPE,
                Maker = input.Maker
            };
            // The Auditing log that follows is written whether this call succeeds or not.
            MakerAuditResult ret = billAuditingActionManager.MakerAudit(audit);
            //审核过程结束

            //接口：【审核通过后回调】
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, Logger.BillOperationLog.BillOperationType.Auditing, true);


            // Both IsSuccess() and an AuditedPass status are required. An EndPassed status does not take this
            // branch.
            if (ret.IsSuccess() && ret.IfAudit == Models.Auditing.IfAuditStatus.AuditedPass)
            {
                
                /////接口:【审核】
                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, Logger.BillOperationLog.BillOperationType.AuditedPass, true);
                //用户体验优化：费用模块的单据不需要进入临时区，即平台默认制单以后自动审核通过。
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                   
                    // 执行通过操作
                    BillBatchPassInfoDetail modelPass = new BillBatchPassInfoDetail();
                    //body
                    modelPass.BillNumberID = input.BillNumberID;
                    // Apart from the BillDate conversion, every field is copied from the loaded
                    // bill, including DealBID and BID.
                    modelPass.BillType = input.BillType;
                    modelPass.BillCode = input.BillCode;
                    modelPass.BillDate = Convert.ToDateTime(input.BillDate);

                    modelPass.BillTime = input.BillTime;
                    // DealBID and BID take the bill's own values here, and the log calls use the
                    // same values.
                    modelPass.DealBID = input.DealBID;
                    modelPass.BID = input.BID;
                    modelPass.DID = input.DID;
                    modelPass.EID = input.EID;
                    modelPass.NTotalMoney = input.NTotalMoney;
                    // PacketPassBill wraps the pass record into the batch of one that BatchPassBill
                    // takes.
                    var param = PacketPassBill(modelPass);
                    // BatchPassBill gets the packed batch with 0 as its second argument; the Pass
                    // log is written only for WithOk, and no other outcome is recorded.
                    if (BatchPassBill(param, 0).Result.Type == MsgType.WithOk)
                    {

                        ////接口:【通过】
                        RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, Logger.BillOperationLog.BillOperationType.Pass, false);

                    }

                }
            }
        }
    }
}
