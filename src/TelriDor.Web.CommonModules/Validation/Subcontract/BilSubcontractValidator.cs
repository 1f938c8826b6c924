/*
 * Checks that a subcontract processing unit chosen on a bill is valid and within the current
 * user's scope, using stored procedures on the default database. The single-ID check either opens
 * its own context or reuses a caller's, so it can join that caller's transaction; the list form
 * returns the procedure's rows for the caller to inspect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;

using Galbenia.Dependency;
using Galbenia.Web.Script;

using JalviTec.ORM;

using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CommonModules.Validation.Subcontract {
    public class BilSubcontractValidator : IBilSubcontractValidator {
        private ITelriDorSession session;
        /// <summary>
        /// 当前默认库的连接工厂
        /// </summary>
        private IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbConnectionFactory"></param>
        public BilSubcontractValidator(IDbContextFactory dbConnectionFactory,ITelriDorSession session) {
            _dbConnectionFactory = dbConnectionFactory;
            this.session = session;
        }

        /// <summary>
        /// 验证输入信息是否正确
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public List<ValidationResult> Validate(object target) {
            return new List<ValidationResult>();
        }

        /// <summary>
        /// Opens and disposes its own context, so the check runs outside any caller transaction.
        /// </summary>
        public List<ValidationResult> Validate(int wID, string wFullname) {
            using (var db = _dbConnectionFactory.Create()) {
                return this.Validate(db, wID, wFullname);
            }
        }
        public List<ValidationResult> Validate(IDbContext db,int dealbid,string dealbfullname) {
            var result = new List<ValidationResult>();
            // A non-positive ID, such as 0 when nothing was picked, fails at once without calling
            // the database.
            if (dealbid <= 0) {
                return result.AddError(string.Format("请选择委外加工单位！"), "dealbid");
            }
            try {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperatorID", this.session.UserId);
                param.Add("@dealbid", dealbid);
                // Passes db.Transaction so the lookup sees uncommitted changes of an enclosing
                // transaction.
                IHashObject record = db.SelectFirstRow("Web_Subcontract_QueryDealBIDValid", param, db.Transaction, null, CommandType.StoredProcedure);
                // No row, or an empty row, means the ID is unknown or outside the operator's
                // scope; the name is used only in the message.
                if (record == null || record.Count <= 0) {
                    return result.AddError(string.Format("[ {0} ] 不是一个有效的委外加工单位，或者该委外加工单位不在您的管辖范围内！", dealbfullname), "dealbid");
                }
            } catch (Exception err) {
                return result.AddError(err.Message, "dealbid");
            }
            return result;  
        }

        /// <summary>
        /// Returns null for a null or empty list; otherwise the IDs are sent as one comma-joined
        /// string (e.g. [3, 7] becomes "3,7") and the raw result rows are returned unchecked.
        /// </summary>
        public IHashObjectList Validate(IDbContext db,List<int> dealBIDs) {
            if (dealBIDs == null || dealBIDs.Count <= 0) { return null; }
            var result = new List<ValidationResult>();
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorID", this.session.UserId);
            param.Add("@Dealbid", string.Join(",", dealBIDs));
            return db.Select("Web_Subcontract_QueryDetails_DealBIDValid", param, db.Transaction, null, CommandType.StoredProcedure);
        }

      
    }
}
