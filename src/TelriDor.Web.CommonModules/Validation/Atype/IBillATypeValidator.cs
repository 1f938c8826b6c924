/*
 * Declares Atype checks that return ValidationResult lists. The overloads differ in taking an
 * import type or the caller's IDbContext, and OnlyValidateStop has its own signature.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Validation.Atype
{
    public interface IBillATypeValidator : IManualValidator, ITransientDependency
    { 
        /// <summary>
        /// An int first argument binds by arity and types: Validate(3, 7, "n", "f") resolves here,
        /// while Validate(3, "n", "f") resolves to the next overload.
        /// </summary>
        List<ValidationResult> Validate(int ImportType, object id, string name, string field, int flag = 0);
        List<ValidationResult> Validate(object id, string name, string field, int flag = 0);
        List<ValidationResult> Validate(IDbContext db, object id, string name, string field, int flag = 0);
        List<ValidationResult> OnlyValidateStop(object id, string name, string field);
    }
}
