/*
 * Stores, checks and posts purchase goods-exchange bills. Each bill holds out rows, which go back
 * against lines of earlier purchase bills, and in rows, which take their place. Save and Pass keep
 * the current bill in buyGoodsExchangeEntity. They check its audit status on a short-lived
 * context, then open the shared DbContext with a transaction and run SaveCore, and in Pass also
 * PassCore. SaveCore writes the index, then the detail rows, then attachments, accounts, custom
 * columns and seeds, so later steps can use the new BillNumberID. Stored procedures do the
 * database work, and a BillHandleResultException rolls the transaction back and becomes the
 * returned result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain
{
    /// <summary>
    /// 按单换货 领域服务
    /// </summary>
    public class BuyGoodsExchangeBillDomainService : IBuyGoodsExchangeBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 往来单位(多账户)接口
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// 工作单元
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 按单换货实体
        /// </summary>
        protected BuyGoodsExchange_SaveBillEntity buyGoodsExchangeEntity { get; set; }

        /// <summary>
        /// 工作单元工厂类
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 业务单元域服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 按单换货领域验证
        /// </summary>
        protected IBuyGoodsExchangeBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志接口
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        /// <param name="_multAccountAsBillService"></param>
        public BuyGoodsExchangeBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            // Only the factory is kept here; each public method builds its own contexts from it,
            // and the DbContext property is filled only while Save or Pass has a transaction open.
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// 保存按单换货单据
        /// </summary>
        /// <param name="entity">按单换货保存实体</param>
        /// <returns></returns>
        public BillHandleResult Save(BuyGoodsExchange_SaveBillEntity entity)
        {
            // A null entity is rejected before any state is touched, so buyGoodsExchangeEntity
            // keeps whatever the previous call left in it.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The entity becomes instance state read by SaveCore, BillIndexSave and
            // BillDetailDTSave, so one instance must not run two saves at once. Its IfAudit value
            // is what BillIndexSave later writes into the index row.
            this.buyGoodsExchangeEntity = entity;
            // 被修改 is the starting value, and opening-balance (IsIni) bills keep it, because the
            // status lookup below runs only for non-IsIni bills.
            this.buyGoodsExchangeEntity.IfAudit = IfAuditStatus.被修改;

            // The auditing provider is resolved once and used twice: for the status check before
            // writing and for Verify and UpdateBillIfAudit after the commit.
            var billauditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // The status lookup uses its own context, outside the save transaction, so an early
            // return here leaves nothing to roll back.
            if (!buyGoodsExchangeEntity.IsIni)
            {  
                //正式的订单！
                using (var context = DbContextFacotry.Create())
                {
                    var queryModel = new QueryBillStatusDto()
                    {
                        BillnumberID = buyGoodsExchangeEntity.BillNumberID,
                        BillType = buyGoodsExchangeEntity.BillType
                    };
                    var status = billauditingProvider.QueryBillStatus(context, queryModel);

                    // The stored status is copied onto the entity first; 被修改 and 被驳回 are then
                    // turned into 待审核, so an edited or rejected bill is saved as awaiting audit
                    // again.
                    this.buyGoodsExchangeEntity.IfAudit = status;
                    if (status == IfAuditStatus.被修改 || status == IfAuditStatus.被驳回)
                    {
                        this.buyGoodsExchangeEntity.IfAudit = IfAuditStatus.待审核;
                    }
                    // A bill being audited (审核中 or 审核中被修改) may not be saved; the error result is
                    // returned before the transaction opens, so nothing is written.
                    if (status == IfAuditStatus.审核中 || status == IfAuditStatus.审核中被修改)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                            Type = MsgType.Error,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.buyGoodsExchangeEntity.BillCode)
                        };
                    }
                    // An approved (同意) bill may not be saved again either; any other status, such
                    // as 待审核, goes on to the save.
                    if(status == IfAuditStatus.同意)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                            Type = MsgType.Error,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", this.buyGoodsExchangeEntity.BillCode)
                        };
                    }
                }
            }

            // Assigning the field inside the using makes SaveCore and its helpers share one
            // context and transaction; the context is disposed at the end of this block, so
            // DbContext must not be used after it.
            using (this.DbContext = this.DbContextFacotry.Create())
            {
                //开启工作单元
                DbContext.BeginTransaction();
                try
                {
                    // SaveCore raises BillHandleResultException for business failures, such as
                    // validation, stored procedure errors or over-returned quantities; the catch
                    // below turns these into the returned result.
                    this.SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Business failures roll back every write of SaveCore, including the new index
                    // row, and return the prepared result with no exception.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other exception is rolled back too, but rethrown so the caller sees the
                    // fault.
                    DbContext.Rollback();
                    throw;
                }
            }

            #region  提交审核
            // Audit submission runs only after the commit, so a 失败 or 触发保存提示 result below leaves
            // the bill saved; the 存为失败 state tells the caller the save went through but the audit
            // check did not.
            if (!buyGoodsExchangeEntity.IsIni)
            {
                var model = new AuditingReasonParams();
                model.BID = buyGoodsExchangeEntity.BID;
                model.DealBID = buyGoodsExchangeEntity.DealBID;
                model.BillNumberId = buyGoodsExchangeEntity.BillNumberID;
                model.BillType = buyGoodsExchangeEntity.BillType;
                model.DID = buyGoodsExchangeEntity.DID;
                model.DiscountMoney = buyGoodsExchangeEntity.DiscountMoney;
                model.PreferenceMoney = buyGoodsExchangeEntity.PreferenceMoney;
                model.SID = buyGoodsExchangeEntity.SID;
                model.TotalInMoney = buyGoodsExchangeEntity.TotalInMoney;
                model.TotalMoney = buyGoodsExchangeEntity.TotalMoney;
                model.TotalQty = buyGoodsExchangeEntity.TotalQty;
                model.IsIni = this.buyGoodsExchangeEntity.IsIni;
                // Verify gets header totals only; the detail list is sent empty.
                model.Details = new List<AuditingReasonDetailsParams>();
                // BillNumberID here is the value SaveCore wrote back, so a new bill (sent with -1)
                // is checked under its newly created id.
                var result = billauditingProvider.Verify(model);
                if (result.Result(AuditingResult.失败))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                        State = BillHandleState.存为失败,
                        Type = MsgType.Error,
                        Message = result.Msg
                    };
                }
                else if (result.Result(AuditingResult.触发保存提示))
                {
                    // A save tip, for example a credit-limit notice, is handed back in MetaData
                    // while the message still reports a successful save.
                    return new BillHandleResult
                    {
                        BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                        State = BillHandleState.保存提示如信用额度,
                        Type = MsgType.SaveTip,
                        MetaData = result.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                }
                else if (result.Result(AuditingResult.无需审核) || result.Result(AuditingResult.成功))
                {
                    //更改订单状体 
                    using (var context = DbContextFacotry.Create())
                    {
                        // When no audit is needed or the check passes, the stored status is set to
                        // 被修改 in a new context, separate from the committed save transaction.
                        var queryModel = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.buyGoodsExchangeEntity.BillNumberID,
                            BillType = this.buyGoodsExchangeEntity.BillType,
                            UpdateStatus = IfAuditStatus.被修改
                        };
                        billauditingProvider.UpdateBillIfAudit(context, queryModel);
                    }
                }
            }
            #endregion

            // Audit results other than the three handled above, and every IsIni bill, end here
            // with the plain success message.
            return new BillHandleResult
            {
                BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 按单换货单据过账
        /// </summary>
        /// <param name="entity">按单换货实体</param>
        /// <returns></returns>
        public BillHandleResult Pass(BuyGoodsExchange_SaveBillEntity entity)
        {
            // Like Save, Pass rejects a null entity before touching the shared entity field.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // Pass uses the same shared entity field, so SaveCore and PassCore below read the bill
            // passed in here.
            this.buyGoodsExchangeEntity = entity;

            //加载单据状态
            var status = IfAuditStatus.待审核;
            // Unlike Save, Pass checks the status for IsIni bills too; status starts as 待审核 but is
            // always replaced by the queried value.
            var billauditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            using (var context = DbContextFacotry.Create())
            {
                var queryModel = new QueryBillStatusDto()
                {
                    BillnumberID = this.buyGoodsExchangeEntity.BillNumberID,
                    BillType = this.buyGoodsExchangeEntity.BillType
                };
                status = billauditingProvider.QueryBillStatus(context, queryModel);
                this.buyGoodsExchangeEntity.IfAudit = status;

                // As in Save, an edited or rejected bill is reset to 待审核 on the entity; the local
                // status keeps the stored value for the check at 同意 below.
                if (status == IfAuditStatus.被修改 || status == IfAuditStatus.被驳回)
                {
                    this.buyGoodsExchangeEntity.IfAudit = IfAuditStatus.待审核;
                }
                // Bills being audited cannot be posted; this returns before any transaction opens.
                if (status == IfAuditStatus.审核中 || status == IfAuditStatus.审核中被修改)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                        Type = MsgType.Error,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.buyGoodsExchangeEntity.BillCode)
                    };
                }
            }



            // One transaction covers the optional re-save, the audit update and the posting, so a
            // failure in any step undoes all of them.
            using (this.DbContext = this.DbContextFacotry.Create())
            {
                //开启工作单元
                DbContext.BeginTransaction();
                try
                {
                    #region 过账时负处理
                    // The bill is written again before posting only when one of these two limit
                    // settings is on; otherwise PassCore posts the rows already stored by an
                    // earlier Save.
                    if (LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_BILL || LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_MODIFY)
                    {
                        this.SaveCore();
                    }
                    #endregion
                    // An approved (同意) bill skips the audit check and goes straight to posting;
                    // any other status must pass Verify first.
                    if (status != IfAuditStatus.同意)
                    {
                        #region  提交审核
                        var model = new AuditingReasonParams();
                        model.BID = buyGoodsExchangeEntity.BID;
                        model.DealBID = buyGoodsExchangeEntity.DealBID;
                        model.BillNumberId = buyGoodsExchangeEntity.BillNumberID;
                        model.BillType = buyGoodsExchangeEntity.BillType;
                        model.DID = buyGoodsExchangeEntity.DID;
                        model.DiscountMoney = buyGoodsExchangeEntity.DiscountMoney;
                        model.PreferenceMoney = buyGoodsExchangeEntity.PreferenceMoney;
                        model.SID = buyGoodsExchangeEntity.SID;
                        model.TotalInMoney = buyGoodsExchangeEntity.TotalInMoney;
                        model.TotalMoney = buyGoodsExchangeEntity.TotalMoney;
                        model.TotalQty = buyGoodsExchangeEntity.TotalQty;
                        model.Details = new List<AuditingReasonDetailsParams>();
                        model.IsIni = this.buyGoodsExchangeEntity.IsIni;
                        // Verify is called while the transaction is still open, so its result
                        // decides whether the writes above are kept.
                        var result = billauditingProvider.Verify(model);
                        if (result.Result(AuditingResult.失败))
                        {
                            // A failed check is thrown instead of returned, so the catch below
                            // rolls back the optional re-save and nothing is posted.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                                Message = result.Msg,
                                Type = MsgType.Error
                            });

                        }
                        else if (result.Result(AuditingResult.触发保存提示))
                        {
                            // A save tip commits whatever SaveCore wrote but returns before
                            // PassCore, so the bill is stored but not posted.
                            DbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                                State = BillHandleState.保存提示如信用额度,
                                Type = MsgType.SaveTip,
                                MetaData = result.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };

                        }
                        else
                        {
                            //更改订单状体
                            var queryModel = new BillAuditUpdateDto()
                            {
                                BillnumberID = this.buyGoodsExchangeEntity.BillNumberID,
                                BillType = this.buyGoodsExchangeEntity.BillType,
                                UpdateStatus = IfAuditStatus.被修改
                            };
                            // Here the status update uses the open DbContext, so it commits or
                            // rolls back together with the posting.
                            billauditingProvider.UpdateBillIfAudit(DbContext, queryModel);
                        }
                        #endregion
                    }
                    // Posting runs last, after the audit checks, and its own
                    // BillHandleResultException rolls back the status update and any re-save as
                    // well.
                    this.PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // The rollback undoes the audit update and any SaveCore writes made in this
                    // call.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
                // The success result is built only after a commit; each failure path has already
                // returned or thrown.
                return new BillHandleResult
                {
                    BillNumberid = buyGoodsExchangeEntity.BillNumberID,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };
            }
        }

        /// <summary>
        /// 单据保存核心方法
        /// </summary>
        private void SaveCore()
        {
            // A fresh helper and validator are built on each call because they capture the current
            // DbContext and entity; building them before Save or Pass opens a context would bind
            // them to no context.
            this.BaseUtil = new BaseDomainService(DbContext);
            this.Validator = new BuyGoodsExchangeBillDomainValidator(DbContext, this.buyGoodsExchangeEntity);

            // For an IsIni bill that already exists, the effect of the old opening-balance bill is
            // removed before validation and rewritten by SaveIniBillEffect at the end, so the
            // validator sees balances without the old bill.
            if (this.buyGoodsExchangeEntity.IsIni && this.buyGoodsExchangeEntity.BillNumberID != -1)
            {
                //传过来的billnumberid是旧单的id
                this.BaseUtil.DelIniBillEffect(this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType);
            }
            // Validation runs before any index or detail write; if it raises an error the
            // enclosing transaction is rolled back.
            this.Validator.ProcessValidation();

            // The index must be saved first: for a new bill it replaces BillNumberID -1 with the
            // id the database returns, and every later call in this method uses that id.
            this.BillIndexSave();
            this.BillDetailDTSave();
            // Attachments, account splits, dealt quantities and custom columns are all keyed by
            // the final BillNumberID.
            this.BaseUtil.SaveAnnex(this.buyGoodsExchangeEntity.BillType, this.buyGoodsExchangeEntity.FileIDList, this.buyGoodsExchangeEntity.BillNumberID);
            this.BaseUtil.SaveMultAtype(this.buyGoodsExchangeEntity.MultAType, this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType);
            this.BaseUtil.BillDealQTY(this.buyGoodsExchangeEntity.IsIni, this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType);
            //自定义列保存
            this.BaseUtil.CustomColumnsSave(this.buyGoodsExchangeEntity.BillNumberID, (int)this.buyGoodsExchangeEntity.BillType, this.buyGoodsExchangeEntity.UserDefineIndex, this.buyGoodsExchangeEntity.UserDefineDetail);
            //编号增长规则为单据保存时增长时保存种子
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The code seed is stored at save time only when BillCodeCreateTime is "0";
                // PassCore stores it at posting time when the setting is "2".
                this.BaseUtil.SaveSeed(this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillDate, this.buyGoodsExchangeEntity.BillType, this.buyGoodsExchangeEntity.BillCode);
            }

            if (this.buyGoodsExchangeEntity.IsIni)
            {
                this.BaseUtil.SaveIniBillEffect(this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType);
            }

            // The virtual-stock check runs after every write, so it sees the rows this save just
            // stored.
            this.Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// 单据过账核心方法
        /// </summary>
        private void PassCore()
        {
            // The validator is rebuilt here, so posting validation uses the current transaction
            // even when SaveCore did not run.
            this.Validator = new BuyGoodsExchangeBillDomainValidator(DbContext, this.buyGoodsExchangeEntity);
            this.Validator.PassProcessValidation();

            // BaseUtil is also rebuilt, because SaveCore may not have run in this Pass call and
            // the field could point to an older, disposed context.
            this.BaseUtil = new BaseDomainService(DbContext);

            // Returned quantities are written back to the source purchase bills only for non-draft
            // bills, and only for out rows that name a source bill (OldBillNumberID not 0).
            if (!this.buyGoodsExchangeEntity.Draft)
            {
                foreach (var item in this.buyGoodsExchangeEntity.DetailsOut)
                {
                    if (item.OldBillNumberID != 0)
                    {
                        // ISNULL counts a missing quantity as 0; for example BackQty 5 plus an out
                        // row with Qty 2 gives 7, and FloatQty is added to BackFloatQty the same
                        // way.
                        var sql = @"UPDATE bill_BuyBill SET BackQty=ISNULL(BackQty,0)+@qty,BackFloatQty=ISNULL(BackFloatQty,0)+@floatqty WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid ";
                        var sqlparams = new SqlDbParameters();
                        sqlparams.Add("@qty", item.Qty);
                        sqlparams.Add("@floatqty", item.FloatQty);
                        sqlparams.Add("@oldbillnumberid", item.OldBillNumberID);
                        sqlparams.Add("@oldid", item.OldBillID);
                        DbContext.Execute(sql, sqlparams, DbContext.Transaction);
                    }
                }
            }

            // result stays 0 if the posting call throws, but the catch ends the method then, so
            // the check at result < 0 only sees a value the procedure returned.
            var result = 0;
            var message = string.Empty;
            try
            {
                var sqlparams = new SqlDbParameters();
                // The poster is the current session's EID, not the bill's EID.
                sqlparams.Add("@Poster", SessionManager.EID);
                sqlparams.Add("@intBillNumberID", this.buyGoodsExchangeEntity.BillNumberID);
                sqlparams.Add("@intBillType", (int)this.buyGoodsExchangeEntity.BillType);
                sqlparams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlparams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // GP_Post_Buy runs inside the open transaction and reports through the output
                // parameters, which are read only after the call returns.
                DbContext.Execute("GP_Post_Buy", sqlparams, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                result = sqlparams.Get<int>("@intReturn");
                message = sqlparams.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the posting call becomes a BillHandleResultException of type
                // 数据服务器错误 carrying the original exception.
                BillHandleResultException.ThrowError(true, ErrorType.数据服务器错误, ex);
            }
            if (result < 0)
            {
                // A negative return with a message shows the procedure's own text; with an empty
                // message the next line runs, so for example -3 gives "单据过账失败，请确认后重试！【-3】".
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(message), message);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", result));
            }

            // With BillCodeCreateTime "2" the seed is saved at posting time instead of at save
            // time.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillDate, this.buyGoodsExchangeEntity.BillType, this.buyGoodsExchangeEntity.BillCode);
            }
            //促销价处理
            this.BaseUtil.DealPromotePrice((int)this.buyGoodsExchangeEntity.BillType, this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillDate, this.buyGoodsExchangeEntity.BID, this.buyGoodsExchangeEntity.DealBID, this.buyGoodsExchangeEntity.KInID, this.buyGoodsExchangeEntity.CID, this.buyGoodsExchangeEntity.SID, this.buyGoodsExchangeEntity.EID);
        }

        /// <summary>
        /// 单据加载
        /// </summary>
        /// <param name="billNumberID">单据ID</param>
        /// <returns></returns>
        public BuyGoodsExchange_LoadBillEntity LoadBill(long billNumberID)
        {
            // The empty entity is only a starting value; it is replaced by the queried index row.
            var buyBillentity = new BuyGoodsExchange_LoadBillEntity();
            var param = new SqlDbParameters();
            param.Add("@billNumberID", billNumberID);
            //查询主索引
            using (var dbcontext = this.DbContextFacotry.Create())
            {
                // Uses its own context and no transaction; only the first row of the index query
                // is used.
                var index = dbcontext.Query<BuyGoodsExchange_LoadBillEntity>("[Web_Stat_BuyBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // A missing bill raises MessageException, not BillHandleResultException.
                if (index == null)
                {
                    throw new MessageException("单据不存在");
                }
                buyBillentity = index;
                //查询明细
                var detail = dbcontext.Query<BuyGoodsExchange_LoadBillEntity_Detail>("[Web_Stat_BuyGoodsExchangeBillDetailDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                // Detail rows are split by InOrOut: 0 goes to DetailsIn and 1 to DetailsOut, so
                // rows with any other value appear in neither list.
                buyBillentity.DetailsIn = detail.Where(d => d.InOrOut == 0).ToList();
                buyBillentity.DetailsOut = detail.Where(d => d.InOrOut == 1).ToList();
            }
            return buyBillentity;
        }

        /// <summary>
        /// 单据主索引保存
        /// </summary>
        private void BillIndexSave()
        {
            // BillNumberID -1 marks a new bill and inserts an index row; any other id updates the
            // existing row.
            if (this.buyGoodsExchangeEntity.BillNumberID == -1)
            {
                // returnVal stays 0 if an exception is caught, but every catch path throws, so the
                // code below only sees the procedure's output.
                var returnVal = 0;
                try
                {
                    var sqlDbParams = new SqlDbParameters();
                    sqlDbParams.Add("@BillDate", this.buyGoodsExchangeEntity.BillDate);
                    sqlDbParams.Add("@BillCode", this.buyGoodsExchangeEntity.BillCode);
                    sqlDbParams.Add("@BillType", this.buyGoodsExchangeEntity.BillType);
                    sqlDbParams.Add("@Comment", this.buyGoodsExchangeEntity.Comment);
                    sqlDbParams.Add("@AID", this.buyGoodsExchangeEntity.AID);
                    sqlDbParams.Add("@BID", this.buyGoodsExchangeEntity.BID);
                    sqlDbParams.Add("@EID", this.buyGoodsExchangeEntity.EID);
                    sqlDbParams.Add("@KInID", this.buyGoodsExchangeEntity.KInID);
                    sqlDbParams.Add("@KOutID", this.buyGoodsExchangeEntity.KOutID);
                    sqlDbParams.Add("@DID", this.buyGoodsExchangeEntity.DID);
                    sqlDbParams.Add("@SID", this.buyGoodsExchangeEntity.SID);
                    sqlDbParams.Add("@DealBID", this.buyGoodsExchangeEntity.DealBID);
                    sqlDbParams.Add("@CID", this.buyGoodsExchangeEntity.CID);
                    sqlDbParams.Add("@Rate", this.buyGoodsExchangeEntity.Rate);
                    sqlDbParams.Add("@Maker", this.buyGoodsExchangeEntity.Maker);
                    sqlDbParams.Add("@TotalMoney", this.buyGoodsExchangeEntity.TotalMoney);
                    sqlDbParams.Add("@ntotalmoney", this.buyGoodsExchangeEntity.NTotalMoney);
                    sqlDbParams.Add("@TotalInMoney", this.buyGoodsExchangeEntity.TotalInMoney);
                    sqlDbParams.Add("@ntotalinmoney", this.buyGoodsExchangeEntity.NTotalInMoney);
                    sqlDbParams.Add("@IniCompleteTotal", this.buyGoodsExchangeEntity.IniCompleteTotal);
                    sqlDbParams.Add("@IniNCompleteTotal", this.buyGoodsExchangeEntity.IniNCompleteTotal);
                    sqlDbParams.Add("@CompleteTotal", this.buyGoodsExchangeEntity.CompleteTotal);
                    sqlDbParams.Add("@NCompleteTotal", this.buyGoodsExchangeEntity.NCompleteTotal);
                    sqlDbParams.Add("@preferencemoney", this.buyGoodsExchangeEntity.PreferenceMoney);
                    sqlDbParams.Add("@npreferencemoney", this.buyGoodsExchangeEntity.NPreferenceMoney);
                    sqlDbParams.Add("@TotalQty", this.buyGoodsExchangeEntity.TotalQty);
                    sqlDbParams.Add("@Discount", this.buyGoodsExchangeEntity.Discount);
                    sqlDbParams.Add("@Tax", this.buyGoodsExchangeEntity.Tax);
                    sqlDbParams.Add("@Period", this.buyGoodsExchangeEntity.Period);
                    sqlDbParams.Add("@Explain", this.buyGoodsExchangeEntity.Explain);
                    // New index rows are always stored as drafts; they leave draft state only when
                    // posted.
                    sqlDbParams.Add("@Draft", true);//未过账!
                    sqlDbParams.Add("@WayBillCode", this.buyGoodsExchangeEntity.WayBillcode);
                    sqlDbParams.Add("@ArticlesNumber", this.buyGoodsExchangeEntity.ArticlesNumber);
                    sqlDbParams.Add("@PackWay", this.buyGoodsExchangeEntity.PackWay);
                    sqlDbParams.Add("@CarrierUnitID", this.buyGoodsExchangeEntity.CarrierUnitID);
                    sqlDbParams.Add("@AlertDay", this.buyGoodsExchangeEntity.AlertDay);
                    // This is the IfAudit prepared in Save or Pass: 被修改 for IsIni bills in Save,
                    // otherwise the status queried from the database.
                    sqlDbParams.Add("@IfAudit", this.buyGoodsExchangeEntity.IfAudit);
                    sqlDbParams.Add("@FromBillNumberID", this.buyGoodsExchangeEntity.FromBillNumberID);
                    sqlDbParams.Add("@FromBillType", this.buyGoodsExchangeEntity.FromBillType);
                    // The multiple-account flag is set only when more than one account split is
                    // present; one or zero gives false.
                    sqlDbParams.Add("@IfMulAccount", this.buyGoodsExchangeEntity.MultAType.Count > 1);
                    sqlDbParams.Add("@isini", this.buyGoodsExchangeEntity.IsIni);
                    sqlDbParams.Add("@SettleStyle", this.buyGoodsExchangeEntity.SettleStyle);
                    sqlDbParams.Add("@SettleState", this.buyGoodsExchangeEntity.SettleState);
                    sqlDbParams.Add("@ATID", this.buyGoodsExchangeEntity.ATID);
                    sqlDbParams.Add("@ARAPACID", this.buyGoodsExchangeEntity.ARAPACID);
                    sqlDbParams.Add("@DeliveryAddress", this.buyGoodsExchangeEntity.DeliveryAddress);
                    sqlDbParams.Add("@IsLend", this.buyGoodsExchangeEntity.IsLend);
                    sqlDbParams.Add("@importtype", this.buyGoodsExchangeEntity.ImportType);
                    sqlDbParams.Add("@DiscountMoney", this.buyGoodsExchangeEntity.DiscountMoney);
                    sqlDbParams.Add("@NDiscountMoney", this.buyGoodsExchangeEntity.NDiscountMoney);
                    sqlDbParams.Add("@ServiceDiscountMoney", this.buyGoodsExchangeEntity.ServiceDiscountMoney);
                    sqlDbParams.Add("@NServiceDiscountMoney", this.buyGoodsExchangeEntity.NServiceDiscountMoney);
                    sqlDbParams.Add("@TaxMoney", this.buyGoodsExchangeEntity.TaxMoney);
                    sqlDbParams.Add("@NTaxMoney", this.buyGoodsExchangeEntity.NTaxMoney);
                    sqlDbParams.Add("@PrePriceNum", this.buyGoodsExchangeEntity.PrePriceNum);
                    // The procedure returns the new BillNumberID through this output parameter.
                    sqlDbParams.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.DbContext.Execute("Gp_InsertBuyIndex", sqlDbParams, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    returnVal = sqlDbParams.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // A SqlException of severity 16 with text shows the database's own message;
                    // other severities or empty text get the generic index-creation message. The
                    // exception is logged first in every case.
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative return means the insert failed, and the code is shown in the message;
                // for example -2 gives "创建单据索引失败，请确认后重试！ -2".
                if (returnVal < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnVal));
                }

                // Writing the id back here is what lets BillDetailDTSave and the later SaveCore
                // steps key their rows to the new bill.
                this.buyGoodsExchangeEntity.BillNumberID = returnVal;
            }
            else
            {
                // The update path sends no @Draft value and records the session user as reviser in
                // place of the maker.
                var returnValue = 0;
                var errMsg = string.Empty;
                try
                {
                    var sqlDbParams = new SqlDbParameters();
                    sqlDbParams.Add("@BillNumberId", this.buyGoodsExchangeEntity.BillNumberID);
                    sqlDbParams.Add("@BillDate", this.buyGoodsExchangeEntity.BillDate);
                    sqlDbParams.Add("@BillCode", this.buyGoodsExchangeEntity.BillCode);
                    sqlDbParams.Add("@BillType", this.buyGoodsExchangeEntity.BillType);
                    sqlDbParams.Add("@Comment", this.buyGoodsExchangeEntity.Comment);
                    sqlDbParams.Add("@AID", this.buyGoodsExchangeEntity.AID);
                    sqlDbParams.Add("@BID", this.buyGoodsExchangeEntity.BID);
                    sqlDbParams.Add("@EID", this.buyGoodsExchangeEntity.EID);
                    sqlDbParams.Add("@KInID", this.buyGoodsExchangeEntity.KInID);
                    sqlDbParams.Add("@KOutID", this.buyGoodsExchangeEntity.KOutID);
                    sqlDbParams.Add("@DID", this.buyGoodsExchangeEntity.DID);
                    sqlDbParams.Add("@SID", this.buyGoodsExchangeEntity.SID);
                    sqlDbParams.Add("@DealBID", this.buyGoodsExchangeEntity.DealBID);
                    sqlDbParams.Add("@CID", this.buyGoodsExchangeEntity.CID);
                    sqlDbParams.Add("@Rate", this.buyGoodsExchangeEntity.Rate);
                    sqlDbParams.Add("@Reviser", TelriDor.Web.FrameWorks.SessionManager.EID);
                    sqlDbParams.Add("@TotalMoney", this.buyGoodsExchangeEntity.TotalMoney);
                    sqlDbParams.Add("@ntotalmoney", this.buyGoodsExchangeEntity.NTotalMoney);
                    sqlDbParams.Add("@TotalInMoney", this.buyGoodsExchangeEntity.TotalInMoney);
                    sqlDbParams.Add("@ntotalinmoney", this.buyGoodsExchangeEntity.NTotalInMoney);
                    sqlDbParams.Add("@IniCompleteTotal", this.buyGoodsExchangeEntity.IniCompleteTotal);
                    sqlDbParams.Add("@IniNCompleteTotal", this.buyGoodsExchangeEntity.IniNCompleteTotal);
                    sqlDbParams.Add("@CompleteTotal", this.buyGoodsExchangeEntity.CompleteTotal);
                    sqlDbParams.Add("@NCompleteTotal", this.buyGoodsExchangeEntity.NCompleteTotal);
                    sqlDbParams.Add("@preferencemoney", this.buyGoodsExchangeEntity.PreferenceMoney);
                    sqlDbParams.Add("@npreferencemoney", this.buyGoodsExchangeEntity.NPreferenceMoney);
                    sqlDbParams.Add("@TotalQty", this.buyGoodsExchangeEntity.TotalQty);
                    sqlDbParams.Add("@Discount", this.buyGoodsExchangeEntity.Discount);
                    sqlDbParams.Add("@Tax", this.buyGoodsExchangeEntity.Tax);
                    sqlDbParams.Add("@Period", this.buyGoodsExchangeEntity.Period);
                    sqlDbParams.Add("@Explain", this.buyGoodsExchangeEntity.Explain);
                    sqlDbParams.Add("@WayBillCode", this.buyGoodsExchangeEntity.WayBillcode);
                    sqlDbParams.Add("@ArticlesNumber", this.buyGoodsExchangeEntity.ArticlesNumber);
                    sqlDbParams.Add("@PackWay", this.buyGoodsExchangeEntity.PackWay);
                    sqlDbParams.Add("@CarrierUnitID", this.buyGoodsExchangeEntity.CarrierUnitID);
                    sqlDbParams.Add("@AlertDay", this.buyGoodsExchangeEntity.AlertDay);
                    sqlDbParams.Add("@IfAudit", this.buyGoodsExchangeEntity.IfAudit);
                    sqlDbParams.Add("@FromBillNumberID", this.buyGoodsExchangeEntity.FromBillNumberID);
                    sqlDbParams.Add("@FromBillType", this.buyGoodsExchangeEntity.FromBillType);
                    sqlDbParams.Add("@IfMulAccount", this.buyGoodsExchangeEntity.MultAType.Count > 1);
                    sqlDbParams.Add("@isini", this.buyGoodsExchangeEntity.IsIni);
                    sqlDbParams.Add("@SettleStyle", this.buyGoodsExchangeEntity.SettleStyle);
                    sqlDbParams.Add("@SettleState", this.buyGoodsExchangeEntity.SettleState);
                    sqlDbParams.Add("@ATID", this.buyGoodsExchangeEntity.ATID);
                    sqlDbParams.Add("@ARAPACID", this.buyGoodsExchangeEntity.ARAPACID);
                    sqlDbParams.Add("@DeliveryAddress", this.buyGoodsExchangeEntity.DeliveryAddress);
                    sqlDbParams.Add("@IsLend", this.buyGoodsExchangeEntity.IsLend);
                    sqlDbParams.Add("@importtype", this.buyGoodsExchangeEntity.ImportType);
                    sqlDbParams.Add("@DiscountMoney", this.buyGoodsExchangeEntity.DiscountMoney);
                    sqlDbParams.Add("@NDiscountMoney", this.buyGoodsExchangeEntity.NDiscountMoney);
                    sqlDbParams.Add("@ServiceDiscountMoney", this.buyGoodsExchangeEntity.ServiceDiscountMoney);
                    sqlDbParams.Add("@NServiceDiscountMoney", this.buyGoodsExchangeEntity.NServiceDiscountMoney);
                    sqlDbParams.Add("@TaxMoney", this.buyGoodsExchangeEntity.TaxMoney);
                    sqlDbParams.Add("@NTaxMoney", this.buyGoodsExchangeEntity.NTaxMoney);
                    sqlDbParams.Add("@PrePriceNum", this.buyGoodsExchangeEntity.PrePriceNum); 
                    // Unlike the insert path, the update procedure reports a status code and a
                    // message instead of an id, so BillNumberID is left unchanged.
                    sqlDbParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    sqlDbParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateBuyIndex", sqlDbParams, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = sqlDbParams.Get<int>("@intReturn");
                    errMsg = sqlDbParams.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }

                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");

                }

                // -1 is reported as an invalid or deleted draft; any other negative code, for
                // example -4, gives the generic update error with that number.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", returnValue));
                }
            }
        }

        /// <summary>
        /// 单据明细保存
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names define the columns of the table passed to the check and insert
            // procedures; each column must receive a value below, and their names must match what
            // the procedures read.
            var renamesFields = new string[] { "BillNumberID", "InOrOut", "PID", "Remarks", "RedWord", "TeamNo",
                "ID", "InputCostPrice", "GoodsCostOrder", "GoodsNumber", "ProduceDate", "ValidDate",
                "GoodsCostPrice", "IsInputCostPrice", "IniCompleteQTY", "IniCompleteTotal", "IniNCompleteTotal",
                "CompleteQTY", "CompleteTotal", "NCompleteTotal", "KID", "SID", "CostPrice", "UID", "Qty", "Price", "NPrice", "Total", "NTotal", "Discount",
                "DiscountPrice", "NDiscountPrice", "DiscountTotal", "NDiscountTotal", "Tax", "TaxPrice", "NTaxPrice", "TaxTotal",
                "NTaxTotal", "TaxMoney", "NTaxMoney", "MUID", "IsBaseUnitID", "MQty", "MUnitRate", "MUnitMsg", "MPrice", "NMPrice", "MDiscountPrice",
                "NMDiscountPrice", "MTaxPrice", "NMTaxPrice", "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty", "CargoID", "ItemID", "InvoiceQty",
                "InvoiceFloatQty", "InvoiceMoney", "NInvoiceMoney", "IsGift", "OldBillID", "OldBillNumberID", "OldBillType", "ShowOrder",
                "Draft", "IsIni","PriceSource","IsService"};
            // i numbers the rows for ShowOrder and the serial list; it restarts at 1 for the in
            // rows.
            var i = 1;
            var dt = new DataTable();
            var serialsList = new List<SerialInOutEntity>();

            // Columns added by name only take the DataTable default type, string, so each value
            // below is stored as text.
            foreach (var col in renamesFields)
                dt.Columns.Add(col);

            foreach (var item in this.buyGoodsExchangeEntity.DetailsOut)
            {
                // Serials are collected with the same row number and InOrOut flag (1 for out) as
                // the detail row, which links each serial to its line.
                BaseUtil.AppendSerialToTable(serialsList, item.Serial, item.Remarks1, item.Remarks2, this.buyGoodsExchangeEntity.BillNumberID, i, 1);
                DataRow dr = dt.NewRow();
                dr["BillNumberID"] = this.buyGoodsExchangeEntity.BillNumberID;
                dr["InOrOut"] = 1;
                dr["PID"] = item.PID;
                dr["Remarks"] = item.Remarks;
                dr["RedWord"] = buyGoodsExchangeEntity.RedWord;
                dr["TeamNo"] = item.TeamNo;
                dr["ID"] = item.ID;
                dr["InputCostPrice"] = item.InputCostPrice;
                dr["GoodsCostOrder"] = item.GoodsCostOrder;
                dr["GoodsNumber"] = item.GoodsNumber;
                dr["ProduceDate"] = item.ProduceDate;
                dr["ValidDate"] = item.ValidDate;
                // A cost price is passed through only when Costing is 3, or when Costing is 4 and
                // the item's CostingMethod is 3; out rows then send GoodsCostPrice, otherwise -1.
                dr["GoodsCostPrice"] = UserConfigSetting.Costing == 3
                                        || (UserConfigSetting.Costing == 4
                                        && item.CostingMethod == 3) ? item.GoodsCostPrice : -1;
                dr["IsInputCostPrice"] = item.IsInputCostPrice;
                dr["IniCompleteQTY"] = item.IniCompleteQTY;
                dr["IniCompleteTotal"] = item.IniCompleteTotal;
                dr["IniNCompleteTotal"] = item.IniNCompleteTotal;
                dr["CompleteQTY"] = item.CompleteQTY;
                dr["CompleteTotal"] = item.CompleteTotal;
                dr["NCompleteTotal"] = item.NCompleteTotal;
                dr["KID"] = item.KID;
                dr["SID"] = this.buyGoodsExchangeEntity.SID;
                dr["CostPrice"] = item.CostPrice;
                dr["UID"] = item.UID;
                dr["Qty"] = item.Qty;
                dr["Price"] = item.Price;
                dr["NPrice"] = item.NPrice;
                dr["Total"] = item.Total;
                dr["NTotal"] = item.NTotal;
                dr["Discount"] = item.Discount;
                dr["DiscountPrice"] = item.DiscountPrice;
                dr["NDiscountPrice"] = item.NDiscountPrice;
                dr["DiscountTotal"] = item.DiscountTotal;
                dr["NDiscountTotal"] = item.NDiscountTotal;
                dr["Tax"] = item.Tax;
                dr["TaxPrice"] = item.TaxPrice;
                dr["NTaxPrice"] = item.NTaxPrice;
                dr["TaxTotal"] = item.TaxTotal;
                dr["NTaxTotal"] = item.NTaxTotal;
                dr["TaxMoney"] = item.TaxMoney;
                dr["NTaxMoney"] = item.NTaxMoney;
                dr["MUID"] = item.MUID;
                // A row is flagged as using the base unit when its MUID equals its UID.
                dr["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                dr["MQty"] = item.MQty;
                dr["MUnitRate"] = item.MUnitRate;
                dr["MUnitMsg"] = item.MUnitMsg;
                dr["MPrice"] = item.MPrice;
                dr["NMPrice"] = item.NMPrice;
                dr["MDiscountPrice"] = item.MDiscountPrice;
                dr["NMDiscountPrice"] = item.NMDiscountPrice;
                dr["MTaxPrice"] = item.MTaxPrice;
                dr["NMTaxPrice"] = item.NMTaxPrice;
                dr["FloatUID"] = item.FloatUID;
                dr["FloatUnitRate"] = item.FloatUnitRate;
                dr["FloatUnitMsg"] = item.FloatUnitMsg;
                dr["FloatQty"] = item.FloatQty;
                dr["CargoID"] = item.CargoID;
                dr["ItemID"] = item.ItemID;
                dr["InvoiceQty"] = item.InvoiceQty;
                dr["InvoiceFloatQty"] = item.InvoiceFloatQty;
                dr["InvoiceMoney"] = item.InvoiceMoney;
                dr["NInvoiceMoney"] = item.NInvoiceMoney;
                dr["IsGift"] = item.IsGift;
                dr["OldBillID"] = item.OldBillID;
                dr["OldBillNumberID"] = item.OldBillNumberID;
                dr["OldBillType"] = item.OldBillType;
                // ShowOrder takes the current row number and then advances it, so three out rows
                // get 1, 2 and 3.
                dr["ShowOrder"] = i++;
                // Draft and IsIni come from the bill header, so every row carries the same values.
                dr["Draft"] = this.buyGoodsExchangeEntity.Draft;
                dr["IsIni"] = this.buyGoodsExchangeEntity.IsIni;
                dr["PriceSource"] = item.PriceSource;
                dr["IsService"] = item.IsService;
                dt.Rows.Add(dr);
            }

            //判断出库单与原入库单做验证，出库单的商品数量要小于或等于原来入库单的商品数量
            var getWrongQty = this.DbContext.QueryFirstOrDefault<string>("Gp_BuyGoodsExchangeCheck", new { buyGoodsExchangeBillDT = dt }, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            // The table holds only the out rows at this point, so the check compares them alone
            // with the source bills; a non-null result such as "2" raises the error, while null or
            // "0" lets the save go on.
            BillHandleResultException.ThrowError(getWrongQty != null && int.Parse(getWrongQty.ToString()) > 0, "按单换货的的出库商品数量不能大于原采购入库单的商品数量");


            // The in rows are added to the same table after the check, so the table holds both
            // sides and ShowOrder starts again at 1 for them.
            i = 1;
            foreach (var item in this.buyGoodsExchangeEntity.DetailsIn)
            {
                // In rows are collected into the same serial list with InOrOut 0.
                BaseUtil.AppendSerialToTable(serialsList, item.Serial, item.Remarks1, item.Remarks2, this.buyGoodsExchangeEntity.BillNumberID, i, 0);
                DataRow dr = dt.NewRow();
                dr["BillNumberID"] = this.buyGoodsExchangeEntity.BillNumberID;
                dr["InOrOut"] = 0;
                dr["PID"] = item.PID;
                dr["Remarks"] = item.Remarks;
                dr["RedWord"] = buyGoodsExchangeEntity.RedWord;
                dr["TeamNo"] = item.TeamNo;
                dr["ID"] = item.ID;
                dr["InputCostPrice"] = item.InputCostPrice;
                dr["GoodsCostOrder"] = item.GoodsCostOrder;
                dr["GoodsNumber"] = item.GoodsNumber;
                dr["ProduceDate"] = item.ProduceDate;
                dr["ValidDate"] = item.ValidDate;
                // Under the same costing rule as the out rows, in rows send their DiscountPrice as
                // the cost price, not GoodsCostPrice.
                dr["GoodsCostPrice"] = UserConfigSetting.Costing == 3
                                        || (UserConfigSetting.Costing == 4
                                        && item.CostingMethod == 3) ? item.DiscountPrice : -1;
                dr["IsInputCostPrice"] = item.IsInputCostPrice;
                dr["IniCompleteQTY"] = item.IniCompleteQTY;
                dr["IniCompleteTotal"] = item.IniCompleteTotal;
                dr["IniNCompleteTotal"] = item.IniNCompleteTotal;
                dr["CompleteQTY"] = item.CompleteQTY;
                dr["CompleteTotal"] = item.CompleteTotal;
                dr["NCompleteTotal"] = item.NCompleteTotal;
                dr["KID"] = item.KID;
                dr["SID"] = this.buyGoodsExchangeEntity.SID;
                dr["CostPrice"] = item.CostPrice;
                dr["UID"] = item.UID;
                dr["Qty"] = item.Qty;
                dr["Price"] = item.Price;
                dr["NPrice"] = item.NPrice;
                dr["Total"] = item.Total;
                dr["NTotal"] = item.NTotal;
                dr["Discount"] = item.Discount;
                dr["DiscountPrice"] = item.DiscountPrice;
                dr["NDiscountPrice"] = item.NDiscountPrice;
                dr["DiscountTotal"] = item.DiscountTotal;
                dr["NDiscountTotal"] = item.NDiscountTotal;
                dr["Tax"] = item.Tax;
                dr["TaxPrice"] = item.TaxPrice;
                dr["NTaxPrice"] = item.NTaxPrice;
                dr["TaxTotal"] = item.TaxTotal;
                dr["NTaxTotal"] = item.NTaxTotal;
                dr["TaxMoney"] = item.TaxMoney;
                dr["NTaxMoney"] = item.NTaxMoney;
                dr["MUID"] = item.MUID;
                dr["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                dr["MQty"] = item.MQty;
                dr["MUnitRate"] = item.MUnitRate;
                dr["MUnitMsg"] = item.MUnitMsg;
                dr["MPrice"] = item.MPrice;
                dr["NMPrice"] = item.NMPrice;
                dr["MDiscountPrice"] = item.MDiscountPrice;
                dr["NMDiscountPrice"] = item.NMDiscountPrice;
                dr["MTaxPrice"] = item.MTaxPrice;
                dr["NMTaxPrice"] = item.NMTaxPrice;
                dr["FloatUID"] = item.FloatUID;
                dr["FloatUnitRate"] = item.FloatUnitRate;
                dr["FloatUnitMsg"] = item.FloatUnitMsg;
                dr["FloatQty"] = item.FloatQty;
                dr["CargoID"] = item.CargoID;
                dr["ItemID"] = item.ItemID;
                dr["InvoiceQty"] = item.InvoiceQty;
                dr["InvoiceFloatQty"] = item.InvoiceFloatQty;
                dr["InvoiceMoney"] = item.InvoiceMoney;
                dr["NInvoiceMoney"] = item.NInvoiceMoney;
                dr["IsGift"] = item.IsGift;
                dr["OldBillID"] = item.OldBillID;
                dr["OldBillNumberID"] = item.OldBillNumberID;
                dr["OldBillType"] = item.OldBillType;
                dr["ShowOrder"] = i++;
                dr["Draft"] = this.buyGoodsExchangeEntity.Draft;
                dr["IsIni"] = this.buyGoodsExchangeEntity.IsIni;
                dr["PriceSource"] = item.PriceSource;
                dr["IsService"] = item.IsService;
                dt.Rows.Add(dr);
            }
            try
            {
                var dbparam = new SqlDbParameters();
                // Both the out and in rows go in one call, together with the collected serials as
                // a second table.
                dbparam.Add("@tb", dt);
                dbparam.Add("@Serials", serialsList.ToDataTable());
                this.DbContext.Execute("Gp_InsertBuyGoodsExchangeBillDT", dbparam, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // Insert errors are handled like index errors: severity-16 messages with text are
                // shown as they are, and everything else gets the generic detail-creation message
                // after logging.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
