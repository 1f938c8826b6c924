/*
 * Checks a sale-return bill's employee, department, customer, contact, in-side stock and audit
 * state, then loads the bill and verifies it for audit. CheckBacthAduit returns the message of the
 * first failed check, so one call reports one problem. Auditing maps the loaded bill with
 * AutoMapper alone and calls AuditingVerify. A "WaitAudit" answer leads MakerPass to submit the
 * bill, log each step and, for draft bills with auto-pass enabled, pass the bill automatically.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using Galbenia.Dependency;
using System;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos;
using AutoMapper;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    /// 销售退货具体实现
    /// </summary>
    [IocServiceNamed("SALEBACK_VCHTYPE_AUDIT")]
    public class BasSaleBackBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        #region 批量审核实现
        /// <summary>
        /// 批量审核
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {

            // A null index row stops the call at once with the inherited Error value, before any
            // reference is checked.
            BillIndexDto billcode = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
            string msg = "";
            if (billcode == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }
            // The checks run in order: employee, department, customer BID, contact DealBID,
            // in-side stock, audit state. The first false return gives msg back, and nothing after
            // it runs.
            if (!base.CheckEmployee(billcode.BillCode, billcode.EID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            if (!base.CheckDepartment(billcode.BillCode, billcode.DID, db, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            // The same CheckBType call validates two different ids, with the kind selected by the
            // enum. BID is checked as a customer and DealBID as a contact.
            if (!base.CheckBType(billcode.BillCode, billcode.BID, db, (int)BillBTypeEnum.Customer, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;

            }
            if (!base.CheckBType(billcode.BillCode, billcode.DealBID, db, (int)BillBTypeEnum.Contact, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            // Only the in-side warehouse KInID is checked, because returned goods come back into
            // stock on this bill.
            if (!base.CheckStock(billcode.BillCode, billcode.KInID, db, (int)BillKtypeEnum.In, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            // The audit state is checked last, so reference errors take priority in the reported
            // message.
            if (!base.CheckAuditStutas(billcode.BillCode, billcode.IfAudit, out msg))
            {
                result.Issuccess = false;
                result.Message = msg;
                return result;
            }
            //审核
            result = Auditing(billcode.BillCode, billcode.BillNumberID, db);
            return result;
        }
        #endregion

        #region 审核
        /// <summary>
        /// 审核
        /// <summary>
        ///1、提交审核
        ///2、通过审核 
        ///3、退回+结束
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            // This result serves only the early failures and the catch block. On success the
            // verification result is returned.
            AuditResult result = new AuditResult();
            // Loading, mapping, verification and MakerPass all sit inside this try. Any exception,
            // including one from submission or logging, becomes a generic message built from the
            // BillCode parameter.
            try
            {
                ISaleBackBillAppService SaleBackBill_Service = IocInstance.Resolve<ISaleBackBillAppService>();
                SaleBackBillOutput Item = SaleBackBill_Service.LoadBill(billNumberID);
                // Both a null bill and a BillNumberID of 0 or less return the inherited Error
                // value without verification.
                if (Item == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                else if (Item.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                // The mapper is configured anew on each call. Details here come only from
                // name-based mapping of SaleBackBillOutputDetail, with no hand-built detail lists.
                AuditingReasonParams input = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SaleBackBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<SaleBackBillOutputDetail, AuditingReasonDetailsParams>();
                }).CreateMapper()
                    .Map<AuditingReasonParams>(Item);
                // AuditingVerify receives the BillCode read from the loaded bill, not the
                // parameter.
                AuditResult res = AuditingVerify(Item.BillCode, input, db);//验证审核
                // Submission happens only for a successful result whose AuditType is exactly
                // "WaitAudit". Any other result is returned as it is.
                if (res.Issuccess && res.AuditType == "WaitAudit")//调用提交审核
                {
                    MakerPass(billNumberID, Item);
                }
                return res;
            }
            catch (Exception)
            {
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }
        }

        /// <summary>
        /// Submits the bill under its maker and always writes the submission log. The maker-audit
        /// result affects only the later logs and the auto-pass step and is not returned.
        /// </summary>
        public void MakerPass(long BillNumberId, SaleBackBillOutput input)
        {
            MakerAuditResult res = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.SALEBACK_VCHTYPE,
                Maker = input.Maker
            });
            //记录报审单据日志
            RecordBillOperationLog(BillNumberId, (int)input.BillType,input.BillCode,input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalmoney, BillOperationType.Auditing, true);
            // Both IsSuccess and an IfAudit of AuditedPass are needed before the AuditedPass log
            // is written and auto-pass is considered.
            if (res.IsSuccess() && res.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录审核日志
                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalmoney, BillOperationType.AuditedPass, true);
                //自动通过处理
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    var dModel = new BillBatchPassInfoDetail();
                    dModel.BillNumberID = input.BillNumberID;
                    dModel.BillType = input.BillType;
                    dModel.BillCode = input.BillCode;
                    dModel.BillDate = Convert.ToDateTime(input.BillDate);
                    dModel.BillTime = input.BillTime;
                    // Unlike packet bills, the real customer and contact ids are carried into the
                    // pass detail and into every log entry.
                    dModel.DealBID = input.DealBID;
                    dModel.BID = input.BID;
                    dModel.DID = input.DID;
                    dModel.EID = input.EID;
                    dModel.NTotalMoney = input.NTotalmoney;
                    // The pass log is written only when the batch pass reports MsgType.WithOk.
                    // Other outcomes produce no log and no error.
                    if (BatchPassBill(PacketPassBill(dModel), 0).Result.Type == MsgType.WithOk)
                    {
                        //记录通过日志
                        RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalmoney, BillOperationType.Pass, false);
                    }

                }
            }
        }
        #endregion

    }



}
