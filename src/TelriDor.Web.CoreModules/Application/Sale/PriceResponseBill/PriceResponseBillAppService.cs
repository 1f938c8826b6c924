/*
 * Saves, submits for audit, loads and batch-generates price adjustment bills that change a
 * customer's price set. Save and Auditing both run PrepareData first, which fills in the maker
 * name, header totals, summary and BID. Save then maps the input to an entity and writes the bill,
 * its user-defined columns, attachments and code seed in one transaction. Auditing needs a bill
 * that has already been saved, checks whether it needs auditing and submits it to the maker's
 * audit flow. LoadBill rebuilds the output from the domain service and adds user-defined column
 * values, assistant units and stock quantities to each detail row.
 */
using Galbenia.Dependency;
using Galbenia.AutoMappers;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using TelriDor.Web.Core.Billings.Validation; 
using TelriDor.Web.Models;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.Core.Billings.ValueHandlers;

namespace TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill
{
    /// <summary>
    /// 商品调价单（调整客户价格套）应用层
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class PriceResponseBillAppService : BillBaseAppProvider, IPriceResponseBillAppService
    {
        /// <summary>
        /// Domain service that persists, loads and writes sale data for this bill type; the methods
        /// here wrap it with mapping, transactions and extra data.
        /// </summary>
        protected readonly IPriceResponseBillDomainService domainService;
        /// <summary>
        /// Built in the constructor from the base class's logger, define manager and session, plus
        /// dbFactory; it supplies the custom-column, attachment, bill-code and maker-name helpers.
        /// </summary>
        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService;
        protected IPublicAppService appService;
        /// <summary>
        /// Used only by LoadBill to read and convert the bill's custom assistant units.
        /// </summary>
        PTypeAsBillAppService ptypeAsBillApp;
        /// <summary>
        /// Optional and property-injected; Save runs it over the input only when it has been set.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }
        /// <summary>
        /// Assigned in the constructor from the configuration's factory, and may later be replaced
        /// through the setter.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        /// <summary>
        /// dbFactory is assigned before billAppUtils is built, because BillAppUtils takes the
        /// factory as an argument.
        /// </summary>
        public PriceResponseBillAppService(IBillAppConfiguration configuration, IPriceResponseBillDomainService domainService)
            : base(configuration)
        {
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
            appService = IocManager.Resolve<IPublicAppService>();
 
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
        }

        /// <summary>
        /// Used by CaculateMoney to convert the discount amount; the setter is private, so only the
        /// constructor assigns it.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; private set; }

        /// <summary>
        /// 保存单据
        /// <para>调用port: /Sale/PriceResponseBill/Save </para>
        /// <para>调用地方：单据->销售->调整客户价格套->商品调价单->编辑</para>
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(PriceResponseBillInput input)
        {
            // An invalid input returns its own validation result at once, before anything is
            // changed or saved.
            if (!input.IsValid)
            {
                return input.AsResult(); 
            }
            try
            {
                // Runs before PrepareData, so the totals and summary are computed from values the
                // handler has already processed.
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                // Must run before mapping, so the computed totals, summary, maker name and BID
                // reach the entity.
                PrepareData(input);

                #region 数据转换

                // The inline configuration maps the user-defined index and detail DTOs, and the
                // detail rows, to their entity types.
                var entity = input.MapTo<PriceResponseBillEntity>(cfg =>
                {
                    cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                    cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                    // Each detail's ShowOrder is taken from its __RowIndex, so saved rows keep the
                    // order they had in the input.
                    cfg.CreateMap<PriceResponseBillInputDetail, PriceResponseBillDetailEntity>().ForMember(
                        dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                });
                #endregion


                // The bill, custom columns, attachments and seed share this context, so they
                // commit or roll back together.
                using (var dbContext = dbFactory.Create())
                {
                    dbContext.BeginTransaction();
                    try
                    {
                        //1、订单保存
                        var entityContext = new DomainEntityContext<PriceResponseBillEntity>(dbContext);
                        entityContext.Entity = entity;
                        // Any exception thrown here or in the side saves below goes to the inner
                        // catches, which roll back the transaction.
                        var result = domainService.Save(entityContext);
                        // The side saves run only when the domain save succeeded and returned a
                        // positive bill id; otherwise only the bill save's own work is committed.
                        if (result.State == BillHandleState.Success && result.BillNumberid > 0)
                        {
                            // The bill id and bill type tie the custom index, detail and
                            // fee-account columns to the newly saved bill.
                            billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, (int)entity.BillType, entity.UserDefineIndex, entity.UserDefineDetail, entity.UserDefineFeeAccount, dbContext);

                            //保存附件信息
                            var fileSaveInfo = new SaveAnnexEntity();
                            fileSaveInfo.BillType = input.BillType.ToInt();
                            fileSaveInfo.BillNumberID = result.BillNumberid;
                            fileSaveInfo.Annexids = input.FileIDList;
                            // Links the uploaded file ids in FileIDList to the saved bill.
                            billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(dbContext, fileSaveInfo));

                            //保存流水号计算规则
                            if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                            {
                                // The code seed is saved only when the user setting
                                // BillCodeCreateTime is 0 or 2.
                                var seedinfo = new SaveSeedEntity(dbContext);
                                seedinfo.BillCode = input.BillCode;
                                seedinfo.BillDate = input.BillDate;
                                seedinfo.BillNumberID = result.BillNumberid;
                                seedinfo.BillType = input.BillType;
                                billAppUtils.BillCodeManager.SaveSeed(seedinfo);
                            }
                        }
                        // Commit runs whenever no exception was thrown, whether or not the result
                        // reports success.
                        dbContext.Commit();
                        // A non-null result is returned as-is, so a failed state from the domain
                        // service reaches the caller with its own message.
                        if (result != null)
                        {
                            return new BillResultOutput(result);
                        }
                        Logger.Error("单据保存失败，billcode：" + input.BillCode);
                        return BillResultOutput.Failed("单据保存失败！");
                    }
                    catch (BillHandleResultException resultException)
                    {
                        // Both inner catches roll back and rethrow, so the outer catches build the
                        // reply after the transaction is undone.
                        dbContext.Rollback();
                        throw resultException;
                    }
                    catch (Exception ex)
                    {
                        dbContext.Rollback();
                        throw ex;
                    }

                }


            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException carries a ready result, which is returned instead of
                // a generic failure.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Any other exception is logged, and the reply includes the logger's exception id
                // only when one was returned.
                var exceptionID = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed(string.Format("单据保存失败！{0}", !string.IsNullOrEmpty(exceptionID) ? string.Format("异常ID：{0}", exceptionID) : string.Empty));
            }
             
        }

        /// <summary>
        /// 写数据到销售报表
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberId"></param>
        public void WriteSaleData(IDbContext dbContext, long billnumberId, BillType billType)
        {
            // Passes the caller's context straight through, so the sale-data write joins whatever
            // transaction that context holds.
            domainService.WriteSaleData(dbContext, billnumberId, billType);
        }

        /// <summary>
        /// 提交审核单据
        /// <para>调用port: /Sale/PriceResponseBill/Auditing </para>
        /// <para>调用地方：单据->销售->调整客户价格套->商品调价单->编辑</para>
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(PriceResponseBillInput input)
        {
            // A null input returns an error result instead of throwing.
            if (input == null)
                return new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, Message = string.Format("数据异常：{0}", "PriceResponseBillInput") });
            // Auditing works on a stored bill, so a bill id that is not positive (a bill not yet
            // saved) is rejected.
            if (input.BillNumberID <= 0)
                return new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, Message = string.Format("{0}", "提交审核的单据必须已经保存") });

            // Recomputes totals, summary, maker name and BID, so the audit check sees the same
            // values Save would store.
            PrepareData(input);
            var mapConfig = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<PriceResponseBillInput, AuditingReasonParams>();
                configExpression.CreateMap<PriceResponseBillInputDetail, AuditingReasonDetailsParams>();
            });
            //将销售订单对象转换为审核参数对象
            var auditParams = mapConfig.CreateMapper().Map<AuditingReasonParams>(input);
            // The two binders copy user-defined index and detail values into the audit parameters,
            // which the plain map does not carry.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditParams.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditParams.UserDefineDetail);
            //审核前检查
            var auditingVerifyResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(auditParams);
            // A verify error returns an exception state; the message tells the user the bill is
            // still a draft and gives the verify reason.
            if (auditingVerifyResult.Result(AuditingResult.Error))
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditParams.BillNumberId,
                    State = BillHandleState.Exception,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditingVerifyResult.Msg)
                });

            #region 如果需要审核，进行提交审核
            // Only a successful verification submits the bill to the maker's audit flow, using the
            // bill id, bill type and Maker.
            if (auditingVerifyResult.IsSuccess())
            {
                var auditProvider = IocManager.Resolve<IBillAuditingActionManager>();
                var makerAuditResult = auditProvider.MakerAudit(new AuditingWayOfMakerParams
                {
                    BillNumberID = input.BillNumberID,
                    BillType = input.BillType,
                    Maker = input.Maker.Value
                });
            }
            #endregion


            // A NotSet verify result means no audit is needed; any other non-error result is
            // reported as submitted for audit.
            var auditDescription = auditingVerifyResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : "\n 单据已经提交审核！";
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = auditParams.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = auditingVerifyResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + auditDescription
            });
        }

        /// <summary>
        /// 获取所有商品总的实际库存和虚拟库存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(PriceResponseBillOutput dto)
        {
            // A null dto, or one with no details, gives an empty dictionary, so the lookups in
            // LoadBill simply find nothing.
            if (dto == null) return new Dictionary<int, PtypeStockDto> { };
            var Internaldetails = dto.Details;
            // Each request row is keyed by the detail's ID through __rowIndex, so stock results
            // can be matched back to their rows.
            if (Internaldetails == null || Internaldetails.Count <= 0) return new Dictionary<int, PtypeStockDto> { };
            var plist = new List<PtypeStockDto> { };
            Internaldetails.ForEach(item =>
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
            // Keys the results by __rowIndex; ToDictionary throws if two results share a key, so
            // detail IDs must be unique.
            return (appService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist)).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// 装载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public PriceResponseBillOutput LoadBill(long billNumberID)
        {
            //通过传入的单据号查询出订单数据
            var dto = domainService.LoadBill(billNumberID);
            //拿商品信息
            var detailDtos = dto.Details;
            var provider = new QueryBillUserDefineDataProvider();

            #region Index UserDefine
            // A database context is created and disposed around the index binding; it is not
            // passed to the provider.
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                var index = new QueryBillSelectorIndexDto
                {
                    BId = dto.BID,
                    BillNumberId = dto.BillNumberID,
                    BillType = dto.BillType,
                    DealBId = dto.DealBID,
                    DId = dto.DID,
                    EId = dto.EID,
                    KId = 0
                };
                // Fills the header's user-defined column values into dto, using the ids copied
                // into the selector with KId fixed at 0.
                provider.UserDefineIndexDataBind(index, dto);
            }
            #endregion

            #region Detail UserDefine 
            var detailParam = new QueryBillUserDefineDetailsDto
            {
                BillNumberId = dto.BillNumberID,
                BillType = dto.BillType
            };
            // Detail user-defined data is fetched once per bill and then bound to each row in the
            // loop below.
            var getDetails = provider.GetDetailsData(detailParam);
            // Stock and assistant lookups are skipped when the bill has no detail rows.
            if (detailDtos.Count > 0)
            {
                #region  LoadStocks
                // Returns a dictionary keyed by detail ID; this is why the loop below looks rows
                // up by item.ID.
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(dto);
                // Converts the bill's custom assistant data into a dictionary keyed by product id
                // (PID).
                var assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetOrderCustomAssistant(billNumberID, 184));
                #endregion
                //读取商品中的用户自定义列数据
                detailDtos.ForEach(item =>
                {
                    provider.SetUserDefineDetailsDataBinder(getDetails, item);

                    List<TelriDor.Web.Models.Bill.Assistant> l_assistant = new List<TelriDor.Web.Models.Bill.Assistant>();
                    // Rows whose PID has no entry keep their assistant fields unset; TryGetValue
                    // replaces the empty list created above.
                    if (assistant.TryGetValue(item.PID, out l_assistant))
                    {
                        item.CustomAssistantUnits = l_assistant;
                        // The min and max assistant units are converted from MinQty and MaxQty
                        // only when those quantities are set.
                        if (item.MinQty.HasValue)
                        {
                            item.MinCustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(Convert.ToDecimal(item.MinQty), l_assistant);
                        }
                        if (item.MaxQty.HasValue)
                        {
                            item.MaxCustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(Convert.ToDecimal(item.MaxQty), l_assistant);
                        }
                    }
                    //拿实际库存和虚拟库存
                    PtypeStockDto l_internal;
                    // Virtual and account stock quantities are copied only for rows the stock
                    // query returned.
                    if (stockData.TryGetValue(item.ID, out l_internal))
                    {
                        item.VirtualstockQty = l_internal.VirtualStockQTY;
                        item.AccountQty = l_internal.AccountQTY;
                    }
                });
            }
            #endregion

            #region Foot UserDefine
            // Fee-account user-defined data is fetched and bound only when the bill has
            // fee-account rows, using the same bill id and type as the details.
            if (dto.FeeAccount != null && dto.FeeAccount.Count > 0)
            {
                var getFeeAccounts = provider.GetFeeAccountsData(detailParam);
                dto.FeeAccount.ForEach(item =>
                {
                    provider.SetUserDefineFeeAccountsDataBinder(getFeeAccounts, item);
                });

            }
            #endregion

            return dto;
        }

        /// <summary>
        /// 准备单据数据
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(PriceResponseBillInput input)
        {
            // Fills MakerName first; only bills that have not yet been saved are affected.
            DealChecke(input);

            #region 表头金额计算
            // Fills the discount and the min and max header totals from the detail rows.
            CaculateMoney(input);
            #endregion

            //生成摘要
            input.Comment = AutoCreateComment(input.Comment, input.DealBName, input.Details[0].FullName, input.EFullName);
            // Runs last, so it sees the BID and DealBID as received.
            DealBIDAndDealBID(input);
        }

        /// <summary>
        /// 处理供应商和客户不一致情况
        /// </summary>
        /// <param name="input"></param>
        private void DealBIDAndDealBID(PriceResponseBillInput input)
        {
            // Without third-party pay, BID is overwritten with DealBID when they differ; for
            // example BID 10 and DealBID 12 give BID 12.
            if (!UserConfigSetting.UsedThirdPartyPay)
                if (input.BID != input.DealBID || (input.BID == null) != (input.DealBID == null))
                    input.BID = input.DealBID;
        }


        /// <summary>
        /// 自动生成摘要
        /// 制单时如果摘要为空并且配置文件设置了系统自动生成摘要，摘要生成格式：
        /// 向【往来单位】报价【商品全名】等：【发货部门全名】
        /// </summary>
        /// <param name="comment">原摘要</param>
        /// <param name="dealBName">往来单位</param>
        /// <param name="FullName">商品全名</param>
        /// <param name="EFullName">发货部门全名</param>
        /// <returns></returns>
        private String AutoCreateComment(String comment, String dealBName, String FullName, String EFullName)
        {
            // An empty comment with auto-summary on gives, for dealer A, goods B and department C,
            // "向【A】报价【B】等：C".
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("向【{0}】报价【{1}】等：{2}", dealBName, FullName, EFullName);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                // A comment the user entered is never replaced.
                return comment;
            }
            else
            {
                // An empty comment with auto-summary off becomes an empty string, so a null
                // comment is stored as empty.
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取制单人名称
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(PriceResponseBillInput input)
        {
            // Runs only when BillNumberID is not positive, so a bill that is already saved keeps
            // its MakerName.
            if (!(input.BillNumberID > 0))
            {
                String makerName = String.Empty;
                // FetchCheckeId writes the maker's name into makerName by ref; Maker must have a
                // value here.
                billAppUtils.FetchCheckeId((long)input.Maker.Value, ref makerName);
                input.MakerName = makerName;
            }
        }

        /// <summary>
        /// 金额计算
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(PriceResponseBillInput input)
        {
            // The discount amount is converted from NPreferenceMoney using CID and Rate, with
            // missing values taken as 0.
            input.PreferenceMoney = PublicAppCaculator.Currency((input.CID ?? 0), (input.NPreferenceMoney ?? 0), input.Rate ?? 0, "0");//优惠金额（折扣）
            // Null quantities and totals count as 0; for example MaxQty values 5, null and 3 give
            // a MaxTotalQty of 8.
            input.MaxTotalQty = input.Details.Sum(a => (a.MaxQty ?? 0));
            input.MinTotalQty = input.Details.Sum(a => (a.MinQty ?? 0));
            input.MaxTotal = input.Details.Sum(a => (a.MaxTaxTotal ?? 0));
            input.MinTotal = input.Details.Sum(a => (a.MinTaxTotal ?? 0));
            input.NMaxTotal = input.Details.Sum(a => (a.NMaxTaxTotal ?? 0));
            input.NMinTotal = input.Details.Sum(a => (a.NMinTaxTotal ?? 0));
        }

        /// <summary>
        /// 批量保存生成的单据 (GenerateBills: each as Save saves it, logged as the given operation)
        /// </summary>
        [IgnoreValidation]
        public BillBatchHandleResult GenerateBill(List<PriceResponseBillInput> inputs, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type)
        {
            // Each input goes through Save, with BillCode and BillType as the keys for each item's
            // result, and the run is logged as the given operation type.
            return GenerateBills(inputs, Save, a => a.BillCode, a => a.BillType, type);
        }
    }
}
