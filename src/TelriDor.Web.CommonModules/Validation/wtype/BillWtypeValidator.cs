/*
 * Checks that a workshop chosen on a bill exists, is managed by the logged-in user and belongs to
 * the expected branch. Checks return ValidationResult lists tied to a field name. Each lookup
 * calls a stored procedure with the session's user ID, so the server repeats the front-end check.
 * The overload without a context opens and disposes its own; the others reuse the caller's context
 * and transaction. The list overloads return raw rows instead of results.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Utils;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CommonModules.Validation.wtype
{
    public class BillWtypeValidator : IBillWtypeValidator
    {
        /// <summary>
        /// Supplies the operator ID sent with every procedure call.
        /// </summary>
        ITelriDorSession session;
        private IDbContextFactory _dbConnectionFactory;

        public BillWtypeValidator(IDbContextFactory dbConnectionFactory,ITelriDorSession session)
        {
            this._dbConnectionFactory = dbConnectionFactory;
            this.session = session;
        }

        /// <summary>
        /// 实现接口统一定义
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            return new List<ValidationResult>();
        }
        /// <summary>
        /// Wraps the context-taking overload in a context of its own, so the query never joins a
        /// caller's transaction.
        /// </summary>
        public List<ValidationResult> Validate(int wID, string wFullname, int sID)
        {
            using (var db = _dbConnectionFactory.Create())
            {
                return this.Validate(db, wID, wFullname, sID);
            }
        }
        /// <summary>
        /// Checks run in order and stop at the first failure, so at most one error comes back:
        /// branch ID, then workshop ID, then the procedure lookup, then the branch match. An empty
        /// list means valid. Example: sID 2 and wID 5 whose row has sid 3 gives the wrong-branch
        /// error on field wid.
        /// </summary>
        public List<ValidationResult> Validate(IDbContext db, int wID, string wFullname, int sID)
        {
            List<ValidationResult> results = new List<ValidationResult>();
            if (sID <= 0)
            {
                return results.AddError($"请选择分支机构！", "sid");
            }
            if (wID <= 0)
            {
                return results.AddError($"请选择车间！", "wid");
            }
            //验证车间是否存在，且验证员工是不是被其授权管理该车间，以防跳过前端验证
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@OperatorID", session.UserId).Add("@WID", wID);
            // SelectFirstRow keeps only the first returned row; a null or empty row means the
            // procedure found no workshop this user may manage.
            var result_Wtype = db.SelectFirstRow("Web_QueryWtypeValid", p, db.Transaction, null, CommandType.StoredProcedure);
            if (result_Wtype == null || result_Wtype.Count <= 0)
            {
                return results.AddError($"[ {wFullname} ] 不是一个有效的车间，或者该车间不在您的管辖范围内！", "wid");
            }
            // A missing sid column reads as 0, and 0 never matches here because sID is already
            // known to be positive.
            if (result_Wtype.GetValue<int>("sid", 0) != sID)
            {
                return results.AddError($"[ {wFullname} ] 不属于当前分支机构！", "wid");
            }
            return results;
        }

        /// <summary>
        /// Row-level variant for bill lines. A negative order drops the row prefix, so order 3
        /// prefixes the row number while -1 adds nothing. It does not check sID by itself, and
        /// unlike the header overload it returns null when all checks pass, so callers must treat
        /// null as success.
        /// </summary>
        public List<ValidationResult> Validate(IDbContext db, int wID, int sID, int order, string name, string field, string classify)
        {
            System.String row_prefix = order < 0 ? string.Empty : $"单据第{order}行";
            List<ValidationResult> results = new List<ValidationResult>();
            if (wID <= 0)
            {
                return results.AddError($"{row_prefix}请选择[ {classify} ]！", order, field);
            }
            //验证车间是否存在，且验证员工是不是被其授权管理该车间，以防跳过前端验证
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@OperatorID", session.UserId).Add("@WID", wID);
            var result_Wtype = db.SelectFirstRow("Web_QueryWtypeValid", p, db.Transaction, null, CommandType.StoredProcedure);
            if (result_Wtype == null || result_Wtype.Count <= 0)
            {
                return results.AddError($"{row_prefix}{classify} [ {name} ] 不是一个有效的车间，或者该车间不在您的管辖范围内！", order, field);
            }
            if (result_Wtype.GetValue<int>("sid", 0) != sID)
            {
                return results.AddError($"{row_prefix}{classify} [ {name} ] 不属于当前分支机构！", order, field);
            }
            return null;
        }

        public List<WorkshopDetailValidator_Entity> Validate(IDbContext db, List<int> wID)
        {
            if (wID == null || wID.Count <= 0)
            {
                return null;
            }
            List<System.ComponentModel.DataAnnotations.ValidationResult> results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@OperatorID", session.UserId).Add("@WID", String.Join(",", wID));
            var list = db.Query<WorkshopDetailValidator_Entity>("Web_QueryWtypeValid", p, db.Transaction, true, null, CommandType.StoredProcedure);
            return list.ToList();
        }

        /// <summary>
        /// Same as the list overload above, but it calls Web_QueryWtypeValidAll.
        /// </summary>
        public List<WorkshopDetailValidator_Entity> ValidateDetail(IDbContext db, List<int> wID)
        {
            if (wID == null || wID.Count <= 0)
            {
                return null;
            }
            List<System.ComponentModel.DataAnnotations.ValidationResult> results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@OperatorID", session.UserId).Add("@WID", String.Join(",", wID));
            var list = db.Query<WorkshopDetailValidator_Entity>("Web_QueryWtypeValidAll", p, db.Transaction, true, null, CommandType.StoredProcedure);
            return list.ToList();
        }

        


    }

    /// <summary>
    /// Row shape that the procedures' result columns fill by property name.
    /// </summary>
    [Serializable]
    public class WorkshopDetailValidator_Entity : IEntity
    {
        public int SID { get;set;}
        public int WID{get;set;}
        public string WFullname{get;set;}
        public string WUserCode{get;set;}
        public int Sonnum{get;set;}
        public bool Deleted { get;set;}
    }
}
