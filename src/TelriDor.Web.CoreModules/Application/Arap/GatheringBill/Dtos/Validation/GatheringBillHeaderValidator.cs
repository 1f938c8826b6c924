/*
 * Checks the header of a receipt bill and returns the first error as a list, or null when all
 * checks pass. A bill code is required unless the bill is a draft. When an existing bill is in the
 * audit state 6, its department is compared with the one stored in Bill_ARAPIndex. After that, the
 * store, dealing unit, settlement unit, handler, department and currency are checked in turn. The
 * injected validators must be assigned before Validate is called.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Common.Validation;

namespace TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos.Validation
{
    public class GatheringBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; } 
        public GatheringBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public override List<ValidationResult> Validate(object target)
        {
            var input = target as GatheringBillInput;
            if (input == null)
            {
                return null;
            }
            var result = new List<ValidationResult>();
            if (string.IsNullOrEmpty(input.BillCode) && !input.Draft)
            {
                return result.AddError("单据编号不能为空，请确认后重试！", "billcode");
            }
            //修改时校验待审核单据不允许修改部门
            if (input.BillNumberId > 0 && input.IfAudit == 6)
            {
                // Reads the stored department for this bill number and type, so that a resubmitted
                // bill awaiting audit cannot switch department.
                using (var db = _dbConnectionFactory.Create())
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@billnumberid", input.BillNumberId);
                    parameter.Add("@billtype", (int)input.BillType);
                    var did = db.QueryFirstOrDefault<int>("select DID FROM Bill_ARAPIndex where billnumberid=@billnumberid and billtype=@billtype", parameter);
                    if (did != input.DID)
                    {
                        return result.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                    }
                }
            }
            // Each lookup validator is called in order, and the first one with an error ends
            // validation. A later field is never checked while an earlier one is failing.
            var result1 = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (result1.HasError()) return result1;
            // The same BtypeValidator checks both the dealing unit and the settlement unit, each
            // with its own column key and label.
            var resultb = BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位");
            if (resultb.HasError()) return resultb;
            var resultBid = BtypeValidator.Validate(input.BID, -1, input.BFullName, "bid", "结算单位");
            if (resultBid.HasError()) return resultBid;
            var result3 = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (result3.HasError()) return result3;
            var result4 = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (result4.HasError()) return result4;
            // A missing currency id is passed on as 0.
            var result5 = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, input.CID == null ? 0 : input.CID.Value, input.CFullName, -1, "cid");
            if (result5.HasError()) return result5;
            return null;
        }
    }
}
