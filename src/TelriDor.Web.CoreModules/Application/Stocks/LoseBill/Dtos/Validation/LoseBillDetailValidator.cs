/*
 * Checks the detail rows of a loss bill and returns the first failure it finds. It returns null
 * when every row passes or the target is not a LoseBillInput. A missing or empty Details list
 * fails at once. Each row then goes, in order, through product, unit, batch-number, free-item and
 * cargo checks, then a database service-goods test, then quantity rules that depend on the
 * double-unit setting, then non-null price and total. Any failure ends the call, so at most one
 * error comes back.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos.Validation
{
    public class LoseBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        public IBillPTypeValidator PTypeValidator { get; set; }
        
        public IBillStockValidator StockValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }

        public LoseBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            // One CommonDomainValidator is built per call, before the type test, and reused for
            // every row's service-goods check.
            var domain = new CommonDomainValidator(_dbConnectionFactory.Create());
            LoseBillInput input = target as LoseBillInput;
            if (input == null) return null;
            //检查表体是否为空
            if (input.Details == null || input.Details.Count == 0)
            {
                return new List<System.ComponentModel.DataAnnotations.ValidationResult>()
                    .AddError("请选择商品", 1, "usercode");
            }
            else
            {
                foreach (var item in input.Details)
                {
                    // The product check receives the bill's BillType as an int, Draft, and the
                    // row's cost price and costing method. PID is passed even when null, and the
                    // row is __RowIndex + 1.
                    var rsPtype = PTypeValidator.Validate((int)input.BillType, input.Draft, item.PID, item.GoodsCostPrice, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode", 0);
                    if (rsPtype.HasError()) return rsPtype;
                  
                    // The base unit UID is checked before MUID. The last argument is true for UID
                    // and false for MUID, and null ids are checked as 0.
                    var rsUnit = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, item.UID ?? 0, item.__RowIndex + 1, item.FullName,"usercode",true);
                    if (rsUnit.HasError()) return rsUnit;
                    rsUnit = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, item.MUID ?? 0, item.__RowIndex + 1, item.FullName,"usercode",false);
                    if (rsUnit.HasError()) return rsUnit;

                    var rsGoodsNumber = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, input.Draft, item.PID ?? 0, item.CostingMethod, item.GoodsNumber, item.__RowIndex + 1, item.FullName,"goodsnumber",false);
                    if (rsGoodsNumber.HasError()) return rsGoodsNumber;

                    var rsFreeItem = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, item.PID ?? 0, item.ItemID ?? 0, item.__RowIndex + 1, item.FullName,"itemid");
                    if (rsFreeItem.HasError()) return rsFreeItem;

                    // The cargo slot is checked against the bill's outgoing warehouse, using 0
                    // when KOutID is null.
                    var resultCargo = CargoValidator.Validate(item.CargoID, item.__RowIndex + 1, input.KOutID ?? 0, item.CargoFullName,"cargoid","货位");
                    if (resultCargo.HasError()) return resultCargo;

                    var rsParams = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
                    /*检查商品是否为普通商品*/
                    bool isFormalPType = domain.IsServicePType(item.PID ?? 0);
                    // The flag holds IsServicePType's result, so true means a service good and the
                    // row is rejected.
                    if (isFormalPType)
                        return rsParams.AddError(string.Format("单据第{0}行商品是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1,"usercode");


                    var pleaseInputMsg = string.Format("单据表体第{0}行商品没有填写",item.__RowIndex+1);

                    // The floating-unit branch applies only when the double-unit setting is on and
                    // FloatUID is above 0. This branch does not examine Qty or negative
                    // quantities.
                    if (UserConfigSetting.DoubleUnit && item.FloatUID != null && item.FloatUID > 0)
                    {
                        //双单位
                        if (item.FloatUnitRate == null) return rsParams.AddError(pleaseInputMsg + "浮动换算率！", item.__RowIndex + 1,"floatunitrate");
                        if (item.FloatQty == null) return rsParams.AddError(pleaseInputMsg + "浮动单位数量！", item.__RowIndex + 1, "floatqty");
                        // For costing methods 1 and 3, a null or zero MQty fails. For example,
                        // CostingMethod 3 with MQty 0 reports an error on the mqty field.
                        if ((item.CostingMethod == 1 || item.CostingMethod == 3) &&
                            (item.MQty == null || item.MQty == 0))
                        {
                            if(UserConfigSetting.DoubleUnit)
                                return rsParams.AddError(pleaseInputMsg + "数量！", item.__RowIndex + 1, "mqty");
                            else
                                return rsParams.AddError(pleaseInputMsg + "基本单位数量！", item.__RowIndex + 1, "qty");

                        }
                    }
                    else
                    {
                        //单单位
                        if ((item.MQty == null || item.MQty == 0) && UserConfigSetting.DoubleUnit)
                        {
                            // In the single-unit branch, MQty is checked only when the double-unit
                            // setting is on. With it off, a null MQty passes and only Qty counts.
                            return rsParams.AddError(pleaseInputMsg + "数量！", item.__RowIndex + 1, "mqty");
                        }
                        if (item.MQty != null && item.MQty < 0 && UserConfigSetting.DoubleUnit)
                        {
                            return rsParams.AddError(string.Format("单据表体第{0}行商品数量不能为负数！", item.__RowIndex + 1), item.__RowIndex + 1, "mqty");
                        }
                        // Qty is always checked in this branch: null or zero fails first, then a
                        // negative value. For example, Qty = -2 passes the first test and fails
                        // the second.
                        if (item.Qty == null || item.Qty == 0)
                        {
                            return rsParams.AddError(pleaseInputMsg + "基本单位数量！", item.__RowIndex + 1, "qty");
                        }
                        if (item.Qty != null && item.Qty < 0)
                        {
                            return rsParams.AddError(string.Format("单据表体第{0}行商品基本单位数量不能为负数！", item.__RowIndex + 1), item.__RowIndex + 1, "qty");
                        }
                    }

                    // Price and Total are tested only for null, so zero or negative amounts pass.
                    if (item.Price == null)
                        return rsParams.AddError(pleaseInputMsg+"成本单价！", item.__RowIndex + 1, "price");
                    if (item.Total == null)
                        return rsParams.AddError(pleaseInputMsg+"成本金额！", item.__RowIndex + 1, "total");

                }                
                return null;
            }
        }
    }
}
