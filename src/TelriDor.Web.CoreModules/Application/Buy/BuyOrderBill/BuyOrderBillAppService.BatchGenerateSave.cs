/*
 * Generates purchase order bills from input orders and saves them through the domain service, in
 * two ways. The first overload takes one order and looks up supplier and quality-inspection data
 * for its lines. It then either splits the order into one bill per supplier or keeps a single bill
 * with cleared supplier fields, repricing matched lines with a calculator built from the order's
 * currency rate, and saves the resulting bills in one call. The second overload takes several
 * orders and saves each one separately. It catches failures per order and reports every outcome as
 * an entry in the returned metadata. Both paths request a bill code, run PrepareData and map the
 * input to an entity before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AutoMapper;
using Galbenia.AutoMappers;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Config;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings.GenBill;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger.BillOperationLog;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using Galbenia;
using SqlSugar;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    /// <summary>
    /// 采购订单应用服务
    /// </summary>
    public partial class BuyOrderBillAppService : BillBaseAppProvider, IBuyOrderBillAppService
    {
        /// <summary>
        /// 单据生成并保存
        /// <param name="dto">单据对象</param>
        /// <param name="issuppliers">是否一单一供</param>
        /// </summary>
        [IgnoreValidation]
        public BillBatchHandleResult BatchGenerateSave(BuyOrderBillInput dto, bool issuppliers)
        {
            // When a value handler is configured, it processes the whole input before the lookups,
            // pricing and bill-code request read it.
            if (Configuration.ValueHandler != null)
                Configuration.ValueHandler.HandleObject(dto);


            //t_PtypeSuppliers
            IList<PtypeSupplierEntity> entity = new List<PtypeSupplierEntity>();
            IList<PtypePQInfoEntity> pqentity = new List<PtypePQInfoEntity>();
            // For an order with no lines both lookup lists stay empty: the per-supplier branch
            // then passes an empty list to the domain service, and the other branch returns a
            // default result.
            if (dto.Details.Count > 0)
            {
                // Suppliers are looked up by product and unit pairs, with a missing PID or MUID
                // sent as 0.
                entity = ptypeAsBillApp.GetPtypeSuppliers(dto.Details.Select(a => new Tuple<int, int>(a.PID ?? 0, a.MUID ?? 0)).ToList());
                pqentity = ptypeAsBillApp.GetPtypePQInfo(dto.Details.Select(a => a.PID.Value).ToList());
            }
            #region 获取计算器配置对象
            // The config comes from the order's CID (0 when missing) and takes the order's Rate,
            // defaulting to 1; the one manager resolved with it reprices every line below.
            var calcultorConfig = getCalcuatorConfig(dto.CID ?? 0);
            calcultorConfig.Currency.Rate = dto.Rate ?? Decimal.One;
            var manager = IocManager.Resolve<IBillCalculatorManager>(new { calcuatorConfig = calcultorConfig });
            #endregion

            if (issuppliers == true)
            {
                Dictionary<int, List<PtypeSupplierEntity>> dicSupplier = new Dictionary<int, List<PtypeSupplierEntity>>();
                dicSupplier = entity.GroupBy(keyselector => keyselector.DealBID).ToDictionary(item => item.Key, values => values.ToList());
                IList<BuyOrderBillEntity> BuyOrderlist = new List<BuyOrderBillEntity>();
                foreach (var item in dicSupplier)
                {
                    //先复制dto对象
                    var config = new MapperConfiguration(configExpression =>
                    {
                        // These self-maps make copyMapper build a new order object for each
                        // supplier, so the supplier fields and bill code set on newdto do not
                        // change dto for the next group.
                        configExpression.CreateMap<BuyOrderBillInput, BuyOrderBillInput>();
                        configExpression.CreateMap<BuyOrderInputDetail, BuyOrderInputDetail>();
                    });
                    IMapper copyMapper = config.CreateMapper();
                    // The bill code requested next uses the group's first DealBName and reads
                    // EID.Value, so the order must have an EID.
                    var newdto = copyMapper.Map<BuyOrderBillInput>(dto);
                    //生成单号
                    newdto.Billcode = appService.GetBillCode(new BillCodeDto() { BillType = dto.Billtype, BillDate = dto.BillDate, DealBFullName = item.Value[0]?.DealBName, SID = dto.SID ?? 0, DFullName = dto.DFullName, BillnumberId = 0, MakerName = dto.MakerName, NeedUpdateCodeSeed = true, EFullName = dto.EFullName, EID = dto.EID.Value, KFullName = dto.KFullName });
                    var itemvalue = item.Value;
                    if (itemvalue != null && itemvalue.Count > 0)
                    {
                        // Both DealBID and BID take the group key, tying this bill to that
                        // supplier.
                        newdto.DealBID = item.Key;
                        newdto.BID = item.Key;
                        newdto.DealBName = itemvalue[0].BFullname;//供应商全路径，当前页面此供应商全路径为供应商的名称
                        newdto.DealBName = itemvalue[0].DealBName;//供应商简名
                        var pidList = itemvalue.Select(select => select.PID).ToList();
                        // The filter runs over dto.Details, so the kept lines are the caller's
                        // detail objects rather than copies, and a line is kept in every group
                        // holding an entry for its PID and MUID.
                        newdto.Details = dto.Details.FindAll(selector =>
                        {
                            PtypeSupplierEntity result = itemvalue.Find(match => match.PID == selector.PID && match.Muid == selector.MUID);
                            // A match whose PID is 0 or less counts as no match and the line is
                            // left out of this bill.
                            if (result != null && result.PID > 0)
                            {
                                GetGenerateBuyPrice(selector, result);
                                // The calculator runs after GetGenerateBuyPrice has used the
                                // supplier entry, with AllNMTaxPriceChange when
                                // PtypeTaxPreBuyPrice is set and AllNMPriceChange otherwise.
                                if (UserConfigSetting.PtypeTaxPreBuyPrice)
                                {
                                    manager.AllNMTaxPriceChange(selector);
                                }
                                else
                                {
                                    manager.AllNMPriceChange(selector);
                                }

                                #region 物料缓存里面默认质量抽检与供应商关联处理
                                if (UserConfigSetting.AllowBuyQC == true)
                                {
                                    // Inspection data is matched by PID only, so all units of a
                                    // product take the same PQRatio and PQType; products without
                                    // an entry keep their own values.
                                    var pqinfo = pqentity.FirstOrDefault(a => a.PID == selector.PID);
                                    if (pqinfo != null)
                                    {
                                        selector.PQRatio = pqinfo.PQRatio;
                                        selector.PQType = pqinfo.PQType;
                                    }
                                }
                                #endregion
                                return true;
                            }
                            return false;
                        });

                        //验证
                        if (newdto.Details.Any() == false)
                            continue;
                        //生成摘要                     
                        this.PrepareData(newdto);

                        // Only groups with at least one kept line reach this point; each is
                        // summarised by PrepareData and mapped to an entity for the single save
                        // after the loop.
                        var inputentity = mapper.Map<BuyOrderBillEntity>(newdto);
                        BuyOrderlist.Add(inputentity);
                    }
                }
                // All supplier bills go to the domain service in one call.
                return BuyOrderBillDomainService.BatchGenerateSave(BuyOrderlist, BillOperationType.BatchGenBill);
            }
            else
            {   //多单一供
                // In this branch the bill is tied to no supplier: BID and DealBID are cleared to
                // 0, while the code request uses the order's own DealBName.
                dto.BID = 0;
                dto.DealBID = 0;
                dto.Billcode = appService.GetBillCode(new BillCodeDto() { BillType = dto.Billtype, BillDate = dto.BillDate, DealBFullName = dto.DealBName, SID = dto.SID ?? 0, DFullName = dto.DFullName, BillnumberId = 0, MakerName = dto.MakerName, NeedUpdateCodeSeed = true, EFullName = dto.EFullName, EID = dto.EID.Value, KFullName = dto.KFullName });

                // The predicate always returns true, so every line is kept. A line is repriced
                // only when a supplier entry matches its PID and MUID, without the PID > 0 check
                // of the per-supplier branch, and inspection data is applied whether or not it
                // matched.
                dto.Details = dto.Details.FindAll(data =>
                {
                    var result = entity.ToList().Find(match => match.PID == data.PID && match.Muid == data.MUID);
                    if (result != null)
                    {
                        GetGenerateBuyPrice(data, result);
                        if (UserConfigSetting.PtypeTaxPreBuyPrice)
                        {
                            manager.AllNMTaxPriceChange(data);
                        }
                        else
                        {
                            manager.AllNMPriceChange(data);
                        }
                    }

                    #region 物料缓存里面默认质量抽检与供应商关联处理
                    if (UserConfigSetting.AllowBuyQC == true)
                    {
                        var info = pqentity.FirstOrDefault(a => a.PID == data.PID);
                        if (info != null)
                        {
                            data.PQRatio = info.PQRatio;
                            data.PQType = info.PQType;
                        }
                    }
                    #endregion
                    return true;
                });
                // This return is reached only by an order with no lines; it gives a default result
                // and nothing is saved.
                if (dto.Details.Any() == false)
                    return new BillBatchHandleResult();
                //生成摘要      
                this.PrepareData(dto);

                var inputentity = mapper.Map<BuyOrderBillEntity>(dto);
                IList<BuyOrderBillEntity> BuyOrderlist = new List<BuyOrderBillEntity>();
                BuyOrderlist.Add(inputentity);
                return BuyOrderBillDomainService.BatchGenerateSave(BuyOrderlist, BillOperationType.BatchGenBill);
            }
        }

        /// <summary>
        /// 带回退批量生成/保存
        /// </summary>
        /// <param name="dtos">保存的对象集合</param>
        [IgnoreValidation]
        public BillBatchHandleResult BatchGenerateSave(List<BuyOrderBillInput> dtos)
        {
            // Every order passes through the value handler before any of them is priced or saved.
            if (Configuration.ValueHandler != null)
            {
                foreach (var data in dtos)
                    Configuration.ValueHandler.HandleObject(data);
            }

            // Holds one entry per order that was saved or threw; orders skipped for having no
            // lines add no entry.
            var metaDataResult = new List<BatchGenerateMetaData>(); //保存批量保存生成应结果数据层
            foreach (var data in dtos)
            {
                // Each order has its own try, so an exception is recorded for that order and the
                // loop goes on with the next.
                try
                {
                    IList<BuyOrderBillEntity> BuyOrderlist = new List<BuyOrderBillEntity>();

                    #region 获取计算器配置对象
                    // The config is built per order because CID and Rate can differ between
                    // orders.
                    var calcultorConfig = getCalcuatorConfig(data.CID ?? 0);
                    calcultorConfig.Currency.Rate = data.Rate ?? Decimal.One;
                    var manager = IocManager.Resolve<IBillCalculatorManager>(new { calcuatorConfig = calcultorConfig });
                    #endregion

                    // Unlike the single-order overload, the supplier fields stay as the caller set
                    // them, and there is no supplier lookup or inspection data.
                    data.Billcode = appService.GetBillCode(new BillCodeDto() { BillType = data.Billtype, BillDate = data.BillDate, DealBFullName = data.DealBName, SID = data.SID ?? 0, DFullName = data.DFullName, BillnumberId = 0, MakerName = data.MakerName, NeedUpdateCodeSeed = true, EFullName = data.EFullName, EID = data.EID.Value, KFullName = data.KFullName });
                    // The predicate always returns true, so this only reprices every line and
                    // replaces Details with a new list holding the same lines.
                    data.Details = data.Details.FindAll(detail =>
                    {
                        if (UserConfigSetting.PtypeTaxPreBuyPrice)
                        {
                            manager.AllNMTaxPriceChange(detail);
                        }
                        else
                        {
                            manager.AllNMPriceChange(detail);
                        }
                        return true;
                    });
                    if (data.Details.Any() == false)
                    {
                        // Skips this order and goes on with the remaining orders.
                        continue;
                    }
                    //生成摘要
                    this.PrepareData(data);

                    // The bill code is stored before the save so it is reported whatever the
                    // outcome.
                    var billMetaData = new BatchGenerateMetaData()
                    {
                        BillCode = data.Billcode
                    };
                    var inputentity = mapper.Map<BuyOrderBillEntity>(data);
                    BuyOrderlist.Add(inputentity);

                    // Each order is saved by its own call with a one-element list.
                    var saveResult = BuyOrderBillDomainService.BatchGenerateSave(BuyOrderlist, BillOperationType.BatchGenBill);//保存采购订单结束

                    if (saveResult.State == BillHandleState.Success)
                    {
                        // The list held one bill, so the first returned number belongs to it.
                        billMetaData.BillNumberID = saveResult.BillNumberid.FirstOrDefault();
                    }
                    else
                    {
                        billMetaData.Message = saveResult.Message;
                    }

                    billMetaData.State = saveResult.State;
                    metaDataResult.Add(billMetaData);
                }
                catch (Exception ex)
                {
                    // BillCode is whatever data.Billcode held when the exception was thrown, which
                    // is the caller's value if it came before or from the code request.
                    var metaData = new BatchGenerateMetaData
                    {
                        BillCode = data.Billcode,
                        Message = ex.Message,
                        State = BillHandleState.Error
                    };
                    metaDataResult.Add(metaData);
                }
            }
            // The overall State is always Success even when entries failed, so callers must check
            // each MetaData entry's State and Message.
            var generateResult = new BillBatchHandleResult
            {
                State =
                BillHandleState.Success,
                MetaData = metaDataResult
            };
            return generateResult;
        }
    }
}
