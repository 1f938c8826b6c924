/*
 * Checks the detail rows of a batch top-up bill. An input that is not a VipAddMoneyBatchBillInput
 * yields null, and a missing or empty Details list yields one error. Otherwise the rows are
 * checked in order, and the first failed rule ends the check with one error naming the row and
 * column. Null is returned when every row passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos;

namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos.Validation
{

    public class VipAddMoneyBatchBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public VipAddMoneyBatchBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;

        }
        public override List<ValidationResult> Validate(object target)
        {
            var source = target as VipAddMoneyBatchBillInput;
            if (source == null) { return null; }

            #region 表身验证

            //会员卡表体为空
            if (source.Details == null || source.Details.Count == 0)
                return new List<ValidationResult>().AddError("请选择会员卡！", string.Empty);

            var results = new List<ValidationResult>();
            foreach (var item in source.Details)
            {
                // Rows are reported one-based, so a row with __RowIndex 0 appears as row 1 in
                // every message about it.
                var baseMmessage = string.Format("单据表体第{0}行会员卡没有填写", (item.__RowIndex + 1));

                //充值金额必填
                if (item.ChargeMoney == 0)
                    return results.AddError(baseMmessage + "充值金额！", item.__RowIndex + 1, "chargemoney");
                //到期日期不能为空
                if (item.ExpiryDate == DateTime.MinValue)
                    return results.AddError(baseMmessage + "有效期至！", item.__RowIndex + 1, "expirydate");

                // This is reached only when ChargeMoney is non-zero. A negative amount is rejected
                // unless LimitSetting.LIMIT_VIP_CARD_MONEY_DEACTIVE is true, so -50 passes only
                // with that flag set.
                if (!LimitSetting.LIMIT_VIP_CARD_MONEY_DEACTIVE && item.ChargeMoney < 0)
                    return results.AddError("充值金额不允许为负数！", item.__RowIndex + 1, "chargemoney");

                //充值后金额不能小于0
                if (item.AfterChargeMoney < 0)
                    return results.AddError(string.Format("单据表体第{0}行充值后金额不能小于零！", (item.__RowIndex + 1)), item.__RowIndex + 1, "chargemoney");




            }
            #endregion
            return null;
        }

    }
}
