/*
 * Saves, audits, loads and prints sale orders, and generates the bills that follow from them. Save
 * runs the value handler and PrepareData on the input, checks the two party IDs, maps the input to
 * an entity and hands it to the domain service. On success it calls GenerateBillCore, which drives
 * GenerateBuyOrderBill, GenerateBuyBill, GenerateSaleBill and the deposit generator; Auditing
 * drives the same generators. Each generator reloads the stored order, copies its open lines into
 * a new draft input, sizes quantities against stock and saves through the matching bill service.
 * LoadBill, BacthPrintBill and LoadPriceResponseBill read orders or quotations back and add
 * balances, multi-account rows, custom fields, assistant units and stock. Most follow-up failures
 * are caught and added to the result message, so the order's own save result still reaches the
 * caller.
 */
using AutoMapper;
using TelriDor.Web.CommonModules.Selectors.Service;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Castle.Core;
using SqlSugar;


namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill
{
    using Core = TelriDor.Web.Core;

    /// <summary>
    /// SaleOrderBillAppService
    /// </summary>	
	[Interceptor(typeof(ParameterValidationInterceptor))]
    public class SaleOrderBillAppService : Web.Core.Billings.BillBaseAppProvider, ISaleOrderBillAppService
    {
        /// <summary>
        /// Resolved once in the constructor. Supplies the custom assistant unit lookups and the
        /// quantity-to-unit conversion used by LoadBill, BacthPrintBill and LoadPriceResponseBill,
        /// always for the same PTypeAsBillAppService instance.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;
        /// <summary>
        /// Taken from Configuration.Maper. It maps the save input to the save entity in Save and
        /// loaded entities to DTOs in the read paths. LoadPriceResponseBill also passes it a
        /// one-call configuration for the quotation mapping.
        /// </summary>
        private ICreateMapper mapper;
        /// <summary>
        /// Built in the constructor from the base provider's logger, define manager, DB factory and
        /// session. Auditing uses it to copy user-defined header and detail data onto the audit
        /// parameters after the AutoMapper pass.
        /// </summary>
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// Shared public service. It provides receivable and payable balances, the default
        /// warehouse and cargo lookup, all the stock queries used to size generated bills, and the
        /// negative-stock check for delivery lines.
        /// </summary>
        protected IPublicAppService appService;
        /// <summary>
        /// Domain service behind saving, loading, detail reloading, deposit bill generation and the
        /// automatic posting of generated gathering, pre-gathering, purchase receipt and delivery
        /// bills.
        /// </summary>
        public ISaleOrderBillDomainService SaleOrderBillDomainService { get; }
        /// <summary>
        /// Calculator used only by the PrepareData helpers: account conversion into Deposit, maker
        /// name resolution and base-currency conversion of the preference money.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Every dependency is resolved eagerly here, so a new instance resolves the domain
        /// service, calculator, assistant service and public service once and keeps them for all
        /// later calls. The body runs after base(billAppConfig), and billAppUtils reads Logger,
        /// defineManager, Configuration and session from the base class.
        /// </summary>
        public SaleOrderBillAppService(Web.Core.Billings.IBillAppConfiguration billAppConfig)
            : base(billAppConfig)
        {
            SaleOrderBillDomainService = IocManager.Resolve<ISaleOrderBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            this.ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            mapper = Configuration.Maper;
            appService = IocManager.Resolve<IPublicAppService>();
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
        }

        /// <summary>
        /// The path through Save is: validate, value handler, PrepareData, party check, map to
        /// entity, domain save, then GenerateBillCore and bookkeeping when the save allows it.
        /// Every path returns a BillResultOutput. Exceptions from any step are caught below and
        /// turned into a failed or exception result rather than rethrown to the caller.
        /// </summary>
        public Core.Billings.BillResultOutput Save(SaleOrder_SaveBillInput input)
        {
            // Invalid input returns before any value handling, data preparation or save, so
            // nothing is written.
            if (!input.IsValid)
            {
                // The input's own validation outcome becomes the returned result, so the caller
                // sees the validation messages and not a save message.
                return input.AsResult();
            }
            try
            {
                // The value handler runs before PrepareData, so totals and comment are computed
                // from the handled values.
                if (this.Configuration.ValueHandler != null)
                {
                    Configuration.ValueHandler.HandleObject(input);
                }
                // PrepareData changes the input in place. It fills Comment, converts account rows
                // into Deposit, resolves the maker, recomputes every header total from the lines
                // and may overwrite BID. Everything after this line, including the mapping, works
                // on these prepared values.
                PrepareData(input);
                // The party-check service is configured with the third-party pay setting before
                // its check runs, and a fresh service is built for every save.
                BtypeWithBillServiceConfiguration cfg = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);
                BtypeWithBillService bt = new BtypeWithBillService();
                bt.Initialize(cfg);
                // Missing IDs are passed as 0, so the check compares 0 against the other party
                // instead of failing on null.
                ResultInfo btypeWillCheckResult = bt.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                // A failed party check returns its message and stops before mapping and saving, so
                // no bill is written.
                if (!btypeWillCheckResult.IsSuccess())
                {
                    return Core.Billings.BillResultOutput.Failed(btypeWillCheckResult.Msg);
                }
                // The mapping happens after PrepareData, so the entity carries the recomputed
                // totals, the resolved maker and any aligned BID, not the raw values the client
                // sent.
                SaleOrder_SaveBillEntity saleBillEntity = mapper.Map<SaleOrder_SaveBillEntity>(input);
                // isAdd is taken from the mapped entity before Save and is passed on unchanged to
                // BtypeRecordByPid.
                var isAdd = saleBillEntity.BillNumberId > 0;
                // The domain service may return null. That case skips both follow-up branches and
                // ends at the logged failure below, not at the success return.
                Core.Billings.BillHandleResult result = SaleOrderBillDomainService.Save(saleBillEntity);

                // Dependent bills are generated only when the save fully succeeded and the order
                // is already passed or needs no audit. Orders still awaiting audit generate
                // nothing here.
                if (result != null && result.Type == Core.Billings.MsgType.WithOk && (saleBillEntity.IfAudit == IfAuditStatus.AuditedPass || saleBillEntity.IfAudit == IfAuditStatus.NoNeedAudit))
                {
                    // GenerateBillCore adds its notes to result.Message. The BillResultOutput
                    // built from this same object below then carries the generated-bill codes and
                    // any posting failures back to the caller.
                    GenerateBillCore(result.BillNumberid, saleBillEntity.BillType, result);
                }

                // Follow-up bookkeeping runs on both success and warning results. Generation above
                // needs success only.
                if (result != null && (result.Type == Core.Billings.MsgType.WithOk || result.Type == Core.Billings.MsgType.WithAuditConfirm))
                {
                    // The quotation write-back runs only when at least one line names the
                    // quotation type as its source bill type; orders without such lines skip it.
                    if (saleBillEntity.Details.Any(a => a.FromBillType == TelriDor.Web.Models.BillType.PRICERESPONSE_VCHTYPE))
                    {
                        using (var dbContext = IocManager.Resolve<IDbContextFactory>().Create())
                        {
                            //注意传的是dbContext  是已经写好的。
                            var _priceResponseBillAppService = IocManager.Resolve<IPriceResponseBillAppService>();
                            // WriteSaleData receives its own context created here, separate from
                            // the save.
                            _priceResponseBillAppService.WriteSaleData(dbContext, saleBillEntity.BillNumberId, saleBillEntity.BillType);
                        }
                    }
                    // The stored detail lines are reloaded after the save, so the record below
                    // uses stored line IDs, discount prices and discount totals, not the input
                    // values.
                    var entity = SaleOrderBillDomainService.LoadBillDetails(saleBillEntity.BillNumberId);
                    // Each reloaded line becomes one record: its ID, product, quantity, discount
                    // price and discount total, tagged with the order's DealBID. The records are
                    // passed with the order's number, type and date.
                    var btypeWillCheck = new BtypeRecordAppService();
                    btypeWillCheck.BtypeRecordByPid(
                        saleBillEntity.BillNumberId,
                        saleBillEntity.BillType,
                        saleBillEntity.BillDate,
                        entity.Select(a => new BtypeRemenberByPidDto()
                        {
                            BillID = a.ID,
                            DealBID = saleBillEntity.DealBID,
                            DiscountMoney = a.DiscountTotal,
                            PID = a.PID,
                            Price = a.DiscountPrice,
                            Qty = a.Qty
                        }).ToList(),
                        isAdd
                        );
                }
                // Success and warning results both return here; only a null result from the domain
                // save counts as a failed save.
                if (result != null)
                {
                    return new Core.Billings.BillResultOutput(result);
                }
                Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return Core.Billings.BillResultOutput.Failed("单据保存失败！");
            }
            catch (Core.Billings.Exceptions.BillHandleResultException bex)
            {
                // A handle-result exception carries a ready-made result. It is returned as is, so
                // the caller gets the domain's own type and message, not a generic failure.
                Logger.Error(input.BillCode, bex);
                return new Core.Billings.BillResultOutput(bex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns a log ID. When that ID is non-empty it is added to the
                // exception message, so a user can quote it and the full error can be found in the
                // log.
                string logID = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return Core.Billings.BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(logID) ? "异常ID：" + logID : string.Empty));
            }
        }
        /// <summary>
        /// 批量保存生成的单据 (GenerateBills: each as Save saves it, logged as the given operation)
        /// </summary>
        [IgnoreValidation]
        public BillBatchHandleResult GenerateBill(List<SaleOrder_SaveBillInput> inputs, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type)
        {
            // Save is passed as the handler for each input, so every generated order goes through
            // the same validation, preparation, party check and follow-up generation as a user
            // save. The selectors give each batch entry its bill code and type.
            return GenerateBills(inputs, Save, a => a.BillCode, a => a.BillType, type);
        }
        /// <summary>
        /// 生成的单据进行过账
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        public void GenerateBillCore(long billnumberid, Models.BillType billType, Core.Billings.BillHandleResult handleResult)
        {
            #region 自动生成订金收款单/预收预付
            // Up to three steps run in this order: deposit bills, purchase generation, then
            // delivery generation. Each is guarded by its own setting and catches its own
            // failures, so a later step still runs when an earlier one fails. This deposit
            // generation call sits outside any try, so an exception here goes up to Save's catch.
            // The deposit is always generated with the sale order type.
            var gatherBill = SaleOrderBillDomainService.GenerateDepositBill(billnumberid, BillType.SALEORDER_VCHTYPE);
            // The deposit branch runs only when a bill was created and its message names it.
            // Otherwise nothing is posted.
            if (gatherBill.Type == Web.Core.Billings.MsgType.WithOk && gatherBill.BillNumberid > 0 && !string.IsNullOrEmpty(gatherBill.Message))
            {
                // The deposit note is added before posting is tried, so it appears even when
                // posting then fails.
                handleResult.Message = handleResult.Message + "\n" + string.Format("订金生成关联单据:{0}", gatherBill.Message);
                try
                {
                    // Posting is tried only when auto-post for sales is on. Otherwise the deposit
                    // bill stays as it was generated, and no voucher status is touched.
                    if (UserConfigSetting.AllowAutoPostSale)
                    {
                        // credenceBillType stays 0 when neither posting branch ran, which skips
                        // the voucher status update below.
                        var credenceBillType = 0;//凭证单据类型
                        // AllowAutoCreatSaleItem 0 posts the deposit as a gathering bill. Any
                        // other value posts it as a pre-gathering bill. Each branch also needs its
                        // own permission.
                        if (UserConfigSetting.AllowAutoCreatSaleItem == 0 && LimitSetting.LIMIT_GATHERING_PASS)
                        {
                            SaleOrderBillDomainService.AutoPostGatherBill(gatherBill.BillNumberid);
                            credenceBillType = BillType.GATHERING_VCHTYPE.ToInt();
                        }
                        else if (UserConfigSetting.AllowAutoCreatSaleItem != 0 && LimitSetting.LIMIT_PREGATHER_PASS)
                        {
                            SaleOrderBillDomainService.AutoPostPreBill(gatherBill.BillNumberid);
                            credenceBillType = BillType.PREGATHER_VCHTYPE.ToInt();
                        }
                        // The voucher status update needs both a posting branch that actually ran
                        // and the finance setting. Its parameters are the generated bill's number
                        // and the type of bill just posted, gathering or pre-gathering.
                        if (credenceBillType > 0 && UserConfigSetting.Finance)
                        {
                            var paramEntity = new HashObject
                            {
                                {"billnumberid", gatherBill.BillNumberid},
                                {"billtype", credenceBillType},
                            };

                            new CredenceService().UpdateCredenceStatus(paramEntity);
                        }
                    }
                }
                catch (BillHandleResultException uex)
                {
                    // A handled posting failure adds the domain's message. The deposit bill and
                    // its note stay, and the purchase and delivery steps still run.
                    handleResult.Message += string.Format("\n订单生单自动过账失败:{0}", uex.HandleResult.Message);
                }
                catch (Exception ex)
                {
                    // Any other posting exception is logged and only its log ID is shown to the
                    // user.
                    string logID = Logger.Error(ex);
                    handleResult.Message += string.Format("\n订单生单自动过账失败,异常ID:{0}", logID);
                }
            }
            #endregion

            #region 销售订单，生成采购订单
            // SaleOrderBillGenerateBillType 0 generates a purchase order and 1 generates a
            // purchase receipt. With any other value buy stays null and nothing is reported.
            if (UserConfigSetting.BuyOrderGenerateOnSaleOrder)
            {
                //生成采购订单
                string buys = "";
                string generateBillName = "";
                BillBatchHandleResult buy = null;
                try
                {
                    if (UserConfigSetting.SaleOrderBillGenerateBillType == 0)
                    {
                        // Both purchase generators return an empty success when the order already
                        // has generated bills or is neither passed nor exempt from audit. MetaData
                        // is then an empty list, so nothing is listed below.
                        buy = GenerateBuyOrderBill(billnumberid);
                        generateBillName = "采购订单";
                    }
                    else if (UserConfigSetting.SaleOrderBillGenerateBillType == 1)
                    {
                        buy = GenerateBuyBill(billnumberid);
                        generateBillName = "采购入库单";
                    }

                    if (buy != null && buy.State == BillHandleState.Success)
                    {
                        // On success, MetaData carries the codes of the generated bills, which are
                        // listed in the message.
                        IList<string> buys1 = buy.MetaData as IList<string>;
                        if (buys1 != null && buys1.Count > 0)
                        {
                            // The codes are joined one per line after the bill name. For example,
                            // two generated orders give the name, a colon, then the first code, a
                            // newline and the second code.
                            buys = string.Join("\n", buys1.ToArray());
                            handleResult.Message = handleResult.Message + "\n" + string.Format("自动生成{0}:{1}", generateBillName, buys);
                        }
                        //采购订单生单自动过账
                        if (generateBillName == "采购入库单" && UserConfigSetting.AllowAutoPostSaleOrder && LimitSetting.LIMIT_BUY_PASS)
                        {
                            // This posting block is reached only after purchase receipts were
                            // generated, with auto-post for orders and the purchase posting
                            // permission both on. Purchase orders are never posted here. A null
                            // BillNumberid skips posting entirely.
                            if (buy.BillNumberid != null)
                            {
                                // Each receipt is posted separately, so one failure leaves the
                                // others posted.
                                foreach (long billNumberId in (buy.BillNumberid))
                                {
                                    try
                                    {
                                        // The returned post result is not checked; only an
                                        // exception from posting produces a note for that receipt.
                                        var saleOrderBillResult = SaleOrderBillDomainService.AutoPostBuyBill(billNumberId);
                                    }
                                    catch (BillHandleResultException bhex)
                                    {
                                        handleResult.Message += string.Format("\n生成的采购入库单自动过账失败:{0}", bhex.HandleResult.Message);
                                    }
                                    catch (Exception ex)
                                    {
                                        string logID = Logger.Error(ex);
                                        handleResult.Message += string.Format("\n生成的采购入库单自动过账失败,异常ID:{0}", logID);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A non-success generator result adds the generator's own message under
                        // the bill name. A null result, which means no generate type matched, adds
                        // nothing.
                        if (buy != null) handleResult.Message = handleResult.Message + "\n" + string.Format("自动生成{0}:{1}", generateBillName, buy.Message);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception that escapes generation or the posting loop is logged and
                    // reported by log ID. The sale order stays saved, and the delivery step below
                    // still runs.
                    string logID = Logger.Error(ex);
                    buy = null;
                    handleResult.Message += string.Format("\n自动生成采购订单失败,异常ID:{0}", logID);
                }
            }
            #endregion

            #region 销售订单生成销售出库单
            // Delivery generation depends only on SaleBillOption. GenerateSaleBill checks the same
            // flag itself and returns null when it is off.
            if (UserConfigSetting.SaleBillOption)
            {
                //生成销售出库单
                BillBatchHandleResult buy = null;
                try
                {
                    buy = GenerateSaleBill(billnumberid);
                    string createBillName = "销售出库单";
                    // As in the purchase branch, a success with codes in MetaData lists the
                    // generated delivery bills one per line.
                    if (buy != null && buy.State == BillHandleState.Success)
                    {
                        IList<string> buys1 = buy.MetaData as IList<string>;
                        if (buys1 != null && buys1.Count > 0)
                        {
                            string buys = string.Join("\n", buys1.ToArray());
                            handleResult.Message = handleResult.Message + "\n" + string.Format("自动生成{0}:{1}", createBillName, buys);
                        }
                        //销售出库单生单自动过账
                        if (UserConfigSetting.DraftOrPassBill && LimitSetting.LIMIT_SALE_PASS)
                        {
                            // Delivery bills are posted only when the draft-or-pass option and the
                            // sale posting permission are both on. A null BillNumberid skips
                            // posting.
                            if (buy.BillNumberid != null)
                            {
                                // The cost-accounting batch is resolved once and shared by every
                                // generated delivery bill.
                                var autoCostAccounting = IocInstance.Resolve<IPassVchBatch>("");
                                foreach (long saleBillNumberId in (buy.BillNumberid))
                                {
                                    try
                                    {
                                        // AutoPostSaleBill returns an object whose Result carries
                                        // the type and MetaData. A result that is not OK adds no
                                        // note at all for that bill.
                                        var saleOrderBillResult = SaleOrderBillDomainService.AutoPostSaleBill(saleBillNumberId, autoCostAccounting);
                                        if (saleOrderBillResult.Result.Type == Core.Billings.MsgType.WithOk)
                                        {
                                            // A successful post with null MetaData means fully
                                            // posted. Otherwise MetaData holds log IDs, and the
                                            // first is reported.
                                            if (saleOrderBillResult.Result.MetaData == null)
                                            {
                                                handleResult.Message += string.Format("\n生成的销售出库单自动过账成功！");
                                            }
                                            else
                                            {
                                                // MetaData is cast straight to List<string> here, so
                                                // a set MetaData must be that type. Only the first
                                                // entry goes into the note.
                                                List<string> logIdList = (List<string>)saleOrderBillResult.Result.MetaData;
                                                handleResult.Message += string.Format("\n生成的销售出库单自动过账失败:{0}", logIdList[0].ToString());
                                            }
                                        }
                                    }
                                    catch (BillHandleResultException bhex)
                                    {
                                        handleResult.Message += string.Format("\n生成的销售出库单自动过账失败:{0}", bhex.HandleResult.Message);
                                    }
                                    catch (Exception ex)
                                    {
                                        string logID = Logger.Error(ex);
                                        handleResult.Message += string.Format("\n生成的销售出库单自动过账失败,异常ID:{0}", logID);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A non-success result adds the generator's message under the delivery
                        // bill name.
                        if (buy != null) handleResult.Message = handleResult.Message + "\n" + string.Format("自动生成{0}:{1}", createBillName, buy.Message);
                    }
                }
                catch (Exception ex)
                {
                    string logID = Logger.Error(ex);
                    buy = null;
                    handleResult.Message += string.Format("\n自动生成销售出库单失败,异常ID:{0}", logID);
                }
            }
            #endregion


        }
        /// <summary>
        /// 销售订单生成采购订单
        /// </summary>
        /// <param name="billnumberID"></param>
        public BillBatchHandleResult GenerateBuyOrderBill(long billnumberID)
        {
            // Returns null only when purchase generation is off and the generate type is not 0.
            // Callers take null as nothing to report.
            if (!UserConfigSetting.BuyOrderGenerateOnSaleOrder && UserConfigSetting.SaleOrderBillGenerateBillType != 0)
            {
                return null;
            }
            // An order that already has generated purchase orders returns an empty success. The
            // caller then adds no message and creates no duplicate.
            var exist = SaleOrderBillDomainService.ExistsGenerateBuyOrderBill(billnumberID);
            if (exist != null)
            {
                return new BillBatchHandleResult { State = BillHandleState.Success, Message = "", BillNumberid = new List<long>(), MetaData = new List<string>() };
            }
            // The base currency supplies CID and rate, read from the "cid" and "rate" entries. The
            // purchase order is therefore always in base currency, whatever currency the sale
            // order uses.
            var baseCurrency = GetBaseCurrency();
            // The order is reloaded from storage, so generation uses stored values and audit
            // status, not the caller's input object.
            SaleOrder_LoadBillOutputEntity entity = SaleOrderBillDomainService.LoadBill(billnumberID);
            // Orders not passed or exempt from audit also return an empty success, so callers
            // treat them as nothing to generate.
            if (entity.IfAudit != (int)IfAuditStatus.AuditedPass && entity.IfAudit != (int)IfAuditStatus.NoNeedAudit)
            {
                return new BillBatchHandleResult { State = BillHandleState.Success, Message = "", BillNumberid = new List<long>(), MetaData = new List<string>() };
            }
            BuyOrderBillInput buyOrderBillInput = new BuyOrderBillInput();
            buyOrderBillInput.PrePriceNum = 0;
            // -1 marks the target as a new bill.
            buyOrderBillInput.BillNumberId = -1;
            // FromBillNumberID and FromBillType link the new purchase order to this sale order at
            // header level; each line below also gets its own From fields.
            buyOrderBillInput.FromBillNumberID = entity.BillNumberID;
            buyOrderBillInput.FromBillType = entity.BillType;
            // The bill date is today, formatted with FormatCN, not the sale order's date.
            buyOrderBillInput.BillDate = DateTime.Now.FormatCN();
            // SID, KID, EID and DID with their names are copied from the order. Maker and
            // MakerName come from the current session user.
            buyOrderBillInput.SID = entity.SID;
            buyOrderBillInput.SFullName = entity.SFullName;
            buyOrderBillInput.Billtype = Models.BillType.BUYORDER_VCHTYPE;
            buyOrderBillInput.KID = entity.KID;
            buyOrderBillInput.KFullName = entity.KFullName;
            // Purchase orders are generated with ImportType -789, while purchase receipts and
            // delivery bills use -680.
            buyOrderBillInput.ImportType = -789;
            buyOrderBillInput.CID = (int)baseCurrency["cid"];
            buyOrderBillInput.Rate = (decimal)baseCurrency["rate"];
            buyOrderBillInput.Maker = SessionManager.EID;
            buyOrderBillInput.MakerName = SessionManager.UserName;
            // Header discount and tax come from the ZekouValue and Alltaxrate user settings, not
            // from the sale order.
            buyOrderBillInput.Discount = UserConfigSetting.ZekouValue;
            buyOrderBillInput.Tax = UserConfigSetting.Alltaxrate;
            buyOrderBillInput.EID = entity.EID;
            buyOrderBillInput.EFullName = entity.EFullName;
            buyOrderBillInput.DID = entity.DID;
            buyOrderBillInput.DFullName = entity.DFullName;

            List<SaleOrder_LoadBillOutputDetailEntity> details = entity.Details;
            // A local AutoMapper configuration copies same-named detail fields. It is built once
            // per call, but a mapper is created from it again for every line in the loop.
            var mapperCfg = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SaleOrder_LoadBillOutputDetailEntity, BuyOrderInputDetail>();
            });
            List<BuyOrderInputDetail> inputDetailList = new List<BuyOrderInputDetail>();
            // dto starts as an empty CargoStockDto, so the null check below fails only when the
            // default-cargo lookup returns null. In multi-warehouse mode dto stays empty and is
            // never read.
            CargoStockDto dto = new CargoStockDto();
            //检查是否启用了多仓管理和仓库数据
            bool stockMul = MulStockSetting.GetIsMulStock(Models.BillType.BUYORDER_VCHTYPE);
            // Without multi-warehouse management, every line is sent to the default warehouse and
            // default cargo position of the order's warehouse.
            if (!stockMul)
            {
                //未启用  找出 默认仓库  再找 默认货位
                dto = appService.GetStockAndDefaultCargo(buyOrderBillInput.KID ?? 0);
            }

            if (dto == null)
            {
                // Without warehouse data the whole generation stops with an Exception state, an
                // empty ID list and a failure message. GenerateBillCore then shows that message.
                return new BillBatchHandleResult { BillNumberid = new List<long>(), Message = "生成采购订单失败,获取仓库信息失败", State = Core.Billings.BillHandleState.Exception };
            }

            foreach (SaleOrder_LoadBillOutputDetailEntity detailEntity in details)
            {
                // Stopped or completed lines, and lines with zero or negative quantity, are not
                // carried over.
                if (!(!detailEntity.IsStop && !detailEntity.IsDone) || detailEntity.Qty <= 0)
                {
                    continue;
                }
                // Map copies the same-named fields. ID is reset to 0 so the line saves as new, and
                // the From fields record the source line, order and type.
                BuyOrderInputDetail inputDetail = mapperCfg.CreateMapper().Map<BuyOrderInputDetail>(detailEntity);
                inputDetail.ID = 0;
                inputDetail.FromBillID = detailEntity.ID;
                inputDetail.FromBillNumberID = entity.BillNumberID;
                inputDetail.FromBillType = entity.BillType;
                if (!stockMul)
                {
                    // In single-warehouse mode the default warehouse and cargo replace the line's
                    // own KID, name and CargoID.
                    inputDetail.KID = dto.Kid;
                    inputDetail.KFullName = dto.Kfullname;
                    inputDetail.CargoID = dto.CargoID;
                    dto.CargoFullName = dto.CargoFullName;
                }
                // Price fields are cleared. The pricing source label tells the purchase side which
                // preset price to fill in.
                inputDetail.PriceSource = "预设进价1";
                // Generated purchase lines are never gifts, whatever the sale line was.
                inputDetail.IsGift = false;
                inputDetail.Price = 0;
                inputDetail.MPrice = 0;
                // Line discount and tax also come from the user settings, the same values as the
                // header.
                inputDetail.Discount = UserConfigSetting.ZekouValue;
                inputDetail.Tax = UserConfigSetting.Alltaxrate;
                // The order code is appended to the remarks, with a colon only when remarks exist.
                // For example, "urgent" becomes "urgent:" followed by the code, and empty remarks
                // become just the code.
                if (!string.IsNullOrWhiteSpace(inputDetail.Remarks))
                {
                    inputDetail.Remarks += ":";
                }

                inputDetail.Remarks += entity.BillCode;
                // __RowIndex and ShowOrder both keep the order line's position, so generated lines
                // keep the sale order's sequence.
                inputDetail.__RowIndex = detailEntity.ShowOrder;
                inputDetail.ShowOrder = detailEntity.ShowOrder;
                // Rate takes the order line's MUnitRate. BuyOrderBillGenerateDealWithQty divides
                // by it when it recomputes MQty after trimming.
                inputDetail.Rate = detailEntity.MUnitRate;
                inputDetail.FloatUnitRate = detailEntity.FloatUnitRate;
                inputDetailList.Add(inputDetail);
            }
            buyOrderBillInput.Details = inputDetailList;
            // Stock sizing may remove lines. When none remain, an empty result is returned and no
            // bill is saved.
            BuyOrderBillGenerateDealWithQty(buyOrderBillInput);
            if (buyOrderBillInput.Details.Any())
            {
                // The purchase order service is resolved here and bound to the purchase order type
                // before its batch save.
                var buyOrderBill = IocManager.Resolve<IBuyOrderBillAppService>();
                buyOrderBill.Bind(BillType.BUYORDER_VCHTYPE);
                // The batch result's State, MetaData codes and BillNumberid are what
                // GenerateBillCore and Auditing read to build their notes and post bills.
                return buyOrderBill.BatchGenerateSave(buyOrderBillInput);
            }
            else
                return new BillBatchHandleResult();
        }
        /// <summary>
        /// 生成采购入库单
        /// </summary>
        /// <param name="billnumberID"></param>
        public BillBatchHandleResult GenerateBuyBill(long billnumberID)
        {
            // Same early-null rule as GenerateBuyOrderBill: only purchase generation off together
            // with a generate type other than 0 returns null.
            if (!UserConfigSetting.BuyOrderGenerateOnSaleOrder && UserConfigSetting.SaleOrderBillGenerateBillType != 0)
            {
                return null;
            }
            // The existence check here goes through the purchase receipt service, which also
            // performs the final save below.
            IBuyBillAppService buyBillAppService = IocManager.Resolve<IBuyBillAppService>();
            var exist = buyBillAppService.ExistsGenerateBuyBill(billnumberID);
            if (exist != null)
            {
                return new BillBatchHandleResult { State = BillHandleState.Success, Message = "", BillNumberid = new List<long>(), MetaData = new List<string>() };
            }
            var baseCurrency = GetBaseCurrency();
            SaleOrder_LoadBillOutputEntity entity = SaleOrderBillDomainService.LoadBill(billnumberID);
            if (entity.IfAudit != (int)IfAuditStatus.AuditedPass && entity.IfAudit != (int)IfAuditStatus.NoNeedAudit)
            {
                return new BillBatchHandleResult { State = BillHandleState.Success, Message = "", BillNumberid = new List<long>(), MetaData = new List<string>() };
            }
            BuyBillInput inputDto = new BuyBillInput();
            inputDto.PrePriceNum = 0;
            inputDto.BillNumberId = -1;
            // Source number and type are cast to int for the receipt input, at header and line
            // level.
            inputDto.FromBillNumberID = (int)entity.BillNumberID;
            inputDto.FromBillType = (int)entity.BillType;
            inputDto.BillDate = DateTime.Now.FormatCN();
            inputDto.SID = entity.SID;
            inputDto.SFullName = entity.SFullName;
            inputDto.BillType = BillType.BUY_VCHTYPE;
            // The order's KID becomes the receipt's inbound warehouse, and that KInID drives the
            // default cargo lookup below.
            inputDto.KInID = entity.KID;
            inputDto.KInFullName = entity.KFullName;
            inputDto.ImportType = -680;
            inputDto.CID = (int)baseCurrency["cid"];
            inputDto.Rate = (decimal)baseCurrency["rate"];
            inputDto.Maker = SessionManager.EID;
            inputDto.MakerName = SessionManager.UserName;
            inputDto.Discount = UserConfigSetting.ZekouValue;
            inputDto.Tax = UserConfigSetting.Alltaxrate;
            inputDto.EID = entity.EID;
            inputDto.EFullName = entity.EFullName;
            inputDto.DID = entity.DID;
            // The receipt and its lines are created as drafts. Posting happens separately in
            // GenerateBillCore and Auditing.
            inputDto.Draft = true;
            inputDto.DFullName = entity.DFullName;


            List<SaleOrder_LoadBillOutputDetailEntity> details = entity.Details;
            var mapperCfg = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SaleOrder_LoadBillOutputDetailEntity, BuyBillInputDetail>();
            });
            List<BuyBillInputDetail> inputDetailList = new List<BuyBillInputDetail>();
            CargoStockDto dto = new CargoStockDto();
            //检查是否启用了多仓管理和仓库数据
            bool stockMul = MulStockSetting.GetIsMulStock(BillType.BUY_VCHTYPE);
            if (!stockMul)
            {
                //未启用  找出 默认仓库  再找 默认货位
                dto = appService.GetStockAndDefaultCargo(inputDto.KInID ?? 0);
            }
            if (dto == null)
            {
                return new BillBatchHandleResult { BillNumberid = new List<long>(), Message = "生成采购入库单失败，未找到仓库信息", State = Core.Billings.BillHandleState.Exception };
            }
            foreach (SaleOrder_LoadBillOutputDetailEntity detailEntity in details)
            {
                // The same line filter as for purchase orders: only open lines with a positive
                // quantity are copied.
                if (!(!detailEntity.IsStop && !detailEntity.IsDone) || detailEntity.Qty <= 0)
                {
                    continue;
                }
                BuyBillInputDetail inputDetail = mapperCfg.CreateMapper().Map<BuyBillInputDetail>(detailEntity);
                inputDetail.ID = 0;
                inputDetail.FromBillID = detailEntity.ID;
                inputDetail.FromBillNumberID = (int)entity.BillNumberID;
                inputDetail.FromBillType = (int)entity.BillType;
                if (!stockMul)
                {
                    inputDetail.KID = dto.Kid;
                    inputDetail.KFullName = dto.Kfullname;
                    inputDetail.CargoID = dto.CargoID;
                    dto.CargoFullName = dto.CargoFullName;
                }
                inputDetail.PriceSource = "预设进价1";
                inputDetail.IsGift = false;
                inputDetail.Price = 0;
                inputDetail.MPrice = 0;
                inputDetail.Discount = UserConfigSetting.ZekouValue;
                inputDetail.Tax = UserConfigSetting.Alltaxrate;
                if (!string.IsNullOrWhiteSpace(inputDetail.Remarks))
                {
                    inputDetail.Remarks += ":";
                }

                inputDetail.Remarks += entity.BillCode;
                inputDetail.__RowIndex = detailEntity.ShowOrder;
                inputDetail.ShowOrder = detailEntity.ShowOrder;
                inputDetail.Rate = detailEntity.MUnitRate;
                inputDetail.FloatUnitRate = detailEntity.FloatUnitRate;
                inputDetail.Draft = true;
                // Fees are not carried into purchase receipts.
                inputDetail.TotalFee = 0;
                inputDetail.NTotalFee = 0;
                inputDetailList.Add(inputDetail);
            }
            inputDto.Details = inputDetailList;
            // The BuyBillInput overload sizes these lines against stock and may remove some,
            // before the empty check below.
            BuyOrderBillGenerateDealWithQty(inputDto);
            if (inputDto.Details.Any())
            {
                // The receipt service is bound to the purchase receipt type before its batch save.
                buyBillAppService.Bind(BillType.BUY_VCHTYPE);

                return buyBillAppService.BatchGenerateSave(inputDto);
            }
            else
                return new BillBatchHandleResult();
        }

        /// <summary>
        /// 生成销售出库单
        /// </summary>
        /// <param name="billnumberID"></param>
        public BillBatchHandleResult GenerateSaleBill(long billnumberID)
        {
            //检查启用配置
            if (!UserConfigSetting.SaleBillOption)
            {
                // Null tells GenerateBillCore that delivery generation is off.
                return null;
            }

            // The delivery bill service handles both the existence check and the final save.
            ISaleBillAppService saleBillAppService = IocManager.Resolve<ISaleBillAppService>();
            var exist = saleBillAppService.ExistsGenerateSaleBill(billnumberID);
            if (exist != null)
            {
                return new BillBatchHandleResult { State = BillHandleState.Success, Message = "", BillNumberid = new List<long>(), MetaData = new List<string>() };
            }
            SaleOrder_LoadBillOutputEntity entity = SaleOrderBillDomainService.LoadBill(billnumberID);
            if (entity.IfAudit != (int)IfAuditStatus.AuditedPass && entity.IfAudit != (int)IfAuditStatus.NoNeedAudit)
            {
                return new BillBatchHandleResult { State = BillHandleState.Success, Message = "", BillNumberid = new List<long>(), MetaData = new List<string>() };
            }
            SaleBillInput inputDto = new SaleBillInput();
            inputDto.PrePriceNum = 0;
            inputDto.BillNumberId = -1;
            inputDto.FromBillNumberID = (int)entity.BillNumberID;
            inputDto.FromBillType = (int)entity.BillType;
            inputDto.BillDate = DateTime.Now.FormatCN();
            // The header copies the order's SID, and the order's KID becomes the outbound
            // warehouse KOutID.
            inputDto.SID = entity.SID;
            inputDto.SFullName = entity.SFullName;
            inputDto.BillType = BillType.SALE_VCHTYPE;
            inputDto.KOutID = entity.KID;
            inputDto.KOutFullName = entity.KFullName;
            inputDto.ImportType = -680;
            // Unlike the purchase paths, the delivery bill keeps the order's currency, rate,
            // discount, tax, parties and preference money.
            inputDto.CID = entity.CID;
            inputDto.Rate = entity.Rate;
            inputDto.Maker = SessionManager.EID;
            inputDto.MakerName = SessionManager.UserName;
            inputDto.Discount = entity.Discount;
            inputDto.Tax = entity.Tax;
            inputDto.EID = entity.EID;
            inputDto.EFullName = entity.EFullName;
            inputDto.DID = entity.DID;
            inputDto.Draft = true;
            inputDto.DFullName = entity.DFullName;
            // DealBID, BID, fee pay type, preference money and VipId are copied, so the delivery
            // bill keeps the order's parties and amounts.
            inputDto.DealBID = entity.DealBID;
            inputDto.BID = entity.BID;
            inputDto.FeePayType = entity.FeePayType;
            inputDto.NPreferenceMoney = entity.NPreferenceMoney;
            inputDto.PreferenceMoney = entity.PreferenceMoney;
            inputDto.VipId = entity.VipId;
            inputDto.TotalFee = 0;
            inputDto.NTotalFee = 0;


            List<SaleOrder_LoadBillOutputDetailEntity> details = entity.Details;
            var mapperCfg = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SaleOrder_LoadBillOutputDetailEntity, SaleInputDetail>();
            });
            List<SaleInputDetail> inputDetailList = new List<SaleInputDetail>();
            foreach (SaleOrder_LoadBillOutputDetailEntity detailEntity in details)
            {
                if (!(!detailEntity.IsStop && !detailEntity.IsDone) || detailEntity.Qty <= 0)
                {
                    continue;
                }
                // Unlike the purchase paths, delivery lines keep their own warehouse, cargo, gift
                // flag, discount and tax from the order line. Only the prices are cleared.
                SaleInputDetail inputDetail = mapperCfg.CreateMapper().Map<SaleInputDetail>(detailEntity);
                // Id 0 makes the line new. The OrderBill fields link it to its order line, and the
                // fee matching below relies on OrderBillID.
                inputDetail.Id = 0;
                inputDetail.OrderBillID = detailEntity.ID;
                inputDetail.OrderBillNumberID = (int)entity.BillNumberID;
                inputDetail.OrderBillType = (int)entity.BillType;
                inputDetail.KID = detailEntity.KID;
                inputDetail.KFullName = detailEntity.KFullName;
                inputDetail.CargoID = detailEntity.CargoID;
                inputDetail.CargoFullName = detailEntity.CargoFullName;
                inputDetail.PriceSource = "预设进价1";
                inputDetail.IsGift = detailEntity.IsGift;
                inputDetail.Price = 0;
                inputDetail.MPrice = 0;
                inputDetail.Discount = detailEntity.Discount;
                inputDetail.Tax = detailEntity.Tax;
                // Here the order code is appended directly after the line remarks, with no
                // separator.
                inputDetail.Remarks = detailEntity.Remarks;
                inputDetail.Remarks += entity.BillCode;
                inputDetail.__RowIndex = detailEntity.ShowOrder;
                inputDetail.ShowOrder = detailEntity.ShowOrder;
                inputDetail.FloatUnitRate = detailEntity.FloatUnitRate;
                inputDetail.Draft = true;
                inputDetail.MUnitRate = detailEntity.MUnitRate;
                // Missing line fees count as 0, so a line without fees adds nothing to the header
                // sums.
                inputDetail.TotalFee = detailEntity.TotalFee ?? 0;
                inputDetail.NTotalFee = detailEntity.NTotalFee ?? 0;
                // Header fee totals start at 0 and are summed from the lines. In advance mode they
                // are replaced by the order's fee account totals below.
                inputDto.TotalFee += inputDetail.TotalFee;
                inputDto.NTotalFee += inputDetail.NTotalFee;
                inputDetailList.Add(inputDetail);
            }
            inputDto.Details = inputDetailList;
            //生成多币种
            foreach (var item in entity.FeeDetails)
            {
                // An order fee detail is kept only if its BillID matches a surviving line's
                // OrderBillID, and it takes that line's ShowOrder as its row index. Fee details of
                // lines filtered out above are dropped.
                var row = inputDto.Details
                    .Where(s => s.OrderBillID == item.BillID)
                    .FirstOrDefault();
                if (row != null)
                {
                    item.__RowIndex = row.ShowOrder;
                    inputDto.FeeDetails.Add(item);
                }
            }
            //如果是垫款模式，以订单的为准，否则内容检查判断
            if (inputDto.FeePayType == FeePayType.ValetAdvances)
            {
                inputDto.FeeAccount = entity.FeeAccount;
                inputDto.NTotalFee = entity.FeeAccount.Sum(s => s.NTotalFee);
                inputDto.TotalFee = entity.FeeAccount.Sum(s => s.TotalFee);
            }
            else
            {
                // Outside advance mode, each order fee account is kept only when some kept fee
                // detail uses its FeeAID. Its totals become the sums of those details; for
                // example, details of 5 and 3 under one account give TotalFee 8. Accounts with no
                // matching detail are left out.
                foreach (var item in entity.FeeAccount)
                {
                    List<FeeDetailEntity> detail = inputDto.FeeDetails.Where(s => s.FeeAID == item.FeeAID).ToList();
                    if (detail.Count > 0)
                    {
                        item.TotalFee = detail.Sum(s=>s.TotalFee);
                        item.NTotalFee = detail.Sum(s=>s.NTotalFee);
                        inputDto.FeeAccount.Add(item);
                    }
                }
            }
            // Trimming to stock happens after fees are assembled. When no lines remain, no
            // delivery bill is saved and an empty result is returned.
            SaleOrderBillGenerateDealWithQty(inputDto);
            if (inputDto.Details.Any())
            {
                // The delivery service is bound to the delivery type before its batch save.
                saleBillAppService.Bind(BillType.SALE_VCHTYPE);
                return saleBillAppService.BatchGenerateSave(inputDto);
            }
            else
                return new BillBatchHandleResult();
        }

        /// <summary>
        /// 销售订单打印数据
        /// </summary>
        /// <param name="billNumberIDList"></param>
        /// <returns></returns>
        public List<SaleOrder_LoadBillDto> BacthPrintBill(BillNumberIdDto billNumberIDList)
        {
            // Results are added in the order of the requested IDs, one DTO per bill.
            List<SaleOrder_LoadBillDto> listResult = new List<SaleOrder_LoadBillDto>();
            // One context serves every bill and the batched stock lookup, so the whole print batch
            // shares a connection.
            using (IDbContext dbContext = IocManager.Resolve<IDbContextFactory>().Create())
            {
                // The IDs are joined with commas; for example, IDs 5 and 9 give "5,9" for the
                // single assistant lookup.
                string billNumberIDListStr = string.Join(",", billNumberIDList.BillNumerId);
                // Custom assistant units for all the printed bills are fetched in one call from
                // the comma-joined IDs.
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberIDListStr, (int)BillType.SALEORDER_VCHTYPE, dbContext);
                for (int i = 0; i < billNumberIDList.BillNumerId.Count; i++)
                {
                    long billNumberId = billNumberIDList.BillNumerId[i];
                    // Each order is loaded through the shared context, so the whole batch reads
                    // over one connection.
                    SaleOrder_LoadBillOutputEntity entity = SaleOrderBillDomainService.BacthPrintBill(billNumberId, dbContext);
                    SaleOrder_LoadBillDto appReult = mapper.Map<SaleOrder_LoadBillDto>(entity);
                    // Receivable, payable and balance figures are looked up for each order by its
                    // BID, SID and CID, together with the configured bill type.
                    var entityAR = appService.GetBtypeArapInfo(appReult.BID, appReult.SID, appReult.CID, Configuration.BillType);
                    appReult.ARTotal = entityAR.ARTotal;
                    appReult.APTotal = entityAR.APTotal;
                    appReult.PreARTotal = entityAR.PreARTotal;
                    appReult.PreAPTotal = entityAR.PreAPTotal;
                    appReult.ArapBalance = entityAR.ArapBalance;

                    // A null detail list counts as empty for the per-line steps that follow.
                    List<SaleOrderBillOutputDetail> details = appReult.Details ?? new List<SaleOrderBillOutputDetail>();

                    // One provider per order binds the header, detail and fee custom fields for
                    // that order.
                    QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                    #region 多币种
                    MultipleAccount(appReult, provider, dbContext);
                    #endregion
                    #region 表体自定义字段
                    QueryBillUserDefineDetailsDto eventArgs = new QueryBillUserDefineDetailsDto();
                    eventArgs.BillNumberId = appReult.BillNumberID;
                    eventArgs.BillType = appReult.BillType;
                    // Detail custom field data is read once per order through the shared context
                    // and then bound to each line.
                    var getDetails = provider.GetDetailsDataList(eventArgs, dbContext);
                    #endregion
                    #region 客商辅助属性
                    if (details.Count > 0)
                    {
                        //多辅助单位
                        details.ForEach(item =>
                        {
                            provider.SetUserDefineDetailsDataBinder(getDetails, item);
                        });
                    }
                    // A grid type of 0 or less falls back to 3.
                    appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;

                    //获取表体内容对应的自定义助理档案信息
                    if (details.Count > 0)
                    {
                        details.ForEach(item =>
                        {
                            List<Web.Models.Bill.Assistant> unitList = new List<Web.Models.Bill.Assistant>();
                            // Lines whose product has no custom assistant units keep their units
                            // unset.
                            if (assistant.TryGetValue(item.PID, out unitList))
                            {
                                item.CustomAssistantUnits = unitList;
                                item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, unitList);
                            }
                        });
                    }
                    #endregion

                    listResult.Add(appReult);
                }

                //获取对应多仓库多货位的库存数量//虚拟仓库>实际仓库>帐面库存
                Dictionary<string, PtypeStockDto> stockDatas = BacthMultGoodsStocksQTYAndVirtualStockQty(listResult, dbContext);

                foreach (var item in listResult)
                {
                    if (item.Details.Count > 0)
                    {
                        item.Details.ForEach(data =>
                        {
                            // This key must be built character for character the same as keyID in
                            // BacthMultGoodsStocksQTYAndVirtualStockQty, or no stock figures are
                            // found. GoodsNumber and UID are joined without a dash in both places,
                            // so change both together.
                            string key = data.PID + "-" + item.BillType + "-" + item.SID + "-" + data.KID + "-" + data.ItemID + "-" + data.ProduceDate + "-" + data.ValidDate + "-" + data.CargoID + "-" + data.GoodsNumber + data.UID + "-" + data.MUID + "-" + data.GoodsCostPrice;
                            PtypeStockDto dtoValue;
                            if (stockDatas.TryGetValue(key, out dtoValue))
                            {
                                // When a key is found, the quantities are reset to 0 first, so a
                                // null stock entry shows zero rather than stale figures.
                                data.VirtualstockQty = 0;
                                data.AccountQty = 0;
                                if (dtoValue != null)
                                {
                                    data.VirtualstockQty = dtoValue.VirtualStockQTY;
                                    data.AccountQty = dtoValue.AccountQTY;
                                }

                            }
                        });
                    }
                }
            }

            return listResult;
        }
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public SaleOrder_LoadBillDto LoadBill(long billNumberID)
        {
            // The order is loaded without a shared context. Only the multi-account lookup below
            // opens its own context.
            SaleOrder_LoadBillOutputEntity entity = SaleOrderBillDomainService.LoadBill(billNumberID);
            // The order is mapped to the DTO first, and every later step writes its enrichment
            // into appReult.
            SaleOrder_LoadBillDto appReult = mapper.Map<SaleOrder_LoadBillDto>(entity);
            // Receivable and payable figures for the order's BID, SID and CID fill the balance
            // fields.
            var entityAR = appService.GetBtypeArapInfo(appReult.BID, appReult.SID, appReult.CID, Configuration.BillType);
            appReult.ARTotal = entityAR.ARTotal;
            appReult.APTotal = entityAR.APTotal;
            appReult.PreARTotal = entityAR.PreARTotal;
            appReult.PreAPTotal = entityAR.PreAPTotal;
            appReult.ArapBalance = entityAR.ArapBalance;

            List<SaleOrderBillOutputDetail> details = appReult.Details ?? new List<SaleOrderBillOutputDetail>();

            QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
            #region 多币种
            using (IDbContext dbContext = IocManager.Resolve<IDbContextFactory>().Create())
            {
                MultipleAccount(appReult, provider, dbContext);
            }
            #endregion
            #region 表体自定义字段
            QueryBillUserDefineDetailsDto eventArgs = new QueryBillUserDefineDetailsDto();
            eventArgs.BillNumberId = appReult.BillNumberID;
            eventArgs.BillType = appReult.BillType;
            // Unlike printing, detail custom fields are read with GetDetailsData and no shared
            // context.
            var getDetails = provider.GetDetailsData(eventArgs);
            #endregion
            #region 客商辅助属性
            if (details.Count > 0)
            {
                // Assistant units and stock are fetched only when the order has lines.
                var assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetOrderCustomAssistant(billNumberID, (int)BillType.SALEORDER_VCHTYPE));
                //获取对应多仓库多货位的库存数量//虚拟仓库>实际仓库>帐面库存
                Dictionary<int, PtypeStockDto> stockData = MultGoodsStocksQTYAndVirtualStockQty(appReult);

                //多辅助单位
                details.ForEach(item =>
                {
                    provider.SetUserDefineDetailsDataBinder(getDetails, item);

                    List<Web.Models.Bill.Assistant> unitList = new List<Web.Models.Bill.Assistant>();
                    if (assistant.TryGetValue(item.PID, out unitList))
                    {
                        item.CustomAssistantUnits = unitList;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, unitList);
                    }

                    PtypeStockDto value;
                    // A line with no stock entry keeps whatever stock values the mapping gave it.
                    if (stockData.TryGetValue(item.ID, out value))
                    {
                        item.VirtualstockQty = value.VirtualStockQTY;
                        item.AccountQty = value.AccountQTY;
                    }
                });
            }
            appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;

            // Custom fields for fee accounts are bound only when fee accounts exist.
            if ((appReult.FeeAccount != null) && appReult.FeeAccount.Count > 0)
            {
                // Fee-account custom fields are read with the same bill number and type as the
                // detail fields.
                var getFeeAccounts = provider.GetFeeAccountsData(eventArgs);
                appReult.FeeAccount.ForEach(item =>
                {
                    provider.SetUserDefineFeeAccountsDataBinder(getFeeAccounts, item);
                });
            }
            #endregion

            return appReult;
        }
        /// <summary>
        /// 多币种
        /// </summary>
        /// <param name="appReult"></param>
        /// <param name="provider"></param>
        /// <param name="conn"></param>
        private void MultipleAccount(SaleOrder_LoadBillDto appReult, QueryBillUserDefineDataProvider provider, IDbContext conn)
        {
            #region 多币种
            // IfMulAccount is sent as 1 or 0 from the bool flag, together with AID, the bill
            // number and the bill type.
            var eventArgsAt = new MultipleAccountQueryParams()
            {
                AId = appReult.AID,
                BillnumberId = appReult.BillNumberID,
                BillType = (int)appReult.BillType,
                IfMulAccount = appReult.IfMulAccount ? 1 : 0
            };
            // Multi-account rows are read with the caller's context, so print batches reuse their
            // shared one.
            appReult.MultAType = IocManager.Resolve<MultipleAccountAsBillService>()
                .GetAtypeDetails(conn, eventArgsAt);
            #endregion
            #region 表头自定义字段
            // Header custom fields are bound from BID, DealBID, DID, EID and KID plus the bill
            // number and type.
            QueryBillSelectorIndexDto selectorArgs = new QueryBillSelectorIndexDto();
            selectorArgs.BId = appReult.BID;
            selectorArgs.BillNumberId = appReult.BillNumberID;
            selectorArgs.BillType = appReult.BillType;
            selectorArgs.DealBId = appReult.DealBID;
            selectorArgs.DId = appReult.DID;
            selectorArgs.EId = appReult.EID;
            selectorArgs.KId = appReult.KID;
            // The provider writes the bound header custom fields into appReult in place.
            provider.UserDefineIndexDataBind<SaleOrder_LoadBillDto>(selectorArgs, appReult);
            #endregion
        }

        /// <summary>
        /// 加载报价单数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SaleOrderWithPriceResponseBillDto LoadPriceResponseBill(PriceResponseBillInputDto input)
        {
            // The quotation domain service is resolved as a disposable and released when the
            // method returns, including on the early return below.
            using (var priceReponseApi = IocManager.ResolveAsDisposable<IPriceResponseBillDomainService>())
            {
                // The input is mapped to the quotation query parameters before loading.
                OrderQueryInput eventArgs = mapper.Map<OrderQueryInput>(input);
                PriceResponseBillOutput entity = priceReponseApi.Object.LoadBill(eventArgs);

                var mapperConfigExpression = new MapperconfigExpression((configExpression =>
                {
                    configExpression.CreateMap<PriceResponseBillOutput, SaleOrderWithPriceResponseBillDto>();
                    // Detail IDs and bill numbers are moved into the From fields, and the target
                    // IDs are ignored. The quotation lines therefore arrive as new rows linked
                    // back to their source.
                    configExpression.CreateMap<PriceResponseBillOutputDetail, SaleOrderWithPriceResponseBillDetailsDto>().ForMember(dest => dest.FromBilltype, opt => opt.MapFrom(src => src.BillType))
                  .ForMember(dest => dest.FromBillNumberID, opt => opt.MapFrom(src => src.BillNumberID))
                    .ForMember(dest => dest.FromBillID, opt => opt.MapFrom(src => src.ID))
                    .ForMember(dest => dest.BillNumberID, opt => opt.Ignore())
                    .ForMember(dest => dest.ID, opt => opt.Ignore());
                }));
                // The one-call configuration is used for this map only, so the shared mapper's
                // setup is unchanged.
                SaleOrderWithPriceResponseBillDto appReult = mapper.Map<SaleOrderWithPriceResponseBillDto>(entity, mapperConfigExpression);

                // Department, employee and warehouse from the input take priority. A value of 0 or
                // less falls back to the quotation's own value.
                int dId = input.DId > 0 ? input.DId : appReult.DID;
                int eId = input.EId > 0 ? input.EId : appReult.EID;
                int kId = input.KId > 0 ? input.KId : appReult.KId;

                QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                QueryBillSelectorIndexDto selectorArgs = new QueryBillSelectorIndexDto();
                // Header custom fields are bound against the target order's bill number and
                // OrderBillType, using the resolved dId, eId and kId.
                selectorArgs.BillNumberId = input.BillNumberId;
                selectorArgs.BillType = (Models.BillType)input.OrderBillType;
                selectorArgs.DId = dId;
                selectorArgs.EId = eId;
                selectorArgs.KId = kId;
                provider.UserDefineIndexDataBind<SaleOrderWithPriceResponseBillDto>(selectorArgs, appReult);

                // A quotation with no lines returns at once with an empty list, skipping stock and
                // custom fields.
                if (appReult.Details == null)
                {
                    appReult.Details = new List<SaleOrderWithPriceResponseBillDetailsDto>();
                    return appReult;
                }
                // Stopped quotation lines are dropped.
                List<SaleOrderWithPriceResponseBillDetailsDto> listBill = appReult.Details.FindAll(
                    delegate (SaleOrderWithPriceResponseBillDetailsDto match)
                {
                    return match.IsStop == false;
                }).ToList();//isStop为假
                // A separate disposable public service is resolved only for the default warehouse
                // and cargo lookup by kId.
                CargoStockDto stock = null;
                using (var partPublicAppService = IocManager.ResolveAsDisposable<IPublicAppService>())
                {
                    stock = partPublicAppService.Object.GetStockAndDefaultCargo(kId);
                }


                #region 表体自定义字段
                // Detail custom fields are read from the quotation, using the input bill number
                // and the quotation type.
                var detailsArgs = new QueryBillUserDefineDetailsDto();
                detailsArgs.BillNumberId = input.BillNumberId;
                detailsArgs.BillType = BillType.PRICERESPONSE_VCHTYPE;
                List<long> BillNumberIds = new List<long>();
                var getDetails = provider.GetDetailsData(detailsArgs);
                #endregion
                #region 供应商辅助属性
                if (listBill.Count > 0)
                {
                    //获取表体内容对应的自定义助理档案信息
                    string pidStr = string.Join(",", input.Ids);
                    var assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetCustomAssistant((int)BillType.PRICERESPONSE_VCHTYPE, pidStr));

                    //多辅助单位
                    listBill.ForEach(item =>
                    {
                        // Distinct source bill IDs are collected here, and the fee-account custom
                        // fields are looked up by them below.
                        if (!BillNumberIds.Contains(item.FromBillNumberID))
                        {
                            BillNumberIds.Add(item.FromBillNumberID);
                        }
                        List<Web.Models.Bill.Assistant> unitList = new List<Web.Models.Bill.Assistant>();
                        if (assistant.TryGetValue(item.PID, out unitList))
                        {
                            item.CustomAssistantUnits = unitList;
                            item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, unitList);
                        }
                        // Every kept line is marked as imported from a quotation, which replaces
                        // any price source it had.
                        item.PriceSource = "来自报价单调入";
                        // When a default warehouse is found, it overrides each line's warehouse
                        // and cargo position. Otherwise the lines keep the quotation values.
                        if (stock != null)
                        {
                            item.KID = stock.Kid;
                            item.KFullName = stock.Kfullname;
                            item.CargoID = stock.CargoID;
                            item.CargoFullName = stock.CargoFullName;
                        }
                    });
                }
                appReult.Details = listBill;
                if (appReult.FeeAccount != null && appReult.FeeAccount.Count > 0)
                {
                    // Fee-account custom fields are looked up by the collected source bill IDs.
                    // The list stays empty when no lines remained.
                    var getFeeAccounts = provider.GetUserDefineFeeAccountsData(BillNumberIds, BillType.PRICERESPONSE_VCHTYPE);
                    appReult.FeeAccount.ForEach(item =>
                    {
                        provider.SetUserDefineFeeAccountsDataBinder(getFeeAccounts, item);
                    });
                }
                #endregion

                return appReult;
            }
        }

        /// <summary>
        /// 批量获取 多仓、多货位/多仓库（虚拟仓库 实际仓库 帐面库存）
        /// </summary>
        private Dictionary<string, PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty(List<SaleOrder_LoadBillDto> dtoList, IDbContext conn)
        {
            //检查读取的订单
            if (dtoList == null || dtoList.Count <= 0)
                return new Dictionary<string, PtypeStockDto>() { };

            // plist collects one stock query row for each distinct key across all the orders.
            List<PtypeStockDto> plist = new List<PtypeStockDto>() { };

            foreach (var dto in dtoList)
            {
                List<SaleOrderBillOutputDetail> details = dto.Details;//LQty

                //检查单据的明细
                if (details == null || details.Count <= 0)
                    return new Dictionary<string, PtypeStockDto>() { };
                details.ForEach(item =>
                {
                    PtypeStockDto ptypeDto = new PtypeStockDto();
                    // __rowIndex holds the detail ID, but printing looks results up by keyID, not
                    // by this index.
                    ptypeDto.__rowIndex = item.ID;
                    // This is the lookup key read back in BacthPrintBill. It must stay identical
                    // to the key built there.
                    ptypeDto.keyID = item.PID + "-" + dto.BillType + "-" + dto.SID + "-" + item.KID + "-" + item.ItemID + "-" + item.ProduceDate + "-" + item.ValidDate + "-" + item.CargoID + "-" + item.GoodsNumber + item.UID + "-" + item.MUID + "-" + item.GoodsCostPrice;
                    ptypeDto.PID = item.PID;
                    ptypeDto.BillType = dto.BillType;
                    ptypeDto.SID = dto.SID;
                    ptypeDto.KID = item.KID;
                    ptypeDto.ItemID = item.ItemID;
                    ptypeDto.ProduceDate = item.ProduceDate;
                    ptypeDto.ValidDate = item.ValidDate;
                    ptypeDto.CargoID = item.CargoID;
                    ptypeDto.GoodsNumber = item.GoodsNumber;
                    ptypeDto.BaseUnitID = item.UID;
                    ptypeDto.MUID = item.MUID;
                    ptypeDto.GoodsCostPrice = item.GoodsCostPrice;
                    // Lines from any of the orders that share a key are queried once. Keeping one
                    // row per key also keeps the ToDictionary below from meeting a duplicate.
                    if (plist.Where(s => s.keyID == ptypeDto.keyID).Count() == 0)
                    {
                        plist.Add(ptypeDto);
                    }
                });
            }
            // One batched call through the shared context returns stock rows that carry their
            // keyID.
            var rtnList = appService.BacthMultGoodsStocksQTYAndVirtualStockQty(plist, conn);
            // ToDictionary throws if the returned rows repeat a keyID.
            var dic = rtnList.ToDictionary(key => key.keyID, keydata => keydata);
            return dic;
        }
        /// <summary>
        /// 批量获取 多仓、多货位/多仓库（虚拟仓库 实际仓库 帐面库存）
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SaleOrder_LoadBillDto dto)
        {
            //检查读取的订单
            if (dto == null)
                return new Dictionary<int, PtypeStockDto>() { };
            List<SaleOrderBillOutputDetail> details = dto.Details;
            //检查单据的明细
            if (details == null || details.Count <= 0)
                return new Dictionary<int, PtypeStockDto>() { };
            // One query row is built per detail line, with no de-duplication; the row ID ties each
            // result back to its line.
            List<PtypeStockDto> plist = new List<PtypeStockDto>() { };
            details.ForEach(item =>
            {
                PtypeStockDto ptypeDto = new PtypeStockDto();
                ptypeDto.__rowIndex = item.ID;
                ptypeDto.PID = item.PID;
                ptypeDto.BillType = dto.BillType;
                ptypeDto.SID = dto.SID;
                ptypeDto.KID = item.KID;
                ptypeDto.ItemID = item.ItemID;
                ptypeDto.ProduceDate = item.ProduceDate;
                ptypeDto.ValidDate = item.ValidDate;
                ptypeDto.CargoID = item.CargoID;
                ptypeDto.GoodsNumber = item.GoodsNumber;
                ptypeDto.BaseUnitID = item.UID;
                ptypeDto.MUID = item.MUID;
                ptypeDto.GoodsCostPrice = item.GoodsCostPrice;
                plist.Add(ptypeDto);
            });
            var rtnList = appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false);
            // Results are keyed by detail row ID (__rowIndex), so LoadBill matches stock by
            // item.ID. A repeated row ID would make ToDictionary throw.
            var dic = rtnList.ToDictionary(key => key.__rowIndex, keydata => keydata);
            return dic;
        }

        /// <summary>
        /// Passes straight through to the domain service with the caller's context. isSub defaults
        /// to false.
        /// </summary>
        public void WriteBuyRequestData(IDbContext dbContext, long billnumberid, int billtype, bool isSub = false)
        {
            SaleOrderBillDomainService.WriteBuyRequestData(dbContext, billnumberid, billtype, isSub);
        }

        #region 保存
        /// <summary>
        /// The steps run in a fixed order: comment, account conversion into Deposit, maker
        /// resolution, totals, then BID alignment. Save and Auditing both call this on the raw
        /// input before mapping.
        /// </summary>
        private void PrepareData(SaleOrder_SaveBillInput input)
        {
            // Reads Details[0], so a save or audit needs at least one detail line, or this throws.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.DealBName, input.EFullName);
            CaculateMultAtype(input);
            DealChecke(input);
            CaculateMoney(input);
            DealBIDAndDealBID(input);
        }
        /// <summary>
        /// Only BID can change; DealBID is the value that is kept.
        /// </summary>
        private void DealBIDAndDealBID(SaleOrder_SaveBillInput input)
        {
            //如果不启用第三方支付,并BID和dealBID不一样，则强制把往来单位赋为成交往来单位
            if (UserConfigSetting.UsedThirdPartyPay == false && input.BID != input.DealBID)
            {
                // Without third-party pay, the settling unit is forced to equal the dealing unit.
                // This runs after the party check in Save is prepared, so the check sees the
                // aligned values.
                input.BID = input.DealBID;
            }
        }
        /// <summary>
        /// Fills MultAType and Deposit from the account rows, using the order's CID and Rate, with
        /// missing values counting as 0.
        /// </summary>
        private void CaculateMultAtype(SaleOrder_SaveBillInput input)
        {
            // Conversion runs only when multi-account rows exist or a single account is set.
            // Otherwise Deposit is left as input.
            if (input.MultAType != null || input.AID != 0)
            {
                decimal deposit = 0;
                // ConvertAtype returns the deposit through ref. The order's Deposit is overwritten
                // only when an account is present.
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref deposit);
                input.Deposit = deposit;
            }
        }
        /// <summary>
        /// Returns one of three values: the user's comment, a generated summary built from
        /// fullname, dealbname and efullname, or an empty string. A null comment with the option
        /// off gives an empty string, never null.
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            // An auto-created summary is used only when the comment is empty and the option is on.
            // A user comment is always kept.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("销售订货【{0}】等给【{1}】：{2}", fullname, dealbname, efullname);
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
        /// Only a non-empty MakerName triggers the lookup; otherwise Maker and MakerName stay as
        /// sent.
        /// </summary>
        private void DealChecke(SaleOrder_SaveBillInput input)
        {
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int outMark = 0;
                string outMarkName = string.Empty;
                // The maker name is resolved to an ID and a canonical name. Both replace the input
                // values.
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref outMark, ref outMarkName);
                input.Maker = outMark;
                input.MakerName = outMarkName;
            }
        }
        /// <summary>
        /// Works on nullable fields: each line value is rounded only when it is set, and the header
        /// sums count missing values as 0.
        /// </summary>
        private void CaculateMoney(SaleOrder_SaveBillInput input)
        {
            // The base-currency preference money is derived from the foreign-currency amount using
            // CID and Rate. Missing values count as 0.
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
            // Header totals are zeroed before being summed from the lines. Calling PrepareData
            // again, as Save and Auditing both do, therefore gives the same totals rather than
            // doubling them.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.ServiceDiscountMoney = 0;
            input.NServiceDiscountMoney = 0;
            input.DiscountMoney = 0;
            input.NDiscountMoney = 0;
            input.TaxMoney = 0;
            input.NTaxMoney = 0;
            foreach (var item in input.Details)
            {
                // GoodsNumber, ProduceDate and ValidDate are passed through AsEmptyTrimIfNull
                // before saving, and the stock lookups later compare these fields.
                item.GoodsNumber = item.GoodsNumber.AsEmptyTrimIfNull();
                item.ProduceDate = item.ProduceDate.AsEmptyTrimIfNull();
                item.ValidDate = item.ValidDate.AsEmptyTrimIfNull();
                //规格数量
                if (item.Qty != null)
                {
                    // Quantities and totals are rounded per line first, so the header totals equal
                    // the sum of the rounded line values.
                    item.Qty = DigitConfigExtension.ToQty(Convert.ToDecimal(item.Qty));
                }
                //价税合计相关
                if (item.TaxTotal != null)
                {
                    // Totals are rounded with ToTotal precision, while quantities use ToQty.
                    item.TaxTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(item.TaxTotal));
                }
                if (item.NTaxTotal != null)
                {
                    item.NTaxTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(item.NTaxTotal));
                }
                // Convert.ToDecimal on a null value gives 0, so a line without Qty or totals adds
                // nothing.
                input.TotalQty += Convert.ToDecimal(item.Qty);
                // TotalMoney and NTotalMoney sum the rounded TaxTotal and NTaxTotal. For example,
                // lines with Qty 2, null and 3 give TotalQty 5.
                input.TotalMoney += Convert.ToDecimal(item.TaxTotal);
                input.NTotalMoney += Convert.ToDecimal(item.NTaxTotal);
                //折扣相关
                if (item.DiscountTotal != null)
                {
                    item.DiscountTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(item.DiscountTotal));
                }
                if (item.NDiscountTotal != null)
                {
                    item.NDiscountTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(item.NDiscountTotal));
                }
                //税额相关
                if (item.TaxMoney != null)
                {
                    item.TaxMoney = DigitConfigExtension.ToTotal(Convert.ToDecimal(item.TaxMoney));
                }
                if (item.NTaxMoney != null)
                {
                    item.NTaxMoney = DigitConfigExtension.ToTotal(Convert.ToDecimal(item.NTaxMoney));
                }
                // Discounts on service lines go to the service discount totals. Discounts on goods
                // lines go to the ordinary discount totals. Tax is summed for both.
                if (item.IsService)
                {
                    input.ServiceDiscountMoney += item.DiscountTotal != null ? Convert.ToDecimal(item.DiscountTotal) : 0;
                    input.NServiceDiscountMoney += item.NDiscountTotal != null ? Convert.ToDecimal(item.NDiscountTotal) : 0;
                }
                else
                {
                    input.DiscountMoney += item.DiscountTotal != null ? Convert.ToDecimal(item.DiscountTotal) : 0;
                    input.NDiscountMoney += item.NDiscountTotal != null ? Convert.ToDecimal(item.NDiscountTotal) : 0;
                }
                input.TaxMoney += item.TaxMoney != null ? Convert.ToDecimal(item.TaxMoney) : 0;
                input.NTaxMoney += item.NTaxMoney != null ? Convert.ToDecimal(item.NTaxMoney) : 0;
            }
        }
        /// <summary>
        /// Runs PrepareData, verifies the audit, runs the maker audit, and on pass or no-need
        /// generates purchase and deposit bills, gathering notes into one message. PrepareData and
        /// the verify call sit outside any try, so exceptions from them reach the caller.
        /// </summary>
        public Core.Billings.BillResultOutput Auditing(SaleOrder_SaveBillInput input)
        {
            if (input == null)
            {
                // A null input returns an error result instead of throwing.
                return new Core.Billings.BillResultOutput(new Core.Billings.BillHandleResult() { Type = Core.Billings.MsgType.WithError, Message = string.Format("数据异常：{0}", "SaleOrder_SaveBillInput") });
            }
            else if (input.BillNumberId <= 0)
            {
                // Auditing requires a bill that has already been saved, with BillNumberId greater
                // than 0.
                return new Core.Billings.BillResultOutput(new Core.Billings.BillHandleResult() { Type = Core.Billings.MsgType.WithError, Message = "提交审核的单据必须已经保存" });
            }
            else
            {
                // Totals and maker are recomputed on the audit input before mapping, so the audit
                // parameters match what Save would store.
                PrepareData(input);
                #region 封装对象
                // Header and detail maps are registered together so the nested detail list
                // converts as well.
                var cfg = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SaleOrder_SaveBillInput, AuditingReasonParams>();
                    configExpression.CreateMap<SaleOrderBillInputDetail, AuditingReasonDetailsParams>();
                });
                AuditingReasonParams eventArgs = cfg.CreateMapper().Map<AuditingReasonParams>(input);
                // User-defined header and detail data is copied separately by billAppUtils after
                // the AutoMapper pass.
                billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, eventArgs.UserDefineIndex);
                billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, eventArgs.UserDefineDetail);
                #endregion

                var service = IocManager.Resolve<IBillAuditingProvider>();
                AuditingVerifyResult result = service.SaveAuditingVerify(eventArgs);

                // When audit verification throws, the bill remains a saved draft, and the message
                // says so.
                if (result.Result(AuditingResult.Error))
                {
                    return new Core.Billings.BillResultOutput(new Core.Billings.BillHandleResult()
                    {

                        BillNumberid = eventArgs.BillNumberId,
                        BillCode = input.BillCode,
                        State = Core.Billings.BillHandleState.Exception,
                        Type = Core.Billings.MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, result.Msg)
                    });
                }
                else
                {
                    StringBuilder msg = new StringBuilder();
                    // The leading empty line separates the generated-bill messages from the save
                    // message.
                    msg.AppendLine("");
                    // Generation is tried only when verification succeeded. Otherwise the message
                    // holds just the leading empty line and the closing text.
                    if (result.IsSuccess())
                    {
                        #region 单据审核
                        var actionmgr = IocManager.Resolve<IBillAuditingActionManager>();

                        //验证自动审核制单人
                        var outResult = actionmgr
                            .MakerAudit(new AuditingWayOfMakerParams()
                            {
                                BillNumberID = input.BillNumberId
                                ,
                                BillType = input.BillType
                                ,
                                Maker = input.Maker ?? 0
                            });

                        //单据审核成功/无需审核
                        if (outResult.IfAudit == IfAuditStatus.AuditedPass ||
                            outResult.IfAudit == IfAuditStatus.NoNeedAudit)
                        {
                            // Auditing generates the purchase bills before the deposit bills, the
                            // reverse of GenerateBillCore, and it never generates delivery bills.
                            if (UserConfigSetting.BuyOrderGenerateOnSaleOrder)
                            {
                                //生成采购订单
                                try
                                {


                                    BillBatchHandleResult buy = null;
                                    string generateBillName = "";
                                    if (UserConfigSetting.SaleOrderBillGenerateBillType == 0)
                                    {
                                        buy = GenerateBuyOrderBill(input.BillNumberId);
                                        generateBillName = "采购订单";
                                    }
                                    else if (UserConfigSetting.SaleOrderBillGenerateBillType == 1)
                                    {
                                        buy = GenerateBuyBill(input.BillNumberId);
                                        generateBillName = "采购入库单";
                                    }

                                    // Unlike GenerateBillCore, a non-success generation result
                                    // adds no note here.
                                    if (buy != null && buy.State == BillHandleState.Success)
                                    {
                                        IList<string> buys1 = buy.MetaData as IList<string>;
                                        if (buys1 != null && buys1.Count > 0)
                                        {
                                            string buys = string.Join("\n", buys1.ToArray());
                                            msg.AppendLine(string.Format("自动生成{0}:{1}", generateBillName, buys));
                                        }
                                        //采购订单生单自动过账
                                        if (generateBillName == "采购入库单" && UserConfigSetting.AllowAutoPostSaleOrder && LimitSetting.LIMIT_BUY_PASS)
                                        {
                                            if (buy.BillNumberid != null)
                                            {
                                                foreach (long billNumberId in (buy.BillNumberid))
                                                {
                                                    try
                                                    {
                                                        var saleOrderBillResult = SaleOrderBillDomainService.AutoPostBuyBill(billNumberId);
                                                    }
                                                    catch (BillHandleResultException bhex)
                                                    {
                                                        // AppendLine with a leading newline puts an empty
                                                        // line before each posting failure note.
                                                        msg.AppendLine(string.Format("\n生成的采购入库单自动过账失败:{0}", bhex.HandleResult.Message));
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string logID = Logger.Error(ex);
                                                        msg.AppendLine(string.Format("\n生成的采购入库单自动过账失败,异常ID:{0}", logID));
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    string logID = Logger.Error(ex);
                                    msg.AppendLine(string.Format("自动生成采购订单失败,异常ID:{0}", logID));
                                }

                            }

                            //生成订金相关单据
                            try
                            {
                                // Here deposit generation has its own try, and a note is added
                                // whenever the result is OK, even with an empty message.
                                var result1 = SaleOrderBillDomainService.GenerateDepositBill(input.BillNumberId, BillType.SALEORDER_VCHTYPE);
                                if (result1.Type == Core.Billings.MsgType.WithOk)
                                {
                                    msg.AppendLine(string.Format("订金生成关联单据:{0}", result1.Message));
                                    // Posting is attempted only when the deposit result names a
                                    // created bill. Success with an empty message posts nothing.
                                    if (!string.IsNullOrEmpty(result1.Message))
                                    {
                                        //自动生成收款单过账
                                        try
                                        {
                                            // This path posts the deposit bill but makes no
                                            // voucher status update.
                                            if (UserConfigSetting.AllowAutoPostSale)
                                            {
                                                if (UserConfigSetting.AllowAutoCreatSaleItem == 0 && LimitSetting.LIMIT_GATHERING_PASS)
                                                {
                                                    SaleOrderBillDomainService.AutoPostGatherBill(result1.BillNumberid);
                                                }
                                                else if (UserConfigSetting.AllowAutoCreatSaleItem != 0 && LimitSetting.LIMIT_PREGATHER_PASS)
                                                {
                                                    SaleOrderBillDomainService.AutoPostPreBill(result1.BillNumberid);
                                                }
                                            }
                                        }
                                        catch (BillHandleResultException uex)
                                        {
                                            msg.AppendLine(string.Format("\n订单生单自动过账失败:{0}", uex.HandleResult.Message));
                                        }
                                        catch (Exception ex)
                                        {
                                            string logID = Logger.Error(ex);
                                            msg.AppendLine(string.Format("\n订单生单自动过账失败,异常ID:{0}", logID));
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                string logID = Logger.Error(ex);
                                msg.AppendLine(string.Format("自动生成订金相关单据失败,异常ID:{0}", logID));
                            }


                        }

                        #endregion
                    }

                    // The final text says whether the bill needed no audit or was submitted for
                    // audit. Generation messages come before it.
                    string resultstr = result.Result(AuditingResult.NotSet) ? string.Concat("\n", " 单据无需审核！") : string.Concat("\n", " 单据已经提交审核！");
                    // The verification message is returned as MetaData, next to the combined text
                    // in Message.
                    return new Core.Billings.BillResultOutput(new Core.Billings.BillHandleResult()
                    {
                        BillNumberid = eventArgs.BillNumberId,
                        BillCode = input.BillCode,
                        State = Core.Billings.BillHandleState.Success,
                        Type = Core.Billings.MsgType.WithOk,
                        MetaData = result.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + msg.ToString() + resultstr
                    });
                }
            }
        }
        /// <summary>
        /// Trims the detail list in place. input.Details is that same list, so removals are visible
        /// to the caller's empty check.
        /// </summary>
        private void BuyOrderBillGenerateDealWithQty(BuyBillInput input)
        {
            List<PtypeStockDto> stockDtos = new List<PtypeStockDto>();
            List<BuyBillInputDetail> details = input.Details;
            // GenerateBuyBillToNum chooses how purchase quantities are sized against stock. 0
            // keeps the ordered quantities. 1 nets against book stock in the line's own warehouse.
            // 2 nets against book stock across all warehouses (no KID in the lookup). 3 and 4 work
            // from virtual stock per warehouse and across all warehouses. Any other value keeps
            // the quantities.
            switch (UserConfigSetting.GenerateBuyBillToNum)
            {
                case 0:
                    break;
                case 1:
                    // Mode 1 asks for stock by product, warehouse, item and goods number, without
                    // dates.
                    stockDtos = appService.MultGoodsStocksQTYAndVirtualStockQtyNotDate(details.Select(
                        a =>
                        {
                            PtypeStockDto temp = new PtypeStockDto();
                            // PID and KID are read with .Value, so every line reaching this mode
                            // must carry both, or the projection throws.
                            temp.PID = a.PID.Value;
                            temp.KID = a.KID.Value;
                            temp.ItemID = a.ItemID??0;
                            temp.GoodsNumber = a.GoodsNumber;
                            return temp;
                        }).ToList());
                    for (int i = 0; i < details.Count; i++)
                    {
                        decimal? inputQty = details[i].Qty;
                        // The first stock row that matches product, warehouse, item and goods
                        // number is used.
                        PtypeStockDto stock = stockDtos.Where(b => b.PID == details[i].PID && b.KID == details[i].KID && b.ItemID == details[i].ItemID && b.GoodsNumber == details[i].GoodsNumber).FirstOrDefault();
                        // For example, Qty 10 with book stock 4 leaves 6 to buy. With stock 12 the
                        // result is -2, and the line is dropped.
                        decimal? qty = details[i].Qty - stock.AccountQTY;
                        if (qty > 0)
                        {
                            details[i].Qty = qty;
                            // The main-unit quantity is recomputed from the new base quantity. For
                            // example, Qty 24 with Rate 12 gives MQty 2, rounded by ToQty.
                            details[i].MQty = (details[i].Qty / details[i].Rate).ToQty();
                            // The float-unit quantity is only derived when a float rate is set,
                            // which avoids dividing by zero.
                            if (details[i].FloatUnitRate > 0)
                            {
                                details[i].FloatQty = (details[i].Qty / details[i].FloatUnitRate).ToQty();
                            }
                        }
                        else
                        {
                            // Removing the line and stepping the index back keeps the loop on the
                            // element that slid into slot i, so no line is skipped.
                            details.RemoveAt(i);
                            i--;
                        }

                        // The fetched stock row is shared by every detail line with the same
                        // product, warehouse, item and goods number. Reducing it here makes later
                        // lines see only what earlier lines left. For example, with stock 10, a
                        // line for 6 is dropped (6 - 10 < 0) and leaves stock 4. A following line
                        // for 7 then buys 3 and leaves stock 0. The reduction uses the original
                        // line quantity, not the trimmed one.
                        stock.AccountQTY = stock.AccountQTY - inputQty < 0 ? 0 : stock.AccountQTY - inputQty;


                    }
                    break;
                case 2:
                    stockDtos = appService.MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate(details.Select(
                        a =>
                        {
                            PtypeStockDto temp = new PtypeStockDto();
                            temp.PID = a.PID.Value;
                            temp.ItemID = a.ItemID ?? 0;
                            temp.GoodsNumber = a.GoodsNumber;
                            return temp;
                        }).ToList());
                    for (int i = 0; i < details.Count; i++)
                    {
                        decimal? inputQty = details[i].Qty;
                        PtypeStockDto stock = stockDtos.Where(b => b.PID == details[i].PID && b.ItemID == details[i].ItemID && b.GoodsNumber == details[i].GoodsNumber).FirstOrDefault();
                        decimal? qty = details[i].Qty - stock.AccountQTY;
                        if (qty > 0)
                        {
                            details[i].Qty = qty;
                            details[i].MQty = (details[i].Qty / details[i].Rate).ToQty();
                            if (details[i].FloatUnitRate > 0)
                            {
                                details[i].FloatQty = (details[i].Qty / details[i].FloatUnitRate).ToQty();
                            }
                        }
                        else
                        {
                            details.RemoveAt(i);
                            i--;
                        }

                        stock.AccountQTY = stock.AccountQTY - inputQty < 0 ? 0 : stock.AccountQTY - inputQty;


                    }
                    break;
                case 3:
                    // Modes 3 and 4 use the same lookups as modes 1 and 2 but work on
                    // VirtualStockQTY.
                    stockDtos = appService.MultGoodsStocksQTYAndVirtualStockQtyNotDate(details.Select(
                        a =>
                        {
                            PtypeStockDto temp = new PtypeStockDto();
                            temp.PID = a.PID.Value;
                            temp.KID = a.KID.Value;
                            temp.ItemID = a.ItemID ?? 0;
                            temp.GoodsNumber = a.GoodsNumber;
                            return temp;
                        }).ToList());
                    for (int i = 0; i < details.Count; i++)
                    {
                        decimal? inputQty = details[i].Qty;
                        PtypeStockDto stock = stockDtos.Where(b => b.PID == details[i].PID && b.KID == details[i].KID && b.ItemID == details[i].ItemID && b.GoodsNumber == details[i].GoodsNumber).FirstOrDefault();
                        decimal? qty = details[i].Qty - (stock.VirtualStockQTY + details[i].Qty);
                        if (qty > 0)
                        {
                            details[i].Qty = qty;
                            details[i].MQty = (details[i].Qty / details[i].Rate).ToQty();
                            if (details[i].FloatUnitRate > 0)
                            {
                                details[i].FloatQty = (details[i].Qty / details[i].FloatUnitRate).ToQty();
                            }
                        }
                        else
                        {
                            details.RemoveAt(i);
                            i--;
                        }
                        // Virtual stock is reduced by the original line quantity and floored at 0;
                        // for example, 5 minus 8 gives 0.
                        stock.VirtualStockQTY = (stock.VirtualStockQTY - inputQty) < 0 ? 0 : (stock.VirtualStockQTY - inputQty);
                    }
                    break;
                case 4:
                    stockDtos = appService.MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate(details.Select(
                        a =>
                        {
                            PtypeStockDto temp = new PtypeStockDto();
                            temp.PID = a.PID.Value;
                            temp.ItemID = a.ItemID ?? 0;
                            temp.GoodsNumber = a.GoodsNumber;
                            return temp;
                        }).ToList());
                    for (int i = 0; i < details.Count; i++)
                    {
                        decimal? inputQty = details[i].Qty;
                        PtypeStockDto stock = stockDtos.Where(b => b.PID == details[i].PID && b.ItemID == details[i].ItemID && b.GoodsNumber == details[i].GoodsNumber).FirstOrDefault();
                        decimal? qty = details[i].Qty - (stock.VirtualStockQTY + details[i].Qty);
                        if (qty > 0)
                        {
                            details[i].Qty = qty;
                            details[i].MQty = (details[i].Qty / details[i].Rate).ToQty();
                            if (details[i].FloatUnitRate > 0)
                            {
                                details[i].FloatQty = (details[i].Qty / details[i].FloatUnitRate).ToQty();
                            }
                        }
                        else
                        {
                            details.RemoveAt(i);
                            i--;
                        }
                        stock.VirtualStockQTY = (stock.VirtualStockQTY - inputQty) < 0 ? 0 : (stock.VirtualStockQTY - inputQty);
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Trims input.Details in place, and GenerateSaleBill checks the result for remaining
        /// lines.
        /// </summary>
        private void SaleOrderBillGenerateDealWithQty(SaleBillInput input)
        {
            List<PtypeStockDto> stockDtos = new List<PtypeStockDto>();
            List<SaleInputDetail> entry = input.Details;
            // ByQtyOption 1 limits each generated delivery line to book stock. Any other value
            // keeps the order quantities unchanged.
            switch (UserConfigSetting.ByQtyOption)
            {
                case 0:
                    break;
                case 1:
                    // The lookup sends KID, ItemId, GoodsNumber and both dates, but no CargoID.
                    stockDtos = appService.MultGoodsStocksQTYAndVirtualStockQtyNotCargoID(entry.Select(
                        a =>
                        {
                            PtypeStockDto temp = new PtypeStockDto();
                            temp.PID = a.PID.Value;
                            temp.KID = a.KID.Value;
                            temp.ItemID = a.ItemId??0;
                            temp.GoodsNumber = a.GoodsNumber;
                            temp.ProduceDate = a.ProduceDate;
                            temp.ValidDate = a.ValidDate;
                            return temp;
                        }).ToList());
                    for (int i = 0; i < entry.Count; i++)
                    {
                        // Lines in warehouses that allow negative stock, and service lines, keep
                        // their full quantity and are never trimmed or dropped.
                        if (appService.GetStockAllowNegativeStock(entry[i].KID??0) || entry[i].IsService)
                        {
                            continue;
                        }
                        // The stock match also includes produce and valid dates, because this
                        // lookup keeps them, unlike the purchase lookups.
                        PtypeStockDto stock = stockDtos.Where(b => b.PID == entry[i].PID && b.KID == entry[i].KID && b.ItemID == entry[i].ItemId && b.GoodsNumber == entry[i].GoodsNumber && b.ProduceDate == entry[i].ProduceDate && b.ValidDate == entry[i].ValidDate).FirstOrDefault();
                        // The remaining quantity to deliver is ordered minus reached, plus
                        // returned, minus referenced. For example, Qty 10, ReachQty 3, BackQty 1
                        // and ReferQty 2 give 6.
                        decimal? remainQty = entry[i].Qty - entry[i].ReachQty + entry[i].BackQty - entry[i].ReferQty;
                        decimal? accountQty = stock.AccountQTY - remainQty;
                        //如果账面库存或订单剩余数量不大于0，则不生成该商品行
                        if (stock.AccountQTY <= 0 || remainQty <= 0)
                        {
                            entry.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            // When stock cannot cover the remainder, the line is capped at stock.
                            // For example, stock 4 against remainder 6 gives accountQty -2, so Qty
                            // becomes 4. Otherwise the line takes the full remainder of 6.
                            if (accountQty < 0)
                            {
                                entry[i].Qty = stock.AccountQTY;
                                // MQty is divided by MUnitRate, the rate field of the delivery
                                // line.
                                entry[i].MQty = (entry[i].Qty / entry[i].MUnitRate).ToQty();
                                if (entry[i].FloatUnitRate > 0)
                                {
                                    entry[i].FloatQty = (entry[i].Qty / entry[i].FloatUnitRate).ToQty();
                                }
                            }
                            else
                            {
                                // The same four fields as remainQty are used here, so the line
                                // takes exactly the remainder.
                                entry[i].Qty = entry[i].Qty - entry[i].ReachQty + entry[i].BackQty - entry[i].ReferQty;
                                entry[i].MQty = (entry[i].Qty / entry[i].MUnitRate).ToQty();
                                if (entry[i].FloatUnitRate > 0)
                                {
                                    entry[i].FloatQty = (entry[i].Qty / entry[i].FloatUnitRate).ToQty();
                                }
                            }
                        }
                    }

                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Same sizing as the BuyBillInput overload, but for purchase-order lines. KID is assigned
        /// directly here, so only PID is read with .Value.
        /// </summary>
        private void BuyOrderBillGenerateDealWithQty(BuyOrderBillInput input)
        {
            List<PtypeStockDto> stockDtos = new List<PtypeStockDto>();
            List<BuyOrderInputDetail> details = input.Details;
            switch (UserConfigSetting.GenerateBuyBillToNum)
            {
                case 0:
                    break;
                case 1:
                    stockDtos = appService.MultGoodsStocksQTYAndVirtualStockQtyNotDate(details.Select(
                        a =>
                        {
                            PtypeStockDto temp = new PtypeStockDto();
                            temp.PID = a.PID.Value;
                            temp.KID = a.KID;
                            temp.ItemID = a.ItemID ?? 0;
                            temp.GoodsNumber = a.GoodsNumber;
                            return temp;
                        }).ToList());
                    for (int i = 0; i < details.Count; i++)
                    {
                        decimal? inputQty = details[i].Qty;
                        PtypeStockDto stock = stockDtos.Where(b => b.PID == details[i].PID && b.KID == details[i].KID && b.ItemID == details[i].ItemID && b.GoodsNumber == details[i].GoodsNumber).FirstOrDefault();
                        decimal? qty = details[i].Qty - stock.AccountQTY;
                        if (qty > 0)
                        {
                            details[i].Qty = qty;
                            details[i].MQty = (details[i].Qty / details[i].Rate).ToQty();
                            if (details[i].FloatUnitRate > 0)
                            {
                                details[i].FloatQty = (details[i].Qty / details[i].FloatUnitRate).ToQty();
                            }
                        }
                        else
                        {
                            details.RemoveAt(i);
                            i--;
                        }

                        // For example, with stock 10 a line for 4 is dropped and leaves stock 6
                        // for the next matching line.
                        stock.AccountQTY = stock.AccountQTY - inputQty < 0 ? 0 : stock.AccountQTY - inputQty;
                    }
                    break;
                case 2:
                    stockDtos = appService.MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate(details.Select(
                        a =>
                        {
                            PtypeStockDto temp = new PtypeStockDto();
                            temp.PID = a.PID.Value;
                            temp.ItemID = a.ItemID ?? 0;
                            temp.GoodsNumber = a.GoodsNumber;
                            return temp;
                        }).ToList());
                    for (int i = 0; i < details.Count; i++)
                    {
                        decimal? inputQty = details[i].Qty;
                        PtypeStockDto stock = stockDtos.Where(b => b.PID == details[i].PID && b.ItemID == details[i].ItemID && b.GoodsNumber == details[i].GoodsNumber).FirstOrDefault();
                        decimal? qty = details[i].Qty - stock.AccountQTY;
                        if (qty > 0)
                        {
                            details[i].Qty = qty;
                            details[i].MQty = (details[i].Qty / details[i].Rate).ToQty();
                            if (details[i].FloatUnitRate > 0)
                            {
                                details[i].FloatQty = (details[i].Qty / details[i].FloatUnitRate).ToQty();
                            }
                        }
                        else
                        {
                            details.RemoveAt(i);
                            i--;
                        }

                        stock.AccountQTY = stock.AccountQTY - inputQty < 0 ? 0 : stock.AccountQTY - inputQty;
                    }
                    break;
                case 3:
                    stockDtos = appService.MultGoodsStocksQTYAndVirtualStockQtyNotDate(details.Select(
                        a =>
                        {
                            PtypeStockDto temp = new PtypeStockDto();
                            temp.PID = a.PID.Value;
                            temp.KID = a.KID;
                            temp.ItemID = a.ItemID ?? 0;
                            temp.GoodsNumber = a.GoodsNumber;
                            return temp;
                        }).ToList());
                    for (int i = 0; i < details.Count; i++)
                    {
                        decimal? inputQty = details[i].Qty;
                        PtypeStockDto stock = stockDtos.Where(b => b.PID == details[i].PID && b.KID == details[i].KID && b.ItemID == details[i].ItemID && b.GoodsNumber == details[i].GoodsNumber).FirstOrDefault();
                        decimal? qty = details[i].Qty - (stock.VirtualStockQTY + details[i].Qty);
                        if (qty > 0)
                        {
                            details[i].Qty = qty;
                            details[i].MQty = (details[i].Qty / details[i].Rate).ToQty();
                            if (details[i].FloatUnitRate > 0)
                            {
                                details[i].FloatQty = (details[i].Qty / details[i].FloatUnitRate).ToQty();
                            }
                        }
                        else
                        {
                            details.RemoveAt(i);
                            i--;
                        }
                        stock.VirtualStockQTY = (stock.VirtualStockQTY - inputQty) < 0 ? 0 : (stock.VirtualStockQTY - inputQty);
                    }
                    break;
                case 4:
                    stockDtos = appService.MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate(details.Select(
                        a =>
                        {
                            PtypeStockDto temp = new PtypeStockDto();
                            temp.PID = a.PID.Value;
                            temp.ItemID = a.ItemID ?? 0;
                            temp.GoodsNumber = a.GoodsNumber;
                            return temp;
                        }).ToList());
                    for (int i = 0; i < details.Count; i++)
                    {
                        decimal? inputQty = details[i].Qty;
                        PtypeStockDto stock = stockDtos.Where(b => b.PID == details[i].PID && b.ItemID == details[i].ItemID && b.GoodsNumber == details[i].GoodsNumber).FirstOrDefault();
                        decimal? qty = details[i].Qty - (stock.VirtualStockQTY + details[i].Qty);
                        if (qty > 0)
                        {
                            details[i].Qty = qty;
                            details[i].MQty = (details[i].Qty / details[i].Rate).ToQty();
                            if (details[i].FloatUnitRate > 0)
                            {
                                details[i].FloatQty = (details[i].Qty / details[i].FloatUnitRate).ToQty();
                            }
                        }
                        else
                        {
                            details.RemoveAt(i);
                            i--;
                        }
                        stock.VirtualStockQTY = (stock.VirtualStockQTY - inputQty) < 0 ? 0 : (stock.VirtualStockQTY - inputQty);
                    }
                    break;
                default:
                    break;
            }

        }
        #endregion
    }
}
