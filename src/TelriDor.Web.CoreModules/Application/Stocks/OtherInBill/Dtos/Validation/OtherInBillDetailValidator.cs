/*
 * Checks each detail row of an other-in bill and stops at the first problem found. Row checks run
 * in a fixed order: product, base unit, use unit, batch number, free item, row warehouse, cargo
 * slot, then quantities, prices and totals. The PTypeValidator, StockValidator and CargoValidator
 * properties are not set by the constructor, so they must be assigned before Validate runs. Each
 * error carries the row as __RowIndex + 1 and a lower-case field key. A null result means the
 * target was not an OtherInBillInput or every row passed.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos.Validation
{
    /// <summary>
    /// 数据合法性验证
    /// </summary>
    public class OtherInBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Kept so that each check can open its own context. Validate calls Create here and again
        /// for every row's stock check.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        public IBillPTypeValidator PTypeValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="dbConnectionFactory"></param>
        public OtherInBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            // Only the factory comes through the constructor. The validator properties above are
            // assigned elsewhere.
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 数据校验
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            // Built before the null check, so a context is created even when the target is not an
            // OtherInBillInput.
            var validator = new CommonDomainValidator(_dbConnectionFactory.Create());
            var targetEntity = target as OtherInBillInput;
            //单据必须录入行
            if (targetEntity == null)
            {
                // The as-cast yields null for a null target or any other type, and then nothing is
                // checked.
                return null;
            }
            else if (targetEntity.Details == null || targetEntity.Details.Count == 0)
            {
                // An empty list and a null list are treated alike: the error points at row 1,
                // field usercode.
                return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");
            }
            else
            {
                // Every check inside the loop returns as soon as it finds an error. Only the first
                // failing row and the first failing rule are reported, so the order of the checks
                // decides which message the user sees.
                foreach (var Details1 in targetEntity.Details)
                {
                    //商品名称
                    List<ValidationResult> resultList = PTypeValidator.Validate(
                        (int)targetEntity.BillType, targetEntity.Draft, Details1.PID, null,
                        Details1.CostingMethod, Details1.__RowIndex + 1, Details1.FullName, "usercode", 0);
                    if (resultList.HasError()) return resultList;

                    //数量
                    resultList = CommonAppValidator.CheckUnit(_dbConnectionFactory, Details1.PID ?? 0, Details1.UID ?? 0,
                        Details1.__RowIndex + 1, Details1.FullName, "usercode", true);
                    if (resultList.HasError()) return resultList;

                  
                    // Repeats the unit check for the use unit MUID, with the last flag false.
                    resultList = CommonAppValidator.CheckUnit(_dbConnectionFactory, Details1.PID ?? 0, Details1.MUID ?? 0,
                      Details1.__RowIndex + 1, Details1.FullName, "usercode", false);
                    if (resultList.HasError()) return resultList;

                    //批号
                    resultList = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, targetEntity.Draft,
                        Details1.PID ?? 0, Details1.CostingMethod,
                        Details1.GoodsNumber, Details1.__RowIndex + 1,
                        Details1.FullName,"goodsnumber", true);
                    if (resultList.HasError()) return resultList;
                    //自由项
                    resultList = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, Details1.PID ?? 0,
                        Details1.ItemID ?? 0, Details1.__RowIndex + 1,
                        Details1.FullName, "itemid");
                    if (resultList.HasError()) return resultList;

                    //仓库是否存在
                    resultList = StockValidator.NewValidate(_dbConnectionFactory.Create(),
                        Details1.KID ?? 0, targetEntity.SID, Details1.__RowIndex + 1,
                        targetEntity.KInFullName, "kid", "入库仓库", targetEntity.BillType,
                        targetEntity.KInID.Value);
                    if (resultList.HasError()) return resultList;
                    //校验货位

                    if (targetEntity.ImportType != 1060)//不是结余导入校验这些数据
                    {
                        resultList = CargoValidator.Validate(Details1.CargoID, Details1.__RowIndex + 1,
                          Details1.KID ?? 0, Details1.CargoFullname, "cargoid", "货位");
                        if (resultList.HasError()) return resultList;

                    }

                    // Created fresh for each row. It only ever holds the single error that is
                    // returned.
                    var returnList = new List<ValidationResult>();

                    //业务级验证
                    if (validator.IsServicePType(Details1.PID ?? 0))
                    {
                        return returnList.AddError(string.Format("单据第{0}行商品是服务商品，不能保存！", Details1.__RowIndex + 1),
                            Details1.__RowIndex + 1, "usercode");
                    }

                    // strLog is the prefix for missing-value messages, and strMsg is the prefix
                    // for zero-not-allowed messages.
                    string strLog = string.Format("单据表体第{0}行商品没有填写", Details1.__RowIndex + 1);
                    string strMsg = string.Format("单据表体第{0}行商品", Details1.__RowIndex + 1);

                    // The use-unit quantity is required only when the DoubleUnit setting is on. A
                    // null MQty fails the == null test, and a null never passes the < 0 test
                    // below.
                    if ((Details1.MQty == null || Details1.MQty == 0) && UserConfigSetting.DoubleUnit)
                    {
                        return returnList.AddError(strLog + "数量！", Details1.__RowIndex + 1, "mqty");
                    }
                    if (Details1.MQty < 0 && UserConfigSetting.DoubleUnit)
                    {
                        return returnList.AddError(string.Format("单据表体第{0}行商品数量不能为负数", Details1.__RowIndex + 1), Details1.__RowIndex + 1, "mqty");
                    }
                    // The base quantity is required whatever the unit setting, so null or 0 is
                    // rejected before the sign test.
                    if (Details1.Qty == null || Details1.Qty == 0)
                    {
                        return returnList.AddError(strLog + "基本单位数量！", Details1.__RowIndex + 1, "qty");
                    }
                    if (Details1.Qty < 0)
                    {
                        return returnList.AddError(string.Format("单据表体第{0}行商品基本单位数量不能为负数", Details1.__RowIndex + 1), Details1.__RowIndex + 1, "qty");
                    }
                    // Null checks on MPrice, Price and Total come before the zero checks. A
                    // missing value therefore reports "not filled" rather than "zero".
                    if (Details1.MPrice == null)
                    {
                        return returnList.AddError(strLog + "入库单价！", Details1.__RowIndex + 1, "mprice");
                    }
                    if (Details1.Price == null)
                    {
                        return returnList.AddError(strLog + "基本单位入库价格！", Details1.__RowIndex + 1, "price");
                    }
                    if (Details1.Total == null)
                    {
                        return returnList.AddError(strLog + "金额！", Details1.__RowIndex + 1, "total");
                    }

                    // Zero is rejected only when zero prices are not allowed. LIMIT_CHECKCOSTPRICE
                    // then picks the message. For example, with MPrice 0 and LIMIT_CHECKCOSTPRICE
                    // false, the generic permission message is returned with row -1 and an empty
                    // field, so no cell is highlighted.
                    if (LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO == false && Details1.MPrice == 0)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return returnList.AddError(strMsg + "入库单价不允许为零！", Details1.__RowIndex + 1, "mprice");
                        }
                        else
                            return returnList.AddError("没有“允许仓储单据中商品单价为0”的权限，" + string.Format("表体第{0}行", Details1.__RowIndex + 1) + "不能保存！", -1, "");
                    }

                    // Applies the same zero rule and message choice to the base-unit price.
                    if (LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO == false && Details1.Price == 0)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return returnList.AddError(strMsg + "基本单位入库价格不允许为零！", Details1.__RowIndex + 1, "price");
                        }
                        else
                            return returnList.AddError("没有“允许仓储单据中商品单价为0”的权限，" + string.Format("表体第{0}行", Details1.__RowIndex + 1) + "不能保存！", -1, "");
                    }

                    // Applies the same zero rule to the line total, even when both prices passed.
                    if (LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO == false && Details1.Total == 0)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return returnList.AddError(strMsg + "金额不允许为零！", Details1.__RowIndex + 1, "total");
                        }
                        else
                            return returnList.AddError("没有“允许仓储单据中商品单价为0”的权限，" + string.Format("表体第{0}行", Details1.__RowIndex + 1) + "不能保存！", -1, "");
                    }
                    // For negative values, the field key is blank when LIMIT_CHECKCOSTPRICE is off
                    // and the header's BillNumberID is above 0. Otherwise the error points at the
                    // cell.
                    if (Details1.MPrice < 0)
                    {
                        return returnList.AddError(strLog + "入库单价不允许为负！", Details1.__RowIndex + 1, (!LimitSetting.LIMIT_CHECKCOSTPRICE && targetEntity.BillNumberID > 0) ? "" : "mprice");
                    }
                    if (Details1.Price < 0)
                    {
                        return returnList.AddError(strLog + "基本单位入库价格不允许为负！", Details1.__RowIndex + 1, (!LimitSetting.LIMIT_CHECKCOSTPRICE && targetEntity.BillNumberID > 0) ? "" : "price");
                    }
                    if (Details1.Total < 0)
                    {
                        return returnList.AddError(strLog + "金额不允许为负！", Details1.__RowIndex + 1, ((!LimitSetting.LIMIT_CHECKCOSTPRICE && targetEntity.BillNumberID > 0) ? "" : "total"));
                    }

                    // Float-unit fields are required only with DoubleUnit on and FloatUID above 0.
                    // A null FloatUID makes the comparison false, so the row is skipped.
                    if (UserConfigSetting.DoubleUnit && Details1.FloatUID > 0)
                    {
                        if (Details1.FloatUnitRate == null)
                        {
                            return returnList.AddError(strLog + "浮动换算率！", Details1.__RowIndex + 1, "floatunitrate");
                        }
                        if (Details1.FloatQty == null)
                        {
                            return returnList.AddError(strLog + "浮动单位数量！", Details1.__RowIndex + 1, "floatqty");
                        }
                    }

                }
                // Reached only after every row has passed every check.
                return null;
            }
        }

    }

}
