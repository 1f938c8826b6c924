/*
 * Validates a subcontract stock bill before save, on top of the annotation checks. Validate runs
 * the branch, processing unit, handler, department and business type checks through injected
 * validators, then checks every detail row. It returns the first failing result list instead of
 * collecting all errors, and only when everything passes does it fall through to the base
 * validation. The detail checks share one database context for the whole loop. The
 * property-injected validators must be set before Validate runs, because it calls them directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.Save;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStock
{
    public class SubcontractStockDtoValidator : ValidatorBase
    {
        /// <summary>
        /// Bill type that makes price and total mandatory on each row; it is also passed as a flag
        /// to the goods number check.
        /// </summary>
        private const int PriceCheckBillType = 810;

        private readonly IDbContextFactory dbConnectionFactory;

        public IBillStypeValidator stypeValidator { get; set; }//分支机构验证

        public IBillBTypeValidator btypeValidator { get; set; }//往来单位验证

        public IBillPTypeValidator ptypeValidator { get; set; }//物料验证

        public IBillETypeValidator EtypeValidator { get; set; }//经手人验证

        public IBillDTypeValidator DtypeValidator { get; set; }//部门验证

        public SubcontractStockDtoValidator(ICacheDefineManager cacheManager, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            // Cast with as, but st is then used directly, so target must be a
            // SubcontractStockBillIndex_SaveDto.
            var st = (target as SubcontractStockBillIndex_SaveDto);
            //分支机构
            var stypeResult = stypeValidator.Validate(st.SID, st.SFullName, "sid");
            //往来单位
            var result = btypeValidator.Validate(st.DealBID, -1, st.DealBName, "dealbid", "委外加工单位");
            if (result.HasError())
            {
                return result;
            }
            //经手人
            result = EtypeValidator.Validate(st.EID, -1, st.EFullName, "eid", "经手人");
            if (result.HasError())
            {
                return result;
            }
            //部门
            result = DtypeValidator.Validate(st.DID, st.DFullName, "did");
            if (result.HasError())
            {
                return result;
            }
            result = CommonAppValidator.CheckBusinessType(dbConnectionFactory, st.BillType, st.OtherInOutType, "otherinouttype");
            if (result.HasError())
            {
                return result;
            }
            // The branch check ran first, but its error is only returned here, so processing unit,
            // handler, department and business type errors take precedence over a branch error.
            if (stypeResult.HasError())
            {
                return stypeResult;
            }
            //物料明细
            result = DetailsValidate(st);
            if (result.HasError())
            {
                return result;
            }
            // Reached only when all custom checks pass; the base class then applies the remaining
            // validation.
            return base.Validate(target);
        }

        /// <summary>
        /// 进库单表体数据验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private List<ValidationResult> DetailsValidate(SubcontractStockBillIndex_SaveDto target)
        {
            // One context is opened for all detail checks and disposed when the method returns,
            // including on the early error returns.
            using (var dbContext = dbConnectionFactory.Create())
            {
                var result = new List<ValidationResult>();
                var details = target.Details;
                if (details == null || details.Count == 0)
                {
                    // An empty or missing detail list is reported against row 1 of the product
                    // grid.
                    return result.AddError("请选择物料相关明细数据", GridIDList.Product, 1);
                }

                #region 物料明细验证
                // Rows with a PID of 0 or less are left out of the lookup; if the lookup returns
                // null or nothing, the bill is rejected.
                var pids = details.Select(selector => selector.PID).Where(pre => pre > 0).ToList();
                var pvalidations = ptypeValidator.Validate(dbContext, pids);
                if (pvalidations == null || pvalidations.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError("请输入一个有效的物料明细", 1);
                }

                // A product with child nodes (Sonnum above zero) cannot be used. The error points
                // at the first row holding that PID, so a PID found at list index 2 is reported as
                // row 3, and it falls back to row 1 if no row matches.
                var psonnumerror = pvalidations.Find(p => p.Sonnum > 0);
                if (psonnumerror != null)
                {
                    return new List<ValidationResult>().AddGridProductError("物料明细必须为子节点", (details.Find(p => p.PID == psonnumerror.Pid) == null ? 1 : (details.FindIndex(p => p.PID == psonnumerror.Pid) + 1)));
                }

                // Stopped products (Deleted true) are located and reported in the same way.
                var pdeleteerror = pvalidations.Find(p => p.Deleted == true);
                if (pdeleteerror != null)
                {
                    return new List<ValidationResult>().AddGridProductError("物料明细必须为非停用商品", (details.Find(p => p.PID == pdeleteerror.Pid) == null ? 1 : (details.FindIndex(p => p.PID == pdeleteerror.Pid) + 1)));
                }

                // Rows are checked in list order, and the first failing row ends validation.
                foreach (var dto in details)
                {
                    if (new CommonDomainValidator(dbContext).IsServicePType(dto.PID))
                    {
                        return result.AddError(string.Format("单据第{0}行商品是服务商品，不能保存！", dto.__RowIndex + 1), dto.__RowIndex + 1, "usercode").WithGridProductBinder((dto.__RowIndex + 1));
                    }
                    // Display row number; __RowIndex 0 becomes 1.
                    var index = dto.__RowIndex + 1;
                    // UID is checked against PID through CheckUnit, with the error field set to
                    // unit.
                    result = CommonAppValidator.CheckUnit(dbContext, dto.PID, dto.UID, dto.__RowIndex + 1, dto.FullName, "unit").WithGridProductBinder(dto.__RowIndex + 1, "");
                    if (result.HasError())
                    {
                        return result;
                    }
                    //辅助换算率单位判断
                    result = CommonAppValidator.CheckUnit(dbContext, dto.PID, dto.MUID, dto.__RowIndex + 1, dto.FullName, "munit").WithGridProductBinder(dto.__RowIndex + 1, "");
                    // The ItemID check runs only when the IsFreeItem setting is on.
                    if (UserConfigSetting.IsFreeItem)
                    {
                        var freeItemRresult = CommonAppValidator.CheckFreeItem(dbContext, dto.PID, dto.ItemID, dto.__RowIndex + 1, dto.FullName, "itemid").WithGridProductBinder(dto.__RowIndex + 1, "");
                        if (freeItemRresult.HasError())
                        {
                            return freeItemRresult;
                        }
                    }
                    // The last argument is true only for bill type 810; Draft is also passed
                    // through to the goods number check.
                    var chgoodsresult = CommonAppValidator.CheckGoodsNumber(dbContext, target.Draft, dto.PID, dto.CostingMethod, dto.GoodsNumber, dto.__RowIndex + 1, dto.FullName, "goodsnumber", (int)target.BillType == PriceCheckBillType).WithGridProductBinder(dto.__RowIndex + 1, "");
                    if (chgoodsresult.HasError())
                    {
                        return chgoodsresult;
                    }
                    //生产日期检查
                    var prodateresult = CommonAppValidator.CheckProducedateValidate(dto.CostingMethod, dto.ProduceDate, dto.__RowIndex + 1, dto.FullName, "producedate").WithGridProductBinder(dto.__RowIndex + 1, "");
                    if (prodateresult.HasError())
                    {
                        return prodateresult;
                    }
                    //有效期
                    var validdateresult = CommonAppValidator.CheckValiddateValidate(dto.CostingMethod, dto.ValidDate, dto.__RowIndex + 1, dto.FullName, "validdate").WithGridProductBinder(dto.__RowIndex + 1, "");
                    if (validdateresult.HasError())
                    {
                        return validdateresult;
                    }
                    //序列号明细检查
                    if (dto.Serial != null)
                    {
                        // Runs only for rows with serial text, and passes Draft, BillType, whether
                        // MUID equals UID, and Qty.
                        var serial = CommonAppValidator.CheckSeriaDetails(dbContext, target.Draft, target.BillType, dto.PID, dto.FullName, dto.Serial, dto.__RowIndex + 1,
                            dto.MUID == dto.UID, dto.Qty).WithGridProductBinder(dto.__RowIndex + 1, "");
                        if (serial.HasError())
                        {
                            return serial;
                        }
                    }
                    var rowIndex = string.Format("单据表体第{0}行商品", (dto.__RowIndex + 1));
                    var eqIndex = string.Format("单据表体第{0}行商品没有填写", (dto.__RowIndex + 1));
                    // A row with an empty UserCode is rejected here, after the unit, batch, date
                    // and serial checks on that row have passed.
                    if (string.IsNullOrEmpty(dto.UserCode))
                    {
                        return result.AddError(eqIndex + "商品！", dto.__RowIndex + 1, "usercode");
                    }

                    // The quantity, ratio and price checks apply only when double units are off or
                    // the row has no float unit; otherwise only CheckFloatQty below runs for the
                    // row.
                    if (!UserConfigSetting.DoubleUnit || dto.FloatUID <= 0)
                    {
                        //辅助换算单位验证
                        if (dto.MQty <= decimal.Zero)
                        {
                            return result.AddError(rowIndex + "库存单位数量不能小于等于零！", dto.__RowIndex + 1, "mqty").WithGridProductBinder(dto.__RowIndex + 1, "");
                        }
                        if (dto.Qty <= decimal.Zero)
                        {
                            return result.AddError(rowIndex + "基本单位数量不能小于等于零！", dto.__RowIndex + 1, "qty").WithGridProductBinder(dto.__RowIndex + 1, "");
                        }
                        // Returns null when the quantities agree, so a non-null result is the
                        // error.
                        var validatorReslut = CheckQtyEq(dto, index);
                        if (validatorReslut != null)
                            return validatorReslut;

                        //验证单价和总额
                        if ((int)target.BillType == PriceCheckBillType)
                        {
                            // For bill type 810, a null Price or Total is rejected, while zero
                            // passes.
                            if (dto.Price == null)
                            {
                                return result.AddError(eqIndex + "单价！", dto.__RowIndex + 1, "price").WithGridProductBinder(dto.__RowIndex + 1, "");
                            }
                            if (dto.Total == null)
                            {
                                return result.AddError(eqIndex + "金额！", dto.__RowIndex + 1, "total").WithGridProductBinder(dto.__RowIndex + 1, "");
                            }
                        }
                    }
                    // Runs for every row whichever branch was taken above; a null result means the
                    // row passed.
                    var skipresult = CommonAppValidator.CheckFloatQty(dto, index, "物料明细表体");
                    if (skipresult != null)
                        return skipresult.WithGridProductBinder(index);
                }
                #endregion
            }
            // Success is signalled by null, not by an empty list.
            return null;
        }
        /// <summary>
        /// Enforces equality only when the conversion rate is exactly 1: rate 1 with Qty 5 and MQty
        /// 4 fails, while a rate of 2 is not checked here.
        /// </summary>
        private List<ValidationResult> CheckQtyEq(SubcontractStockBillDetail_SaveDto dto, int rowIndex)
        {
            if (dto.MUnitRate == Decimal.One && dto.Qty != dto.MQty)
            {
                return new List<ValidationResult>().AddGridProductError(string.Format("单据第{0}的物料换算率为1的情况下，库存单位数量与基本单位数量必须相等！", rowIndex), rowIndex, "mqty");
            }
            return null;
        }
    }
}
