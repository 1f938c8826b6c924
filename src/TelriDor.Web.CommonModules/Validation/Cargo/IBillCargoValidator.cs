/*
 * Declares cargo checks: two single-item overloads, one of them taking the caller's IDbContext,
 * and a batch overload over ListCargoValidationEntity rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Validation.Cargo
{
    public interface IBillCargoValidator : IManualValidator, ITransientDependency
    {
        /// <summary>
        /// classify defaults to 货位 here; this overload takes an object id, while the db overload
        /// below takes an int id.
        /// </summary>
        List<ValidationResult> Validate(object id, int order, long stockId, string name, string field, string classify = "货位");
        List<ValidationResult> Validate(IDbContext db, int id, int order, long stockId, string name, string field, string classify = "货位");

        List<ValidationResult> Validate(IDbContext db, List<ListCargoValidationEntity> entities);
    }
}
