/*
 * Checks the header fields of a sale invoice bill before it is saved. Validate casts the target to
 * SaleInvoiceBillInput and passes the SID, DealBID, BID, EID and DID values, with their display
 * names and field keys, to the injected validators in that order. It returns the first result that
 * has an error. Null means every check passed or the target was of another type.
 */
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Arap.SaleInvoiceBill.Dtos.Validation
{
    /// <summary>
    /// 单据-表头验证
    /// </summary>
    public class SaleInvoiceBillHeaderValidator : ValidatorBase
    {

        /// <summary>
        /// Validate calls the Stype, Btype, Etype and Dtype validators without a null check, so
        /// these must be assigned before validation runs.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }

        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            var input = target as SaleInvoiceBillInput;
            if (input == null)
            {
                return null;
            }

            var result = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            //开单部门
            var stypeCheck = this.StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (stypeCheck.HasError()) return stypeCheck;
            //往来单位
            var dealbidCheck = this.BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位");
            if (dealbidCheck.HasError()) return dealbidCheck;
            //结算单位
            var bidcheck = this.BtypeValidator.Validate(input.BID, -1, input.BFullName, "bid", "结算单位");
            if (bidcheck.HasError()) return bidcheck;
            //经手人
            var etypeCheck = this.EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (etypeCheck.HasError()) return etypeCheck;
            //事由
            var dtypeCheck = this.DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (dtypeCheck.HasError()) return dtypeCheck;

            return null;
        }
    }
}
