/*
 * Validates a SubcontractQCItemsBill_SaveDto in two stages, header then details, and stops at the
 * first stage that reports an error. Header checks are handed to the supplier, handler and
 * department validators; detail checks are quantity rules kept in this class. Each check returns
 * as soon as it fails, so the client sees one error at a time.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SqlSugar;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.Dtos;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractQCItems;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems
{
    /// <summary>
    /// ValidateIndex calls StypeValidator on every bill with no null check, and calls
    /// EtypeValidator and DtypeValidator whenever the matching ID is above 0, so these properties
    /// must be assigned before Validate runs.
    /// </summary>
    public class SubcontractQCItemsDtoValidator : ValidatorBase
    {
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }
        public IDbContextFactory _dbConnectionFactory;

        public SubcontractQCItemsDtoValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Returns null, not an empty list, when both stages pass, so a passing bill yields null.
        /// </summary>
        public override List<ValidationResult> Validate(Object target)
        {
            SubcontractQCItemsBill_SaveDto input = target as SubcontractQCItemsBill_SaveDto;
            List<ValidationResult> result = ValidateIndex(input);
            if (result.HasError())
            {
                return result;
            }
            result = ValidateDetail(input);
            if (result.HasError())
            {
                return result;
            }
            return null;
        }
        private List<ValidationResult> ValidateIndex(SubcontractQCItemsBill_SaveDto input)
        {
            if (input == null)
            {
                return null;
            }
            List<ValidationResult> result = new List<ValidationResult>();
            //供应商验证
            List<ValidationResult> out1 = this.StypeValidator.Validate(input.SID, input.SFullName, "sid");
            // The supplier is checked on every bill, while the handler and department below are
            // checked only when their IDs are above 0, so leaving either ID at 0 skips its check.
            if (out1.HasError())
            {
                return out1;
            }
            //验证经手人
            if (input.EID > 0)
            {
                var out2 = this.EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
                if (out2.HasError())
                {
                    return out2;
                }
            }
            if (input.DID > 0)
            {
                var dout = this.DtypeValidator.Validate(input.DID, input.DFullName, "did");// 验证部门
                if (dout.HasError())
                {
                    return dout;
                }
            }
            return result;
        }


        private List<ValidationResult> ValidateDetail(SubcontractQCItemsBill_SaveDto input)
        {
            List<ValidationResult> result = new List<ValidationResult>();
            List<SubcontractQCItemsBillDetail_SaveDto> details = input.Details;
            if (details == null || details.Count == 0)
            {
                // An empty or missing detail list is reported against row 1 in the pqusercode
                // column.
                return result.AddError("请录入质检项目！", 1, "pqusercode");
            }
            // Only the first row where both qualified and failed quantities are 0 is reported, at
            // its __RowIndex plus one, so __RowIndex 2 is reported as row 3.
            if (details.Any(a => a.QualifiedQty == 0 && a.FailQty == 0))
            {
                return result.AddError("合格数量、不合格数量，不能同时为空 或 0，必须填写大于0的自然数！", details.FirstOrDefault(a => a.QualifiedQty == 0 && a.FailQty == 0).__RowIndex + 1, "qualifiedqty");
            }
            // Total must be the exact sum: QualifiedQty 7 and FailQty 3 require Qty 10, and Qty 9
            // fails. This check runs only after every row has passed the zero check above.
            if (details.Any(a => a.Qty != (a.QualifiedQty + a.FailQty)))
            {
                return result.AddError("质检合计数量必须等于质检合格数量+质检不合格数量！", details.FirstOrDefault(a => a.Qty != (a.QualifiedQty + a.FailQty)).__RowIndex + 1, "qty");
            }
            return result;
        }
    }
}
