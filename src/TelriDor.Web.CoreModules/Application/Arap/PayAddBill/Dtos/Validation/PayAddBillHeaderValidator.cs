/*
 * Checks the header of a PayAddBillInput by calling lookup validators for branch, handler and
 * department, then a currency check, in that order. It returns the first error list that has
 * errors. It returns null when all checks pass or when the target is not a PayAddBillInput.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos.Validation
{
    public class PayAddBillHeaderValidator: ValidatorBase
    {
        #region 验证方法
        public IDbContextFactory _dbConnectionFactory;
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        /// <summary>
        /// These validators are settable properties, not constructor arguments. StypeValidator,
        /// EtypeValidator and DtypeValidator must be assigned before Validate runs, because
        /// Validate calls them directly.
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }
        public PayAddBillHeaderValidator(IDbContextFactory dbConnectionFactory) 
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public override List<ValidationResult> Validate(object target)
        {
            PayAddBillInput input = target as PayAddBillInput;
            if (input == null) return null;

           

            //分支机构
            var result = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (result.HasError()) return result;
            //经手人
            result = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (result.HasError()) return result;
            //部门
            result = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (result.HasError()) return result;
            //结算币别
            result = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, input.CID ?? 0, input.CFullName, -1, "cid");
            // The currency check receives CID ?? 0, so a null currency reaches it as 0; its result
            // is handled like the others.
            if (result.HasError()) return result;
          

            // To the caller, null rather than an empty list means success.
            return null;
        }

        #endregion
    }
}
