/*
 * Validates a fee-sharing bill input before it is saved, returning the first error it finds
 * instead of collecting all errors. Checks run in a fixed order: the handler (Eid), then Did, then
 * the fee grid, then the product grid, and base.Validate runs only after all of these pass. The
 * type validators are injected as properties and must be set before Validate is called. Both grid
 * checks return null on success and an error list bound to a grid, row and column on failure.
 */
using System.Collections.Generic;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.InDto;
using System.Linq;
using TelriDor.Web.CommonModules.Validation.Stype;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Validator
{
    /// <summary>
    ///     验证器
    /// </summary>
    public class SelfMadeShareFeeInputDtoValidator : ValidatorBase
    {
        public IBillStypeValidator STypeValidator { get; set; }
        public IBillETypeValidator ETypeValidator { get; set; }
        public IBillDTypeValidator DTypeValidator { get; set; }
        public IBillATypeValidator ATypeValidator { get; set; }
        public IBillPTypeValidator PTypeValidator { get; set; }

        public override List<ValidationResult> Validate(object target)
        {
            var item = target as SelfMadeShareFeeIndexInputDto;

            ///经手人
            var eresultError = ETypeValidator.Validate(item.Eid, -1, item.EFullName, "eid", "经手人");
            if (eresultError.HasError())
                return eresultError;
            ///业务员
            var dresultError = DTypeValidator.Validate(item.Did, item.DFullName, "did");
            if (dresultError.HasError())
                return dresultError;

            ///费用明细表校验。
            var fresultError = FeeDetailsValidator(item);
            if (fresultError.HasError())
                return fresultError;

            ///明细表校验
            var dsresultError = DetailsValidator(item);
            if (dsresultError.HasError()) return dsresultError;

            // Whatever the base class checks is reached only when every custom check above has
            // passed.
            return base.Validate(target);
        }
        /// <summary>
        /// 费用明细表校验。
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> FeeDetailsValidator(SelfMadeShareFeeIndexInputDto target)
        {
            var resultError = new List<ValidationResult>();

            var feeDetails = target.FeeDetails;
            // A missing or empty fee grid is reported against row 1 of the fee grid, under the
            // "typename" column.
            if (feeDetails == null || feeDetails.Count == 0)
            {
                return resultError.AddError("请选择费用类别", GridIDList.FeeDetails, 1, "typename");
            }
            foreach (var item in feeDetails)
            {
                ///费用类别
                var aresultError = ATypeValidator.Validate(item.AId, item.AFullName, "typename", (int)GridIDList.FeeDetails);
                // Rows are shown one-based: a row with __RowIndex 2 appears as 第3行. The message
                // reuses the text of the first error returned by ATypeValidator.
                if (aresultError.HasError())
                    return resultError.AddError($"第{item.__RowIndex + 1}行{aresultError[0].ErrorMessage}", GridIDList.FeeDetails,
                        item.__RowIndex + 1, "typename");


                ///总价
                if (item.Total == 0)
                    return resultError.AddError($"第{item.__RowIndex + 1}行金额不能等于0", GridIDList.FeeDetails,
                        item.__RowIndex + 1, "total");
            }
            // Success is signalled by null rather than an empty list, and Validate passes that
            // null straight to HasError.
            return null;
        }
        /// <summary>
        /// 明细表校验。
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> DetailsValidator(SelfMadeShareFeeIndexInputDto target)
        {
            var resultError = new List<ValidationResult>();
            var details = target.Details;
            var feeList = target.FeeDetails;
            if (details == null || details.Count == 0)
            {
                // With no product rows the error goes to row 1 of the main grid with an empty
                // column key.
                return resultError.AddError("请先引入完工验收单", GridIDList.Grid, 1, "");
            }
          
            ///商品验证
            var pResultError = details
                .Select(item => PTypeValidator.Validate(item.Pid, item.__RowIndex + 1, item.PFullName, "", "", false))
                .Where(resultError1 => resultError1.HasError()).FirstOrDefault();
            
            // The Select/Where/FirstOrDefault chain is lazy, so products are validated only up to
            // the first failing row. pResultError is null when every product passes.
            if (pResultError.HasError()) return pResultError;

            foreach (var item in details)
            {
                // A new database context is created for each row to look up whether the product is
                // a service product. Any such row blocks saving, and the error is bound to
                // "usercode".
                if (new CommonDomainValidator(IocInstance.Resolve<IDbContextFactory>("").Create()).IsServicePType(item.Pid))
                {
                    return resultError.AddError(($"单据第{item.__RowIndex + 1}行商品是服务商品，不能保存！"), item.__RowIndex + 1, "usercode").WithGridMaterialBinder(item.__RowIndex + 1, "");
                }
            }

            // Picks the rows where all four shared cost columns are zero. DirectMaterial is not
            // part of this test.
            foreach (var item in details.Where(item => item.DirectLabour == 0 && item.AidedProduction == 0 && item.FatoryBurden == 0 && item.OtherFee == 0))
            {
                // FeeDetailsValidator has already rejected an empty fee grid, so a fee row is
                // found here. The error always names the first fee row's type. For example, if
                // that row has FeeType 3, the error points at the "fatoryburden" column. A FeeType
                // outside 1 to 4 leaves the column name empty.
                var feeType = feeList.FirstOrDefault();
                if(feeType!=null)
                {
                    string name = string.Empty;
                    switch (feeType.FeeType)
                    {
                        case 1:
                            name = "directlabour";
                            break;
                        case 2:
                            name = "aidedproduction";
                            break;
                        case 3:
                            name = "fatoryburden";
                            break;
                        case 4:
                            name = "otherfee";
                            break;
                    }
                    return resultError.AddError($"第{item.__RowIndex+1}行{feeType.TypeName}没有填写!", GridIDList.Grid, item.__RowIndex+1, name);
                }


            }

            // Exact decimal equality with no tolerance. Example: product DirectLabour values of 30
            // and 70 (sum 100) against FeeType 1 totals of 60 and 40 (sum 100) pass, but a single
            // fee total of 99.99 fails.
            if (details.Sum(s => s.DirectLabour) != feeList.Where(item => item.FeeType == 1).Sum(s => s.Total))
            {
                return resultError.AddError($"直接人工合计与完工验收分摊表格的直接人工合计不等，不能保存。", GridIDList.Grid,
                        1, "directlabour");
            }
            if (details.Sum(s => s.AidedProduction) != feeList.Where(item => item.FeeType == 2).Sum(s => s.Total))
            {
                return resultError.AddError($"辅助生产合计与完工验收分摊表格的辅助生产合计合计不等，不能保存。", GridIDList.Grid,
                        1, "aidedproduction");
            }
            if (details.Sum(s => s.FatoryBurden) != feeList.Where(item => item.FeeType == 3).Sum(s => s.Total))
            {
                return resultError.AddError($"制造费用合计与完工验收分摊表格的制造费用合计不等，不能保存。", GridIDList.Grid,
                        1, "fatoryburden");
            }
            // The four sums are checked in the order 1 to 4, and only the first mismatch is
            // reported. Fee rows with any other FeeType count toward none of these sums.
            if (details.Sum(s => s.OtherFee) != feeList.Where(item => item.FeeType == 4).Sum(s => s.Total))
            {
                return resultError.AddError($"其他费用合计与完工验收分摊表格的其他费用合计不等，不能保存。", GridIDList.Grid,
                        1, "otherfee");
            }
            // Null means the product grid passed every check.
            return null;
        }
    }
}
