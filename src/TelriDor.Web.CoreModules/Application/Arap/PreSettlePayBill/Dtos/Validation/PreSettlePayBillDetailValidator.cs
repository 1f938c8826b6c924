/*
 * Validates the detail rows of a PreSettlePayBillInput and stops at the first problem found. It
 * returns null both when every row passes and when the target is not that input type. Otherwise it
 * returns a list holding one error that carries a one-based row number and a field key. Each row's
 * account is checked through AtypeValidator, which is assigned separately from the constructor.
 */
using TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using SqlSugar;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos.Validation
{
    public class PreSettlePayBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        public PreSettlePayBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// This must be set before Validate runs on any row that passes the usercode and fullname
        /// checks, because it is called without a null check.
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }

        public override List<ValidationResult> Validate(object target)
        {
            var input = target as PreSettlePayBillInput;
            // A target of another type yields null, which is the same result as a fully valid
            // input.
            if (input == null)
            {
                return null;
            }
            if (input.Details == null || input.Details.Count == 0)
            {
                // An empty list is reported against row 1 under the usercode field.
                return TelriDor.Web.FrameWorks.Runtime.Validation.ValidationResultListExtensions.AddError(new List<ValidationResult>(), "请选择单据明细", 1, "usercode");
            }
            // Each failure returns at once, so rows after the first bad one are never checked.
            foreach (var item in input.Details)
            {
                var validationResult = new List<ValidationResult>();
                // The message prefix converts the index to one-based, so __RowIndex 2 is reported
                // as row 3.
                string msg = string.Format("单据表体第{0}行数据没有填写", item.__RowIndex + 1);
                if (string.IsNullOrEmpty(item.usercode))
                {
                    return TelriDor.Web.FrameWorks.Runtime.Validation.ValidationResultListExtensions.AddError(validationResult, msg + "账户编号！", item.__RowIndex + 1, "usercode");

                }
                if (string.IsNullOrEmpty(item.fullname))
                {
                    return TelriDor.Web.FrameWorks.Runtime.Validation.ValidationResultListExtensions.AddError(validationResult, msg + "账户名称！", item.__RowIndex + 1, "fullname");

                }
                // Only the first message from the account check is used, wrapped in the row prefix
                // and reported under usercode.
                var atypeValidateResult = AtypeValidator.Validate(item.AID, item.fullname, "aid", 0);
                if (atypeValidateResult.HasError())
                {
                    return TelriDor.Web.FrameWorks.Runtime.Validation.ValidationResultListExtensions.AddError(validationResult, string.Format("单据表体第{0}行数据" + atypeValidateResult[0].ErrorMessage, item.__RowIndex + 1), item.__RowIndex + 1, "usercode");
                }
                // ToString on a null decimal? gives an empty string, so this catches a missing
                // NTotal. The check on Total below works the same way.
                if (string.IsNullOrEmpty(item.NTotal.ToString()))
                {
                    return TelriDor.Web.FrameWorks.Runtime.Validation.ValidationResultListExtensions.AddError(validationResult, msg + "原币金额！", item.__RowIndex + 1, "ntotal");

                }
                if (string.IsNullOrEmpty(item.Total.ToString()))
                {
                    return TelriDor.Web.FrameWorks.Runtime.Validation.ValidationResultListExtensions.AddError(validationResult, msg + "本币金额！", item.__RowIndex + 1, "total");

                }
                // A null NTotal has already returned above, so in practice this catches zero. For
                // example, NTotal 0 fails here while a Total of 0 passes, since Total is never
                // checked for zero.
                if (item.NTotal == null || item.NTotal == 0)
                {
                    return validationResult.AddError(msg + "原币金额！", item.__RowIndex + 1, "ntotal").WithGridClassify(2, "收款表体：");
                }
            }
            // Null here means no errors were found.
            return null;

        }
    }
}
