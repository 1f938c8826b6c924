/*
 * Checks the detail rows of an AllotPriceBillInput before it is saved. Validate casts the target,
 * rejects a bill with no rows, then walks the rows in list order. For each row it first runs the
 * shared product, unit, serial number, free item, warehouse and cargo checks through the injected
 * validators and CommonAppValidator, then applies local rules on warehouses, quantities, prices
 * and totals. The first failing check returns its result at once, and null is returned when
 * everything passes. Messages number rows as __RowIndex + 1, and several rules depend on the
 * UserConfigSetting.DoubleUnit and LimitSetting flags.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using SqlSugar;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos.Validation
{
    public class AllotPriceBillDetailValidator : ValidatorBase
    {
         /// <summary>
         /// Used both directly by the CommonAppValidator helpers and through Create for the domain
         /// and stock checks.
         /// </summary>
         public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// The constructor does not assign this or the next two validators, so they must be set
        /// before Validate is called or their first use will throw.
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        public IBillStockValidator StockValidator { get; set; }

        public IBillCargoValidator CargoValidator { get; set; }

        public AllotPriceBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            // Built before the type check so the loop can reuse it for the service-product test on
            // each row.
            var commondomainValidator = new CommonDomainValidator(_dbConnectionFactory.Create());
            var input = target as AllotPriceBillInput;
            if (input == null)
            {
                // The same null is returned at the end when every row passes.
                return null;
            }
            if (input.Details == null || input.Details.Count == 0)
            {
                var n = new List<ValidationResult>();
                // Reported against row 1 on the usercode field, because there is no real row to
                // point at.
                return n.AddError("请选择商品", 1, "usercode");
            }

            // Once a row fails, the method returns and later rows are never checked.
            foreach (var de in input.Details)
            {
                //商品自编码检查
                var res = PTypeValidator.Validate((int)input.BillType, input.Draft, de.PID, de.GoodsCostPrice, de.CostingMethod,
                    de.__RowIndex + 1, de.FullName, "usercode");
                if (res.HasError()) return res;
                //基本单位检查
                res = CommonAppValidator.CheckUnit(this._dbConnectionFactory, de.PID ?? 0, de.UID ?? 0,
                    de.__RowIndex + 1, de.FullName, "usercode");
                // The higher-unit check below is the same call with MUID and an extra false
                // argument.
                if (res.HasError()) return res;
                //高级单位检查
                res = CommonAppValidator.CheckUnit(this._dbConnectionFactory, de.PID ?? 0, de.MUID ?? 0,
                    de.__RowIndex + 1, de.FullName, "usercode", false);
                if (res.HasError()) return res;
                //序列号检查
                res = CommonAppValidator.CheckGoodsNumber(this._dbConnectionFactory, input.Draft, de.PID ?? 0, de.CostingMethod, de.GoodsNumber,
                    de.__RowIndex + 1, de.FullName, "goodsnumber");
                if (res.HasError()) return res;
                //自由项检查
                res = CommonAppValidator.CheckFreeItem(this._dbConnectionFactory, de.PID ?? 0, de.ItemID ?? 0,
                    de.__RowIndex + 1, de.FullName, "itemid");
                if (res.HasError()) return res;
                //出库仓库检查
                res = StockValidator.NewValidate(_dbConnectionFactory.Create(), de.KOutID ?? 0, input.SID,
                        de.__RowIndex + 1, de.KOutFullName, "koutid", "出库仓库", input.BillType, input.KOutID.Value);
                if (res.HasError()) return res;
                //出库货位检查
                res = CargoValidator.Validate(de.OutCargoID, de.__RowIndex + 1, (de.KOutID ?? 0), de.OutCargoFullName, "outcargoid", "货位");
                if (res.HasError()) return res;
                //入库仓库检查
                res = StockValidator.NewValidate(_dbConnectionFactory.Create(), de.KInID ?? 0, input.SID,
                        de.__RowIndex + 1, de.KInFullName, "kinid", "入库仓库", input.BillType, input.KInID.Value);
                if (res.HasError()) return res;
                //入库货位检查
                res = CargoValidator.Validate(de.InCargoID, de.__RowIndex + 1, (de.KInID ?? 0), de.InCargoFullName, "incargoid", "货位");
                if (res.HasError()) return res;
                // Collects the row-level errors below; each rule returns it as soon as one error
                // is added.
                var re = new List<ValidationResult>();
                if (commondomainValidator.IsServicePType(de.PID ?? 0))
                {
                    return re.AddError(string.Format("单据第{0}行商品是服务商品，不能保存！",
                        de.__RowIndex + 1), de.__RowIndex + 1, "usercode");
                }
                string noGoods = string.Format("单据表体第{0}行商品没有填写",
                       de.__RowIndex + 1);
                string goods = string.Format("单据表体第{0}行商品",
                       de.__RowIndex + 1);
                // Nullable comparison, so a row whose outbound and inbound warehouse IDs are both
                // null also counts as the same warehouse.
                if (de.KOutID == de.KInID)
                {
                    return re.AddError(string.Format("单据表体第{0}行出货仓库和入货仓库不能相同",
                       de.__RowIndex + 1), de.__RowIndex + 1, "koutid");
                }
                if (string.IsNullOrEmpty(de.UserCode))
                {
                    return re.AddError(
                        noGoods + "商品！", de.__RowIndex + 1, "usercode");
                }
                // MQty is only required when the double-unit setting is on; for example, MQty = 0
                // with DoubleUnit enabled fails with the "数量" message.
                if ((de.MQty == null || de.MQty == 0) && UserConfigSetting.DoubleUnit)
                {
                    return re.AddError(
                         noGoods + "数量！", de.__RowIndex + 1, "mqty");
                }
                // A null MQty makes this comparison false, but the check above has already
                // rejected null.
                if (de.MQty < 0 && UserConfigSetting.DoubleUnit)
                {
                    return re.AddError(string.Format("单据表体第{0}行商品数量不能为负数",
                       de.__RowIndex + 1), de.__RowIndex + 1, "mqty");
                }
                // Qty is required whatever the unit setting is, and 0 counts as not filled in.
                if (de.Qty == null || de.Qty == 0)
                {
                    return re.AddError(
                        noGoods + "基本单位数量！", de.__RowIndex + 1, "qty");
                }
                if (de.Qty < 0)
                {
                    return re.AddError(string.Format("单据表体第{0}行商品基本单位数量不能为负数",
                     de.__RowIndex + 1), de.__RowIndex + 1, "qty");
                }
                // Null prices and totals are rejected here, so the zero and negative rules below
                // only ever see values.
                if (de.Price == null)
                {
                    return re.AddError(noGoods + "基本单位调拨价格！", de.__RowIndex + 1, "price");
                }
               
                if (de.MPrice == null)
                {
                    return re.AddError(noGoods + "调拨价格！", de.__RowIndex + 1, "mprice");
                }
                if (de.Total == null)
                {
                    return re.AddError(noGoods + "金额！", de.__RowIndex + 1, "total");
                }

                //单价为0检查
                if (!LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO && de.Price == 0)
                {
                    //超过选项中指定限制，禁止保存[第8行商品单价为0！]
                    if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                    {
                        // When LIMIT_CHECKCOSTPRICE is on, the error points at the row's price
                        // field. Otherwise the line below reports a general permission error with
                        // row -1 and an empty field name. The MPrice and Total checks follow the
                        // same pattern.
                        return re.AddError(goods + "基本单位调拨价格不允许为零！",
                                  de.__RowIndex + 1, "price");
                    }
                    return re.AddError("没有“允许仓储单据中商品单价为0”的权限，" + string.Format("表体第{0}行", de.__RowIndex + 1) + "不能保存！", -1, "");
                }

                // These zero checks only run when LIMIT_ALLOW_PTYPE_PRICEZERO is off, so with that
                // setting on, a zero price or total passes.
                if (!LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO && de.MPrice == 0)
                {
                    //超过选项中指定限制，禁止保存[第8行商品单价为0！]
                    if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                    {
                        return re.AddError(
                                   goods + "调拨价格不允许为零！",
                                   de.__RowIndex + 1, "mprice");
                    }
                    return re.AddError("没有“允许仓储单据中商品单价为0”的权限，" + string.Format("表体第{0}行", de.__RowIndex + 1) + "不能保存！", -1, "");
                }
                //总价为0检查
                if (!LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO && de.Total == 0)
                {
                    //超过选项中指定限制，禁止保存[第8行商品单价为0！]
                    if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                    {
                        return re.AddError(goods + "金额不允许为零！",
                                  de.__RowIndex + 1, "total");
                    }
                    return re.AddError("没有“允许仓储单据中商品单价为0”的权限，" + string.Format("表体第{0}行", de.__RowIndex + 1) + "不能保存！", -1, "");
                }
               
                // The ?? -1 fallback would treat null as negative, but nulls were already rejected
                // above. The field name is blank when LIMIT_CHECKCOSTPRICE is off and BillNumberId
                // > 0; for example, BillNumberId 42 with the flag off gives field "".
                if ((de.MPrice ?? -1) < 0)
                {
                    return re.AddError(goods + "调拨价格不允许为负！",
                              de.__RowIndex + 1, (!LimitSetting.LIMIT_CHECKCOSTPRICE && input.BillNumberId > 0) ? "" : "mprice");
                }
                if ((de.Price ?? -1) < 0)
                {
                    return re.AddError(goods + "基本单位调拨价格不允许为负！",
                              de.__RowIndex + 1, (!LimitSetting.LIMIT_CHECKCOSTPRICE && input.BillNumberId > 0) ? "" : "price");
                }
                if ((de.Total ?? -1) < 0)
                {
                    return re.AddError(goods + "金额不允许为负！",
                              de.__RowIndex + 1, (!LimitSetting.LIMIT_CHECKCOSTPRICE && input.BillNumberId > 0) ? "" : "total");
                }

                //浮动单位是否启用
                if (UserConfigSetting.DoubleUnit && de.FloatUID != null && de.FloatUID > 0)
                {
                    //浮动单位不空，检查换算率
                    if (de.FloatUnitRate == null)
                    {
                        // Floating-unit fields are only required when DoubleUnit is on and
                        // FloatUID is above 0; a FloatUID of null or 0 skips both checks.
                        return re.AddError(
                                 noGoods + "浮动换算率！", de.__RowIndex + 1, "floatunitrate");
                    }
                    if (de.FloatQty == null)
                    {
                        return re.AddError(
                                 noGoods + "浮动单位数量！", de.__RowIndex + 1, "floatqty");
                    }
                }
            }
            // Reached only after every row has passed all checks.
            return null;
        }
    }

}
