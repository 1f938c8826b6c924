/*
 * Validates a SharedFeeBillInput header: first branch, handler and department through the injected
 * validators, then that fee rows and source rows exist, then row amounts and whether the fee rows
 * match the FeeDetails allocation rows. Each check returns as soon as it finds an error. Grid
 * errors name the grid, "gridexpense" for fee rows and "gridptype" for allocation and source rows,
 * plus a one-based row. Null means every check passed or the input was another type.
 */
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;

namespace TelriDor.Web.CoreModules.Application.Expense.SharedFeeBill.Dtos.Validation
{
    /// <summary>
    /// 费用与采购关联单据 校验
    /// </summary>
    public class SharedFeeBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Property-injected and used in the order branch, handler, department; each must be set
        /// before Validate.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }

        public override List<ValidationResult> Validate(object target)
        {
            var sourceBill = target as SharedFeeBillInput;
            if (sourceBill == null)
            {
                return null;
            }


            //分支机构校验
            var stypeResultList = StypeValidator.Validate(sourceBill.SID, sourceBill.SFullName, "sid");
            if (stypeResultList.HasError())
                return stypeResultList;

            //经手人校验
            var eTypeResultList = EtypeValidator.Validate(sourceBill.EID, -1, sourceBill.EFullName,
                "eid", "经手人");
            if (eTypeResultList.HasError())
                return eTypeResultList;

            //部门校验
            var dTypeResultList = DtypeValidator.Validate(sourceBill.DID, sourceBill.DFullName, "did");
            if (dTypeResultList.HasError())
                return dTypeResultList;

            List<ValidationResult> resultList = new List<ValidationResult>();
            if (!sourceBill.Details.Any())
            {
                return resultList.AddError("请点【调费用单】，选择费用！", "");
            }

            if (!sourceBill.SourceDetails.Any())
            {
                return resultList.AddError("请点【调待摊单】，选择商品！", "");
            }

            //检查合计非零分摊金额
            if (sourceBill.Details.Any(a => a.Total == 0))
            {
                var item = sourceBill.Details.FirstOrDefault(a => a.Total == 0);

                // item?.__RowIndex + 1 ?? 1 gives the one-based row, or 1 when no row is found.
                return new List<ValidationResult>().AddError(new GridIDBinderValidationResult("gridexpense",
                    item?.__RowIndex + 1 ?? 1, "“本次分摊本币金额”必须填写非0的数字", new List<string>
                    {
                        "total"
                    }));
            }

            //检查金额正负的匹配性
            if (!sourceBill.Details.All(a => a.NexpenseTotal >= 0 && a.Total >= 0 || a.NexpenseTotal < 0 && a.Total < 0))
            {
                // Zero counts as non-negative in the check above, so NexpenseTotal 0 with Total
                // -10 fails. The XOR of the two values cast to int is negative only when their
                // sign bits differ; example: 200 ^ -50 is negative, so that row is reported.
                var item = sourceBill.Details.FirstOrDefault(a => ((int)a.NexpenseTotal ^ (int)a.Total) < 0);

                return new List<ValidationResult>().AddError(new GridIDBinderValidationResult("gridexpense",
                    item?.__RowIndex + 1 ?? 1, "“本币金额”和“本次分摊本币金额”填写值的方向必须一致，请确认后重试！", new List<string>
                    {
                        "total"
                    }));
            }

            //检查金额合计的一致性
            var deTotals = sourceBill.Details.GroupBy(a => a.FeeAID).Select(a => new { Key = a.Key, Total = a.Sum(b => b.Total) }).ToList();
            // Together with the previous line, this sums Total per FeeAID on the fee rows and
            // TotalFee per FeeAID on the allocation rows. Example: fee rows of 100 and 50 for
            // account 5 give 150, which must equal the TotalFee sum for account 5.
            var feeTotals = sourceBill.FeeDetails.GroupBy(a => a.FeeAID).Select(a => new { Key = a.Key, Total = a.Sum(b => b.TotalFee) }).ToList();

            // Only account keys present in Details are checked, so an allocation group whose
            // account has no fee row passes here.
            if (deTotals.All(a => feeTotals.Any(b => a.Key == b.Key && a.Total == b.Total)) == false)
            {
                // Finds the first account present on both sides with different sums, then the
                // first allocation row of that account, and marks its Aid&{FeeAID} column.
                var item = sourceBill.FeeDetails.FirstOrDefault(c => c.FeeAID == deTotals.FirstOrDefault(a => feeTotals.Any(b => a.Key == b.Key && a.Total != b.Total)).Key);

                return new List<ValidationResult>().AddError(new GridIDBinderValidationResult("gridptype",
                    item?.__RowIndex + 1 ?? 1, $"本次分摊本币金额与费用分摊金额不一致，请重新填写", new List<string>
                    {
                        $"Aid&{item?.FeeAID}",
                    }));
            }

            // Covers what the per-account check cannot. Example: fee rows total 150 for account 5,
            // while allocation rows hold 150 for account 5 plus 20 for account 7, giving 150
            // against 170.
            if (sourceBill.Details.Sum(a => a.Total) != sourceBill.FeeDetails.Sum(a => a.TotalFee))
            {
                return resultList.AddError("本次分摊本币金额与费用分摊金额不一致，请重新填写！", "");
            }
            
            // Source rows with a zero Total are rejected, and negative ones pass; the first zero
            // row is reported.
            if (sourceBill.SourceDetails.Any(a => a.Total == 0))
            {
                var item = sourceBill.SourceDetails.FirstOrDefault(a => a.Total == 0);

                return new List<ValidationResult>().AddError(new GridIDBinderValidationResult("gridptype",
                    item?.__RowIndex + 1 ?? 1, "本次费用分摊金额为0，请重新填写!",
                    new List<string>
                    {
                        "total"
                    }));
            }

            return null;
        }
    }
}
