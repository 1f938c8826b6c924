/*
 * Validates a purchase goods-exchange bill before it is saved. It checks the outbound rows first
 * and the inbound rows second, and returns a list holding the first error it finds, or null. Each
 * row first goes through the injected product, stock and cargo validators and through the shared
 * CommonAppValidator unit, goods-number and free-item checks; a failure in any of them ends
 * validation at once. The row's own quantity, price, discount, tax and amount fields are then
 * checked by local rules that depend on the draft flag, UserConfigSetting and LimitSetting. Errors
 * on outbound rows are tagged with grid classify 1, and errors on inbound rows with 0.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos.Validation
{
    /// <summary>
    /// Adds one Validate override to ValidatorBase. The constructor sets only the database factory.
    /// The four validator properties below are called for every row without a null check, so they
    /// must be assigned before Validate runs.
    /// </summary>
    public class BuyGoodsExchangeBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// 数据库工厂实例
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// Checks the product on each row. Outbound rows pass the row's GoodsCostPrice; inbound
        /// rows pass null and an extra trailing 1.
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// Checks each row's KID against the bill-level SID, using a label that names the outbound
        /// or inbound stock.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// Checks each row's CargoID together with that row's KID, with a null KID passed as 0.
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }


        /// <summary>
        /// The factory is stored only so it can be handed to every CommonAppValidator unit,
        /// goods-number and free-item call in Validate.
        /// </summary>
        public BuyGoodsExchangeBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

       
        /// <summary>
        /// Stops at the first failure, so a call reports at most one error. If an outbound row
        /// fails, the inbound rows are never examined. A null return means either that everything
        /// passed or that the target was not a BuyGoodsExchange_SaveBillInput; the result alone
        /// does not tell these apart.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            #region 参数预处理
            // Tax must lie in the half-open range [0, MAX_TAX). For example, 0, 13 and 99.5 pass,
            // while -1 and 100 fail.
            const int MAX_TAX = 100;
            // The as cast yields null for any other type instead of throwing, which leads to the
            // null return on the next line.
            var input = target as BuyGoodsExchange_SaveBillInput;
            if (input == null) return null;
            #endregion
            #region 检查退货商品
            //检查退货商品
            {
                // A null or empty outbound list fails before any row is looked at. The error is
                // reported against row 1 with the USERCODE key and grid 1.
                if (input.DetailsOut == null || input.DetailsOut.Count == 0)
                {
                    return new List<ValidationResult>().AddError("请选择出库商品", 1, ValidationResultListExtensions.USERCODE).WithGridClassify(1, "");
                }
                // Rows are checked in list order. Every message and row argument uses __RowIndex +
                // 1, so a zero-based index of 0 is shown to the user as row 1.
                foreach (var d in input.DetailsOut)
                {
                    //检查商品
                    var result = PTypeValidator.Validate((int)input.BillType, input.Draft, d.PID, d.GoodsCostPrice, d.CostingMethod, d.__RowIndex + 1, d.FullName, ValidationResultListExtensions.USERCODE).WithGridClassify(1, "");
                    // Each external result is tagged with grid 1 and returned as it stands once it
                    // holds an error. Later checks on the same row and all later rows are then
                    // skipped.
                    if (result.HasError()) return result;
                    //验证单位选择正确性
                    result = CommonAppValidator.CheckUnit(_dbConnectionFactory, d.PID ?? 0, d.UID ?? 0, d.__RowIndex + 1, d.FullName, ValidationResultListExtensions.USERCODE, true).WithGridClassify(1,"");
                    // CheckUnit runs twice: first for the main UID with true, then for MUID with
                    // false. A null id is passed as 0 in both cases.
                    if (result.HasError()) return result;
                    //副单位的验证
                    result = CommonAppValidator.CheckUnit(_dbConnectionFactory, d.PID ?? 0, d.MUID ?? 0, d.__RowIndex + 1, d.FullName, ValidationResultListExtensions.USERCODE, false).WithGridClassify(1, "");
                    if (result.HasError()) return result;
                    //检查数量
                    result = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, input.Draft, d.PID ?? 0, d.CostingMethod, d.GoodsNumber,
                        d.__RowIndex + 1, d.FullName, ValidationResultListExtensions.GOODSNUMBER).WithGridClassify(1, "");
                    // CheckGoodsNumber also receives the draft flag and costing method. Outbound
                    // rows call it without the trailing true that inbound rows pass.
                    if (result.HasError()) return result;
                    // The free-item check receives ItemID, with null passed as 0, and reports
                    // under the ITEMID key.
                    result = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, d.PID ?? 0, d.ItemID ?? 0, d.__RowIndex + 1, d.FullName, ValidationResultListExtensions.ITEMID).WithGridClassify(1, "");
                    if (result.HasError()) return result;
                    //检查出库仓库
                    result = StockValidator.Validate(d.KID, input.SID, d.__RowIndex + 1, d.KFullName, ValidationResultListExtensions.KID, "出库仓库", BillType.NOT_VCHTYPE).WithGridClassify(1, "");
                    // The stock check compares the row's KID with the bill's SID and uses 出库仓库 as
                    // the field label in its message.
                    if (result.HasError()) return result;
                    //检查货位
                    result = CargoValidator.Validate(d.CargoID, d.__RowIndex + 1, d.KID ?? 0, d.CargoFullName, ValidationResultListExtensions.CARGOID, "货位").WithGridClassify(1, "");
                    // The cargo check is given this row's KID, so it runs after the stock id has
                    // already been accepted.
                    if (result.HasError()) return result;
                    //检查价格
                    var errors = new List<ValidationResult>();
                    // gd is the prefix for a field left empty on row N, and cp is the prefix for a
                    // value that is not allowed. Each error then appends the field name, such as
                    // 数量 or 单价.
                    var gd = string.Format("单据表体第{0}行商品没有填写", d.__RowIndex + 1);
                    var cp = string.Format("单据表体第{0}行商品", d.__RowIndex + 1);
                    // An empty or null UserCode fails only after all the external checks have
                    // passed.
                    if (string.IsNullOrEmpty(d.UserCode))
                    {
                        return errors.AddError(gd + "商品！", d.__RowIndex + 1, ValidationResultListExtensions.USERCODE).WithGridClassify(1, "");
                    }

                    //带0价格可以
                    if (((input.Draft && UserConfigSetting.NoNeedQtySave) || (!input.Draft && UserConfigSetting.NoNeedQtyPass)) && (d.MQty == null || d.MQty == 0))
                    {
                        // This branch runs only when the quantity-optional setting for the current
                        // mode is on (NoNeedQtySave for drafts, NoNeedQtyPass otherwise) and MQty
                        // is null or 0. Such a row still fails if its costing method is 1 or 3, or
                        // if any price or amount is non-zero. Otherwise it is accepted with no
                        // price, discount, tax or floating-unit checks. For example, a draft with
                        // NoNeedQtySave on, MQty 0, CostingMethod 2 and every price and amount 0
                        // or null passes.
                        if(d.CostingMethod==1 || d.CostingMethod == 3)
                        {
                            return errors.AddError(gd + "数量！", d.__RowIndex + 1, ValidationResultListExtensions.MQTY).WithGridClassify(1, "");
                        }
                        else if((d.NMPrice != null && d.NMPrice != 0) || (d.NMTaxPrice != null && d.NMTaxPrice != 0) || (d.NMDiscountPrice != null && d.NMDiscountPrice != 0))
                        {
                            return errors.AddError(gd + "数量！", d.__RowIndex + 1, ValidationResultListExtensions.MQTY).WithGridClassify(1, "");
                        }
                        else if((d.NTotal != null && d.NTotal != 0) || (d.NDiscountTotal != null && d.NDiscountTotal != 0) || (d.NTaxTotal != null && d.NTaxTotal != 0))
                        {
                            return errors.AddError(gd + "数量！", d.__RowIndex + 1, ValidationResultListExtensions.MQTY).WithGridClassify(1, "");
                        }
                    }
                    else
                    {
                        // Rows get here when the quantity-optional setting is off for this mode or
                        // when MQty is non-zero. A null or zero MQty can therefore reach this
                        // point only with the setting off, and then it always fails.
                        if (d.MQty == null || d.MQty == 0)
                        {
                            return errors.AddError(gd + "数量！", d.__RowIndex + 1, ValidationResultListExtensions.MQTY).WithGridClassify(1, "");
                        }
                        // The three unit prices must be present. A value of zero is not rejected
                        // here; the zero-price rules that follow decide whether it is allowed.
                        if (d.NMPrice == null)
                        {
                            return errors.AddError(gd + "单价！", d.__RowIndex + 1, ValidationResultListExtensions.NMPRICE).WithGridClassify(1, "");
                        }
                        if (d.NMTaxPrice == null)
                        {
                            return errors.AddError(gd + "税后单价！", d.__RowIndex + 1, ValidationResultListExtensions.NMTAXPRICE).WithGridClassify(1, "");
                        }
                        if (d.NMDiscountPrice == null)
                        {
                            return errors.AddError(gd + "折后单价！", d.__RowIndex + 1, ValidationResultListExtensions.NMDISCOUNTPRICE).WithGridClassify(1, "");
                        }
                        // A zero unit price on a non-gift row is rejected only when
                        // LIMIT_BUY_NOTGIFT_PRICEZERO is false. LIMIT_CHECKCOSTPRICE then picks
                        // the message: a field-specific error on the row, or a permission message
                        // built from the text alone, without the row number, field key or grid tag
                        // used elsewhere.
                        if (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NMPrice == 0 && !d.IsGift)
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(cp + "单价不允许为零！", d.__RowIndex + 1, ValidationResultListExtensions.NMPRICE).WithGridClassify(1, "");
                            }
                            else
                            {
                                // The permission text names the row as 单据出库表体 plus the row number,
                                // so it points to the outbound grid only through its wording.
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据出库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        // The same zero-price rule is applied next to NMTaxPrice and then to
                        // NMDiscountPrice, each with its own field key.
                        if (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NMTaxPrice == 0 && !d.IsGift)
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(cp + "税后单价不允许为零！", d.__RowIndex + 1, ValidationResultListExtensions.NMTAXPRICE).WithGridClassify(1, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据出库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        if (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NMDiscountPrice == 0 && !d.IsGift)
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(cp + "折后单价不允许为零！", d.__RowIndex + 1, ValidationResultListExtensions.NMDISCOUNTPRICE).WithGridClassify(1, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据出库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        // Discount must be present and at least 0. There is no upper bound, so any
                        // non-negative value passes.
                        if (!d.Discount.HasValue)
                        {
                            return errors.AddError(gd + "扣率！", d.__RowIndex + 1, ValidationResultListExtensions.DISCOUNT).WithGridClassify(1, "");
                        }
                        if (d.Discount.HasValue && d.Discount < 0)
                        {
                            return errors.AddError(gd + "扣率，且系统要求大于等于0！", d.__RowIndex + 1, ValidationResultListExtensions.DISCOUNT).WithGridClassify(1, "");
                        }
                        // Tax must be present and in the range 0 <= Tax < MAX_TAX.
                        if (d.Tax == null)
                        {
                            return errors.AddError(gd + "税率！", d.__RowIndex + 1, ValidationResultListExtensions.TAX).WithGridClassify(1, "");
                        }
                        if (d.Tax < 0 || d.Tax >= MAX_TAX)
                        {
                            // The message states 100 as a literal rather than reading MAX_TAX.
                            return errors.AddError(string.Format("单据表体第{0}行商品税率不能小于0或者大于等于100！", d.__RowIndex + 1), d.__RowIndex + 1, ValidationResultListExtensions.TAX).WithGridClassify(1, "");
                        }
                        // Amounts are stricter than prices. A null amount fails under any setting,
                        // and a zero amount fails on a non-gift row when
                        // LIMIT_BUY_NOTGIFT_PRICEZERO is false. In both cases LIMIT_CHECKCOSTPRICE
                        // chooses the message, so with it false even a null amount gets the
                        // permission text.
                        if (d.NTotal == null || (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NTotal == 0 && !d.IsGift))
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(gd + "金额！", d.__RowIndex + 1, ValidationResultListExtensions.NTOTAL).WithGridClassify(1, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据出库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        // The same amount rule applies to NDiscountTotal and, on the next check,
                        // to NTaxTotal.
                        if (d.NDiscountTotal == null || (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NDiscountTotal == 0 && !d.IsGift))
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(gd + "折后金额！", d.__RowIndex + 1, ValidationResultListExtensions.NDISCOUNTTOTAL).WithGridClassify(1, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据出库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        if (d.NTaxTotal == null || (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NTaxTotal == 0 && !d.IsGift))
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(gd + "含税金额！", d.__RowIndex + 1, ValidationResultListExtensions.NTAXTOTAL).WithGridClassify(1, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据出库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        // The floating-unit fields are required only when DoubleUnit is on and
                        // FloatUID is above 0. A null or zero FloatUID skips both checks.
                        if (UserConfigSetting.DoubleUnit && d.FloatUID != null && d.FloatUID > 0)
                        {
                            if (d.FloatUnitRate == null)
                            {
                                return errors.AddError(gd + "浮动换算率！", d.__RowIndex + 1, ValidationResultListExtensions.FLOATUNITRATE).WithGridClassify(1, "");
                            }
                            if (d.FloatQty == null)
                            {
                                return errors.AddError(gd + "浮动单位数量！", d.__RowIndex + 1, ValidationResultListExtensions.FLOATQTY).WithGridClassify(1, "");
                            }
                        }
                    }
                }
            }
            #endregion
            #region 检查入库商品
            //检查入库商品
            {
                // The inbound list is reached only when every outbound row has passed. A null or
                // empty list fails on row 1 and is tagged with grid 0.
                if (input.DetailsIn == null || input.DetailsIn.Count == 0)
                {
                    return new List<ValidationResult>().AddError("请选择入库商品", 1, ValidationResultListExtensions.USERCODE).WithGridClassify(0, "");
                }
                foreach (var d in input.DetailsIn)
                {
                    //检查商品
                    var result = PTypeValidator.Validate((int)input.BillType, input.Draft, d.PID, null, d.CostingMethod, d.__RowIndex + 1, d.FullName, ValidationResultListExtensions.USERCODE,1).WithGridClassify(0, "");
                    // The inbound product check passes null where outbound rows pass
                    // GoodsCostPrice, and adds a trailing 1.
                    if (result.HasError()) return result;
                    //验证单位选择正确性
                    result = CommonAppValidator.CheckUnit(_dbConnectionFactory, d.PID ?? 0, d.UID ?? 0, d.__RowIndex + 1, d.FullName, ValidationResultListExtensions.USERCODE, true).WithGridClassify(0, "");
                    // Both unit checks repeat the outbound ones, with UID marked true and MUID
                    // marked false, but are tagged with grid 0.
                    if (result.HasError()) return result;
                    //副单位的验证
                    result = CommonAppValidator.CheckUnit(_dbConnectionFactory, d.PID ?? 0, d.MUID ?? 0, d.__RowIndex + 1, d.FullName, ValidationResultListExtensions.USERCODE, false).WithGridClassify(0, "");
                    if (result.HasError()) return result;
                    // This goods-number check adds a trailing true that the outbound call does not
                    // pass.
                    result = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, input.Draft, d.PID ?? 0, d.CostingMethod, d.GoodsNumber,
                        d.__RowIndex + 1, d.FullName, ValidationResultListExtensions.GOODSNUMBER, true).WithGridClassify(0, "");
                    if (result.HasError()) return result;
                    result = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, d.PID ?? 0, d.ItemID ?? 0, d.__RowIndex + 1, d.FullName, ValidationResultListExtensions.ITEMID).WithGridClassify(0, "");
                    if (result.HasError()) return result;
                    //检查入库仓库
                    result = StockValidator.Validate(d.KID, input.SID, d.__RowIndex + 1, d.KFullName, ValidationResultListExtensions.KID, "入库仓库", BillType.NOT_VCHTYPE).WithGridClassify(0, "");
                    if (result.HasError()) return result;
                    //检查货位
                    result = CargoValidator.Validate(d.CargoID, d.__RowIndex + 1, d.KID ?? 0, d.CargoFullName, ValidationResultListExtensions.CARGOID, "货位").WithGridClassify(0, "");
                    if (result.HasError()) return result;
                    //检查价格
                    var errors = new List<ValidationResult>();
                    // These are the same message prefixes as for outbound rows, rebuilt for each
                    // inbound row.
                    var gd = string.Format("单据表体第{0}行商品没有填写", d.__RowIndex + 1);
                    var cp = string.Format("单据表体第{0}行商品", d.__RowIndex + 1);
                    if (string.IsNullOrEmpty(d.UserCode))
                    {
                        return errors.AddError(gd + "商品！", d.__RowIndex + 1, ValidationResultListExtensions.USERCODE).WithGridClassify(0, "");
                    }
                    // Dates are compared only when both strings are non-empty. DateTime.Parse uses
                    // the current culture and throws FormatException on text it cannot read, so
                    // such input ends the call with an exception rather than an error list. A
                    // produce date later than the valid date fails; equal dates pass.
                    if (!string.IsNullOrEmpty(d.ProduceDate) && !string.IsNullOrEmpty(d.ValidDate) && DateTime.Parse(d.ProduceDate) > DateTime.Parse(d.ValidDate))
                    {
                        return errors.AddError(string.Format("单据表体第{0}行商品有效期不能小于生产日期", d.__RowIndex + 1),d.__RowIndex + 1,ValidationResultListExtensions.VALIDDATE).WithGridClassify(0, "");
                    }
                    //带0价格可以
                    if (((input.Draft && UserConfigSetting.NoNeedQtySave) || (!input.Draft && UserConfigSetting.NoNeedQtyPass)) && (d.MQty == null || d.MQty == 0))
                    {
                        if (d.CostingMethod == 1 || d.CostingMethod == 3)
                        {
                            return errors.AddError(gd + "数量！", d.__RowIndex + 1, ValidationResultListExtensions.MQTY).WithGridClassify(0, "");
                        }
                        else if ((d.NMPrice != null && d.NMPrice != 0) || (d.NMTaxPrice != null && d.NMTaxPrice != 0) || (d.NMDiscountPrice != null && d.NMDiscountPrice != 0))
                        {
                            return errors.AddError(gd + "数量！", d.__RowIndex + 1, ValidationResultListExtensions.MQTY).WithGridClassify(0, "");
                        }
                        else if ((d.NTotal != null && d.NTotal != 0) || (d.NDiscountTotal != null && d.NDiscountTotal != 0) || (d.NTaxTotal != null && d.NTaxTotal != 0))
                        {
                            return errors.AddError(gd + "数量！", d.__RowIndex + 1, ValidationResultListExtensions.MQTY).WithGridClassify(0, "");
                        }
                    }
                    else
                    {
                        // With the quantity-optional setting off, or MQty non-zero, the inbound
                        // row goes through the full set of checks, in the same order as outbound
                        // rows.
                        if (d.MQty == null || d.MQty == 0)
                        {
                            return errors.AddError(gd + "数量！", d.__RowIndex + 1, ValidationResultListExtensions.MQTY).WithGridClassify(0, "");
                        }
                        if (d.NMPrice == null)
                        {
                            return errors.AddError(gd + "单价！", d.__RowIndex + 1, ValidationResultListExtensions.NMPRICE).WithGridClassify(0, "");
                        }
                        if (d.NMTaxPrice == null)
                        {
                            return errors.AddError(gd + "税后单价！", d.__RowIndex + 1, ValidationResultListExtensions.NMTAXPRICE).WithGridClassify(0, "");
                        }
                        if (d.NMDiscountPrice == null)
                        {
                            return errors.AddError(gd + "折后单价！", d.__RowIndex + 1, ValidationResultListExtensions.NMDISCOUNTPRICE).WithGridClassify(0, "");
                        }
                        // The same zero-price rule applies to non-gift rows when
                        // LIMIT_BUY_NOTGIFT_PRICEZERO is false. The permission text here names the
                        // inbound grid, 单据入库表体.
                        if (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NMPrice == 0 && !d.IsGift)
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(cp + "单价不允许为零！", d.__RowIndex + 1, ValidationResultListExtensions.NMPRICE).WithGridClassify(0, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据入库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        if (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NMTaxPrice == 0 && !d.IsGift)
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(cp + "税后单价不允许为零！", d.__RowIndex + 1, ValidationResultListExtensions.NMTAXPRICE).WithGridClassify(0, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据入库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        if (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NMDiscountPrice == 0 && !d.IsGift)
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(cp + "折后单价不允许为零！", d.__RowIndex + 1, ValidationResultListExtensions.NMDISCOUNTPRICE).WithGridClassify(0, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据入库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        // Discount must be present and non-negative, and Tax must then fall in [0,
                        // MAX_TAX); both messages carry grid 0.
                        if (!d.Discount.HasValue)
                        {
                            return errors.AddError(gd + "扣率！", d.__RowIndex + 1, ValidationResultListExtensions.DISCOUNT).WithGridClassify(0, "");
                        }
                        if (d.Discount.HasValue && d.Discount < 0)
                        {
                            return errors.AddError(gd + "扣率，且系统要求大于等于0！", d.__RowIndex + 1, ValidationResultListExtensions.DISCOUNT).WithGridClassify(0, "");
                        }
                        if (d.Tax == null)
                        {
                            return errors.AddError(gd + "税率！", d.__RowIndex + 1, ValidationResultListExtensions.TAX).WithGridClassify(0, "");
                        }
                        if (d.Tax < 0 || d.Tax >= MAX_TAX)
                        {
                            return errors.AddError(string.Format("单据表体第{0}行商品税率不能小于0或者大于等于100！", d.__RowIndex + 1), d.__RowIndex + 1, ValidationResultListExtensions.TAX).WithGridClassify(0, "");
                        }
                        // Null amounts always fail, and zero amounts fail on non-gift rows when
                        // LIMIT_BUY_NOTGIFT_PRICEZERO is false. LIMIT_CHECKCOSTPRICE selects the
                        // field-specific message or the permission text.
                        if (d.NTotal == null || (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NTotal == 0 && !d.IsGift))
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(gd + "金额！", d.__RowIndex + 1, ValidationResultListExtensions.NTOTAL).WithGridClassify(0, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据入库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        if (d.NDiscountTotal == null || (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NDiscountTotal == 0 && !d.IsGift))
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(gd + "折后金额！", d.__RowIndex + 1, ValidationResultListExtensions.NDISCOUNTTOTAL).WithGridClassify(0, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据入库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        if (d.NTaxTotal == null || (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NTaxTotal == 0 && !d.IsGift))
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(gd + "含税金额！", d.__RowIndex + 1, ValidationResultListExtensions.NTAXTOTAL).WithGridClassify(0, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据入库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        if (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NTotal == 0 && !d.IsGift)
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(cp + "金额不允许为零！", d.__RowIndex + 1, ValidationResultListExtensions.NTOTAL).WithGridClassify(0, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据入库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        if (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NDiscountTotal == 0 && !d.IsGift)
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(cp + "折后金额不允许为零！", d.__RowIndex + 1, ValidationResultListExtensions.NDISCOUNTTOTAL).WithGridClassify(0, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据入库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        if (LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO == false && d.NTaxTotal == 0 && !d.IsGift)
                        {
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                return errors.AddError(cp + "含税金额不允许为零！", d.__RowIndex + 1, ValidationResultListExtensions.NTAXTOTAL).WithGridClassify(0, "");
                            }
                            else
                            {
                                return errors.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("单据入库表体第{0}行", d.__RowIndex + 1) + "不能保存！");
                            }
                        }
                        // Inbound floating-unit rows need FloatUnitRate and FloatQty when
                        // DoubleUnit is on and FloatUID is above 0.
                        if (UserConfigSetting.DoubleUnit && d.FloatUID != null && d.FloatUID > 0)
                        {
                            if (d.FloatUnitRate == null)
                            {
                                return errors.AddError(gd + "浮动换算率！", d.__RowIndex + 1, ValidationResultListExtensions.FLOATUNITRATE).WithGridClassify(0, "");
                            }
                            if (d.FloatQty == null)
                            {
                                return errors.AddError(gd + "浮动单位数量！", d.__RowIndex + 1, ValidationResultListExtensions.FLOATQTY).WithGridClassify(0, "");
                            }
                        }
                    }
                }
            }
            #endregion
            // Null here means every outbound and every inbound row passed all checks.
            return null;

        }
    }
}
