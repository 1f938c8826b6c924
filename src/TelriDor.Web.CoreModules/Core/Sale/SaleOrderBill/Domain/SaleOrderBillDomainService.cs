/*
 * Handles the sale order bill: saving it in one transaction, loading it for editing, merging or
 * batch printing, importing it inside a caller's transaction, and creating follow-up gathering,
 * pre-settle, buy and sale bills from it. Save and ImportBill put the bill in saleOrderBillEntity
 * and the open context in IDbContext, and SaveCore and its private helpers read both fields, so
 * those fields must be set before SaveCore runs and one instance must not serve two saves at once.
 * SaveCore's order matters: validation, pre-save cleanup, the index row (which gives a new bill
 * its BillNumberId), the detail rows, then the status rollups that read those detail rows. Most
 * reads and writes go to stored procedures or inline SQL on the bill tables, and every write
 * inside a save passes IDbContext.Transaction so the whole save commits or rolls back as a unit.
 * After the save commits, Save runs an audit check that can change the bill's audit status and the
 * returned result but never undoes the save.
 */
namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using AutoMapper;
    using Galbenia;
    using Galbenia.Dependency;
    using Galbenia.Web.Script;
    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.BillPublicService.FeeAccount;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.CommonModules.BillHelper;
    using TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos.Validation;
    using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill;
    using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos.Validation;
    using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
    using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos.Validation;
    using TelriDor.Web.CoreModules.Application.Common;
    using TelriDor.Web.CoreModules.Application.Sale.SaleBill;
    using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
    using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
    using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
    using TelriDor.Web.CoreModules.Core.Common.Domain;
    using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Validation;
    using TelriDor.Web.Logger.BillOperationLog;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Auditing;
    using TelriDor.Web.Models.Bill;
    using TelriDor.Web.Config;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using DbType = System.Data.DbType;

    /// <summary>
    /// 销售订单单据领域服务，负责核心业务逻辑实现
    /// </summary>
    public class SaleOrderBillDomainService : ISaleOrderBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Read only by LoadBillDataSoure, which uses it to attach the bill's multiple-account rows
        /// to the loaded output.
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;
        /// <summary>
        /// The context of the save, import or deposit run in progress. OrderIndexSave,
        /// BillDetailDTSave, the rollup methods and UpdateBillAuditState all execute on it and on
        /// its Transaction, so it must be assigned before any of them is called.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill being saved. It is the caller's own object, and SaveCore's steps change it:
        /// OrderIndexSave writes the new BillNumberId into it and Save updates IfAudit. The caller
        /// therefore sees those values after the call.
        /// </summary>
        protected SaleOrder_SaveBillEntity saleOrderBillEntity { get; set; }
        /// <summary>
        /// Defaults to the shared log from IocInstance. The save helpers log every caught exception
        /// here before turning it into a bill error message.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;

        /// <summary>
        /// Creates a fresh context for each load method and for each separate phase of Save and
        /// GenerateDepositBill. It is set only in the constructor.
        /// </summary>
        protected IDbContextFactory DbContextFacotry
        {
            get;
        }

        /// <summary>
        /// Rebuilt at the start of each SaveCore over the current IDbContext, so fee, attachment,
        /// seed and custom-column writes join the save transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Created per SaveCore for the current bill. SaveCore uses it twice: to validate before
        /// any write, and to check virtual stock after all writes.
        /// </summary>
        protected ISaleOrderBillDomainValidator Validator { get; set; }


        protected IPriceResponseBillDomainService _ipriceResponseBillDomainService { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public SaleOrderBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService,IPriceResponseBillDomainService priceResponseBillDomainService)
        {
            // Only the factory and two services come in through the constructor. IDbContext, the
            // bill entity, BaseUtil and Validator stay unset until Save, ImportBill or
            // GenerateDepositBill fills them.
            this.DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
            this._ipriceResponseBillDomainService = priceResponseBillDomainService;
        }

        /// <summary>
        /// 获取单据是否已被引用
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        private bool getIsGoodsBillrefer(IDbContext conn, SaleOrder_SaveBillEntity entity)
        {
            // Reads the stored IsGoodsBillRefer flag of the bill's index row, matched by both
            // BillNumberId and BillType, on the given context and its transaction.
            string sql = @"SELECT IsGoodsBillRefer  FROM Bill_OrderIndex where BillNumberId=@billnumberid  AND Billtype=@billtype";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@billnumberid", entity.BillNumberId);
            parameters.Add("@billtype", entity.BillType);
            // Only a stored value of exactly 1 counts as referenced. Any other value gives false.
            return conn.ExecuteSingle<int>(0, sql, parameters, conn.Transaction) == 1;
        }

        #region 保存
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity"></param>
        public BillHandleResult Save(SaleOrder_SaveBillEntity entity)
        {
            // A null bill is rejected before any context is opened or any field is changed.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // Stored in the field so that SaveCore's helpers can read it. Later steps write
            // IfAudit and, for new bills, BillNumberId back into this same object.
            this.saleOrderBillEntity = entity;
            // Starts from the flag the client sent. The pre-save check below replaces it with the
            // stored flag whenever that check runs.
            var isGoodsBillrefer = this.saleOrderBillEntity.IsGoodsBillRefer;
            // Stays OriginalDraft when the pre-save status lookup is skipped, and for new bills
            // whose BillNumberId is negative.
            var result = IfAuditStatus.OriginalDraft;
            var provider = IocInstance.Resolve<IBillAuditingProvider>();
            string message;
            // The status pre-check is skipped only when ImportType is 1030 and the bill has no
            // positive BillNumberId. For example, ImportType 1030 with BillNumberId -1 skips it,
            // ImportType 1030 with id 57 runs it, and any other ImportType always runs it.
            if ((this.saleOrderBillEntity.ImportType != 1030) || (this.saleOrderBillEntity.ImportType == 1030 && this.saleOrderBillEntity.BillNumberId > 0))
            {
                //查找单据的审核状态
                var dal = DbContextFacotry.Create();
                // This first context is used only to read the stored flag and audit status. It is
                // disposed before the save transaction opens on a second context.
                using( dal)
                {
                    isGoodsBillrefer = this.getIsGoodsBillrefer(dal, entity);
                    QueryBillStatusDto queryDto = new QueryBillStatusDto()
                    {
                        BillnumberID = this.saleOrderBillEntity.BillNumberId,
                        BillType = this.saleOrderBillEntity.BillType
                    };
                    // A new bill (BillNumberId -1) keeps OriginalDraft. An id of 0 or more is
                    // looked up through the audit provider.
                    if (this.saleOrderBillEntity.BillNumberId >= 0)
                    {
                        result = provider.QueryBillStatus(dal, queryDto);
                    }
                    //更新EditInit中的审核状态
                    this.saleOrderBillEntity.IfAudit = result;

                    // A rejected bill, or one marked NoNeedAudit that no goods bill references, is
                    // reset to OriginalDraft. For example, NoNeedAudit with the flag false becomes
                    // OriginalDraft, while NoNeedAudit with the flag true stays NoNeedAudit. A
                    // reset bill then meets the condition for the audit verification after the
                    // commit.
                    if (result == IfAuditStatus.TurnDown || (!isGoodsBillrefer && result == IfAuditStatus.NoNeedAudit))
                    {
                        this.saleOrderBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                }
            }
            // The same new context goes into both the local, for disposal, and the IDbContext
            // field, which SaveCore and all its helpers read.
            var dbcontext = this.IDbContext = this.DbContextFacotry.Create();
            using (dbcontext)
            {
                // One transaction covers every write of SaveCore. Each helper passes
                // IDbContext.Transaction so its statements join it.
                this.IDbContext.BeginTransaction();

                try
                {
                    // Failures the save steps expect reach this point as
                    // BillHandleResultException, raised through ThrowError in the helpers.
                    this.SaveCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException bex)
                {
                    //要走到此步，表示保存时发生错误，直接回滚
                    this.IDbContext.Rollback();

                    // The rollback runs first, then the handle result carried by the exception
                    // goes back as-is. No audit verification runs for a failed save.
                    return bex.HandleResult;
                }

                catch (Exception ex)
                {
                    // Any other exception is logged, rolled back, and rethrown to the caller
                    // instead of being turned into a result.
                    this.Logger.Error(ex);
                    this.IDbContext.Rollback();

                    throw ex;
                }
            }

            // Built only after a successful commit. BillCode is the code that the save steps left
            // on the entity.
            message = string.Format("编号为：{0}的单据保存成功！", this.saleOrderBillEntity.BillCode);

            // The same condition as the pre-save check, so a new bill imported with ImportType
            // 1030 gets no audit verification.
            if ((this.saleOrderBillEntity.ImportType != 1030) || (this.saleOrderBillEntity.ImportType == 1030 && this.saleOrderBillEntity.BillNumberId > 0))
            {
                //审核后修正保存状态
                if (this.saleOrderBillEntity.IfAudit != IfAuditStatus.AuditedPass && this.saleOrderBillEntity.IfAudit != IfAuditStatus.Auditing && !(this.saleOrderBillEntity.IfAudit == IfAuditStatus.WaitAudit))
                {
                    // Verification runs only when the status is not AuditedPass, Auditing or
                    // WaitAudit. The bill's header and detail lines are mapped into the audit
                    // parameters, and the custom index and detail columns are then copied across
                    // by hand.
                    var config = new AutoMapper.MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<SaleOrder_SaveBillEntity, AuditingReasonParams>();
                        configExpression.CreateMap<SaleOrderBillDetailEntity, AuditingReasonDetailsParams>();
                    });
                    AuditingReasonParams param = config.CreateMapper().Map<AuditingReasonParams>(this.saleOrderBillEntity);
                    //自定义字段
                    param.UserDefineIndex = this.saleOrderBillEntity.UserDefineIndex;
                    param.UserDefineDetail = this.saleOrderBillEntity.UserDefineDetail;
                    // The save is already committed at this point. The verification outcome only
                    // decides the returned result and whether the status becomes NoNeedAudit. An
                    // Error outcome leaves the saved bill in place.
                    var data = provider.Verify(param);
                    if (data.Result(AuditingResult.Error))
                    {
                        // An audit error comes back as an error result whose message holds both
                        // the save-success text and the audit message.
                        return new BillHandleResult()
                        {
                            BillNumberid = this.saleOrderBillEntity.BillNumberId,
                            BillCode = this.saleOrderBillEntity.BillCode,
                            State = BillHandleState.Error,
                            Type = MsgType.WithError,
                            Message = message + $"\n审核结果:{data.Msg}"
                        };
                    }
                    else if (data.Result(AuditingResult.WithAuditConfirm))
                    {
                        // A confirmation outcome counts as a success, but with the
                        // WithAuditConfirm type. The audit message goes in MetaData for the client
                        // to act on.
                        return new BillHandleResult()
                        {
                            BillNumberid = this.saleOrderBillEntity.BillNumberId,
                            BillCode = this.saleOrderBillEntity.BillCode,
                            State = BillHandleState.Success,
                            Type = MsgType.WithAuditConfirm,
                            MetaData = data.Msg,
                            Message = message
                        };
                    }
                    else if (data.Result(AuditingResult.Success) || data.Result(AuditingResult.NotMatchConditions))
                    {
                        // On Success or NotMatchConditions, the bill is marked NoNeedAudit through
                        // its own context outside the committed transaction, and the entity is
                        // updated to match. Any other outcome falls through to the plain OK result
                        // with the status unchanged.
                        using (var db = this.DbContextFacotry.Create())
                        {
                            var query = new BillAuditUpdateDto()
                            {
                                BillnumberID = this.saleOrderBillEntity.BillNumberId,
                                BillType = this.saleOrderBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.NoNeedAudit
                            };
                            provider.UpdateBillIfAudit(db, query);
                        }
                        this.saleOrderBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
                    }
                }
            }
            // The common success result. It sets Type to WithOk but leaves State unset, unlike the
            // audit branches above.
            return new BillHandleResult()
            {
                BillNumberid = this.saleOrderBillEntity.BillNumberId,
                BillCode = this.saleOrderBillEntity.BillCode,
                Type = MsgType.WithOk,
                Message = message
            };
        }
        #endregion

        #region 加载单据
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public OrdersQueryEntity LoadBill(OrderQueryInput input)
        {
            using (var db = this.DbContextFacotry.Create())
            {
                #region baseinfo

                // Loads the header of one order index row along with display names. Every lookup
                // is a LEFT JOIN, so a missing customer, stock, employee or similar gives a null
                // name but still returns the row. BillType is read from the user-define table, not
                // from the index row.
                var sql = @"
                            SELECT
                                    boi.BID
                                    ,B.FullName AS BFullName
                                    ,boi.EID
                                    ,E.FullName AS EFullName
                                    ,boi.KID
                                    ,K.FullName AS KFullName
                                    ,boi.SID
                                    ,S.FullName AS SFullName
                                    ,boi.DealBID
                                    ,dealb.FullName AS DealBName
                                    ,boi.CID
                                    ,C.FullName AS CFullName
                                    ,boi.DID
                                    ,D.FullName AS DFullName
                                    ,boi.Comment
                                    ,boi.Explain
                                    ,boi.Rate
                                    ,boi.IsGoodsBillRefer
                                    ,boi.IsMoneyBillRefer
                                    ,boi.IsDone
                                    , boiud.BillType
                                    ,boi.vipid
                                    ,vc.VipCardCode as vipcardno
                                    ,vc. DiscountType as vipcardkl
                                    ,NPreferenceMoney 
                                    ,FeePayType
                                    ,Discount
                                    ,Tax
                                FROM dbo.Bill_OrderIndex boi
                                LEFT JOIN (
                                                SELECT vc.ID, vc.VipCardCode,vc.VipCardTypeID,vt.DiscountType
                                                FROM Bas_VipCard  vc INNER JOIN  Bas_VipCardType vt  ON vc.VipCardTypeID=vt.VipCardTypeID)  vc ON vc.id=boi.VIPID
                                LEFT JOIN dbo.Bas_BType B ON boi.BID = B.BID
                                LEFT JOIN dbo.Bas_BType_Assist g ON boi.BID = g.BID
                                LEFT JOIN dbo.Bas_Employee E ON boi.EID = E.EID
                                LEFT JOIN dbo.Bas_Stock K ON boi.KID = K.KID
                                LEFT JOIN dbo.Bas_SType S ON boi.SID = S.SID
                                LEFT JOIN dbo.Bas_BType dealb ON boi.DealBID = dealb.BID
                                LEFT JOIN dbo.Bas_Department D ON boi.DID = D.DID
                                LEFT JOIN dbo.Ac_Currency C ON boi.CID = C.CId
                                LEFT JOIN dbo.Bill_OrderIndex_UserDefine boiud ON boi.BillNumberId = boiud.BillNumberID AND boi.Billtype = boiud.BillType
                                WHERE boi.BillNumberId = @BillNumberId AND boi.Billtype = @OrderBillType";

                // Both parameters are bound from the query input. OrderBillType picks which kind
                // of order row is read.
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", input.BillNumberId);
                parameters.Add("@OrderBillType", input.OrderBillType);
                // FirstOrDefault leaves entity null when no row matches. The lines below then read
                // entity only for a stock or partner id that the input did not supply.
                OrdersQueryEntity entity = db.Query<OrdersQueryEntity>(
                    sql,
                    parameters)
                    .FirstOrDefault();
                #endregion
                //销售订单合单取合并前的仓库，供应商数据
                var kid = input.KId > 0 ? input.KId : entity.KId;
                // The input's stock and partner ids win when positive, and otherwise the stored
                // ones are used. For example, input.KId 0 with a stored KId of 5 gives 5, while
                // input.KId 8 gives 8.
                var dealbid = input.DealBId > 0 ? input.DealBId : entity.DealBID;
                // Merging only happens when order ids were passed. With an empty Ids list, the
                // header comes back without Details or fee lists set here.
                if (input.Ids.Count > 0)
                {
                    //合单取合并信息
                    var ids = string.Join(",", input.Ids);
                    #region baseinfo
                    // The ids are joined with commas, so [12, 15] becomes "12,15". They go to the
                    // merge procedure together with the chosen stock, the partner and the current
                    // operator.
                    SqlDbParameters parametersInfo = new SqlDbParameters();
                    parametersInfo.Add("@OrderBillType", input.OrderBillType);
                    parametersInfo.Add("@billtype", input.BillType);
                    parametersInfo.Add("@ids", ids);
                    parametersInfo.Add("@kid", kid);
                    parametersInfo.Add("@dealBId", dealbid);
                    parametersInfo.Add("@OperatorID", SessionManager.EID);

                    // The stored procedure returns the combined detail lines of the listed orders.
                    List<OrdersQueryDetailsEntity> list = db.Query<OrdersQueryDetailsEntity>(
                        "Gp_LoadUpBill_OrderBillDetails",
                        parametersInfo,
                        null, true, null, CommandType.StoredProcedure).ToList();
                    #endregion

                    foreach (var item in list)
                    {
                        // A line whose BID differs from the merge partner gets that partner's own
                        // product code looked up by partner and product id.
                        if (item.BID != dealbid)
                        {
                            string sql1 = "select _id,pbusercode,pbfullname,pbtype,pbstandard from dbo.Bas_PType_PBUsercode where bid = @bid and pid = @pid ";

                            SqlDbParameters sqlparameters1 = new SqlDbParameters();
                            sqlparameters1.Add("@bid", dealbid);
                            sqlparameters1.Add("@pid", item.PID);

                            var pbResult = db.Select(sql1,sqlparameters1);

                            // The partner-specific code, name, type, standard and id are copied
                            // over only when exactly one mapping row exists. Zero rows, or more
                            // than one, blank the fields and set the id to 0.
                            if (pbResult.Count == 1)
                            {
                                item.PBUsercode = pbResult[0].GetValue<string>("pbusercode");
                                item.PBFullname = pbResult[0].GetValue<string>("pbfullname");
                                item.PBType = pbResult[0].GetValue<string>("pbtype");
                                item.PBStandard = pbResult[0].GetValue<string>("pbstandard");
                                item.PBUsercodeID = pbResult[0].GetValue<int>("_id");
                            }
                            else
                            {
                                item.PBUsercode = "";
                                item.PBFullname = "";
                                item.PBType = "";
                                item.PBStandard = "";
                                item.PBUsercodeID = 0;
                            }
                        }
                    }

                    // The merged lines replace whatever Details the header query produced.
                    entity.Details = list;


                    // One parameter set serves both the fee detail procedure and the fee account
                    // procedure. Both are keyed by the joined ids and the order bill type.
                    SqlDbParameters costParam = new SqlDbParameters();
                    costParam.Add("@ids", ids);
                    costParam.Add("@billType", input.OrderBillType);
                    entity.FeeDetails = db.Query<FeeDetailEntity>(
                         "[Web_QueryBillFeeDetailsList]",
                         costParam,
                         null, true, null, CommandType.StoredProcedure)
                         .ToList();

                    entity.FeeAccount = db.Query<FeeAccountEntity>(
                        "[Web_QueryBillFeeAccountList]",
                        costParam,
                        null, true, null, CommandType.StoredProcedure)
                        .ToList();
                }

                // Returns null when the header row was missing and Ids was empty.
                return entity;
            }

        }
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public SaleOrder_LoadBillOutputEntity LoadBill(long billNumberID)
        {
            // The empty output object is immediately replaced by the one that LoadBillDataSoure
            // builds on a context opened and disposed here.
            SaleOrder_LoadBillOutputEntity outputEntity = new SaleOrder_LoadBillOutputEntity();
            using (var db = this.DbContextFacotry.Create())
            {
                outputEntity = this.LoadBillDataSoure(billNumberID, outputEntity, db);
           

            }
            return outputEntity;
        }

        /// <summary>
        /// 批量打印时加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public SaleOrder_LoadBillOutputEntity BacthPrintBill(long billNumberID, IDbContext db)
        {
            // Uses the caller's context and does not dispose it, so a batch print can load many
            // bills over one connection.
            SaleOrder_LoadBillOutputEntity outputEntity = new SaleOrder_LoadBillOutputEntity();
            outputEntity = this.LoadBillDataSoure(billNumberID, outputEntity, db);
           
            return outputEntity;
        }


        /// <summary>
        /// Builds the full load output on the given context: the header from the index procedure,
        /// the multiple-account rows, the fee details, the fee accounts and the detail lines.
        /// </summary>
        private SaleOrder_LoadBillOutputEntity LoadBillDataSoure(long billNumberID, SaleOrder_LoadBillOutputEntity outputEntity, IDbContext db)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@billNumberID", billNumberID);
            // The bill type is fixed to sale order, so an id that belongs to another bill type
            // finds no row.
            SaleOrder_LoadBillOutputEntity tempEntity = db.Query<SaleOrder_LoadBillOutputEntity>(
                "Web_GetOrderIndex",
                new { billNumberId = billNumberID, billType = BillType.SALEORDER_VCHTYPE },
                null, true, null, CommandType.StoredProcedure).FirstOrDefault();

            // A missing header stops the load with a MessageException instead of returning an
            // empty output.
            if (tempEntity == null)
                throw new MessageException("单据不存在");

            // The account lookup uses the loaded header's own id, type and AID. The boolean
            // IfMulAccount is passed as 1 or 0.
            var MultAType = this.multAccountAsBillService.GetAtypeDetails(db, new MultipleAccountQueryParams()
            {
                AId = tempEntity.AID,
                BillnumberId = tempEntity.BillNumberID,
                BillType = (int)tempEntity.BillType,
                IfMulAccount = tempEntity.IfMulAccount ? 1 : 0
            });

            tempEntity.MultAType = MultAType;

            // From here on the loaded header is the output. Both fee queries read its BillType,
            // not a fixed value.
            outputEntity = tempEntity;

            var feeDetails = db.Query<FeeDetailEntity>(
                "[Web_QueryBillFeeDetails]",
               new { billNumberID = billNumberID, billType = (int)outputEntity.BillType },
                null, true, null, CommandType.StoredProcedure).ToList();

            outputEntity.FeeDetails = feeDetails;

            var feeAccount = db.Query<FeeAccountEntity>(
                "[Web_QueryBillFeeAccount]",
                new { billNumberID = billNumberID, billType = (int)outputEntity.BillType },
                null, true, null, CommandType.StoredProcedure).ToList();

            outputEntity.FeeAccount = feeAccount;

            // The details are read on the same context through the overload that leaves disposal
            // to the caller.
            outputEntity.Details = this.LoadBillDetails(billNumberID, db);

            return outputEntity;
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public dynamic LoadBillIndexById(long id)
        {
            using (var db = this.DbContextFacotry.Create())
            {
             
                // Returns the order's stock id and that stock's default cargo type in a dynamic
                // row. Both joins are inner joins, so the result is empty when the stock row or a
                // default cargo type is missing.
                var fidDic=db.QueryFirstOrDefault(
                    @"select o.KID,c.CargoId from bill_orderindex o
                                                      inner join Bas_Stock k on o.KID=k.KID
                                                      inner join Bas_CargoType c on o.KID=c.KID and c.IsDefault=1
                                                      where billnumberid=@id and billtype=@billtype",
                    new { id = id,billtype=BillType.SALEORDER_VCHTYPE});

                return fidDic;

                }


        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public List<SaleOrder_LoadBillOutputDetailEntity> LoadBillDetailsByIds(string ids)
        {
            using (var db = this.DbContextFacotry.Create())
            {
                // The ids string is passed through to the procedure, together with the fixed sale
                // order type.
                var dt = db.Query<SaleOrder_LoadBillOutputDetailEntity>(
                    "Web_GetOrderbillByIds",
                    new { ids = ids, billType = BillType.SALEORDER_VCHTYPE },
                    null, true, null, CommandType.StoredProcedure);
                List<SaleOrder_LoadBillOutputDetailEntity> detailEntity = dt.ToList();
                // Only runs when lines came back. Each line's Qty is replaced by a quantity that
                // the configured SQL expression computes, which per the comment is the quantity
                // already turned into purchase orders.
                if (detailEntity.Any())
                {
                    //已生成采购订单数量
                    var sql = UserConfigSetting.SaleOrderToBuyQtySql;
                    // The column expression comes from user configuration and is placed into the
                    // SELECT text. f_split breaks the comma-separated ids into rows for the IN
                    // filter.
                    var qtysql = $"select id,{sql} qty from bill_orderbill where id in (select A from f_split(@ids,',')) and billtype=@billtype; ";
                    var qtyResult = db.Query(qtysql, new { ids = ids, billType = BillType.SALEORDER_VCHTYPE }, db.Transaction);
                    detailEntity.ForEach(a =>
                    {
                        // Each line takes the qty of the computed row with the same id. MQty is
                        // then derived from it, for example Qty 24 with MUnitRate 12 gives MQty 2.
                        // FloatQty is recomputed only when FloatUnitRate is positive.
                        a.Qty = qtyResult.SingleOrDefault(b => b.id == a.ID).qty;
                        a.MQty = (a.Qty / a.MUnitRate).ToQty();
                        if (a.FloatUnitRate > 0) a.FloatQty = (a.Qty / a.FloatUnitRate).ToQty();
                    });
                }
                return detailEntity;
            }
        }
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public List<SaleOrder_LoadBillOutputDetailEntity> LoadBillDetails(long billNumberID)
        {

            // Opens and disposes its own context. Use the overload that takes a context to stay
            // inside an existing connection or transaction.
            using (var db = this.DbContextFacotry.Create())
            {
                List<SaleOrder_LoadBillOutputDetailEntity> detailEntity = db.Query<SaleOrder_LoadBillOutputDetailEntity>(
                    "Web_GetOrderbill",
                    new { billNumberId = billNumberID, billType = BillType.SALEORDER_VCHTYPE },
                    null, true, null, CommandType.StoredProcedure).ToList();

                return detailEntity;
            }
        }
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public List<SaleOrder_LoadBillOutputDetailEntity> LoadBillDetails(long billNumberID, IDbContext db)
        {

            // Runs on the caller's context and leaves disposal to the caller.
            List<SaleOrder_LoadBillOutputDetailEntity> detailEntity = db.Query<SaleOrder_LoadBillOutputDetailEntity>(
                    "Web_GetOrderbill",
                    new { billNumberId = billNumberID, billType = BillType.SALEORDER_VCHTYPE },
                    null, true, null, CommandType.StoredProcedure).ToList();
            return detailEntity;
        }
        #endregion

        #region 导入数据
        /// <summary>
        /// 导入数据
        /// </summary>
        /// <param name="entity"></param>
        public TelriDor.ResultInfo ImportBill(IDbContext dbContext, SaleOrder_SaveBillEntity entity)
        {
            TelriDor.ResultInfo result = new TelriDor.ResultInfo();
            // Import works on the caller's context. It starts a transaction only when none is
            // open, so it can join a larger import transaction.
            this.IDbContext = dbContext;
            if (!this.IDbContext.HasBeginTransaction())
                this.IDbContext.BeginTransaction();
            // The null check runs after the transaction may already have been started on the
            // caller's context.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            try
            {
                // Every import is forced to this ImportType before saving. OrderIndexSave sends
                // the value to the index procedures as @importtype.
                entity.ImportType = -989;
                this.saleOrderBillEntity = entity;
                this.SaveCore();
                //更新单据审核状态
                this.UpdateBillAuditState(dbContext, entity);

                // Records the import in the operation log with draft set to true, using the
                // BillNumberId that the save just assigned.
                this.RecordBillOperationLog(this.saleOrderBillEntity.BillNumberId, (int)this.saleOrderBillEntity.BillType, entity.BillCode, entity.BillDate, this.saleOrderBillEntity.DealBID, this.saleOrderBillEntity.BID, this.saleOrderBillEntity.EID, this.saleOrderBillEntity.DID, this.saleOrderBillEntity.NTotalMoney, BillOperationType.BillImport,true);
                result.Success("");
                // Commits whatever transaction is open on the context, including one the caller
                // started before this call.
                if (this.IDbContext.HasBeginTransaction())
                    this.IDbContext.Commit();

                return result;
            }
            catch (BillHandleResultException bex)
            {
                //要走到此步，表示保存时发生错误，直接回滚

                var message = bex.HandleResult.Message;
                // A failure whose message asks whether the system should generate a new bill
                // number becomes a plain duplicate-bill-code import failure. Other messages pass
                // through unchanged.
                if (message.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    message = "单据编号重复，导入失败！";
                }

                // Only BillHandleResultException is caught here. Any other exception leaves this
                // method without a rollback and without a result.
                if (this.IDbContext.HasBeginTransaction())
                    this.IDbContext.Rollback();
                result.Error(message);
                return result;

            }
        }

        /// <summary>
        /// 更新单据审核状态
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        public void UpdateBillAuditState(IDbContext dbContext, SaleOrder_SaveBillEntity entity)
        {
            // Passes the bill id, type, department and index table name to the audit check
            // procedure.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BillNumberId", entity.BillNumberId);
            parameters.Add("@BillType", (int)entity.BillType);
            parameters.Add("@DID", entity.DID);
            parameters.Add("@TableName", "Bill_OrderIndex");

            // The statement runs on the IDbContext field, with the transaction of the passed
            // context. In ImportBill both are the same context.
            this.IDbContext.Execute("GP_BillAuditCheck", parameters, dbContext.Transaction, null, CommandType.StoredProcedure);
        }
        /// <summary>
        /// 保存
        /// </summary>
        private void SaveCore()
        {
            // Runs the whole save on the current IDbContext and bill entity. The order of the
            // steps below is what later steps rely on.
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new SaleOrderBillDomainValidator(this.IDbContext, this.saleOrderBillEntity);
            // Validation runs before any write, so a rejected bill leaves nothing to roll back
            // from this method.
            this.Validator.ProcessValidation(true, false);
            // Runs before the index save. An existing bill still carries its stored id at this
            // point, and a new bill still carries -1.
            this.BeforSaveHandle();
            // After this call a new bill has its real BillNumberId. Every step below uses that id
            // to find its rows.
            this.OrderIndexSave();
            // Writes the detail lines and fee lines. The rollups below read these lines, so this
            // step must come first.
            this.BillDetailDTSave();

            // Stores fee accounts under the bill id, which is final at this point.
            this.BaseUtil.SaveFeeAccount(this.saleOrderBillEntity.FeeAccount, this.saleOrderBillEntity.BillNumberId, this.saleOrderBillEntity.BillType);
            // Recomputes the header stop flag from the lines just written.
            this.AfterSaveHandle();

            // Recomputes the order's audit-related state, then the request state, then the
            // self-made task state, all from the saved lines.
            this.UpdateOrderState(this.saleOrderBillEntity.BillNumberId, (int)this.saleOrderBillEntity.BillType);
            this.UpdateRequestState(this.saleOrderBillEntity.BillNumberId, (int)this.saleOrderBillEntity.BillType);
            this.UpdateTaskState(this.saleOrderBillEntity.BillNumberId, (int)this.saleOrderBillEntity.BillType);
            this.BaseUtil.SaveAnnex(this.saleOrderBillEntity.BillType, this.saleOrderBillEntity.FileIDList, this.saleOrderBillEntity.BillNumberId);
            this.BaseUtil.SaveBillSes(this.saleOrderBillEntity.BillType, this.saleOrderBillEntity.DzPrintGuid, this.saleOrderBillEntity.BillNumberId);
            this.BaseUtil.SaveMultAtype(this.saleOrderBillEntity.MultAType, this.saleOrderBillEntity.BillNumberId, this.saleOrderBillEntity.BillType);
            // Adjusts virtual stock only when the virtual stock setting is on.
            this.BillDealOrderQTY(this.saleOrderBillEntity.BillNumberId, (int)this.saleOrderBillEntity.BillType);
            // Refreshes the header request flag from the line flags.
            this.WriteSaleDataDone();
            // Saves the custom header, detail and fee-account columns under the final id.
            this.BaseUtil.CustomColumnsSave(this.saleOrderBillEntity.BillNumberId, (int)this.saleOrderBillEntity.BillType, this.saleOrderBillEntity.UserDefineIndex, this.saleOrderBillEntity.UserDefineDetail, this.saleOrderBillEntity.UserDefineFeeAccount);

            //根据配置更新编号做种子表
            if (UserConfigSetting.BillCodeCreateTime == "0" || UserConfigSetting.BillCodeCreateTime == "2")
            {
                // The bill code seed is stored only when the BillCodeCreateTime setting is "0" or
                // "2".
                this.BaseUtil.SaveSeed(this.saleOrderBillEntity.BillNumberId, this.saleOrderBillEntity.BillDate, this.saleOrderBillEntity.BillType, this.saleOrderBillEntity.BillCode);
            }

            // Promotion price handling uses the saved header's date, customer, partner, stock,
            // currency, branch and employee.
            this.BaseUtil.DealPromotePrice((int)this.saleOrderBillEntity.BillType, this.saleOrderBillEntity.BillNumberId, this.saleOrderBillEntity.BillDate, this.saleOrderBillEntity.BID,
                this.saleOrderBillEntity.DealBID, this.saleOrderBillEntity.KID, this.saleOrderBillEntity.CID, this.saleOrderBillEntity.SID, this.saleOrderBillEntity.EID);

            //检查虚拟库存是否足够
            if (this.saleOrderBillEntity.IsImport != 1)
            {
                // The virtual stock check runs after all writes, so it sees the saved lines. It is
                // skipped for bills flagged as imports.
                this.Validator.ValidateVirtualStockAfterSave();
            }
        }
        /// <summary>
        /// 写入采购询价数据
        /// </summary>
        /// <param name="billnumberid"></param>
        public void WriteBuyRequestData(IDbContext dbContext, long billnumberid, int billtype, bool isSub = false)
        {
            // Adds the quantities of a buy request bill to the sale order lines they came from.
            // With isSub set, it takes those quantities back off instead. Only request rows that
            // are not stopped and not MRP rows are summed, grouped per source line, and only
            // sources of bill type 300 are touched.
            string sql = string.Empty;
            SqlDbParameters parameters = new SqlDbParameters();
            if (!isSub)
            {
                // SET expressions read the values as they were before the update. For example, a
                // line with Qty 10 and requestQty 4 that gets 6 more compares 10 with 10, so
                // IsRequest becomes 1 and requestQty becomes 10. Adding 2 instead would give 2,
                // meaning partly requested.
                sql = @"update dbo.Bill_OrderBill set IsRequest=case when requestQty+bb.Qty>=Bill_OrderBill.Qty then 1 else 2 end,requestQty=requestQty+bb.Qty,RequestFloatQty=RequestFloatQty+bb.FloatQty
                                from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty from dbo.Bill_BuyRequestBill where BillNumberID = @BillNumberId and BillType = @BillType and isstop=0 and ismrp = 0 Group by FromBillNumberID,FromBillType,FromBillID) bb where Bill_OrderBill.ID = bb.FromBillID and Bill_OrderBill.BillNumberID = bb.FromBillNumberID and Bill_OrderBill.BillType = bb.FromBillType and bb.FromBillType = 300;";

            }
            else
            {
                // Reverse mode: a line whose remaining requested quantity becomes 0 returns to 0.
                // For example, requestQty 10 minus 10 gives 0. A remainder that still covers Qty
                // gives 1, and anything else gives 2.
                sql = @"update dbo.Bill_OrderBill set IsRequest=case when requestQty-bb.Qty=0 then 0 when requestQty-bb.Qty>=Bill_OrderBill.Qty then 1 else 2 end,requestQty=requestQty-bb.Qty,RequestFloatQty=RequestFloatQty-bb.FloatQty
                                from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty from dbo.Bill_BuyRequestBill where BillNumberID = @BillNumberId and BillType = @BillType and isstop=0 and ismrp = 0 Group by FromBillNumberID,FromBillType,FromBillID) bb where Bill_OrderBill.ID = bb.FromBillID and Bill_OrderBill.BillNumberID = bb.FromBillNumberID and Bill_OrderBill.BillType = bb.FromBillType and bb.FromBillType = 300;";

            }
            // Rolls up each affected source order. It becomes 1 when every line is 1, 0 when the
            // line flags sum to 0, and 2 otherwise.
            sql += @"
                                update dbo.Bill_OrderIndex set Bill_OrderIndex.IsRequest=a.IsRequest
                                from (select a.billnumberid,a.billtype,case when (select count(*) from Bill_OrderBill where billnumberId=a.billnumberid and billtype=a.billtype)=sum(case when IsRequest=1 then 1 else 0 end) then 1 when sum(IsRequest)=0 then 0 else 2 end IsRequest from dbo.Bill_OrderBill a
                                inner join (select FromBillNumberID,FromBillType from dbo.Bill_BuyRequestBill where BillNumberID = @BillNumberId and BillType = @BillType and isstop=0 and ismrp = 0 Group by FromBillNumberID,FromBillType
                                ) b on b.FromBillNumberID=a.billnumberid and b.FromBillType=a.billtype and b.FromBillType = 300
                                GROUP by a.billnumberid,a.billtype) a where a.billnumberid=Bill_OrderIndex.billnumberid and a.billtype=Bill_OrderIndex.billtype;";
            parameters.Add("@BillNumberId", billnumberid);
            parameters.Add("@BillType", billtype);
            // Executes on the passed context and its transaction, not on the IDbContext field.
            dbContext.Execute(sql, parameters, dbContext.Transaction);
        }

        /// <summary>
        /// 保存订单索引表
        /// </summary>
        private void OrderIndexSave()
        {
            // A BillNumberId of exactly -1 means a new bill and calls the insert procedure. Any
            // other value is treated as an existing bill and calls the update procedure.
            if (this.saleOrderBillEntity.BillNumberId == -1)
            {
                int retVal = 0;

                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BID", this.saleOrderBillEntity.BID);
                    parameters.Add("@EID", this.saleOrderBillEntity.EID);
                    parameters.Add("@KID", this.saleOrderBillEntity.KID);
                    parameters.Add("@BillDate", this.saleOrderBillEntity.BillDate);
                    parameters.Add("@BillCode", this.saleOrderBillEntity.BillCode);
                    parameters.Add("@BillType", (int)this.saleOrderBillEntity.BillType);
                    parameters.Add("@TotalMoney", this.saleOrderBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", this.saleOrderBillEntity.NTotalMoney);
                    parameters.Add("@TotalQty", this.saleOrderBillEntity.TotalQty);
                    parameters.Add("@Period", this.saleOrderBillEntity.Period);
                    parameters.Add("@Explain", this.saleOrderBillEntity.Explain);
                    // An empty reach date is sent as null, so the procedure does not receive an
                    // empty string. The update branch does the same.
                    parameters.Add("@ReachDate", (this.saleOrderBillEntity.ReachDate == "") ? null : this.saleOrderBillEntity.ReachDate);
                    parameters.Add("@Comment", this.saleOrderBillEntity.Comment);
                    parameters.Add("@Maker", this.saleOrderBillEntity.Maker);
                    parameters.Add("@Tax", this.saleOrderBillEntity.Tax);
                    // A new index row always starts with bill status 0, and both received-money
                    // totals start at 0. The update branch sends the entity's received totals
                    // instead.
                    parameters.Add("@BillStatus", 0);
                    parameters.Add("@WayMode", this.saleOrderBillEntity.WayMode);
                    parameters.Add("@WayBillCode", this.saleOrderBillEntity.WayBillCode);
                    parameters.Add("@ArticlesNumber", this.saleOrderBillEntity.ArticlesNumber);
                    parameters.Add("@PackWay", this.saleOrderBillEntity.PackWay);
                    parameters.Add("@CarrierUnitID", this.saleOrderBillEntity.CarrierUnitID);
                    parameters.Add("@DID", this.saleOrderBillEntity.DID);
                    parameters.Add("@SID", this.saleOrderBillEntity.SID);
                    parameters.Add("@Deposit", this.saleOrderBillEntity.Deposit);
                    parameters.Add("@NDeposit", this.saleOrderBillEntity.NDeposit);
                    parameters.Add("@CId", this.saleOrderBillEntity.CID);
                    parameters.Add("@Rate", this.saleOrderBillEntity.Rate);
                    parameters.Add("@DEALBID", this.saleOrderBillEntity.DealBID);
                    parameters.Add("@Discount", this.saleOrderBillEntity.Discount);
                    parameters.Add("@AID", this.saleOrderBillEntity.AID);
                    parameters.Add("@TotalInMoney", 0);
                    parameters.Add("@NTotalInMoney", 0);
                    parameters.Add("@VipCardID", this.saleOrderBillEntity.VipId);
                    // The multiple-account flag is true only when more than one account entry is
                    // attached. One entry or none gives false.
                    parameters.Add("@IfMulAccount", this.saleOrderBillEntity.MultAType.Count > 1);
                    parameters.Add("@PrePriceNum", this.saleOrderBillEntity.PrePriceNum);
                    parameters.Add("@importtype", this.saleOrderBillEntity.ImportType);
                    parameters.Add("@TotalFee", this.saleOrderBillEntity.TotalFee);
                    parameters.Add("@NTotalFee", this.saleOrderBillEntity.NTotalFee);
                    parameters.Add("@FeePayType", this.saleOrderBillEntity.FeePayType);
                    parameters.Add("@PreferenceMoney", this.saleOrderBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", this.saleOrderBillEntity.NPreferenceMoney);

                    // The procedure returns the new BillNumberId, or a negative code, through this
                    // output parameter.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_InsertOrderIndex", parameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    retVal = parameters.Get<int>("@returnValue");
                }
                catch (SqlException sqlEx)
                {
                    this.Logger.Error(sqlEx);
                    // A database error of severity class 16 that has a message is passed to the
                    // user as-is. Any other database error, or any other exception, gets the
                    // generic could-not-create-index message. All of them go through ThrowError,
                    // whose exception type Save and ImportBill catch to roll back.
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        //遇到错误让其回滚
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建订单索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建订单索引失败，请确认后重试！");
                }
                // A negative return code aborts the save, and the code is appended to the message,
                // for example "-3".
                if (retVal < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建订单索引失败，请确认后重试！ {0}", retVal));
                }

                // The new id is written back into the shared entity. Details, fees and every later
                // step read it from there.
                this.saleOrderBillEntity.BillNumberId = retVal;
            }
            else
            {

                int retVal = 0;

                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberId", this.saleOrderBillEntity.BillNumberId);
                    parameters.Add("@BID", this.saleOrderBillEntity.BID);
                    parameters.Add("@EID", this.saleOrderBillEntity.EID);
                    parameters.Add("@KID", this.saleOrderBillEntity.KID);
                    parameters.Add("@BillDate", this.saleOrderBillEntity.BillDate);
                    parameters.Add("@BillCode", this.saleOrderBillEntity.BillCode);
                    parameters.Add("@BillType", (int)this.saleOrderBillEntity.BillType);
                    parameters.Add("@TotalMoney", this.saleOrderBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", this.saleOrderBillEntity.NTotalMoney);
                    parameters.Add("@TotalQty", this.saleOrderBillEntity.TotalQty);
                    parameters.Add("@Period", this.saleOrderBillEntity.Period);
                    parameters.Add("@Explain", this.saleOrderBillEntity.Explain);
                    parameters.Add("@ReachDate", (this.saleOrderBillEntity.ReachDate == "") ? null : this.saleOrderBillEntity.ReachDate);
                    parameters.Add("@Comment", this.saleOrderBillEntity.Comment);
                    // An update records the current session employee as the reviser. An insert
                    // records the entity's Maker instead.
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@Tax", this.saleOrderBillEntity.Tax);
                    parameters.Add("@WayMode", this.saleOrderBillEntity.WayMode);
                    parameters.Add("@WayBillCode", this.saleOrderBillEntity.WayBillCode);
                    parameters.Add("@ArticlesNumber", this.saleOrderBillEntity.ArticlesNumber);
                    parameters.Add("@PackWay", this.saleOrderBillEntity.PackWay);
                    parameters.Add("@CarrierUnitID", this.saleOrderBillEntity.CarrierUnitID);
                    parameters.Add("@DID", this.saleOrderBillEntity.DID);
                    parameters.Add("@SID", this.saleOrderBillEntity.SID);
                    parameters.Add("@Deposit", this.saleOrderBillEntity.Deposit);
                    parameters.Add("@NDeposit", this.saleOrderBillEntity.NDeposit);
                    parameters.Add("@CId", this.saleOrderBillEntity.CID);
                    parameters.Add("@Rate", this.saleOrderBillEntity.Rate);
                    parameters.Add("@DEALBID", this.saleOrderBillEntity.DealBID);
                    parameters.Add("@Discount", this.saleOrderBillEntity.Discount);
                    parameters.Add("@AID", this.saleOrderBillEntity.AID);
                    parameters.Add("@TotalInMoney", this.saleOrderBillEntity.TotalInMoney);
                    parameters.Add("@NTotalInMoney", this.saleOrderBillEntity.NTotalInMoney);
                    parameters.Add("@IfMulAccount", this.saleOrderBillEntity.MultAType.Count > 1);
                    parameters.Add("@PrePriceNum", this.saleOrderBillEntity.PrePriceNum);
                    parameters.Add("@VipCardID", this.saleOrderBillEntity.VipId);
                    parameters.Add("@importtype", this.saleOrderBillEntity.ImportType);
                    parameters.Add("@FeePayType", this.saleOrderBillEntity.FeePayType);
                    parameters.Add("@PreferenceMoney", this.saleOrderBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", this.saleOrderBillEntity.NPreferenceMoney);
                    parameters.Add("@TotalFee", this.saleOrderBillEntity.TotalFee);
                    parameters.Add("@NTotalFee", this.saleOrderBillEntity.NTotalFee);

                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    // The update procedure reports failure through the same output parameter, as a
                    // negative code.
                    this.IDbContext.Execute("Gp_UpdateOrderIndex", parameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    retVal = parameters.Get<int>("@returnValue");
                }
                catch (SqlException sqlEx)
                {
                    this.Logger.Error(sqlEx);
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        //遇到错误让其回滚
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新订单索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新订单索引失败，请确认后重试！");
                }
                if (retVal < 0)
                {
                    // The codes are checked in order. -6 means the order has been stopped, -7
                    // means an invalid or deleted draft, and any other negative value gets the
                    // generic update-failed message.
                    BillHandleResultException.ThrowError(retVal == -6, "该订单已被中止，请确认后重试！");
                    BillHandleResultException.ThrowError(retVal == -7, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");

                    BillHandleResultException.ThrowError(true, "更新订单索引失败，请确认后重试");
                }

            }
        }

        /// <summary>
        /// 保存订单明细更新
        /// </summary>
        private void BillDetailDTSave()
        {

            // Fee rows are appended before the detail table is built, keyed by the bill type and
            // the final BillNumberId.
            this.BaseUtil.AppendFeeToTable(this.saleOrderBillEntity.FeeDetails, this.saleOrderBillEntity.BillType, this.saleOrderBillEntity.BillNumberId);

            // These names define every column of the @details table sent to the procedure. The
            // loop below fills each of them for every line.
            string[] detailColumns = new string[]
            {
                 "BillNumberID"
                , "BillType"
                , "BillDate"
                , "ID"
                , "PID"
                , "KID"
                , "SID"
                , "UID"
                , "Qty"
                , "AllotQty"
                , "Price"
                , "NPrice"
                , "Total"
                , "NTotal"
                , "Discount"
                , "DiscountPrice"
                , "NDiscountPrice"
                , "DiscountTotal"
                , "NDiscountTotal"
                , "Tax"
                , "TaxPrice"
                , "NTaxPrice"
                , "TaxTotal"
                , "NTaxTotal"
                , "TaxMoney"
                , "NTaxMoney"
                , "MUID"
                , "IsBaseUnitID"
                , "MQty"
                , "MUnitRate"
                , "MUnitMsg"
                , "MPrice"
                , "NMPrice"
                , "MDiscountPrice"
                , "NMDiscountPrice"
                , "MTaxPrice"
                , "NMTaxPrice"
                , "FloatUID"
                , "FloatUnitRate"
                , "FloatUnitMsg"
                , "FloatQty"
                , "ReachDate"
                , "ReachQty"
                , "ReachFloatQty"
                , "ReachDiscountTotal"
                , "ReachNDiscountTotal"
                , "ReachTaxTotal"
                , "ReachNTaxTotal"
                , "ReferQty"
                , "Remarks"
                , "CargoID"
                , "FromBillNumberID"
                , "FromBillID"
                , "FromBillType"
                , "ItemID"
                , "GoodsCostPrice"
                , "GoodsCostOrder"
                , "GoodsNumber"
                , "ProduceDate"
                , "ValidDate"
                , "IsGift"
                , "IsService"
                , "IsStop"
                , "IsGoodsBillRefer"
                , "IsDone"
                , "IsAllotDone"
                , "PriceSource"
                , "StopReason"
                , "ShowOrder"
                , "PriceDetailID"
                , "PriceRuleID"
                , "ReferCostPrice"
                , "DelayType"
                , "DelayDay"
                , "DelayDate"
                , "CanAlert"
                , "IfPromotion"
                , "BomType"
                , "PBUsercodeID"
                , "TotalFee"
                , "NTotalFee"
                , "PQType"
                , "PQRatio"
            };

            //业务逻辑主键：BillNumberID + UID + PID;
            DataTable details = new DataTable();
            // Columns are created with only a name, so the DataTable gives them its default column
            // type.
            foreach (var column in detailColumns)
                details.Columns.Add(column);

            // Writes one row per detail line, in the entity's order.
            foreach (var od in this.saleOrderBillEntity.Details)
            {
                // An empty DelayDate becomes DateTime.MinValue. Any non-empty ReachDate is later
                // than that value.
                DateTime maxReachDate = string.IsNullOrEmpty(od.DelayDate) ? DateTime.MinValue : DateTime.Parse(od.DelayDate);
                DataRow dr = details.NewRow();
                dr["BillNumberID"] = this.saleOrderBillEntity.BillNumberId;
                dr["BillType"] = (int)this.saleOrderBillEntity.BillType;
                dr["BillDate"] = this.saleOrderBillEntity.BillDate;
                dr["ID"] = od.ID;
                dr["PID"] = od.PID;
                dr["KID"] = od.KID;
                dr["SID"] = this.saleOrderBillEntity.SID;
                dr["UID"] = od.UID;
                dr["Qty"] = od.Qty;
                dr["AllotQty"] = od.AllotQty;
                dr["Price"] = od.Price;
                dr["NPrice"] = od.NPrice;
                dr["Total"] = od.Total;
                dr["NTotal"] = od.NTotal;
                dr["Discount"] = od.Discount;
                dr["DiscountPrice"] = od.DiscountPrice;
                dr["NDiscountPrice"] = od.NDiscountPrice;
                dr["DiscountTotal"] = od.DiscountTotal;
                dr["NDiscountTotal"] = od.NDiscountTotal;
                dr["Tax"] = od.Tax;
                dr["TaxPrice"] = od.TaxPrice;
                dr["NTaxPrice"] = od.NTaxPrice;
                dr["TaxTotal"] = od.TaxTotal;
                dr["NTaxTotal"] = od.NTaxTotal;
                dr["TaxMoney"] = od.TaxMoney;
                dr["NTaxMoney"] = od.NTaxMoney;
                dr["MUID"] = od.MUID;
                // Marks the line as being in its base unit when the auxiliary unit id equals the
                // line unit id.
                dr["IsBaseUnitID"] = od.MUID == od.UID ? 1 : 0;
                dr["MQty"] = od.MQty;
                dr["MUnitRate"] = od.MUnitRate;
                dr["MUnitMsg"] = od.MUnitMsg;
                dr["MPrice"] = od.MPrice;
                dr["NMPrice"] = od.NMPrice;
                dr["MDiscountPrice"] = od.MDiscountPrice;
                dr["NMDiscountPrice"] = od.NMDiscountPrice;
                dr["MTaxPrice"] = od.MTaxPrice;
                dr["NMTaxPrice"] = od.NMTaxPrice;
                dr["FloatUID"] = od.FloatUID;
                dr["FloatUnitRate"] = od.FloatUnitRate;
                dr["FloatUnitMsg"] = od.FloatUnitMsg;
                dr["FloatQty"] = od.FloatQty;
                // A missing or empty reach date is stored as null. Other values are cut to the short
                // date form.
                dr["ReachDate"] = string.IsNullOrEmpty(od.ReachDate) ? null : DateTime.Parse(od.ReachDate).ToShortDateString();
                dr["ReachQty"] = od.ReachQty;
                dr["ReachFloatQty"] = od.ReachFloatQty;
                dr["ReachDiscountTotal"] = od.ReachDiscountTotal;
                dr["ReachNDiscountTotal"] = od.ReachNDiscountTotal;
                dr["ReachTaxTotal"] = od.ReachTaxTotal;
                dr["ReachNTaxTotal"] = od.ReachNTaxTotal;
                dr["ReferQty"] = od.ReferQty;
                dr["Remarks"] = od.Remarks;
                dr["CargoID"] = od.CargoID;
                dr["FromBillNumberID"] = od.FromBillNumberID;
                dr["FromBillID"] = od.FromBillID;
                dr["FromBillType"] = (int)od.FromBillType;
                dr["ItemID"] = od.ItemID;
                // The line's own cost price is kept only when the Costing setting is 3, or when it
                // is 4 and the line's costing method is 3. Otherwise -1 is stored.
                dr["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && od.CostingMethod == 3) ? od.GoodsCostPrice : -1;
                dr["GoodsCostOrder"] = od.GoodsCostOrder;
                dr["GoodsNumber"] = od.GoodsNumber;
                dr["ProduceDate"] = od.ProduceDate;
                dr["ValidDate"] = od.ValidDate;
                dr["IsGift"] = od.IsGift;
                dr["IsService"] = od.IsService;
                dr["IsStop"] = od.IsStop;
                dr["IsGoodsBillRefer"] = od.IsGoodsBillRefer;
                dr["IsDone"] = od.IsDone;
                dr["IsAllotDone"] = od.IsAllotDone;
                dr["PriceSource"] = od.PriceSource;
                dr["StopReason"] = od.StopReason;
                // The client's row index is stored as ShowOrder, so the line order survives a save
                // and reload.
                dr["ShowOrder"] = od.__RowIndex;
                dr["PriceRuleID"] = od.PriceRuleID;
                dr["PriceDetailID"] = od.PriceDetailID;
                dr["ReferCostPrice"] = od.ReferCostPrice;
                // For a line with DelayType 2 whose ReachDate is after its DelayDate, the delay is
                // cleared in these four columns: type 0, day 0, date null and alert off. For
                // example, a reach date one day past the delay date clears it, while an equal
                // reach date keeps it. With an empty DelayDate, any reach date clears it.
                dr["DelayType"] = od.DelayType == 2 && !string.IsNullOrEmpty(od.ReachDate) && DateTime.Parse(od.ReachDate) > maxReachDate ? 0 : od.DelayType;
                dr["DelayDay"] = od.DelayType == 2 && !string.IsNullOrEmpty(od.ReachDate) && DateTime.Parse(od.ReachDate) > maxReachDate ? 0 : od.DelayDay;
                dr["DelayDate"] = od.DelayType == 2 && !string.IsNullOrEmpty(od.ReachDate) && DateTime.Parse(od.ReachDate) > maxReachDate ? null : string.IsNullOrEmpty(od.DelayDate) ? null : od.DelayDate;
                dr["CanAlert"] = od.DelayType == 2 && !string.IsNullOrEmpty(od.ReachDate) && DateTime.Parse(od.ReachDate) > maxReachDate ? false : od.CanAlert;
                dr["IfPromotion"] = od.IfPromotion;
                dr["BomType"] = od.BomType;
                dr["TotalFee"] = od.TotalFee;
                dr["NTotalFee"] = od.NTotalFee;
                dr["PBUsercodeID"] = od.PBUsercodeID;
                // Both columns are always written as 0 by this save.
                dr["PQType"] = 0;
                dr["PQRatio"] = 0;
                details.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberId", this.saleOrderBillEntity.BillNumberId);
                parameters.Add("@billType", (int)this.saleOrderBillEntity.BillType);
                parameters.Add("@BillDate", this.saleOrderBillEntity.BillDate);
                parameters.Add("@details", details);
                // Fee details go as a second table parameter, built with ToDataTable from the
                // entity's fee list.
                parameters.Add("@FeeDetails", this.saleOrderBillEntity.FeeDetails.ToDataTable());

                // One procedure call writes every detail and fee row of the bill inside the save
                // transaction.
                this.IDbContext.Execute("Gp_UpdateOrderBillDT", parameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException sqlEx)
            {
                this.Logger.Error(sqlEx);
                // Same error mapping as the index save: a class 16 database message is shown
                // as-is, and anything else gets the generic detail-creation message.
                if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                {
                    //遇到错误让其回滚
                    BillHandleResultException.ThrowError(true, sqlEx.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建订单明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建订单明细失败，请确认后重试！");
            }

        }
        /// <summary>
        /// 更新虚拟库存
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        private void BillDealOrderQTY(long billnumberid, int billtype)
        {
            // Virtual stock is changed only when the setting is on. The "+" flag is passed to the
            // procedure for this bill.
            if (UserConfigSetting.isVirtualStock)
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@BillNumberID", billnumberid);
                parameters.Add("@BillType", billtype);
                parameters.Add("@EffectFlag", "+");
                this.IDbContext.Execute("GP_Deal_OrderQTY", parameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
        }
        #endregion

        #region 自动生收预收单
        /// <summary>
        /// 根据按订单金额生成收款单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param> 
        /// <returns></returns>
        public BillHandleResult GenerateDepositBill(long billnumberid, BillType billtype)
        {
            // The result starts as an error. Every early return below therefore means that no bill
            // was generated, sometimes with a permission message.
            var result = new BillHandleResult();
            result.Type = MsgType.WithError;
            var message = "";
            int ifautodadecombine = 0;
            string strreturncode = "";
            object headinfo = null;
            // The first context only checks the order header and is disposed before the generating
            // procedure runs.
            var db = IDbContext = this.DbContextFacotry.Create();
            using (db)
            {
                // A row is found only when both deposit amounts are non-zero and IfAudit is 1 or
                // 4. The query matches on BillNumberID alone.
                var sql = "SELECT BillNumberID FROM dbo.Bill_OrderIndex WHERE BillNumberID=@billnumberid And Deposit<>0 And NDeposit<>0 AND IfAudit IN(1,4) ";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", billnumberid);
                headinfo = IDbContext.QueryFirstOrDefault(sql, parameters, IDbContext.Transaction);
            }
            if (headinfo == null)
                return result;//要求订金大于0

            // Each order kind needs its own auto-generation setting. A combination order needs
            // AllowAutoCreatCombin, and a sale order needs AllowAutoCreatSale.
            if (billtype == BillType.COMBINATION_ORDERBILL_VCHTYPE && !UserConfigSetting.AllowAutoCreatCombin)
                return result;

            if ((int)billtype == (int)BillType.SALEORDER_VCHTYPE && !UserConfigSetting.AllowAutoCreatSale)
                return result;

            if ((int)billtype == (int)BillType.SALEORDER_VCHTYPE)
            {
                // The item setting picks the bill kind: 0 means a gathering bill, and anything
                // else means a pre-gathering bill. The user needs the matching entry permission.
                // Other bill types skip these checks.
                message = UserConfigSetting.AllowAutoCreatSaleItem == 0 ? "收款单" : "预收款单";
                if (UserConfigSetting.AllowAutoCreatSaleItem == 0
                    && !LimitSetting.LIMIT_GATHERING_BILL)
                {
                    result.Message = "\n因没有收款单录入权限，无法自动生单！";
                    return result;
                }
                if (UserConfigSetting.AllowAutoCreatSaleItem != 0
                    && !LimitSetting.LIMIT_PREGATHER_BILL)
                {
                    result.Message = "\n因没有预收款单录入权限，无法自动生单！";
                    return result;
                }
            }
            else if (billtype == BillType.COMBINATION_ORDERBILL_VCHTYPE)
            {
                message = UserConfigSetting.AllowAutoCreatCombinItem == 0 ? "收款单" : "预收款单";
                if (UserConfigSetting.AllowAutoCreatCombinItem == 0
                    && !LimitSetting.LIMIT_GATHERING_BILL)
                {
                    result.Message = "\n因没有收款单录入权限，无法自动生单！";
                    return result;
                }
                if (UserConfigSetting.AllowAutoCreatCombinItem != 0
                    && !LimitSetting.LIMIT_PREGATHER_BILL)
                {
                    result.Message = "\n因没有预收款单录入权限，无法自动生单！";
                    return result;
                }
            }

            // A second context runs the generating procedure, which reports the new bill's id and
            // code through output parameters.
            IDbContext = db = this.DbContextFacotry.Create();
            using (db)
            {
                SqlDbParameters parameters1 = new SqlDbParameters();
                parameters1.Add("@nBillID", billnumberid);
                parameters1.Add("@nBillType", (int)billtype);
                parameters1.Add("@intReturnID", ifautodadecombine, DbType.Int32, ParameterDirection.Output);
                parameters1.Add("@strReturnBillCode", strreturncode, DbType.String, ParameterDirection.Output);
                parameters1.Add("@OperatorID", SessionManager.EID);
                IDbContext.Execute("GP_OrderBill_CreateBill", parameters1, IDbContext.Transaction, null, CommandType.StoredProcedure);
                strreturncode = parameters1.Get<string>("strReturnBillCode");
                ifautodadecombine = parameters1.Get<int>("intReturnID");
            }

            // A positive id means a bill was created. The result becomes OK and carries the new
            // code and id.
            if (ifautodadecombine > 0)
            {
                result.Type = MsgType.WithOk;
                result.Message = strreturncode;
                result.BillNumberid = ifautodadecombine;
            }

            // A return of -999 is also reported as OK, but with an empty message and -999 as the
            // id. Any other non-positive value keeps the error type with an empty message.
            if (ifautodadecombine == -999)
            {
                result.Type = MsgType.WithOk;
                result.Message = "";
                result.BillNumberid = ifautodadecombine;
            }
            return result;
        }
        /// <summary>
        /// 自动生成收款单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        public BillHandleResult AutoPostGatherBill(long billnumberid)
        {
            using (var db = this.DbContextFacotry.Create())
            {
                // The gathering service is built here over the same factory. The loads below read
                // the draft bill by the given id.
                GatheringBillDomainService IGatheringBill = new GatheringBillDomainService(this.DbContextFacotry);
                // The header, detail lines, bill totals and goods totals of the draft are loaded
                // by separate procedures and attached to one input object.
                GatheringBillInput InObj = db.Query<GatheringBillInput>(
                                            "[Web_Stat_ArApBillIndexDraftQuery]",
                                            new { BillNumberId = billnumberid },
                                            null, true, null, CommandType.StoredProcedure).FirstOrDefault();


                List<GatheringBillDetailInput> Details = db.Query<GatheringBillDetailInput>(
                   "[Web_Stat_GatheringBillDetailDraftQuery]",
                   new { BillNumberId = billnumberid },
                   null, true, null, CommandType.StoredProcedure).ToList();

                InObj.Details = Details;
                List<CompleteTotalByBillInput> BillDetails = db.Query<CompleteTotalByBillInput>(
                  "[Web_Stat_CompleteTotalQuery]",
                  new { BillNumberId = billnumberid },
                  null, true, null, CommandType.StoredProcedure).ToList();

                InObj.BillDetails = BillDetails;

                List<CompleteTotalByGoodsInput> GoodsDetails = db.Query<CompleteTotalByGoodsInput>(
                  "[Web_Stat_CompleteGoodsTotalQuery]",
                  new { BillNumberId = billnumberid },
                  null, true, null, CommandType.StoredProcedure).ToList();

                InObj.GoodsDetails = GoodsDetails;

                var headerValidator =IocInstance.Resolve<GatheringBillHeaderValidator>();
                var detailValidator =IocInstance.Resolve<GatheringBillDetailValidator>();
                var billValidator =IocInstance.Resolve<TelriDor.Web.CommonModules.Validation.UserParam.BillDefineValidator>();

                #region 映射到GatheringBillEntity对象
                // The draft input is mapped to the entity that the gathering service posts. The
                // mapping happens before the Draft flags on the input are changed below.
                var config = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<GatheringBillInput, GatheringBillEntity>();
                    configExpression.CreateMap<CompleteTotalByBillInput, CompleteTotalByBillEntity>();
                    configExpression.CreateMap<CompleteTotalByGoodsInput, CompleteTotalByGoodsEntity>();
                    configExpression.CreateMap<GatheringBillDetailInput, GatheringBillDetailEntity>();
                });
                GatheringBillEntity entity = config.CreateMapper().Map<GatheringBillEntity>(InObj);
                #endregion

                // Draft is set to false only while the header and detail validators run on the
                // input. The bill-definition validator checks the mapped entity instead.
                InObj.Draft = false;
                List<ValidationResult> results = headerValidator.Validate(InObj);
                if (results != null && results.Any())
                {
                    // Only the first validation error of each validator is raised, as a
                    // BillHandleResultException.
                    throw new BillHandleResultException(results[0].ErrorMessage);
                }
                List<ValidationResult> detailresults = detailValidator.Validate(InObj);
                if (detailresults != null && detailresults.Any())
                {
                    throw new BillHandleResultException(detailresults[0].ErrorMessage);
                }

                List<ValidationResult> billresults = billValidator.Validate(entity);
                if (billresults != null && billresults.Any())
                {
                    throw new BillHandleResultException(billresults[0].ErrorMessage);
                }
                InObj.Draft = true;
                // The posted entity skips both the audit and the save step inside Pass, because
                // the draft already exists.
                entity.IfSkipAudit = true;
                entity.IfSkipSave = true;
                return IGatheringBill.Pass(entity);
            }
        }

        /// <summary>
        /// 自动生成预收款单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        public BillResultOutput AutoPostPreBill(long billnumberid)
        {
            using (var db = this.DbContextFacotry.Create())
            {
                // Follows the same steps as the gathering case: the draft header and lines are
                // loaded by bill id, validated with Draft set to false, then posted with Draft and
                // IfSkipSave set.
                PreSettleBillAppService PreBillppService =IocInstance.Resolve<PreSettleBillAppService>();
                PreSettleBillInput InObj = db.Query<PreSettleBillInput>(
                  "[Web_Stat_ArApBillIndexDraftQuery]",
                  new { BillNumberId = billnumberid },
                  null, true, null, CommandType.StoredProcedure).FirstOrDefault();


                List<PreSettleBillInputDetail> Details = db.Query<PreSettleBillInputDetail>(
                  "[Web_Stat_PreBillDetailDraftQuery]",
                  new { BillNumberId = billnumberid },
                  null, true, null, CommandType.StoredProcedure).ToList();

                InObj.Details = Details;
                // IfSkipAudit is set before validation here. The gathering case sets it on the
                // mapped entity after validation.
                InObj.IfSkipAudit = true;
                var headerValidator =IocInstance.Resolve<PreSettleBillHeaderValidator>();
                var detailValidator =IocInstance.Resolve<PreSettleBillDetailValidator>();
                var billValidator =IocInstance.Resolve<TelriDor.Web.CommonModules.Validation.UserParam.BillDefineValidator>();
                InObj.Draft = false;
                List<ValidationResult> results = headerValidator.Validate(InObj);
                if (results != null && results.Any())
                {
                    throw new BillHandleResultException(results[0].ErrorMessage);
                }
                List<ValidationResult> detailresults = detailValidator.Validate(InObj);
                if (detailresults != null && detailresults.Any())
                {
                    throw new BillHandleResultException(detailresults[0].ErrorMessage);
                }

                List<ValidationResult> billresults = billValidator.Validate(InObj);
                if (billresults != null && billresults.Any())
                {
                    throw new BillHandleResultException(billresults[0].ErrorMessage);
                }

                InObj.Draft = true;
                InObj.IfSkipSave = true;
                return PreBillppService.Pass(InObj);

            }
        }
        /// <summary>
        /// 自动生成进货单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        public BillResultOutput AutoPostBuyBill(long billnumberid)
        {
            using (var db = this.DbContextFacotry.Create())
            {
                BuyBillAppService BillAppService =IocInstance.Resolve<BuyBillAppService>();
                var detailValidator =IocInstance.Resolve<BuyBillDetailValidator>();
                var headerValidator =IocInstance.Resolve<BuyBillHeaderValidator>();
                var billValidator =IocInstance.Resolve<TelriDor.Web.CommonModules.Validation.UserParam.BillDefineValidator>();
                // The stored buy bill is loaded through its app service with the buy bill type,
                // then mapped to the input shape that Pass accepts.
                BuyBill_LoadBillDto entity = BillAppService.LoadBill(billnumberid, BillType.BUY_VCHTYPE);

                #region 映射到BuyBillInput对象
                var config1 = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyBill_LoadBillDto, BuyBillInput>();
                    configExpression.CreateMap<BuyBillDetail, BuyBillInputDetail>();
                });
                BuyBillInput InObj = config1.CreateMapper().Map<BuyBillInput>(entity);

                #endregion

                // Validation sees the bill as non-draft with audit skipped. Before posting, save
                // is also skipped and Draft is set back to true.
                InObj.IfSkipAudit = true;
                InObj.Draft = false;
                List<ValidationResult> results = headerValidator.Validate(InObj);
                if (results != null && results.Any())
                {
                    throw new BillHandleResultException(results[0].ErrorMessage);
                }
                List<ValidationResult> detailresults = detailValidator.Validate(InObj);
                if (detailresults != null && detailresults.Any())
                {
                    throw new BillHandleResultException(detailresults[0].ErrorMessage);
                }

                List<ValidationResult> billresults = billValidator.Validate(InObj);
                if (billresults != null && billresults.Any())
                {
                    throw new BillHandleResultException(billresults[0].ErrorMessage);
                }
                InObj.IfSkipSave = true;
                InObj.Draft = true;
                return BillAppService.Pass(InObj);
            }
        }
        /// <summary>
        /// 自动生成销售单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        public BillResultOutput AutoPostSaleBill(long billnumberid,IPassVchBatch helper)
        {
            using (var db = this.DbContextFacotry.Create())
            {
                SaleBillAppService saleBillAppService =IocInstance.Resolve<SaleBillAppService>();

                // The sale bill is loaded and wrapped as a single-entry batch so it can be posted
                // through the caller's batch-pass helper.
                SaleBill_LoadBillDto saleBill_LoadBillDto = saleBillAppService.LoadBill(billnumberid);
                BillBatchPassInfoDto billBatchPassInfoDto = new BillBatchPassInfoDto();
                List<BillBatchPassInfoDetail> Details = new List<BillBatchPassInfoDetail>();
                BillBatchPassInfoDetail _BillBatchPassInfoDetail = new BillBatchPassInfoDetail();
                _BillBatchPassInfoDetail.BillNumberID = saleBill_LoadBillDto.BillNumberID;
                _BillBatchPassInfoDetail.BillType = saleBill_LoadBillDto.BillType;
                _BillBatchPassInfoDetail.BillCode = saleBill_LoadBillDto.BillCode;
                _BillBatchPassInfoDetail.BillDate = Convert.ToDateTime(saleBill_LoadBillDto.BillDate);
                _BillBatchPassInfoDetail.BillTime = saleBill_LoadBillDto.BillTime;
                _BillBatchPassInfoDetail.DealBID = saleBill_LoadBillDto.DealBID;
                _BillBatchPassInfoDetail.BID = saleBill_LoadBillDto.BID;
                _BillBatchPassInfoDetail.DID = saleBill_LoadBillDto.DID;
                _BillBatchPassInfoDetail.EID = saleBill_LoadBillDto.EID;
                _BillBatchPassInfoDetail.NTotalMoney = saleBill_LoadBillDto.NTotalMoney;

                Details.Add(_BillBatchPassInfoDetail);
                billBatchPassInfoDto.BillInfos = Details;
                // The helper receives a batch holding only this bill.
                return helper.BatchPass(billBatchPassInfoDto, 0, null);


            }
        }
        #endregion

        #region 是否已生成采购订单
        /// <summary>
        /// 是否已生成采购订单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public IHashObject ExistsGenerateBuyOrderBill(long billnumberID)
        {
            // Finds order lines copied from the given bill, matched by FromBillNumberID with no
            // filter on bill type, and returns the code and id of the first matching order.
            string sql = @"SELECT i.BillCode,i.BillNumberID FROM Bill_OrderBill b INNER JOIN Bill_OrderIndex i ON b.BillNumberID=i.BillNumberId  where b.FromBillNumberID=@billnumberid";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@billnumberid", billnumberID);
            using (var dal = this.DbContextFacotry.Create())
            {
                return dal.SelectFirstRow(sql, parameters, null);
            }

        }


        #endregion

        #region 记录单据操作日志
        /// <summary>
        /// 记录单据操作日志
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, long dealbid, long bid, long eid, long did, decimal ntotalmoney, BillOperationType type,bool draft)
        {
            // Logging happens only when the named logger action is registered and reports itself
            // as enabled. Otherwise the call does nothing.
            var write = IocInstance.Resolve<TelriDor.Web.Logger.ILoggerAction>("BillOperationLogExecute");
            if (write != null && write.IsWrite("BillOperationLogExecute"))
            {
                IHashObject info = new HashObject();
                info.Add("billnumberid", BillNumberID);
                info.Add("billtype", BillType);
                info.Add("billcode", BillCode);
                info.Add("billdate", BillDate);
                info.Add("dealbid", dealbid);
                info.Add("bid", bid);
                info.Add("eid", eid);
                info.Add("did", did);
                info.Add("ntotalmoney", ntotalmoney);
                info.Add("operationtype", type);
                info.Add("operateeid", SessionManager.EID);
                info.Add("draft", draft);
                // Adds the operator's employee id and client IP to the caller's values before
                // writing the log entry.
                info.Add("ip", this.GetIP());
                TelriDor.Web.Logger.LogWrite.BillOperation(info);
            }

        }
        #endregion

        #region 更新单据状态
        /// <summary>
        /// 更新单据状态
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        public void UpdateOrderState(long billnumberid, int billtype)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", billnumberid);
            parameters.Add("@intBillType", billtype);

            // Runs the order-state procedure inside the current save transaction.
            this.IDbContext.Execute("GP_AuditingCheckOrderState", parameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 更新询价状态
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        public void UpdateRequestState(long billnumberid, int billtype)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", billnumberid);
            parameters.Add("@intBillType", billtype);
            // Line flag: 0 when nothing has been requested, 1 when the requested quantity covers
            // Qty, 2 when partly requested. For example, Qty 10 with RequestQty 4 gives 2.
            string sql = @"update A set A.IsRequest=CASE WHEN A.RequestQty = 0 THEN 0 WHEN A.RequestQty >= A.Qty THEN 1 ELSE 2 END
                    FROM dbo.Bill_OrderBill A 
                    where A.billnumberid =@intBillNumberID and A.billtype = @intBillType ";

            this.IDbContext.Execute(
            sql, parameters, this.IDbContext.Transaction);

            // Header flag: 0 when no line has any requested quantity, 1 when every line is 1, and
            // 2 otherwise. It runs after the line update so it reads the new line flags.
            sql = @"update dbo.Bill_OrderIndex set IsRequest=
                    (select case when SUM(requestqty) = 0 then 0
                                 when count(*)=sum(case when IsRequest=1 then 1 else 0 end) then 1 
                                 ELSE 2 END 
                                 from dbo.Bill_OrderBill 
                                 where billnumberid =@intBillNumberID and billtype = @intBillType) 
                    where billnumberid =@intBillNumberID and billtype = @intBillType ";
            this.IDbContext.Execute(
            sql, parameters, this.IDbContext.Transaction);
        }

        /// <summary>
        /// 更新订单转任务状态状态
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        public void UpdateTaskState(long billnumberid, int billtype)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", billnumberid);
            parameters.Add("@intBillType", billtype);

            // Only runs for orders that have at least one self-made task product row. A line
            // counts as referenced when any task row points at it. It counts as done when it is
            // stopped, or when its task quantity reaches a non-zero Qty, for example task quantity
            // 5 against Qty 5.
            string sql = @"UPDATE plb 
			            SET plb.IsSelfMadeTaskRefer=(CASE WHEN ISNULL(p.rcount,0)=0 THEN 0 ELSE 1 END)
				            ,plb.IsSelfMadeDone=(CASE WHEN plb.isstop=1 OR (plb.SelfMadeTaskQty>=qty and qty<>0)THEN 1 ELSE 0 END)   
			            FROM  dbo.Bill_OrderBill plb
					             LEFT JOIN ( 		
								             SELECT  r.FromBillNumberId
										            ,r.FromBillType
										            ,r.FromBillID
										            ,count(1) as rcount 
										            FROM dbo.Bill_SelfMadeTaskBill_Product r
										            INNER JOIN Bill_SelfMadeOrderIndex I ON I.BillType=r.billtype AND I.BillNumberID=r.billnumberID
										            INNER JOIN Bill_OrderBill O ON r.FromBillType=O.BillType
											            AND r.FromBillNumberID=O.BillNumberID
											            AND r.FromBillID=O.ID
								            GROUP BY  r.FromBillNumberId
										             ,r.FromBillType
										             ,r.FromBillID 
							              )  p ON	plb.BillNumberId=p.FromBillNumberId 
										            AND plb.BillType=p.FromBillType
										            AND plb.ID=p.FromBillID	
										
			            WHERE  plb.billnumberid =@intBillNumberID and plb.billtype = @intBillType AND EXISTS(
				            SELECT * FROM dbo.Bill_SelfMadeTaskBill_Product P
				            WHERE P.FromBillNumberId=plb.BillNumberID AND P.FromBillType=plb.BillType
			            )";
            this.IDbContext.Execute(sql, parameters, this.IDbContext.Transaction);
            // Header rollup: done only when every line is done (MIN), referenced when any line is
            // (MAX), and stopped when every line is stopped or the header was already stopped.
            sql = @"UPDATE  idx
					SET idx.IsSelfMadeTaskRefer=dtl.IsBillRefer
						,idx.IsSelfMadeDone=dtl.IsDone	
						,idx.IsStop= (CASE WHEN dtl.isstop=1 OR idx.IsStop=1 THEN 1 ELSE idx.IsStop END)						
			        FROM   dbo.Bill_OrderIndex idx		
				           INNER JOIN (
		   						        SELECT	 MIN(cast(plb.IsSelfMadeDone AS  int)) AS  IsDone
										        ,MIN(cast(plb.isstop AS  int)) AS  isstop
										        ,MAX(cast(plb.IsSelfMadeTaskRefer AS  int)) AS IsBillRefer
										        ,BillNumberId
										        ,BillType
								        FROM Bill_OrderBill plb 
								        WHERE  EXISTS( SELECT FromBillID FROM dbo.Bill_SelfMadeTaskBill_Product rplb 
												        WHERE  rplb.FromBillNumberId=plb.BillNumberId AND rplb.FromBillType=plb.BillType)

								        group by BillNumberId,BillType  ) dtl ON idx.BillNumberId=dtl.BillNumberId AND idx.BillType=dtl.BillType
											
			        WHERE idx.billnumberid =@intBillNumberID and idx.billtype = @intBillType ";
            this.IDbContext.Execute(sql, parameters, this.IDbContext.Transaction);
        }
        #endregion
        /// <summary>
        /// 写入销售单询报价数据
        /// </summary>
        private void WriteSaleDataDone()
        {
            try
            {

                // Recomputes the header request flag from this bill's lines: 1 when all are 1, 0
                // when their sum is 0, and 2 otherwise.
                string sql = @"update dbo.Bill_OrderIndex set Bill_OrderIndex.IsRequest=a.IsRequest
                              from (select a.billnumberid, a.billtype,case when(select count(*) from Bill_OrderBill where billnumberId = a.billnumberid and billtype = a.billtype) = sum(case when IsRequest = 1 then 1 else 0 end) then 1 when sum(IsRequest)= 0 then 0 else 2 end IsRequest from dbo.Bill_OrderBill a
                              where a.billnumberid=@billnumberid and a.billtype=@billtype
                              GROUP by a.billnumberid,a.billtype) a where a.billnumberid = Bill_OrderIndex.billnumberid and a.billtype = Bill_OrderIndex.billtype";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", this.saleOrderBillEntity.BillNumberId);
                parameters.Add("@billtype", this.saleOrderBillEntity.BillType);
                this.IDbContext.Execute(sql, parameters, this.IDbContext.Transaction);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                // Any failure is logged and turned into a bill error, so Save rolls back with a
                // request-data message instead of a raw exception.
                BillHandleResultException.ThrowError(true, "销售订单保存回写询报价数据报错！");
            }
        }

        /// <summary>
        /// 获取客户端IP
        /// </summary>
        /// <returns></returns>
        private string GetIP()
        {
            // Returns an empty string when there is no current HTTP request, for example during a
            // background run.
            if (System.Web.HttpContext.Current == null)
                return string.Empty;
            System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;
            if (Request == null)
            {

                return string.Empty;
            }
            // The forwarded header is tried first, then the remote address, then UserHostAddress.
            string returnIP = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(returnIP))
            {
                returnIP = Request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(returnIP))
            {
                returnIP = Request.UserHostAddress;
            }

            string patternIP = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(returnIP) && System.Text.RegularExpressions.Regex.IsMatch(returnIP, patternIP))
            {
                return returnIP;
            }
            return "127.0.0.1";
        }

        /// <summary>
        /// 保存前确保涉及的删行数据允许删除
        /// </summary>
        private void BeforSaveHandle()
        {
            // Runs the request and price handling for the bill's current type, id and code on the
            // save transaction, before the index and lines are rewritten.
            var service = new BillDeleteService();
            int returnvalue = 0;
            string returnmsg = string.Empty;
            service.RequestAndPriceHandle((BillType)this.saleOrderBillEntity.BillType, (int)this.saleOrderBillEntity.BillNumberId, this.saleOrderBillEntity.BillCode,
            this.IDbContext, ref returnmsg, ref returnvalue);
            // Only an existing bill has partner-by-product records to deduct. They are built from
            // the lines being saved: each line's id, product, price, quantity and discount total,
            // together with the order's partner.
            if (this.saleOrderBillEntity.BillNumberId > 0)
            {
                var recordService = new BtypeRecordAppService();
                recordService.BtypeRecordByPidDeduction(this.saleOrderBillEntity.BillNumberId, this.saleOrderBillEntity.BillType, this.saleOrderBillEntity.BillDate,
                    this.saleOrderBillEntity.Details.Select(a => new BtypeRemenberByPidDto()
                    {
                        BillID = (long)a.ID,
                        DealBID = this.saleOrderBillEntity.DealBID,
                        DiscountMoney = a.DiscountTotal,
                        PID = a.PID,
                        Price = a.Price,
                        Qty = a.Qty
                    }).ToList(), false, null);

            }
        }
        /// <summary>
        /// 保存后数据操作
        /// </summary>
        private void AfterSaveHandle()
        {
            //执行单据索引状态
            SqlDbParameters parameters = new SqlDbParameters();
            // The header is stopped only when every line is stopped. For example, 3 of 3 stopped
            // lines gives 1, and 2 of 3 gives 0.
            string sql = @"update dbo.Bill_OrderIndex set 
                                IsStop=(select case when count(*)=sum(case when IsStop=1 then 1 else 0 end) then 1 else 0 end from dbo.Bill_OrderBill where billnumberid=@BillNumberID and billtype=@BillType)  
                                where billnumberid=@BillNumberID and billtype=@BillType;";
            parameters.Add("@BillNumberID", this.saleOrderBillEntity.BillNumberId);
            parameters.Add("@BillType", this.saleOrderBillEntity.BillType);
            this.IDbContext.Execute(
            sql, parameters, this.IDbContext.Transaction);
        }
    }
}
