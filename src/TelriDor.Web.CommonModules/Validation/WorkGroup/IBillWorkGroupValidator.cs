/*
 * Declares a manual validator, marked transient, whose one method returns work group validation
 * records for a list of work group ids, using the database context passed in by the caller.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Validation.WorkGroup
{
    /// <summary>
    /// Implementers must also satisfy IManualValidator and ITransientDependency.
    /// </summary>
    public interface IBillWorkGroupValidator : IManualValidator, ITransientDependency
    {
        /// <summary> 
        /// 序列化工作组信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="WorkGroupIDs"></param>
        /// <returns></returns>
        List<WorkGroupValidationEntity> ValidateDetail(IDbContext db, List<int> WorkGroupIDs);
    }
}
