/*
 * Validates a purchase-request document and, if it passes, verifies it against the shared approval
 * rules and submits it for approval. CheckBacthAduit reads the index row through CheckBasInfo,
 * rejects stopped, referenced or wrongly-statused requests, and checks the employee and
 * department. It then calls Auditing with the row's code and ID. Auditing reloads the full bill,
 * maps it to AuditingReasonParams, and logs and submits it only when AuditingVerify succeeds with
 * AuditType "WaitAudit".
 */
using System;
using System.Web;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos;
using AutoMapper;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    /// 采购申请单审核
    /// </summary>
    [IocServiceNamed("BUYREQUESTBILL_VCHTYPE_AUDIT")]
    public class BasBuyRequestBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Numeric bill type passed to the approval manager as BillType for purchase-request
        /// documents.
        /// </summary>
        private const int BUYREQUEST_BILL_TYPE = 204;

        /// <summary>
        /// Returns the message of the first failing check, or Auditing's result when every check
        /// passes. billtype is used only for the CheckBasInfo lookup.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            BillIndexDto model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string message = "";
            // When no row is found, the inherited Error message is returned before any field is
            // read.
            if (model == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }
            // Unlike the inquiry service, the stop flag is checked here before the referenced
            // flags.
            if (!CheckIsStop(model.BillCode, model.IsStop, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }
            // A request already carried into an inquiry, a purchase or an order (any nonzero flag)
            // is treated as referenced and cannot be resubmitted.
            if (model.IsAsk != 0 || model.IsBuy != 0 || model.IsOrder != 0)
            {
                result.Issuccess = false;
                result.Message = string.Format(IsReferError, model.BillCode);
                return result;
            }
            // The status is checked after the referenced flags, so a referenced request reports
            // IsReferError even if its status would also fail.
            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }

            // Partner fields are not checked for purchase requests; only employee and department
            // are checked.
            if (!CheckEmployee(model.BillCode, model.EID, db, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }

            // The department is the last check before Auditing.
            if (!CheckDepartment(model.BillCode, model.DID, db, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }

          

            // The row's BillNumberID is passed on, not the caller's argument.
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
            // This object is returned only on the failure paths. A successful path returns the
            // verification result instead.
            AuditResult result = new AuditResult();
            try
            {
                // As with the other document types, any exception from here on becomes a failed
                // result carrying the bill code.
                var input = IocInstance.Resolve<IBuyRequestBillAppService>().LoadBill(billNumberID);
                if (input == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                // An ID of zero or below counts as a missing bill.
                if (input.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }

                // The mapper configuration is rebuilt on each call. The detail map covers the
                // request's detail lines.
                var cfg = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyRequestBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<BuyRequestBillOutputDetail, AuditingReasonDetailsParams>();

                });
                var mapper = cfg.CreateMapper();
                var sourceParams = mapper.Map<AuditingReasonParams>(input);

                var auditResult = AuditingVerify(input.BillCode, sourceParams, db);

                #region #审核通过
                // A failed verification is returned unchanged, with no log and no submission.
                if (auditResult.Issuccess)
                {
                    // Only the exact, case-sensitive value "WaitAudit" leads to logging and
                    // submission. Other successful results return as they are.
                    if (auditResult.AuditType == "WaitAudit")
                    {
                        // The amount is logged as zero. The log comes before the maker submission,
                        // whose result is discarded.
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

                        // The bill type sent to the approval manager is the class constant, not
                        // input.BillType, which is used only for the log.
                        IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
                        {
                            BillNumberID = billNumberID,
                            BillType = (BillType)BUYREQUEST_BILL_TYPE,
                            Maker = input.Maker
                        });
                    }
                }
                #endregion

                // The caller sees AuditingVerify's outcome, whether or not MakerAudit succeeded.
                return auditResult;
            }
            catch (Exception)
            {
                // The exception is discarded, so the user sees only this message with the bill
                // code.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！" ;
                return result;
            }

        }
    }
}
