/*
 * Declares Ptype checks in three shapes: single-item ValidationResult checks, a batch check over
 * ListPtypeValidationEntity rows, and a lookup returning PtypeValidationEntity rows. Some
 * overloads take the caller's IDbContext. The bill-oriented ones add billtype, draft, and an
 * inoutflag that defaults to 0.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Validation.Ptype
{
    public interface IBillPTypeValidator : IManualValidator, ITransientDependency
    {
        List<ValidationResult> Validate(int billtype, bool draft, object id, object costprice, int pidcosting, int order, string name, string field, int inoutflag = 0);
        List<ValidationResult> Validate(IDbContext db, int billtype, List<ListPtypeValidationEntity> entities, bool draft, int inoutflag = 0);
        List<ValidationResult> Validate(IDbContext dbContext, int billtype, bool draft, object id, object costprice, int pidcosting, int order, string name, string field, int inoutflag = 0);
        List<PtypeValidationEntity> Validate(IDbContext db, List<int> pids);
        List<ValidationResult> Validate(object id, int order, string name, string field, string classify, bool isexcludeservice = false);
        List<ValidationResult> Validate(IDbContext db, object id, int order, string name, string field, string classify);
        /// <summary>
        /// The IList parameter accepts the List&lt;PtypeValidationEntity&gt; that Validate(db,
        /// pids) returns, so a lookup result can be passed straight in.
        /// </summary>
        IList<string> Manufacture_CheckIsNotWeightedAVEAndAVE(IList<PtypeValidationEntity> list, int pid);
    }
}
