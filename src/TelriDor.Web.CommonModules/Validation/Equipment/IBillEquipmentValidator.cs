/*
 * One batch lookup: given the caller's IDbContext and int ids, ValidateDetail returns
 * EquipmentValidationEntity rows, whose kid is typed long, not int.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Validation.Equipment
{
    public interface IBillEquipmentValidator : IManualValidator, ITransientDependency
    {
        List<EquipmentValidationEntity> ValidateDetail(IDbContext db, List<int> EquipmentIDs);
    }
}
