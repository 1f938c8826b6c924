/*
 * Validates the detail rows of a goods exchange bill, which carries an outgoing list (DetailsOut)
 * and an incoming list (DetailsIn), and returns at most one error, tagged with its one-based row
 * and the grid it belongs to. Each row goes first through the product, warehouse and bin validator
 * properties. It then goes through CommonAppValidator checks for units, serial numbers and free
 * items, which take the stored database context factory. Last come field checks on quantity,
 * prices, discount, tax, amounts and double-unit data, whose strictness depends on
 * UserConfigSetting and LimitSetting. The validator properties are read without null checks, so
 * they must be assigned before Validate is called.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.Config;
using System;
using TelriDor.Web.CommonModules.Validation.Etype;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos.Validation
{
    /// <summary>
    /// 校验明细
    /// </summary>
    public class SaleGoodsExchangeBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Product validator used for both grids, with the bill type, draft flag, product id and
        /// costing method; it must be set before Validate runs, since a null here throws
        /// NullReferenceException on the first row.
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// Warehouse validator; each row's KID is checked together with the bill-level SID, and the
        /// label argument names which warehouse the message refers to.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// Bin validator; each row's CargoID is checked against that same row's KID, not against
        /// any bill-level warehouse.
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// Context factory handed to every CommonAppValidator call that looks up units, serial
        /// numbers or free items; the shelf-life check and the field checks do not use it.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SaleGoodsExchangeBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            // Only the factory is set here; the four validator properties are left null until
            // assigned from outside.
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Returns the first error only, tagged with its row and grid (out or in), or null when
        /// every row passes or the target is not a SaleGoodsExchangeBillInput. All outgoing rows
        /// are checked before any incoming row, so an incoming error is only reported once the
        /// outgoing list is clean.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            // Upper bound for the tax rate, exclusive: a tax of 100 is already rejected.
            int _billRateMax = 100;
            // The as cast also gives null for a null target, so a null target takes the same early
            // null return as a target of the wrong type.
            var info = target as SaleGoodsExchangeBillInput;
            if (info == null)
            {
                // A target of another type yields null, which callers read as no errors.
                return null;
            }
            // An empty outgoing list is reported against row 1 because there is no real row to
            // point at.
            if (info.DetailsOut == null || info.DetailsOut.Count == 0)
            {
                // The "usercode" field name points the error at the product code column, and the
                // 出库 tag places it in the outgoing grid, so the empty-list message shows against
                // that grid's first row.
                return new List<ValidationResult>().AddError("请选择出库商品", 1, "usercode").WithGridClassify(DetailClassify.出库);
            }
            else
            {
                // Rows are visited in list order, so the error returned belongs to the earliest
                // failing row in the list, which is not necessarily the row with the lowest
                // __RowIndex.
                foreach (var detail in info.DetailsOut)
                {
                    // Product checks run before the row's own fields, so a bad product is reported
                    // ahead of missing quantity or price on the same row. The outgoing side passes
                    // the goods cost price; the incoming side passes null.
                    var pTypeResult = PTypeValidator
                        .Validate((int)info.BillType
                        , info.Draft//保存验证零库存或编辑时重算未判断
                        , detail.PID
                        , detail.GoodsCostPrice
                        , detail.CostingMethod
                        , detail.__RowIndex + 1
                        , detail.FullName
                        , "usercode"
                        , 0
                        )
                        .WithGridClassify(DetailClassify.出库);
                    // A result without an error is dropped and the next check runs; results are
                    // never merged, so even a passing check's entries do not reach the caller.
                    if (pTypeResult.HasError())
                        return pTypeResult;

                    // A missing unit id is passed as 0, leaving CheckUnit to report it.
                    var validateUnitResult = CommonAppValidator.CheckUnit(_dbConnectionFactory, detail.PID ?? 0, detail.UID ?? 0, detail.__RowIndex + 1, detail.FullName, "usercode").WithGridClassify(DetailClassify.出库);
                    // Base unit failures stop the row before the MUID check below, so a row with
                    // both units wrong reports only the UID problem.
                    if (validateUnitResult.HasError())
                        return validateUnitResult;


                    // Second unit check, for the row's MUID, with the extra false argument that
                    // the base unit check does not pass.
                    var validateMUnitResult = CommonAppValidator.CheckUnit(_dbConnectionFactory, detail.PID ?? 0, detail.MUID ?? 0, detail.__RowIndex + 1, detail.FullName, "usercode", false).WithGridClassify(DetailClassify.出库);
                    // Passing MUID as 0 when unset leaves the decision about a missing unit to
                    // CheckUnit rather than to this method.
                    if (validateMUnitResult.HasError())
                        return validateMUnitResult;



                    // Serial number check depends on Draft and the costing method; the incoming
                    // side passes an extra true that the outgoing side does not.
                    var validateGoodsNumberResult = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, info.Draft, detail.PID ?? 0, detail.CostingMethod, detail.GoodsNumber, detail.__RowIndex + 1, detail.FullName, "goodsnumber").WithGridClassify(DetailClassify.出库);
                    // The field name "goodsnumber" makes a serial number failure point at that
                    // column rather than at the product code.
                    if (validateGoodsNumberResult.HasError())
                        return validateGoodsNumberResult;


                    // ItemID is passed as 0 when unset, and "itemid" targets the free-item column.
                    var validateFreeItemResult = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, detail.PID ?? 0, detail.ItemID ?? 0, detail.__RowIndex + 1, detail.FullName, "itemid").WithGridClassify(DetailClassify.出库);
                    if (validateFreeItemResult.HasError())
                        return validateFreeItemResult;

                    //保质期校验
                    var validateValidDateResult = CommonAppValidator.CheckPtypeValidate(detail.ValidDate, detail.__RowIndex + 1, detail.FullName, "usercode").WithGridClassify(DetailClassify.出库);
                    // Shelf life on the outgoing side is judged from ValidDate alone; ProduceDate
                    // is not compared here as it is for incoming rows.
                    if (validateValidDateResult.HasError())
                        return validateValidDateResult;

                    // The warehouse is checked together with the bill's SID; the label text tells
                    // the outgoing warehouse from the incoming one in the message.
                    var validateStockResult = StockValidator
                       .Validate(detail.KID
                       , info.SID
                       , detail.__RowIndex + 1
                       , detail.KFullName
                       , "kid"
                       , "出库仓库"
                       )
                       .WithGridClassify(DetailClassify.出库);
                    // A warehouse failure stops the row before the bin check, so a bin is never
                    // checked against a warehouse that itself failed.
                    if (validateStockResult.HasError())
                        return validateStockResult;

                    // The bin is checked against the row's warehouse, with 0 standing in when no
                    // warehouse is set.
                    var validateCargoResult = CargoValidator
                       .Validate(detail.CargoID
                       , detail.__RowIndex + 1
                       , detail.KID ?? 0
                       , detail.CargofullName
                       , "cargoid"
                       , "货位"
                       )
                       .WithGridClassify(DetailClassify.出库);
                    // Only after every lookup-based check passes does the method move on to the
                    // row's own fields below.
                    if (validateCargoResult.HasError())
                        return validateCargoResult;

                    // Fresh list per row; every branch below returns at the first error, so it
                    // never holds more than one entry.
                    List<ValidationResult> errors = new List<ValidationResult>();

                    // __RowIndex is zero-based; messages and results use the one-based row a user
                    // sees.
                    string detail_user_pre = string.Format("单据表体第{0}行商品没有填写", detail.__RowIndex + 1);
                    // detail_pre opens the "not allowed to be zero" messages, while
                    // detail_user_pre opens the "not filled in" messages; both carry the one-based
                    // row number.
                    string detail_pre = string.Format("单据表体第{0}行商品", detail.__RowIndex + 1);
                    // Product code is checked after the product id checks above, so a row with a
                    // bad id is reported by those first.
                    if (string.IsNullOrEmpty(detail.UserCode))
                    {
                        // Once the product code is present, the path splits on whether the current
                        // save or approval mode permits a row without quantity.
                        return errors.AddError(detail_user_pre + "商品！", detail.__RowIndex + 1, "usercode").WithGridClassify(DetailClassify.出库);
                    }
                    // When the config lets a draft save (NoNeedQtySave) or an approval pass
                    // (NoNeedQtyPass) without quantity, a zero or missing quantity is still
                    // rejected when any branch below matches. Otherwise the row needs a non-zero
                    // quantity and the full price, discount, tax and amount checks.
                    if ((info.Draft && UserConfigSetting.NoNeedQtySave || !info.Draft && UserConfigSetting.NoNeedQtyPass) && (detail.MQty == null || detail.MQty == 0))
                    {
                        // Costing methods 1 and 3 always need a quantity, even under the
                        // no-quantity settings.
                        if (detail.CostingMethod == 1 || detail.CostingMethod == 3)
                        {
                            // Example: draft save with NoNeedQtySave on, MQty null and
                            // CostingMethod 3 gives this error even though the setting would
                            // otherwise let the row through.
                            return errors.AddError(detail_user_pre + "数量！", detail.__RowIndex + 1, "mqty").WithGridClassify(DetailClassify.出库);
                        }
                        else if (detail.NMPrice != null && detail.NMPrice != 0 || detail.NMTaxPrice != null && detail.NMTaxPrice != 0 || detail.NMDiscountPrice != null && detail.NMPrice != 0)
                        {
                            return errors.AddError(detail_user_pre + "数量！", detail.__RowIndex + 1, "mqty").WithGridClassify(DetailClassify.出库);
                        }
                        else if ((detail.NTotal != null && detail.NTotal != 0) || (detail.NDiscountTotal != null && detail.NDiscountTotal != 0) || (detail.NTaxTotal != null && detail.NTaxTotal != 0))
                        {
                            // Example: draft save with NoNeedQtySave on, MQty 0, CostingMethod 2
                            // and NTotal 50 is rejected here for missing quantity. If every price
                            // and amount is null or zero, none of the branches match, and the row
                            // passes with no price, discount, tax or amount checks at all.
                            return errors.AddError(detail_user_pre + "数量！", detail.__RowIndex + 1, "mqty").WithGridClassify(DetailClassify.出库);
                        }
                    }
                    else
                    {
                        // This branch also runs when the no-quantity setting applies but MQty is
                        // non-zero. For example, draft with NoNeedQtySave on and MQty 5 still gets
                        // every price, discount, tax and amount check below.
                        if (detail.MQty == null || detail.MQty == 0)
                        {
                            return errors.AddError(detail_user_pre + "数量！", detail.__RowIndex + 1, "mqty").WithGridClassify(DetailClassify.出库);
                        }
                        // Null prices are rejected regardless of settings; zero prices are
                        // rejected only below when the zero-price limit allows it.
                        if (detail.NMPrice == null)
                        {
                            return errors.AddError(detail_user_pre + "单价！", detail.__RowIndex + 1, "nmprice").WithGridClassify(DetailClassify.出库);
                        }
                        if (detail.NMTaxPrice == null)
                        {
                            return errors.AddError(detail_user_pre + "税后单价！", detail.__RowIndex + 1, "nmtaxprice").WithGridClassify(DetailClassify.出库);
                        }
                        if (detail.NMDiscountPrice == null)
                        {
                            return errors.AddError(detail_user_pre + "折后单价！", detail.__RowIndex + 1, "nmdiscountprice").WithGridClassify(DetailClassify.出库);
                        }
                        // Unless LIMIT_SALE_NOTGIFT_PRICEZERO is set, a non-gift row may not have
                        // a zero price; gift rows may always be zero.
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NMPrice == 0 && detail.IsGift == false)
                        {
                            return errors.AddError(detail_pre + "单价不允许为零！", detail.__RowIndex + 1, "nmprice").WithGridClassify(DetailClassify.出库);
                        }
                        // The three zero-price checks run in order: unit price, after-tax price,
                        // then discounted price. A non-gift row with all three at zero reports
                        // only the unit price.
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NMTaxPrice == 0 && detail.IsGift == false)
                        {
                            return errors.AddError(detail_pre + "税后单价不允许为零！", detail.__RowIndex + 1, "nmtaxprice").WithGridClassify(DetailClassify.出库);
                        }
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NMDiscountPrice == 0 && detail.IsGift == false)
                        {
                            return errors.AddError(detail_pre + "折后单价不允许为零！", detail.__RowIndex + 1, "nmdiscountprice").WithGridClassify(DetailClassify.出库);
                        }

                        // Discount presence is checked before its range, so the range message
                        // below is only seen for a value that is actually filled in.
                        if (detail.Discount == null)
                        {
                            return errors.AddError(detail_user_pre + "扣率！", detail.__RowIndex + 1, "discount").WithGridClassify(DetailClassify.出库);
                        }
                        // Discount must be present and non-negative; no upper bound is enforced
                        // here.
                        if (detail.Discount != null && detail.Discount < 0)
                        {
                            // Example: Discount -0.1 fails here, while 0 passes, so a full
                            // discount of zero is accepted.
                            return errors.AddError(detail_user_pre + "扣率，且系统要求大于等于0！", detail.__RowIndex + 1, "discount").WithGridClassify(DetailClassify.出库);
                        }

                        if (detail.Tax == null)
                        {
                            return errors.AddError(detail_user_pre + "税率！", detail.__RowIndex + 1, "tax").WithGridClassify(DetailClassify.出库);
                        }
                        // Tax is a percentage in the range 0 up to but not including 100, so 99.99
                        // passes and 100 fails.
                        if ((detail.Tax != null && detail.Tax < 0) || (detail.Tax != null && detail.Tax >= _billRateMax))
                        {
                            // The tax message is built on its own rather than from
                            // detail_user_pre, because it reports an out-of-range value and not a
                            // missing one.
                            return errors.AddError(string.Format("单据表体第{0}行商品税率不能小于0或者大于等于100！", detail.__RowIndex + 1), detail.__RowIndex + 1, "tax").WithGridClassify(DetailClassify.出库);
                        }

                        // All three amounts must be present before any of them is tested for zero.
                        if (detail.NTotal == null)
                        {
                            // Amounts are checked only after prices, discount and tax pass, so a
                            // row missing both a price and an amount reports the price first.
                            return errors.AddError(detail_user_pre + "金额！", detail.__RowIndex + 1, "ntotal").WithGridClassify(DetailClassify.出库);
                        }
                        if (detail.NDiscountTotal == null)
                        {
                            return errors.AddError(detail_user_pre + "折后金额！", detail.__RowIndex + 1, "ndiscounttotal").WithGridClassify(DetailClassify.出库);
                        }
                        if (detail.NTaxTotal == null)
                        {
                            return errors.AddError(detail_user_pre + "含税金额！", detail.__RowIndex + 1, "ntaxtotal").WithGridClassify(DetailClassify.出库);
                        }


                        // Zero amounts follow the same rule as zero prices: allowed for gifts or
                        // when LIMIT_SALE_NOTGIFT_PRICEZERO is set.
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NTotal == 0 && detail.IsGift == false)
                        {
                            // Example: with LIMIT_SALE_NOTGIFT_PRICEZERO off, a non-gift row with
                            // NTotal 0 fails here even if its prices were non-zero; the same row
                            // marked as a gift passes.
                            return errors.AddError(detail_pre + "金额不允许为零！", detail.__RowIndex + 1, "ntotal").WithGridClassify(DetailClassify.出库);
                        }
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NDiscountTotal == 0 && detail.IsGift == false)
                        {
                            return errors.AddError(detail_pre + "折后金额不允许为零！", detail.__RowIndex + 1, "ndiscounttotal").WithGridClassify(DetailClassify.出库);
                        }
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NTaxTotal == 0 && detail.IsGift == false)
                        {
                            return errors.AddError(detail_pre + "含税金额不允许为零！", detail.__RowIndex + 1, "ntaxtotal").WithGridClassify(DetailClassify.出库);
                        }

                        //开启双单位换算率
                        if (UserConfigSetting.DoubleUnit && detail.FloatUID != null && detail.FloatUID > 0)
                        {
                            // Only rows with a positive FloatUID need these fields, and only while
                            // DoubleUnit is on; a null or zero FloatUID skips both checks.
                            if (detail.FloatUnitRate == null)
                            {
                                return errors.AddError(detail_user_pre + "浮动换算率！", detail.__RowIndex + 1, "floatunitrate").WithGridClassify(DetailClassify.出库);
                            }
                            if (detail.FloatQty == null)
                            {
                                // Float fields are checked for presence only, so a FloatUnitRate
                                // or FloatQty of 0 is accepted.
                                return errors.AddError(detail_user_pre + "浮动单位数量！", detail.__RowIndex + 1, "floatqty").WithGridClassify(DetailClassify.出库);
                            }
                        }
                    }
                }
            }
            // The incoming list is checked only after every outgoing row passed; an empty list is
            // again reported against row 1.
            if (info.DetailsIn == null || info.DetailsIn.Count == 0)
            {
                // The 入库 tag places this message in the incoming grid, separate from any
                // outgoing-grid message.
                return new List<ValidationResult>().AddError("请选择入库商品", 1, "usercode").WithGridClassify(DetailClassify.入库);
            }
            else
            {
                // Incoming rows follow the outgoing sequence with these differences: no cost price
                // for the product check, a trailing true on the serial number check, no
                // CheckPtypeValidate call, a produce-date versus valid-date comparison after the
                // product code, and the 入库仓库 warehouse label.
                foreach (var detail in info.DetailsIn)
                {
                    // No cost price is passed for incoming goods, unlike the outgoing side.
                    var pTypeResult = PTypeValidator
                                .Validate((int)info.BillType
                                , info.Draft//保存验证零库存或编辑时重算未判断
                                , detail.PID
                                , null
                                , detail.CostingMethod
                                , detail.__RowIndex + 1
                                , detail.FullName
                                , "usercode"
                                , 0
                                )
                                .WithGridClassify(DetailClassify.入库);
                    // As on the outgoing side, the first product failure ends validation for the
                    // whole bill.
                    if (pTypeResult.HasError())
                        return pTypeResult;

                    //校验单位有效性
                    var validateUnitResult = CommonAppValidator.CheckUnit(_dbConnectionFactory, detail.PID ?? 0, detail.UID ?? 0, detail.__RowIndex + 1, detail.FullName, "usercode").WithGridClassify(DetailClassify.入库);
                    if (validateUnitResult.HasError())
                        return validateUnitResult;

                    // MUID check with the same trailing false as the outgoing side, run only once
                    // the base unit has passed.
                    var validateMUnitResult = CommonAppValidator.CheckUnit(_dbConnectionFactory, detail.PID ?? 0, detail.MUID ?? 0, detail.__RowIndex + 1, detail.FullName, "usercode", false).WithGridClassify(DetailClassify.入库);
                    if (validateMUnitResult.HasError())
                        return validateMUnitResult;


                    // The trailing true is the only difference from the outgoing serial number
                    // check.
                    var validateGoodsNumberResult = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, info.Draft, detail.PID ?? 0, detail.CostingMethod, detail.GoodsNumber, detail.__RowIndex + 1, detail.FullName, "goodsnumber", true).WithGridClassify(DetailClassify.入库);
                    if (validateGoodsNumberResult.HasError())
                        return validateGoodsNumberResult;


                    var validateFreeItemResult = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, detail.PID ?? 0, detail.ItemID ?? 0, detail.__RowIndex + 1, detail.FullName, "itemid").WithGridClassify(DetailClassify.入库);
                    // Free-item failures are tagged to the incoming grid and point at the "itemid"
                    // column.
                    if (validateFreeItemResult.HasError())
                        return validateFreeItemResult;

                    // The same bill-level SID is used for the incoming warehouse as for the
                    // outgoing one; only the label in the message differs.
                    var validateStockResult = StockValidator
                       .Validate(detail.KID
                       , info.SID
                       , detail.__RowIndex + 1
                       , detail.KFullName
                       , "kid"
                       , "入库仓库"
                       )
                       .WithGridClassify(DetailClassify.入库);
                    if (validateStockResult.HasError())
                        return validateStockResult;

                    // The incoming bin is checked against the incoming row's own KID, so the two
                    // grids' bins are validated independently.
                    var validateCargoResult = CargoValidator
                       .Validate(detail.CargoID
                       , detail.__RowIndex + 1
                       , detail.KID ?? 0
                       , detail.CargofullName
                       , "cargoid"
                       , "货位"
                       )
                       .WithGridClassify(DetailClassify.入库);
                    if (validateCargoResult.HasError())
                        return validateCargoResult;

                    // A fresh list is created per row, as on the outgoing side; it holds at most
                    // the single error returned.
                    List<ValidationResult> errors = new List<ValidationResult>();

                    string detail_user_pre = string.Format("单据表体第{0}行商品没有填写", detail.__RowIndex + 1);
                    string detail_pre = string.Format("单据表体第{0}行商品", detail.__RowIndex + 1);
                    // A missing product code is reported before the date and quantity checks.
                    if (string.IsNullOrEmpty(detail.UserCode))
                    {
                        return errors.AddError(detail_user_pre + "商品！", detail.__RowIndex + 1, "usercode").WithGridClassify(DetailClassify.入库);
                    }
                    //保质期校验
                    if (!string.IsNullOrEmpty(detail.ProduceDate) && !string.IsNullOrEmpty(detail.ValidDate) && DateTime.Parse(detail.ProduceDate) > DateTime.Parse(detail.ValidDate))
                    {

                        // Dates are compared only when both strings are non-empty. The test is
                        // strict, so a valid date equal to the produce date passes. DateTime.Parse
                        // reads the text with the current culture and throws FormatException on
                        // text it cannot parse, so such a row ends in an exception rather than a
                        // validation error.
                        return errors.AddError(string.Format("单据表体第{0}行商品有效期不能小于生产日期", detail.__RowIndex + 1), detail.__RowIndex + 1, "validdate").WithGridClassify(DetailClassify.入库);
                    }
                    // Same quantity rules as the outgoing side, tagged to the incoming grid.
                    if ((info.Draft && UserConfigSetting.NoNeedQtySave || !info.Draft && UserConfigSetting.NoNeedQtyPass) && (detail.MQty == null || detail.MQty == 0))
                    {
                        // Costing methods 1 and 3 need a quantity on the incoming side too,
                        // regardless of the no-quantity settings.
                        if (detail.CostingMethod == 1 || detail.CostingMethod == 3)
                        {
                            return errors.AddError(detail_user_pre + "数量！", detail.__RowIndex + 1, "mqty").WithGridClassify(DetailClassify.入库);
                        }
                        else if (detail.NMPrice != null && detail.NMPrice != 0 || detail.NMTaxPrice != null && detail.NMTaxPrice != 0 || detail.NMDiscountPrice != null && detail.NMPrice != 0)
                        {
                            return errors.AddError(detail_user_pre + "数量！", detail.__RowIndex + 1, "mqty").WithGridClassify(DetailClassify.入库);
                        }
                        else if ((detail.NTotal != null && detail.NTotal != 0) || (detail.NDiscountTotal != null && detail.NDiscountTotal != 0) || (detail.NTaxTotal != null && detail.NTaxTotal != 0))
                        {
                            // As on the outgoing side, a row with no quantity and no non-zero
                            // price or amount passes without any of the later field checks.
                            return errors.AddError(detail_user_pre + "数量！", detail.__RowIndex + 1, "mqty").WithGridClassify(DetailClassify.入库);
                        }
                    }
                    else
                    {
                        // Reached when the no-quantity setting does not apply or MQty is non-zero,
                        // so every check below runs in that case.
                        if (detail.MQty == null || detail.MQty == 0)
                        {
                            return errors.AddError(detail_user_pre + "数量！", detail.__RowIndex + 1, "mqty").WithGridClassify(DetailClassify.入库);
                        }
                        if (detail.NMPrice == null)
                        {
                            return errors.AddError(detail_user_pre + "单价！", detail.__RowIndex + 1, "nmprice").WithGridClassify(DetailClassify.入库);
                        }
                        if (detail.NMTaxPrice == null)
                        {
                            return errors.AddError(detail_user_pre + "税后单价！", detail.__RowIndex + 1, "nmtaxprice").WithGridClassify(DetailClassify.入库);
                        }
                        if (detail.NMDiscountPrice == null)
                        {
                            return errors.AddError(detail_user_pre + "折后单价！", detail.__RowIndex + 1, "nmdiscountprice").WithGridClassify(DetailClassify.入库);
                        }
                        // Zero-price rules match the outgoing side: gift rows, or
                        // LIMIT_SALE_NOTGIFT_PRICEZERO turned on, allow zero.
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NMPrice == 0 && detail.IsGift == false)
                        {
                            return errors.AddError(detail_pre + "单价不允许为零！", detail.__RowIndex + 1, "nmprice").WithGridClassify(DetailClassify.入库);
                        }
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NMTaxPrice == 0 && detail.IsGift == false)
                        {
                            return errors.AddError(detail_pre + "税后单价不允许为零！", detail.__RowIndex + 1, "nmtaxprice").WithGridClassify(DetailClassify.入库);
                        }
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NMDiscountPrice == 0 && detail.IsGift == false)
                        {
                            return errors.AddError(detail_pre + "折后单价不允许为零！", detail.__RowIndex + 1, "nmdiscountprice").WithGridClassify(DetailClassify.入库);
                        }

                        // Discount must be present and non-negative, with no upper bound, the same
                        // as for outgoing rows.
                        if (detail.Discount == null)
                        {
                            return errors.AddError(detail_user_pre + "扣率！", detail.__RowIndex + 1, "discount").WithGridClassify(DetailClassify.入库);
                        }
                        if (detail.Discount != null && detail.Discount < 0)
                        {
                            return errors.AddError(detail_user_pre + "扣率，且系统要求大于等于0！", detail.__RowIndex + 1, "discount").WithGridClassify(DetailClassify.入库);
                        }

                        if (detail.Tax == null)
                        {
                            return errors.AddError(detail_user_pre + "税率！", detail.__RowIndex + 1, "tax").WithGridClassify(DetailClassify.入库);
                        }
                        // Tax must be at least 0 and below the same exclusive limit of 100 used
                        // for outgoing rows.
                        if ((detail.Tax != null && detail.Tax < 0) || (detail.Tax != null && detail.Tax >= _billRateMax))
                        {
                            return errors.AddError(string.Format("单据表体第{0}行商品税率不能小于0或者大于等于100！", detail.__RowIndex + 1), detail.__RowIndex + 1, "tax").WithGridClassify(DetailClassify.入库);
                        }

                        // All three incoming amounts must be present before any is tested for
                        // zero.
                        if (detail.NTotal == null)
                        {
                            return errors.AddError(detail_user_pre + "金额！", detail.__RowIndex + 1, "ntotal").WithGridClassify(DetailClassify.入库);
                        }
                        if (detail.NDiscountTotal == null)
                        {
                            return errors.AddError(detail_user_pre + "折后金额！", detail.__RowIndex + 1, "ndiscounttotal").WithGridClassify(DetailClassify.入库);
                        }
                        if (detail.NTaxTotal == null)
                        {
                            return errors.AddError(detail_user_pre + "含税金额！", detail.__RowIndex + 1, "ntaxtotal").WithGridClassify(DetailClassify.入库);
                        }


                        // Zero amounts follow the gift and LIMIT_SALE_NOTGIFT_PRICEZERO rule used
                        // for zero prices.
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NTotal == 0 && detail.IsGift == false)
                        {
                            return errors.AddError(detail_pre + "金额不允许为零！", detail.__RowIndex + 1, "ntotal").WithGridClassify(DetailClassify.入库);
                        }
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NDiscountTotal == 0 && detail.IsGift == false)
                        {
                            return errors.AddError(detail_pre + "折后金额不允许为零！", detail.__RowIndex + 1, "ndiscounttotal").WithGridClassify(DetailClassify.入库);
                        }
                        if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false && detail.NTaxTotal == 0 && detail.IsGift == false)
                        {
                            return errors.AddError(detail_pre + "含税金额不允许为零！", detail.__RowIndex + 1, "ntaxtotal").WithGridClassify(DetailClassify.入库);
                        }

                        //开启双单位换算率
                        if (UserConfigSetting.DoubleUnit && detail.FloatUID != null && detail.FloatUID > 0)
                        {
                            // Double-unit presence checks match the outgoing side and apply only
                            // while DoubleUnit is on and FloatUID is positive.
                            if (detail.FloatUnitRate == null)
                            {
                                return errors.AddError(detail_user_pre + "浮动换算率！", detail.__RowIndex + 1, "floatunitrate").WithGridClassify(DetailClassify.入库);
                            }
                            if (detail.FloatQty == null)
                            {
                                return errors.AddError(detail_user_pre + "浮动单位数量！", detail.__RowIndex + 1, "floatqty").WithGridClassify(DetailClassify.入库);
                            }
                        }

                    }
                }

            }
            // Null means both lists passed every check.
            return null;
        }
    }
}
