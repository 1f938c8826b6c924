/*
 * Validates a payment bill input before it is saved: each payment detail row first, then, by
 * settle style, either the bill settlement rows or the goods settlement rows. Validate stops at
 * the first problem and returns a one-item list holding the message, the one-based row and the
 * column key. A null return means no error. In the shown code only AtypeValidator is called, so it
 * must be set before Validate runs. For bill settlement, the summed payment amounts plus the
 * discount are compared with the summed settlement amounts.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings.Validation;


namespace TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.Validation
{
    public class PaymentBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// PType相关验证
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// 仓库相关验证
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 仓位相关验证
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }
         /// <summary>
        /// Etype相关验证
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }
        /// <summary>
        /// ATtype相关验证
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }
        public PaymentBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 是否为委外单据类型
        /// </summary>
        bool IsExistsSubcontract(int billtype)
        {
            // Bill type codes counted as subcontract bills. Any other code, including the 0 used
            // when a settlement row has no bill type, counts as a non-subcontract bill.
            int[] billTypeArr = { 804, 805, 806 };
            return Array.IndexOf(billTypeArr, billtype) >= 0;
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            PaymentBillInput input = target as PaymentBillInput;
            // A target that is not a PaymentBillInput gets the same null result as an input that
            // passes.
            if (input == null) return null;
            if (input.Details == null || input.Details.Count == 0) return new List<ValidationResult>().AddError("请填写明细", 1, "usercode").WithGridClassify(2, "付款表体：");

            decimal? completeTotal = 0;
            foreach (var item in input.Details)
            {

                List<ValidationResult> mapResult = new List<ValidationResult>();
                // __RowIndex is zero-based, so index 0 is reported as row 1 in this prefix and in
                // each error's row argument.
                string errorMsg = string.Format("付款明细第{0}行没有填写", item.__RowIndex + 1);


                // 按单结算的付款单 付款金额允许为0
                if (input.SettleStyle == (int)Models.Finance.BillXSettleStyle.MoneySettle)
                {
                    // Under bill-by-bill settlement a zero amount is accepted and only a missing
                    // amount is rejected. Other settle styles also reject zero.
                    if (item.NTotal == null)
                        return new List<ValidationResult>().AddError(errorMsg + "原币金额！", item.__RowIndex + 1, "ntotal").WithGridClassify(2, "付款表体：");
                }
                else
                {
                    if (item.NTotal == null || item.NTotal == 0)
                        return new List<ValidationResult>().AddError(errorMsg + "原币金额！", item.__RowIndex + 1, "ntotal").WithGridClassify(2, "付款表体：");
                }


                if (string.IsNullOrEmpty(item.UserCode))
                {
                    // Unlike the amount error, the account code and name errors are returned
                    // without a grid classification.
                    return new List<ValidationResult>().AddError(errorMsg + "账户编号！", item.__RowIndex + 1, "usercode");
                }
                if (string.IsNullOrEmpty(item.FullName))
                {
                    return new List<ValidationResult>().AddError(errorMsg + "账户名称！", item.__RowIndex + 1, "fullname");
                }
                // Adds each row's amount, normalised with ToTotal, to the running payment total. A
                // null amount has already been rejected above, so it never reaches this step.
                completeTotal += item.NTotal == null ? 0 : Convert.ToDecimal(item.NTotal).ToTotal();

                //验证账户
                var resultType = AtypeValidator.Validate(item.AID, item.FullName, "aid", 3);
                if (resultType.HasError())
                {
                    return new List<ValidationResult>().AddError(errorMsg + resultType[0].ErrorMessage, item.__RowIndex + 1, "usercode");
                }
            }

            // The discount is added so that later checks compare payment plus discount; a null
            // discount counts as 0. For example, rows of 100 and 50 with a 10 discount give 160.
            completeTotal += input.NPreferenceMoney ?? 0;


            if (input.SettleStyle == (int)Models.Finance.BillXSettleStyle.MoneySettle)
            {
                if (input.billDetails == null || input.billDetails.Count == 0) return new List<ValidationResult>().AddError("请填写单据结算明细", 1, "billcode").WithGridClassify(3, "单据结算表体：");
                // More than 500 bill settlement rows are refused outright, with no row reference.
                if (input.billDetails.Count > 500)
                    return new List<ValidationResult>().AddError("单据结算明细超过500页，不能结算", string.Empty);

                decimal totalCompleteBillTotal = 0;
                IList<int> types = new List<int>();
                bool isOtherBillType = false;
                bool isSubcontractBillType = false;
                foreach (var item in input.billDetails)
                {
                    // Every settlement row needs a nonzero amount; a missing amount fails the same
                    // way as zero.
                    if (item.NCompleteTotal == null || item.NCompleteTotal == 0)
                        return new List<ValidationResult>().AddError("本次结算金额不能为0", item.__RowIndex + 1, "ncompletetotal").WithGridClassify(3, "单据结算表体：");
                    totalCompleteBillTotal = totalCompleteBillTotal + (item.NCompleteTotal == null ? 0 : Convert.ToDecimal(item.NCompleteTotal).ToTotal());
                    // Each row sets one of two flags, so after the loop both are true only when
                    // subcontract and other bills are mixed.
                    int billType = item.BillType == null ? 0 : item.BillType.Value;
                    //是否包含委外单据
                    if (IsExistsSubcontract(billType))
                    {
                        isSubcontractBillType = true;
                    }
                    else
                    {
                        isOtherBillType = true;
                    }

                    //委外单据与非委外单据区分 end
                }

                // Payment plus discount must cover the settled bills. For example, 160 against a
                // bill total of 200 is rejected.
                if (completeTotal < totalCompleteBillTotal)
                {
                    return new List<ValidationResult>().AddError("付款单付款金额与优惠金额之和小于单据结算金额，不能结算", string.Empty);
                }
                // When both kinds of bill are mixed, an overpayment is rejected here. Together
                // with the check above, this means the totals must be exactly equal.
                if (isSubcontractBillType && isOtherBillType && completeTotal > totalCompleteBillTotal)
                {
                    return new List<ValidationResult>().AddError("同时存在委外单据与非委外单据的情况下,付款金额与优惠金额之和必须与按单结算的“本次结算金额”相等", string.Empty);
                }


                // Mixed bills already returned at the check above when over, so in practice this
                // check applies the GatherbillMoneyNotGtComplete setting. With the setting on, 160
                // against 150 is rejected; with it off and no mixing, the overpayment passes.
                if ((isSubcontractBillType && isOtherBillType) || UserConfigSetting.GatherbillMoneyNotGtComplete)
                {
                    if (completeTotal > totalCompleteBillTotal)
                    {
                        return new List<ValidationResult>().AddError("付款单付款金额与优惠金额之和大于单据结算金额，不能结算", string.Empty);
                    }
                }


            }

            //商品结算
            if (input.SettleStyle == (int)Models.Finance.BillXSettleStyle.MoneyAndQuantitySettle)
            {
                // Goods settlement needs at least one goods row. Each row is checked in order, and
                // the first failing row ends validation.
                if (input.GoodsDetails == null || input.GoodsDetails.Count == 0) return new List<ValidationResult>().AddError("请填写商品结算明细", 1, "usercode").WithGridClassify(4, "商品结算表体：");
                foreach (var dto in input.GoodsDetails)
                {

                    //往来核销单不支持按商品结算
                    if (dto.BillType == (int)BillType.WLCancelAfterVerification)
                    {
                        return new List<ValidationResult>().AddError("往来核销单不支持按商品结算", string.Empty);
                    }
                    //以下业务类型只能按单结算
                    if (dto.BillType == 195 || dto.BillType == 196 ||
                         dto.BillType == 200 || dto.BillType == 179 ||
                         dto.BillType == 181 || dto.BillType == 312 ||
                         dto.BillType == 182 || dto.BillType == 115 ||
                         dto.BillType == 116 || dto.BillType == 128 ||
                         dto.BillType == 129)
                    {
                        return new List<ValidationResult>().AddError("商品结算明细第{0}只能按单结算", dto.__RowIndex + 1, "");
                    }
                    // Every goods row needs a nonzero settled quantity; a missing quantity fails
                    // the same way as zero.
                    if (dto.CompleteQTY == null || dto.CompleteQTY == 0)
                        return new List<ValidationResult>().AddError("本次结算数量为0，不能保存！", dto.__RowIndex + 1, "ncompletetotal").WithGridClassify(4, "商品结算表体：");
                }
            }


            // Reached only when no check returned early, so null here means the input passed.
            return null;
        }
    }
}
