/*
 * Checks the header of a sale goods exchange bill input before the bill is accepted. The injected
 * validators check, in a fixed order, the business type, the two trading units, the inbound and
 * outbound stocks, the handler and the department, and a shared helper checks the currency against
 * the database. Local checks then cover rate, tax, discount, the pairing of account and received
 * amount, and each multi-account line. For initial bills they also check the settled and
 * written-off totals against the exchange price difference, and a default and upper bound are
 * applied to the payment term. The first failure is returned, so the caller sees at most one
 * error, and null means everything passed.
 */
using System;
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
namespace TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos.Validation
{
    /// <summary>
    /// 销售换货单：表头(中间档)数据验证器
    /// </summary>
    public class SaleGoodsExchangeBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Set by the constructor; within this method it is used only for the currency check.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 仓库验证器
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 营业方式验证器
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        /// <summary>
        /// 职员验证器
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// 部门验证器
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }

        /// <summary>
        /// 帐户验证器
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }

        public SaleGoodsExchangeBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 对数据进行验证
        /// </summary>
        /// <param name="target">需要验证的数据：销售换货单输入数据</param>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            // A null target or an object of any other type returns null, the same result as a
            // successful validation.
            var inputList = target as SaleGoodsExchangeBillInput;
            if (inputList == null)
            {
                //无需验证！

                return null;
            }

            //验证营业方式
            var validResult = StypeValidator.Validate(inputList.SID,
                inputList.SFullName,
                "sid");
            //如果验证失败，则立刻返回。
            if (validResult.HasError())
            {
                // Each injected check returns its result at the first failure, so later fields are
                // not examined until this one is corrected.
                return validResult;
            }


            //数据验证
            validResult = BtypeValidator.Validate(inputList.DealBID,
                -1,
                inputList.DealBName,
                "dealbid",
                "往来单位",
                inputList.BillType);
            //如果验证失败，则立刻返回。
            if (validResult.HasError())
            {
                //立刻返回错误信息
                return validResult;
            }

            //数据验证
            validResult = BtypeValidator.Validate(inputList.BID,
                -1,
                inputList.BFullName,
                "bid",
                "结算单位",
                inputList.BillType);
            //如果验证失败，则立刻返回。
            if (validResult.HasError())
            {
                //立刻返回错误信息
                return validResult;
            }

            //入库仓库
            validResult = StockValidator.Validate(inputList.KInID,
                inputList.SID,
                -1,
                inputList.KInFullName,
                "kinid",
                "入库仓库");
             
            //如果验证失败，则立刻返回。
            if (validResult.HasError())
            {
                // Both stock checks receive the SID that was validated first, so a stock is
                // checked together with the chosen business type.
                return validResult;
            }


            //出库仓库
            validResult = StockValidator.Validate(inputList.KOutID,
                inputList.SID,
                -1,
                inputList.KOutFullName,
                "koutid",
                "出库仓库");
            //如果验证失败，则立刻返回。
            if (validResult.HasError())
            {
                return validResult;
            }

            //经手人
            validResult = EtypeValidator.Validate(inputList.EID,
                -1,
                inputList.EFullName,
                "eid",
                "经手人");
            //如果验证失败，则立刻返回。
            if (validResult.HasError())
            {
                return validResult;
            }


            //部门
            validResult = DtypeValidator.Validate(inputList.DID,
                inputList.DFullName,
                "did");
            //如果验证失败，则立刻返回。
            if (validResult.HasError())
            {
                return validResult;
            }

            // Shared list for the local checks below; each of them adds a single error to it and
            // returns it immediately.
            List<System.ComponentModel.DataAnnotations.ValidationResult> valiResult = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
          
           

            //币别
            validResult = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, inputList.CID ?? 0, inputList.CFullName, -1, "cid");
            //如果验证失败，则立刻返回。
            if (validResult.HasError())
            {
                // A null CID is passed to the currency helper as 0.
                return validResult;
            }

            //汇率
            if (inputList.Rate == null || inputList.Rate <= 0)
            {
                // The rate must be present and strictly positive: 0, a negative value or null all
                // fail.
                return valiResult.AddError("汇率不能为0或为空，请确认后重试！",
                 "rate");
            }

            //税率
            if (inputList.Tax == null || inputList.Tax < 0)
            {
                // The tax rate may be 0, but it must not be null or negative.
                return valiResult.AddError("税率不能为空，请确认后重试！",
                 "tax");
            }



            //扣率
            if (inputList.Discount == null)
            {
                return valiResult.AddError("扣率不能为空，请确认后重试！",
                 "discount");
            }
            // A discount of 0 is accepted; only negative values fail here.
            if (inputList.Discount < 0)
            {
                return valiResult.AddError("系统要求扣率大于等于0，请确认后重试！",
                 "discount");
            }


            //应收账户
            if ((inputList.AID == null || inputList.AID == 0) && (inputList.NTotalInMoney != null && inputList.NTotalInMoney != 0)) //有输入金额必须填账户
            {
                // The account and the received amount must be set together. A nonzero amount with
                // a missing or zero AID fails here.
                return valiResult.AddError("收款账户不能为空！",
                    "aid");
            }

            //实收金额
            if ((inputList.AID != null && inputList.AID != 0) && (inputList.NTotalInMoney == null || inputList.NTotalInMoney == 0)) //有账户必须填实收金额
            {
                // The opposite case: a nonzero AID with a null or zero amount fails. For example,
                // AID 5 with amount 0 is rejected.
                return valiResult.AddError("实收金额不能为空！",
                    "ntotalinmoney");
            }

            //多帐户验证
            if (inputList.MultAType != null && inputList.MultAType.Count > 0)
            {
                // Each multi-account line is reported under the key "aid", and the first failing
                // line stops the loop.
                foreach (ATypeDetailEntity item in inputList.MultAType)
                {
                    // The last argument is passed as 0 here, whereas the single-entity checks
                    // above pass -1.
                    var res = AtypeValidator.Validate(
                        item.AID,
                        item.AFullName,
                        "aid",
                        0
                    );

                    //如果验证失败，则立刻返回。
                    if (res.HasError())
                    {
                        return res;
                    }
                }
            }

            // qty collects the tax-inclusive totals of the exchanged-in lines, qty1 those of the
            // exchanged-out lines, and qty2 is out minus in.
            decimal qty = 0;
            decimal qty1 = 0;
            decimal qty2 = 0;

            #region 换入和换出金额查重
            foreach (SaleGoodsExchangeBillDetailInput item in inputList.DetailsIn)
            {
                // A null line total counts as zero.
                qty += item.NTaxTotal != null ? (decimal)item.NTaxTotal : decimal.Zero;
            }
            foreach (SaleGoodsExchangeBillDetailInput item in inputList.DetailsOut)
            {
                qty1 += item.NTaxTotal != null ? (decimal)item.NTaxTotal : decimal.Zero;
            }
            // For example, in-lines totalling 100 and out-lines totalling 150 give qty2 = 50,
            // which takes the positive branch.
            qty2 = qty1 - qty;
            if (qty2 > 0)
            {
                // The settled and written-off checks run only for initial bills; other bills skip
                // them in both branches.
                if (inputList.IsIni)
                {//期初单据
                    // This comparison uses signed values. With qty2 = 50, a settled total of 60
                    // fails, while 50 or any negative value passes.
                    if (inputList.NCompleteTotal != null && inputList.NCompleteTotal > qty2)
                    {
                        return valiResult.AddError("已结算原币金额不能大于换货差价！",
                      "ncompletetotal");
                    }
                }
                if (inputList.IsIni)
                {//期初单据
                    // Equality also fails here: with qty2 = 50, a written-off total of 50 is
                    // rejected.
                    if (inputList.NChargeOffTotal != null && inputList.NChargeOffTotal >= qty2)
                    {
                        return valiResult.AddError("已核销金额不能大于等于换货差价！",
                      "nchargeofftotal");
                    }
                }
            }
            else
            {
                // This branch is reached when qty2 is zero or negative, and both checks below
                // compare absolute values.
                if (inputList.IsIni)
                {//期初单据
                    // Null or zero totals skip this check. With qty2 = -30, a settled total of -30
                    // or 30 fails because 30 >= 30.
                    if (inputList.NCompleteTotal != null && inputList.NCompleteTotal != 0 && (Math.Abs((decimal)inputList.NCompleteTotal) >= Math.Abs(qty2)))
                    {
                        return valiResult.AddError("已结算原币金额不能大于等于换货差价！",
                      "ncompletetotal");
                    }
                }
                if (inputList.IsIni)
                {//期初单据
                    // Here only a strictly larger absolute value fails. With qty2 = -30, a
                    // written-off total of 30 passes and 31 fails.
                    if (inputList.NChargeOffTotal != null && inputList.NChargeOffTotal != 0 && (Math.Abs((decimal)inputList.NChargeOffTotal) > Math.Abs(qty2)))
                    {
                        return valiResult.AddError("已核销金额不能大于换货差价！",
                      "nchargeofftotal");
                    }
                }
            }
            #endregion

            //付款期限
            inputList.AlertDay = inputList.AlertDay ?? 9999;
            // A null payment term is written back into the input as 9999 before the bound is
            // checked, so 9999 itself passes.
            if (inputList.AlertDay> 9999)
            {
                return valiResult.AddError("付款期限不能大于9999！",
                 "alertday");
            }
            // Reaching this point means every check passed.
            return null;
        }
    }
}
