/*
 * Runs the pre-audit checks and the submit-for-audit step for a self-made material back bill.
 * CheckBacthAduit reads the bill header through CheckBasInfo and runs the employee, department,
 * stock, workshop and audit-status checks in that order, stopping at the first failure. Only when
 * all of them pass does it call Auditing. Auditing reloads the full bill through the self-made
 * bill manager, builds the audit-reason parameters and asks AuditingVerify for a verdict. A
 * successful WaitAudit verdict leads to MakerPass, which runs the maker audit, writes operation
 * logs and, for draft bills under the auto-pass setting, sends the bill through batch pass.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// The IoC name ties this checker to the self-made material back bill type.
    /// </summary>
    [IocServiceNamed("SELFMADE_MATERIALBACKBILL_VCHTYPE_AUDIT")]
    public class BasSelfMadeMaterialBackBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null header means the bill could not be read, and every check below reads its
            // fields, so this returns early with the fixed error message.
            BillIndexDto model = CheckBasInfo(BillNumberID, billtype, db);
            var Response = new AuditResult();
            var Message = "";
            if (model == null)
            {
                Response.Issuccess = false;
                Response.Message = "单据信息存在错误，无法提交审核！";
                return Response;
            }
            // Each check returns false and fills Message when it fails. The first failing check's
            // message is returned unchanged, and the later checks are not run.
            if (!CheckEmployee(model.BillCode, model.EID, db, out Message))
            {
                Response.Issuccess = false;
                Response.Message = Message;
                return Response;
            }
            if (!CheckDepartment(model.BillCode, model.DID, db, out Message))
            {
                Response.Issuccess = false;
                Response.Message = Message;
                return Response;
            }
            if (!CheckStock(model.BillCode, model.KInID, db, 0, out Message))
            {
                Response.Issuccess = false;
                Response.Message = Message;
                return Response;
            }
            if (!CheckWorkShop(model.BillCode, model.WOutID, db, out Message))
            {
                Response.Issuccess = false;
                Response.Message = Message;
                return Response;
            }
            // The audit-status check runs after all master-data checks, so a bill with a bad
            // reference reports that problem rather than its status.
            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out Message))
            {
                Response.Issuccess = false;
                Response.Message = Message;
                return Response;
            }
            // The result of Auditing is returned as it is, including a success whose AuditType is
            // not WaitAudit.
            Response = Auditing(model.BillCode, model.BillNumberID, db);
            return Response;
        }

        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            var Response = new AuditResult();
            try
            {
                // The manager is resolved by an empty name on each call. It loads the full bill
                // with its Products and Details, which the header from CheckBasInfo does not
                // carry.
                var Manager = IocInstance.Resolve<ISelfMadeBillManager>("");
                var modelInput = new TelriDor.Web.Core.Billings.DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto
                {
                    BillNumberID = billNumberID,
                    BillType = TelriDor.Web.Models.BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE
                }, TelriDor.Web.Models.BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE);
                var model = Manager.LoadBill<SelfMadeMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>(modelInput);
                if (model == null)
                {
                    Response.Issuccess = false;
                    Response.Message = "单据信息存在错误，无法提交审核！";
                    return Response;
                }
                // A loaded bill without a positive BillNumberID is treated the same as a missing
                // one.
                if (model.BillNumberID <= 0)
                {
                    Response.Issuccess = false;
                    Response.Message = "单据信息存在错误，无法提交审核！";
                    return Response;
                }
                //创建映射
                var cfg = new MapperConfiguration(configExpression =>
                {
                    // MaterialTotalQty is the sum of the detail quantities; for example, details
                    // with Qty 2 and 3 give 5.
                    configExpression.CreateMap<SelfMadeMaterialBackBillIndex_LoadBillDto, AuditingReasonParams>()
                        .ForMember(a => a.MaterialTotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));
                    configExpression.CreateMap<SelfMadeMaterialBackBillDetailDto, AuditingReasonDetailsParams>();
                });
                IMapper iMapper = cfg.CreateMapper();
                AuditingReasonParams Audit_params = iMapper.Map<AuditingReasonParams>(model);

                // Details is rebuilt from Products and keeps only the full name and row index, so
                // it replaces whatever AutoMapper put into Details.
                List<AuditingReasonDetailsParams> details = new List<AuditingReasonDetailsParams>();
                foreach (var item in model.Products)
                {
                    var ProductModel = new AuditingReasonDetailsParams();
                    ProductModel.Fullname = item.FullName;
                    ProductModel.__RowIndex = item.__RowIndex;
                    details.Add(ProductModel);
                }
                // SourceDetails carries the bill's detail rows the same way, with only the name
                // and row index.
                List<AuditingReasonDetailsParams> sourceDetails = new List<AuditingReasonDetailsParams>();
                foreach (var item2 in model.Details)
                {
                    var DetailModel = new AuditingReasonDetailsParams();
                    DetailModel.Fullname = item2.FullName;
                    DetailModel.__RowIndex = item2.__RowIndex;
                    sourceDetails.Add(DetailModel);
                }
                Audit_params.Details = details;
                Audit_params.SourceDetails = sourceDetails;

                var auditVerifyResult = AuditingVerify(model.BillCode, Audit_params, db);

                // Only a successful verdict of type WaitAudit triggers the maker step; any other
                // verdict is returned directly.
                if (auditVerifyResult.Issuccess && auditVerifyResult.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, model);
                }
                return auditVerifyResult;
            }
            catch (Exception e)
            {
                // Any exception ends here, including one thrown from MakerPass after MakerAudit
                // has already run. The exception itself is dropped, and the message is built from
                // the BillCode argument.
                Response.Issuccess = false;
                Response.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return Response;
            }
        }

        public void MakerPass(long BillNumberId, SelfMadeMaterialBackBillIndex_LoadBillDto input)
        {
            var manager = TelriDor.Web.FrameWorks.IocInstance.Resolve<IBillAuditingActionManager>("");
            var inputModel = new AuditingWayOfMakerParams
            {
                BillType = TelriDor.Web.Models.BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE,
                BillNumberID = BillNumberId,
                Maker = input.Maker
            };
            // The Auditing log entry is written whatever MakerAudit returns, before its result is
            // checked.
            var masterResult = manager.MakerAudit(inputModel);
            this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.Auditing, true);
            // Later steps need both a successful call and a status of AuditedPass.
            if (masterResult.IsSuccess() && masterResult.IfAudit == Models.Auditing.IfAuditStatus.AuditedPass)
            {
                this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.AuditedPass, true);
                // Auto pass needs both a draft bill and the global LIMIT_AUDIT_BILL_AUTO_PASS
                // setting.
                if (input.Draft && TelriDor.Web.Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    var entity = new BillBatchPassInfoDetail();
                    entity.BillNumberID = input.BillNumberID;
                    entity.BillType = input.BillType;
                    entity.BillCode = input.BillCode;
                    entity.BillDate = Convert.ToDateTime(input.BillDate);
                    entity.BillTime = input.BillTime;
                    entity.DealBID = 0;
                    entity.BID = 0;
                    entity.DID = input.DID;
                    entity.EID = input.EID;
                    // The money total is the sum of the detail CostTotal values, the same figure
                    // passed to each operation log.
                    entity.NTotalMoney = input.Details.Sum(a => a.CostTotal);
                    var entity1 = PacketPassBill(entity);
                    // An AutoPass log entry is written only when the batch pass result type is
                    // WithOk; any other result leaves no further log.
                    var result = BatchPassBill(entity1, 0);
                    //红冲单据开始
                    if (result.Result.Type == MsgType.WithOk)
                    {
                        //主单开始
                        this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.AutoPass, false);
                        //主单结束
                    }
                    //红冲单据结束
                }
            }
        }
    }
}
