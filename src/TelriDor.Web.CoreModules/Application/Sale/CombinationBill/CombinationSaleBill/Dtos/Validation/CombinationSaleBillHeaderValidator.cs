/*
 * Validates the header of a combination sale bill by calling the injected reference validators in
 * a fixed order. It returns the first result list for which HasError is true, so later checks do
 * not run after a failure. Once references and accounts pass, it sums the lines' NTaxTotal. For
 * opening bills only, it then rejects a settled or charged-off amount above that sum. A null
 * return means no error, and is also returned when the target is not a CombinationSaleBillInput.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CoreModules.Application.Common.Validation;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos.Validation
{
    public class CombinationSaleBillHeaderValidator: ValidatorBase
    {
        public IBillStockValidator StockValidator { get; set; } 

        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public IBillATypeValidator AtypeValidator { get; set; }

        /// <summary>
        /// Used here only by CheckStypeAccount, which checks the account list against the SID (null
        /// treated as 0).
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public CombinationSaleBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            CombinationSaleBillInput input = target as CombinationSaleBillInput;
            if (input == null)
                return null;
            List<ValidationResult> result = StypeValidator.Validate(input.SID,input.SFullName, "sid");
            if (result.HasError())
                return result;
            result = BtypeValidator.Validate(input.DealBID, -1, input.DealBName,"dealbid","往来单位");
            if (result.HasError())
                return result;
            result = BtypeValidator.Validate(input.BID, -1,input.BFullName, "bid", "结算单位");
            if (result.HasError())
                return result;
            result = StockValidator.Validate(input.KOutID, input.SID, -1, input.KOutFullName, "koutid", "出库仓库");
            if (result.HasError())
                return result;
            result = EtypeValidator.Validate(input.EID,-1, input.EFullName, "eid", "经手人");
            if (result.HasError())
                return result;
            result = DtypeValidator.Validate(input.DID,input.DFullName, "did");
            if (result.HasError())
                return result;
            result = CommonAppValidator.CheckStypeAccount(_dbConnectionFactory, input.SID ?? 0, input.MultAType, input.SFullName, "aid");
            if (result.HasError())
                return result;
            // Each entry in MultAType is validated on its own; a null or empty list skips this
            // step.
            if (input.MultAType!=null && input.MultAType.Count>0)
            {
                foreach (var obj in input.MultAType)
                {
                    result = AtypeValidator.Validate(obj.AID, obj.AFullName, "aid");
                    if (result.HasError())
                        return result;
                }
            }
            List<ValidationResult> results = new List<ValidationResult>();
            decimal detailTotal = 0;
            // A null NTaxTotal counts as 0. For example, lines of 60 and 40 give 100, so an
            // opening bill with NCompleteTotal 120 fails on ncompletetotal.
            foreach (CombinationSaleBillDetailInput detail in input.Details)
            {
                detailTotal = detailTotal + (detail.NTaxTotal != null ? Convert.ToDecimal(detail.NTaxTotal) : 0);
            }
            if (input.IsIni && input.NCompleteTotal != null && input.NCompleteTotal > detailTotal)
            {
                return results.AddError("已结算原币金额不能大于总金额！","ncompletetotal");
            }
            // Checked after the settled amount, so when both exceed the total only the
            // ncompletetotal error is returned.
            if (input.IsIni && input.NChargeOffTotal != null && input.NChargeOffTotal > detailTotal)
            {
                return results.AddError("已核销金额不能大于总金额！","nchargeofftotal");
            }
            return null;
        }
    }
}
