/*
 * Validates a self-made hand-over bill before it is saved, and returns the first error list it
 * finds. Validate checks the header fields (sid, workshop, handler, department) through injected
 * validators. It then calls DetailsValidate, which checks the detail rows in a fixed order: the
 * rows exist, audit quantities, the procedure flow within each dispatch-bill group, per-row unit,
 * product, quantity, work-group and dispatch checks, and last, batch leaf/not-disabled checks of
 * employees, products, workshops, work groups and procedures. IsProcedureCircular is the recursive
 * walk that DetailsValidate uses to detect cycles in a flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Caches;
using Galbenia.Web;
using TelriDor.Web.Core.Billings;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.CommonModules.Validation.Procedure;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.WorkGroup;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver
{
    /// <summary>
    /// Every check returns as soon as it fails, so the caller sees only the first problem, with its
    /// grid row and field key.
    /// </summary>
    public class SelfMadeHandOverDtoValidator : ValidatorBase

    {

        /// <summary>
        /// Supplies database connections. Validate opens one for the workshop check, and
        /// DetailsValidate opens its own for all the detail checks.
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;

        /// <summary>
        /// The constructor does not set these validator properties. They must be assigned before
        /// Validate runs, or the first call on them throws a NullReferenceException.
        /// </summary>
        public IBillStypeValidator stypeValidator { get; set; }
        public IBillWtypeValidator wtypeValidator { get; set; }
        public IBillWorkGroupValidator workGroupValidator { get; set; }
        public IBillProcedureValidator procedureValidator { get; set; }
        public IBillPTypeValidator ptypeValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }


        /// <summary>
        /// Only the connection factory is stored. The validator properties are assigned separately.
        /// </summary>
        public SelfMadeHandOverDtoValidator(ICacheDefineManager cacheManager, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Header errors are returned in this order: workshop, handler, department, then the sid
        /// check, whose result is computed first but tested after these. Detail errors come next,
        /// and the base validation runs last.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            SelfMadeHandOverBillIndex_SaveDto save = target as SelfMadeHandOverBillIndex_SaveDto;

            // Computed before the connection is opened, but its error only wins if the workshop,
            // handler and department checks all pass.
            var otypeResult = this.stypeValidator.Validate(save.SID, save.SFullName, "sid");

            // The connection is disposed at the end of this block, including on the early return
            // of a workshop error.
            using (var dbConnection = dbConnectionFactory.Create())
            {
                var wResult = wtypeValidator.Validate(dbConnection, save.WID, save.SID, -1, save.WFullName,
                    "wid", "车间");

                if (wResult.HasError())
                    return wResult;
            }

            var eResult = EtypeValidator.Validate(save.EID, -1, save.EFullName, "eid", "经手人");
            if (eResult.HasError()) return eResult;
            var dtytem = DtypeValidator.Validate(save.DID, save.DFullName, "did");
            if (dtytem.HasError()) return dtytem;
            if (otypeResult.HasError()) return otypeResult;
            // DetailsValidate returns null once every detail check passes. Only then does the base
            // class validation run.
            var retvalue = DetailsValidate(save);
            if (retvalue.HasError()) return retvalue;
            return base.Validate(target);
        }

        /// <param name="procedureAll">工序集合</param>
        /// <param name="procedureID">工序ID</param>
        private bool IsProcedureCircular(List<SelfMadeHandOverBillDetail_SaveDto> procedureAll, int procedureID, List<int> procedureIds)
        {
            // The walk follows NextProcedureID links through the rows. It returns true when it
            // reaches a row with NextProcedureID 0, and false when a link points to an id it has
            // already visited. Example: A→B, B→A, starting at A with an empty list. B is added,
            // then A is added, then B is found in the list, so the result is false. The start id
            // is not put in the list up front, so a loop back to the start is caught one step
            // later.
            var nextProcedureId = procedureAll.FirstOrDefault(a => a.ProcedureID == procedureID).NextProcedureID;

            if (nextProcedureId == 0)
                return true;

            // procedureIds is shared and mutated across the recursive calls. It records every
            // procedure visited since the start.
            if (procedureIds.Any(a => a == nextProcedureId))
                return false;

            var nextProcedure = procedureAll.FirstOrDefault(a => a.ProcedureID == nextProcedureId);
            procedureIds.Add(nextProcedure.ProcedureID);

            return IsProcedureCircular(procedureAll, nextProcedure.ProcedureID, procedureIds);
        }

        /// <summary>
        /// Returns an error list at the first failing check, or null when all checks pass. One
        /// connection is used for every database-backed check in here.
        /// </summary>
        private List<ValidationResult> DetailsValidate(SelfMadeHandOverBillIndex_SaveDto target)
        {
            using (var dbConnection = dbConnectionFactory.Create())
            {
                var result = new List<ValidationResult>();
                var results = new List<ValidationResult>();

                var details = target.Details;
                // An empty or missing detail list is reported against row 1 of the product grid.
                if (details == null || details.Count == 0)
                    return results.AddError("请选择产成品相关明细数据", GridIDList.GridProduct, 1, "usercode");

                // When the bill is being audited (IfAudit == 1), at least one row must have a
                // positive hand-over, self-made scrap or material scrap quantity.
                if (target.IfAudit == 1)
                {
                    if (!details.Exists(t => t.HandOverQty > 0 || t.SelfMadeScrapQty > 0 || t.MaterialScrapQty > 0))
                        return result.AddError("工序交接单明细没有有效的移交数量，无法审核！", 1, "handoverqty")
                        .WithGridBinder(1, "");
                }

                // Rows that come from the same dispatch bill form one procedure flow. Each group
                // is checked on its own.
                var groups = details.GroupBy(t => t.FromDispatchBillID);
                foreach (var group in groups)
                {
                    // Each flow must have exactly one terminal row, whose NextProcedureID is 0.
                    // Next ids 5, 7, 0 pass; next ids 5, 0, 0 or 5, 7, 9 fail.
                    if (group.Where(t => t.NextProcedureID == 0).Count() != 1)
                        return result.AddError("下一道工序有且必须只有一行为空，请确认后重试！", 1, "nextfullname")
                        .WithGridBinder(1, "");

                    var procedures = group.ToList();
                    var procedureIds = procedures.Select(t => t.ProcedureID).ToList();
                    foreach (var procedure in procedures)
                    {
                        // For a row with no next procedure whose sub-details include a hand-over
                        // record, every row in the group must have a positive ReceiveQty.
                        // Otherwise the error is reported on this row.
                        if (procedure.NextProcedureID <= 0)
                        {
                            var multHandOver = procedure.Details;
                            if (multHandOver != null)
                            {
                                if (multHandOver.Exists(t => t.IsHandOver))
                                {
                                    if (procedures.Exists(t => t.ReceiveQty <= 0))
                                        return result.AddError("下一道工序不能为空，请确认后重试！", procedure.__RowIndex + 1, "nextfullname")
                    .WithGridBinder(1, "");
                                }
                            }

                        }

                        if (procedureIds != null)
                        {
                            // A positive next procedure must be one of the ProcedureIDs in the
                            // same group. Because of this, the cycle walk below can always resolve
                            // a link.
                            if (procedure.NextProcedureID > 0 && !procedureIds.Exists(t => t == procedure.NextProcedureID))
                                return result.AddError("下一道工序【" + procedure.NextFullName + "】不存在于当前工序流程中，请确认后重试！", procedure.__RowIndex + 1, "nextfullname")
                    .WithGridBinder(1, "");
                        }
                    }

                    // This runs only after the existence check above, so each NextProcedureID in
                    // the group resolves to a row during the walk. Each start gets a fresh empty
                    // list. A ProcedureID that appears twice in one group is reported before
                    // ToDictionary runs.
                    var duplicate = procedures.GroupBy(a => a.ProcedureID).FirstOrDefault(g => g.Count() > 1);
                    if (duplicate != null)
                        return result.AddErrorWithGrid("工序【" + duplicate.First().FullName + "】在当前工序流程中重复，请确认后重试！", "grid", duplicate.ElementAt(1).__RowIndex + 1, "procedureid");
                    // The walk starts from every procedure in the group, so a cycle is found no
                    // matter where it starts. The error row is taken from the first detail row
                    // with that ProcedureID.
                    foreach (var item in procedures.ToDictionary(a => a.ProcedureID, a => new List<int>()))
                    {
                        //工序流程循环调用检查
                        if (!this.IsProcedureCircular(procedures, item.Key, item.Value))
                            return result.AddErrorWithGrid("工序流程循环调用！无法保存！请重新更改流程调用", "grid", details.FirstOrDefault(a => a.ProcedureID == item.Key).__RowIndex + 1, "nextprocedureid");
                    }
                }

                // Per-row checks. The loop stops at the first failing row.
                foreach (var bill in details)
                {
                    // result is replaced by the unit check's output. The error calls later in this
                    // iteration add to that list.
                    result = CommonAppValidator.CheckUnit(dbConnection, bill.PID, bill.UID, bill.__RowIndex + 1, bill.FullName, "usercode")
                        .WithGridBinder(bill.__RowIndex + 1, "");
                    if (result.HasError()) return result;

                    var comDomainValidator = new TelriDor.Web.CoreModules.Core.Common.Validation.CommonDomainValidator(dbConnection);
                    // Rows whose product is a service product cannot be saved.
                    if (comDomainValidator.IsServicePType(bill.PID))
                        return result.AddError(string.Format("单据第{0}行商品是服务商品，不能保存！", bill.__RowIndex + 1), bill.__RowIndex + 1, "usercode")
                        .WithGridBinder(bill.__RowIndex + 1, "");

                    // Message prefix with the 1-based row number; __RowIndex 0 gives row 1.
                    string cfg = string.Format("单据表体第{0}行商品没有填写", bill.__RowIndex + 1);

                    if (String.IsNullOrEmpty(bill.UserCode))
                        return result.AddError(cfg + "商品！", bill.__RowIndex + 1, "usercode");



                    // A zero hand-over quantity is allowed; only negative quantities fail.
                    if (bill.HandOverQty < 0)
                        return result.AddError(cfg + "移交数量不能小于零！", bill.__RowIndex + 1, "handoverqty")
                        .WithGridBinder(bill.__RowIndex + 1, "");


                    // Every row needs a positive WorkGroupID. This guarantees that the work-group
                    // batch check below receives a non-empty id list.
                    if (bill.WorkGroupID <= 0)
                        return result.AddError(cfg + "工作组！", bill.__RowIndex + 1, "workgroupid");

                    // Only rows that originate from a self-made dispatch bill get the dispatch
                    // checks. The procedure-flow check also needs a positive FromBillID.
                    if (bill.FromBillType == (int)Models.BillType.SELFMADE_DISPATCHBILL_VCHTYPE)
                    {
                        try
                        {
                            var commonDominVal = new CommonDomainValidator(dbConnection);
                            commonDominVal.CheckDispatchBillIndex(bill.FromBillType, bill.FromBillNumberID);

                            if (bill.FromBillID > 0)
                                commonDominVal.CheckDispatchBillProcedureFlow(bill.FromBillType, bill.FromBillNumberID, bill.FromBillID, bill.__RowIndex);

                        }
                        catch (Web.Core.Billings.Exceptions.BillHandleResultException ex)
                        {
                            // The dispatch checks report failure by throwing
                            // BillHandleResultException. Its message is turned into an error on
                            // the dispatchbillcode field.
                            return result.AddError(ex.HandleResult.Message, bill.__RowIndex + 1, "dispatchbillcode")
                            .WithGridBinder(bill.__RowIndex + 1, "");
                        }
                    }

                    // A row with any positive hand-over, qualified, concession or scrap quantity
                    // must have at least one sub-detail marked IsHandOver. The continue skips to
                    // the next row when it does, and rows whose quantities are all zero pass.
                    if (bill.HandOverQty > 0 || bill.QualifiedQty > 0 || bill.ConcessionQty > 0 || bill.SelfMadeScrapQty > 0 || bill.MaterialScrapQty > 0)
                    {
                        if (bill.Details != null && bill.Details.Count > 0)
                        {
                            if (bill.Details.Exists(t => t.IsHandOver))
                            {
                                continue;
                            }
                        }
                        return results.AddGridError("加工工序【" + bill.FullName + "】存在未移交记录，请移交后再次保存！", bill.__RowIndex + 1, "");
                    }
                }

                #region 根节点的交接对象数据校验
                /*非停用+非抬头*/
                var handover_eids = details
                    .Select(selector => selector.HandOverEID)
                    .Where(pre => pre > 0)
                    .ToList();
                // The positive hand-over employee ids are checked in one batch. The leaf test
                // (Sonnum > 0 means the entry has children) comes before the disabled test. The
                // row number is the list position from FindIndex plus 1, not __RowIndex. If no row
                // matches, a generic message on row 1 is returned.
                var handover_eid_result = EtypeValidator.ValidateDetail(dbConnection, handover_eids);
                if (handover_eid_result != null && handover_eid_result.Count() > 0)
                {
                    var item = handover_eid_result.Find(p => p.Sonnum > 0);
                    if (item != null)
                    {
                        if (details.Find(p => p.HandOverEID == item.Eid) != null)
                            return results.AddGridError("移交人【" + details.Find(p => p.HandOverEID == item.Eid).HandOverEFullName + "】必须为子节点", details.FindIndex(p => p.HandOverEID == item.Eid) + 1, "handovereid");
                        // Reached only when the flagged employee id matches no row's HandOverEID.
                        return results.AddGridError("移交人必须为子节点", 1, "");
                    }
                    var deleted = handover_eid_result.Find(p => p.Deleted);
                    if (deleted != null)
                    {
                        if (details.Find(p => p.HandOverEID == deleted.Eid) != null)
                            return results.AddGridError("移交人【" + details.Find(p => p.HandOverEID == deleted.Eid).HandOverEFullName + "】已停用", details.FindIndex(p => p.HandOverEID == deleted.Eid) + 1, "handovereid");
                        return results.AddGridError("移交人必须为非停用职员", 1, "");
                    }
                }
                #endregion
                #region 根节点的交接对象数据校验
                /*非停用+非抬头*/
                var receive_eids = details
                    .Select(selector => selector.ReceiveEID)
                    .Where(pre => pre > 0)
                    .ToList();
                // The same leaf-then-disabled checks as for hand-over employees, applied to the
                // positive receiver ids.
                var receive_eid_result = EtypeValidator.ValidateDetail(dbConnection, receive_eids);
                if (receive_eid_result != null && receive_eid_result.Count() > 0)
                {
                    var item = receive_eid_result.Find(p => p.Sonnum > 0);
                    if (item != null)
                    {

                        if (details.Find(p => p.ReceiveEID == item.Eid) != null)
                            return results.AddGridError("接收人【" + details.Find(p => p.ReceiveEID == item.Eid).ReceiveEFullName + "】必须为子节点", details.FindIndex(p => p.ReceiveEID == item.Eid) + 1, "receiveeid");
                        return results.AddGridError("接收人必须为子节点", 1, "");
                    }
                    var deleted = receive_eid_result.Find(p => p.Deleted);
                    if (deleted != null)
                    {
                        if (details.Find(p => p.ReceiveEID == deleted.Eid) != null)
                            return results.AddGridError("接收人【" + details.Find(p => p.ReceiveEID == deleted.Eid).ReceiveEFullName + "】已停用", details.FindIndex(p => p.ReceiveEID == deleted.Eid) + 1, "receiveeid");
                        return results.AddGridError("接收人必须为非停用职员", 1, "");
                    }
                }
                #endregion
                #region 根节点的商品数据校验
                /*非停用+非抬头*/
                var productPid = details
                    .Select(selector => selector.PID)
                    .Where(pre => pre > 0)
                    .ToList();
                // Unlike the employee checks, a null or empty result here is itself an error. At
                // least one product must come back from the validator.
                var productPidresult = ptypeValidator.Validate(dbConnection, productPid);
                if (productPidresult == null || productPidresult.Count() <= 0)
                    return results.AddGridError("请输入一个有效的产成品明细", 1, "usercode");
                var psonnumerror = productPidresult.Find(p => p.Sonnum > 0);
                if (psonnumerror != null)
                {
                    // Points at the first row with that PID, or at row 1 when no row matches.
                    return results.AddGridError("产成品明细必须为子节点", details.Find(p => p.PID == psonnumerror.Pid) == null ? 1 : details.FindIndex(p => p.PID == psonnumerror.Pid) + 1, "usercode");
                }
                var pdeleteerror = productPidresult.Find(p => p.Deleted);
                if (pdeleteerror != null)
                {
                    return results.AddGridError("产成品明细必须为非停用商品", details.Find(p => p.PID == pdeleteerror.Pid) == null ? 1 : details.FindIndex(p => p.PID == pdeleteerror.Pid) + 1, "usercode");
                }
                #endregion
                #region 根节点的车间数据校验
                /*非停用+非抬头*/
                var wsList = details
                    .Select(selector => selector.WID)
                    .Where(pre => pre > 0)
                    .ToList();
                // Workshop ids from the rows. A null or empty result means there is nothing to
                // report, and the checks move on.
                var wsresult = this.wtypeValidator.ValidateDetail(dbConnection, wsList);
                if (wsresult != null && wsresult.Count() > 0)
                {
                    var wsonnumerror = wsresult.Find(p => p.Sonnum > 0);
                    if (wsonnumerror != null)
                    {
                        return results.AddGridError("生产车间必须为子节点", details.Find(p => p.WID == wsonnumerror.WID) == null ? 1 : details.FindIndex(p => p.WID == wsonnumerror.WID) + 1, "wid");
                    }
                    var wdeleteerror = wsresult.Find(p => p.Deleted);
                    if (wdeleteerror != null)
                    {
                        return results.AddGridError("生产车间必须为非停用车间", details.Find(p => p.WID == wdeleteerror.WID) == null ? 1 : details.FindIndex(p => p.WID == wdeleteerror.WID) + 1, "wid");
                    }
                }
                #endregion

                #region 根节点的接收车间数据校验
                /*非停用+非抬头*/
                var nwsList = details
                    .Select(selector => selector.NextWID)
                    .Where(pre => pre > 0)
                    .ToList();
                // Receiving-workshop ids get the same leaf and disabled checks. A null or empty
                // result passes.
                var nwsresult = this.wtypeValidator.ValidateDetail(dbConnection, nwsList);
                if (nwsresult != null && nwsresult.Count() > 0)
                {
                    var wsonnumerror = nwsresult.Find(p => p.Sonnum > 0);
                    if (wsonnumerror != null)
                    {

                        if (details.Find(p => p.NextWID == wsonnumerror.WID) != null)
                            return results.AddGridError("接收车间【" + details.Find(p => p.NextWID == wsonnumerror.WID).NextWFullName + "】必须为子节点", details.FindIndex(p => p.NextWID == wsonnumerror.WID) + 1, "nextwid");
                        return results.AddGridError("接收车间必须为子节点", 1, "");
                    }
                    var wdeleteerror = nwsresult.Find(p => p.Deleted);
                    if (wdeleteerror != null)
                    {
                        if (details.Find(p => p.NextWID == wdeleteerror.WID) != null)
                            return results.AddGridError("接收车间【" + details.Find(p => p.NextWID == wdeleteerror.WID).NextWFullName + "】已停用", details.FindIndex(p => p.NextWID == wdeleteerror.WID) + 1, "nextwid");
                        return results.AddGridError("接收车间必须为非停用车间", 1, "");
                    }
                }
                #endregion

                #region 工作组校验
                /*非停用+非抬头*/
                var workGroupIDs = details
                    .Select(selector => selector.WorkGroupID)
                    .Where(pre => pre > 0)
                    .ToList();
                // As with products, a null or empty result is an error. This can only happen
                // through the validator's output, because every row already has a positive
                // WorkGroupID.
                var workGroupresult = this.workGroupValidator.ValidateDetail(dbConnection, workGroupIDs);
                if (workGroupresult == null || workGroupresult.Count() <= 0)
                    return results.AddGridError("产成品的工作组无效", 1, "workgroupid");
                var workgroupsonnumerror = workGroupresult.Find(p => p.Sonnum > 0);
                if (workgroupsonnumerror != null)
                {
                    return results.AddGridError("工作组必须为子节点", details.Find(p => p.WorkGroupID == workgroupsonnumerror.WorkGroupID) == null ? 1 : details.FindIndex(p => p.WorkGroupID == workgroupsonnumerror.WorkGroupID) + 1, "workgroupid");
                }
                var wgdeleteerror = workGroupresult.Find(p => p.Deleted);
                if (wgdeleteerror != null)
                {
                    return results.AddGridError("工作组必须为非停用工作组", details.Find(p => p.WorkGroupID == wgdeleteerror.WorkGroupID) == null ? 1 : details.FindIndex(p => p.WorkGroupID == wgdeleteerror.WorkGroupID) + 1, "workgroupid");
                }
                #endregion

                #region 工序数据校验
                /*非停用+非抬头*/
                var procedureIDs = details
                    .Select(selector => selector.ProcedureID)
                    .Where(pre => pre > 0)
                    .ToList();
                // Only a null result skips these checks. The messages read FullName from the first
                // row with the flagged ProcedureID.
                var prresult = this.procedureValidator.ValidateDetail(dbConnection, procedureIDs);
                if (prresult != null)
                {
                    // The leaf check is applied before the disabled check, as in the other
                    // sections.
                    var proceduresonnumerror = prresult.Find(p => p.Sonnum > 0);
                    if (proceduresonnumerror != null)
                    {
                        return results.AddGridError("工序【" + details.Find(p => p.ProcedureID == proceduresonnumerror.ProcedureID).FullName + "】必须为子节点", details.FindIndex(p => p.ProcedureID == proceduresonnumerror.ProcedureID) + 1, "procedureid");
                    }
                    var proceduredeleteerror = prresult.Find(p => p.Deleted);
                    if (proceduredeleteerror != null)
                    {
                        return results.AddGridError("工序【" + details.Find(p => p.ProcedureID == proceduredeleteerror.ProcedureID).FullName + "】已停用", details.FindIndex(p => p.ProcedureID == proceduredeleteerror.ProcedureID) + 1, "procedureid");
                    }
                }
                #endregion

                #region 下一道工序数据校验
                /*非停用+非抬头*/
                var nextProcedureIDs = details
                    .Select(selector => selector.NextProcedureID)
                    .Where(pre => pre > 0)
                    .ToList();
                // Positive next-procedure ids get the same checks. When the flagged id matches no
                // row's NextProcedureID, a generic message on row 1 is returned.
                var nprresult = this.procedureValidator.ValidateDetail(dbConnection, nextProcedureIDs);
                if (nprresult != null)
                {
                    var proceduresonnumerror = nprresult.Find(p => p.Sonnum > 0);
                    if (proceduresonnumerror != null)
                    {

                        if (details.Find(p => p.NextProcedureID == proceduresonnumerror.ProcedureID) != null)
                            return results.AddGridError("下一道工序【" + details.Find(p => p.NextProcedureID == proceduresonnumerror.ProcedureID).NextFullName + "】必须为子节点", details.FindIndex(p => p.NextProcedureID == proceduresonnumerror.ProcedureID) + 1, "nextprocedureid");
                        return results.AddGridError("下一道工序必须为子节点", 1, "");

                    }
                    // Reached only when no next procedure failed the leaf check.
                    var proceduredeleteerror = nprresult.Find(p => p.Deleted);
                    if (proceduredeleteerror != null)
                    {
                        if (details.Find(p => p.NextProcedureID == proceduredeleteerror.ProcedureID) != null)
                            return results.AddGridError("下一道工序【" + details.Find(p => p.NextProcedureID == proceduredeleteerror.ProcedureID).NextFullName + "】已停用", details.FindIndex(p => p.NextProcedureID == proceduredeleteerror.ProcedureID) + 1, "nextprocedureid");

                        return results.AddGridError("下一道工序必须为非停用工序", 1, "");
                    }
                }
                #endregion

                // null signals that every detail check passed. Validate relies on this to continue
                // to the base validation.
                return null;
            }
        }
    }
}
