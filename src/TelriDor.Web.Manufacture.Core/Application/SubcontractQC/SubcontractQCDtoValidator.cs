/*
 * Validates a subcontract quality-check bill save DTO in four stages: header fields, product
 * detail rows, failure-handling rows, then QC item rows. Each stage returns the first error it
 * finds, and Validate stops at the first stage that has errors, so a later grid is only checked
 * once the earlier ones pass. The injected validator properties must be assigned before Validate
 * is called. The database factory is used only to open a connection for the product check, and a
 * fully valid bill yields null instead of an empty list.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save;
using TelriDor.Web.Models;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC
{
    public class SubcontractQCDtoValidator : ValidatorBase
    {
        /// <summary>
        /// 单据库连接
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// Checks the SID and SFullName pair in the header.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        /// <summary>
        /// 经手人验证接口
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// Checks the DID and DFullName pair in the header.
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// 往来单位验证接口
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }

        /// <summary>
        /// 商品验证接口
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// Only the connection factory comes through the constructor; the five validators are
        /// settable properties and must be filled in separately.
        /// </summary>
        public SubcontractQCDtoValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override System.Collections.Generic.List<ValidationResult> Validate(object target)
        {
            // The `as` cast yields null for any other type, and ValidateIndex then returns null
            // without running any header check.
            var input = target as SubcontractQCBill_SaveDto;
            //---------- 基本信息 ----------
            var resultIndex = ValidateIndex(input);
            if (resultIndex.HasError())
            {
                return resultIndex;
            }

            //---------- 商品明细 ----------验证        
            var resultDetails = ValidateDetail(input);
            if (resultDetails.HasError())
            {
                return resultDetails;
            }

            //---------- 不合格处理----------验证        
            var resultQCFailDetails = ValidateQCFailDetail(input);
            if (resultQCFailDetails.HasError())
            {
                return resultQCFailDetails;
            }

            //---------- 质检项目 ----------验证        
            var resultQCItemsDetails = ValidateQCItemsDetail(input);
            if (resultQCItemsDetails.HasError())
            {
                return resultQCItemsDetails;
            }

            // Null, not an empty list, means every stage passed.
            return null;
        }

        private System.Collections.Generic.List<ValidationResult> ValidateIndex(SubcontractQCBill_SaveDto input)
        {
            if (input == null) return null;

            var result = new System.Collections.Generic.List<ValidationResult>();

            // Each header validator gets the id, the display name and the lowercase field key that
            // the error is attached to, and the first failing one ends the header check.
            var resultSType = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (resultSType.HasError()) { return resultSType; }

            //经手人
            var resultEtype = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (resultEtype.HasError()) { return resultEtype; }

            var resultDType = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (resultDType.HasError()) { return resultDType; }

            //往来单位
            var resultBtype = BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位", BillType.SUBCONTRACT_QCBILL_VCHTYPE);
            if (resultBtype.HasError()) { return resultBtype; }

            return result;
        }

        private System.Collections.Generic.List<ValidationResult> ValidateDetail(SubcontractQCBill_SaveDto input)
        {
            var result = new System.Collections.Generic.List<ValidationResult>();

            var details = input.Details;

            // A missing or empty detail grid is reported against row 1 of the usercode column.
            if (details == null || details.Count == 0)
            {
                return result.AddError("请引入质检商品！", 1, "usercode");
            }
            // Every row check reports the first offending row as __RowIndex + 1, so the row at
            // index 0 is reported as row 1.
            if (details.Any(a => a.PQReachQty <= 0))
                return result.AddError("送检数量必须填写大于0的自然数！", details.FirstOrDefault(a => a.PQReachQty <= 0).__RowIndex + 1, "pqreachqty");
            if (details.Any(a => a.Qty <= 0))
                return result.AddError("质检数量必须填写大于0的自然数！", details.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qty");
            if (details.Any(a => a.QualifiedQty == 0 && a.FailQty == 0))
                return result.AddError("合格数量、不合格数量，不能同时为空 或 0，必须填写大于0的自然数！", details.FirstOrDefault(a => a.QualifiedQty == 0 && a.FailQty == 0).__RowIndex + 1, "qualifiedqty");
            // Quantities must balance exactly: Qty 10 with 7 qualified and 3 failed passes, but 7
            // qualified and 2 failed is rejected.
            if (details.Any(a => a.Qty != a.QualifiedQty + a.FailQty))
                return result.AddError("质检数量必须等于合格数量+不合格数量！", details.FirstOrDefault(a => a.Qty != a.QualifiedQty + a.FailQty).__RowIndex + 1, "qty");
            // Every detail row with a failed quantity needs at least one failure-handling row with
            // the same RelativeRowID.
            if (details.Any(a => a.FailQty > 0 && !input.QCFailDetails.Any(b => b.RelativeRowID == a.RelativeRowID)))
                return result.AddError("不合格数量不为0，处理方案则必须有对应的“拒收 或 让步接收”！", details.FirstOrDefault(a => a.FailQty > 0 && !input.QCFailDetails.Any(b => b.RelativeRowID == a.RelativeRowID)).__RowIndex + 1, "failqty");
            if (details.Any(a => a.Qty < a.QualifiedQty))
                return result.AddError("质检数量必须大于合格数量！", details.FirstOrDefault(a => a.Qty < a.QualifiedQty).__RowIndex + 1, "qty");
            if (details.Any(a => a.PQReachQty < a.Qty))
                return result.AddError("质检数量必须小于送检数量！", details.FirstOrDefault(a => a.PQReachQty < a.Qty).__RowIndex + 1, "qty");
            // Failure-handling quantities are summed per RelativeRowID. For example, a row with
            // PQReachQty 5 and two linked failure rows of 3 each gives 6 and is rejected.
            if (details.Any(a => a.PQReachQty < input.QCFailDetails.Where(b => a.RelativeRowID == b.RelativeRowID).Sum(b => b.Qty)))
                return result.AddError("送检数量不能小于不合格处理数量！", details.FirstOrDefault(a => a.PQReachQty < input.QCFailDetails.Where(b => a.RelativeRowID == b.RelativeRowID).Sum(b => b.Qty)).__RowIndex + 1, "pqreachqty");
            // The connection is opened only after all in-memory checks pass, and it is disposed
            // when the product check returns.
            using (var db = _dbConnectionFactory.Create())
            {
                // All rows go to the product validator in one call, keyed to the usercode column,
                // with the row's costing method and no cost price, together with the bill's draft
                // flag.
                var resultPType = PTypeValidator.Validate(db, (int)input.BillType, details.Select(a => new ListPtypeValidationEntity()
                {
                    PID = a.PID,
                    Name = a.FullName,
                    Order = a.__RowIndex + 1,
                    Field = "usercode",
                    PidCosting = a.CostingMethod,
                    CostPrice = null
                }).ToList(), input.Draft, 1);

                if (resultPType.HasError())
                {
                    return resultPType;
                }
            }

            return result;
        }

        /// <summary>
        /// 不合格处理验证
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private System.Collections.Generic.List<ValidationResult> ValidateQCFailDetail(SubcontractQCBill_SaveDto input)
        {
            // The grid tag makes AddErrorWithGrid attach these errors to the failure-handling grid
            // rather than the main detail grid.
            string tag = "grid_qcfailbill";
            var result = new System.Collections.Generic.List<ValidationResult>();

            var details = input.QCFailDetails;

            // Rows are reported as __RowIndex + 1 within this grid.
            if (details.Any(a => a.Qty <= 0))
                return result.AddErrorWithGrid("不合格数量必须填写大于0的自然数！", tag, details.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qty");
            // Rows with FailType 1 must carry a discount. Rows of other failure types may leave it
            // null.
            if (details.Any(item => item.Discount == null && item.FailType == 1))
                return result.AddErrorWithGrid("让步接收商品，必须填写扣率！", tag, details.FirstOrDefault(item => item.Discount == null && item.FailType == 1).__RowIndex + 1, "discount");
            if (details.Any(item => item.Discount < 0))
                return result.AddErrorWithGrid("未正确填写扣率，且系统要求大于等于0！", tag, details.FirstOrDefault(item => item.Discount >= 10 || item.Discount <= 0).__RowIndex + 1, "discount");
            return result;
        }
        /// <summary>
        /// 质检项目验证
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private System.Collections.Generic.List<ValidationResult> ValidateQCItemsDetail(SubcontractQCBill_SaveDto input)
        {
            // Errors here go to the QC items grid through its own tag.
            string tag = "grid_qcitems";
            var result = new System.Collections.Generic.List<ValidationResult>();

            var details = input.QCItemsDetails;

            // A QC item row with a total quantity of zero or less is reported in that grid's
            // qualifiedqty column.
            if (details.Any(a => a.Qty <= 0))
                return result.AddErrorWithGrid("质检合计数量必须填写大于0的自然数！", tag, details.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qualifiedqty");
            return result;
        }
    }
}
