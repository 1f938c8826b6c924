/*
 * Validates a BOM save or audit input and returns at most one error, tied to a grid, a 1-based row
 * and a column key. It returns null when all checks pass, when the target is not a
 * BomIndexInPutDto, or when the input is neither a save nor an audit. Validate checks the material
 * rows first, including a database lookup for BOM cycles, and then whether each row's procedure
 * belongs to the routing. Next come the side products and their total share rate, and then
 * ProcedureValidate for the routing itself. ProcedureValidate loads procedures, work groups and
 * equipment in batches through one database context and checks each routing row. It then checks
 * the shape of the next-procedure chain and walks it from each start with IsProcedureCircular.
 */
namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.Validation
{
    using TelriDor.DbConnection;
    using TelriDor.Web.CommonModules.Validation.wtype;
    using TelriDor.Web.CommonModules.Validation.WorkGroup;
    using TelriDor.Web.CommonModules.Validation.Procedure;
    using TelriDor.Web.CommonModules.Validation.Ptype;
    using TelriDor.Web.CommonModules.Validation.Etype;
    using TelriDor.Web.CommonModules.Validation.Equipment;
    using TelriDor.Web.Core.Billings.Validation;
    using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
    using TelriDor.Web.FrameWorks.Runtime.Validation;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using TelriDor.Web.Config;
    using System.Linq;
    using JalviTec.ORM;

    /// <summary>
    /// BOM单选择基础资料表单验证
    /// </summary>
    public class BomDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Opens a separate database context for each check. CheckRepeat opens one per material
        /// row, while ProcedureValidate shares one context across all of its lookups.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        /// <summary>
        /// 基础资料基础类
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// 工作组资料
        /// </summary>
        public IBillWorkGroupValidator workGroupValidator {get;set;}

        /// <summary>
        /// 设备资料
        /// </summary>
        public IBillEquipmentValidator equipmentValidator {get;set;}

        /// <summary>
        /// 工序资料
        /// </summary>
        public IBillProcedureValidator procedureValidator {get;set;}

        /// <summary>
        /// Used only in ProcedureValidate, for rows with WID &gt; 0. It is the one validator here
        /// that receives the open context and SessionManager.SID.
        /// </summary>
        public IBillWtypeValidator wtypeValidator {get;set;}

        /// <summary>
        /// Called only for routing rows with EID &gt; 0, and unlike the workshop check it is not
        /// given the context.
        /// </summary>
        public IBillETypeValidator EtypeValidator {get;set;}

        /// <summary>
        /// Only the factory comes through the constructor. The validator properties are assigned
        /// separately and must be set before Validate reaches them, or the calls throw
        /// NullReferenceException.
        /// </summary>
        public BomDetailValidator(IDbContextFactory dbContextFactory)
        {
            _dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// 保存BOM资料的信息
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            var inPut = target as BomIndexInPutDto;
            if (inPut == null)
            {
                // Null is also the value returned for a valid input, so a target of the wrong type
                // looks the same as one that passes.
                return null;
            }

            //SaveOrAudit 是否保存、IfAudit是否审核
            if (inPut.SaveOrAudit == 0 || inPut.IfAudit)
            {
                //验证物料数量
                if (inPut.Detail == null || inPut.Detail.Count == 0)
                {
                    // These checks run only when SaveOrAudit is 0 or IfAudit is true; otherwise
                    // control falls through to return null. An empty detail list is reported
                    // against row 1's usercode column.
                    return new List<ValidationResult>().AddError("请选择物料!", default(GridIDList), 1, "usercode");
                }

                // Every failure path adds a single entry and returns at once, so the caller sees
                // only the first problem found.
                var errorList = new List<ValidationResult>();
                //存储物料的验证
                foreach (var item in inPut.Detail)
                {
                    // Only the first message from the product validator is kept, and it is
                    // prefixed with the 1-based row number, so __RowIndex 0 becomes row 1.
                    var result = PTypeValidator.Validate(item.PId, -1, item.FullName, "", "物料");
                    if (result != null && result.Any())
                    {
                        return errorList.AddError(
                            $"第{item.__RowIndex + 1}行" + result.FirstOrDefault().ErrorMessage, default(GridIDList), item.__RowIndex + 1, "usercode");
                    }

                    // A material equal to the finished product is a direct self-reference; cycles
                    // through other BOMs are caught by CheckRepeat below.
                    if (inPut.PId == item.PId)
                    {
                        return errorList.AddError(string.Format("第{0}行物料与产成品重复", item.__RowIndex + 1),
                            default(GridIDList), item.__RowIndex + 1, "usercode");
                    }

                    if (item.Qty <= 0)
                    {
                        return errorList.AddError(string.Format("第{0}行数量不能为0!", item.__RowIndex + 1),
                            default(GridIDList), item.__RowIndex + 1, "qty");
                    }

                    if (item.IfLossRange == 0 && item.Qty <= 0)
                    {
                        return errorList.AddError(string.Format("第{0}行预计耗用量不能为0!", item.__RowIndex + 1),
                            default(GridIDList), item.__RowIndex + 1, "requireqty");
                    }

                    // When IfLossRange is 0, RequireQty must be at least Qty. For example, Qty 5
                    // with RequireQty 4 fails, and RequireQty 5 passes.
                    if (item.IfLossRange == 0 && item.RequireQty < item.Qty)
                    {
                        return errorList.AddError(string.Format("第{0}行预计耗用量必须大于等于物料数量", item.__RowIndex + 1),
                            default(GridIDList), item.__RowIndex + 1, "requireqty");
                    }

                    // Runs a database round trip for each row that gets this far.
                    if (CheckRepeat(inPut, item.PId, inPut.PId))
                    {
                        return errorList.AddError(string.Format("第{0}行物料与产成品形成了循环调用", item.__RowIndex + 1),
                            default(GridIDList), item.__RowIndex + 1, "usercode");
                    }
                }

                // Routing checks on material rows apply only when ProcedureType is above 1 and the
                // global process setting is on.
                if (inPut.ProcedureType > 1 && UserConfigSetting.allowprocessfunction)
                {
                    var indexs = "";
                    if (inPut.Detail.Any(a => a.ProcedureID <= 0))
                    {
                        var indexData = inPut.Detail.Where(a => a.ProcedureID <= 0);
                        // Acts as a save confirmation. Take rows at indices 0 and 3 that lack a
                        // procedure: the highest 1-based row is 4, so a CheckIndex below 4 returns
                        // a "confirm" result listing both rows, while 4 or more lets the check
                        // pass.
                        if (inPut.CheckIndex < indexData.Max(a => a.__RowIndex) + 1)
                        {
                            foreach (var data in indexData)
                            {
                                indexs += string.Format("第{0}行物料明细未录入加工工序，是否确认保存？\r\n", data.__RowIndex + 1);
                            }

                            return errorList.AddError(indexs, indexData.Max(a => a.__RowIndex), "confirm");
                        }
                    }

                    if (inPut.Procedures.Any())
                    {
                        //取出所有流程加工工序
                        var procedureAll = inPut.Procedures.Select(a => a.ProcedureID);
                        //取出物料明细的加工工序
                        var procedureids = inPut.Detail.Where(a=>a.ProcedureID>0).Select(a=>a.ProcedureID);
                        //除去流程中已有的
                        var result = procedureids.Except (procedureAll);
                        // Any procedure ID on a material row that is missing from the routing
                        // fails. The first such ID is mapped back to the first material row that
                        // carries it.
                        if(result.Any())
                        {
                                var resultdata = inPut.Detail.FirstOrDefault(a => a.ProcedureID == result.First());
                            return errorList.AddError(
                                    string.Format("第{0}行物料所属加工工序必须在工序流程加工工序范围内\r\n", resultdata.__RowIndex+1),
                                    default(GridIDList), resultdata.__RowIndex+1, "procedureusercode");
                        }
                    }
                }

                //验证副产品
                decimal sharerate = 0;
                // Side products are validated like materials, but their errors target the
                // gridsideproduct grid. Their share rates add up into sharerate.
                foreach (var item in inPut.SideProducts)
                {
                    var result = PTypeValidator.Validate(item.PID, -1, item.FullName, "", "副产品");
                    if (result != null && result.Any())
                    {
                        return errorList.AddErrorWithGrid(
                            $"第{item.__RowIndex + 1}行" + result.FirstOrDefault().ErrorMessage, "gridsideproduct",
                            item.__RowIndex + 1, "usercode");
                    }

                    if (item.Qty <= 0)
                    {
                        return errorList.AddErrorWithGrid(string.Format("第{0}行数量不能为0!", item.__RowIndex + 1),
                           "gridsideproduct", item.__RowIndex + 1, "qty");
                    }

                    if (item.ShareRate < 0)
                    {
                        return errorList.AddErrorWithGrid(string.Format("第{0}行成本分摊比例不能小于0!", item.__RowIndex + 1),
                            "gridsideproduct", item.__RowIndex + 1, "sharerate");
                    }

                    sharerate += item.ShareRate;
                }

                // Only a total above 100 fails, so exactly 100 passes. For example, 60 + 40
                // passes, while 60 + 50 gives 110 and is reported on row 1.
                if (sharerate > 100)
                {
                    return errorList.AddErrorWithGrid(string.Format("副产品成本分摊比例不能大于100%!"),
                        "gridsideproduct", 1, "sharerate");
                }

                // errorList is replaced by ProcedureValidate's result. An empty list means the
                // routing passed, and Validate then returns null rather than that empty list.
                if (UserConfigSetting.allowprocessfunction && inPut.Procedures.Any())
                {
                    errorList = ProcedureValidate(inPut);
                    if (errorList.Any())
                        return errorList;
                }
            }

            return null;
        }

        /// <summary>
        /// 工序验证
        /// </summary>
        /// <param name="inPutDto"></param>
        /// <returns></returns>
        private List<ValidationResult> ProcedureValidate(BomIndexInPutDto inPutDto)
        {
            // Each failure returns a single-entry list, and an empty list means the routing passed
            // every check.
            var errorList = new List<ValidationResult>();
            //取出工序
            var allprocedures = inPutDto.Procedures.Select(selector => selector.ProcedureID).Where(pre => pre > 0).ToList();
            //取出下一道工序
            var nextprocedures = inPutDto.Procedures.Select(selector => selector.NextProcedureID).Where(pre => pre > 0).ToList();
            //取出工作组
            var allworkgroups = inPutDto.Procedures.Select(selector => selector.WorkGroupID).Where(pre => pre > 0).ToList();
            //取出设备
            var allequipments = inPutDto.Procedures.Select(selector => selector.EquipmentID).Where(pre => pre > 0).ToList();

            // IDs of 0 or less were filtered out above, so only real IDs are sent to each
            // ValidateDetail call.
            using (var context = _dbContextFactory.Create())
            {
                //验证工序是否有效性
                var proceduredata = procedureValidator.ValidateDetail(context, allprocedures);
                // A null result becomes an empty list, so ToDictionary below still works and every
                // ID of that kind then counts as missing.
                if (proceduredata == null)
                    proceduredata = new List<ProcedureValidationEntity>();
                var procedureDataNext = procedureValidator.ValidateDetail(context, nextprocedures);
                if (procedureDataNext == null)
                    procedureDataNext = new List<ProcedureValidationEntity>();

                //验证工作组是否有效性
                var workgroupdata = workGroupValidator.ValidateDetail(context,allworkgroups);
                if (workgroupdata == null)
                    workgroupdata = new List<WorkGroupValidationEntity>();

                //验证设备是否有效性
                var equipmentdata = equipmentValidator.ValidateDetail(context, allequipments);
                if (equipmentdata == null)
                    equipmentdata = new List<EquipmentValidationEntity>();

                // Assumes each validator returns an ID at most once; a duplicate key makes
                // ToDictionary throw.
                var procedures = proceduredata.ToDictionary(key => key.ProcedureID);
                var procedureNext = procedureDataNext.ToDictionary(key => key.ProcedureID);
                var workgroups = workgroupdata.ToDictionary(key => key.WorkGroupID);
                var equipments = equipmentdata.ToDictionary(key => key.EquipmentID);

                //验证
                foreach (var item in inPutDto.Procedures)
                {
                    var row = item.__RowIndex + 1;
                    // An operation missing from the validated set, for example when the row's
                    // ProcedureID is 0 or not returned by ValidateDetail, is reported as invalid.
                    // Work groups and equipment are checked with ContainsKey first in the same way.
                    if (!procedures.ContainsKey(item.ProcedureID))
                        return errorList.AddErrorWithGrid($"第{row}行工序不是一个有效的工序！", "gridproceduretype", row, "usercode");
                    var pro = procedures[item.ProcedureID];
                    // Entries that are Deleted, or whose Sonnum is above 0, are rejected.
                    if (pro.Deleted || pro.Sonnum > 0)
                        return errorList.AddErrorWithGrid($"第{row}行工序 [{pro.ProcedureName}] 不是一个有效的工序！", "gridproceduretype", row, "usercode");
                    // Work group and equipment are optional, so IDs of 0 or less skip these
                    // checks.
                    if (item.WorkGroupID > 0)
                    {
                        if (!workgroups.ContainsKey(item.WorkGroupID))
                            return new List<ValidationResult>().AddErrorWithGrid($"第{row}行工作组不能为空，请检查!", "gridproceduretype", row, "workgroupid");

                        var wro = workgroups[item.WorkGroupID];
                        if (wro.Deleted || wro.Sonnum > 0)
                            return errorList.AddErrorWithGrid($"第{row}行工作组 [{wro.WorkGroupName}] 不是一个有效的工作组！", "gridproceduretype", row, "workgroupid");
                    }

                    if (item.EquipmentID > 0)
                    {
                        if(!equipments.ContainsKey(item.EquipmentID))
                            return new List<ValidationResult>().AddErrorWithGrid($"第{row}行设备不是一个有效的设备！", "gridproceduretype", row, "equipmentid");
                        var equip = equipments[item.EquipmentID];
                        if (equip.Deleted || equip.Sonnum > 0)
                            return errorList.AddErrorWithGrid($"第{row}行设备 [{equip.EquipmentName}] 不是一个有效的设备！", "gridproceduretype", row, "equipmentid");
                    }

                    // HasError decides failure. Only the first message is copied, and it is
                    // retargeted to the routing grid's wid column.
                    if (item.WID > 0)
                    {
                        var validErrorList = wtypeValidator.Validate(context, item.WID,SessionManager.SID, -1,
                            item.WFullName, "wid", "车间");
                        if (validErrorList.HasError())
                        {
                            return errorList.AddErrorWithGrid(validErrorList[0].ErrorMessage,
                                "gridproceduretype", row, "wid");
                        }
                    }

                    if (item.EID > 0)
                    {
                        var validErrorList = EtypeValidator.Validate(item.EID, -1,
                            item.EFullName, "eid", "负责人");
                        if (validErrorList.HasError())
                        {
                            return errorList.AddErrorWithGrid(validErrorList[0].ErrorMessage,
                                "gridproceduretype", row, "eid");
                        }
                    }
                }
            }


                #region 验证工序下一工序流程

                // Exactly one row must have NextProcedureID 0, which marks the end of the chain.
                // With no end row the error points at row 1; with two or more it points at the
                // first end row.
                if (inPutDto.Procedures.Count(a => a.NextProcedureID == 0) != 1)
                {
                var indexrow = inPutDto.Procedures.FirstOrDefault(a => a.NextProcedureID == 0);
                var rows = indexrow == null ? 1 : indexrow.__RowIndex + 1;
                return errorList.AddErrorWithGrid("下一道工序只允许一行为空，请确认!",
                    "gridproceduretype", rows, "nextusercode");
                }

                // A row whose next procedure is itself would loop immediately.
                if (inPutDto.Procedures.Count(a => a.NextProcedureID == a.ProcedureID) > 0)
                {
                    return errorList.AddErrorWithGrid("下一道加工工序不能为自己本身!",
                        "gridproceduretype", inPutDto.Procedures.FirstOrDefault(a => a.NextProcedureID == a.ProcedureID).__RowIndex+1, "nextusercode");
                }

                var except = inPutDto.Procedures.Where(a => a.NextProcedureID != 0).Select(a => a.NextProcedureID);
                // Every non-zero next ID must also appear as a ProcedureID in the routing. This
                // also guarantees that IsProcedureCircular finds a row for every step it follows.
                if (except.Except(inPutDto.Procedures.Select(a=>a.ProcedureID)).Count () > 0)
                {
                    var proceduresDto = inPutDto.Procedures.Where(a => a.NextProcedureID != 0)
                        .Select(a => a.NextProcedureID).Except(inPutDto.Procedures.Select(a=>a.ProcedureID));
                    return errorList.AddErrorWithGrid("下一道加工工序不在当前工序流程列表中!",
                        "gridproceduretype",
                        inPutDto.Procedures.FirstOrDefault(a => a.NextProcedureID == proceduresDto.First()).
                          __RowIndex + 1, "nextusercode");
                }
                #endregion



                #region 验证是否有循环调用

                // A single-row routing has already passed the end-of-chain check, so it needs no
                // cycle walk.
                if (inPutDto.Procedures.Count > 1)
                {
                    // Each starting operation gets its own empty visited list. Duplicate
                    // ProcedureIDs in the routing are reported before the walk. For example, the
                    // chain 1→2→3→0 passes, while 1→2→1 fails when the walk starts at 1.
                    var dup = inPutDto.Procedures.GroupBy(a => a.ProcedureID).FirstOrDefault(g => g.Count() > 1);
                    if (dup != null)
                        return errorList.AddErrorWithGrid("工序流程中加工工序不能重复！", "gridproceduretype", dup.Last().__RowIndex + 1, "usercode");
                    // Duplicates were rejected just above, so ToDictionary cannot throw on this
                    // key.
                    var dicts = inPutDto.Procedures.ToDictionary(a => a.ProcedureID, a => new List<int>());
                    foreach (var item in dicts)
                    {
                        //验证工序流程是否存在循环
                        var result = IsProcedureCircular(inPutDto.Procedures, item.Key, item.Value);
                        // A false result means the walk from this start reached a repeat. The
                        // error is reported at the row of the starting procedure.
                        if (!result)
                            return errorList.AddErrorWithGrid("工序流程循环调用！无法保存！请重新更改流程调用", "gridproceduretype",
                            inPutDto.Procedures.FirstOrDefault(a => a.ProcedureID == item.Key).__RowIndex + 1, "usercode");
                    }
                }
                #endregion

            // Reached with an empty list only after every routing check has passed.
            return errorList;
        }

        /// <summary>
        /// 递归验证工序流程
        /// </summary>
        /// <param name="procedureAll">所有工序</param>
        /// <param name="procedureID">当前工序ID</param>
        /// <param name="procedureIds">工序列表</param>
        /// <returns></returns>
        private bool IsProcedureCircular(List<BomProcedureInPutDto> procedureAll, int procedureID, List<int> procedureIds)
        {
            //查询下一道工序
            var nextProcedureId = procedureAll.FirstOrDefault(a => a.ProcedureID == procedureID).NextProcedureID;
            // The start ID comes from the dictionary keys and each later ID was checked against
            // the routing, so the FirstOrDefault above finds a row. A next ID of 0 ends the chain
            // successfully.
            if (nextProcedureId == 0)
            {
                return true;
            }
            //如果下一道工序已包含在工序列表中则存在循环
            if (procedureIds.Any(a => a == nextProcedureId))
            {
                // The start itself is not in the visited list, so a loop back to it shows up one
                // lap later. For 1→2→1, the walk adds 2 and then 1, and the next step to 2 is
                // already listed.
                return false;
            }
            //不然查询出小工序给小工序列表添加。开始递归
            var results = procedureAll.FirstOrDefault(a => a.ProcedureID == nextProcedureId);
            // Each step adds one recursion frame, so the stack depth grows with the chain length.
            procedureIds.Add(results.ProcedureID);
            return IsProcedureCircular(procedureAll, results.ProcedureID, procedureIds);
        }

        /// <summary>
        /// 验证物料与产成品是否形成了循环
        /// </summary>
        /// <param name="bomIndex"></param>
        /// <param name="materialPid"></param>
        /// <param name="productPid"></param>
        /// <returns></returns>
        private bool CheckRepeat(BomIndexInPutDto bomIndex, int materialPid, int productPid)
        {
            // A parameterized query for the material's own BOMs. When BomId > 0 it leaves out the
            // BOM being edited.
            string sql = $"select * from  dbo.Bas_BomIndex where pid=@materialPid    ";
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@materialPid", materialPid);
            if (bomIndex.BomId > 0)
            {
                sql += " AND bomid<>@bomid ";
                parameter.Add("@bomid", bomIndex.BomId);
            }

            using (var context = _dbContextFactory.Create())
            {
                var result = context.QueryDataTable(sql, parameter);
                // A material with no BOM of its own cannot lead back to the product, so the tree
                // query is skipped.
                if (result.Rows.Count == 0)
                {
                    return false;
                }

                // The stored procedure is called with the material's pid and ifshowproperty 0. A
                // cycle is reported when any returned row's Pid equals the finished product's pid.
                var bomTreeResults =
                    context.Query<BomTreeResult>("Web_BomTreeByPid",new  {pid = materialPid, ifshowproperty = 0 }, commandType: System.Data.CommandType.StoredProcedure);
                return bomTreeResults.ToList().Count(a => a.Pid == productPid) > 0;
            }
        }
    }
}
