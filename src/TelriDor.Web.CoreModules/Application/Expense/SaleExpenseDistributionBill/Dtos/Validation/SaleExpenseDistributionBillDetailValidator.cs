/*
 * Checks the row lists of a SaleExpenseDistributionBillInput and reports at most one error per
 * call. It checks for an empty upper grid first, then an empty lower grid, then looks for the
 * first lower row without a ShareFee. A null return means no error.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill.Dtos.Validation
{
    /// <summary>
    /// 校验表体row
    /// </summary>
    public class SaleExpenseDistributionBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        public SaleExpenseDistributionBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            SaleExpenseDistributionBillInput input = target as SaleExpenseDistributionBillInput;
            // Any target that is not this input type passes.
            if (input == null)
                return null;
            // The upper grid is checked first, so when both lists are empty only the upper-grid
            // message is shown.
            if (input.detailsin == null || input.detailsin.Count == 0)
            {
                return new List<ValidationResult>().AddError("请选择上表体明细");
            }
            if (input.detailsout == null || input.detailsout.Count == 0)
            {
                return new List<ValidationResult>().AddError("请选择下表体明细");
            }

            List<ValidationResult> results = new List<ValidationResult>();
            // Only the lower rows are checked one by one; fee rows in detailsin get no row checks
            // here.
            foreach (var detail in input.detailsout)
            {
                string msg = string.Format("第{0}行出库单没有填写费用摊销金额！", detail.__RowIndex + 1);
                if (!detail.ShareFee.HasValue)
                {
                    // Returns on the first failing row. With rows 0 and 2 missing ShareFee, only
                    // row 1 is reported, tagged with the sharefee column and grid classify 1.
                    return results.AddError(msg, detail.__RowIndex + 1, "sharefee").WithGridClassify(1);
                }
            }
            return null;
        }
    }
}
