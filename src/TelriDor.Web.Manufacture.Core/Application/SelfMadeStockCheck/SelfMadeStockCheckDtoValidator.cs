/*
 * Validates a self-made stock-check bill before it is saved, first at the header level and then
 * row by row over its details. Validate checks that the stored bill is not already finished, then
 * checks the workshop, the handler and the SID reference, then calls DetailsValidate, and finally
 * runs the base rules. Every stage returns as soon as it finds an error, so only the first problem
 * found is reported. The lookups that need the database each open their own short-lived connection
 * from the injected factory.
 */
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.Save;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.BillPublicService.AppServices;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck
{
    /// <summary>
    /// The type validators below are assigned through properties and not by the constructor, so
    /// they must be set before Validate runs.
    /// </summary>
    public class SelfMadeStockCheckDtoValidator : ValidatorBase
    {
        private readonly IDbContextFactory dbConnectionFactory;
        public IBillStypeValidator stypeValidator { get; set; }
        public IBillWtypeValidator wtypeValidator { get; set; }
        public IBillPTypeValidator ptypeValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }
        public SelfMadeStockCheckDtoValidator(ICacheDefineManager cacheManager, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// The target must be a SelfMadeStockCheckBillIndex_SaveDto, because the `as` cast result
        /// is used without a null check.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var model = target as SelfMadeStockCheckBillIndex_SaveDto;

            // For a bill with a non-negative number, the stored isdone flag is read for that
            // number and bill type, and only a value of exactly 1 blocks the save.
            if (model.BillNumberID >= 0)
            { 
                using (var db = dbConnectionFactory.Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@billnumberid", model.BillNumberID);
                    param.Add("@billtype", (int)model.BillType);
                    int isDone = db.QueryFirstOrDefault<int>("select isdone from bill_Selfmadestockcheckindex where billnumberid = @billnumberid and billtype = @billtype", param);
                    if(isDone == 1)
                    {
                        return new List<ValidationResult>().AddError("该单据已盘点不能修改保存！");
                    }
                }
            }

            // The SID result is computed here but checked only after the workshop and handler
            // checks, so workshop and handler errors are reported before SID errors.
            var validationResultsStype = stypeValidator.Validate(model.SID, model.SFullName, "sid");
            using (var db = dbConnectionFactory.Create())
            {
                // The workshop check gets a database connection and the SID together with the WID,
                // so the workshop is validated against that SID.
                var validationResultsWid = wtypeValidator.Validate(db, model.WID, model.SID, -1, model.WFullName, "wid", "盘点车间");
                if (validationResultsWid.HasError())
                {
                    return validationResultsWid;
                }
            }
            var validationResultsEid = EtypeValidator.Validate(model.EID, -1, model.EFullName, "eid", "经手人");
            

            if (validationResultsEid.HasError())
            {
                return validationResultsEid;
            }

            if (validationResultsStype.HasError())
            {
                return validationResultsStype;
            }



            var validateDetails = DetailsValidate(model);
            if (validateDetails.HasError())
            {
                return validateDetails;
            }

            // Base validation runs only after every custom header and row check has passed.
            return base.Validate(target);
        }


        /// <summary>
        /// Checks the detail rows in order and returns the first error found, with most errors
        /// bound to that row's grid position; it returns null, not an empty list, when all rows
        /// pass.
        /// </summary>
        private List<ValidationResult> DetailsValidate(SelfMadeStockCheckBillIndex_SaveDto target)
        {
            using (var db = dbConnectionFactory.Create())
            {
                var validationResults = new List<ValidationResult>();
                var list = target.Details;
                // A missing or empty detail list is rejected before any row check runs.
                if (list == null || list.Count == 0)
                {
                    return new List<ValidationResult>().AddError("请选择物料相关明细数据", default(GridIDList), 1, "usercode");
                }
                foreach (var item in list)
                {
                    // The row index is one-based for messages, so the row with __RowIndex 0 is
                    // reported as row 1.
                    int rowIndex = item.__RowIndex + 1;
                    var validationResultsPtype = ptypeValidator.Validate(item.BillType, false, item.PID, item.GoodsCostPrice,item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode").WithGridBinder(item.__RowIndex + 1);

                    if (validationResultsPtype.HasError())
                    {
                        return validationResultsPtype;
                    }
                    // Items that the domain validator marks as service goods cannot be
                    // stock-checked, so the save is refused.
                    if (new CommonDomainValidator(db).IsServicePType(item.PID))
                    {
                        return validationResults.AddError($"单据第{item.__RowIndex + 1}行商品是服务商品，不能保存！", item.__RowIndex + 1)
                            .WithGridBinder(item.__RowIndex + 1);
                    }

                    // UID and MUID are both checked as units of the same PID; the result replaces
                    // validationResults, and later AddError calls append to that list.
                    validationResults = CommonAppValidator.CheckUnit(db, item.PID, item.UID, item.__RowIndex + 1, item.FullName, "usercode",false,false)
                            .WithGridBinder(item.__RowIndex + 1);
                    if(validationResults.HasError())
                        return validationResults;
                    validationResults = CommonAppValidator.CheckUnit(db, item.PID, item.MUID, item.__RowIndex + 1, item.FullName, "usercode",false,false)
                             .WithGridBinder(item.__RowIndex + 1);
                    if (validationResults.HasError())
                        return validationResults;
                    // The free-item check runs only when the IsFreeItem setting is on.
                    if (UserConfigSetting.IsFreeItem)
                    {
                        var validationResultsItemId = CommonAppValidator.CheckFreeItem(db, item.PID, item.ItemID, item.__RowIndex + 1, item.FullName, "itemid").WithGridBinder(item.__RowIndex + 1);

                        if (validationResultsItemId.HasError())
                        {
                            return validationResultsItemId;
                        }
                    }
                    var validationResultsGoodsNumber = CommonAppValidator.CheckGoodsNumber(db,false, item.PID, item.CostingMethod, item.GoodsNumber, item.__RowIndex + 1, item.FullName, "goodsnumber",false).WithGridBinder(item.__RowIndex + 1);
                    if (validationResultsGoodsNumber.HasError())
                    {
                        return validationResultsGoodsNumber;
                    }
                    //生产日期必录
                    var validationResultsProducedate = CommonAppValidator.CheckProducedateValidate(item.CostingMethod, item.ProduceDate, item.__RowIndex + 1, item.FullName, "producedate").WithGridBinder(item.__RowIndex + 1);
                    if (validationResultsProducedate.HasError())
                    {
                        return validationResultsProducedate;
                    }
                    var validationResultsValiddate = CommonAppValidator.CheckValiddateValidate(item.CostingMethod, item.ValidDate, item.__RowIndex + 1, item.FullName, "validdate").WithGridBinder(item.__RowIndex + 1);
                    if (validationResultsValiddate.HasError())
                    {
                        return validationResultsValiddate;
                    }
                    //序列号检测
                    var validationResultsSerial = CommonAppValidator.CheckSeriaDetails(db, target.Draft, target.BillType, item.PID, item.FullName,
                        item.Serial, item.__RowIndex + 1, item.MUID == item.UID, item.Qty).WithGridBinder(item.__RowIndex + 1);
                    if (validationResultsSerial.HasError())
                    {
                        return validationResultsSerial;
                    }
                    var gridTypeMsg = $"单据表体第{item.__RowIndex + 1}行商品";
                    var gridMsg = $"单据表体第{item.__RowIndex + 1}行商品没有填写";
                    if (string.IsNullOrEmpty(item.UserCode))
                    { 
                        return validationResults.AddError(gridMsg+ "商品！", item.__RowIndex + 1, "usercode");
                    }
                    // Dates are compared only when both are present; DateTime.Parse throws on an
                    // unparsable string. Equal dates pass, but a ProduceDate of 2024-05-02 with a
                    // ValidDate of 2024-05-01 is rejected.
                    if(!string.IsNullOrEmpty(item.ProduceDate) && !string.IsNullOrEmpty(item.ValidDate) && DateTime.Parse(item.ProduceDate) > DateTime.Parse(item.ValidDate))
                    {
                        return validationResults.AddError(gridTypeMsg + $"有效期不能小于生产日期", item.__RowIndex + 1, "validdate").WithGridBinder(item.__RowIndex + 1);
                    }

                    var validationResultsQty = CheckQtyEq(item, rowIndex);
                    if (validationResultsQty != null)
                    {
                        return validationResultsQty;
                    }
                    var validationResultsFloatQty = CheckFloatQty(item, rowIndex, "物料明细表体");
                    if (validationResultsFloatQty != null)
                    {
                        return validationResultsFloatQty
                            .WithGridBinder(rowIndex);
                    }

                    // Serial numbers are stored in one string separated by 'я', and empty pieces
                    // are dropped, so "AяBя" counts as 2 and passes only when Qty is 2. The check
                    // runs only when both the bill and the row have their serial flags set to 1.
                    if (target.IfSerialCheck == 1 && item.IfSerial == 1 && item.Serial.Split(new[] { 'я' }, StringSplitOptions.RemoveEmptyEntries).ToList().Count != item.Qty)
                    {
                        // The error is bound to the qty field when DoubleUnit is on, and to mqty
                        // otherwise.
                        return validationResults.AddError($"表体第{item.__RowIndex + 1}行物料【{item.FullName}】序列号数量与盘点数量不一致，请确认！", item.__RowIndex + 1, UserConfigSetting.DoubleUnit ? "qty" : "mqty").WithGridBinder(item.__RowIndex + 1);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Static and takes the shared float-quantity interface, so it works on any detail type
        /// that implements it; a null item passes.
        /// </summary>
        public static List<ValidationResult> CheckFloatQty(IBillDetailsFloatQtyPropertyAgreeOn item, int rowIndex, string gridTypeMsg = "单据明细")
        {
            if (item == null)
            {
                return null;
            }
            var validationResults = new List<ValidationResult>();
            var msg = $"{gridTypeMsg}第{rowIndex}行";
            // A FloatUID of zero or less means the row has no float unit. In that case any
            // positive FloatQty or FloatUnitRate is an error, so FloatUID 0 with FloatQty 2 fails.
            // When a float unit is present, nothing is checked here.
            if (item.FloatUID <= 0)
            {
                if (item.FloatQty > 0 || item.FloatUnitRate > 0)
                {
                    return validationResults.AddError($"{msg}不存在浮动单位的情况下，浮动单位数量异常！", rowIndex, "floatqty");
                }
            }
            return null;
        }
        /// <summary>
        /// When the conversion rate is 1 the two quantities must match: MUnitRate 1 with Qty 5 and
        /// MQty 4 fails, while any other rate skips the check.
        /// </summary>
        private List<ValidationResult> CheckQtyEq(SelfMadeStockCheckBillDetail_SaveDto dto, int rowIndex)
        {
            if(dto.MUnitRate == 1 && dto.Qty != dto.MQty)
            {
                return new List<ValidationResult>().AddGridError($"单据第{rowIndex}的物料换算率为1的情况下，数量必须相等！", rowIndex, "mqty");


            }
            return null;
        }
    }

}
