/*
 * Checks a subcontract share-fee bill before saving: first the handler and department on the
 * header, then the fee-bill grid, then the completion-acceptance grid, and finally the base class
 * checks. Each stage returns at its first error, so the user sees one message at a time. The
 * detail checks rely on that order, because the acceptance-grid check uses FeeDetails without a
 * null check. The E, D, A and P validator properties must be assigned before Validate runs.
 */
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.InDto;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Validator
{
    /// <summary>
    /// 委外分摊单表头的验证类
    /// </summary>
    public class SubcontractShareFeeInputDtoValidator : ValidatorBase
    {
        /// <summary>
        /// 单据类型验证接口
        /// </summary>
        public IBillStypeValidator STypeValidator { get; set; }
        /// <summary>
        /// 员工验证接口
        /// </summary>
        public IBillETypeValidator ETypeValidator { get; set; }
        /// <summary>
        /// 部门验证接口
        /// </summary>
        public IBillDTypeValidator DTypeValidator { get; set; }
        /// <summary>
        /// 供应商验证接口
        /// </summary>
        public IBillATypeValidator ATypeValidator { get; set; }
        /// <summary>
        /// 产品验证接口
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }//产品验证
        /// <summary>
        /// 委外分摊单表头数据验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            var model = target as SubcontractShareFeeIndexInPutDto;
            //员工类型
            var resultErrors = ETypeValidator.Validate(model.EID, -1, model.EFullName, "eid", "经手人");
            // Stop at the first failing stage; later stages do not run once one has returned
            // errors.
            if (resultErrors.HasError())
            {
                return resultErrors;
            }
            //部门
            resultErrors = DTypeValidator.Validate(model.DID, model.DFullName, "did");
            if (resultErrors.HasError())
            {
                return resultErrors;
            }
            //验证明细委外费用单委外费用单 
            var resultFeeErrors = FeeDetailsValidator(model);
            if (resultFeeErrors.HasError())
            {
                return resultFeeErrors;
            }
            //验证明细委外完工分摊单
            var resultErrorsDetails = DetailsValidator(model);
            if (resultErrorsDetails.HasError())
            {
                return resultErrorsDetails;
            }
            // The base class checks run only after every custom check has passed.
            return base.Validate(target);
        }
        /// <summary>
        /// 验证明细委外费用单委外费用单 
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<System.ComponentModel.DataAnnotations.ValidationResult> FeeDetailsValidator(SubcontractShareFeeIndexInPutDto target)
        {
            var resultErrors = new List<ValidationResult>();
            var Details = target.FeeDetails;
            if (Details == null || Details.Count == 0)
            {
                // An empty fee grid is reported against row 1 with no field to highlight.
                return resultErrors.AddError("请先引入委外费用单", GridIDList.FeeDetails, 1, "");
            }
            foreach (var item in Details)
            {
                var resultError = ATypeValidator.Validate(item.AID, item.AFullName, "", 3);
                if (resultError.HasError())
                {
                    // Rows are shown to the user as __RowIndex + 1; for example, __RowIndex 2 is
                    // reported as row 3.
                    return resultErrors.AddError(string.Format("第{0}行{1}", item.__RowIndex + 1, resultError[0].ErrorMessage), GridIDList.FeeDetails, item.__RowIndex + 1, "");
                }
                // A zero allocation on any fee row is rejected and points at the total column.
                if (item.Total == 0)
                {
                    return resultErrors.AddError(string.Format("第{0}行,本次分配金额不能等于0", item.__RowIndex + 1), GridIDList.FeeDetails, item.__RowIndex + 1, "total");
                }
                // Absolute values make the limit hold for negative red-word amounts as well. With
                // FeeTotal 100 and ShareFee 60, a Total of 40 passes, since 100 is not greater
                // than 100, but a Total of 50 fails, since 110 is greater than 100. With FeeTotal
                // -100, ShareFee -60 and Total -40, the row also passes.
                if (System.Math.Abs(item.Total + item.ShareFee) > System.Math.Abs(item.FeeTotal))
                {
                    return resultErrors.AddError(string.Format("第{0}行本次分摊本位币金额大于未分配金额", item.__RowIndex + 1), GridIDList.FeeDetails, item.__RowIndex + 1, "total");
                }
            }
            // Success is signalled by null here rather than by an empty list.
            return null;
        }

        /// <summary>
        /// 验证明细委外完工分摊单
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<System.ComponentModel.DataAnnotations.ValidationResult> DetailsValidator(SubcontractShareFeeIndexInPutDto target)
        {
            var resultErrors = new List<ValidationResult>();
            var Details = target.Details;
            var FeeDetails = target.FeeDetails;
            // FeeDetails is already known to be non-empty at this point, because Validate only
            // calls this method after FeeDetailsValidator has passed.
            if (Details == null || Details.Count == 0)
            {
                return resultErrors.AddError("请先引入委外完工验收单", GridIDList.Grid, 1, "");
            }
            foreach (var item in Details)//产品逐一验证
            {
                // The product validator's own error list is returned as it is, with the row number
                // passed in as __RowIndex + 1.
                var result = PTypeValidator.Validate(item.PID, item.__RowIndex + 1, item.PFullName, "", "", false);
                if (result.HasError())
                {
                    return result;
                }
            }
            // Only the first row where both ProcessingCosts and OtherFee are zero is reported.
            var errorItem1 = Details.Where(item =>item.ProcessingCosts==0 && item.OtherFee==0).FirstOrDefault();
            if (errorItem1!=null)
            {
                var feerose = FeeDetails.FirstOrDefault();
                if (feerose!=null)
                {
                    var Field = string.Empty;
                    // The column to highlight follows the first fee row's FeeType: 5 selects
                    // processingcosts and 8 selects otherfee. Any other type leaves the field
                    // empty, and the message names that fee row's AFullName.
                    switch (feerose.FeeType)
                    {
                        case 5:
                            Field = "processingcosts";
                            break;
                        case 8:
                            Field = "otherfee";
                            break;
                    }
                    return resultErrors.AddError(string.Format("第{0}行没有填写{1}", errorItem1.__RowIndex+1,feerose.AFullName), GridIDList.Grid, errorItem1.__RowIndex+1, Field);
                }
            }
            // The processing-cost column must exactly equal the sum of Total over fee rows with
            // FeeType 5. For example, detail costs of 30 and 20 need type-5 totals that add up to
            // 50.
            var item3totalProcessingCosts = Details.Sum(s=>s.ProcessingCosts);
            var item3totalProcessingCosts1 = FeeDetails.Where(item=>item.FeeType==5).Sum(s=>s.Total);
            if (item3totalProcessingCosts!= item3totalProcessingCosts1)
            {
                return resultErrors.AddError("费用单的加工费合计与完工验收分摊表格的加工费用合计不等，不能保存。", GridIDList.Grid, 1, "processingcosts");
            }

            // The same exact match is required between the OtherFee column and the type-8 fee
            // rows. Fee rows of any other type enter neither sum.
            var item5totalOtherFee = Details.Sum(s => s.OtherFee);
            var item5totalOtherFee1 = FeeDetails.Where(item => item.FeeType == 8).Sum(s => s.Total);
            if (item5totalOtherFee != item5totalOtherFee1)
            {
                return resultErrors.AddError("费用单的其他加工费合计与完工验收分摊表格的其他加工费用合计不等，不能保存。", GridIDList.Grid, 1, "otherfee");
            }
            // Null means every detail check passed.
            return null;
        }
    }
}
