/*
 * Validates the lines of a combination sale-return bill in three passes: the lower component grid,
 * the upper bundle grid, and a pairing of lower lines to bundle rows by PID. For each lower line
 * it first runs the goods, unit, batch, free-item, warehouse and location checks, using the
 * injected validators and CommonAppValidator with the stored database factory. It then requires
 * the code, quantity, prices, discount, tax and totals to be filled. Upper rows need a nonzero
 * quantity. Each lower line not tied to a bundle through FromCombinePID must find a bundle row
 * with the same PID and an exactly equal quantity.
 */
namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBackBill.Dtos.Validation
{
    using Castle.Core;
    using Castle.MicroKernel.Registration;
    using Galbenia;
    using TelriDor.DbConnection;
    using TelriDor.Web.CommonModules.Validation.Cargo;
    using TelriDor.Web.CommonModules.Validation.Etype;
    using TelriDor.Web.CommonModules.Validation.Ptype;
    using TelriDor.Web.CommonModules.Validation.Stock;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings.Validation;
    using TelriDor.Web.CoreModules.Application.Common.Validation;
    using TelriDor.Web.FrameWorks.Runtime.Validation;
    using TelriDor.Web.Models;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using JalviTec.ORM;

    /// <summary>
    /// Each failing check returns a list holding one error built with AddError, tagged with the row
    /// number and the field key the error belongs to. Passing input yields null rather than an
    /// empty list.
    /// </summary>
    public class CombinationSaleBackBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// The factory is passed to every CommonAppValidator call below: both unit checks, the
        /// batch check and the free-item check.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// The three validator properties used in Validate are not set here, so they must be
        /// assigned before Validate runs.
        /// </summary>
        public CombinationSaleBackBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Runs every check on the lower grid line by line, then the upper grid, then matches
        /// quantities between them. It returns at the first failure, so at most one error comes
        /// back. Null means no error; that includes a target that is not a
        /// CombinationSaleBackBillInput.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            List<ValidationResult> results;
            CombinationSaleBackBillInput input = target as CombinationSaleBackBillInput;
            if (input == null)
            {
                results = null;
            }
            else
            {
                string errorMessage;
                // A null or empty Details list stops validation before any line is looked at, with
                // a row-free error whose field key is empty.
                if ((input.Details == null) || (input.Details.Count == 0))
                {
                    results = new List<ValidationResult>().AddError("请选择商品", string.Empty);
                }
                else
                {
                    // Lines are checked in list order and each line runs all its checks before the
                    // next starts. The error that comes back is therefore the first failing check
                    // on the first failing line.
                    foreach (CombinationSaleBackBillDetailInput detail in input.Details)
                    {
                        // Goods come first because the unit, batch and free-item checks below all
                        // take the line's PID. A missing PID is passed to them as 0.
                        List<ValidationResult> list = this.PTypeValidator.Validate((int) input.BillType, input.Draft, detail.PID, null, detail.CostingMethod, detail.__RowIndex + 1, detail.FullName, "usercode", 0).WithGridClassify(1, string.Empty);
                        // HasError gates every call: the first list with an error is returned as
                        // is, and later checks never run.
                        if (list.HasError())
                        {
                            return list;
                        }
                        // The flag is true here and false for MUID on the next call, so the two
                        // units are checked under different rules.
                        list = CommonAppValidator.CheckUnit(this._dbConnectionFactory, detail.PID.HasValue ? detail.PID.GetValueOrDefault() : 0, detail.UID.HasValue ? detail.UID.GetValueOrDefault() : 0, detail.__RowIndex + 1, detail.FullName, "usercode", true).WithGridClassify(1, string.Empty);
                        if (list.HasError())
                        {
                            return list;
                        }
                        list = CommonAppValidator.CheckUnit(this._dbConnectionFactory, detail.PID.HasValue ? detail.PID.GetValueOrDefault() : 0, detail.MUID.HasValue ? detail.MUID.GetValueOrDefault() : 0, detail.__RowIndex + 1, detail.FullName, "usercode", false).WithGridClassify(1, string.Empty);
                        if (list.HasError())
                        {
                            return list;
                        }
                        // The batch check also gets the draft flag and costing method, so whether
                        // a batch is required can depend on both. Its error is keyed to
                        // goodsnumber.
                        list = CommonAppValidator.CheckGoodsNumber(this._dbConnectionFactory, input.Draft, detail.PID.HasValue ? detail.PID.GetValueOrDefault() : 0, detail.CostingMethod, detail.GoodsNumber, detail.__RowIndex + 1, detail.FullName, "goodsnumber", false).WithGridClassify(1, string.Empty);
                        if (list.HasError())
                        {
                            return list;
                        }
                        // A null ItemID is passed as 0, the same way a null PID is.
                        list = CommonAppValidator.CheckFreeItem(this._dbConnectionFactory, detail.PID.HasValue ? detail.PID.GetValueOrDefault() : 0, detail.ItemID.HasValue ? detail.ItemID.GetValueOrDefault() : 0, detail.__RowIndex + 1, detail.FullName, "itemid").WithGridClassify(1, string.Empty);
                        if (list.HasError())
                        {
                            return list;
                        }
                        // The warehouse check runs before the location check because the location
                        // is checked against this same KID.
                        list = this.StockValidator.Validate(detail.KID.HasValue ? detail.KID.GetValueOrDefault() : 0, input.SID, detail.__RowIndex + 1, detail.KFullName, "kfullname", "入库仓库", 0).WithGridClassify(1, string.Empty);
                        if (list.HasError())
                        {
                            return list;
                        }
                        // The location check takes the warehouse id widened to long, with a null
                        // KID sent as 0.
                        list = this.CargoValidator.Validate(detail.CargoID, detail.__RowIndex + 1, detail.KID.HasValue ? ((long) detail.KID.GetValueOrDefault()) : ((long) 0), detail.CargoFullName, "cargofullname", "货位").WithGridClassify(1, string.Empty);
                        if (list.HasError())
                        {
                            return list;
                        }
                        // A fresh list is built for each line, so an error returned from here
                        // holds only that line's first missing field.
                        List<ValidationResult> errors = new List<ValidationResult>();
                        // The shared prefix names the lower-grid row, and each check below appends
                        // the missing field's name. Row index 4, for example, reads as row 5.
                        errorMessage = $"单据下表体第{detail.__RowIndex + 1}行商品没有填写";
                        // A blank code fails even if PID is set; the goods check above does not
                        // rule this out.
                        if (string.IsNullOrEmpty(detail.UserCode))
                        {
                            return errors.AddError(errorMessage + "商品！", detail.__RowIndex + 1, "usercode").WithGridClassify(1, string.Empty);
                        }
                        // mQty is reused as a scratch holder for each nullable decimal that
                        // follows, and result records whether the current field fails.
                        decimal? mQty = detail.MQty;
                        bool result;
                        // A null or zero quantity fails. A negative quantity passes.
                        if (!mQty.HasValue || (mQty.GetValueOrDefault() == 0M))
                        {
                            return errors.AddError(errorMessage + "数量！", detail.__RowIndex + 1, "mqty").WithGridClassify(1, string.Empty);
                        }
                        mQty = detail.NMPrice;
                        // With the setting off, an NMPrice of 0 sets result true and fails, while
                        // 5 passes. With the setting on, 0 passes as well.
                        if (mQty.HasValue)
                        {
                            // A null price always fails. Zero fails only while
                            // LIMIT_SALE_NOTGIFT_PRICEZERO is off. The same rule is repeated below
                            // for the after-tax price, the discounted price and the three totals.
                            result = !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && (mQty.GetValueOrDefault() == 0M);
                        }
                        else
                        {
                            result = true;
                        }
                        if (result)
                        {
                            return errors.AddError(errorMessage + "单价！", detail.__RowIndex + 1, "nmprice").WithGridClassify(1, string.Empty);
                        }
                        mQty = detail.NMTaxPrice;
                        if (mQty.HasValue)
                        {
                            result = !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && (mQty.GetValueOrDefault() == 0M);
                        }
                        else
                        {
                            result = true;
                        }
                        if (result)
                        {
                            return errors.AddError(errorMessage + "税后单价！", detail.__RowIndex + 1, "nmtaxprice").WithGridClassify(1, string.Empty);
                        }
                        mQty = detail.NMDiscountPrice;
                        if (mQty.HasValue)
                        {
                            result = !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && (mQty.GetValueOrDefault() == 0M);
                        }
                        else
                        {
                            result = true;
                        }
                        if (result)
                        {
                            return errors.AddError(errorMessage + "折后单价！", detail.__RowIndex + 1, "nmdiscountprice").WithGridClassify(1, string.Empty);
                        }
                        mQty = detail.Discount;
                        if (!mQty.HasValue)
                        {
                            // Discount and tax must be present, but unlike the prices a zero value
                            // passes. Discount must also not be negative; tax has no lower bound
                            // here.
                            return errors.AddError(errorMessage + "扣率！", detail.__RowIndex + 1, "discount").WithGridClassify(1, string.Empty);
                        }
                        // Discount cannot be null here. -0.1 fails with the "must be at least 0"
                        // message, and 0 passes.
                        mQty = detail.Discount;
                        if (mQty.HasValue)
                        {
                            result = mQty.GetValueOrDefault() < 0M;
                        }
                        else
                        {
                            result = false;
                        }
                        if (result)
                        {
                            return errors.AddError(errorMessage + "扣率，且系统要求大于等于0！", detail.__RowIndex + 1, "discount").WithGridClassify(1, string.Empty);
                        }
                        // Only presence is required for Tax. Both 0 and negative values get
                        // through.
                        mQty = detail.Tax;
                        if (!mQty.HasValue)
                        {
                            return errors.AddError(errorMessage + "税率！", detail.__RowIndex + 1, "tax").WithGridClassify(1, string.Empty);
                        }
                        mQty = detail.NTotal;
                        if (mQty.HasValue)
                        {
                            result = !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && (mQty.GetValueOrDefault() == 0M);
                        }
                        else
                        {
                            result = true;
                        }
                        if (result)
                        {
                            return errors.AddError(errorMessage + "金额！", detail.__RowIndex + 1, "ntotal").WithGridClassify(1, string.Empty);
                        }
                        mQty = detail.NDiscountTotal;
                        if (mQty.HasValue)
                        {
                            result = !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && (mQty.GetValueOrDefault() == 0M);
                        }
                        else
                        {
                            result = true;
                        }
                        if (result)
                        {
                            return errors.AddError(errorMessage + "折后金额！", detail.__RowIndex + 1, "ndiscounttotal").WithGridClassify(1, string.Empty);
                        }
                        mQty = detail.NTaxTotal;
                        if (mQty.HasValue)
                        {
                            result = !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && (mQty.GetValueOrDefault() == 0M);
                        }
                        else
                        {
                            result = true;
                        }
                        if (result)
                        {
                            return errors.AddError(errorMessage + "含税金额！", detail.__RowIndex + 1, "ntaxtotal").WithGridClassify(1, string.Empty);
                        }
                    }
                    // The bundle grid is only reached once every lower line has passed.
                    // DetailsCombination is iterated without a null check.
                    foreach (CombinationSaleBackBillDetailCombineInput combineDetail in input.DetailsCombination)
                    {
                        // Bundle rows are checked in order, and only their quantity is examined in
                        // this pass. A negative quantity passes, as it does on the lower lines.
                        List<ValidationResult> errors = new List<ValidationResult>();
                        errorMessage = $"单据上表体第{combineDetail.__RowIndex + 1}行商品没有填写";
                        decimal? mQty = combineDetail.MQty;
                        if (!mQty.HasValue || (mQty.GetValueOrDefault() == 0M))
                        {
                            // Grid classify 0 marks the upper bundle grid, where 1 marks the lower
                            // component grid, so the error is placed in the right grid.
                            return errors.AddError(errorMessage + "数量！", combineDetail.__RowIndex + 1, "mqty").WithGridClassify(0, string.Empty);
                        }
                    }
                    // Only lines with no FromCombinePID, or 0, are compared. Each is paired with
                    // the first bundle row having the same PID, and a null PID matches only
                    // another null.
                    using (IEnumerator<CombinationSaleBackBillDetailInput> enumerator = (from i in input.Details
                        where !i.FromCombinePID.HasValue || (i.FromCombinePID.GetValueOrDefault() == 0)
                        select i).GetEnumerator())
                    {
                        // Lower lines are walked in their original order, and the using block
                        // disposes the enumerator even when an error return leaves the loop early.
                        while (enumerator.MoveNext())
                        {
                            CombinationSaleBackBillDetailInput row = enumerator.Current;
                            // FirstOrDefault takes the earliest bundle row, so a later duplicate
                            // PID in the upper grid is never compared. The predicate compares both
                            // value and nullness: PID 5 against 5 matches, but null against 0 does
                            // not, even though both read as 0 through GetValueOrDefault.
                            CombinationSaleBackBillDetailCombineInput combineRow = input.DetailsCombination.Where<CombinationSaleBackBillDetailCombineInput>(delegate (CombinationSaleBackBillDetailCombineInput i) {
                                int? combinePID = i.PID;
                                int? rowPID = row.PID;
                                return (combinePID.GetValueOrDefault() == rowPID.GetValueOrDefault()) ? (combinePID != null) == (rowPID != null) : false;
                            }).FirstOrDefault<CombinationSaleBackBillDetailCombineInput>();
                            List<ValidationResult> errors = new List<ValidationResult>();
                            // If no bundle row has that PID, combineRow is null here.
                            if (combineRow == null)
                            {
                                // The error names the lower row and the goods name and is placed
                                // on the lower grid's usercode cell.
                                return errors.AddError($"单据下表体第{row.__RowIndex + 1}行商品[{row.FullName}]在上表体中没有对应商品！", row.__RowIndex + 1, "usercode").WithGridClassify(1, string.Empty);
                            }
                            decimal? mQty = combineRow.MQty;
                            if (!mQty.HasValue || (mQty.GetValueOrDefault() == 0M))
                            {
                                return errors.AddError($"单据上表体第{combineRow.__RowIndex + 1}行商品没有填写数量！", combineRow.__RowIndex + 1, "mqty").WithGridClassify(0, string.Empty);
                            }
                            // mQty now holds the lower line's quantity, and combineQty holds the
                            // paired bundle row's quantity.
                            mQty = row.MQty;
                            decimal? combineQty = combineRow.MQty;
                            // Quantities must be exactly equal. For example, 3 on the line against
                            // 3.0 on the bundle passes, but 3 against 2 fails.
                            if ((mQty.GetValueOrDefault() == combineQty.GetValueOrDefault()) ? (mQty.HasValue != combineQty.HasValue) : true)
                            {
                                // The mismatch message cites the bundle row's number and name.
                                // Unlike the other errors it has no row argument, an empty field
                                // key and no grid classify.
                                return errors.AddError($"单据上下表体第{combineRow.__RowIndex + 1}行商品[{combineRow.FullName}] 数量不一致！", string.Empty);
                            }
                        }
                    }
                    // Reached only when every line, bundle row and pairing has passed, so a fully
                    // valid bill returns null.
                    results = null;
                }
            }
            return results;
        }

        /// <summary>
        /// If PTypeValidator, StockValidator or CargoValidator is left unset, the first lower line
        /// throws a null reference when that validator is called.
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        public IBillStockValidator StockValidator { get; set; }

        public IBillCargoValidator CargoValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }
    }
}
