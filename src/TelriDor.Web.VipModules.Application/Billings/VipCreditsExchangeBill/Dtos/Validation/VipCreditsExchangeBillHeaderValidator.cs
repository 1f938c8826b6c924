/*
 * Runs the header reference checks of a member credits exchange bill in a fixed order: Stype on
 * SID, Btype on DealBID and then BID, stock on KID, Etype on EID, and Dtype on DID. It returns the
 * first result set that has an error. It returns null when all checks pass or when the target is
 * not a VipCreditsExchangeBillInput. Each check gets the id, its display name and a lower-case
 * field key, so an error can point at the matching input field. The validator properties are used
 * without null checks and must be set before Validate is called.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;

namespace TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill.Dtos.Validation
{
    /// <summary>
    /// 会员积分兑换单 - 表头验证器
    /// </summary>
    public class VipCreditsExchangeBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Kept from the constructor; no check in this class reads it.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public IBillStockValidator StockValidator { get; set; }

        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }


        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public IBillATypeValidator AtypeValidator { get; set; }

        public VipCreditsExchangeBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 表单验证
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            VipCreditsExchangeBillInput entity = target as VipCreditsExchangeBillInput;
            if (entity == null)
            {
                // Null, the same value as a pass, is returned for any other target type.
                return null;
            }

            List<ValidationResult> validationResults = this.StypeValidator.Validate(entity.SID, entity.SFullName, "sid");
            if (validationResults.HasError())
            {
                return validationResults;
            }

            // DealBID and BID both go through BtypeValidator, told apart only by the field key and
            // label passed in.
            validationResults = this.BtypeValidator.Validate(entity.DealBID, -1, entity.DealBName, "dealbid", "往来单位");
            if (validationResults.HasError())
            {
                return validationResults;
            }

            validationResults = this.BtypeValidator.Validate(entity.BID, -1, entity.BFullName, "bid", "结算单位");
            if (validationResults.HasError())
            {
                return validationResults;
            }

            // The header stock is checked against the bill's SID, with -1 where the detail
            // validator passes a row number.
            validationResults = this.StockValidator.Validate(entity.KID, entity.SID, -1, entity.KFullName, "kid", "出库仓库");
            if (validationResults.HasError())
            {
                return validationResults;
            }

            validationResults = this.EtypeValidator.Validate(entity.EID, -1, entity.EFullName, "eid", "经手人");

            if (validationResults.HasError())
            {
                return validationResults;
            }

            validationResults = this.DtypeValidator.Validate(entity.DID, entity.DFullName, "did");

            if (validationResults.HasError())
            {
                return validationResults;
            }


            // Reached only when all six checks report no error.
            return null;
        }
    }
}
