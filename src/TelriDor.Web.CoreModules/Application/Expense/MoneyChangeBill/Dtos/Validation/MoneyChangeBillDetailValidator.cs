/*
 * Takes a database context factory in its constructor and returns null from Validate for any
 * target, so it adds no validation results.
 */
using System.Collections.Generic;

using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill.Dtos.Validation
{
    public class MoneyChangeBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        public MoneyChangeBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            return null;
        }
    }
}
