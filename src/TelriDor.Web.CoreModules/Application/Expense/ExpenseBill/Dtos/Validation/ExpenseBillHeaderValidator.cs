/*
 * Checks the header of an ExpenseBillInput before it is saved and returns the first failing
 * check's result, or null when everything passes. The checks run in a fixed order: department lock
 * for an existing bill, branch, counterparty, settlement unit, handler, department, exchange rate,
 * currency, payment account versus paid amount, each split account, opening-bill limits against
 * the detail sum, then the payment term. Lookups go to the property-injected type validators and,
 * for the department lock, to the database through the factory.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos.Validation
{
    public class ExpenseBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }

        public ExpenseBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            var input = target as ExpenseBillInput;
            if (input == null) return null;
            var result = new List<ValidationResult>();
            // For a bill that already exists (BillNumberID above 0) with IfAudit 6, the stored
            // department for this bill number and type must equal the submitted DID, so such a
            // bill cannot move to another department.
            if(input.BillNumberID > 0 && input.IfAudit == 6)
            {
                // The connection is opened only for this check and disposed at the end of the
                // using block.
                using (var db = _dbConnectionFactory.Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@billnumberid", input.BillNumberID);
                    param.Add("@billtype", (int)input.BillType);
                    int DID = db.QueryFirstOrDefault<int>("select DID FROM Bill_FundIndex where billnumberid=@billnumberid and billtype=@billtype", param);
                    if( DID != input.DID)
                    {
                        return result.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                    }
                }
            }
            var checkSid = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (checkSid.HasError())
                return checkSid;
            var checkDealbid = BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位");
            if (checkDealbid.HasError())
                return checkDealbid;

            var checkBid = BtypeValidator.Validate(input.BID, -1, input.BFullName, "bid", "结算单位");
            if (checkBid.HasError())
                return checkBid;
            var checkEid = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (checkEid.HasError())
                return checkEid;
            var checkDid = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (checkDid.HasError())
                return checkDid;
            // Covers the 0 case that the Required attribute on Rate does not.
            if (input.Rate == null || input.Rate == 0)
            {
                return result.AddError("汇率不能为空，请确认后重试！", "rate");
            }

            // A null CID is passed as 0.
            var checkCID = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, cid: input.CID ?? 0, input.CFullName, -1, "cid");
            if (checkCID.HasError())
                return checkCID;
            // These two checks make AID and NTotalInMoney go together: one set without the other
            // fails, naming the empty field.
            if ((input.AID == null || input.AID == 0) && input.NTotalInMoney != null && input.NTotalInMoney != 0)
                return result.AddError("付款账户不能为空！", "aid");
            if ((input.AID != null && input.AID != 0) && (input.NTotalInMoney == null || input.NTotalInMoney == 0))
                return result.AddError("实付金额不能为空！", "ntotalinmoney");
            if (input.MultAType != null && input.MultAType.Count > 0)
            {
                foreach (var item in input.MultAType)
                {
                    var resultAType = AtypeValidator.Validate(item.AID, item.AFullName, "aid", 0);
                    if (resultAType.HasError())
                        return resultAType;
                }
            }
            // Sums the rows' original amounts, treating a null NTotal and a null Details list as
            // 0; for example, rows 100, -30 and null give 70.
            decimal totalSum = 0;
            foreach (var item in input.Details ?? new List<ExpenseBillInputDetail>())
            {
                totalSum += item.NTotal == null ? 0 : Convert.ToDecimal(item.NTotal);
            }
            if (input.IsIni)
            {
                // Compares absolute values, so sign does not matter: with a detail sum of 70, an
                // NCompleteTotal of -80 fails and -70 passes.
                if (input.NCompleteTotal != null && Math.Abs((decimal)input.NCompleteTotal) > Math.Abs(totalSum))
                {
                    return result.AddError("已结算原币金额不能大于总金额！", "ncompletetotal");
                }
                if (input.NChargeOffTotal != null && Math.Abs((decimal)input.NChargeOffTotal) > Math.Abs(totalSum))
                {
                    return result.AddError("已核销金额不能大于总金额！", "nchargeofftotal");
                }
            }
            // Writes back into the input, so later code sees 9999 for a missing payment term; only
            // values above it, such as 10000, are then rejected.
            input.AlertDay = input.AlertDay == null ? 9999 : input.AlertDay;
            // 付款期限不能大于9999
            if (input.AlertDay != null && input.AlertDay > 9999)
            {
                return result.AddError("付款期限不能大于9999！", "alertday");
            }
            return null;
        }
    }
}
