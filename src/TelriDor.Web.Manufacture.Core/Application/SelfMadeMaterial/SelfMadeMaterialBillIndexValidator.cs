/*
 * Validates a self-made-material bill, passed in as a SelfMadeMaterialBillIndexDto, in a fixed
 * order: header fields, then the finished-product grid, then the material grid. It stops at the
 * first error list found and calls the base validator only when every check passes. Validate
 * drives the order: ProductsValidate runs only when the user config forbids manual material entry,
 * while ProductsValidateCheck and DetailsValidate always run. Lookups go through the injected
 * validator properties, and each helper opens its own database context for its loop. Finished
 * products and materials are linked through RelativeProductRowID, which both product checks
 * compare against the material rows.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Caches;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CommonModules.Validation.Procedure;
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial
{
    /// <summary>
    /// The validator properties below have public setters and are not set by the constructor, so
    /// they must be assigned before Validate runs, because every check dereferences them without a
    /// null test.
    /// </summary>
    public class SelfMadeMaterialBillIndexValidator : ValidatorBase
    {
        /// <summary>
        /// Each check that needs the database creates and disposes its own context from this
        /// factory, so no connection is held between steps.
        /// </summary>
        IDbContextFactory dbConnectionFactory;
        ITelriDorSession session;
        /// <summary>
        /// 部门验证
        /// </summary>
        public IBillStypeValidator stypeValidator { get; set; }
        /// <summary>
        /// 生产车间验证
        /// </summary>
        public IBillWtypeValidator wtypeValidator { get; set; }
        /// <summary>
        /// 商品验证
        /// </summary>
        public IBillPTypeValidator ptypeValidator { get; set; }
        /// <summary>
        /// 仓库验证
        /// </summary>
        public IBillStockValidator ktypeValidator { get; set; }
        /// <summary>
        /// 职员验证
        /// </summary>
        public IBillETypeValidator etypeValidator { get; set; }
        /// <summary>
        /// 来往单位验证
        /// </summary>
        public IBillDTypeValidator dtypeValidator { get; set; }
        /// <summary>
        /// 货位验证
        /// </summary>
        public IBillCargoValidator cargoValidator { get; set; }
        /// <summary>
        /// 工序验证
        /// </summary>
        public IBillProcedureValidator procedureValidator { get; set; }
        /// <summary>
        /// 系统配置解析的结果
        /// </summary>
        UserconfigNameEntity userconfig;

        /// <param name="cacheManager"></param>
        /// <param name="session"></param>
        /// <param name="dbConnectionFactory"></param>
        public SelfMadeMaterialBillIndexValidator(ICacheDefineManager cacheManager, ITelriDorSession session, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
            // The user config is resolved once per instance from the session, so
            // AllowInputMaterial stays fixed for this validator's lifetime.
            userconfig = cacheManager.UserConfig(session);
        }
        /// <summary>
        /// model自定义验证逻辑
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            // Checks run in sequence and the first list whose HasError is true is returned as is,
            // so the caller sees one error at a time.
            SelfMadeMaterialBillIndexDto model = target as SelfMadeMaterialBillIndexDto;

            // 校验部门
            var validator = stypeValidator.Validate(model.SID, model.SFullName, "sid");
            // The department is checked first because later stock, workshop and material-row
            // checks compare against model.SID.
            if (validator.HasError()) return validator;


            // The issuing stock is optional in the header: an id of zero or below skips the check,
            // and -1 is passed where the row checks pass a grid row.
            if (model.KOutID > 0)
            {
                // 出库仓库校验
                var oautStock = ktypeValidator.Validate(model.KOutID, model.SID, -1, model.KOutFullName, "koutid", "出库仓库");
                if (oautStock.HasError()) return oautStock;
            }

            // The workshop check needs a context, and this one is disposed as soon as the header
            // workshop has been checked.
            if (model.WInID > 0)
            {
                // 生产车间
                using (var context = dbConnectionFactory.Create())
                {
                    var wtypeValidator = this.wtypeValidator.Validate(context, model.WInID, model.SID, -1, model.WInFullName, "winid", "生产车间");
                    if (wtypeValidator.HasError()) return wtypeValidator;
                }

            }

            // 经手人校验
            var etypeValidator = this.etypeValidator.Validate(model.EID, -1, model.EFullName, "eid", "领料人");
            // The employee result is returned before the trading-unit result is examined.
            if (etypeValidator.HasError()) return etypeValidator;

            // 往来单位验证
            List<ValidationResult> dtypeValidator = this.dtypeValidator.Validate(model.DID, model.DFullName, "did");

            /// CommonAppValidator.CheckBusinessType 验证业务类型 要在修改单据主表信息之前
            var returnCheckTypeingInfo = CommonAppValidator.CheckBusinessType(dbConnectionFactory, model.BillType, model.OtherInOutType ?? 0, "otherinouttype");
            // The trading-unit result computed above is held back until after this business-type
            // check, so a bad business type is reported ahead of a bad trading unit. A null
            // OtherInOutType is treated as 0.
            if (returnCheckTypeingInfo.HasError()) return returnCheckTypeingInfo;

            // Only now is the trading-unit validation allowed to stop the save.
            if (dtypeValidator.HasError()) return dtypeValidator;

            // When manual material entry is allowed, the stricter ProductsValidate pass is
            // skipped. ProductsValidateCheck below still runs in both cases.
            if (userconfig.AllowInputMaterial)
            {
                //允许录入，直接跳过。
            }
            else
            {
                // 不允许手工录入范围物料，表头的需要get，处理关联
                var productsValidator = ProductsValidate(model);
                // ProductsValidate rejects a missing or empty product grid, so when it runs,
                // ProductsValidateCheck never sees an empty list.
                if (productsValidator.HasError()) return productsValidator;
            }

            // 检验表体的数据
            var product = ProductsValidateCheck(model);
            // The helper methods return null when every row passes.
            if (product.HasError()) return product;

            // 检验表体详情的数据
            var details = DetailsValidate(model);
            if (details.HasError()) return details;

            // Reached only after every custom check has passed, so base rules are reported last.
            return base.Validate(target);
        }

        /// <summary>
        /// 验证产成品表体的数据
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> ProductsValidateCheck(SelfMadeMaterialBillIndexDto target)
        {
            // Errors are added to this fresh list, and the method returns it as soon as the first
            // one is added.
            var result = new List<ValidationResult>();
            var products = target.Products;
            // A missing product grid is reported on row 1, usercode column. A missing material
            // grid is reported against the material grid instead.
            if (products == null)
                return result.AddGridProductError("请选择产成品相关明细数据", 1, "usercode");
            if (target.Details == null)
                return result.AddError("请选择物料相关明细数据", GridIDList.GridMaterial, 1);

            // Every product must have its own RelativeProductRowID. For example, products with ids
            // 1, 2 and 2 form a group of two under id 2, so invalidGroups is 1 and the bill is
            // rejected.
            var groups = from p in products group p by p.RelativeProductRowID;
            var invalidGroups = groups.Where(p => p.Count() > 1).Count();

            // This error names no grid row or column, because it concerns the links between rows
            // rather than one row.
            if (invalidGroups > 0)
            {
                return result.AddError("产成品关联关系数据异常，请检查后重试！", "");
            }

            // These are the distinct product links used by the material rows. A product whose id
            // is not in this list has no material attached.
            List<int> productCodeRelative = target.Details.Select(data => data.RelativeProductRowID).Distinct().ToList();
            // 未关联产成品的物料不能保存！
            using (IDbContext context = dbConnectionFactory.Create())
            {
                // A non-null but empty product list passes the loop untouched and the method
                // returns null.
                foreach (var item in products)
                {
                    // __RowIndex is zero-based, and messages and grid binding use one-based rows.
                    // Index 0 is shown as row 1.
                    var gridRow = item.__RowIndex + 1;
                    /// 产成品没有数据的
                    if (!productCodeRelative.Contains(item.RelativeProductRowID))
                        return result.AddGridProductError(string.Format("单据第{0}行产成品 [{1}] 没有关联的物料，请确认！", gridRow, item.FullName), gridRow);
                    // Service products cannot be finished products. The check builds a new
                    // CommonDomainValidator on the shared context for each row.
                    if (new CommonDomainValidator(context).IsServicePType(item.PID))
                        return result.AddError(string.Format("单据第{0}行产成品是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1).WithGridProductBinder(item.__RowIndex + 1);

                    // Zero is allowed here. Only the material grid rejects zero quantities.
                    if (item.Qty < 0)
                    {
                        return result.AddGridProductError(string.Format("产成品表体第{0}行商品数量不能为负数！", gridRow), gridRow, "qty");
                    }
                    /// 输入带单位就带小数点
                    var resultDetailFloat = CommonAppValidator.CheckFloatQty(item, gridRow, "产成品明细表体");
                    // CheckFloatQty returns null when the quantity is acceptable. Otherwise its
                    // list is bound to this product row.
                    if (resultDetailFloat != null) return resultDetailFloat.WithGridProductBinder(gridRow);


                    // Only rows imported from a production task carry a positive TaskBillID. Rows
                    // entered by hand skip the database checks below.
                    if (item.TaskBillID > 0)
                    {
                        // The task bill header must exist with the bill type fixed in this query,
                        // be audited (IfAudit=1) and not stopped (IsStop=0). Otherwise the row
                        // cannot be saved.
                        var productkey = "SELECT * FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberId=@BillNumberId AND BillType=701 AND IfAudit=1 AND IsStop=0";
                        // The header is looked up by TaskBillNumberID, so its billcode can be
                        // shown in later messages even when the row's own TaskBillCode differs.
                        var productsData = context.SelectFirstRow(productkey, new { BillNumberId = item.TaskBillNumberID });
                        if (productsData == null)
                        {
                            // Task-bill errors use row -1 and an empty column, so they are not
                            // tied to a grid cell.
                            return new List<ValidationResult>().AddGridProductError($"调入的生产任务单【{item.TaskBillCode}】不存在或不是审核状态，请重新引入单据再保存！", -1, "");
                        }

                        // The referenced task product line is matched on bill number, bill type
                        // and line ID together.
                        var productkey2 = "SELECT * FROM dbo.Bill_SelfMadeTaskBill_Product WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID";
                        var productdata = context.SelectFirstRow(productkey2, new { BillNumberId = item.TaskBillNumberID, BillType = item.TaskBillType, ID = item.TaskBillID });
                        if (productdata == null)
                        {
                            return new List<ValidationResult>().AddGridProductError($"调入的生产任务单【{productsData["billcode"]}】【{item.FullName}】不存在，请重新引入单据再保存！", -1, "");
                        }
                        // A task line whose isstop column equals 1 has been stopped, so material
                        // can no longer be drawn against it.
                        if (Convert.ToInt64(productdata["isstop"]) == 1)
                        {
                            return new List<ValidationResult>().AddGridProductError($"调入的生产任务单【{productsData["billcode"]}】【{item.FullName}】明细已中止，不能保存！", -1, "");
                        }

                    }
                }
            }

            // Null means every product row passed. Validate relies on this to continue.
            return null;
        }

        /// <summary>
        /// 验证产成品表体的数据
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> ProductsValidate(SelfMadeMaterialBillIndexDto target)
        {
            // This list is reassigned from CheckUnit inside the loop, and later errors are added
            // to that returned list.
            var result = new List<ValidationResult>();
            var products = target.Products;
            var details = target.Details;

            // This pass runs only when manual entry is not allowed, so an empty grid means the
            // user must import a task bill instead.
            if (products == null || products.Count == 0)
                return new List<ValidationResult>().AddGridProductError("系统配置没有勾选【允许手工录入领料】，请调任务单", 1);
            // Product ids of zero or below are not sent to the lookup. Such rows then fail the
            // dictionary check in the loop.
            var pids = products.Select(selector => selector.PID).Where(pre => pre > 0).ToList();
            // This reads target.Details without the null check that ProductsValidateCheck makes.
            List<int> productCodeRelative = details.Select(data => data.RelativeProductRowID).Distinct().ToList();


            using (IDbContext context = dbConnectionFactory.Create())
            {
                var ptypeValidator = this.ptypeValidator.Validate(context, pids);
                // An empty lookup result means none of the PIDs resolved, and the error is
                // reported on row 1.
                if (ptypeValidator == null || ptypeValidator.Count <= 0) return new List<ValidationResult>().AddGridProductError("请选择一个有效的产成品", 1);

                // Lookup results are keyed by Pid so each row can find its product settings
                // directly.
                var ptypeConfigs = ptypeValidator.ToDictionary(key => key.Pid);

                // 未关联产成品的物料不能保存！
                foreach (var item in products)
                {
                    var gridRow = item.__RowIndex + 1;
                    // Unknown or zero PIDs are not in the dictionary and are reported on this row.
                    if (!ptypeConfigs.ContainsKey(item.PID))
                        return new List<ValidationResult>().AddGridProductError(string.Format("单据第{0}请选择产成品！", gridRow), gridRow);

                    if (new CommonDomainValidator(context).IsServicePType(item.PID))
                        return result.AddError(string.Format("单据第{0}行产成品是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1).WithGridProductBinder(item.__RowIndex + 1);

                    var ptypeConfig = ptypeConfigs[item.PID];
                    // A deleted product, or one with a nonzero Sonnum, is rejected as a finished
                    // product.
                    if (ptypeConfig.Deleted || ptypeConfig.Sonnum > 0)
                        return result.AddGridProductError($"单据第{gridRow}行产成品 [{item.FullName}] 不是一个有效的产成品！", gridRow);

                    // A SelfMadeType of 0 means none was chosen, and the selfmadetype cell is
                    // flagged.
                    if (item.SelfMadeType == 0)
                        return result.AddGridProductError(string.Format("单据第{0}行产成品请选择生产类型！", gridRow), gridRow, "selfmadetype");

                    // The unit UID must belong to the product. The result is bound to this product
                    // row before it is tested.
                    result = CommonAppValidator.CheckUnit(context, item.PID, item.UID, gridRow, item.FullName, "usercode").WithGridProductBinder(gridRow);
                    if (result.HasError()) return result;

                    // 未关联产成品的物料不能保存！
                    if (!productCodeRelative.Contains(item.RelativeProductRowID))
                        return result.AddGridProductError(string.Format("单据第{0}行产成品 [{1}] 没有关联的物料，请确认！", gridRow, item.FullName), gridRow);

                    // Only negative quantities fail here, the same rule ProductsValidateCheck
                    // applies later.
                    if (item.Qty < 0)
                    {
                        return result.AddGridProductError(string.Format("产成品表体第{0}行商品数量不能为负数！", gridRow), gridRow, "qty");
                    }


                    /// 输入带单位就带小数点
                    var resultDetailFloat = CommonAppValidator.CheckFloatQty(item, gridRow, "产成品表体");
                    // The float check runs last for each product row, after the link and quantity
                    // checks.
                    if (resultDetailFloat != null) return resultDetailFloat.WithGridProductBinder(gridRow);

                }
            }

            // Null signals success to Validate.
            return null;
        }


        /// <summary>
        /// 验证明细表的数据
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> DetailsValidate(SelfMadeMaterialBillIndexDto target)
        {
            // Row checks below add to this list, and it is replaced by each CheckUnit result.
            var result = new List<ValidationResult>();
            var datas = target.Details;
            // An empty material grid is rejected. ProductsValidateCheck only catches a null one.
            if (datas == null || datas.Count == 0) return new List<ValidationResult>().AddError("请选择物料相关明细数据", GridIDList.GridMaterial, 1);

            var pids = datas.Select(selector => selector.PID).Where(pre => pre > 0).ToList();
            var wids = datas.Select(selector => selector.WID).Where(pre => pre > 0).ToList();
            // Each id list keeps only positive values, so rows with zero or negative ids are
            // looked up in the dictionaries and fail there.
            var procedureIds = datas.Select(selector => selector.ProcedureID).Where(pre => pre > 0).ToList();

            using (IDbContext context = dbConnectionFactory.Create())
            {
                var ptypeValidator = this.ptypeValidator.Validate(context, pids);
                if (ptypeValidator == null || ptypeValidator.Count <= 0) return new List<ValidationResult>().AddGridMaterialError("请选择一个有效的物料", 1);

                var wtypeValidator = this.wtypeValidator.Validate(context, wids);
                // If no workshop id resolves, the first row's wid cell is flagged, even when other
                // rows are wrong.
                if (wtypeValidator == null || wtypeValidator.Count <= 0) return new List<ValidationResult>().AddGridMaterialError("请选择一个有效的生产车间", 1, "wid");

                // Procedures are optional per row, so a null lookup becomes an empty list. The
                // dictionary is therefore always built.
                var procedureValidator = this.procedureValidator.ValidateDetail(context, procedureIds) ?? new List<ProcedureValidationEntity>();


                var ptypeConfigs = ptypeValidator.ToDictionary(key => key.Pid);
                var wipConfigs = wtypeValidator.ToDictionary(key => key.WID);
                // The three dictionaries let each row look up its product, workshop and procedure
                // settings without another query.
                var procedureConfigs = procedureValidator.ToDictionary(key => key.ProcedureID);

                foreach (var item in datas)
                {
                    var gridRow = item.__RowIndex + 1;

                    // This rejects a row whose product did not resolve, including rows with PID 0.
                    if (!ptypeConfigs.ContainsKey(item.PID))
                        return new List<ValidationResult>().AddGridMaterialError(string.Format("单据第{0}请选择物料！", gridRow), gridRow, "usercode");

                    var ptypeConfig = ptypeConfigs[item.PID];

                    // This is the same validity rule as for finished products: deleted items and
                    // items with a nonzero Sonnum are refused.
                    if (ptypeConfig.Deleted || ptypeConfig.Sonnum > 0)
                        return result.AddGridMaterialError($"单据第{gridRow}行物料 [{item.FullName}] 不是一个有效的物料！", gridRow);

                    if (new CommonDomainValidator(context).IsServicePType(item.PID))
                        return result.AddError(string.Format("单据第{0}行物料是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1).WithGridMaterialBinder(item.__RowIndex + 1);

                    // The full lookup result and the row PID are passed in. A non-empty return
                    // means the costing method is neither moving weighted average nor monthly
                    // average, and its first entry is named in the message.
                    var notWeightedAVEAndAVE = this.ptypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(ptypeValidator, item.PID);
                    if (notWeightedAVEAndAVE.Count > 0)
                    {
                        return new List<ValidationResult>().AddGridMaterialError("单据第{0}行物料【{1}】的成本算法不是移动加权或全月平均！".FormatString(gridRow.ToString(), notWeightedAVEAndAVE.FirstOrDefault()), gridRow, "usercode");
                    }


                    // A workshop missing from the lookup is reported as invalid or outside the
                    // user's scope, on the wid cell.
                    if (!wipConfigs.ContainsKey(item.WID))
                        return result.AddGridMaterialError($"单据第{gridRow}行车间 [{item.WFullName}] 不是一个有效的车间,或者该车间不在您的管辖范围内！", gridRow, "wid");

                    // Each row's workshop must belong to the same branch (SID) as the bill header.
                    if (wipConfigs[item.WID].SID != target.SID)
                        return result.AddGridMaterialError($"单据第{gridRow}行车间 [{item.WFullName}] 不属于当前分支机构！", gridRow, "sid");

                    if (item.SelfMadeType == 0)
                        return result.AddGridMaterialError(string.Format("单据第{0}行物料请选择生产类型！", gridRow), gridRow, "selfmadetype");

                    // The row's stock is checked against the header SID with the real grid row,
                    // unlike the header stock check, which passes -1.
                    var kidValidator = this.ktypeValidator.Validate(context, item.KID, target.SID, gridRow, item.KFullName, "kid", "出库仓库").WithGridMaterialBinder(gridRow);
                    if (kidValidator.HasError()) return kidValidator;

                    // The cargo location is validated against the row's stock KID, so the stock
                    // check must pass first.
                    var cargoIdValidation = this.cargoValidator.Validate(item.CargoID, gridRow, item.KID, item.CargoFullName, "cargoid", "货位").WithGridMaterialBinder(gridRow);
                    if (cargoIdValidation.HasError()) return cargoIdValidation;


                    // UID is checked with default options, and MUID below with two extra false
                    // flags. Both must belong to the row's product.
                    result = CommonAppValidator.CheckUnit(context, item.PID, item.UID, gridRow, item.FullName, "usercode").WithGridMaterialBinder(gridRow);
                    if (result.HasError()) return result;

                    result = CommonAppValidator.CheckUnit(context, item.PID, item.MUID, gridRow, item.FullName, "usercode", false, false).WithGridMaterialBinder(gridRow);
                    if (result.HasError()) return result;


                    // These checks are skipped only when ImportType is -900 and the bill is a
                    // draft at the same time. Either condition failing alone still runs them.
                    if (target.ImportType != -900 || !target.Draft)
                    {
                        // 供应批号验证
                        var resultGoods = CommonAppValidator.CheckGoodsNumber(dbConnectionFactory, target.Draft, item.PID, item.CostingMethod, item.GoodsNumber, gridRow, item.FullName, "goodsnumber", false)
                            .WithGridMaterialBinder(gridRow);
                        if (resultGoods.HasError()) return resultGoods;
                        ////自由项验证
                        var resultfreeItem = CommonAppValidator.CheckFreeItem(context, item.PID, item.ItemID, gridRow, item.FullName, "itemid")
                                .WithGridMaterialBinder(gridRow);
                        if (resultfreeItem.HasError()) return resultfreeItem;

                        ////生产日期验证
                        var resultfreeProduce = CommonAppValidator.CheckProducedateValidate(item.CostingMethod, item.ProduceDate, gridRow, item.FullName, "producedate")
                                .WithGridMaterialBinder(gridRow);
                        if (resultfreeProduce.HasError()) return resultfreeProduce;

                        ////有效日期验证
                        var resultfreeValiddate = CommonAppValidator.CheckValiddateValidate(item.CostingMethod, item.ValidDate, gridRow, item.FullName, "validdate")
                                .WithGridMaterialBinder(gridRow);
                        if (resultfreeValiddate.HasError()) return resultfreeValiddate;
                    }



                    // Zero checks come before sign checks, so 0 gives the "enter quantity" message
                    // while -3 passes here and fails below.
                    if (item.MQty == 0) return result.AddError(string.Format("单据第{0}行请录入数量！", gridRow), gridRow, "mqty").WithGridMaterialBinder(gridRow);
                    if (item.Qty == 0) return result.AddError(string.Format("单据第{0}行请录入数量！", gridRow), gridRow, "qty").WithGridMaterialBinder(gridRow);

                    // Negative MQty and Qty both produce the same message, pointed at different
                    // columns.
                    if (item.MQty < 0)
                    {
                        return result.AddGridMaterialError(string.Format("物料品表体第{0}行商品领料数量不能为负数！", gridRow), gridRow, "mqty").WithGridMaterialBinder(gridRow);
                    }
                    if (item.Qty < 0)
                    {
                        return result.AddGridMaterialError(string.Format("物料品表体第{0}行商品领料数量不能为负数！", gridRow), gridRow, "qty").WithGridMaterialBinder(gridRow);
                    }
                    // This applies when the rate is 1. See CheckQtyEq.
                    var resultQty = CheckQtyEq(item, gridRow);
                    if (resultQty != null) return resultQty;

                    /// 输入带单位就带小数点
                    var resultDetailFloat = CommonAppValidator.CheckFloatQty(item, gridRow, "物料表体");
                    if (resultDetailFloat != null) return resultDetailFloat.WithGridMaterialBinder(gridRow);


                    // The flag passed to the serial check is true when MUID equals UID.
                    var isRedBill = false;
                    if (item.MUID == item.UID)
                    {
                        isRedBill = true;
                    }
                    // The serial check uses the row Qty, the draft state and the bill type.
                    var resultDetailSerial = CommonAppValidator.CheckSeriaDetails(context, target.Draft, target.BillType, item.PID, item.FullName, item.Serial, gridRow, isRedBill, item.Qty)
                        .WithGridMaterialBinder(gridRow);
                    if (resultDetailSerial.HasError()) return resultDetailSerial;

                    // A ProcedureID of 0 means no procedure is set. Any other value must resolve,
                    // so a negative id, which the lookup never received, is reported as invalid.
                    if (item.ProcedureID != 0)
                    {
                        if (!procedureConfigs.ContainsKey(item.ProcedureID))
                            return result.AddGridMaterialError($"单据第{gridRow}行工序 [{item.ProcedureFullname}] 不是一个有效的工序！", gridRow, "procedureid");
                        ProcedureValidationEntity cfg = procedureConfigs[item.ProcedureID];
                        // The dictionary value is null-checked before Deleted and Sonnum are read.
                        if (cfg != null)
                        {
                            if (cfg.Deleted || cfg.Sonnum > 0)
                                return result.AddGridMaterialError($"单据第{gridRow}行工序 [{item.ProcedureFullname}] 不是一个有效的工序！", gridRow, "procedureid");
                        }
                    }
                }
            }

            // Null tells Validate that all material rows passed.
            return null;
        }

        /// <summary>
        /// 领料数量 和 数量
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private List<ValidationResult> CheckQtyEq(SelfMadeMaterialBillDetailDto dto, int rowIndex)
        {
            /// 当单位数量为1 的时候 单位数量和数量应该相等
            if (dto.MUnitRate == 1 && dto.Qty != dto.MQty)
            {
                // For example, rate 1 with Qty 5 and MQty 4 fails on the mqty cell. With rate 2,
                // any pair passes this check.
                return new List<ValidationResult>().AddGridMaterialError($"单据第{rowIndex}的物料换算率为1的情况下，数量必须相等！", rowIndex, "mqty");
            }
            return null;
        }
    }
}
