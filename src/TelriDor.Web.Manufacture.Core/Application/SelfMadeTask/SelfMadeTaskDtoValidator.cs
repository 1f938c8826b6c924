/*
 * Checks a self-made production task before it is saved. It runs in a fixed order: header store
 * and workshop, then product rows, then material rows, then procedure-flow rows, and last the base
 * rules. It stops at the first failure and returns that single error, bound to the grid and row
 * where it was found. Each grid section opens its own connection from the factory and loads all
 * referenced ids in batches. It then checks rows one by one against dictionaries built from those
 * batches. Flags on the static UserConfigSetting decide whether procedure checks, over-completion
 * and excess material are allowed.
 */
using TelriDor.Web.Manufacture.Core.Enumeration;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Validation;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Equipment;
using TelriDor.Web.CommonModules.Validation.Procedure;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.CommonModules.Validation.WorkGroup;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    public class SelfMadeTaskDtoValidator : ValidatorBase
    {
        /// <summary>
        /// Creates a new database context for each grid section; each section disposes its own
        /// context when it finishes.
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;
        /// <summary>
        /// The eight validator properties below are public setters and are not assigned by the
        /// constructor, so they must be set before Validate runs or the first call through them
        /// fails.
        /// </summary>
        public IBillStypeValidator stypeValidator { get; set; }
        public IBillWtypeValidator wtypeValidator { get; set; }
        public IBillPTypeValidator ptypeValidator { get; set; }
        public IBillStockValidator ktypeValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillWorkGroupValidator workGroupValidator { get; set; }
        public IBillEquipmentValidator equipmentValidator { get; set; }
        public IBillProcedureValidator procedureValidator { get; set; }

        private readonly ITelriDorSession session;
        private UserconfigNameEntity userconfig = null;

        /// <summary>
        /// Stores the connection factory and session, and loads the user configuration from the
        /// cache once per validator instance.
        /// </summary>
        public SelfMadeTaskDtoValidator(ICacheDefineManager cacheManager, ITelriDorSession session, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
            userconfig = cacheManager.UserConfig(session);
        }

        /// <summary>
        /// Runs the checks in order and returns the first failing result. Later sections assume the
        /// earlier ones passed; for example, DetailsValidate and ProcedureValidate read Products,
        /// which ProductsValidate has already required to be non-empty.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            SelfMadeTaskOrderIndex_SaveDto dto = target as SelfMadeTaskOrderIndex_SaveDto;

            //单据物理门店（以该单据的所属门店进行校验）验证
            var result = stypeValidator.Validate(dto.SID, dto.SFullName, "sid");
            // This check runs after the store lookup but before its result is inspected. So a
            // missing production type is reported even when the store is also invalid.
            if (dto.SelfMadeType <= 0)
            {
                return new List<ValidationResult>().AddError(string.Format("生产类型不能为空！"), "selfmadetype");
            }

            if (result.HasError())
            {
                return result;
            }

            //单据车间验证
            result = wtypeValidator.Validate(dto.WID, dto.WFullName, dto.SID);
            if (result.HasError())
            {
                return result;
            }

            //产成品表体验证
            var validata = ProductsValidate(dto);
            if (validata.HasError()) { return validata; }

            //单据物料验证
            validata = DetailsValidate(dto);
            if (validata.HasError()) { return validata; }

            // Procedure-flow rows are checked only when the process function is switched on;
            // otherwise the Procedure grid is not examined at all.
            if (UserConfigSetting.allowprocessfunction)
            {
                //单据工序验证
                validata = ProcedureValidate(dto);
                if (validata.HasError()) { return validata; }
            }

            // Runs only when every section above returned null or no error.
            return base.Validate(target);
        }

        /// <summary>
        /// 产成品表体验证
        /// </summary>
        private List<ValidationResult> ProductsValidate(SelfMadeTaskOrderIndex_SaveDto target)
        {
            List<ValidationResult> validationResults = new List<ValidationResult>();
            List<SelfMadeTaskBill_Product_SaveDto> Products = target.Products;
            // An empty product grid is reported against row 1, because there is no real row to
            // point at.
            if (Products == null || Products.Count == 0)
            {
                return new List<ValidationResult>().AddGridProductError("请选择产成品相关明细数据", 1, "usercode");
            }

            #region//返工任务单：调返工任务单产成品和没有调返工任务单产成品不能同时存在
            // IsMain false marks a rework task: every product row must then come from
            // SELFMADE_RECEIVEBILL_VCHTYPE. When IsMain is true, no product row may come from it.
            // For example, a rework task with two rows, one of which was entered by hand, is
            // rejected here.
            if ((!target.IsMain && Products.Any(a => a.FromBillType != (int)TelriDor.Web.Models.BillType.SELFMADE_RECEIVEBILL_VCHTYPE))
                || (target.IsMain && Products.Any(a => a.FromBillType == (int)TelriDor.Web.Models.BillType.SELFMADE_RECEIVEBILL_VCHTYPE)))
            {
                return new List<ValidationResult>().AddGridProductError("返工任务单：调返工任务单产成品和没有调返工任务单产成品不能同时存在，请删除产成品再保存！", 1, "usercode");
            }
            #endregion

            #region//返工任务单：初始完工类型必须是次品或者废品
            if (!target.IsMain)
            {
                // FinishType is a string, so it is compared with the enum values converted to
                // their numeric text. Any row that is neither BAD nor WASTE fails, and the first
                // such row is the one reported.
                if (Products.Any(a => a.FinishType != ((int)ManufactureFinishType.BAD).ToString() && a.FinishType != ((int)ManufactureFinishType.WASTE).ToString()))
                {
                    return new List<ValidationResult>().AddGridProductError("返工任务单，初始完工类型必须是次品或者废品！", Products.FirstOrDefault(a => a.FinishType != ((int)ManufactureFinishType.BAD).ToString() && a.FinishType != ((int)ManufactureFinishType.WASTE).ToString()).__RowIndex + 1, "finishtype");
                }
            }
            #endregion

            // Only positive ids are sent to the batch lookups. Zero or negative ids are caught
            // later, row by row.
            List<int> pidlist = Products.Select(selector: selector => selector.PID).Where(pre => pre > 0).ToList();
            List<int> widlist = Products.Select(selector: selector => selector.WID).Where(pre => pre > 0).ToList();

            using (var dbEngine = dbConnectionFactory.Create())
            {
                List<PtypeValidationEntity> ptypeList = ptypeValidator.Validate(dbEngine, pidlist);
                // If none of the ids resolves to a product, the whole grid fails on row 1 before
                // any row is checked.
                if (ptypeList == null || ptypeList.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError("请选择一个有效的产成品", 1, "usercode");
                }

                List<WorkshopDetailValidator_Entity> wtypeList = wtypeValidator.Validate(dbEngine, widlist);
                if (wtypeList == null || wtypeList.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError("请选择一个有效的生产车间", 1, "wid");
                }

                // ToDictionary throws on a repeated key, so each lookup must return at most one
                // entry per Pid or WID.
                var ptypeDic = ptypeList.ToDictionary(key => key.Pid);
                var wtypeDic = wtypeList.ToDictionary(key => key.WID);
                foreach (var item in Products)
                {
                    // Service items are rejected before any other row check. A new domain
                    // validator is built on the shared context for every row.
                    if (new CommonDomainValidator(dbEngine).IsServicePType(item.PID))
                    {
                        return validationResults.AddError($"单据第{item.__RowIndex + 1}行商品是服务商品，不能保存！", item.__RowIndex + 1, "usercode").WithGridProductBinder(item.__RowIndex + 1);
                    }

                    // __RowIndex is zero-based; adding 1 gives the row number shown to the user.
                    // For example, internal index 0 is reported as row 1.
                    int index = item.__RowIndex + 1;
                    if (item.SelfMadeType == 0) { return validationResults.AddGridProductError($"单据第{index}行的产成品没有生产类型！", index, "selfmadetype"); }
                    // Only an end date strictly before the start date fails; equal dates pass. The
                    // check is skipped when either date is missing.
                    if (item.StartDate != null && item.EndDate != null && item.EndDate < item.StartDate) { return new List<ValidationResult>().AddGridProductError($"单据第{index}的完工日期必须大于加工日期！", index, "enddate"); }
                    if (!ptypeDic.ContainsKey(item.PID) || item.PID <= 0) { return new List<ValidationResult>().AddGridProductError($"单据第{index}请选择产成品！", index, "usercode"); }
                    var pitem = ptypeDic[item.PID];
                    // Entries marked Deleted, or with a nonzero Sonnum, are rejected even though
                    // the lookup returned them.
                    if (pitem.Deleted || pitem.Sonnum > 0) { return validationResults.AddGridProductError($"单据第{index}行产成品 [{item.FullName}] 不是一个有效的产成品！", index, "usercode"); }

                    // Checks this row's product against the batch loaded above. Any name returned
                    // means its costing method is not one of the two allowed, and the first name
                    // returned goes into the message.
                    var alertPtype = ptypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(ptypeList, item.PID);
                    if (alertPtype.Count > 0)
                    {
                        return new List<ValidationResult>().AddGridProductError("单据第{0}行产成品【{1}】的成本算法不是移动加权或全月平均！".FormatString(index.ToString(), alertPtype.FirstOrDefault()), index, "usercode");
                    }
                    if (item.WID == 0)
                    {
                        return validationResults.AddGridProductError($"单据第{index}行请选择一个有效的车间！", index, "wid");
                    }
                    // The dictionary holds only the workshops the batch lookup returned, so a
                    // workshop outside that set fails here.
                    if (!wtypeDic.ContainsKey(item.WID))
                    {
                        return validationResults.AddGridProductError($"单据第{index}行车间 [{item.WFullname}] 不是一个有效的车间,或者该车间不在您的管辖范围内！", index, "wid");
                    }
                    // The row workshop must belong to the same branch (SID) as the task header.
                    if (wtypeDic[item.WID].SID != target.SID)
                    {
                        return validationResults.AddGridProductError($"单据第{index}行车间 [{item.WFullname}] 不属于当前分支机构！", index, "wid");
                    }
                    // Products and materials are linked through RelativeProductRowID. Every
                    // product must have at least one material row that carries its id.
                    if (!target.Details.Any(s => s.RelativeProductRowID == item.RelativeProductRowID))
                    {
                        return validationResults.AddGridProductError($"单据第{index}行的产成品没有关联物料！", index);
                    }

                    // Both ENABLED and DISABLED procedure types require procedure rows when the
                    // process function is on; any other type skips this check.
                    if (item.ProcedureType == (int)ManufactureProcedureType.ENABLED || item.ProcedureType == (int)ManufactureProcedureType.DISABLED)
                    {
                        if (UserConfigSetting.allowprocessfunction && !target.Procedure.Any(s => s.RelativeProductRowID == item.RelativeProductRowID))
                        {
                            return validationResults.AddGridProductError($"第{index}行产成品已启用工序流程管理，必须录入工序流程信息，请确认后重试！", index);
                        }
                    }

                    if (item.TaskTime < 0) { return validationResults.AddGridProductError($"单据第{index}行计划耗用工时不能小于0！", index, "tasktime"); }
                    // For rows whose procedure type is ENABLED, the quantity is not compared with
                    // the accepted quantity. For other rows it is compared unless over-completion
                    // is allowed. For example, Qty 5 against ReachQty 8 fails.
                    if (item.ProcedureType != (int)ManufactureProcedureType.ENABLED)
                    {
                        if (!UserConfigSetting.AllowOverCompletion && item.Qty < item.ReachQty) { return validationResults.AddGridProductError($"单据第{index}行数量不能小于已验收数量！", index, "qty"); }
                    }
                    // The unit result is bound to the product grid row, so any unit error is shown
                    // on that row.
                    validationResults = CommonAppValidator.CheckUnit(dbEngine, item.PID, item.UID, index, item.FullName, "usercode", false, true).WithGridProductBinder(index);
                    if (validationResults.HasError()) { return validationResults; }

                    // The positive-quantity check runs after the unit check, so a row with both a
                    // bad unit and a zero quantity reports the unit error.
                    if (item.Qty <= 0) { return new List<ValidationResult>().AddGridProductError($"单据第{index}的产成品数量不能小于等于零！", index, "qty"); }
                    var floatValidate = CommonAppValidator.CheckFloatQty(item, index, "产成品表体");
                    if (floatValidate != null)
                    {
                        return floatValidate.WithGridProductBinder(index);
                    }
                }
            }
            // Null means every product row passed; Validate then moves on to the materials.
            return null;
        }

        /// <summary>
        /// 物料表体验证
        /// </summary>
        private List<ValidationResult> DetailsValidate(SelfMadeTaskOrderIndex_SaveDto target)
        {
            List<ValidationResult> validationResults = new List<ValidationResult>();
            List<SelfMadeTaskBillDetail_SaveDto> Details = target.Details;
            // As with products, an empty material grid is reported on row 1.
            if (Details == null || Details.Count == 0)
            {
                return new List<ValidationResult>().AddGridMaterialError("请选择物料相关明细数据", 1, "usercode");
            }

            StringBuilder confiemMsg = new StringBuilder();
            // This using has no braces, so the context stays open for the whole first loop and is
            // disposed when the loop ends.
            using (var serviceDb = dbConnectionFactory.Create())
            foreach (var item in Details)
            {
                if (new CommonDomainValidator(serviceDb).IsServicePType(item.PID))
                {
                    return validationResults.AddError($"单据第{item.__RowIndex + 1}行商品是服务商品，不能保存！", item.__RowIndex + 1, "usercode").WithGridMaterialBinder(item.__RowIndex + 1);
                }

                int index = item.__RowIndex + 1;

                // The first pass looks for materials with no procedure while the process function
                // is on and CheckIndex is not positive. A positive CheckIndex skips this pass.
                if (UserConfigSetting.allowprocessfunction && item.ProcedureID == 0 && target.CheckIndex <= 0)
                {
                    var product = target.Products.FirstOrDefault(s => s.RelativeProductRowID == item.RelativeProductRowID);
                    if (product != null)
                    {
                        // A missing procedure is noted only when the linked product uses the
                        // ENABLED or DISABLED procedure type.
                        if (product.ProcedureType == (int)ManufactureProcedureType.ENABLED || product.ProcedureType == (int)ManufactureProcedureType.DISABLED)
                        {
                            // IfAudit 0 picks the save wording and any other value picks the audit
                            // wording. Each matching row adds one line to the message.
                            confiemMsg.Append($"第{index}行物料【{item.FullName}】未录入加工工序，是否确认{(target.IfAudit == 0 ? "保存" : "审核")}？\r\n");
                        }
                    }
                }
            }
            // All notes are returned together as one error with row 0 and key "confirm". This
            // happens before any material row is validated further.
            if (confiemMsg.Length > 0)
            {
                return validationResults.AddGridMaterialError(confiemMsg.ToString(), 0, "confirm");
            }

            List<int> pidlist = Details.Select(selector: selector => selector.PID).Where(pre => pre > 0).ToList();
            List<int> widlist = Details.Select(selector: selector => selector.WID).Where(pre => pre > 0).ToList();

            using (var dbEngine = dbConnectionFactory.Create())
            {
                List<PtypeValidationEntity> ptypeList = ptypeValidator.Validate(dbEngine, pidlist);
                if (ptypeList == null || ptypeList.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridMaterialError("请选择一个有效的物料", 1, "usercode");
                }

                List<WorkshopDetailValidator_Entity> wtypeList = wtypeValidator.Validate(dbEngine, widlist);
                if (wtypeList == null)
                {
                    wtypeList = new List<WorkshopDetailValidator_Entity>();
                }

                var ptypeDic = ptypeList.ToDictionary(key => key.Pid);
                var wtypeDic = wtypeList.ToDictionary(key => key.WID);
                foreach (var item in Details)
                {
                    int index = item.__RowIndex + 1;
                    #region-基本项验证-
                    if (!ptypeDic.ContainsKey(item.PID) || item.PID <= 0) { return new List<ValidationResult>().AddGridMaterialError($"单据第{index}请选择物料！", index, "usercode"); }

                    var pitem = ptypeDic[item.PID];
                    if (pitem.Deleted || pitem.Sonnum > 0) { return validationResults.AddGridMaterialError($"单据第{index}行产成品 [{item.FullName}] 不是一个有效的物料！", index, "usercode"); }

                    if (item.WID == 0) { return validationResults.AddGridMaterialError($"单据第{index}行请选择一个有效的车间！", index, "wid"); }
                    if (!wtypeDic.ContainsKey(item.WID))
                    {
                        return validationResults.AddGridMaterialError($"单据第{index}行车间 [{item.WFullname}] 不是一个有效的车间,或者该车间不在您的管辖范围内！", index, "wid");
                    }

                    WorkshopDetailValidator_Entity wtypeItem = wtypeDic[item.WID];
                    // Guards against a null entry stored under the key before reading its flags.
                    if (wtypeItem != null)
                    {
                        if (wtypeItem.Deleted || wtypeItem.Sonnum > 0) { return validationResults.AddGridMaterialError($"单据第{index}行物料 [{item.WFullname}] 不是一个有效的车间！", index, "wid"); }
                    }

                    // Quantity may not drop below the amount already issued unless excess material
                    // is allowed. It may never drop below the amount already used.
                    if (!UserConfigSetting.AllowMaterialExcessQty && item.Qty < item.MaterialQty) { return validationResults.AddGridMaterialError($"单据第{index}行数量不能小于已领料数量！", index, "qty"); }
                    if (item.Qty < item.UseQty) { return validationResults.AddGridMaterialError($"单据第{index}行数量不能小于已使用数量！", index, "qty"); }

                    // Both the quantity and MQty must be positive; either one at zero fails the
                    // row.
                    if (item.Qty <= 0 || item.MQty <= 0) { return new List<ValidationResult>().AddGridMaterialError($"单据第{index}的物料数量不能小于等于零！", index, "mqty"); }

                    //验证工序
                    if (item.ProcedureID != 0 && !target.Procedure.Any(s => s.RelativeProductRowID == item.RelativeProductRowID && s.ProcedureID == item.ProcedureID))
                    {
                        return new List<ValidationResult>().AddGridMaterialError($"第{index}行物料【{item.FullName}】加工工序不在工序流程加工工序范围内，请确认后重试！", index, "procedureid");
                    }
                    #endregion

                    // Runs the unit-rate and floating-unit consistency rules; a non-null result is
                    // the first error found.
                    var checkQtyResult = CheckQtyEq(item, index);
                    if (checkQtyResult != null)
                    {
                        return checkQtyResult;
                    }

                    #region//浮动单位验证
                    var floatValidate = CommonAppValidator.CheckFloatQty(item, index, "物料明细表体");
                    if (floatValidate != null)
                    {
                        return floatValidate.WithGridMaterialBinder(index);
                    }
                    #endregion

                    #region//校验仓库&校验货位
                    // Warehouse and cargo location are checked only when a warehouse is set. The
                    // location is validated within that warehouse and against the header branch.
                    if (item.KID > 0)
                    {
                        var kvalidator = ktypeValidator.Validate(dbEngine, item.KID, target.SID, index, item.KFullname, "kid", "出库仓库").WithGridMaterialBinder(index);
                        if (kvalidator.HasError()) { return kvalidator; }

                        var cargoValidator = CargoValidator.Validate(dbEngine, item.CargoID, index, item.KID, item.CargoFullName, "cargoid", "货位").WithGridMaterialBinder(index);
                        if (cargoValidator.HasError()) { return cargoValidator; }
                    }
                    #endregion
                }
            }
            return null;
        }


        /// <summary>
        /// 工序表体验证
        /// </summary>
        private List<ValidationResult> ProcedureValidate(SelfMadeTaskOrderIndex_SaveDto target)
        {
            List<ValidationResult> validationResults = new List<ValidationResult>();
            List<SelfMadeTaskBillProcedure_SaveDto> Procedure = target.Procedure;
            List<SelfMadeTaskBill_Product_SaveDto> Products = target.Products;
            var procedureGroup = Procedure.ToLookup(s => s.RelativeProductRowID);
            var productGroup = Products.ToLookup(s => s.RelativeProductRowID);

            // Five id lists feed five batch lookups. A null result from any of them is replaced
            // with an empty list, so a missing reference fails row by row.
            List<int> Procedureidlist = Procedure.Select(selector: selector => selector.ProcedureID).Where(pre => pre > 0).ToList();
            List<int> NextProcedureidlist = Procedure.Select(selector: selector => selector.NextProcedureID).Where(pre => pre > 0).ToList();
            List<int> WorkGroupidlist = Procedure.Select(selector: selector => selector.WorkGroupID).Where(pre => pre > 0).ToList();
            List<int> Equipmentidlist = Procedure.Select(selector: selector => selector.EquipmentID).Where(pre => pre > 0).ToList();
            List<int> widlist = Procedure.Select(selector: selector => selector.WID).Where(pre => pre > 0).ToList();

            using (var dbEngine = dbConnectionFactory.Create())
            {
                List<ProcedureValidationEntity> ProcedureList = procedureValidator.ValidateDetail(dbEngine, Procedureidlist);
                if (ProcedureList == null)
                {
                    ProcedureList = new List<ProcedureValidationEntity>();
                }
                List<ProcedureValidationEntity> NextProcedureList = procedureValidator.ValidateDetail(dbEngine, NextProcedureidlist);
                if (NextProcedureList == null)
                {
                    NextProcedureList = new List<ProcedureValidationEntity>();
                }
                List<WorkGroupValidationEntity> WorkGroupList = workGroupValidator.ValidateDetail(dbEngine, WorkGroupidlist);
                if (WorkGroupList == null)
                {
                    WorkGroupList = new List<WorkGroupValidationEntity>();
                }
                List<EquipmentValidationEntity> EquipmentList = equipmentValidator.ValidateDetail(dbEngine, Equipmentidlist);
                if (EquipmentList == null)
                {
                    EquipmentList = new List<EquipmentValidationEntity>();
                }
                List<WorkshopDetailValidator_Entity> wtypeList = wtypeValidator.Validate(dbEngine, widlist);
                if (wtypeList == null)
                {
                    wtypeList = new List<WorkshopDetailValidator_Entity>();
                }
                var ProcedureDic = ProcedureList.ToDictionary(key => key.ProcedureID);
                var NextProcedureDic = NextProcedureList.ToDictionary(key => key.ProcedureID);
                var WorkGroupDic = WorkGroupList.ToDictionary(key => key.WorkGroupID);
                var EquipmentDic = EquipmentList.ToDictionary(key => key.EquipmentID);
                var wtypeDic = wtypeList.ToDictionary(key => key.WID);
                foreach (var item in Procedure)
                {
                    int index = item.__RowIndex + 1;
                    // Each procedure row must link to a product row through RelativeProductRowID.
                    var productRow = productGroup[item.RelativeProductRowID];
                    if (productRow == null || productRow.Count() <= 0)
                    {
                        return new List<ValidationResult>().AddGridProcedureFlowError($"工序没有关联产成品，请确认!", index, "fullname");
                    }

                    #region-基本项验证-
                    if (!ProcedureDic.ContainsKey(item.ProcedureID) || item.ProcedureID <= 0)
                    {
                        return new List<ValidationResult>().AddGridProcedureFlowError($"第{index}行加工工序不能为空，请检查!", index, "fullname");
                    }
                    var pitem = ProcedureDic[item.ProcedureID];
                    if (pitem.Deleted || pitem.Sonnum > 0) { return validationResults.AddGridProcedureFlowError($"单据第{index}行工序 [{pitem.ProcedureName}] 不是一个有效的工序！", index, "usercode"); }

                    // A work group is required only when the task is being audited (IfAudit 1) and
                    // madetaskapprovedworkbill is set. Otherwise a zero work group is allowed.
                    if (target.IfAudit == 1 && UserConfigSetting.madetaskapprovedworkbill && item.WorkGroupID == 0)
                    {
                        return new List<ValidationResult>().AddGridProcedureFlowError($"第{index}行工作组不能为空，请检查!", index, "workgroupid");
                    }
                    // Work group, equipment and workshop are optional. Each is checked only when
                    // its id is positive.
                    if (item.WorkGroupID > 0)
                    {
                        if (!WorkGroupDic.ContainsKey(item.WorkGroupID))
                        {
                            return new List<ValidationResult>().AddGridProcedureFlowError($"单据第{index}行工作组 [{item.WorkGroupFullName}] 不是一个有效的工作组,或者该工作组不在您的管辖范围内！", index, "workgroupid");
                        }
                        var witem = WorkGroupDic[item.WorkGroupID];
                        if (witem.Deleted || witem.Sonnum > 0) { return validationResults.AddGridProcedureFlowError($"单据第{index}行工作组 [{item.WorkGroupFullName}] 不是一个有效的工作组！", index, "workgroupid"); }
                    }
                    if (item.EquipmentID > 0)
                    {
                        if (!EquipmentDic.ContainsKey(item.EquipmentID))
                        {
                            return new List<ValidationResult>().AddGridProcedureFlowError($"单据第{index}行设备 [{item.EQFullName}] 不是一个有效的设备！", index, "equipmentid");
                        }
                        var eitem = EquipmentDic[item.EquipmentID];
                        if (eitem.Deleted || eitem.Sonnum > 0) { return validationResults.AddGridProcedureFlowError($"单据第{index}行设备 [{item.EQFullName}] 不是一个有效的设备！", index, "equipmentid"); }
                    }
                    if (item.WID > 0)
                    {
                        if (!wtypeDic.ContainsKey(item.WID))
                        {
                            return validationResults.AddGridProcedureFlowError($"单据第{index}行车间 [{item.WFullname}] 不是一个有效的车间,或者该车间不在您的管辖范围内！", index, "wid");
                        }
                        WorkshopDetailValidator_Entity wtypeItem = wtypeDic[item.WID];
                        if (wtypeItem != null)
                        {
                            if (wtypeItem.Deleted || wtypeItem.Sonnum > 0) { return validationResults.AddGridProcedureFlowError($"单据第{index}行产成品 [{item.WFullname}] 不是一个有效的车间！", index, "wid"); }
                        }
                    }
                    // Both salary rates may be zero but not negative.
                    if (item.Salary < 0)
                    {
                        return validationResults.AddGridProcedureFlowError($"单据第{index}行基本单位工资不能小于0！", index, "salary");
                    }
                    if (item.SalaryHor < 0)
                    {
                        return validationResults.AddGridProcedureFlowError($"单据第{index}行单位工时工资不能小于0！", index, "salaryhor");
                    }
                    if (item.StartDate != null && item.EndDate != null)
                    {
                        if (item.EndDate < item.StartDate)
                        {
                            return new List<ValidationResult>().AddGridProcedureFlowError($"单据第{index}的计划完工日期必须大于计划开工日期！", index, "enddate");
                        }
                    }
                    #endregion
                    // A procedure may not name itself as the next step.
                    if (item.ProcedureID == item.NextProcedureID)
                    {
                        return new List<ValidationResult>().AddGridProcedureFlowError($"下一道工序不能为自己本身!", index, "nextfullname");
                    }
                    // The rules below apply within one product's flow, meaning the procedure rows
                    // that share this RelativeProductRowID.
                    IEnumerable<SelfMadeTaskBillProcedure_SaveDto> itemList = procedureGroup[item.RelativeProductRowID];
                    if (itemList.Count(s => s.ProcedureID == item.ProcedureID) > 1)
                    {
                        return new List<ValidationResult>().AddGridProcedureFlowError($"工序重复，请确认!", index, "fullname");
                    }
                    if (!itemList.Any(s => s.NextProcedureID == 0))
                    {
                        return new List<ValidationResult>().AddGridProcedureFlowError($"下一道工序只允许一行为空，请确认!", index, "nextfullname");
                    }
                    if (item.NextProcedureID == 0)
                    {
                        if (itemList.Count(s => s.NextProcedureID == 0) > 1)
                        {
                            return new List<ValidationResult>().AddGridProcedureFlowError($"下一道工序只允许一行为空，请确认!", index, "nextfullname");
                        }
                    }

                    // A next step must be a procedure in the same flow. This guarantees that
                    // IsProcedureCircular always finds a row for each next id.
                    if (item.NextProcedureID != 0 && !itemList.Any(s => s.ProcedureID == item.NextProcedureID))
                    {
                        return new List<ValidationResult>().AddGridProcedureFlowError($"下一道工序不在当前工序流程列表中，请确认!", index, "nextfullname");
                    }
                    if (item.NextProcedureID != 0)
                    {
                        if (!NextProcedureDic.ContainsKey(item.NextProcedureID))
                        {
                            return new List<ValidationResult>().AddGridProcedureFlowError($"第{index}行下一道工序不能为空，请检查!", index, "nextfullname");
                        }
                        var ni = NextProcedureDic[item.NextProcedureID];
                        if (ni.Deleted || ni.Sonnum > 0) { return validationResults.AddGridProcedureFlowError($"单据第{index}行下一道工序 [{ni.ProcedureName}] 不是一个有效的工序！", index, "nextfullname"); }
                    }
                }
                // The cycle walk runs only when the whole Procedure grid has more than one row.
                if (target.Procedure.Count > 1)
                {
                    foreach (var productRow in procedureGroup)
                    {
                        var procedureDic = productRow.ToDictionary(a => a.ProcedureID, a => new List<int>());
                        foreach (var pro in procedureDic)
                        {
                            // IsProcedureCircular returns false when the walk revisits a step, so
                            // false means a cycle was found. The reported row is the one holding
                            // the starting procedure.
                            if (!IsProcedureCircular(productRow.ToList(), pro.Key, pro.Value))
                            {
                                return validationResults.AddGridProcedureFlowError("工序流程循环调用！无法保存！请重新更改流程调用", productRow.FirstOrDefault(a => a.ProcedureID == pro.Key).__RowIndex + 1, "usercode");
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Follows NextProcedureID links recursively from procedureID. It returns true when the
        /// chain reaches 0 and false when a next id is already in procedureIds. The starting id is
        /// not added at first, so A→B→A is caught one step late: B is added, then A is added, and
        /// then B is found already in the list.
        /// </summary>
        private bool IsProcedureCircular(List<SelfMadeTaskBillProcedure_SaveDto> procedureAll, int procedureID, List<int> procedureIds)
        {

            int nextProcedureId = procedureAll.FirstOrDefault(a => a.ProcedureID == procedureID).NextProcedureID;
            //返回真
            if (nextProcedureId == 0)
            {
                return true;
            }
            //调用工序已存在则返回假
            if (procedureIds.Any(a => a == nextProcedureId))
            {
                return false;
            }
            var Entity = procedureAll.FirstOrDefault(a => a.ProcedureID == nextProcedureId);
            procedureIds.Add(Entity.ProcedureID);
            return IsProcedureCircular(procedureAll, Entity.ProcedureID, procedureIds);
        }
        /// <summary>
        /// Checks quantity consistency for one material row and returns null when it passes.
        /// </summary>
        private List<ValidationResult> CheckQtyEq(SelfMadeTaskBillDetail_SaveDto dto, int rowIndex)
        {
            // With a unit rate of exactly 1, the two quantities must match. For example, Qty 3
            // with MQty 4 fails.
            if (dto.MUnitRate == 1 && dto.Qty != dto.MQty)
            {
                return new List<ValidationResult>().AddGridMaterialError($"单据第{rowIndex}的物料换算率为1的情况下，数量必须相等！", rowIndex, "mqty");
            }
            // A floating quantity above zero needs a floating unit; FloatUID 0 with FloatQty 2
            // fails.
            if (dto.FloatUID <= 0 && dto.FloatQty > 0)
            {
                return new List<ValidationResult>().AddGridMaterialError($"单据第{rowIndex}不存在浮动单位的情况下，浮动单位数量异常！", rowIndex, "mqty");
            }

            return null;
        }
    }
}
