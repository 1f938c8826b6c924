/*
 * Checks the BOM rows of a substitute relationship input. Returns null when nothing is wrong, and
 * otherwise a list holding one error tied to the gridbom grid. The check only applies when the
 * relationship is limited to specific BOMs.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.InDto;

namespace TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.Validation
{
    public class SubstituteMaterialsBomValidator : ValidatorBase
    {
        public override List<ValidationResult> Validate(object target)
        {
            var entity = target as SubstituteMaterialsInPutDto;
            if (entity == null)
                return null;
            //是否全制品适用
            if (entity.ScopeOfApplication)
                return null;
            // The relationship is limited to BOMs but none are listed, so the error points at row
            // 1 of the bom code column.
            if (entity.BomDetail == null || entity.BomDetail.Count == 0)
                return new List<ValidationResult>().AddErrorWithGrid(
                        "请选择BOM", "gridbom", 1, "bomcode");
            // The lazy query stops at the first row with BomId <= 0 and returns a new one-error
            // list for it. If no row fails, FirstOrDefault yields null. A __RowIndex of 0 is shown
            // as row 1.
            return entity.BomDetail
                    .Select(item => new { item, errors = new List<ValidationResult>() })
                    .Where(a => a.item.BomId <= 0 )
                    .Select(a => a.errors.AddErrorWithGrid(
                        $"Bom表体中第{a.item.__RowIndex + 1}BOM编号没有填写",
                        "gridbom", a.item.__RowIndex + 1, "bomcode")).FirstOrDefault();
        }
    }
}
