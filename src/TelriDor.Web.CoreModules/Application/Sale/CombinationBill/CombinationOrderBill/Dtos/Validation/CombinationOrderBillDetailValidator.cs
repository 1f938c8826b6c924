/*
 * Checks the detail rows of a combination order bill before it is accepted. It first walks the
 * lower-grid rows, checking each row's product, units, goods number, free item, valid date, stock,
 * cargo, and then the required quantity, price, discount, tax and amount fields. Next it checks
 * the upper-grid rows, and then requires every lower row that has no FromCombinePID to match an
 * upper row with the same PID and quantity. Each check returns as soon as it finds an error, so at
 * most one error is reported per call. A null return means the bill passed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill.Dtos.Validation
{
    /// <summary>
    /// 验证子单据数据
    /// </summary>
    public class CombinationOrderBillDetailValidator : ValidatorBase
    {
        #region 公共数据声明
        /// <summary>
        /// 数据库连接工厂
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        #endregion

        #region 公共属性声明
        /// <summary>
        /// 商品验证
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// 仓库验证
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 出库货位验证
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }

        /// <summary>
        /// 业务员验证器接口
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbConnectionFactory">数据库连接工作对象</param>
        public CombinationOrderBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        #endregion

        #region 业务方法实现
        /// <summary>
        /// 执行操作
        /// </summary>
        /// <param name="target">单据</param>
        /// <returns>返回验证真实结果</returns>
        public override List<ValidationResult> Validate(object target)
        {
            // A target of any other type returns null, the same value returned at the end when
            // everything passes.
            var billEntity = target as CombinationOrderBillInput;
            if (billEntity == null)
                return null;
            // A missing or empty Details list gives a single error with an empty field name,
            // before any row-level check runs.
            if (billEntity.Details == null || billEntity.Details.Count == 0)
                return new List<ValidationResult>().AddError("请选择商品", string.Empty);

            // Each row is checked completely before the next one starts, so an error on row 1
            // hides any error on row 2.
            foreach (var mainRow in billEntity.Details)
            {
                // Row numbers in messages are __RowIndex + 1, so __RowIndex 0 is shown as row 1;
                // WithGridClassify(1) tags the error for the lower grid.
                var resultPType = PTypeValidator.Validate((int)billEntity.Billtype, true, mainRow.PID, null, mainRow.CostingMethod, mainRow.__RowIndex + 1, mainRow.FullName, "usercode").WithGridClassify(1);
                if (resultPType.HasError()) return resultPType;

                // A missing PID or UID is passed as 0 instead of null.
                var resultUnit = CommonAppValidator.CheckUnit(_dbConnectionFactory, mainRow.PID ?? 0, mainRow.UID ?? 0, mainRow.__RowIndex + 1, mainRow.FullName, "usercode", true).WithGridClassify(1);
                if (resultUnit.HasError())
                    return resultUnit;

                // Runs the same unit check on MUID, and the final flag is false here where it was
                // true for UID.
                var resultMUnit = CommonAppValidator.CheckUnit(_dbConnectionFactory, mainRow.PID ?? 0, mainRow.MUID ?? 0, mainRow.__RowIndex + 1, mainRow.FullName, "usercode", false).WithGridClassify(1);
                if (resultMUnit.HasError())
                    return resultMUnit;

                // The goods-number check runs after both unit checks, so it only sees rows whose
                // units were accepted.
                var resultValidCheck = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, true, mainRow.PID ?? 0, mainRow.CostingMethod, mainRow.GoodsNumber, mainRow.__RowIndex + 1, mainRow.FullName,
                    "goodsnumber", false).WithGridClassify(1);
                if (resultValidCheck.HasError())
                    return resultValidCheck;

                // Passes the combination-order bill type so the free-item rule for this kind of
                // bill is applied.
                var resultFree = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, mainRow.PID ?? 0, mainRow.ItemID ?? 0, mainRow.__RowIndex + 1, mainRow.FullName, "itemid", BillType.COMBINATION_ORDERBILL_VCHTYPE).WithGridClassify(1);
                if (resultFree.HasError())
                    return resultFree;

                var result = CommonAppValidator.CheckPtypeValidate(mainRow.ValidDate, mainRow.__RowIndex + 1, mainRow.FullName, "usercode").WithGridClassify(1);
                if (result.HasError()) return result;

                #region 商品上仓库验证
                // The row's stock is checked against the bill's SID, and a missing KID becomes 0.
                var resultStockValidator = StockValidator.Validate(mainRow.KID ?? 0, billEntity.SID, mainRow.__RowIndex + 1, mainRow.KFullName, "kfullname", "出库仓库").WithGridClassify(1);
                if (resultStockValidator.HasError()) return resultStockValidator;
                // The cargo check gets the row's KID, so the cargo location is judged within that
                // row's stock.
                var resultCargoValidator = CargoValidator.Validate(mainRow.CargoID, mainRow.__RowIndex + 1, mainRow.KID ?? 0, mainRow.CargoFullName, "cargofullname", "货位").WithGridClassify(1);
                if (resultCargoValidator.HasError()) return resultCargoValidator;
                #endregion

                // This prefix names the lower grid and the row, and each check below adds the name
                // of the missing field.
                var formateStr = string.Format("单据下表体第{0}行商品没有填写", mainRow.__RowIndex + 1);
                if (string.IsNullOrEmpty(mainRow.UserCode))
                    return new List<ValidationResult>().AddError(formateStr + "商品！", mainRow.__RowIndex + 1, "usercode").WithGridClassify(1);
                // A quantity of zero is rejected the same way as a missing one.
                if (mainRow.MQty == null || mainRow.MQty == 0)
                    return new List<ValidationResult>().AddError(formateStr + "数量！", mainRow.__RowIndex + 1, "mqty").WithGridClassify(1);

                // A null price is always rejected, but a zero price is allowed only when
                // LIMIT_SALE_NOTGIFT_PRICEZERO is true. For example, NMPrice 0 with the setting
                // false gives the unit-price error, and with the setting true the row passes. The
                // same rule covers the tax price, the discounted price and the three totals below.
                if (mainRow.NMPrice == null || (mainRow.NMPrice == 0 && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO))
                    return new List<ValidationResult>().AddError(formateStr + "单价！", mainRow.__RowIndex + 1, "nmprice").WithGridClassify(1);

                if (mainRow.NMTaxPrice == null || (mainRow.NMTaxPrice == 0 && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO))
                    return new List<ValidationResult>().AddError(formateStr + "税后单价！", mainRow.__RowIndex + 1, "nmtaxprice").WithGridClassify(1);

                if (mainRow.NMDiscountPrice == null || (mainRow.NMDiscountPrice == 0 && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO))
                    return new List<ValidationResult>().AddError(formateStr + "折后单价！", mainRow.__RowIndex + 1, "nmdiscountprice").WithGridClassify(1);

                // A null discount gets a plain "not filled in" message, and a negative one gets a
                // message requiring at least 0.
                if (mainRow.Discount == null)
                    return new List<ValidationResult>().AddError(formateStr + "扣率！", mainRow.__RowIndex + 1, "discount").WithGridClassify(1);
                // A discount of exactly 0 passes.
                if (mainRow.Discount < 0)
                    return new List<ValidationResult>().AddError(formateStr + "扣率，且系统要求大于等于0！", mainRow.__RowIndex + 1, "discount").WithGridClassify(1);
                // Tax is only checked for null, so a zero tax rate passes.
                if (mainRow.Tax == null)
                    return new List<ValidationResult>().AddError(formateStr + "税率！", mainRow.__RowIndex + 1, "tax").WithGridClassify(1);

                if (mainRow.NTotal == null || (mainRow.NTotal == 0 && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO))
                    return new List<ValidationResult>().AddError(formateStr + "金额！", mainRow.__RowIndex + 1, "ntotal").WithGridClassify(1);
                if (mainRow.NDiscountTotal == null || (mainRow.NDiscountTotal == 0 && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO))
                    return new List<ValidationResult>().AddError(formateStr + "折后金额！", mainRow.__RowIndex + 1, "ndiscounttotal").WithGridClassify(1);
                if (mainRow.NTaxTotal == null || (mainRow.NTaxTotal == 0 && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO))
                    return new List<ValidationResult>().AddError(formateStr + "含税金额！", mainRow.__RowIndex + 1, "ntaxtotal").WithGridClassify(1);
                // An empty ReachDate skips the check.
                if (!string.IsNullOrEmpty(mainRow.ReachDate))
                {
                    // Both strings are parsed with Convert.ToDateTime, so text that is not a date
                    // throws instead of returning an error. A reach date equal to the bill date
                    // passes.
                    if (Convert.ToDateTime(mainRow.ReachDate) < Convert.ToDateTime(billEntity.BillDate))
                        return new List<ValidationResult>().AddError("交货时间不能小于单据日期！", mainRow.__RowIndex + 1, "reachdate");
                }
            }
            #region 下子表格验证
            // These are the upper-grid (combined) rows. WithGridClassify(0) tags their errors for
            // that grid, while lower-grid errors use WithGridClassify(1).
            foreach (var detailSub in billEntity.DetailsCombination)
            {
                // Upper-grid rows are only checked for quantity and reach date.
                var formateStr = string.Format("单据上表体第{0}行商品没有填写", detailSub.__RowIndex + 1);

                // A zero or null quantity on an upper row stops the check here, before the
                // matching pass below.
                if (detailSub.MQty == null || detailSub.MQty == 0)
                    return new List<ValidationResult>().AddError(formateStr + "数量！", detailSub.__RowIndex + 1, "mqty").WithGridClassify(0);

                if (!string.IsNullOrEmpty(detailSub.ReachDate))
                {
                    if (Convert.ToDateTime(detailSub.ReachDate) < Convert.ToDateTime(billEntity.BillDate))
                        return new List<ValidationResult>().AddError("交货时间不能小于单据日期！", detailSub.__RowIndex + 1, "reachdate");
                }
            }


            //行数量和上行数量相等判断
            foreach (var row in billEntity.Details.Where(i => (i.FromCombinePID ?? 0) == 0))
            {
                // Each lower row with a null or 0 FromCombinePID is matched to the first upper row
                // with the same PID. For example, a lower row with MQty 5 and its upper row with
                // MQty 3 give the mismatch error.
                var r = billEntity.DetailsCombination.Where(i => i.PID == row.PID).FirstOrDefault();
                // A lower row with no upper row of the same PID is rejected, and the message gives
                // its lower-grid row number and name.
                if (r == null)
                    return new List<ValidationResult>().AddError(string.Format("单据下表体第{0}行商品[{1}] 在上表体中没有对应商品！", row.__RowIndex + 1, row.FullName));
                if (r.MQty == null || r.MQty == 0)
                    return new List<ValidationResult>().AddError(string.Format("单据上表体第{0}行商品没有填写数量！", r.__RowIndex + 1), r.__RowIndex + 1, "mqty").WithGridClassify(0);
                // The mismatch message shows the upper row's number and name.
                if (row.MQty != r.MQty)
                    return new List<ValidationResult>().AddError(string.Format("单据上下表体第{0}行商品[{1}] 数量不一致！", r.__RowIndex + 1, r.FullName));
            }


            #endregion

            // Null means every row passed.
            return null;
        }
        #endregion
    }
}
