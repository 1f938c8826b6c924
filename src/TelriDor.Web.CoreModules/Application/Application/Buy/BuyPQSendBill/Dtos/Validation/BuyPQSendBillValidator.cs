/*
 * Checks a send-for-inspection bill input in two stages, header first and details second, and
 * returns the first list that holds an error, or null when nothing fails. The header stage calls
 * the injected branch, handler, department and trading-partner validators in turn and stops at the
 * first error. The detail stage requires at least one row and a positive quantity on every row. It
 * then opens a database context from the factory and passes all rows to the product validator in
 * one call. Row numbers in detail errors are the row's __RowIndex plus one.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Validation.Atype;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos.Validation
{
    /// <summary>
    /// 数据校验
    /// </summary>
    public class BuyPQSendBillValidator : ValidatorBase
    {
        /// <summary>
        /// Set only by the constructor; ValidateDetail creates one context from it on each call.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// These validators are properties without initializers, so they must be assigned before
        /// Validate runs; ValidateIndex calls the branch, handler, department and partner ones, and
        /// ValidateDetail calls PTypeValidator.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public IBillATypeValidator AtypeValidator { get; set; }

        public IBillPTypeValidator PTypeValidator { get; set; }
        public BuyPQSendBillValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;

        }

        /// <summary>
        /// 数据校验
        /// </summary>
        /// <param name="target">入参</param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            BuyPQSendBillInput input = target as BuyPQSendBillInput;

            // Header errors return before the details are looked at, so detail problems surface
            // only once the header is valid.
            List<ValidationResult> result = ValidateIndex(input);
            if (result.HasError())
                return result;

            result = ValidateDetail(input);
            if (result.HasError())
                return result;
            // Success is reported as null rather than as an empty list.
            return null;
        }

        private List<ValidationResult> ValidateIndex(BuyPQSendBillInput input)
        {
            if (input == null)
            {
                return null;
            }

            List<ValidationResult> result = new List<ValidationResult>();

            // The checks run in the order branch, handler, department, trading partner; the first
            // result with an error is returned by itself and the later checks are skipped.
            if (input != null)
            {
                //数据校验

                var isSid = StypeValidator.Validate(input.SID, input.SFullName, "sid");
                if (isSid.HasError()) return isSid;

                var isEid = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
                if (isEid.HasError()) return isEid;

                var isDid = DtypeValidator.Validate(input.DID, input.DFullName, "did");
                if (isDid.HasError()) return isDid;

                var isDealBid = BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位", default(BillType));
                if (isDealBid.HasError()) return isDealBid;
            }
            // Nothing is ever added to result, so reaching here means returning an empty list.
            return result;
        }

        private List<ValidationResult> ValidateDetail(BuyPQSendBillInput input)
        {
            List<ValidationResult> results = new List<ValidationResult>();
            var details = input.Details;
            if (details == null || details.Count == 0)
            {
                // An absent or empty Details list is reported against row 1 on the usercode field.
                return results.AddError("请引入送检商品！", 1, "usercode");
            }
            // Only positivity is checked, so a fractional quantity such as 0.5 passes. The error
            // points at the first offending row: a row with __RowIndex 2 is reported as row 3.
            if (details.Any(a => a.Qty <= 0))
            {
                return results.AddError("送检数量必须填写大于0的自然数！", details.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qty");
            }

            // The context lives only for the product check and is disposed when the using block
            // ends, whether or not errors are found.
            using (IDbContext dbContext = _dbConnectionFactory.Create())
            {
                // Every detail is mapped with its 1-based row number and the usercode field, so
                // errors land on the right grid cell. CostPrice is left null, and the bill type as
                // an int, the Draft flag and 1 are passed through.
                var list = PTypeValidator.Validate(dbContext, (int)input.BillType,
                    input.Details.Select(a => new ListPtypeValidationEntity
                    {
                        PID = a.PID,
                        Name = a.FullName,
                        Order = a.__RowIndex + 1,
                        Field = "usercode",
                        PidCosting = a.CostingMethod,
                        CostPrice = null
                    }).ToList(), input.Draft, 1);
                if (list.HasError())
                {
                    return list;
                }
            }


            // An empty list here means the details passed; Validate turns that into null.
            return results;
        }
    }
}
