/*
 * Validates the body rows of a purchase bill (a BuyBillInput) before it is saved or approved, and
 * returns the first problem found as a one-entry ValidationResult list, or null when nothing
 * fails. Validate first runs set-wide checks over every row (product, units, batch number, gift,
 * dates, stock, storage location), sharing one database context that is closed before the per-row
 * loop starts. The loop then checks each row's own fields in a fixed order. CheckGoodsNumber is
 * the batch-number step, driven by the costing settings and each product's batch-number flag read
 * from the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Config;
using CommonAppValidator = TelriDor.Web.CoreModules.Application.Common.Validation.CommonAppValidator;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos.Validation
{
    /// <summary>
    /// Row validator for purchase bills; the first failing check ends validation, so the order of
    /// checks decides which message the user sees.
    /// </summary>
    public class BuyBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Used only to open the context shared by the set-wide checks in Validate.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// Neither this property nor the three below is assigned by the constructor; Validate calls
        /// each of them, so all four must be set before Validate runs.
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }

        public BuyBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }


        /// <summary>
        /// Returns null for a non-purchase target or when every check passes, otherwise the list
        /// from the first failing check; later checks never run after a failure.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            // Tax rates are accepted in the half-open range [0, 100); a rate of 99.99 passes,
            // while 100 or -1 fails.
            var taxLimit = 100;
            /*验证表头*/
            var buy = target as BuyBillInput;
            // A target that is not a BuyBillInput is not checked at all, and null here means no
            // errors.
            if (buy == null)
                return null;

            #region 表头表体验证
            // An empty or missing body is rejected before any database work, as row 1 on the
            // product code field.
            if (buy.Details == null || buy.Details.Count == 0)
                return new List<ValidationResult>()
                    .AddError("请选择商品", 1, "usercode");
            // The context is disposed when this block ends, so none of the per-row checks below
            // may touch the database.
            using (var db = _dbConnectionFactory.Create())
            {
                // A row with no product is sent with PID 0. Order is __RowIndex + 1 because row
                // indexes are zero-based and messages count from 1.
                var v2 =
                PTypeValidator.Validate(
                    db,
                    (int)buy.BillType,
                    buy.Details.Select(a =>
                    new ListPtypeValidationEntity()
                    {
                        PID = a.PID ?? 0,
                        Name = a.FullName,
                        Order = a.__RowIndex + 1,
                        Field = "usercode",
                        PidCosting = a.CostingMethod,
                        CostPrice = null
                    }).ToList()
                    , buy.Draft, 1);
                // A product error stops validation here, so the unit checks that follow only ever
                // see rows whose products passed.
                if (v2.HasError())//商品可用验证前端有检查
                {
                    return v2;
                }
                // Checks each row's UID with the flag set to true; the next call checks MUID with
                // false, and a missing unit id in either is sent as 0.
                var v4 = CommonAppValidator.CheckUnit(db, buy.Details.Select(a => new ListUnitValidationEntity()
                {
                    PID = a.PID ?? 0,
                    Name = a.FullName,
                    Order = a.__RowIndex + 1,
                    Field = "usercode",
                    UID = a.UID ?? 0
                }).ToList(), true);
                if (v4.HasError())//商品大单位验证
                {
                    return v4;
                }
                var v44 = CommonAppValidator.CheckUnit(db, buy.Details.Select(a => new ListUnitValidationEntity()
                {
                    PID = a.PID ?? 0,
                    Name = a.FullName,
                    Order = a.__RowIndex + 1,
                    Field = "usercode",
                    UID = a.MUID ?? 0
                }).ToList(), false);
                if (v44.HasError())//商品小单位验证
                {
                    return v44;
                }
                //序列号验证
                var v5 = CheckGoodsNumber(db, buy.Draft, buy.Details, "goodsnumber");
                // Batch-number rules depend on draft status: some errors are raised only on
                // approval (see CheckGoodsNumber).
                if (v5.HasError())
                {
                    return v5;
                }
                //赠品验证
                var v6 = CommonAppValidator.CheckFreeItem(db, buy.Details.Select(a => new FreeItemValidationEntity()
                {
                    PID = a.PID ?? 0,
                    Name = a.FullName,
                    Order = a.__RowIndex + 1,
                    Field = "itemid",
                    ItemID = a.ItemID ?? 0
                }).ToList());
                if (v6.HasError())
                {
                    return v6;
                }
                // The same helper checks both dates; the trailing 0 here and 1 below choose
                // between the production-date and expiry-date variants, and each error is tied to
                // its own field.
                var v26 = CommonAppValidator.CheckProducedateAndValiddateValidate(buy.Details.Select(a => new ListProducedateAndValiddateValidationEntity()
                {
                    PtypeCosting = a.CostingMethod,
                    Name = a.FullName,
                    Order = a.__RowIndex + 1,
                    Field = "producedate",
                    Date = a.ProduceDate
                }).ToList(), 0);
                if (v26.HasError())
                {
                    return v26;
                }
                var v27 = CommonAppValidator.CheckProducedateAndValiddateValidate(buy.Details.Select(a => new ListProducedateAndValiddateValidationEntity()
                {
                    PtypeCosting = a.CostingMethod,
                    Name = a.FullName,
                    Order = a.__RowIndex + 1,
                    Field = "validdate",
                    Date = a.ValidDate
                }).ToList(), 1);
                if (v27.HasError())
                {
                    return v27;
                }
                // Every row carries the header's SID, so the stock check can judge the warehouse
                // against the bill's supplier as well as the bill type.
                var v3 = StockValidator.Validate(db, buy.Details.Select(a => new ListStockValidationEntity()
                {
                    //仓库验证
                    KID = a.KID ?? 0,
                    Name = a.FullName,
                    Order = a.__RowIndex + 1,
                    Field = "kid",
                    Classify = "入库仓库",
                    SID = buy.SID ?? 0,
                }).ToList(), buy.BillType
                );
                if (v3.HasError())
                {
                    return v3;
                }
                // The storage location is checked against the row's own warehouse (KID), and
                // errors use the location's name rather than the product's.
                var v7 = CargoValidator.Validate(db, buy.Details.Select(a => new ListCargoValidationEntity()
                {
                    //仓位验证
                    CargoID = a.CargoID ?? 0,
                    Name = a.CargoFullName,
                    Order = a.__RowIndex + 1,
                    Field = "cargoid",
                    StockID = a.KID ?? 0,
                }).ToList());
                if (v7.HasError())
                {
                    return v7;
                }
            }

            #region foreach表体
            // Each row gets a fresh result list; the first field error in any row returns at once,
            // so later rows are not checked.
            foreach (var item in buy.Details)
            {
                var results = new List<ValidationResult>();
                var goodslog = string.Format("单据表体第{0}行商品", item.__RowIndex + 1);
                var requiredGoods = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                // A row without a user code is rejected before any quantity or price rule is
                // applied.
                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return results.AddError(requiredGoods + "商品！", item.__RowIndex + 1, "usercode");
                }
                // Both dates are compared only when both are present; for example, 2020-05-01
                // produced with 2020-04-01 expiry is rejected on the expiry field.
                if (!string.IsNullOrEmpty(item.ProduceDate) && !string.IsNullOrEmpty(item.ValidDate) &&
                    DateTime.Parse(item.ProduceDate) > DateTime.Parse(item.ValidDate))
                {
                    return results.AddError(
                        string.Format("单据表体第{0}行商品有效期不能小于生产日期", item.__RowIndex + 1)
                        , item.__RowIndex + 1, "validdate");
                }
                // Drafts read the "allow zero quantity on save" setting and approvals read the
                // "allow zero quantity on approve" setting; only a row with null or zero MQty
                // under the matching setting takes this lighter path, and such a row skips every
                // later check (tax, discount, totals).
                if (((buy.Draft && UserConfigSetting.NoNeedQtySave) || (!buy.Draft && UserConfigSetting.NoNeedQtyPass))
                && (item.MQty == null || item.MQty == 0))  //零支出修改审核单据选项--业务中心-基本资料-录入单据设置-采购单据

                {
                    // In this branch a row with no quantity is still rejected if it uses costing
                    // method 1 or 3, or carries any non-zero price or total. So only fully
                    // zero-valued rows pass.
                    if (item.CostingMethod == 1 || item.CostingMethod == 3) //进销存中CostingMethod==2 为移动加权  
                    {
                        // Costing methods 1 and 3 always need a quantity, whatever the price
                        // values.
                        return results.AddError(requiredGoods + "数量！", item.__RowIndex + 1, "mqty");
                    }
                    else if ((item.NMPrice != null && item.NMPrice != 0) || (item.NMTaxPrice != null && item.NMTaxPrice != 0) || (item.NMDiscountPrice != null && item.NMPrice != 0))
                    {
                        // Reached for other costing methods when any unit price is non-zero.
                        return results.AddError(requiredGoods + "数量！", item.__RowIndex + 1, "mqty");
                    }
                    else if ((item.NTotal != null && item.NTotal != 0) || (item.NDiscountTotal != null && item.NDiscountTotal != 0) || (item.NTaxTotal != null && item.NTaxTotal != 0))
                    {
                        // Reached when prices are zero or null but any total is non-zero.
                        return results.AddError(requiredGoods + "数量！", item.__RowIndex + 1, "mqty");
                    }
                }
                else
                {
                    // Normal path: a quantity is required, which also covers rows with a quantity
                    // when the zero-quantity setting is on.
                    if (item.MQty == null || item.MQty == 0)
                    {

                        return results.AddError(requiredGoods + "数量！", item.__RowIndex + 1, "mqty");
                    }
                    // All three unit prices must be present (zero is allowed here); whether zero
                    // is acceptable is decided by the rules below.
                    if (item.NMPrice == null)
                    {

                        return results.AddError(requiredGoods + "单价！", item.__RowIndex + 1, "nmprice");
                    }
                    if (item.NMTaxPrice == null)
                    {

                        return results.AddError(requiredGoods + "税后单价！", item.__RowIndex + 1, "nmtaxprice");
                    }
                    if (item.NMDiscountPrice == null)
                    {

                        return results.AddError(requiredGoods + "折后单价！", item.__RowIndex + 1, "nmdiscountprice");
                    }
                    //允许采购单据中非赠品商品单价为0
                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && item.NMPrice == 0 && !item.IsGift)
                    {
                        // Zero prices on non-gift rows are blocked unless the user may save
                        // zero-priced purchases; with the cost-price check on, the error points at
                        // the price field, otherwise a general permission message with order -1
                        // and no field is returned.
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(goodslog + "单价不允许为零！", item.__RowIndex + 1, "nmprice");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", item.__RowIndex + 1) + "不能保存！", -1, "");
                    }
                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && item.NMTaxPrice == 0 && !item.IsGift)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(goodslog + "税后单价不允许为零！", item.__RowIndex + 1, "nmtaxprice");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", item.__RowIndex + 1) + "不能保存！", -1, "");
                    }
                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && item.NMDiscountPrice == 0 && !item.IsGift)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(goodslog + "折后单价不允许为零！", item.__RowIndex + 1, "nmdiscountprice");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", item.__RowIndex + 1) + "不能保存！", -1, "");
                    }

                    // The discount rate must be present and not negative; 0 is accepted.
                    if (item.Discount == null)
                    {

                        return results.AddError(requiredGoods + "扣率！", item.__RowIndex + 1, "discount");

                    }else if(item.Discount!=null && item.Discount<0)
                    {

                        return results.AddError(requiredGoods + "扣率，且系统要求大于等于0！", item.__RowIndex + 1, "discount");
                    }
                    // A missing tax rate is reported separately from an out-of-range one.
                    if (item.Tax == null)
                    {

                        return results.AddError(requiredGoods + "税率！", item.__RowIndex + 1, "tax");
                    }

                    if (item.Tax < 0 || item.Tax >= taxLimit)
                    {
                        
                           
                            return results.AddError(
                                string.Format("单据表体第{0}行商品税率不能小于0或者大于等于100！", item.__RowIndex + 1)
                                , item.__RowIndex + 1, "tax");
                        
                    }


                    // Totals follow the same pattern as prices: each must be present, then the
                    // zero-value permission rule is applied in the order amount, discounted
                    // amount, taxed amount.
                    if (item.NTotal == null)
                    {

                        return results.AddError(requiredGoods + "金额！", item.__RowIndex + 1, "ntotal");
                    }
                    if (item.NDiscountTotal == null)
                    {

                        return results.AddError(requiredGoods + "折后金额！", item.__RowIndex + 1, "ndiscounttotal");
                    }
                    if (item.NTaxTotal == null)
                    {

                        return results.AddError(requiredGoods + "含税金额！", item.__RowIndex + 1, "ntaxtotal");
                    }

                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && item.NTotal == 0 && !item.IsGift)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(goodslog + "金额不允许为零！", item.__RowIndex + 1, "ntotal");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", item.__RowIndex + 1) + "不能保存！", -1, "");
                    }
                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && item.NDiscountTotal == 0 && !item.IsGift)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(goodslog + "折后金额不允许为零！", item.__RowIndex + 1, "ndiscounttotal");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", item.__RowIndex + 1) + "不能保存！", -1, "");
                    }
                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && item.NTaxTotal == 0 && !item.IsGift)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(goodslog + "含税金额不允许为零！", item.__RowIndex + 1, "ntaxtotal");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", item.__RowIndex + 1) + "不能保存！", -1, "");
                    }

                    // Floating-unit fields are required only when double units are enabled and the
                    // row has a positive FloatUID.
                    if (UserConfigSetting.DoubleUnit && item.FloatUID != null && item.FloatUID > 0)
                    {
                        if (item.FloatUnitRate == null)
                        {

                            return results.AddError(requiredGoods + "浮动换算率！", item.__RowIndex + 1, "floatunitrate");
                        }
                        if (item.FloatQty == null)
                        {

                            return results.AddError(requiredGoods + "浮动单位数量！", item.__RowIndex + 1, "floatqty");
                        }
                    }
                    // A negative shared-cost total is rejected.
                    if (item.SumSharedTotal < 0)
                    {
                        return results.AddError(string.Format("单据第{0}行分摊后金额不能小于0！", item.__RowIndex + 1)
                                     , "");
                    }

                }

            }
            #endregion
            #endregion
            // Null signals success to the caller, the same value returned for a non-purchase
            // target.
            return null;
        }

        /// <summary>
        /// 单据明细中存在启用了批号管理的商品,则明细中这些商品必须填写批号
        /// </summary>
        /// <param name="db"></param>
        /// <param name="draft">是否草稿（草稿：保存被检验；其他：审核时检验）</param>
        /// <param name="entities"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public List<ValidationResult> CheckGoodsNumber(IDbContext db, bool draft, List<BuyBillInputDetail> entities, string field)
        {
            // Nothing is ever added to this list except through the returned AddError calls; on
            // the success path the method returns null.
            var results = new List<ValidationResult>();
            //存在启用了序列号管理的商品
            //都无权限的话,就直接过 无需批次界面
            if (UserConfigSetting.IfUseGoodsNumber)
            {
                // Row PIDs are joined into one comma list (a missing PID becomes 0), for example
                // "12,0,7", and split by f_split in SQL so one query loads the batch flag for all
                // products.
                var dynamics = db.Query("SELECT pid,IfUseGoodsNum FROM dbo.bas_PType WHERE pid in (select a from dbo.f_split(@pids,','))"
                , new { pids = string.Join(",", entities.Select(a => a.PID ?? 0)) });//ifusegoodsnum是否启用批号管理
                // A PID that does not appear in bas_PType falls in neither set, so the first two
                // rules below never fire for it.
                var enableGoodsIds = dynamics.Where(a => (bool)a.IfUseGoodsNum).Select(a => (int)a.pid);
                var noEnableGoodsIds = dynamics.Where(a => !(bool)a.IfUseGoodsNum).Select(a => (int)a.pid);
                // Missing batch numbers are only reported on approval, not on draft saves, and
                // only under costing settings 0, 2 or 3, or setting 4 when the row's own method is
                // 0, 2 or 3.
                if (!draft &&
                    entities.Any(
                    a => enableGoodsIds.Contains(a.PID ?? 0) && string.IsNullOrEmpty(a.GoodsNumber) &&
                    ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 2) ||
                    (UserConfigSetting.Costing == 4 && (a.CostingMethod == 0 || a.CostingMethod == 3 || a.CostingMethod == 2)))

                        )
                    )
                {
                    // Repeats the Any condition so the message names the first offending row; Any
                    // being true guarantees a match.
                    var entity = entities.FirstOrDefault(
                     a => enableGoodsIds.Contains(a.PID ?? 0) && string.IsNullOrEmpty(a.GoodsNumber) &&
                            ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 2) ||
                            (UserConfigSetting.Costing == 4 && (a.CostingMethod == 0 || a.CostingMethod == 3 || a.CostingMethod == 2)))
                        );
                    return results.AddError(
                        string.Format("单据第{0}商品 [{1}] 采用批号管理，请输入批号信息！", entity.__RowIndex + 1, entity.FullName)
                        , entity.__RowIndex + 1, field);
                }
                // A batch number on a product without batch management is rejected on drafts as
                // well as on approval, under the same costing conditions.
                if (entities.Any(
                  a => noEnableGoodsIds.Contains(a.PID ?? 0) && !string.IsNullOrEmpty(a.GoodsNumber) &&
                  ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 2) ||
                    (UserConfigSetting.Costing == 4 && (a.CostingMethod == 0 || a.CostingMethod == 3 || a.CostingMethod == 2)))
                      )
                  )
                {
                    var entity = entities.FirstOrDefault(
                     a => noEnableGoodsIds.Contains(a.PID ?? 0) && !string.IsNullOrEmpty(a.GoodsNumber) &&
                     ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 2) ||
                    (UserConfigSetting.Costing == 4 && (a.CostingMethod == 0 || a.CostingMethod == 3 || a.CostingMethod == 2)))
                       );
                    return results.AddError(
                        string.Format("单据第{0}商品 [{1}] 未采用批号管理，请清空批号信息！", entity.__RowIndex + 1, entity.FullName)
                        , entity.__RowIndex + 1, field);
                }
                //属于先进先出成本算法,不允许录入批号
                if (!draft &&
                    entities.Any(a => !string.IsNullOrEmpty(a.GoodsNumber) && (UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && a.CostingMethod == 1)))
                    )
                {
                    // First-in-first-out costing (setting 1, or setting 4 with row method 1)
                    // forbids batch numbers, checked only on approval and without regard to the
                    // product's batch flag.
                    var entity = entities.FirstOrDefault(a => !string.IsNullOrEmpty(a.GoodsNumber) && (UserConfigSetting.Costing == 1 || (UserConfigSetting.Costing == 4 && a.CostingMethod == 1)));
                    return results.AddError(
                        string.Format("单据第{0}商品 [{1}] 属于先进先出成本算法，不允许录入批号！", entity.__RowIndex + 1, entity.FullName)
                        , entity.__RowIndex + 1, field);
                }
            }
            // Null here means either every rule passed or batch numbers are not in use at all.
            return null;
        }
    }
}
