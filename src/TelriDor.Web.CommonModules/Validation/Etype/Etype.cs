/*
 * Checks employee references on bills against Bas_Employee. The two single-id overloads differ
 * only in whether they open and dispose their own context. ValidateDetail fetches rows for many
 * ids at once and returns them unjudged. A single id passes only if its row has Sonnum 0 and
 * Deleted 0. No per-user permission check is made here. Failure returns an error list, and success
 * returns null.
 */
using AutoMapper;
using Galbenia.Dependency;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
namespace TelriDor.Web.CommonModules.Validation.Etype
{
    public interface IBillETypeValidator : IManualValidator, ITransientDependency
    {
        List<ValidationResult> Validate(object id, int order, string name, string field, string classify);

        List<ValidationResult> Validate(IDbContext dbContext, object id, int order, string name, string field, string classify);

        List<EtypeValidationEntity> ValidateDetail(IDbContext db, List<int> ETypeIDs);
    }

    public class BillETypeValidator : IBillETypeValidator, ITransientDependency
    {
        private IDbContextFactory _dbConnectionFactory;

        public BillETypeValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public List<ValidationResult> Validate(object target)
        {
            return null;
        }

        public List<ValidationResult> Validate(object id, int order, string name, string field, string classify)
        {
            // Row prefix: a negative order gives an empty prefix, while order 2 puts the row-2
            // text in front of the message.
            string order2 = order < 0 ? string.Empty : string.Format("单据第{0}行", order);
            var results = new List<ValidationResult>();
            // A null or non-positive id reports that the classify role must be chosen, and the
            // database is not touched.
            if (id == null || Convert.ToInt32(id) <= 0)
            {
                return results.AddError(string.Format("{0}请选择[ {1} ]！", order2, classify), order, field);
            }

            using (var db = _dbConnectionFactory.Create())
            {
                // A missing row, a deleted one and one with a non-zero Sonnum all give the same
                // invalid-employee message, which names both the classify label and the given
                // name.
                var ety = db.QueryFirstOrDefault<EtypeValidationEntity>("SELECT EID,UserCode,FullName From Bas_Employee WHERE Eid=@Id AND Sonnum=0 AND Deleted=0", new { Id = id });
                if (ety == null)
                {
                    return results.AddError(string.Format("{0}{1} [ {2} ] 不是一个有效的职员！", order2, classify, name), order, field);
                }
            }

            return null;
        }

        /// <summary>
        /// Same checks as the overload above, but on the caller's context, which is left open.
        /// </summary>
        public List<ValidationResult> Validate(IDbContext dbContext, object id, int order, string name, string field, string classify)
        {
            string order2 = order < 0 ? string.Empty : string.Format("单据第{0}行", order);
            var results = new List<ValidationResult>();
            if (id == null || Convert.ToInt32(id) <= 0)
            {
                return results.AddError(string.Format("{0}请选择[ {1} ]！", order2, classify), order, field);
            }

            var ety = dbContext.QueryFirstOrDefault<EtypeValidationEntity>("SELECT EID,UserCode,FullName From Bas_Employee WHERE Eid=@Id AND Sonnum=0 AND Deleted=0", new { Id = id });
            if (ety == null)
            {
                return results.AddError(string.Format("{0}{1} [ {2} ] 不是一个有效的职员！", order2, classify, name), order, field);
            }

            return null;
        }

        public List<EtypeValidationEntity> ValidateDetail(IDbContext db, List<int> IDs)
        {
            // Empty or null input returns null, not an empty list.
            if (IDs == null || IDs.Count <= 0)
            {
                return null;
            }

            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@IDs", string.Join(",", IDs));
            // SID is selected but this entity has no SID property, so Dapper leaves it unmapped.
            // Deleted and Sonnum come back unfiltered so the caller can decide which rows fail.
            var list = db.Query<EtypeValidationEntity>(@"SELECT  EID,FullName,UserCode,[SID],Deleted,Sonnum  FROM Bas_Employee 
                                                         WHERE  EID IN(SELECT A FROM dbo.f_split(@IDs, ','))", paras, db.Transaction).ToList();
            return list;
        }
    }

    /// <summary>
    /// Only the batch query reads Deleted and Sonnum. The single-id queries leave them at their
    /// defaults.
    /// </summary>
    public class EtypeValidationEntity
    {
        public int Eid { get; set; }
        
        public string FullName { get; set; }

        public string UserCode { get; set; }

        public bool Deleted { get; set; }

        public int Sonnum { get; set; }
    }
}
