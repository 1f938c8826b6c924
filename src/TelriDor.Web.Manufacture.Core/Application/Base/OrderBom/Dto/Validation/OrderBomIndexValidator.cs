/*
 * Checks an order BOM input before it is saved or audited. It returns the first problem found as a
 * list of validation results, or null when there is nothing to report. Validate runs the header
 * checks and the finished-product check first. It then checks the material tree, the side products
 * and the procedure flow, in that order, and stops at the first list that has an error. Item,
 * workshop, person, procedure, work group and equipment lookups are handed to injected validators.
 * Only the procedure step opens a database context from the factory.
 */
using Galbenia.Web;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.WorkGroup;
using TelriDor.Web.CommonModules.Validation.Equipment;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CommonModules.Validation.Procedure;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.Config;
using SqlSugar;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.InDto;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.CommonModules.Validation.Etype;

namespace TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.Validation
{
    public class OrderBomIndexValidator : ValidatorBase
    {
        /// <summary>
        /// Used only by ProcedureValidator, which opens and disposes one context per call.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        /// <summary>
        /// The constructor sets none of these validators; they are assigned as properties and must
        /// be set before Validate is called, because every path past the header checks calls
        /// PTypeValidator.
        /// </summary>
        public IBillWorkGroupValidator workGroupValidator { get; set; }
        public IBillEquipmentValidator equipmentValidator { get; set; }
        public IBillProcedureValidator procedureValidator { get; set; }
        public IBillWtypeValidator wtypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillPTypeValidator PTypeValidator { get; set; }

        public OrderBomIndexValidator(IDbContextFactory dbContextFactory)
        {
            _dbContextFactory = dbContextFactory;
        }
        public override List<ValidationResult> Validate(object target)
        {
            OrderBomInPutDto t = target as OrderBomInPutDto;
            if (t == null)
            {
                return null;
            }
            // Checks run only when SaveOrAudit is 0 or IfAudit is set; any other combination
            // returns null without looking at the input.
            if (t.SaveOrAudit == 0|| t.IfAudit)
            {
                if (string.IsNullOrEmpty(t.BomCode))
                    return new List<ValidationResult>() { }.AddError("BOM编码不能为空！", -1, "bomcode");
                if (string.IsNullOrEmpty(t.BomName))
                    return new List<ValidationResult>() { }.AddError("BOM名称不能为空！", -1, "bomname");
                // The detail with DetailId 1 is the finished product at the tree root; when Data
                // points at it, at least one other detail must exist.
                if (t.Data.DetailId==1)
                {
                    if (!t.Details.Any(a=>a.DetailId !=1))
                    {
                        return new List<ValidationResult>(){ }.AddError("BOM没有下级物料，请先新增下级物料！", -1, "");
                    }
                }
                OrderBomTreeInPutDto product = t.Details.FirstOrDefault(a => a.DetailId == 1);
                // Only the first message from the item validator is kept; it is prefixed with the
                // product name and attached to the orderpid field.
                List<ValidationResult> validationResults = PTypeValidator.Validate(product.Pid, -1, product.Name, "", "产成品", false);
                if (validationResults != null && validationResults.Any())
                {
                    return new List<ValidationResult>() { }.AddError($"产成品【{product.Name}】" + validationResults.FirstOrDefault().ErrorMessage, -1, "orderpid");
                }
                // The order matters: tree errors win over side-product errors, which win over
                // procedure errors, because each step returns as soon as its list has an error.
                List<ValidationResult> result = TreeValidator(t);
                if (result.HasError())
                {
                    return result;
                }
                List<ValidationResult> sideVr = SideValidator(t);
                if (sideVr.HasError())
                {
                    return sideVr;
                }
                List<ValidationResult> proceduResult = ProcedureValidator(t);
                if (proceduResult.HasError())
                {
                    return proceduResult;
                }
            }
            return null;
        }
        /// <summary>
        /// 副产品订单
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> SideValidator(OrderBomInPutDto target)
        {
            List<ValidationResult> vrList = new List<ValidationResult>();
            List<OrderBomSideProductInPutDto> list = target.SideProducts;
            // ShareRate is a percentage summed over all rows. For example, rows of 40 and 70 give
            // 110, which exceeds 100 and is reported on row 1 of gridsideproduct.
            decimal shareRate = 0;
            foreach (var item in list)
            {
                // Rows are checked in list order, and the first failing row ends validation; row
                // numbers shown to the user are the zero-based __RowIndex plus one.
                List<ValidationResult> validationResults = PTypeValidator.Validate(item.PID, -1, item.FullName, "", "副产品", true);
                if (validationResults != null && validationResults.Any())
                {
                    return vrList.AddErrorWithGrid($"第{item.__RowIndex + 1}行" + validationResults.FirstOrDefault().ErrorMessage, "gridsideproduct", item.__RowIndex+1, "usercode");
                }
                if (item.Qty <= 0)
                {
                    return vrList.AddErrorWithGrid($"第{item.__RowIndex + 1}行数量不能为0!", "gridsideproduct", item.__RowIndex+1, "qty");
                }
                if (item.ShareRate <0)
                {
                    return vrList.AddErrorWithGrid($"第{item.__RowIndex + 1}行成本分摊比例不能小于0!", "gridsideproduct", item.__RowIndex+1, "sharerate");
                }
                shareRate += item.ShareRate;
            }
            if (shareRate > 100)
            {
                return vrList.AddErrorWithGrid($"副产品成本分摊比例不能大于100%!", "gridsideproduct", 1, "sharerate");
            }
            // A procedure type above 1 with process functions enabled needs at least one procedure
            // row, even when the side-product rows are valid.
            if (target.ProcedureType > 1 && UserConfigSetting.allowprocessfunction && target.Procedures.Count == 0)
            {
                return vrList.AddError("严格或者非严格工序管理，加工工序未录入，请确认！", -1, "proceduretype");
            }
            return vrList;

        }

        /// <summary>
        /// Bom明细表验证
        /// </summary>
        /// <param name="target"></param>
        private List<ValidationResult> TreeValidator(OrderBomInPutDto target)
        {
            List<ValidationResult> vrList = new List<ValidationResult>();
            // Covers every detail except the root product; the query is lazy and runs again each
            // time trees is used below.
            var trees = target.Details.Where(a => a.DetailId != 1);
            foreach (var item in trees)
            {
                // The checks go in a fixed order per row: the item is valid, its Pid differs from
                // the root product, Qty is above 0, RequireQty is above 0, and RequireQty is at
                // least Qty. The first failure returns; for example, Qty 5 with RequireQty 3 fails
                // only the last check.
                List<ValidationResult> validationResults = PTypeValidator.Validate(item.Pid, -1, item.Name, "", "物料", true);
                if (validationResults != null && validationResults.Any())
                {
                    return vrList.AddError($"第{item.__RowIndex + 1}行" + validationResults.FirstOrDefault().ErrorMessage, GridIDList.Grid, item.__RowIndex + 1, "usercode");
                }
                else if (target.Details.FirstOrDefault(a => a.DetailId == 1).Pid == item.Pid)
                {
                    return vrList.AddError($"第{item.__RowIndex + 1}行物料与产成品重复", GridIDList.Grid, item.__RowIndex + 1, "usercode");
                }
                else if (item.Qty <= 0)
                {
                    return vrList.AddError($"第{item.__RowIndex + 1}行数量不能为0!", GridIDList.Grid, item.__RowIndex + 1, "qty");
                }
                else if (item.RequireQty <= 0)
                {
                    return vrList.AddError($"第{item.__RowIndex + 1}行预计耗用量不能为0!", GridIDList.Grid, item.__RowIndex + 1, "requireqty");
                }
                else if (item.RequireQty < item.Qty)
                {
                    return vrList.AddError($"第{item.__RowIndex + 1}行预计耗用量必须大于等于物料数量", GridIDList.Grid, item.__RowIndex + 1, "requireqty");
                }
            }
            if (target.SaveOrAudit == 0 || target.IfAudit)
            {
                if (target.ProcedureType > 1 && UserConfigSetting.allowprocessfunction)
                {
                    if (trees.Any(a => a.ProcedureID <= 0))
                    {
                        string str = "";
                        var datas = trees.Where(a => a.ProcedureID <= 0);
                        // Rows with no procedure raise a confirmation prompt rather than a hard
                        // stop, and only while CheckIndex is below the largest zero-based row
                        // index among them plus one. With such rows at indexes 2 and 5, a
                        // CheckIndex from 0 to 5 returns the prompt, and 6 or more lets validation
                        // continue.
                        if (target.CheckIndex < datas.Max(a => a.__RowIndex) + 1)
                        {
                            foreach (var item in datas)
                            {
                                str += $"物料【{item.Name}】明细未录入加工工序，是否确认保存？\r\n";
                            }
                            // Unlike the other errors, this passes the largest row index itself,
                            // not the index plus one, and marks the field as confirm instead of
                            // naming a grid cell.
                            return vrList.AddError(str, datas.Max(a => a.__RowIndex), "confirm");
                        }
                    }
                    if (target.Procedures.Count > 0)
                    {
                        // Each procedure a material row uses must appear among the BOM's procedure
                        // rows. Except yields the tree ids missing there, and the first material
                        // row using the first such id is reported.
                        var pros = target.Procedures.Select(a => a.ProcedureID);
                        var treepros = trees.Where(a => a.ProcedureID > 0).Select(a => a.ProcedureID);
                        var proids = treepros.Except(pros);
                        if (proids.Any())
                        {
                            var pros2 = trees.FirstOrDefault(a => a.ProcedureID == proids.First());
                            return vrList.AddError($"第{pros2.__RowIndex + 1}行物料所属加工工序必须在工序流程加工工序范围内\r\n", GridIDList.Grid, pros2.__RowIndex + 1, "procedureusercode");
                        }
                    }
                }

            }
            return vrList;
        }



        /// <summary>
        /// 工序做主体验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> ProcedureValidator(OrderBomInPutDto target)
        {
            List<ValidationResult> vrList = new List<ValidationResult>();
            if (target.Procedures.Any())
            {
                // Only positive ids are looked up, so a row with ProcedureID 0 has no entry in
                // prodt and is reported below as an empty procedure.
                List<int> proids = (from selector in target.Procedures select selector.ProcedureID).Where(pre => pre > 0).ToList();
                List<int> nextproids = (from selector in target.Procedures select selector.NextProcedureID).Where(pre => pre > 0).ToList();
                List<int> wgids = (from selector in target.Procedures select selector.WorkGroupID).Where(pre => pre > 0).ToList();
                List<int> eqpids = (from selector in target.Procedures select selector.EquipmentID).Where(pre => pre > 0).ToList();
                // One database context is shared by all the lookups and the workshop check. It is
                // disposed before the flow-shape checks, which use only the input rows.
                using (var dbContext = _dbContextFactory.Create())
                {
                    var pros = procedureValidator.ValidateDetail(dbContext, proids) ?? new List<ProcedureValidationEntity>();
                    var nextpros = procedureValidator.ValidateDetail(dbContext, nextproids) ?? new List<ProcedureValidationEntity>();
                    var workgroups = workGroupValidator.ValidateDetail(dbContext, wgids) ?? new List<WorkGroupValidationEntity>();
                    var equipments = equipmentValidator.ValidateDetail(dbContext, eqpids) ?? new List<EquipmentValidationEntity>();
                    // Results are keyed by id so each row can be tested with ContainsKey; a
                    // missing key means the validator returned nothing for that id.
                    Dictionary<int, ProcedureValidationEntity> prodt = pros.ToDictionary(key => key.ProcedureID);
                    Dictionary<int, ProcedureValidationEntity> nextproptdt = nextpros.ToDictionary(key => key.ProcedureID); ;
                    Dictionary<int, WorkGroupValidationEntity> workgroupdt = workgroups.ToDictionary(key => key.WorkGroupID);
                    Dictionary<int, EquipmentValidationEntity> equipmentdt = equipments.ToDictionary(key => key.EquipmentID);
                    foreach (OrderBomProcedureInPutDto item in target.Procedures)
                    {
                        int rowIndex = item.__RowIndex + 1;
                        //验证工序
                        if (!prodt.ContainsKey(item.ProcedureID))
                        {
                            return vrList.AddErrorWithGrid($"第{rowIndex}行工序不能为空，请检查!", "gridproceduretype", rowIndex, "usercode");
                        }
                        var procedure = prodt[item.ProcedureID];
                        // A procedure that is found is still rejected when Deleted is set or
                        // Sonnum is above 0; work groups and equipment follow the same rule.
                        if (procedure.Deleted || procedure.Sonnum > 0)
                        {
                            return vrList.AddErrorWithGrid($"第{rowIndex}行工序 [{procedure.ProcedureName}] 不是一个有效的工序！", "gridproceduretype", rowIndex, "usercode");
                        }
                        //验证班组
                        if (item.WorkGroupID > 0)
                        {
                            // Work group, equipment, workshop and person are optional for each row
                            // and are checked only when their id is positive.
                            if (!workgroupdt.ContainsKey(item.WorkGroupID))
                            {
                                return new List<ValidationResult>().AddErrorWithGrid($"第{rowIndex}行工作组不能为空，请检查!", "gridproceduretype", rowIndex, "workgroupid");
                            }
                            var workgroup = workgroupdt[item.WorkGroupID];
                            if (workgroup.Deleted || workgroup.Sonnum > 0)
                            {
                                return vrList.AddErrorWithGrid($"第{rowIndex}行工作组 [{workgroup.WorkGroupName}] 不是一个有效的工作组！", "gridproceduretype", rowIndex, "workgroupid");
                            }
                        }
                        //验证设备
                        if (item.EquipmentID > 0)
                        {
                            if (!equipmentdt.ContainsKey(item.EquipmentID))
                            {
                                return vrList.AddErrorWithGrid($"第{rowIndex}行设备不是一个有效的设备！", "gridproceduretype", rowIndex, "equipmentid");
                            }
                            var eqp = equipmentdt[item.EquipmentID];
                            if (eqp.Deleted || eqp.Sonnum > 0)
                            {
                                return vrList.AddErrorWithGrid($"第{rowIndex}行设备 [{eqp.EquipmentName}] 不是一个有效的设备！", "gridproceduretype", rowIndex, "equipmentid");
                            }
                        }
                        //验证车间
                        if (item.WID > 0)
                        {
                            // The workshop check also receives the current session's SID; only its
                            // first message is kept and attached again to the wid cell of this
                            // row.
                            var whresult = wtypeValidator.Validate(dbContext, item.WID, SessionManager.SID, -1, item.WFullName, "wid", "车间");
                            if (whresult.HasError())
                            {
                                return vrList.AddErrorWithGrid(whresult[0].ErrorMessage, "gridproceduretype", rowIndex, "wid");
                            }
                        }
                        //验证负责人
                        if (item.EID > 0)
                        {
                            var eresult = EtypeValidator.Validate(item.EID, -1, item.EFullName, "eid", "负责人");
                            if (eresult.HasError())
                            {
                                return vrList.AddErrorWithGrid(eresult[0].ErrorMessage, "gridproceduretype", rowIndex, "eid");
                            }
                        }

                    }


                }
                // Exactly one row must end the flow with NextProcedureID 0. With no such row, row
                // 1 is reported; with two or more, the first of them is.
                if (target.Procedures.Count(a => a.NextProcedureID == 0) != 1)
                {
                    var pe = target.Procedures.FirstOrDefault(a => a.NextProcedureID == 0);
                    int rowIndex = pe != null ? pe.__RowIndex + 1 : 1;
                    return vrList.AddErrorWithGrid($"下一道工序只允许一行为空，请确认!", "gridproceduretype", rowIndex, "nextusercode");
                }
                if (target.Procedures.Count(a => a.NextProcedureID == a.ProcedureID) > 0)
                {
                    return vrList.AddErrorWithGrid("下一道加工工序不能为自己本身!", "gridproceduretype", target.Procedures.FirstOrDefault(a => a.NextProcedureID == a.ProcedureID).__RowIndex + 1, "nextusercode");
                }
                // Every non-zero next procedure must be a ProcedureID in the list. The reported
                // row is the first whose NextProcedureID equals the first missing id.
                if (target.Procedures.Where(a => a.NextProcedureID != 0).Select(a => a.NextProcedureID).Except(target.Procedures.Select(a => a.ProcedureID)).Count() > 0)
                {
                    return vrList.AddErrorWithGrid("下一道加工工序不在当前工序流程列表中!", "gridproceduretype", target.Procedures.FirstOrDefault(a => a.NextProcedureID == (target.Procedures.Where(b => b.NextProcedureID != 0).Select(b => b.NextProcedureID).Except(target.Procedures.Select(b => b.ProcedureID)).First())).__RowIndex + 1, "nextusercode");
                }
                if (target.Procedures.Count > 1)
                {
                    // Each step is walked with its own fresh visited list, so the ids gathered
                    // from one starting step never affect another. A step repeated in the list is
                    // reported before the walk.
                    var dup = target.Procedures.GroupBy(a => a.ProcedureID).FirstOrDefault(g => g.Count() > 1);
                    if (dup != null)
                        return vrList.AddErrorWithGrid("工序流程中加工工序不能重复！", "gridproceduretype", dup.Last().__RowIndex + 1, "usercode");
                    // ToDictionary needs unique ProcedureIDs, which the duplicate check above
                    // ensures; each key starts its walk with an empty visited list.
                    foreach (var item in target.Procedures.ToDictionary(a => a.ProcedureID, a => new List<int>()))
                    {
                        // A false result means the walk from this row came back to an id it had
                        // already visited.
                        if (!IsProcedureCircular(target.Procedures, item.Key, item.Value))
                        {
                            return vrList.AddErrorWithGrid("工序流程循环调用！无法保存！请重新更改流程调用", "gridproceduretype", target.Procedures.FirstOrDefault(a => a.ProcedureID == item.Key).__RowIndex + 1, "usercode");
                        }
                    }
                }
            }
            return vrList;
        }



        /// <summary>
        /// Follows NextProcedureID from procedureID and adds each step to procedureIds. It returns
        /// true when the chain reaches 0 and false when it reaches an id already in the list. For
        /// A→B→C→0 it adds B and C and returns true; for A→B→A it adds B, then A, then meets B
        /// again and returns false. The start id is not added first, so a loop is caught one step
        /// after it is passed again. Because the earlier checks keep ids unique and listed, each
        /// lookup finds exactly one row, and recursion depth is at most the row count plus one.
        /// </summary>
        private bool IsProcedureCircular(List<OrderBomProcedureInPutDto> procedureAll, int procedureID, List<int> procedureIds)
        {
            int nextProcedureId = procedureAll.FirstOrDefault(a => a.ProcedureID == procedureID).NextProcedureID;
            // 检查是否已经沿着路径访问过下一个工序，避免死循环
            if (nextProcedureId == 0)
            {
                return true;
            }
            if (procedureIds.Any(a => a == nextProcedureId))
            {
                return false;
            }
            var item = procedureAll.FirstOrDefault(a => a.ProcedureID == nextProcedureId);
            procedureIds.Add(item.ProcedureID);
            return IsProcedureCircular(procedureAll, item.ProcedureID, procedureIds);
        }

    }
}
