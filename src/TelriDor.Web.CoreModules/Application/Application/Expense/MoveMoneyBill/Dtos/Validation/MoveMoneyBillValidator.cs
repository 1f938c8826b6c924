/*
 * Checks a transfer bill input and returns the first group of errors found, or null when every
 * check passes. Validate runs ValidateIndex on the header fields and then ValidateDetail on the
 * transfer-in and transfer-out grids, stopping at the first failing check. Header checks mix a
 * database lookup of the stored department, the injected type validators and a shared currency
 * check. ValidateIndex also writes a default payment term back into the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos.Validation
{
    /// <summary>
    /// 转款单类的自定义校验器
    /// </summary>
    internal class MoveMoneyBillValidator : ValidatorBase
    {
        /// <summary>
        /// Opens its own context for the department lookup and is passed to the currency check.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        public MoveMoneyBillValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// None of the four validator properties is set by the constructor, and they are used
        /// without null checks, so each must be assigned before Validate runs.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillATypeValidator AtypeValidator { get; set; }
        /// <summary>
        /// 校验方法
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            MoveMoneyBillInput input = target as MoveMoneyBillInput;
            // Header errors are reported first; detail rows are only checked once the header
            // passes.
            List<ValidationResult> validationResult = this.ValidateIndex(input);
            if (validationResult.HasError())
                return validationResult;

            validationResult = this.ValidateDetail(input);
            if (validationResult.HasError())
                return validationResult;

            // Success is signalled by null rather than an empty list.
            return null;
        }

        private List<ValidationResult> ValidateIndex(MoveMoneyBillInput input)
        {
            if (input == null)
                return null;
            var validationResult = new List<ValidationResult>();
            //待审核单据不允许变更部门
            if (input.BillNumberID > 0 && input.IfAudit == 6)
            {
                // The department stored for this bill number and type is compared with the
                // submitted one, so any change of department on such a bill is rejected.
                using (var db = _dbConnectionFactory.Create())
                {
                    var sqlparas = new SqlDbParameters();
                    sqlparas.Add("@billnumberid", input.BillNumberID);
                    sqlparas.Add("@billtype", (int)input.BillType);
                    int did = db.QueryFirstOrDefault<int>($"select DID FROM Bill_FundIndex where billnumberid=@billnumberid and billtype=@billtype", sqlparas);

                    if (did != input.DID)
                        return validationResult.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                }
            }
            //判断单据中的供应商是否存在
            var validationResultS = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            // Each check returns the sub-validator's own list on its first failure, so later
            // checks do not run.
            if (validationResultS.HasError())
                return validationResultS;
            //判断单据中的经手人是否存在
            var validationResultE = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (validationResultE.HasError())
                return validationResultE;
            //判断单据中的部门是否存在
            var validationResultD = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (validationResultD.HasError())
                return validationResultD;
            //判断单据中的汇率是否填写
            if (input.Rate == null || input.Rate == 0)
                return validationResult.AddError("汇率不能为空，请确认后重试！", "rate");
            //判断单据中的币别是否存在
            var validationResultCur = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, input.CID ?? 0, input.CFullName, -1, "cid");
            if (validationResultCur.HasError())
                return validationResultCur;

            //判断科目是否存在
            var validationResultA = AtypeValidator.Validate(input.FeeAID, input.FeeAFullName, "feeaid", 1);
            if (validationResultA.HasError())
                return validationResultA;

            //判断表体中金额合计
            decimal TotalMoneyLow = 0;//表体合计
            // This loop runs before ValidateDetail confirms Details is present, so a null Details
            // list is treated as empty here.
            foreach (var item in input.Details ?? new List<MoveMoneyBillInputDetail>())
            {
                // If NTotal is nullable, Convert.ToDecimal counts a null as 0.
                TotalMoneyLow += Convert.ToDecimal(item.NTotal);
            }
            //判断期初单是否有输入已结算原币金额、已核销金额,已核销金额不能大于单据总额
            if (input.IsIni)
            {
                // Absolute values are compared so negative bills work: with a total of -500, a
                // settled amount of -300 passes (300 ≤ 500) while 600 fails.
                if (input.NCompleteTotal != null && Math.Abs(Convert.ToDecimal(input.NCompleteTotal)) > Math.Abs(TotalMoneyLow))
                {
                    return validationResult.AddError("已结算原币金额不能大于总金额！", "ncompletetotal");
                }
                if (input.NChargeOffTotal != null && Math.Abs(Convert.ToDecimal(input.NChargeOffTotal)) > Math.Abs(TotalMoneyLow))
                {
                    return validationResult.AddError("已核销金额不能大于总金额！", "nchargeofftotal");
                }
            }
            //判断付款期限
            if (input.AlertDay == null)
            {
                // This changes the input object itself, so the caller sees 9999 after validation.
                input.AlertDay = 9999;
            }
            else if (input.AlertDay > 9999)
            {
                return validationResult.AddError("付款期限不能大于9999！", "alertday");
            }
            //费用项目为空并且费用金额不为0，提示
            if (input.FeeAID == 0 && input.OutDetails != null && input.OutDetails.Any(a => a.NFeeTotalInMoney != 0))
            {
                return validationResult.AddError("费用金额不为0时，请选择费用项目！", "feeaid");
            }

            return validationResult;
        }

        private List<ValidationResult> ValidateDetail(MoveMoneyBillInput input)
        {
            var validationResult = new List<ValidationResult>();
            List<MoveMoneyBillInputDetail> details = input.Details;
            List<MoveMoneyBillInputDetail> outdetails = input.OutDetails;
            //判断转入明细是否有数据
            if (details == null || details.Count == 0)
            {
                // The transfer-in grid uses AddError with a row number, while the transfer-out
                // grid is named "gridout" through AddErrorWithGrid.
                return validationResult.AddError("未填写转入明细数据！", 1);
            }

            //转出明细是否存在数据
            if (outdetails == null || outdetails.Count == 0)
            {
                return validationResult.AddErrorWithGrid("未填写转出明细数据！", "gridout", 1);
            }

            //转入账户是否存在
            foreach (var item in details)
            {
                // Transfer-in accounts go through OnlyValidateStop, while transfer-out accounts
                // below go through the full Validate.
                var validationResultA = AtypeValidator.OnlyValidateStop(item.AID, item.fullname, "aid");
                if (validationResultA.HasError())
                    return validationResult.AddError(validationResultA[0].ErrorMessage, item.__RowIndex + 1);
            }

            //转出账户是否存在
            foreach (var item in outdetails)
            {
                var validationResultA = AtypeValidator.Validate(item.AID, item.fullname, "aid");
                if (validationResultA.HasError())
                    return validationResult.AddErrorWithGrid(validationResultA[0].ErrorMessage, "gridout", item.__RowIndex + 1);
            }
            //判断转出明细表体是否有数据
            if (outdetails == null || outdetails.Count == 0)
            {
                return validationResult.AddErrorWithGrid("未填写转出明细数据！", "gridout", 1);
            }
            //判断转入转出明细
            if (outdetails.Sum(a => a.NTotal) != details.Sum(a => a.NTotal))
                return validationResult.AddError("转入金额与转出金额不相等，请确认后重试！", 1);
            // Only the first zero row is reported, with field key "ntotal".
            if (details.Any(a => a.NTotal == 0))
                return validationResult.AddError("转入金额不能为空！", details.First(a => a.NTotal == 0).__RowIndex + 1, "ntotal");
            if (outdetails.Any(a => a.NTotal == 0))
                return validationResult.AddErrorWithGrid("转出金额不能为空！", "gridout", outdetails.First(a => a.NTotal == 0).__RowIndex + 1, "ntotal");

            // An empty list here means the details passed.
            return validationResult;
        }
    }
}
