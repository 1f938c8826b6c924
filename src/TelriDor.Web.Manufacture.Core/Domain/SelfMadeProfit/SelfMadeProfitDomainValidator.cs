/*
 * Validates a self-made profit bill entity and throws a BillHandleResultException at the first
 * rule it breaks. CheckBill runs the index checks and then the detail checks. The index checks run
 * in this order: three licence results from the dog service, each of which must return Code
 * "SUCCESS"; an active-account check for the session's tenant; and a bill code check. After that,
 * each product row with a positive MQty gets numeric consistency rules and an in/out quantity
 * check. The dog service and the session are held for the validator's lifetime and are shared by
 * every call.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Domain;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeProfit
{
    class SelfMadeProfitDomainValidator
    {
        /// <summary>
        /// Only TenantId is read from the session, and it is passed to the account-active check.
        /// </summary>
        private readonly ITelriDorSession session;
        private readonly IDogsAppService dog;

        internal SelfMadeProfitDomainValidator(ITelriDorSession session, IDogsAppService dog)
        {
            this.session = session;
            this.dog = dog;

        }

        /// <summary>
        /// Index checks run before detail checks, so a failure in the index stage stops validation
        /// before the detail stage begins.
        /// </summary>
        internal void CheckBill(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> context)
        {
            CheckBillIndex(context);

            CheckBillDetails(context);
        }

        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;

            //授权验证
            var result = dog.ValidateDogInfo(dbContext);
            // ThrowError throws only when its condition is true, so a result whose Code differs
            // from "SUCCESS" aborts with the service's own message.
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            result = dog.ValidateToken(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            // The account is validated against the master database name rather than the current
            // dbContext's database.
            var fxMasterDBName = ConnectionUtils.GetFxMasterDBName;
            result = dog.ValidateAccount(dbContext, fxMasterDBName);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);


            var publicDomainValidator = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(context.dbContext);

            publicDomainValidator.CheckAccountActived(session.TenantId);

            // When IfBillCode is false, the plain bill code check is used; when it is true, the
            // check-with-confirm variant runs instead.
            if (!UserConfigSetting.IfBillCode)
                publicDomainValidator.CheckBillCode((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            else
                publicDomainValidator.CheckBillCodeWithConfirm((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);

            // 明细单，数量、金额、单价进行判断
            foreach (var product in entity.Products)
            {
                // Rows whose MQty is zero or negative skip every rule below, including the
                // quantity-range check.
                if (product.MQty > 0)
                {
                    // Error messages add 1 to the zero-based __RowIndex, so index 0 is reported as
                    // row 1.
                    BillHandleResultException.ThrowError(product.Qty <= 0,
                       $"单据第{product.__RowIndex + 1}行的商品，数量不能为 0 或负数，请确认后重试！");
                    if (product.Total < 0 || product.Discount < 0 || product.DiscountTotal < 0 || product.TaxTotal < 0)
                    {
                        BillHandleResultException.ThrowError($"单据第{product.__RowIndex + 1}行的商品，存在金额为负数的情况，请确认后重试！");
                    }
                    if (product.Price < 0 || product.DiscountPrice < 0 || product.TaxPrice < 0)
                    {
                        BillHandleResultException.ThrowError($"单据第{product.__RowIndex + 1}行的商品，存在价格为负数的情况，请确认后重试！");
                    }
                    // With a discount, Total, DiscountTotal and TaxTotal must be all zero or all
                    // non-zero. For example, 100, 90 and 0 is mixed and throws. The same rule
                    // applies to the three prices.
                    if (product.Discount > 0)
                    {
                        // 明细数据 除“数量”以外要么都为 0 要么都不能为零
                        if ((product.Total != 0 && product.DiscountTotal != 0 && product.TaxTotal != 0) || (product.Total == 0 && product.DiscountTotal == 0 && product.TaxTotal == 0))
                        {
                        }
                        else
                        {
                            BillHandleResultException.ThrowError($"单据第{product.__RowIndex + 1}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！");
                        }
                        if ((product.Price != 0 && product.DiscountPrice != 0 && product.TaxPrice != 0) || (product.Price == 0 && product.DiscountPrice == 0 && product.TaxPrice == 0))
                        {
                        }
                        else
                        {
                            BillHandleResultException.ThrowError($"单据第{product.__RowIndex + 1}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！");
                        }

                    }
                    else
                    {
                        // 明细数据 除“数量”以外要么都为 0 要么都不能为零
                        if ((product.DiscountTotal != 0 && product.TaxTotal != 0) || (product.DiscountTotal == 0 && product.TaxTotal == 0))
                        {
                        }
                        else
                        {
                            BillHandleResultException.ThrowError($"单据第{product.__RowIndex + 1}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！");
                        }
                        if ((product.DiscountPrice != 0 && product.TaxPrice != 0) || (product.DiscountPrice == 0 && product.TaxPrice == 0))
                        {
                        }
                        else
                        {
                            BillHandleResultException.ThrowError($"单据第{product.__RowIndex + 1}行的明细数据中，折后单价 或 或 含税单价 存在零和非零同时存在的情况，请确认后重试！");
                        }
                    }

                    // A new core validator is built on the same dbContext for each qualifying row.
                    var comDomainValidator = new TelriDor.Web.CoreModules.Core.Common.Validation.CommonDomainValidator(context.dbContext);


                    // 出入库数量校验
                    comDomainValidator.CheckBuyAndSaleAmountValidator(product, false);
                }
            }
        }

        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeProfitIndex_Entity> context)
        {


        }
    }
}
