/*
 * Checks the header of an AccountCredenceBillInput in a fixed order: branch through
 * StypeValidator, handler through EtypeValidator, department through DtypeValidator, then
 * currency, then rate. The first check that reports an error has its own result list returned
 * unchanged, so later checks do not run. Null means the input was another type or every check
 * passed.
 */
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.DbConnection;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill.Dtos.Validation
{
    public class AccountCredenceBillHeadValidator : ValidatorBase
    {
        /// <summary>
        /// Used only for the currency lookup through CommonAppValidator.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 分支机构校验
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        /// <summary>
        /// 经手人校验
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// 部门校验
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// The three type validators are properties rather than constructor arguments and must be
        /// assigned before Validate is called.
        /// </summary>
        public AccountCredenceBillHeadValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            var credenceBill = target as AccountCredenceBillInput;
            if (credenceBill == null)
            {
                return null;
            }

            //分支机构校验
            var stypeResultList = StypeValidator.Validate(credenceBill.SID, credenceBill.SFullName, "sid");
            if (stypeResultList.HasError())
                return stypeResultList;

            //经手人校验
            var eTypeResultList = EtypeValidator.Validate(credenceBill.EID, -1, credenceBill.EFullName,
                "eid", "经手人");
            if (eTypeResultList.HasError())
                return eTypeResultList;

            //部门校验
            var dTypeResultList = DtypeValidator.Validate(credenceBill.DID, credenceBill.DFullName, "did");
            if (dTypeResultList.HasError())
                return dTypeResultList;

            //币种校验
            var currencyResultList = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, credenceBill.CID??0, credenceBill.CFullName, -1, "cid");
            if (currencyResultList.HasError())
                return currencyResultList;

            //汇率校验
            List<ValidationResult> resultList = new List<ValidationResult>();

            // Null, zero and negative rates all fail here; example: Rate -1 fails, Rate 6.9
            // passes.
            if (credenceBill.Rate ==null || credenceBill.Rate <=0)
            {
                // This error carries only the field name and no row number, since it concerns the
                // header.
                return resultList.AddError("汇率不能为空，请确认后重试！", "rate");
            }

            return null;
        }
    }
}
