/*
 * Generates and processes receipt bills. For batch generation, selected source documents are
 * filtered by type, and the account and today's date are checked. The source rows are then read,
 * grouped by BID, DealBID and CID, and paged into receipts; each receipt gets a header built from
 * a source row and a bill code built from looked-up names. Each page is saved through the domain
 * service with an operation log, then either submitted for audit or posted, depending on the
 * user's settings. The single-bill operations (Save, Pass, PassReBalance, DeleteProcess and
 * Auditing) each run PrepareData on the input before mapping it to an entity and handing it to the
 * domain service, and they turn exceptions into result outputs. LoadBill and LoadOrder read bills
 * back, adding balances, user-defined fields and sales-order account lines.
 */
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Entitys.GatheringBill;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using GetBillCodeEntity = TelriDor.Web.BillPublicService.BillCodes.GetBillCodeEntity;


namespace TelriDor.Web.CoreModules.Application.Arap.GatheringBill
{
    /// <summary>
    /// Castle attaches ParameterValidationInterceptor to this type, so calls on a
    /// container-resolved instance pass through it before the method body runs; several methods
    /// below carry [IgnoreValidation].
    /// </summary>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class GatheringBillAppService : BillBaseAppProvider, IGatheringBillAppService, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// Used only by LoadOrder, which opens its own context from it; the other paths use the
        /// base Configuration.DBFactory or the factory resolved inside genBillCode.
        /// </summary>
        private IDbContextFactory _dbConnectionFacotry;
        /// <summary>
        /// Taken from Configuration.Maper in the constructor, so the base constructor must have set
        /// Configuration first. It maps inputs to entities in the single-bill operations and the
        /// domain bill to GatheringBillOutput in LoadBill.
        /// </summary>
        private readonly ICreateMapper mapper;

        /// <summary>
        /// Supplies the BillCodeManager for genBillCode and the user-defined binders for Auditing.
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// Read only in LoadBill, which asks it for the customer's receivable and prepaid balances.
        /// </summary>
        protected IPublicAppService appService;


        /// <summary>
        /// 获取单据领域服务
        /// </summary>
        public IGatheringBillDomainService GatheringBillDomainService { get; }

        /// <summary>
        /// 根据单据选择器快速生成单据时，支持的单据
        /// </summary>
        private const string gatheringSourcebill = "11,45,160,115,116,93,36,181,312,450";

        /// <summary>
        /// 单据计算对象
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// The base constructor runs first, so Configuration, Logger and the other inherited
        /// members are ready before the body resolves the services below from IocManager.
        /// </summary>
        public GatheringBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            // Every later mapping call in Save, Pass, PassReBalance, DeleteProcess and LoadBill
            // goes through this field.
            mapper = Configuration.Maper;

            // A container resolve; the instance lives as long as this service.
            appService = IocManager.Resolve<IPublicAppService>();
            _dbConnectionFacotry = IocManager.Resolve<IDbContextFactory>();

            // The domain service does the actual saving, posting, loading and querying; this class
            // only prepares data and shapes results around it.
            GatheringBillDomainService = IocManager.Resolve<IGatheringBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();

            // Built last because it takes Logger, defineManager, the DB factory and session, which
            // come from the base class.
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
        }

        /// <summary>
        /// 检查收款生单相关单据
        /// </summary>
        /// <param name="sourceItem"></param>
        /// <returns></returns>
        [IgnoreValidation]
        private CreateBillResultOutput gatheringGenCheck(GatheringToSourceBillEntity sourceItem)
        {
            // Any nonzero Redword marks the source as already red-reversed, and such a source is
            // never settled again.
            if (sourceItem.Redword != 0)
            {
                // Error fills the message, the source bill code and an empty target code on the
                // output.
                var errorOutput = new CreateBillResultOutput();
                errorOutput.Error(string.Format("单据编号【{0}】已被红冲", sourceItem.BillCode), sourceItem.BillCode, "");
                return errorOutput;
            }

            // Null means the row may be settled; batchDetailsSaveCore treats any non-null result
            // as a reason to skip the row.
            return null;
        }

        /// <summary>
        /// 将源单据转换为收款单结算明细
        /// </summary>
        /// <param name="sourceBillEntity"></param>
        /// <param name="pageCount"></param>
        /// <returns></returns>
        private CompleteTotalByBillEntity batchGatheringDetails(GatheringToSourceBillEntity sourceBillEntity, int pageCount)
        {
            // Builds one settlement row that links the receipt to one source bill.
            // MoneyBillNumberID is 0 here because the receipt has not been saved yet, and its
            // header still carries -1.
            var Details = new CompleteTotalByBillEntity();
            Details.MoneyBillNumberID = 0;
            Details.GoodsBillNumberID = sourceBillEntity.BillNumberID;
            Details.GoodsBillID = sourceBillEntity.ID;
            Details.BillType = sourceBillEntity.BillType;
            // The whole outstanding amount is settled: a source with 300 outstanding, in both base
            // and foreign terms, gives CompleteTotal 300, and NCompleteTotal and NUnCompletetotal
            // both get the same foreign outstanding figure.
            Details.CompleteTotal = sourceBillEntity.UnTotalMoney;
            Details.NCompleteTotal = sourceBillEntity.UnNTotalMoney;
            Details.NUnCompletetotal = sourceBillEntity.UnNTotalMoney;
            // The page position becomes both ShowOrder and __RowIndex, so the rows of each receipt
            // are numbered 0, 1, 2 … and start again after each flush.
            Details.ShowOrder = pageCount;
            Details.__RowIndex = pageCount;
            // ID and GoodsBillID both take the source row's ID.
            Details.ID = sourceBillEntity.ID;
            Details.Draft = true;
            Details.EID = sourceBillEntity.SourceEID;//此处保存的不是单据的部门ID，而是原始单据分录的ID
            Details.RedWord = 0;
            // Rate and CID come from each source row, not from the receipt header.
            Details.Rate = sourceBillEntity.Rate;
            Details.CID = sourceBillEntity.CID;
            Details.BFullName = string.Empty;
            // DealBID on the row takes the source's BID; the names are left empty and are not
            // looked up here.
            Details.DealBID = sourceBillEntity.BID;
            Details.DealBName = string.Empty;

            return Details;
        }

        /// <summary>
        /// Turns one customer/currency group of source documents into one or more receipts, each
        /// holding at most GridCount settlement rows. Rows that fail the red-reversal check are
        /// reported and skipped, and they do not count toward the page size. Rows left over after
        /// the last full page stay on entity so the caller can save them.
        /// </summary>
        private void batchDetailsSaveCore(int AID,
                                          int IsPost,
                                          int GridCount,
                                          IDbContext dbContext,
                                          IList<GatheringToSourceBillEntity> dataSource,
                                          ref GatheringBillEntity entity,
                                          ref IList<CreateBillResultOutput> resultList,
                                          Func<GatheringToSourceBillEntity, GatheringBillEntity> RefreshBillIndexAction = null)
        {
            // pageCount counts only the rows accepted into the current receipt, and the flush test
            // below compares it with GridCount.
            int pageCount = 0;
            decimal generatedTotal = 0;
            decimal generatedNTotal = 0;

            // Rows are taken in the order QueryGatheringSourceBill returned them, so that order
            // decides which rows share a receipt.
            foreach (var item in dataSource)
            {
                // A rejected row adds one error entry and does not advance pageCount, so it takes
                // no slot on the page.
                CreateBillResultOutput errorResult = null;
                //检查单据是否已被红冲
                errorResult = gatheringGenCheck(item);
                if (errorResult != null)
                {
                    resultList.Add(errorResult);
                    continue;
                }

                // pageCount is read before the increment below, so the first accepted row of a
                // page gets position 0.
                var bom = batchGatheringDetails(item, pageCount);

                entity.BillDetails.Add(bom);

                generatedTotal += item.UnTotalMoney;
                generatedNTotal += item.UnNTotalMoney;

                // Example: with GridCount 3 and rows A, B and C all accepted, pageCount reaches 3
                // on C and the page flushes right after C is added.
                pageCount++;

                // GridCount is the page size for one receipt: every GridCount accepted source rows
                // are saved as one receipt. When GridCount is zero or negative, every accepted row
                // flushes at once.
                if (pageCount >= GridCount)
                {
                    // The totals are recomputed from the settlement rows, not taken from the
                    // running generatedTotal counters. For example, rows of 100 and 50 give Total
                    // 150.
                    if (entity.BillDetails.Count > 0)
                    {
                        // Each receipt gets a single account line under AID that carries the whole
                        // amount of the page.
                        var Details = new GatheringBillDetailEntity();
                        Details.AID = AID;
                        Details.Total = entity.BillDetails.Sum(it => it.CompleteTotal);
                        Details.NTotal = entity.BillDetails.Sum(it => it.NCompleteTotal);
                        Details.Remarks = string.Empty;
                        Details.RedWord = 0;
                        Details.ShowOrder = 0;

                        // These overwrite the first-row amounts that batchGenGatheringIndex put on
                        // the header, so the saved header matches the settlement rows.
                        entity.TotalMoney = Details.Total;
                        entity.NTotalMoney = Details.NTotal;
                        entity.Details.Add(Details);
                    }

                    // Saving goes through the domain service; the dbContext parameter of this
                    // method is not used.
                    var saveResult = batchSaveCore(entity);

                    // An error, a confirmation or an exception counts as failure. A bill that waits
                    // for audit is reported as generated, and only a plain success goes on to auto-pass.
                    if (saveResult.Type == MsgType.WithError || saveResult.Type == MsgType.WithBillConfirm || saveResult.Type == MsgType.Exception)
                    {
                        // The message names item, the row that completed the page, and not the
                        // first row of the page. With rows A, B and C, a failed save reports C's
                        // bill code.
                        resultList.Add(new CreateBillResultOutput()
                        {
                            Code = "ERROR",
                            Msg = string.Format("单据编号【{0}】未生成单据，原因是：{1}", item.BillCode, saveResult.Message),
                            SourceBillCode = item.BillCode,
                            TargetBillCode = ""
                        });

                        Logger.Info("自动收款生单失败");
                    }
                    else if (saveResult.Type == MsgType.WithAuditConfirm)
                    {
                        // A bill that waits for audit is reported with its new code, and no
                        // auto-pass is tried for it.
                        resultList.Add(new CreateBillResultOutput()
                        {
                            Code = "SUCESS",
                            Msg = string.Format("单据编号【{0}】等已生成收款单编号: {1}", item.BillCode, entity.BillCode),
                            SourceBillCode = item.BillCode,
                            TargetBillCode = entity.BillCode
                        });
                    }

                    // A result type that none of these checks names adds no entry to resultList.
                    if (saveResult.Type == MsgType.WithOk)
                    {

                        // AutoPassAfterCreate adds exactly one entry in each of its branches, so a
                        // WithOk save is reported once.
                        AutoPassAfterCreate(AID, IsPost, entity, item.BillCode, ref resultList);
                    }


                    // The copy is overwritten a few lines below by the callback result, so the
                    // bill that was just saved is not carried forward; only the callback decides
                    // what the next page's header is.
                    var newEntity = Configuration.Maper.Map<GatheringBillEntity, GatheringBillEntity>(entity, expression =>
                    {
                        // The nested map copies the account lines along with the header.
                        expression.CreateMap<GatheringBillDetailEntity, GatheringBillDetailEntity>();
                    });

                    // Both lists are cleared on the saved entity after the save and the copy, so
                    // nothing from the saved page stays on it.
                    entity.Details.Clear();
                    entity.BillDetails.Clear();

                    // The counters start again for the next page before the overflowing item is
                    // counted into them below.
                    pageCount = 0;
                    generatedTotal = 0;
                    generatedNTotal = 0;

                    // After a full page is saved, the item that triggered the flush is counted
                    // into the next bill's running totals, but it is not added to that bill's
                    // BillDetails, so the next page starts with a count of one and no settlement
                    // row for this item.
                    newEntity = RefreshBillIndexAction?.Invoke(item);
                    pageCount++;
                    generatedTotal += item.UnTotalMoney;
                    generatedNTotal += item.UnNTotalMoney;
                    // When no callback is supplied, entity becomes null here, and the next source
                    // row fails when it is added to entity.BillDetails.
                    entity = newEntity;
                }
            }
        }


        /// <summary>
        /// Saves one generated receipt and writes a draft Save operation log whenever the result is
        /// not Error, which includes Warn, Failed and Exception.
        /// </summary>
        private BillHandleResult batchSaveCore(GatheringBillEntity entity)
        {
            // Only the domain service decides success; this method adds logging around its result.
            BillHandleResult result = GatheringBillDomainService.Save(entity);

            // The log uses the number from the save result, not entity.BillNumberId, which
            // batchGenGatheringIndex sets to -1.
            long billNumberID = result.BillNumberid;

            // Batch saves are always logged as Add with draft set to true.
            BillOperationType logType = BillOperationType.Add;
            if (result.Type != MsgType.WithError)
            {
                InsertLog(entity, billNumberID, logType, true);
            }

            // Message and state are written at Info level whatever the outcome, including errors.
            Logger.Info(result.Message);

            Logger.Info(result.State.ToString());



            return result;
        }


        /// <summary>
        /// Copies the header fields into a HashObject keyed by lower-case names, adds the operation
        /// type, the session's EID, the draft flag and the caller's IP, and passes it to
        /// LogWrite.BillOperation. It is called with draft true after a batch save and draft false
        /// after a successful auto-pass.
        /// </summary>
        private void InsertLog(GatheringBillEntity entity, long billNumberID, BillOperationType logType, bool draft)
        {
            var hashObject = new HashObject();
            hashObject.Add("billnumberid", billNumberID);
            hashObject.Add("billtype", entity.BillType);
            hashObject.Add("billcode", entity.BillCode);
            hashObject.Add("billdate", entity.BillDate);
            hashObject.Add("dealbid", entity.DealBID);
            hashObject.Add("bid", entity.BID);
            hashObject.Add("eid", entity.EID);
            hashObject.Add("did", entity.DID);
            hashObject.Add("ntotalmoney", entity.NTotalMoney);
            hashObject.Add("operationtype", logType);
            hashObject.Add("operateeid", SessionManager.EID);
            hashObject.Add("draft", draft);
            hashObject.Add("ip", BillOperationLogHandler.GetIP());
            LogWrite.BillOperation(hashObject);
        }



        /// <summary>
        /// Builds a draft receipt header from the first source row of a page. A positive EID or DID
        /// argument wins. Otherwise non-admin users get their own employee and department, and
        /// admins get 0.
        /// </summary>
        private GatheringBillEntity batchGenGatheringIndex(GatheringToSourceBillEntity sourceBillEntity,
                                                            LoginUserInfoEntity loginInfo, int EID,
                                                            int DID)
        {
            // BillNumberId starts at -1; batchSaveCore takes the saved number from the save result
            // instead of this field.
            var entity = new GatheringBillEntity();
            entity.BillNumberId = -1;
            // Today's date is formatted with FormatCN, converted to a date with DateTime.MinValue
            // as the fallback, and stored as a string; BillTime below is built from this string.
            entity.BillDate = DateTimeExtensions.FormatCN(DateTime.Now).ConverterDate(DateTime.MinValue).ToString();
            entity.BillType = BillType.GATHERING_VCHTYPE;
            // BID and DealBID both come from the source row, so they are shared by all receipts
            // built from rows of the same group.
            entity.BID = sourceBillEntity.BID;
            entity.DealBID = sourceBillEntity.DealBID;
            entity.Rate = sourceBillEntity.Rate;
            // When EID is given but DID is not, a non-admin user still gets the login department
            // from the DID branch below.
            if (EID > 0)
            {
                entity.EID = EID;
            }
            else
            {
                if (!SessionManager.IsAdmin)
                {
                    entity.EID = SessionManager.EID;
                    entity.DID = loginInfo.DID;
                }
                else
                {
                    // An admin with no EID argument gets EID 0. The DID set here is replaced again
                    // in the DID branch below.
                    entity.EID = 0;
                    entity.DID = 0;
                }
            }
            // Example: a non-admin user with EID 0 and DID 5 gets the session EID, then the login
            // department, and then DID 5 replaces it.
            if (DID > 0)
            {
                entity.DID = DID;
            }
            else
            {
                if (!SessionManager.IsAdmin)
                {
                    entity.DID = loginInfo.DID;
                }
                else
                {
                    entity.DID = 0;
                }
            }
            entity.Comment = "由单据结算分析批量生成";
            // Maker is the session user id, and the maker name for the bill code is read from the
            // same session in genBillCode.
            entity.Maker = Configuration.Session.UserId;
            // These first-row amounts are placeholders; batchDetailsSaveCore and the remainder
            // save replace them with page sums.
            entity.TotalMoney = sourceBillEntity.UnTotalMoney;
            entity.NTotalMoney = sourceBillEntity.UnNTotalMoney;
            // SID comes from the login info, and the bill code lookup reads it from this header.
            entity.SID = loginInfo.SID;
            entity.CID = sourceBillEntity.CID;
            entity.Rate = sourceBillEntity.Rate;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            // ImportType -788 tags receipts made by this batch path.
            entity.ImportType = -788;
            // The bill code is generated last because it reads EID, DID, DealBID, BillDate and
            // SID, which are all set above.
            entity.BillCode = genBillCode(sourceBillEntity, entity);

            // Empty lists that batchDetailsSaveCore fills; without them the first Add on
            // BillDetails would fail.
            entity.BillDetails = new List<CompleteTotalByBillEntity>();
            entity.Details = new List<GatheringBillDetailEntity>();
            entity.Explain = string.Empty;
            entity.SettleStyle = 1;
            // New headers start as OriginalDraft, and the user-defined parts are empty objects and
            // are not copied from the source.
            entity.IfAudit = IfAuditStatus.OriginalDraft;
            entity.UserDefineIndex = new UserDefineBillIndexEntity();
            entity.UserDefineDetail = new List<UserDefineBillDetailEntity>();
            return entity;
        }

        /// <summary>
        /// 生成单据编码
        /// </summary>
        /// <param name="gatheringEntity"></param>
        private string genBillCode(GatheringToSourceBillEntity sourceBill, GatheringBillEntity gatheringEntity)
        {
            // Each name is looked up only when its ID is non-zero, and each lookup opens and
            // disposes its own context. An admin header with EID 0 and DID 0 passes empty employee
            // and department names.
            string sql = "SELECT ISNULL(FullName,'''') FullName FROM Bas_Employee WHERE EID=@eid";
            var efullname = string.Empty;
            var dfullname = string.Empty;
            var dealBfullname = string.Empty;
            if (gatheringEntity.EID != 0)
            {
                using (IDbContext db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var paras = new SqlDbParameters();
                    paras.Add("@eid", gatheringEntity.EID);
                    efullname = db.ExecuteScalar<string>(sql, paras);
                }
            }
            // The same sql variable is reused for the counterparty lookup, keyed on the header's
            // DealBID.
            sql = "SELECT ISNULL(FullName,'''') FullName FROM Bas_BType WHERE BID=@DealBID";
            if (gatheringEntity.DealBID != 0)
            {
                using (IDbContext db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var paras = new SqlDbParameters();
                    paras.Add("@DealBID", gatheringEntity.DealBID);
                    dealBfullname = db.ExecuteScalar<string>(sql, paras);
                }
            }

            // The department lookup is keyed on the header's final DID, after the EID and DID
            // rules in batchGenGatheringIndex.
            sql = "SELECT ISNULL(FullName,'''') FullName FROM Bas_Department WHERE DID=@did";
            if (gatheringEntity.DID != 0)
            {
                using (IDbContext db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var paras = new SqlDbParameters();
                    paras.Add("@did", gatheringEntity.DID);
                    dfullname = db.ExecuteScalar<string>(sql, paras);
                }
            }
            // The looked-up names, bill type, date, SID and session maker name go to
            // BillCodeManager with NeedUpdateCodeSeed true. Each header built, including each
            // next-page header, asks for a new code.
            return billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity()
            {
                BillType = gatheringEntity.BillType,
                EFullName = efullname,
                BillDate = gatheringEntity.BillDate,
                SID = gatheringEntity.SID,
                DFullName = dfullname,
                MakerName = Configuration.Session.UserName(),
                NeedUpdateCodeSeed = true,
                DealBFullName = dealBfullname
            });
        }

        /// <summary>
        /// Public and excluded from validation; the batch paths call it only after a WithOk save.
        /// Auto-pass needs IsPost 1, non-zero EID and DID, a non-empty code, a positive AID and the
        /// LIMIT_GATHERING_PASS right. For example, an admin who gave no EID gets EID 0, so the
        /// receipt is only reported.
        /// </summary>
        [IgnoreValidation]
        public void AutoPassAfterCreate(int AID, int IsPost,
                                        GatheringBillEntity entity, string firstRowBillCode, ref IList<CreateBillResultOutput> reOut)
        {
            //批量生成收款单后立刻审核
            if (IsPost == 1 && entity.EID != 0 && entity.DID != 0
                && entity.BillCode != ""
                 && AID > 0 && LimitSetting.LIMIT_GATHERING_PASS)
            {
                // The mapping covers the header and detail types; the user-defined index and
                // details are copied by hand after mapping.
                var auditconfig = new MapperConfiguration(auditconfigExpression =>
                {
                    auditconfigExpression.CreateMap<GatheringBillEntity, AuditingReasonParams>();
                    auditconfigExpression.CreateMap<GatheringBillDetailEntity, AuditingReasonDetailsParams>();
                });
                AuditingReasonParams auditEntity = auditconfig.CreateMapper().Map<AuditingReasonParams>(entity);
                IBillAuditingProvider billAuditing = FrameWorks.IocInstance.Resolve<IBillAuditingProvider>();

                auditEntity.UserDefineIndex = entity.UserDefineIndex;
                auditEntity.UserDefineDetail = entity.UserDefineDetail;
                // Verify is called first, and its result decides between submitting for audit and
                // posting.
                AuditingVerifyResult verifyResult = billAuditing.Verify(auditEntity);

                // A bill that the audit rules leave unaudited is submitted for audit instead of
                // being posted. A bill that needs no audit is posted straight away.
                if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // A second, identical configuration maps the entity again for
                    // SaveAuditingVerify.
                    var config = new MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<GatheringBillEntity, AuditingReasonParams>();
                        configExpression.CreateMap<GatheringBillDetailEntity, AuditingReasonDetailsParams>();
                    });
                    var okEntity = config.CreateMapper().Map<AuditingReasonParams>(entity);
                    okEntity.UserDefineIndex = entity.UserDefineIndex;
                    okEntity.UserDefineDetail = entity.UserDefineDetail;
                    AuditingVerifyResult AduitResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(okEntity);

                    reOut.Add(new CreateBillResultOutput()
                    {
                        Code = "SUCESS",
                        Msg = string.Format("单据编号【{0}】等已生成收款单编号: {1}", firstRowBillCode, entity.BillCode),
                        SourceBillCode = firstRowBillCode,
                        TargetBillCode = entity.BillCode
                    });
                    // The audit operation is recorded with draft true, using the entity's own
                    // BillNumberId.
                    RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, entity.BillCode, entity.BillDate, entity.DealBID, entity.BID, entity.EID, entity.DID, entity.NTotalMoney, BillOperationType.Auditing, true);


                }
                else
                {

                    // Posting runs on the entity that was just saved, with its settlement and
                    // account lines still attached.
                    var passResult = GatheringBillDomainService.Pass(entity);
                    if (passResult.State == BillHandleState.Success)
                    {
                        // A successful pass is logged as Pass with draft false, through the same
                        // InsertLog used after saving.
                        long billNumberID = entity.BillNumberId;

                        BillOperationType logType = BillOperationType.Pass;

                        reOut.Add(new CreateBillResultOutput()
                        {
                            Code = "SUCESS",
                            Msg = string.Format("单据编号【{0}】等已生成收款单编号: {1}", firstRowBillCode, entity.BillCode) + "，并过账成功！",
                            SourceBillCode = firstRowBillCode,
                            TargetBillCode = entity.BillCode
                        });
                        InsertLog(entity, billNumberID, logType, false);
                    }
                    else
                    {
                        // A failed pass is still reported as SUCESS, because the receipt exists;
                        // the pass message is added after the code.
                        reOut.Add(new CreateBillResultOutput()
                        {
                            Code = "SUCESS",
                            Msg = string.Format("单据编号【{0}】等已生成收款单编号: {1}", firstRowBillCode, entity.BillCode) + " " + string.Format("{0}", passResult.Message),
                            SourceBillCode = firstRowBillCode,
                            TargetBillCode = entity.BillCode
                        });
                    }
                }
            }
            else
            {
                // When any auto-pass condition fails, the saved receipt is reported with its code
                // and left unposted.
                reOut.Add(new CreateBillResultOutput()
                {
                    Code = "SUCESS",
                    Msg = string.Format("单据编号【{0}】等已生成收款单编号: {1}", firstRowBillCode, entity.BillCode),
                    SourceBillCode = firstRowBillCode,
                    TargetBillCode = entity.BillCode
                });
            }
        }

        /// <summary>
        /// 根据收付款对账的单据选择器，批量生成
        /// 收款单
        /// </summary>
        /// <returns></returns>
        [IgnoreValidation]
        public IList<CreateBillResultOutput> BatchGenGatheringBill(int AID, int IsPost, int EID, int DID,
                                                                    int GridCount,
                                                                    IList<BillIDEntity> sourceBill)
        {
            // Entries are added for rejected rows, failed saves, audits and posts, and the list is
            // returned to the caller.
            IList<CreateBillResultOutput> resultList = new List<CreateBillResultOutput>();

            // Only source bill types listed in gatheringSourcebill are kept; every other selected
            // row is dropped without a message.
            var batchSource = sourceBill
                .Where(selector => Array.IndexOf(gatheringSourcebill.Split(','), selector.BillType.ToString()) >= 0).ToList();

            // When no selected row has an allowed type, one error entry is returned and nothing is
            // read or saved.
            if (batchSource == null || batchSource.Count <= 0)
            {
                return (new List<CreateBillResultOutput>()
                {
                    new CreateBillResultOutput()
                    {
                        Code = "ERROR",
                        Msg = "没有符合收款的相关单据!",
                        SourceBillCode = "",
                        TargetBillCode = ""
                    }
                });
            }

            // The login info supplies the SID for the date check and the header, and the
            // department for non-admin headers.
            LoginUserInfoEntity loginInfo = getLoginInfo();

            // This context serves the business checks and the source query; the receipts
            // themselves are saved through the domain service.
            using (var db = base.Configuration.DBFactory.Create())
            {
                // The account must be active and today's date must be allowed for the session's
                // SID before any receipt is created. A failure returns a single error and creates
                // nothing.
                try
                {
                    // CheckAccountActived takes the session tenant, and the date check uses
                    // today's formatted date and the configured bill type.
                    var businessChecker = new CommonDomainValidator(db);
                    businessChecker.CheckAccountActived(SessionManager.TenantId);
                    businessChecker.CheckBillDateWhenStypeIndependentOpen(db,
                        loginInfo.SID, false, DateTimeExtensions.FormatCN(DateTime.Now), false,
                        Configuration.BillType.ToBillType());
                }
                catch (BillHandleResultException ex)
                {
                    // A handled business failure reports its own HandleResult message.
                    resultList.Add(new CreateBillResultOutput()
                    {
                        Code = "ERROR",
                        Msg = String.Format("{0}", ex.HandleResult.Message),
                        SourceBillCode = "",
                        TargetBillCode = ""
                    });
                    return resultList;
                }
                catch (Exception ex)
                {
                    // Any other exception reports only its message and also stops the batch.
                    resultList.Add(new CreateBillResultOutput()
                    {
                        Code = "ERROR",
                        Msg = String.Format("{0}", ex.Message),
                        SourceBillCode = "",
                        TargetBillCode = ""
                    });
                    return resultList;
                }


                // Only the type-filtered IDs are queried, so dropped selections never reach the
                // paging step.
                var sourceBills = GatheringBillDomainService.QueryGatheringSourceBill(db, batchSource);
                //分组处理

                var groups = sourceBills.GroupBy(keyselector => new GatheringToSourceBillIndex()
                {
                    BID = keyselector.BID,
                    DealBID = keyselector.DealBID,
                    CID = keyselector.CID
                });
                // Each group is paged on its own, so a GridCount page never mixes rows from
                // different groups.
                foreach (var group in groups)
                {
                    var batchSourceBills = group.ToList();
                    if (batchSourceBills.Count <= 0)
                    {
                        var errorOutput = new CreateBillResultOutput();
                        errorOutput.Error("请选择需要生成收款单的相关单据", "", "");
                        resultList.Add(errorOutput);
                        return resultList;
                    }

                    // The group's first row builds the first header and is named in the messages
                    // for the remainder save.
                    var firstRow = batchSourceBills[0];
                    // The same EID and DID arguments apply to every header in every group.
                    GatheringBillEntity entity = batchGenGatheringIndex(firstRow, loginInfo, EID, DID);


                    //并将单据信息转换收款单/付款单明细
                    batchDetailsSaveCore(AID, IsPost, GridCount, db, batchSourceBills, ref entity, ref resultList,
                        newFirstRow =>
                        {
                            // This callback also gives the outgoing entity one zero-amount
                            // MultAType line for AID before it builds the header for the next page
                            // from the row that overflowed.
                            var multAType = new List<ATypeDetailEntity>();
                            var moreBType = new ATypeDetailEntity();
                            moreBType.AID = AID;
                            moreBType.TotalInMoney = 0;
                            moreBType.NTotalInMoney = 0;
                            multAType.Add(moreBType);

                            entity.MultAType = multAType;
                            return batchGenGatheringIndex(newFirstRow, loginInfo, EID, DID);
                        });


                    //保存剩余的单据
                    if (entity.BillDetails.Count > 0)
                    {
                        // The last, partial page is totalled in the same way as an in-loop flush:
                        // one AID line whose Total and NTotal are the sums of the settlement rows.
                        var Details = new GatheringBillDetailEntity();
                        Details.AID = AID;
                        Details.Total = entity.BillDetails.Sum(it => it.CompleteTotal);
                        Details.NTotal = entity.BillDetails.Sum(it => it.NCompleteTotal);
                        Details.Remarks = string.Empty;
                        Details.RedWord = 0;
                        Details.ShowOrder = 0;

                        entity.TotalMoney = Details.Total;
                        entity.NTotalMoney = Details.NTotal;
                        entity.Details.Add(Details);


                        // The remainder is saved only when it holds at least one settlement row;
                        // an empty remainder adds no entry.
                        var saveResult = batchSaveCore(entity);

                        // Unlike the in-loop flush, remainder messages name the group's first row.
                        // With rows A to E and GridCount 3, the D–E receipt is reported under A's
                        // code.
                        var firstRowBillCode = firstRow.BillCode;
                        if (saveResult.Type == MsgType.WithError || saveResult.Type == MsgType.WithBillConfirm || saveResult.Type == MsgType.Exception)
                        {
                            resultList.Add(new CreateBillResultOutput()
                            {
                                Code = "ERROR",
                                Msg = string.Format("单据编号【{0}】未生成单据，原因是：{1}", firstRow.BillCode, saveResult.Message),
                                SourceBillCode = firstRow.BillCode,
                                TargetBillCode = ""
                            });
                            // continue moves on to the next group; entries already added for this
                            // group stay in resultList.
                            continue;
                        }

                        if (saveResult.Type == MsgType.WithAuditConfirm)
                        {
                            resultList.Add(new CreateBillResultOutput()
                            {
                                Code = "SUCESS",
                                Msg = string.Format("单据编号【{0}】等已生成收款单编号: {1}", firstRowBillCode, entity.BillCode),
                                SourceBillCode = firstRowBillCode,
                                TargetBillCode = entity.BillCode
                            });
                        }

                        // Only a plain WithOk save goes on to AutoPassAfterCreate, as in the
                        // in-loop flush.
                        if (saveResult.Type == MsgType.WithOk)
                        {
                            AutoPassAfterCreate(AID, IsPost, entity, firstRowBillCode, ref resultList);
                        }
                    }
                }
            }

            // Groups are independent; a failure in one group does not stop the groups after it.
            return resultList;
        }

        /// <summary>
        /// Invalid input returns its own validation result without touching the domain. Otherwise
        /// the optional ValueHandler runs, then PrepareData, so the mapped entity carries the
        /// recalculated totals and comment.
        /// </summary>
        public BillResultOutput Save(GatheringBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();

            try
            {
                if (base.Configuration.ValueHandler != null) base.Configuration.ValueHandler.HandleObject(input);
                PrepareData(input);
                GatheringBillEntity entity = mapper.Map<GatheringBillEntity>(input);
                var result = GatheringBillDomainService.Save(entity);

                // A null domain result is logged and turned into a Failed output instead of being
                // returned.
                if (result != null)
                    return new BillResultOutput(result);

                Logger.Error("单据保存失败，billcode：" + input.BillCode);

                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException carries a ready result, which is passed back as is.
                Logger.Error(input.BillCode, ex);

                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Other exceptions return a generic failure, with the logger's error id added when
                // the logger returned one.
                var errId = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" +
                    (!string.IsNullOrEmpty(errId) ? "异常ID：" + errId : string.Empty));
            }




        }

        /// <summary>
        /// Runs the same validation, ValueHandler and PrepareData steps as Save before choosing
        /// between a plain pass and a compare-then-pass.
        /// </summary>
        public BillResultOutput Pass(GatheringBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                if (base.Configuration.ValueHandler != null) base.Configuration.ValueHandler.HandleObject(input);
                PrepareData(input);
                GatheringBillEntity entity = mapper.Map<GatheringBillEntity>(input);
                BillHandleResult result;
                // When IsAllModify is false, the bill is passed as input. When it is true, the
                // bill is compared with the stored bill, and any difference in the header, the
                // counts or the per-row key amounts marks it as modified.
                if (!input.IsAllModify)
                {
                    result = GatheringBillDomainService.Pass(entity);
                }
                else
                {
                    // LoadBill also reads balances and user-defined data, and FillBillData below
                    // takes Poster, Posttime and BillTime from the same stored bill.
                    var billOutput = LoadBill(input.BillNumberId);
                    bool isModified = false;
                    if (!isModified)
                    {
                        // Example: stored TotalMoney 100 and input TotalMoney 120 set isModified
                        // at once, and the row loops below are skipped.
                        if (billOutput.SettleStyle != input.SettleStyle
                            || billOutput.CID != input.CID
                            || billOutput.BID != input.BID
                            || billOutput.DealBID != input.DealBID
                            || billOutput.TotalMoney != input.TotalMoney
                            || billOutput.NTotalMoney != input.NTotalMoney
                            || billOutput.PreferenceMoney != input.PreferenceMoney
                            || billOutput.NPreferenceMoney != input.NPreferenceMoney)
                            isModified = true;

                        // The counts are compared before the index loops below, so those loops can
                        // read newDetails[i] without going past the end.
                        if (billOutput.Details.Count != input.Details.Count
                            || billOutput.BillDetails.Count != input.BillDetails.Count)
                            isModified = true;
                    }

                    if (!isModified)
                    {
                        var originDetails = billOutput.Details;
                        var newDetails = input.Details;

                        // Rows are compared by position, so swapping two otherwise equal account
                        // lines counts as a change.
                        for (int i = 0; i < originDetails.Count; i++)
                        {
                            if (originDetails[i].AID != newDetails[i].AID
                                || originDetails[i].Total != newDetails[i].Total
                                || originDetails[i].NTotal != newDetails[i].NTotal)
                            {
                                isModified = true;
                                break;
                            }
                        }
                    }

                    if (!isModified)
                    {
                        var originBillDetails = billOutput.BillDetails;
                        var newBillDetails = input.BillDetails;

                        // Settlement rows are compared only on the source number, the money number
                        // and NCompleteTotal.
                        for (int i = 0; i < originBillDetails.Count; i++)
                        {
                            if (originBillDetails[i].GoodsBillNumberID != newBillDetails[i].GoodsBillNumberID
                                || originBillDetails[i].MoneyBillNumberID != newBillDetails[i].MoneyBillNumberID
                                || originBillDetails[i].NCompleteTotal != newBillDetails[i].NCompleteTotal)
                            {
                                isModified = true;
                                break;
                            }
                        }
                    }


                    // An unchanged bill code turns off the code check, so posting keeps the
                    // existing serial number.
                    if (billOutput.BillCode == entity.BillCode) entity.IsCheckBillCode = false;//当单号没有改动情况下，过账不重新产生流水号

                    // FillBillData must run before AllModifyPass, so the entity carries the
                    // reviser, the stored posting fields and possibly the stored time.
                    this.FillBillData(entity, billOutput);
                    result = GatheringBillDomainService.AllModifyPass(entity, isModified);
                }

                if (result != null) return new BillResultOutput(result);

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

                return BillResultOutput.Exception("单据过账失败！" +
                    (!string.IsNullOrEmpty(errId) ? "异常ID：" + errId : string.Empty));
            }
        }

        public GatheringBillOutput LoadBill(long billNumberID)
        {
            // Details keeps a reference to the mapped list, so the edits in the ForEach below
            // change mapBill itself.
            var gatheringBillOutputInfo = GatheringBillDomainService.LoadBill(billNumberID);
            var mapBill = mapper.Map<GatheringBillOutput>(gatheringBillOutputInfo);
            var Details = mapBill.Details;

            // The balances are looked up for the bill's BID, SID and CID under the configured bill
            // type.
            YSYFTotalDto Set = appService.GetBtypeNArapInfo(mapBill.BID, mapBill.SID, mapBill.CID, Configuration.BillType);

            mapBill.NARTotal = Set.NARTotal;//往来单位币折人民币应收余额
            mapBill.NPreARTotal = Set.NPreARTotal;//往来单位币折人民币预收余额

            QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
            // The context is opened only around the index binding and disposed right after it.
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                QueryBillSelectorIndexDto queryBillUserDefineDto = new QueryBillSelectorIndexDto();
                queryBillUserDefineDto.BId = mapBill.BID;
                queryBillUserDefineDto.BillNumberId = mapBill.BillNumberID;
                queryBillUserDefineDto.BillType = mapBill.BillType;
                queryBillUserDefineDto.DealBId = mapBill.DealBID;
                queryBillUserDefineDto.DId = mapBill.DID;
                queryBillUserDefineDto.EId = mapBill.EID;
                // KId is passed as 0 for this bill type.
                queryBillUserDefineDto.KId = 0;
                provider.UserDefineIndexDataBind(queryBillUserDefineDto, mapBill);
            }
            QueryBillUserDefineDetailsDto queryBillDetailsUserDefineDto = new QueryBillUserDefineDetailsDto();
            queryBillDetailsUserDefineDto.BillNumberId = mapBill.BillNumberID;
            queryBillDetailsUserDefineDto.BillType = mapBill.BillType;
            // Detail user-defined data is loaded once and then bound onto each line in the loop.
            var getDetails = provider.GetDetailsData(queryBillDetailsUserDefineDto);
            // The balance charge amount is kept only on account 34 lines and is nulled on all
            // others.
            if (Details.Count > 0)
            {
                Details.ForEach(item =>
                {
                    if (item.AID != 34)
                        item.BalanceChargeMoney = null;
                    provider.SetUserDefineDetailsDataBinder(getDetails, item);
                });

            }
            return mapBill;
        }

        public MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs)
        {
            // An empty or blank ID list returns an empty index without touching the database. The
            // IDs go to f_split as a single comma-separated string, and the custom fields are
            // bound from the first order only.
            var orderBillNumberIds = string.Join(",", orderIDs.BillNumberId);
            if (orderBillNumberIds.IsNullOrWhiteSpace()) return new MoneyBill_LoadOrderIndex();
            // OrderBillType is overwritten with the sales order type whatever the caller sent, and
            // the query filters on it.
            orderIDs.OrderBillType = BillType.SALEORDER_VCHTYPE;

            using (IDbContext dbContext = _dbConnectionFacotry.Create())
            {

                // Example: IDs 5 and 9 become "5,9" for the query, and custom fields come from
                // order 5.
                long orderBillNumberId = orderIDs.BillNumberId.First();
                var resultIndex = new MoneyBill_LoadOrderIndex();
                #region 获取销售订单明细数据，并转换到实体
                var sqlParams = new SqlDbParameters();
                sqlParams.Add("@billnumberid", orderBillNumberIds);
                sqlParams.Add("@BillType", orderIDs.OrderBillType);
                // The LEFT JOINs keep an order with no account lines as one row whose account
                // columns are null; orders of another type are filtered out by the WHERE clause.
                resultIndex.Details = dbContext.Query<MoneyBill_LoadOrderDetails>
                    (@"
                                                                    SELECT m.ID
                                                                                ,idx.BillNumberId AS orderBillNumberId
                                                                                ,idx.Billcode AS OrderBillCode
                                                                                ,idx.Billtype AS orderbilltype
                                                                                , m.AID
                                                                                ,a.UserCode
                                                                                ,a.FullName
                                                                                ,m.TotalInMoney
                                                                                ,m.NTotalInMoney
                                                                    FROM dbo.Bill_OrderIndex idx
                                                                     INNER JOIN (SELECT a FROM dbo.f_split(@billnumberid,',')) ids ON idx.BillNumberId=ids.a
                                                                    LEFT JOIN  Bill_MulAccount m  ON  Idx.BillNumberId=m.BillNumberId AND idx.Billtype=m.BillType
                                                                    LEFT JOIN Ac_Items a ON m.AID=a.AId
                                                                    WHERE idx.BillType=@billtype", sqlParams).ToList();
                #endregion
                var userDefineprovider = new QueryBillUserDefineDataProvider();
                var userDefineQuery = new QueryBillSelectorIndexDto();
                userDefineQuery.BillNumberId = orderBillNumberId;
                userDefineQuery.BillType = orderIDs.OrderBillType;
                userDefineprovider.UserDefineIndexDataBind(userDefineQuery, resultIndex);
                return resultIndex;
            }
        }

        /// <summary>
        /// Same validation, preparation and error handling as Save, but the domain call is
        /// PassReBalance.
        /// </summary>
        public BillResultOutput PassReBalance(GatheringBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                if (base.Configuration.ValueHandler != null) base.Configuration.ValueHandler.HandleObject(input);
                PrepareData(input);
                GatheringBillEntity entity = mapper.Map<GatheringBillEntity>(input);
                BillHandleResult result = GatheringBillDomainService.PassReBalance(entity);
                if (result != null)
                    return new BillResultOutput(result);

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

                return BillResultOutput.Exception("单据过账失败！" +
                    (!string.IsNullOrEmpty(errId) ? "异常ID：" + errId : string.Empty));
            }
        }

        /// <summary>
        /// Same wrapper again around the domain DeleteProcess; it reuses the pass failure messages.
        /// </summary>
        public BillResultOutput DeleteProcess(GatheringBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                if (base.Configuration.ValueHandler != null) base.Configuration.ValueHandler.HandleObject(input);
                PrepareData(input);
                GatheringBillEntity entity = mapper.Map<GatheringBillEntity>(input);
                BillHandleResult result;
                result = GatheringBillDomainService.DeleteProcess(entity);
                if (result != null) return new BillResultOutput(result);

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

                return BillResultOutput.Exception("单据过账失败！" +
                    (!string.IsNullOrEmpty(errId) ? "异常ID：" + errId : string.Empty));
            }
        }

        /// <summary>
        /// Delegates entirely to a new BillAuditRedWord; skipconfirm is passed through unchanged.
        /// </summary>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            return new BillAuditRedWord().RedWord(redWordParamsInput, skipconfirm);
        }

        /// <summary>
        /// The order is fixed: the maker is resolved, then the amounts are recalculated, then the
        /// comment is built from the recalculated NTotalMoney. Details[0] must exist.
        /// </summary>
        private void PrepareData(GatheringBillInput input)
        {
            DealChecke(input);
            CaculateMoney(input);
            // The comment uses the first account line's FullName and the recalculated NTotalMoney
            // formatted by ToTotalDiaplay.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.BFullName, !input.NTotalMoney.HasValue ? String.Empty : input.NTotalMoney.Value.ToTotalDiaplay(), input.CFullName, input.EFullName);
        }
        private string AutoCreateComment(string comment, string fullname, string bfullname, string money, string cfullname, string efullname)
        {
            // An explicit comment always wins. An empty comment is auto-filled only when the user
            // setting allows it and otherwise stays empty.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // The placeholders are the account line name, the counterparty name, the amount,
                // the currency name and the employee name, in that order.
                return string.Format("【{0}】等收到【{1}】款{2}{3}：{4}", fullname, bfullname, money, cfullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else { return string.Empty; }


        }

        private void DealChecke(GatheringBillInput input)
        {
            // With a maker name given, FetchCheckeId resolves both id and name by reference and
            // both overwrite the input. An empty name leaves Maker as sent.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int checkeId = 0;
                string checkeName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref checkeId, ref checkeName);
                input.Maker = checkeId;
                input.MakerName = checkeName;
            }
        }
        /// <summary>
        /// The header totals are rebuilt as the sum of the rounded line amounts; a null line amount
        /// counts as 0. A missing CID or Rate is passed as 0 to the currency conversion.
        /// </summary>
        private void CaculateMoney(GatheringBillInput input)
        {
            // PreferenceMoney is converted from NPreferenceMoney with the CID and Rate, each taken
            // as 0 when null.
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
            input.TotalMoney = 0.00M;
            input.NTotalMoney = 0.00M;
            // Example: account lines of 40 and null give TotalMoney 40, and the null line stays
            // null instead of becoming 0.
            foreach (var item in input.Details)
            {
                if (item.Total != null)
                    item.Total = Convert.ToDecimal(item.Total).ToTotal();
                if (item.NTotal != null)
                    item.NTotal = Convert.ToDecimal(item.NTotal).ToTotal();
                input.TotalMoney += item.Total == null ? 0 : Convert.ToDecimal(item.Total);
                input.NTotalMoney += item.NTotal == null ? 0 : Convert.ToDecimal(item.NTotal);
            }

            // CompleteTotal is converted from NCompleteTotal in the same way as PreferenceMoney.
            input.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal, input.Rate ?? 0, "0");
        }
        /// <summary>
        /// Unlike Save, there is no IsValid check here; a null input and an unsaved bill are
        /// rejected explicitly.
        /// </summary>
        public BillResultOutput Auditing(GatheringBillInput input)
        {
            #region 1. 验证

            if (input == null)
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = $"数据异常：{nameof(GatheringBillInput)}"
                });

            // Only a bill that has already been saved, with BillNumberId > 0, can be submitted for
            // audit.
            if (input.BillNumberId <= 0)
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = $"提交审核的单据必须已经保存"
                });

            // PrepareData runs before mapping, so the audit rules see the resolved maker and the
            // recalculated totals.
            PrepareData(input);

            #endregion

            #region 2. 预提交审核

            var auditconfig = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<GatheringBillInput, AuditingReasonParams>();
                configExpression.CreateMap<GatheringBillDetailInput, AuditingReasonDetailsParams>();
            });
            // The input is mapped to audit parameters, and the user-defined index and details are
            // bound on through billAppUtils.
            var auditEntity = auditconfig.CreateMapper().Map<AuditingReasonParams>(input);
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditEntity.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditEntity.UserDefineDetail);
            #region 调用验证

            var billAuditing = IocManager.Resolve<IBillAuditingProvider>();

            // An Error result returns at once with a draft-saved message, so MakerAudit below is
            // not reached in that case.
            AuditingVerifyResult verifyResult = billAuditing.SaveAuditingVerify(auditEntity);
            if (verifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{verifyResult.Msg}"
                });
            }
            else
            {
                // Every non-Error verification records an Auditing operation with draft true.
                RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Auditing, true);
            }

            var provider = IocManager.Resolve<IBillAuditingActionManager>();
            // The maker-audit step runs even when verification did not succeed; only its result is
            // gated below.
            var makerResult = provider.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberId,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            });

            if (verifyResult.IsSuccess())
            {
                // Only a maker audit that reaches AuditedPass can lead on to posting.
                if (makerResult.IsSuccess() && makerResult.IfAudit == IfAuditStatus.AuditedPass)
                {
                    RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AuditedPass, true);
                    //2. 审核完成，自动过账
                    if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        // Pass runs the full Pass path again, including IsValid, ValueHandler and
                        // PrepareData, on the same input.
                        BillResultOutput passResult = Pass(input);
                        if (passResult.Result.Type == MsgType.WithOk)
                        {
                            RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Pass, false);
                        }
                        // The status and number are set on the pass output whether the pass
                        // succeeded or not.
                        passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                        passResult.Result.BillNumberid = input.BillNumberId;
                        return passResult;
                    }
                }
            }

            // The message order is: no audit needed, then audit completed, then submitted for
            // audit.
            var msg = verifyResult.Result(AuditingResult.NotMatchConditions) ? "\n 单据无需审核！" : (!input.Draft && verifyResult.IsSuccess() && makerResult.IsSuccess() && makerResult.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";
            // Every path that reaches here reports success, with the verification message carried
            // in MetaData.
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = auditEntity.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = verifyResult.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！" + msg
            });
            #endregion

            #endregion
        }

        private void FillBillData(GatheringBillEntity input, GatheringBillOutput output)
        {
            // Reviser is the current session's EID; Poster and Posttime keep the stored bill's
            // values.
            input.Reviser = SessionManager.EID;
            input.Poster = output.Poster;
            input.Posttime = output.Posttime;
            // The stored BillTime is kept only when the date has not changed; a new date keeps the
            // time that came in with the input.
            if (input.BillDate == output.BillDate)
            {
                input.BillTime = output.BillTime;
            }
        }
    }
}
