/*
 * Declares Stype checks by id, name and field that return ValidationResult lists; the second
 * overload differs only in taking the caller's IDbContext.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Validation.Stype
{
    public interface IBillStypeValidator : IManualValidator, ITransientDependency
    {
        List<ValidationResult> Validate(object id, string name, string field);
        List<ValidationResult> Validate(IDbContext dbContext, object id, string name, string field);
    }
}
