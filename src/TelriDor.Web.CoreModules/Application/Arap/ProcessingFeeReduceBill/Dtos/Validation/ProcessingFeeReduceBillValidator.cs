/*
 * Validates a processing-fee reduce bill input in two passes. The header validator checks the
 * branch, handler and department through injected validators, then the currency through a shared
 * helper. The detail validator requires at least one row, checks each row's unit, then its amounts
 * and alert days. Both return null when the target is not a ProcessingFeeReduceBillInput or when
 * every check passes. Otherwise they return the first failing result list at once, so later checks
 * run only after earlier ones succeed.
 */
namespace TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeReduceBill.Dtos.Validation
{
    using DbConnection;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using Web.CommonModules.Validation.Btype;
    using Web.CommonModules.Validation.Dtype;
    using Web.CommonModules.Validation.Etype;
    using Web.CommonModules.Validation.Stock;
    using Web.CommonModules.Validation.Stype;
    using Web.FrameWorks.Runtime.Validation;
    using Web.Models;
    using CoreModules.Application.Common.Validation;

    public class ProcessingFeeReduceBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillBTypeValidator BTypeValidator { get; set; }

        public ProcessingFeeReduceBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            ProcessingFeeReduceBillInput billDto = target as ProcessingFeeReduceBillInput;
            if (billDto == null)
            {
                return null;
            }

            if (billDto.Details == null || billDto.Details.Count == 0)
            {
                // A null or empty detail list is reported against row 1, column "usercode".
                return new List<ValidationResult>().AddError("没有填写单据明细！", 1, "usercode");
            }

            foreach (var detail in billDto.Details)
            {
                // BTypeValidator is a settable property, not a constructor argument, so it must be
                // assigned before Validate runs. Row numbers are __RowIndex + 1, so index 0 is
                // reported as row 1.
                var result = this.BTypeValidator.Validate(detail.BID, detail.__RowIndex + 1, detail.FullName, "usercode", "委外加工单位", billDto.BillType);

                if (result.HasError())
                    return result;
                var holdResult = new List<ValidationResult>();
                var prefix = string.Format("单据表体第{0}行明细信息没有填写", (detail.__RowIndex + 1));

                // A zero original-currency amount is rejected the same as a missing one. Total
                // below only has to be non-null, so a zero local amount passes.
                if (detail.NTotal == null || detail.NTotal == 0)
                {
                    return holdResult.AddError(prefix + "原币金额！", detail.__RowIndex + 1, "ntotal");
                }

                if (detail.Total == null)
                {
                    return holdResult.AddError(prefix + "本币金额！", detail.__RowIndex + 1, "total");
                }

                // Lifted comparison: if NCompleteTotal is null the test is false and no error is
                // raised. Example: NTotal 100 and NCompleteTotal 120 fails on "ncompletetotal".
                if (detail.NTotal < detail.NCompleteTotal)
                {
                    return holdResult.AddError(string.Format("单据第{0}行已结算原币金额不能大于原币金额！", (detail.__RowIndex + 1)), detail.__RowIndex + 1, "ncompletetotal");
                }

                // Writes the default back into the input row, so a null becomes 9999 on the DTO
                // itself and then passes the limit check.
                detail.AlertDay = detail.AlertDay ?? 9999;
                if (detail.AlertDay > 9999)
                {
                    return holdResult.AddError(string.Format("单据第{0}行，付款期限不能大于9999！", (detail.__RowIndex + 1)), detail.__RowIndex + 1, "alertday");
                }
            }

            return null;
        }
    }

    public class ProcessingFeeReduceBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillStockValidator StockValidator { get; set; }

        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public ProcessingFeeReduceBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            ProcessingFeeReduceBillInput billDto = target as ProcessingFeeReduceBillInput;
            if (billDto == null)
            {
                return null;
            }
            List<ValidationResult> holdResult = this.StypeValidator.Validate(billDto.SID, billDto.SFullName, "sid");
            if (holdResult.HasError()) return holdResult;

            // -1 takes the place of a row number because the handler is a header field.
            holdResult = this.EtypeValidator.Validate(billDto.EID, -1, billDto.EFullName, "eid", "经手人");
            if (holdResult.HasError()) return holdResult;

            holdResult = this.DtypeValidator.Validate(billDto.DID, billDto.DFullName, "did");
            if (holdResult.HasError()) return holdResult;

            IDbContextFactory dbContextFactory = _dbConnectionFactory;
            // A null currency id is passed as 0.
            holdResult = CommonAppValidator.CheckCurrencyalidate(dbContextFactory, billDto.CID ?? 0, billDto.CFullName, -1, "cid");
            if (holdResult.HasError()) return holdResult;

            return null;
        }
    }
}
