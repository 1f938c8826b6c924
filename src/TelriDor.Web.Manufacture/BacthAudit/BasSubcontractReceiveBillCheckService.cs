/*
 * Validates one subcontract receive bill and submits it for audit during batch auditing.
 * CheckBacthAduit loads the bill's header and checks its employee, department, both business
 * units, stocks and audit status in turn, stopping at the first failure, then hands off to
 * Auditing. Auditing loads the full bill, turns it into totals and per-row names for
 * AuditingVerify, and calls MakerPass when the verdict is "WaitAudit". MakerPass asks for the
 * maker's own approval and writes operation logs, and for draft bills it can force a pass when the
 * auto-pass setting is on.
 */
using Galbenia.Dependency;
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.CoreModules.UI.Tools;
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.BacthAudit
{
    /// <summary>
    /// 单据审核业务处理
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_RECEIVEBILL_VCHTYPE_AUDIT")]
    public class BasSubcontractReceiveBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 批量审核前进行数据验证
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null header means the bill could not be loaded for this ID and type; it is
            // reported with a fixed message so that the later checks never read a null header.
            BillIndexDto baseInfo = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult audit = new AuditResult();
            // Every check writes into this as its out target, so it only ever holds the message
            // from the check that just failed.
            string message = "";
            if (baseInfo == null)
            {
                audit.Issuccess = false;
                audit.Message = "单据信息存在错误，无法提交审核！";
                return audit;
            }
            //员工
            if (!CheckEmployee(baseInfo.BillCode, baseInfo.EID, db, out message))
            {
                audit.Issuccess = false;
                audit.Message = message;
                return audit;
            }
            //部门null,0
            if (!CheckDepartment(baseInfo.BillCode, baseInfo.DID, db, out message))
            {
                audit.Issuccess = false;
                audit.Message = message;
                return audit;
            }
            //往来单位
            if (!CheckBType(baseInfo.BillCode, baseInfo.BID, db, 0, out message, true))
            {
                audit.Issuccess = false;
                audit.Message = message;
                return audit;
            }
            //往来企业往来单位
            if (!CheckBType(baseInfo.BillCode, baseInfo.DealBID, db, 1, out message, true))
            {
                audit.Issuccess = false;
                audit.Message = message;
                return audit;
            }
            //仓库验证
            if (!CheckStock(baseInfo.BillCode, baseInfo.KInID, db, 0, out message))
            {
                audit.Issuccess = false;
                audit.Message = message;
                return audit;
            }
            // The outgoing stock KOutID is checked only when the bill auto-generates a material
            // bill; otherwise it is not validated at all.
            if (baseInfo.IsAutoGenerateMaterBill)
            {
                if (!CheckStock(baseInfo.BillCode, baseInfo.KOutID, db, 1, out message))
                {
                    audit.Issuccess = false;
                    audit.Message = message;
                    return audit;
                }
            }
            //审核状态
            if (!CheckAuditStutas(baseInfo.BillCode, baseInfo.IfAudit, out message))
            {
                audit.Issuccess = false;
                audit.Message = message;
                return audit;
            }
            // Reached only when every check passes; Auditing reloads the bill itself by ID, so
            // baseInfo here only supplies the code and ID.
            audit = Auditing(baseInfo.BillCode, baseInfo.BillNumberID, db);
            return audit;
        }

        /// <summary>
        /// 单据审核
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult audit = new AuditResult();
            try
            {
                var re = IocInstance.Resolve<ISelfMadeBillManager>();
                // Both the load input and the mapper are keyed on the subcontract receive bill
                // type, so only that kind of bill is loaded.
                var loadParams = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = billNumberID, BillType = BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE }, BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);
                var baseInfo = re.LoadBill<SubcontractReceiveBillIndex_LoadBillDto, LoadBillInputDto>(loadParams);

                if (baseInfo == null)
                {
                    audit.Issuccess = false;
                    audit.Message = "单据信息存在错误，无法提交审核！";
                    return audit;
                }
                // A loaded bill with an ID of zero or less is treated the same as a missing one.
                if (baseInfo.BillNumberID <= 0)
                {
                    audit.Issuccess = false;
                    audit.Message = "单据信息存在错误，无法提交审核！";
                    return audit;
                }

                // The totals come from different row sets: product quantity, processing money and
                // other fees are summed over products, and material quantity over details. For
                // example, products with Qty 3 and 5 give ProductTotalQty 8. A null row set throws
                // here and falls into the catch below.
                var auditing = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SubcontractReceiveBillIndex_LoadBillDto, AuditingReasonParams>()
                    .ForMember(a => a.ProductTotalQty, x => x.MapFrom(src => src.products.Sum(c => c.Qty)))
                    .ForMember(a => a.MaterialTotalQty, x => x.MapFrom(src => src.details.Sum(c => c.Qty)))
                    .ForMember(a => a.ProcessingTotalMoney, x => x.MapFrom(src => src.products.Sum(c => c.Total)))
                    .ForMember(a => a.OtherFeesTotalMoney, x => x.MapFrom(src => src.products.Sum(c => c.OtherFee)))
                    ;

                    configExpression.CreateMap<SubcontractReceiveBill_Material_LoadBillDto, AuditingReasonDetailsParams>();
                })
                    .CreateMapper()
                 .Map<AuditingReasonParams>(baseInfo);
                // Only each row's full name and row index are passed on; product rows become
                // Details and material rows become SourceDetails.
                var datas = new List<AuditingReasonDetailsParams>();
                foreach (var item in baseInfo.products)
                {
                    var auditdetail = new AuditingReasonDetailsParams();
                    auditdetail.Fullname = item.FullName;
                    auditdetail.__RowIndex = item.__RowIndex;
                    datas.Add(auditdetail);
                }
                var datas2 = new List<AuditingReasonDetailsParams>();
                foreach (var item in baseInfo.details)
                {
                    var auditdetail = new AuditingReasonDetailsParams();
                    auditdetail.Fullname = item.FullName;
                    auditdetail.__RowIndex = item.__RowIndex;
                    datas2.Add(auditdetail);
                }
                auditing.Details = datas;
                auditing.SourceDetails = datas2;
                var result = AuditingVerify(baseInfo.BillCode, auditing, db);
                // Maker auto-approval is tried only on a successful result whose AuditType is
                // exactly "WaitAudit"; any other result is returned unchanged.
                if (result.Issuccess == true && result.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, baseInfo);
                }
                return result;
            }
            catch (Exception)
            {
                audit.Issuccess = false;
                audit.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return audit;
            }
        }

        /// <summary>
        /// 制单人自动审核
        /// </summary>
        public void MakerPass(long BillNumberId, SubcontractReceiveBillIndex_LoadBillDto input)
        {
            // The maker audit runs first. A Modify log entry is then written whatever its outcome,
            // with the amount being the sum of CostTotal over the material rows.
            var makerAuditingManager = IocInstance.Resolve<IBillAuditingActionManager>();
            var param = new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE,
                Maker = input.Maker
            };
            //制单人修改
            var result = makerAuditingManager.MakerAudit(param);

            //记录单据操作日志
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBid, input.Bid,
                input.EID, input.DID, input.details.Sum(a => a.CostTotal), BillOperationType.Modify, false);

            // Later steps run only when the maker audit succeeded and left the bill in
            // AuditedPass; the AuditedPass log entry is written before any forced pass.
            if (result.IsSuccess() == true && result.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录单据操作日志
                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBid, input.Bid,
                    input.EID, input.DID, input.details.Sum(a => a.CostTotal), BillOperationType.AuditedPass, true);

                //判断是否开启制单人审核通过1.调用强行通过审核接口2.记录单据操作日志
                if (input.Draft)
                {
                    // A forced pass needs both conditions: the bill is a draft, and the global
                    // auto-pass setting is on.
                    if (LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        //默认为强行通过原因
                        var passInfo = new BillBatchPassInfoDetail()
                        {
                            BillNumberID = input.BillNumberID,
                            BillType = input.BillType,
                            BillCode = input.BillCode,
                            BillDate = Convert.ToDateTime(input.BillDate),
                            BillTime = input.BillTime,
                            DealBID = input.DealBid,
                            BID = input.Bid,
                            DID = input.DID,
                            EID = input.EID,
                            NTotalMoney=input.details.Sum(a => a.CostTotal)
                        };
                        // The pass info is packed into a batch model, and BatchPassBill's task is
                        // waited on through Result, which blocks the current thread until it
                        // completes.
                        var model = PacketPassBill(passInfo);
                        var b = BatchPassBill(model, 0).Result;
                        // The AutoPass entry is written only when the pass returns WithOk; if the
                        // forced pass fails, no log is written here and the method still returns
                        // normally.
                        if (b.Type == MsgType.WithOk)
                        {
                            //记录单据操作日志    
                            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBid, input.Bid,
                                input.EID, input.DID, input.details.Sum(a => a.CostTotal), BillOperationType.AutoPass, false);
                        }
                    }

                }
            }
        }
    }
}
