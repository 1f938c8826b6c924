/*
 * Validates the detail rows of a stock check bill input. It returns null when every row passes or
 * when the target is not that input type; otherwise it returns a list holding only the first
 * error. Rows are checked in order, and within a row the checks run in a fixed sequence, so the
 * first failure ends the whole call. Reported row numbers are the zero-based row index plus one,
 * so index 0 is reported as row 1.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common.Validation;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos.Validation
{
    public class StockCheckBillDetailValidator : ValidatorBase
    {
        #region 属性

        public IDbContextFactory _dbConnectionFactory;
        public IBillPTypeValidator PTypeValidator { get; set; }

        public IBillCargoValidator CargoValidator { get; set; }

        public StockCheckBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        #endregion
        public override System.Collections.Generic.List<ValidationResult> Validate(object target)
        {
            // A new context is taken from the factory on each call. It is created before the type
            // check, so this happens even when the target is rejected.
            CommonDomainValidator commonDomainValidator = new CommonDomainValidator( _dbConnectionFactory.Create());
            StockCheckBillInput entity = target as StockCheckBillInput;
            if (entity == null) return null;

            // With no rows, the error is reported against row 1 on the usercode field.
            if (entity.Details == null || entity.Details.Count == 0) return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");
            foreach (var item in entity.Details)
            {
                // Null PID, KID and ItemID values are passed to the shared checks as 0.
                var valResult = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, 0, item.__RowIndex + 1, item.FullName, "usercode");
                if (valResult.HasError()) return valResult;

                valResult = CargoValidator.Validate(item.CargoID, item.__RowIndex + 1, item.KID ?? 0, item.CargoFullName, "cargoid", "货位");
                if (valResult.HasError()) return valResult;

                valResult = PTypeValidator.Validate((int)item.BillType, false, item.PID, item.GoodsCostPrice, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode", 0);
                if (valResult.HasError()) return valResult;

                var results = new List<ValidationResult>();
                // Service goods are rejected before any field-level checks run.
                if (commonDomainValidator.IsServicePType(item.PID ?? 0))
                {
                    return results.AddError(string.Format("单据第{0}行商品是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1, "usercode");
                }
                var checkMsg = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return results.AddError(checkMsg + "商品！", item.__RowIndex + 1, "usercode");
                }
                // The cargo space is required only when the mngcargospace setting is on; both 0
                // and null count as missing.
                if (UserConfigSetting.mngcargospace && (item.CargoID == 0 || item.CargoID == null))
                {
                    return results.AddError(string.Format("单据表体第{0}行货位没有填写", item.__RowIndex + 1), item.__RowIndex + 1, "cargoid");
                }
                if (item.MQty == null)
                {
                    return results.AddError(checkMsg + "库存数量！", item.__RowIndex + 1, "mqty");
                }

                // Under double units, Qty and FloatQty must not have opposite signs. For example,
                // Qty 5 with FloatQty -1 fails, while Qty 0 with FloatQty -1 passes because zero
                // matches either sign.
                if (UserConfigSetting.DoubleUnit && ((item.Qty > 0 && item.FloatQty < 0) || (item.Qty < 0 && item.FloatQty > 0)))
                {
                    return results.AddError(string.Format("单据表体第{0}行商品库存数量和浮动数量只能都大于0或都小于0！", item.__RowIndex + 1), item.__RowIndex + 1, "mqty");
                }

                valResult = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, item.PID ?? 0, item.ItemID ?? 0, item.__RowIndex + 1, item.FullName, "itemid");
                if (valResult.HasError()) return valResult;

                // The serial count is checked only when the bill enables serial checking and the
                // row is marked with IfSerial 1.
                if (entity.IfSerialCheck && item.IfSerial == 1)
                {
                    // Serials are split on 'я' and empty pieces are dropped. For example, "AяяB"
                    // counts 2, so Qty must be 2.
                    var serialCount = string.IsNullOrWhiteSpace(item.Serial) ? 0 : item.Serial.Split(new char[] { 'я' }, StringSplitOptions.RemoveEmptyEntries).ToList().Count;
                    if (serialCount != item.Qty)
                    {
                        // The error points at qty under double units and at mqty otherwise.
                        return results.AddError(string.Format("表体第{0}行商品【{1}】序列号数量与盘点数量不一致，请确认！", item.__RowIndex + 1, item.FullName), item.__RowIndex + 1, UserConfigSetting.DoubleUnit ? "qty" : "mqty");
                    }
                }
            }
            return null;
        }
    }
}
