/*
 * Validates a price-inquiry document and, if every check passes, runs it through the shared
 * approval rules and submits it for approval. CheckBacthAduit loads the document's index row with
 * CheckBasInfo and runs a chain of checks that stops at the first failure. If all checks pass, it
 * calls Auditing with the code and ID taken from that row. Auditing reloads the full bill, maps it
 * with AutoMapper for AuditingVerify, and writes a pending log and calls MakerAudit only when
 * verification succeeds with AuditType "WaitAudit".
 */
using System;
using System.Web;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos;
using AutoMapper;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    /// 询价单审核
    /// </summary>
    [IocServiceNamed("PRICEQUERY_VCHTYPE_AUDIT")]
    public class BasAskPriceBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Numeric bill type passed to the approval manager as BillType for price-inquiry
        /// documents.
        /// </summary>
        private const int ASKPRICE_BILL_TYPE = 185;

        /// <summary>
        /// The result is either the message of the first failing check or whatever Auditing
        /// returns. The checks run in this order: missing row, referenced, stopped, status,
        /// employee, department and the two partner fields. The billtype argument is used only for
        /// the CheckBasInfo lookup.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            BillIndexDto model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string message = "";
            // A null row ends the check with the inherited Error message, so later checks can read
            // model fields without a null test.
            if (model == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }
            // A nonzero Isdone marks the inquiry as already referenced downstream, and it is
            // rejected with IsReferError before any other check.
            if(model.Isdone != 0)
            {
                result.Issuccess = false;
                // The bill code is the only argument formatted into IsReferError.
                result.Message = string.Format(IsReferError, model.BillCode);
                return result;
            }
            // Stopped documents and status are checked before the employee, department and partner
            // lookups that hit the database.
            if (!CheckIsStop(model.BillCode, model.IsStop, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            // The status check runs before any database-backed reference check, so an
            // already-audited inquiry is reported without looking up the employee or partners.
            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            if (!CheckEmployee(model.BillCode, model.EID, db, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }

            if (!CheckDepartment(model.BillCode, model.DID, db, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            // BID is checked with the flag 0 and DealBID with the flag 1, the same way as for
            // expense documents.
            if (!CheckBType(model.BillCode, model.BID, db, 0, out message, false))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }

            // This call differs from the previous one only in the field and the flag 1.
            if (!CheckBType(model.BillCode, model.DealBID, db, 1, out message, false))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
          

            // The code and ID passed on come from the loaded row, not from the caller's
            // BillNumberID argument.
            result = Auditing(model.BillCode, model.BillNumberID, db);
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
            // This object is filled only on the failure paths; on success the method returns
            // AuditingVerify's own result.
            AuditResult result = new AuditResult();
            try
            {
                var input = IocInstance.Resolve<IAskPriceBillAppService>().LoadBill(billNumberID);
                if (input == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                // A loaded bill whose BillNumberID is zero or negative is rejected the same way as
                // a null one.
                if (input.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }

                // The configuration is rebuilt on every call. The detail map lets the bill's
                // detail lines map to AuditingReasonDetailsParams.
                var cfg = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<AskPriceBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<AskPriceBillOutputDetail, AuditingReasonDetailsParams>();

                });
                var mapper = cfg.CreateMapper();
                var sourceParams = mapper.Map<AuditingReasonParams>(input);

                // Verification goes through the shared approval rules; a failed result is returned
                // unchanged, with no logging.
                var auditResult = AuditingVerify(input.BillCode, sourceParams, db);

                #region #审核通过
                if (auditResult.Issuccess)
                {
                    // The comparison with "WaitAudit" is exact and case-sensitive; any other
                    // AuditType on a successful result skips both the log and the submission.
                    if (auditResult.AuditType == "WaitAudit")
                    {
                        // The amount is logged as zero because inquiry documents carry no total
                        // here.
                        RecordBillOperationLog(billNumberID,
                                                  (int)input.BillType,
                                                  input.BillCode,
                                                  input.BillDate,
                                                  input.DealBID,
                                                  input.BID,
                                                  input.EID,
                                                  input.DID,
                                                  decimal.Zero,
                                                  BillOperationType.Auditing, true);   //记录保存为待审核状态日志

                        // The pending log is written before this call and the call's result is
                        // ignored, so the log exists even if the submission fails. The expense
                        // service submits first and checks the result.
                        IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
                        {
                            BillNumberID = billNumberID,
                            BillType = (BillType)ASKPRICE_BILL_TYPE,
                            Maker = input.Maker
                        })
;
                    }
                }
                #endregion

                // The caller receives the verification outcome, not the outcome of the maker
                // submission.
                return auditResult;
            }
            catch (Exception)
            {
                // Any exception from loading, mapping, verifying, logging or submitting becomes
                // this generic message with the bill code, and the exception itself is dropped.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！" ;
                return result;
            }

        }
    }
}
