/*
 * Declares stock checks returning ValidationResult lists. These include single-item overloads over
 * kid and sid, a batch overload over ListStockValidationEntity rows, and the ValidateLimit,
 * NewValidate and ValidateConsistent variants. Every member has a billtype that defaults to
 * BillType.NOT_VCHTYPE.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Validation.Stock
{
    public interface IBillStockValidator : IManualValidator, ITransientDependency
    {
        List<ValidationResult> Validate(object kid, object sid, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE);
        List<ValidationResult> Validate(IDbContext db,List<ListStockValidationEntity> entities, BillType billtype = BillType.NOT_VCHTYPE);
        List<ValidationResult> ValidateLimit(object kid, object sid, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE);
        List<ValidationResult> Validate(IDbContext db, object kid, object sid, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE);
        /// <summary>
        /// NewValidate and ValidateConsistent add headerkid, which defaults to 0; through this
        /// interface that default applies whatever an implementation declares.
        /// </summary>
        List<ValidationResult> NewValidate(IDbContext db, object kid, object sid, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE, int headerkid = 0);

        List<ValidationResult> ValidateConsistent(IDbContext db, object kid, object sid, int order, string name, string field, string classify, BillType billtype = BillType.NOT_VCHTYPE, int headerkid = 0);
    }
}
