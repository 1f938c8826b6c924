/*
 * Builds purchase bills from the lines of an incoming bill input and saves them in one batch. Each
 * method looks up supplier records for every line's PID/MUID pair, then either makes one bill per
 * supplier group (keyed by DealBID) or one bill with no supplier. Kept lines get a buy price from
 * their supplier record and are recalculated by a calculator manager built from the input's CID
 * and Rate. Each bill is passed through PrepareData and mapped to BuyBillEntity before
 * BuyBillDomainService.BatchGenerateSave stores the batch as BatchGenBill. The first overload is
 * gated and split by configuration settings; the second lets the caller choose the split.
 */
namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill
{
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.NumericCalculator;
    using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
    using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
    using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
    using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
    using TelriDor.Web.Logger.BillOperationLog;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Currency;
    using AutoMapper;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using static TelriDor.Web.Config.UserConfigSetting;

    public partial class BuyBillAppService : BillBaseAppService, IBuyBillAppService
    {
        /// <summary> 
        /// 根据销售单明细生成一个或者多个采购订单，原则是按供应商分开 
        /// </summary> 
        [IgnoreValidation]
        public BillBatchHandleResult BatchGenerateSave(BuyBillInput dto)
        {
            BillBatchHandleResult resultDto = null;
            // Generation runs only when BuyOrderGenerateOnSaleOrder is on or
            // SaleOrderBillGenerateBillType equals 1; otherwise null is returned, which callers
            // must tell apart from the empty result returned when no line survives.
            if (!BuyOrderGenerateOnSaleOrder && TelriDor.Web.Config.UserConfigSetting.SaleOrderBillGenerateBillType != 1)
                return null;

            // The value handler changes dto in place before anything else reads it, so supplier
            // lookups, bill codes and prices all see the handled values.
            if (Configuration.ValueHandler != null)
            {
                Configuration.ValueHandler.HandleObject(dto);
            }
            // Starts empty so no supplier query is made when there are no lines; null PID or MUID
            // values are sent to the lookup as 0, e.g. PID null and MUID 5 becomes (0, 5).
            // dto.Details itself must not be null.
            IList<PtypeSupplierEntity> entity = new List<PtypeSupplierEntity>();
            if (dto.Details.Count > 0)
            {
                //批量查询商品供应商 
                entity = ptypeAsBillApp.GetPtypeSuppliers(dto.Details.Select(a => new Tuple<int, int>(a.PID ?? 0, a.MUID ?? 0)).ToList());
            }
            //根据供应商吧销售单拆分 
            var calculatorConfig = getCalcuatorConfig(dto.CID ?? 0);
            // A missing rate defaults to 1, and it is set before the manager is resolved so the
            // calculator is built with it.
            calculatorConfig.Currency.Rate = dto.Rate ?? 1;
            // One manager is resolved per call and reused for every line in every supplier group.
            var calculatorManger = IocManager.Resolve<IBillCalculatorManager>(new { config = calculatorConfig });
            //是否按供应商拆分
            if (GenerateSuppliersType == 1)
            {
                IDictionary<int, List<PtypeSupplierEntity>> dictionary = new Dictionary<int, List<PtypeSupplierEntity>>();
                // Supplier records sharing a DealBID form one group, and each group becomes one
                // bill; e.g. records for products A and B with DealBID 7 and for C with DealBID 9
                // give two bills, one with A and B and one with C.
                dictionary = entity.GroupBy(k => k.DealBID).ToDictionary(item => item.Key, values => values.ToList());
                IList<BuyBillEntity> mainEntitys = new List<BuyBillEntity>();
                foreach (var d in dictionary)
                {
                    // A map from BuyBillInput to itself, used below to build a separate header
                    // object for each group, so setting supplier fields on it leaves dto's header
                    // untouched.
                    var config = new MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<BuyBillInput, BuyBillInput>();
                        configExpression.CreateMap<BuyBillInputDetail, BuyBillInputDetail>();
                    });
                    // Details are replaced below by items taken from dto.Details, so the line
                    // objects priced for a group are dto's own instances.
                    var e = config.CreateMapper().Map<BuyBillInput>(dto);
                    // One code is requested per group, named after that group's supplier and with
                    // NeedUpdateCodeSeed set; dto.EID must have a value or reading EID.Value
                    // throws.
                    e.BillCode = appService.GetBillCode(new BillCodeDto()
                    {
                        BillType = dto.BillType,
                        BillDate = dto.BillDate,
                        DealBFullName = d.Value[0]?.DealBName,
                        SID = dto.SID ?? 0,
                        DFullName = dto.DFullName,
                        BillnumberId = 0,
                        MakerName = dto.MakerName,
                        NeedUpdateCodeSeed = true,
                        EFullName = dto.EFullName,
                        EID = dto.EID.Value,
                        KFullName = dto.KInFullName,
                    });
                    var supliers = d.Value;
                    if (supliers == null || supliers.Count <= 0) continue;
                    // The group key becomes both the bill's unit and its dealing unit, so each
                    // bill is tied to its supplier.
                    e.DealBID = d.Key;
                    e.BID = d.Key;
                    e.DealBName = supliers[0].BFullname;
                    e.DealBName = supliers[0].DealBName;
                    var dealBids = supliers.Select(select => select.PID).ToList();
                    // A line is kept only if this group has a record with the same PID and MUID
                    // and a PID above 0. A kept line takes its buy price from that record and is
                    // then recalculated: by the tax-price routine when PtypeTaxPreBuyPrice is set,
                    // otherwise by the plain price routine.
                    e.Details = dto.Details.FindAll(selector =>
                    {
                        var data = supliers.Find(match => match.PID == selector.PID && match.Muid == selector.MUID);
                        if (data == null || data.PID <= 0) return false;
                        GetGenerateBuyPrice(selector, data);
                        if (PtypeTaxPreBuyPrice)
                        {
                            calculatorManger.AllNMTaxPriceChange(selector);
                        }
                        else
                        {
                            calculatorManger.AllNMPriceChange(selector);
                        }
                        return true;
                    }).ToList();
                    if (!dto.Details.Any())
                    {
                        resultDto = new BillBatchHandleResult();
                        return resultDto;
                    }
                    // PrepareData works on the input, so it must run before mapping for its values
                    // to reach the entity.
                    PrepareData(e);
                    var entityTemp = mapper.Map<BuyBillEntity>(e);
                    mainEntitys.Add(entityTemp);
                }
                // All group bills are saved by one domain call; if there were no groups, an empty
                // list is passed.
                resultDto = BuyBillDomainService.BatchGenerateSave(mainEntitys, BillOperationType.BatchGenBill);
            }
            else
            {
                // Single-bill path: dto itself becomes the bill, with its unit and dealing unit
                // cleared to 0 so it is not tied to a supplier.
                dto.BID = 0;
                dto.DealBID = 0;
                // The code is named from dto's own DealBName, and dto.EID must have a value here
                // as well.
                dto.BillCode = appService.GetBillCode(new BillCodeDto()
                {
                    BillType = dto.BillType,
                    BillDate = dto.BillDate,
                    DealBFullName = dto.DealBName,
                    SID = dto.SID ?? 0,
                    DFullName = dto.DFullName,
                    BillnumberId = 0,
                    MakerName = dto.MakerName,
                    NeedUpdateCodeSeed = true,
                    EFullName = dto.EFullName,
                    EID = dto.EID.Value,
                    KFullName = dto.KInFullName,
                });
                // Any line with a supplier record for its PID/MUID is kept, whichever supplier
                // that is; the first matching record supplies the price, and lines without a
                // record are dropped from dto.
                dto.Details = dto.Details.FindAll(data =>
                {
                    var supplier = entity.ToList().Find(match => match.PID == data.PID && match.Muid == data.MUID);
                    if (supplier != null)
                    {

                        GetGenerateBuyPrice(data, supplier);
                        if (PtypeTaxPreBuyPrice)
                        {
                            calculatorManger.AllNMTaxPriceChange(data);
                        }
                        else
                        {
                            calculatorManger.AllNMPriceChange(data);
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                });
                // When every line was dropped, nothing is saved and an empty result is returned
                // rather than null.
                if (!dto.Details.Any())
                {
                    resultDto = new BillBatchHandleResult();
                }
                else
                {
                    PrepareData(dto);
                    var entity1 = mapper.Map<BuyBillEntity>(dto);
                    IList<BuyBillEntity> entitys = new List<BuyBillEntity>();
                    entitys.Add(entity1);
                    // The single bill goes through the same batch call as a one-element list, so
                    // both paths share the domain save logic.
                    resultDto = BuyBillDomainService.BatchGenerateSave(entitys, BillOperationType.BatchGenBill);
                }
            }
            return resultDto;
        }


        /// <summary> 
        /// 根据销售单明细生成一个或者多个采购订单， 
        /// </summary>
        /// <param name="dto">参数</param>
        /// <param name="isSuppliers">true:按供应商拆分，false:按明细拆分</param>
        [IgnoreValidation]
        public BillBatchHandleResult BatchGenerateSave(BuyBillInput dto, bool isSuppliers)
        {
            // Unlike the overload above, no configuration gate applies here, so this always goes
            // on to generate.
            if (Configuration.ValueHandler != null)
            {
                Configuration.ValueHandler.HandleObject(dto);
            }
            IList<PtypeSupplierEntity> entity = new List<PtypeSupplierEntity>();
            if (dto.Details.Count > 0)
            {
                //批量查询商品供应商 
                entity = ptypeAsBillApp.GetPtypeSuppliers(dto.Details.Select(a => new Tuple<int, int>(a.PID ?? 0, a.MUID ?? 0)).ToList());
            }
            //根据供应商吧销售单拆分 
            var calculatorConfig = getCalcuatorConfig(dto.CID ?? 0);
            calculatorConfig.Currency.Rate = dto.Rate ?? 1;
            var calculatorManger = IocManager.Resolve<IBillCalculatorManager>(new { config = calculatorConfig });
            // Left unassigned on purpose, since each branch below assigns it before the return.
            BillBatchHandleResult resultDto;
            // True gives the per-supplier split that the overload above uses when
            // GenerateSuppliersType is 1; false gives one bill holding every line that has any
            // supplier record.
            if (isSuppliers)
            {
                IDictionary<int, List<PtypeSupplierEntity>> dictionary = new Dictionary<int, List<PtypeSupplierEntity>>();
                // Groups by DealBID exactly as above, so two products with the same supplier end
                // up on one bill.
                dictionary = entity.GroupBy(k => k.DealBID).ToDictionary(item => item.Key, values => values.ToList());
                IList<BuyBillEntity> mainEntitys = new List<BuyBillEntity>();
                foreach (var d in dictionary)
                {
                    var config = new MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<BuyBillInput, BuyBillInput>();
                        configExpression.CreateMap<BuyBillInputDetail, BuyBillInputDetail>();
                    });
                    // A separate header copy per group; the line objects placed on it below are
                    // still the ones in dto.Details.
                    var e = config.CreateMapper().Map<BuyBillInput>(dto);
                    e.BillCode = appService.GetBillCode(new BillCodeDto()
                    {
                        BillType = dto.BillType,
                        BillDate = dto.BillDate,
                        DealBFullName = d.Value[0]?.DealBName,
                        SID = dto.SID ?? 0,
                        DFullName = dto.DFullName,
                        BillnumberId = 0,
                        MakerName = dto.MakerName,
                        NeedUpdateCodeSeed = true,
                        EFullName = dto.EFullName,
                        EID = dto.EID.Value,
                        KFullName = dto.KInFullName,
                    });
                    var supliers = d.Value;
                    if (supliers == null || supliers.Count <= 0) continue;
                    e.DealBID = d.Key;
                    e.BID = d.Key;
                    e.DealBName = supliers[0].BFullname;
                    e.DealBName = supliers[0].DealBName;
                    var dealBids = supliers.Select(select => select.PID).ToList();
                    // Line matching, pricing and recalculation follow the same rules as the first
                    // overload, so a line whose PID/MUID has no record in this group stays off
                    // this bill.
                    e.Details = dto.Details.FindAll(selector =>
                    {
                        var data = supliers.Find(match => match.PID == selector.PID && match.Muid == selector.MUID);
                        if (data == null || data.PID <= 0) return false;
                        GetGenerateBuyPrice(selector, data);
                        if (PtypeTaxPreBuyPrice)
                        {

                            calculatorManger.AllNMTaxPriceChange(selector);
                        }
                        else
                        {
                            calculatorManger.AllNMPriceChange(selector);
                        }
                        return true;
                    }).ToList();
                    if (!dto.Details.Any())
                    {
                        resultDto = new BillBatchHandleResult();
                        return resultDto;
                    }
                    PrepareData(e);
                    var entityTemp = mapper.Map<BuyBillEntity>(e);
                    mainEntitys.Add(entityTemp);
                }
                resultDto = BuyBillDomainService.BatchGenerateSave(mainEntitys, BillOperationType.BatchGenBill);
            }
            else
            {
                dto.BID = 0;
                dto.DealBID = 0;
                // dto is changed in place here too, so the caller's input no longer has its
                // supplier fields or its dropped lines after this call.
                dto.BillCode = appService.GetBillCode(new BillCodeDto()
                {
                    BillType = dto.BillType,
                    BillDate = dto.BillDate,
                    DealBFullName = dto.DealBName,
                    SID = dto.SID ?? 0,
                    DFullName = dto.DFullName,
                    BillnumberId = 0,
                    MakerName = dto.MakerName,
                    NeedUpdateCodeSeed = true,
                    EFullName = dto.EFullName,
                    EID = dto.EID.Value,
                    KFullName = dto.KInFullName,
                });
                // Lines with no supplier record at all are dropped, and the first matching record
                // prices each kept line.
                dto.Details = dto.Details.FindAll(data =>
                {
                    var supplier = entity.ToList().Find(match => match.PID == data.PID && match.Muid == data.MUID);
                    if (supplier != null)
                    {
                        GetGenerateBuyPrice(data, supplier);
                        if (PtypeTaxPreBuyPrice)
                        {
                            calculatorManger.AllNMTaxPriceChange(data);
                        }
                        else
                        {
                            calculatorManger.AllNMPriceChange(data);
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                });
                // An empty result marks that no line had a supplier record and nothing was saved.
                if (!dto.Details.Any())
                {
                    resultDto = new BillBatchHandleResult();
                }
                else
                {
                    PrepareData(dto);
                    var entity1 = mapper.Map<BuyBillEntity>(dto);
                    IList<BuyBillEntity> entitys = new List<BuyBillEntity>();
                    entitys.Add(entity1);
                    // Saved as a one-element batch through the same domain call as the supplier
                    // split.
                    resultDto = BuyBillDomainService.BatchGenerateSave(entitys, BillOperationType.BatchGenBill);
                }
            }
            return resultDto;
        }
    }
}
