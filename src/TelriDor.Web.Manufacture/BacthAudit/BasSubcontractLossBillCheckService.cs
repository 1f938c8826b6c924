/*
 * Runs the batch-audit path for one subcontract loss bill. CheckBacthAduit reads the bill's index
 * record and stops at the first failed check: audit status, then employee, then department, then
 * the dealing account in DealBID. If every check passes, it calls Auditing. Auditing loads the
 * full bill through the same manager as other self-made bills, maps it into audit-reason
 * parameters and runs shared verification. A bill left waiting for audit then goes to MakerPass,
 * which logs the maker audit and may auto-approve. Unlike bill types that log zero amounts, every
 * log entry and the approval request here carry the summed detail Total.
 */
using Galbenia.Dependency;
using System;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Core.Billings;
using AutoMapper;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.LoadBill;
using System.Linq;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// 单据委外损耗单
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_LOSS_VCHTYPE_AUDIT")]
    public class BasSubcontractLossBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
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
            if (!CheckAuditStutas(basinfo.BillCode, basinfo.IfAudit, out msg))
            {
                // Checks return on the first failure with that check's message, so only one
                // problem is reported per call.
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //检查业务员
            if (!CheckEmployee(basinfo.BillCode, basinfo.EID, db, out msg))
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
            //检查往来账号
            if (!CheckBType(basinfo.BillCode, basinfo.DealBID, db, 1, out msg, true))
            {
                // The account check is the last gate; it is checked against the DealBID from the
                // index record, not from the fully loaded bill.
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //审核
            result = Auditing(basinfo.BillCode, basinfo.BillNumberID, db);

            // Reached only when every check passed; the result now comes wholly from Auditing.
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
                var loadBillInput = new LoadBillInputDto { BillNumberID = billNumberID, BillType = BillType.SUBCONTRACT_LOSS_VCHTYPE };
                LoadBillObjectMapper<LoadBillInputDto> loadBillMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(loadBillInput, BillType.SUBCONTRACT_LOSS_VCHTYPE);
                var output = manager.LoadBill<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>(loadBillMapper);
                // A null bill and a non-positive loaded ID give the same generic message, so a
                // caller cannot tell the two apart.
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
                // The mapping is rebuilt on each call. TotalQty is the sum of the Qty values in
                // the lower-case details list: quantities 4 and 6 give 10, and an empty list gives
                // 0. The detail map is registered so the details collection can be mapped too.
                var reasonParams = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SubcontractStockBillIndex_LoadBillDto, AuditingReasonParams>()
                    .ForMember(a => a.TotalQty, opt => opt.MapFrom(src => src.details.Sum(c => c.Qty)));
                    configExpression.CreateMap<SubcontractStockBillDetail_LoadBillDto, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(output);

                //基础审核验证
                result = AuditingVerify(output.BillCode, reasonParams,db);
                //制单当天审核自动通过
                if (result.Issuccess && result.AuditType == "WaitAudit")
                {
                    //自动审核 操作日志
                    MakerPass(billNumberID, output);
                }
                // Verification that fails, or that succeeds with an AuditType other than
                // WaitAudit, is returned as it stands without the maker step.
                return result;
            }
            catch (Exception)
            {
                // Any exception, including one thrown from MakerPass after logs were written,
                // becomes a failure naming the bill code in 【】 brackets. The exception itself is
                // discarded.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }

        }
        /// <summary>
        /// 自动审核
        /// </summary>
        public void MakerPass(long BillNumberId, SubcontractStockBillIndex_LoadBillDto input)
        {
            // The maker audit call comes first; its result gates the AuditedPass log and the
            // auto-approval below.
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
                input.details.Sum(a => a.Total),
                BillOperationType.Auditing, true);

            // The Auditing log entry is written whatever the maker audit returned. Amounts are the
            // sum of detail Total values: totals 12.5 and 7.5 log 20. A null details list makes
            // Sum throw, and that exception ends in Auditing's catch.
            if (MakerPass.IsSuccess() && MakerPass.IfAudit == IfAuditStatus.AuditedPass)
            {
                //审核操作日志
                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate,
                     0, 0,
                    input.EID, input.DID,
                    input.details.Sum(a => a.Total),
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
                        DealBID = input.DealBID,
                        BID = input.BID,
                        DID = input.DID,
                        EID = input.EID,
                        NTotalMoney = input.details.Sum(a => a.Total)
                    };
                    //单据待审核；调用审批
                    var apppass = BatchPassBill(PacketPassBill(approveParam), 0);
                    // Approval runs only when the bill is a Draft and LIMIT_AUDIT_BILL_AUTO_PASS
                    // is on. The request carries DealBID, BID and the summed Total, and its
                    // BillDate goes through Convert.ToDateTime, which throws on an unconvertible
                    // value. The AutoPass log is written only on a WithOk result; other outcomes
                    // leave the returned AuditResult unchanged.
                    if (apppass.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                    {
                        //审批操作日志
                        RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate,
                             0, 0,
                            input.EID, input.DID,
                            input.details.Sum(a => a.Total),
                            BillOperationType.AutoPass, false);
                    }
                    #endregion
                }
            }
        }
    }
}
