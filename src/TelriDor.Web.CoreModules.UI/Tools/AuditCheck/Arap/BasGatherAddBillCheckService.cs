/*
 * Checks receipt bills of type GETMONEY_ADD_VCHTYPE and submits them for batch auditing.
 * CheckBacthAduit loads the bill index and runs the employee, department and audit-status checks,
 * stopping at the first failure; only a bill that passes all three reaches Auditing. Auditing
 * loads the full bill, maps it to audit parameters and runs the module verification. When
 * verification succeeds with AuditType "WaitAudit", MakerPass submits the maker audit and logs it;
 * if the audit passes at once, it logs that too and may post the bill automatically.
 */
using System;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Logger;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Arap
{
    /// <summary>
    /// 	菜单名：收款单   功能：批量审核/未审核前 检查
    /// </summary>
    [IocServiceNamed("GETMONEY_ADD_VCHTYPE_AUDIT")]
    public class BasGatherAddBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 	批量审核 检查
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="billtype"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null result from CheckBasInfo ends the check at once with the inherited Error
            // message.
            BillIndexDto bill = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();

            #region 检查
            string msg = "";
            if (bill == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }
            //检查人员是否有权限操作(针对有操作社区的单据)
            if (!CheckEmployee(bill.BillCode, bill.EID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //检查部门是否有权限操作
            if (!CheckDepartment(bill.BillCode, bill.DID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //检查单据是否已完成审核
            if (!CheckAuditStutas(bill.BillCode, bill.IfAudit, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            // The result from Auditing replaces the default result entirely.
            result = Auditing(bill.BillCode, bill.BillNumberID, db);
            #endregion
            return result;
        }
        /// <summary>
        ///     批量提交审核
        /// </summary>
        /// <param name="BillCode">单据编号</param>
        /// <param name="billNumberID">单据ID</param>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult result = new AuditResult();
            try
            {
                // The app service is resolved on every call rather than held as a field of this
                // transient class.
                IGatherAddBillAppService _GatherAddBillAppService = IocInstance.Resolve<IGatherAddBillAppService>("");
                //单据数据
                var bill = _GatherAddBillAppService.LoadBill(billNumberID);
                if (bill == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                // A loaded bill whose BillNumberID is zero or negative is treated the same as a
                // missing one.
                if (bill.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                //构造审核dto
                var mapperConfig = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<GatherAddBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<AddebtBillDetailOutput, AuditingReasonDetailsParams>();
                });
                var _AuditingReason = mapperConfig.CreateMapper().Map<AuditingReasonParams>(bill);
                //调用模块验证方法
                var checkResult = AuditingVerify(bill.BillCode, _AuditingReason,db);
                //同步第三方处理
                if (checkResult.Issuccess && checkResult.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID,bill);
                }
                return checkResult;
            }
            catch (Exception)
            {
                // Any exception from loading, mapping, verifying or MakerPass is swallowed here
                // and becomes a generic failure message that names the bill code.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }
        }
        /// <summary>
        ///     单据提交审核
        /// </summary>
        /// <param name="BillNumberId"></param>
        /// <param name="input"></param>
        public void MakerPass(long BillNumberId,GatherAddBillOutput input)
        {
            //提交审核
            var result = IocInstance.Resolve<IBillAuditingActionManager>("").MakerAudit(new BillPublicService.Auditing.AuditingWayOfMakerParams
            {
                BillNumberID = BillNumberId,
                BillType = BillType.GETMONEY_ADD_VCHTYPE,
                Maker = input.Maker
            });

            //记录---录单日志
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, Logger.BillOperationLog.BillOperationType.Auditing, true);
            //修改审核状态
            if (result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录---审核日志
                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, Logger.BillOperationLog.BillOperationType.AuditedPass, true);
                //过账
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Reached only when the maker audit passed at once, the bill is a draft and
                    // LIMIT_AUDIT_BILL_AUTO_PASS is set; the header fields are copied into one
                    // pass detail, with BillDate converted by Convert.ToDateTime.
                    var bill = new BillBatchPassInfoDetail
                    {
                        BillNumberID = input.BillNumberID,
                        BillType = input.BillType,
                        BillCode = input.BillCode,
                        BillDate = Convert.ToDateTime(input.BillDate),
                        BillTime = input.BillTime,
                        DealBID = input.DealBID,
                        BID = input.BID,
                        DID = input.DID,
                        EID = input.EID,
                        NTotalMoney = input.NTotalMoney
                    };
                    //调用过账
                    var passResult = BatchPassBill(PacketPassBill(bill), 0);
                    //记录 过账日志
                    if (passResult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                    {
                        // The AutoPass log is written only when the pass result type is WithOk; a
                        // failed pass leaves no log entry and is not reported to Auditing, because
                        // MakerPass returns nothing.
                        RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney,
                            Logger.BillOperationLog.BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
