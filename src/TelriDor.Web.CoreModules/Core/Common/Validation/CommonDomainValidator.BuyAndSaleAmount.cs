/*
 * Checks that the amounts on one buy or sale bill line agree with each other. A generic line
 * object is mapped to ValidatorBuyAndSaleAmountEntity, and the same chain of checks runs twice:
 * first on original-currency fields (N-prefixed), then on local-currency fields. The chain covers
 * quantity × price, discount and tax. Price products are compared against totals within a
 * percentage tolerance from UserConfigSetting, while tax sums use absolute tolerances. A failed
 * check calls BillHandleResultException.ThrowError with a 1-based row number. Two private helpers
 * read a per-SID config flag and the base-currency id through IDbContext, inside its current
 * transaction.
 */
using Galbenia.AutoMappers;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Domain.Common.Entities;
using TelriDor.Web.Models;
using SqlSugar;
using System;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// Generic so any bill line type the mapper can convert is accepted. isSale only changes
        /// the word placed into the unit-level messages.
        /// </summary>
        public void CheckBuyAndSaleAmountValidator<T>(T data, bool isSale)
        {
            // 按照Check_UPrice存储过程修改
            var details = mapper.Map<ValidatorBuyAndSaleAmountEntity>(data);

            // Fills placeholder {2}, which only the M-prefixed (measure unit) messages use. The
            // basic-unit messages have no {2}.
            var SaleOrBuy = isSale ? "销售" : "采购";

            //98.1 克隆Check_UPrice代码
            if (((details.MQty * details.NMTaxPrice) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.MQty * details.NMTaxPrice) - details.NTaxTotal))
            {
                // Percentage check: the allowed gap is product × BillMoneyBalance / 100. Example:
                // MQty 10 × NMTaxPrice 11.3 = 113 with a balance of 1 gives 1.13. An NTaxTotal of
                // 114 (gap 1) passes, but 115 (gap 2) fails. With a zero quantity the allowed gap
                // is zero, so the total must also be exactly zero. __RowIndex + 1 turns the
                // zero-based index into the row number shown.
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，原币{2}单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance, SaleOrBuy));
            }
            // Same check for the basic unit, pairing Qty with NTaxPrice instead of MQty with
            // NMTaxPrice, against the same NTaxTotal.
            if (((details.Qty * details.NTaxPrice) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.Qty * details.NTaxPrice) - details.NTaxTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，原币基本单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
            }
            // Pre-tax variant: quantity × unit price must match NTotal within BillMoneyBalance
            // percent.
            if (((details.MQty * details.NMPrice) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.MQty * details.NMPrice) - details.NTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，原币{2}单位（数量×单价）与金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance, SaleOrBuy));
            }
            // Basic-unit counterpart of the previous check, using Qty and NPrice against NTotal.
            if (((details.Qty * details.NPrice) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.Qty * details.NPrice) - details.NTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，原币基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
            }
            // Discounted price variant, compared against NDiscountTotal.
            if (((details.MQty * details.NMDiscountPrice) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.MQty * details.NMDiscountPrice) - details.NDiscountTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，原币{2}单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance, SaleOrBuy));
            }
            // Basic-unit counterpart using Qty and NDiscountPrice.
            if (((details.Qty * details.NDiscountPrice) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.Qty * details.NDiscountPrice) - details.NDiscountTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，原币基本单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
            }
            // Discount is applied as a plain multiplier, not a percent. Example: NTotal 200 ×
            // Discount 0.9 = 180 is expected as NDiscountTotal. This check and the next use
            // BillPriceBalance rather than BillMoneyBalance.
            if (((details.NTotal * details.Discount) * UserConfigSetting.BillPriceBalance) / 100.0M < Math.Abs((details.NTotal * details.Discount) - details.NDiscountTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，原币（金额×扣率）与折后金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillPriceBalance));
            }
            // Tax is a percent here. Example: NDiscountTotal 100 with Tax 13 gives 100 × 1.13 =
            // 113, which NTaxTotal must match within BillPriceBalance percent.
            if (((details.NDiscountTotal * (1 + (details.Tax / 100.0M))) * UserConfigSetting.BillPriceBalance) / 100.0M < Math.Abs((details.NDiscountTotal * (1 + (details.Tax / 100.0M))) - details.NTaxTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，原币（折后金额×税率）与含税金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillPriceBalance));
            }
            // Absolute rather than percentage check: the tax-inclusive total minus the discounted
            // total must equal NTaxMoney within BillTaxTotalBalance. Example: 113 − 100 − 13 = 0
            // passes.
            if (Math.Abs(details.NTaxTotal - details.NDiscountTotal - details.NTaxMoney) > UserConfigSetting.BillTaxTotalBalance)
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，原币（含税金额-折后金额）与价税合计相差大于{1}，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillTaxTotalBalance));
            }
            // Fixed tolerance of 0.5, independent of UserConfigSetting. NTaxMoney must be close to
            // NDiscountTotal × Tax / 100, e.g. 100 × 13 / 100 = 13.
            if (Math.Abs(details.NTaxMoney - (details.NDiscountTotal * details.Tax / 100.0M)) > 0.5M)
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，原币更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！"
                                            , details.__RowIndex + 1));
            }

            // Local-currency block: repeats the original-currency checks in the same order, using
            // the fields without the N prefix.
            if (((details.MQty * details.MTaxPrice) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.MQty * details.MTaxPrice) - details.TaxTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，本币{2}单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance, SaleOrBuy));
            }
            // Basic-unit check with Qty and TaxPrice against TaxTotal.
            if (((details.Qty * details.TaxPrice) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.Qty * details.TaxPrice) - details.TaxTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，本币基本单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
            }
            // Quantity × MPrice against Total.
            if (((details.MQty * details.MPrice) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.MQty * details.MPrice) - details.Total))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，本币{2}单位（数量×单价）与金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance, SaleOrBuy));
            }
            // Quantity × Price against Total for the basic unit.
            if (((details.Qty * details.Price) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.Qty * details.Price) - details.Total))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，本币基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
            }
            // MDiscountPrice against DiscountTotal.
            if (((details.MQty * details.MDiscountPrice) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.MQty * details.MDiscountPrice) - details.DiscountTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，本币{2}单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance, SaleOrBuy));
            }
            // Basic-unit discounted price against DiscountTotal.
            if (((details.Qty * details.DiscountPrice) * UserConfigSetting.BillMoneyBalance) / 100.0M < Math.Abs((details.Qty * details.DiscountPrice) - details.DiscountTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，本币基本单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
            }
            // Shares the same Discount factor as the original-currency check, applied here to
            // Total.
            if (((details.Total * details.Discount) * UserConfigSetting.BillPriceBalance) / 100.0M < Math.Abs((details.Total * details.Discount) - details.DiscountTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，本币（金额×扣率）与折后金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillPriceBalance));
            }
            // Local tax-inclusive check, with the same Tax percent as the original-currency check.
            if (((details.DiscountTotal * (1 + (details.Tax / 100.0M))) * UserConfigSetting.BillPriceBalance) / 100.0M < Math.Abs((details.DiscountTotal * (1 + (details.Tax / 100.0M))) - details.TaxTotal))
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，本币（折后金额×税率）与含税金额相差大于{1}％，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillPriceBalance));
            }
            // Absolute check on local amounts using BillTaxTotalBalance.
            if (Math.Abs(details.TaxTotal - details.DiscountTotal - details.TaxMoney) > UserConfigSetting.BillTaxTotalBalance)
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，本币（含税金额-折后金额）与价税合计相差大于{1}，请确认后重试！"
                                            , details.__RowIndex + 1, UserConfigSetting.BillTaxTotalBalance));
            }
            // Same fixed 0.5 tolerance as the original-currency tax-amount check.
            if (Math.Abs(details.TaxMoney - (details.DiscountTotal * details.Tax / 100.0M)) > 0.5M)
            {
                BillHandleResultException.ThrowError(String.Format("单据第{0}行的商品，本币更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！"
                                            , details.__RowIndex + 1));
            }
        }

        /// <summary>
        /// Returns true only when a user config row for this SID sets the option named
        /// stypeinicanmodify to '1'. A missing row gives false.
        /// </summary>
        private bool GetIniSflag(int sid)
        {
            // sid is concatenated straight into the SQL text. The WHERE clause already restricts
            // to Value = '1', so any returned row converts to 1.
            var sql = @"SELECT top 1 U.Value FROM dbo.Sys_SType_Config C,dbo.Sys_SType_UserConfig U 
                        WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND U.Value='1' 
                        AND U.SID =" + sid;

            // Runs inside the context's current transaction, so it sees uncommitted changes made
            // earlier in the same unit of work.
            var spValue = IDbContext.QueryFirstOrDefault(sql, null, IDbContext.Transaction);
            // Guards against both no row and a zero value before returning true.
            if (spValue == null || Convert.ToInt32(spValue.Value) == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Looks up the currency row marked Sysrow = 1 and returns its cid, or 0 when no such row
        /// exists.
        /// </summary>
        private int GetSysBaseAccountCurrency()
        {
            // Only cid is read by the caller. The other selected columns, including the rounded
            // rate, are unused here.
            var sql = @"SELECT distinct cid,usercode,fullname,basistype,Sysrow,dbo.F_RoundExchangeRate(rate) as rate FROM ac_currency where Sysrow=1";
            // Uses the same transaction as the rest of the validation. Without ORDER BY, if
            // several rows have Sysrow = 1 the one returned is not fixed.
            var samclass = IDbContext.QueryFirstOrDefault(sql, null, IDbContext.Transaction);

            // A return of 0 means no base currency is configured, so callers must treat 0 as
            // "none".
            if (samclass != null)
                return samclass.cid;
            else
                return 0;
        }
    }
}
