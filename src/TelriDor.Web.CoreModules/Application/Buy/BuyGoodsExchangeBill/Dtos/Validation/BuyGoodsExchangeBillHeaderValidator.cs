/*
 * Validates the header of a goods-exchange purchase bill save input, returning a list holding the
 * first error found or null. Checks run in a fixed order and stop at the first failure: referenced
 * records go through the injected validators, then account and currency checks go through
 * CommonAppValidator with the connection factory, then numeric fields and the pairing of payment
 * account and amount. After that come each multi-account entry, the settled and charged-off
 * amounts against the difference of the two detail totals, and the payment term. The method also
 * writes a default AlertDay back into the input.
 */
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos;
using TelriDor.Web.Models;
using AutoMapper;
using SqlSugar;
using TelriDor.Web.FrameWorks.Runtime.Session;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos.Validation
{
    public class BuyGoodsExchangeBillHeaderValidator : ValidatorBase
    {

        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// These validators are set as properties, not through the constructor, so each must be
        /// assigned before Validate runs or the first call on it throws a NullReferenceException.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }


        public BuyGoodsExchangeBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            // A target of another type yields null, the same value returned when every check
            // passes, so callers cannot tell the two apart from the result.
            var toBill = target as BuyGoodsExchange_SaveBillInput;
            if (toBill == null)
            {
                return null;
            }

            var vrSid = StypeValidator.Validate(toBill.SID, toBill.SFullName, "sid");
            if (vrSid.HasError()) return vrSid;

            var vrDealBid = BtypeValidator.Validate(toBill.DealBID, -1, toBill.DealBName, "dealbid", "往来单位", toBill.BillType);
            if (vrDealBid.HasError()) return vrDealBid;

            var vrBid = BtypeValidator.Validate(toBill.BID, -1, toBill.BFullName, "bid", "结算单位", toBill.BillType);
            if (vrBid.HasError()) return vrBid;

            var vrKInId = StockValidator.Validate(toBill.KInID, toBill.SID, -1, toBill.KInFullName, "kinid", "入库仓库");
            if (vrKInId.HasError()) return vrKInId;

            var vrKOutId = StockValidator.Validate(toBill.KOutID, toBill.SID, -1, toBill.KOutFullName, "koutid", "出库仓库");
            if (vrKOutId.HasError()) return vrKOutId;

            var vrEid = EtypeValidator.Validate(toBill.EID, -1, toBill.EFullName, "eid", "经手人");
            if (vrEid.HasError()) return vrEid;

            var vrDid = DtypeValidator.Validate(toBill.DID, toBill.DFullName, "did");
            if (vrDid.HasError()) return vrDid;

            // A missing SID is passed on as 0 rather than null.
            var vrAid = CommonAppValidator.CheckStypeAccount(_dbConnectionFactory, toBill.SID.HasValue ? toBill.SID.GetValueOrDefault() : 0, toBill.MultAType, toBill.SFullName, "aid");
            if (vrAid.HasError()) return vrAid;

            var vrResult = new List<ValidationResult>();
            var vrCurrencyalidate = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, toBill.CID.HasValue ? toBill.CID.GetValueOrDefault() : 0, toBill.CFullName, -1, "cid");
            if (vrCurrencyalidate.HasError()) return vrCurrencyalidate;

            // Rejects a missing rate as well as zero or negative ones, so a rate of 0 fails here.
            if ((toBill.Rate == null || toBill.Rate <= 0))
            {
                return vrResult.AddError("汇率不能为0或为空，请确认后重试！", "rate");
            }


            // Only a negative tax rate is rejected here.
            if (toBill.Tax < 0)
            {
                return vrResult.AddError("税率不能为空，请确认后重试！", "tax");
            }

            if (toBill.Discount == null)
            {
                return vrResult.AddError("扣率不能为空，请确认后重试！", "discount");
            }
            // Zero is an accepted discount; only values below it fail.
            if(toBill.Discount < 0)
            {
                return vrResult.AddError("系统要求扣率大于等于0，请确认后重试！", "discount");
            }
            // Account and paid amount must be set together or left empty together: AID 0 with
            // NTotalInMoney 50 fails on "aid", while AID 5 with NTotalInMoney 0 fails on
            // "ntotalinmoney". Null and 0 count alike.
            if ((toBill.AID == null || toBill.AID == 0) && (toBill.NTotalInMoney != null && toBill.NTotalInMoney != 0))
            {
                return vrResult.AddError("付款账户不能为空！", "aid");
            }
            else if ((toBill.AID != null && toBill.AID != 0) && (toBill.NTotalInMoney == null || toBill.NTotalInMoney == 0))
            {
                return vrResult.AddError("实付金额不能为空！", "ntotalinmoney");
            }

            //验证账户合法性
            if (toBill.MultAType != null && toBill.MultAType.Count > 0)
            {
                // Each multi-account entry is checked in list order, and the first failing entry's
                // result is returned.
                foreach (var item in toBill.MultAType)
                {
                    var atypeValidate = AtypeValidator.Validate(item.AID, item.AFullName, "aid", 0);
                    if (atypeValidate.HasError())
                        return atypeValidate;
                }
            }

            #region 计算合计数
            // decNTotalOut is summed from DetailsIn and decNTotalIn from DetailsOut; a detail with
            // no NTaxTotal adds 0.
            decimal decNTotalOut = 0;//入库合计数
            decimal decNTotalIn = 0;//出库合计数
            decimal decDiffZ = 0;//差价
            foreach (var detail in toBill.DetailsIn)
            {
                decNTotalOut += detail.NTaxTotal.HasValue ? Convert.ToDecimal(detail.NTaxTotal) : 0;
            }

            foreach (var detail in toBill.DetailsOut)
            {
                decNTotalIn += detail.NTaxTotal.HasValue ? Convert.ToDecimal(detail.NTaxTotal) : 0;
            }

            // The settled and charged-off limits below apply only when IsIni is set. With
            // DetailsIn totalling 300 and DetailsOut 100 the difference is 200: NCompleteTotal 250
            // fails, 200 passes, and NChargeOffTotal 200 fails because that check uses
            // greater-or-equal.
            decDiffZ = decNTotalOut - decNTotalIn;
            if (decDiffZ > 0)
            {
                if (toBill.IsIni)
                {
                    if (toBill.NCompleteTotal != null && toBill.NCompleteTotal > decDiffZ)
                        return vrResult.AddError("已结算原币金额不能大于换货差价！", "ncompletetotal");
                }
                if (toBill.IsIni)
                {
                    if (toBill.NChargeOffTotal != null && toBill.NChargeOffTotal >= decDiffZ)
                        return vrResult.AddError("已核销金额不能大于等于换货差价！", "nchargeofftotal");
                }
            }
            else
            {
                if (toBill.IsIni)
                {
                    // When the difference is zero or negative, absolute values are compared and
                    // zero amounts skip the check: with a difference of -200, NCompleteTotal -150
                    // passes. With a difference of 0, any nonzero amount fails.
                    if (toBill.NCompleteTotal != null && toBill.NCompleteTotal != 0 && Math.Abs(toBill.NCompleteTotal == null ? 0 : toBill.NCompleteTotal.Value) > Math.Abs(decDiffZ))
                        return vrResult.AddError("已结算原币金额不能大于换货差价！", "ncompletetotal");
                }
                if (toBill.IsIni)
                {
                    if (toBill.NChargeOffTotal != null && toBill.NChargeOffTotal != 0 && Math.Abs(toBill.NChargeOffTotal.Value) >= Math.Abs(decDiffZ))
                        return vrResult.AddError("已核销金额不能大于等于换货差价！", "nchargeofftotal");
                }
            }
            #endregion

            //付款期限
            toBill.AlertDay = toBill.AlertDay == null ? 9999 : toBill.AlertDay;
            // A missing AlertDay has already been replaced with 9999 in the input object itself,
            // so the caller sees that value afterwards; only terms above 9999 are rejected.
            if (toBill.AlertDay > 9999)
            {
                return vrResult.AddError("付款期限不能大于9999！", "alertday");
            }
            // Null here means every check passed.
            return null;
        }
    }
}
