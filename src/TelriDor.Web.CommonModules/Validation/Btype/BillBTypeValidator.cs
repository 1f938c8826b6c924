/*
 * Checks that an id picked on a bill points to a usable Bas_BType row. It returns null when
 * nothing fails, or a list holding one error from the first check that fails. Each path runs the
 * same chain: reject a non-positive id, look up the row, match IsClient against the bill type,
 * then call the Web_QueryBtypeValid stored procedure with the session's EID. Two methods open and
 * dispose their own context, and the third runs on a context the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using JalviTec.Standard.Extensions;

namespace TelriDor.Web.CommonModules.Validation.Btype
{
    public class BillBTypeValidator : IBillBTypeValidator, ITransientDependency
    {
        /// <summary>
        /// Creates the per-call contexts used by the first Validate overload and SaleFeeValidate;
        /// the overload taking an IDbContext never touches it.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public BillBTypeValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public List<ValidationResult> Validate(object target)
        {
            return null;
        }

        /// <summary>
        /// Opens and disposes its own context for the lookups; use the IDbContext overload to run
        /// inside a caller's context and transaction.
        /// </summary>
        public List<ValidationResult> Validate(object id, int order, string name, string field, string classify,
            BillType billtype = default(BillType))
        {
            // For the bid field the method returns null, as if the value were valid, unless
            // third-party pay is on or the bill is an account adjustment or fund joint check. For
            // example, field "bid" with UsedThirdPartyPay false and the default bill type returns
            // null.
            if (field == "bid" && !UserConfigSetting.UsedThirdPartyPay && billtype != BillType.AccountAdjust &&
                billtype != BillType.FundJointCheck)
                return null;
            var result = new List<ValidationResult>();
            // This check runs before any query. A value Convert.ToInt32 cannot parse throws
            // instead of giving an error, and this error carries no order, unlike the later ones.
            if (id == null || Convert.ToInt32(id) <= 0)
                return result.AddError($"请选择{classify}！", field);
            using (var db = _dbConnectionFactory.Create())
            {
                var filter = "";
                // For outsourcing bills, a row without IsOutSourcing=1 gives no item and so the
                // not-valid error.
                if (billtype == BillType.OutSourcingOrder || billtype == BillType.OutSourcingFinished)
                    filter = " AND IsOutSourcing=1 ";
                // Only rows that are not deleted and have Sonnum=0 match; the id is bound as a
                // parameter.
                var item = db.QueryFirstOrDefault<BtypeValidationEntity>(
                    "SELECT Bid,UserCode,FullName,IsClient FROM Bas_BType WHERE bid=@Id AND Deleted=0 AND Sonnum=0 " + filter,
                    new
                    {
                        Id = id
                    });
                if (item == null)
                    return result.AddError($"[ {name} ] 不是一个有效的{classify}！", order, field);
                // With BtypeAll off, client bills need IsClient 1 and supplier bills need 2. For
                // example, IsClient 2 on a bill that IfClientBill accepts returns the client-type
                // error.
                if (item.IsClient != 1 && BillTypesHelper.IfClientBill(billtype) && !UserConfigSetting.BtypeAll)
                    return result.AddError($"{classify}不是客户类型!", order, field);
                if (item.IsClient != 2 && BillTypesHelper.IfSupplierBill(billtype) && !UserConfigSetting.BtypeAll)
                    return result.AddError($"{classify}不是供货商类型!", order, field);
                SqlDbParameters para = new SqlDbParameters();
                para.Add("@BID", id);
                para.Add("@EID", SessionManager.EID);
                // Any row returned passes; getting no row gives the combined
                // invalid-or-out-of-scope error.
                var isInvalid = db.QueryFirstOrDefault("Web_QueryBtypeValid", para, db.Transaction, commandType: CommandType.StoredProcedure);
                if (isInvalid == null)
                    return result.AddError($"[ {name} ] 不是一个有效的{classify}，或者该{classify}不在您的管辖范围内！", order,
                        field);
            }
            // Callers get null rather than an empty list when every check passes.
            return null;
        }

        /// <summary>
        /// Same flow as Validate except the type check. With BtypeAll off, an item whose IsClient
        /// is 1 is rejected whatever the bill type.
        /// </summary>
        public List<ValidationResult> SaleFeeValidate(object id, int order, string name, string field, string classify,
            BillType billtype = default(BillType))
        {
            if (field == "bid" && !UserConfigSetting.UsedThirdPartyPay && billtype != BillType.AccountAdjust &&
                billtype != BillType.FundJointCheck)
                return null;
            var result = new List<ValidationResult>();
            if (id == null || Convert.ToInt32(id) <= 0)
                return result.AddError($"请选择{classify}！", field);
            using (var db = _dbConnectionFactory.Create())
            {
                var filter = "";
                if (billtype == BillType.OutSourcingOrder || billtype == BillType.OutSourcingFinished)
                    filter = " AND IsOutSourcing=1 ";
                var item = db.QueryFirstOrDefault<BtypeValidationEntity>(
                    "SELECT Bid,UserCode,FullName,IsClient FROM Bas_BType WHERE bid=@Id AND Deleted=0 AND Sonnum=0 " + filter,
                    new
                    {
                        Id = id
                    });
                if (item == null)
                    return result.AddError($"[ {name} ] 不是一个有效的{classify}！", order, field);
                if (!UserConfigSetting.BtypeAll && item.IsClient == 1)
                    return result.AddError($"不统一客户供货商，代客垫付，费用结算单位只能是供货商！", order,
                        field);

                SqlDbParameters para = new SqlDbParameters();
                para.Add("@BID", id);
                para.Add("@EID", SessionManager.EID);
                var isInvalid = db.QueryFirstOrDefault("Web_QueryBtypeValid", para, db.Transaction, commandType: CommandType.StoredProcedure);
                if (isInvalid == null)
                    return result.AddError($"[ {name} ] 不是一个有效的{classify}，或者该{classify}不在您的管辖范围内！", order,
                        field);
            }
            return null;
        }

        /// <summary>
        /// Uses the caller's context and its current transaction without disposing it, and has no
        /// bid-field shortcut.
        /// </summary>
        public List<ValidationResult> Validate(IDbContext db, object id, int order, string name, string field,
            string classify, BillType billtype = default(BillType))
        {
            var result = new List<ValidationResult>();
            if (id == null || Convert.ToInt32(id) <= 0)
                return result.AddError($"请选择{classify}！", field);
            var filter = "";
            if (billtype == BillType.OutSourcingOrder || billtype == BillType.OutSourcingFinished)
                filter = " AND IsOutSourcing=1 ";
            var item = db.QueryFirstOrDefault<BtypeValidationEntity>(
                "SELECT Bid,UserCode,FullName,IsClient FROM Bas_BType WHERE bid=@Id AND Deleted=0 AND Sonnum=0 " + filter, new
                {
                    Id = id
                });
            if (item == null)
                return result.AddError($"[ {name} ] 不是一个有效的{classify}！", order, field);
            if (item.IsClient != 1 && BillTypesHelper.IfClientBill(billtype) && !UserConfigSetting.BtypeAll)
                return result.AddError($"{classify}不是客户类型!", order, field);
            if (item.IsClient != 2 && BillTypesHelper.IfSupplierBill(billtype) && !UserConfigSetting.BtypeAll)
                return result.AddError($"{classify}不是供货商类型!", order, field);
            SqlDbParameters para = new SqlDbParameters();
            para.Add("@BID", id);
            para.Add("@EID", SessionManager.EID);
            var isInvalid = db.QueryFirstOrDefault("Web_QueryBtypeValid", para, db.Transaction, commandType: CommandType.StoredProcedure);
            if (isInvalid == null)
                return result.AddError($"[ {name} ] 不是一个有效的{classify}，或者该{classify}不在您的管辖范围内！", order,
                    field);

            return null;
        }
    }

    /// <summary>
    /// Takes the four columns the lookup selects; the checks read only IsClient.
    /// </summary>
    class BtypeValidationEntity
    {
       public int Bid { get; set; }
       public string FullName { get; set; }
        public string UserCode { get; set; }
        public int IsClient { get; set; }
    }
}
