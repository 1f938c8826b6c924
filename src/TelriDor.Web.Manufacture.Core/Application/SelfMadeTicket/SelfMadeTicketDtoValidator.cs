/*
 * Validates a self-made ticket save request and returns at the first problem it finds. Validate
 * checks the header store and handling employee through injected validators. It then passes the
 * detail lines to DetailsValidate, and calls ValidatorBase.Validate only when both report no
 * error. DetailsValidate opens one database connection and checks each line in order. It then
 * checks the procedure flows, workshops and work groups of all lines as batches on that same
 * connection. Error rows are reported 1-based.
 */
using Galbenia;
using Galbenia.Web;
using Castle.Windsor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;
using TelriDor.Web.CommonModules.Validation.Procedure;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket
{
    public class SelfMadeTicketDtoValidator : ValidatorBase
    {
        /// <summary>
        /// Source of the connection that DetailsValidate opens once per call; set only in the
        /// constructor.
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;

        /// <summary>
        /// These validators are public settable properties, and Validate and DetailsValidate call
        /// them without null checks. The ones those methods use (store, employee, customer,
        /// workshop, work group, procedure) must be assigned before Validate runs.
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Stype.IBillStypeValidator stypeValidator { get; set; }
        


        public TelriDor.Web.CommonModules.Validation.wtype.IBillWtypeValidator wtypeValidator { get; set; }


        public TelriDor.Web.CommonModules.Validation.Ptype.IBillPTypeValidator ptypeValidator { get; set; }


        public TelriDor.Web.CommonModules.Validation.Btype.IBillBTypeValidator btypeValidator { get; set; }


        public TelriDor.Web.CommonModules.Validation.Cargo.IBillCargoValidator CargoValidator { get; set; }

        public TelriDor.Web.CommonModules.Validation.Stock.IBillStockValidator StockValidator { get; set; }



        public TelriDor.Web.CommonModules.Validation.Etype.IBillETypeValidator EtypeValidator { get; set; }

        public TelriDor.Web.CommonModules.Validation.Dtype.IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// The work group, procedure and workshop validators are called once per bill with the open
        /// connection and a list of IDs, not once per line.
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.WorkGroup.IBillWorkGroupValidator workGroupValidator { get; set; }
        public TelriDor.Web.CommonModules.Validation.Procedure.IBillProcedureValidator procedureValidator { get; set; }

        public SelfMadeTicketDtoValidator(ICacheDefineManager cacheManager, IDbContextFactory dbConnectionFactory) 
        {  
            this.dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Expects target to be a SelfMadeTicketBillIndex_SaveDto; the as cast gives null for any
        /// other type.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var model = target as SelfMadeTicketBillIndex_SaveDto;
            List<ValidationResult> result = stypeValidator.Validate(model.SID, model.SFullName, "sid");
            List<ValidationResult> employee = EtypeValidator.Validate(model.EID, -1, model.EFullName, "eid", "经手人");

            // Both header checks have already run, but the employee result is returned ahead of
            // the store result, so when both fail only the employee message comes back.
            if (employee.HasError())
            {
                return employee;
            }
            if (result.HasError())
            {
                return result;//返回错误信息
            }
            // Detail checks run only once the header passes; DetailsValidate gives null rather
            // than a list when no line fails.
            List<ValidationResult> list = DetailsValidate(model);
            if (list.HasError())
            {
                return list;
            }
            // Reached only when the header and detail checks report no error.
            return base.Validate(target);
        }

        /// <summary>
        /// Returns at the first failing rule of the first failing line, so the order of the if
        /// blocks decides which single message comes back for a line that breaks several rules.
        /// </summary>
        private List<ValidationResult> DetailsValidate(SelfMadeTicketBillIndex_SaveDto target)
        {
            // One connection serves every per-line check and the three batch checks after the
            // loop.
            using (var conn = this.dbConnectionFactory.Create())
            {
                List<ValidationResult> result = new List<ValidationResult>();
                //先判断是否有单据明细
                var details = target.Details;

                // A null or empty list is reported against row 1 of the product grid, on the
                // usercode column.
                if (details == null || details.Count == 0)
                {
                    return new List<ValidationResult>().AddError("请选择产成品相关明细数据", GridIDList.GridProduct, 1, "usercode");
                }
                foreach (var detail in details)
                {
                    // This checks every line on the same connection, conn, which the using block
                    // above releases.
                    if (new TelriDor.Web.CoreModules.Core.Common.Validation.CommonDomainValidator(conn).IsServicePType(detail.PID))
                    {
                        return result.AddError($"单据第{detail.__RowIndex + 1}行商品是服务商品，不能保存！", detail.__RowIndex + 1, "usercode").WithGridBinder(detail.__RowIndex + 1, "");
                    }
                    // CheckUnit replaces result with a new list for each line, so later AddError
                    // calls for this line append to what CheckUnit returned.
                    result = CommonAppValidator.CheckUnit(conn, detail.PID, detail.UID, detail.__RowIndex + 1, detail.FullName, "unit").WithGridBinder(detail.__RowIndex + 1, "");
                    if (result.HasError())
                    {
                        return result;
                    }

                    var line = detail.__RowIndex + 1;
                    var message = $"单据表体第{line}行商品";
                    var line1 = $"单据表体第{line}行商品没有填写";
                    // An empty code yields line1 followed by 商品！ on the usercode column.
                    if (string.IsNullOrEmpty(detail.UserCode))
                    {
                        return result.AddError($"{line1}商品！", detail.__RowIndex + 1, "usercode").WithGridBinder(detail.__RowIndex + 1, "");
                    }

                    // A BID of 0 means the line has no customer and skips the check; a nonzero BID
                    // is validated against the header BillType.
                    if (detail.BID != 0)
                    {
                        //校验往来单位是否正确
                        if (btypeValidator.Validate(detail.BID, -1, detail.BFullName, "bid", "客户名称", target.BillType).HasError())
                        {
                            return result.AddError("[ " + detail.BFullName + " ]不是一个有效的客户！", detail.__RowIndex + 1, "bid").WithGridBinder(detail.__RowIndex + 1, "");
                        }
                      
                    }
                    // The operator, unlike the customer, is required: EID 0 is an error, and any
                    // nonzero value, negative included, goes through the employee validator first.
                    if (detail.EID != 0)
                    {
                        if (EtypeValidator.Validate(detail.EID, -1, detail.EFullName, "eid", "操作工").HasError())
                        {
                            return result.AddError("[ " + detail.EFullName + " ]不是一个有效的职员！", detail.__RowIndex + 1, "eid").WithGridBinder(detail.__RowIndex + 1, "");
                        }
                    }
                    else
                    {
                        return result.AddError("请选择操作工！", detail.__RowIndex + 1, "eid").WithGridBinder(detail.__RowIndex + 1, "");
                    }
                    // ReportQty must be strictly positive, while the qualified and concession
                    // quantities below only have to be non-negative, so 0 passes for them.
                    if (detail.ReportQty <= 0)
                    {
                        return result.AddError(message + "报工数量必须大于零！", detail.__RowIndex + 1, "mreportqty").WithGridBinder(detail.__RowIndex + 1, "");
                    }
                    if (detail.EID <= 0)
                    {
                        return result.AddError(line1 + "操作员，请确认后重试！", detail.__RowIndex + 1, "eid").WithGridBinder(detail.__RowIndex + 1, "");
                    }
                    if (detail.PID <= 0)
                    {
                        return result.AddError(line1 + "商品，请确认后重试！", detail.__RowIndex + 1, "pid").WithGridBinder(detail.__RowIndex + 1, "");
                    }
                    if (detail.QualifiedQty < 0)
                    {
                        return result.AddError("合格数量不能为负数，请确认后重试！", detail.__RowIndex + 1, "qualifiedqty").WithGridBinder(detail.__RowIndex + 1, "");
                    }
                    if (detail.ConcessionQty < 0)
                    {
                        return result.AddError($"让步接收数量不能为负数，请确认后重试！", detail.__RowIndex + 1, "concessionqty").WithGridBinder(detail.__RowIndex + 1, "");
                    }
                    // Pricing type 1 requires reported hours above zero; other pricing types skip
                    // the hour check.
                    if (detail.PricingType == 1)
                    {
                        if (detail.ReportHour <= 0)
                        {
                            return result.AddError($"报工工时必须大于0，请确认后重试！", detail.__RowIndex + 1, "reporthour").WithGridBinder(detail.__RowIndex + 1, "");
                        }
                    }

                    // A task bill source checks the source header, and the source line too when
                    // FromBillID is above 0. A BillHandleResultException from either check becomes
                    // an error on the taskbillcode column.
                    if (detail.FromBilltype == (int)BillType.SELFMADE_TASKBILL_VCHTYPE)
                    {
                        try
                        {
                            // This CommonDomainValidator is the BillPublicService class, not the
                            // CoreModules one used for the service-product check.
                            var validator = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(conn);
                            validator.CheckTaskBillIndex(detail.FromBilltype, detail.FromBillNumberID);
                            if (detail.FromBillID > 0)
                            {
                                validator.CheckTaskBillProduct(detail.FromBilltype, detail.FromBillNumberID, detail.FromBillID, detail.__RowIndex);
                            }
                        }
                        catch (BillHandleResultException ex)
                        {
                            return result.AddError(ex.HandleResult.Message, detail.__RowIndex + 1, "taskbillcode").WithGridBinder(detail.__RowIndex + 1, "");
                        }
                    }
                    // A dispatch bill source follows the same pattern, checking the procedure flow
                    // for the source line, and its errors also go on taskbillcode.
                    if (detail.FromBilltype == (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE)
                    {
                        try
                        {
                            var validator = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(conn);
                            validator.CheckDispatchBillIndex(detail.FromBilltype, detail.FromBillNumberID);
                            if (detail.FromBillID > 0)
                            {
                                validator.CheckDispatchBillProcedureFlow(detail.FromBilltype, detail.FromBillNumberID, detail.FromBillID, detail.__RowIndex);
                            }
                        }
                        catch (BillHandleResultException ex)
                        {
                            return result.AddError(ex.HandleResult.Message, detail.__RowIndex + 1, "taskbillcode").WithGridBinder(detail.__RowIndex + 1, "");
                        }
                    }
                    if (detail.FromBilltype == (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE)
                    {
                        // A handover source gets a header check only, and none at all when the
                        // bill's ImportType is ImportMultHandover.
                        if (target.ImportType != (int)ImportTypeEnum.ImportMultHandover)
                        {
                            try
                            {
                                var validator = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(conn);
                                validator.CheckHandOverBillIndex(detail.FromBilltype, detail.FromBillNumberID);
                            }
                            catch (BillHandleResultException ex)
                            {
                                return result.AddError(ex.HandleResult.Message, detail.__RowIndex + 1, "handoverbillcode").WithGridBinder(detail.__RowIndex + 1, "");
                            }

                        }
                    }
                }

                // A procedure ID of 0 means none is set, so such lines are left out of the batch
                // check.
                var detailProcedure = details.Select(selector => selector.ProcedureID).Where(pre => pre > 0).ToList();
                var procedureResult = this.procedureValidator.ValidateDetail(conn, detailProcedure);
                if (procedureResult != null && procedureResult.Count > 0)
                {
                    // Any record with Sonnum above 0 is reported before any Deleted record,
                    // whichever lines they belong to.
                    var procedureonnumerror = procedureResult.Find(p => p.Sonnum > 0);
                    if (procedureonnumerror != null)
                    {
                        // The row is the 1-based list position of the first line with that ID, not
                        // its __RowIndex. For example, procedure IDs 0, 7, 7 with 7 flagged give
                        // row 2. Row 1 is used when no line matches.
                        var errorIndex1 = details.Find(p => p.ProcedureID == procedureonnumerror.ProcedureID) != null ? details.FindIndex(p => p.ProcedureID == procedureonnumerror.ProcedureID) + 1 : 1;
                        return new List<ValidationResult>().AddGridError($"工序流程必须为子节点", errorIndex1, "procedureid");
                    }
                    var proceduredeleteerror = procedureResult.Find(p => p.Deleted);
                    if (proceduredeleteerror != null)
                    {
                        var errorIndex2 = details.Find(p => p.ProcedureID == proceduredeleteerror.ProcedureID) != null ? details.FindIndex(p => p.ProcedureID == proceduredeleteerror.ProcedureID) + 1 : 1;
                        return new List<ValidationResult>().AddGridError($"工序流程必须为非停用工序流程", errorIndex2, "procedureid");
                    }
                }

                // Workshops follow the same pattern: positive WIDs only, Sonnum before Deleted,
                // and the row taken from the first matching line.
                var wid = details.Select(selector => selector.WID).Where(pre => pre > 0).ToList();
                var wshopResult = this.wtypeValidator.ValidateDetail(conn, wid);
                if (wshopResult != null && wshopResult.Count > 0)
                {
                    var wsonnumerror = wshopResult.Find(p => p.Sonnum > 0);
                    if (wsonnumerror != null)
                    {
                        var errorIndex1 = details.Find(p => p.WID == wsonnumerror.WID) != null ? details.FindIndex(p => p.WID == wsonnumerror.WID) + 1 : 1;
                        return new List<ValidationResult>().AddGridError($"生产车间必须为子节点", errorIndex1, "wid");
                    }
                    var wdeleteerror = wshopResult.Find(p => p.Deleted);
                    if (wdeleteerror != null)
                    {
                        var errorIndex2 = details.Find(p => p.WID == wdeleteerror.WID) != null ? details.FindIndex(p => p.WID == wdeleteerror.WID) + 1 : 1;
                        return new List<ValidationResult>().AddGridError($"生产车间必须为非停用车间", errorIndex2, "wid");
                    }
                }

                // Work groups follow the same pattern, keyed by WorkGroupID.
                var workGroupID = details.Select(selector => selector.WorkGroupID).Where(pre => pre > 0).ToList();
                var workgroupResult = this.workGroupValidator.ValidateDetail(conn, workGroupID);
                if (workgroupResult != null && workgroupResult.Count > 0)
                {
                    var wgsonnumerror = workgroupResult.Find(p => p.Sonnum > 0);
                    if (wgsonnumerror != null)
                    {
                        var errorIndex1 = details.Find(p => p.WorkGroupID == wgsonnumerror.WorkGroupID) != null ? details.FindIndex(p => p.WorkGroupID == wgsonnumerror.WorkGroupID) + 1 : 1;
                        return new List<ValidationResult>().AddGridError($"工作组必须为子节点", errorIndex1, "workgroupid");
                    }
                    var wgdeleteerror = workgroupResult.Find(p => p.Deleted);
                    if (wgdeleteerror != null)
                    {
                        var errorIndex2 = details.Find(p => p.WorkGroupID == wgdeleteerror.WorkGroupID) != null ? details.FindIndex(p => p.WorkGroupID == wgdeleteerror.WorkGroupID) + 1 : 1;
                        return new List<ValidationResult>().AddGridError($"工作组必须为非停用工作组", errorIndex2, "workgroupid");
                    }
                }

                // Null, not an empty list, signals that every check passed.
                return null;
            }
        }
    }
}
