/*
 * Saves, loads, imports and back-fills inquiry bills, which are kept as a header row in
 * Bill_AskResponsePriceIndex and line rows in Bill_AskPriceBill. Save reads the stored audit
 * status and refuses bills that are under review or approved. It then calls SaveCore, which
 * validates, writes the header, reconciles the lines and recomputes completion flags, all on the
 * caller's database context, and afterwards asks the auditing provider whether the bill needs
 * approval. ImportBill runs the same SaveCore inside its own or the caller's transaction and then
 * adds custom columns, the code seed, the audit state and an operation log. WriteBuyData and
 * WriteBuyDataState are run for orders, purchases, returns or exchanges that reference inquiry
 * lines: they add those quantities to the lines or mark them done, and roll the flags up to the
 * header. The loaders open their own contexts and read through stored procedures or inline SQL.
 */
using AutoMapper;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using JalviTec.ORM;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Microsoft.CSharp.RuntimeBinder;
using Galbenia.Dependency;
using System.Web;
using System.Text.RegularExpressions;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Auditing;

using TelriDor.Web.Core.Dogs;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Common;
using System.Data.SqlClient;

namespace TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain
{
    /// <summary>
    /// 询价单领域层实现
    /// </summary>
    public class AskPriceBillDomainService : BillBaseDominService, IAskPriceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 会话
        /// </summary>
        private readonly ITelriDorSession session;
        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 基础数据服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }        
        /// <summary>
        /// 询价单
        /// </summary>
        protected AskPriceBillEntity askPriceBillEntity { get; set; }

        /// <summary>
        /// 询价单领域层实现构造函数
        /// </summary>
        /// <param name="session">ISession</param>
        /// <param name="dog">加密狗服务</param>
        public AskPriceBillDomainService(ITelriDorSession session, IDogsAppService dog) : base(dog)
        {
            // The session supplies the reviser user ID written on header updates.
            this.session = session;
        }

        /// <summary>
        /// 询价单保存
        /// </summary>
        /// <param name="doMainContext">领域层模块</param>
        /// <returns>BillHandleResult</returns>

        public BillHandleResult Save(DomainEntityContext<AskPriceBillEntity> doMainContext)
        {
            // Every path through Save returns a result or rethrows after rollback.
            try
            {
                // Holds the status read from storage for an existing bill. It drives both the edit
                // gate below and the IfAudit value that BillIndexSave writes with the header.
                var lastAuditStatus = IfAuditStatus.OriginalDraft;

                // The same provider instance is used for up to three calls in one save: reading
                // the stored status, verifying approval rules after the write, and moving the bill
                // to Auditing.
                IBillAuditingProvider lazyProvider = IocInstance.Resolve<IBillAuditingProvider>();
                // A new bill has no stored status and is treated as NoAudit.
                if (doMainContext.Entity.BillNumberId > 0)
                {
                    // The stored status is looked up by the bill's number together with its type,
                    // so two bill types that share a number are kept apart.
                    QueryBillStatusDto qcustomer = new QueryBillStatusDto()
                    {
                        BillnumberID = doMainContext.Entity.BillNumberId,
                        BillType = doMainContext.Entity.BillType
                    };

                    // The provider is handed the save's own database context rather than opening a
                    // new one.
                    lastAuditStatus = lazyProvider.QueryBillStatus(doMainContext.dbContext, qcustomer);
                }

                // IfAudit is copied before the status checks so the index update in BillIndexSave
                // writes the stored status unless one of the branches below overrides it.
                doMainContext.Entity.IfAudit = (int)lastAuditStatus;
                //判断单据状态
                if (lastAuditStatus == IfAuditStatus.Auditing || lastAuditStatus == IfAuditStatus.WaitAudit)
                {
                    // This refusal happens before any write, so the catch blocks and their
                    // rollback are not involved. State is not set on this result, so it keeps its
                    // default while Type reports the error.
                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{doMainContext.Entity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
                else if (lastAuditStatus == IfAuditStatus.AuditedPass)
                {
                    // An approved bill is refused the same way, before anything is written. The
                    // message identifies the bill by its code, not by its number.
                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{doMainContext.Entity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }

                // Reads the header's stored IsDone flag. For a new bill with BillNumberId 0 no
                // header row matches, so the result is false.
                var isDone = getIsDoneRefer(doMainContext);
                // A rejected bill is sent back to unaudited. So is one that is mid-approval but
                // not yet referenced, so the user's edit restarts approval.
                if (lastAuditStatus == IfAuditStatus.TurnDown || (!isDone && lastAuditStatus == IfAuditStatus.Auditing))
                {
                    // This replaces the value copied from the stored status, so the header update
                    // in BillIndexSave writes OriginalDraft and approval starts over.
                    doMainContext.Entity.IfAudit = (int)IfAuditStatus.OriginalDraft;
                }
                else if (isDone && lastAuditStatus == IfAuditStatus.Auditing)
                {
                    // A referenced bill that is mid-approval may be saved only when no approval
                    // rule exists for its type and department. In that case it stays Auditing.
                    var provider = IocInstance.Resolve<IAuditingProvider>();
                    // The rule lookup is keyed only by bill type and department ID. Line contents
                    // play no part in whether a rule is found.
                    var entityAdudit = provider.QueryBillReasonsList(new AuditingConfiguationParams()
                    {
                        BillType = doMainContext.Entity.BillType,
                        DID = doMainContext.Entity.DID
                    }) ?? new AuditingEntity();
                    // A null result from the provider is treated as "no rule", because AuditingID
                    // then defaults to 0 or less.
                    if (entityAdudit.AuditingID > 0)
                    {
                        // Returned before SaveCore runs, so no row of this bill has been changed
                        // when the caller sees this error.
                        return new BillHandleResult()
                        {
                            BillNumberid = doMainContext.Entity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = $"编号为：{doMainContext.Entity.BillCode}的单据已经被引用且存在审核条件，不允许保存！"
                        };
                    }
                    // Assigned again explicitly so that the header keeps its in-review status when
                    // it is rewritten below.
                    doMainContext.Entity.IfAudit = (int)IfAuditStatus.Auditing;
                }

                // This runs before verification so the approval rules see the saved BillNumberId
                // and details. Any failure from here on rolls back through the catch blocks below.
                SaveCore(doMainContext);

                //验证审核条件
                var msg = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode);
                //获取实体配置属性映射
                var config = new MapperConfiguration(configExpression =>
                {
                    // Header fields reach the approval rules through properties that share their
                    // names on AuditingReasonParams.
                    configExpression.CreateMap<AskPriceBillEntity, AuditingReasonParams>();

                    // Registering the line map allows AutoMapper to convert line entities wherever
                    // the request type holds members that match them by name.
                    configExpression.CreateMap<AskPriceBillDetailEntity, AuditingReasonDetailsParams>();
                });

                // A new configuration and mapper are built on every save. The source is the entity
                // as it stands after SaveCore, so a newly assigned BillNumberId is already
                // present. Destination members with no source of the same name keep their
                // defaults.
                var request = config.CreateMapper().Map<AuditingReasonParams>(doMainContext.Entity);

                // The user-defined column data is set by hand after mapping.
                request.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                request.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                //取出审核流程
                AuditingVerifyResult checkResult = lazyProvider.Verify(request);
                // With FilterOnly the bill stays saved, but the caller gets AuthFailed and the
                // reason text.
                if (checkResult.Result(AuditingResult.Error))
                {
                    // The rows written by SaveCore are not rolled back on this path; they stay in
                    // the caller's transaction. The verification message is appended on a new line
                    // after the save message.
                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = msg + $"\n审核结果:{checkResult.Msg}"
                    };
                }
                else if (checkResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // A confirm result counts as a successful save. The verification text travels
                    // in MetaData, and the stored IfAudit is left as BillIndexSave wrote it.
                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = checkResult.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                    };
                }
                else if (checkResult.Result(AuditingResult.Success) || checkResult.Result(AuditingResult.Success))
                {
                    //修改审核状态
                    var request2 = new BillAuditUpdateDto()
                    {
                        BillnumberID = doMainContext.Entity.BillNumberId,
                        BillType = doMainContext.Entity.BillType,
                        UpdateStatus = IfAuditStatus.Auditing
                    };

                    // The status change runs on the same context as the save, after the header
                    // already holds the IfAudit chosen above, and overwrites it with Auditing.
                    lazyProvider.UpdateBillIfAudit(doMainContext.dbContext, request2);

                    // Keeps the in-memory entity in step with the stored status for any code that
                    // reads it after Save returns.
                    doMainContext.Entity.IfAudit = (int)IfAuditStatus.Auditing;
                }
                //成功
                return new BillHandleResult()
                {
                    BillNumberid = doMainContext.Entity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                };
            }
            catch (BillHandleResultException ex)
            {
                //回滚
                doMainContext.dbContext.Rollback();
                // Known bill errors are turned into a result for the caller. Any other exception
                // is logged, rolled back and rethrown.
                return ex.HandleResult;
            }
            catch (Exception e)
            {
                // Logging comes before the rollback, so the original exception is recorded even if
                // the rollback itself throws.
                Logger.Log(LogLevel.Error, "Save错误", e);
                //回滚
                doMainContext.dbContext.Rollback();
                throw e;
            }
        }

        /// <summary>
        /// 核心保存
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        private void SaveCore(DomainEntityContext<AskPriceBillEntity> doMainContext)
        {
            //指定验证器
            AskPriceBillDomainValidator validator = new AskPriceBillDomainValidator(doMainContext.dbContext, doMainContext.Entity);
            //进行基本验证
            validator.ProcessValidation(true, false);
            //单据保存（抬头）
            BillIndexSave(doMainContext);
            //单据保存（明细）
            BillDetailDTSave(doMainContext);
            // All four steps share doMainContext.dbContext and its transaction. SaveCore neither
            // commits nor rolls back; Save and ImportBill each handle failures in their own catch
            // blocks. The steps must stay in this order, because the detail save needs the
            // header's BillNumberId and the flag rollup reads the lines just written.
            AfterSaveWriteData(doMainContext);
        }

        #region 单据引用
        /// <summary>
        /// 反写询价单完成状态
        /// </summary>
        /// <param name="dbContext">dbContext</param>
        /// <param name="billnumberId">引用单据流水号</param>
        /// <param name="billType">引用单据类型</param>
        public void WriteBuyDataState(IDbContext dbContext, long billnumberId, BillType billType)
        {
            // Unlike WriteBuyData, this method only sets IsDone flags and adds no quantities.
            // Running it twice for the same order therefore leaves the same result as running it
            // once.
            string sql = "";
            // Both parameters identify the referencing order, not the inquiry bill. The inquiry
            // rows are reached through FromBillNumberID, FromBillType and FromBillID on the order
            // lines.
            var p = new SqlDbParameters();
            p.Add("@billnumberId", billnumberId);
            // For example, if the inquiry bill has two ARType 1 lines with the same PID, ItemID,
            // MUID and dates and the order references only one of them, the second statement marks
            // both lines IsDone 1.
            p.Add("@billType", billType);

            //反写询价相应值         
            if (billType == BillType.BUYORDER_VCHTYPE)
            {
                // The first statement marks every inquiry line referenced by the order as done.
                // The second spreads IsDone=1 to ARType=1 siblings in the same bill that match on
                // PID, ItemID, MUID and the dates (null dates compare as equal). The third
                // recomputes the index IsDone as 1 for all done, 0 for none and 2 for partial. It
                // only does this for inquiry bills referenced with FromBillType 185.
                sql += @"update dbo.Bill_AskPriceBill set IsDone=1
                                           from (select FromBillNumberID,FromBillType,FromBillID from dbo.Bill_OrderBill where BillNumberID=@billnumberId and BillType=@billType Group By FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;

                                    update dbo.Bill_AskPriceBill set IsDone=1 from (
                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                    inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                    inner join dbo.Bill_OrderBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                    ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID
                                    where a.ARType=1
                                    Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                                    a.BillNumberID=Bill_AskPriceBill.BillNumberID and 
                                    a.BillType=Bill_AskPriceBill.BillType and 
                                    a.PID=Bill_AskPriceBill.PID and 
                                    a.ItemID=Bill_AskPriceBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_AskPriceBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_AskPriceBill.EndDate,'') and
                                    a.MUID=Bill_AskPriceBill.MUID;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_AskPriceBill a
                                    inner join (select FromBillNumberID,FromBillType from Bill_OrderBill 
                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=185 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";
            }
            // An unsupported billType builds no SQL, so nothing runs.
            if (!string.IsNullOrEmpty(sql))
                dbContext.Execute(sql, p, dbContext.Transaction);
        }

        /// <summary>
        /// 保存修改询价单已订货数量、已入库数量、已退货数量 
        /// </summary>
        /// <param name="dbContext">dbContext</param>
        /// <param name="billnumberId">引用单据流水号</param>
        /// <param name="billType">引用单据类型</param>
        public void WriteBuyData(IDbContext dbContext, long billnumberId, BillType billType)
        {
            // Statements from the matching branch are added to this one string, so every update
            // for a reference runs as a single batch in the caller's transaction.
            string sql = "";
            // The parameters name the referencing bill. Each branch below follows that bill's
            // lines back to inquiry lines through a different chain of foreign columns.
            var p = new SqlDbParameters();
            p.Add("@billnumberId", billnumberId);
            // For example, an order with two unstopped lines of 3 and 2 that both come from the
            // same inquiry line adds their sum, 5, to that line's OrderQty. The sum passes through
            // F_RoundQty once.
            p.Add("@billType", billType);

            //反写询价相应值         
            if (billType == BillType.BUYORDER_VCHTYPE)
            {
                // The quantities are added on top of the stored values, not replaced. Running this
                // twice for the same order counts its quantities twice, so it must run once per
                // referencing save. Stopped order lines (IsStop=1) are excluded from the sums but
                // still drive the sibling IsDone spread below.
                sql += @"update dbo.Bill_AskPriceBill set IsDone=1,OrderQty=Bill_AskPriceBill.OrderQty+dbo.F_RoundQty(a.Qty),OrderFloatQty=Bill_AskPriceBill.OrderFloatQty+dbo.F_RoundQty(a.FloatQty)
                                           from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty from dbo.Bill_OrderBill where BillNumberID=@billnumberId and BillType=@billType AND IsStop = 0 Group By FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;

                                    update dbo.Bill_AskPriceBill set IsDone=1 from (
                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                    inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                    inner join dbo.Bill_OrderBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                    ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID
                                    where a.ARType=1
                                    Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                                    a.BillNumberID=Bill_AskPriceBill.BillNumberID and 
                                    a.BillType=Bill_AskPriceBill.BillType and 
                                    a.PID=Bill_AskPriceBill.PID and 
                                    a.ItemID=Bill_AskPriceBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_AskPriceBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_AskPriceBill.EndDate,'') and
                                    a.MUID=Bill_AskPriceBill.MUID;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_AskPriceBill a
                                    inner join (select FromBillNumberID,FromBillType from Bill_OrderBill 
                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=185 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";
            }
            // A purchase can reach an inquiry line in two ways, through the order it was built
            // from or directly, so this branch appends two separate batches to the string. Both
            // batches add to ReachQty and ReachFloatQty.
            if (billType == BillType.BUY_VCHTYPE)
            {
                // This first block follows purchase lines that came through an order back to the
                // inquiry line that order came from. Its index rollup selects from Bill_OrderBill
                // filtered by the purchase bill's own number and type.
                sql += @"update dbo.Bill_AskPriceBill set IsDone=1,ReachQty=Bill_AskPriceBill.ReachQty+dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_AskPriceBill.ReachFloatQty+dbo.F_RoundQty(a.FloatQty)
                                           from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_BuyBill a
                                           inner join dbo.Bill_OrderBill b on a.OrderBillNumberID=b.BillNumberID and a.OrderBillID=b.Id and a.OrderBillType=b.BillType
                                           where a.BillNumberID=@billnumberId and a.BillType=@billType
                                           Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                           where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_AskPriceBill a
                                    inner join (select FromBillNumberID,FromBillType from Bill_OrderBill 
                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=185 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";

                // This second block handles purchase lines that point directly at an inquiry line
                // through FromBillID. A line with both a direct reference and an order reference
                // is matched by both blocks.
                sql += @"update dbo.Bill_AskPriceBill set IsDone=1,ReachQty=Bill_AskPriceBill.ReachQty+dbo.F_RoundQty(a.Qty),ReachFloatQty=Bill_AskPriceBill.ReachFloatQty+dbo.F_RoundQty(a.FloatQty)
                                           from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty from dbo.Bill_BuyBill where BillNumberID=@billnumberId and BillType=@billType Group By FromBillNumberID,FromBillType,FromBillID) a
                                           where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;

                                    update dbo.Bill_AskPriceBill set IsDone=1 from (
                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                    inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                                    inner join dbo.Bill_BuyBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID
                                    where b.BillNumberID=@billnumberId and b.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType
                                    ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID
                                    where a.ARType=1
                                    Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                                    a.BillNumberID=Bill_AskPriceBill.BillNumberID and 
                                    a.BillType=Bill_AskPriceBill.BillType and 
                                    a.PID=Bill_AskPriceBill.PID and 
                                    a.ItemID=Bill_AskPriceBill.ItemID and
                                    isnull(a.StartDate,'')=isnull(Bill_AskPriceBill.StartDate,'') and
                                    isnull(a.EndDate,'')=isnull(Bill_AskPriceBill.EndDate,'') and
                                    a.MUID=Bill_AskPriceBill.MUID;

                                    update A set A.IsDone=b.IsDone
                                    from dbo.Bill_AskResponsePriceIndex A
                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_AskPriceBill a
                                    inner join (select FromBillNumberID,FromBillType from Bill_BuyBill 
                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=185 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";
            }
            // Returns reach the original purchase line through OldBillNumberID, OldBillID and
            // OldBillType. From there they follow either the purchase's order reference or its own
            // FromBill columns to the inquiry line.
            if (billType == BillType.BUYBACK_VCHTYPE)
            {
                // Returns only touch BackQty and BackFloatQty, never IsDone, and only when the
                // setting says returns affect completion status. Otherwise a return leaves the
                // inquiry bill unchanged.
                if (UserConfigSetting.BackAffectsCompleteStatus)
                {
                    // This path reaches the inquiry line through return, then purchase, then
                    // order. The next statement reaches it through return, then purchase,
                    // directly.
                    sql += @"update dbo.Bill_AskPriceBill set BackQty=Bill_AskPriceBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_AskPriceBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty)
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_BuyBackBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                    where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;";
                    // Here the purchase line's own FromBill columns point at the inquiry line,
                    // with no order in between. Both statements join the same return lines, so
                    // they run in one batch.
                    sql += @"update dbo.Bill_AskPriceBill set BackQty=Bill_AskPriceBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_AskPriceBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty)
                                    from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_BuyBackBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                    where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;";
                }
            }

            // Exchanges follow the same two paths as returns, but read Bill_BuyGoodsExchangeBill
            // in place of Bill_BuyBackBill.
            if (billType == BillType.BUYGOODS_EXCHANGE_VCHTYPE)
            {
                // The same setting controls exchanges and returns. With it off, an exchange adds
                // nothing to the inquiry bill.
                if (UserConfigSetting.BackAffectsCompleteStatus)
                {
                    // Only the returned-goods side of the exchange, where InOrOut=1, counts toward
                    // BackQty.
                    sql += @"update dbo.Bill_AskPriceBill set BackQty=Bill_AskPriceBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_AskPriceBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty)
                                    from (select c.FromBillNumberID,c.FromBillType,c.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_BuyGoodsExchangeBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    inner join dbo.Bill_OrderBill c on b.OrderBillNumberID=c.BillNumberID and b.OrderBillID=c.Id and b.OrderBillType=c.BillType
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1 Group by c.FromBillNumberID,c.FromBillType,c.FromBillID) a
                                    where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;";
                    // The direct path also keeps only the InOrOut=1 rows, so the outgoing side of
                    // an exchange never counts.
                    sql += @"update dbo.Bill_AskPriceBill set BackQty=Bill_AskPriceBill.BackQty+dbo.F_RoundQty(a.Qty),BackFloatQty=Bill_AskPriceBill.BackFloatQty+dbo.F_RoundQty(a.FloatQty)
                                    from (select b.FromBillNumberID,b.FromBillType,b.FromBillID,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty from dbo.Bill_BuyGoodsExchangeBill a
                                    inner join dbo.Bill_BuyBill b on a.OldBillNumberID=b.BillNumberId and a.OldBillID=b.ID and a.OldBillType=b.BillType 
                                    where a.BillNumberID=@billnumberId and a.BillType=@billType and a.InOrOut=1 Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) a
                                    where a.FromBillNumberID=Bill_AskPriceBill.BillNumberID and a.FromBillType=Bill_AskPriceBill.BillType and a.FromBillID=Bill_AskPriceBill.Id;";
                }
            }
            // When none of the branches added SQL, as with a return while the setting is off,
            // nothing is executed.
            if (!string.IsNullOrEmpty(sql))
                dbContext.Execute(sql, p, dbContext.Transaction);
        }
        #endregion

        #region 单据下载（自动生成）

        /// <summary>
        /// 单据下载
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public AskPriceBillOutput LoadBill(long billNumberID)
        {
            // The empty object is replaced by the header row. It is only returned when that row
            // exists, because a missing header throws below.
            AskPriceBillOutput output = new AskPriceBillOutput();
            // Each loader creates its own context from the factory instead of joining a caller's
            // transaction. The context is disposed at the end of the using block.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);

                // The header procedure may return several rows, but only the first one is used.
                var result = dbContext.Query<AskPriceBillOutput>("[Web_Stat_AskPriceBillIndexQuery]",
                    new { billNumberID = billNumberID }, null, true, null, CommandType.StoredProcedure)
                    .FirstOrDefault();

                // A missing header raises a message error, and the details are never read.
                if (result == null)
                {
                    throw new MessageException("单据不存在");
                }

                // The details come from a second procedure keyed by the same bill number. A bill
                // without lines gets an empty list, not null.
                output = result;

                //获取单据明细
                var details = dbContext.Query<AskPriceBillOutputDetail>("[Web_Stat_AskPriceBillDetailQuery]",
                                                                    new { billNumberID = billNumberID }, null, true, null, CommandType.StoredProcedure)
                                                                    .ToList();

                output.Details = details;

            }

            return output;
        }

        #endregion
        /// <summary>
        /// 单据下载（指定明细）
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public AskPriceBillOutput LoadBill(OrderQueryInput input)
        {
            // This overload loads the header and only the lines whose IDs are listed in input.Ids.
            AskPriceBillOutput output = new AskPriceBillOutput();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billNumberID", input.BillNumberId);
                // Here the SqlDbParameters object is passed to the header procedure directly.
                var result = dbContext.Query<AskPriceBillOutput>(
                    "[Web_Stat_AskPriceBillIndexQuery]",
                    param,
                    null,
                    true,
                    null,
                    CommandType.StoredProcedure)
                    .FirstOrDefault();


                // An empty list of line IDs or a missing header returns an empty output. The
                // header is not filled in.
                if (input.Ids.Count <= 0 || result == null)
                {
                    // Callers receive a blank output rather than an exception, unlike the
                    // single-argument LoadBill, which throws when the header is missing.
                    return output;
                }

                // The header row replaces the blank output only when at least one line ID was
                // requested.
                output = result;

                // The selected line IDs are passed as one comma-joined string along with the
                // current operator.
                string ids = string.Join(",", input.Ids);
                SqlDbParameters param2 = new SqlDbParameters();
                param2.Add("@ids", ids);
                // The detail procedure receives the current operator's EID from SessionManager,
                // not the handler stored on the bill.
                param2.Add("@OperatorID", SessionManager.EID);
                //获取单据明细
                var details = dbContext.Query<AskPriceBillOutputDetail>("[Gp_LoadUpBill_AskPriceBillDetails]",
                                                                    param2, null, true, null, CommandType.StoredProcedure)
                                                                    .ToList();

                output.Details = details;
            }

            return output;
        }

        /// <summary>
        /// 需求下载
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BuyRequestQueryEntity LoadRequestBill(BuyRequestQueryInput input)
        {
            // Reads a purchase request header and the chosen lines so that an inquiry can be built
            // from them. The context is disposed when the method returns.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                //获取索引
                SqlDbParameters param1 = new SqlDbParameters();
                param1.Add("@billnumberid", input.BillNumberId);

                BuyRequestQueryEntity indexEntity = new BuyRequestQueryEntity();

                // The LEFT JOINs keep the header even when a branch, department, trading-partner
                // or employee ID has no matching base row. The matching name column then comes
                // back null.
                string sqlIndex = @"SELECT 
                                s.FullName AS SFullName--分支机构
		                        ,deal.FullName AS DealbName--往来单位
		                        ,d.FullName AS DFullName--部门名称
		                        ,em.FullName AS EFullName--经手人
		                        ,bi.BillNumberId
		                        ,bi.BillType
		                        ,bi.DealBID
		                        ,bi.EID
		                        ,bi.DID
		                        ,bi.SID
		                        ,bi.TotalMoney
		                        ,bi.RequestDate
		                        ,bi.SuggestOrderDate
		                        ,bi.TotalQty
		                        ,bi.Discount
		                        ,bi.Tax
		                        ,bi.Explain
		                        ,bi.Comment
		                        ,bi.IfAudit
		                        ,bi.PrePriceNum
		                        ,bi.ImportType
		                        ,bi.BillTime
		                        ,bi.IsBuy
		                        ,bi.IsOrder
		                        ,bi.IsAsk
		                        ,bi.IsStop
                                FROM dbo.Bill_RequestIndex bi
                                LEFT JOIN dbo.Bas_SType s ON s.SID = bi.SID
                                LEFT JOIN dbo.Bas_Department d ON d.DID = bi.DID
                                LEFT JOIN dbo.Bas_BType deal ON deal.BID = bi.DealBID
                                LEFT JOIN dbo.Bas_Employee em ON em.EID = bi.EID
                                WHERE bi.BillNumberId = @billNumberID";

                // Only the first matching row is read, and the query runs without a transaction.
                indexEntity = dbContext.QueryFirstOrDefault<BuyRequestQueryEntity>(sqlIndex, param1);


                // With no line IDs, only the header is returned and Details is left unset. A
                // missing header gives null here.
                if (input.Ids.Count <= 0)
                {
                    return indexEntity;
                }
                string ids = string.Join(",", input.Ids);

                SqlDbParameters param2 = new SqlDbParameters();
                // Unlike the header query, the detail procedure also takes the requested bill
                // type, along with the comma-joined IDs and the operator's EID.
                param2.Add("@billtype", input.BillType);
                param2.Add("@ids", ids);
                param2.Add("@OperatorID", SessionManager.EID);

                // ToList reads every row before the context is disposed at the end of the using
                // block.
                var detailList = dbContext
                    .Query<BuyRequestQueryDetailsEntity>("Gp_LoadUpBill_RequestBillDetails"
                                                        , param2, null, true, null, CommandType.StoredProcedure).ToList();

                // If the header query found no row, indexEntity is null and setting Details
                // throws.
                indexEntity.Details = detailList;
                return indexEntity;
            }
        }
        #region 单据导入
        /// <summary>
        /// 询价单导入
        /// </summary>
        /// <param name="dbContext">单据db</param>
        /// <param name="entity">请求实体</param>
        /// <returns></returns>
        public ResultInfo ImportBill(IDbContext dbContext, AskPriceBillEntity entity)
        {
            //开启事务
            IDbContext context = dbContext;
            // The caller's transaction is reused when it is open. Otherwise this method opens one
            // and commits it at the end.
            bool ownTransaction = !context.HasBeginTransaction();
            // HasBeginTransaction is checked again before Commit and before Rollback, so each of
            // them runs only while a transaction is still open and only when this method started
            // it.
            if (ownTransaction)
                context.BeginTransaction();


            // The result reports either success or the bill error's message. It is returned only
            // from the success path and from the BillHandleResultException handler.
            ResultInfo resultInfo = new ResultInfo();

            if (entity == null)
            {
                // A null entity raises NullReferenceException, with the parameter name as its
                // message.
                throw new NullReferenceException(nameof(entity));
            }

            // Everything from this point uses context. When the caller already had a transaction
            // open, these writes join it and the caller decides whether to commit.
            try
            {
                // The fixed ImportType marks the bill as imported.
                entity.ImportType = -989;

                //单据实体
                askPriceBillEntity = entity;

                //保存
                var doMainContext = new DomainEntityContext<AskPriceBillEntity>(context);
                // The domain context wraps the same IDbContext, so SaveCore writes inside the
                // transaction chosen above.
                doMainContext.Entity = entity;
                // Import calls SaveCore directly and so skips Save's audit-status gate and its
                // approval verification. The audit state is set later by UpdateBillAuditState.
                SaveCore(doMainContext);

                //自定义列
                BaseUtil = new BaseDomainService(context);
                // Custom columns are written after SaveCore, so BillNumberId is already the stored
                // ID, even for a new bill.
                BaseUtil.CustomColumnsSave(doMainContext.Entity.BillNumberId,
                                            (int)doMainContext.Entity.BillType,
                                            doMainContext.Entity.UserDefineIndex,
                                            doMainContext.Entity.UserDefineDetail);

                //保存单据流水表(生成编码方式)            
                //生成编码方式--0:开单时生成 2：保存或审核时生成
                if (UserConfigSetting.BillCodeCreateTime == "0" || UserConfigSetting.BillCodeCreateTime == "2")
                {
                    // The seed row is built from the bill number, date, type and code, all read
                    // from the entity after it has been saved.
                    BaseUtil.SaveSeed(doMainContext.Entity.BillNumberId,
                        doMainContext.Entity.BillDate,
                        doMainContext.Entity.BillType,
                        doMainContext.Entity.BillCode);
                }

                //修改审核状态
                UpdateBillAuditState(context, entity);

                //操作记录日志
                RecordBillOperationLog(askPriceBillEntity.BillNumberId,
                                       (int)askPriceBillEntity.BillType,
                                       entity.BillCode,
                                       entity.BillDate,
                                       askPriceBillEntity.DealBID,
                                       askPriceBillEntity.EID,
                                       askPriceBillEntity.DID,
                                       BillOperationType.BillImport,
                                       true);


                // Success is marked before the commit. If Commit throws, the exception leaves this
                // method and resultInfo is never returned.
                resultInfo.Success("");

                //提交事务
                if (ownTransaction && context.HasBeginTransaction())
                    context.Commit();

                return resultInfo;
            }
            catch (BillHandleResultException ex)
            {
                // The handle result's message from SaveCore or from a later step is reused as the
                // import error text.
                string msg = ex.HandleResult.Message;
                // A duplicate-code prompt becomes a plain import failure, because an import cannot
                // answer the prompt.
                if (msg.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    msg = "单据编号重复，导入失败！";
                }
                //回滚事务
                if (ownTransaction && context.HasBeginTransaction())
                    context.Rollback();
                // The error is returned rather than thrown, so bill errors reach the caller as a
                // ResultInfo value after the rollback.
                resultInfo.Error(msg);
                // Only bill errors are caught here. Other exceptions leave the transaction for the
                // caller to handle.
                return resultInfo;
            }

        }
        #endregion

        #region 单据状态
        /// <summary>
        /// 更新单据审核状态
        /// </summary>
        /// <param name="dbContext">dbContext</param>
        /// <param name="entity">请求实体,需要字段(billConNumberId,BillType,DID)</param>
        public void UpdateBillAuditState(IDbContext dbContext, AskPriceBillEntity entity)
        {
            // The parameters come from the entity's number, type and department, which must
            // already hold the stored values.
            var dp = new SqlDbParameters();
            dp.Add("@BillNumberId", entity.BillNumberId);
            dp.Add("@BillType", (int)entity.BillType);
            dp.Add("@DID", entity.DID);
            // The header table name is passed to the procedure as a plain value.
            dp.Add("@TableName", "Bill_AskResponsePriceIndex");
            // The stored procedure decides the audit state for this header table from the bill
            // type and department.
            dbContext.Execute("GP_BillAuditCheck", dp,
                              dbContext.Transaction, null, CommandType.StoredProcedure);

        }
        #endregion

        #region 单据操作日志
        /// <summary>
        /// 记录单据操作日志
        /// </summary>
        /// <param name="BillNumberID">明细流水号</param>
        /// <param name="BillType">单据类型</param>
        /// <param name="BillCode">单据编码</param>
        /// <param name="BillDate">单据日期</param>
        /// <param name="dealbid">往来单位BID</param>
        /// <param name="eid">经手人EID</param>
        /// <param name="did">部门DID</param>
        /// <param name="type">操作类型</param>
        /// <param name="draft">草稿标识</param>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int dealbid, int eid, int did, BillOperationType type, bool draft)
        {
            using (IocInstance.Resolve<IDbContextFactory>().Create())
            {
                ILoggerAction log = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");

                // Nothing is logged unless the named logger is registered and enabled.
                if (log != null && log.IsWrite("BillOperationLogExecute"))
                {

                    // Each field goes into the hash under its MemberConst key. The operator EID
                    // comes from the session, separately from the handler eid passed in.
                    Galbenia.Web.Script.IHashObject loginfo = new Galbenia.Web.Script.HashObject();
                    loginfo.Add(MemberConst.billnumberid, BillNumberID);
                    loginfo.Add(MemberConst.billtype, BillType);
                    loginfo.Add(MemberConst.billcode, BillCode);
                    loginfo.Add(MemberConst.billdate, BillDate);
                    loginfo.Add(MemberConst.dealbid, dealbid);
                    loginfo.Add(MemberConst.eid, eid);
                    loginfo.Add(MemberConst.did, did);
                    loginfo.Add(MemberConst.operationtype, type);
                    loginfo.Add(MemberConst.operateeid, SessionManager.EID);
                    // draft is stored exactly as passed; ImportBill passes true.
                    loginfo.Add(MemberConst.draft, draft);

                    //记录IP
                    string ClientIP = GetIP();
                    loginfo.Add(MemberConst.ip, ClientIP);

                    // The logger receives the finished hash, and nothing is returned to the
                    // caller.
                    LogWrite.BillOperation(loginfo);
                }
            }
        }

        /// <summary>
        /// 获取IP
        /// </summary>
        private string GetIP()
        {
            // With no HTTP request, as in background work, the IP is empty.
            if (HttpContext.Current == null)
                return string.Empty;

            // The address is read only from the current HTTP request.
            HttpRequest request = HttpContext.Current.Request;
            if (request == null)
                return string.Empty;

            // A forwarded-for header is preferred over the socket address. The result must be a
            // single dotted IPv4 address, so a proxy chain or an IPv6 value falls back to
            // 127.0.0.1.
            string ClientIP = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            // Three sources are tried in order until one is not empty: X-Forwarded-For,
            // REMOTE_ADDR and UserHostAddress.
            if (string.IsNullOrEmpty(ClientIP))
            {
                ClientIP = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ClientIP))
            {
                ClientIP = request.UserHostAddress;
            }
            //简单IP检查
            string CheckIP = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ClientIP) && Regex.IsMatch(ClientIP, CheckIP))
            {
                return ClientIP;

            }

            // This fallback is also returned when all three sources are empty.
            return "127.0.0.1";

        }
        #endregion
        /// <summary>
        /// 基本数据处理
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillIndexSave(DomainEntityContext<AskPriceBillEntity> doMainContext)
        {
            // A BillNumberId of 0 or less means the header is new. It is inserted, and the
            // generated ID is written back for the detail save.
            if (doMainContext.Entity.BillNumberId <= 0)
            {
                // Holds the value Insert returns. It stays 0 if Insert throws before returning.
                long billNumberId = 0;
                // BillTime joins the bill's date with the time of day of CreateDate. For example,
                // a BillDate at midnight and a creation time of 14:05:09 give that date at
                // 14:05:09. DateTime.Parse throws when BillDate cannot be parsed, and the catch
                // below turns that into a bill error.
                try
                {
                    //询价单创建时间
                    doMainContext.Entity.CreateDate = DateTime.Now;
                    //询价单时间
                    doMainContext.Entity.BillTime = DateTime.Parse(doMainContext.Entity.BillDate).AddHours(doMainContext.Entity.CreateDate.Hour)
                                            .AddMinutes(doMainContext.Entity.CreateDate.Minute)
                                            .AddSeconds(doMainContext.Entity.CreateDate.Second);

                    //询价单-插入
                    billNumberId = doMainContext.dbContext.Insert(doMainContext.Entity, doMainContext.dbContext.Transaction);
                }
                catch (Exception e)
                {
                    Logger.Log(LogLevel.Error, "BillIndexSave错误", e);
                    // Any parse or insert failure is logged with its exception and replaced by a
                    // generic bill error. Save's first catch turns that error into a result after
                    // rolling back.
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // Only a negative return is rejected. A return of 0 is accepted.
                if (billNumberId < 0)
                {
                    // The returned value is appended to the message.
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {billNumberId}");
                }

                // From here on the entity carries the stored ID, which BillDetailDTSave,
                // AfterSaveWriteData and the rest of Save all use.
                doMainContext.Entity.BillNumberId = billNumberId;
            }
            else
            {
                // An existing header is rewritten in place. CreateDate from the entity is not
                // written, and BillTime is rebuilt in SQL instead of being taken from the entity.
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillNumberId", doMainContext.Entity.BillNumberId);
                    param.Add("@BillType", doMainContext.Entity.BillType);

                    // LastUpdateTime takes the database server's clock through getdate(), not the
                    // application's clock.
                    string sql = @"update dbo.Bill_AskResponsePriceIndex set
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
			                                Explain = @Explain";

                    // Each parameter name matches a placeholder in the SET list above. Renaming
                    // one side without the other breaks the statement when it runs.
                    param.Add("@ARType", doMainContext.Entity.ARType);
                    param.Add("@StartDate", doMainContext.Entity.StartDate);
                    param.Add("@EndDate", doMainContext.Entity.EndDate);
                    param.Add("@Comment", doMainContext.Entity.Comment);
                    param.Add("@Explain", doMainContext.Entity.Explain);
                    // The reviser comes from the current session, not from the entity.
                    param.Add("@Reviser", session.UserId);
                    param.Add("@LastUpdateTime", doMainContext.Entity.LastUpdateTime);
                    param.Add("@CID", doMainContext.Entity.CID);
                    param.Add("@RATE", doMainContext.Entity.Rate);
                    param.Add("@PrePriceNum", doMainContext.Entity.PrePriceNum);
                    param.Add("@Tax", doMainContext.Entity.Tax);
                    param.Add("@Discount", doMainContext.Entity.Discount);
                    param.Add("@MaxTotal", doMainContext.Entity.MaxTotal);
                    param.Add("@MinTotal", doMainContext.Entity.MinTotal);
                    param.Add("@MaxTotalQty", doMainContext.Entity.MaxTotalQty);
                    param.Add("@MinTotalQty", doMainContext.Entity.MinTotalQty);
                    param.Add("@NMaxTotal", doMainContext.Entity.NMaxTotal);
                    param.Add("@NMinTotal", doMainContext.Entity.NMinTotal);
                    param.Add("@PreferenceMoney", doMainContext.Entity.PreferenceMoney);
                    param.Add("@NPreferenceMoney", doMainContext.Entity.NPreferenceMoney);

                    // The flag is always true, so the date, code, parties, IfAudit and ImportType
                    // are always rewritten.
                    bool isBillTime = true;
                    if (isBillTime)
                    {
                        // BillTime is rebuilt from the date part of @BillDate, using style 23, and
                        // the server's current time, using style 14. Every update therefore moves
                        // the header's time of day to the moment of saving.
                        sql += @",BillDate = @BillDate,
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
                        param.Add("@BillDate", doMainContext.Entity.BillDate);
                        param.Add("@BillCode", doMainContext.Entity.BillCode);
                        param.Add("@SID", doMainContext.Entity.SID);
                        param.Add("@BID", doMainContext.Entity.BID);
                        param.Add("@DealBID", doMainContext.Entity.DealBID);
                        param.Add("@DID", doMainContext.Entity.DID);
                        param.Add("@EID", doMainContext.Entity.EID);
                        // IfAudit holds the value Save chose from the stored status, or whatever
                        // the entity carried when ImportBill called SaveCore.
                        param.Add("@IfAudit", doMainContext.Entity.IfAudit);
                        param.Add("@ImportType", doMainContext.Entity.ImportType);
                    }
                    // The row is matched on number and type. If no row matches, the update changes
                    // nothing and raises no error.
                    sql += " WHERE BillNumberId=@BillNumberId and BillType=@BillType";
                    doMainContext.dbContext.Execute(sql, param, doMainContext.dbContext.Transaction);
                }
                catch (Exception p)
                {
                    // Only the exception's message text is logged here, and the caller receives
                    // the generic bill error.
                    this.Logger.Error("保存询价单失败！" + p.Message);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 明细保存
        /// </summary>
        /// <param name="doMainContext"></param>
        private void BillDetailDTSave(DomainEntityContext<AskPriceBillEntity> doMainContext)
        {
            // Incoming lines are reconciled against the stored rows. New lines are inserted,
            // stored lines absent from the input are deleted, and matching lines are updated
            // according to their stored IsStop and IsDone.
            try
            {
                // IsDone and IsStop are read with each ID because they decide how much of a
                // matching line may be changed.
                string sql = @"select ID,IsDone,IsStop from dbo.Bill_AskPriceBill WHERE BillNumberID=@BillNumberID and BillType=@BillType";
                var param = new SqlDbParameters();
                param.Add("@BillNumberId", doMainContext.Entity.BillNumberId);
                param.Add("@BillType", doMainContext.Entity.BillType);

                // The rows are dynamic, so members such as ID, IsDone and IsStop are resolved at
                // run time. A column that is missing or has another type fails only when it is
                // first accessed.
                var dbs = doMainContext.dbContext.Query<dynamic>(sql, param, doMainContext.dbContext.Transaction);

                // These are the line IDs stored for this bill. If there are none, every incoming
                // line is inserted as new, whatever its ID.
                List<long> DBIds = dbs.Select(a => (long)a.ID).ToList();
                if (DBIds.Any())
                {
                    string sql1 = string.Empty;

                    param = new SqlDbParameters();

                    // Incoming lines with an ID of 0 or less are new. A stored ID that is absent
                    // from the input is deleted.
                    var entityIds = doMainContext.Entity.Details.Where(a => a.ID > 0).Select(a => a.ID);

                    // For example, stored IDs 1, 2 and 3 with incoming IDs 2, 3 and 4 plus one
                    // line with ID 0 give updates for 2 and 3, a delete for 1 and an insert for
                    // the 0 line. ID 4 is not stored, so it is neither updated nor inserted.
                    List<long> selectUpdateIds = entityIds.Intersect(DBIds).ToList();

                    List<long> deleteIds = DBIds.Except(entityIds).ToList();

                    //插入数据
                    if (doMainContext.Entity.Details.Where(a => a.ID <= 0).Any())
                    {
                        // New lines take the header's number and type, which is needed for a
                        // header that was just inserted.
                        doMainContext.Entity.Details.Where(a => a.ID <= 0).ToList().ForEach(a =>
                        {
                            a.BillNumberID = doMainContext.Entity.BillNumberId;
                            a.BillType = doMainContext.Entity.BillType;
                        });
                        // Only lines with an ID of 0 or less are inserted. The insert runs before
                        // the updates and the queued delete.
                        doMainContext.dbContext.Insert(doMainContext.Entity.Details.Where(a => a.ID <= 0), doMainContext.dbContext.Transaction);
                    }

                    //删除数据
                    if (deleteIds.Any())
                    {
                        // The delete is queued and runs after the updates. Its IDs are passed as
                        // one comma-joined string and split in SQL.
                        sql1 += $"delete from dbo.Bill_AskPriceBill where ID in (select a from dbo.f_split(@deleteIds,','));";

                        param.Add("@deleteIds", string.Join(",", deleteIds));
                    }

                    //修改数据
                    if (selectUpdateIds.Any())
                    {
                        //修改未终止的数据
                        var updateDatas = dbs.Where(a => selectUpdateIds.Contains(a.ID) && a.IsStop != 1);
                        // Lines stored as stopped are left out here, whatever IsStop the input
                        // carries. They get the ShowOrder-only update further down.
                        if (updateDatas.Any())
                        {
                            // IsStop, IsDone, the order, reach and back quantities, and the bill
                            // keys are not in this SET list. Editing a line therefore never resets
                            // what the write-back methods have stored.
                            string sql2 = @"update dbo.Bill_AskPriceBill set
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
                            string sql3 = string.Empty;

                            //未被引用的数据可以变更商品
                            var updateDatas2 = dbs.Where(a => updateDatas.Select(b => b.ID).ToList().Contains(a.ID) && a.IsDone == 0);
                            // A line whose stored IsDone is anything other than 0 goes to the
                            // second update, which leaves PID out.
                            if (updateDatas2.Any())
                            {
                                sql3 = sql2 + ",PID=@PID where id=@ID";
                                // The projection supplies every parameter that sql3 names,
                                // including PID and ID for the WHERE clause.
                                var dt = doMainContext.Entity.Details.Where(a => updateDatas2.Select(c => c.ID).Contains(a.ID)).Select(a => new
                                {
                                    a.ID,
                                    a.ARType,
                                    a.StartDate,
                                    a.EndDate,
                                    a.Remarks,
                                    a.UID,
                                    a.MUID,
                                    a.MUnitRate,
                                    a.MUnitMsg,
                                    a.FloatUID,
                                    a.FloatUnitRate,
                                    a.FloatUnitMsg,
                                    a.MaxQty,
                                    a.MinQty,
                                    a.MaxMQty,
                                    a.MinMQty,
                                    a.MaxFloatQty,
                                    a.MinFloatQty,
                                    a.MaxTotal,
                                    a.MinTotal,
                                    a.NMaxTotal,
                                    a.NMinTotal,
                                    a.ShowOrder,
                                    a.SplitId,
                                    a.IsGift,
                                    a.GoodsNumber,
                                    a.GoodsCostOrder,
                                    a.PID,
                                    a.ItemID,
                                    a.PBUsercodeID,
                                    a.Price,
                                    a.NPrice,
                                    a.MPrice,
                                    a.NMPrice,
                                    a.Discount,
                                    a.DiscountPrice,
                                    a.NDiscountPrice,
                                    a.MDiscountPrice,
                                    a.MaxDiscountTotal,
                                    a.MinDiscountTotal,
                                    a.NMaxDiscountTotal,
                                    a.NMinDiscountTotal,
                                    a.NMDiscountPrice,
                                    a.Tax,
                                    a.TaxPrice,
                                    a.MTaxPrice,
                                    a.NTaxPrice,
                                    a.MaxTaxTotal,
                                    a.MinTaxTotal,
                                    a.NMaxTaxTotal,
                                    a.NMinTaxTotal,
                                    a.MaxTaxMoney,
                                    a.MinTaxMoney,
                                    a.NMTaxPrice,
                                    a.NMaxTaxMoney,
                                    a.NMinTaxMoney,
                                    a.PriceSource
                                });

                                doMainContext.dbContext.Execute(sql3, dt, doMainContext.dbContext.Transaction);
                            }
                            // sql3 was built from sql2 before this line, so the two statements
                            // differ only in the PID assignment.
                            sql2 += " where id=@ID;";
                            // The lines left over are the unstopped matches minus those already
                            // updated with PID, which leaves the referenced ones.
                            var dt2 = doMainContext.Entity.Details.Where(a => updateDatas.Select(c => c.ID).Except(updateDatas2.Select(c => c.ID)).Contains(a.ID)).Select(a => new
                            {
                                a.ID,
                                a.ARType,
                                a.StartDate,
                                a.EndDate,
                                a.Remarks,
                                a.UID,
                                a.MUID,
                                a.MUnitRate,
                                a.MUnitMsg,
                                a.FloatUID,
                                a.FloatUnitRate,
                                a.FloatUnitMsg,
                                a.MaxQty,
                                a.MinQty,
                                a.MaxMQty,
                                a.MinMQty,
                                a.MaxFloatQty,
                                a.MinFloatQty,
                                a.MaxTotal,
                                a.MinTotal,
                                a.NMaxTotal,
                                a.NMinTotal,
                                a.ShowOrder,
                                a.SplitId,
                                a.IsGift,
                                a.GoodsNumber,
                                a.GoodsCostOrder,
                                a.ItemID,
                                a.PBUsercodeID,
                                a.Price,
                                a.NPrice,
                                a.MPrice,
                                a.NMPrice,
                                a.Discount,
                                a.DiscountPrice,
                                a.NDiscountPrice,
                                a.MDiscountPrice,
                                a.MaxDiscountTotal,
                                a.MinDiscountTotal,
                                a.NMaxDiscountTotal,
                                a.NMinDiscountTotal,
                                a.NMDiscountPrice,
                                a.Tax,
                                a.TaxPrice,
                                a.MTaxPrice,
                                a.NTaxPrice,
                                a.MaxTaxTotal,
                                a.MinTaxTotal,
                                a.NMaxTaxTotal,
                                a.NMinTaxTotal,
                                a.MaxTaxMoney,
                                a.MinTaxMoney,
                                a.NMTaxPrice,
                                a.NMaxTaxMoney,
                                a.NMinTaxMoney,
                                a.PriceSource
                            });

                            if (dt2.Any())
                                doMainContext.dbContext.Execute(sql2, dt2, doMainContext.dbContext.Transaction);
                        }

                        //已终止的数据只修改排序
                        var updateDatasStop = dbs.Where(a => selectUpdateIds.Contains(a.ID) && a.IsStop == 1);
                        // For a stopped line only ShowOrder changes. Every other incoming value
                        // for it is ignored.
                        if (updateDatasStop.Any())
                        {
                            string sql2 = @"update dbo.Bill_AskPriceBill set
		                                ShowOrder = @ShowOrder where id=@ID ";
                            var dt = doMainContext.Entity.Details.Where(a => updateDatasStop.Select(c => c.ID).Contains(a.ID)).Select(a => new
                            {
                                a.ID,
                                a.ShowOrder
                            });
                            if (dt.Any())
                            {
                                doMainContext.dbContext.Execute(sql2, dt, doMainContext.dbContext.Transaction);
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(sql1))
                        doMainContext.dbContext.Execute(sql1, param, doMainContext.dbContext.Transaction);
                }
                else
                {
                    // A header that BillIndexSave has just inserted has no stored lines, so it
                    // always takes this path.
                    doMainContext.Entity.Details.ForEach(a =>
                    {
                        a.BillNumberID = doMainContext.Entity.BillNumberId;
                        a.BillType = doMainContext.Entity.BillType;
                    });
                    // Every line is inserted in a single call after being stamped with the
                    // header's number and type.
                    doMainContext.dbContext.Insert(doMainContext.Entity.Details.AsEnumerable(), doMainContext.dbContext.Transaction);
                }
            }
            catch (Exception p)
            {
                // The exception's message is logged as text only, and the original exception does
                // not reach the caller.
                this.Logger.Error("保存询价单失败！" + p.Message);
                // Every failure in detail saving becomes the same bill error, which is rolled back
                // by the caller's handler.
                BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 保存后相关数据写入
        /// </summary>
        /// <param name="doMainContext"></param>
        private void AfterSaveWriteData(DomainEntityContext<AskPriceBillEntity> doMainContext)
        {
            string sql = "";
            // After the grouped update, unstopped ARType 0 lines take IsDone from their own
            // OrderQty and ReachQty alone. An ARType 1 line that is the only one of its group
            // matches neither of the first two statements and keeps its stored IsDone, as do
            // stopped lines. BackQty is not read by any of the three statements.
            var param = new SqlDbParameters();
            param.Add("@billnumberId", doMainContext.Entity.BillNumberId);
            // The third statement rolls both flags up to the header. For example, lines with
            // IsDone 1, 1 and 0 give count 3 and sum 2, so the header IsDone is 2. IsStop values
            // of 0, 0 and 0 give a header IsStop of 0.
            param.Add("@billType", doMainContext.Entity.BillType);

            // Multi-row ARType=1 lines that share PID, ItemID, MUID, StartDate, EndDate and are
            // not stopped form one group. Each line in a group gets IsDone=1 when any sibling has
            // OrderQty>0 or ReachQty>0, and 0 otherwise. For example, two matching lines with
            // OrderQty 5 and 0 both end up with IsDone=1. Groups of one line are left to the next
            // statement.
            sql += @"update dbo.Bill_AskPriceBill set IsDone=(select isnull(max(case when a.OrderQty>0 or a.ReachQty>0 then 1 else 0 end),0) from dbo.Bill_AskPriceBill a
                           where a.BillNumberID=@billnumberId and a.BillType=@billType and a.ARType=1 and a.IsStop=0 and a.BillNumberID=Bill_AskPriceBill.BillNumberID and 
                           a.BillType=Bill_AskPriceBill.BillType and 
                           a.PID=Bill_AskPriceBill.PID and 
                           a.ItemID=Bill_AskPriceBill.ItemID and
                           isnull(a.StartDate,'')=isnull(Bill_AskPriceBill.StartDate,'') and
                           isnull(a.EndDate,'')=isnull(Bill_AskPriceBill.EndDate,'') and
                           a.MUID=Bill_AskPriceBill.MUID) from (
                           select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_AskPriceBill a
                           where a.ARType=1 and a.BillnumberId=@billnumberId and a.BillType=@billType and a.IsStop=0
                           Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where 
                           a.BillNumberID=Bill_AskPriceBill.BillNumberID and 
                           a.BillType=Bill_AskPriceBill.BillType and 
                           a.PID=Bill_AskPriceBill.PID and 
                           a.ItemID=Bill_AskPriceBill.ItemID and
                           isnull(a.StartDate,'')=isnull(Bill_AskPriceBill.StartDate,'') and
                           isnull(a.EndDate,'')=isnull(Bill_AskPriceBill.EndDate,'') and
                           a.MUID=Bill_AskPriceBill.MUID;

                           update dbo.Bill_AskPriceBill set IsDone=case when OrderQty>0 or ReachQty>0 then 1 else 0 end
                           where ARType=0 and BillnumberId=@billnumberId and BillType=@billType and IsStop = 0;

                           update A set A.IsDone=b.IsDone,A.IsStop=b.IsStop
                           from dbo.Bill_AskResponsePriceIndex A
                           inner join (select a.BillnumberId,a.BillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone,
                           case when count(*)=sum(a.IsStop) then 1 when sum(a.IsStop)=0 then 0 else 2 end IsStop from Bill_AskPriceBill a
                           where a.BillnumberId=@billnumberId and a.BillType=@billType
                           Group by a.BillnumberId,a.BillType) b on A.BillNumberID=b.BillnumberId and A.BillType=b.BillType;";
            // This must run after the detail save so the rollup sees the inserted, updated and
            // deleted lines of this save.
            doMainContext.dbContext.Execute(sql, param, doMainContext.dbContext.Transaction);
        }

        /// <summary>
        /// Tells Save whether later documents reference this bill. It reads the header's IsDone,
        /// which AfterSaveWriteData and the write-back methods maintain, inside the save's own
        /// transaction.
        /// </summary>
        private bool getIsDoneRefer(DomainEntityContext<AskPriceBillEntity> doMainContext)
        {
            string sql = @"SELECT IsDone " +
                         @" FROM Bill_AskResponsePriceIndex where BillNumberId=@billnumberid " +
                         @" AND Billtype=@billtype";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", doMainContext.Entity.BillNumberId);
            param.Add("@billtype", doMainContext.Entity.BillType);
            // IsDone on the index is 0, 1 or 2. Any value of 1 or more, including a partial 2,
            // counts as referenced. A missing row reads as 0.
            var count = doMainContext.dbContext.ExecuteSingle<int>(0, sql, param, doMainContext.dbContext.Transaction, null, CommandType.Text);
            return count < 1 ? false : true;
        }
    }
}
