/*
 * Checks the rows of an OtherOutBillInput one at a time and returns as soon as one check fails.
 * Each error carries the row number as __RowIndex + 1 and a lowercase key naming the column. For
 * each row the order is product, base unit, secondary unit, batch number, free item, warehouse,
 * cargo, service-product test, then quantities, price and floating unit. A row with several
 * problems therefore reports only the earliest one. The constructor stores only the
 * IDbContextFactory; the validator properties are assigned from outside. A null result means no
 * row failed.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;

using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.Etype;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos.Validation
{
    /// <summary>
    /// 其它出库单表体验证类
    /// </summary>
    public class OtherOutBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 商品验证
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// 验证仓库ID
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }


        /// <summary>
        /// 验证货位
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }


        /// <summary>
        /// 验证依赖业务员（经手人）
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        public OtherOutBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            // Created once per call, before the target is examined, and reused for every row's
            // service-product test.
            CommonDomainValidator commonDomainValidator = new CommonDomainValidator(_dbConnectionFactory.Create());
            OtherOutBillInput input = target as OtherOutBillInput;
            // A target of any other type gets the same null that a passing bill gets.
            if (input == null)
                return null;
            if (input.Details == null || input.Details.Count == 0)
            {
                return new List<System.ComponentModel.DataAnnotations.ValidationResult>().AddError("请选择商品", 1, "usercode");
            }

            foreach (OtherOutBillInputDetail detail in input.Details)
            {
                // The header's BillType and Draft go with each row's product fields.
                // GoodsCostPrice and CostingMethod are passed unchanged and the last argument is a
                // fixed 0.
                var validationResults = PTypeValidator.Validate((int)input.BillType, // 加上单据类型
                            input.Draft, detail.PID, detail.GoodsCostPrice, detail.CostingMethod, detail.__RowIndex + 1, detail.FullName, "usercode", 0);
                if (validationResults.HasError())
                    return validationResults;
                validationResults = CommonAppValidator.CheckUnit(_dbConnectionFactory, detail.PID ?? 0, detail.UID ?? 0, detail.__RowIndex + 1, detail.FullName, "usercode", true);
                if (validationResults.HasError())
                    return validationResults;
                validationResults = CommonAppValidator.CheckUnit(_dbConnectionFactory, detail.PID ?? 0, detail.MUID ?? 0, detail.__RowIndex + 1, detail.FullName, "usercode");
                if (validationResults.HasError())
                    return validationResults;
                validationResults = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, input.Draft, detail.PID ?? 0, detail.CostingMethod, detail.GoodsNumber, detail.__RowIndex + 1, detail.FullName, "goodsnumber");
                if (validationResults.HasError())
                    return validationResults;

                validationResults = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, detail.PID ?? 0, detail.ItemID ?? 0, detail.__RowIndex + 1, detail.FullName, "itemid");
                if (validationResults.HasError())
                    return validationResults;
                // Each row's KID is checked together with the header's SID, BillType and KOutID.
                // The error text uses the header's KOutFullName rather than the row's KFullName.
                validationResults = StockValidator.NewValidate(_dbConnectionFactory.Create(), detail.KID ?? 0, input.SID, detail.__RowIndex + 1, input.KOutFullName, "kid", "出库仓库", input.BillType, input.KOutID.Value);
                if (validationResults.HasError())
                    return validationResults;
                if (input.ImportType != 1060) //当从关联生产订单生成的调整并且使用了货位，不验证货位
                {
                    validationResults = CargoValidator.Validate(detail.CargoID, detail.__RowIndex + 1, detail.KID ?? 0, detail.CargoFullName, "cargoid", "货位");
                    if (validationResults.HasError())
                        return validationResults;
                }
                //验证服务类商品不能保存
                var result = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
                // The service-product test runs after all the lookups above. A service product
                // with a bad unit therefore reports the unit error first.
                if (commonDomainValidator.IsServicePType(detail.PID ?? 0))
                {
                    return result.AddError(string.Format("单据第{0}行商品是服务商品，不能保存！", detail.__RowIndex + 1), detail.__RowIndex + 1, "usercode");
                }
                // Shared prefix for the missing-value errors; each case adds the name of the empty
                // column.
                string errorMsg = string.Format("单据表体第{0}行商品没有填写", detail.__RowIndex + 1);
                if ((detail.MQty == null || detail.MQty == 0) && UserConfigSetting.DoubleUnit)
                {
                    return result.AddError(errorMsg + "数量！", detail.__RowIndex + 1, "mqty");
                }
                else if (detail.MQty != null && detail.MQty < 0 && UserConfigSetting.DoubleUnit)
                {
                    return result.AddError(string.Format("单据表体第{0}行商品数量不能为负数", detail.__RowIndex + 1), detail.__RowIndex + 1, "mqty");
                }

                // Example: Qty 0 on the row with __RowIndex 2 returns the missing base-quantity
                // error for row 3, keyed to qty.
                if (detail.Qty == null || detail.Qty == 0)
                {
                    return result.AddError(errorMsg + "基本单位数量！", detail.__RowIndex + 1, "qty");
                }
                else if (detail.Qty != null && detail.Qty < 0)
                {
                    return result.AddError(string.Format("单据表体第{0}行商品基本单位数量不能为负数", detail.__RowIndex + 1), detail.__RowIndex + 1, "qty");
                }
                else if (detail.Price == null)
                {
                    return result.AddError(errorMsg + "基本单位出库价格！", detail.__RowIndex + 1, "price");
                }
                else if (UserConfigSetting.DoubleUnit && detail.FloatUID != null && detail.FloatUID > 0)
                {
                    // This branch is the last link of the same else-if chain. It is reached only
                    // after Qty is positive and Price is non-null, and the rate is checked before
                    // the quantity.
                    if (detail.FloatUnitRate == null)
                    {
                        return result.AddError(errorMsg + "浮动换算率！", detail.__RowIndex + 1, "floatunitrate");
                    }
                    if (detail.FloatQty == null)
                    {
                        return result.AddError(errorMsg + "浮动单位数量！", detail.__RowIndex + 1, "floatqty");
                    }
                }
            }



            // Reached only when every row passed every check.
            return null;

        }
    }
}
