/*
 * Checks the detail rows of a retail return bill input and returns either null or a list holding
 * the first error found. Validate walks the rows in order. For each row it first runs the injected
 * product and cargo validators and the shared CommonAppValidator checks, which receive the
 * database factory. It then checks that quantity, prices, amounts, discount and tax are present
 * and in range. The first failure on any row ends the run, so a bill with several bad rows reports
 * only the earliest one. The injected validator properties Validate calls must be assigned before
 * it runs, and the database factory comes from the constructor.
 */
using System.Collections.Generic;
using Galbenia;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation.Etype;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos.Validation
{
    /// <summary>
    /// Each error pairs a one-based row number with a lowercase field key such as usercode, nmprice
    /// or tax.
    /// </summary>
    public class RetailBackBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// 数据库连接
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 商品验证器
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// 库存验证器
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 货位验证器
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }

        /// <summary>
        /// 营业员验证器
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        public RetailBackBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Returns null when target is not a RetailBackBillInput and also when every row passes.
        /// Otherwise it returns a list holding the single first error.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            // The upper tax bound is exclusive: a rate of 13 passes, while 100, 100.5 and any
            // negative rate fail.
            var taxLimit = 100;

            var model = target as RetailBackBillInput;
            if (model == null)
            {
                return null;
            }

            // A null or empty detail list is reported against row 1 on the usercode field.
            if (model.Details == null || model.Details.Count == 0)
            {
                return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");
            }

            // Rows are checked in list order, and every check returns at once, so later rows are
            // never examined after one fails. The product validator runs first with the bill type,
            // draft flag and costing method.
            foreach (var item in model.Details)
            {
                //验证商品
                var vPType = PTypeValidator.Validate((int)model.BillType, model.Draft, item.PID, null, item.CostingMethod,
                    item.__RowIndex + 1, item.FullName, "usercode");
                if (vPType.HasError()) return vPType;
                //验证单位
                var vUnit = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, item.UID ?? 0, item.__RowIndex + 1, item.FullName, "usercode");
                // A null PID, UID or MUID becomes 0 before the unit checks. The sale unit is
                // checked first, then the counting unit with the extra false argument.
                if (vUnit.HasError()) return vUnit;
                //验证出库计数单位
                var vMUnit = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, item.MUID ?? 0, item.__RowIndex + 1, item.FullName, "usercode", false);
                if (vMUnit.HasError()) return vMUnit;
                //验证批号
                var vGoodsNumber = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, model.Draft, item.PID ?? 0, item.CostingMethod, item.GoodsNumber, item.__RowIndex + 1, item.FullName, "goodsnumber");
                // Batch number errors point at the goodsnumber field, and free item errors point
                // at itemid.
                if (vGoodsNumber.HasError()) return vGoodsNumber;
                //验证自由项
                var vfreeItem = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, item.PID ?? 0, item.ItemID ?? 0, item.__RowIndex + 1, item.FullName, "itemid");
                if (vfreeItem.HasError()) return vfreeItem;
                // Cargo is validated only when ImportType is not 1060. A null KID is passed as 0.
                if (model.ImportType != 1060)
                {
                    //验证货位
                    var vCargo = CargoValidator.Validate(item.CargoID, item.__RowIndex + 1, (long)(item.KID ?? 0), item.CargofullName, "cargoid", "货位");
                    if (vCargo.HasError()) return vCargo;
                }

                // Each AddError call below returns this list directly, so a row yields at most one
                // error.
                var result = new List<ValidationResult>();

                //价格数量验证
                string prefix = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                // prefix is completed with the missing field's name, and prefix2 is used for the
                // not-allowed-to-be-zero messages. For __RowIndex 0, both refer to row 1.
                string prefix2 = string.Format("单据表体第{0}行商品", item.__RowIndex + 1);
                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return result.AddError(prefix + "商品！", item.__RowIndex + 1, "usercode");
                }
                // Quantity must be present and non-zero. A negative quantity passes this check.
                if (item.MQty == null || item.MQty == 0)
                {
                    return result.AddError(prefix + "数量！", item.__RowIndex + 1, "mqty");
                }
                if (item.NMPrice == null)
                {
                    return result.AddError(prefix + "单价！", item.__RowIndex + 1, "nmprice");
                }

                if (item.NMTaxPrice == null)
                {
                    return result.AddError(prefix + "税后单价！", item.__RowIndex + 1, "nmtaxprice");
                }

                if (item.NMDiscountPrice == null)
                {
                    return result.AddError(prefix + "折后单价！", item.__RowIndex + 1, "nmdiscountprice");
                }

                // The zero checks on price, tax price and discount price apply only when the
                // LimitSetting flag is false and the row is not a gift. A gift row priced at 0
                // passes, and so does every row when the flag is true.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NMPrice == 0 && !item.IsGift)
                {
                    return result.AddError(prefix2 + "单价不允许为零！", item.__RowIndex + 1, "nmprice");
                }
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NMTaxPrice == 0 && !item.IsGift)
                {
                    return result.AddError(prefix2 + "税后单价不允许为零！", item.__RowIndex + 1, "nmtaxprice");
                }
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NMDiscountPrice == 0 && !item.IsGift)
                {
                    return result.AddError(prefix2 + "折后单价不允许为零！", item.__RowIndex + 1, "nmdiscountprice");
                }

                if (item.Discount == null)
                {
                    return result.AddError(prefix + "扣率！", item.__RowIndex + 1, "discount");
                }

                // A discount of 0 passes and -0.1 fails.
                if (item.Discount != null && item.Discount < 0)
                {
                    return result.AddError(prefix + "扣率，且系统要求大于等于0！", item.__RowIndex + 1, "discount");
                }

                if (item.Tax == null)
                {
                    return result.AddError(prefix + "税率！", item.__RowIndex + 1, "tax");
                }

                if (item.Tax < 0 || item.Tax >= taxLimit)
                {
                    // The message text hard-codes 100, so changing taxLimit also means changing
                    // this text.
                    return result.AddError(string.Format("单据表体第{0}行商品税率不能小于0或者大于等于100！", item.__RowIndex + 1), item.__RowIndex + 1, "tax");
                }

                // Amounts follow the same pattern as prices: a null amount always fails, while a
                // zero amount fails only under the non-gift rule further down.
                if (item.NTotal == null)
                {
                    return result.AddError(prefix + "金额！", item.__RowIndex + 1, "ntotal");
                }

                if (item.NDiscountTotal == null)
                {
                    return result.AddError(prefix + "折后金额！", item.__RowIndex + 1, "ndiscounttotal");
                }

                if (item.NTaxTotal == null)
                {
                    return result.AddError(prefix + "含税金额！", item.__RowIndex + 1, "ntaxtotal");
                }


                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NTotal == 0 && !item.IsGift)
                {
                    return result.AddError(prefix2 + "金额不允许为零！", item.__RowIndex + 1, "ntotal");
                }
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NDiscountTotal == 0 && !item.IsGift)
                {
                    return result.AddError(prefix2 + "折后金额不允许为零！", item.__RowIndex + 1, "ndiscounttotal");
                }
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NTaxTotal == 0 && !item.IsGift)
                {
                    return result.AddError(prefix2 + "含税金额不允许为零！", item.__RowIndex + 1, "ntaxtotal");
                }

                // The floating conversion rate and floating quantity are required only when double
                // units are enabled and the row has a positive FloatUID. Otherwise they are not
                // checked at all.
                if (UserConfigSetting.DoubleUnit && item.FloatUID != null && item.FloatUID > 0)
                {
                    if (item.FloatUnitRate == null)
                    {
                        return result.AddError(prefix + "浮动换算率！", item.__RowIndex + 1, "floatunitrate");
                    }

                    if (item.FloatQty == null)
                    {
                        return result.AddError(prefix + "浮动单位数量！", item.__RowIndex + 1, "floatqty");
                    }
                }
            }

            // This point is reached only when every row has passed every check.
            return null;

        }

        /// <summary>
        /// Looks for an active price row for the product and unit, and only its existence matters.
        /// When either id is 0 or less, no query runs and the method returns null.
        /// </summary>
        private List<ValidationResult> CheckUnit(int pid, int unitid, int rowindex, string name, string field)
        {
            var result = new List<ValidationResult>();
            // The using block disposes the connection when it exits, including on the early error
            // return.
            using (var dbconn = _dbConnectionFactory.Create())
            {
                if (unitid > 0 && pid > 0)
                {
                    var type = dbconn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.Bas_PType_Price WHERE pid = @pid AND UnitId = @unitid AND IsUse =  1", new { pid = pid, unitid = unitid });

                    if (type == null)
                    {
                        return result.AddError(string.Format("单据第{0}商品 [{1}] 的单位不存在，请确认后重试！", rowindex, name), rowindex, field);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 检查批号信息
        /// </summary>
        /// <param name="pid">商品</param>
        /// <param name="goodsnumber">批号</param>
        /// <param name="rowindex">行号</param>
        /// <param name="name">商品名字</param>
        /// <param name="field">错误字段</param>
        /// <returns></returns>
        private List<ValidationResult> CheckGoodsNumber(int pid, string goodsnumber, int rowindex, string name, string field)
        {
            var result = new List<ValidationResult>();
            using (var dbconn = _dbConnectionFactory.Create())
            {
                // The lookup runs only when batch numbers are enabled and pid is positive. An
                // error needs the product flagged for batch numbers, an empty goodsnumber and
                // Costing equal to 0 or 3.
                if (UserConfigSetting.IfUseGoodsNumber && pid > 0)
                {
                    var type = dbconn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND IfUseGoodsNum = 1", new { pid = pid });

                    if (type != null && string.IsNullOrEmpty(goodsnumber) && (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 3))
                    {
                        return result.AddError(string.Format("单据第{0}商品 [{1}] 采用批号管理，请双击“批号”选择批号信息！", rowindex, name), rowindex, field);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 验证自由项
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="itemid"></param>
        /// <param name="rowindex"></param>
        /// <param name="name"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private List<ValidationResult> CheckFreeItem(int pid, int itemid, int rowindex, string name, string field)
        {
            var result = new List<ValidationResult>();

            using (var dbconn = _dbConnectionFactory.Create())
            {
                // The lookup runs only when free items are enabled and pid is positive. A product
                // with a positive ItemTypeid then fails if itemid is 0, which includes a null
                // ItemID that the caller turned into 0.
                if (UserConfigSetting.IsFreeItem && pid > 0)
                {
                    var type = dbconn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND ItemTypeid > 0", new { pid = pid });

                    if (type != null && itemid == 0)
                    {
                        return result.AddError(string.Format("单据第{0}商品 [{1}] 属于自由项管理，请填写自由项信息！", rowindex, name), rowindex, field);
                    }
                }
            }

            return null;
        }
    }
}
