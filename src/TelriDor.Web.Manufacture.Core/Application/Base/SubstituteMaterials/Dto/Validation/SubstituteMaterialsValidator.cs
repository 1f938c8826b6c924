/*
 * Checks the header fields of the input in order and returns only the first missing one as an
 * error, or null when all are present.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.InDto;

namespace TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.Validation
{
	public class SubstituteMaterialsValidator: ValidatorBase
	{
		public override List<ValidationResult> Validate(object target)
		{
			var entity = target as SubstituteMaterialsInPutDto;
			if (entity == null)
				return null;
			if (string.IsNullOrEmpty(entity.RelationshipCode))
			{
				// Header errors use row -1, unlike the grid validators, which pass a 1-based row.
				return new List<ValidationResult>().AddError(
					"关系编码不能为空！",
					GridIDList.Grid, -1, "relationshipcode");
			}
			// A zero or negative pid counts as no material chosen.
			if (entity.OriginalPid <= 0)
			{
				return new List<ValidationResult>().AddError(
					"原物料编号不能为空！",
					GridIDList.Grid, -1, "originalpid");
			}
			if (string.IsNullOrEmpty(entity.OriginalFullName))
			{
				return new List<ValidationResult>().AddError(
					"原物料名称不能为空！",
					GridIDList.Grid, -1, "originalfullname");
			}
			return null;
		}
	}
}
