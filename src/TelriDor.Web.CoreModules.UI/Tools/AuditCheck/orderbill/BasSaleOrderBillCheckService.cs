/*
 * Audits one sales order in a batch. CheckBacthAduit loads the index row and, in order, rejects a
 * stopped bill, a bill already referenced by any of nine downstream flags, a bad audit status, and
 * failing employee, department, two business-unit and stock checks. Auditing then reloads the
 * order, maps it into AuditingReasonParams and has AuditingVerify judge the audit direction. On a
 * successful WaitAudit result it logs the audit, runs the maker audit directly and, when the
 * status is EndPassed or AuditedPass, generates follow-up bills and appends their message.
 * Failures and exceptions come back as an AuditResult with Issuccess false.
 */
using System;
using Galbenia.Dependency;
using JalviTec.ORM;
using System.Data.SqlClient;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.orderbill
{
    /// <summary>
    /// 销售订单
    /// </summary>
    [IocServiceNamed("SALEORDER_VCHTYPE_AUDIT")]
    public class BasSaleOrderBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 销售订单 批量审核
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null index row is reported with the inherited Error text.
            BillIndexDto entity = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string error = "";

            if (entity == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }

            // A stopped bill is rejected first, before the reference and status checks.
            if (!CheckIsStop(entity.BillCode, entity.IsStop, out error))
            {
                result.Issuccess = false;
                result.Message = error;
                return result;
            }

            // Any single nonzero flag rejects the bill, with IsReferError formatted with the bill
            // code; all nine flags must be 0 to go on.
            if (entity.IsGoodsBillRefer != 0 || entity.isrequest != 0 || entity.IsMRPRefer != 0 || entity.IsBuyOrderRefer != 0 || entity.IsBuyBillRefer != 0 || entity.IsSelfMadeTaskRefer != 0 || entity.IsSubcontractTaskRefer != 0 || entity.IsMoneyBillRefer != 0 || entity.IsAllotBillRefer != 0)
            {
                result.Issuccess = false;
                result.Message = string.Format(IsReferError, entity.BillCode);
                return result;
            }

            // Unlike the expense checks, audit status is tested here before the employee and
            // department checks, so its message wins when several would fail.
            if (!CheckAuditStutas(entity.BillCode, entity.IfAudit, out error))
            {
                result.Issuccess = false;
                result.Message = error;
                return result;
            }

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

            // CheckBType runs twice, on BID with 0 and on DealBID with 1; each call returns its
            // own message.
            if (!CheckBType(entity.BillCode, entity.BID, db, 0, out error))
            {
                result.Issuccess = false;
                result.Message = error;
                return result;
            }
            if (!CheckBType(entity.BillCode, entity.DealBID, db, 1, out error))
            {
                result.Issuccess = false;
                result.Message = error;
                return result;
            }

            if (!CheckStock(entity.BillCode, entity.KID, db, 1, out error))
            {
                result.Issuccess = false;
                result.Message = error;
                return result;
            }
            // Auditing uses the index row's BillNumberID rather than the argument.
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
                //销售订单
                ISaleOrderBillAppService saleappprovider = IocInstance.Resolve<ISaleOrderBillAppService>("");
                //销售订单详情
                SaleOrder_LoadBillDto inputppm = saleappprovider.LoadBill(billNumberID);
                if (inputppm == null)
                {
                    obj.Issuccess = false;
                    obj.Message = Error;
                    return obj;
                }
                // An id of zero or below is rejected like a missing order.
                if (inputppm.BillNumberID <= 0)
                {
                    obj.Issuccess = false;
                    obj.Message = Error;
                    return obj;
                }
                // A new mapper is built per call; AuditingReasonParams gets only the order's
                // same-named members, with no hand-built source rows.
                var _mapper = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SaleOrder_LoadBillDto, AuditingReasonParams>();
                    configExpression.CreateMap<SaleOrderBillOutputDetail, AuditingReasonDetailsParams>();
                }).CreateMapper();

                //用于审核是否指向合法判断和审核时记录审核指向等参数
                AuditingReasonParams savedAuditingReasonParams = _mapper.Map<AuditingReasonParams>(inputppm);

                //处理审核指向合法判断
                AuditResult auditResult = AuditingVerify(inputppm.BillCode, savedAuditingReasonParams, db);
                // The Auditing log is written before the maker audit runs, whatever that audit
                // returns.
                if (auditResult.Issuccess == true && auditResult.AuditType == "WaitAudit")
                {
                    //记录审核指向和指向时间
                    RecordBillOperationLog(billNumberID, (int)inputppm.BillType, inputppm.BillCode, inputppm.BillDate, inputppm.DealBID, inputppm.BID, inputppm.EID, inputppm.DID, inputppm.NTotalMoney, Logger.BillOperationLog.BillOperationType.Auditing, true);

                    //直接审核通过
                    IBillAuditingActionManager billAuditingActionManager = IocInstance.Resolve<IBillAuditingActionManager>("");
                    AuditingWayOfMakerParams audit = new AuditingWayOfMakerParams
                    {
                        BillNumberID = billNumberID,
                        BillType = BillType.SALEORDER_VCHTYPE,
                        Maker = inputppm.Maker
                    };
                    // ret.IsSuccess() is not tested here; only the returned IfAudit status decides
                    // whether follow-up bills are generated.
                    MakerAuditResult ret = billAuditingActionManager.MakerAudit(audit);

                    //非生产审核通过后生成单据
                    if (ret.IfAudit == Models.Auditing.IfAuditStatus.EndPassed || ret.IfAudit == Models.Auditing.IfAuditStatus.AuditedPass)
                    {
                        // Follow-up bills are generated only when the maker audit ends as EndPassed or
                        // AuditedPass; the generation messages are added to auditResult.
                        BillHandleResult result = new BillHandleResult();
                        saleappprovider.GenerateBillCore(billNumberID, BillType.SALEORDER_VCHTYPE, result);
                        // The generation message is appended to the verify message, so one
                        // AuditResult carries both.
                        auditResult.Message += result.Message;
                    }
                }
                return auditResult;
            }
            catch (Exception)
            {
                // Any exception, including one from the maker audit or bill generation, becomes
                // this fixed message with the bill code.
                obj.Issuccess = false;
                obj.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return obj;
            }
        }
    }
}
