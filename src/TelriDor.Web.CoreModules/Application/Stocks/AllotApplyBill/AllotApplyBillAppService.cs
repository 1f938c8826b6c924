/*
 * Turns transfer-application bill input into domain entities for saving or posting, loads saved
 * bills back with user-defined fields and stock quantities, builds a new transfer application from
 * sales-order rows, and submits saved bills for auditing. Save, Pass and Auditing all run
 * PrepareData first, which fills a default comment, resolves the maker and recomputes row and
 * header totals on the input itself. The domain service, calculator, assistant-unit service and
 * mapper are resolved when the object is constructed, so every public method finds them set. Save
 * and Pass turn a BillHandleResultException into the result it carries, and any other exception
 * into a failure message carrying the logged error id.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill
{
    /// <summary>
    /// 调拨申请单服务实现
    /// </summary>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class AllotApplyBillAppService : BillBaseAppService, IAllotApplyBillAppService
    {
        /// <summary>
        /// Supplies assistant-unit data, which LoadOrderBill attaches to the order rows it returns.
        /// </summary>
        PTypeAsBillAppService ptypeAsBillApp;
        SerialAsBillAppService serialAppService;
        /// <summary>
        /// Built in RegisterServices from the base logger, define manager, DB factory and session;
        /// Auditing uses it to copy user-defined header and detail values into the audit
        /// parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// 调拨申请单服务实现
        /// </summary>
        /// <param name="billAppConfig"></param>
        public AllotApplyBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            // Runs after the base constructor, so the IocManager, Configuration, Logger and
            // session it reads are whatever the base has set by then.
            RegisterServices();
        }
        private void RegisterServices()
        {
            AllotApplyBillDomainService = IocManager.Resolve<IAllotApplyBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            this.ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            serialAppService = IocManager.Resolve<SerialAsBillAppService>();
            mapper = Configuration.Maper;
            // Created directly instead of resolved, so each service instance holds its own helper.
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
        }
        /// <summary>
        /// 调拨申请单领域服务
        /// </summary>
        public IAllotApplyBillDomainService AllotApplyBillDomainService { get; private set; }
        /// <summary>
        /// Comes from Configuration.Maper and serves Save, Pass and LoadBill; LoadOrderBill and
        /// Auditing build local mappers instead.
        /// </summary>
        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// 公共算法
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; private set; }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        public BillResultOutput Save(AllotApplyBillInput input)
        {
            // Invalid input returns its own validation result before any handler or domain call.
            if (!input.IsValid)
                return input.AsResult();

            try
            {
                //深度复制明细数据
                var revirmessInputDetail = new List<AllotApplyBillInputDetail>();
                // Detail rows are deep-copied before ValueHandler runs, so their original prices
                // can be restored afterwards.
                revirmessInputDetail = input.Details.ToClone().ToList();
                //数据前置处理
                ValueHandler?.HandleObject(input);
                //转换实体
                for (int i = 0; i < revirmessInputDetail.Count;i++)
                {
                    // Restores MPrice, Price and Total on each row from the copy, so changes
                    // ValueHandler makes to these three fields are undone while its changes to
                    // other fields stay.
                    input.Details[i].MPrice = revirmessInputDetail[i].MPrice;
                    input.Details[i].Price = revirmessInputDetail[i].Price;
                    input.Details[i].Total = revirmessInputDetail[i].Total;
                }
                // Runs after the price restore, so CaculateMoney sums the restored row totals.
                PrepareData(input);




                // The attribute maps for header, detail and both user-defined DTO types carry
                // header fields, rows and user-defined values into one entity.
                var entity = mapper.Map<AllotApplyBillEntity>(input,
                   expression =>
                   {
                       //表头
                       expression.CreateAutoAttributeMaps(typeof(AllotApplyBillInput));
                       //明细
                       expression.CreateAutoAttributeMaps(typeof(AllotApplyBillInputDetail));
                       //表头自定义
                       expression.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                       //明细自定义 
                       expression.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));

                   });
                BillHandleResult handleResult = this.AllotApplyBillDomainService.Save(entity);
                // A null result from the domain counts as a failure and is logged with the bill
                // code.
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");




            }
            catch (BillHandleResultException ex)
            {
                // The exception carries a prepared BillHandleResult, which is returned unchanged
                // so domain validation messages reach the caller.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string errId = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                // The error id is appended only when the logger returned a non-empty one.
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(errId) ? "异常ID：" + errId : string.Empty));
            }
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="input"></param>
        public BillResultOutput Pass(AllotApplyBillInput input)
        {
            // Unlike Save, Pass does not copy and restore row prices, so ValueHandler's changes to
            // MPrice, Price and Total go through to the entity.
            if (!input.IsValid)
                return input.AsResult();

            try
            {
                //数据前置处理
                ValueHandler?.HandleObject(input);
                //转换实体
                PrepareData(input);
                var queryInput = mapper.Map<AllotApplyBillEntity>(input,
                    expression =>
                    {
                        //表头
                        expression.CreateAutoAttributeMaps(typeof(AllotApplyBillInput));
                        //明细
                        expression.CreateAutoAttributeMaps(typeof(AllotApplyBillInputDetail));
                        //表头自定义
                        expression.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                        //明细自定义 
                        expression.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));

                    });
                // As in Save, a null result falls through to the logged failure below.
                var handleResult = this.AllotApplyBillDomainService.Pass(queryInput);
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                Logger.Error("单据过账失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var errId = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据过账失败！" + (!string.IsNullOrEmpty(errId) ? "异常ID：" + errId : string.Empty));
            }
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public AllotApplyBillOutput LoadBill(long billNumberID)
        {

            // The domain entity is mapped to the output DTO, and the rest of the method fills in
            // user-defined data and stock quantities on that DTO.
            var output = AllotApplyBillDomainService.LoadBill(billNumberID);


            var result = mapper.Map<AllotApplyBillOutput>(output);



            // Holds the same list as result.Details, so the per-row edits below appear in the
            // returned result.
            var details = result.Details;

            var provider = new QueryBillUserDefineDataProvider();
            // The DB context scope covers only the header user-defined binding; the detail fetch
            // further down runs outside it.
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {

                // BId and DealBId are zero, and the warehouse key is the outgoing warehouse
                // KOutID.
                var input = new QueryBillSelectorIndexDto()
                {
                    BId = 0,
                    BillNumberId = result.BillNumberId,
                    BillType = result.BillType,
                    DealBId = 0,
                    DId = result.DID,
                    EId = result.EID,
                    KId = result.KOutID,

                };

                provider.UserDefineIndexDataBind<AllotApplyBillOutput>(input, result);
            }

            var detailInput = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = result.BillNumberId,
                BillType = result.BillType
            };
            var getDetails = provider.GetDetailsData(detailInput);


            // With no rows, the stock lookup and per-row user-defined binding are skipped.
            if (details.Count > 0)
            {
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(result);
                //取得当前商品的辅助单位、辅助属性
                var customAssistantUnits = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, 22);
                details.ForEach((AllotApplyBillDetailOutput item) =>
                {
                    provider.SetUserDefineDetailsDataBinder<AllotApplyBillDetailOutput>(getDetails, item);

                    PtypeStockDto pstock;
                    // Stock results are keyed by row ID; a row with no entry keeps its AccountQty
                    // as loaded.
                    if (stockData.TryGetValue(item.ID, out pstock))
                    {
                        item.AccountQty = pstock.AccountQTY;
                    }
                });
            }

            return result;
        }

        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(AllotApplyBillOutput dto)
        {
            // A null DTO, or one with no rows, gives an empty dictionary, so callers can look rows
            // up without null checks.
            if (dto == null) return new Dictionary<int, PtypeStockDto>();

            var details = dto.Details;

            if (details == null || details.Count <= 0) return new Dictionary<int, PtypeStockDto>();

            var plist = new List<PtypeStockDto>();
            details.ForEach((item) =>
            {
                // __rowIndex carries the row ID so each stock result can be matched back to its
                // row; a null KOutID becomes warehouse 0.
                var itemTemp = new PtypeStockDto()
                {
                    __rowIndex = item.ID,
                    PID = item.PID,
                    BillType = dto.BillType,
                    SID = dto.SID,
                    KID = item.KOutID ?? 0,
                    ItemID = item.ItemID,
                    CargoID = 0,
                    BaseUnitID = item.UID,
                    MUID = item.MUID
                };
                plist.Add(itemTemp);
            });

            var result = appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false);
            // ToDictionary throws if two results share a __rowIndex, so row IDs must be distinct.
            var dic = result.ToDictionary(key => key.__rowIndex, keydata => keydata);

            return dic;
        }

        /// <summary>
        /// 根据订单单据编号构建调拨申请单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public AllotApplyBillWithOrderBillDto LoadOrderBill(OrderBillInputDto input)
        {
            // A fresh mapper configuration is built on each call; the member configuration also
            // matches members by the names given in MapFromNameMapper attributes.
            var cfg = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<OrderBillInputDto, OrderQueryInput>();
                configExpression.CreateMap<OrdersQueryEntity, AllotApplyBillWithOrderBillDto>();
                configExpression.CreateMap<OrdersQueryDetailsEntity, AllotApplyBillWithOrderBillDetailsDto>();
                configExpression.AddMemberConfiguration().AddName<MapFromNameMapperAttributesMember>();
            });
            // The sales-order domain service is resolved as disposable and released when the using
            // block ends.
            using (var _appService = IocManager.ResolveAsDisposable<ISaleOrderBillDomainService>())
            {
                //结果集转调拨实体
                var mapper = cfg.CreateMapper();
                var iQueryEntity = mapper.Map<OrderQueryInput>(input);
                var result = _appService.Object.LoadBill(iQueryEntity);

                //转调拨申请单Dto
                var allotApplyBillDto = mapper.Map<AllotApplyBillWithOrderBillDto>(result);

                int billType = Configuration.BillType;
                // A header key sent in the input wins over the order's; for example, DId 0 with
                // order DID 5 gives 5, while DId 3 gives 3. KID falls back to the order's incoming
                // warehouse.
                int DID = input.DId > 0 ? input.DId : allotApplyBillDto.DID;
                int EID = input.EId > 0 ? input.EId : allotApplyBillDto.EID;
                int KID = input.KId > 0 ? input.KId : allotApplyBillDto.KInId;
                //表头用户自定义
                var provider = new QueryBillUserDefineDataProvider();
                // User-defined header data is looked up under the order's bill type and number,
                // not the transfer application's.
                var Indexinput = new QueryBillSelectorIndexDto()
                {
                    BId = 0,
                    BillNumberId = input.BillNumberId,
                    BillType = (BillType)input.OrderBillType,
                    DealBId = 0,
                    DId = DID,
                    EId = EID,
                    KId = KID,

                };

                provider.UserDefineIndexDataBind<AllotApplyBillWithOrderBillDto>(Indexinput, allotApplyBillDto);

                //行自定义
                var details = allotApplyBillDto.Details ?? new List<AllotApplyBillWithOrderBillDetailsDto>();
                if (details.Count > 0)
                {
                    // BillNumberId 0 with Ids set to the order IDs fetches user-defined row data
                    // by the selected order rows.
                    var detailInput = new QueryBillUserDefineDetailsDto()
                    {
                        BillNumberId = 0,
                        BillType = (BillType)input.OrderBillType,
                        Ids = input.OrderIds,
                    };
                    var udDetails = provider.GetDetailsData(detailInput);
                    // Order IDs are joined with commas, e.g. [4, 9] becomes "4,9".
                    var pid = string.Join(",", input.OrderIds);

                    //辅助属性
                    var customAssistantUnits = ptypeAsBillApp.GetCustomAssistant(301, pid);
                    var customAssistant = ptypeAsBillApp.ConvertAssistantData(customAssistantUnits);

                    details.ForEach((item) =>
                    {
                        // The custom matcher picks the user-defined row whose Id, BillType and
                        // BillNumberId equal the row's order bill ID, order type and order bill
                        // number; FirstOrDefault yields null when none match.
                        provider.SetUserDefineDetailsDataBinder<AllotApplyBillWithOrderBillDetailsDto>(udDetails, item, -1, (userDefineItems, entity) =>
                                 userDefineItems.Where(findItems => findItems.Id == entity.OrderBillID && findItems.BillType == entity.OrderBillType && findItems.BillNumberId == entity.OrderBillNumberID).FirstOrDefault());

                        List<Assistant> getAssistants = new List<Assistant>();
                        // Only rows whose PID has an entry get assistant units, and the single
                        // unit shown is computed from the row's Qty.
                        if (customAssistant.TryGetValue(item.PID, out getAssistants))
                        {
                            item.CustomAssistantUnits = getAssistants;

                            item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, getAssistants);
                        }

                        // Reset after the matcher above has used the order fields, so the returned
                        // rows carry no row or bill id of their own.
                        item.BillNumberID = -1;
                        item.ID = 0;

                    });
                }

                return allotApplyBillDto;
            }
        }


        /// <summary>
        /// 单据提交审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(AllotApplyBillInput input)
        {
            // A null input returns an error result instead of throwing.
            if (input == null) return new BillResultOutput(new BillHandleResult
            {
                Type = MsgType.WithError,
                Message = string.Format("数据异常：{0}", "AllotApplyBillInput")
            });



            // Only a bill that has already been saved can be submitted: a missing, zero or
            // negative BillNumberId is rejected.
            if (!input.BillNumberId.HasValue || input.BillNumberId <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }


            // PrepareData changes the input before mapping, so the audit parameters see the
            // recomputed totals, comment and maker.
            PrepareData(input);

            //1、映射保存单dto

            var cfg = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<AllotApplyBillInput, AuditingReasonParams>();
                // Maps header and rows into audit parameters; user-defined values are copied
                // separately through billAppUtils below.
                configExpression.CreateMap<AllotApplyBillInputDetail, AuditingReasonDetailsParams>();
            });

            var mapper = cfg.CreateMapper();
            var obj = mapper.Map<AuditingReasonParams>(input);

            //2、自定义项
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, obj.UserDefineIndex);

            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, obj.UserDefineDetail);

            //3、执行审核方案            
            var billAuditingProvider = IocManager.Resolve<IBillAuditingProvider>();
            // The verify result decides among three outcomes: error, success followed by a maker
            // audit, or the plain success message below.
            var vResult = billAuditingProvider.SaveAuditingVerify(obj);

            // On an error the message tells the caller the bill stays a draft, together with the
            // reason from the verify result.
            if (vResult.Result(AuditingResult.Error))
            {
                //执行审核方案时出现错误，有异常
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = obj.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, vResult.Msg)
                });
            }

            // On success a maker audit is recorded for the bill, with the maker falling back to 0
            // when it is null.
            if (vResult.IsSuccess())
            {
                //判断要求审核原因的场景时，如果单据位于制单环节，那么就自动保存为制单审核
                IBillAuditingActionManager billAuditingDomainService = IocManager.Resolve<IBillAuditingActionManager>();
                billAuditingDomainService.MakerAudit(new AuditingWayOfMakerParams()
                {
                    BillNumberID = input.BillNumberId.HasValue ? input.BillNumberId.Value : 0,
                    BillType = input.BillType,
                    Maker = input.Maker.HasValue ? input.Maker.Value : 0
                });
            }
            // NotSet means no audit scheme applied, so the message says no audit is needed instead
            // of submitted.
            var msgResult = vResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : "\n 单据已经提交审核！";
            // Every path that reaches here reports success, and the verify message is passed back
            // in MetaData.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = obj.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = vResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + msgResult
            });
        }

        /// <summary>
        /// 数据预处理
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(AllotApplyBillInput input)
        {
            // Reads the first row's name, so the input needs at least one detail row.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.KInFullName, input.EFullName);
            CaculateMultAtype(input);
            DealChecke(input);
            CaculateMoney(input);
        }

        private void CaculateMultAtype(AllotApplyBillInput input)
        {
        }

        /// <summary>
        /// 自动生成摘要
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string kfullname, string efullname)
        {
            // With an empty comment and the setting on, a default is built; for example, names
            // "A", "B" and "C" give "调拨【A】等货到【B】：C".
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("调拨【{0}】等货到【{1}】：{2}", fullname, kfullname, efullname);
            }
            if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            // An empty comment with the setting off becomes an empty string, so a null comment is
            // never returned.
            return string.Empty;
        }

        /// <summary>
        /// 处理制单人
        /// </summary>
        private void DealChecke(AllotApplyBillInput input)
        {
            // A blank maker name leaves Maker exactly as it was sent.
            if (!string.IsNullOrEmpty(input.makername))
            {
                int makerId = 0;
                string makerName = string.Empty;
                // The id and name start as 0 and empty and are filled by reference, so whatever
                // the lookup leaves unset ends up on the input as Maker 0 and an empty name.
                PublicAppCaculator.FetchCheckeId(input.makername, ref makerId, ref makerName);
                input.Maker = makerId;
                input.makername = makerName;
            }
        }

        /// <summary>
        /// 计算数量与金额合计
        /// </summary>
        private void CaculateMoney(AllotApplyBillInput input)
        {
            // TotalQty and TotalMoney are reset before summing, so a total sent in the input is
            // not added onto.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            foreach (var detail in input.Details)
            {
                if (detail.Qty.HasValue)
                {
                    // Qty and Total are normalized with ToQty and ToTotal before summing, so the
                    // header totals use the same values that are stored on the rows.
                    detail.Qty = Convert.ToDecimal(detail.Qty).ToQty();
                }
                if (detail.Total.HasValue)
                {
                    detail.Total = Convert.ToDecimal(detail.Total).ToTotal();
                }
                // A row with no quantity adds 0 to TotalQty.
                input.TotalQty += detail.Qty.HasValue ? Convert.ToDecimal(detail.Qty) : 0;
                if (detail.Total.HasValue)
                {
                    input.TotalMoney += Convert.ToDecimal(detail.Total);
                }
                else
                {
                    // A row with no total leaves TotalMoney as it is. Example: row totals 10 and
                    // null give 10.
                    input.TotalMoney = input.TotalMoney.HasValue ? input.TotalMoney + 0 : null;
                }
            }
        }
    }
}
