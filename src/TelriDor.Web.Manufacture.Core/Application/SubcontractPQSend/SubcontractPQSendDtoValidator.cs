/*
 * Validates a subcontract inspection-send bill before it is saved, checking header fields first
 * and then the detail lines. Validate runs ValidateIndex and then ValidateDetail, and stops at the
 * first stage that reports an error. The header stage compares the department with the stored bill
 * in some cases, then runs the injected bill-type validators in a fixed order. The detail stage
 * checks quantities and then passes every line to the product validator.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos.Save;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend
{
    internal class  SubcontractPQSendDtoValidator : ValidatorBase
    {
        /// <summary>
        /// Each database check opens its own context from this factory and disposes it with a using
        /// block.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// None of the validator properties are set by the constructor, and each is dereferenced,
        /// so all must be assigned before Validate runs.
        /// </summary>
        public Web.CommonModules.Validation.Stype.IBillStypeValidator StypeValidator { get; set; }
        public Web.CommonModules.Validation.Etype.IBillETypeValidator EtypeValidator { get; set; }
        public Web.CommonModules.Validation.Dtype.IBillDTypeValidator DtypeValidator { get; set; }
        public Web.CommonModules.Validation.Btype.IBillBTypeValidator BtypeValidator { get; set; }
        public Web.CommonModules.Validation.Ptype.IBillPTypeValidator PTypeValidator { get; set; }

        public SubcontractPQSendDtoValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// Returns the first stage's error list if it has errors, and null rather than an empty
        /// list when both stages pass.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var input = target as SubcontractPQSendBill_SaveDto;
            List<ValidationResult> res = ValidateIndex(input);
            if (res.HasError())
            {
                return res;
            }
            res = ValidateDetail(input);
            if (res.HasError())
            {
                return res;
            }
            return null;
        }

        private List<ValidationResult> ValidateIndex(SubcontractPQSendBill_SaveDto input)
        {
            if (input == null)
            {
                return null;
            }
            List<ValidationResult> errlist = new List<ValidationResult>();

            // Only a bill that already has an ID and whose IfAudit equals 6 gets its department
            // compared with the stored header row.
            if (input.BillNumberID > 0 && input.IfAudit == (sbyte)6)
            {
                using (IDbContext db = _dbConnectionFactory.Create())
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@billnumberid", input.BillNumberID);
                    dbParameters.Add("@billtype", (int)input.BillType);
                    var v = db.QueryFirstOrDefault<int>(@"select DID FROM Bill_SubcontractPQIndex where billnumberid=@billnumberid and billtype=@billtype", dbParameters);
                    // If no row matches, QueryFirstOrDefault<int> yields 0, so any nonzero input
                    // DID fails this check.
                    if (v != input.DID)
                    {
                        return errlist.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                    }
                }
            }
            #region 
            // The checks run in this order and return at the first failure, so a bad SID hides any
            // later EID, DID or DealBID error.
            List<ValidationResult> res = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (res.HasError())
            {
                return res;
            }
           
            //经手人
            res = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (res.HasError())
            {
                return res;
            }
            //部门
            res = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (res.HasError())
            {
                return res;
            }
            //往来单位
            res = BtypeValidator.Validate(input.DealBID,-1, input.DealBName, "dealbid", "委外加工单位");
            if (res.HasError())
            {
                return res;
            }
            #endregion

            return errlist;
        }
        /// <summary>
        /// Reads input.Details without a null check on input.
        /// </summary>
        private List<ValidationResult> ValidateDetail(SubcontractPQSendBill_SaveDto input)
        {
            List<ValidationResult> errlist = new List<ValidationResult>();
  
            var details = input.Details;
            if (details == null || details.Count == 0)
            {
                return errlist.AddError("请引入送检商品！", 1, "usercode");
            }
            //全部明细验证，明细必填验证
            if (details.Any(a => a.Qty <= 0))
            {
                // Reports the first line whose Qty is zero or negative, with its row number as
                // __RowIndex + 1, so index 0 is reported as row 1.
                return errlist.AddError("送检数量必须填写大于0的自然数！", details.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qty");
            }
            //商品验证
            using (IDbContext db = _dbConnectionFactory.Create())
            {
                // Maps each line to a validation entity tagged with field usercode and the same
                // one-based row, and passes the bill type and Draft flag along.
                var res = PTypeValidator.Validate(db, (int)input.BillType, input.Details.Select(a =>
                new Web.CommonModules.Validation.Ptype.ListPtypeValidationEntity()
                {
                    PID = a.PID,
                    Name = a.FullName,
                    Order = a.__RowIndex + 1,
                    Field = "usercode",
                    PidCosting = a.CostingMethod,
                    CostPrice = null
                }).ToList(), input.Draft,1);
                if (res.HasError())
                {
                    return res;
                }
            }
            
            return errlist;
        }

    }
}
