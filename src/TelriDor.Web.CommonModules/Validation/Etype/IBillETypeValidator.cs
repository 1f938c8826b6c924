/*
 * Declares Etype checks: two single-item overloads returning ValidationResult lists, one of them
 * taking the caller's IDbContext, and a batch ValidateDetail.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.Dependency;

namespace TelriDor.Web.CommonModules.Validation.Etype
{
    public interface IBillETypeValidator : IManualValidator, ITransientDependency
    {
        List<ValidationResult> Validate(object id, int order, string name, string field, string classify);
        List<ValidationResult> Validate(IDbContext dbContext, object id, int order, string name, string field, string classify);
        /// <summary>
        /// EtypeValidationEntity resolves from the enclosing Validation namespace, so this file
        /// needs no using directive for it.
        /// </summary>
        List<EtypeValidationEntity> ValidateDetail(IDbContext db, List<int> IDs);
    }
}
