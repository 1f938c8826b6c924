/*
 * Validates the header of a pre-settlement bill input: bill code, branch, dealing unit, settlement
 * unit, handler, department and currency. The checks run in a fixed order, and the first failing
 * result is returned as is; null means the header passed. Before checking, it may overwrite BID on
 * the input itself, so callers see that change even when validation fails.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos.Validation
{
    public class PreSettleBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }

        public PreSettleBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public override List<ValidationResult> Validate(object target)
        {
            #region 非空校验
            var input = target as PreSettleBillInput;
            if (input == null)
            {
                return null;
            }
            // When third-party pay is off, whatever BID the caller sent is replaced by DealBID,
            // and this has to happen before the BID check below.
            if (!TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay)
            {
                input.BID = input.DealBID;
            }
            // Drafts may be saved without a bill code; any non-draft with a null or empty code
            // fails here, before any lookup runs.
            if (string.IsNullOrEmpty(input.BillCode) && !input.Draft)
            {
                var errors = new List<ValidationResult>();
                return errors.AddError("单据编号不能为空，请确认后重试！", "billcode");
            }
            
            //分支机构
            var sidvalidatorResult = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            // Each lookup returns its own result list, which is passed back unchanged so that its
            // field names reach the caller.
            if (sidvalidatorResult.HasError()) return sidvalidatorResult;
            //往来单位DealBID
            var dealbidvalidatorResult = BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位");
            if (dealbidvalidatorResult.HasError()) return dealbidvalidatorResult;
            //结算单位BID
            var bidvalidatorResult = BtypeValidator.Validate(input.BID, -1, input.BFullName, "bid", "结算单位");
            // After the copy at the top of Validate, BID matches DealBID unless third-party pay is enabled.
            if (bidvalidatorResult.HasError()) return bidvalidatorResult;
            //经手人
            var eidvalidatorResult = EtypeValidator.Validate(input.EID,-1, input.EFullName, "eid", "经手人");
            if (eidvalidatorResult.HasError()) return eidvalidatorResult;
            //部门
            var didvalidatorResult = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (didvalidatorResult.HasError()) return didvalidatorResult;
            //币种
            var Cidvalidator = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, input.CID.HasValue?input.CID.Value:0, input.CFullName, -1, "cid");
            // The currency check received 0 when CID was null, so a missing currency is judged as
            // id 0.
            if (Cidvalidator.HasError()) return Cidvalidator;

            #endregion
            // Reaching here means every header check passed.
            return null;
        }

    }
}
