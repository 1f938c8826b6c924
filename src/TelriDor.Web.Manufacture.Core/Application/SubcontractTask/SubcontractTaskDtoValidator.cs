/*
 * Validates a subcontract task bill before it is saved and returns the first error it finds, tied
 * to a grid row and column, or falls through to the base validator. Validate checks the header in
 * a fixed order: the stype SID, then the header DealBID, then every product row, then every
 * material row. Each product and material pass opens its own database context and looks up all
 * referenced PIDs in one call, and then walks the rows. Per-row money checks compare
 * original-currency and local-currency fields against tolerances taken from UserConfigSetting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Subcontract;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.AppServices;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask
{
    /// <summary>
    /// Stops at the first failing rule and returns only that error, so a bill with several problems
    /// shows one message per save attempt.
    /// </summary>
    public class SubcontractTaskDtoValidator : ValidatorBase
    {
        private readonly IDbContextFactory dbConnectionFactory;

        private readonly ITelriDorSession session;

        /// <summary>
        /// Loaded once from the cache in the constructor for the current session; ProductsValidate
        /// reads its Isforeigncurrency flag for every product row.
        /// </summary>
        private UserconfigNameEntity userconfig;

        /// <summary>
        /// These validators are set through properties, not the constructor, so they must be
        /// assigned before Validate runs.
        /// </summary>
        public IBillStypeValidator stypeValidator { get; set; }
        public IBilSubcontractValidator subcontractValidator { get; set; }
        public IBillPTypeValidator ptypeValidator { get; set; }
        public IBillStockValidator ktypeValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }


        public SubcontractTaskDtoValidator(
            ICacheDefineManager cacheManager,
            ITelriDorSession session,
            IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.session = session;
           
            this.userconfig = cacheManager.UserConfig(session);
        }

        public override List<ValidationResult> Validate(object target)
        {
            var dto = target as SubcontractTaskOrderIndex_SaveDto;

            // Order matters: header checks run before any row check, and product rows before
            // material rows, so an invalid header hides every row error.
            var validResult = stypeValidator.Validate(dto.SID, dto.SFullName, "sid");
            if (validResult.HasError())
            {
                return validResult;
            }

            validResult = subcontractValidator.Validate(dto.DealBID, dto.DealBName);
            if (validResult.HasError())
            {
                return validResult;
            }

            var productsResult = ProductsValidate(dto);
            if (productsResult.HasError())
            {
                return productsResult;
            }

            var detailsResult = DetailsValidate(dto);
            if (detailsResult.HasError())
            {
                return detailsResult;
            }

            // Reached only when every custom check passed; the base class then applies its own
            // rules to the same target.
            return base.Validate(target);
        }

        /// <summary>
        /// Returns null when every product row passes; otherwise a list holding one error bound to
        /// the product grid at a one-based row number.
        /// </summary>
        private List<ValidationResult> ProductsValidate(SubcontractTaskOrderIndex_SaveDto target)
        {
            var result = new List<ValidationResult>();
            var details = target.Products;

            if (details == null || details.Count == 0)
            {
                return new List<ValidationResult>().AddGridProductError(@"请选择产成品相关明细数据", 1);
            }

            // IsMain false requires every product row to come from a SUBCONTRACT_TASKBILL_VCHTYPE
            // bill, and IsMain true forbids any such row, so the two kinds can never mix on one
            // bill.
            if (!target.IsMain && details.Any(a => a.FromBillType != (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE)
                || target.IsMain && details.Any(a => a.FromBillType == (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE))
            {
                return new List<ValidationResult>().AddGridProductError(@"返工任务单：调返工任务单产成品和没有调返工任务单产成品不能同时存在，请删除产成品再保存！", 1);
            }

            if (!target.IsMain)
            {
                // On a bill that is not main, FinishType must be "1" or "2", and the error points
                // at the first row that breaks this.
                if (details.Any(a => a.FinishType != "1" && a.FinishType != "2"))
                {
                    return new List<ValidationResult>().AddGridProductError(@"返工任务单，初始完工类型必须是次品或者废品！", details.FirstOrDefault(a => a.FinishType != "1" && a.FinishType != "2").__RowIndex + 1, "finishtype");
                }
            }

            // Zero or negative ids are dropped before the lookup. Rows holding them are still
            // rejected later by the per-row ContainsKey and DealBID == 0 checks.
            var pids = details.Select(selector => selector.PID).Where(pre => pre > 0).ToList();
            var dealbIds = details.Select(selector => selector.DealBID).Where(pre => pre > 0).ToList();
            using (var db = this.dbConnectionFactory.Create())
            {
                var expectedPtypes = this.ptypeValidator.Validate(db, pids);
                // This fails only when none of the PIDs resolve. A row whose PID alone is missing
                // is caught by the ContainsKey check in the loop.
                if (expectedPtypes == null || expectedPtypes.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError(@"请选择一个有效的产成品", 1);
                }
                var expectedsubcontract = subcontractValidator.Validate(db, dealbIds);
                if (expectedsubcontract == null || expectedsubcontract.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridProductError(@"请选择一个有效的委外加工单位", 1, "dealbid");
                }
                // ToDictionary throws if two returned records share a key, so each lookup result
                // must hold one record per Pid and per bid.
                var ptypeDict = expectedPtypes.ToDictionary(key => key.Pid);
                var subcontractDict = expectedsubcontract.ToDictionary(key => key.GetValue<int>("bid"));
                foreach (var item in details)
                {
                    // Runs before rowNum is set, so the service-goods test is the first rule
                    // applied to each row.
                    if (new CommonDomainValidator(db).IsServicePType(item.PID))
                    {
                        return result.AddError($@"单据第{item.__RowIndex + 1}行产成品是服务商品，不能保存！", item.__RowIndex + 1).WithGridProductBinder(item.__RowIndex + 1);
                    }
                    var rowNum = item.__RowIndex + 1;

                    #region 基本类型校验

                    if (item.SubcontractType == 0)
                    {
                        return result.AddGridProductError($@"单据第{rowNum}行的产成品没有加工类型！", rowNum, "subcontracttype");
                    }

                    // The date order is checked only when both dates are set. For example, start 2
                    // and end 1 fails, while an empty end date passes.
                    if(item.StartDate != null)
                    {
                        if(item.EndDate != null && item.EndDate < item.StartDate)
                        {
                            return new List<ValidationResult>().AddGridProductError($@"单据第{rowNum}的完工日期必须大于加工日期！", rowNum, "enddate");
                        }
                    }

                    // Null prices and totals count as zero here, so a missing value passes the
                    // non-negative checks.
                    decimal NPRICE = item.NPrice ?? 0;
                    decimal PRICE = item.Price ?? 0;
                    if (NPRICE < 0)
                    {
                        return new List<ValidationResult>().AddGridProductError($@"单据第{rowNum}产成品的加工单价不能小于零！", rowNum, "nprice");
                    }
                    decimal TAX = item.Tax ?? 0;
                    if (TAX < 0)
                    {
                        return new List<ValidationResult>().AddGridProductError($@"单据第{rowNum}产成品的加工税率不能小于零！", rowNum, "tax");
                    }
                    // The tax rate must lie in [0, 100). For example, 13 passes and 100 fails.
                    if (TAX >= 100)
                    {
                        return new List<ValidationResult>().AddGridProductError($@"单据第{rowNum}产成品的加工税率不能大于等于100！", rowNum, "tax");
                    }

                    if (item.TaskTime < 0)
                    {
                        return result.AddGridProductError($@"单据第{rowNum}行计划耗用工时不能小于0！", rowNum, "tasktime");
                    }

                    decimal NTOTAL = item.NTotal ?? 0;
                    decimal TOTAL = item.Total ?? 0;
                    if (NTOTAL < 0)
                    {
                        return new List<ValidationResult>().AddGridProductError($@"单据第{rowNum}产成品的加工金额不能小于零！", rowNum, "ntotal");
                    }

                    // Without foreign currency the original and local values must be exactly
                    // equal. For example, NPrice 5.00 against Price 5.01 fails.
                    if (!userconfig.Isforeigncurrency)
                    {
                        if (NPRICE != PRICE)
                        {
                            return new List<ValidationResult>().AddGridProductError($@"单据第{rowNum}产成品的原币加工单价与本币加工单价不等！", rowNum, "nprice");
                        }
                        if (NTOTAL != TOTAL)
                        {
                            return new List<ValidationResult>().AddGridProductError($@"单据第{rowNum}产成品的原币加工金额与本币加工金额不等！", rowNum, "ntotal");
                        }
                    }

                    #endregion
                    if (!ptypeDict.ContainsKey(item.PID))
                    {
                        return new List<ValidationResult>().AddGridProductError($@"单据第{rowNum}请选择产成品！", rowNum, "usercode");
                    }
                    var ptype = ptypeDict[item.PID];
                    if (ptype.Deleted || ptype.Sonnum > 0)
                    {
                        return result.AddGridProductError($@"单据第{rowNum}行产成品 [{item.FullName}] 不是一个有效的产成品！", rowNum, "usercode");
                    }

                    // A non-empty list means the PID's costing method is neither moving weighted
                    // nor monthly average. Only its first entry is shown in the message.
                    var notAverageCostings = this.ptypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(expectedPtypes, item.PID);
                    if (notAverageCostings.Count > 0)
                    {

                        return new List<ValidationResult>().AddGridProductError(@"单据第{0}行产成品【{1}】的成本算法不是移动加权或全月平均！".FormatString(rowNum.ToString(), notAverageCostings.FirstOrDefault()), rowNum, "usercode");
                    }

                    if (item.DealBID == 0)
                    {
                        return result.AddGridProductError($@"单据第{rowNum}行请选择一个有效的加工单位！", rowNum, "dealbid");
                    }

                    if (!subcontractDict.ContainsKey(item.DealBID))
                    {
                        return result.AddGridProductError($@"单据第{rowNum}行委外加工单位 [{item.DealBNname}] 不是一个有效的加工单位,或者该车间不在您的管辖范围内！", rowNum, "dealbid");
                    }

                    if (item.Qty <= 0)
                    {
                        return new List<ValidationResult>().AddGridProductError($@"单据第{rowNum}的产成品数量不能小于等于零！", rowNum, "qty");
                    }

                    // Each product needs at least one material row with the same
                    // RelativeProductRowID. A null Details list also fails here, before
                    // DetailsValidate checks it.
                    if (target.Details == null || !target.Details.Any(s => s.RelativeProductRowID == item.RelativeProductRowID))
                    {
                        return result.AddGridProductError($@"单据第{rowNum}行的产成品没有关联物料！", rowNum, "");
                    }

                    // This overwrites result with the unit check's outcome. Later failures return
                    // their own lists, so nothing earlier in result is kept.
                    result = CommonAppValidator.CheckUnit(db, item.PID, item.UID, rowNum, item.FullName, "usercode").WithGridProductBinder(rowNum);
                    if (result.HasError())
                    {
                        return result;
                    }

                    // CheckFloatQty returns null when the quantity is acceptable, and any non-null
                    // result is bound to the product grid.
                    var pAmountResult = CommonAppValidator.CheckFloatQty(item, rowNum, "产成品明细表体");
                    if (pAmountResult != null)
                    {
                        return pAmountResult.WithGridProductBinder(rowNum);
                    }
                    // check detail fields
                    var productCheckCommonDetailsResult = CheckCommonDetails(item, rowNum);
                    if (productCheckCommonDetailsResult != null)
                    {
                        return productCheckCommonDetailsResult.WithGridProductBinder(rowNum);
                    }
                }
            }

            return null;
        }

        //  验证表体数量
        private List<ValidationResult> CheckQtyEq(SubcontractTaskBillDetail_SaveDto dto, int rowIndex)
        {
            // This is enforced only at a rate of exactly 1. For example, Qty 3 and MQty 3 pass,
            // Qty 3 and MQty 2.5 fail, and other rates are not compared here.
            if (dto.MUnitRate == 1 && dto.Qty != dto.MQty)
            {
                return new List<ValidationResult>().AddGridMaterialError($@"单据第{rowIndex}的物料换算率为1的情况下，基本单位数量与任务数量必须相等！", rowIndex, @"mqty");
            }

            return null;
        }

        /// <summary>
        /// Mirrors ProductsValidate for the material grid. It uses its own database context and PID
        /// lookup, and returns null when every row passes.
        /// </summary>
        private List<ValidationResult> DetailsValidate(SubcontractTaskOrderIndex_SaveDto target)
        {
            var result = new List<ValidationResult>();
            var details = target.Details;

            if (details == null || details.Count == 0)
            {
                return new List<ValidationResult>().AddGridMaterialError(@"请选择物料相关明细数据", 1);
            }

            var pids = details.Select(selector => selector.PID).Where(pre => pre > 0).ToList();

            using (var db = this.dbConnectionFactory.Create())
            {
                var expectedPtypes = this.ptypeValidator.Validate(db, pids);
                if (expectedPtypes == null || expectedPtypes.Count <= 0)
                {
                    return new List<ValidationResult>().AddGridMaterialError(@"请选择一个有效的物料", 1);
                }
                var ptypeDict = expectedPtypes.ToDictionary(key => key.Pid);
                foreach (var item in details)
                {
                    if (new CommonDomainValidator(db).IsServicePType(item.PID))
                    {
                        return result.AddError($@"单据第{item.__RowIndex + 1}行物料是服务商品，不能保存！", item.__RowIndex + 1).WithGridMaterialBinder(item.__RowIndex + 1);
                    }

                    var rowNum = item.__RowIndex + 1;

                    // Both a PID not returned by the lookup and a zero or negative PID land here.
                    // A zero PID was never queried because of the filter above.
                    if (!ptypeDict.ContainsKey(item.PID) || item.PID <= 0)
                    {
                        return new List<ValidationResult>().AddGridMaterialError($@"单据第{rowNum}请选择物料！", rowNum, "usercode");
                    }
                    var ptype = ptypeDict[item.PID];
                    if (ptype.Deleted || ptype.Sonnum > 0)
                    {
                        return result.AddGridMaterialError($@"单据第{rowNum}行产成品 [{item.FullName}] 不是一个有效的物料！", rowNum, "usercode");
                    }

                    // Both the task quantity and the base-unit quantity must be positive, and the
                    // error points at mqty either way.
                    if (item.Qty <= 0 || item.MQty <= 0)
                    {
                        return new List<ValidationResult>().AddGridMaterialError($@"单据第{rowNum}的物料数量不能小于等于零！", rowNum, "mqty");
                    }

                    var notAverageCostings = this.ptypeValidator.Manufacture_CheckIsNotWeightedAVEAndAVE(expectedPtypes, item.PID);
                    if (notAverageCostings.Count > 0)
                    {

                        return new List<ValidationResult>().AddGridMaterialError(@"单据第{0}行物料【{1}】的成本算法不是移动加权或全月平均！".FormatString(rowNum.ToString(), notAverageCostings.FirstOrDefault()), rowNum, "usercode");
                    }
                    var qty = CheckQtyEq(item, rowNum);
                    if (qty != null) return qty;

                    // The warehouse and cargo location are checked only when a warehouse is
                    // chosen. A row with KID 0 skips both checks.
                    if (item.KID > 0)
                    {
                        // The header SID is passed in, so whether the warehouse is allowed depends
                        // on the bill's stype as well as the row.
                        var kResult = ktypeValidator.Validate(db, item.KID, target.SID, rowNum, item.KFullname, "kid", "出库仓库").WithGridMaterialBinder(rowNum);
                        if (kResult.HasError())
                        {
                            return kResult;
                        }
                        // The cargo location is checked against the row's own KID, so a location
                        // from another warehouse can be rejected here.
                        var cargoResult = CargoValidator.Validate(db, item.CargoID, rowNum, item.KID, "", "cargoid", "货位").WithGridMaterialBinder(rowNum);
                        if (cargoResult.HasError())
                        {
                            return cargoResult;
                        }
                    }
                    
                    var pAmountResult = CommonAppValidator.CheckFloatQty(item, rowNum, "物料明细表体");
                    if (pAmountResult != null)
                    {
                        return pAmountResult.WithGridMaterialBinder(rowNum);
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// Returns a one-entry error list for msg and field when condition is true, and null
        /// otherwise.
        /// </summary>
        private List<ValidationResult> throwError(bool condition, string msg, string field = "")
        {
            var result = new List<ValidationResult>();
            if (condition)
            {
                return result.AddError(msg, field);
            }

            return null;
        }

        //  验证产成品金额、单价与税额
        private List<ValidationResult> CheckCommonDetails(SubcontractTaskBill_Product_SaveDto item, int rowIndex)
        {
            var result = new List<ValidationResult>();

            // For these nullable comparisons a null value makes the test false, so only a value
            // that is set and negative fails.
            if (item.Total < 0 || item.NTotal < 0)
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，存在加工金额为负数的情况，请确认后重试！", rowIndex, "ntotal");
                return result;
            }

            if (item.Price < 0 || item.NPrice < 0 || item.NTaxPrice < 0)
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，存在加工单价为负数的情况，请确认后重试！", rowIndex, "nprice");
                return result;
            }

            // The three totals must be all non-zero or all zero. For example, Total 100, NTotal
            // 100 and NTaxTotal 0 fails.
            if (!(item.Total != 0 && item.NTotal != 0 && item.NTaxTotal != 0)
                && !(item.Total == 0 && item.NTotal == 0 && item.NTaxTotal == 0))
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的明细数据中，加工金额 或 加工价税合计 存在零和非零同时存在的情况，请确认后重试！", rowIndex, "ntotal");
                return result;
            }

            if (!(item.Price != 0 && item.NPrice != 0 && item.NTaxPrice != 0)
                && !(item.Price == 0 && item.NPrice == 0 && item.NTaxPrice == 0))
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的明细数据中，加工单价 或 加工含税单价 存在零和非零同时存在的情况，请确认后重试！", rowIndex, "nprice");
                return result;
            }

            // 原币校验
            var nMoney = item.Qty * (item.NPrice ?? 0);
            // The tolerance is relative. With Qty 10 and NPrice 5, nMoney is 50, and with a
            // balance of 1 the tolerance is 0.5, so NTotal 50.4 passes and 50.6 fails. When nMoney
            // is 0, any non-zero NTotal fails.
            if (nMoney * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(nMoney - (item.NTotal ?? 0)))
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，原币（加工数量×加工单价）与加工金额相差大于{UserConfigSetting.BillMoneyBalance}％，请确认后重试！", rowIndex, "ntotal");
                return result;
            }

            // Same relative test, applied to the tax-inclusive price against NTaxTotal.
            var nTaxMoneyTotal = item.Qty * (item.NTaxPrice ?? 0);
            if (nTaxMoneyTotal * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(nTaxMoneyTotal - (item.NTaxTotal ?? 0)))
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，原币（加工数量×加工含税单价）与加工价税合计相差大于{UserConfigSetting.BillMoneyBalance}％，请确认后重试！", rowIndex, "ntaxtotal");
                return result;
            }

            // The expected tax-inclusive total is NTotal × (1 + Tax/100). With NTotal 100, Tax 13
            // and a balance of 1, the target is 113 and the tolerance is 1.13, so 113.9 passes. If
            // NTotal or Tax is null, the balance is null and the comparison below is false.
            decimal? nTaxTotalBalance = item.NTotal * (1 + item.Tax / 100) * UserConfigSetting.BillPriceBalance / 100;
            if (nTaxTotalBalance < Math.Abs((item.NTotal ?? 0) * (1 + (item.Tax ?? 0) / 100) - (item.NTaxTotal ?? 0)))
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，原币（加工金额×税率）与加工价税合计相差大于{UserConfigSetting.BillPriceBalance}％，请确认后重试！", rowIndex, "ntotal");
                return result;
            }

            // This tolerance is absolute, not a percentage. For example, NTaxTotal 113, NTotal 100
            // and NTaxMoney 13 give a difference of 0.
            if (Math.Abs((item.NTaxTotal ?? 0) - (item.NTotal ?? 0) - (item.NTaxMoney ?? 0)) > UserConfigSetting.BillTaxTotalBalance)
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，原币（加工价税合计-加工金额）与税额相差大于{UserConfigSetting.BillTaxTotalBalance}，请确认后重试！", rowIndex, "ntotal");
                return result;
            }

            // The fixed 0.5 limit compares the tax amount with NTotal × Tax/100. For example, 100
            // × 13/100 = 13, so NTaxMoney 13.6 fails.
            if (0.5m < Math.Abs((item.NTotal ?? 0) * (item.Tax ?? 0) / 100 - (item.NTaxMoney ?? 0)))
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，原币更改后的加工税额与加工金额*税率的值相差大于0.5，请确认后重试！", rowIndex, "Tax");
                return result;
            }

            // 本币校验
            var money = item.Qty * (item.Price ?? 0);
            if (money * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(money - (item.Total ?? 0)))
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，本币（加工数量×加工单价）与加工金额相差大于{UserConfigSetting.BillMoneyBalance}％，请确认后重试！", rowIndex, "ntotal");
                return result;
            }

            var taxMoneyTotal = item.Qty * (item.TaxPrice ?? 0);
            if (taxMoneyTotal * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(taxMoneyTotal - (item.TaxTotal ?? 0)))
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，本币（加工数量×加工含税单价）与加工价税合计相差大于{UserConfigSetting.BillMoneyBalance}％，请确认后重试！", rowIndex, "ntaxtotal");
                return result;
            }

            // As above, a null Total or Tax makes taxTotalBalance null, and the following check
            // does not fire.
            decimal? taxTotalBalance = item.Total * (1 + item.Tax / 100) * UserConfigSetting.BillPriceBalance / 100;
            if (taxTotalBalance < Math.Abs((item.Total ?? 0) * (1 + (item.Tax ?? 0) / 100) - (item.TaxTotal ?? 0)))
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，本币（加工金额×税率）与加工价税合计相差大于{UserConfigSetting.BillPriceBalance}％，请确认后重试！", rowIndex, "ntotal");
                return result;
            }

            if (Math.Abs((item.TaxTotal ?? 0) - (item.Total ?? 0) - (item.TaxMoney ?? 0)) > UserConfigSetting.BillTaxTotalBalance)
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，本币（加工价税合计-加工金额）与税额相差大于{UserConfigSetting.BillTaxTotalBalance}，请确认后重试！", rowIndex, "ntotal");
                return result;
            }

            // This uses the same fixed 0.5 limit as the original-currency tax check, applied to
            // local TaxMoney.
            if (0.5m < Math.Abs((item.Total ?? 0) * (item.Tax ?? 0) / 100 - (item.TaxMoney ?? 0)))
            {
                result.AddGridProductError($@"产成品明细表体,第{rowIndex}行的商品，本币更改后的加工税额与加工金额*税率的值相差大于0.5，请确认后重试！", rowIndex, "Tax");
                return result;
            }

            return null;
        }
    }
}
