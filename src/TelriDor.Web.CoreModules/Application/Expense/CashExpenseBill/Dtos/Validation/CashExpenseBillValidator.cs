/*
 * Validates a CashExpenseBillInput in two passes, one for the header and one for the detail rows.
 * Each check runs in a fixed order and returns at the first failure, so a result holds at most one
 * error. Null means nothing was found, and it is also returned when the target is not a
 * CashExpenseBillInput. The sub-validator properties are dereferenced without null checks, so they
 * must be assigned before Validate runs. The header pass also uses the database factory, once to
 * compare a stored department and once for the currency check.
 */
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain;
using System.Linq.Expressions;
using TelriDor.Web.Languages;
namespace TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos.Validation
{
    public class CashExpenseBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        public CashExpenseBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        public IBillATypeValidator AtypeValidator { get; set; }

        /// <summary>
        /// Walks the rows in list order and stops at the first field that is missing in any row.
        /// Later rows are never checked after the first failure.
        /// </summary>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            CashExpenseBillInput model = target as CashExpenseBillInput;
            if (model == null)
            {
                return null;
            }

            if (model.Details == null || model.Details.Count == 0)
            {
                // Reports a missing detail list as row 1, on the usercode field.
                return new List<System.ComponentModel.DataAnnotations.ValidationResult>().AddError("请选择表体项目数据", 1, "usercode");
            }

            foreach (var item in model.Details)
            {
                // A new list is created for each row. It only ever receives one error, because the
                // loop returns straight away.
                List<System.ComponentModel.DataAnnotations.ValidationResult> listResult = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
                // Message prefix naming the one-based row. For __RowIndex 2 it reads row 3.
                var m = string.Format("单据表体第{0}行数据没有填写", ((int)item.__RowIndex + 1));
                if (string.IsNullOrEmpty(item.efullname))
                    return listResult.AddError(m + "经手人！", (int)item.__RowIndex + 1, "eid");
                if (string.IsNullOrEmpty(item.dfullname))
                    return listResult.AddError(m + "部门！", (int)item.__RowIndex + 1, "did");
                if (string.IsNullOrEmpty(item.usercode))
                    return listResult.AddError(m + "费用项目编号！", (int)item.__RowIndex + 1, "usercode");
                if (string.IsNullOrEmpty(item.fullname))
                    return listResult.AddError(m + "费用项目名称！", (int)item.__RowIndex + 1, "fullname");
                if (item.NTotal == null || item.NTotal == 0)
                    return listResult.AddError(m + "原币金额！", (int)item.__RowIndex + 1, "ntotal");

                // Checks the row's account against its name. Any error from it is prefixed with
                // the row text and reported on usercode instead of aid.
                var r = AtypeValidator.Validate(item.AID, item.fullname, "aid", 1);
                if (r.HasError())
                    return listResult.AddError(m + r[0].ErrorMessage, (int)item.__RowIndex + 1, "usercode");
            }
            return null;
        }


    }
    public class CashExpenseBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public CashExpenseBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Checks in order: department lock, organisation, handler, department, account, rate,
        /// currency, and finally that AID is present. Each sub-validator's own list is returned as
        /// is when it has an error.
        /// </summary>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            CashExpenseBillInput model = target as CashExpenseBillInput;
            if (model == null)
            {
                return null;
            }


            var listResult = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // Runs only for a saved bill (BillNumberID > 0) whose IfAudit is 6. The error message
            // calls that state awaiting audit.
            if (model.BillNumberID > 0 && model.IfAudit == 6)
            {
                using (IDbContext dbContext = _dbConnectionFactory.Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@billnumberid", model.BillNumberID);
                    param.Add("@billtype", (int)model.BillType);
                    // If no Bill_FeeIndex row matches, QueryFirstOrDefault<int> yields 0. Any
                    // nonzero DID then counts as a change.
                    int did = dbContext.QueryFirstOrDefault<int>("select DID FROM Bill_FeeIndex where billnumberid=@billnumberid and billtype=@billtype", param, null, null, null);
                    // did is an int and DID an int?, so a null DID always differs. Stored 12
                    // against an incoming 15 also triggers the error.
                    if (did != model.DID)
                    {
                        return listResult.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                    }
                }
            }
          

            var s = StypeValidator.Validate(model.SID, model.SFullName, "sid");
            if (s.HasError()) return s;
            var e = EtypeValidator.Validate(model.EID, -1, model.EFullName, "eid", "经手人");
            if (e.HasError()) return e; 
            var d = DtypeValidator.Validate(model.DID, model.DFullName, "did");
            if (d.HasError()) return d;
            // The account validator runs before the null-or-zero AID check further down. An empty
            // account reaches it first.
            var a = AtypeValidator.Validate(model.AID, model.AFullName, "aid", 0);
            if (a.HasError()) return a;

            // Also catches a Rate of 0, which the Required attribute lets through.
            if (model.Rate == null || model.Rate == 0)
            {
                return listResult.AddError("汇率不能为0或为空，请确认后重试！", "rate");
            }

            // A null CID is passed as 0.
            var currlist = CommonAppValidator.CheckCurrencyalidate(this._dbConnectionFactory, model.CID ?? 0, model.CFullName, -1, "cid");
            if (currlist.HasError()) return currlist;

            if (model.AID == null || model.AID == 0)
            {
                return listResult.AddError("付款账户不能为空！", "aid");
            }

            

            return null;
        }
    }
}
