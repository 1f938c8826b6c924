/*
 * Validates a bill DTO that has a header, finished-product rows and material rows. It returns the
 * first error list found, or the base validator's result once every custom check passes. Validate
 * checks the header fields first, then runs three row passes. ProductsValidate runs only when the
 * user configuration flag is off, ProductsValidateCheck checks product-to-material links and task
 * bills, and DetailsValidate checks material rows. Each check returns early, so the caller sees
 * one failing check at a time. The injected validator properties must be assigned before Validate
 * runs, and each pass that needs the database opens its own context from the shared factory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Procedure;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack
{
    /// <summary>
    /// 自制退料单验证
    /// </summary>
    public class SelfMadeMaterialBackBillIndexValidator : ValidatorBase
    {
        /// <summary>
        /// Creates a new database context for each check that needs one; every context is disposed
        /// at the end of its using block.
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;
        private readonly ITelriDorSession session;
        /// <summary>
        /// Read once in the constructor; its Allowinputreturnmaterial flag decides in Validate
        /// whether ProductsValidate runs.
        /// </summary>
        private UserconfigNameEntity userconfig;

        /// <summary>
        /// These collaborators are public settable properties rather than constructor parameters,
        /// and none is null-checked here, so all of them must be set before Validate is called.
        /// </summary>
        public IBillStypeValidator stypeValidator { get; set; }

        public IBillWtypeValidator wtypeValidator { get; set; }

        public IBillPTypeValidator ptypeValidator { get; set; }

        public IBillStockValidator ktypeValidator { get; set; }

        public IBillETypeValidator etypeValidator { get; set; }

        public IBillDTypeValidator dtypeValidator { get; set; }

        public IBillCargoValidator cargoValidator { get; set; }

        public IBillProcedureValidator procedureValidator { get; set; }

        /// <summary>
        /// Keeps the factory and session, and resolves the user configuration for this session from
        /// the cache manager once, at construction.
        /// </summary>
        public SelfMadeMaterialBackBillIndexValidator(ICacheDefineManager cacheManager, ITelriDorSession session, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
            this.userconfig = cacheManager.UserConfig(session);
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns the first failing result; base.Validate is
        /// reached only after every custom check passes. The target is cast to
        /// SelfMadeMaterialBackBillIndexDto.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var model = target as SelfMadeMaterialBackBillIndexDto;

            var stypeValidateResult = stypeValidator.Validate(model.SID, model.SFullName, "sid");
            if (stypeValidateResult.HasError())
                return stypeValidateResult;

            // The inbound stock is optional at header level: an ID of 0 or less skips the check,
            // and otherwise the stock is checked against the bill's SID.
            if (model.KInID > 0)
            {
                var kinidStypeValidateResult = ktypeValidator.Validate(model.KInID, model.SID, -1, model.KInFullName, "kinid", "入库仓库");
                if (kinidStypeValidateResult.HasError())
                    return kinidStypeValidateResult;
            }

            // The workshop is likewise optional; this validator overload needs an open context, so
            // one is created just for this call and disposed right after.
            if (model.WOutID > 0)
            {
                using (IDbContext db = dbConnectionFactory.Create())
                {
                    var woutIDStypeValidateResult = wtypeValidator.Validate(db, model.WOutID, model.SID, -1, model.WOutFullName, "woutid", "生产车间");
                    if (woutIDStypeValidateResult.HasError())
                        return woutIDStypeValidateResult;
                }
            }

            var etypeValidateResult = etypeValidator.Validate(model.EID, -1, model.EFullName, "eid", "退料人");
            if (etypeValidateResult.HasError())
                return etypeValidateResult;

            // The department result is computed here but returned only after the business-type
            // check, so a business-type error is reported ahead of a department error. A null
            // OtherInOutType is passed as 0.
            var dtypeValidateResult = dtypeValidator.Validate(model.DID, model.DFullName, "did");
            var businessTypeValidateResult = CommonAppValidator.CheckBusinessType(dbConnectionFactory, model.BillType, model.OtherInOutType ?? 0, "otherinouttype");
            if (businessTypeValidateResult.HasError())
                return businessTypeValidateResult;

            if (dtypeValidateResult.HasError())
                return dtypeValidateResult;

            // When Allowinputreturnmaterial is false, the full product validation runs; when it is
            // true, product rows skip the product lookup, costing-method, production-type and unit
            // checks and get only ProductsValidateCheck.
            if (!userconfig.Allowinputreturnmaterial)
            {
                var productsValidateResult = ProductsValidate(model);
                if (productsValidateResult.HasError())
                    return productsValidateResult;
            }

            // Runs whatever the configuration flag is, so every product row needs linked material
            // rows in all cases.
            var productsValidateCheckResult = ProductsValidateCheck(model);
            if (productsValidateCheckResult.HasError())
                return productsValidateCheckResult;

            var detailsValidateResult = DetailsValidate(model);
            if (detailsValidateResult.HasError())
                return detailsValidateResult;

            // Reached only when every custom check above has passed.
            return base.Validate(target);

        }

        /// <summary>
        /// Checks the links between product rows and material rows, and any production task a
        /// product row came from; returns null when all rows pass. Only a null Products list is
        /// rejected here: an empty list skips the loop and returns null.
        /// </summary>
        private List<ValidationResult> ProductsValidateCheck(SelfMadeMaterialBackBillIndexDto target)
        {
            var validationResults = new List<ValidationResult>();
            var products = target.Products;
            if (products == null)
                return validationResults.AddGridProductError("请选择产成品相关明细数据", 1, "usercode");
            if (target.Details == null)
                return validationResults.AddError("请选择物料相关明细数据", GridIDList.GridMaterial, 1, "usercode");

            // Each product row must carry its own RelativeProductRowID. For example, two rows both
            // holding 3 form one group of count 2, and the bill is rejected before any row is
            // examined.
            if (products.GroupBy((item) => item.RelativeProductRowID).Where((item) => item.Count() > 1).Count() > 0)
                return validationResults.AddError("产成品关联关系数据异常，请检查后重试！");


            // These are the link IDs the material rows point at. A product row whose
            // RelativeProductRowID is missing from them has no materials: with details linking {1,
            // 3}, a product linked as 2 is rejected.
            var relativeProductRowIDs = target.Details.Select((data) => data.RelativeProductRowID).Distinct().ToList();
            using (var context = dbConnectionFactory.Create())
            {
                foreach (var productData in products)
                {
                    // Row numbers shown to the user are one-based, so __RowIndex 0 is reported as
                    // row 1.
                    int displayIndex = productData.__RowIndex + 1;
                    if (!relativeProductRowIDs.Contains(productData.RelativeProductRowID))
                        return validationResults.AddGridProductError(string.Format("单据第{0}行产成品 [{1}] 没有关联的物料，请确认！", displayIndex, productData.FullName), displayIndex, "usercode");

                    var validateorCompany = new CommonDomainValidator(context); //服务商品不能保存
                    if (validateorCompany.IsServicePType(productData.PID))
                    {
                        return validationResults.AddError(string.Format("单据第{0}行产成品是服务商品，不能保存！", productData.__RowIndex + 1), productData.__RowIndex + 1, "usercode")
                            .WithGridProductBinder(productData.__RowIndex + 1, "");
                    }

                    // A zero quantity is accepted for product rows; only negatives are rejected.
                    if (productData.Qty < 0)
                        return validationResults.AddGridProductError(string.Format("产成品表体第{0}行商品数量不能为负数！", displayIndex), displayIndex, "qty");

                    var checkFloatQtyResultsMaterialDetails = CommonAppValidator.CheckFloatQty(productData, displayIndex, "产成品明细表体");
                    if (checkFloatQtyResultsMaterialDetails != null)
                        return checkFloatQtyResultsMaterialDetails.WithGridProductBinder(displayIndex, "");

                    // A positive TaskBillID means the row came from a production task. The task
                    // header must still exist, audited and not stopped, and the matching task
                    // product row must exist and not be stopped.
                    if (productData.TaskBillID > 0)
                    {
                        // Looks the header up by TaskBillNumberID with fixed bill-type, audit and
                        // stop filters; the values are bound as parameters rather than
                        // concatenated into the SQL.
                        var sql = "SELECT * FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberId=@BillNumberId AND BillType=701 AND IfAudit=1 AND IsStop=0";
                        var taskInfo = context.SelectFirstRow(sql, new { BillNumberId = productData.TaskBillNumberID });

                        if (taskInfo == null)
                            return new List<ValidationResult>().AddGridProductError("调入的生产任务单【" + productData.TaskBillCode + "】不存在或不是审核状态，请重新引入单据再保存！", displayIndex);

                        sql = "SELECT * FROM dbo.Bill_SelfMadeTaskBill_Product WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID";
                        var taskItemInfo = context.SelectFirstRow(sql, new { BillNumberId = productData.TaskBillNumberID, BillType = productData.TaskBillType, ID = productData.TaskBillID });

                        if (taskItemInfo == null)
                            return new List<ValidationResult>().AddGridProductError("调入的生产任务单【" + productData.TaskBillCode + "】【" + productData.FullName + "】不存在，请重新引入单据再保存！", displayIndex);

                        // The isstop column is converted to Int64, so any numeric column type can
                        // be compared with 1.
                        if (Convert.ToInt64(taskItemInfo["isstop"]) == 1)
                            return new List<ValidationResult>().AddGridProductError("调入的生产任务单【" + productData.TaskBillCode + "】【" + productData.FullName + "】明细已中止，不能保存！", displayIndex);
                    }
                }

                // Null tells Validate that every product row passed.
                return null;
            }
 
        }

        /// <summary>
        /// Checks each product row against product data fetched in one call for all positive PIDs.
        /// It then checks service type, validity, costing method, production type, unit and
        /// quantity, and returns null when all rows pass.
        /// </summary>
        private List<ValidationResult> ProductsValidate(SelfMadeMaterialBackBillIndexDto target)
        {
            var validationResults = new List<ValidationResult>();
            var products = target.Products;

            // Unlike ProductsValidateCheck, an empty list is also an error here.
            if (products == null || products.Count == 0)
                return validationResults.AddGridProductError("请选择产成品相关明细数据", 1, "usercode");

            // Rows with a PID of 0 or less are left out of the lookup, so they later miss the
            // dictionary and get the "choose a product" error.
            var productIDs = products.Select((selector) => selector.PID).Where((pre) => pre > 0).ToList();

            using (var context = dbConnectionFactory.Create())
            {
                var productValidateResult = ptypeValidator.Validate(context, productIDs);
                // If none of the IDs resolve, the error goes on row 1 rather than on a particular
                // row.
                if (productValidateResult == null || productValidateResult.Count <= 0)
                    return validationResults.AddGridProductError("请选择一个有效的产成品", 1, "usercode");

                // Keyed by Pid for per-row lookup; ToDictionary throws if the validator returns
                // the same Pid twice.
                var productIndexBy = productValidateResult.ToDictionary((key) => key.Pid);

                foreach (var productData in products)
                {
                    int displayIndex = productData.__RowIndex + 1;

                    if (!productIndexBy.ContainsKey(productData.PID))
                        return new List<ValidationResult>().AddGridProductError(string.Format("单据第{0}请选择产成品！", displayIndex), displayIndex, "usercode");

                    var validateorCompany = new CommonDomainValidator(context); //服务商品不能保存
                    if (validateorCompany.IsServicePType(productData.PID))
                    {
                        return validationResults.AddError(string.Format("单据第{0}行产成品是服务商品，不能保存！", productData.__RowIndex + 1), productData.__RowIndex + 1, "usercode")
                            .WithGridProductBinder(productData.__RowIndex + 1, "");
                    }

                    var product = productIndexBy[productData.PID];

                    // A deleted product, or one whose Sonnum is above 0, is rejected.
                    if (product.Deleted || product.Sonnum > 0)
                        return validationResults.AddGridProductError(string.Format("单据第{0}行产成品 [{1}] 不是一个有效的产成品！", displayIndex, productData.FullName), displayIndex, "usercode");

                    // Takes the whole validated list plus one PID and returns messages; the first
                    // message fills the {1} placeholder of the error text.
                    var costingMethodErrors = ptypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(productValidateResult, productData.PID);
                    if (costingMethodErrors.Count > 0)
                        return new List<ValidationResult>().AddGridProductError("单据第{0}行产成品【{1}】的成本算法不是移动加权或全月平均！".FormatString(new string[] { displayIndex.ToString(), costingMethodErrors.FirstOrDefault() }), displayIndex, "usercode");

                    // A SelfMadeType of 0 is treated as unset.
                    if (productData.SelfMadeType == 0)
                        return validationResults.AddGridProductError(string.Format("单据第{0}行产成品请选择生产类型！", displayIndex), displayIndex, "selfmadetype");

                    //检查单位
                    validationResults = CommonAppValidator.CheckUnit(context, productData.PID, productData.UID, displayIndex, productData.FullName, "usercode", false, true)
                        .WithGridProductBinder(displayIndex, "");
                    // validationResults now refers to the list returned by the unit check, so any
                    // later error in this row is added to that list.
                    if (validationResults.HasError())
                        return validationResults;

                    if (productData.Qty < 0)
                        return validationResults.AddGridProductError(string.Format("产成品表体第{0}行商品数量不能为负数！", displayIndex), displayIndex, "qty");

                    // A non-null result means the quantity failed the float check; it is bound to
                    // the product grid at this row.
                    var buttonResults = CommonAppValidator.CheckFloatQty(productData, displayIndex, "产成品明细表体");
                    if (buttonResults != null)
                        return buttonResults.WithGridProductBinder(displayIndex, "");
                }

                return null;
            }
        }

        /// <summary>
        /// Checks material rows. It fetches materials, workshops and procedures for all positive
        /// IDs in three batch calls on one context and indexes each set by ID. It then runs per-row
        /// checks in a fixed order and returns the first failure, or null when every row passes.
        /// </summary>
        private List<ValidationResult> DetailsValidate(SelfMadeMaterialBackBillIndexDto target)
        {
            var validationResults = new List<ValidationResult>();
            var details = target.Details;

            // Null and empty lists are both rejected, and the error goes to row 1 of the material
            // grid.
            if (details == null || details.Count == 0)
                return validationResults.AddError("请选择物料相关明细数据", GridIDList.GridMaterial, 1, "usercode");

            // IDs of 0 or less are filtered out, so those rows later fail their dictionary
            // lookups.
            var materialIDs = details.Select((selector) => selector.PID).Where((pre) => pre > 0).ToList();
            var workshopIDs = details.Select((selector) => selector.WID).Where((pre) => pre > 0).ToList();
            var procedureIDs = details.Select((selector) => selector.ProcedureID).Where((pre) => pre > 0).ToList();

            using (var context = dbConnectionFactory.Create())
            {
                var materialValidateResult = ptypeValidator.Validate(context, materialIDs);
                if (materialValidateResult == null || materialValidateResult.Count <= 0)
                    return validationResults.AddGridMaterialError("请选择一个有效的物料", 1, "usercode");

                var woritValidateResult = wtypeValidator.Validate(context, workshopIDs);
                // If none of the workshop IDs resolve, the check stops here with a wid error on
                // row 1.
                if (woritValidateResult == null || woritValidateResult.Count <= 0)
                    return validationResults.AddGridMaterialError("请选择一个有效的生产车间", 1, "wid");

                var procedureValidateResult = procedureValidator.ValidateDetail(context, procedureIDs);
                // A null procedure result becomes an empty list so the dictionary can still be
                // built; rows without a procedure never read it.
                procedureValidateResult = procedureValidateResult ?? new List<ProcedureValidationEntity>();

                var materialIndexBy = materialValidateResult.ToDictionary((key) => key.Pid);
                // The workshop lookup is also used below to compare each workshop's SID with the
                // bill's SID.
                var workIndexBy = woritValidateResult.ToDictionary((key) => key.WID);
                var procedureIndexBy = procedureValidateResult.ToDictionary((key) => key.ProcedureID);

                foreach (var materialData in details)
                {
                    int displayIndex = materialData.__RowIndex + 1;

                    if (!materialIndexBy.ContainsKey(materialData.PID))
                        return new List<ValidationResult>().AddGridMaterialError(string.Format("单据第{0}请选择物料！", displayIndex), displayIndex, "usercode");

                    var validateorCompany = new CommonDomainValidator(context); //服务商品不能保存
                    if (validateorCompany.IsServicePType(materialData.PID))
                    {
                        return validationResults.AddError(string.Format("单据第{0}行物料是服务商品，不能保存！", materialData.__RowIndex + 1), materialData.__RowIndex + 1, "usercode")
                            .WithGridMaterialBinder(materialData.__RowIndex + 1, "");
                    }


                    var material = materialIndexBy[materialData.PID];
                    if (material.Deleted || material.Sonnum > 0)
                        return validationResults.AddGridMaterialError(string.Format("单据第{0}行物料 [{1}] 不是一个有效的物料！", displayIndex, materialData.FullName), displayIndex, "usercode");


                    var costingMethodErrors = ptypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(materialValidateResult, materialData.PID);
                    if (costingMethodErrors.Count > 0)
                        return new List<ValidationResult>().AddGridMaterialError("单据第{0}行物料【{1}】的成本算法不是移动加权或全月平均！".FormatString(new string[] { displayIndex.ToString(), costingMethodErrors.FirstOrDefault() }), displayIndex, "usercode");

                    // A missing key covers any workshop the validator did not return, including
                    // rows whose WID of 0 was filtered out.
                    if (!workIndexBy.ContainsKey(materialData.WID))
                        return validationResults.AddGridMaterialError(string.Format("单据第{0}行车间 [{1}] 不是一个有效的车间,或者该车间不在您的管辖范围内！", displayIndex, materialData.WFullName), displayIndex, "wid");

                    // For example, a bill with SID 2 and a row workshop whose SID is 5 is rejected
                    // with an sid error.
                    if (workIndexBy[materialData.WID].SID != target.SID)
                        return validationResults.AddGridMaterialError(string.Format("单据第{0}行车间 [{1}] 不属于当前分支机构！", displayIndex, materialData.WFullName), displayIndex, "sid");

                    if (materialData.SelfMadeType == 0)
                        return validationResults.AddGridMaterialError(string.Format("单据第{0}行物料请选择生产类型！", displayIndex), displayIndex, "selfmadetype");

                    //检查仓库
                    var stockValidateResult = ktypeValidator.Validate(context, materialData.KID, target.SID, displayIndex, materialData.KFullName, "kid", "入库仓库")
                        .WithGridMaterialBinder(displayIndex, "");
                    // The row's stock is checked against the bill's SID, with the row number, so
                    // the error points at this row.
                    if (stockValidateResult.HasError())
                        return stockValidateResult;

                    //检查货位
                    var cargoValidateResult = cargoValidator.Validate(materialData.CargoID, displayIndex, materialData.KID, materialData.CargoFullName, "cargoid", "货位")
                        .WithGridMaterialBinder(displayIndex, "");
                    // The cargo location is checked together with the row's KID.
                    if (cargoValidateResult.HasError())
                        return cargoValidateResult;

                    //检查单位
                    var unitValidateResult = CommonAppValidator.CheckUnit(context, materialData.PID, materialData.UID, displayIndex, materialData.FullName, "usercode", false, true)
                        .WithGridMaterialBinder(displayIndex, "");
                    // The same unit check runs twice: here for UID with the last flag true, and
                    // below for the assist unit MUID with it false.
                    if (unitValidateResult.HasError())
                        return unitValidateResult;
                    //检查辅计量单位
                    var assistUnitValidateResult = CommonAppValidator.CheckUnit(context, materialData.PID, materialData.MUID, displayIndex, materialData.FullName, "usercode", false, false)
                        .WithGridMaterialBinder(displayIndex, "");
                    if (assistUnitValidateResult.HasError())
                        return assistUnitValidateResult;

                    //检查型号
                    var goodsNumberValidateResult = CommonAppValidator.CheckGoodsNumber(dbConnectionFactory, target.Draft, materialData.PID, materialData.CostingMethod, materialData.GoodsNumber, displayIndex, materialData.FullName, "goodsnumber", false)
                        .WithGridMaterialBinder(displayIndex, "");
                    // This check takes the factory rather than the open context, along with the
                    // bill's Draft flag and the row's CostingMethod.
                    if (goodsNumberValidateResult.HasError())
                        return goodsNumberValidateResult;

                    //检查自由项
                    var freeItemValidateResult = CommonAppValidator.CheckFreeItem(context, materialData.PID, materialData.ItemID, displayIndex, materialData.FullName, "itemid")
                        .WithGridMaterialBinder(displayIndex, "");
                    if (freeItemValidateResult.HasError())
                        return freeItemValidateResult;

                    var produceDateValidateResult = CommonAppValidator.CheckProducedateValidate(materialData.CostingMethod, materialData.ProduceDate, displayIndex, materialData.FullName, "producedate")
                        .WithGridMaterialBinder(displayIndex, "");
                    // The produce date and then the valid date are checked using the row's
                    // CostingMethod.
                    if (produceDateValidateResult.HasError())
                        return produceDateValidateResult;

                    var validDateValidateResult = CommonAppValidator.CheckValiddateValidate(materialData.CostingMethod, materialData.ValidDate, displayIndex, materialData.FullName, "validdate")
                        .WithGridMaterialBinder(displayIndex, "");
                    if (validDateValidateResult.HasError())
                        return validDateValidateResult;


                    // Zero checks come before negative checks, so a row with MQty 0 and a negative
                    // Qty gets the "enter quantity" error first.
                    if (materialData.MQty == 0)
                        return validationResults.AddError(string.Format("单据第{0}行请录入数量！", displayIndex), displayIndex, "mqty")
                            .WithGridMaterialBinder(displayIndex, "");

                    if (materialData.Qty == 0)
                        return validationResults.AddGridMaterialError(string.Format("单据第{0}行没有填写领料数量！", displayIndex), displayIndex, "qty")
                            .WithGridMaterialBinder(displayIndex, "");

                    if (materialData.MQty < 0)
                        return validationResults.AddGridMaterialError(string.Format("物料品表体第{0}行商品退料数量不能为负数！", displayIndex), displayIndex, "mqty")
                            .WithGridMaterialBinder(displayIndex, "");

                    if (materialData.Qty < 0)
                        return validationResults.AddGridMaterialError(string.Format("物料品表体第{0}行商品退料数量不能为负数！", displayIndex), displayIndex, "qty")
                            .WithGridMaterialBinder(displayIndex, "");


                    // Returns null unless MUnitRate is 1 and the two quantities differ.
                    var checkQtyEqResult = this.CheckQtyEq(materialData, displayIndex);
                    if (checkQtyEqResult != null)
                        return checkQtyEqResult;

                    var checkFloatQtyResultsMaterialDetails = CommonAppValidator.CheckFloatQty(materialData, displayIndex, "物料明细表体");
                    if (checkFloatQtyResultsMaterialDetails != null)
                        return checkFloatQtyResultsMaterialDetails.WithGridMaterialBinder(displayIndex, "");

                    bool isPrimaryUnit = false;
                    // True when the assist unit equals the base unit; for example, MUID 4 and UID
                    // 4 give true. This value and Qty feed the serial check.
                    isPrimaryUnit = (materialData.MUID == materialData.UID) ? true : false;

                    var checkSeriaDetailsValidationResults = CommonAppValidator.CheckSeriaDetails(context
                        , target.Draft
                        , target.BillType
                        , materialData.PID
                        , materialData.FullName
                        , materialData.Serial
                        , displayIndex
                        , isPrimaryUnit
                        , materialData.Qty, false, false, false)
                        .WithGridMaterialBinder(displayIndex, "");

                    // The serial check gets the bill's Draft flag and BillType, and its errors are
                    // bound to this material row.
                    if (checkSeriaDetailsValidationResults.HasError())
                        return checkSeriaDetailsValidationResults;

                    //工序
                    if (materialData.ProcedureID != 0)
                    {
                        // A ProcedureID of 0 means no procedure and skips this block; any other ID
                        // must be among those the procedure validator returned.
                        if (!procedureIndexBy.ContainsKey(materialData.ProcedureID))
                            return validationResults.AddGridMaterialError(string.Format("单据第{0}行工序 [{1}] 不是一个有效的工序！", displayIndex, materialData.ProcedureFullname), displayIndex, "procedureid");

                        var procedure = procedureIndexBy[materialData.ProcedureID];
                        if (procedure != null)
                        {
                            // Like products and materials, a deleted procedure or one whose Sonnum
                            // is above 0 is rejected.
                            if (procedure.Deleted || procedure.Sonnum > 0)
                                return validationResults.AddGridMaterialError(string.Format("单据第{0}行工序 [{1}] 不是一个有效的工序！", displayIndex, materialData.ProcedureFullname), displayIndex, "procedureid");
                        }
                    }

                }
                // Null tells Validate that every material row passed.
                return null;
            }
        }

        /// <summary>
        /// Applies only when MUnitRate is exactly 1, in which case Qty and MQty must match. For
        /// example, rate 1 with Qty 5 and MQty 4 fails with an mqty error, while any other rate
        /// passes. Returns null when there is no error.
        /// </summary>
        private List<ValidationResult> CheckQtyEq(TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack.SelfMadeMaterialBackBillDetailDto dto, int rowIndex)
        {
            if (dto.MUnitRate == 1 && dto.Qty != dto.MQty)
                return new List<ValidationResult>().AddGridMaterialError(string.Format("单据第{0}的物料换算率为1的情况下，数量必须相等！", rowIndex), rowIndex, "mqty");

            return null;
        }
    }
}
