/*
 * Checks the header of a batch top-up bill in a fixed order and returns the first failing result:
 * branch, then settlement unit when the detail totals exceed the amount received, then handler,
 * department, the branch's accounts, the receiving-account pairing and each multi-account entry.
 * The Details totals are summed only to decide the settlement-unit check. Validate also writes a
 * default into AlertDay on the input. The check validators come in through properties and are
 * called without null checks, so they must be set first.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos;

namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos.Validation
{
    public class VipAddMoneyBatchBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }
        public VipAddMoneyBatchBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            var source = target as VipAddMoneyBatchBillInput;
            if (source == null) { return null; }

            //验证分支机构
            var results = StypeValidator.Validate(source.SID, source.SFullName, "sid");
            if (results.HasError()) return results;

            #region 表体验证
            // These are running sums over the detail rows. A null Details list leaves all three at
            // zero, and then the settlement unit is checked only if NTotalInMoney is negative.
            decimal chargemoneyTotal = 0;
            decimal preferencemoneyTotal = 0;
            decimal totalinmoneyTotal = 0;

            if (source.Details != null)
            {
                foreach (var item in source.Details)
                {
                    chargemoneyTotal += item.ChargeMoney;
                    preferencemoneyTotal += item.PreferenceMoney;
                    totalinmoneyTotal += item.TotalInMoney;
                }
            }
            #endregion

            #region aptype  default no use moc

            // This is charged minus preference minus taken in, summed across rows. For example,
            // 1000 charged, 100 preference and 0 taken in give 900; with 500 in NTotalInMoney, the
            // 400 difference triggers the settlement-unit check.
            decimal nzzjezcjeNew = chargemoneyTotal - (preferencemoneyTotal) - (totalinmoneyTotal);
            // The settlement unit is checked only when that amount is above the header amount
            // received; a null NTotalInMoney counts as nothing received.
            if ((nzzjezcjeNew - (source.NTotalInMoney ?? 0)) > 0)
            {
                results = BtypeValidator.Validate(source.BID, -1, source.BFullName, "bid", "结算单位", BillType.NOT_VCHTYPE);
                if (results.HasError()) return results;
            }

            results = EtypeValidator.Validate(source.EID, -1, source.EFullName, "eid", "经手人");
            if (results.HasError()) return results;

            results = DtypeValidator.Validate(source.DID, source.DFullName, "did");
            if (results.HasError()) return results;

            //检查分支机构的账户
            var dbConnectionFactory = _dbConnectionFactory;
            // A null SID is passed as 0, and the multi-account list goes into the same account
            // check.
            results = CommonAppValidator.CheckStypeAccount(dbConnectionFactory, source.SID ?? 0, source.MultAType, source.SFullName, "aid");
            if (results.HasError()) return results;


            results = new List<ValidationResult>();
            // This changes the input: a missing AlertDay becomes 9999 for every later reader of
            // this object.
            source.AlertDay = source.AlertDay == null ? 9999 : source.AlertDay;
            // The receiving account and the received amount must come together. No account with a
            // positive amount fails, while a null amount compares false here and passes.
            if (source.AID == null || source.AID == 0)
            {
                if (source.NTotalInMoney > 0)
                {
                    return results.AddError("收款账户不能为空！", "aid");
                }
            }
            if (source.AID != null && source.AID != 0)
            {
                // With an account chosen, a null or zero received amount fails, but a negative
                // amount passes this check.
                if (source.NTotalInMoney == null || source.NTotalInMoney == 0)
                {
                    return results.AddError("实收金额不能为空！", "ntotalinmoney");
                }

            }
            if (source.MultAType != null && source.MultAType.Count > 0)
            {
                // Entries are validated in list order, and the first error stops the loop.
                foreach (var item in source.MultAType)
                {
                    var atypeResult = AtypeValidator.Validate(item.AID, item.AFullName, "aid", 0);
                    if (atypeResult.HasError()) return atypeResult;
                }
            }
            #endregion

            // Null means every header check passed.
            return null;


        }
    }
}
