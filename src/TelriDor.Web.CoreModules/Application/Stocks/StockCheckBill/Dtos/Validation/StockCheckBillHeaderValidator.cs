/*
 * Validates the header of a stock check bill input. It checks the stock first and then the
 * handling employee, and stops at the first error. It returns null when both pass or when the
 * target is not a stock check input.
 */
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos.Validation
{
    public class StockCheckBillHeaderValidator : ValidatorBase
    {
        #region 属性
        public IBillStypeValidator StypeValidator { get; set; }

        public IBillStockValidator StockValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        #endregion
        public override List<ValidationResult> Validate(object target)
        {
            StockCheckBillInput entity = target as StockCheckBillInput;
            if (entity == null) return null;

            // Checks the stock with -1 as the third argument, the label 出库仓库 and the stock check
            // bill type. Any error is reported against the kid field.
            var valResult = StockValidator.Validate(entity.KID, entity.SID, -1, entity.KFullName, "kid", "出库仓库", Models.BillType.StockCheck_VCHTYPE);
            if (valResult.HasError()) return valResult;

            // Checks the handling employee with -1 as the second argument, and reports any error
            // against the eid field.
            valResult = EtypeValidator.Validate(entity.EID, -1, entity.EFullName, "eid", "经手人");
            if (valResult.HasError()) return valResult;

            // Returning null, not an empty list, is how this method signals that validation
            // passed.
            return null;
        }
    }
}
