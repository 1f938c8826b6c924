/*
 * Saves purchase orders and generates them in batches. A single save validates the input, checks
 * that the bill's two supplier ids agree, maps the input to a BuyOrderBillEntity and hands it to
 * the domain service. When the save succeeds, it updates linked ask-price and buy-request bills
 * and records the supplier's recent business, all through one database context. A batch call pulls
 * supplier and quality-check data for the detail products and builds one price calculator from the
 * currency row. It then makes either one order per supplier or a single order, recalculates the
 * kept details and passes the list to the domain service's batch save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.AutoMappers;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;
using System.Data;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Core.Billings.GenBill;
using TelriDor.Web.Models.Currency;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.FrameWorks;

//本文件由ModelDomain生成工具自动生成
//相应接口的实现
//BuyOrder-采购订单 business
namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    [IocServiceNamed("BUYORDER_VCHTYPE")]
	[Interceptor(typeof(ParameterValidationInterceptor))]
    public partial class BuyOrderBillAppService:BillBaseAppProvider, IBuyOrderBillAppService, ITransientDependency
    {
        #region 依赖注入
        /// <summary>
        /// Performs the actual persistence for both Save and BatchGenerateSave, and reloads a saved
        /// bill's details after a successful save.
        /// </summary>
        public IBuyOrderBillDomainService BuyOrderBillDomainService
        {
            get;
        }

        /// <summary>
        /// Getter-only, so it can be assigned only in the constructor, where it is resolved from
        /// the container.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator
        {
            get;
        }

        #endregion

        #region 全局变量

        #region 属性
        
        /// <summary>
        /// Set from the constructor argument, while the QC reject service below is resolved from
        /// the container instead.
        /// </summary>
        protected IBuyPQSendBillAppService _buyPQSendBillAppService { get; set; }
        protected IBuyQCRejectBillAppService _buyQCRejectBillAppService { get; set; }

        #endregion

        #endregion
        /// <summary>
        /// Supplies per-product supplier rows and quality-check settings when orders are generated
        /// in batches.
        /// </summary>
        PTypeAsBillAppService ptypeAsBillApp;
        /// <summary>
        /// Maps BuyOrderBillInput to BuyOrderBillEntity in both Save and the batch paths; taken
        /// from Configuration.Maper.
        /// </summary>
        readonly ICreateMapper mapper;
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// Used by the batch paths to obtain a new bill code for each generated order.
        /// </summary>
        protected IPublicAppService appService;
	    /// <summary>
	    /// The base constructor runs before this body, so inherited members such as Configuration,
	    /// Logger, defineManager and session are read only after the base class has received
	    /// billAppConfig.
	    /// </summary>
	    public BuyOrderBillAppService(IBillAppConfiguration billAppConfig, IBuyPQSendBillAppService buyPQSendBillAppService) : base(billAppConfig)
	    {
	        BuyOrderBillDomainService = IocManager.Resolve<IBuyOrderBillDomainService>();
            appService = IocManager.Resolve<IPublicAppService>();
			PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            this.mapper = Configuration.Maper;
            this.billAppUtils = new BillAppUtils(Logger, this.defineManager, Configuration.DBFactory, this.session);
            _buyPQSendBillAppService = buyPQSendBillAppService;
            _buyQCRejectBillAppService = IocManager.Resolve<IBuyQCRejectBillAppService>();
        }
        #region 保存
        /// <summary>
        /// 单据保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(BuyOrderBillInput input)
        {
            // Invalid input returns its own validation result before the value handler,
            // PrepareData or any database work runs.
            if (!input.IsValid) return input.AsResult();
            try
            {
                // The value handler is optional; when present it changes the input in place before
                // PrepareData and mapping see it.
                if (Configuration.ValueHandler != null)
                {
                    Configuration.ValueHandler.HandleObject(input);
                }
                PrepareData(input);
				var btypeWithBillConfiguration = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);
				var btypeWithBillService = new BtypeWithBillService();
				//配置购货供应商的配置
				btypeWithBillService.Initialize(btypeWithBillConfiguration);
				//校验单据的客户和往来单位的CID是够匹配 
				var resultInfo = btypeWithBillService.CheckBIDEqDealBID(Convert.ToInt32(input.DealBID),Convert.ToInt32(input.BID));
				// If DealBID and BID fail the check, the save stops with the checker's message.
				// Both ids pass through Convert.ToInt32, so a null id arrives as 0.
				if(!resultInfo.IsSuccess())
				return BillResultOutput.Failed(resultInfo.Msg);
                var output = mapper.Map<BuyOrderBillEntity>(input);

                //如果是编辑 看看是否可以编辑
                var isUpdate = output.BillNumberId > 0;
                // isUpdate is computed before this call from the mapped entity, so it reflects
                // whether the input already carried a bill id (greater than 0) rather than any id
                // the save assigns.
                var handleResult = BuyOrderBillDomainService.Save(output);
                // The follow-up writes run only for an OK or audit-confirm result; any other
                // non-null result skips them and is still returned below.
                if (handleResult != null && (handleResult.Type == MsgType.WithOk || handleResult.Type == MsgType.WithAuditConfirm))
                {
                    // A single context is shared by the ask-price, buy-request and supplier-record
                    // updates.
                    using (var dbcontext = IocManager.Resolve<IDbContextFactory>().Create())
                    {
                        //判断是否存在从询价单生成的单据
                        if (output.Details.Any(a => (int)a.FromBillType == (int)BillType.PRICEQUERY_VCHTYPE || (int)a.FromBillType == (int)BillType.PRICERESPONSE_VCHTYPE))
                        {
                            //更新询价单单据状态-更新询价状态
                            var askPriceBillAppService = IocManager.Resolve<IAskPriceBillAppService>();
                            // Runs only when at least one detail came from a price-query or
                            // price-response bill.
                            askPriceBillAppService.WriteBuyData(dbcontext, output.BillNumberId, output.BillType);
                            //更新请购单单据状态
                            var buyRequestAppService = IocManager.Resolve<IBuyRequestBillAppService>();
                            buyRequestAppService.WriteDetail(dbcontext,output);
                        }

                        // Details are reloaded from storage, so the supplier record uses the
                        // persisted detail ids instead of those on the input.
                        var updateDetail = BuyOrderBillDomainService.LoadBillDetails(output.BillNumberId);
                        //保存供应商最近业务记录
                        var btypeRecordAppService = new BtypeRecordAppService();
                        // Each reloaded detail becomes one record. A null discount total, discount
                        // price or quantity is recorded as 0, and isUpdate tells the record
                        // service whether this was an edit.
                        btypeRecordAppService.BtypeRecordByPid(output.BillNumberId,output.BillType,output.BillDate, updateDetail.Select(a => new BtypeRemenberByPidDto{
                            BillID = a.ID,
                            DealBID = output.DealBID,
                            DiscountMoney = a.DiscountTotal ?? 0,
                            PID = a.PID,
                            Price = a.DiscountPrice ?? 0,
                            Qty = a.Qty ?? 0
                        }).ToList(),isUpdate,dbcontext);
                    }
                }
                // Any non-null result is returned as is, including failure types; only a null
                // result is logged and turned into a generic failure.
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                    
                }
                Logger.Error("单据保存失败，billcode：" + input.Billcode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException e)
            {
                // Domain failures thrown as BillHandleResultException keep their own handle result
                // instead of becoming a generic exception output.
                Logger.Error(input.Billcode, e);
                return new BillResultOutput(e.HandleResult);
            }
            catch (Exception ex)
            {
                var errorId = Logger.Error("单据保存异常，billcode：" + input.Billcode, ex);
                // The logger's error id is appended only when it is non-empty.
                return BillResultOutput.Exception("单据保存失败！" + (string.IsNullOrEmpty(errorId) ? String.Empty : "异常ID："+errorId));
            }
        }
        /// <summary>
        ///     获取计算器配置--不涉及材料的计算数据都采用 ac.currency 还是有 异常
        /// </summary>
        /// <returns></returns>
        private IBillCalculatorConfig getCalcuatorConfig(int cid)
        {
            // Replaced by the query result below, which may be null when no Ac_Currency row has
            // this CID.
            var cy = new CurrencyBaseInfoEntity();
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // At most one currency row is read, selected by CID.
                const string selectString = @"SELECT TOP 1 CID,UserCode,FullName,Rate,BasisType,PyCode,Deleted,Sysrow FROM Ac_Currency where CID=@cid";
                var param = new SqlDbParameters();
                param.Add("@cid", cid);
                cy = context.QueryFirstOrDefault<CurrencyBaseInfoEntity>(selectString, param, context.Transaction);
            }
            //参数：交易客户资料、折扣、尾数位数
            return IocManager.Resolve<IBillCalculatorConfig>(new
            {
                currency = cy,
                discountQty = UserConfigSetting.DefaultTaxRate,
                decimalDigit = UserConfigSetting.ZekouValue,// 保存的时候采用小数进1的规则
                Rounding = UserConfigSetting.Rounding,
                salerule = UserConfigSetting.SaleBaseCalcuRule,
                buyrule = UserConfigSetting.BuyBaseCalcuRule,
                cid = cid
            });
        }

        #endregion

        #region 批量保存方法
        /// <summary>
        /// 批量生成并保存采购订单
        /// </summary>
        /// <param name="dto">单据详情</param>
        /// <returns></returns>
        [IgnoreValidation]
        public BillBatchHandleResult BatchGenerateSave(BuyOrderBillInput dto)
        {
            //如果销售订单不启动默认生成销售订单，则先停止
            //采购订单具备生成销售订单功能-【生成销售订单】销售订单生成采购订单也是判断零销类型
            if (!UserConfigSetting.BuyOrderGenerateOnSaleOrder && UserConfigSetting.SaleOrderBillGenerateBillType != 1)
            {
                // Generation continues when either BuyOrderGenerateOnSaleOrder is on or
                // SaleOrderBillGenerateBillType is 1; otherwise the caller receives null, not an
                // empty result.
                return null;
            }
            if (Configuration.ValueHandler != null)
            {
                Configuration.ValueHandler.HandleObject(dto);
            }

            // When there are no details, these lists stay empty and the grouping path produces no
            // orders.
            IList<PtypeSupplierEntity> supplierslist = new List<PtypeSupplierEntity>();
            IList<PtypePQInfoEntity> pqentity = new List<PtypePQInfoEntity>();
            //直接查询出来，全部赋值
            if (dto.Details.Count > 0)
            {
                // Supplier rows are fetched in one call keyed by (PID, MUID), with null ids sent
                // as 0. The PQ lookup on the next line reads PID.Value, so every detail needs a
                // PID.
                supplierslist = ptypeAsBillApp.GetPtypeSuppliers(dto.Details.Select(a => new Tuple<int, int>(a.PID ?? 0, a.MUID ?? 0)).ToList());
                pqentity = ptypeAsBillApp.GetPtypePQInfo(dto.Details.Select(b => b.PID.Value).ToList());
            }
            //保存的时候计算器默认采用小数点进1为尾数进位规则
            //查询所选客户的币别基本信息是否
            var calcconfig = getCalcuatorConfig(dto.CID ?? 0);

            // The rate comes from the input, defaulting to 1, and overrides the stored currency
            // rate, so recalculated prices use the rate on the order.
            calcconfig.Currency.Rate = dto.Rate ?? 1;
            // A single calculator manager is shared by every detail in every generated order.
            var calcmanager = IocManager.Resolve<IBillCalculatorManager>(new { config = calcconfig });

            //按照往来单位进行分组，把不同的商品生成不同的单据
            if (UserConfigSetting.GenerateSuppliersType == 1)
            {
                // Mode 1 makes one order per supplier. For example, with products A and B supplied
                // by supplier 5 and C by supplier 7, two orders are built: one with A and B, one
                // with C.
                var dicbidgroup = new Dictionary<int, List<PtypeSupplierEntity>>();
                dicbidgroup = supplierslist.GroupBy(keyselector => keyselector.DealBID).ToDictionary(item => item.Key, values => values.ToList());
                IList<BuyOrderBillEntity> BCodelist = new List<BuyOrderBillEntity>();
                foreach (var dic in dicbidgroup)
                {
                    // The self-mappings copy the header into a new input for each supplier, so
                    // bill code, supplier ids and name can differ per order. Details is replaced
                    // below by a filter over dto.Details, so the kept details are the dto's own
                    // objects, changed in place.
                    var config = new AutoMapper.MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<BuyOrderBillInput, BuyOrderBillInput>();
                        configExpression.CreateMap<BuyOrderInputDetail, BuyOrderInputDetail>();
                    });
                    var outinput = config.CreateMapper().Map<BuyOrderBillInput>(dto);
                    // Each group gets its own code with NeedUpdateCodeSeed set. The supplier name
                    // is taken from the group's first row.
                    outinput.Billcode = appService.GetBillCode(new BillCodeDto
                    {
                        BillType = dto.Billtype,
                        BillDate = dto.BillDate,
                        DealBFullName = dic.Value[0]?.DealBName,
                        SID = dto.SID ?? 0,
                        DFullName = dto.DFullName,
                        BillnumberId = 0,
                        MakerName = dto.MakerName,
                        NeedUpdateCodeSeed = true,
                        EFullName = dto.EFullName,
                        EID = dto.EID.Value,
                        KFullName = dto.KFullName
                    });
                    var values = dic.Value;

                    if (values == null || values.Count <= 0) continue;
                    // DealBID and BID are set to the same group key.
                    outinput.DealBID = dic.Key;
                    outinput.BID = dic.Key;
                    outinput.DealBName = values[0].DealBName;

                    // A detail is kept only if this group has a supplier row with the same PID and
                    // MUID and a PID above 0. Kept details get the default buy price, a full
                    // recalculation and, if QC is allowed, the product's QC ratio and type.
                    outinput.Details = dto.Details.FindAll(selector =>
                    {
                        var data = values.Find(match => match.PID == selector.PID && match.Muid == selector.MUID);
                        if (data == null || data.PID <= 0) return false;

                        //设置商品的默认采购价
                        GetGenerateBuyPrice(selector, data);
                        // PtypeTaxPreBuyPrice chooses whether the calculator recomputes from the
                        // tax-inclusive price or from the plain price.
                        if (UserConfigSetting.PtypeTaxPreBuyPrice)
                        {
                            calcmanager.AllNMTaxPriceChange(selector);
                        }
                        else
                        {
                            //数据重新计算
                            calcmanager.AllNMPriceChange(selector);
                        }
                        //生成检验单同时处理检验标准--获取商品检验项目
                        if (UserConfigSetting.AllowBuyQC)
                        {
                            // Only the first QC entry for the product is used; products without
                            // one keep their existing PQ fields.
                            var PQentity = pqentity.FirstOrDefault(a => a.PID == selector.PID);
                            if (PQentity != null)
                            {
                                selector.PQRatio = PQentity.PQRatio;
                                selector.PQType = PQentity.PQType;
                            }
                        }

                        return true;
                    });
                    if (!dto.Details.Any())
                        return new BillBatchHandleResult();

                    // PrepareData runs on each per-supplier copy before mapping, just as Save does
                    // before its own mapping.
                    PrepareData(outinput);
                    var output = mapper.Map<BuyOrderBillEntity>(outinput);
                    BCodelist.Add(output);
                }

                // All per-supplier orders are handed to the domain service in one batch call
                // marked BatchGenBill.
                const BillOperationType billOperationType = BillOperationType.BatchGenBill;
                return BuyOrderBillDomainService.BatchGenerateSave(BCodelist, billOperationType);
            }
            else
            {
                // Otherwise, a single order is built with both supplier ids cleared to 0 and one
                // bill code generated from the input's own names.
                dto.BID = 0;
                dto.DealBID = 0;
                dto.Billcode = appService.GetBillCode(new BillCodeDto
                {
                    BillType = dto.Billtype,
                    BillDate = dto.BillDate,
                    DealBFullName = dto.DealBName,
                    SID = dto.SID ?? 0,
                    DFullName = dto.DFullName,
                    BillnumberId = 0,
                    MakerName = dto.MakerName,
                    NeedUpdateCodeSeed = true,
                    EFullName = dto.EFullName,
                    EID = dto.EID.Value,
                    KFullName = dto.KFullName
                });
                // The predicate always returns true, so every detail is kept. Only details with a
                // matching (PID, MUID) supplier row get a buy price and recalculation, while QC
                // fields are applied to all of them when QC is allowed.
                dto.Details = dto.Details.FindAll(data =>
                {
                    var entityisnull = supplierslist.ToList().Find(match => match.PID == data.PID && match.Muid == data.MUID);
                    //设置商品的默认采购价
                    if (entityisnull != null)
                    {
                        GetGenerateBuyPrice(data, entityisnull);
                        if (UserConfigSetting.PtypeTaxPreBuyPrice)
                        {
                            calcmanager.AllNMTaxPriceChange(data);
                        }
                        else
                        {
                            //数据重新计算
                            calcmanager.AllNMPriceChange(data);
                        }
                    }
                    //生成检验单同时处理检验标准--获取商品检验项目
                    if (UserConfigSetting.AllowBuyQC)
                    {
                        var PQentity = pqentity.FirstOrDefault(a => a.PID == data.PID);
                        if (PQentity != null)
                        {
                            data.PQRatio = PQentity.PQRatio;
                            data.PQType = PQentity.PQType;
                        }
                    }

                    return true;
                });
                if (!dto.Details.Any())
                    return new BillBatchHandleResult();

                // The single order goes through the same PrepareData, mapping and batch-save steps
                // as each per-supplier order.
                PrepareData(dto);
                var output = mapper.Map<BuyOrderBillEntity>(dto);
                IList<BuyOrderBillEntity> BCodelist = new List<BuyOrderBillEntity>();
                BCodelist.Add(output);
                const BillOperationType billOperationType = BillOperationType.BatchGenBill;
                return BuyOrderBillDomainService.BatchGenerateSave(BCodelist, billOperationType);
            }

        }


        #endregion
    }

}
