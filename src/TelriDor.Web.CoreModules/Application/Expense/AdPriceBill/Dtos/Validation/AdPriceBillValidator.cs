/*
 * Validates an AdPriceBillInput before it is saved. The header validator checks department,
 * warehouse, handler and counterpart in that order. The detail validator first rejects an empty
 * body and duplicated warehouse/product rows under moving or monthly costing. It then runs a fixed
 * chain of checks on each row, ending with the value rules chosen by costing method and
 * AdjustType. Both validators stop at the first failure and return that result list, and return
 * null when everything passes or the target is not an AdPriceBillInput. The sub-validators are set
 * through properties and are called without null checks, so they must be assigned before Validate
 * runs.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

using TelriDor.Web.Logger;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Core.NumericCalculator;

using TelriDor;

namespace TelriDor.Web.CoreModules.Application.Expense.AdPriceBill.Dtos.Validation
{
    /// <summary>
    /// 数据验证类。
    /// </summary>

    public class AdPriceBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Factory handed to the domain validator and to the CommonAppValidator unit, goods-number
        /// and free-item checks.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 商品验证器。
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }
        /// <summary>
        /// 仓库验证器。
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        /// <summary>
        /// 货位验证器。
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }
        /// <summary>
        /// 员工验证器。
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// Receives only the connection factory. The validator properties are filled separately.
        /// </summary>
        public AdPriceBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {

            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// 数据验证方法，验证的方法从用户从界面输入的 Model 传入。
        /// </summary>
        /// <param name="target">需要进行验证的模型数据。</param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)

        {
            // Domain validator on a fresh context from the factory. It is used only for the
            // service-product test further down.
            CommonDomainValidator validator = new CommonDomainValidator(_dbConnectionFactory.Create());
            // A target of any other type gives null, so the method falls through and returns null.
            AdPriceBillInput model = target as AdPriceBillInput;
            if (model != null)
            {

                // A null or empty Details list fails at once with row number 1.
                if (model.Details == null || model.Details.Count == 0)
                {
                    return new List<ValidationResult>().AddError("请选择商品", 1);
                }
                #region 同一商品成本算法在移动和月平均存在二份
                // The duplicate test runs only when the global costing setting is 0, 2 or 4.
                if (Array.IndexOf(new int[] { 0, 2, 4 }, UserConfigSetting.Costing) >= 0)
                {//只有移动加权或全月才这样
                    // Keeps rows whose CostingMethod is 0, 2 or 4 and groups them by the string
                    // "KID_PID". It takes the first row of the first group with more than one
                    // member. For example, two rows with KID 5 and PID 12 share the key "5_12". A
                    // null KID gives the key "_12".
                    var _repeat = model.Details.Where(pre => Array.IndexOf(new int[] { 0, 2, 4 }, pre.CostingMethod) >= 0).GroupBy(x => $"{x.KID}_{x.PID}", (e => e)).Where(pre => pre.Count() > 1).Select(select => select.FirstOrDefault()).FirstOrDefault();
                    if (_repeat != null)
                    {
                        string messageError = "成本算法为移动加权或全月平均情况下，商品【{0}】存在重复，不能保存！".FormatString(_repeat.FullName);
                        // Reports the duplicate at that row's position, counted from 1.
                        return new List<ValidationResult>().AddError(messageError, _repeat.__RowIndex + 1);
                    }
                }
                #endregion
                // Rows are checked in list order, so the first failing row is the one reported.
                foreach (var item in model.Details)
                {
                    #region 检查开始
                    // One-based row number, used in the error messages.
                    int currentIndex = item.__RowIndex + 1;
                    // Product check covering bill type, draft state, cost price and costing
                    // method, with "usercode" as the field key for its error.
                    var ptypeMsg = PTypeValidator.Validate((int)model.BillType, model.Draft, item.PID, item.GoodsCostPrice, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode");
                    List<ValidationResult> resultList = new List<ValidationResult>();
                    // Shared prefix; each branch appends the name of the missing field.
                    string msg = $"单据表体第{item.__RowIndex + 1}行商品没有填写";
                    if (ptypeMsg.HasError())
                    {
                        return ptypeMsg;
                    }
                    // Unit check for the product and package pair. A null PID or UID is passed as
                    // 0.
                    var unitMsg = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, item.UID ?? 0, item.__RowIndex + 1, item.FullName, "usercode");
                    if (unitMsg.HasError())
                    {
                        return unitMsg;
                    }
                    //出库时，成本算法月平均，箱号不能为空
                    if (UserConfigSetting.Costing == 3 ||
                        (UserConfigSetting.Costing == 4 && item.CostingMethod == 3))
                    {
                        var goodsnumberMsg = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, model.Draft, item.PID ?? 0, item.CostingMethod, item.GoodsNumber, item.__RowIndex + 1, item.FullName, "goodsnumber");
                        if (goodsnumberMsg.HasError())
                        {
                            return goodsnumberMsg;
                        }
                        //新增赠品校验
                        var freeItem = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, item.PID ?? 0, item.ItemID ?? 0, item.__RowIndex + 1, item.FullName, "itemid");
                        if (freeItem.HasError())
                        {
                            return freeItem;
                        }
                        // Only rows costed by month-average must also pass the cargo check within
                        // the row's warehouse.
                        if (item.CostingMethod == 3)//出的是月平成本
                        {
                            var checkCargoMsg = this.CargoValidator.Validate(item.CargoId, item.__RowIndex + 1, item.KID ?? 0, item.CargoFullName, "cargoid", "货位");
                            if (checkCargoMsg.HasError())
                            {
                                return checkCargoMsg;
                            }
                        }
                    }
                    // Row warehouse check against the header department.
                    var kidMsg = this.StockValidator.Validate(item.KID, model.SID, item.__RowIndex + 1, item.KFullName, "kid", "出库仓库");
                    if (kidMsg.HasError())
                    {
                        return kidMsg;
                    }
                    // Service products are refused even when every other check passed.
                    if (validator.IsServicePType(item.PID ?? 0))
                    {
                        return resultList.AddError($"单据第{item.__RowIndex + 1}行商品是服务商品，不能保存！", item.__RowIndex + 1);
                    }
                    // An empty UserCode is reported as a missing product.
                    if (string.IsNullOrEmpty(item.UserCode))
                    {
                        return resultList.AddError(msg + "商品！", item.__RowIndex + 1);
                    }
                    // True for costing methods 0 and 2, which the message below names as moving
                    // and full-month.
                    bool flag = item.CostingMethod == 0 || item.CostingMethod == 2;
                    // AdjustType 2 (by quantity) is refused for those methods.
                    if (flag && model.AdjustType == 2)
                    {
                        return resultList.AddError($"单据第{(item.__RowIndex + 1)}行商品为移动和全月成本算法，不支持按数量调整，请选择按调整金额或者调后单价!！", item.__RowIndex + 1);
                    }
                    // Needs a non-zero ChangeTotal for methods 0 or 2 with AdjustType 0, or for
                    // method 2 with AdjustType 1.
                    if ((flag && model.AdjustType == 0) || (item.CostingMethod == 2 && model.AdjustType == 1))
                    {
                        if (item.ChangeTotal == null || item.ChangeTotal == 0)
                        {
                            return resultList.AddError(msg + "调整金额！", currentIndex, "changetotal");

                        }
                    }
                    else if (item.CostingMethod == 0 && model.AdjustType == 1)
                    {
                        if (item.AfterPrice == null || item.AfterPrice < 0)
                        {
                            return resultList.AddError(msg + "调后单价！", currentIndex, "afterprice");
                        }
                    }
                    else if (item.CostingMethod != 0 && item.CostingMethod != 2)
                    {
                        if (item.Qty == null || item.Qty == 0)
                        {
                            return resultList.AddError(msg + "数量！", item.__RowIndex + 1, "qty");
                        }
                        if (item.AfterTotal == null)
                        {
                            return resultList.AddError(msg + "调后金额！", item.__RowIndex + 1, "aftertotal");
                        }
                        if (item.AfterPrice == null)
                        {
                            return resultList.AddError(msg + "调后单价！", item.__RowIndex + 1, "afterprice");
                        }
                        if (item.AfterPrice < 0)
                        {
                            return resultList.AddError($"单据第{item.__RowIndex + 1}行商品调后单价不能为负数！", item.__RowIndex + 1, "afterprice");
                        }
                        if (item.AfterTotal < 0)
                        {
                            return resultList.AddError($"单据第{item.__RowIndex + 1}行商品调后金额不能为负数！", item.__RowIndex + 1, "aftertotal");
                        }
                        // Both sides are passed through ToTotal before comparing. A row with
                        // AfterTotal 150, BeforeTotal 100 and ChangeTotal 40 fails this check.
                        if (item.AfterTotal.ToTotal() - item.BeforeTotal.ToTotal() != item.ChangeTotal.ToTotal())
                        {
                            return resultList.AddError($"单据第{item.__RowIndex + 1}行商品调后金额减调前金额不等于调整金额，不能保存！", item.__RowIndex + 1, "aftertotal");
                        }
                        // The floating rate and quantity are required only in double-unit mode and
                        // when a floating unit is chosen.
                        if (UserConfigSetting.DoubleUnit && item.FloatUID != null && item.FloatUID > 0)
                        {
                            if (item.FloatUnitRate == null)
                            {
                                return resultList.AddError(msg + "浮动换算率！", item.__RowIndex + 1, "floatunitrate");
                            }
                            if (item.FloatQty == null)
                            {
                                return resultList.AddError(msg + "浮动单位数量！", item.__RowIndex + 1, "floatqty");
                            }
                        }
                    }
                    #endregion
                }
            }
            // Null means no error was found.
            return null;
        }
    }

    /// <summary>
    /// 数据验证类。
    /// </summary>
    public class AdPriceBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// 仓库验证服务。
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        /// <summary>
        /// 营业部服务验证器。
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        /// <summary>
        /// 员工验证器。
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }
        /// <summary>
        /// 往来单验证器
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }
        /// <summary>
        /// 银行验证器
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }



        /// <summary>
        /// 数据验证方法，验证的方法从用户从界面输入的 Model 传入。
        /// </summary>
        /// <param name="target">需要进行验证的模型数据。</param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            // The header validator also accepts any object and ignores targets of other types.
            AdPriceBillInput model = target as AdPriceBillInput;

            if (model == null) return null;
            #region 营业部

            var stypeMsg = StypeValidator.Validate(model.SID, model.SFullName, "sid");
            if (stypeMsg.HasError()) return stypeMsg;
            #endregion
            #region     调货出库
            // Passes -1 where the row number goes, since the header warehouse belongs to no row.
            var stockidMsg = StockValidator.Validate(model.KID, model.SID, -1, model.KFullName, "kid", "调货仓库");
            if (stockidMsg.HasError()) return stockidMsg;
            #endregion
            #region 经手人
            // Handler check, also passing -1 for the row.
            var etypeMsg = EtypeValidator.Validate(model.EID, -1, model.EFullName, "eid", "经手人");
            if (etypeMsg.HasError()) return etypeMsg;
            #endregion
            #region   往来单位
            // Counterpart check, the last step of the header chain.
            var dtypeMsg = DtypeValidator.Validate(model.DID, model.DFullName, "did");
            if (dtypeMsg.HasError()) return dtypeMsg;
            #endregion
            // All header checks passed.
            return null;
        }

    }
}
