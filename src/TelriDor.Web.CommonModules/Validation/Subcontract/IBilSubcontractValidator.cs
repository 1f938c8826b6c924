/*
 * Declares subcontract checks keyed by an int dealbid; the single-item overloads return
 * ValidationResult lists, with or without the caller's IDbContext.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace TelriDor.Web.CommonModules.Validation.Subcontract
{
    public interface IBilSubcontractValidator : IManualValidator, ITransientDependency    {
        List<ValidationResult> Validate(int dealbid, string dealbfullname);
        List<ValidationResult> Validate(IDbContext db, int dealbid, string dealbfullname);
        /// <summary>
        /// The batch overload over dealBIDs returns an IHashObjectList rather than ValidationResult
        /// entries.
        /// </summary>
        IHashObjectList Validate(IDbContext db, List<int> dealBIDs);

    }
}
