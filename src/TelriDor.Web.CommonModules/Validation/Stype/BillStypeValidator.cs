/*
 * Checks that an id names a Bas_Stype row and that the Web_QueryStypeValid stored procedure
 * returns a row for that id and the session user. Both working Validate overloads run the same
 * steps: reject a null or non-positive id, look up a row with Sonnum and Deleted both zero, then
 * call the procedure with @SID and @EID. One overload creates and disposes its own context from
 * the factory, while the other uses the caller's context. Checks stop at the first failure, which
 * returns an error tied to field; passing all checks returns null.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CommonModules.Validation.Stype
{
    public class BillStypeValidator : IBillStypeValidator
    {
        /// <summary>
        /// Used only by the overload without a caller context, which creates a new context on each
        /// call.
        /// </summary>
        IDbContextFactory _dbConnectionFactory;
        ITelriDorSession session;
        public BillStypeValidator(IDbContextFactory dbConnectionFactory, ITelriDorSession session)
        {
            this.session = session;
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// No checks run here; every target yields null.
        /// </summary>
        public List<ValidationResult> Validate(object target)
        {
            return null;
        }

        public List<ValidationResult> Validate(object id, string name, string field)
        {
            var validationResults = new List<ValidationResult>();

            // A null or non-positive id fails before any database access, so "0" converts to 0 and
            // fails, while a value Convert.ToInt32 cannot convert throws instead.
            if (id == null || Convert.ToInt32(id) <= 0) {
                return validationResults.AddError($"请选择分支机构！", field);
            }

            // The context is disposed when the block ends, including on the early error returns
            // inside it.
            using (IDbContext dbContext = _dbConnectionFactory.Create()) {
                if (dbContext.QueryFirstOrDefault<StypeValidationEntity>("SELECT Sid,UserCode,FullName From Bas_Stype WHERE SID=@Id AND Sonnum=0 AND Deleted=0", new { Id = id }) == null) {
                    return validationResults.AddError($"[ {name} ] 不是一个有效的分支机构！", field);
                }

                SqlDbParameters parameter = new SqlDbParameters();
                parameter.Add("@SID", id);
                parameter.Add("@EID", session.UserId);
                // The context's current Transaction is passed along with the procedure call.
                var result = dbContext.QueryFirstOrDefault("Web_QueryStypeValid", parameter, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                // Only a null result fails; any returned row passes, whatever it contains.
                if (result == null) {
                    return validationResults.AddError($"[ {name} ] 不是一个有效的分支机构，或者该分支机构不在您的管辖范围内！", field);
                }
            }
            // Success is signalled by null rather than an empty list, so callers must test for
            // null.
            return null;
        }

        /// <summary>
        /// Same checks as the overload above, but run on the caller's context, which is not
        /// disposed here.
        /// </summary>
        public List<ValidationResult> Validate(IDbContext dbContext, object id, string name, string field)
        {
            var validationResults = new List<ValidationResult>();

            if (id == null || Convert.ToInt32(id) <= 0) {
                return validationResults.AddError($"请选择分支机构！", field);
            }

            var localDbContext = dbContext;

            if (localDbContext.QueryFirstOrDefault<StypeValidationEntity>("SELECT Sid,UserCode,FullName From Bas_Stype WHERE SID=@Id AND Sonnum=0 AND Deleted=0", new { Id = id }) == null) {
                return validationResults.AddError($"[ {name} ] 不是一个有效的分支机构！", field);
            }

            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@SID", id);
            parameter.Add("@EID", session.UserId);
            var result = localDbContext.QueryFirstOrDefault("Web_QueryStypeValid", parameter, localDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            if (result == null) {
                return validationResults.AddError($"[ {name} ] 不是一个有效的分支机构，或者该分支机构不在您的管辖范围内！", field);
            }
            return null;
        }
    }

    /// <summary>
    /// Target type for the Bas_Stype lookup; the validators only test whether the result is null.
    /// </summary>
    class StypeValidationEntity
    {
        public int Sid { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
    }
}
