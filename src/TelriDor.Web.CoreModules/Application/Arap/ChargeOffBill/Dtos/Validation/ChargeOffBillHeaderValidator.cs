/*
 * Checks the header's reference fields through injected validators in a fixed order (SID, EID,
 * DID, BID, then ChargeOffBID) and returns the first result that has errors. Every validator
 * property used here must be set before Validate runs. When all checks pass it writes a default
 * AlertDay into the input, so this validator also changes the DTO.
 */
using System.Collections.Generic;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Btype;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill.Dtos.Validation
{
    public class ChargeOffBillHeaderValidator : ValidatorBase
    {

        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }

        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as ChargeOffBillInput;
            if (dto == null)
            {
                return null;
            }

            // Here strbr labels BID and strcllbr labels ChargeOffBID, the reverse of the variable
            // pairing in the detail validator; ChargeOffType 0 and 1 replace the default labels.
            string strbr = "转入单位";
            string strcllbr = "转出单位";
            if (dto.ChargeOffType == 0)
            {
                strbr = "应付单位";
                strcllbr = "应收单位";
            }
            if (dto.ChargeOffType == 1)
            {
                strbr = "预付单位";
                strcllbr = "预收单位";
            }

            var resultsid = StypeValidator.Validate(dto.SID, dto.SFullName, "sid");
            if (resultsid.HasError()) return resultsid;

            var resultsEid = EtypeValidator.Validate(dto.EID, -1, dto.EFullName, "eid", "经手人");
            if (resultsEid.HasError()) return resultsEid;
            var resultsDid = DtypeValidator.Validate(dto.DID, dto.DFullName, "did");
            if (resultsDid.HasError()) return resultsDid;
            var resultsBtype = BtypeValidator.Validate(dto.BID, -1, dto.BFullName, "bid", strbr,dto.BillType);
            if (resultsBtype.HasError()) return resultsBtype;

            // The same Btype validator checks ChargeOffBID, with its own field key and label.
            var resultreconcile = BtypeValidator.Validate(dto.ChargeOffBID, -1, dto.ChargeOffBFullName, "chargeoffbid", strcllbr,dto.BillType);
            if (resultreconcile.HasError()) return resultreconcile;
            // This line is reached only when no earlier check failed, so a rejected input keeps a
            // null AlertDay.
            if (dto.AlertDay== null) dto.AlertDay = 9999;

            return null;
        }

    }

}
