/*
 * Looks up process (Bas_Procedure) rows for a set of IDs so callers can check name, code, deletion
 * and child count. ValidateDetail runs on the caller's context and transaction, while the
 * factory-built context stays unused here.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CommonModules.Validation.Procedure
{
    public class BillProcedureValidator : IBillProcedureValidator
    {
        /// <summary>
        /// Kept from construction; neither method here opens a context from it.
        /// </summary>
        private IDbContextFactory _dbConnectionFactory;

        public BillProcedureValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// Returns an empty list, so this validator never reports errors through the generic entry
        /// point.
        /// </summary>
        public List<ValidationResult> Validate(object target)
        {
            return new List<ValidationResult>();
        }
        
        

        public List<ProcedureValidationEntity> ValidateDetail(IDbContext db, List<int> ProcedureIDs)
        {
            // A null or empty ID list returns null rather than an empty list, so callers must
            // null-check the result.
            if (ProcedureIDs == null || ProcedureIDs.Count <= 0)
            {
                return null;
            }
            SqlDbParameters p = new SqlDbParameters();
           
            
            // The IDs go as one comma string, for example 5,9,12, which dbo.f_split breaks back
            // into rows for the IN filter.
            p.Add("@ProcedureIDs", string.Join(",", ProcedureIDs));
             return db.Query<ProcedureValidationEntity>(@"SELECT  FullName as ProcedureName,UserCode,[SID],ProcedureID,Deleted,Sonnum  FROM Bas_Procedure 
                                                         WHERE  ProcedureID IN(SELECT A FROM dbo.f_split(@ProcedureIDs, ','))", p, db.Transaction).ToList();
           
        }
    }

    [Serializable]
    public class ProcedureValidationEntity:IEntity
    {
        public int SID { get; set; }
        public int ProcedureID { get; set; }
        public string ProcedureName { get; set; }
        public string UserCode { get; set; }
        public  int Sonnum { get; set; }
        public bool Deleted { get; set; }
    }
}
