/*
 * Checks whether a self-made dispatch bill can be audited in a batch and, if it can, submits it to
 * the audit workflow. CheckBacthAduit loads the bill index through the base class and runs a fixed
 * series of checks: stopped, already audited, maker, department and workshop. It returns the
 * message of the first check that fails. If every check passes, Auditing loads the full bill, maps
 * it to audit-reason parameters and calls the base verification. When verification returns
 * AuditType "WaitAudit", MakerPass records the maker's audit, writes operation logs and may pass
 * the bill automatically.
 */
using System;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using AutoMapper;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    [IocServiceNamedAttribute("SELFMADE_DISPATCHBILL_VCHTYPE_AUDIT")]
    public class BasSelfMadeDispatchBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 检查是否可审核
        /// </summary>
        public  AuditResult CheckBacthAduit(long BillNumberID,int billtype,IDbContext db)
        {
            // A null result means no bill index was found for this id and bill type.
            BillIndexDto basBillInfo = base.CheckBasInfo(BillNumberID, billtype, db);//检查是否能找到单据信息

            AuditResult result = new AuditResult();
            // Each check fills Message through its out parameter, and the failing check's text is
            // copied into the result.
            string Message = "";
            // A missing bill stops the checks here with a fixed message, so none of the later
            // checks touch a null index.
            if (basBillInfo == null)
            {
                result.Issuccess = false;
                result.Message = "单据信息存在错误，无法提交审核！";
                return result;
            }

            //检查是否已经终止
            if (!base.CheckIsStop(basBillInfo.BillCode, basBillInfo.IsStop, out Message))
            {
                result.Issuccess = false;
                result.Message = Message;
                return result;
            }

            //检查是否已经审核
            if (!base.CheckAuditStutas(basBillInfo.BillCode, basBillInfo.IfAudit, out Message))
            {
                result.Issuccess = false;
                result.Message = Message;
                return result;
            };
            //检查制单人信息是否有效
            if (!base.CheckEmployee(basBillInfo.BillCode, basBillInfo.EID, db, out Message))
            {
                result.Issuccess = false;
                result.Message = Message;
                return result;
            }

            //检查部门信息是否有效
            if (!base.CheckDepartment(basBillInfo.BillCode, basBillInfo.DID, db, out Message))
            {
                result.Issuccess = false;
                result.Message = Message;
                return result;
            }

            //检查车间信息是否有效
            if (!base.CheckWorkShop(basBillInfo.BillCode, basBillInfo.WID, db, out Message))
            {
                result.Issuccess = false;
                result.Message = Message;
                return result;
            }

            // This runs only after every check has passed, and the empty result is replaced by the
            // audit submission's own outcome, which can still be a failure.
            result = this.Auditing(basBillInfo.BillCode, basBillInfo.BillNumberID, db);
            return result;
        }

        /// <summary>
        /// Declared with `new`, so it hides the base class's Auditing, and a call made through a
        /// base-typed reference reaches the base version instead.
        /// </summary>
        public new AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            SelfMadeDispatchBillIndex_LoadBillDto basBillInfo = null;
            AuditResult result = new AuditResult();
            try
            {
                var appService = IocInstance.Resolve<ISelfMadeBillManager>("");
                var dto = new LoadBillInputDto { BillNumberID = billNumberID, BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE };
                var request = new DefaultLoadBillObjectMapper<LoadBillInputDto>(dto, BillType.SELFMADE_MATERIALBILL_VCHTYPE);
                // Loads the full bill, including its details, through the manager resolved from
                // the container; the request carries the bill id and a bill type.
                basBillInfo = appService.LoadBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(request);
                if (basBillInfo == null)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                // A loaded bill with an id of zero or less is treated the same as a missing bill.
                if ( basBillInfo.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = "单据信息存在错误，无法提交审核！";
                    return result;
                }
                // The mapper is configured again on every call. TotalQty is the sum of detail Qty,
                // so details of 3 and 2.5 give 5.5; other members and the detail rows map by
                // matching names.
                var requestParm = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SelfMadeDispatchBillIndex_LoadBillDto, AuditingReasonParams>()
                        .ForMember(a => a.TotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));

                    configExpression.CreateMap<SelfMadeDispatchBillDetail_LoadBillDto, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(basBillInfo);
                result = base.AuditingVerify(basBillInfo.BillCode, requestParm, db);
                // Only a successful result with AuditType "WaitAudit" goes on to the maker step;
                // any other audit type is returned as the verification gave it.
                if (result.Issuccess && result.AuditType == "WaitAudit")
                {
                    // MakerPass returns nothing, so its outcome never changes the result returned
                    // below.
                    MakerPass(billNumberID, basBillInfo);
                }

            }
            catch (Exception ex)
            {
                // An exception from loading, mapping, verification or MakerPass becomes a failure
                // with the bill code in brackets, and the exception text is left out of the
                // message.
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return result;
            }

            return result;
        }

        /// <summary>
        /// 制单人审核通过
        /// </summary>
        public void MakerPass(long BillNumberId, SelfMadeDispatchBillIndex_LoadBillDto input)
        {
            var iAuditingActionManager = IocInstance.Resolve<IBillAuditingActionManager>();
            // Records the maker's audit, and the result decides whether the pass logs and
            // auto-pass below run.
            MakerAuditResult result = iAuditingActionManager.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker,
            });

            //批量审核时 添加记录审核日志记录
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, 0, BillOperationType.Auditing, true);
            // The Auditing log above is written whatever the maker audit returned; the AuditedPass
            // log and auto-pass need both a success and the AuditedPass status.
            if (result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
            {
                base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, 0, BillOperationType.AuditedPass, true);
                //OA自建单据默认审核时，审核通过之后，自动生成关联单据
                if (input.Draft == true && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Runs only for draft bills when LIMIT_AUDIT_BILL_AUTO_PASS is on. The header
                    // fields are copied, with BillDate converted to DateTime, and the packed model
                    // is sent through batch pass.
                    BillBatchPassInfoDetail tmpModel = new BillBatchPassInfoDetail();
                    tmpModel.BillNumberID = input.BillNumberID;
                    tmpModel.BillType = input.BillType;
                    tmpModel.BillCode = input.BillCode;
                    tmpModel.BillDate = Convert.ToDateTime(input.BillDate);
                    tmpModel.BillTime = input.BillTime;
                    tmpModel.DID = input.DID;
                    tmpModel.EID = input.EID;
                    var ret = base.BatchPassBill(base.PacketPassBill(tmpModel));
                    // The AutoPass log is written only when the batch pass result type is WithOk;
                    // no log is written here for any other outcome.
                    if (ret.Result.Type == MsgType.WithOk)
                    {
                        base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, 0, BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
