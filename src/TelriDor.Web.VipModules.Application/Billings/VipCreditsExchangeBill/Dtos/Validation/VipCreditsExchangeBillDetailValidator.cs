/*
 * Checks the detail rows of a member credits exchange bill one row at a time and stops at the
 * first failure, returning that failure's results. Null means every row passed or the target was
 * not a VipCreditsExchangeBillInput. For each row, the shared checks run in order: PTypeValidator,
 * CheckUnit, CheckGoodsNumber, CheckFreeItem, StockValidator and CargoValidator. After them come
 * local checks on UserCode, Qty, Price and Total, and on the floating unit fields when the double
 * unit setting is on. The validator properties are called without null checks, so they must be set
 * before Validate runs.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;

namespace TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill.Dtos.Validation
{
    public class VipCreditsExchangeBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Passed to each CommonAppValidator check, which use it for their own lookups.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public IBillPTypeValidator PTypeValidator { get; set; }

        public IBillStockValidator StockValidator { get; set; }

        public IBillCargoValidator CargoValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public VipCreditsExchangeBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            VipCreditsExchangeBillInput entity = target as VipCreditsExchangeBillInput;
            if (entity == null)
            {
                // Any other target type gets null, the same value a pass returns.
                return null;
            }
            if (entity.Details == null || entity.Details.Count == 0)
            {
                // A missing or empty list fails as a whole, reported against row 1 and the
                // usercode column.
                return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");
            }

            List<ValidationResult> validationResults;

            foreach (var item in entity.Details)
            {

                // BillType is cast to int. Row numbers are __RowIndex + 1, so __RowIndex 0 is
                // reported as row 1.
                validationResults = this.PTypeValidator.Validate((int)entity.BillType, entity.Draft, item.PID, item.GoodsCostPrice,
                    item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode", 0);
                if (validationResults.HasError())
                {
                    return validationResults;
                }

                // A null PID or UID is passed as 0, leaving the decision on missing ids to
                // CheckUnit.
                validationResults = CommonAppValidator.CheckUnit(this._dbConnectionFactory,
                 item.PID ?? 0,
                 item.UID ?? 0, item.__RowIndex + 1, item.FullName, "usercode", true);

                if (validationResults.HasError())
                    return validationResults;

                validationResults = CommonAppValidator.CheckGoodsNumber(this._dbConnectionFactory,
               entity.Draft, item.PID ?? 0, item.CostingMethod, item.GoodsNumber, item.__RowIndex + 1, item.FullName, "goodsnumber");

                if (validationResults.HasError())
                    return validationResults;

                validationResults = CommonAppValidator.CheckFreeItem(this._dbConnectionFactory,
                item.PID ?? 0,
                item.ItemId ?? 0, item.__RowIndex + 1, item.FullName, "itemid");

                if (validationResults.HasError())
                    return validationResults;


                // A row without KID is checked as stock 0, scoped by the header SID.
                validationResults = this.StockValidator.Validate(item.KID ?? 0, entity.SID, item.__RowIndex + 1, item.KFullName, "kid", "出库仓库");

                if (validationResults.HasError())
                    return validationResults;

                // The cargo check is scoped by the row's own KID, with 0 when it is null.
                validationResults = this.CargoValidator.Validate(item.CargoID, (item.__RowIndex + 1), item.KID ?? 0, item.CargoFullName, "cargoid", "货位");

                if (validationResults.HasError())
                    return validationResults;

                // A fresh list is used because every earlier list had no error; msg prefixes each
                // message with the row number, so __RowIndex 2 reads as row 3.
                validationResults = new List<ValidationResult>();
                var msg = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return validationResults.AddError(msg + "商品！", item.__RowIndex + 1, "usercode");
                }

                // A zero quantity fails the same way as a missing one. Price and Total are looked
                // at only when Qty is present and non-zero, and either being null fails.
                if (item.Qty == null || item.Qty == 0)
                {
                    return validationResults.AddError(msg + "基本单位数量！", item.__RowIndex + 1, "qty");
                }
                else if (item.Price == null || item.Total == null)
                {
                    return validationResults.AddError(msg + "兑换积分数！", item.__RowIndex + 1, "price");
                }
                // The floating rate and quantity are required only when the double unit setting is
                // on and the row has a FloatUID above 0; the rate is checked before the quantity.
                if (UserConfigSetting.DoubleUnit)
                {
                    if (item.FloatUID != null && item.FloatUID > 0)
                    {
                        if (item.FloatUnitRate == null)
                        {
                            return validationResults.AddError(msg + "浮动换算率！", item.__RowIndex + 1, "floatunitrate");
                        }
                        else if (item.FloatQty == null)
                        {
                            return validationResults.AddError(msg + "浮动单位数量！", item.__RowIndex + 1, "floatqty");
                        }
                    }
                }
            }
            // Reached only after every row passed all checks.
            return null;
        }
    }
}
