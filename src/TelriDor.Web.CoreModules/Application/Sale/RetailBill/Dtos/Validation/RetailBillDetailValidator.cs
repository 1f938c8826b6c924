/*
 * Validates the detail rows of a retail sale bill and stops at the first failing check of the
 * first failing row, returning that result alone. For each row it first calls the injected
 * product, stock and cargo validators and the static CommonAppValidator unit, goods-number,
 * free-item and validity checks. It then checks that the required quantity, price, rate and total
 * fields are filled and, unless a limit setting allows it, that non-gift prices and totals are
 * non-zero. The injected validator properties are used without null checks, so they must be set
 * before Validate runs. Null means no error, and is also returned when the target is not a
 * RetailBillInput.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBill.Dtos.Validation
{
    public class RetailBillDetailValidator : ValidatorBase
    {
        public IBillPTypeValidator PTypeValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// Connection factory passed to the CommonAppValidator unit, goods-number and free-item
        /// checks; it is set only through the constructor.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public RetailBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(Object target)
        {
            // Exclusive upper bound for a row's tax rate: a Tax of 99.99 passes and 100 is
            // rejected.
            int GdLimitAccuracyLength = 100;
            RetailBillInput retailbillInput = target as RetailBillInput;
            if (retailbillInput == null)
            {
                return null;
            }

            // A null or empty detail list gives one error on the usercode column with row 1,
            // before any per-row check runs.
            if (retailbillInput.Details == null || retailbillInput.Details.Count == 0)
            {
                return new List<ValidationResult>()
                    .AddError("请选择商品", 1, "usercode");
            }

            foreach (var detail in retailbillInput.Details)
            {
                // __RowIndex + 1 turns the zero-based index into the 1-based row number used in
                // every message, so index 0 reports row 1. The product check runs first, and an
                // error from it skips the rest of this row and all later rows.
                var retInfo = PTypeValidator.Validate((int)retailbillInput.BillType,
                        retailbillInput.Draft,
                        detail.PID,
                        detail.GoodsCostPrice,
                        detail.CostingMethod,
                        detail.__RowIndex + 1,
                        detail.FullName,
                        "usercode",
                        0);
                if (retInfo.HasError()) return retInfo;
                //校验商品单位
                var retUnitInfo = CommonAppValidator.CheckUnit(_dbConnectionFactory,
                    detail.PID ?? 0,
                    detail.UID ?? 0,
                    detail.__RowIndex + 1,
                    detail.FullName,
                    "usercode", true);
                if (retUnitInfo.HasError()) return retUnitInfo;
                // The second unit check uses MUID with a false final flag, while the first uses
                // UID with true. A null ID reaches both checks as 0 through ?? 0.
                var retUnitInfo2 = CommonAppValidator.CheckUnit(_dbConnectionFactory,
                    detail.PID ?? 0,
                    detail.MUID ?? 0,
                    detail.__RowIndex + 1,
                    detail.FullName,
                    "usercode", false);
                if (retUnitInfo2.HasError()) return retUnitInfo2;
                // The goods-number check also gets the draft flag and costing method, and reports
                // against the goodsnumber column rather than usercode.
                var retGoodsnumeberInfo = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory,
                    retailbillInput.Draft,
                    detail.PID ?? 0,
                    detail.CostingMethod,
                    detail.GoodsNumber,
                    detail.__RowIndex + 1,
                    detail.FullName,
                    "goodsnumber", false);
                if (retGoodsnumeberInfo.HasError()) return retGoodsnumeberInfo;
                var retItemInfo = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, detail.PID ?? 0, detail.ItemID ?? 0,
                detail.__RowIndex + 1,
                detail.FullName,
                "itemid");
                if (retItemInfo.HasError()) return retItemInfo;
                // Only the validity-date check here runs without the connection factory.
                var retIsUsedInfo = CommonAppValidator.CheckPtypeValidate(detail.ValidDate,
                    detail.__RowIndex + 1,
                    detail.FullName,
                    "usercode");
                if (retIsUsedInfo.HasError()) return retIsUsedInfo;

                // The row's warehouse KID is checked together with the bill's SID and the retail
                // sale voucher type, so the same warehouse can pass or fail depending on the
                // bill's store.
                var retStockResult = StockValidator.Validate(detail.KID ?? 0, retailbillInput.SID, detail.__RowIndex + 1, detail.KFullName, "koutid", "出库仓库", BillType.RETAILSALE_VCHTYPE);
                if (retStockResult.HasError()) return retStockResult;

                // A null ImportType also runs the cargo check; only the value 1060 skips it.
                if (retailbillInput.ImportType == null || retailbillInput.ImportType != 1060) //订单转零售不校验货位
                {
                    var retCargoInfo = CargoValidator.Validate(detail.CargoID, detail.__RowIndex + 1, detail.KID ?? 0, detail.CargoFullName, "cargoid", "货位");
                    if (retCargoInfo.HasError()) return retCargoInfo;
                }
                // The field checks below are ordered, and the first missing or invalid field is
                // the only error returned. retTitle prefixes "row N goods missing" messages and
                // retTitle2 prefixes "row N goods" messages; for example, index 2 gives 第3行.
                var retList = new List<ValidationResult>();
                string retTitle = string.Format("单据表体第{0}行商品没有填写", (detail.__RowIndex + 1));
                string retTitle2 = string.Format("单据表体第{0}行商品", (detail.__RowIndex + 1));
                if (string.IsNullOrEmpty(detail.UserCode))
                {
                    return retList.AddError(retTitle + "商品！", (detail.__RowIndex + 1), "usercode");
                }
                // A null or zero quantity fails, but a negative quantity passes this check.
                if (detail.MQty == null || detail.MQty == 0)
                {
                    return retList.AddError(retTitle + "数量！", (detail.__RowIndex + 1), "mqty");
                }
                if (detail.NMPrice == null)
                {
                    return retList.AddError(retTitle + "单价！", (detail.__RowIndex + 1), "nmprice");
                }
                if (detail.NMTaxPrice == null)
                {
                    return retList.AddError(retTitle + "税后单价！", (detail.__RowIndex + 1), "nmtaxprice");
                }
                if (detail.NMDiscountPrice == null)
                {
                    return retList.AddError(retTitle + "折后单价！", (detail.__RowIndex + 1), "nmdiscountprice");
                }
                // Zero checks apply only when LIMIT_SALE_NOTGIFT_PRICEZERO is false. Either a true
                // setting or IsGift true lets a row keep a zero price, tax price or discount
                // price.
                if (!Config.LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NMPrice == 0m && detail.IsGift == false)
                {
                    return retList.AddError(retTitle2 + "单价不允许为零！", (detail.__RowIndex + 1), "nmprice");
                }
                if (!Config.LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NMTaxPrice == 0m && detail.IsGift == false)
                {
                    return retList.AddError(retTitle2 + "税后单价不允许为零！", (detail.__RowIndex + 1), "nmtaxprice");
                }
                if (!Config.LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NMDiscountPrice == 0m && detail.IsGift == false)
                {
                    return retList.AddError(retTitle2 + "折后单价不允许为零！", (detail.__RowIndex + 1), "nmdiscountprice");
                }
                if (detail.Discount == null)
                {
                    return retList.AddError(retTitle + "扣率！", (detail.__RowIndex + 1), "discount");
                }
                // A Discount of 0 is accepted; only values below 0 fail here.
                if (detail.Discount != null && detail.Discount < 0)
                {
                    return retList.AddError(retTitle + "扣率，且系统要求大于等于0！", (detail.__RowIndex + 1), "discount");
                }
                if (detail.Tax == null)
                {
                    return retList.AddError(retTitle + "税率！", (detail.__RowIndex + 1), "tax");
                }
                // The tax range is [0, 100): -1 and 100 both fail, while 0 and 99 pass.
                if (detail.Tax < 0 || detail.Tax >= GdLimitAccuracyLength)
                {
                    return retList.AddError(string.Format("单据表体第{0}行商品税率不能小于0或者大于等于100！", (detail.__RowIndex + 1)), (detail.__RowIndex + 1), "tax");
                }
                if (detail.NTotal == null)
                {
                    return retList.AddError(retTitle + "金额！", (detail.__RowIndex + 1), "ntotal");
                }
                if (detail.NDiscountTotal == null)
                {
                    return retList.AddError(retTitle + "折后金额！", (detail.__RowIndex + 1), "ndiscounttotal");
                }
                if (detail.NTaxTotal == null)
                {
                    return retList.AddError(retTitle + "含税金额！", (detail.__RowIndex + 1), "ntaxtotal");
                }
                // The same setting and gift exemption govern zero checks on the three totals,
                // which run only after all three are known to be non-null.
                if (!Config.LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NTotal == 0m && detail.IsGift == false)
                {
                    return retList.AddError(retTitle2 + "金额不允许为零！", (detail.__RowIndex + 1), "ntotal");
                }
                if (!Config.LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NDiscountTotal == 0m && detail.IsGift == false)
                {
                    return retList.AddError(retTitle2 + "折后金额不允许为零！", (detail.__RowIndex + 1), "ndiscounttotal");
                }
                if (!Config.LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NTaxTotal == 0m && detail.IsGift == false)
                {
                    return retList.AddError(retTitle2 + "含税金额不允许为零！", (detail.__RowIndex + 1), "ntaxtotal");
                }
                // The floating rate and quantity are required only when double units are enabled
                // and the row has a positive FloatUID. A null or 0 FloatUID skips both checks.
                if (Config.UserConfigSetting.DoubleUnit && detail.FloatUID != null && detail.FloatUID > 0)
                {
                    if (detail.FloatUnitRate == null)
                    {
                        return retList.AddError(retTitle + "浮动换算率！", (detail.__RowIndex + 1), "floatunitrate");
                    }
                    if (detail.FloatQty == null)
                    {
                        return retList.AddError(retTitle + "浮动单位数量！", (detail.__RowIndex + 1), "floatqty");
                    }
                }
            }
            // Reached only after every row has passed every check.
            return null;
        }
    }
}
