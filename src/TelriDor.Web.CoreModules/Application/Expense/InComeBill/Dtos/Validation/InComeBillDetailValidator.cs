/*
 * Checks every detail row of an income bill and stops at the first problem, returning a one-entry
 * error list tied to a row and column. A null return means the rows passed or the target was not
 * an InComeBillInput. Each row is checked in order for code, name and amount, and then its account
 * goes through the injected account validator.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos.Validation
{
    public class InComeBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public InComeBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Set by property and called for every row, so it must be assigned before Validate runs.
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }

        public override List<ValidationResult> Validate(object target)
        {
            InComeBillInput input = target as InComeBillInput;

            // Targets of any other type are not judged here and pass as valid.
            if (input == null) return null;
            if (input.Details == null || input.Details.Count == 0)
            {
                // An absent or empty detail list is reported against row 1, column usercode.
                return new List<ValidationResult>().AddError("请选择表体项目数据", 1, "usercode");
            }

            foreach (var item in input.Details)
            {
                var results = new List<ValidationResult>();
                // Row numbers shown to the user are one-based, so __RowIndex 0 reads as row 1.
                string resunm = string.Format("单据表体第{0}行数据没有填写",item.__RowIndex+1);

                if (string.IsNullOrEmpty(item.usercode))//收入项目编号
                {
                    return results.AddError(resunm + "收入项目编号！", item.__RowIndex+1, "usercode");
                }
                if (string.IsNullOrEmpty(item.fullname))//收入项目名称
                {
                    return results.AddError(resunm + "收入项目名称！", item.__RowIndex + 1, "fullname");
                }
                // A zero amount counts as missing, while a negative amount passes this check.
                if (item.NTotal == null || item.NTotal == 0)//原币金额
                {
                    return results.AddError(resunm + "原币金额！", item.__RowIndex + 1, "ntotal");
                }
                var results8 = AtypeValidator.Validate(item.AID, item.fullname, "aid", 2);
                if (results8.HasError())
                {
                    // Only the first message from the account check is kept, and it is attached to
                    // the usercode column.
                    return results.AddError(resunm + results8[0].ErrorMessage, item.__RowIndex+1, "usercode");
                }
            }
            return null;
        }
       
    }
}
