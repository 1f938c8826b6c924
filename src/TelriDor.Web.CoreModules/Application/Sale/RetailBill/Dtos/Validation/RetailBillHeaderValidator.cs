/*
 * Validates the header of a retail sale bill: store, dealing and settling units, outbound
 * warehouse, handler and department through injected validators, then store account permission,
 * currency, exchange rate, tax, discount and payment amounts. The checks run in a fixed order, and
 * the first failing check's result is returned at once. The payment checks compare the summed
 * MultAType amounts with NTotalMoney, require an account when money is received, validate each
 * payment account, and forbid negative change for non-draft bills. Null is returned when no check
 * fails or when the target is not a RetailBillInput.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBill.Dtos.Validation
{
    public class RetailBillHeaderValidator : ValidatorBase
    {
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }
        public IDbContextFactory _dbConnectionFactory;
        public RetailBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(Object target)
        {
            RetailBillInput retailbillinput = target as RetailBillInput;
            if (retailbillinput == null)
            {
                return null;
            }
            //门店
            var retSidInfo = StypeValidator.Validate(retailbillinput.SID, retailbillinput.SFullName, "sid");
            if (retSidInfo.HasError()) return retSidInfo;
            //往来单位
            var retDealInfo = BtypeValidator.Validate(retailbillinput.DealBID, -1, retailbillinput.DealBName, "dealbid", "往来单位", retailbillinput.BillType);
            if (retDealInfo.HasError()) return retDealInfo;
            //结算单位
            var retClosingInfo = BtypeValidator.Validate(retailbillinput.BID, -1, retailbillinput.BFullName, "bid", "结算单位", retailbillinput.BillType);
            if (retClosingInfo.HasError()) return retClosingInfo;
            //仓库
            var retStockInfo = StockValidator.Validate(retailbillinput.KOutID, retailbillinput.SID, -1, retailbillinput.KOutFullName, "koutid", "出库仓库", BillType.RETAILSALE_VCHTYPE);
            if (retStockInfo.HasError()) return retStockInfo;
            //经手人
            var retetypeInfo = EtypeValidator.Validate(retailbillinput.EID, -1, retailbillinput.EFullName, "eid", "经手人");
            if (retetypeInfo.HasError()) return retetypeInfo;
            //部门
            var resDinfo = DtypeValidator.Validate(retailbillinput.DID, retailbillinput.DFullName, "did");
            if (resDinfo.HasError()) return resDinfo;
            //校验门店账户是否有权限
            var retValidMAccount = CommonAppValidator.CheckStypeAccount(_dbConnectionFactory, retailbillinput.SID ?? 0, retailbillinput.MultAType, retailbillinput.SFullName, "aid");
            if (retValidMAccount.HasError()) return retValidMAccount;

            var retList = new List<ValidationResult>();

            // The currency check runs with ID 0 when CID is null and -1 in the row slot.
            var retCurrency = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, retailbillinput.CID ?? 0, retailbillinput.CFullName, -1, "cid");
            if (retCurrency.HasError()) return retCurrency;
            // Rate must be present and strictly positive, so 0 and -0.5 both fail.
            if (retailbillinput.Rate == null || retailbillinput.Rate <= 0)
            {
                return retList.AddError("汇率不能为0或为空，请确认后重试！", "rate");
            }

            // A null or negative Tax fails. 0 passes, and there is no upper bound here, unlike the
            // per-row tax check.
            if (retailbillinput.Tax == null || retailbillinput.Tax < 0)
            {
                return retList.AddError("税率不能为空，请确认后重试！", "tax");
            }
            if (retailbillinput.Discount == null)
            {
                return retList.AddError("扣率不能为空，请确认后重试！", "discount");
            }
            if (retailbillinput.Discount < 0)
            {
                return retList.AddError("系统要求扣率大于等于0，请确认后重试！", "discount");
            }
            // Sums NTotalInMoney over the payment accounts. ParID is cut to its first 10
            // characters, so any longer ParID that starts with the excluded value is also left
            // out.
            decimal retDiscountTotal = 0m;
            if (retailbillinput.MultAType != null && retailbillinput.MultAType.Count != 0)
            {
                foreach (var item in retailbillinput.MultAType)
                {
                    //排除券与礼品卡
                    var retParID = item.ParID.Length > 10 ? item.ParID.Substring(0, 10) : item.ParID;
                    if (retParID != "0000100003") retDiscountTotal += item.NTotalInMoney;
                }
            }
            // If the counted amounts exceed the bill total, for example 60 + 50 = 110 against an
            // NTotalMoney of 100, the bill fails. A null NTotalMoney makes the comparison false,
            // so the check passes.
            if (retDiscountTotal > retailbillinput.NTotalMoney)
            {
                return retList.AddError("非现金类账户的收款金额不能大于单据金额！", "ntotalinmoney");
            }

            // A missing main account is an error only when positive money is received. A null
            // NTotalInMoney compares as false and passes.
            if (retailbillinput.AID == null || retailbillinput.AID == 0)
            {
                if (retailbillinput.NTotalInMoney > 0)
                {
                    return retList.AddError("收款账户不能为空！", "aid");
                }
            }
            if (retailbillinput.MultAType != null && retailbillinput.MultAType.Count > 0)
            {
                foreach (var item in retailbillinput.MultAType)
                {
                    // Each payment account is validated with ImportType converted to int, and
                    // Convert.ToInt32 turns a null ImportType into 0.
                    var retATypeInfo = AtypeValidator.Validate(Convert.ToInt32(retailbillinput.ImportType), item.AID, item.AFullName, "aid", 0);
                    if (retATypeInfo.HasError()) return retATypeInfo;
                }
            }
            if (retailbillinput.NTotalInMoney < 0)
            {
                return retList.AddError("实收金额不能小于零！", "ntotalinmoney");
            }
            if (retailbillinput.AID != null && retailbillinput.AID != 0 && (retailbillinput.NTotalInMoney == null || retailbillinput.NTotalInMoney < 0))
            {
                return retList.AddError("收款金额不能为空或者小于零！", "ntotalinmoney");
            }
            // Only non-draft bills check change. A negative NChange fails, as does received money
            // below the bill total with nulls counted as 0; for example, receiving 80 on a bill of
            // 100 gives -20 and fails.
            if (!retailbillinput.Draft)
            {
                if (retailbillinput.NChange < 0 || ((retailbillinput.NTotalInMoney ?? decimal.Zero) - (retailbillinput.NTotalMoney ?? decimal.Zero)) < 0)
                {
                    return retList.AddError("找零金额不能为负！", "nchange");
                }
            }
            // Reached only when every header check has passed.
            return null;
        }
    }
}
