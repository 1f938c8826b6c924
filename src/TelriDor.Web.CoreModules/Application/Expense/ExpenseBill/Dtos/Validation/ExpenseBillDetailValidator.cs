/*
 * Checks the expense rows of an ExpenseBillInput and reports only the first problem found. Rows
 * are checked in list order, each for an expense item code, a name, a nonzero original amount and
 * a valid item id through the injected IBillATypeValidator. A null result means the rows pass.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos.Validation
{
    public class ExpenseBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public ExpenseBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public IBillATypeValidator AtypeValidator { get; set; }
        public override List<ValidationResult> Validate(object target)
        {

            var input = target as ExpenseBillInput;
            // Any other target is not this validator's concern and passes.
            if (input == null) return null;
            if (input.Details == null || input.Details.Count == 0)
            {
                var errorResult = new List<ValidationResult>().AddError("请选择表体项目数据", 1, "usercode");
                return errorResult;
            }

            foreach (var item in input.Details)//表体数据验证
            {
                var result = new List<ValidationResult>();
                // Rows are reported one-based: __RowIndex 2 gives 第3行 in the message and 3 as the
                // row number.
                var conmet = string.Format("单据表体第{0}行数据没有填写", item.__RowIndex + 1);
                if (string.IsNullOrEmpty(item.usercode))
                {
                    return result.AddError((conmet + "费用项目编号！"), item.__RowIndex + 1, "usercode");
                }
                if (string.IsNullOrEmpty(item.fullname))
                {
                    return result.AddError((conmet + "费用项目名称！"), item.__RowIndex + 1, "fullname");
                }
                // Null and zero fail, while negative amounts pass.
                if (item.NTotal == null || item.NTotal == 0)
                {
                    return result.AddError((conmet + "原币金额！"), item.__RowIndex + 1, "ntotal");
                }
                // AtypeValidator is set as a property, not through the constructor; only its first
                // message is kept, prefixed with the row text.
                var res = AtypeValidator.Validate(item.AID,
                    item.fullname, "aid", 1);
                if (res.HasError())
                {
                    return result.AddError((conmet + res[0].ErrorMessage), item.__RowIndex + 1, "usercode");
                }
            }
            return null;
        }
    }
}
