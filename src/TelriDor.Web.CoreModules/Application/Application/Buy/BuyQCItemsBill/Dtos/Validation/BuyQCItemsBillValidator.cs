/*
 * Checks a submitted purchase quality-inspection bill in two stages, header then detail rows, and
 * returns the first group of errors found. The header stage delegates to injected supplier,
 * employee and department validators; the detail stage checks the rows itself. Validate returns
 * null, not an empty list, when both stages pass.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill.Dtos.Validation
{
    public class BuyQCItemsBillValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// These must be set before Validate runs, since ValidateIndex calls the supplier validator
        /// on every non-null input and the employee and department validators when their IDs are
        /// positive.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; } //发货供应商
        public IBillETypeValidator EtypeValidator { get; set; } //经手人
        public IBillDTypeValidator DtypeValidator { get; set; } //部门校验
        public IBillBTypeValidator BtypeValidator { get; set; } //往来单位
        public IBillATypeValidator AtypeValidator { get; set; } // 账户账号

        public  BuyQCItemsBillValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public override List<ValidationResult> Validate(object target)
        {
            var input = target as BuyQCItemsBillInput;

            //表头执行规则
            var r1 = ValidateIndex(input);
            // Header errors return at once, so detail rows are checked only after the header is
            // valid.
            if (r1.HasError())
                return r1;

            //表体执行规则
            var r2 = ValidateDetail(input);
            if (r2.HasError())
                return r2;
            return null;
        }

        private List<ValidationResult> ValidateIndex(BuyQCItemsBillInput input)
        {
            if (input == null)
            {
                return null;
            }

            var result = new List<ValidationResult>();
            var r1 = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (r1.HasError()) return r1;

            // EID is nullable; a null or non-positive value compares false here, so the employee
            // is optional while the supplier is always checked.
            if (input.EID > 0)
            {
                var r2 = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
                if (r2.HasError()) return r2;
            }

            if (input.DID > 0)
            {
                var r3 = DtypeValidator.Validate(input.DID, input.DFullName, "did");
                if (r3.HasError()) return r3;
            }

            return result;
        }

        private List<ValidationResult> ValidateDetail(BuyQCItemsBillInput input)
        {
            var result = new List<ValidationResult>();

            var details = input.Details;

            if (details == null || details.Count == 0)
            {
                // Reported against row 1 and the pqusercode field, since there is no row to point
                // at.
                return result.AddError("请录入质检项目！", 1, "pqusercode");
            }

            // 合格数量、不合格数量，不能同时为空 或 0，必须填写大于0的自然数！ 
            if(details.Any(a=>a.QualifiedQty == 0 && a.FailQty == 0))
            {
                // Only the first offending row is reported: if rows with __RowIndex 0 and 2 both
                // have 0 and 0, the error names row 1.
                return result.AddError("合格数量、不合格数量，不能同时为空 或 0，必须填写大于0的自然数！", details.Where(a => a.QualifiedQty == 0 && a.FailQty == 0).FirstOrDefault().__RowIndex + 1, "qualifiedqty");
            }

            // Runs only after the zero check passes; e.g. Qty 10 with QualifiedQty 6 and FailQty 3
            // sums to 9, so that row is reported on qty.
            if(details.Any(a => a.Qty != (a.QualifiedQty + a.FailQty)))
            {
                return result.AddError("质检合计数量必须等于质检合格数量+质检不合格数量！", details.Where(a => a.Qty != (a.QualifiedQty + a.FailQty)).FirstOrDefault().__RowIndex + 1, "qty");
            }
            return result;
        }
    }
}
