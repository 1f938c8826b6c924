/*
 * Validates the substitute material rows of the input and stops at the first problem. It returns a
 * list holding that single error for the substitute grid, or null when every row passes. Rows are
 * checked in list order, and fields in a fixed order within each row.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.InDto;

namespace TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.Validation
{
    public class SubstituteMaterialsDetailValidator : ValidatorBase
    {
        public override List<ValidationResult> Validate(object target)
        {
            var entity = target as SubstituteMaterialsInPutDto;
            if (entity == null)
                return null;
            // An empty or null detail list is reported against row 1 of the substitute code
            // column.
            if (entity.Detail == null || entity.Detail.Count == 0)
                return new List<ValidationResult>().AddError(
                        "请选择替代料", GridIDList.GridSubstitute, 1, "substituteusercode");

            // Each check treats zero and negative values alike as not filled in, and row numbers
            // in messages are __RowIndex + 1.
            foreach (var item in entity.Detail)
            {
                var errors = new List<ValidationResult>();
                if (item.SubstitutePid <= 0)
                    return errors.AddError(
                        $"替代物料表体中第{item.__RowIndex + 1}行替代料编号没有填写",
                        GridIDList.GridSubstitute, item.__RowIndex + 1, "substituteusercode");
                if (item.SubstituteQty <= 0)
                    return errors.AddError(
                        $"替代物料表体中第{item.__RowIndex + 1}行替代物料用量没有填写",
                        GridIDList.GridSubstitute, item.__RowIndex + 1, "substituteqty");
                if (item.OriginalQty <= 0)
                    return errors.AddError(
                        $"替代物料表体中第{item.__RowIndex + 1}行原物料用量没有填写",
                        GridIDList.GridSubstitute, item.__RowIndex + 1, "originalqty");
                if (item.Priority <= 0)
                    return errors.AddError(
                        $"替代物料表体中第{item.__RowIndex + 1}行优先级没有填写",
                        GridIDList.GridSubstitute, item.__RowIndex + 1, "priority");
                // Priorities must be unique. If two rows both have priority 2, the earlier one in
                // the list is reported, because the loop returns there. The count rescans the
                // whole list for each row.
                if (entity.Detail.Count(a => a.Priority == item.Priority) > 1)
                    return errors.AddError(
                        $"替代物料表体中第{item.__RowIndex + 1}行优先级已经存在，请重新填写",
                        GridIDList.GridSubstitute, item.__RowIndex + 1, "priority");

            }
            return null;
        }
    }
}
