/*
 * Audits one inbound shared-fee bill in a batch. CheckBacthAduit loads the bill's index row, stops
 * at the first failing employee, department or audit-status check, and then calls Auditing.
 * Auditing reloads the full bill, maps it and its source rows into AuditingReasonParams, and asks
 * AuditingVerify whether the audit direction is valid. A successful WaitAudit result hands the
 * bill to MakerPass, which runs the maker audit, writes operation logs and, for a draft bill when
 * LIMIT_AUDIT_BILL_AUTO_PASS is set, passes it in a one-bill batch. Failures come back as an
 * AuditResult with Issuccess false, not as exceptions.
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
using AutoMapper;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;


namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Expense
{
    /// <summary>
    /// 进项费用摊销单
    /// </summary>
    [IocServiceNamed("BUYSHAREFEEBILL_VCHTYPE_AUDIT")]
    public class BasInSharedFeeBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 进项费用摊销单  批量审核
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {

            // A null index row is reported with the inherited Error text; the later checks put
            // their own message into error.
            BillIndexDto entity = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string error = "";

            if (entity == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }

            // Each check returns false with its message in error; the first failure is returned,
            // and no later check or audit runs.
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
            // The audit uses the BillNumberID from the loaded index row, not the method's
            // argument.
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
               ISharedFeeBillAppService sharedfeebillprovide = IocInstance.Resolve<ISharedFeeBillAppService>("");
                SharedBill_LoadBillDto input = sharedfeebillprovide.LoadBill(billNumberID, (int)BillType.BUYSHAREFEEBILL_VCHTYPE);

                if (input == null)
                {
                    obj.Issuccess = false;
                    obj.Message = Error;
                    return obj;
                }
                // A loaded bill whose id is zero or below is rejected the same way as a missing
                // one.
                if (input.BillNumberID <= 0)
                {
                    obj.Issuccess = false;
                    obj.Message = Error;
                    return obj;
                }
                // A new mapper configuration is built on each call; AutoMapper fills
                // AuditingReasonParams from the loaded bill's same-named properties.
                var _mapper = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SharedBill_LoadBillDto, AuditingReasonParams>();
                    configExpression.CreateMap<SharedFeeBillFeeDetailOutput, AuditingReasonDetailsParams>();

                }).CreateMapper();

                //用于审核是否指向合法判断和审核时记录审核指向等参数
                AuditingReasonParams savedAuditingReasonParams = _mapper.Map<AuditingReasonParams>(input);

                //处理审核指向
                savedAuditingReasonParams.SourceDetails = new List<AuditingReasonDetailsParams>();
                // SourceDetails must hold a List<Dictionary<string, object>>, and only these
                // hand-built rows reach AuditingVerify because the list was replaced just above.
                // Any other type, a missing key or an unparsable value throws and ends in the
                // catch below, so one bad row fails the whole audit.
                foreach (Dictionary<string, object> item in (List<Dictionary<string, object>>)input.SourceDetails)
                {
                    AuditingReasonDetailsParams auditdetailitem = new AuditingReasonDetailsParams();
                    // Each value is turned into text and parsed as Int32: a stored 12 or "12" both
                    // give 12, while a value above 2,147,483,647 throws OverflowException.
                    auditdetailitem.FromBillNumberId = Convert.ToInt32(item["frombillnumberid"].ToString());
                    auditdetailitem.FromBillId = Convert.ToInt32(item["frombillid"].ToString());
                    auditdetailitem.FromBillType = Convert.ToInt32(item["frombilltype"].ToString());
                    auditdetailitem.__RowIndex = Convert.ToInt32(item["showorder"].ToString());
                    savedAuditingReasonParams.SourceDetails.Add(auditdetailitem);

                }
                //处理审核指向合法判断
                AuditResult auditResult = AuditingVerify(input.BillCode, savedAuditingReasonParams, db);
                // Only a successful verify of type WaitAudit starts MakerPass. The verify result
                // is returned unchanged either way, so the outcome of the maker audit and of the
                // pass does not change it.
                if (auditResult.Issuccess == true && auditResult.AuditType == "WaitAudit")
                {
                   MakerPass(billNumberID, input);
                }
                return auditResult;
            }
            catch (Exception)
            {
                // Any exception from loading, casting, parsing, verifying or MakerPass becomes
                // this fixed message with the bill code, for example 【B001】 followed by the text.
                obj.Issuccess = false;
                obj.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return obj;
            }
        }

        /// <summary>
        /// Returns nothing, so the caller does not learn whether the maker audit or the pass
        /// succeeded.
        /// </summary>
        public void MakerPass(long BillNumberId, SharedBill_LoadBillDto input)
        {
            //审核过程开始
            IBillAuditingActionManager billAuditingActionManager = IocInstance.Resolve<IBillAuditingActionManager>("");
            AuditingWayOfMakerParams audit = new AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = BillType.BUYSHAREFEEBILL_VCHTYPE,
                Maker = input.Maker
            };
            MakerAuditResult ret = billAuditingActionManager.MakerAudit(audit);
            //审核过程结束

            //接口：【审核通过后回调】
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.TotalMoney, Logger.BillOperationLog.BillOperationType.Auditing, true);


            // The Auditing log above is written whatever ret holds; the AuditedPass log and the
            // auto pass need both IsSuccess() and an AuditedPass status.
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
                // DealBID and BID are set to 0, matching the zeros passed to every log call here.
                modelPass.DealBID = 0;
                modelPass.BID = 0;
                modelPass.DID = input.DID;
                modelPass.EID = input.EID;
                // The pass record takes NTotalMoney, while the log calls in this method pass
                // TotalMoney.
                modelPass.NTotalMoney = input.NTotalMoney;
                var param = PacketPassBill(modelPass);
                // The Pass log is written only when the batch pass reports WithOk; no other
                // outcome is logged or returned.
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
