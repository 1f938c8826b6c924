/*
 * Checks both grids of a submitted bill and reports only the first problem it finds.
 */
using TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill.Dtos;
using TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill.Dtos.Validation
{
    public class BuyExpenseDistributionBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public BuyExpenseDistributionBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// Returns null when the target is not a BuyExpenseDistributionBillInput and when all
        /// checks pass. Otherwise it returns a single error. A null or empty detailsin is reported
        /// before detailsout, and for detailsout rows only the first row with no ShareFee is
        /// reported. For example, __RowIndex 2 is reported as row 3 on the sharefee column, tagged
        /// with WithGridClassify(1).
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        { 
            var input = target as BuyExpenseDistributionBillInput;
            if (input == null)
                return null;
            if (input.detailsin == null || input.detailsin.Count == 0)
            {
                return new List<ValidationResult>().AddError("请选择上表体明细", string.Empty);
            }
            if (input.detailsout == null || input.detailsout.Count == 0)
            {
                return new List<ValidationResult>().AddError("请选择下表体明细", string.Empty);
            }
          
           
            var results = new List<ValidationResult>();

            // Stops at the first row without a ShareFee, so later rows are not checked.
            foreach (var model in input.detailsout)
            {
 
                    if (model.ShareFee == null)
                    {
                        var message = $"第{model.__RowIndex + 1}行出库单没有填写费用摊销金额！";
                        return results.AddError(message, model.__RowIndex + 1, "sharefee").WithGridClassify(1);
                    }
           
            }
         

            return null;
        }
    }
}
