/*
 * Checks the detail rows of a pre-settlement bill input: the list must be non-empty, and each row
 * needs an account code, an account name that passes the account-type validator, and a non-zero
 * original-currency amount. Rows are checked in order and the method returns on the first problem,
 * so at most one error comes back; a null return means no error was found.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Core.Billings.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos.Validation
{
    public class PreSettleBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillATypeValidator AtypeValidator { get; set; }
        public PreSettleBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public override List<ValidationResult> Validate(object target)
        {
            #region 非空校验
            var input = target as PreSettleBillInput;
            if (input == null)
            {
                // A target of any other type yields no errors, so this validator has no effect on
                // it.
                return null;
            }        
            //表体非空校验
            if (input.Details == null || input.Details.Count == 0)
            {
                // A missing or empty list is reported against row 1 and the usercode column.
                return new List<ValidationResult>().AddError("请选择单据明细", 1, "usercode");
            }
            foreach (var item in input.Details)
            {
                var emptyResult = new List<ValidationResult>();
                // __RowIndex is zero-based and the message shows it plus one, so index 0 reads as
                // row 1.
                string emptyError = string.Format("单据表体第{0}行数据没有填写", item.__RowIndex + 1);
                //账户编号
                if (string.IsNullOrEmpty(item.usercode))
                {
                    return emptyResult.AddError(emptyError + "账户编号！", item.__RowIndex+1, nameof(item.usercode));
                }
                //账户名称（科目编号）   
                if (string.IsNullOrEmpty(item.fullname))
                {
                    return emptyResult.AddError(emptyError + "账户名称！", item.__RowIndex + 1, nameof(item.fullname));
                }
                
                // The account id and name are checked together; the first message from that check
                // is reused with this row's number but attached to the usercode column.
                var aidvalidatorResult = AtypeValidator.Validate(item.AID,item.fullname, "aid");
                if (aidvalidatorResult.HasError())
                {
                    return emptyResult.AddError(string.Format("单据表体第{0}行数据" + aidvalidatorResult[0].ErrorMessage, item.__RowIndex + 1), item.__RowIndex + 1, nameof(item.usercode));
                }
                                                              
                // A null nullable decimal prints as an empty string, so this catches a missing
                // NTotal; Total gets the same test below.
                if (string.IsNullOrEmpty(item.NTotal.ToString()))
                {
                    return emptyResult.AddError(emptyError + "原币金额！", item.__RowIndex + 1, "ntotal");
                }
                if (string.IsNullOrEmpty(item.Total.ToString()))
                {
                    return emptyResult.AddError(emptyError + "本币金额！", item.__RowIndex + 1, "total");
                }

                // Only a zero NTotal can still reach here, since null was caught above; this error
                // is also tagged with grid classification 2 and a prefix.
                if ((item.NTotal == null || item.NTotal == 0))
                {
                    return emptyResult.AddError(emptyError + "原币金额！", item.__RowIndex + 1, "ntotal")
                                      .WithGridClassify(2, "收款表体：");
                }
            }
            #endregion
            return null;
        }
    }
}
