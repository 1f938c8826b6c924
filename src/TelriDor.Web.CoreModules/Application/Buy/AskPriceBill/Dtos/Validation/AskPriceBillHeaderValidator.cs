/*
 * Checks the header of an AskPriceBillInput by calling the injected validators in a fixed order:
 * storage, dealing unit, settlement unit, handler, department, then the database currency check.
 * It returns the first result list that holds an error. If none does, it checks the validity dates
 * and returns null when they pass, which is also the result for a target of any other type. The
 * six validator properties are not set by the constructor and must be assigned before Validate is
 * called.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos.Validation
{
    /// <summary>
    /// 单据验证器
    /// </summary>
    public class AskPriceBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Used only by the currency check.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }

        public AskPriceBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 验证.
        /// </summary>
        /// <param name="target">目标.</param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            AskPriceBillInput input = target as AskPriceBillInput;
            // Null is returned here just as it is when validation passes.
            if (input == null) return null;

            List<ValidationResult> results;
            // The checks run in order and return as soon as one has an error, so only the first
            // failing header field is reported.
            results = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (results.HasError()) return results;

            // DealBID and BID go through the same validator. The display label and the field key
            // tell the two errors apart.
            results = BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位", default(BillType));
            if (results.HasError()) return results;

            results = BtypeValidator.Validate(input.BID, -1, input.BFullName, "bid", "结算单位", default(BillType));
            if (results.HasError()) return results;

            results = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (results.HasError()) return results;

            results = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (results.HasError()) return results;

            // A null CID is passed as 0.
            results = CommonAppValidator.CheckCurrencyalidate(this._dbConnectionFactory, input.CID ?? 0, input.CFullName, -1, "cid");
            if (results.HasError()) return results;


            // A fresh list keeps the date error apart from the lists returned by the validators
            // above.
            results = new List<ValidationResult>();
            // The dates are compared only when both are set, and equal dates pass.
            if (input.StartDate != null && input.EndDate != null && input.StartDate > input.EndDate)
            {
                return results.AddError("生效日期不能在失效日期之后！", "startdate");
            }

            // Null tells the caller that the header passed.
            return null;
        }
    }
}
