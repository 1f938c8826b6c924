/*
 * Checks each detail row of a PayAddBillInput in list order and returns the first error found, or
 * null when every row passes. For each row it checks the unit first, then the amounts, then the
 * payment term. It also fills the payment term with 9999 when it is null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos.Validation
{
    /// <summary>
    /// 应付单详情的验证
    /// </summary>
    public class PayAddBillDetailValidator: ValidatorBase
    {
        #region 验证方法

        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// Assigned from outside, not by the constructor, and must be set before Validate runs,
        /// because Validate calls it for every row.
        /// </summary>
        public IBillBTypeValidator BTypeValidator { get; set; }
        public PayAddBillDetailValidator(IDbContextFactory dbConnectionFactory) 
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        
        public override List<ValidationResult> Validate(object target)
        {
            PayAddBillInput input = target as PayAddBillInput;
            if (input == null) return null;
            if (input.Details == null || input.Details.Count == 0)
                return new List<ValidationResult>().AddError("没有填写单据明细！", 1, "usercode");

            foreach (var item in input.Details)
            {
                // Row numbers in messages start at 1, so a row with __RowIndex 0 is reported as
                // row 1.
                var error = BTypeValidator.Validate(item.BID, item.__RowIndex + 1, item.FullName, "usercode", "单位", BillType.PUTMONEY_ADD_VCHTYPE);
                if (error.HasError()) return error;

                var result = new List<ValidationResult>();
                string errorMsg = string.Format("单据表体第{0}行明细信息没有填写", item.__RowIndex + 1);
                // An original-currency amount of 0 is refused. A local Total of 0 passes; only a
                // null Total is refused.
                if (item.NTotal == null || item.NTotal == 0)
                    return result.AddError(errorMsg + "原币金额！", item.__RowIndex + 1, "ntotal");
                if (item.Total == null)
                    return result.AddError(errorMsg + "本币金额！", item.__RowIndex + 1, "total");
                // This is a lifted comparison: if either value is null, the result is false and
                // the row passes.
                if (item.NTotal < item.NCompleteTotal)
                    return result.AddError(string.Format("单据第{0}行已结算原币金额不能大于原币金额！", item.__RowIndex + 1),
                        item.__RowIndex + 1, "ncompletetotal");
                item.AlertDay = item.AlertDay ?? 9999;
                if (item.AlertDay > 9999)
                    return result.AddError(string.Format("单据第{0}行，付款期限不能大于9999！", item.__RowIndex + 1)
                         , item.__RowIndex + 1, "alertday");


            }
            return null;
        }
        #endregion
    }
}
