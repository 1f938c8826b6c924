/*
 * Checks the body rows of a receipt bill and returns the first problem found as a single-error
 * list, or null when every check passes. Each receipt row needs an account code, a name and an
 * amount, and its account is checked through AtypeValidator; the amounts are summed along the way.
 * SettleStyle then chooses what else is checked. Style 1 matches the received total against
 * per-bill settlement rows, and style 2 checks per-goods settlement rows. AtypeValidator must be
 * assigned before Validate runs, since it is called on every receipt row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos.Validation
{
    /// <summary>
    /// Only AtypeValidator is used by Validate; the other injected validators and the connection
    /// factory are held but not called here.
    /// </summary>
    public class GatheringBillDetailValidator: ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillPTypeValidator PTypeValidator { get; set; }
        public TelriDor.Web.CommonModules.Validation.Stock.IBillStockValidator StockValidator { get; set; }
        public TelriDor.Web.CommonModules.Validation.Cargo.IBillCargoValidator CargoValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public TelriDor.Web.CommonModules.Validation.Atype.IBillATypeValidator AtypeValidator { get; set; }
        public GatheringBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public override List<ValidationResult> Validate(object target)
        {
            var input = target as GatheringBillInput;
            if (input == null)
            {
                // A target that is not a GatheringBillInput gets the same null that means success
                // at the end of the method.
                return null;
            }
            if (input.Details == null || input.Details.Count == 0)
            {
                return new List<ValidationResult>().AddError("请填写明细", 1, "usercode").WithGridClassify(2, "收款表体：");
            }
            // Running sum of receipt-row amounts. In settle style 1 it later also gets the
            // discount money, to be compared with the settlement total.
            decimal? totalNtotal = 0;
            foreach (var item in input.Details)
            {
                // A fresh list per row, because each failing check returns at once, so at most one
                // error leaves the method.
                var results = new List<ValidationResult>();
                var ErrorMsg = $"收款明细第{item.__RowIndex + 1}行没有填写";
                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return results.AddError($"{ErrorMsg}账户编号！", item.__RowIndex + 1, "usercode");
                }
                if (string.IsNullOrEmpty(item.FullName))
                {
                    return results.AddError($"{ErrorMsg}账户名称！", item.__RowIndex + 1, "fullname");
                }
                // Settle style 1 lets a row amount be zero but not missing. Every other style also
                // rejects zero.
                if (input.SettleStyle == 1)
                {
                    if (item.NTotal == null)
                    {
                        return results.AddError($"{ErrorMsg}原币金额！", item.__RowIndex + 1, "ntotal")
                            .WithGridClassify(2, "收款表体：");
                    }
                }
                else
                {
                    if (item.NTotal == null || item.NTotal == 0)
                    {
                        return results.AddError($"{ErrorMsg}原币金额！", item.__RowIndex + 1, "ntotal")
                            .WithGridClassify(2, "收款表体：");
                    }
                }
                // For account id 34, both NTotal and Total must be non-negative. Either one being
                // negative fails the row.
                if (item.AID == 34 && ((item.NTotal != null && item.NTotal < 0) || (item.Total != null && item.Total < 0))
                  )
                {
                    return results.AddError($"收款明细第{item.__RowIndex + 1}行账户选择了【会员储值】，金额不能为负数！", item.__RowIndex + 1, "ntotal")
                           .WithGridClassify(2, "收款表体：");
                }
                totalNtotal += item.NTotal == null ? 0 : Convert.ToDecimal(item.NTotal);
                // The account is checked by id and name. Its first error message is appended to
                // the row prefix and reported against the usercode column.
                var dTypeResult = AtypeValidator.Validate(item.AID, item.FullName, "aid", 3);
                if (dTypeResult.HasError())
                {
                    return results.AddError(ErrorMsg + dTypeResult[0].ErrorMessage, item.__RowIndex + 1, "usercode");
                }
            }
            // Per-bill settlement: there must be between 1 and 500 bill rows, and every row must
            // settle a non-zero amount.
            if (input.SettleStyle == 1)
            {
                if (input.BillDetails == null || input.BillDetails.Count == 0)
                {
                    return new List<ValidationResult>().AddError("请填写单据结算明细", 1, "billcode").WithGridClassify(3, "单据结算表体：");
                }
                if(input.BillDetails.Count>500)
                {
                    return new List<ValidationResult>().AddError("单据结算明细超过500页，不能结算", string.Empty);
                }
                decimal? total = 0;
                foreach (var item in input.BillDetails)
                {
                    if (item.NCompleteTotal == null || item.NCompleteTotal == 0)
                    {
                        return new List<ValidationResult>()
                            .AddError($"本次结算金额不能为0", item.__RowIndex + 1, "ncompletetotal")
                            .WithGridClassify(3, "单据结算表体：");
                    }
                    // Each settled amount goes through ToTotal before it is summed, so the
                    // comparison below uses those adjusted values.
                    total += item.NCompleteTotal == null ? 0 : Convert.ToDecimal(item.NCompleteTotal).ToTotal();
                }
                // Example: receipt rows of 100 and 50 plus a discount of 10 give 160. Against a
                // settlement total of 150 this passes the first test, but fails the second when
                // GatherbillMoneyNotGtComplete is on. With the flag on, the two totals must be
                // exactly equal.
                totalNtotal += (input.NPreferenceMoney == null ? 0 : input.NPreferenceMoney.Value);
                if (totalNtotal < total)
                {
                    return new List<ValidationResult>().AddError($"收款金额不能小于结算的总金额", string.Empty);
                }
                if (UserConfigSetting.GatherbillMoneyNotGtComplete && totalNtotal > total)
                {
                    return new List<ValidationResult>().AddError($"收款单收款金额与优惠金额之和大于单据结算金额，不能结算", string.Empty);
                }
            }
            // Per-goods settlement: at least one goods row. Bill type 450 and the listed bill
            // types are refused here and must be settled per bill.
            if (input.SettleStyle == 2)
            {
                if (input.GoodsDetails == null || input.GoodsDetails.Count == 0)
                {
                    return new List<ValidationResult>().AddError("请填写商品结算明细", 1, "usercode").WithGridClassify(4, "商品结算表体：");
                }
                foreach (var item in input.GoodsDetails)
                {
                    if (item.BillType == 450)
                    {
                        return new List<ValidationResult>().AddError("往来核销单不支持按商品结算", string.Empty);
                    }
                    if (item.BillType == 195 ||
                        item.BillType == 196 ||
                        item.BillType == 200 ||
                        item.BillType == 179 ||
                        item.BillType == 181 ||
                        item.BillType == 312 ||
                        item.BillType == 182 ||
                        item.BillType == 115 ||
                        item.BillType == 116 ||
                        item.BillType == 128 ||
                        item.BillType == 129
                        )
                    {
                        return new List<ValidationResult>().AddError("商品结算明细第{0}只能按单结算", item.__RowIndex + 1, "");
                    }
                    // Each goods row must settle a non-zero quantity.
                    if (item.CompleteQTY == null || item.CompleteQTY == 0)
                    {
                        return new List<ValidationResult>()
                            .AddError($"本次结算数量为0，不能保存！", item.__RowIndex + 1, "ncompletetotal")
                            .WithGridClassify(4, "商品结算表体：");
                    }
                }
            }
            return null;
        }
    }
}
