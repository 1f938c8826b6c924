/*
 * Validates a purchase quality-check bill input in four stages: header fields, the main detail
 * grid, the failed-goods handling grid and the inspection-item grid. Validate runs the stages in
 * that order and returns as soon as a stage reports an error, and each stage returns on its first
 * failing rule. Header and detail checks open their own database context from the injected
 * factory, and the checks on referenced entities are delegated to the injected type validators.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Repository;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos.Validation
{
    public class BuyQCBillValidator : ValidatorBase
    {
        /// <summary>
        /// Supplies a fresh database context to each stage that needs one; each context is disposed
        /// by its using block.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// These validators are not set by the constructor and must be assigned before Validate
        /// runs, since ValidateIndex and ValidateDetail call them without a null check.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }
        public IBillPTypeValidator PTypeValidator { get; set; }

        public BuyQCBillValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Casts target with as, so an input of another type reaches the stages as null. When every
        /// stage passes the method returns null rather than an empty list.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var input = target as BuyQCBillInput;
            var errors = ValidateIndex(input);
            if (errors.HasError()) return errors;

            errors = ValidateDetail(input);
            if (errors.HasError()) return errors;

            errors = ValidateQCFailDetail(input);
            if (errors.HasError()) return errors;
            errors = ValidateQCItemsDetail(input);
            if (errors.HasError()) return errors;

            return null;
        }
        /// <summary>
        /// 验证索引列
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        List<ValidationResult> ValidateIndex(BuyQCBillInput input)
        {
            if (input == null)
            {
                return null;
            }

            var list = new List<ValidationResult>();

            // The department check runs only for an existing bill (BillNumberID above 0) whose
            // IfAudit equals 6. It reads the DID stored for the same bill number and bill type in
            // Bill_BuyPQIndex and rejects the input if its DID differs.
            if (input.BillNumberID > 0 && input.IfAudit == 6)
            {
                using (var db = _dbConnectionFactory.Create())
                {
                    //判定修正单是否在审核状态
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@billnumberid", input.BillNumberID);
                    p.Add("@billtype", (int)input.BillType);
                    int did = db.QueryFirstOrDefault<int>("select DID FROM Bill_BuyPQIndex where billnumberid=@billnumberid and billtype=@billtype", p);
                    if (did != input.DID)
                    {
                        return list.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                    }
                }
            }

            // Each header reference is checked in turn, and the first validator that reports an
            // error ends the stage. The -1 passed to the E and B checks is forwarded unchanged.
            var errors = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (errors.HasError()) return errors;

            errors = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (errors.HasError()) return errors;

            errors = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (errors.HasError()) return errors;

            errors = BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位");
            if (errors.HasError()) return errors;


            return list;
        }

        /// <summary>
        /// 验证表格明细行
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        List<ValidationResult> ValidateDetail(BuyQCBillInput input)
        {
            var list = new List<ValidationResult>();

            var details = input.Details;
            // A missing or empty detail grid is reported against row 1 of the usercode column,
            // since there is no real row to point at.
            if (details == null || details.Count == 0)
            {
                return list.AddError("请引入质检商品！", 1, "usercode");
            }
            // Each rule below finds a violation with Any, then locates the first offending row
            // with FirstOrDefault using the same predicate and reports it one-based as __RowIndex
            // + 1 (index 0 shows as row 1). Both predicates must stay identical, or FirstOrDefault
            // could return null.
            if (details.Any(a => a.PQReachQty <= 0))
            {
                return list.AddError("送检数量必须填写大于0的自然数！", details.FirstOrDefault(a => a.PQReachQty <= 0).__RowIndex + 1, "pqreachqty");
            }
            if (details.Any(a => a.Qty <= 0))
            {
                return list.AddError("质检数量必须填写大于0的自然数！", details.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qty");
            }
            if (details.Any(a => a.QualifiedQty == 0 && a.FailQty == 0))
            {
                return list.AddError("合格数量、不合格数量，不能同时为空 或 0，必须填写大于0的自然数！", details.FirstOrDefault(a => a.QualifiedQty == 0 && a.FailQty == 0).__RowIndex + 1, "qualifiedqty");
            }
            // The inspected quantity must split exactly into qualified plus failed. Qty 10 with
            // QualifiedQty 7 and FailQty 3 passes, while FailQty 2 gives 9 and is rejected on the
            // qty column.
            if (details.Any(a => a.Qty != a.QualifiedQty + a.FailQty))
            {
                return list.AddError("质检数量必须等于合格数量+不合格数量！", details.FirstOrDefault(a => a.Qty != a.QualifiedQty + a.FailQty).__RowIndex + 1, "qty");
            }
            // A row with a failed quantity needs at least one handling row in QCFailDetails that
            // shares its RelativeRowID. This check reads QCFailDetails without a null check.
            if (details.Any(a => a.FailQty > 0 && !input.QCFailDetails.Any(b => b.RelativeRowID == a.RelativeRowID)))
            {
                return list.AddError("不合格数量不为0，处理方案则必须有对应的“拒收 或 让步接收”！", details.FirstOrDefault(a => a.FailQty > 0 && !input.QCFailDetails.Any(b => b.RelativeRowID == a.RelativeRowID)).__RowIndex + 1, "failqty");
            }
            if (details.Any(a => a.Qty < a.QualifiedQty))
            {
                return list.AddError("质检数量必须大于合格数量！", details.FirstOrDefault(a => a.Qty < a.QualifiedQty).__RowIndex + 1, "qty");
            }
            // The inspected quantity may equal but not exceed the delivered quantity: PQReachQty
            // 10 with Qty 10 passes, while Qty 11 fails.
            if (details.Any(a => a.PQReachQty < a.Qty))
            {
                return list.AddError("质检数量必须小于送检数量！", details.FirstOrDefault(a => a.PQReachQty < a.Qty).__RowIndex + 1, "qty");
            }
            // Handling rows are summed per RelativeRowID. A detail with PQReachQty 10 and handling
            // rows of 6 and 5 fails, because 11 exceeds 10.
            if (details.Any(a => a.PQReachQty < input.QCFailDetails.Where(b => a.RelativeRowID == b.RelativeRowID).Sum(b => b.Qty)))
            {
                return list.AddError("送检数量不能小于不合格处理数量！", details.FirstOrDefault(a => a.PQReachQty < input.QCFailDetails.Where(b => a.RelativeRowID == b.RelativeRowID).Sum(b => b.Qty)).__RowIndex + 1, "pqreachqty");
            }
            using (var db = _dbConnectionFactory.Create())
            {
                // Product checks run only after all quantity rules pass. They receive one entity
                // per detail row carrying its one-based row and the usercode field, so product
                // errors point at the same grid cells. CostPrice is passed as null, and the bill
                // type, the Draft flag and 1 are forwarded unchanged.
                var pErrors = PTypeValidator.Validate(db, (int)input.BillType, input.Details.Select(a => new ListPtypeValidationEntity() { PID = a.PID, Name = a.FullName, Order = a.__RowIndex + 1, Field = "usercode", PidCosting = a.CostingMethod, CostPrice = null }).ToList(), input.Draft, 1);
                if (pErrors.HasError()) return pErrors;
            }
            return list;
        }

        /// <summary>
        /// 验证表格明细行
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        List<ValidationResult> ValidateQCFailDetail(BuyQCBillInput input)
        {
            // Errors from this stage carry this grid id, so they target the handling grid rather
            // than the main detail grid.
            var gid = "grid_qcfailbill";
            var list = new List<ValidationResult>();

            var details = input.QCFailDetails;
            // The else-if chain reports only the first rule that any row breaks, checked in this
            // order: non-positive quantity, then FailType 1 without a discount, then a negative
            // discount.
            if (details.Any(a => a.Qty <= 0))
            {
                return list.AddErrorWithGrid("不合格数量必须填写大于0的自然数！", gid, details.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qty");
            }
            else if (details.Any(item => !item.Discount.HasValue && item.FailType == 1))
            {
                return list.AddErrorWithGrid("让步接收商品，必须填写扣率！", gid, details.FirstOrDefault(item => !item.Discount.HasValue && item.FailType == 1).__RowIndex + 1, "discount");
            }
            else if (details.Any(item => (item.Discount < 0 && item.Discount.HasValue)))
            {
                return list.AddErrorWithGrid("未正确填写扣率，且系统要求大于等于0！", gid, details.FirstOrDefault(item => (item.Discount < 0 && item.Discount.HasValue)).__RowIndex + 1, "discount");
            }


            return list;
        }
        /// <summary>
        /// 验证质检项明细行
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        List<ValidationResult> ValidateQCItemsDetail(BuyQCBillInput input)
        {
            // Row errors here point at grid_qcitems, and a non-positive Qty is reported under the
            // qualifiedqty column rather than qty.
            var gid = "grid_qcitems";
            var list = new List<ValidationResult>();

            var details = input.QCItemsDetails;

            if (details.Any(a => a.Qty <= 0))
            {
                return list.AddErrorWithGrid("质检合计数量必须填写大于0的自然数！", gid, details.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qualifiedqty");
            }

            return list;
        }
    }
}
