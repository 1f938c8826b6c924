/*
 * Checks each detail row of a sales delivery bill input and stops at the first problem, returning
 * a list with that one error, or null when the input is not a WtSendBillInput or every row passes.
 * For each row it runs the product check, unit checks for UID and MUID, batch number, free item,
 * warehouse against the header SID and cargo location. It then checks that code, quantity, prices,
 * discount, tax and totals are filled in. The database factory comes through the constructor and
 * is handed to the shared CommonAppValidator checks.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.WtSendBill.Dtos.Validation
{
    public class WtSendBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Passed to each CommonAppValidator call for its database access.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 商品资料验证器
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// 仓库验证器
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 货位验证器类
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }

        /// <summary>
        /// 经手人验证器
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        public WtSendBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// A null result means no errors; a failing check's own result list is returned at once.
        /// </summary>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            var model = target as WtSendBillInput;

            // A target of any other type, or null, is treated as valid.
            if (model == null) return null;

            // A bill with no rows fails as a whole, with one error that carries no row number.
            if (model.Details == null || model.Details.Count == 0) 
                return new List<System.ComponentModel.DataAnnotations.ValidationResult>().AddError("请选择商品", string.Empty); ;

            foreach (var d in model.Details)
            {
                #region 商品验证器
                // Row numbers passed to the validators are one-based: __RowIndex 0 is reported as
                // row 1. The bill type is cast to int for this validator.
                var ptyperesult = PTypeValidator.Validate((int)model.BillType
                    , model.Draft
                    , d.PID
                    , d.GoodsCostPrice
                    , d.CostingMethod
                    , d.__RowIndex + 1, d.FullName, "usercode");
                if (ptyperesult.HasError()) return ptyperesult;
                #endregion

                #region 商品单位检验
                // Missing PID or UID values are passed as 0. The last argument is true here and
                // false in the MUID call below; apart from UID versus MUID, that is the only
                // difference between the two calls.
                var unithostresult = CommonAppValidator.CheckUnit(_dbConnectionFactory,
                    d.PID ?? 0,
                    d.UID ?? 0,
                    d.__RowIndex + 1, d.FullName, "usercode", true);
                if (unithostresult.HasError()) return unithostresult;
                var unitsubresult = CommonAppValidator.CheckUnit(_dbConnectionFactory,
                    d.PID ?? 0,
                    d.MUID ?? 0,
                    d.__RowIndex + 1, d.FullName, "usercode", false);
                if (unitsubresult.HasError()) return unitsubresult;
                #endregion

                #region 商品批号验证器
                // Uses the header's Draft flag together with the row's costing method and batch
                // number.
                var gnumresult = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory,
                    model.Draft,
                    d.PID ?? 0,
                    d.CostingMethod,
                    d.GoodsNumber,
                    d.__RowIndex + 1, d.FullName,
                    "goodsnumber", false);
                if (gnumresult.HasError()) return gnumresult;
                #endregion

                #region 检查商品自由项
                var itemresult = CommonAppValidator.CheckFreeItem(_dbConnectionFactory,
                    d.PID ?? 0, d.ItemID ?? 0, d.__RowIndex + 1, d.FullName, "itemid");
                if (itemresult.HasError()) return itemresult;
                #endregion

                #region 库位验证器
                // The row's warehouse is checked against the header SID and is labelled as the
                // outbound warehouse.
                var contrast = StockValidator.Validate(d.KID ?? 0, model.SID, d.__RowIndex + 1, d.KFullName, "kfullname", "出库仓库");
                if (contrast.HasError()) return contrast;
                #endregion

                #region 检查货位信息
                // CargoID is passed as it is, while a missing KID becomes 0.
                var cargoresult = CargoValidator.Validate(d.CargoID, d.__RowIndex + 1, d.KID ?? 0, d.CargoFullName, "cargofullname", "货位");
                if (cargoresult.HasError()) return cargoresult;
                #endregion

                // Created fresh for each row; every check below returns at its first failure, so
                // the list holds at most one error.
                var errResult = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

                #region 单据表体数据验证
                int pos = d.__RowIndex + 1;
                // Shared message prefix: for __RowIndex 2, pos is 3, and each message below names
                // row 3 followed by the missing item.
                string text = $"单据表体第{pos}行商品没有填写";
                if (string.IsNullOrEmpty(d.UserCode))
                { return errResult.AddError( $"{text}商品！", (d.__RowIndex + 1), "usercode"); }

                // Quantity, prices and totals reject both null and zero.
                if (d.MQty == null || d.MQty == 0)
                {
                    return errResult.AddError( $"{text}数量！", (d.__RowIndex + 1), "mqty"); 
                }
                if (d.NMPrice == null || d.NMPrice == 0)
                {
                    return errResult.AddError( $"{text}单价！", (d.__RowIndex + 1), "nmprice");
                }

                if (d.NMTaxPrice == null || d.NMTaxPrice == 0)
                {
                    return errResult.AddError( $"{text}税后单价！", (d.__RowIndex + 1), "nmtaxprice");
                }
                if (d.NMDiscountPrice == null || d.NMDiscountPrice == 0)
                {
                    return errResult.AddError( $"{text}折后单价！", (d.__RowIndex + 1), "nmdiscountprice");
                }
                // Discount must be present and non-negative, so zero passes here, unlike the
                // prices.
                if (d.Discount == null)
                {
                    return errResult.AddError( $"{text}扣率！", (d.__RowIndex + 1), "discount");
                }
                if (d.Discount != null && d.Discount < 0)
                {
                    return errResult.AddError( $"{text}扣率，且系统要求大于等于0！", (d.__RowIndex + 1), "discount");
                }
                // Tax only has to be present, so zero and negative rates pass.
                if (d.Tax == null)
                {
                    return errResult.AddError( $"{text}税率！", (d.__RowIndex + 1), "tax");
                }
                if (d.NTotal == null || d.NTotal == 0)
                {
                    return errResult.AddError(  $"{text}金额！", (d.__RowIndex + 1), "ntotal");
                }

                if (d.NDiscountTotal == null || d.NDiscountTotal == 0)
                {
                    return errResult.AddError( $"{text}折后金额！", (d.__RowIndex + 1), "ndiscounttotal");
                }
                if (d.NTaxTotal == null || d.NTaxTotal == 0)
                {
                    return errResult.AddError( $"{text}含税金额！", (d.__RowIndex + 1), "ntaxtotal");
                }
                #endregion
            }
            // Reached only when every row passes all checks.
            return null;
        }
    }
}
