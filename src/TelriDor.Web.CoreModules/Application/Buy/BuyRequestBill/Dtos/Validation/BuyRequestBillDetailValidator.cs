/*
 * Checks each detail row of a BuyRequestBillInput and stops at the first failing check, returning
 * that check's list; null means nothing failed. For each row it checks, in order, the supplier
 * when one is set, the product through PTypeValidator, the base unit and the business unit through
 * CommonAppValidator.CheckUnit, and then required fields: product code, business quantity,
 * discount, tax and need date. Messages carry the one-based row number __RowIndex + 1 and a
 * lowercase column key such as "mqty".
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CoreModules.Application.Common.Validation;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos.Validation
{
    public class BuyRequestBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        public IBillPTypeValidator PTypeValidator { get; set; }

        public IBillStockValidator StockValidator { get; set; }

        public IBillCargoValidator CargoValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public BuyRequestBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// 校验器
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            // Any other target type, or null, returns null and so counts as passing.
            var model = target as BuyRequestBillInput;
            if (null == model)
            {
                return null;
            }
            if (model.Details == null || model.Details.Count == 0)
                return new List<ValidationResult>().AddError("请选择商品");
            foreach (BuyRequestBillInputDetail item in model.Details)
            {
               

                // The supplier is optional per row; a null, zero or negative DealBID skips the
                // lookup.
                if (item.DealBID != null && item.DealBID > 0)
                {
                    var checkbtypedetail = BtypeValidator.Validate(item.DealBID, item.__RowIndex + 1, item.DealBName, "dealbid", "往来单位");
                    if (checkbtypedetail.HasError()) return checkbtypedetail;
                }

                // Passes the header's BillType (cast to int) with the row's PID and costing
                // method; costprice is passed as null.
                var checktypedetail = PTypeValidator.Validate((int)model.BillType, true, id: item.PID, costprice: null, (int)item.CostingMethod,
                    item.__RowIndex + 1, item.FullName, "usercode");
                if (checktypedetail.HasError()) return checktypedetail;

                // A null PID or UID becomes 0, so a row without a product or unit still reaches
                // CheckUnit, using id 0.
                var checkunitdetail = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, item.UID ?? 0,  item.__RowIndex + 1, item.FullName, "usercode");
                if (checkunitdetail.HasError()) return checkunitdetail;

                // Same check for the business unit MUID, with an extra false argument that the
                // base-unit call above does not pass.
                var checkmunitdetail = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, item.MUID ?? 0,  item.__RowIndex + 1, item.FullName, "usercode", false);
                if (checkmunitdetail.HasError()) return checkmunitdetail;

                var result = new List<ValidationResult>();
                // For __RowIndex 2 the prefix reads 单据表体第3行商品没有填写, and each check below appends
                // the name of the missing field.
                var str = $"单据表体第{ item.__RowIndex +1}行商品没有填写";
                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return result.AddError(str+"商品！", item.__RowIndex + 1, "usercode");
                }
                // Only null or exactly 0 is rejected here.
                if (item.MQty == null || item.MQty==0)
                {
                    return result.AddError(str + "数量！", item.__RowIndex + 1, "mqty");
                }
                // The Discount setter ignores null, so null here means no value was ever assigned;
                // a negative value fails with its own message.
                if (item.Discount == null)
                {
                    return result.AddError(str + "扣率！", item.__RowIndex + 1, "discount");
                }
                else if(item.Discount < 0)
                {
                    return result.AddError(str + "扣率，且系统要求大于等于0！", item.__RowIndex + 1, "discount");
                }
                if (item.Tax == null)
                {
                    return result.AddError(str + "税率！", item.__RowIndex + 1, "tax");
                }
                if (item.RequestDate == null)
                {
                    return result.AddError(str + "需求日期！", item.__RowIndex + 1, "requestdate");
                }

            }
            // Reached only when every row passed every check.
            return null;
        }
    }
}
