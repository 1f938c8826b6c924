using AutoMapper;

using Galbenia.Dependency;
using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.Caches;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;


namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain
{
    /// <summary>
    /// Everything a save needs, including the database context and its transaction, comes in the
    /// DomainEntityContext argument. The two instance properties hold only the values from the most
    /// recent SaveCore or ImportBill run on this instance.
    /// </summary>
    public class PriceResponseBillDomainService : BillBaseDominService, IPriceResponseBillDomainService, ITransientDependency
    {
        /// <summary>
        /// The injected session is read in one place only: its UserId is written as Reviser when an
        /// existing index row is updated.
        /// </summary>
        private readonly TelriDor.ITelriDorSession session;
        /// <summary>
        /// Null until SaveCore first runs. ImportBill replaces it once more after SaveCore, and the
        /// new instance wraps the same context for the custom column and seed writes.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Assigned only in ImportBill, where it points at the imported entity. The operation log
        /// then reads the BillNumberId that SaveCore filled in, along with type, counterpart,
        /// employee and department.
        /// </summary>
        protected PriceResponseBillEntity priceResponseBillEntity { get; set; }
        /// <summary>
        /// Both save helpers use this logger to record the underlying exception before replacing it
        /// with a generic business error.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Only the session is kept on this class. The dogs service is passed to the base class
        /// constructor.
        /// </summary>
        public PriceResponseBillDomainService(ITelriDorSession session, IDogsAppService dog)
            : base(dog)
        {
            this.session = session;
        }

        // 单据保存
        public BillHandleResult Save(DomainEntityContext<PriceResponseBillEntity> doMainContext)
        {
            // Neither path through this method commits. On success, the rows written by SaveCore
            // stay pending on doMainContext.dbContext for the caller. Each catch rolls that
            // context back: one returns the result carried by a BillHandleResultException, and the
            // other rethrows the exception.
            try
            {
                // The status chosen here is copied into Entity.IfAudit below. That copy is the
                // value BillIndexSave stores, unless a later branch replaces it.
                IfAuditStatus ifaudit = IfAuditStatus.OriginalDraft;
                //1.判断单据是不是已经生成，如果已经生成则获取该单据的审核状态（如果单据已经存在）以及生成银单据对象
                var iBillAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
                //修改操作
                if (doMainContext.Entity.BillNumberId > 0)
                {
                    //查询出数据库中单据的状态
                    var query = new QueryBillStatusDto()
                    {
                        BillnumberID = doMainContext.Entity.BillNumberId,
                        BillType = doMainContext.Entity.BillType
                    };
                    // For an existing bill, the stored audit status decides what happens next, not
                    // the status sent by the client. A new bill (BillNumberId 0 or less) always
                    // starts as unaudited.
                    ifaudit = iBillAuditingProvider.QueryBillStatus(doMainContext.dbContext, query);
                }


                //2. 如果上一条判断出来的审核状态为 "审核中" ，则不允许重复审核【返回您的操作界面错误】
                doMainContext.Entity.IfAudit = (int)ifaudit;
                // Saving is refused while an audit or reverse audit is in progress, so that it
                // cannot race the workflow.
                if (ifaudit == IfAuditStatus.Auditing || ifaudit == IfAuditStatus.WaitAudit)
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", doMainContext.Entity.BillCode)
                    };

                // 3. 如果上一条判断出来的审核状态为 "审核通过" ，则不允许操作。消息返回为：单据已经审核通过，不允许此操作
                if (ifaudit == IfAuditStatus.AuditedPass)
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", doMainContext.Entity.BillCode)
                    };

                //4. --新增逻辑--业务需求：单据一旦引用出去了，就不能只保存了（就算是退回，驳回等都一样）
                var isDoneRefer = getIsDoneRefer(doMainContext);
                // A rejected bill always returns to unaudited. A returned bill also returns to
                // unaudited, but only when nothing has referenced it yet.
                if (ifaudit == IfAuditStatus.TurnDown || (!isDoneRefer && ifaudit == IfAuditStatus.NoNeedAudit))
                {
                    // For example, a stored TurnDown becomes OriginalDraft so the bill can go
                    // through audit again. A stored OriginalDraft passes through unchanged,
                    // because no branch alters it.
                    doMainContext.Entity.IfAudit = (int)IfAuditStatus.OriginalDraft;
                }
                // A returned bill that is already referenced may only be saved when no audit
                // conditions are configured for its bill type and department. In that case it
                // stays in the returned state.
                if (isDoneRefer && ifaudit == IfAuditStatus.NoNeedAudit)
                {
                    // The provider is resolved from the container on each call rather than held in
                    // a field.
                    var iProvider = TelriDor.Web.FrameWorks.IocInstance.Resolve<IAuditingProvider>();
                    // The lookup parameters carry only the bill type and the department. The
                    // bill's lines and amounts play no part in deciding whether audit conditions
                    // exist.
                    var configsDto = new AuditingConfiguationParams();
                    configsDto.BillType = doMainContext.Entity.BillType;
                    configsDto.DID = doMainContext.Entity.DID;
                    // A null result from the provider is replaced by an empty entity, so
                    // AuditingID reads as 0 and the save is allowed.
                    var dto = iProvider.QueryBillReasonsList(configsDto) ?? new AuditingEntity();
                    // Any positive AuditingID counts as a configured condition, whatever its
                    // contents.
                    if (dto.AuditingID > 0)//直接配置有审核条件的，(被引用且退回状态就不允许保存)
                    {
                        // This error is returned before SaveCore runs, so nothing has been written
                        // and no rollback is needed.
                        return new BillHandleResult
                        {
                            BillNumberid = doMainContext.Entity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据已经被引用且存在审核条件，不允许保存！", doMainContext.Entity.BillCode)
                        };
                    }
                    // IfAudit already holds NoNeedAudit from the stored status. Setting it again
                    // means the index update writes NoNeedAudit back instead of turning the
                    // referenced bill into a draft.
                    doMainContext.Entity.IfAudit = (int)IfAuditStatus.NoNeedAudit;
                }


                //进行数据修改操作 并且保存审核状态信息
                SaveCore(doMainContext);

                //5. 保存后触发审核(重测),审核引擎是否存在
                var msg = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode);

                // The mapper configuration is built on every save, only to copy header and detail
                // fields into the audit parameter model.
                MapperConfiguration config = new MapperConfiguration(configExpression =>
                {
                    // AutoMapper copies members whose names match between the entity and the audit
                    // parameters. Target members with no matching source member keep their default
                    // values.
                    configExpression.CreateMap<PriceResponseBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<PriceResponseBillDetailEntity, AuditingReasonDetailsParams>();
                });

                IMapper mapper = config.CreateMapper();

                // Mapping happens after SaveCore, so for a new bill the entity already carries the
                // BillNumberId that BillIndexSave assigned.
                var model = mapper.Map<AuditingReasonParams>(doMainContext.Entity);
                // The user-defined index and detail fields are assigned by hand after mapping,
                // rather than relying on the map to copy them.
                model.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                model.UserDefineDetail = doMainContext.Entity.UserDefineDetail;

                // Verify judges the bill as it now stands in the database context. Its result is
                // tested in a fixed order: first Error, then WithAuditConfirm, then NotSet or
                // NotMatchConditions. Any other outcome falls through to the plain success reply.
                var bResult = iBillAuditingProvider.Verify(model);

                //6. 不满足审核条件  则直接返回
                if (bResult.Result(AuditingResult.Error))
                {
                    // SaveCore has already written the rows, and this branch returns without a
                    // rollback. The reply therefore starts with the save-success text, appends the
                    // audit message after a line break, and sets State to Error.
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = msg + string.Format("\n审核结果:{0}", bResult.Msg)
                    };
                }


                //7.  存在阶梯审核 直接返回
                if (bResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // Verify's message is passed back in MetaData while the save is reported as
                    // successful, so the stored status is left as it was before Verify.
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = bResult.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                    };
                }

                //8.  满足审核条件  但是只保存不执行审核操作  则直接返回 不需要改对象
                if (bResult.Result(AuditingResult.NotSet) || bResult.Result(AuditingResult.NotMatchConditions))
                {
                    //更新单据的状态
                    var dto = new BillAuditUpdateDto
                    {
                        BillnumberID = doMainContext.Entity.BillNumberId,
                        BillType = doMainContext.Entity.BillType,
                        UpdateStatus = IfAuditStatus.NoNeedAudit
                    };
                    // When no audit applies or the conditions do not match, the stored status is
                    // set to NoNeedAudit in the same context. The entity is updated to match so
                    // the caller sees the same status.
                    iBillAuditingProvider.UpdateBillIfAudit(doMainContext.dbContext, dto);
                    doMainContext.Entity.IfAudit = (int)IfAuditStatus.NoNeedAudit;
                }
                // 满足审核条件 执行审核操作
                return new BillHandleResult
                {
                    BillNumberid = doMainContext.Entity.BillNumberId,
                    Type = MsgType.WithOk,//MsgType = 0
                    Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                };
            }
            catch (BillHandleResultException ee)
            {
                // The rollback undoes every write SaveCore made in this context, for example after
                // BillIndexSave or BillDetailDTSave raised a business error. The carried result is
                // then handed back unchanged.
                doMainContext.dbContext.Rollback();
                return ee.HandleResult;
            }
            catch
            {
                // Any other exception also rolls back first and then propagates with its original
                // stack.
                doMainContext.dbContext.Rollback();
                throw;
            }
        }

        /// <summary>
        /// 单据保存核心方法
        /// </summary>
        private void SaveCore(DomainEntityContext<PriceResponseBillEntity> doMainContext)
        {
            // BaseUtil is rebuilt on each save so that fee account writes use this save's database
            // context and transaction.
            BaseUtil = new BaseDomainService(doMainContext.dbContext);

            //1. 执行单据业务逻辑验证
            var validator = new PriceResponseBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);
            // The steps below must stay in this order. A new bill only gets its BillNumberId in
            // BillIndexSave, and the detail, fee line, fee account and completion-flag writes all
            // key on that ID. AfterSaveWriteData runs last so that it sees the final set of detail
            // lines.
            validator.ProcessValidation(true, false);

            //2. 保存索引表
            BillIndexSave(doMainContext);

            //3. 保存单据详细表
            BillDetailDTSave(doMainContext);

            //4. 保存流水表记录的费用信息
            BaseUtil.SaveFeeAccount(doMainContext.Entity.FeeAccount, doMainContext.Entity.BillNumberId, doMainContext.Entity.BillType);

            //5. 正式保存后写入单据的历史数据（如：已订货数量..）
            AfterSaveWriteData(doMainContext);

        }

        /// <summary>
        /// This only sets IsDone flags, for lines referenced by the given sales order and for the
        /// groups they belong to. No quantities are added, so it is safe to repeat for the same
        /// order.
        /// </summary>
        public void WriteSaleDataDone(IDbContext dbContext, long billnumberId, BillType billType)
        {
            // For any bill type other than the sales order, the batch stays empty and nothing is
            // sent to the database.
            string strSql = "";
            var sqlParams = new SqlDbParameters();
            // The number and type identify the order bill. Its Bill_OrderBill rows point back to
            // quote lines through FromBillNumberID, FromBillType and FromBillID.
            sqlParams.Add("@billnumberId", billnumberId);
            sqlParams.Add("@billType", billType);

            // The last statement in the batch recomputes the index flag of each quote the order
            // draws on with FromBillType 184. It sets 1 when every line has IsDone 1, 0 when none
            // do, and 2 otherwise. For example, a quote with three lines of which two are done
            // gives count 3 and sum 2, so its index IsDone becomes 2.
            if (billType == BillType.SALEORDER_VCHTYPE)
            {
                // First the directly referenced quote lines are marked done. Then every other
                // ARType 1 line in the same duplicate group (same PID, ItemID, MUID and dates) is
                // marked done too.
                strSql += @"update dbo.Bill_PriceResponseBill set IsDone=1
                                           from (select FromBillNumberID,FromBillType,FromBillID from dbo.Bill_OrderBill where BillNumberID=@billnumberId and BillType=@billType Group By FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;

                                    update dbo.Bill_PriceResponseBill set IsDone=1 from (
                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                                    inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                                    inner join dbo.Bill_OrderBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                    ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID
                                    where a.ARType=1
                                    Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                                    a.BillNumberID=Bill_PriceResponseBill.BillNumberID and 
                                    a.BillType=Bill_PriceResponseBill.BillType and 
                                    a.PID=Bill_PriceResponseBill.PID and 
                                    a.ItemID=Bill_PriceResponseBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_PriceResponseBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_PriceResponseBill.EndDate,'') and
                                    a.MUID=Bill_PriceResponseBill.MUID;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_PriceResponseBill a
                                    inner join (select FromBillNumberID,FromBillType from Bill_OrderBill 
                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=184 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType";
            }

            // All statements go to the database in one call, on the caller's transaction.
            if (!string.IsNullOrEmpty(strSql))
                dbContext.Execute(strSql, sqlParams, dbContext.Transaction);
        }

        /// <summary>
        /// Quantities are added to the running totals, not recomputed. Running this twice for the
        /// same bill counts its quantities twice.
        /// </summary>
        public void WriteSaleData(IDbContext dbContext, long billnumberId, BillType billType)
        {
            // SQL is built only for the four bill types checked below. For any other type the
            // method returns without touching the database.
            string strSql = "";
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@billnumberId", billnumberId);
            sqlParams.Add("@billType", billType);

            // For example, a quote line with OrderQty 10, referenced by two live order rows of 3
            // and 2, gets F_RoundQty of their sum (5) added and ends at 15. A stopped order row
            // adds nothing. The duplicate-group and index rollup statements that follow match
            // those in WriteSaleDataDone.
            if (billType == BillType.SALEORDER_VCHTYPE)
            {
                // Order quantities are summed per source quote line from order rows that are not
                // stopped, rounded by F_RoundQty, then added to OrderQty and OrderFloatQty.
                strSql += @"update dbo.Bill_PriceResponseBill set IsDone=1,OrderQty=Bill_PriceResponseBill.OrderQty+dbo.F_RoundQty(a.Qty),OrderFloatQty=Bill_PriceResponseBill.OrderFloatQty+dbo.F_RoundQty(a.FloatQty)
                                           from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty from dbo.Bill_OrderBill where BillNumberID=@billnumberId and BillType=@billType AND IsStop = 0 Group By FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;

                                    update dbo.Bill_PriceResponseBill set IsDone=1 from (
                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                                    inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                                    inner join dbo.Bill_OrderBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                    ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID
                                    where a.ARType=1
                                    Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                                    a.BillNumberID=Bill_PriceResponseBill.BillNumberID and 
                                    a.BillType=Bill_PriceResponseBill.BillType and 
                                    a.PID=Bill_PriceResponseBill.PID and 
                                    a.ItemID=Bill_PriceResponseBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_PriceResponseBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_PriceResponseBill.EndDate,'') and
                                    a.MUID=Bill_PriceResponseBill.MUID;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_PriceResponseBill a
                                    inner join (select FromBillNumberID,FromBillType from Bill_OrderBill 
                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=184 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType";
            }
            // Both sale paths set IsDone 1 on every quote line they reach. Only the direct path
            // also marks the line's duplicate-group siblings. An index rollup follows each path,
            // the first through Bill_OrderBill and the second through Bill_SaleBill.
            if (billType == BillType.SALE_VCHTYPE)
            {
                // A sale made from an order adds ReachQty to the quote line the order came from,
                // following sale to order to quote.
                strSql += @"update dbo.Bill_PriceResponseBill set IsDone=1,ReachQty=Bill_PriceResponseBill.ReachQty+dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_PriceResponseBill.ReachFloatQty+dbo.F_RoundQty(a.FloatQty)
                                           from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_SaleBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType
                                           Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                           where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_PriceResponseBill a
                                    inner join (select FromBillNumberID,FromBillType from Bill_OrderBill 
                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=184 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";

                // A sale made directly from a quote also adds ReachQty. Each sale row is expected
                // to match only one of these two paths.
                strSql += @"update dbo.Bill_PriceResponseBill set IsDone=1,ReachQty=Bill_PriceResponseBill.ReachQty+dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_PriceResponseBill.ReachFloatQty+dbo.F_RoundQty(a.FloatQty)
                                           from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty from dbo.Bill_SaleBill where BillNumberID=@billnumberId and BillType=@billType Group By FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;

                                    update dbo.Bill_PriceResponseBill set IsDone=1 from (
                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                                    inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                                    inner join dbo.Bill_SaleBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                    ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID
                                    where a.ARType=1
                                    Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                                    a.BillNumberID=Bill_PriceResponseBill.BillNumberID and 
                                    a.BillType=Bill_PriceResponseBill.BillType and 
                                    a.PID=Bill_PriceResponseBill.PID and 
                                    a.ItemID=Bill_PriceResponseBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_PriceResponseBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_PriceResponseBill.EndDate,'') and
                                    a.MUID=Bill_PriceResponseBill.MUID;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_PriceResponseBill a
                                    inner join (select FromBillNumberID,FromBillType from Bill_SaleBill 
                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=184 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";
            }
            // Returns only add to BackQty and BackFloatQty. Neither the line IsDone values nor the
            // index flags are recalculated for a return.
            if (billType == BillType.SALEBACK_VCHTYPE)
            {
                // Returns only add BackQty when BackAffectsCompleteStatus is on. Otherwise nothing
                // is written for returns.
                if (UserConfigSetting.BackAffectsCompleteStatus)
                {
                    // A return is traced back through its original sale row, either via the order
                    // to the quote or straight to the quote.
                    strSql += @"update dbo.Bill_PriceResponseBill set BackQty=Bill_PriceResponseBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_PriceResponseBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty)
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_SaleBackBill a
                                    inner join dbo.Bill_SaleBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                    where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;";

                    // The second statement covers sale rows whose FromBill fields point straight
                    // at a quote line. Both statements run, and each adds only the rows its joins
                    // reach.
                    strSql += @"update dbo.Bill_PriceResponseBill set BackQty=Bill_PriceResponseBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_PriceResponseBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty)
                                    from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_SaleBackBill a
                                    inner join dbo.Bill_SaleBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                    where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;";
                }
            }
            // Exchanges follow the return pattern, with the same configuration switch and the same
            // two paths, but they read Bill_SaleGoodsExchangeBill.
            if (billType == BillType.SALEGOODS_EXCHANGE_VCHTYPE)
            {
                // When the switch is off, exchanges leave the quote quantities untouched.
                if (UserConfigSetting.BackAffectsCompleteStatus)
                {
                    // For exchanges only the rows with InOrOut 0 are counted as returned quantity.
                    strSql += @"update dbo.Bill_PriceResponseBill set BackQty=Bill_PriceResponseBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_PriceResponseBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty)
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_SaleGoodsExchangeBill a
                                    inner join dbo.Bill_SaleBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=0 Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                    where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;";

                    // This is the direct-from-quote path for exchanges, again limited to rows with
                    // InOrOut 0.
                    strSql += @"update dbo.Bill_PriceResponseBill set BackQty=Bill_PriceResponseBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_PriceResponseBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty)
                                    from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_SaleGoodsExchangeBill a
                                    inner join dbo.Bill_SaleBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=0 Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                    where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;";
                }
            }

            // No SQL is built for other bill types, so nothing runs for them.
            if (!string.IsNullOrEmpty(strSql))
                dbContext.Execute(strSql, sqlParams, dbContext.Transaction);
        }

        /// <summary>
        /// Saves an imported quote without the audit-status checks or the Verify step that Save
        /// performs. After SaveCore it stores custom columns, may sync the number seed, runs the
        /// stored audit check and writes an operation log, all before the commit.
        /// </summary>
        public ResultInfo ImportBill(IDbContext dbContext, PriceResponseBillEntity entity)
        {
            {
                //导入暂时先开事务来处理，奇怪的是好像也不是每次导入数据都这样，暂时先这样修改
                var needCommit = dbContext;//原始DbContext
                // Import opens its own transaction only when the context has none. Note that the
                // commit below runs whenever any transaction is open, including one the caller
                // began.
                if (!dbContext.HasBeginTransaction())
                    dbContext.BeginTransaction();//DbContext
                // Business failures are reported through this object rather than as exceptions.
                // Callers read Success or Error from it.
                var resultInfo = new ResultInfo();

                // This check runs after a transaction may already be open. A null entity throws
                // without a rollback here.
                if (entity == null)
                {
                    throw new NullReferenceException("entity");
                }

                // Only BillHandleResultException is caught below. Exceptions of other types pass
                // out of this method to the caller.
                try
                {
                    // Imported bills are stamped with a fixed ImportType value, which
                    // BillIndexSave then stores on the index row.
                    entity.ImportType = -989;
                    priceResponseBillEntity = entity;

                    // A new context wrapper is built around the same dbContext so that SaveCore
                    // can be reused. The wrapper's Entity is the imported bill.
                    DomainEntityContext<PriceResponseBillEntity> doMainContext = new DomainEntityContext<PriceResponseBillEntity>(dbContext);
                    doMainContext.Entity = entity;
                    // Through SaveCore the import gets the same validation, index, detail, fee and
                    // IsDone writes as an interactive save. An import with BillNumberId 0 or less
                    // receives its new ID here.
                    SaveCore(doMainContext);

                    // needCommit is the same context as dbContext, so custom columns, the seed and
                    // the audit check all share the import transaction.
                    BaseUtil = new BaseDomainService(needCommit);
                    //保存自定义项目
                    BaseUtil.CustomColumnsSave(doMainContext.Entity.BillNumberId, (int)doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail);


                    //同步更改自动编号的种子值（用单据编号导入，则永远不同步）
                    if (UserConfigSetting.BillCodeCreateTime == "0" || UserConfigSetting.BillCodeCreateTime == "2")
                    {
                        // The seed is saved with the bill's ID, date, type and code. It has to
                        // come after SaveCore because only then is the ID known.
                        BaseUtil.SaveSeed(doMainContext.Entity.BillNumberId, doMainContext.Entity.BillDate, doMainContext.Entity.BillType, doMainContext.Entity.BillCode);
                    }

                    //更新审核状态
                    UpdateBillAuditState(dbContext, entity);

                    // 记录日志
                    this.RecordBillOperationLog(priceResponseBillEntity.BillNumberId, (int)priceResponseBillEntity.BillType, entity.BillCode, entity.BillDate, priceResponseBillEntity.DealBID, priceResponseBillEntity.EID, priceResponseBillEntity.DID, BillOperationLog.BillOperationType.Add, true);

                    // The success message is empty, so only the result state signals success.
                    resultInfo.Success("");
                    if (dbContext.HasBeginTransaction())//DbContext
                        dbContext.Commit();//dbContext
                    return resultInfo;
                }
                catch (BillHandleResultException ex)
                {
                    // The text carried by the business exception becomes the import error message.
                    string msg = ex.HandleResult.Message;
                    // A duplicate-code prompt meant for interactive saves is rewritten, because
                    // import cannot offer a new code and instead fails.
                    if (msg.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                    {
                        // The whole message is replaced, so none of the original duplicate-code
                        // wording is kept.
                        msg = "单据编号重复，导入失败！";
                    }
                    // The rollback covers every write of this import, including those made by
                    // SaveCore and by the custom column save.
                    if (dbContext.HasBeginTransaction())
                        dbContext.Rollback();//DbContext
                    resultInfo.Error(msg);
                    return resultInfo;
                }
            }
        }

        /// <summary>
        /// 更新单据的审核状态
        /// </summary>
        public void UpdateBillAuditState(IDbContext dbContext, PriceResponseBillEntity entity)
        {
            // The bill is identified by number and type, and the department is passed along with
            // it. The index table name is sent as a parameter value, not embedded in SQL text.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BillNumberId", entity.BillNumberId);
            parameters.Add("@BillType", (int)entity.BillType);
            parameters.Add("@DID", entity.DID);
            parameters.Add("@TableName", "Bill_AskResponsePriceIndex");

            // GP_BillAuditCheck is given the index table name and the department, and it works out
            // the stored audit status.
            dbContext.Execute("GP_BillAuditCheck", parameters, dbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 记录单据操作日志
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int dealbid, int eid, int did, BillOperationLog.BillOperationType type, bool draft)
        {
            var dbContextFactory = IocInstance.Resolve<IDbContextFactory>();
            using (var dbContext = dbContextFactory.Create())
            {
                // The logger is resolved by name. No log is written when it is not registered or
                // when it reports that writing is disabled.
                var logger = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                if (logger != null)
                {
                    if (logger.IsWrite("BillOperationLogExecute"))
                    {
                        // 带 HashObject 兼容日志
                        var logParameter = new HashObject();
                        // Keys are written in lower case. The bill's own employee goes under eid,
                        // while the session operator goes under operateeid.
                        logParameter.Add("billnumberid", BillNumberID);
                        logParameter.Add("billtype", BillType);
                        logParameter.Add("billcode", BillCode);
                        logParameter.Add("billdate", BillDate);
                        logParameter.Add("dealbid", dealbid);
                        logParameter.Add("eid", eid);
                        logParameter.Add("did", did);
                        logParameter.Add("operationtype", type);
                        // The operator is the current session user, which may differ from the
                        // bill's EID.
                        logParameter.Add("operateeid", SessionManager.EID);
                        // The draft flag is passed through as given. ImportBill passes true.
                        logParameter.Add("draft", draft);
                        // The IP recorded is always an IPv4 string. See GetIP for the fallback
                        // rules.
                        logParameter.Add("ip", GetIP());

                        // The log entry is written only inside both checks, after every key has
                        // been added.
                        LogWrite.BillOperation(logParameter);
                    }
                }
            }
        }

        /// <summary>
        /// 加载单据数据
        /// </summary>
        public PriceResponseBillOutput LoadBill(long billNumberID)
        {
            // This empty instance is never returned: the header row either replaces it or the
            // method throws.
            var dto = new PriceResponseBillOutput();

            // The context comes fresh from the factory, no transaction is begun on it, and it is
            // disposed when the using block ends.
            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);

                // A missing index row throws a message exception, rather than returning an empty
                // output.
                var source = dbContext.QueryFirstOrDefault<PriceResponseBillOutput>("[Web_Stat_PriceResponseBillIndexQuery]",
                    new { billNumberID = billNumberID }, null, commandType: CommandType.StoredProcedure);
                if (source == null)
                    throw new TelriDor.MessageException("单据不存在");


                // The header row becomes the output object, and the details and fee lists are
                // attached to it.
                dto = source;
                // Details, fee lines and fee account are all read by bill number. The fee queries
                // also need the bill type, which only the loaded header supplies, so the header
                // must be read first.
                var details = dbContext.Query<PriceResponseBillOutputDetail>("[Web_Stat_PriceResponseBillDetailQuery]",
                     new { billNumberID = billNumberID }, null, true, null, CommandType.StoredProcedure).ToList();
                dto.Details = details;

                //费用单
                var feeDetails = dbContext.Query<FeeDetailEntity>(
                   "[Web_QueryBillFeeDetails]",
                   new { billNumberId = billNumberID, billType = (int)dto.BillType },
                   null, true, null, CommandType.StoredProcedure).ToList();
                dto.FeeDetails = feeDetails;

                //费用流水
                var account = dbContext.Query<FeeAccountEntity>(
                   "[Web_QueryBillFeeAccount]",
                   new { billNumberId = billNumberID, billType = (int)dto.BillType },
                   null, true, null, CommandType.StoredProcedure).ToList();
                dto.FeeAccount = account;
            }

            return dto;

        }
        /// <summary>
        /// Loads a header plus chosen detail lines and their fee rows. Fees here are looked up by
        /// the selected line IDs, not by bill number.
        /// </summary>
        public PriceResponseBillOutput LoadBill(OrderQueryInput input)
        {
            var dto = new PriceResponseBillOutput();

            // The early returns below are inside the using block, so the context is still disposed
            // on those paths.
            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", input.BillNumberId);

                // This overload loads selected detail rows, for example when copying into an
                // order. Header, details and fees are all restricted to input.Ids.
                var source = dbContext.Query<PriceResponseBillOutput>("[Web_Stat_PriceResponseBillIndexQuery]",
                     parameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();

                // With no selected IDs an empty output is returned even when the bill exists, so
                // callers cannot tell the two cases apart.
                if (input.Ids.Count <= 0)
                    return dto;


                // A missing header also gives the empty output here, whereas LoadBill(long) throws
                // in the same case.
                if (source == null)
                    return dto;

                dto = source;

                //表头信息处理
                string strIds = string.Join(",", input.Ids);
                // The selected IDs are sent as one comma-separated string; for example IDs 5, 9
                // and 12 become "5,9,12". Splitting it is left to the stored procedure.
                SqlDbParameters detailParameters = new SqlDbParameters();
                detailParameters.Add("@ids", strIds);
                // The detail query also receives the current operator ID.
                detailParameters.Add("@OperatorID", SessionManager.EID);

                // These detail rows replace whatever the header query might have attached, so only
                // the selected lines appear in the output.
                var details = dbContext.Query<PriceResponseBillOutputDetail>("[Gp_LoadUpBill_PriceResponseBillDetails]",
                    detailParameters, null, true, null, CommandType.StoredProcedure).ToList();
                dto.Details = details;

                //表尾信息处理
                SqlDbParameters feeParameters = new SqlDbParameters();
                // One parameter set serves both fee queries: the same ID string plus the bill type
                // taken from the loaded header.
                feeParameters.Add("@ids", strIds);
                feeParameters.Add("@billType", (int)dto.BillType);

                //费用单
                var feeDetails = dbContext.Query<FeeDetailEntity>(
                   "[Web_QueryBillFeeDetailsList]",
                   feeParameters,
                   null, true, null, CommandType.StoredProcedure).ToList();
                dto.FeeDetails = feeDetails;


                //费用流水
                var account = dbContext.Query<FeeAccountEntity>(
                   "[Web_QueryBillFeeAccountList]",
                   feeParameters,
                   null, true, null, CommandType.StoredProcedure).ToList();
                dto.FeeAccount = account;

            }

            return dto;

        }



        /// <summary>
        /// 获取终端ip
        /// </summary>
        private string GetIP()
        {
            // Outside an HTTP request the method returns an empty string before any address source
            // is read.
            if (HttpContext.Current == null)
                return string.Empty;

            var TmpHttpRequest = HttpContext.Current.Request;

            if (TmpHttpRequest == null)
                return string.Empty;

            // The forwarded header is preferred, then REMOTE_ADDR, then UserHostAddress. Only the
            // first value that is not empty is checked.
            string strHTTP_X_FORWARDED_FOR = TmpHttpRequest.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(strHTTP_X_FORWARDED_FOR))
            {
                strHTTP_X_FORWARDED_FOR = TmpHttpRequest.ServerVariables["REMOTE_ADDR"];
            }

            if (string.IsNullOrEmpty(strHTTP_X_FORWARDED_FOR))
            {
                strHTTP_X_FORWARDED_FOR = TmpHttpRequest.UserHostAddress;
            }

            // The pattern accepts exactly four dot-separated numbers, each from 0 to 255. A value
            // containing 256, a comma-separated proxy list, or an IPv6 address does not match.
            string pattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";

            // Only the one candidate chosen above is tested. If it fails the pattern, the other
            // sources are not tried.
            if (!string.IsNullOrEmpty(strHTTP_X_FORWARDED_FOR) && Regex.IsMatch(strHTTP_X_FORWARDED_FOR, pattern))
            {
                return strHTTP_X_FORWARDED_FOR;
            }
            // Any value that does not match, including an empty one, is logged as loopback.
            return "127.0.0.1";
        }

        #region 保存之前的处理


        /// <summary>
        /// 保存主表数据
        /// </summary>
        void BillIndexSave(DomainEntityContext<PriceResponseBillEntity> doMainContext)
        {
            // BillNumberId 0 or less means a new bill. Anything above 0 updates the existing index
            // row.
            if (doMainContext.Entity.BillNumberId <= 0)
            {
                //新增数据
                int result = 0;
                // Stamping the dates and the insert share this try, so a date parse failure and a
                // database failure produce the same error text.
                try
                {
                    // DateTime.Now is the web server's local time. The same value supplies both
                    // CreateDate and the clock part of BillTime.
                    doMainContext.Entity.CreateDate = DateTime.Now;
                    // BillTime is the bill date combined with the creation clock time. For
                    // example, bill date at midnight plus a save at 14:05:09 gives that date at
                    // 14:05:09. A BillDate that cannot be parsed throws and is reported as a
                    // failed index creation.
                    doMainContext.Entity.BillTime = DateTime.Parse(doMainContext.Entity.BillDate).AddHours(doMainContext.Entity.CreateDate.Hour).AddMinutes(doMainContext.Entity.CreateDate.Minute).AddSeconds(doMainContext.Entity.CreateDate.Second);


                    // The integer returned by Insert is taken as the new index ID.
                    result = doMainContext.dbContext.Insert(doMainContext.Entity, doMainContext.dbContext.Transaction);
                }
                catch (Exception e)
                {
                    this.Logger.Log(LogLevel.Error, "BillIndexSave错误", e);
                    // Insert failures are logged and turned into a business exception, which Save
                    // converts into a rollback and an error result.
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative insert result is treated as failure. Otherwise it becomes the new
                // BillNumberId used by every later step.
                if (result < 0)
                {
                    // The returned number is appended to the message, so the log and the user see
                    // which value came back.
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", result));
                }
                // The new ID is widened from int to the entity's ID type. Detail lines, fee lines,
                // the fee account and the IsDone recalculation all use it afterwards.
                doMainContext.Entity.BillNumberId = result;
            }
            else
            {
                //修改数据：先查后存
                try
                {
                    //查询数据表
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberId", doMainContext.Entity.BillNumberId);
                    parameters.Add("@BillType", doMainContext.Entity.BillType);

                    // LastUpdateTime comes from the database server's clock through getdate().
                    // Reviser is set from the session further down.
                    string executeSql = @"update dbo.Bill_AskResponsePriceIndex set
                                            ARType=@ARType,
		                                    StartDate = @StartDate,
			                                Reviser = @Reviser,
			                                LastUpdateTime = getdate(),
			                                CID = @CID,
			                                RATE = @RATE,
			                                PrePriceNum = @PrePriceNum,
                                            Tax=@Tax,
                                            Discount=@Discount, 
			                                EndDate = @EndDate,
			                                Comment = @Comment,
			                                PreferenceMoney = @PreferenceMoney,
			                                NPreferenceMoney = @NPreferenceMoney,
			                                MaxTotal = @MaxTotal,
			                                MinTotal = @MinTotal,
			                                MaxTotalQty = @MaxTotalQty,
			                                MinTotalQty = @MinTotalQty,
			                                NMaxTotal = @NMaxTotal,
			                                NMinTotal = @NMinTotal,
			                                Explain = @Explain,
                                            TotalFee = @TotalFee,
                                            NTotalFee = @NTotalFee,
                                            FeePayType = @FeePayType";

                    // ARType, dates and header totals are written exactly as the entity carries
                    // them. This update does not recompute any total from the lines.
                    parameters.Add("@ARType", doMainContext.Entity.ARType);
                    parameters.Add("@StartDate", doMainContext.Entity.StartDate);
                    parameters.Add("@EndDate", doMainContext.Entity.EndDate);
                    parameters.Add("@Comment", doMainContext.Entity.Comment);
                    parameters.Add("@Explain", doMainContext.Entity.Explain);
                    // Reviser always comes from the session user, not from the entity.
                    parameters.Add("@Reviser", session.UserId);
                    parameters.Add("@LastUpdateTime", doMainContext.Entity.LastUpdateTime);
                    parameters.Add("@CID", doMainContext.Entity.CID);
                    parameters.Add("@RATE", doMainContext.Entity.Rate);
                    parameters.Add("@PrePriceNum", doMainContext.Entity.PrePriceNum);
                    parameters.Add("@Tax", doMainContext.Entity.Tax);
                    parameters.Add("@Discount", doMainContext.Entity.Discount);
                    parameters.Add("@MaxTotal", doMainContext.Entity.MaxTotal);
                    parameters.Add("@MinTotal", doMainContext.Entity.MinTotal);
                    parameters.Add("@MaxTotalQty", doMainContext.Entity.MaxTotalQty);
                    parameters.Add("@MinTotalQty", doMainContext.Entity.MinTotalQty);
                    parameters.Add("@NMaxTotal", doMainContext.Entity.NMaxTotal);
                    parameters.Add("@NMinTotal", doMainContext.Entity.NMinTotal);
                    parameters.Add("@PreferenceMoney", doMainContext.Entity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", doMainContext.Entity.NPreferenceMoney);
                    parameters.Add("@TotalFee", doMainContext.Entity.TotalFee);
                    parameters.Add("@NTotalFee", doMainContext.Entity.NTotalFee);
                    parameters.Add("@FeePayType", doMainContext.Entity.FeePayType);


                    //保盘等其他操作 可能会修改到 BillDate = @BillDate,BillCode = @BillCode
                    executeSql +=
                                    @",BillDate = @BillDate,
			                                BillCode = @BillCode,
			                                SID = @SID,
			                                BID = @BID,
			                                DealBID = @DealBID,
			                                DID = @DID,
			                                EID = @EID,
			                                IfAudit = @IfAudit,
			                                ImportType = @ImportType,
			                                BillTime=convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)
		                                ";
                    // BillTime is rebuilt in SQL. Style 23 keeps only the date part of @BillDate
                    // and style 14 supplies the server's current time of day, so each edit moves
                    // BillTime to the moment of the edit on the stored bill date.
                    parameters.Add("@BillDate", doMainContext.Entity.BillDate);
                    parameters.Add("@BillCode", doMainContext.Entity.BillCode);
                    parameters.Add("@SID", doMainContext.Entity.SID);
                    parameters.Add("@BID", doMainContext.Entity.BID);
                    parameters.Add("@DealBID", doMainContext.Entity.DealBID);
                    parameters.Add("@DID", doMainContext.Entity.DID);
                    parameters.Add("@EID", doMainContext.Entity.EID);
                    // IfAudit is the value Save settled on. When the call comes through
                    // ImportBill, it is the imported entity's own value.
                    parameters.Add("@IfAudit", doMainContext.Entity.IfAudit);
                    // A normal save writes the entity's ImportType unchanged, so this column holds
                    // whatever the caller sends.
                    parameters.Add("@ImportType", doMainContext.Entity.ImportType);

                    // The update is scoped by both BillNumberId and BillType. An ID without a
                    // matching row updates nothing, and that is not reported.
                    executeSql += " WHERE BillNumberId=@BillNumberId and BillType=@BillType";

                    // The header update runs in the save transaction, before any detail line is
                    // touched.
                    doMainContext.dbContext.Execute(executeSql, parameters, doMainContext.dbContext.Transaction);
                }
                catch (Exception ex)
                {
                    // The database message goes only to the log. The caller receives the generic
                    // text through the BillHandleResultException, which Save turns into a
                    // rollback.
                    LoggerExtension.Error(this.Logger, "保存报价单失败！" + ex.Message);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
            }
        }
        /// <summary>
        /// 保存单据详细数据表
        /// </summary>
        void BillDetailDTSave(DomainEntityContext<PriceResponseBillEntity> doMainContext)
        {
            // Lines are matched against the stored ones. Sent lines without an ID are inserted,
            // stored lines missing from the request are deleted, and matched lines are updated
            // according to their stored IsDone and IsStop flags. All fee lines are then replaced.
            try
            {
                PriceResponseBillEntity model = doMainContext.Entity;
                // The stored lines are read with their IsDone and IsStop flags. These flags decide
                // how each kept line may be changed.
                var deleteSql = "select ID,IsDone,IsStop from dbo.Bill_PriceResponseBill WHERE BillNumberID=@BillNumberID and BillType=@BillType";
                // This parameter set is first used for the select of stored lines, then rebuilt
                // below for the delete.
                var deleteParams = new SqlDbParameters();
                deleteParams.Add("@BillNumberId", doMainContext.Entity.BillNumberId);
                deleteParams.Add("@BillType", doMainContext.Entity.BillType);
                // Rows come back as dynamic objects, so ID, IsDone and IsStop are read by name at
                // run time in the filters below.
                var detailsResId = doMainContext.dbContext.Query<dynamic>(deleteSql, deleteParams, doMainContext.dbContext.Transaction);
                //DB原有的订单明细
                var oldDetailIds = detailsResId.Select(a => (long)((dynamic)a).ID).ToList();

                //DB中已有明细的情况
                if (oldDetailIds.Any())
                {
                    // This stays empty unless some stored line is missing from the request, and
                    // the delete statement only runs when it is not empty.
                    var deleteIds = "";
                    deleteParams = new SqlDbParameters();

                    //找到保留的行
                    var selectUpdateIds = model.Details.Where(a => a.ID > 0).Select(a => a.ID).Intersect(oldDetailIds).ToList();
                    //需转移到删除集合的ID
                    var exceptDeleteIds = oldDetailIds.Except(model.Details.Where(a => a.ID > 0).Select(a => a.ID)).ToList();

                    //执行插入
                    if (model.Details.Any(a => a.ID <= 0))
                    {
                        // New lines take the header's BillNumberId and BillType, which must
                        // already be set by BillIndexSave.
                        model.Details.Where(a => a.ID <= 0).ToList().ForEach(a =>
                        {
                            a.BillNumberID = model.BillNumberId;
                            a.BillType = model.BillType;
                        });

                        // Only the new lines are inserted here. The later ShowOrder re-read finds
                        // their database IDs for fee linking.
                        doMainContext.dbContext.Insert(model.Details.Where(a => a.ID <= 0), doMainContext.dbContext.Transaction);
                    }

                    //删除已移除的行
                    if (exceptDeleteIds.Any())
                    {
                        // The removed IDs are passed as one comma string and split in SQL. The
                        // delete runs last, after inserts and updates.
                        deleteIds += "delete from dbo.Bill_PriceResponseBill where ID in (select a from dbo.f_split(@deleteIds,','));";
                        // For example, stored IDs 4, 7 and 9 with the request keeping only 7
                        // produce "4,9".
                        deleteParams.Add("@deleteIds", string.Join(",", exceptDeleteIds));
                    }

                    //执行修改
                    if (selectUpdateIds.Any())
                    {
                        //未关闭的行
                        var updateDatas = detailsResId.Where(a => selectUpdateIds.Contains(((dynamic)a).ID) && ((dynamic)a).IsStop != 1);
                        // Stopped lines are left out here and handled separately below. As a
                        // result, their prices, quantities and product stay fixed when the quote
                        // is saved.
                        if (updateDatas.Any())
                        {
                            // This base statement has no PID and no where clause yet. Two variants
                            // are built from it: one with PID for undone lines, and one without.
                            var updateSql =
                                @"update dbo.Bill_PriceResponseBill set
                                ARType = @ARType, 
		                                StartDate = @StartDate, 
                                        EndDate = @EndDate, 
                                        Remarks = @Remarks,
                                        UID = @UID,              
                                        MUID = @MUID,
                                        MUnitRate=@MUnitRate,
                                        MUnitMsg=@MUnitMsg,             
                                        FloatUID = @FloatUID,
                                        FloatUnitRate=@FloatUnitRate,
                                        FloatUnitMsg=@FloatUnitMsg,
                                        MaxQty = @MaxQty,
                                        MinQty = @MinQty,
                                        MaxMQty = @MaxMQty,
                                        MinMQty = @MinMQty,
                                        MaxFloatQty = @MaxFloatQty,
                                        MinFloatQty = @MinFloatQty,
                                        MaxTotal = @MaxTotal,
                                        MinTotal = @MinTotal,
                                        NMaxTotal = @NMaxTotal,
                                        NMinTotal = @NMinTotal,
                                        ShowOrder = @ShowOrder,
                                        SplitId = @SplitId,
                                        TotalFee = @TotalFee,
                                        NTotalFee = @NTotalFee,
                                        IsGift = @IsGift,
                                        GoodsNumber = @GoodsNumber,
                                        GoodsCostOrder = @GoodsCostOrder,
                                        ItemID=@ItemID,
                                        PBUsercodeID=@PBUsercodeID,
                                        Price=@Price,
                                        NPrice=@NPrice,
                                        MPrice=@MPrice,
                                        NMPrice=@NMPrice,
                                        Discount=@Discount,
                                        DiscountPrice=@DiscountPrice,
                                        NDiscountPrice=@NDiscountPrice,
                                        MDiscountPrice=@MDiscountPrice,
                                        MaxDiscountTotal=@MaxDiscountTotal,
                                        MinDiscountTotal=@MinDiscountTotal,
                                        NMaxDiscountTotal=@NMaxDiscountTotal,
                                        NMinDiscountTotal=@NMinDiscountTotal,
                                        NMDiscountPrice=@NMDiscountPrice,
                                        Tax=@Tax,
                                        TaxPrice=@TaxPrice,
                                        MTaxPrice=@MTaxPrice,
                                        NTaxPrice=@NTaxPrice,
                                        MaxTaxTotal=@MaxTaxTotal,
                                        MinTaxTotal=@MinTaxTotal,
                                        NMaxTaxTotal=@NMaxTaxTotal,
                                        NMinTaxTotal=@NMinTaxTotal,
                                        MaxTaxMoney=@MaxTaxMoney,
                                        MinTaxMoney=@MinTaxMoney,
                                        NMTaxPrice=@NMTaxPrice,
                                        NMaxTaxMoney=@NMaxTaxMoney,
                                        NMinTaxMoney=@NMinTaxMoney,
                                        PriceSource=@PriceSource";

                            // This stays empty unless at least one kept, non-stopped line has
                            // IsDone 0.
                            var needUpdateProduct = string.Empty;
                            //未完成的行同时修改商品
                            var undoneDatas = detailsResId.Where(a => updateDatas.Select(c => ((dynamic)c).ID).ToList().Contains(((dynamic)a).ID) && ((dynamic)a).IsDone == 0);
                            // For example, take kept lines A with IsDone 0, B with IsDone 2, and C
                            // with IsStop 1. A is updated with the base fields plus PID, B with
                            // the base fields only, and C only gets its ShowOrder.
                            if (undoneDatas.Any())
                            {
                                // The product-changing variant appends PID and its own where
                                // clause, so it is built before updateSql gains its where.
                                needUpdateProduct = updateSql + ",PID=@PID\r\n                                            where id=@ID";

                                // The parameter objects are built from the request lines, not the
                                // stored rows, so the values written are the client's. Compared
                                // with the normal update shape, this one adds PID.
                                var needUpdate = model.Details
                                    .Where(a => undoneDatas.Select(c => ((dynamic)c).ID).Contains(a.ID))
                                    .Select(a => new
                                    {
                                        ID = a.ID,
                                        ARType = a.ARType,
                                        StartDate = a.StartDate,
                                        EndDate = a.EndDate,
                                        Remarks = a.Remarks,
                                        UID = a.UID,
                                        MUID = a.MUID,
                                        MUnitRate = a.MUnitRate,
                                        MUnitMsg = a.MUnitMsg,
                                        FloatUID = a.FloatUID,
                                        FloatUnitRate = a.FloatUnitRate,
                                        FloatUnitMsg = a.FloatUnitMsg,
                                        MaxQty = a.MaxQty,
                                        MinQty = a.MinQty,
                                        MaxMQty = a.MaxMQty,
                                        MinMQty = a.MinMQty,
                                        MaxFloatQty = a.MaxFloatQty,
                                        MinFloatQty = a.MinFloatQty,
                                        MaxTotal = a.MaxTotal,
                                        MinTotal = a.MinTotal,
                                        NMaxTotal = a.NMaxTotal,
                                        NMinTotal = a.NMinTotal,
                                        ShowOrder = a.ShowOrder,
                                        SplitId = a.SplitId,
                                        PID = a.PID,
                                        ItemID = a.ItemID,
                                        PBUsercodeID = a.PBUsercodeID,
                                        Price = a.Price,
                                        NPrice = a.NPrice,
                                        MPrice = a.MPrice,
                                        NMPrice = a.NMPrice,
                                        Discount = a.Discount,
                                        DiscountPrice = a.DiscountPrice,
                                        NDiscountPrice = a.NDiscountPrice,
                                        MDiscountPrice = a.MDiscountPrice,
                                        MaxDiscountTotal = a.MaxDiscountTotal,
                                        MinDiscountTotal = a.MinDiscountTotal,
                                        NMaxDiscountTotal = a.NMaxDiscountTotal,
                                        NMinDiscountTotal = a.NMinDiscountTotal,
                                        NMDiscountPrice = a.NMDiscountPrice,
                                        Tax = a.Tax,
                                        TaxPrice = a.TaxPrice,
                                        MTaxPrice = a.MTaxPrice,
                                        NTaxPrice = a.NTaxPrice,
                                        MaxTaxTotal = a.MaxTaxTotal,
                                        MinTaxTotal = a.MinTaxTotal,
                                        NMaxTaxTotal = a.NMaxTaxTotal,
                                        NMinTaxTotal = a.NMinTaxTotal,
                                        MaxTaxMoney = a.MaxTaxMoney,
                                        MinTaxMoney = a.MinTaxMoney,
                                        NMTaxPrice = a.NMTaxPrice,
                                        NMaxTaxMoney = a.NMaxTaxMoney,
                                        NMinTaxMoney = a.NMinTaxMoney,
                                        PriceSource = a.PriceSource,
                                        TotalFee = a.TotalFee,
                                        NTotalFee = a.NTotalFee,
                                        IsGift = a.IsGift,
                                        GoodsNumber = a.GoodsNumber,
                                        GoodsCostOrder = a.GoodsCostOrder
                                    });

                                // The undone lines are written with the product-changing
                                // statement, in the save transaction.
                                doMainContext.dbContext.Execute(needUpdateProduct, needUpdate, doMainContext.dbContext.Transaction);
                            }
                            // The where clause is added only now, after needUpdateProduct has
                            // copied the base text, so the two statements never carry two where
                            // clauses.
                            updateSql += @" where id=@ID;";


                            // These are the remaining non-stopped lines that are done or partly
                            // done. They are updated without PID.
                            var normalUpdate = model.Details.Where(a =>
                                updateDatas.Select(c => ((dynamic)c).ID)
                                    .Except(undoneDatas.Select(c => ((dynamic)c).ID))
                                    .Contains(a.ID))
                                    .Select(a => new
                                    {
                                        ID = a.ID,
                                        ARType = a.ARType,
                                        StartDate = a.StartDate,
                                        EndDate = a.EndDate,
                                        Remarks = a.Remarks,
                                        UID = a.UID,
                                        MUID = a.MUID,
                                        MUnitRate = a.MUnitRate,
                                        MUnitMsg = a.MUnitMsg,
                                        FloatUID = a.FloatUID,
                                        FloatUnitRate = a.FloatUnitRate,
                                        FloatUnitMsg = a.FloatUnitMsg,
                                        MaxQty = a.MaxQty,
                                        MinQty = a.MinQty,
                                        MaxMQty = a.MaxMQty,
                                        MinMQty = a.MinMQty,
                                        MaxFloatQty = a.MaxFloatQty,
                                        MinFloatQty = a.MinFloatQty,
                                        MaxTotal = a.MaxTotal,
                                        MinTotal = a.MinTotal,
                                        NMaxTotal = a.NMaxTotal,
                                        NMinTotal = a.NMinTotal,
                                        ShowOrder = a.ShowOrder,
                                        SplitId = a.SplitId,
                                        TotalFee = a.TotalFee,
                                        NTotalFee = a.NTotalFee,
                                        IsGift = a.IsGift,
                                        GoodsNumber = a.GoodsNumber,
                                        GoodsCostOrder = a.GoodsCostOrder,
                                        ItemID = a.ItemID,
                                        PBUsercodeID = a.PBUsercodeID,
                                        Price = a.Price,
                                        NPrice = a.NPrice,
                                        MPrice = a.MPrice,
                                        NMPrice = a.NMPrice,
                                        Discount = a.Discount,
                                        DiscountPrice = a.DiscountPrice,
                                        NDiscountPrice = a.NDiscountPrice,
                                        MDiscountPrice = a.MDiscountPrice,
                                        MaxDiscountTotal = a.MaxDiscountTotal,
                                        MinDiscountTotal = a.MinDiscountTotal,
                                        NMaxDiscountTotal = a.NMaxDiscountTotal,
                                        NMinDiscountTotal = a.NMinDiscountTotal,
                                        NMDiscountPrice = a.NMDiscountPrice,
                                        Tax = a.Tax,
                                        TaxPrice = a.TaxPrice,
                                        MTaxPrice = a.MTaxPrice,
                                        NTaxPrice = a.NTaxPrice,
                                        MaxTaxTotal = a.MaxTaxTotal,
                                        MinTaxTotal = a.MinTaxTotal,
                                        NMaxTaxTotal = a.NMaxTaxTotal,
                                        NMinTaxTotal = a.NMinTaxTotal,
                                        MaxTaxMoney = a.MaxTaxMoney,
                                        MinTaxMoney = a.MinTaxMoney,
                                        NMTaxPrice = a.NMTaxPrice,
                                        NMaxTaxMoney = a.NMaxTaxMoney,
                                        NMinTaxMoney = a.NMinTaxMoney,
                                        PriceSource = a.PriceSource
                                    });
                            // This set is empty when every kept, non-stopped line is undone, and
                            // then no statement is sent.
                            if (normalUpdate.Any())
                            {
                                doMainContext.dbContext.Execute(updateSql, normalUpdate, doMainContext.dbContext.Transaction);
                            }
                        }

                        //有行关闭的时候
                        var updateDatasStop = detailsResId.Where(a => selectUpdateIds.Contains(((dynamic)a).ID) && ((dynamic)a).IsStop == 1);
                        // This covers kept lines whose stored IsStop is 1. The request's other
                        // values for them are ignored.
                        if (updateDatasStop.Any())
                        {
                            // Stopped lines keep all their values except display order.
                            string updateSqlStop = @"update dbo.Bill_PriceResponseBill set
		                                ShowOrder = @ShowOrder where id=@ID ";

                            // Only ID and ShowOrder are taken from the request for these lines.
                            var needUpdateStop = model.Details.Where(a =>
                                updateDatasStop.Select(c => ((dynamic)c).ID).Contains(a.ID))
                                .Select(b => new
                                {
                                    ID = b.ID,
                                    ShowOrder = b.ShowOrder
                                });
                            if (needUpdateStop.Any())
                            {
                                doMainContext.dbContext.Execute(updateSqlStop, needUpdateStop, doMainContext.dbContext.Transaction);
                            }
                        }
                    }
                    //执行删除
                    if (!string.IsNullOrEmpty(deleteIds))
                        doMainContext.dbContext.Execute(deleteIds, deleteParams, doMainContext.dbContext.Transaction);
                }
                else
                {
                    // With no stored lines, every sent line is inserted, including any line that
                    // carries a positive ID.
                    model.Details.ForEach(a =>
                    {
                        a.BillNumberID = model.BillNumberId;
                        a.BillType = model.BillType;
                    });

                    // Every line in the request is inserted with the header's number and type.
                    doMainContext.dbContext.Insert(model.Details.AsEnumerable(), doMainContext.dbContext.Transaction);
                }

                // Fee lines are never updated in place. Every save deletes all of them for this
                // bill and inserts the current set, so fee line IDs change on each save.
                doMainContext.dbContext.Execute(
                    "DELETE FROM Bill_PriceResponseFeeBill WHERE BillNumberID=@BillNumberId and BillType=@BillType",
                    new
                    {
                        BillNumberId = doMainContext.Entity.BillNumberId,
                        BillType = doMainContext.Entity.BillType
                    }, doMainContext.dbContext.Transaction);


                // The details are re-read after the inserts so that newly inserted rows also have
                // database IDs that fee lines can point to. If this ran before the inserts, fee
                // lines on new rows would find nothing.
                var dbOrderDetails = doMainContext.dbContext.Query<PriceResponseBillDetailEntity>(
                    "SELECT ID,ShowOrder FROM Bill_PriceResponseBill where BillNumberID = @BillNumberId and BillType=@BillType",
                    new
                    {
                        BillNumberId = doMainContext.Entity.BillNumberId,
                        BillType = (int)doMainContext.Entity.BillType
                    }, doMainContext.dbContext.Transaction).ToList();

                // Fee lines are only inserted when the quote has at least one detail row and at
                // least one fee line. With no details, any fee lines sent are dropped, because the
                // old ones were already deleted above.
                if (dbOrderDetails != null && dbOrderDetails.Count > 0 && doMainContext.Entity.FeeDetails != null && doMainContext.Entity.FeeDetails.Count > 0)
                {
                    // Each fee line is bound to this bill before the single bulk insert below.
                    foreach (var item in doMainContext.Entity.FeeDetails)
                    {
                        // Fee lines store BillType as an int, while detail lines take the enum
                        // value directly.
                        item.BillNumberID = doMainContext.Entity.BillNumberId;
                        item.BillType = (int)doMainContext.Entity.BillType;
                        // The fee line's row index from the client becomes FeeDetailID, and it is
                        // also the key used to find the owning detail row by ShowOrder.
                        item.FeeDetailID = item.__RowIndex;
                        // Each fee line must carry a row index equal to the ShowOrder of a saved
                        // detail row. If no detail matches, Find returns null and the whole save
                        // fails through the catch below with the generic index error.
                        item.BillID = dbOrderDetails.Find(t => t.ShowOrder == item.FeeDetailID).ID;
                        // Both fee totals are passed through ToTotal before they are stored.
                        item.TotalFee = item.TotalFee.ToTotal();
                        item.NTotalFee = item.NTotalFee.ToTotal();
                    }
                    // All fee lines go in one insert call on the save transaction.
                    doMainContext.dbContext.Insert(doMainContext.Entity.FeeDetails.AsEnumerable(), doMainContext.dbContext.Transaction);
                }
            }
            catch (Exception ex)
            {
                // Any failure in this method ends with the same index-failure text, including a
                // fee line with no matching ShowOrder. The real message only reaches the log.
                LoggerExtension.Error(this.Logger, "保存报价单失败！" + ex.Message);
                BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
            }
        }

        #endregion
        /// <summary>
        /// 保存单据后附加数据
        /// </summary>
        void AfterSaveWriteData(DomainEntityContext<PriceResponseBillEntity> doMainContext)
        {
            // Runs inside the save transaction after details are written, so IsDone reflects
            // quantities already recorded by orders and sales even after the lines are edited.
            string strSql = "";
            // ARType 1 lines that are alone in their group are not touched by the first statement,
            // and stopped lines of any type keep their stored IsDone. The index rollup still
            // counts all of them.
            var sqlParams = new SqlDbParameters();
            // The bill's number and type bind every statement in the batch, so no other quote is
            // changed.
            sqlParams.Add("@billnumberId", doMainContext.Entity.BillNumberId);
            sqlParams.Add("@billType", doMainContext.Entity.BillType);

            // Lines with ARType 1 that share PID, ItemID, MUID and start/end dates, and that
            // appear more than once and are not stopped, get one shared IsDone value. If any of
            // them has OrderQty or ReachQty above 0, all of them become 1. For example, with two
            // such lines where one has OrderQty 5 and the other 0, both end with IsDone 1. The
            // isnull(...,'') comparisons let rows whose dates are both null count as a match.
            strSql += @"update dbo.Bill_PriceResponseBill set IsDone=(select isnull(max(case when a.OrderQty>0 or a.ReachQty>0 then 1 else 0 end),0) from dbo.Bill_PriceResponseBill a
                           where a.BillNumberID=@billnumberId and a.BillType=@billType and a.ARType=1 and a.IsStop=0 and a.BillNumberID=Bill_PriceResponseBill.BillNumberID and 
                           a.BillType=Bill_PriceResponseBill.BillType and 
                           a.PID=Bill_PriceResponseBill.PID and 
                           a.ItemID=Bill_PriceResponseBill.ItemID and
                           isnull(a.StartDate,'')=isnull(Bill_PriceResponseBill.StartDate,'') and
                           isnull(a.EndDate,'')=isnull(Bill_PriceResponseBill.EndDate,'') and
                           a.MUID=Bill_PriceResponseBill.MUID) from (
                           select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a
                           where a.ARType=1 and a.BillnumberId=@billnumberId and a.BillType=@billType and a.IsStop=0
                           Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                           a.BillNumberID=Bill_PriceResponseBill.BillNumberID and 
                           a.BillType=Bill_PriceResponseBill.BillType and 
                           a.PID=Bill_PriceResponseBill.PID and 
                           a.ItemID=Bill_PriceResponseBill.ItemID and
                           isnull(a.StartDate,'')=isnull(Bill_PriceResponseBill.StartDate,'') and
                           isnull(a.EndDate,'')=isnull(Bill_PriceResponseBill.EndDate,'') and
                           a.MUID=Bill_PriceResponseBill.MUID;

                           update dbo.Bill_PriceResponseBill set IsDone=case when OrderQty>0 or ReachQty>0 then 1 else 0 end
                           where ARType=0 and BillnumberId=@billnumberId and BillType=@billType and IsStop = 0;

                           update A set A.IsDone=b.IsDone,A.IsStop=b.IsStop
                           from dbo.Bill_AskResponsePriceIndex A
                           inner join (select a.BillnumberId,a.BillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone,
                           case when count(*)=sum(a.IsStop) then 1 when sum(a.IsStop)=0 then 0 else 2 end IsStop from Bill_PriceResponseBill a
                           where a.BillnumberId=@billnumberId and a.BillType=@billType
                           Group by a.BillnumberId,a.BillType) b on A.BillNumberID=b.BillnumberId and A.BillType=b.BillType;";

            // The three statements run in order as one batch, so the index flags come from the
            // line flags just set. For example, four lines with IsDone 1, 1, 0, 0 give sum 2 out
            // of count 4, so the index IsDone is 2; if all four lines were stopped, the index
            // IsStop would be 1.
            doMainContext.dbContext.Execute(strSql, sqlParams, doMainContext.dbContext.Transaction);
        }

        /// <summary>
        /// Reads the index IsDone in the save's own context. Save calls it before SaveCore changes
        /// anything, so the answer reflects bills that had already used this quote.
        /// </summary>
        bool getIsDoneRefer(DomainEntityContext<PriceResponseBillEntity> doMainContext)
        {

            // Only the index row is read. The individual line flags are not consulted here.
            string strSql = @"SELECT IsDone  FROM Bill_AskResponsePriceIndex where BillNumberId=@billnumberid  AND Billtype=@billtype";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@billnumberid", doMainContext.Entity.BillNumberId);
            parameters.Add("@billtype", doMainContext.Entity.BillType);

            int aa = doMainContext.dbContext.ExecuteSingle(0, strSql, parameters, doMainContext.dbContext.Transaction, commandType: System.Data.CommandType.Text);

            // The index IsDone is 1 for fully done and 2 for partly done, so any value of 1 or
            // more means later bills already use this quote. For a new bill, or when no row is
            // found, the default 0 means not referenced.
            return aa >= 1;//已完成或部分完成才算被引用
        }

    }
}
