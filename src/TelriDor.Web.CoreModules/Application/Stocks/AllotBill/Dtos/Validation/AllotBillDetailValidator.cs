/*
 * Checks the detail rows of an allot bill before it is saved and returns the first error found, or
 * null when every row passes. After confirming the bill has rows, it goes through each row in
 * order, running product, unit, batch, custom-item, warehouse and cargo checks through the
 * injected validators and shared helpers, then its own rules on warehouses, quantities, prices and
 * floating units. The first failure returns at once, so at most one error is reported and later
 * rows are not checked. The PTypeValidator, StockValidator and CargoValidator properties are used
 * without null checks, so they must be assigned before Validate is called.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos.Validation
{
    public class AllotBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillPTypeValidator PTypeValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        /// <summary>
        /// Stores the context factory. Each later check either passes this factory on or asks it
        /// for its own context.
        /// </summary>
        public AllotBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// 验证方法，根据输入值显示特定的行提示信息
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            // The service-product check further down is the only thing that uses this domain
            // validator.
            CommonDomainValidator commonDomainValidator = new CommonDomainValidator(_dbConnectionFactory.Create());
            var oAllotBill = target as AllotBillInput;
            // A target that is not an AllotBillInput returns null, which callers read the same way
            // as a pass.
            if (oAllotBill == null)
                return null;

            if (oAllotBill.Details == null || oAllotBill.Details.Count == 0)
            {
                // A bill with a null or empty Details list gets one error, on row 1 against the
                // usercode field.
                return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");
            }
            foreach (var item in oAllotBill.Details)
            {
                // Row numbers shown to the user are __RowIndex + 1, so a zero-based index of 0 is
                // reported as row 1.
                var result = PTypeValidator.Validate((int)oAllotBill.BillType, oAllotBill.Draft, item.PID, item.GoodsCostPrice, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode");
                if (result.HasError())
                    return result;

                // This checks the base unit. The call below checks the auxiliary unit in the same
                // way, with a trailing false. A null PID or unit id is passed as 0.
                result = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, item.UID ?? 0, item.__RowIndex + 1, item.FullName, "usercode");
                if (result.HasError())
                    return result;

                result = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, item.MUID ?? 0, item.__RowIndex + 1, item.FullName, "usercode", false);
                if (result.HasError())
                    return result;

                // Checks the row's batch number against the product and its costing method, taking
                // the draft flag into account.
                result = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, oAllotBill.Draft, item.PID ?? 0, item.CostingMethod, item.GoodsNumber, item.__RowIndex + 1, item.FullName, "goodsnumber", false);
                if (result.HasError())
                    return result;

                result = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, item.PID ?? 0, item.ItemID ?? 0, item.__RowIndex + 1, item.FullName, "itemid");
                if (result.HasError())
                    return result;

                // Checks the row's out-warehouse (0 when null) against the header's out-warehouse
                // and salesperson for this bill type.
                result = StockValidator.NewValidate(_dbConnectionFactory.Create(), item.KOutID ?? 0, oAllotBill.SID, item.__RowIndex + 1, item.KOutFullName, "koutid", "出库仓库", oAllotBill.BillType, oAllotBill.KOutID.Value);
                if (result.HasError())
                    return result;

                // The out-cargo is validated inside the row's out-warehouse. The in-cargo check
                // further down works the same way for the in-warehouse.
                result = CargoValidator.Validate(item.OutCargoID, item.__RowIndex + 1, item.KOutID ?? 0, item.OutCargoFullName, "outcargoid", "货位");
                if (result.HasError())
                    return result;

                result = StockValidator.NewValidate(_dbConnectionFactory.Create(), item.KInID ?? 0, oAllotBill.SID, item.__RowIndex + 1, item.KInFullName, "kinid", "入库仓库", oAllotBill.BillType, oAllotBill.KInID.Value);
                if (result.HasError())
                    return result;

                result = CargoValidator.Validate(item.InCargoID, item.__RowIndex + 1, item.KInID ?? 0, item.InCargoFullName,  "incargoid", "货位");
                if (result.HasError())
                    return result;

                // Each row gets a fresh list, so any error returned holds exactly one entry.
                List<ValidationResult> errors = new List<ValidationResult>();

                if (commonDomainValidator.IsServicePType(item.PID ?? 0))
                {
                    return errors.AddError($"单据第{item.__RowIndex + 1}行商品是服务商品，不能保存！", item.__RowIndex + 1, "usercode");
                }

                // When cargo-space management is on and the bill uses cargo, the transfer happens
                // between cargo spaces in one warehouse. The two warehouses must therefore match,
                // and the check below requires the two cargo spaces to differ.
                if (UserConfigSetting.mngcargospace && oAllotBill.IfCargo && item.KInID != item.KOutID)
                {
                    return errors.AddError($"单据第{item.__RowIndex + 1}行调出仓库与调入仓库不相同，不能保存！", item.__RowIndex + 1, "koutid");
                }

                if (UserConfigSetting.mngcargospace && oAllotBill.IfCargo && item.InCargoID == item.OutCargoID)
                {
                    return errors.AddError($"单据第{item.__RowIndex + 1}行调出货位与调入货位不能相同，不能保存！", item.__RowIndex + 1, "incargoid");
                }

                string errorPrex = $"单据表体第{item.__RowIndex + 1}行商品";
                string errorEmptyPrex = $"单据表体第{item.__RowIndex + 1}行商品没有填写";

                // Without cargo, the stock moves between warehouses, so they must differ. Two null
                // warehouse ids also count as equal here and fail.
                if (!oAllotBill.IfCargo && item.KOutID == item.KInID)
                {
                    return errors.AddError($"单据表体第{item.__RowIndex + 1}行出货仓库和入货仓库不能相同", item.__RowIndex + 1, "koutid");
                }

                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return errors.AddError($"{errorEmptyPrex}商品！", item.__RowIndex + 1, "usercode");
                }

                // In double-unit mode the auxiliary quantity is required. A null MQty fails here,
                // because the negative check below never matches null.
                if ((item.MQty == null || item.MQty == 0) && UserConfigSetting.DoubleUnit)
                {
                    return errors.AddError($"{errorEmptyPrex}数量！", item.__RowIndex + 1, "mqty");
                }

                if (item.MQty < 0 && UserConfigSetting.DoubleUnit)
                {
                    return errors.AddError($"单据表体第{item.__RowIndex + 1}行商品数量不能为负数", item.__RowIndex + 1, "mqty");
                }

                // The base quantity must be present and non-zero, and the next check also rejects
                // negatives, so only positive values pass. For example, Qty = -2 fails the next
                // check.
                if (item.Qty == null || item.Qty == 0)
                {
                    return errors.AddError($"{errorEmptyPrex}基本单位数量！", item.__RowIndex + 1, "qty");
                }
                if (item.Qty < 0)
                {
                    return errors.AddError($"单据表体第{item.__RowIndex + 1}行商品基本单位数量不能为负数", item.__RowIndex + 1, "qty");
                }

                // Price and amount are checked only when setting "2" is on and costing is not
                // single-batch (NoCost) costing.
                if (UserConfigSetting.IfUsePAllotCostPrice == "2" && UserConfigSetting.Costing != (int)Core.Common.Enums.CostingTypeEnum.NoCost)
                {
                    // Under this setting, both the unit price and the amount must be filled in.
                    if (item.Price == null)
                    {
                        return errors.AddError($"{errorEmptyPrex}基本单位单价！", item.__RowIndex + 1, "price");
                    }

                    if (item.Total == null)
                    {
                        return errors.AddError($"{errorEmptyPrex}金额！", item.__RowIndex + 1, "total");
                    }

                    // A zero price is rejected unless zero prices are allowed.
                    // LIMIT_CHECKCOSTPRICE then decides which error is returned: one tied to the
                    // row and field, or a general permission error with row -1 and no field.
                    if (LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO == false && item.Price == 0)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            return errors.AddError($"{errorPrex}基本单位单价不允许为零！", item.__RowIndex + 1, "price");
                        else return errors.AddError($"没有“允许仓储单据中商品单价为0”的权限，表体第{item.__RowIndex + 1}行不能保存！", -1, "");
                    }

                    if (LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO == false && item.Total == 0)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            return errors.AddError($"{errorPrex}金额不允许为零！", item.__RowIndex + 1, "total");
                        else return errors.AddError($"没有“允许仓储单据中商品单价为0”的权限，表体第{item.__RowIndex + 1}行不能保存！", -1, "");
                    }
                }
               
                // A null FloatUID compares as not greater than 0, so rows without a floating unit
                // skip this block.
                if (UserConfigSetting.DoubleUnit && item.FloatUID > 0)
                {
                    if (item.FloatUnitRate == null)
                    {
                        return errors.AddError($"{errorEmptyPrex}浮动换算率！", item.__RowIndex + 1, "floatunitrate");
                    }
                    if (item.FloatQty == null)
                    {
                        return errors.AddError($"{errorEmptyPrex}浮动单位数量！", item.__RowIndex + 1, "floatqty");
                    }
                }
            }
            // Reaching this point means every row passed every check.
            return null;
        }
    }
}
