/*
 * Generates purchase stock-in bills (采购入库单) in batches. Each input bill gets a calculator config
 * built from its currency row and the user settings, a new bill code, and recalculated detail
 * prices, and is then mapped to a BuyBillEntity and saved through BuyBillDomainService.
 * BatchBuyBillGenerateSave(input, type) drives the whole flow: it builds BuyBillInput objects from
 * the request and saves them one at a time through the list overload. When asked, it then passes
 * (audits) the saved bills and returns a result per bill. BatchQCBillGenerateSave instead saves
 * every mapped bill in a single call.
 */
namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core.Buy.BuyBill.Domain;
    using Models.Bill;
    using Web.Models.Bill;
    using Dtos;
    using Models;
    using FrameWorks.Runtime.Validation.DataAnnotaions;
    using Models.Currency;
    using Logger.BillOperationLog;
    using Web.Core.Billings;
    using BillPublicService.Common;
    using BillPublicService.Common.Dto;
    using Config;
    using Web.Core.NumericCalculator;
    using Application.Common;
    using FrameWorks;
    using DbConnection;
    using Galbenia.AutoMappers;
    using Galbenia.Dependency;
    /// <summary>
    /// 采购入库单<see cref="IBuyBillAppService"/>
    /// <seealso cref="IBuyBillAppService" />
    /// </summary>
    public partial class BuyBillAppService : BillBaseAppService, IBuyBillAppService
    {
        #region 批量生成
        /// <summary>
        /// Builds all entities first and saves them together with BillOperationType.BatchGenBill.
        /// If any bill has no details, the method returns an empty BillBatchHandleResult and saves
        /// nothing, not even the bills mapped before it.
        /// </summary>
        [IgnoreValidation]
        public BillBatchHandleResult BatchQCBillGenerateSave(List<BuyBillInput> dtos)
        {
            // Here the value handler gets the whole list in one call. The other overload passes
            // each dto on its own.
            if (Configuration.ValueHandler != null)
            {
                Configuration.ValueHandler.HandleObject(dtos);
            }

            IList<BuyBillEntity> addEntities = new List<BuyBillEntity>();

            foreach (var dto in dtos)
            {
                // A null CID looks up currency 0. The rate from the dto, or 1 when it is null,
                // overwrites the rate read from the currency row.
                IBillCalculatorConfig calcuatorConfig = getCalcuatorConfig(dto.CID ?? 0);
                calcuatorConfig.Currency.Rate = dto.Rate ?? 1;

                // The manager is resolved for each dto because it is bound to that dto's own
                // calculator config.
                var manager = IocManager.Resolve<IBillCalculatorManager>(new
                {
                    calcuatorConfig = calcuatorConfig
                });
                // The code is generated before pricing and mapping, so the mapped entity carries
                // it. EID.Value throws InvalidOperationException when EID is null.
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
                    KFullName = dto.KInFullName
                });
                // The predicate always returns true, so no detail is removed. FindAll is used only
                // to run the price recalculation on each row, choosing the tax-inclusive path when
                // PtypeTaxPreBuyPrice is set.
                dto.Details = dto.Details.FindAll(data =>
                {
                    if (UserConfigSetting.PtypeTaxPreBuyPrice)
                    {
                        manager.AllNMTaxPriceChange(data);
                    }
                    else
                    {
                        manager.AllNMPriceChange(data);
                    }
                    return true;
                });
                if (!dto.Details.Any())
                {
                    // Returning here drops the entities already collected in addEntities.
                    return new BillBatchHandleResult();
                }

                PrepareData(dto);
                var entity = mapper.Map<BuyBillEntity>(dto);
                addEntities.Add(entity);
            }

             // One save call covers every collected entity.
             return BuyBillDomainService.BatchGenerateSave(addEntities, BillOperationType.BatchGenBill);
               
        }
        #endregion

        [IgnoreValidation]
        public List<GenBillOutputPro> BatchBuyBillGenerateSave(GenBuyBillInputDto input, BillOperationType billOperationType)
        {
            List<GenBillOutputPro> output = new List<GenBillOutputPro>();
            // GenBuyBillInput fills Bills from the request and the lookup data, and Bills is
            // checked right after it.
            var inData = GetGenBuyBillOutputIookup(input);
            List<BuyBillInput> Bills = new List<BuyBillInput>();
            GenBuyBillInput(input, inData, Bills);
            if (Bills.Count == 0)
            {
                // With codes A and B the text becomes "单据编号：【A】，【B】，". Remove then drops the
                // trailing "，".
                var msgcode = "单据编号：";
                var billcodeList = input.Details.Select(s => s.BillCode).Distinct().Take(3).ToList();
                foreach (var code in billcodeList)
                {
                    msgcode = msgcode + "【" + code + "】，";
                }
                msgcode = msgcode.Remove(msgcode.Length - 1);
                // This compares the number of detail rows, not distinct codes, with 3. Four rows
                // that share two codes still add "等".
                if (input.Details.Count() > 3)
                {
                    msgcode = msgcode + "等";
                }
                output.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = msgcode + "没有单据明细可生成采购入库单，请重新选择后重试" });
                return output;
            }

            // Saves each bill separately, so one failing bill does not stop the others.
            BillBatchHandleResult batchHandleResult = BatchBuyBillGenerateSave(Bills, billOperationType);

            //审核
            List<long> passBillNumberids = new List<long>();
            List<string> passMsg = new List<string>();
            // Passing only runs when GenBillIsPass is exactly 1.
            if (input.GenBillIsPass == 1)
            {
                BillBatchPassInfoDto passInfo = new Models.Bill.BillBatchPassInfoDto();
                var IPassVchBatch = IocInstance.Resolve<TelriDor.Web.CoreModules.Application.Common.IPassVchBatch>("");
                // Reloads the just-saved bills by the ids returned from the save, as BUY_VCHTYPE
                // bills.
                var savelsit = GetGenBuyBillSavedData(batchHandleResult.BillNumberid, BillType.BUY_VCHTYPE);
                passInfo.BillInfos = savelsit.ToList();
                passInfo.IfCheckBillCode = true;
                var passResult = IPassVchBatch.BatchPass(passInfo, 0, passBillNumberids);
                // On WithOk, MetaData, when present, is cast to List<string> and used as the pass
                // messages. Any other result yields its single Message.
                if (passResult.Result.Type == MsgType.WithOk)
                {
                    if (passResult.Result.MetaData != null) passMsg = (List<string>)passResult.Result.MetaData;
                }
                else
                {
                    passMsg.Add(passResult.Result.Message);
                }
            }
            output = GetGenBuyBillResult(batchHandleResult.MetaData, passBillNumberids, passMsg);
            // When GenType is 0, each source BillNumberID in the request that no generated bill
            // references as FromBillNumberID gets a failure entry naming the bill code of its
            // first detail.
            if (input.GenType == 0)
            {
                var genGroupByBillNumberId = Bills.ToLookup(a => a.FromBillNumberID);
                //只按单生成的也要检查是否生成，没生成也添加进去
                foreach (var g in input.Details.GroupBy(a => a.BillNumberID))
                {
                    if (!genGroupByBillNumberId.Contains(g.Key))
                    {
                        output.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = "单据编号【" + g.FirstOrDefault().BillCode + "】没有数据可生成采购入库单，请重新选择后重试" });
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Each dto is saved by its own BatchGenerateSave call, and the outcome is recorded in one
        /// BatchGenerateMetaData entry per dto. The returned State is always Success; per-bill
        /// failures show only in MetaData.
        /// </summary>
        [IgnoreValidation]
        public BillBatchHandleResult BatchBuyBillGenerateSave(List<BuyBillInput> dtos, BillOperationType billOperationType)
        {

            if (Configuration.ValueHandler != null)
            {
                foreach (var dto in dtos)
                {
                    Configuration.ValueHandler.HandleObject(dto);
                }
            }

            List<BatchGenerateMetaData> pmsg = new List<BatchGenerateMetaData>();
            IList<long> iLlongNumberids = new List<long>();
            foreach (var dto in dtos)
            {
                try
                {
                    var msg = new BatchGenerateMetaData() { BillCode = dto.BillCode };
                    // A dto with DealBID 0 is rejected before a bill code is generated, so its
                    // entry keeps the incoming BillCode.
                    if (dto.DealBID == 0)
                    {
                        msg.Message = "往来单位为空！不能生成采购入库单！";
                        msg.State = BillHandleState.Error;
                        pmsg.Add(msg);
                        continue;
                    }
                    else
                    {
                        // A fresh list per dto means every save call holds exactly one entity.
                        IList<BuyBillEntity> addEntities = new List<BuyBillEntity>();
                        IBillCalculatorConfig calcuatorConfig = getCalcuatorConfig(dto.CID ?? 0);
                        calcuatorConfig.Currency.Rate = dto.Rate ?? 1;
                        var manager = IocManager.Resolve<IBillCalculatorManager>(new
                        {
                            calcuatorConfig = calcuatorConfig
                        });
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
                            KFullName = dto.KInFullName
                        });
                        // Prices are recalculated only for rows whose quantity changed.
                        // BuyBaseCalcuRule picks the path: 0 uses the plain price, 1 the discount
                        // price and 2 the tax-inclusive price. Any other value leaves the row
                        // unchanged. Every row is kept.
                        dto.Details = dto.Details.FindAll(data =>
                        {
                            if (data.oldQty != data.Qty)
                            {
                                if (UserConfigSetting.BuyBaseCalcuRule == 0)
                                {
                                    manager.AllNMPriceChange(data);
                                }
                                if (UserConfigSetting.BuyBaseCalcuRule == 1)
                                {
                                    manager.AllNMDiscontPriceChange(data);
                                }
                                if (UserConfigSetting.BuyBaseCalcuRule == 2)
                                {
                                    manager.AllNMTaxPriceChange(data);
                                }
                            }

                            return true;
                        });
                        // Unlike BatchQCBillGenerateSave, an empty bill only fails its own entry,
                        // and the loop goes on to the next dto.
                        if (!dto.Details.Any())
                        {
                            msg.Message = "没有单据明细可生成采购入库单！";
                            msg.State = BillHandleState.Error;
                            pmsg.Add(msg);
                            continue;
                        }

                        PrepareData(dto);
                        var entity = mapper.Map<BuyBillEntity>(dto);
                        addEntities.Add(entity);
                        var ret = BuyBillDomainService.BatchGenerateSave(addEntities, billOperationType);
                        // The entry keeps the first returned id, while every returned id is
                        // appended to the overall list.
                        if (ret.State == BillHandleState.Success)
                        {
                            msg.BillNumberID = ret.BillNumberid.FirstOrDefault();
                            msg.BillCode = dto.BillCode;
                            iLlongNumberids = iLlongNumberids.Concat(ret.BillNumberid).ToList();
                        }
                        else
                        {
                            var billcodeStr = "单据编号：";
                            // Groups details by OrderBillNumberID and takes the first FromBillCode
                            // of each group. Up to three codes are listed, and "等" is added when
                            // there are more than three groups.
                            var billcodeList = dto.Details.GroupBy(s => s.OrderBillNumberID).Select(p => new { billcode = p.Select(s => s.FromBillCode).FirstOrDefault() }).ToList();
                            foreach (var filcode in billcodeList.Take(3))
                            {
                                billcodeStr = billcodeStr + "【" + filcode.billcode + "】，";
                            }
                            billcodeStr = billcodeStr.Remove(billcodeStr.Length - 1);
                            if (billcodeList.Count() > 3)
                            {
                                billcodeStr = billcodeStr + "等";
                            }
                            // The code prefix is used only if at least one of the first three
                            // codes is not blank. Otherwise only the domain message is shown.
                            msg.Message = billcodeList.Take(3).Any(a => !string.IsNullOrWhiteSpace(a.billcode)) ? billcodeStr + ret.Message : ret.Message;
                        }
                        msg.State = ret.State;
                    }
                    pmsg.Add(msg);
                }
                catch (Exception ex)
                {
                    var msg = new BatchGenerateMetaData() { BillCode = dto.BillCode, Message = ex.Message, State = BillHandleState.Error };
                    pmsg.Add(msg);
                }
            }
            // Ids come only from successful saves. Errors stay in MetaData.
            return new BillBatchHandleResult() { BillNumberid = iLlongNumberids, State = BillHandleState.Success, MetaData = pmsg };
        }
        #region 核心模块
        /// <summary>
        /// Reads one Ac_Currency row by CID, then resolves the calculator config with that currency
        /// and the current user's tax rate, discount, rounding and sale and buy calculation rules.
        /// The initial new CurrencyBaseInfoEntity is replaced by the query result.
        /// </summary>
        private IBillCalculatorConfig getCalcuatorConfig(int cid)
        {
            CurrencyBaseInfoEntity currency = new Web.Models.Currency.CurrencyBaseInfoEntity();
            // The using block disposes the context once the currency row has been read.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sql = "SELECT TOP 1 CID,UserCode,FullName,Rate,BasisType,PyCode,Deleted,Sysrow FROM Ac_Currency where CID=@cid";

                SqlDbParameters param = new SqlDbParameters();
                param.Add("@cid", cid);
                currency = db.QueryFirstOrDefault<Models.Currency.CurrencyBaseInfoEntity>(sql, param, db.Transaction, null, null);
            }

            // Constructor arguments are passed by name through an anonymous object, so each
            // property name must match a parameter name of the resolved implementation.
            IBillCalculatorConfig calcuatorConfig = IocManager.Resolve<IBillCalculatorConfig>(new
            {
                currency = currency,
                taxRate = UserConfigSetting.DefaultTaxRate,
                zekou = UserConfigSetting.ZekouValue,
                rounding = UserConfigSetting.Rounding,
                saleBaseCalcuRule = UserConfigSetting.SaleBaseCalcuRule,
                buyBaseCalcuRule = UserConfigSetting.BuyBaseCalcuRule,
                cid = cid
            });
            return calcuatorConfig;
        }
        #endregion

    }
}
