/*
 * Checks a self-made receive bill's save DTO before it is stored, stopping at the first failing
 * check and returning only that check's results. Validate runs the header checks first: branch,
 * inbound warehouse, handler, department and business type, plus the outbound warehouse and cargo
 * location when a material bill is to be generated. It then runs ProductsValidate for the
 * finished-product grid, DetailsValidate for the material grid, and finally the base validator's
 * own rules. Both grid methods open their own database connection and query the referenced task,
 * dispatch and flow bills to confirm that those rows still exist, are audited and have quantity
 * left. All three methods share the injected validators and the user configuration captured at
 * construction.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Models;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.Validation.Procedure;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Caches;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    /// <summary>
    /// 自制件入库单 服务端验证器
    /// </summary>
    public class SelfMadeReceiveDtoValidator : ValidatorBase
    {
        /// <summary>
        /// Collaborators are assigned through properties rather than the constructor, and the
        /// methods below call them directly, so each must be set before validation runs.
        /// procedureValidator is used only by DetailsValidate.
        /// </summary>
        public IBillStypeValidator stypeValidator { get; set; }
        public IBillWtypeValidator wtypeValidator { get; set; }
        public IBillPTypeValidator ptypeValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillProcedureValidator procedureValidator { get; set; }

        /// <summary>
        /// Factory for the connections that ProductsValidate and DetailsValidate each open and
        /// dispose in their own using blocks.
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;
        private readonly ITelriDorSession session;
        /// <summary>
        /// User configuration captured once in the constructor. Its Isfreeitem flag decides whether
        /// both grids run the free-item check, while the other switches are read from the static
        /// UserConfigSetting each time Validate runs.
        /// </summary>
        private UserconfigNameEntity userconfig;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SelfMadeReceiveDtoValidator(ICacheDefineManager cacheManager, ITelriDorSession session, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
            userconfig = cacheManager.UserConfig(session);
        }

        /// <summary>
        /// 按自定义的规则，验证待验证对象实例
        /// </summary>
        /// <param name="target">待验证的对象实例</param>
        public override List<ValidationResult> Validate(object target)
        {
            // The cast uses as, so a target of another type gives null and the next line then
            // throws NullReferenceException; callers must pass a SelfMadeReceiveBillIndex_SaveDto.
            var dto = target as SelfMadeReceiveBillIndex_SaveDto;
            // The branch result is computed first but returned only after the warehouse, handler,
            // department, business-type and material-bill checks, so their errors take precedence
            // over a branch error.
            var strzxValid = stypeValidator.Validate(dto.SID, dto.SFullName, EntityPropertyName<SelfMadeReceiveBillIndex_SaveDto>.Field(p => p.SID));

            // The inbound warehouse is checked within the bill's branch SID, and the field name
            // taken from the DTO expression lets the error attach to the KInId input.
            var orderstockValid = StockValidator.Validate(dto.KInId, dto.SID, -1, dto.KInFullName, EntityPropertyName<SelfMadeReceiveBillIndex_SaveDto>.Field(p => p.KInId), "入库仓库");

            if (orderstockValid.HasError())
            {
                return orderstockValid;
            }
            // The handler check stops the save before any department or grid check runs.
            var orderetypeValid = EtypeValidator.Validate(dto.EID, -1, dto.EFullName, EntityPropertyName<SelfMadeReceiveBillIndex_SaveDto>.Field(p => p.EID), "经手人");

            if (orderetypeValid.HasError())
            {
                return orderetypeValid;
            }
            var orderDtypeValid = DtypeValidator.Validate(dto.DID, dto.DFullName, EntityPropertyName<SelfMadeReceiveBillIndex_SaveDto>.Field(p => p.DID));

            if (orderDtypeValid.HasError())
            {
                return orderDtypeValid;
            }
            // Checks that OtherInOutType is allowed for this BillType; this check reaches the
            // database through the factory rather than through an injected validator.
            var orderOtherInOutValid = CommonAppValidator.CheckBusinessType(dbConnectionFactory, dto.BillType, dto.OtherInOutType,
                    EntityPropertyName<SelfMadeReceiveBillIndex_SaveDto>.Field(p => p.OtherInOutType));
            if (orderOtherInOutValid.HasError())
            {
                return orderOtherInOutValid;
            }
            //当生成领料单时，需要继续验证领料单部分
            if (dto.IsAutoGenerateMaterBill)
            {
                // When a material bill is generated from this receipt, the outbound warehouse must
                // also be valid for the branch. Here the field names are passed as literals
                // instead of being taken from the DTO expression.
                var orderEntryStocktoValid = StockValidator.Validate(dto.KOutID, dto.SID, -1, dto.KOutFullName, "koutid", "出库仓库");
                if (orderEntryStocktoValid.HasError())
                {
                    return orderEntryStocktoValid;
                }
                // The cargo location is checked only when cargo-space management is on, and it is
                // validated against the outbound warehouse KOutID, not the inbound one.
                if (UserConfigSetting.mngcargospace)
                {
                    var cargoidValid = CargoValidator.Validate(dto.CargoID, -1, dto.KOutID, dto.CargoFullName, "cargoid", "货位");

                    if (cargoidValid.HasError())
                    {
                        return cargoidValid;
                    }
                }

            }
            if (strzxValid.HasError())
            {
                return strzxValid;
            }
            // The product grid is checked before the material grid, so a bill with errors in both
            // grids reports only the product error.
            var productsValid = ProductsValidate(dto);
            if (productsValid.HasError())
            {
                return productsValid;
            }
            // Reached only when the product grid returned no error.
            var detailsValid = DetailsValidate(dto);
            if (detailsValid.HasError())
            {
                return detailsValid;
            }
            // The base rules run only after every custom check above has passed.
            return base.Validate(target);
        }
        /// <summary>
        /// Checks the finished-product grid in stages: the links between product and material rows,
        /// then per-row checks against database data, then dispatch-bill quantity limits, then cost
        /// share rates. Returns the first failing result list, or null when all checks pass.
        /// </summary>
        private List<ValidationResult> ProductsValidate(SelfMadeReceiveBillIndex_SaveDto target)
        {
            // A null or empty Products list is reported on grid row 1. Because of the direct cast,
            // Products must be a List at runtime, or an InvalidCastException is thrown.
            var data = (List<SelfMadeReceiveBill_Product_SaveDto>)target.Products;
            if (data == null || data.Count == 0)
            {
                return new List<ValidationResult>().AddGridProductError("请调入产成品相关明细数据", 1, EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.UserCode));
            }
            var valids = new List<ValidationResult>();
            //产成品主子表关联关系验证
            if (data.GroupBy(item => new { item.RelativeProductRowID, item.TaskBillID }).GroupBy(item => item.Key.RelativeProductRowID).Count(item => item.Count() > 1) > 0)
            {
                // Reached when one RelativeProductRowID is paired with more than one TaskBillID.
                // Example: rows (RelativeProductRowID 5, TaskBillID 10) and (5, 11) form two inner
                // groups, so the outer group for 5 counts 2 and the bill is rejected.
                return valids.AddError("产成品关联关系数据异常，请检查后重试！");
            }
            // Applies the same rule to PID, but only among rows with ProductType 1. Two type-1
            // rows that share RelativeProductRowID 5 with PIDs 7 and 8 fail, while two such rows
            // with the same PID pass.
            if (data.Where(a => a.ProductType == 1).GroupBy(item => new { item.RelativeProductRowID, item.PID }).GroupBy(item => item.Key.RelativeProductRowID).Count(item => item.Count() > 1) > 0)
            {
                return valids.AddError("产成品关联关系数据异常，请检查后重试！");
            }
            //产成品产成品与物料的数据关联关系校验
            var details = (List<SelfMadeReceiveBill_Material_SaveDto>)target.Details;
            // Details must be non-null at this point. If it is empty, the first product row fails
            // the following check with the missing-material message.
            var _materialIDs = details.Select(data => data.RelativeProductRowID).Distinct().ToList();
            foreach (var item in data)
            {
                // __RowIndex is zero-based, and adding 1 gives the row number shown to the user,
                // so index 0 is reported as row 1.
                int _rowIndex = item.__RowIndex + 1;
                if (!_materialIDs.Contains(item.RelativeProductRowID))
                {
                    return valids.AddGridProductError(string.Format("单据第{0}行产成品 [{1}] 没有关联的物料，请确认！", _rowIndex, item.FullName), _rowIndex,
                    EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.UserCode));

                }
            }
            // Reverse check: every material row must point to an existing product row. Example:
            // products with RelativeProductRowID 1 and 2 and a material with 3 leave {3} after
            // Except, so the bill is rejected.
            var mainIds = data.Select(a => a.RelativeProductRowID).ToArray();
            if (details.Select(a => a.RelativeProductRowID).ToArray().Except(mainIds).ToList().Count > 0)
            {
                return valids.AddError("产成品与物料关联关系数据异常，请检查后重试！");
            }

            // Only positive PIDs and WIDs are sent to the batch validators, so one query per
            // validator covers the whole grid.
            var detailPIDs = data.Select(selector => selector.PID).Where(pre => pre > 0).ToList();
            var detailWIDs = data.Select(selector => selector.WID).Where(pre => pre > 0).ToList();

            using (var conn = dbConnectionFactory.Create())
            {
                //验证产成品
                var ptypeValid = ptypeValidator.Validate(conn, detailPIDs);
                // A null or empty result means no product ID resolved, and the error goes on row 1
                // whichever row is at fault.
                if (ptypeValid == null || ptypeValid.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError("请调入一个有效的产成品明细", 1,
                    EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.UserCode));
                }
                //验证车间
                var wtypeValid = wtypeValidator.Validate(conn, detailWIDs);
                // Workshops follow the same rule: nothing resolved means the whole grid is
                // rejected on row 1.
                if (wtypeValid == null || wtypeValid.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError("调入的生产车间无效", 1,
                    EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.WID));
                }
                // Each validator must return one entry per key, because ToDictionary throws
                // ArgumentException on a duplicate Pid or WID.
                var ptypesDic = ptypeValid.ToDictionary(key => key.Pid);
                var wtypesDic = wtypeValid.ToDictionary(key => key.WID);
                foreach (var item in data)
                {
                    int _rowIndex = item.__RowIndex + 1;
                    //验证产成品主键的有效性
                    if (!ptypesDic.ContainsKey(item.PID))
                    {
                        return new List<ValidationResult>().AddGridProductError(string.Format("单据第{0}请调入产成品！", (item.__RowIndex + 1)), item.__RowIndex + 1,
                        EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.UserCode));
                    }
                    // A new CommonDomainValidator is built on the shared connection for every row,
                    // and service-type products are refused.
                    if (new CommonDomainValidator(conn).IsServicePType(item.PID))
                    {
                        return valids.AddError(string.Format("单据第{0}行产成品是服务商品，不能保存！", (item.__RowIndex + 1)), item.__RowIndex + 1,
                    EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.UserCode)).WithGridProductBinder(item.__RowIndex + 1);
                    }
                    //如果是引用自制件(从)生产任务单(主)的需要解析自制生产任务单是否送检
                    if (item.TaskBillID > 0 && item.ProductType == 1)
                    {
                        // The task-bill head must exist, be audited and not be stopped. It is
                        // matched by TaskBillNumberID only, with the bill type fixed in the SQL.
                        string taskBillSql = $"SELECT * FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberId=@BillNumberId AND BillType=701 AND IfAudit=1 AND IsStop=0";
                        var taskBillData = conn.SelectFirstRow(taskBillSql, new { BillNumberId = item.TaskBillNumberID });
                        if (taskBillData == null)
                        {
                            return new List<ValidationResult>().AddGridProductError("调入的生产任务单【" + item.TaskBillCode + "】不存在或不是审核状态，请重新引入单据再保存！", _rowIndex);
                        }

                        // The detail row is then looked up by bill number, by the row's own
                        // TaskBillType and by TaskBillID, and a stopped detail is rejected by the
                        // next check.
                        taskBillSql = $"SELECT * FROM dbo.Bill_SelfMadeTaskBill_Product WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID";
                        var taskBillDetailData = conn.SelectFirstRow(taskBillSql, new { BillNumberId = item.TaskBillNumberID, BillType = item.TaskBillType, ID = item.TaskBillID });
                        if (taskBillDetailData == null)
                        {
                            return new List<ValidationResult>().AddGridProductError("调入的生产任务单【" + item.TaskBillCode + "】【" + item.FullName + "】不存在，请重新引入单据再保存！", _rowIndex);
                        }

                        // The isstop column is read by name from the row returned by
                        // SelectFirstRow, and only the value 1 counts as stopped.
                        if (Convert.ToInt64(taskBillDetailData["isstop"]) == 1)
                        {
                            return new List<ValidationResult>().AddGridProductError("调入的生产任务单【" + item.TaskBillCode + "】【" + item.FullName + "】明细已中止，不能保存！", _rowIndex);
                        }
                        //自制件入库单引用自制件任务单时，判断任务单是否送检
                        if (UserConfigSetting.AllowSelfMadeQC && item.FromBillType != BillType.SELFMADE_RECEIVEBILL_VCHTYPE.ToInt())
                        {
                            if (Convert.ToInt64(taskBillDetailData["pqtype"]) == 1 || Convert.ToInt64(taskBillDetailData["pqtype"]) == 2)
                            {
                                return new List<ValidationResult>().AddGridProductError(string.Format("调入的生产任务单【{0}】【{1}】对应的生产任务单明细需要送检！请重新调单处理！", item.TaskBillCode, item.FullName), _rowIndex);
                            }
                        }
                    }
                    //如果是引用自制件(从)派工单/工序任务单/工序流转卡(主)的需要验证来源单据的有效性
                    if (item.FromBillID > 0 && item.ProductType == 1)
                    {
                        // FromBillType selects the head table, detail table and display name, so
                        // the same two queries serve every source bill type that BillTypeOfTable
                        // maps.
                        string bill_indexTable = BillTypeOfTable.GetIndexTable((BillType)item.FromBillType);
                        string bill_detailTable = BillTypeOfTable.GetDetailTable((BillType)item.FromBillType);
                        string bill_billname = BillTypeOfTable.GetBillName((BillType)item.FromBillType);
                        // The IsStop filter is added for every source except a self-made receive
                        // bill, so such a source only has to be audited.
                        string sql = $"SELECT * FROM dbo.{bill_indexTable} WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND IfAudit=1 {(item.FromBillType != BillType.SELFMADE_RECEIVEBILL_VCHTYPE.ToInt() ? " AND IsStop=0 " : "")}";
                        // The head lookup uses FromBillNumberID and FromBillType, and the detail
                        // lookup adds FromBillID.
                        var head = conn.SelectFirstRow(sql, new { BillNumberId = item.FromBillNumberID, BillType = item.FromBillType });
                        if (head == null)
                        {
                            return new List<ValidationResult>().AddGridProductError("调入的" + bill_billname + "【" + item.FromBillCode + "】不存在或不是审核状态，请重新引入单据再保存！", _rowIndex);
                        }

                        sql = $"SELECT * FROM dbo.{bill_detailTable} WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID";
                        var detail = conn.SelectFirstRow(sql, new { BillNumberId = item.FromBillNumberID, BillType = item.FromBillType, ID = item.FromBillID });
                        if (detail == null)
                        {
                            return new List<ValidationResult>().AddGridProductError("调入的" + bill_billname + "【" + item.FromBillCode + "】【" + item.FullName + "】不存在，请重新引入单据再保存！", _rowIndex);
                        }

                        // Uses the same exemption as the head query: stopped detail rows are
                        // refused unless the source is a self-made receive bill.
                        if (item.FromBillType != BillType.SELFMADE_RECEIVEBILL_VCHTYPE.ToInt() && Convert.ToInt64(detail["isstop"]) == 1)
                        {
                            return new List<ValidationResult>().AddGridProductError("调入的" + bill_billname + "【" + item.FromBillCode + "】【" + item.FullName + "】明细已中止，不能保存！", _rowIndex);
                        }
                    }
                    // The indexer cannot throw here, because rows whose PID was missing from the
                    // dictionary already returned at the ContainsKey check above.
                    var ptype = ptypesDic[item.PID];
                    // Deleted products, and products with a positive Sonnum, are not accepted as
                    // finished products.
                    if (ptype.Deleted || ptype.Sonnum > 0)
                    {
                        return valids.AddGridProductError(string.Format("单据第{0}行调入的产成品 [{1}] 不是一个有效的产成品！", (item.__RowIndex + 1), item.FullName), item.__RowIndex + 1,
                         EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.UserCode));
                    }
                    //验证目标车间主键的有效性
                    if (!wtypesDic.ContainsKey(item.WID))
                    {
                        return valids.AddGridProductError(string.Format("单据第{0}行调入的车间 [{1}] 不是一个有效的车间,或者该车间不在您的管辖范围内！", (item.__RowIndex + 1), item.WFullname), item.__RowIndex + 1,
                        EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.WID));
                    }

                    // The workshop must belong to the bill's branch; a workshop the validator
                    // found but with another SID is still rejected.
                    if (wtypesDic[item.WID].SID != target.SID)
                    {
                        return valids.AddGridProductError(string.Format("单据第{0}行车间 [{1}] 不属于当前分支机构！", (item.__RowIndex + 1), item.WFullname), item.__RowIndex + 1,
                        EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.WID));
                    }

                    // Returns the names of products whose costing method fails the check, and only
                    // the first name appears in the message.
                    var notWeightedPtypes = ptypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(ptypeValid, item.PID);
                    if (notWeightedPtypes.Count > 0)
                    {
                        return new List<ValidationResult>().AddGridProductError($"单据第{_rowIndex}行产成品【{notWeightedPtypes.FirstOrDefault()}】的成本算法不是移动加权或全月平均！", _rowIndex, EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.UserCode));

                    }


                    // From here on, valids is replaced by each later check's result, so the
                    // AddError calls further down append to the list returned by the most recent
                    // check. A null KID is sent as 0.
                    valids = StockValidator.Validate(item.KID ?? 0, target.SID, item.__RowIndex + 1, item.KFullName, "kid", "入库仓库").WithGridProductBinder(item.__RowIndex + 1);
                    if (valids.HasError())
                    {
                        return valids;
                    }
                    // Each product row's cargo location is checked against its own warehouse,
                    // without the mngcargospace switch that governs the header check.
                    valids = CargoValidator.Validate(item.CargoID, item.__RowIndex + 1, item.KID ?? 0, item.CargoFullName, "cargoid", "货位").WithGridProductBinder(item.__RowIndex + 1);
                    if (valids.HasError())
                    {
                        return valids;
                    }
                    // The product grid calls CheckUnit with true as its last argument, and the
                    // material grid passes false.
                    valids = CommonAppValidator.CheckUnit(conn, item.PID, item.UID, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.UserCode), false, true).WithGridProductBinder(item.__RowIndex + 1);
                    if (valids.HasError())
                    {
                        return valids;
                    }

                    if (userconfig.Isfreeitem)
                    {
                        // The check is skipped only for a draft whose ImportType is -900. For
                        // example, Draft false runs it, and so does Draft true with any other
                        // ImportType.
                        if (!target.Draft || target.ImportType != -900)
                        {
                            valids = CommonAppValidator.CheckFreeItem(conn, item.PID, item.ItemID, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.ItemID)).WithGridProductBinder(item.__RowIndex + 1);
                            if (valids.HasError())
                            {
                                return valids;
                            }
                        }
                    }
                    //草稿单模式下自动转单的需要跳过商品数据的验证
                    if (!target.Draft || target.ImportType != -900)
                    {
                        // The last argument is true for product rows and false for material rows.
                        var data2 = CommonAppValidator.CheckGoodsNumber(conn, target.Draft, item.PID, item.CostingMethod, item.GoodsNumber, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.GoodsNumber), true).WithGridProductBinder(item.__RowIndex + 1);
                        if (data2.HasError())
                        {
                            return data2;
                        }
                    }
                    //草稿单模式下自动转单的需要跳过商品数据的验证
                    if (!target.Draft || target.ImportType != -900)
                    {
                        var itemIDValid = CommonAppValidator.CheckFreeItem(conn, item.PID, item.ItemID, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.ItemID)).WithGridProductBinder(item.__RowIndex + 1);
                        if (itemIDValid.HasError())
                        {
                            return itemIDValid;
                        }
                    }
                    // The produce-date and valid-date checks take the row's costing method, and
                    // the order of the two dates is compared further down.
                    var producedateValid = CommonAppValidator.CheckProducedateValidate(item.CostingMethod, item.ProduceDate, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.ProduceDate)).WithGridProductBinder(item.__RowIndex + 1);
                    if (producedateValid.HasError())
                    {
                        return producedateValid;
                    }
                    var validdateValid = CommonAppValidator.CheckValiddateValidate(item.CostingMethod, item.ValidDate, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.ValidDate)).WithGridProductBinder(item.__RowIndex + 1);
                    if (validdateValid.HasError())
                    {
                        return validdateValid;
                    }

                    //不退仓库验证
                    if (!target.IfTrashInStock || item.FinishType != "2")
                    {
                        // Serial numbers are checked unless the bill has IfTrashInStock set and
                        // the row's FinishType is "2"; both conditions must hold for the check to
                        // be skipped.
                        var serialValid = CommonAppValidator.CheckSeriaDetails(conn, target.Draft, target.BillType, item.PID, item.FullName, item.Serial, item.__RowIndex + 1, true, item.Qty, false, false, true).WithGridProductBinder(item.__RowIndex + 1);
                        if (serialValid.HasError())
                        {
                            return serialValid;
                        }
                    }
                    var msgerror = $"产成品表体第{item.__RowIndex + 1}行商品没有填写";
                    // Checked after the database-backed checks, so an empty UserCode surfaces only
                    // if those checks passed.
                    if (string.IsNullOrEmpty(item.UserCode))
                    {
                        return valids.AddError(msgerror + "商品！", (item.__RowIndex + 1), EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.UserCode));
                    }
                    // Both dates must parse, since DateTime.Parse throws FormatException on
                    // non-empty text it cannot read. A produce date later than the valid date is
                    // rejected, and equal dates pass.
                    if (!string.IsNullOrEmpty(item.ProduceDate) && !string.IsNullOrEmpty(item.ValidDate) && DateTime.Parse(item.ProduceDate) > DateTime.Parse(item.ValidDate))
                    {
                        return valids.AddError(string.Format("单据表体第{0}行商品有效期不能小于生产日期", (item.__RowIndex + 1)), item.__RowIndex + 1, EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.ValidDate)).WithGridProductBinder(item.__RowIndex + 1);
                    }
                    // Zero and negative quantities get separate messages, and the zero case reuses
                    // the not-filled-in prefix.
                    if (item.Qty == decimal.Zero)
                    {
                        return valids.AddError(msgerror + "数量！", (item.__RowIndex + 1), EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.Qty)).WithGridProductBinder(item.__RowIndex + 1);
                    }
                    if (item.Qty < decimal.Zero)
                    {
                        return valids.AddError(string.Format("产成品表体第{0}行商品数量不能为负数！", (item.__RowIndex + 1)), item.__RowIndex + 1, EntityPropertyName<SelfMadeReceiveBill_Product_SaveDto>.Field(p => p.Qty)).WithGridProductBinder(item.__RowIndex + 1);
                    }
                    // Price and Total only need to have a value, so zero passes. Their field names
                    // are given as literals.
                    if (!item.Price.HasValue)
                    {
                        return valids.AddError(msgerror + "单价！", (item.__RowIndex + 1), "nprice").WithGridProductBinder(item.__RowIndex + 1);
                    }

                    if (!item.Total.HasValue)
                    {
                        return valids.AddError(msgerror + "金额！", (item.__RowIndex + 1), "ntotal").WithGridProductBinder(item.__RowIndex + 1);
                    }
                    //检测浮动换算率的数据合法性
                    var valid_products_floatqty = CommonAppValidator.CheckFloatQty(item, item.__RowIndex + 1, "产成品明细表体");
                    // CheckFloatQty returns null when the row passes, and otherwise its result is
                    // bound to the product grid row.
                    if (valid_products_floatqty != null)
                    {
                        return valid_products_floatqty.WithGridProductBinder(item.__RowIndex + 1);
                    }
                }

                // The dispatch-bill checks cover only rows with ProcedureType above 1 whose source
                // is a self-made dispatch bill, and the queries below run once for all of these
                // rows.
                if (data.Any(a => a.ProcedureType > 1 && a.FromBillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE.ToInt()))
                {
                    var products = data.Where(a => a.ProcedureType > 1 && a.FromBillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE.ToInt());
                    var productsFromBillNumberID = data.Where(a => a.ProcedureType > 1 && a.FromBillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE.ToInt()).Select(a => a.FromBillNumberID);
                    var productsFromBillID = data.Where(a => a.ProcedureType > 1 && a.FromBillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE.ToInt()).Select(a => a.FromBillID);
                    // Bill numbers and IDs are passed as comma-joined lists split by f_split and
                    // matched independently. Any dispatch row whose bill number is in one list and
                    // whose ID is in the other is returned. CurrentNormQty and CurrentCrashQty are
                    // 0 in this query.
                    string parentCheckSql = @"SELECT ID,Qty,ReceiveQty,HandOverQty-ReceiveNormalQty LastFlowQty,SumScrapQty,0 CurrentNormQty,0 CurrentCrashQty FROM dbo.Bill_SelfMadeDispatchBill WHERE BillNumberId in (select a from dbo.f_split(@BillNumberIds,',')) AND BillType=@BillType AND ID in (select a from dbo.f_split(@IDs,','))";
                    SqlDbParameters conditions = new SqlDbParameters();
                    conditions.Add("@BillNumberIds", string.Join(",", productsFromBillNumberID));
                    conditions.Add("@BillType", BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                    conditions.Add("@IDs", string.Join(",", productsFromBillID));
                    // When the whole bill is being edited, its own saved quantities are subtracted
                    // from ReceiveQty through the pp join and reported as CurrentNormQty and
                    // CurrentCrashQty. Example: a ReceiveQty of 80, of which 30 came from this
                    // bill, is returned as 50.
                    if (target.IsAllModify)
                    {
                        parentCheckSql = @"SELECT a.ID,a.Qty,ReceiveQty-ISNULL(pp.QTY,0) ReceiveQty,a.HandOverQty-a.ReceiveNormalQty LastFlowQty,SumScrapQty,isnull((select Sum(qty) from Bill_SelfMadeReceiveBill_Product b where a.BillNumberId=b.FromBillNumberID and a.BillType=b.FromBillType and a.ID=b.FromBillID and b.ProcedureType=2 and b.FinishType in (0,1) and b.billnumberid=@CurrentBillNumberid and b.billtype=@CurrentBillType and b.Id in (select a from dbo.f_split(@CurrentBillIds,','))),0) CurrentNormQty,isnull((select Sum(qty) from Bill_SelfMadeReceiveBill_Product b where a.BillNumberId=b.FromBillNumberID and a.BillType=b.FromBillType and a.ID=b.FromBillID and b.ProcedureType=2 and b.FinishType in (2) and b.billnumberid=@CurrentBillNumberid and b.billtype=@CurrentBillType and b.Id in (select a from dbo.f_split(@CurrentBillIds,','))),0) CurrentCrashQty  FROM dbo.Bill_SelfMadeDispatchBill a 
                                left join (select FromBillNumberID, FromBillType, FromBillID,Sum(QTY) QTY from Bill_SelfMadeReceiveBill_Product where billnumberid=@CurrentBillNumberid and billtype=@CurrentBillType group by FromBillNumberID, FromBillType, FromBillID) pp on a.billnumberid = pp.FromBillNumberID and a.billtype =pp.FromBillType and a.Id =pp.FromBillID                               
                                WHERE a.BillNumberId in (select a from dbo.f_split(@BillNumberIds,',')) AND a.BillType=@BillType AND a.ID in (select a from dbo.f_split(@IDs,','))";
                        conditions.Add("@CurrentBillNumberid", target.BillNumberID);
                        conditions.Add("@CurrentBillType", target.BillType);
                        // Only this bill's saved rows whose IDs match the current dispatch-sourced
                        // rows feed CurrentNormQty and CurrentCrashQty, while the pp join
                        // subtracts every saved row of the bill.
                        conditions.Add("@CurrentBillIds", string.Join(",", data.Where(a => a.ProcedureType > 1 && a.FromBillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE.ToInt()).Select(a => a.ID)));
                    }

                    // The rows come back dynamic, and the LINQ below reads ID, Qty, ReceiveQty,
                    // LastFlowQty, SumScrapQty, CurrentNormQty and CurrentCrashQty by their column
                    // aliases.
                    var parentCheckCheck = conn.Query(parentCheckSql, conditions);
                    //验证数量
                    var valData = products.Where(a => a.ProcedureType == 3 && TelriDor.Web.Config.UserConfigSetting.AllowOverCompletion == false).GroupBy(a => new { FromBillNumberID = a.FromBillNumberID, FromBillType = a.FromBillType, FromBillID = a.FromBillID, PID = a.PID }).FirstOrDefault(a => parentCheckCheck.Any(b => a.Sum(c => c.Qty) > b.Qty - b.ReceiveQty && a.Key.FromBillID == b.ID));
                    if (valData != null)
                    {
                        return new List<ValidationResult>().AddGridProductError("累计完工验收数量超过派工单的数量，请确认后重试！", products.FirstOrDefault(a => a.FromBillID == valData.Key.FromBillID && a.FromBillType == valData.Key.FromBillType && a.FromBillNumberID == valData.Key.FromBillNumberID && a.PID == valData.Key.PID).__RowIndex + 1, "qty");
                    }
                    // Rows with ProcedureType 2 and FinishType "0" or "1" are summed against
                    // LastFlowQty plus CurrentNormQty. Example: HandOverQty 50 and
                    // ReceiveNormalQty 40 give a LastFlowQty of 10; with CurrentNormQty 5 the
                    // limit is 15, so a sum of 16 fails.
                    var valData1 = products.Where(a => a.ProcedureType == 2 && (a.FinishType == "0" || a.FinishType == "1")).GroupBy(a => new { FromBillNumberID = a.FromBillNumberID, FromBillType = a.FromBillType, FromBillID = a.FromBillID, PID = a.PID }).FirstOrDefault(a => parentCheckCheck.Any(b => a.Sum(c => c.Qty) > b.LastFlowQty + b.CurrentNormQty && a.Key.FromBillID == b.ID));
                    if (valData1 != null)
                    {
                        return new List<ValidationResult>().AddGridProductError("完工验收单验收正品、次品数合计不能超过最后一道工序移交数量！", products.FirstOrDefault(a => a.FromBillID == valData1.Key.FromBillID && a.FromBillType == valData1.Key.FromBillType && a.FromBillNumberID == valData1.Key.FromBillNumberID && a.PID == valData1.Key.PID).__RowIndex + 1, "qty");
                    }
                    // Rows with FinishType "2" are limited by SumScrapQty plus CurrentCrashQty,
                    // matching the scrap wording of the error.
                    valData1 = products.Where(a => a.ProcedureType == 2 && a.FinishType == "2").GroupBy(a => new { FromBillNumberID = a.FromBillNumberID, FromBillType = a.FromBillType, FromBillID = a.FromBillID, PID = a.PID }).FirstOrDefault(a => parentCheckCheck.Any(b => a.Sum(c => c.Qty) > b.SumScrapQty + b.CurrentCrashQty && a.Key.FromBillID == b.ID));
                    if (valData1 != null)
                    {
                        return new List<ValidationResult>().AddGridProductError("完工验收单验收废品数合计不能超过所有工序工废+料废数量合计！", products.FirstOrDefault(a => a.FromBillID == valData1.Key.FromBillID && a.FromBillType == valData1.Key.FromBillType && a.FromBillNumberID == valData1.Key.FromBillNumberID && a.PID == valData1.Key.PID).__RowIndex + 1, "qty");
                    }
                    // Finds dispatch detail rows of the referenced bills that have a flow row
                    // whose hand-over, material scrap and self-made scrap add up to zero.
                    string checkLastIsWanziSql = @"SELECT idx.billnumberid,idx.billtype,detail.ID,idx.billcode FROM dbo.Bill_SelfMadeDispatchBill_ProcedureFlow flow
                                            inner join Bill_SelfMadeDispatchIndex idx on flow.billnumberid=idx.billnumberid and flow.billtype=idx.billtype
                                            inner join Bill_SelfMadeDispatchBill detail on flow.billnumberid=detail.billnumberid and flow.billtype=detail.billtype and flow.RelativeProductRowID=detail.RelativeProductRowID
                                            WHERE flow.BillNumberId in (select a from dbo.f_split(@BillNumberIds,',')) AND flow.BillType=@BillType and (flow.handoverqty+flow.materialscrapqty+flow.selfmadescrapqty) = 0";
                    var checkLastIsWanziCheck = conn.Query(checkLastIsWanziSql, new { BillNumberIds = string.Join(",", productsFromBillNumberID), BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE });

                    // Any ProcedureType 2 row that points at such a detail ID blocks the save. The
                    // match is by ID alone, and the bill code in the message comes from the first
                    // returned row with the same bill number and type.
                    var data3 = products.Where(a => a.ProcedureType == 2).FirstOrDefault(a => checkLastIsWanziCheck.Any(b => b.ID == a.FromBillID));
                    if (data3 != null)
                    {
                        return valids.AddError(string.Format("派工单【{0}】产成品【{1}】存在未交接加工工序，不允许完工验收，请确认后重试！", (string)checkLastIsWanziCheck.FirstOrDefault(a => a.billnumberid == data3.FromBillNumberID && a.billtype == data3.FromBillType).billcode, data3.FullName));

                    }

                }
            }
            // Share rates are checked only when IsNormalCost is 0.
            if (target.IsNormalCost == 0)
            {
                //验证成本分摊比率
                var valProducts = target.IfTrashInStock ? data.Where(a => a.FinishType != "2").GroupBy(a => a.RelativeProductRowID).Select(a => new { key = a.Key, total = a.Sum(b => b.ShareRate) }) : data.GroupBy(a => a.RelativeProductRowID).Select(a => new { key = a.Key, total = a.Sum(b => b.ShareRate) });
                // Rates are summed per RelativeProductRowID, leaving out FinishType "2" rows when
                // IfTrashInStock is set; if no rows remain, nothing is checked. Example: rows of
                // group 3 with rates 60 and 30 total 90, so the first row of group 3 is flagged,
                // while 60 and 40 pass.
                if (valProducts.Any())
                {
                    if (valProducts.Any(a => a.total != new decimal(100)))
                    {
                        return new List<ValidationResult>().AddGridProductError("成本分摊比率合计需要为100%", data.FirstOrDefault(a => a.RelativeProductRowID == valProducts.FirstOrDefault(b => b.total != new decimal(100)).key).__RowIndex + 1, "usercode");
                    }
                }

            }
            // Null tells Validate that every product check passed.
            return null;
        }
        /// <summary>
        /// Checks the material grid on its own connection. Workshops and procedures are loaded in
        /// one batch first, then each row is checked in order, and the first failure is returned;
        /// null means every row passed.
        /// </summary>
        private List<ValidationResult> DetailsValidate(SelfMadeReceiveBillIndex_SaveDto target)
        {
            using (var conn = dbConnectionFactory.Create())
            {
                List<ValidationResult> valids = new List<ValidationResult>();
                var data = (List<SelfMadeReceiveBill_Material_SaveDto>)target.Details;
                if (data == null || data.Count == 0)
                {
                    // The empty-grid error is placed on row 1 of the material grid through
                    // GridIDList.GridMaterial.
                    return new List<ValidationResult>().AddError("请选择物料相关明细数据", GridIDList.GridMaterial, 1, EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.UserCode));
                }
                #region 验证车间的有效性【车间内码WID】
                var detailWIDs = data.Select(selector => selector.WID).Where(pre => pre > 0).ToList();
                // As for products, a null or empty result rejects the whole grid. The loaded
                // workshops are not looked up per row, and only a WID of 0 is rejected later.
                var wtypeValid = wtypeValidator.Validate(conn, detailWIDs);
                if (wtypeValid == null || wtypeValid.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridMaterialError("物料的生产车间无效", 1, "wfullname");
                }
                #endregion
                #region 验证工序的有效性【工序内码ProcedureID】
                var detailProcedureIDs = data.Select(selector => selector.ProcedureID).Where(pre => pre > 0).ToList();
                var procedureValidHal = procedureValidator.ValidateDetail(conn, detailProcedureIDs);
                // A null result is replaced by an empty list so the dictionary can be built, and
                // any row with a non-zero ProcedureID then fails the lookup.
                if (procedureValidHal == null)
                {
                    procedureValidHal = new List<ProcedureValidationEntity>();
                }
                #endregion
                //转换数据，以用于对工序的多工序有效性的校验
                var procedureDic = procedureValidHal.ToDictionary(key => key.ProcedureID);
                foreach (var item in data)
                {
                    var _rowIndex = item.__RowIndex + 1;
                    // Material rows check the task-bill head the same way as product rows. The
                    // detail is looked up in Bill_SelfMadeTaskBill instead of the product table,
                    // and its stop state is not read here.
                    if (item.TaskBillID > 0)
                    {
                        string taskBillSql = $"SELECT * FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberId=@BillNumberId AND BillType=701 AND IfAudit=1 AND IsStop=0";
                        var taskBillData = conn.SelectFirstRow(taskBillSql, new { BillNumberId = item.TaskBillNumberID });
                        if (taskBillData == null)
                        {
                            return new List<ValidationResult>().AddGridProductError("调入的生产任务单【" + item.TaskBillCode + "】不存在或不是审核状态，请重新引入单据再保存！", _rowIndex);
                        }

                        taskBillSql = $"SELECT * FROM dbo.Bill_SelfMadeTaskBill WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID";
                        var taskBillDetailData = conn.SelectFirstRow(taskBillSql, new { BillNumberId = item.TaskBillNumberID, BillType = item.TaskBillType, ID = item.TaskBillID });
                        if (taskBillDetailData == null)
                        {
                            return new List<ValidationResult>().AddGridProductError("调入的生产任务单【" + item.TaskBillCode + "】【" + item.FullName + "】不存在，请重新引入单据再保存！", _rowIndex);
                        }
                    }
                    if (new CommonDomainValidator(conn).IsServicePType(item.PID))
                    {
                        return valids.AddError(string.Format("单据第{0}行物料是服务商品，不能保存！", (item.__RowIndex + 1)), item.__RowIndex + 1,
                    EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.UserCode)).WithGridMaterialBinder(item.__RowIndex + 1);
                    }
                    // Checks the main unit UID first, with false as the last argument, whereas the
                    // product grid passes true.
                    valids = CommonAppValidator.CheckUnit(conn, item.PID, item.UID, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.UserCode), false, false).WithGridMaterialBinder(item.__RowIndex + 1);
                    if (valids.HasError())
                    {
                        return valids;
                    }
                    // The auxiliary unit (MUID) is checked the same way as the main unit.
                    valids = CommonAppValidator.CheckUnit(conn, item.PID, item.MUID, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.UserCode), false, false).WithGridMaterialBinder(item.__RowIndex + 1);
                    if (valids.HasError())
                    {
                        return valids;
                    }

                    if (userconfig.Isfreeitem)
                    {
                        if (!target.Draft || target.ImportType != -900)
                        {
                            var itemIDValid = CommonAppValidator.CheckFreeItem(conn, item.PID, item.ItemID, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.ItemID)).WithGridMaterialBinder(item.__RowIndex + 1);
                            if (itemIDValid.HasError())
                            {
                                return itemIDValid;
                            }
                        }
                    }
                    //草稿单模式下自动转单的需要跳过商品数据的验证
                    if (!target.Draft || target.ImportType != -900)
                    {
                        // Material rows pass false as the last argument, where product rows pass
                        // true.
                        var data2 = CommonAppValidator.CheckGoodsNumber(conn, target.Draft, item.PID, item.CostingMethod, item.GoodsNumber, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.GoodsNumber), false).WithGridMaterialBinder(item.__RowIndex + 1);
                        if (data2.HasError())
                        {
                            return data2;
                        }
                    }
                    var producedateValid = CommonAppValidator.CheckProducedateValidate(item.CostingMethod, item.ProduceDate, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.ProduceDate)).WithGridMaterialBinder(item.__RowIndex + 1);
                    if (producedateValid.HasError())
                    {
                        return producedateValid;
                    }
                    var validdateValid = CommonAppValidator.CheckValiddateValidate(item.CostingMethod, item.ValidDate, item.__RowIndex + 1, item.FullName, EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.ValidDate)).WithGridMaterialBinder(item.__RowIndex + 1);
                    if (validdateValid.HasError())
                    {
                        return validdateValid;
                    }
                    //验证是否启用序列号管理
                    var serialValid = CommonAppValidator.CheckSeriaDetails(conn, target.Draft, target.BillType, item.PID, item.FullName, item.Serial, item.__RowIndex + 1, item.MUID == item.UID, item.Qty, false, false, false).WithGridMaterialBinder(item.__RowIndex + 1);
                    if (serialValid.HasError())
                    {
                        return serialValid;
                    }
                    var msgerror = $"物料表体第{item.__RowIndex + 1}行商品没有填写";
                    if (string.IsNullOrEmpty(item.UserCode))
                    {
                        return valids.AddError(msgerror + "商品！", (item.__RowIndex + 1), EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.UserCode));
                    }
                    if (!string.IsNullOrEmpty(item.ProduceDate) && !string.IsNullOrEmpty(item.ValidDate) && DateTime.Parse(item.ProduceDate) > DateTime.Parse(item.ValidDate))
                    {
                        return valids.AddError(string.Format("单据表体第{0}行商品有效期不能小于生产日期", (item.__RowIndex + 1)), item.__RowIndex + 1, EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.ValidDate)).WithGridMaterialBinder(item.__RowIndex + 1);
                    }
                    // MQty is checked before Qty, and both failures point the error at the MQty
                    // field.
                    if (item.MQty <= decimal.Zero)
                    {
                        return valids.AddError(msgerror + "数量或数量不能小于等于零！", (item.__RowIndex + 1), EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.MQty)).WithGridMaterialBinder(item.__RowIndex + 1);
                    }
                    if (item.Qty <= decimal.Zero)
                    {
                        return valids.AddError(msgerror + "数量或数量不能小于等于零！", (item.__RowIndex + 1), EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.MQty)).WithGridMaterialBinder(item.__RowIndex + 1);
                    }
                    // Runs only after both quantities are known to be positive.
                    var _qty_valid = CheckQtyEq(item, _rowIndex);
                    if (_qty_valid != null)
                    {
                        return _qty_valid;
                    }

                    // A WID of 0 is rejected here, because zero IDs were filtered out of the batch
                    // workshop check.
                    if (item.WID == 0)
                    {
                        return valids.AddError(string.Format("物料表体第{0}行车间不能为空", (item.__RowIndex + 1)), item.__RowIndex + 1, "wfullname").WithGridMaterialBinder(item.__RowIndex + 1);
                    }
                    //检测浮动换算率的数据合法性
                    var valid_details_floatqty = CommonAppValidator.CheckFloatQty(item, _rowIndex, "物料明细表体");
                    if (valid_details_floatqty != null)
                    {
                        return valid_details_floatqty.WithGridMaterialBinder(_rowIndex);
                    }

                    //验证工序的有效性【工序内码ProcedureIDt】
                    if (item.ProcedureID != 0)
                    {
                        // The row must appear in the loaded procedures, and a ProcedureID of 0
                        // skips the procedure checks entirely.
                        if (!procedureDic.ContainsKey(item.ProcedureID))
                        {
                            return valids.AddGridMaterialError(string.Format("单据第{0}行工序 [{1}] 不是一个有效的工序！", (item.__RowIndex + 1), item.ProcedureFullname), item.__RowIndex + 1,
                            EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.ProcedureID));
                        }
                        var procedureItem = procedureDic[item.ProcedureID];
                        // Deleted procedures, and procedures with a positive Sonnum, are rejected
                        // in the same way as products.
                        if (procedureItem != null)
                        {
                            if (procedureItem.Deleted || procedureItem.Sonnum > 0)
                            {
                                return valids.AddGridMaterialError(string.Format("单据第{0}行工序 [{1}] 不是一个有效的工序！", (item.__RowIndex + 1), item.ProcedureFullname), item.__RowIndex + 1,
                                EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.ProcedureID));
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// When the conversion rate is exactly 1, Qty and MQty must be equal. Example: MUnitRate 1
        /// with Qty 5 and MQty 4 fails, while MUnitRate 2 with the same numbers passes because no
        /// ratio is checked for other rates. Returns null when the row passes.
        /// </summary>
        private List<ValidationResult> CheckQtyEq(SelfMadeReceiveBill_Material_SaveDto dto, int rowIndex)
        {
            if (dto.MUnitRate == decimal.One && dto.Qty != dto.MQty)
            {
                return new List<ValidationResult>().AddGridMaterialError($"单据第{rowIndex}的物料换算率为1的情况下，数量必须相等！", rowIndex, EntityPropertyName<SelfMadeReceiveBill_Material_SaveDto>.Field(p => p.MQty));
            }
            return null;
        }
    }
}
