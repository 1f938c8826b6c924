/*
 * Audits one outbound shared-fee bill in a batch; the flow follows the inbound shared-fee check,
 * with SALESHAREFEEBILL_VCHTYPE as the bill type. CheckBacthAduit loads the index row, stops at
 * the first failing employee, department or audit-status check, and then calls Auditing. Auditing
 * reloads the bill, copies its source rows by hand into AuditingReasonParams and asks
 * AuditingVerify whether the audit direction holds. A successful WaitAudit result goes to
 * MakerPass, which runs the maker audit, logs each step and, for a draft bill when
 * LIMIT_AUDIT_BILL_AUTO_PASS is set, passes the bill. Errors reach the caller only as an
 * AuditResult with Issuccess false.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Dependency;
using JalviTec.ORM;
using TelriDor.DbConnection;
using System.Data.SqlClient;
using TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill;
using TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill.Dtos;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;
using AutoMapper;
using TelriDor.Web.FrameWorks;


namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Expense
{
    /// <summary>
    /// 销项费用摊销单
    /// </summary>
    [IocServiceNamed("SALESHAREFEEBILL_VCHTYPE_AUDIT")]
    public class BasOutSharedFeeBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 销项费用摊销单  批量审核
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {

            // A null index row ends the check with the inherited Error text.
            BillIndexDto entity = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string error = "";

            if (entity == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }

            // The checks run in a fixed order and the first one to fail supplies the returned
            // message.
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
            if (!CheckAuditStutas(entity.BillCode, entity.IfAudit, out error))
            {
                result.Issuccess = false;
                result.Message = error;
                return result;
            }
            // The bill is identified by the index row's BillNumberID, not by the argument passed
            // in.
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
                 ISharedFeeBillAppService sharedfeebillprovider = IocInstance.Resolve<ISharedFeeBillAppService>("");
                // The bill type passed to LoadBill tells the shared-fee service which of its bill
                // kinds to load.
                SharedBill_LoadBillDto input = sharedfeebillprovider.LoadBill(billNumberID, (int)BillType.SALESHAREFEEBILL_VCHTYPE);

                if (input == null)
                {
                    obj.Issuccess = false;
                    obj.Message = Error;
                    return obj;
                }
                // A bill with an id of zero or below fails like a missing one.
                if (input.BillNumberID <= 0)
                {
                    obj.Issuccess = false;
                    obj.Message = Error;
                    return obj;
                }
                // A fresh mapper is configured on each call and fills same-named members only.
                var _mapper = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SharedBill_LoadBillDto, AuditingReasonParams>();
                    configExpression.CreateMap<SharedFeeBillFeeDetailOutput, AuditingReasonDetailsParams>();

                }).CreateMapper();

                //用于审核是否指向合法判断和审核时记录审核指向等参数
                AuditingReasonParams savedAuditingReasonParams = _mapper.Map<AuditingReasonParams>(input);

                //处理审核指向
                savedAuditingReasonParams.SourceDetails = new List<AuditingReasonDetailsParams>();
                // The mapped SourceDetails was just replaced, so AuditingVerify sees only these
                // rows. The cast needs a List<Dictionary<string, object>>; a wrong type, a missing
                // key or a bad value throws, is caught below and fails the audit for the whole
                // bill.
                foreach (Dictionary<string, object> item in (List<Dictionary<string, object>>)input.SourceDetails)
                {
                    AuditingReasonDetailsParams auditdetailitem = new AuditingReasonDetailsParams();
                    // The values are parsed as Int32 from their text: "7" gives 7, while an empty
                    // string or a number beyond Int32 range throws.
                    auditdetailitem.FromBillNumberId = Convert.ToInt32(item["frombillnumberid"].ToString());
                    auditdetailitem.FromBillId = Convert.ToInt32(item["frombillid"].ToString());
                    auditdetailitem.FromBillType = Convert.ToInt32(item["frombilltype"].ToString());
                    // The row's showorder becomes its __RowIndex, so showorder 5 gives __RowIndex
                    // 5.
                    auditdetailitem.__RowIndex = Convert.ToInt32(item["showorder"].ToString());
                    savedAuditingReasonParams.SourceDetails.Add(auditdetailitem);

                }
                //处理审核指向合法判断
                AuditResult auditResult = AuditingVerify(input.BillCode, savedAuditingReasonParams, db);
                // MakerPass runs only after a successful WaitAudit verify; the verify result is
                // still the value returned.
                if (auditResult.Issuccess == true && auditResult.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, input);
                }
                return auditResult;
            }
            catch (Exception)
            {
                // All exceptions, from loading through MakerPass, produce this fixed message with
                // the bill code.
                obj.Issuccess = false;
                obj.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return obj;
            }
        }

        /// <summary>
        /// Returns void, so the result of the maker audit and of the auto pass is not passed back
        /// to Auditing.
        /// </summary>
        public void MakerPass(long BillNumberId, SharedBill_LoadBillDto input)
        {

            //审核过程开始
            IBillAuditingActionManager billAuditingActionManager = IocInstance.Resolve<IBillAuditingActionManager>("");
            AuditingWayOfMakerParams audit = new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = BillType.SALESHAREFEEBILL_VCHTYPE,
                Maker = input.Maker
            };
            // The Auditing log written next does not depend on the outcome of this call.
            MakerAuditResult ret = billAuditingActionManager.MakerAudit(audit);
            //审核过程结束

            //接口：【审核通过后回调】
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, Logger.BillOperationLog.BillOperationType.Auditing, true);

            // An EndPassed status does not take this branch, so no audit-passed log is written for it.
            if (ret.IsSuccess() && ret.IfAudit == Models.Auditing.IfAuditStatus.AuditedPass)
            {

                /////接口:【审核】
                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, Logger.BillOperationLog.BillOperationType.AuditedPass, true);
                //用户体验优化：费用模块的单据不需要进入临时区，即平台默认制单以后自动审核通过。
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                   

                // 执行通过操作
                BillBatchPassInfoDetail modelPass = new BillBatchPassInfoDetail();
                //body
                modelPass.BillNumberID = input.BillNumberID;
                modelPass.BillType = input.BillType;
                modelPass.BillCode = input.BillCode;
                modelPass.BillDate =Convert.ToDateTime( input.BillDate);
                modelPass.BillTime = input.BillTime;
                // This bill type sends 0 for DealBID and BID, as its log calls do.
                modelPass.DealBID = 0;
                modelPass.BID = 0;
                modelPass.DID = input.DID;
                modelPass.EID = input.EID;
                // NTotalMoney goes into the pass record, while the logs here use TotalMoney.
                modelPass.NTotalMoney = input.NTotalMoney;
                var param = PacketPassBill(modelPass);
                // The Pass log needs a WithOk result from the batch pass; any other result leaves
                // no log and no error.
                if (BatchPassBill(param, 0).Result.Type == MsgType.WithOk)
                {
                  
                    ////接口:【通过】
                    RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, Logger.BillOperationLog.BillOperationType.Pass, false);

                }
            }
            }
        }
    }
}
