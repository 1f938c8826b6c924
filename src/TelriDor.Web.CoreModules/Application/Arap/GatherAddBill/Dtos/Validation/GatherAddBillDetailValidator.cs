/*
 * Checks the detail rows of a GatherAddBillInput one by one and stops at the first problem,
 * returning that single error list. A null return means the input passed or was not a
 * GatherAddBillInput. Each row's unit is checked through the injected BTypeValidator, then its
 * amounts and collection deadline.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos.Validation
{
    public class GatherAddBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// Set by property injection, not by the constructor; Validate calls it for every row, so
        /// it must be assigned before validation runs.
        /// </summary>
        public IBillBTypeValidator BTypeValidator { get; set; }

        public GatherAddBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }


        public override List<ValidationResult> Validate(object target)
        {
            var source = target as GatherAddBillInput;

            if (source == null)
            {
                return null;
            }

            if (source.Details == null || source.Details.Count == 0)
            {
                // An empty or missing detail list is reported against row 1.
                return new List<ValidationResult>().AddError("没有填写单据明细！", 1, "usercode");
            }
            foreach (var item in source.Details)
            {
                // Rows are reported one-based: __RowIndex 0 becomes row 1.
                var vResult = BTypeValidator.Validate(item.BID, item.__RowIndex + 1, item.FullName, "usercode", "单位");
                if (vResult.HasError())
                    return vResult;
                var results = new List<ValidationResult>();
                var preMsg = string.Format("单据第{0}行明细信息没有填写", item.__RowIndex + 1);
                if (item.NTotal == null || item.NTotal==0)
                {
                    return results.AddError(preMsg + "原币金额！" , item.__RowIndex + 1, "ntotal");
                }
                if (item.Total == null)
                {
                    return results.AddError(preMsg + "本币金额！", item.__RowIndex + 1, "total");
                }
                // A null on either side makes this comparison false, so missing settled amounts
                // pass.
                if (item.NCompleteTotal > item.NTotal)
                {
                    return results.AddError(string.Format("单据第{0}行已结算原币金额不能大于原币金额！", item.__RowIndex + 1), item.__RowIndex + 1, "ncompletetotal");
                }

                // The default is written back onto the row, so later code sees 9999 instead of
                // null.
                item.AlertDay = item.AlertDay == null ? 9999 : item.AlertDay;
                if (item.AlertDay > 9999 || item.AlertDay < 0)
                {
                    return results.AddError(string.Format("单据第{0}行，收款期限不能大于9999！", item.__RowIndex + 1), item.__RowIndex + 1, "alertday");
                }
            }
            return null;
        }
    }
}
