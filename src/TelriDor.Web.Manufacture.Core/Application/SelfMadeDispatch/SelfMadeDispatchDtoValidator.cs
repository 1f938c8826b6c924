/*
 * Checks a save request for a self-made dispatch bill and returns the first group of validation
 * errors it finds. Validate checks the header SID, workshop (WID) and handler (EID) through
 * injected validators, then hands off to DetailsValidate. DetailsValidate walks the product rows
 * and the procedure-flow rows and stops at the first failing check. Only when all of these pass
 * does control fall through to ValidatorBase.Validate. Row errors carry the zero-based __RowIndex
 * plus one and a field key such as usercode, wid, qty or workgroupid, and they are bound to the
 * product grid or the procedure-flow grid.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.CommonModules.Validation.WorkGroup;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch
{
    /// <summary>
    /// The validator properties below are public and settable and must be assigned before Validate
    /// runs, because each one is called without a null check.
    /// </summary>
    public class SelfMadeDispatchDtoValidator : ValidatorBase
    {
        /// <summary>
        /// Validate and DetailsValidate each create and dispose their own context from this
        /// factory, so no connection is held between calls.
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;

        public IBillStypeValidator stypeValidator { get; set; }

        public IBillWtypeValidator wtypeValidator { get; set; }

        public IBillWorkGroupValidator workGroupValidator { get; set; }

        public IBillPTypeValidator ptypeValidator { get; set; }

        public IBillCargoValidator CargoValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public SelfMadeDispatchDtoValidator(ICacheDefineManager cacheManager, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// The SID result is computed first but returned only after the workshop and handler
        /// checks. A bad workshop or handler is therefore reported ahead of a bad SID, and the
        /// detail rows are checked last.
        /// </summary>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            var saveDto = target as SelfMadeDispatchBillIndex_SaveDto;
            var sresults = stypeValidator.Validate(saveDto.SID, saveDto.SFullName, "sid");
            using (var dbcontext = dbConnectionFactory.Create())
            {
                // The workshop check needs a database context and also receives the SID, so the
                // workshop is validated together with the chosen SID. The context is disposed as
                // soon as this check returns.
                var wresults = wtypeValidator.Validate(dbcontext, saveDto.WID, saveDto.SID, -1, saveDto.WFullName, "wid", "盘点车间");
                if (wresults.HasError())
                {
                    return wresults;
                }
            }

            var eresults = EtypeValidator.Validate(saveDto.EID, -1, saveDto.EFullName, "eid", "经手人");
            if (eresults.HasError())
                return eresults;

            if (sresults.HasError())
                return sresults;
            // DetailsValidate returns null when every row passes, otherwise the error list of the
            // first failing check.
            var details_result = DetailsValidate(saveDto);
            if (details_result.HasError())
            {
                return details_result;
            }
            return base.Validate(target);
        }

        /// <summary>
        /// Checks run in fixed stages and return on the first failure. Both lists must be
        /// non-empty, then each product row is checked one by one, then product PIDs and row WIDs
        /// are checked in bulk. Each procedure-flow row is checked next with its work groups, and
        /// the procedure-flow WIDs come last. One context is shared by all stages.
        /// </summary>
        private List<System.ComponentModel.DataAnnotations.ValidationResult> DetailsValidate(SelfMadeDispatchBillIndex_SaveDto target)
        {
            using (var dbContext = dbConnectionFactory.Create())
            {
                List<System.ComponentModel.DataAnnotations.ValidationResult> results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
                var ddetailList = target.Details;
                // An empty product list is reported against row 1 of the product grid before the
                // procedure flows are looked at, so a bill with neither list reports only the
                // product error.
                if (ddetailList == null || ddetailList.Count == 0)
                    return new List<System.ComponentModel.DataAnnotations.ValidationResult>().AddError("请选择产成品相关明细数据", GridIDList.GridProduct, 1, "usercode");

                var pdetailList = target.ProcedureFlows;
                if (pdetailList == null || pdetailList.Count == 0)
                    return new List<System.ComponentModel.DataAnnotations.ValidationResult>()
                        .AddError("请选择工序流程相关明细数据", GridIDList.GridProcedureFlow, 1, "usercode");
                foreach (var item in ddetailList)
                {
                    // __RowIndex is zero-based, so index 0 is reported as row 1.
                    int rowNo = item.__RowIndex + 1;
                    // results is reassigned on each row from the unit check, so later AddError
                    // calls in this iteration append to that list instead of a fresh one.
                    results = CommonAppValidator.CheckUnit(dbContext, item.PID, item.UID, item.__RowIndex + 1, item.FullName, "usercode", false, false).WithGridProductBinder(item.__RowIndex + 1);
                    if (results.HasError())
                        return results;
                    // Both prefixes embed the one-based row number; the first is used only for the
                    // missing user code message.
                    var dproductUsercodeResult = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                    var dproductResult = string.Format("单据表体第{0}行商品", item.__RowIndex + 1);
                    // Per-row checks run in this order, and the first failure ends validation:
                    // service product, missing user code, non-positive workshop id, non-positive
                    // quantity, source task bill, quantity cap when SelfMadeType is 2, then the
                    // fractional quantity check.
                    if (new TelriDor.Web.CoreModules.Core.Common.Validation.CommonDomainValidator(dbContext).IsServicePType(item.PID))
                        return results.AddError($"单据第{item.__RowIndex + 1}行商品是服务商品，不能保存！", item.__RowIndex + 1, "usercode").WithGridProductBinder(item.__RowIndex + 1);
                    if (string.IsNullOrEmpty(item.UserCode))
                        return results.AddError(dproductUsercodeResult + "商品！", item.__RowIndex + 1, "usercode");

                    if (item.WID <= 0)
                        return results.AddError(dproductResult + "生产车间无效！", item.__RowIndex + 1, "wid").WithGridProductBinder(item.__RowIndex + 1);

                    if (item.Qty <= 0)
                        return results.AddError(dproductResult + "派工数量必须大于零！", item.__RowIndex + 1, "qty").WithGridProductBinder(item.__RowIndex + 1);

                    // Only rows taken from a production task bill are checked against their
                    // source. CheckTaskBillIndex checks the source bill header, and the line-level
                    // check runs only when FromBillID points at a source line. Failures arrive as
                    // BillHandleResultException, and their message becomes the row error on the
                    // taskbillcode field.
                    if (item.FromBilltype == (int)BillType.SELFMADE_TASKBILL_VCHTYPE)    //来源于生产任务单
                    {
                        try
                        {
                            var taskDomain = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(dbContext);
                            taskDomain.CheckTaskBillIndex(item.FromBilltype, item.FromBillNumberID);
                            if (item.FromBillID > 0)
                                taskDomain.CheckTaskBillProduct(item.FromBilltype, item.FromBillNumberID, item.FromBillID, item.__RowIndex);
                        }
                        catch (BillHandleResultException ex)
                        {
                            return results.AddError(ex.HandleResult.Message, item.__RowIndex + 1, "taskbillcode").WithGridProductBinder(item.__RowIndex + 1);
                        }
                    }

                    // When SelfMadeType is 2, the source task line qty is read inside the
                    // context's transaction. If no line matches, the query yields null and the cap
                    // is skipped.
                    if (item.SelfMadeType == 2)
                    {
                        var p_sql = new SqlDbParameters();
                        ((SqlParameters)p_sql).Add("@frombillnumberid", item.FromBillNumberID);
                        ((SqlParameters)p_sql).Add("@frombilltype", item.FromBilltype);
                        ((SqlParameters)p_sql).Add("@frombillid", item.FromBillID);
                        var task_qty = dbContext.QueryFirstOrDefault<decimal?>("select qty from bill_selfmadetaskbill_product where billnumberid=@frombillnumberid and billtype=@frombilltype and id=@frombillid", p_sql, dbContext.Transaction);
                        if (task_qty != null)
                        {
                            if (item.Qty > task_qty)
                            {
                                // The trailing zeros and then any trailing dot are trimmed for
                                // display, so a task qty of 10.500 shows as 10.5 and a dispatch
                                // qty of 11 fails.
                                return results.AddError("生产类型为返工，派工数量不能大于任务单数量(" + task_qty.Value.ToString().TrimEnd('0').TrimEnd('.') + ")！", item.__RowIndex + 1, "qty").WithGridProductBinder(item.__RowIndex + 1);
                            }
                        }
                    }
                    // CheckFloatQty returns null when the quantity passes; otherwise its result
                    // list is bound to this product row.
                    var checkResult = CommonAppValidator.CheckFloatQty(item, rowNo, "产成品明细表体");
                    if (checkResult != null)
                        return checkResult.WithGridProductBinder(rowNo);

                }
                // Rows with a PID of 0 or less are left out. If the validator returns nothing for
                // the remaining ids, the error goes to row 1.
                var pidList = ddetailList.Select(pre => pre.PID).Where(pre => pre > 0).ToList();
                var presults = ptypeValidator.Validate(dbContext, pidList);
                if (presults == null || presults.Count <= 0)
                    return new List<System.ComponentModel.DataAnnotations.ValidationResult>().AddGridProductError("请输入一个有效的产成品明细", 1, "usercode");
                // A product with children (Sonnum > 0) is reported at the first row holding that
                // PID, or at row 1 if none matches. For example, if rows at indexes 0 and 2 share
                // that PID, FindIndex gives 0 and row 1 is reported.
                var psonnumerror = presults.Find(p => p.Sonnum > 0);
                if (psonnumerror != null)
                    return new List<System.ComponentModel.DataAnnotations.ValidationResult>().AddGridProductError(
                        "产成品明细必须为子节点",
                        ddetailList.Find(p => p.PID == psonnumerror.Pid) == null
                            ? 1
                            : ddetailList.FindIndex(p => p.PID == psonnumerror.Pid) + 1,
                        "usercode");
                // This runs after the child check, so a product that both has children and is
                // deleted reports only the child error.
                var pdeleteerror = presults.Find(p => p.Deleted);
                if (pdeleteerror != null)
                    return new List<System.ComponentModel.DataAnnotations.ValidationResult>().AddGridProductError(
                        "产成品明细必须为非停用商品",
                        ddetailList.Find(p => p.PID == pdeleteerror.Pid) == null
                            ? 1
                            : ddetailList.FindIndex(p => p.PID == pdeleteerror.Pid) + 1,
                        "usercode");

                // The same leaf and not-deleted checks run for each product row's workshop,
                // reported on the wid field. Non-positive WIDs have already failed the per-row
                // check above.
                var widList = ddetailList.Select(pre => pre.WID).Where(pre => pre > 0).ToList();
                var wresults = wtypeValidator.ValidateDetail(dbContext, widList);
                if (wresults == null || wresults.Count <= 0)
                    return new List<System.ComponentModel.DataAnnotations.ValidationResult>().AddGridProductError("产成品的生产车间无效", 1, "wid");
                var wsonnumerror = wresults.Find(p => p.Sonnum > 0);
                if (wsonnumerror != null)
                    return new List<System.ComponentModel.DataAnnotations.ValidationResult>().AddGridProductError(
                        "生产车间必须为子节点",
                        ddetailList.Find(p => p.WID == wsonnumerror.WID) == null
                            ? 1
                            : ddetailList.FindIndex(p => p.WID == wsonnumerror.WID) + 1,
                        "wid");
                var wdeleteerror = wresults.Find(p => p.Deleted);
                if (wdeleteerror != null)
                    return new List<System.ComponentModel.DataAnnotations.ValidationResult>().AddGridProductError(
                        "生产车间必须为非停用车间",
                        ddetailList.Find(p => p.WID == wdeleteerror.WID) == null
                            ? 1
                            : ddetailList.FindIndex(p => p.WID == wdeleteerror.WID) + 1,
                        "wid");

                // Each procedure-flow row must have a positive WorkGroupID before the bulk
                // work-group check runs for it.
                foreach (var item in pdetailList)
                {
                    if (item.WorkGroupID <= 0)
                    {
                        return results.AddError(string.Format("工序流程表体第{0}行", item.__RowIndex + 1)
                            + "没有填写工作组，请确认后重试！", item.__RowIndex + 1,
                            "workgroupid").WithGridProcedureFlowBinder(item.__RowIndex + 1);
                    }

                    // The id list is rebuilt from all procedure-flow rows on every iteration. The
                    // first row holding a non-leaf or deleted work group is reported, which need
                    // not be the current row.
                    var wgidList = pdetailList.Select(pre => pre.WorkGroupID).Where(pre => pre > 0).ToList();
                    var wgresults = workGroupValidator.ValidateDetail(dbContext, wgidList);
                    if (wgresults == null || wgresults.Count <= 0)
                        return new List<System.ComponentModel.DataAnnotations.ValidationResult>()
                            .AddGridProcedureFlowError("产成品的工作组无效", 1,
                                "workgroupid");
                    var wgsonnumerror = wgresults.Find(p => p.Sonnum > 0);
                    if (wgsonnumerror != null)
                        return new List<System.ComponentModel.DataAnnotations.ValidationResult>()
                            .AddGridProcedureFlowError(
                                "工作组必须为子节点",
                                pdetailList.Find(p => p.WorkGroupID == wgsonnumerror.WorkGroupID) == null
                                    ? 1
                                    : pdetailList.FindIndex(p => p.WorkGroupID == wgsonnumerror.WorkGroupID) + 1,
                                "workgroupid");
                    var wgdeleteerror = wgresults.Find(p => p.Deleted);
                    if (wgdeleteerror != null)
                        return new List<System.ComponentModel.DataAnnotations.ValidationResult>()
                            .AddGridProcedureFlowError(
                                "工作组必须为非停用工作组",
                                pdetailList.Find(p => p.WorkGroupID == wgdeleteerror.WorkGroupID) == null
                                    ? 1
                                    : pdetailList.FindIndex(p => p.WorkGroupID == wgdeleteerror.WorkGroupID) + 1,
                                "workgroupid");
                    // As with product rows, procedure rows taken from a task bill have their
                    // source header checked. When FromBillID is set, their source procedure line
                    // is checked too, and the exception message becomes the error.
                    if (item.FromBillType == (int)BillType.SELFMADE_TASKBILL_VCHTYPE)    //来源于生产任务单
                    {
                        try
                        {
                            var taskDomain = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(dbContext);
                            taskDomain.CheckTaskBillIndex(item.FromBillType, item.FromBillNumberID);
                            if (item.FromBillID > 0)
                                taskDomain.CheckTaskBillProcedureFlow(item.FromBillType, item.FromBillNumberID, item.FromBillID, item.__RowIndex);
                        }
                        catch (BillHandleResultException ex)
                        {
                            return results.AddError(ex.HandleResult.Message, item.__RowIndex + 1, "taskbillcode").WithGridProductBinder(item.__RowIndex + 1);
                        }
                    }
                }

                // Procedure-flow workshops are optional here. Unlike for product rows, an empty or
                // missing validator result is not an error; only non-leaf or deleted workshops
                // fail, reported at the first matching procedure-flow row.
                var workiList = pdetailList.Select(pre => pre.WID).Where(pre => pre > 0).ToList();
                var proceduresWResults = wtypeValidator.ValidateDetail(dbContext, workiList);
                if (proceduresWResults != null && proceduresWResults.Count > 0)
                {
                    var proceduresWSonnumerror = proceduresWResults.Find(p => p.Sonnum > 0);
                    if (proceduresWSonnumerror != null)
                        return new List<System.ComponentModel.DataAnnotations.ValidationResult>()
                            .AddGridProcedureFlowError(
                                "生产车间必须为子节点",
                                pdetailList.Find(p => p.WID == proceduresWSonnumerror.WID) == null
                                    ? 1
                                    : pdetailList.FindIndex(p => p.WID == proceduresWSonnumerror.WID) + 1,
                                "wid");
                    var proceduresWDeleteerror = proceduresWResults.Find(p => p.Deleted);
                    if (proceduresWDeleteerror != null)
                        return new List<System.ComponentModel.DataAnnotations.ValidationResult>()
                            .AddGridProcedureFlowError(
                                "生产车间必须为非停用车间",
                                pdetailList.Find(p => p.WID == proceduresWDeleteerror.WID) == null
                                    ? 1
                                    : pdetailList.FindIndex(p => p.WID == proceduresWDeleteerror.WID) + 1,
                                "wid");
                }

            }
            // Null, not an empty list, signals that every detail check passed.
            return null;
        }


    }
}
