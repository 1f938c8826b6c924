/*
 * Handles inquiry bills: saving, loading, loading requisition bills to fill a new inquiry,
 * submitting for auditing, and writing back requisition execution data. Save and Auditing first
 * run PrepareData, which fills the maker name, totals, comment and supplier ID on the input. Save
 * then maps the input to an entity and does every write inside one database transaction: reversing
 * the old requisition quantities on edit, the domain save, custom columns, the bill code seed,
 * attachments and the requisition write-back. The two load methods take a bill from the domain
 * service and then enrich each detail row with custom column values, assistant units and stock
 * quantities.
 */
using Castle.Core;
using Galbenia;
using Galbenia.AutoMappers;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Web.Models.Report;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Buy.AskPriceBill
{
    /// <summary>
    /// Application service for inquiry bills, with method parameters validated by the
    /// ParameterValidationInterceptor before any method body runs. It is created per resolution as
    /// a transient dependency, so the helpers built in the constructor belong to one instance only.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class AskPriceBillAppService : BillBaseAppProvider, IAskPriceBillAppService, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// Domain service that does the actual save and load of inquiry bills and requisition
        /// bills, and the requisition write-back.
        /// </summary>
        protected readonly IAskPriceBillDomainService domainService;
        #region 工具

        /// <summary>
        /// Set by property injection, so it can be null; Save checks for null before calling
        /// HandleObject on the input.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// 计算器
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; private set; }

        #endregion
        /// <summary>
        /// Taken from the configuration in the constructor; each Save opens its own context from
        /// it.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        /// <summary>
        /// Used by Save to write the saved inquiry detail back to the requisition bills it came
        /// from, inside the same transaction.
        /// </summary>
        protected readonly IBuyRequestBillAppService _ibuyRequestBillAppService;

        /// <summary>
        /// Shared helper for custom columns, bill codes, attachments and maker lookup, built once
        /// in the constructor.
        /// </summary>
        protected BillAppUtils billAppUtils;

        protected IDogsAppService dogService;

        /// <summary>
        /// Supplies stock and virtual stock quantities for the detail rows in both load methods.
        /// </summary>
        protected IPublicAppService appService;

        /// <summary>
        /// Supplies and converts assistant units of measure for the detail rows in both load
        /// methods.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;

        public AskPriceBillAppService(
            IBillAppConfiguration configuration,
            IBuyRequestBillAppService buyRequestBillAppService,
            IAskPriceBillDomainService domainService
            ) : base(configuration)
        {
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            // dbFactory must be assigned before billAppUtils is built, because BillAppUtils
            // receives it as a constructor argument.
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;

            billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);

            appService = IocManager.Resolve<IPublicAppService>();

            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();

            _ibuyRequestBillAppService = buyRequestBillAppService;
        }

        public BillResultOutput Save(AskPriceBillInput input)
        {
            if (!input.IsValid)
            {
                // An invalid input returns its own validation result before ValueHandler,
                // PrepareData or any database work runs.
                return input.AsResult();
            }

            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                // Runs before mapping, so the computed totals, maker name, comment and BID are
                // carried into the entity.
                PrepareData(input);

                AskPriceBillEntity entity = input.MapTo<AskPriceBillInput, AskPriceBillEntity>(cfg =>
                {
                    cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                    // ShowOrder is filled from the client row index, so saved detail rows keep the
                    // order they had in the input.
                    cfg.CreateMap<AskPriceBillInputDetail, AskPriceBillDetailEntity>().ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                    cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                });

                using (IDbContext ctx = dbFactory.Create())
                {
                    // The transaction covers every write below; any failure before Commit rolls
                    // all of them back together.
                    ctx.BeginTransaction();
                    try
                    {
                        DomainEntityContext<AskPriceBillEntity> dbEntity = new DomainEntityContext<AskPriceBillEntity>(ctx);
                        dbEntity.Entity = entity;
                        // A BillNumberId above zero marks an edit of an existing bill; a new bill
                        // goes straight to the domain save.
                        if (dbEntity.Entity.BillNumberId > 0)
                        {
                            //单据编辑
                            BillDeleteService billDeleteService = new BillDeleteService();
                            //更新请购单数量
                            billDeleteService.HandleAskPriceBillDel(dbEntity.Entity.BillNumberId, ctx);
                        }

                        //保存主表
                        BillHandleResult result = domainService.Save(dbEntity);

                        if (result.State == BillHandleState.Success)
                        {
                            // Custom columns, the code seed and attachments are written only when
                            // the domain save returned a real bill number.
                            if (result.BillNumberid > 0)
                            {
                                //自定义列保存
                                billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, (int)entity.BillType, entity.UserDefineIndex, entity.UserDefineDetail, ctx);

                                //单据编码保存处理 param配置按单据编码的参数
                                if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                                {
                                    SaveSeedEntity entityc = new SaveSeedEntity(ctx);
                                    entityc.BillCode = input.BillCode;
                                    entityc.BillDate = input.BillDate;
                                    entityc.BillNumberID = result.BillNumberid;
                                    entityc.BillType = input.BillType;
                                    billAppUtils.BillCodeManager.SaveSeed(entityc);
                                }
                                //附件保存
                                SaveAnnexEntity fileEntity = new SaveAnnexEntity();
                                fileEntity.BillType = input.BillType.ToInt();
                                fileEntity.BillNumberID = result.BillNumberid;
                                fileEntity.Annexids = input.FileIDList;
                                // The attachment save gets its own entity context built on the
                                // same ctx, so it stays inside the open transaction.
                                billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(ctx, fileEntity));

                            }
                        }
                        // A non-success state rolls back everything written so far, including the
                        // edit reversal, and returns the domain result as it is.
                        if (result != null && result.State != BillHandleState.Success)
                        {
                            ctx.Rollback();
                            return new BillResultOutput(result);
                        }
                        // The requisition write-back runs only when the save reported no error,
                        // and before the commit, so it is inside the transaction.
                        _ibuyRequestBillAppService.WriteDetail<AskPriceBillEntity>(dbEntity.dbContext, dbEntity.Entity);//更新请购单
                        // The commit happens only after the requisition write-back, so both are
                        // stored together or not at all.
                        ctx.Commit();

                        if (result != null)
                        {
                            return new BillResultOutput(result);
                        }
                        else
                        {
                            Logger.Error("单据保存失败，billcode：" + input.BillCode);
                            return BillResultOutput.Failed("单据保存失败！");
                        }

                    }
                    catch (BillHandleResultException ex)
                    {
                        // Both inner handlers roll back first and then rethrow, so the outer
                        // handlers below build the reply with the transaction already undone.
                        ctx.Rollback();
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        ctx.Rollback();
                        throw ex;
                    }

                }

            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException carries its own handling result, which goes back to
                // the caller unchanged.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an ID string; when it is not empty it is added to the
                // failure message so a user can quote it.
                string id = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty));
            }
        }

        /// <summary>
        /// Loads an inquiry bill with its details, then fills the header custom columns, and for
        /// each detail row the custom column values, assistant units and stock quantities. Rows
        /// with no matching assistant or stock entry are left as the domain service returned them.
        /// </summary>
        public AskPriceBillOutput LoadBill(long billNumberID)
        {
            AskPriceBillOutput entity = domainService.LoadBill(billNumberID);
            var masterOutput = entity;
            List<AskPriceBillOutputDetail> masterDetailOutput = masterOutput.Details;

            QueryBillUserDefineDataProvider userDefineProvider = new QueryBillUserDefineDataProvider();
            // The context opened here lives only while the header custom columns are bound and is
            // disposed right after.
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                #region 自定义列--表头
                QueryBillSelectorIndexDto userDefineQueryInput = new QueryBillSelectorIndexDto();
                userDefineQueryInput.BId = masterOutput.BID;
                userDefineQueryInput.BillNumberId = masterOutput.BillNumberID;
                userDefineQueryInput.BillType = masterOutput.BillType;
                userDefineQueryInput.DealBId = masterOutput.DealBID;
                userDefineQueryInput.DId = masterOutput.DID;
                userDefineQueryInput.EId = masterOutput.EID;
                // KId is fixed at 0 because this bill has no warehouse to pass to the custom
                // column query.
                userDefineQueryInput.KId = 0;//无仓库参数
                userDefineProvider.UserDefineIndexDataBind(userDefineQueryInput, masterOutput);
                #endregion
            }

            #region 自定义列--表体
            QueryBillUserDefineDetailsDto detailUserDefineQueryInput = new QueryBillUserDefineDetailsDto();
            detailUserDefineQueryInput.BillNumberId = masterOutput.BillNumberID;
            detailUserDefineQueryInput.BillType = masterOutput.BillType;
            // Detail custom column data is read once for the whole bill and then bound row by row
            // in the loop below.
            var detialsUserDefineParam = userDefineProvider.GetDetailsData(detailUserDefineQueryInput);
            #endregion

            #region 其他处理

            #region 多计量商品
            //处理多计量商品
            if (masterDetailOutput.Count > 0)
            {

                #region -- 可用库存数获取 --
                // Returns quantities keyed by detail ID, which is why the loop looks rows up by
                // item.ID and not by PID.
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(masterOutput);
                #endregion

                #region 商品辅助计量单位
                // Assistant units are read for this bill number under the inquiry bill type and
                // grouped by product ID, matched against item.PID below.
                var assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetOrderCustomAssistant(billNumberID, (int)BillType.PRICEQUERY_VCHTYPE));

                #endregion

                masterDetailOutput.ForEach(item =>
                {
                    #region 自定义列--表体
                    userDefineProvider.SetUserDefineDetailsDataBinder(detialsUserDefineParam, item);
                    #endregion

                    #region 商品辅助计量处理
                    List<Assistant> assistantls = new List<Assistant>();
                    // TryGetValue replaces the empty list on success; when a product has no
                    // assistant units, the row is left unchanged.
                    if (assistant.TryGetValue(item.PID, out assistantls))
                    {
                        item.CustomAssistantUnits = assistantls;


                        // Each bound is converted only when it is set, so a row with only MaxQty
                        // gets MaxCustomAssistantUnit alone.
                        if (item.MinQty != null)
                        {
                            item.MinCustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(Convert.ToDecimal(item.MinQty), assistantls);
                        }
                        if (item.MaxQty != null)
                        {
                            item.MaxCustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(Convert.ToDecimal(item.MaxQty), assistantls);
                        }
                    }
                    #endregion

                    #region -- 可用库存数获取 --
                    PtypeStockDto detailsItem;
                    if (stockData.TryGetValue(item.ID, out detailsItem))
                    {
                        item.VirtualstockQty = detailsItem.VirtualStockQTY;
                        item.AccountQty = detailsItem.AccountQTY;
                    }
                    #endregion

                });
            }


            #endregion
            #endregion
            return masterOutput;

        }

        /// <summary>
        /// 获取多计量商品库存和虚拟库存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(AskPriceBillOutput dto)
        {
            if (dto == null) return new Dictionary<int, PtypeStockDto>();

            List<AskPriceBillOutputDetail> tlist = dto.Details;
            if (tlist == null || tlist.Count <= 0) return new Dictionary<int, PtypeStockDto>();

            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            tlist.ForEach(item =>
            {
                plist.Add(new PtypeStockDto
                {
                    __rowIndex = item.ID,
                    PID = item.PID,
                    BillType = dto.BillType,
                    SID = dto.SID,
                    ItemID = item.ItemID,
                    BaseUnitID = item.UID ?? 0,
                    MUID = item.MUID ?? 0,
                });
            });

            return appService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// Same as the overload above, but for requisition bill details, whose UID and MUID are
        /// passed through as they are.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(BuyRequestQueryEntity dto)
        {
            if (dto == null) return new Dictionary<int, PtypeStockDto>();

            List<BuyRequestQueryDetailsEntity> tlist = dto.Details;
            if (tlist == null || tlist.Count <= 0) return new Dictionary<int, PtypeStockDto>();

            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            tlist.ForEach(item =>
            {
                plist.Add(new PtypeStockDto
                {
                    __rowIndex = item.ID,
                    PID = item.PID,
                    BillType = dto.BillType,
                    SID = dto.SID,
                    ItemID = item.ItemID,
                    BaseUnitID = item.UID,
                    MUID = item.MUID
                });
            });

            return appService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// Loads the requisition bills named in input.Ids as one entity shaped for filling a new
        /// inquiry, then binds header custom columns, assistant units, detail custom columns and
        /// stock quantities. Unlike LoadBill, the detail custom columns are read only when there is
        /// at least one detail row.
        /// </summary>
        public BuyRequestQueryEntity LoadRequestBill(BuyRequestQueryInput input)
        {
            BuyRequestQueryEntity entity = domainService.LoadRequestBill(input);

            var masterOutput = entity;
            List<BuyRequestQueryDetailsEntity> masterDetailOutput = masterOutput.Details;

            QueryBillUserDefineDataProvider userDefineProvider = new QueryBillUserDefineDataProvider();
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {

                #region 自定义列--表头
                QueryBillSelectorIndexDto userDefineQueryInput = new QueryBillSelectorIndexDto();
                userDefineQueryInput.BId = masterOutput.BID;
                userDefineQueryInput.BillNumberId = masterOutput.BillNumberID;
                userDefineQueryInput.BillType = masterOutput.BillType;
                userDefineQueryInput.DId = masterOutput.DID;
                userDefineQueryInput.EId = masterOutput.EID;
                userDefineQueryInput.KId = 0;//无仓库参数
                userDefineProvider.UserDefineIndexDataBind(userDefineQueryInput, masterOutput);
                #endregion
            }

            #region 其他处理

            #region 多计量商品
            //处理多计量商品
            if (masterDetailOutput.Count > 0)
            {

                #region -- 可用库存数获取 --
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(masterOutput);
                #endregion

                #region 商品辅助计量单位
                // The requisition IDs are passed as one comma-joined string; for example Ids 12
                // and 15 give "12,15".
                string billNumberIDs = string.Join(",", input.Ids);
                // Assistant units are read under the requisition bill type, because these detail
                // rows come from requisition bills.
                var assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetCustomAssistant((int)BillType.BUYREQUESTBILL_VCHTYPE, billNumberIDs));

                #endregion

                #region 自定义列--表体
                QueryBillUserDefineDetailsDto detailUserDefineQueryInput = new QueryBillUserDefineDetailsDto();
                detailUserDefineQueryInput.BillNumberId = masterOutput.BillNumberID;
                detailUserDefineQueryInput.BillType = masterOutput.BillType;
                var detialsUserDefineParam = userDefineProvider.GetDetailsData(detailUserDefineQueryInput);
                #endregion

                masterDetailOutput.ForEach(item =>
                {
                    #region 自定义列--表体
                    userDefineProvider.SetUserDefineDetailsDataBinder(detialsUserDefineParam, item);
                    #endregion

                    #region 商品辅助计量处理
                    List<Assistant> assistantls = new List<Assistant>();
                    if (assistant.TryGetValue(item.PID, out assistantls))
                    {
                        item.CustomAssistantUnits = assistantls;


                        // Here the converted unit is built from the row Qty, where LoadBill
                        // converts the MinQty and MaxQty bounds.
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assistantls);
                    }
                    #endregion

                    // Every row loaded here gets this fixed price source text, marking it as
                    // coming from a requisition bill.
                    item.PriceSource = "来自请购单调入";

                    #region -- 可用库存数获取 --
                    PtypeStockDto detailsItem;
                    if (stockData.TryGetValue(item.ID, out detailsItem))
                    {
                        item.VirtualstockQty = detailsItem.VirtualStockQTY;
                        item.AccountQty = detailsItem.AccountQTY;
                    }
                    #endregion

                });
            }


            #endregion
            #endregion


            return masterOutput;

        }


        /// <summary>
        /// 送审
        /// </summary>
        /// <param name="input">界面实体</param>
        /// <returns></returns>
        public BillResultOutput Auditing(AskPriceBillInput input)
        {
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "AskPriceBillInput")
                });
            }
            else if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // PrepareData runs outside any try block here, so its exceptions reach the caller; it
            // also reads Details[0] and Maker.Value, so both must be present.
            PrepareData(input);

            //参数赋值
            var config = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<AskPriceBillInput, AuditingReasonParams>();
                configExpression.CreateMap<AskPriceBillInputDetail, AuditingReasonDetailsParams>();
            });
            var mapper = config.CreateMapper();
            // The mapper copies header and detail fields; custom columns are bound separately
            // below by billAppUtils.
            AuditingReasonParams param = mapper.Map<AuditingReasonParams>(input);

            //自定义列赋值
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, param.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, param.UserDefineDetail);

            #region 提交第1步， 送审（制单人提交单据审核）
            // The first step submits the bill through the auditing provider, which reports whether
            // it failed, succeeded or needs no auditing.
            var handleResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(param);

            if (handleResult.Result(AuditingResult.Error))
            {
                // On an auditing error the result carries State Error and a message saying the
                // bill stays saved as a draft, with the provider message added.
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = param.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{handleResult.Msg}"
                });
            }
            else
            {
                #region  继续流程控制，如果【流程中】且【审核完成】则调用保存、审核接口
                // After a successful submit, MakerAudit lets the maker audit at once; otherwise
                // the bill waits for the auditor.
                if (handleResult.IsSuccess())
                {
                    //制单人提交审核成功 立即审核单据，否则单据送审到审核人工作台
                    var bill = IocManager.Resolve<IBillAuditingActionManager>();
                    var operate = bill.MakerAudit(new AuditingWayOfMakerParams { BillNumberID = input.BillNumberID, BillType = input.BillType, Maker = input.Maker.Value });

                    if (operate.IfAudit == IfAuditStatus.Auditing || operate.IfAudit == IfAuditStatus.NoNeedAudit)
                    {
                        var entity = input.MapTo<AskPriceBillInput, AskPriceBillEntity>(cfg =>
                        {
                            cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                            cfg.CreateMap<AskPriceBillInputDetail, AskPriceBillDetailEntity>().ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                            cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                        });
                    }
                }
                #endregion

                // The added message text depends only on whether the provider result is NotSet;
                // success and no-auditing both return State Success with the provider message in
                // MetaData.
                var mess = handleResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : "\n 单据已经提交审核！";
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = param.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithOk,
                    MetaData = handleResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + mess
                });
            }
            #endregion
        }




        //生成采购订单
        public BillResultOutput GenerateBuyOrderBill(AskPriceBillInput bill)
        {

            // A null bill returns an error result in the same form that Auditing uses for a null
            // input.
            if (bill == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "AskPriceBillInput")
                });
            }

            string number = "";

            int billNumberid = 0;

            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = billNumberid,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = "",
                Message = string.Format("编号为：{0}的{1}已生成！", number, "采购订单")
            });
        }

        /// <summary>
        /// 请购单实时执行数更新
        /// </summary> 
        public void WriteBuyData(IDbContext dbContext, long billnumberId, BillType billType)
        {
            // Passes straight to the domain service; the caller supplies the context, so the
            // update joins whatever transaction that context has open.
            this.domainService.WriteBuyData(dbContext, billnumberId, billType);
        }

        #region private Method

        /// <summary>
        /// 准备数据
        /// </summary> 
        private void PrepareData(AskPriceBillInput input)
        {

            DealChecke(input);

            CaculateMoney(input);

            input.Comment = AutoCreateComment(input.Comment, input.DealBName, input.Details[0].FullName, input.EFullName);

            DealBIDAndDealBID(input);

        }

        /// <summary>
        /// 供应商ID和指定供应商ID处理
        /// </summary>
        /// <param name="input"></param>
        private void DealBIDAndDealBID(AskPriceBillInput input)
        {
            // With third-party pay off, BID is always left equal to DealBID. For example BID 5 and
            // DealBID 7 gives BID 7, and BID null with DealBID 7 also gives 7.
            if (!UserConfigSetting.UsedThirdPartyPay && (input.BID != input.DealBID ||
                input.BID.HasValue != input.DealBID.HasValue))
            {
                input.BID = input.DealBID;
            }
        }

        /// <summary>
        /// 自动生成备注
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="DealBName"></param>
        /// <param name="FullName"></param>
        /// <param name="EFullName"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string DealBName, string FullName, string EFullName)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // The generated text holds the supplier name, the first detail full name and
                // EFullName.
                return $"向【{DealBName}】询价【{FullName}】等：{EFullName}";
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取制单人名称
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(AskPriceBillInput input)
        {
            if (input.BillNumberID <= 0)
            {
                var name = string.Empty;
                // FetchCheckeId returns the name through the ref parameter, which starts empty and
                // becomes MakerName.
                billAppUtils.FetchCheckeId(input.Maker.Value, ref name);
                input.MakerName = name;
            }
        }

        /// <summary>
        /// 金额计算
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(AskPriceBillInput input)
        {
            // Null currency ID, money and rate are passed as 0; the currency calculator turns the
            // NPreferenceMoney amount into PreferenceMoney.
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");

            // Each header total is the sum of one detail field with null counted as 0; for example
            // rows with MaxTaxTotal 100, null and 50 give MaxTotal 150.
            input.MaxTotal = input.Details.Sum(a => a.MaxTaxTotal ?? 0);
            input.MinTotal = input.Details.Sum(a => a.MinTaxTotal ?? 0);
            input.NMaxTotal = input.Details.Sum(a => a.NMaxTaxTotal ?? 0);
            input.NMinTotal = input.Details.Sum(a => a.NMinTaxTotal ?? 0);

            // The quantity totals follow the same rule; MaxQty values 3 and null give MaxTotalQty
            // 3, and an empty detail list gives 0 for every sum.
            input.MaxTotalQty = input.Details.Sum(a => a.MaxQty ?? 0);
            input.MinTotalQty = input.Details.Sum(a => a.MinQty ?? 0);

            input.MinDiscountMoney = input.Details.Sum(a => a.MinDiscountTotal ?? 0);
            input.MaxDiscountMoney = input.Details.Sum(a => a.MaxDiscountTotal ?? 0);

            input.MinTotalMoney = input.Details.Sum(a => a.MinTotal ?? 0);
            input.MaxTotalMoney = input.Details.Sum(a => a.MaxTotal ?? 0);
        }

        #endregion

    }
}
