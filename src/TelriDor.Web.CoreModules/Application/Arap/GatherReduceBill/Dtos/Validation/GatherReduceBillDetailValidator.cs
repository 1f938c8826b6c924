/*
 * Checks the detail rows of a GatherReduceBillInput, which names this class in a Validator
 * attribute. Rows are checked in list order, and each row's checks run one after another. The
 * first failure is returned, with the row number shown as __RowIndex + 1, and null means no error.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation.Btype;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos.Validation
{
    /// <summary>
    /// 摘要:收付款单--表体存储层验证器
    /// </summary>
    public class GatherReduceBillDetailValidator : ValidatorBase
    {
        #region ==========构造及其依赖属性==========
        public IDbContextFactory _dbConnectionFactory;

        #region ---业务校验器---
        /// <summary>
        /// Set from outside the constructor, and Validate calls it for every row, so it must be
        /// assigned before validation runs.
        /// </summary>
        public IBillBTypeValidator BTypeValidator { get; set; }
        #endregion
        public GatherReduceBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        #endregion
        public override List<ValidationResult> Validate(object target)
        {
            #region 业务校验
            var utarget = target as GatherReduceBillInput;
            if (utarget == null)
            {
                // A target of any other type yields no errors rather than a failure.
                return null;
            }
            if ((utarget.Details == null || utarget.Details.Count == 0))
            {
                // A missing list and an empty list both fail, reported on row 1 against the
                // usercode column.
                return new List<ValidationResult>().AddError("没有填写单据明细！", 1, "usercode");
            }
            //单据业务校验
            {
                foreach (var detail in utarget.Details)
                {
                    #region 单据表体往来单位校验
                    {
                        var results = BTypeValidator.Validate(detail.BID, detail.__RowIndex + 1, detail.FullName, "usercode", "单位", BillType.NOT_VCHTYPE);
                        if (results.HasError()) return results;
                    }
                    #endregion
                    var detailResult = new List<ValidationResult>();
                    string errorMsg = string.Format($"单据表体第{detail.__RowIndex + 1}行明细信息没有填写");
                    // A zero original-currency amount counts as missing, but a zero local amount
                    // passes, because only a null Total is rejected below.
                    if (detail.NTotal == null || detail.NTotal == 0)
                    {
                        return detailResult.AddError(errorMsg + "原币金额！", detail.__RowIndex + 1, "ntotal");
                    }
                    else if (detail.Total == null)
                    {
                        return detailResult.AddError(errorMsg + "本币金额！", detail.__RowIndex + 1, "total");
                    }

                    // If either value is null the comparison is false, so a row with no settled
                    // amount passes. For example, NTotal 100 with NCompleteTotal 120 fails on
                    // ncompletetotal.
                    if (detail.NTotal < detail.NCompleteTotal)
                    {
                        return detailResult.AddError(string.Format($"单据第{detail.__RowIndex + 1}行已结算原币金额不能大于原币金额！"), detail.__RowIndex + 1, "ncompletetotal");
                    }


                    // The default is written into the input row itself, so the caller sees 9999
                    // after validation.
                    if (detail.AlertDay==null) {
                        detail.AlertDay = 9999;
                    }
                    if (detail.AlertDay > 9999)
                    {
                        return detailResult.AddError(string.Format($"单据第{detail.__RowIndex + 1}行，收款期限不能大于9999！"), detail.__RowIndex + 1, "alertday");
                    }
                }

            }

            #endregion

            return null;
        }
    }
}
