/*
 * Checks a combination sale bill input before it is accepted. Each Details row is run through the
 * product, unit, batch, gift, date, stock and cargo checks, then through required-field checks.
 * DetailsCombination rows are checked only for quantity. Finally, each Details row with no
 * FromCombinePID must find a DetailsCombination row with the same PID and the same MQty. The first
 * failing check ends the call and returns its error list.
 */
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

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos.Validation
{
    public class CombinationSaleBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Handed to every CommonAppValidator call below. It is the only dependency the constructor
        /// sets.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// The constructor does not set these validator properties, so they must be assigned before
        /// Validate runs. PTypeValidator, StockValidator and CargoValidator are called for every
        /// Details row.
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }

        public CombinationSaleBillDetailValidator(IDbContextFactory dbConnectionFactory) 
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Returns null for a target that is not a CombinationSaleBillInput, and null again when
        /// all checks pass. Otherwise it returns the list from the first failing check.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var model = target as CombinationSaleBillInput;
            if (model == null)
            {
                return null;
            }

            // A null or empty Details list fails with a single error whose key is empty, before
            // any row is examined.
            if (model.Details == null || model.Details.Count == 0)
            {
                return new List<ValidationResult>().AddError("请选择商品", string.Empty);
            }

            List<ValidationResult> errors = null;
            //成品
            foreach (var row in model.Details)
            {
                //1、商品
                errors = PTypeValidator.Validate((int)model.BillType, model.Draft, row.PID, row.GoodsCostPrice, row.CostingMethod, row.__RowIndex + 1, row.FullName, "usercode")
                                      .WithGridClassify(1);

                if (errors.HasError())
                {
                    return errors;
                }

                //2、单位
                errors = CommonAppValidator.CheckUnit(_dbConnectionFactory, row.PID ?? 0, row.UID ?? 0, row.__RowIndex + 1, row.FullName, "usercode", true)
                                           .WithGridClassify(1);

                if (errors.HasError())
                {
                    return errors;
                }

                errors = CommonAppValidator.CheckUnit(_dbConnectionFactory, row.PID ?? 0, row.MUID ?? 0, row.__RowIndex + 1, row.FullName, "usercode", false)
                                           .WithGridClassify(1);

                if (errors.HasError())
                {
                    return errors;
                }

                //3、批号
                errors = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, model.Draft, row.PID ?? 0, row.CostingMethod, row.GoodsNumber, row.__RowIndex + 1, row.FullName, "goodsnumber", false)
                                           .WithGridClassify(1);

                if (errors.HasError())
                {
                    return errors;
                }

                //4、赠品
                errors = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, row.PID ?? 0, row.ItemID ?? 0, row.__RowIndex + 1, row.FullName, "itemid")
                                           .WithGridClassify(1);

                if (errors.HasError())
                {
                    return errors;
                }

                //5、有效期
                errors = CommonAppValidator.CheckPtypeValidate(row.ValidDate, row.__RowIndex + 1, row.FullName, "usercode")
                                           .WithGridClassify(1);

                if (errors.HasError())
                {
                    return errors;
                }

                //6、仓库
                errors = StockValidator.Validate(row.KID ?? 0, model.SID, row.__RowIndex + 1, row.KFullName, "kfullname", "出库仓库", BillType.NOT_VCHTYPE)
                                       .WithGridClassify(1);

                if (errors.HasError())
                {
                    return errors;
                }

                //7、货位
                errors = CargoValidator.Validate(row.CargoID, row.__RowIndex + 1, row.KID ?? 0, row.CargoFullName, "cargofullname", "货位")
                                       .WithGridClassify(1);


                if (errors.HasError())
                {
                    return errors;
                }

                // From here on only the row's own values are tested. Each message is the prefix
                // with the row number plus a suffix naming the missing field, and the key names
                // the grid column, such as "mqty".
                List<ValidationResult> gridErrors = new List<ValidationResult>();
                string billGridErrorPrefix = $"单据下表体第{row.__RowIndex + 1}行商品没有填写";

                if (string.IsNullOrEmpty(row.UserCode))
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}商品！", row.__RowIndex + 1, "usercode").WithGridClassify(1);
                }

                if (row.MQty == null || row.MQty == 0)
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}数量！", row.__RowIndex + 1, "mqty").WithGridClassify(1);
                }

                // Null always fails. Zero fails only when LIMIT_SALE_NOTGIFT_PRICEZERO is false
                // and the row is not a gift. For example, with the setting false, NMPrice 0 and
                // IsGift false, the row fails on "nmprice"; the same row with IsGift true passes.
                // The later price and total checks follow the same rule.
                if (row.NMPrice == null || (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && row.NMPrice == 0 && !row.IsGift))
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}单价！", row.__RowIndex + 1, "nmprice").WithGridClassify(1);
                }

                if (row.NMTaxPrice == null || (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && row.NMTaxPrice == 0 && !row.IsGift))
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}税后单价！", row.__RowIndex + 1, "nmtaxprice").WithGridClassify(1);
                }

                if (row.NMDiscountPrice == null || (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && row.NMDiscountPrice == 0 && !row.IsGift))
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}折后单价！", row.__RowIndex + 1, "nmdiscountprice").WithGridClassify(1);
                }

                // Discount must be present and not negative, so zero passes. Tax below is tested
                // only for null.
                if (row.Discount == null)
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}扣率！", row.__RowIndex + 1, "discount").WithGridClassify(1);
                }

                if (row.Discount < 0)
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}扣率，且系统要求大于等于0！", row.__RowIndex + 1, "discount").WithGridClassify(1);
                }

                if (row.Tax == null)
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}税率！", row.__RowIndex + 1, "tax").WithGridClassify(1);
                }

                if (row.NTotal == null || (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && row.NTotal == 0 && !row.IsGift))
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}金额！", row.__RowIndex + 1, "ntotal").WithGridClassify(1);
                }

                if (row.NDiscountTotal == null || (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && row.NDiscountTotal == 0 && !row.IsGift))
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}折后金额！", row.__RowIndex + 1, "ndiscounttotal").WithGridClassify(1);
                }

                if (row.NTaxTotal == null || (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && row.NTaxTotal == 0 && !row.IsGift))
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}含税金额！", row.__RowIndex + 1, "ntaxtotal").WithGridClassify(1);
                }
            }

            //配件
            foreach (var row in model.DetailsCombination)
            {
                List<ValidationResult> gridErrors = new List<ValidationResult>();
                string billGridErrorPrefix = $"单据上表体第{row.__RowIndex + 1}行商品没有填写";
                if (row.MQty == null || row.MQty == 0)
                {
                    return gridErrors.AddError($"{billGridErrorPrefix}数量！", row.__RowIndex + 1, "mqty").WithGridClassify(0);
                }
            }

            // Only Details rows whose FromCombinePID is null or 0 are matched against component
            // rows. Rows with any other value skip this pass.
            foreach (var row in model.Details.Where(i => i.FromCombinePID == null || i.FromCombinePID == 0))
            {
                // The match is by PID, and the first component row with that PID wins. If there is
                // no such row, an error is returned.
                var crow = model.DetailsCombination.Where(i => i.PID == row.PID).FirstOrDefault();

                List<ValidationResult> gridErrors = new List<ValidationResult>();

                if (crow == null)
                {
                    return ValidationResultListExtensions.AddError(gridErrors, $"单据下表体第{row.__RowIndex + 1}行商品[{row.FullName}] 在上表体中没有对应商品！", "");
                }

                if (crow.MQty == null || crow.MQty == 0)
                {
                    return gridErrors.AddError($"单据上表体第{crow.__RowIndex + 1}行商品没有填写数量！", crow.__RowIndex + 1, "mqty").WithGridClassify(0);
                }

                // Both quantities are non-null by this point, so this compares their values. A
                // Details MQty of 2 against a component MQty of 3 returns the mismatch error. Like
                // the missing-row error, it carries an empty key and no grid tag.
                if (row.MQty != crow.MQty)
                {
                    return ValidationResultListExtensions.AddError(gridErrors, $"单据上下表体第{crow.__RowIndex + 1}行商品[{crow.FullName}] 数量不一致！", "");
                }
            }

            // Reached only when every Details and DetailsCombination row has passed every check
            // above.
            return null;
        }
    }
}
