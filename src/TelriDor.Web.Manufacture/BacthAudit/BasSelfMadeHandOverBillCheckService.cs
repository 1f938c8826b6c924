/*
 * Runs the batch-audit path for one self-made hand-over bill. CheckBacthAduit reads the bill's
 * index record and stops at the first failed check: audit status, then employee, then department,
 * then workshop. If every check passes, it hands over to Auditing. Auditing loads the full bill,
 * maps it into audit-reason parameters and runs the shared verification. When that leaves the bill
 * waiting for audit, MakerPass records the maker's audit and, if it passes and auto-pass is
 * enabled, pushes the bill through batch approval. Failures are reported through an AuditResult's
 * Issuccess and Message rather than by throwing.
 */
using Galbenia.Dependency;
using System;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Core.Billings;
using AutoMapper;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.LoadBill;
using System.Linq;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// 单据自制料品交接单
    /// </summary>
    [IocServiceNamed("SELFMADE_HANDOVERBILL_VCHTYPE_AUDIT")]
    public class BasSelfMadeHandOverBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 检查基础数据
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="billtype"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            //根据单据ID获取单据信息
            BillIndexDto basinfo = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string msg = "";
            // A null index record returns the generic error before any check runs.
            if (basinfo == null)
            {
                //不存在该单据
                result.Issuccess = false;
                result.Message = "单据信息存在错误，无法提交审核！";
                return result;
            }
            //是否能提交审核
            if (!CheckAuditStutas(basinfo.BillCode, basinfo.IfAudit,out msg))
            {
                // Each check returns at once with its own message, so a bill with both a bad
                // employee and a bad department reports only the employee problem.
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //检查业务员
            if (!CheckEmployee(basinfo.BillCode, basinfo.EID, db,out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //检查部门
            if (!CheckDepartment(basinfo.BillCode, basinfo.DID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //检查生产部门
            if (!CheckWorkShop(basinfo.BillCode, basinfo.WID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //审核
            result = Auditing(basinfo.BillCode, basinfo.BillNumberID, db);

            // Reached only when every check passed; the result now comes wholly from Auditing and
            // replaces the empty one built above.
            return result;
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="BillCode"></param>
        /// <param name="billNumberID"></param>
        /// <param name="db"></param>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult result = new AuditResult();
            try
            {
                //加载单据信息
                ISelfMadeBillManager manager = IocInstance.Resolve<ISelfMadeBillManager>();
                var loadBillInput = new LoadBillInputDto { BillNumberID = billNumberID, BillType = BillType.SELFMADE_HANDOVERBILL_VCHTYPE };
                LoadBillObjectMapper<LoadBillInputDto> loadBillMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadBillInput, BillType.SELFMADE_HANDOVERBILL_VCHTYPE);
                var output = manager.LoadBill<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>(loadBillMapper);
                // A missing bill and a bill loaded with a non-positive ID give the same generic
                // message, so a caller cannot tell the two apart.
                if (output == null)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                if (output.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                // The AutoMapper configuration is built anew on each call. TotalQty is the sum of
                // the detail Qty values: details of 2 and 3.5 give 5.5, and an empty detail list
                // gives 0. The detail map is registered alongside it so the details collection can
                // be mapped into the reason parameters.
                var reasonParams = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SelfMadeHandOverBillIndex_LoadBillDto, AuditingReasonParams>()
                    .ForMember(a => a.TotalQty, opt => opt.MapFrom(src => src.Details.Sum(c => c.Qty)));
                    configExpression.CreateMap<SelfMadeHandOverBillDetail_LoadBillDto, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(output);

                //基础审核验证
                result = AuditingVerify(output.BillCode, reasonParams,db);
                //制单当天审核自动通过
                if (result.Issuccess && result.AuditType == "WaitAudit")
                {
                    //自动审核 操作日志
                    MakerPass(billNumberID, output);
                }
                // If verification fails, or succeeds with any AuditType other than WaitAudit, the
                // result is returned unchanged and the maker step is skipped.
                return result;
            }
            catch (Exception)
            {
                // Any exception lands here, including one thrown inside MakerPass. The result
                // becomes a failure naming the bill code in 【】 brackets. Log entries and audit
                // actions that MakerPass already completed are not undone here.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }

        }

        /// <summary>
        /// 自动审核
        /// </summary>
        public void MakerPass(long BillNumberId, SelfMadeHandOverBillIndex_LoadBillDto input)
        {
            // The maker audit runs first; its outcome decides which later logs are written and
            // whether auto-approval is tried.
            IBillAuditingActionManager manager = IocInstance.Resolve<IBillAuditingActionManager>();
            var MakerPass = manager.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker
            });

            //制单操作日志
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate,
                 0, 0,
                input.EID, input.DID,
                decimal.Zero,
                BillOperationType.Auditing, true);

            // The Auditing log entry above is written whatever the maker audit returned. What
            // follows runs only if that call succeeded and left the bill in AuditedPass. Every
            // amount logged for this bill type is zero. A BillDate that Convert.ToDateTime cannot
            // convert throws, and Auditing's catch turns that into a failed result.
            if (MakerPass.IsSuccess() && MakerPass.IfAudit == IfAuditStatus.AuditedPass)
            {
                //审核操作日志
                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate,
                     0, 0,
                    input.EID, input.DID,
                    decimal.Zero,
                    BillOperationType.AuditedPass, true);


                //制单是否自动审核 （针对制单当天的单据）
                if (input.Draft && TelriDor.Web.Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    #region 审批
                    //明细索引字段拼接
                    var approveParam = new BillBatchPassInfoDetail
                    {
                        BillNumberID = input.BillNumberID,
                        BillType = input.BillType,
                        BillCode = input.BillCode,
                        BillDate = Convert.ToDateTime(input.BillDate),
                        BillTime = input.BillTime,
                        DealBID = 0,
                        BID = 0,
                        DID = input.DID,
                        EID = input.EID,
                        NTotalMoney = 0
                    };
                    //单据待审核；调用审批
                    var apppass = BatchPassBill(PacketPassBill(approveParam), 0);
                    // Auto-approval needs both the bill's Draft flag and the global
                    // LIMIT_AUDIT_BILL_AUTO_PASS setting. The AutoPass log is written only when
                    // the batch pass reports WithOk; any other outcome is dropped and does not
                    // change the AuditResult that Auditing returns.
                    if (apppass.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                    {
                        //审批操作日志
                        RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate,
                             0, 0,
                            input.EID, input.DID,
                            decimal.Zero,
                            BillOperationType.AutoPass, false);
                    }
                    #endregion
                }
            }
        }

    }
}
