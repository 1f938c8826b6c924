/*
 * Declares Btype checks returning ValidationResult lists, in plain and sale-fee forms plus an
 * overload taking the caller's IDbContext. All of them share order and classify arguments.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Validation.Btype
{
    public interface IBillBTypeValidator : IManualValidator, ITransientDependency
    {
        /// <summary>
        /// billtype defaults to BillType.NOT_VCHTYPE. Calls made through this interface use the
        /// defaults written here, whatever defaults an implementation declares.
        /// </summary>
        List<ValidationResult> Validate(object id, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE);
        List<ValidationResult> SaleFeeValidate(object id, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE);
        List<ValidationResult> Validate(IDbContext db, object id, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE);
    }
}
