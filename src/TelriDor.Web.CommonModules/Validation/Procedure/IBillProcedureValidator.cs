/*
 * One batch lookup: given the caller's IDbContext and a list of int WorkGroupIDs, ValidateDetail
 * returns ProcedureValidationEntity rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Validation.Procedure
{
    public interface IBillProcedureValidator : IManualValidator, ITransientDependency
    {
        List<ProcedureValidationEntity> ValidateDetail(IDbContext db, List<int> WorkGroupIDs);
    }
}
