/*
 * Checks a self-made stock bill before it is saved, stops at the first failing group and returns
 * its results. Validate handles the header: branch, the in- or out-workshop chosen by bill type,
 * handler, department and business type. DetailsValidate then checks materials and workshops
 * across all rows in one batch each, and walks every row for units, batches, dates, serials,
 * quantities and prices. The type validators are public settable properties and must be assigned
 * before Validate runs. Each group of database checks opens and disposes its own context from the
 * factory.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.CommonModules.Validation.Ptype;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStock
{
    public class SelfMadeStockDtoValidator : ValidatorBase
    {
        /// <summary>
        /// Same codes as in the save DTO; keep both pairs equal.
        /// </summary>
        private const int StorageBillType = 712;
        private const int OutBillType = 711;

        private readonly IDbContextFactory dbConnectionFactory;
        public IBillStypeValidator stypeValidator { get; set; }
        public IBillWtypeValidator wtypeValidator { get; set; }
        public IBillPTypeValidator ptypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }


        public SelfMadeStockDtoValidator(ICacheDefineManager cacheManager, IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary> 数据验证，返回验证失败的结果 </summary>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            // target must be a SelfMadeStockBillIndex_SaveDto; any other object becomes null here,
            // and the next line dereferences it.
            var dto = target as SelfMadeStockBillIndex_SaveDto;
            // The branch result is computed first but only returned after the business-type check,
            // so workshop, handler, department and business-type errors take precedence over a
            // branch error.
            var result = stypeValidator.Validate(dto.SID, dto.SFullName, "sid");
            using (var dbContext = dbConnectionFactory.Create())
            {
                // Only the workshop matching the bill type is checked: 712 checks WInId, 711
                // checks WOutID, and any other type checks neither. The context is disposed right
                // after, before the handler and department checks.
                if ((int)dto.BillType == StorageBillType)
                {
                    var winresult = wtypeValidator.Validate(dbContext, dto.WInId, dto.SID, -1, dto.WInFullName, "winid", "入库车间");
                    if (winresult.HasError()) { return winresult; }
                }
                else if ((int)dto.BillType == OutBillType)
                {
                    var wresult = wtypeValidator.Validate(dbContext, dto.WOutID, dto.SID, -1, dto.WOutFullName, "woutid", "出库车间");
                    if (wresult.HasError()) { return wresult; }
                }
            }
            var eresult = EtypeValidator.Validate(dto.EID, -1, dto.EFullName, "eid", "经手人");
            if (eresult.HasError()) { return eresult; }
            var dresult = DtypeValidator.Validate(dto.DID, dto.DFullName, "did");
            if (dresult.HasError()) { return dresult; }
            // OtherInOutType is checked against the bill type through the shared validator and
            // reported under otherinouttype.
            var oisresult = TelriDor.Web.BillPublicService.AppServices.CommonAppValidator.CheckBusinessType(dbConnectionFactory, dto.BillType, dto.OtherInOutType, "otherinouttype");
            if (oisresult.HasError()) { return oisresult; }
            var stypeValidateresult = result;
            if (stypeValidateresult.HasError()) { return stypeValidateresult; }
            //物料明细Dto验证
            var detailsAppResult = DetailsValidate(dto);
            if (detailsAppResult.HasError()) { return detailsAppResult; }
            // ValidatorBase.Validate runs only once every custom header and detail check has
            // passed.
            return base.Validate(target);
        }
        /// <summary>
        /// Runs the detail checks in a fixed order: empty list, materials in one batch, workshops
        /// in one batch, then each row. Any failure returns at once; null means every row passed.
        /// </summary>
        private List<ValidationResult> DetailsValidate(SelfMadeStockBillIndex_SaveDto target)
        {
            using (var dbConnection = dbConnectionFactory.Create())
            {
                var results = new List<ValidationResult>();
                var details = target.Details;
                if (details == null || details.Count == 0)
                {
                    // A null or empty Details list is reported on row 1 under usercode.
                    return new List<ValidationResult>().AddError("请选择物料相关明细数据", default(GridIDList), 1, "usercode");
                }

                // Ids of 0 or below are dropped before the batch lookup, and duplicates stay. A
                // null or empty lookup result is reported on row 1, whatever the rows hold.
                var pids = details.Select(selector => selector.PID).Where(pre => pre > 0).ToList();
                var psonnumvalidateres = ptypeValidator.Validate(dbConnection, pids);
                if (psonnumvalidateres == null || psonnumvalidateres.Count <= 0) { return new List<ValidationResult>().AddGridError("请输入一个有效的物料明细", 1, "usercode"); }

                // A Sonnum above 0 fails the leaf check. The row reported is the list position of
                // the first detail with that PID plus 1, not its __RowIndex: a match at position 2
                // is reported as row 3.
                var psonnumerror = psonnumvalidateres.Find(p => p.Sonnum > 0);
                if (psonnumerror != null)
                {
                    var pdetail = details.Find(p=>p.PID== psonnumerror.Pid);
                    return new List<ValidationResult>().AddGridError("物料明细必须为子节点", pdetail == null ? 1 : details.FindIndex(p => p.PID == psonnumerror.Pid) + 1, "usercode");
                }
                // Deleted materials are rejected the same way, after the leaf check, so a material
                // failing both reports the leaf error.
                var pdeleteerror = psonnumvalidateres.Find(p => p.Deleted);
                if (pdeleteerror != null)
                {
                    var pdetail = details.Find(p => p.PID == pdeleteerror.Pid);
                    return new List<ValidationResult>().AddGridError("物料明细必须为非停用商品", pdetail == null ? 1 : details.FindIndex(p => p.PID == pdeleteerror.Pid) + 1, "usercode");
                }

                // Workshops follow the same pattern as materials: ids above 0, a batch lookup,
                // then leaf and deleted checks reported by list position under wid.
                var wids = details.Select(selector => selector.WID).Where(pre => pre > 0).ToList();

                var wsonnumvalidateres =wtypeValidator.ValidateDetail(dbConnection, wids);
                if (wsonnumvalidateres == null || wsonnumvalidateres.Count <= 0) { return new List<ValidationResult>().AddGridError("物料的生产车间无效", 1, "wid"); }
                var wsonnumerror = wsonnumvalidateres.Find(p => p.Sonnum > 0);
                if (wsonnumerror != null)
                {
                    var wdetail = details.Find(w => w.WID == wsonnumerror.WID);
                    return new List<ValidationResult>().AddGridError("生产车间必须为子节点", wdetail == null ? 1 : details.FindIndex(w => w.WID == wsonnumerror.WID) + 1, "wid");
                }
                var wdeleteerror = wsonnumvalidateres.Find(p => p.Deleted);
                if (wdeleteerror != null)
                {
                    var wdetail = details.Find(p => p.WID == wdeleteerror.WID);
                    return new List<ValidationResult>().AddGridError("生产车间必须为非停用车间", wdetail == null ? 1 : details.FindIndex(w => w.WID == wdeleteerror.WID) + 1, "wid");
                }
                foreach (var detail in details)
                {
                    // rowIndex equals the __RowIndex + 1 used by the calls below; CheckQtyEq and
                    // CheckFloatQty take it directly.
                    int rowIndex = detail.__RowIndex + 1;
                    //单位普通
                    results = TelriDor.Web.BillPublicService.AppServices.CommonAppValidator
                             .CheckUnit(dbConnection, detail.PID, detail.UID, detail.__RowIndex + 1, detail.FullName, "unit").WithGridBinder(detail.__RowIndex + 1);
                    // results is reassigned by each check, so it holds only the latest check's
                    // outcome.
                    if (results.HasError()) { return results; }

                    //辅助单位普通
                    results = TelriDor.Web.BillPublicService.AppServices.CommonAppValidator
                             .CheckUnit(dbConnection, detail.PID, detail.MUID, detail.__RowIndex + 1, detail.FullName, "munit").WithGridBinder(detail.__RowIndex + 1);
                    // Service-type materials cannot be saved; the error is added to the current
                    // results list and returned for this row.
                    if (new CommonDomainValidator(dbConnection).IsServicePType(detail.PID))
                    {
                        return results.AddError($"单据第{detail.__RowIndex + 1}行商品是服务商品，不能保存！", detail.__RowIndex + 1, "usercode").WithGridBinder(detail.__RowIndex + 1);
                    }

                    // The item check runs only when the IsFreeItem setting is on, and its results
                    // are kept apart from results.
                    if (UserConfigSetting.IsFreeItem)
                    {
                        List<ValidationResult> itemValidateResult = TelriDor.Web.BillPublicService.AppServices.CommonAppValidator
                          .CheckFreeItem(dbConnection, detail.PID, detail.ItemID, detail.__RowIndex + 1, detail.FullName, "itemid").WithGridBinder(detail.__RowIndex + 1);
                        if (itemValidateResult.HasError()) { return itemValidateResult; }
                    }
                    //批号
                    results = TelriDor.Web.BillPublicService.AppServices.CommonAppValidator
                          .CheckGoodsNumber(dbConnection, target.Draft, detail.PID, detail.CostingMethod, detail.GoodsNumber, detail.__RowIndex + 1, detail.FullName, "goodsnumber", inorout: (int)target.BillType == StorageBillType).
                          WithGridBinder(detail.__RowIndex + 1);
                    // The batch-number check above receives inorout true only for 712 storage
                    // bills, and the Draft flag is passed through as well.
                    if (results.HasError()) { return results; }

                    ///日期
                    results = TelriDor.Web.BillPublicService.AppServices.CommonAppValidator
                     .CheckProducedateValidate(detail.CostingMethod, detail.ProduceDate, detail.__RowIndex + 1, detail.FullName, "producedate").WithGridBinder(detail.__RowIndex + 1);
                    if (results.HasError()) { return results; }

                    // Both date checks receive the row's CostingMethod along with the date text
                    // and report under their own field names.
                    results = TelriDor.Web.BillPublicService.AppServices.CommonAppValidator
                    .CheckValiddateValidate(detail.CostingMethod,detail.ValidDate, detail.__RowIndex + 1, detail.FullName, "validdate").WithGridBinder(detail.__RowIndex + 1);
                    if (results.HasError()) { return results; }

                    //序列号
                    if (detail.Serial != null)
                    {
                        // Serials are checked only when Serial is not null; the check also gets
                        // the Draft flag, the bill type, Qty and whether MUID equals UID.
                        var serialvalidateres = TelriDor.Web.BillPublicService.AppServices.CommonAppValidator.CheckSeriaDetails(dbConnection,
                            target.Draft, target.BillType, detail.PID, detail.FullName, detail.Serial, detail.__RowIndex + 1,
                            detail.MUID == detail.UID, detail.Qty, false, false, false).WithGridBinder(detail.__RowIndex + 1);
                        if (serialvalidateres.HasError()) { return serialvalidateres; }
                    }

                    //商品为空
                    var binder = $"单据表体第{detail.__RowIndex + 1}行商品";
                    var notFill = $"单据表体第{detail.__RowIndex + 1}行商品没有填写";
                    // An empty UserCode is caught only here, after the unit, batch, date and
                    // serial checks have already run for the row.
                    if (string.IsNullOrEmpty(detail.UserCode)) { return results.AddError($"{notFill}商品！", detail.__RowIndex + 1, "usercode"); }

                    // The quantity, equality and price checks apply when double units are off or
                    // the row has no auxiliary unit (FloatUID 0 or less). A row with FloatUID 3
                    // under double units skips them and relies on CheckFloatQty below.
                    if (!UserConfigSetting.DoubleUnit || detail.FloatUID <= 0)
                    {
                        //库存单位数量判断
                        if (detail.MQty <= 0)
                        {
                            return results.AddError($"{binder}库存单位数量不能小于等于零！", detail.__RowIndex + 1, "mqty").WithGridBinder(detail.__RowIndex + 1);
                        }

                        //基本单位数量判断
                        if (detail.Qty <= 0)
                        {
                            return results.AddError($"{binder}基本单位数量不能小于等于零！", detail.__RowIndex + 1, "qty").WithGridBinder(detail.__RowIndex + 1);
                        }

                        ///存单位数量判断
                        var qtyeqres = CheckQtyEq(detail, rowIndex);
                        if (qtyeqres != null) { return qtyeqres; }

                        // Storage bills must carry a price and a total; only null is rejected, so
                        // 0 passes.
                        if ((int)target.BillType == StorageBillType)
                        {
                            if (detail.Price == null)
                            {
                                return results.AddError($"{notFill}成本单价！", detail.__RowIndex + 1, "price").WithGridBinder(detail.__RowIndex + 1);
                            }

                            if (detail.Total == null)
                            {
                                return results.AddError($"{notFill}成本金额！", detail.__RowIndex + 1, "total").WithGridBinder(detail.__RowIndex + 1);
                            }
                        }

                    }
                    //车间判断
                    if (detail.WID == 0)
                    {
                        // The row's workshop is checked here, although the batch step above only
                        // looked at ids above 0.
                        return results.AddError($"物料表体第{detail.__RowIndex + 1}行车间不能为空", detail.__RowIndex + 1, "wfullname").WithGridBinder(detail.__RowIndex + 1);
                    }

                    //辅助计量
                    var doubleUnitResults = TelriDor.Web.BillPublicService.AppServices.CommonAppValidator.CheckFloatQty(detail, rowIndex, "物料明细表体");
                    // CheckFloatQty returns null when the row is fine; otherwise its results are
                    // tied to the row before returning.
                    if (doubleUnitResults != null) { return doubleUnitResults.WithGridBinder(rowIndex); }
                }
                // Reaching here means every row passed; null, not an empty list, is the success
                // value that Validate tests with HasError.
                return null;
            }
        }

        /// <summary>
        /// 如果物料换算率为1，则库存单位数量与基本单位数量需要一致
        /// </summary>
        private List<ValidationResult> CheckQtyEq(SelfMadeStockBillDetail_SaveDto dto, int rowIndex)
        {
            // Equality is required only at a rate of exactly 1: Qty 5 with MQty 4 fails on mqty,
            // while a rate of 2 skips the check whatever the quantities.
            if (dto.MUnitRate == 1 && dto.Qty != dto.MQty)
            {
                return new List<ValidationResult>().AddGridError($"单据第{rowIndex}的物料换算率为1的情况下，库存单位数量与基本单位数量必须相等！", rowIndex, "mqty");
            }
            return null;
        }
    }
}
