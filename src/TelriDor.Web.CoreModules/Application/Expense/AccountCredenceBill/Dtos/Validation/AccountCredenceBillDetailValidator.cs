/*
 * Checks the detail rows of an AccountCredenceBillInput in list order and returns at the first
 * failing check, so the result holds one error tagged with a one-based row number and a field
 * name. Each row's account goes to AtypeValidator, its currency to CommonAppValidator through the
 * injected connection factory, and its J_Total and D_Total are checked here. Null means every row
 * passed or the input was another type.
 */
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.DbConnection;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill.Dtos.Validation
{
    public class AccountCredenceBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Handed to CommonAppValidator.CheckCurrencyalidate for each row's currency lookup.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public IBillBTypeValidator BtypeValidator { get; set; }

        public AccountCredenceBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Property-injected and called for every row, so it must be assigned before Validate runs.
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }
        public override List<ValidationResult> Validate(object target)
        {
            var credenceBill = target as AccountCredenceBillInput;
            if (credenceBill == null)
            {
                return null;
            }

            if (credenceBill.Details == null || credenceBill.Details.Count == 0)
            {
                return new List<ValidationResult>().AddError("请填写单据明细！", 1, "cusercode");
            }

            foreach (var detail in credenceBill.Details)
            {
                List<ValidationResult> resultList = new List<ValidationResult>();

                // Adding 1 to __RowIndex makes index 0 read as row 1, both in this message prefix
                // and in the row argument of each error.
                var rowStr = string.Format("单据表体第{0}行",detail.__RowIndex+1);

                //科目校验
                var aTypeValidResults = AtypeValidator.Validate(detail.AID, detail.CFullName, "aid", 3);
                if (aTypeValidResults.HasError())
                {
                    return resultList.AddError(rowStr + aTypeValidResults[0].ErrorMessage, (detail.__RowIndex + 1), "cusercode");
                }

                if (detail.CID == null || detail.CID == 0)
                {
                    return resultList.AddError("币种不能为空！", detail.__RowIndex + 1, "cid");
                }

                if (detail.Rate == null || detail.Rate == 0)
                {
                    return resultList.AddError("请填写大于0的汇率！", detail.__RowIndex + 1, "rate");
                }

                // Runs only after CID is known to be non-null and non-zero, so the ?? 0 never
                // applies here; an empty currency name is passed.
                var currencyResultList = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, detail.CID ?? 0, "", -1, "cid");
                if (currencyResultList.HasError())
                    return resultList.AddError(rowStr + "币种不是一个有效的币种！", detail.__RowIndex + 1, "cid");

                // Null totals count as 0. Example: J_Total 0 with D_Total 0, or J_Total -5 with
                // D_Total null, both fail here.
                if ((detail.J_Total ?? 0) <= 0 && (detail.D_Total ?? 0) <= 0)
                {
                    return resultList.AddError(rowStr + "，借贷方金额不能为零或负数！", detail.__RowIndex + 1, "j_total");
                }

                // Example: J_Total 100 with D_Total 50 fails here, while J_Total 100 with D_Total
                // 0 goes on.
                if ((detail.J_Total ?? 0) > 0 && (detail.D_Total ?? 0) > 0)
                {
                    return resultList.AddError(rowStr + "，借贷方只能有一方金额大于零，另一方必须等于零！", detail.__RowIndex + 1, "j_total");
                }

                // Exactly one side is positive here; neither side may be negative.
                if ((detail.J_Total ?? 0) < 0 || (detail.D_Total ?? 0) < 0)
                {
                    // Example: J_Total 100 with D_Total -5 gets past both earlier checks and is
                    // rejected here.
                    return resultList.AddError(rowStr + "，借贷方金额不能为负数！", detail.__RowIndex + 1, "j_total");
                }
            }

            return null;
        }
    }
}
