/*
 * Runs the batch-audit path for price-response bills. CheckBacthAduit loads the index record,
 * rejects stopped or already-referenced bills, then checks employee, department, BID and DealBID,
 * returning at the first failure. A bill that passes goes to Auditing, which reloads it, maps it
 * onto the audit-rule parameters and runs the shared verification. A passing result marked
 * WaitAudit leads to one Auditing log entry and an inline maker-audit request, with no posting
 * step. Failures come back as an AuditResult rather than as a thrown exception.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    /// <para>************************************************</para>
    /// <para>* 功能描述:报价单批量审核基础检测逻辑实现类</para>
    /// <para>* 创始时间：2018-03-27 17:54</para>
    /// </summary>
    [IocServiceNamed("PRICERESPONSE_VCHTYPE_AUDIT")]
    public class BasPriceResponseBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 检测单据前进行基础检测
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            BillIndexDto basInfo = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult res = new AuditResult();
            string msg = "";
            if (basInfo == null) { res.Issuccess = false; res.Message = Error; return res; }

            // Stop status is tested before anything else, so a stopped bill reports that even if
            // its references are also invalid.
            if (!CheckIsStop(basInfo.BillCode, basInfo.IsStop, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            // Any non-zero Isdone rejects the bill; IsReferError is a format string that is filled
            // in with the bill code.
            if (basInfo.Isdone != 0) { res.Issuccess = false; res.Message = string.Format(IsReferError, basInfo.BillCode); return res; }

            if (!CheckEmployee(basInfo.BillCode, basInfo.EID, db, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            if (!CheckDepartment(basInfo.BillCode, basInfo.DID, db, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            if (!CheckBType(basInfo.BillCode, basInfo.BID, db, 0, out msg, false)) { res.Issuccess = false; res.Message = msg; return res; }

            if (!CheckBType(basInfo.BillCode, basInfo.DealBID, db, 1, out msg, false)) { res.Issuccess = false; res.Message = msg; return res; }

            // No stock ID is checked for this bill type; audit status is the last base check
            // before Auditing.
            if (!CheckAuditStutas(basInfo.BillCode, basInfo.IfAudit, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            res = Auditing(basInfo.BillCode, basInfo.BillNumberID, db);

            return res;
        }

        /// <summary>
        /// 报价单审核
        /// </summary>
        /// <param name="BillCode"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult validateReult = new AuditResult();
            try
            {
                var modelApp = IocInstance.Resolve<IPriceResponseBillAppService>();
                // LoadBill takes only the bill number here, and a null bill or one with a
                // non-positive number returns the inherited Error.
                var model = modelApp.LoadBill(billNumberID);
                if (model == null)
                {
                    validateReult.Issuccess = false;
                    validateReult.Message = Error;
                    return validateReult;
                }
                if (model.BillNumberID <= 0)
                {
                    validateReult.Issuccess = false;
                    validateReult.Message = Error;
                    return validateReult;
                }
                // The mapper is rebuilt on each call and maps PriceResponseBillOutput and its
                // detail rows onto the audit-rule parameters.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<PriceResponseBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<PriceResponseBillOutputDetail, AuditingReasonDetailsParams>();
                });
                var mapper = config.CreateMapper();
                var collectReason = mapper.Map<AuditingReasonParams>(model);
                AuditResult result = AuditingVerify(model.BillCode, collectReason, db);
                //更改审核结果1、校验成功且不为直接审核则默认制单人审核2、校验失败
                if (result.Issuccess && result.AuditType == "WaitAudit")
                {
                    // This log entry carries decimal.Zero as its money value and is written before
                    // the maker audit is requested.
                    RecordBillOperationLog(billNumberID, (int)model.BillType, model.BillCode, model.BillDate, model.DealBID, model.BID, model.EID, model.DID, decimal.Zero, BillOperationType.Auditing, true);
                    //制单处理
                    var maResult = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(
                                new AuditingWayOfMakerParams
                                {
                                    BillNumberID = billNumberID,
                                    BillType = TelriDor.Web.Models.BillType.PRICERESPONSE_VCHTYPE,
                                    Maker = model.Maker,
                                });
                }

                // The verification result is returned whether or not the WaitAudit branch ran.
                return result;
            }
            catch
            {
                // The bare catch turns any exception from loading, mapping, verification or the
                // maker audit into this generic message naming the caller's BillCode.
                validateReult.Issuccess = false;
                validateReult.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return validateReult;
            }
        }
    }
}
