/*
 * Checks the two row lists of a ChargeOffBillInput and returns the first problem as a single-entry
 * list, or null when everything passes or the target is some other type. The checks run in a fixed
 * order: presence of rows, then each Detailsout row, then each Detailsin row, and finally the
 * NChargeOffTotal sum of each list against the header NTotalMoney. ChargeOffType 0 or 1 makes
 * Detailsin mandatory and balanced. For any other value Detailsin may be absent, and only
 * Detailsout is summed and compared.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain;
using TelriDor.Web.CommonModules.Validation.Etype;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill.Dtos.Validation
{
    public class ChargeOffBillDetailValidator : ValidatorBase
    {

        public IDbContextFactory _dbConnectionFactory;

        public IBillETypeValidator EtypeValidator { get; set; }

        public ChargeOffBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as ChargeOffBillInput;
            if (dto == null)
            {
                return null;
            }

            //没有上表体数据直接返回
            if (dto.ChargeOffType == 0 || dto.ChargeOffType == 1)
            {
                if ((dto.Detailsin == null || dto.Detailsin.Count == 0))
                {
                    return new List<ValidationResult>().AddError("表体没有单据!请确认后重新操作!");
                }
            }
            if (dto.Detailsout == null || dto.Detailsout.Count == 0)
            {
                return new List<ValidationResult>().AddError("表体没有单据!请确认后重新操作!");
            }

            decimal loutTotal = 0;//表体出库单据明细
            decimal linTotal = 0;//表体入库单据明细


            // These labels appear only in the row BID mismatch messages. strbr names the
            // ChargeOffBID side and strcllbr the BID side, with the same wording the header
            // validator uses for those fields.
            string strbr = "转出单位";
            string strcllbr = "转入单位";
            if (dto.ChargeOffType == 0)
            {
                strbr = "应收单位";
                strcllbr = "应付单位";
            }
            if (dto.ChargeOffType == 1)
            {
                strbr = "预收单位";
                strcllbr = "预付单位";
            }
            foreach (var outDetail in dto.Detailsout)
            {
                var tmpResult = new List<ValidationResult>();
                string strOUtBid = string.Format("单据上表体第{0}行的往来单位信息与{1}不一致", outDetail.__RowIndex + 1, strbr);
                string strOutPage = string.Format("单据上表体第{0}行", outDetail.__RowIndex + 1);
                // Each check returns at once, so only the first failing row, and the first failing
                // rule in that row, is reported; the second AddError argument is the one-based row
                // number.
                if (outDetail.RedWord != 0)
                {
                   return tmpResult.AddError(strOutPage + "单据已经被红冲！",(outDetail.__RowIndex + 1));
                }

                // Both sides are int?, so the lifted comparison treats two nulls as equal.
                if (outDetail.BID != dto.ChargeOffBID)
                {//往来单位不相同
                    return tmpResult.AddError(strOUtBid, (outDetail.__RowIndex + 1));
                }
                if (outDetail.CID != dto.CID)
                {
                    return tmpResult.AddError(strOutPage + "币种信息和本次核销币种信息不一致", (outDetail.__RowIndex + 1));
                }
                // Only an explicit 0 fails here: comparing a null amount with 0 yields false, and
                // the later checks count null as 0.
                if (outDetail.NChargeOffTotal == 0)
                {//本次核销金额不能为0或未空
                    return tmpResult.AddError(strOutPage + "本次核销金额不能为0或未空！", (outDetail.__RowIndex + 1));
                }
                // Signs are ignored, so rows of either sign are checked the same way: with
                // UnnCompleteTotal 50, amounts of -30 or 50 pass while 60 or -60 fail.
                if (Math.Abs(outDetail.NChargeOffTotal ?? 0) > Math.Abs(outDetail.UnnCompleteTotal ?? 0))
                {//出库界面改变了核销值带负号
                    return tmpResult.AddError(strOutPage + "本次核销金额的绝对值必须小于等于未结算金额的绝对值", (outDetail.__RowIndex + 1));
                }
            }
            if (dto.Detailsin != null)
            foreach (var inDetail in dto.Detailsin)
            {
                var tmpResult = new List<ValidationResult>();
                string strINBid = string.Format("单据下表体第{0}行的往来单位信息与{1}不一致", inDetail.__RowIndex + 1, strcllbr);
                string strInPage = string.Format("单据下表体第{0}行", inDetail.__RowIndex + 1);
                if (inDetail.RedWord != 0)
                {
                    return tmpResult.AddError(strInPage + "单据已经被红冲！", (inDetail.__RowIndex + 1));
                
                }
                // Detailsin rows are matched against the header BID, not ChargeOffBID; the row BID
                // is a plain int, so a null header BID would fail every row.
                if (inDetail.BID != dto.BID)
                {//往来单位不相同
                    return tmpResult.AddError(strINBid, (inDetail.__RowIndex + 1));
                }
                if (inDetail.CID != dto.CID)
                {
                    return tmpResult.AddError(strInPage + "币种信息和本次核销币种信息不一致", (inDetail.__RowIndex + 1));
                }
                if (inDetail.NChargeOffTotal == 0)
                {//本次核销金额不能为0或未空
                    return tmpResult.AddError(strInPage + "本次核销金额不能为0或为空！", (inDetail.__RowIndex + 1));
                }
                if (Math.Abs(inDetail.NChargeOffTotal ?? 0) > Math.Abs(inDetail.UnnCompleteTotal ?? 0))
                {//出库界面改变了核销值带负号
                    return tmpResult.AddError(strInPage + "本次核销金额的绝对值必须小于等于未结算金额的绝对值", (inDetail.__RowIndex + 1));
                }
            }

            // The sums run only after all row checks pass. Example: out amounts of 30 and 20 give
            // 50, which must equal NTotalMoney exactly; a null NTotalMoney always fails, because a
            // decimal sum never equals null.
            foreach (var outDetail in dto.Detailsout)
            {
                loutTotal += outDetail.NChargeOffTotal ?? 0;
            }
            if (dto.Detailsin != null)
            foreach (var inDetail in dto.Detailsin)
            {
                linTotal += inDetail.NChargeOffTotal ?? 0;
            }

            // A zero sum is rejected even when every row is non-zero, as with out rows of 30 and
            // -30; the in sum only counts for ChargeOffType 0 or 1.
            if (loutTotal == decimal.Zero || ((dto.ChargeOffType == 0 || dto.ChargeOffType == 1) && linTotal == decimal.Zero))
            {//表体中本次核销金额不能为空！
                return new List<ValidationResult>().AddError("表体中本次核销金额不能为0或为空！");
            }

            if (loutTotal != dto.NTotalMoney)
            {
                return new List<ValidationResult>().AddError("上表体的本次核销金额不等于表头本单核销金额,请确认后重试");
            }
            if ((dto.ChargeOffType == 0 || dto.ChargeOffType == 1) && linTotal != dto.NTotalMoney)
            {
                return new List<ValidationResult>().AddError("下表体的本次核销金额不等于表头本单核销金额,请确认后重试");
            }

            return null;
        }


    }
}
