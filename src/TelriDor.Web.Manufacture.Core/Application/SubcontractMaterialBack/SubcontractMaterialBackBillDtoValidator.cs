/*
 * Validates a subcontract material-return bill before it is saved. It returns the first failing
 * check as a list of ValidationResult, or null when every check passes. Validate runs the header
 * checks in a fixed order: branch, counterpart unit, inbound warehouse, handler, department and
 * business type. It then runs the finished-product row checks and the material row checks. The
 * sub-validators arrive through settable properties, while the context factory, the session and a
 * cached user configuration come through the constructor. Each check group opens its own database
 * context in a using block, so the context is disposed before the method returns.
 */
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Subcontract;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.Save;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack
{
    /// <summary>
    /// 委外加工退料单：此验证器需要进行业务验证。
    /// 产品线：中小企业产品线 <br />
    /// 产品模块：生产管理
    /// </summary>
    public class SubcontractMaterialBackBillDtoValidator : ValidatorBase
    {

        /// <summary>
        /// The validator properties are dereferenced in Validate and its helpers without null
        /// checks, so each one must be assigned before Validate is called.
        /// </summary>
        public IBillStypeValidator stypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public IBilSubcontractValidator subcontractValidator { get; set; }

        public IBillPTypeValidator PtypeValidator { get; set; }

        public IBillStockValidator KtypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillCargoValidator CargoValidator { get; set; }

        /// <summary>
        /// Each check group calls this factory to open a new context, rather than sharing one
        /// context across the whole validation.
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;

        private readonly ITelriDorSession session;

        /// <summary>
        /// 用户参数配置
        /// </summary>
        private Caches.UserconfigNameEntity userconfig;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SubcontractMaterialBackBillDtoValidator(ICacheDefineManager cacheManager, ITelriDorSession session, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
            // The user configuration is read once, here, for the given session. Validate later
            // reads only its Allowsubcontractinputreturnmaterial flag from this stored entity.
            userconfig = cacheManager.UserConfig(session);
        }

        /// <summary>
        /// 提取验证数据，返回第一个验证失败的结果
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            // A null target, or a target of any other type, returns null, which is the same result
            // a passing bill gives.
            var dto = target as SubcontractMaterialBackBillIndex_SaveDto;
            if (dto == null)
                return null;

            //分支机构验证
            var errors = stypeValidator
                    .Validate(dto.SID, dto.SFullName, "sid");
            // Each step returns as soon as it finds an error, so the caller only ever sees the
            // first failing check in this order.
            if (errors.HasError())
                return errors;

            //往来单位
            using (IDbContext context = dbConnectionFactory.Create())
            {
                // This validator needs an open context, and the using block disposes that context
                // right after the single check.
                var errorsRecieveBID = subcontractValidator.Validate(context, dto.DealBID, dto.DealBName);
                if (errorsRecieveBID.HasError())
                    return errorsRecieveBID;
            }


            #region 表头信息

            // The header warehouse is checked only when an ID greater than zero is given, so zero
            // or a negative ID skips the check entirely.
            if (dto.KInID > 0)
            {
                //验证拨入仓库
                var errorsKInID = KtypeValidator.Validate(dto.KInID, dto.SID, -1, dto.KInFullName, "kinid", "入库仓库", default(BillType));
                if (errorsKInID.HasError())
                    return errorsKInID;
            }


            //验证经手人
            var erroresEID = EtypeValidator.Validate(dto.EID, -1, dto.EFullName, "eid", "经手人");
            if (erroresEID.HasError())
                return erroresEID;

            //部门
            var erroresDID = DtypeValidator.Validate(dto.DID, dto.DFullName, "did");
            if (erroresDID.HasError())
                return erroresDID;



            //业务类型
            var errorsMemoStrcode = Web.BillPublicService.AppServices.CommonAppValidator.CheckBusinessType(dbConnectionFactory, dto.BillType, dto.OtherInOutType ?? 0, "otherinouttype");
            // A null OtherInOutType is turned into 0 before the business type check runs.
            if (errorsMemoStrcode.HasError())
                return errorsMemoStrcode;



            //继续验证产成品、物料明细
            if (!userconfig.Allowsubcontractinputreturnmaterial)
            {
                // ProductsValidate runs only while the Allowsubcontractinputreturnmaterial flag is
                // false. For example, when the flag is false the master-data checks on products
                // run, followed by ProductsValidateCheck; when it is true, only
                // ProductsValidateCheck and DetailsValidate run.
                var errorsProducts = ProductsValidate(dto);
                if (errorsProducts.HasError())
                    return errorsProducts;
            }

            var errorsProductsCheck = ProductsValidateCheck(dto);
            if (errorsProductsCheck.HasError())
                return errorsProductsCheck;


            var errorsDetails = DetailsValidate(dto);
            if (errorsDetails.HasError())
                return errorsDetails;
            #endregion

            return null;
        }




        /// <summary>
        /// Checks the structure of the product rows: they must be present, their
        /// RelativeProductRowID values must be unique, each must be linked to some material row,
        /// and each must pass the service-item, quantity and task-bill checks. An empty but
        /// non-null Products list skips the loop and passes.
        /// </summary>
        private List<ValidationResult> ProductsValidateCheck(SubcontractMaterialBackBillIndex_SaveDto target)
        {
            var results = new List<ValidationResult>();

            var Products = target.Products;
            if (Products == null)
                return results.AddGridProductError("请选择产成品相关明细数据", 1, "usercode");
            if (null == target.Details) return results.AddGridMaterialError("请选择物料相关明细数据", 1, "usercode");
            // Two product rows that share the same RelativeProductRowID, for example 3 and 3, form
            // a group of count 2, which is rejected here.
            if (Products.GroupBy(item => item.RelativeProductRowID).Where(item => item.Count() > 1).Count() > 0)
            {
                return results.AddError("产成品关联关系数据异常，请检查后重试！");
            }

            //检查保存的时候，是否关联物料
            List<int> ReferencedProductRowId = target.Details.Select(data => data.RelativeProductRowID).Distinct().ToList();

            // The context stays open for the whole loop, because the service-item lookup and the
            // task-bill queries both use it.
            using (var context = dbConnectionFactory.Create())
            {
                foreach (var item in Products)
                {
                    // __RowIndex starts at zero, so row index 0 is reported to the user as row 1.
                    var i = item.__RowIndex + 1;

                    // A product row passes only if some material row carries the same
                    // RelativeProductRowID. For example, products 1 and 2 with materials that
                    // reference only 1 fail at product 2. An empty Details list therefore fails at
                    // the first product.
                    if (!ReferencedProductRowId.Contains(item.RelativeProductRowID))
                    {
                        return results.AddGridProductError(string.Format("单据第{0}行产成品 [{1}] 没有关联的物料，请确认！", i, item.FullName), i, "usercode");
                    }

                    // A new CommonDomainValidator is built over the shared context for each row.
                    // Only negative quantities are rejected for products, so a zero quantity
                    // passes.
                    if (new CommonDomainValidator(context).IsServicePType(item.PID))
                        return results.AddError(string.Format("单据第{0}行产成品是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1, "usercode").WithGridProductBinder(item.__RowIndex + 1, "");
                    //数量必须大于0
                    if (item.Qty < 0)
                        return results.AddGridProductError(string.Format("产成品表体第{0}行商品数量不能为负数！", i), i, "qty");


                    // CheckFloatQty returns null when the row passes and returns a list when it
                    // fails. The binder then attaches the product row to that list.
                    var tempErrors = CommonAppValidator.CheckFloatQty(item, i, "产成品明细表体");
                    if (tempErrors != null)
                        return tempErrors.WithGridProductBinder(i, "");

                    // The task-bill checks run only for rows that were imported from a task bill,
                    // meaning rows with TaskBillID greater than zero.
                    if (item.TaskBillID > 0)
                    {
                        // The order header must exist with BillType 801, be audited (IfAudit=1)
                        // and not be stopped (IsStop=0).
                        const string sql = @"SELECT * FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberId=@BillNumberId AND BillType=801 AND IfAudit=1 AND IsStop=0";
                        var result = context.SelectFirstRow(sql, new { BillNumberID = item.TaskBillNumberID });
                        if (result == null)
                        {
                            // These task-bill errors use row index -1 and start a fresh list
                            // instead of using results.
                            return new List<ValidationResult>().AddGridProductError("调入的委外加工任务单【" + item.TaskBillCode + "】不存在或不是审核状态，请重新引入单据再保存！", -1);
                        }

                        const string sqlpro = @"SELECT * FROM dbo.Bill_SubcontractTaskBill_Product WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID";
                        // The product line is located by three values together: bill number, bill
                        // type and line ID.
                        var resultpro = context.SelectFirstRow(sqlpro, new { BillNumberID = item.TaskBillNumberID, BillType = item.TaskBillType, ID = item.TaskBillID });
                        if (resultpro == null)
                        {
                            return new List<ValidationResult>().AddGridProductError("调入的委外加工任务单【" + item.TaskBillCode + "】【" + item.FullName + "】不存在，请重新引入单据再保存！", -1);
                        }
                        // The isstop column is converted to Int64, and a value of 1 marks the line
                        // as stopped.
                        if (Convert.ToInt64(resultpro["isstop"]) == 1)
                        {
                            return new List<ValidationResult>().AddGridProductError("调入的委外加工任务单【" + item.TaskBillCode + "】【" + item.FullName + "】明细已中止，不能保存！", -1);
                        }
                    }
                }

            }





            // Null is returned when every product row passes, including the case where Products is
            // empty.
            return null;
        }

        /// <summary>
        ///产成品的明细验证 
        /// </summary>
        private List<ValidationResult> ProductsValidate(SubcontractMaterialBackBillIndex_SaveDto target)
        {
            // Checks each product row against product master data: the row must exist, must not be
            // deleted, must have Sonnum equal to zero, must not be a service item, must use an
            // accepted costing method, and must have a code, a subcontract type, a non-negative
            // quantity and valid decimal places.
            var results = new List<ValidationResult>();

            var products = target.Products;
            if (products == null || products.Count == 0)
                return new List<ValidationResult>().AddGridProductError("请选择产成品相关明细数据", 1, "usercode");

            // Only positive PIDs are sent for lookup. A row with PID 0 is not looked up, so it
            // fails the ContainsKey check below.
            var pids = products.Select(selector => selector.PID).Where(pre => pre > 0).ToList();

            using (var context = dbConnectionFactory.Create())
            {
                var validProducts = PtypeValidator.Validate(context, pids);
                // If none of the PIDs resolves to a valid product, one error is reported at row 1.
                if (validProducts == null || validProducts.Count <= 0)
                    return new List<ValidationResult>().AddGridProductError("请选择一个有效的产成品", 1, "usercode");

                // The dictionary lets each row find its product entity by PID.
                var validProductsDic = validProducts.ToDictionary(key => key.Pid);

                foreach (var item in products)
                {
                    var i = item.__RowIndex + 1;


                    //商品不能为空
                    if (!validProductsDic.ContainsKey(item.PID))
                        return new List<ValidationResult>().AddGridProductError(
                            string.Format("单据第{0}请选择产成品！",
                                          i), i, "usercode");

                    // An entity that is Deleted, or whose Sonnum is greater than zero, is rejected
                    // as an invalid product.
                    var ptypeEntity = validProductsDic[item.PID];
                    //商品不存在
                    if (ptypeEntity.Deleted || ptypeEntity.Sonnum > 0)
                        return results.AddGridProductError(
                            string.Format("单据第{0}行产成品 [{1}] 不是一个有效的产成品！",
                                          i, item.FullName), i, "usercode");

                    if (new CommonDomainValidator(context).IsServicePType(item.PID))
                        return results.AddError(string.Format("单据第{0}行产成品是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1, "usercode").WithGridProductBinder(item.__RowIndex + 1, "");

                    //成本算法必须是加权或全月
                    var checkResult = PtypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(validProducts, item.PID);
                    // A non-empty result means the costing method is not accepted for this
                    // product. The first entry of that result is shown in the message.
                    if (checkResult.Count > 0)
                        return new List<ValidationResult>().AddGridProductError(
                            string.Format("单据第{0}行产成品【{1}】的成本算法不是移动加权或全月平均！", i.ToString(), checkResult.FirstOrDefault()),
                            i, "usercode");

                    //商品不能为空
                    string msg = string.Format("产成品表体第{0}行商品没有填写", item.__RowIndex + 1);
                    // The msg prefix is reused for both the missing-code error and the
                    // missing-subcontract-type error.
                    if (string.IsNullOrEmpty(item.UserCode)) return results.AddGridProductError(msg + "商品！", i, "usercode");

                    // 加工类型为空的情况下，
                    if (item.SubcontractType == (int)TaskBuildType.None)
                        return results.AddGridProductError(msg + "加工类型！", i, "subcontracttype");

                    //数量必须大于0
                    if (item.Qty < 0)
                        return results.AddGridProductError(
                            string.Format("产成品表体第{0}行商品数量不能为负数！",
                                          i), i, "qty");


                    //小数点验证
                    var tempErrors = CommonAppValidator.CheckFloatQty(item, i, "产成品明细表体");
                    // The decimal-place check runs last, after the sign check.
                    if (tempErrors != null)
                        return tempErrors.WithGridProductBinder(i, "");



                }


            }





            // Null is returned only after every product row has passed.
            return null;
        }

        /// <summary>
        ///物料的明细验证 
        /// </summary>
        private List<ValidationResult> DetailsValidate(SubcontractMaterialBackBillIndex_SaveDto target)
        {
            // Checks each material row in sequence: master data, service item, subcontract type,
            // costing method, main and auxiliary units, warehouse, cargo location, batch number,
            // free item, dates, quantities, unit-rate equality, decimal places and serial
            // tracking.
            var results = new List<ValidationResult>();

            var details = target.Details;
            if (details == null || details.Count == 0)
                return new List<ValidationResult>().AddGridMaterialError("请选择物料相关明细数据", 1, "usercode");

            // As with products, a PID of 0 is left out of the lookup, so that row fails the
            // ContainsKey check below.
            var pids = details.Select(selector => selector.PID).Where(pre => pre > 0).ToList();

            using (var context = dbConnectionFactory.Create())
            {
                var validProducts = PtypeValidator.Validate(context, pids);
                if (validProducts == null || validProducts.Count <= 0)
                    return new List<ValidationResult>().AddGridMaterialError("请选择一个有效的物料", 1, "usercode");

                // Each row looks up its material entity by PID through this dictionary.
                var validProductsDic = validProducts.ToDictionary(key => key.Pid);

                foreach (var item in details)
                {
                    var i = item.__RowIndex + 1;



                    // This msg prefix is used only by the subcontract-type error below.
                    string msg = string.Format("物料表体第{0}行商品没有填写", item.__RowIndex + 1);



                    //物料不能为空
                    if (!validProductsDic.ContainsKey(item.PID))
                        return new List<ValidationResult>().AddGridMaterialError(
                            string.Format("单据第{0}请选择物料！",
                                          i), i, "usercode");

                    if (new CommonDomainValidator(context).IsServicePType(item.PID))
                        return results.AddError(string.Format("单据第{0}行物料是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1, "usercode").WithGridMaterialBinder(item.__RowIndex + 1, "");
                    // 加工类型为空的情况下，
                    if (item.SubcontractType == (int)TaskBuildType.None)
                        return results.AddGridMaterialError(msg + "加工类型！", i, "subcontracttype");


                    //成本算法必须是加权或全月
                    var checkResult = PtypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(validProducts, item.PID);
                    if (checkResult.Count > 0)
                        return new List<ValidationResult>().AddGridMaterialError(
                            string.Format("单据第{0}行物料【{1}】的成本算法不是移动加权或全月平均！", i.ToString(), checkResult.FirstOrDefault()),
                            i, "usercode");

                    //主数量单位验证
                    var invokeUnitResults = CommonAppValidator.CheckUnit(context, item.PID,
                        item.UID, item.__RowIndex + 1, item.FullName, "usercode", false).WithGridMaterialBinder(item.__RowIndex + 1, "");
                    // The main unit check validates UID against the material's PID.
                    if (invokeUnitResults.HasError())
                        return invokeUnitResults;



                    //辅数量单位验证
                    var asscessoryUnitResults = CommonAppValidator.CheckUnit(context, item.PID,
                      item.MUID, item.__RowIndex + 1, item.FullName, "usercode", false, false).WithGridMaterialBinder(item.__RowIndex + 1, "");
                    // The same check is applied to MUID, with one extra false argument.
                    if (asscessoryUnitResults.HasError())
                        return asscessoryUnitResults;

                    //仓库验证
                    var stockResults = KtypeValidator.Validate(context, item.KID, target.SID, item.__RowIndex + 1, item.KFullName, "kid", "出库仓库")
                        .WithGridMaterialBinder(item.__RowIndex + 1, "");
                    if (stockResults.HasError())
                        return stockResults;

                    //验证货位
                    var cargoResult = CargoValidator.Validate(item.CargoID, item.__RowIndex + 1,
                    item.KID, item.CargoFullName, "cargoid", "货位").WithGridMaterialBinder(item.__RowIndex + 1, "");
                    // The cargo location is validated against the row's own warehouse KID.
                    if (cargoResult.HasError())
                        return cargoResult;

                    //批号验证
                    var goodsNumberResults = CommonAppValidator.CheckGoodsNumber(dbConnectionFactory, target.Draft, item.PID, item.CostingMethod, item.GoodsNumber, i, item.FullName, "goodsnumber", false)
                        .WithGridMaterialBinder(i, "");
                    // The batch check takes the context factory rather than the shared context,
                    // and uses the bill's Draft flag.
                    if (goodsNumberResults.HasError())
                        return goodsNumberResults;

                    //自由项验证
                    var freeItemResults = CommonAppValidator.CheckFreeItem(context, item.PID, item.ItemID, i, item.FullName, "itemid")
                        .WithGridMaterialBinder(i, "");
                    if (freeItemResults.HasError())
                        return freeItemResults;

                    //生产日期验证
                    var produceDateResults = CommonAppValidator.CheckProducedateValidate(item.CostingMethod, item.ProduceDate, i, item.FullName, "producedate")
                        .WithGridMaterialBinder(i, "");
                    if (produceDateResults.HasError())
                        return produceDateResults;

                    //有效期验证
                    var validDateResults = CommonAppValidator.CheckValiddateValidate(item.CostingMethod, item.ValidDate, i, item.FullName, "validdate")
                        .WithGridMaterialBinder(i, "");
                    if (validDateResults.HasError())
                        return validDateResults;

                    // Zero checks run before negative checks. For example, a row with MQty 0 and
                    // Qty -1 reports the missing MQty first.
                    if (item.MQty == 0)
                        return results.AddGridMaterialError(string.Format("单据第{0}行请填入退料数量！", item.__RowIndex + 1), item.__RowIndex + 1, "mqty");

                    if (item.Qty == 0)
                        return results.AddGridMaterialError(
                              string.Format("单据第{0}行没有填写退料数量！",
                                            i), i, "qty").WithGridMaterialBinder(i, "");

                    if (item.MQty < 0)
                        return results.AddGridMaterialError(
                              string.Format("物料品表体第{0}行商品退料数量不能为负数！",
                                            i), i, "mqty").WithGridMaterialBinder(i, "");

                    // Only after the zero and negative checks does the unit-rate equality check
                    // run.
                    if (item.Qty < 0)
                        return results.AddGridMaterialError(
                              string.Format("物料品表体第{0}行商品退料数量不能为负数！",
                                            i), i, "qty").WithGridMaterialBinder(i, "");
                    // CheckQtyEq returns null when the quantities are consistent, so a non-null
                    // result ends the validation.
                    var checkError = CheckQtyEq(item, i);
                    if (checkError != null)
                        return checkError;
                    //小数点验证
                    var tempErrors = CommonAppValidator.CheckFloatQty(item, i, "物料明细表体");
                    if (tempErrors != null)
                        return tempErrors.WithGridMaterialBinder(i, "");

                    //序列号跟踪验证
                    var isSameUnit = item.MUID == item.UID;
                    // The serial check receives Qty together with isSameUnit, which is true only
                    // when MUID equals UID.
                    var serialResults = CommonAppValidator.CheckSeriaDetails(context, target.Draft, target.BillType, item.PID, item.FullName, item.Serial, item.__RowIndex + 1, isSameUnit, item.Qty, false, false, false).WithGridMaterialBinder(item.__RowIndex + 1, "");
                    if (serialResults.HasError())
                        return serialResults;
                }


            }


            // Null is returned only after every material row has passed every check.
            return null;
        }
        private List<ValidationResult> CheckQtyEq(SubcontractMaterialBackBill_Material_SaveDto dto, int rowIndex)
        {
            // The equality rule applies only when MUnitRate is exactly 1. For example, rate 1 with
            // Qty 5 and MQty 4 fails on mqty, while rate 2 skips the comparison and returns null.
            if (dto.MUnitRate == 1)
            {
                if (dto.Qty != dto.MQty)
                    return new List<ValidationResult>().AddGridMaterialError(
                        string.Format("单据第{0}的物料换算率为1的情况下，数量必须相等！", rowIndex), rowIndex, "mqty");
            }

            return null;
        }
    }
}
