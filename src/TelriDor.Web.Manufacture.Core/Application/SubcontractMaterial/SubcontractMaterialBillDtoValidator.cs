/*
 * Validates a subcontract material-issue bill before it is saved, taking the save DTO and
 * returning the first error found or null when every check passes. Validate checks the header
 * fields in a fixed order: bill type, the dealing unit through the subcontract validator, the
 * out-stock, the handler, the staff member and then the business type. It then checks the product
 * grid and the material grid through the private helpers, each of which opens its own connection
 * from the shared factory. Each step returns at once on failure, so later checks never run and
 * only one error is reported per call. The validators held in properties are used without null
 * checks, so they must be assigned before Validate is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CommonModules.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.Save;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Subcontract;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial
{
    /// <summary>
    /// 委外加工发料单服务验证器
    /// </summary>
    public class SubcontractMaterialBillDtoValidator : ValidatorBase
    {
        /// <summary>
        /// 单据类型验证器
        /// </summary>
        public Web.CommonModules.Validation.Stype.IBillStypeValidator stypeValidator { get; set; }
        /// <summary>
        /// 往来单位验证器
        /// </summary>
        public Web.CommonModules.Validation.Btype.IBillBTypeValidator BtypeValidator { get; set; }
        /// <summary>
        /// 商品档案验证器
        /// </summary>
        public Web.CommonModules.Validation.Ptype.IBillPTypeValidator PtypeValidator { get; set; }
        /// <summary>
        /// 仓库验证器
        /// </summary>
        public Web.CommonModules.Validation.Stock.IBillStockValidator KtypeValidator { get; set; }
        /// <summary>
        /// 人员验证器
        /// </summary>
        public Web.CommonModules.Validation.Etype.IBillETypeValidator EtypeValidator { get; set; }
        /// <summary>
        /// 职员验证器
        /// </summary>
        public Web.CommonModules.Validation.Dtype.IBillDTypeValidator DtypeValidator { get; set; }
        /// <summary>
        /// 货位验证器
        /// </summary>
        public Web.CommonModules.Validation.Cargo.IBillCargoValidator CargoValidator { get; set; }
        /// <summary>
        /// 委外加工任务单验证
        /// </summary>
        public Web.CommonModules.Validation.Subcontract.IBilSubcontractValidator subcontractValidator { get; set; }
        /// <summary>
        /// Factory for database connections. Each check that needs the database opens and disposes
        /// its own connection rather than sharing one across the whole validation.
        /// </summary>
        IDbContextFactory dbConnectionFactory;
        /// <summary>
        /// Session the user configuration is read for. It is kept after the constructor reads it.
        /// </summary>
        private readonly ITelriDorSession session;

        /// <summary>
        /// The user configuration is read from the cache once here. A settings change made after
        /// construction is not seen by this instance.
        /// </summary>
        public SubcontractMaterialBillDtoValidator(ICacheDefineManager cacheManager, ITelriDorSession session, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
            userconfig = cacheManager.UserConfig(session);
        }
        /// <summary>
        /// 用户基础参数配置
        /// </summary>
        private UserconfigNameEntity userconfig;

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            // A target that is not the save DTO, including null, produces null, so nothing is
            // reported for it.
            var data = target as SubcontractMaterialBillIndex_SaveDto;
            if (null == data) return null;

            // The bill-type check runs first. Its failure ends validation before any database
            // connection is opened.
            var stypeCheckResult = stypeValidator.Validate(data.SID, data.SFullName, "sid");
            if (stypeCheckResult.HasError()) return stypeCheckResult;

            // The connection is used only for the dealing-unit check and is disposed as soon as
            // that check finishes.
            using (var dbConnnect = dbConnectionFactory.Create())
            {
                var conNumberCheckResult = subcontractValidator.Validate(dbConnnect, data.DealBID, data.DealBName);
                if (conNumberCheckResult.HasError()) return conNumberCheckResult;
            }

            // The header out-stock is optional: it is checked only when KOutID is positive. The -1
            // passed as the row index marks the error as belonging to the header rather than to a
            // grid row.
            if (data.KOutID > 0)//出庫仓库
            {
                var koutidCheckResult = KtypeValidator.Validate(data.KOutID, data.SID, -1, data.KOutFullName, "koutid", "出库仓库", Web.Models.BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE);
                if (koutidCheckResult.HasError()) return koutidCheckResult;
            }
            // The handler and staff checks always run, even when their IDs are zero. What an empty
            // value means is left to those validators.
            var eidCheckResult = EtypeValidator.Validate(data.EID, -1, data.EFullName, "eid", "经手人");//经手人
            if (eidCheckResult.HasError()) return eidCheckResult;
            var didCheckResult = DtypeValidator.Validate(data.DID, data.DFullName, "did");//职员验证
            if (didCheckResult.HasError()) return didCheckResult;


            //验证业务类型
            var otherInoutTypeCheckResult = Web.BillPublicService.AppServices.CommonAppValidator.CheckBusinessType(dbConnectionFactory, data.BillType, data.OtherInOutType ?? 0, "otherinouttype");
            // In the business-type check above, a null OtherInOutType is passed as 0.
            if (otherInoutTypeCheckResult.HasError()) return otherInoutTypeCheckResult;

            // The product master-data checks in ProductsValidate run only when
            // Allowsubcontractinputmaterial is false. ProductsValidateCheck below runs in every
            // case.
            if (!userconfig.Allowsubcontractinputmaterial)
            {
                //验证产成品明细
                var ptypsCheckResult = ProductsValidate(data);
                if (ptypsCheckResult.HasError()) return ptypsCheckResult;
            }

            //验证产成品明细
            var ptypsCheckResult1 = ProductsValidateCheck(data);
            // ProductsValidateCheck runs after ProductsValidate. When ProductsValidate has run, an
            // empty product list has already been rejected.
            if (ptypsCheckResult1.HasError()) return ptypsCheckResult1;

            //验证明细
            var detailCheckResult = DetailsValidate(data);
            // Material rows are checked last, so a header or product error hides any material
            // errors.
            if (detailCheckResult.HasError()) return detailCheckResult;

            // Null, not an empty list, signals success from this method.
            return null;
        }

        /// <summary>
        /// 产成品外加工关联效验
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> ProductsValidateCheck(SubcontractMaterialBillIndex_SaveDto target)
        {
            // Checks how product rows link to material rows and whether the referenced subcontract
            // task bills are still valid. It returns null on success.
            var result = new List<ValidationResult>();
            var ptypes = target.Products;
            // Only a null grid is rejected here. An empty product list passes, because the loop
            // below has nothing to check.
            if (null == ptypes) return result.AddGridProductError("请选择产成品相关明细数据", 1, "usercode");
            if (null == target.Details) return result.AddGridMaterialError("请选择物料相关明细数据", 1, "usercode");

            // Counts how many RelativeProductRowID values are shared by more than one product.
            // Example: products linked as 5, 5 and 7 form one group with two members, so the count
            // is 1 and the bill is rejected.
            var productRepeat = ptypes.GroupBy(item => item.RelativeProductRowID).Where(item => item.Count() > 1).Count();
            // 重复的外加工产成品
            if (productRepeat > 0)
            {
                return result.AddError("产成品关联关系数据异常，请检查后重试！");
            }

            // Collects the distinct product links used by the material rows. Each product must
            // appear here, meaning it has at least one material. Example: products 5 and 7 with
            // materials linked only to 5 make product 7 fail.
            var relativePids = target.Details.Select(data => data.RelativeProductRowID).Distinct().ToList();
            using (IDbContext db = dbConnectionFactory.Create())
            {
                foreach (var item in ptypes)
                {
                    // Converts the row index to a one-based number for messages and grid binding.
                    // Example: __RowIndex 0 is reported as row 1.
                    int index = item.__RowIndex + 1;

                    // 相关联产成品绑定错误
                    if (!relativePids.Contains(item.RelativeProductRowID))
                    {
                        return result.AddGridProductError(string.Format("单据第{0}行产成品 [{1}] 没有关联的物料，请确认！", index, item.FullName), index, "usercode");
                    }
                    if (item.Qty < 0)
                    {
                        return result.AddGridProductError(string.Format("产成品表体第{0}行商品数量不能为负数！", index), index, "qty");
                    }
                    // CheckFloatQty returns null when the quantity passes. Otherwise the error is
                    // bound to this product row.
                    var floatQtyCheckResult = CommonAppValidator.CheckFloatQty(item, index, "产成品明细表体");
                    if (floatQtyCheckResult != null) return floatQtyCheckResult.WithGridProductBinder(index);

                    // Only rows that reference a task-bill line, with TaskBillID greater than
                    // zero, are checked against the database.
                    if (item.TaskBillID > 0)
                    {
                        // The header must exist under this bill number with BillType 801, be
                        // audited, and not be stopped.
                        var taskBillSql = @"SELECT * FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberId=@BillNumberId AND BillType=801 AND IfAudit=1 AND IsStop=0";
                        var orderBill = db.SelectFirstRow(taskBillSql, new { BillNumberId = item.TaskBillNumberID });
                        if (null == orderBill)
                        {
                            // These task-bill errors pass -1 and an empty field, so they are not
                            // tied to a specific grid cell.
                            return new List<ValidationResult>().AddGridProductError(@"调入的委外加工任务单【" + item.TaskBillCode + @"】不存在或不是审核状态，请重新引入单据再保存！", -1, "");
                        }

                        // The header query is not enough: the referenced product line must also
                        // exist under the task bill's number, type and line ID.
                        var orderBillProductSql = @"SELECT * FROM dbo.Bill_SubcontractTaskBill_Product WHERE BillNumberId=@BillNumberId AND BillType=@BillType AND ID=@ID";
                        var orderBillProduct = db.SelectFirstRow(orderBillProductSql, new { BillNumberId = item.TaskBillNumberID, BillType = item.TaskBillType, ID = item.TaskBillID });
                        if (null == orderBillProduct)
                        {
                            return new List<ValidationResult>().AddGridProductError(@"调入的委外加工任务单【" + orderBill["billcode"] + @"】【" + item.FullName + @"】不存在，请重新引入单据再保存！", -1, "");
                        }
                        // A line that exists but is stopped is still rejected, even though its
                        // header is active.
                        if (Convert.ToInt64(orderBillProduct["isstop"]) == 1)
                        {
                            return new List<ValidationResult>().AddGridProductError(@"调入的委外加工任务单【" + orderBill["billcode"] + @"】【" + item.FullName + @"】明细已中止，不能保存！", -1, "");
                        }
                    }
                }
            }
            // Null means every product row passed its link and task-bill checks.
            return null;
        }

        /// <summary>
        /// 产成品验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> ProductsValidate(SubcontractMaterialBillIndex_SaveDto target)
        {
            // Checks each product row against the product master data. It runs only when the
            // configuration disallows subcontract input material.
            var result = new List<ValidationResult>();
            var ptypes = target.Products;
            // Unlike ProductsValidateCheck, this method rejects both a null and an empty product
            // list.
            if (null == ptypes || ptypes.Count == 0)
            {
                return new List<ValidationResult>().AddGridProductError("请选择产成品相关明细数据", 1, "usercode");
            }
            // Only positive PIDs are looked up. A row with PID 0 or less is absent from the
            // dictionary and fails the lookup check below.
            var pids = ptypes.Select(selector => selector.PID).Where(pre => pre > 0).ToList();
            using (var db = dbConnectionFactory.Create())
            {
                var ptypeEntities = this.PtypeValidator.Validate(db, pids);
                // If none of the PIDs resolves to a product, a single error bound to row 1 is
                // returned before any row is examined.
                if (ptypeEntities == null || ptypeEntities.Count <= 0) return new List<ValidationResult>().AddGridProductError("请选择一个有效的产成品", 1, "usercode");

                // A dictionary keyed by Pid lets each row find its product entity directly.
                var entityDic = ptypeEntities.ToDictionary(key => key.Pid);
                //商品校验
                foreach (var item in ptypes)
                {
                    int index = item.__RowIndex + 1;
                    if (!entityDic.ContainsKey(item.PID))
                    {
                        return new List<ValidationResult>().AddGridProductError(string.Format("单据第{0}请选择产成品！", index), index, "usercode");
                    }
                    // A new CommonDomainValidator is created for each row on the open connection
                    // to reject service products.
                    if (new CommonDomainValidator(db).IsServicePType(item.PID))//服务商品不能选
                    {
                        return result.AddError(string.Format("单据第{0}行产成品是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1, "usercode").WithGridProductBinder(item.__RowIndex + 1);
                    }
                    // The cost-method check covers the whole entity list but is asked about this
                    // row's PID. A non-empty result holds a name, and its first entry is used in
                    // the message.
                    var weightedAVEAndAVECheckResult = PtypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(ptypeEntities, item.PID);
                    if (weightedAVEAndAVECheckResult.Count > 0)//选物料中出现成本算法不是移动加权或全月平均，返回验证错误
                    {
                        return new List<ValidationResult>().AddGridProductError("单据第{0}行产成品【{1}】的成本算法不是移动加权或全月平均！".FormatString(new string[] { index.ToString(), weightedAVEAndAVECheckResult.FirstOrDefault() }), index, "usercode");
                    }
                    var ptype = entityDic[item.PID];
                    // Deleted products and products with child products (Sonnum greater than zero)
                    // cannot be used as a product row.
                    if (ptype.Deleted || ptype.Sonnum > 0)// 已被删除的商品 || 有子商品的商品
                    {
                        return result.AddGridProductError(string.Format("单据第{0}行产成品 [{1}] 不是一个有效的产成品！", index, item.FullName), index, "usercode");
                    }

                    // Shared message prefix for the required-field errors below. Each error points
                    // the grid at the field that is missing.
                    string required = string.Format(@"产成品表体第{0}行商品没有填写", index);
                    if (string.IsNullOrEmpty(item.UserCode))
                    {
                        return result.AddGridProductError(required + @"商品！", index, "usercode");
                    }
                    // A SubcontractType of zero counts as unset. A zero quantity passes, because
                    // only negative quantities are rejected.
                    if (item.SubcontractType == 0)
                    {
                        return result.AddGridProductError(required + @"加工类型！", index, "subcontracttype");
                    }
                    if (item.Qty < 0)
                    {
                        return result.AddGridProductError(string.Format("产成品表体第{0}行商品数量不能为负数！", index), index, "qty");
                    }

                    var floatQtyCheckResult = CommonAppValidator.CheckFloatQty(item, index, "产成品明细表体");
                    if (floatQtyCheckResult != null) return floatQtyCheckResult.WithGridProductBinder(index);
                }
            }
            return null;
        }

        /// <summary>
        /// 物料验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> DetailsValidate(SubcontractMaterialBillIndex_SaveDto target)
        {
            // Checks each material row in a fixed sequence: the product itself, units, stock,
            // cargo location, batch number, free item, dates, quantities and serial numbers. The
            // first failure is returned, bound to its row.
            var result = new List<ValidationResult>();
            var details = target.Details;
            if (null == details || details.Count == 0)
            {
                return new List<ValidationResult>().AddGridMaterialError("请选择物料相关明细数据", 1, "usercode");
            }
            // As for products, only positive PIDs are resolved. A row with an unresolved PID fails
            // the dictionary check.
            var pids = details.Select(selector => selector.PID).Where(pre => pre > 0).ToList();
            using (var db = dbConnectionFactory.Create())
            {
                var ptypeEntities = this.PtypeValidator.Validate(db, pids);
                if (ptypeEntities == null || ptypeEntities.Count <= 0) return new List<ValidationResult>().AddGridMaterialError("请选择一个有效的物料", 1, "usercode");

                var entityDic = ptypeEntities.ToDictionary(key => key.Pid);
                //商品校验
                foreach (var item in details)
                {
                    int index = item.__RowIndex + 1;
                    string required = string.Format(@"物料表体第{0}行商品没有填写", index);
                    if (!entityDic.ContainsKey(item.PID))
                    {
                        return new List<ValidationResult>().AddGridMaterialError(string.Format("单据第{0}请选择物料！", index), index, "usercode");
                    }
                    // Service products are rejected here before the deleted and parent-product
                    // checks, whereas the product grid runs the cost-method check before its own
                    // deleted and parent-product check.
                    if (new CommonDomainValidator(db).IsServicePType(item.PID))//服务商品不能选
                    {
                        return result.AddError(string.Format("单据第{0}行物料是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1, "usercode").WithGridMaterialBinder(item.__RowIndex + 1);
                    }
                    var ptype = entityDic[item.PID];
                    if (ptype.Deleted || ptype.Sonnum > 0)// 已被删除的商品 || 有子商品的商品
                    {
                        return new List<ValidationResult>().AddGridMaterialError(string.Format("单据第{0}行物料 [{1}] 不是一个有效的物料！", index, item.FullName), index, "usercode");
                    }
                    var weightedAVEAndAVECheckResult = PtypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(ptypeEntities, item.PID);
                    if (weightedAVEAndAVECheckResult.Count > 0)//选物料中出现成本算法不是移动加权或全月平均，返回验证错误
                    {
                        return new List<ValidationResult>().AddGridMaterialError("单据第{0}行物料【{1}】的成本算法不是移动加权或全月平均！".FormatString(new string[] { index.ToString(), weightedAVEAndAVECheckResult.FirstOrDefault() }), index, "usercode");
                    }
                    if (item.SubcontractType == 0)
                    {
                        return result.AddGridMaterialError(required + @"加工类型！", index, "subcontracttype");
                    }
                    //单位验证
                    var muidCheckResult = CommonAppValidator.CheckUnit(db, item.PID, item.UID, index, item.FullName, "usercode", false, true).WithGridMaterialBinder(index);
                    if (muidCheckResult.HasError()) return muidCheckResult;
                    var ummuidCheckResult = CommonAppValidator.CheckUnit(db, item.PID, item.MUID, index, item.FullName, "usercode", false, false).WithGridMaterialBinder(index);
                    if (ummuidCheckResult.HasError()) return ummuidCheckResult;
                    //仓库验证
                    var kidCheckResult = KtypeValidator.Validate(db, item.KID, target.SID, index, item.KFullName, "kid", "出库仓库", Web.Models.BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE).WithGridMaterialBinder(index);
                    if (kidCheckResult.HasError()) return kidCheckResult;
                    //货位验证
                    var cargoidCheckResult = CargoValidator.Validate(item.CargoID, index, item.KID, item.CargoFullName, "cargoid", "货位").WithGridMaterialBinder(index);
                    if (cargoidCheckResult.HasError()) return cargoidCheckResult;

                    //批号管理商品，验证批次有效性
                    var goodsNumbertyCheckResult = CommonAppValidator.CheckGoodsNumber(dbConnectionFactory, target.Draft, item.PID, item.CostingMethod, item.GoodsNumber, index, item.FullName, "goodsnumber", false).WithGridMaterialBinder(index);
                    if (goodsNumbertyCheckResult.HasError()) return goodsNumbertyCheckResult;
                    //验证自由项
                    var itemidCheckResult = CommonAppValidator.CheckFreeItem(db, item.PID, item.ItemID, index, item.FullName, "itemid").WithGridMaterialBinder(index);
                    if (itemidCheckResult.HasError()) return itemidCheckResult;
                    //验证生产日期
                    var producedateCheckResult = CommonAppValidator.CheckProducedateValidate(item.CostingMethod, item.ProduceDate, index, item.FullName, "producedate").WithGridMaterialBinder(index);
                    if (producedateCheckResult.HasError()) return producedateCheckResult;
                    //验证失效日期  
                    var validdateCheckResult = CommonAppValidator.CheckValiddateValidate(item.CostingMethod, item.ValidDate, index, item.FullName, "validdate").WithGridMaterialBinder(index);
                    if (validdateCheckResult.HasError()) return validdateCheckResult;

                    //验证数量
                    if (item.MQty == 0)
                    {
                        return result.AddGridMaterialError(string.Format(@"物料明细表体第{0}行没有填写发料数量！", index), index, "mqty").WithGridMaterialBinder(index);
                    }

                    if (item.Qty == 0)
                    {
                        return result.AddGridMaterialError(string.Format(@"物料明细表体第{0}行没有填写发料数量！", index), index, "qty").WithGridMaterialBinder(index);
                    }
                    if (item.MQty < 0)
                    {
                        return result.AddGridMaterialError(string.Format("物料明细表体第{0}行商品发料数量不能为负数！", index), index, "mqty").WithGridMaterialBinder(index);
                    }
                    if (item.Qty < 0)
                    {
                        return result.AddGridMaterialError(string.Format("物料明细表体第{0}行商品发料数量不能为负数！", index), index, "qty").WithGridMaterialBinder(index);
                    }

                    // Runs only after both quantities are known to be positive.
                    var qtyCheckResult = CheckQtyEq(item, index);
                    if (qtyCheckResult != null) return qtyCheckResult;

                    //浮点数校验
                    var floatQtyCheckResult = CommonAppValidator.CheckFloatQty(item, index, "物料明细表体");
                    if (floatQtyCheckResult != null) return floatQtyCheckResult.WithGridMaterialBinder(index);
                    //序列号验证
                    bool isqty = false;
                    // isqty is true when the main unit and the unit match. It is passed to the
                    // serial-number check together with Qty.
                    isqty = item.MUID == item.UID ? true : false;
                    var serialCheckResult = CommonAppValidator.CheckSeriaDetails(db, target.Draft, target.BillType, item.PID, item.FullName, item.Serial, index, isqty, item.Qty, false, false, false).WithGridMaterialBinder(index);
                    if (serialCheckResult.HasError()) return serialCheckResult;
                }
            }
            // Null means every material row passed.
            return null;
        }

        /// <summary>
        /// 换算率为1的数量验证
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private List<ValidationResult> CheckQtyEq(SubcontractMaterialBill_Material_SaveDto dto, int rowIndex)
        {
            // Applies only when the rate is exactly 1. Example: a rate of 1 with Qty 5 and MQty 4
            // fails on the mqty field, while a rate of 2 skips the check.
            if ((dto.MUnitRate == 1) && (dto.Qty != dto.MQty))
                return new List<ValidationResult>().AddGridMaterialError(string.Format("单据第{0}的物料换算率为1的情况下，数量必须相等！", rowIndex), rowIndex, "mqty");
            return null;
        }
    }
}
