/*
 * Checks the detail rows of a SaleBackBillInput before it is saved as a draft or posted. It stops
 * at the first problem and returns a list holding that error, or returns null when everything
 * passes. For each row it first runs the injected product, stock and cargo validators and the
 * shared CommonAppValidator checks (two unit checks, batch number and free item), which reach the
 * database through the stored connection factory. It then checks the row's own fields against
 * UserConfigSetting and LimitSetting flags. Every message and error carries the 1-based row number
 * __RowIndex + 1. The private helpers run similar unit, batch and free-item lookups straight
 * against the database.
 */
using System.Collections.Generic;
using TelriDor.Web.FrameWorks.Runtime;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CoreModules.Application.Common.Validation;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos.Validation
{
    /// <summary>
    /// The four validators are set as properties rather than through the constructor, and Validate
    /// calls them without null checks, so all four must be assigned before Validate runs.
    /// </summary>
    public class SaleBackBillDetailValidator : ValidatorBase
    {
        public IBillPTypeValidator PTypeValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        /// <summary>
        /// Connection factory shared by the CommonAppValidator calls in Validate and by the private
        /// helpers; each helper opens and disposes its own connection from it.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public SaleBackBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Returns null when target is not a SaleBackBillInput or when every row passes; otherwise
        /// it returns the first failing list, so a bill with several bad rows reports only the
        /// earliest problem.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            // Exclusive upper bound for the tax check and the number shown in its message: a Tax
            // of 99.99 passes, while 100 fails.
            var dndot = 100;
            var item = target as SaleBackBillInput;
            if (item == null)
                return null;
            // A null or empty Details list gives one error on the usercode field, reported as row
            // 1.
            if (item.Details == null || item.Details.Count == 0)
            {
                return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");
            }
            foreach (var detail in item.Details)
            {
                // Checks run in a fixed order: product, base unit, second unit, batch number, free
                // item, stock, cargo, then the row's own fields. The first list with an error is
                // returned unchanged, so nothing later on this row or on later rows is checked.
                var PTypeValidatorlst = this.PTypeValidator.Validate((int)item.BillType, item.Draft, detail.PID, null, detail.CostingMethod, detail.__RowIndex + 1, detail.FullName, "usercode");
                if (PTypeValidatorlst.HasError())
                    return PTypeValidatorlst;
                // Null PID and UID are passed as 0; errors from this check point at the usercode
                // field.
                var CheckUnitlst = CommonAppValidator.CheckUnit(this._dbConnectionFactory, detail.PID ?? 0, detail.UID ?? 0, detail.__RowIndex + 1, detail.FullName, "usercode");
                if (CheckUnitlst.HasError())
                    return CheckUnitlst;
                // Same check for MUID, with an extra false argument that the base-unit call does
                // not pass.
                var CheckUnitlstm = CommonAppValidator.CheckUnit(this._dbConnectionFactory, detail.PID ?? 0, detail.MUID ?? 0, detail.__RowIndex + 1, detail.FullName, "usercode", false);
                if (CheckUnitlstm.HasError())
                    return CheckUnitlstm;
                // Passes the bill's Draft flag, the row's costing method and a final true
                // argument; errors point at the goodsnumber field.
                var CheckGoodsNumberlst = CommonAppValidator.CheckGoodsNumber(this._dbConnectionFactory, item.Draft, detail.PID ?? 0, detail.CostingMethod, detail.GoodsNumber, detail.__RowIndex + 1, detail.FullName, "goodsnumber", true);
                if (CheckGoodsNumberlst.HasError())
                    return CheckGoodsNumberlst;
                var CheckFreeItemlst = CommonAppValidator.CheckFreeItem(this._dbConnectionFactory, detail.PID ?? 0, detail.ItemID ?? 0, detail.__RowIndex + 1, detail.FullName, "itemid");
                if (CheckFreeItemlst.HasError())
                    return CheckFreeItemlst;
                // Checks the row's KID against the bill-level SID, passing the label to use in the
                // message.
                var StockValidatorlst = this.StockValidator.Validate(detail.KID, item.SID, detail.__RowIndex + 1, detail.KFullName, "kid", "入库仓库");
                if (StockValidatorlst.HasError())
                    return StockValidatorlst;
                // The cargo check is skipped entirely when ImportType is 1060.
                if (item.ImportType != 1060)
                {
                    var CargoValidatorlst = this.CargoValidator.Validate(detail.CargoID, detail.__RowIndex + 1, (long)detail.KID, detail.CargofullName, "cargoid", "货位");
                    if (CargoValidatorlst.HasError())
                        return CargoValidatorlst;
                }
               

                // errmsg is the prefix for messages about a field that was not filled in, and name
                // is the prefix for messages saying a value may not be zero.
                var lst = new List<ValidationResult>();
                var errmsg = $"单据表体第{detail.__RowIndex + 1}行商品没有填写";
                var name = $"单据表体第{detail.__RowIndex + 1}行商品";
                // A row without UserCode fails before any quantity, price or total rule is looked
                // at.
                if (string.IsNullOrEmpty(detail.UserCode))
                {
                    return lst.AddError($"{errmsg}商品！", detail.__RowIndex + 1, "usercode");
                }
                // When the setting for the current mode lets a zero quantity through (draft save
                // or posting), a null or zero MQty is still rejected if the costing method is 1 or
                // 3, if any unit price is non-zero, or if any of the three totals is non-zero.
                if ((item.Draft && UserConfigSetting.NoNeedQtySave || !item.Draft && UserConfigSetting.NoNeedQtyPass) && (detail.MQty == null || detail.MQty == default(decimal)))
                {
                    if (detail.CostingMethod == 1 || detail.CostingMethod == 3)
                    {
                        return lst.AddError($"{errmsg}数量！", detail.__RowIndex + 1, "mqty");
                    }
                    if ((detail.NMPrice != null && detail.NMPrice != default(decimal)) || (detail.NMTaxPrice != null && detail.NMTaxPrice != default(decimal)) || (detail.NMDiscountPrice != null && detail.NMDiscountPrice != default(decimal)))
                    {
                        return lst.AddError($"{errmsg}数量！", detail.__RowIndex + 1, "mqty");
                    }
                    if ((detail.NTotal != null && detail.NTotal != default(decimal)) || (detail.NDiscountTotal != null && detail.NDiscountTotal != default(decimal)) || (detail.NTaxTotal != null && detail.NTaxTotal != default(decimal)))
                    {
                        return lst.AddError($"{errmsg}数量！", detail.__RowIndex + 1, "mqty");
                    }
                }
                else
                {
                    // Outside the zero-quantity allowance, MQty must be present and non-zero; the
                    // check is only against zero, so a negative MQty passes here.
                    if (detail.MQty == null || detail.MQty == default(decimal))
                    {
                        return lst.AddError($"{errmsg}数量！", detail.__RowIndex + 1, "mqty");
                    }
                    // Each of the three unit prices must be non-null, and may be zero only when
                    // LIMIT_SALE_NOTGIFT_PRICEZERO is on or the row is a gift. Example: NMPrice 0,
                    // IsGift false and the setting off fails here on the nmprice field.
                    if ((!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NMPrice == default(decimal) && !detail.IsGift) || detail.NMPrice == null)
                    {
                        return lst.AddError($"{errmsg}单价！", detail.__RowIndex + 1, "nmprice");
                    }
                    if ((!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NMTaxPrice == default(decimal) && !detail.IsGift) || detail.NMTaxPrice == null)
                    {
                        return lst.AddError($"{errmsg}税后单价！", detail.__RowIndex + 1, "nmtaxprice");
                    }
                    if ((!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NMDiscountPrice == default(decimal) && !detail.IsGift) || detail.NMDiscountPrice == null)
                    {
                        return lst.AddError($"{errmsg}折后单价！", detail.__RowIndex + 1, "nmdiscountprice");
                    }
                    if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NMPrice == default(decimal) && !detail.IsGift)
                    {
                        return lst.AddError($"{name}单价不允许为零！", detail.__RowIndex + 1, "nmprice");
                    }
                    if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NMTaxPrice == default(decimal) && !detail.IsGift)
                    {
                        return lst.AddError($"{name}税后单价不允许为零！", detail.__RowIndex + 1, "nmtaxprice");
                    }
                    if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NMDiscountPrice == default(decimal) && !detail.IsGift)
                    {
                        return lst.AddError($"{name}折后单价不允许为零！", detail.__RowIndex + 1, "nmdiscountprice");
                    }
                    // Discount must be present and at least 0; no upper limit is applied.
                    if (detail.Discount == null)
                    {
                        return lst.AddError($"{errmsg}扣率！", detail.__RowIndex + 1, "discount");
                    }
                    if (detail.Discount < 0)
                    {
                        return lst.AddError($"{errmsg}扣率，且系统要求大于等于0！", detail.__RowIndex + 1, "discount");
                    }
                    // Tax must be present and lie in the range from 0 up to but not including
                    // dndot.
                    if (detail.Tax == null)
                    {
                        return lst.AddError($"{errmsg}税率！", detail.__RowIndex + 1, "tax");
                    }
                    if (detail.Tax < 0 || detail.Tax >= dndot)
                    {
                        return lst.AddError($"单据表体第{detail.__RowIndex + 1}行商品税率不能小于0或者大于等于{dndot}！", detail.__RowIndex + 1, "tax");
                    }
                    // The three totals follow the same null and zero rules as the prices, and are
                    // checked in the order amount, discounted amount, then taxed amount.
                    if ((!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NTotal == default(decimal) && !detail.IsGift) || detail.NTotal == null)
                    {
                        return lst.AddError($"{errmsg}金额！", detail.__RowIndex + 1, "ntotal");
                    }
                    if ((!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NDiscountTotal == default(decimal) && !detail.IsGift) || detail.NDiscountTotal == null)
                    {
                        return lst.AddError($"{errmsg}折后金额！", detail.__RowIndex + 1, "ndiscounttotal");
                    }
                    if ((!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NTaxTotal == default(decimal) && !detail.IsGift) || detail.NTaxTotal == null)
                    {
                        return lst.AddError($"{errmsg}含税金额！", detail.__RowIndex + 1, "ntaxtotal");
                    }
                    if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NTotal == default(decimal) && !detail.IsGift)
                    {
                        return lst.AddError($"{name}金额不允许为零！", detail.__RowIndex + 1, "ntotal");
                    }
                    if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NDiscountTotal == default(decimal) && !detail.IsGift)
                    {
                        return lst.AddError($"{name}折后金额不允许为零！", detail.__RowIndex + 1, "ndiscounttotal");
                    }
                    if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.NTaxTotal == default(decimal) && !detail.IsGift)
                    {
                        return lst.AddError($"{name}含税金额不允许为零！", detail.__RowIndex + 1, "ntaxtotal");
                    }

                    // When double units are on and FloatUID is positive, the floating conversion
                    // rate and the floating quantity must both be given; their values are not
                    // range-checked.
                    if (UserConfigSetting.DoubleUnit && detail.FloatUID != null && detail.FloatUID > 0)
                    {
                        if (detail.FloatUnitRate == null)
                        {
                            return lst.AddError($"{errmsg}浮动换算率！", detail.__RowIndex + 1, "floatunitrate");
                        }
                        if (detail.FloatQty == null)
                        {
                            return lst.AddError($"{errmsg}浮动单位数量！", detail.__RowIndex + 1, "floatqty");
                        }
                    }
                }

            }
            // Reached only when every row has passed every check.
            return null;
        }



        //计量单位为空
        private List<ValidationResult> CheckUnit(int pid, int unitid, int rowindex, string name, string field)
        {
            // The list is filled only on failure; null is the success value, matching how Validate
            // treats HasError on the shared checks.
            var lst = new List<ValidationResult>();

            // The using block disposes the connection even when an early return leaves it.
            using (var conn = _dbConnectionFactory.Create())
            {
                //检查单位  
                if (unitid > 0 && pid > 0)
                {
                    // A unit counts as valid only if a price row with IsUse = 1 matches both ids.
                    // A zero or negative pid or unitid skips the query and passes.
                    var res = conn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.Bas_PType_Price WHERE pid = @pid AND UnitId = @unitid AND IsUse =  1", new { pid, unitid });
                    if (res == null)
                    {
                        return lst.AddError($"单据第{rowindex}商品 [{name}] 的单位不存在，请确认后重试！", rowindex, field);
                    }
                }
            }

            return null;
        }

        //检查商品是否是批次管理商品
        private List<ValidationResult> CheckGoodsNumber(int pid, string goodsnumber, int rowindex, string name, string field)
        {
            // Same null-on-success convention as the unit helper.
            var lst = new List<ValidationResult>();

            using (var conn = _dbConnectionFactory.Create())
            {
                if (UserConfigSetting.IfUseGoodsNumber && pid > 0)
                {
                    // The query runs only when batch numbers are enabled and pid is positive. It
                    // fails only for a batch-managed product with an empty goodsnumber while the
                    // Costing setting is 0 or 3. Example: Costing 1 passes even with no batch
                    // number.
                    var res = conn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND IfUseGoodsNum = 1", new { pid });
                    if (res != null && string.IsNullOrEmpty(goodsnumber) && (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 3))
                    {
                        return lst.AddError($"单据第{rowindex}商品 [{name}] 采用批号管理，请双击“批号”选择批号信息！", rowindex, field);
                    }
                }
            }
            return null;
        }

        //检查是否需要自由项
        private List<ValidationResult> CheckFreeItem(int pid, int itemid, int rowindex, string name, string field)
        {
            // Same null-on-success convention as the other helpers.
            var lst = new List<ValidationResult>();

            using (var conn = _dbConnectionFactory.Create())
            {
                if (UserConfigSetting.IsFreeItem && pid > 0)
                {
                    // A product needs a free item when its ItemTypeid is positive. An itemid of 0
                    // then fails, while any other itemid passes, including a negative one.
                    var res = conn.QueryFirstOrDefault("SELECT TOP 1 1 FROM dbo.bas_PType WHERE pid = @pid AND ItemTypeid > 0", new { pid });
                    if (res != null && itemid == 0)
                    {
                        return lst.AddError($"单据第{rowindex}商品 [{name}] 属于自由项管理，请填写自由项信息！", rowindex, field);
                    }
                }
            }
            return null;
        }
    }
}
