/*
 * Saves a buy-request bill inside a caller-supplied database context and manages its audit state,
 * and updates buy-request detail plan flags when later order or buy bills point back at them. Save
 * reads the stored audit status through an auditing provider resolved from the container, refuses
 * bills currently under audit, runs SaveCore, then asks the provider to verify the saved bill and
 * turns the verdict into a BillHandleResult. Any exception inside Save rolls back the shared
 * context; a BillHandleResultException becomes the returned result, anything else is rethrown. The
 * UpdatePlanState overloads run raw SQL in the caller's transaction when a context is given,
 * otherwise in a newly created context that is disposed afterwards, while WriteDetailPlanState
 * always uses the caller's transaction.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain
{
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.FrameWorks;
    using AutoMapper;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
    using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
    using TelriDor.Web.Core.Dogs;
    using System.Linq;

    /// <summary>
    /// BuyRequestBill领域服务
    /// </summary>
    public partial class BuyRequestBillDomainService : BillBaseDominService, IBuyRequestBillDomainService, ITransientDependency
    {
        private readonly ITelriDorSession session;

        /// <summary>
        /// Used only by the UpdatePlanState overloads, to open their own context when the caller
        /// passes none.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        protected BuyRequestBillEntity buyRequestBillEntity { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 构造BuyRequestBillDomainService
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        /// <param name="session"></param>
        /// <param name="dog"></param>
        public BuyRequestBillDomainService(IDbContextFactory dbContextFacotry, ITelriDorSession session, IDogsAppService dog) : base(dog)
        {
            this.session = session;
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public BillHandleResult Save(DomainEntityContext<BuyRequestBillEntity> doMainContext)
        {
            // Starting status for bills that have no number yet; a bill with BillNumberId of 0 or
            // less never queries the provider and is treated as OriginalDraft.
            var ifAudit = IfAuditStatus.OriginalDraft;
            BillHandleResult result;
            try
            {
                // Resolved from the container on each call rather than injected, and used both for
                // the status lookup before saving and for verification after it.
                var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
                #region 单据状态设置
                // Only a bill that already has a positive number can have a stored audit status to
                // look up.
                if (doMainContext.Entity.BillNumberId > 0)
                {
                    QueryBillStatusDto QueryBillStatusDto = new QueryBillStatusDto
                    {
                        BillnumberID = doMainContext.Entity.BillNumberId,
                        BillType = doMainContext.Entity.BillType,
                    };
                    ifAudit = auditingProvider.QueryBillStatus(doMainContext.dbContext, QueryBillStatusDto);
                }
                // The stored status is copied onto the entity before the checks below, so whatever
                // is written later starts from the database's current state.
                doMainContext.Entity.IfAudit = (int)ifAudit;
                // Bills in Auditing or WaitAudit are rejected before SaveCore runs, so nothing has
                // been written yet and no rollback is needed on this path.
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", doMainContext.Entity.BillCode),
                    };
                }
                else if (ifAudit == IfAuditStatus.TurnDown || ifAudit == IfAuditStatus.NoNeedAudit)
                {
                    // A turned-down or no-need-audit bill is reset to OriginalDraft, so saving it
                    // again reopens it for the audit check; for example TurnDown becomes
                    // OriginalDraft before SaveCore.
                    doMainContext.Entity.IfAudit = (int)IfAuditStatus.OriginalDraft;
                }
                #endregion

                // Writes happen inside doMainContext.dbContext; a BillHandleResultException or any
                // other exception thrown from here is caught below and rolls that context back.
                SaveCore(doMainContext);

                // Only when IfAudit, after the resets above, is not 1 is the saved bill sent for
                // audit verification; otherwise control goes straight to the plain success result
                // at the end.
                if (doMainContext.Entity.IfAudit != 1)
                {
                    var msg = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode);
                    // A fresh AutoMapper configuration is built on every save; the header maps by
                    // matching property names, and each detail row maps to a reason-detail whose
                    // KID is always set to 1.
                    var mapperconfig = new MapperConfiguration((configExpression) =>
                    {
                        configExpression.CreateMap<BuyRequestBillEntity, AuditingReasonParams>();
                        configExpression.CreateMap<BuyRequestBillDetailEntity, AuditingReasonDetailsParams>().ForMember(a => a.KID, (opt) => opt.MapFrom(src => 1));
                    });
                    AuditingReasonParams queryParams = mapperconfig.CreateMapper().Map<AuditingReasonParams>(doMainContext.Entity);
                    // The user-defined index and detail values are assigned after mapping, so the
                    // verification input holds the entity's values whatever the map produced for
                    // them.
                    queryParams.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                    queryParams.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                    AuditingVerifyResult auditingResult = auditingProvider.Verify(queryParams);
                    // On an Error verdict the saved data is not rolled back here; the result
                    // carries State Error and joins the save message and the provider's message
                    // with a newline.
                    if (auditingResult.Result(AuditingResult.Error))
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = doMainContext.Entity.BillNumberId,
                            State = BillHandleState.Error,
                            Type = MsgType.WithError,
                            Message = msg + string.Format("\n审核结果:{0}", auditingResult.Msg),
                        };
                    }
                    else if (auditingResult.Result(AuditingResult.Success))
                    {
                        // A Success verdict returns WithAuditConfirm and puts the provider's
                        // message in MetaData, giving the caller what it needs to start the audit.
                        return new BillHandleResult
                        {
                            BillNumberid = doMainContext.Entity.BillNumberId,
                            State = BillHandleState.Success,
                            Type = MsgType.WithAuditConfirm,
                            MetaData = auditingResult.Msg,
                            Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode),
                        };
                    }
                    else if (auditingResult.Result(AuditingResult.NotMatchConditions) || auditingResult.Result(AuditingResult.NotSet))
                    {
                        // When no audit rule matches or none is set, the stored bill is marked
                        // NoNeedAudit in the database and on the entity, then control falls
                        // through to the ordinary success result.
                        auditingProvider.UpdateBillIfAudit(doMainContext.dbContext, new BillAuditUpdateDto
                        {
                            BillnumberID = doMainContext.Entity.BillNumberId,
                            BillType = doMainContext.Entity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit,
                        });
                        doMainContext.Entity.IfAudit = (int)IfAuditStatus.NoNeedAudit;
                    }
                }
                // Reached when verification was skipped, when no rule applied, or when the verdict
                // matched none of the four checked outcomes.
                return new BillHandleResult
                {
                    BillNumberid = doMainContext.Entity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode),
                };
            }
            catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException ex)
            {
                // Rolls back the shared context, then hands back the result carried by the
                // exception instead of propagating it.
                doMainContext.dbContext.Rollback();
                result = ex.HandleResult;
            }
            catch
            {
                // Any other failure also rolls back the shared context, then rethrows with the
                // original stack.
                doMainContext.dbContext.Rollback();
                throw;
            }
            return result;
        }

        /// <summary>
        /// 更新明细二次分解设置
        /// </summary>
        public void UpdatePlanState(List<BillIDEntity> detailEntities, BuyRequestStateEnum planState, IDbContext dbContext = null)
        {
            string sql = "";
            int i = 0;
            // The plan state parameter is shared by every generated statement; only the key
            // parameters vary per detail.
            var data = new SqlDbParameters() { { "@planState", planState } };
            foreach (var item in detailEntities)
            {
                // One UPDATE per detail is appended to a single batch, with parameter names
                // suffixed by the loop index; two details give @billnumberid0, @billtype0, @id0
                // and then @billnumberid1, @billtype1, @id1.
                sql += string.Format("update dbo.Bill_BuyRequestBill set planstate=@planState where billnumberid=@billnumberid{0} and billtype=@billtype{1} and id=@id{2};", i, i, i);
                data.Add("@billnumberid" + i, item.BillNumberID); data.Add("@billtype" + i, item.BillType); data.Add("@id" + i, item.ID);
                i++;
            }
            // Without a caller context, a new one is created and disposed after the batch, and no
            // transaction is passed; with one, the batch joins the caller's transaction.
            if (dbContext == null)
            {
                // Assigning to the parameter changes only the local variable, so the caller's
                // argument is unaffected.
                using (dbContext = DbContextFacotry.Create())
                {
                    dbContext.Execute(sql, param: data);
                }
            }
            else
                dbContext.Execute(sql, param: data, transaction: dbContext.Transaction);
        }

        /// <summary>
        /// 更新明细二次分解设置
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <param name="billType"></param>
        public void UpdatePlanState(long billnumberId, int billType, BuyRequestStateEnum planState, IDbContext dbContext = null)
        {
            string sql = "";
            var data = new SqlDbParameters() { { "@planState", planState } };
            // Unlike the list overload, this updates every detail row of the bill, matched by bill
            // number and type alone.
            sql = "update dbo.Bill_BuyRequestBill set planstate=@planState where billnumberid=@billnumberid and billtype=@billtype;";
            data.Add("@billnumberid", billnumberId); data.Add("@billtype", billType);
            if (dbContext == null)
            {
                using (dbContext = DbContextFacotry.Create())
                {
                    dbContext.Execute(sql, param: data);
                }
            }
            else
                dbContext.Execute(sql, param: data, transaction: dbContext.Transaction);
        }

        /// <summary>
        /// Validation runs before either write, and the bill index is saved before its detail rows,
        /// all through the same context that Save later rolls back on failure.
        /// </summary>
        private void SaveCore(DomainEntityContext<BuyRequestBillEntity> doMainContext)
        {
            var valider = new BuyRequestBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);
            valider.ProcessValidation(true, false);

            BillIndexSave(doMainContext);

            BillDetailDTSave(doMainContext);
        }

        /// <summary>
        /// 采购计划明细流程状态写入
        /// </summary>
        /// <param name="entity"></param>
        public void WriteDetailPlanState<T>(IDbContext dbContext, T entity)
        {
            // Dispatches on the runtime type of entity; a T that is neither an order bill nor a
            // buy bill leaves the database untouched.
            if (entity is BuyOrderBillEntity)
            {
                var billEntity = entity as BuyOrderBillEntity;
                // The SQL runs only if at least one detail row has all three source keys nonzero,
                // meaning it was created from another bill.
                if (billEntity.Details.Where(a => a.FromBillNumberID != 0 && a.FromBillID != 0 && a.FromBillType != 0).Any())
                {
                    var sql = "";
                    var data = new SqlDbParameters() { { "@billnumberId", billEntity.BillNumberId }, { "@billType", billEntity.BillType } };
                    // Follows order bill to ask-price bill to buy-request detail; PlanState stays
                    // 8 if it already is, otherwise becomes 9, and IsOrder stays 1 if it already
                    // is, otherwise becomes 2, with the request index getting the same IsOrder
                    // rule.
                    sql += @"update dbo.Bill_BuyRequestBill set PlanState=case when Bill_BuyRequestBill.PlanState=8 then 8 else 9 end,IsOrder=case when IsOrder=1 then 1 else 2 end
                                           from (select b.FromBillNumberID,b.FromBillID,b.FromBillType from dbo.Bill_OrderBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType
                                           Group by b.FromBillNumberID,b.FromBillID,b.FromBillType) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;

                                   update dbo.Bill_RequestIndex set IsOrder=case when IsOrder=1 then 1 else 2 end from (select b.FromBillNumberID,b.FromBillType from dbo.Bill_OrderBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType
                                           Group by b.FromBillNumberID,b.FromBillType) a
                                           where a.FromBillNumberID=Bill_RequestIndex.BillNumberID and a.FromBillType=Bill_RequestIndex.BillType;";

                    // Same updates for order rows that point straight at the buy-request detail,
                    // without an ask-price bill in between.
                    sql += @"update dbo.Bill_BuyRequestBill set PlanState=case when Bill_BuyRequestBill.PlanState=8 then 8 else 9 end,IsOrder=case when IsOrder=1 then 1 else 2 end
                                           from (select FromBillNumberID,FromBillID,FromBillType from dbo.Bill_OrderBill where BillNumberID=@billnumberId and BillType=@billType Group by FromBillNumberID,FromBillID,FromBillType) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;

                                   update dbo.Bill_RequestIndex set IsOrder=case when IsOrder=1 then 1 else 2 end from (select FromBillNumberID,FromBillType from dbo.Bill_OrderBill where BillNumberID=@billnumberId and BillType=@billType Group by FromBillNumberID,FromBillType) a
                                           where a.FromBillNumberID=Bill_RequestIndex.BillNumberID and a.FromBillType=Bill_RequestIndex.BillType;";
                    // All four statements run as one batch in the caller's transaction, so
                    // dbContext must be non-null here.
                    dbContext.Execute(sql, param: data, transaction: dbContext.Transaction);

                }
            }
            else if (entity is BuyBillEntity)
            {
                var billEntity = entity as BuyBillEntity;
                // Runs if any detail has either a complete source key or a complete order key,
                // since a buy bill can link back through an order bill or directly.
                if (billEntity.Details.Where(a => (a.FromBillNumberID != 0 && a.FromBillID != 0 && a.FromBillType != 0) || (a.OrderBillNumberID != 0 && a.OrderBillID != 0 && a.OrderBillType != 0)).Any())
                {
                    var sql = "";
                    var data = new SqlDbParameters() { { "@billnumberId", billEntity.BillNumberId }, { "@billType", billEntity.BillType } };
                    // Follows buy bill to order bill to ask-price bill to buy-request detail;
                    // PlanState is set to 8 unconditionally and IsBuy stays 1 if it already is,
                    // otherwise becomes 2, while the detail update counts only buy rows with
                    // Redword equal to 0.
                    sql += @"update dbo.Bill_BuyRequestBill set PlanState=8,IsBuy=case when IsBuy=1 then 1 else 2 end
                                           from (select c.FromBillNumberID,c.FromBillType,c.FromBillID from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType and a.Redword=0 Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;

                                   update dbo.Bill_RequestIndex set IsBuy=case when IsBuy=1 then 1 else 2 end from (select c.FromBillNumberID,c.FromBillType from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           inner join dbo.Bill_AskPriceBill c on b.FromBillNumberID=c.BillNumberID and b.FromBillID=c.Id and b.FromBillType=c.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType) a
                                           where a.FromBillNumberID=Bill_RequestIndex.BillNumberID and a.FromBillType=Bill_RequestIndex.BillType;";

                    // Second route: buy bill to order bill, where the order row points directly at
                    // the buy-request detail.
                    sql += @"update dbo.Bill_BuyRequestBill set PlanState=8,IsBuy=case when IsBuy=1 then 1 else 2 end
                                           from (select b.FromBillNumberID,b.FromBillType,b.FromBillID from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType and a.Redword=0 Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;

                                   update dbo.Bill_RequestIndex set IsBuy=case when IsBuy=1 then 1 else 2 end from (select b.FromBillNumberID,b.FromBillType from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType) a
                                           where a.FromBillNumberID=Bill_RequestIndex.BillNumberID and a.FromBillType=Bill_RequestIndex.BillType;";
                    // Third route: buy bill to ask-price bill to buy-request detail, without an
                    // order bill.
                    sql += @"update dbo.Bill_BuyRequestBill set PlanState=8,IsBuy=case when IsBuy=1 then 1 else 2 end
                                           from (select b.FromBillNumberID,b.FromBillType,b.FromBillID from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType and a.Redword=0 Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;

                                   update dbo.Bill_RequestIndex set IsBuy=case when IsBuy=1 then 1 else 2 end from (select b.FromBillNumberID,b.FromBillType from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType) a
                                           where a.FromBillNumberID=Bill_RequestIndex.BillNumberID and a.FromBillType=Bill_RequestIndex.BillType;";
                    // Fourth route: buy rows whose own source keys point straight at the
                    // buy-request detail.
                    sql += @"update dbo.Bill_BuyRequestBill set PlanState=8,IsBuy=case when IsBuy=1 then 1 else 2 end
                                           from (select FromBillNumberID,FromBillType,FromBillID from dbo.Bill_BuyBill where BillNumberID=@billnumberId and BillType=@billType and Redword=0 Group by FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;

                                   update dbo.Bill_RequestIndex set IsBuy=case when IsBuy=1 then 1 else 2 end from (select FromBillNumberID,FromBillType from dbo.Bill_BuyBill where BillNumberID=@billnumberId and BillType=@billType Group by FromBillNumberID,FromBillType) a
                                           where a.FromBillNumberID=Bill_RequestIndex.BillNumberID and a.FromBillType=Bill_RequestIndex.BillType;";
                    // All eight statements run as one batch in the caller's transaction; a request
                    // row reachable by several routes receives the same values each time.
                    dbContext.Execute(sql, param: data, transaction: dbContext.Transaction);
                }
            }
        }
    }
}
