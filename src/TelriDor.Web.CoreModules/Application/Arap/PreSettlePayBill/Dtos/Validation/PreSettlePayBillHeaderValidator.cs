/*
 * Validates the header of an advance-payment bill input. Validate casts the target and returns
 * null for any other type. With third-party billing off, it then overwrites BID with DealBID. It
 * runs the branch, trading-party, settlement-party, handler, department and currency checks in
 * turn and returns the first result that has an error. Party checks use the injected validators;
 * the currency check goes through CommonAppValidator with the stored database factory.
 */
using TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos.Validation
{
    /// <summary>
    /// Checks the header parties and currency in a fixed order and returns the first error; null
    /// means the header passed.
    /// </summary>
    public class PreSettlePayBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Used only for the currency check, where it is passed to CommonAppValidator.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public PreSettlePayBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// The validators are set as properties, not through the constructor, and Validate calls
        /// each one without a null check, so all five must be set first.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }

        public override List<ValidationResult> Validate(object target)
        {
            var input = target as PreSettlePayBillInput;
            if (input == null)
            {
                return null;
            }

            // Runs before the settlement-party check, so with third-party billing off that check
            // sees the trading party's id, even if the name sent with it differs.
            if (!UserConfigSetting.UsedThirdPartyPay) {   //如果没有启用第三方账单,往来单位和结算单位默认一致
                // This writes to the caller's own input object, so the new BID stays after
                // validation and is what later steps see.
                input.BID = input.DealBID;
            }

            //分支机构
            var sidValidateResult = this.StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (sidValidateResult.HasError())
                return sidValidateResult;


            //往来单位
            var dealBIDValidateResult = this.BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位");
            if (dealBIDValidateResult.HasError())
                return dealBIDValidateResult;

            //结算单位
            var bidValidateResult = this.BtypeValidator.Validate(input.BID, -1, input.BFullName, "bid", "结算单位");
            if (bidValidateResult.HasError())
                return bidValidateResult;

            //经手人
            var eidValidateResult = this.EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (eidValidateResult.HasError())
                return eidValidateResult;

            //部门
            var didValidateResult = this.DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (didValidateResult.HasError())
                return didValidateResult;

            //币别
            var cidValidateResult = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, (input.CID ?? 0), input.CFullName, -1, "cid");
            // A null CID reached the check as 0, so a missing currency is reported here under the
            // "cid" key.
            if (cidValidateResult.HasError())
                return cidValidateResult;


            // Success is null, not an empty list, as with a target of another type.
            return null;
        }


    }

}
