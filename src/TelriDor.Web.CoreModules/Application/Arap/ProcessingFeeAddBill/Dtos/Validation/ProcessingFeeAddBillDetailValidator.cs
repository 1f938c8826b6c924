/*
 * Checks each body row of a processing fee receivable input before it is saved, and returns only
 * the first failure found. For every row, in list order, it runs the shared business-partner
 * check, then checks the foreign-currency amount, the local amount and the settled amount. It then
 * fills in a missing payment term and checks its range. Row numbers in messages are `__RowIndex +
 * 1`, and returning null means every row passed.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill.Dtos.Validation
{
    /// <summary>
    /// 委外加工应收单 详细验证器
    /// </summary>
    public class ProcessingFeeAddBillDetailValidator : ValidatorBase
    {
        #region 依赖注入资源
        public IDbContextFactory _dbConnectionFactory;
        #endregion

        #region 相关操作通用验证器资源
        /// <summary>
        /// 业务往来对象验证器
        /// </summary>
        public IBillBTypeValidator BTypeValidator { get; set; }
        #endregion

        /// <summary>
        /// 初始化构造
        /// </summary>
        public ProcessingFeeAddBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 重写validateor
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            //验证对象转换
            var model = target as ProcessingFeeAddBillInput;
            // Null is also the success result, so a target of any other type yields no errors at
            // all.
            if (model == null) return null;
            // A null list and an empty list are treated alike: one error reported against row 1 on
            // the usercode field.
            if (model.Details == null || model.Details.Count == 0)
            {
                //单据表体明细为空
                return new List<ValidationResult>().AddError("没有填写单据明细！", 1, "usercode");
            }
            else
            {
                //集合不为空继续校验
                foreach (var detail in model.Details)
                {
                    //验证业务往来对象是否存在，是否被停用
                    var detailErrorResult = BTypeValidator.Validate(detail.BID, detail.__RowIndex + 1, detail.FullName, "usercode", "委外加工单位", model.BillType);
                    // Validation stops at the first failing row, so later rows are not checked in
                    // that call.
                    if (detailErrorResult.HasError()) return detailErrorResult;//数据不通过，跳出当前校验
                    var result = new List<ValidationResult>();
                    // For example, `__RowIndex` 2 yields "第3行" in the message and row 3 in the
                    // error.
                    string validatorErrorMessage = $"单据表体第{detail.__RowIndex + 1}行明细信息没有填写";
                    // Zero counts as missing for the foreign amount, while the local Total below
                    // is only null-checked, so a zero local amount passes.
                    if (detail.NTotal == null || detail.NTotal == 0)
                    {
                        return result.AddError($"{validatorErrorMessage}原币金额！", detail.__RowIndex + 1, "ntotal");
                    }
                    if (detail.Total == null)
                    {
                        return result.AddError($"{validatorErrorMessage}本币金额！", detail.__RowIndex + 1, "total");
                    }
                    // With nullable operands, the comparison is false when either side is null, so
                    // a missing NCompleteTotal skips this check; NTotal 100 with NCompleteTotal
                    // 120 fails.
                    if (detail.NTotal < detail.NCompleteTotal)
                    {
                        return result.AddError($"单据第{detail.__RowIndex + 1}行已结算原币金额不能大于原币金额！", detail.__RowIndex + 1, "ncompletetotal");
                    }
                    // Writes 9999 back into the input row, so later processing sees it; rows after
                    // an earlier failure keep their null.
                    detail.AlertDay = detail.AlertDay == null ? 9999 : detail.AlertDay;
                    if (detail.AlertDay > 9999)
                    {
                        return result.AddError($"单据第{detail.__RowIndex + 1}行，付款期限不能大于9999！", detail.__RowIndex + 1, "alertday");
                    }
                }
                return null;
            }
        }
    }
}
