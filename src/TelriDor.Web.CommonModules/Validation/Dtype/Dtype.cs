/*
 * Checks the department chosen on a bill in two stages. First it looks for a matching
 * Bas_Department row with Sonnum 0 and Deleted 0. Then it calls the Web_QueryDtypeValid procedure
 * with the department id and the session's EID. One overload creates and disposes its own context,
 * and the other runs on the caller's context. Both follow the same steps and return null on
 * success.
 */
using AutoMapper;
using Galbenia.Dependency;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
namespace TelriDor.Web.CommonModules.Validation.Dtype
{
    /// <summary>
    /// 部门验证
    /// </summary>
    public interface IBillDTypeValidator : IManualValidator, ITransientDependency
    {
        List<ValidationResult> Validate(object id, string name, string field);
        List<ValidationResult> Validate(IDbContext db, object id, string name, string field);
    }

    public class BillDTypeValidator : IBillDTypeValidator, ITransientDependency
    {
        private IDbContextFactory _dbConnectionFactory;

        public BillDTypeValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public List<ValidationResult> Validate(object target)
        {
            return null;
        }

        public List<ValidationResult> Validate(object id, string name, string field)
        {
            var results = new List<ValidationResult>();
            if (id == null || Convert.ToInt32(id) <= 0)
            {
                // An empty department is an error only when BillNeedDepartment is set. Otherwise
                // it passes with null and neither query runs.
                if (UserConfigSetting.BillNeedDepartment)
                    return results.AddError("录单时必须填写部门信息，请确认后重试！", field);
                else
                    return null;
            }

            using (var db = this._dbConnectionFactory.Create())
            {
                // Only a row with Sonnum 0 and Deleted 0 counts, so any other department fails
                // here before the procedure is called.
                var dpt = db.QueryFirstOrDefault<DtypeValidationEntity>("SELECT DID,UserCode,FullName From Bas_Department WHERE Did=@Id AND Sonnum=0 AND Deleted=0", new { Id = id });
                if (dpt == null)
                {
                    return results.AddError(string.Format("[ {0} ] 不是一个有效的的部门！", name), field);
                }
                // The procedure gets the department id and the current session's EID, so the same
                // department can pass for one user and fail for another.
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@DID", id);
                paras.Add("@EID", SessionManager.EID);
                dynamic retCode = db.QueryFirstOrDefault("Web_QueryDtypeValid", paras, db.Transaction, null, CommandType.StoredProcedure);
                // The procedure's content is not read. Getting no row back is the only failure
                // signal.
                if (retCode == null)
                {
                    return results.AddError(string.Format("[ {0} ] 不是一个有效的部门，或者该部门不在您的管辖范围内！", name), field);
                }
            }

            return null;
        }

        /// <summary>
        /// Runs both queries on the caller's context and passes its Transaction to the procedure,
        /// and it leaves the context open for the caller to dispose.
        /// </summary>
        public List<ValidationResult> Validate(IDbContext db, object id, string name, string field)
        {
            var results = new List<ValidationResult>();
            if (id == null || Convert.ToInt32(id) <= 0)
            {
                if (UserConfigSetting.BillNeedDepartment)
                    return results.AddError("录单时必须填写部门信息，请确认后重试！", field);
                else 
                    return null;
            }

            var dpt = db.QueryFirstOrDefault<DtypeValidationEntity>("SELECT DID,UserCode,FullName From Bas_Department WHERE Did=@Id AND Sonnum=0 AND Deleted=0", new { Id = id });
            if (dpt == null)
            {
                return results.AddError(string.Format("[ {0} ] 不是一个有效的的部门！", name), field);
            }
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@DID", id);
            paras.Add("@EID", SessionManager.EID);
            dynamic retCode = db.QueryFirstOrDefault("Web_QueryDtypeValid", paras, db.Transaction, null, CommandType.StoredProcedure);
            if (retCode == null)
            {
                return results.AddError(string.Format("[ {0} ] 不是一个有效的部门，或者该部门不在您的管辖范围内！", name), field);
            }
            return null;
        }
    }

    /// <summary>
    /// Only the query at the first stage fills this, and the code tests it only for null.
    /// </summary>
    class DtypeValidationEntity
    {
        public int Did { get; set; }

        public string FullName { get; set; }

        public string UserCode { get; set; }
    }
}
