/*
 * Validates a SelfMadeQCBill_SaveDto before it is saved, returning the first problem found.
 * Validate runs four stages in a fixed order: header parties, then main detail rows, then
 * fail-handling rows, then QC item rows. It stops at the first stage that reports an error. Header
 * and product checks are handed to the Stype, Etype, Dtype, Wtype and PType validators. The
 * remaining checks are in-memory rules on row quantities, and only the product check opens a
 * database context from the factory.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQC
{
    public class SelfMadeQCDtoValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// These validators are settable properties, not constructor arguments, so each must be
        /// assigned before Validate runs; ValidateIndex and ValidateDetail call them without null
        /// checks.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillWtypeValidator WtypeValidator { get; set; }

        public IBillPTypeValidator PTypeValidator { get; set; }

        public SelfMadeQCDtoValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// When every stage passes this returns null rather than an empty list. Otherwise it
        /// returns the result list of the first stage that failed.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            SelfMadeQCBill_SaveDto dto = target as SelfMadeQCBill_SaveDto;
            List<ValidationResult> vr = ValidateIndex(dto);
            if (vr.HasError())
                return vr;
            vr = ValidateDetail(dto);
            if (vr.HasError())
                return vr;
            vr = ValidateQCFailDetail(dto);
            if (vr.HasError())
                return vr;
            vr = ValidateQCItemsDetail(dto);
            if (vr.HasError())
                return vr;
            else
                return null;
        }

        /// <summary>
        /// Each party validator runs in turn, and the first one with an error has its own list
        /// returned. vr is never filled, so a pass returns an empty list.
        /// </summary>
        private List<ValidationResult> ValidateIndex(SelfMadeQCBill_SaveDto input)
        {
            if (input == null)
                return null;
            List<ValidationResult> vr = new List<ValidationResult>();

            // The warehouse check below (WtypeValidator) is given input.SID along with the WID, so it is
            // validated against the same party as this check.
            List<ValidationResult> svr = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (svr.HasError())
                return svr;
            List<ValidationResult> evr = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (evr.HasError())
                return evr;
            List<ValidationResult> dvr = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (dvr.HasError())
                return dvr;
            List<ValidationResult> filisvr = WtypeValidator.Validate(input.WID, input.WFullName, input.SID);
            if (filisvr.HasError())
                return filisvr;

            return vr;
        }

        /// <summary>
        /// Rules run in a fixed order and the first failing rule wins. The reported row is the
        /// first offending row's __RowIndex plus one, so index 0 is reported as row 1.
        /// </summary>
        private List<ValidationResult> ValidateDetail(SelfMadeQCBill_SaveDto input)
        {
            List<ValidationResult> vr = new List<ValidationResult>();

            var details = input.Details;
            // A missing or empty detail list is reported against row 1 and the usercode column.
            if (details == null || details.Count == 0)
                return vr.AddError("请引入质检商品！", 1, "usercode");
            if (details.Any(a => a.PQReachQty <= 0))
                return vr.AddError("送检数量必须填写大于0的自然数！", details.FirstOrDefault(a => a.PQReachQty <= 0).__RowIndex + 1, "pqreachqty");
            if (details.Any(a => a.Qty <= 0))
                return vr.AddError("质检数量必须填写大于0的自然数！", details.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qty");

            if (details.Any(a => a.QualifiedQty == 0 && a.FailQty == 0))
                return vr.AddError("合格数量、不合格数量，不能同时为空 或 0，必须填写大于0的自然数！", details.FirstOrDefault(a => a.QualifiedQty == 0 && a.FailQty == 0).__RowIndex + 1, "qualifiedqty");
            // Example: Qty 10 with QualifiedQty 7 and FailQty 3 passes, while QualifiedQty 7 with
            // FailQty 2 fails here.
            if (details.Any(a => a.Qty != (a.QualifiedQty + a.FailQty)))
                return vr.AddError("质检数量必须等于合格数量+不合格数量！", details.FirstOrDefault(a => a.Qty != (a.QualifiedQty + a.FailQty)).__RowIndex + 1, "qty");
            // Detail rows are matched to fail-handling rows by RelativeRowID. A row with FailQty 3
            // needs at least one QCFailDetails row sharing its RelativeRowID.
            if (details.Any(a => a.FailQty > 0
                && !input.QCFailDetails.Any(b => b.RelativeRowID == a.RelativeRowID)))
                return vr.AddError("不合格数量不为0，处理方案则必须有对应的“拒收 或 让步接收”！", details.FirstOrDefault(a => a.FailQty > 0
                && !input.QCFailDetails.Any(b => b.RelativeRowID == a.RelativeRowID)).__RowIndex + 1, "failqty");

            if (details.Any(a => a.Qty < a.QualifiedQty))
                return vr.AddError("质检数量必须大于合格数量！", details.FirstOrDefault(a => a.Qty < a.QualifiedQty).__RowIndex + 1, "qty");
            if (details.Any(a => a.PQReachQty < a.Qty))
                return vr.AddError("质检数量必须小于送检数量！", details.FirstOrDefault(a => a.PQReachQty < a.Qty).__RowIndex + 1, "qty");

            // Fail-handling quantities are summed per RelativeRowID. With PQReachQty 12, fail rows
            // of 5 and 4 (sum 9) pass, while 8 and 6 (sum 14) fail.
            if (details.Any(a => a.PQReachQty < input.QCFailDetails.Where(b => a.RelativeRowID == b.RelativeRowID).Sum(b => b.Qty)))
                return vr.AddError("送检数量不能小于不合格处理数量！", details.FirstOrDefault(a => a.PQReachQty < input.QCFailDetails.Where(b => a.RelativeRowID == b.RelativeRowID).Sum(b => b.Qty)).__RowIndex + 1, "pqreachqty");

            // The context is opened only after every in-memory rule has passed. It is disposed on
            // leaving the block, including on the early return.
            using (IDbContext DB = _dbConnectionFactory.Create())
            {
                // Each detail row becomes a ListPtypeValidationEntity carrying its 1-based row
                // number and the usercode field. This way, product errors point at the same cell
                // that the earlier checks use.
                var pvr = PTypeValidator.Validate(DB, (int)input.BillType, input.Details.Select(a => new ListPtypeValidationEntity
                {
                    PID = a.PID,
                    Name = a.FullName,
                    Order = a.__RowIndex + 1,
                    Field = "usercode",
                    PidCosting = a.CostingMethod,
                    CostPrice = null
                }).ToList(), input.Draft, 1);
                if (pvr.HasError())
                    return pvr;
            }
            return vr;
        }

        /// <summary>
        /// Errors here name the grid_qcfailbill grid, so row numbers refer to the fail-handling
        /// grid rather than the main details.
        /// </summary>
        private List<ValidationResult> ValidateQCFailDetail(SelfMadeQCBill_SaveDto input)
        {
            string gridkey = "grid_qcfailbill";
            List<ValidationResult> vr = new List<ValidationResult>();

            var details = input.QCFailDetails;
            if (details.Any(a => a.Qty <= 0))
                return vr.AddErrorWithGrid("不合格数量必须填写大于0的自然数！", gridkey, details.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qty");
            // Rows with FailType 1 must carry a Discount; other fail types may leave it null.
            if (details.Any(item => !item.Discount.HasValue && item.FailType == 1))
                return vr.AddErrorWithGrid("让步接收商品，必须填写扣率！", gridkey, details.FirstOrDefault(item => !item.Discount.HasValue && item.FailType == 1).__RowIndex + 1, "discount");
            // A null Discount passes this rule and so does zero; only a present negative value
            // fails.
            if (details.Any(item => item.Discount < 0 && item.Discount != null))
                return vr.AddErrorWithGrid("未正确填写扣率，且系统要求大于等于0！", gridkey, details.FirstOrDefault(item => item.Discount < 0 && item.Discount != null).__RowIndex + 1, "discount");

            return vr;
        }

        /// <summary>
        /// Only checks that each QC item row has a positive Qty, reporting the first failure on the
        /// qualifiedqty column of grid_qcitems.
        /// </summary>
        private List<ValidationResult> ValidateQCItemsDetail(SelfMadeQCBill_SaveDto input)
        {
            string gridkey = "grid_qcitems";
            List<ValidationResult> vr = new List<ValidationResult>();

            var details = input.QCItemsDetails;
            if (details.Any(a => a.Qty <= 0))
                return vr.AddErrorWithGrid("质检合计数量必须填写大于0的自然数！", gridkey, details.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qualifiedqty");

            return vr;
        }
    }
}
