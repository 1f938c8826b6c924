/*
 * Checks a BOM header input before it is saved and returns a list holding only the first error
 * found, or null when every check passes. The checks run only when SaveOrAudit is 0 or IfAudit is
 * true; any other submission passes without checks. The order is BOM code, BOM name, the product
 * check through PTypeValidator, then product id, product name, quantity, fixed time and, when the
 * process setting is on, the procedure list.
 */
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.Validation
{
    /// <summary>BomIndex参数检验</summary>
    public class BomIndexValidator : ValidatorBase
    {
        /// <summary>
        /// Validate calls this without a null check, so it must be assigned before validation runs.
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>Validates the specified target.</summary>
        /// <param name="target">The target.</param>
        /// <returns>List&lt;ValidationResult&gt;.</returns>
        public override List<ValidationResult> Validate(object target)
        {
            // A target of another type, or a null target, gives null, the same result as a pass.
            var dto = target as BomIndexInPutDto;
            if (dto == null) return null;
            if (dto.SaveOrAudit == 0 || dto.IfAudit)
            {
                List<ValidationResult> result = new List<ValidationResult>();
                if (string.IsNullOrEmpty(dto.BomCode))
                    return result.AddError("BOM编号不能为空!", -1, "bomcode");
                if (string.IsNullOrEmpty(dto.BomName))
                    return result.AddError("BOM名称不能为空!", -1, "bomname");
                // 检验产成品编号和名称
                var ptypeValidator = PTypeValidator.Validate(dto.PId, -1, dto.FullName, "", "产成品", false);
                // Of all errors from the product check, only the first is reported, prefixed with
                // the product name in brackets.
                if (ptypeValidator != null && ptypeValidator.Any())
                {
                    return new List<ValidationResult>().AddError("产成品【" + dto.FullName + "】" + ptypeValidator.FirstOrDefault().ErrorMessage, -1, "pid");
                }
                if (dto.PId <= 0)
                    return new List<ValidationResult>().AddError("产成品编号不能为空!", GridIDList.Grid, -1, "pid");
                if (string.IsNullOrEmpty(dto.FullName))
                    return new List<ValidationResult>().AddError("产成品名称不能为空！", GridIDList.Grid, -1, "fullname");
                if (dto.Qty <= 0)
                    return new List<ValidationResult>().AddError("产成品数量不能小于等于0", GridIDList.Grid, -1, "qty");
                if (dto.FixedTime < 0)
                    return new List<ValidationResult>().AddError("定额工时不能小于0", GridIDList.Grid, -1, "fixedtime");

                #region 检验工序录入
                // A ProcedureType above 1, such as 2, needs at least one procedure row, but only
                // while allowprocessfunction is on.
                if (dto.ProcedureType > 1 && TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
                {
                    if (!dto.Procedures.Any())
                        return result.AddError(
                            "严格或者非严格工序管理，加工工序未录入，请确认！",
                            -1, "proceduretype");
                }
                #endregion
            }
            return null;
        }
    }
}
