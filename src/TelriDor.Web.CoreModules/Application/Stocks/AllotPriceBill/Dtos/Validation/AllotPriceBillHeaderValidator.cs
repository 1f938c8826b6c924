/*
 * Checks an AllotPriceBillInput header by running StypeValidator, StockValidator for the outbound
 * stock, StockValidator for the inbound stock, EtypeValidator and DtypeValidator in that order. It
 * returns the first result list that has an error. Only when all of these pass does it reject
 * equal KOutID and KInID. A null return means no errors.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;


namespace TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos.Validation
{
    public class AllotPriceBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// Property-injected, and Validate calls each of these without a null check, so all four
        /// must be set.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }

        public AllotPriceBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            AllotPriceBillInput billInput = target as AllotPriceBillInput;
            // Any other target type yields null, which reads as no errors.
            if (billInput == null) return null;

            var results = StypeValidator.Validate(billInput.SID, billInput.SFullName, "sid");
            if (results.HasError()) return results;

            results = StockValidator.Validate(billInput.KOutID, billInput.SID, -1, billInput.KOutFullName, "koutid", "出库仓库", billInput.BillType);
            if (results.HasError()) return results;

            results = StockValidator.Validate(billInput.KInID, billInput.SID, -1, billInput.KInFullName, "kinid", "入库仓库", billInput.BillType);
            if (results.HasError()) return results;

            results = EtypeValidator.Validate(billInput.EID, -1, billInput.EFullName, "eid", "经手人");
            if (results.HasError()) return results;

            results = DtypeValidator.Validate(billInput.DID, billInput.DFullName, "did");
            if (results.HasError()) return results;

            // Checked last, after each stock has been validated on its own, and the error is
            // reported against the koutid field.
            if (billInput.KOutID == billInput.KInID)
            {
                var vResult = new List<ValidationResult>();
                return vResult.AddError("出货仓库和入货仓库不能相同", "koutid");
            }

            return null;
        }       
    }
}
