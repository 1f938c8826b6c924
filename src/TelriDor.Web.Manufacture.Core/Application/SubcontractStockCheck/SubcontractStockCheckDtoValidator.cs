/*
 * Checks a subcontract stock check save request before it is stored and returns the first error
 * found as a list of ValidationResult. Validate first refuses a bill whose stored isdone is 1,
 * then checks the outsourcing unit, the handler and the branch through injected validators, then
 * every row through DetailsValidate, and hands over to base.Validate only when all of these pass.
 * DetailsValidate opens one database context and shares it across all rows and checks, returning
 * at the first error so later rows are never examined. The validator properties must be assigned
 * before Validate runs, as it calls them directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Core.Common.Validation;
namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck
{
    /// <summary>
    /// The validator named by the header DTO's Validator attribute; Validate is its entry point.
    /// </summary>
    public class SubcontractStockCheckDtoValidator : ValidatorBase
    {
        #region Validator

        /// <summary>
        /// Each context created from this factory is disposed at the end of its using block, one
        /// for the done-check and one for the whole row pass.
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;

        public Web.CommonModules.Validation.Stype.IBillStypeValidator stypeValidator { get; set; }
        public Web.CommonModules.Validation.wtype.IBillWtypeValidator wtypeValidator { get; set; }
        public Web.CommonModules.Validation.Btype.IBillBTypeValidator btypeValidator { get; set; }
        public Web.CommonModules.Validation.Ptype.IBillPTypeValidator ptypeValidator { get; set; }
        public Web.CommonModules.Validation.Cargo.IBillCargoValidator CargoValidator { get; set; }
        public Web.CommonModules.Validation.Stock.IBillStockValidator StockValidator { get; set; }
        public Web.CommonModules.Validation.Etype.IBillETypeValidator EtypeValidator { get; set; }
        public Web.CommonModules.Validation.Dtype.IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// Only the context factory is kept; the validators arrive through the properties instead.
        /// </summary>
        public SubcontractStockCheckDtoValidator(ICacheDefineManager cacheManager, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            var t = target as SubcontractStockCheckBillIndex_SaveDto;
            // A BillNumberID of zero or more is treated as an existing bill, whose stored isdone
            // for that number and bill type decides whether it may still be saved.
            if (t.BillNumberID >= 0)
            {
                using (var dbContext = dbConnectionFactory.Create())
                {
                    var sqlParameters = new SqlDbParameters();

                    sqlParameters.Add("@billnumberid", t.BillNumberID);
                    sqlParameters.Add("@billtype", (int)t.BillType);


                    // The values go in through SqlDbParameters; the interpolated string itself has
                    // no holes.
                    var IsDone = dbContext.QueryFirstOrDefault<int>(
                                                                $"select isdone from bill_SubcontractStockCheckindex where billnumberid = @billnumberid and billtype = @billtype"
                                                                , sqlParameters
                                                                , dbContext.Transaction
                                                                );
                    // Only the value 1 blocks the save; any other value goes on to the field
                    // checks.
                    if (IsDone == 1)
                    {
                        return new List<ValidationResult>().AddError("该单据已盘点不能修改保存！");
                    }
                }
            }
            // 分支机构检查
            var stypeResult = stypeValidator.Validate(t.SID, t.SFullName, "sid");
            // 往来单位检查
            var btypeResult = btypeValidator.Validate(t.DealBID, -1, t.DealBFullName, "dealbid", "委外加工单位", default(TelriDor.Web.Models.BillType));
            // The branch check runs first but its result is looked at only after the outsourcing
            // unit and handler checks, so when several fail, the outsourcing unit error is the one
            // returned.
            if (btypeResult.HasError())
            {
                return btypeResult;
            }

            // 经手人检查
            var etypeResult = EtypeValidator.Validate(t.EID, -1, t.EFullName, "eid", "经手人");
            if (etypeResult.HasError())
            {
                return etypeResult;
            }

            if (stypeResult.HasError())
            {
                return stypeResult;
            }

            // 明细检查
            var validationResults = DetailsValidate(t);
            if (validationResults.HasError())
            {
                return validationResults;
            }

            // The base validator runs only after header and rows pass, so its errors never show
            // together with the earlier ones.
            return base.Validate(target);
        }
        /// <summary>
        /// Runs the row checks in list order on one shared context; the first failure ends
        /// validation, and null means every row passed.
        /// </summary>
        private List<ValidationResult> DetailsValidate(SubcontractStockCheckBillIndex_SaveDto target)
        {
            using (var dbContext = dbConnectionFactory.Create())
            {
                var validationResults = new List<ValidationResult>();
                var Details = target.Details;
                // A null or empty detail list is refused up front, pointing at the usercode cell
                // of row 1 in grid 3.
                if (Details == null || Details.Count == 0)
                {
                    return new List<ValidationResult>().AddError("请选择物料相关明细数据", (GridIDList)3, 1, "usercode");
                }

                foreach (var item in Details)
                {
                    // Service goods are refused before any other row check runs. The shared
                    // context is used for this lookup on every row.
                    if (new CommonDomainValidator(dbContext).IsServicePType(item.PID))
                    {
                        return validationResults.AddError($"单据第{item.__RowIndex + 1}行商品是服务商品，不能保存！", item.__RowIndex + 1, "usercode").WithGridProductBinder(item.__RowIndex + 1);
                    }

                    // One-based row number for CheckQtyEq and CheckFloatQty; __RowIndex 0 is
                    // reported as row 1.
                    var rowIndex = item.__RowIndex + 1;
                    // 物料类别检查
                    var ptypeResult = ptypeValidator.Validate(item.BillType, false, item.PID, item.GoodsCostPrice, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode").WithGridProductBinder(item.__RowIndex + 1);
                    if (ptypeResult.HasError())
                    {
                        return ptypeResult;
                    }

                    // 单位检查
                    validationResults = CommonAppValidator.CheckUnit(dbContext, item.PID, item.UID, item.__RowIndex + 1, item.FullName, "usercode").WithGridProductBinder(item.__RowIndex + 1);
                    if (validationResults.HasError()) { return validationResults; }

                    // 辅助单位赠送单位的检查
                    validationResults = CommonAppValidator.CheckUnit(dbContext, item.PID, item.MUID, item.__RowIndex + 1, item.FullName, "usercode").WithGridProductBinder(item.__RowIndex + 1);
                    if (validationResults.HasError()) { return validationResults; }

                    // Free items are checked only while the user setting turns them on.
                    if (UserConfigSetting.IsFreeItem)
                    {
                        // 自定义项的检查
                        var itemInfoResult = CommonAppValidator.CheckFreeItem(dbContext, item.PID
                            , item.ItemID
                            , item.__RowIndex + 1
                            , item.FullName
                            , "itemid"
                            ).WithGridProductBinder(item.__RowIndex + 1);
                        if (itemInfoResult.HasError()) { return itemInfoResult; }
                    }
                    // 数量校验
                    var goodsNumberResult = CommonAppValidator.CheckGoodsNumber(dbContext, false, item.PID, item.CostingMethod, item.GoodsNumber, item.__RowIndex + 1, item.FullName, "goodsnumber").WithGridProductBinder(item.__RowIndex + 1);
                    if (goodsNumberResult.HasError()) { return goodsNumberResult; }
                    // 生产日期
                    var produceDateResult = CommonAppValidator.CheckProducedateValidate(item.CostingMethod, item.ProduceDate, item.__RowIndex + 1, item.FullName, "producedate").WithGridProductBinder(item.__RowIndex + 1);
                    if (produceDateResult.HasError()) { return produceDateResult; }

                    // 有效期
                    var validDateResult = CommonAppValidator.CheckValiddateValidate(item.CostingMethod, item.ValidDate, item.__RowIndex + 1, item.FullName, "validdate").WithGridProductBinder(item.__RowIndex + 1);
                    if (validDateResult.HasError()) { return validDateResult; }
                    //序列号的数据有效性检查
                    var serialResult = CommonAppValidator.CheckSeriaDetails(dbContext, target.Draft
                             , target.BillType
                             , item.PID
                             , item.FullName
                             , item.Serial
                             , item.__RowIndex + 1
                             , item.MUID == item.UID
                             , item.Qty
                             // 预校验不需要
                             , false
                             , false
                             , false
                         ).WithGridProductBinder(item.__RowIndex + 1);
                    if (serialResult.HasError()) { return serialResult; }

                    var gridTypeHasNoMsg = $"单据表体第{item.__RowIndex + 1}行商品没有填写";
                    // This check follows the ones that use PID, so a row with no code can fail one
                    // of those first.
                    if (string.IsNullOrEmpty(item.UserCode))
                    {
                        return validationResults.AddError(gridTypeHasNoMsg + "商品！", item.__RowIndex + 1, "usercode");
                    }

                    // Only rows with both dates set are compared; a produce date one day after the
                    // valid date gives the validdate error.
                    if (!string.IsNullOrEmpty(item.ProduceDate) && !string.IsNullOrEmpty(item.ValidDate))
                    {
                        if (DateTime.Parse(item.ProduceDate) > DateTime.Parse(item.ValidDate))
                        {
                            return validationResults.AddError($"单据表体第{item.__RowIndex + 1}行商品有效期不能小于生产日期", item.__RowIndex + 1, "validdate").WithGridProductBinder(item.__RowIndex + 1);
                        }
                    }

                    // A null result means the row passed, so only a non-null one stops the loop.
                    var equalResult = CheckQtyEq(item, rowIndex);
                    if (equalResult != null)
                    {
                        return equalResult;
                    }

                    var floatQtyResult = CheckFloatQty(item, rowIndex, "物料明细表体");
                    if (floatQtyResult != null)
                    {
                        return floatQtyResult.WithGridProductBinder(rowIndex);
                    }

                    // Serials are counted only when the bill asks for serial check and the row's
                    // goods use serials; text holding two codes split by the delimiter counts 2,
                    // passing with Qty 2 and failing with Qty 3. The error points at qty when
                    // DoubleUnit is set, else at mqty.
                    if (target.IfSerialCheck == 1 &&
                        item.IfSerial == 1 &&
                        item.Serial.Split(new[] { 'я' }, StringSplitOptions.RemoveEmptyEntries).ToList().Count != item.Qty)
                    {
                        return validationResults.AddError($"表体第{item.__RowIndex + 1}行物料【{item.FullName}】序列号数量与盘点数量不一致，请确认！", item.__RowIndex + 1, UserConfigSetting.DoubleUnit? "qty": "mqty").WithGridProductBinder(item.__RowIndex + 1);
                    }
                }

                // Null tells Validate that every row passed.
                return null;
            }

        }

        /// <summary>
        /// Public and static, taking any row that implements the float-quantity interface; a null
        /// item passes. With FloatUID 0 and FloatQty 3 it returns an error on floatqty whose
        /// message starts with gridTypeMsg and the row number, while any FloatUID above zero
        /// passes.
        /// </summary>
        public static List<ValidationResult> CheckFloatQty(IBillDetailsFloatQtyPropertyAgreeOn item, int rowIndex, string gridTypeMsg = "单据明细")
        {
            if (item == null)
                return null;

            List<ValidationResult> validationResults = new List<ValidationResult>();

            var gridTypeMsgWithRowIndex = $"{gridTypeMsg}第{rowIndex}行";

            if (item.FloatUID <= 0)
            {
                if (item.FloatQty > 0 || item.FloatUnitRate > 0)
                {
                    return validationResults.AddError($"{gridTypeMsgWithRowIndex}不存在浮动单位的情况下，浮动单位数量异常！", rowIndex, "floatqty");
                }
            }

            return null;
        }
        /// <summary>
        /// Only a rate of exactly 1 is checked: Qty 5 with MQty 4 gives an error on mqty, and any
        /// other rate returns null without comparing.
        /// </summary>
        private List<ValidationResult> CheckQtyEq(SubcontractStockCheckBillDetail_SaveDto dto, int rowIndex)
        {
            if (dto.MUnitRate == 1)
            {
                if (dto.Qty != dto.MQty)
                    return new List<ValidationResult>().AddGridProductError($"单据第{rowIndex}的物料换算率为1的情况下，数量必须相等！", rowIndex, "mqty");
            }

            return null;
        }

        #endregion Validator
    }
}
