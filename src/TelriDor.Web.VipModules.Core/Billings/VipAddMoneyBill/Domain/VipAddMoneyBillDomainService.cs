/*
 * Saves and posts stored-value card top-up bills against the database, and loads one back for
 * display. Save and Pass first read the bill's audit status on a short-lived connection, reject
 * bills that are still under audit, and then open one transaction. Inside it, SaveCore validates
 * the bill and writes the header and detail rows. PassCore runs the posting procedure. Both public
 * methods keep the bill, the open context and the helpers in instance fields, so the private
 * methods only work after Save or Pass has set those fields. The audit rule check then decides
 * whether the result asks for audit confirmation, reports an error, or marks the bill as needing
 * no audit.
 */
namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Domain
{
    using TelriDor.DbConnection;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.VipModules.Core.Common.Domain;
    using Galbenia.Dependency;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using TelriDor;
    using JalviTec.ORM;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Validation;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.Models.Auditing;
    using TelriDor.Web.BillPublicService.MultipleAccount;

    /// <summary>
    /// 储值卡充值领域服务处理
    /// </summary>
    public class VipAddMoneyBillDomainService : IVipAddMoneyBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Used only by LoadBill, which reads a bill's account lines through it on LoadBill's own
        /// connection.
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// Keeps the connection factory used for every context in this class and the multi-account
        /// reader used by LoadBill; no connection is opened here.
        /// </summary>
        public VipAddMoneyBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            this.DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
        }
        
        #region 日志记录
        /// <summary>
        /// 日志记录
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        #endregion

        #region 数据库连接创建
        /// <summary>
        /// 数据库连接创建
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        #endregion

        #region  储值卡充值领域实体
        /// <summary>
        /// 储值卡充值领域实体
        /// </summary>
        protected VipAddMoneyBillEntity vipAddMoneyBillEntity { get; set; }
        #endregion

        #region 数据库连接创建及事物处理工厂
        /// <summary>
        /// 数据库连接创建及事物处理工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        #endregion

        #region  基础类
        /// <summary>
        /// 基础类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        #endregion

        #region  储值卡充值验证器
        /// <summary>
        /// 储值卡充值验证器
        /// </summary>
        protected IVipAddMoneyBillDomainValidator Validator { get; set; }
        #endregion

        #region 保存单据业务逻辑
        /// <summary>
        /// 保存业务逻辑
        /// </summary>
        /// <param name="entity">储值卡充值领域实体</param>
        /// <returns>单据处理结果</returns>
        /// <exception cref="NullReferenceException">实体对象为null</exception>
        public BillHandleResult Save(VipAddMoneyBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");

            // Stored in a field because SaveCore, BillIndexSave and BillDetailDTSave read the bill
            // from it and not from a parameter; BillIndexSave also writes the new id back into it.
            this.vipAddMoneyBillEntity = entity;
            // The audit provider is resolved on each call and used for the status query, the rule
            // check and the status update below.
            var BillAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            QueryBillStatusDto parms;
            IfAuditStatus ifAudit;
            BillHandleResult result;

            // The status query uses its own connection, which closes before the save transaction
            // opens, so the check and the save are not in the same transaction.
            using (var db = DbContextFacotry.Create())
            {
                parms = new QueryBillStatusDto()
                {
                    BillnumberID = vipAddMoneyBillEntity.BillNumberId,
                    BillType = vipAddMoneyBillEntity.BillType
                };
                ifAudit = BillAuditingProvider.QueryBillStatus(db, parms);
                // The stored status is copied onto the entity because BillIndexSave writes
                // entity.IfAudit into the header.
                vipAddMoneyBillEntity.IfAudit = ifAudit;

                // A rejected bill or one that needs no audit is saved back as an original draft,
                // so it can go through the audit rules again below. A bill that is already a draft
                // keeps its status, because no branch matches it.
                if (ifAudit == IfAuditStatus.TurnDown || ifAudit == IfAuditStatus.NoNeedAudit)
                {
                    vipAddMoneyBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                else if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    result = new BillHandleResult()
                    {
                        BillNumberid = vipAddMoneyBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", vipAddMoneyBillEntity.BillCode)
                    };
                    return result;
                }
                else if (ifAudit == IfAuditStatus.AuditedPass)
                {
                    result = new BillHandleResult()
                    {
                        BillNumberid = vipAddMoneyBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", vipAddMoneyBillEntity.BillCode)
                    };
                    return result;
                }
            }

            // The new context goes into the IDbContext property because SaveCore and the methods
            // it calls run their commands on it and on its Transaction.
            IDbContext = DbContextFacotry.Create();

            using (IDbContext)
            {
                // SaveCore's validation, header, detail, multi-account, quantity and seed writes
                // all run in this one transaction, so they commit or roll back together.
                IDbContext.BeginTransaction();
                try
                {
                    this.SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    result = ex.HandleResult;
                    return result;
                }
                catch
                {
                    IDbContext.Rollback();
                    throw;
                }

                /* 单据审核规则处理 */
                AuditingReasonParams AuditingReasonParams = new AuditingReasonParams()
                {
                    BID = vipAddMoneyBillEntity.BID,
                    BillNumberId = vipAddMoneyBillEntity.BillNumberId,
                    BillType = vipAddMoneyBillEntity.BillType,
                    DealBID = vipAddMoneyBillEntity.DealBID,
                    Details = new List<AuditingReasonDetailsParams>(),
                    DID = vipAddMoneyBillEntity.DID,
                    DiscountMoney = 0,
                };
                // Only the totals passed here are checked; the discount is fixed at 0 and the
                // details list is empty.
                var Result = BillAuditingProvider.Verify(AuditingReasonParams);
                // On a rule error the result is marked Error with the provider's message, although
                // the bill is already stored.
                if (Result.Result(AuditingResult.Error))
                {
                    result = new BillHandleResult()
                    {
                        BillNumberid = vipAddMoneyBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = Result.Msg
                    };
                    return result;
                }
                else if (Result.Result(AuditingResult.WithAuditConfirm))
                {
                    result = new BillHandleResult()
                    {
                        BillNumberid = vipAddMoneyBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = Result.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                    return result;
                }
                else if (Result.Result(AuditingResult.NotSet) || Result.Result(AuditingResult.NotMatchConditions))
                {
                    using (var db = DbContextFacotry.Create())
                    {
                        BillAuditUpdateDto update = new BillAuditUpdateDto()
                        {
                            BillnumberID = vipAddMoneyBillEntity.BillNumberId,
                            BillType = vipAddMoneyBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        BillAuditingProvider.UpdateBillIfAudit(db, update);
                    }
                }
            }
            // Reached after a rule check that returns none of the three handled outcomes, or after
            // the NoNeedAudit update.
            result = new BillHandleResult()
            {
                BillNumberid = vipAddMoneyBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
            return result;
        }
        #endregion 保存单据业务逻辑

        #region 过账单据业务逻辑
        /// <summary>
        /// 过账业务逻辑
        /// </summary>
        /// <param name="entity">储值卡充值</param>
        /// <returns>单据处理结果</returns>
        /// <exception cref="NullReferenceException">实体对象为null</exception>
        public BillHandleResult Pass(VipAddMoneyBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            this.vipAddMoneyBillEntity = entity;
            // Starts as OriginalDraft but is always replaced by the queried status before it is
            // read at the AuditedPass test.
            IfAuditStatus ifAudit = IfAuditStatus.OriginalDraft;
            var BillAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            // Same pre-check as Save, on a short-lived connection, except that an AuditedPass bill
            // is not refused here: it may be posted.
            using (var db = DbContextFacotry.Create())
            {
                QueryBillStatusDto parms = new QueryBillStatusDto()
                {
                    BillnumberID = vipAddMoneyBillEntity.BillNumberId,
                    BillType = vipAddMoneyBillEntity.BillType
                };
                ifAudit = BillAuditingProvider.QueryBillStatus(db, parms);
                vipAddMoneyBillEntity.IfAudit = ifAudit;

                // Rejected or no-audit bills are reset to draft before any rewrite, matching Save.
                if (ifAudit == IfAuditStatus.TurnDown || ifAudit == IfAuditStatus.NoNeedAudit)
                {
                    vipAddMoneyBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                else if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    BillHandleResult result = new BillHandleResult()
                    {
                        BillNumberid = vipAddMoneyBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", vipAddMoneyBillEntity.BillCode)
                    };
                    return result;
                }
            }

            // As in Save, the context is kept in the property so that SaveCore and PassCore share
            // its transaction.
            IDbContext = DbContextFacotry.Create();
            using (IDbContext)
            {
                IDbContext.BeginTransaction();
                try
                {
                    // The bill is rewritten before posting only when one of these two limit
                    // settings is on. Otherwise posting works on the rows already stored by an
                    // earlier Save.
                    if (LimitSetting.LIMIT_VIPCZ_BILL || LimitSetting.LIMIT_VIPCZ_MODIFY)
                    {
                        this.SaveCore();
                    }
                    // A bill whose audit has passed skips the rule check and goes straight to
                    // posting.
                    if (ifAudit != IfAuditStatus.AuditedPass)
                    {
                        /* 单据审核规则处理 */
                        AuditingReasonParams AuditingReasonParams = new AuditingReasonParams()
                        {
                            BID = vipAddMoneyBillEntity.BID,
                            DealBID = vipAddMoneyBillEntity.DealBID,
                            BillNumberId = vipAddMoneyBillEntity.BillNumberId,
                            BillType = vipAddMoneyBillEntity.BillType,
                            DID = vipAddMoneyBillEntity.DID,
                            DiscountMoney = 0,
                            PreferenceMoney = vipAddMoneyBillEntity.PreferenceMoney,
                            SID = vipAddMoneyBillEntity.SID,
                            TotalInMoney = vipAddMoneyBillEntity.TotalInMoney,
                            TotalMoney = vipAddMoneyBillEntity.TotalMoney,
                            TotalQty = 0,
                            Details = new List<AuditingReasonDetailsParams>()
                        };
                        var Result = BillAuditingProvider.Verify(AuditingReasonParams);
                        // A rule error is thrown instead of returned, so the catch below rolls
                        // back any rewrite from SaveCore and returns the message.
                        if (Result.Result(AuditingResult.Error))
                        {
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = vipAddMoneyBillEntity.BillNumberId,
                                Message = Result.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        else if (Result.Result(AuditingResult.WithAuditConfirm))
                        {
                            IDbContext.Commit();
                            BillHandleResult result = new BillHandleResult()
                            {
                                BillNumberid = vipAddMoneyBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = Result.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                            return result;
                        }
                        else
                        {
                            BillAuditUpdateDto update = new BillAuditUpdateDto()
                            {
                                BillnumberID = vipAddMoneyBillEntity.BillNumberId,
                                BillType = vipAddMoneyBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.NoNeedAudit
                            };
                            BillAuditingProvider.UpdateBillIfAudit(IDbContext, update);
                        }
                    }

                    // Posting runs last, in the same transaction as the optional rewrite and the
                    // status update, so a failed post leaves none of them.
                    this.PassCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();
                    throw;
                }
            }
            // Reached only after PassCore and the commit both succeed.
            BillHandleResult resultPass = new BillHandleResult()
            {
                BillNumberid = vipAddMoneyBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
            return resultPass;
        }
        #endregion  过账单据业务逻辑

        #region 保存业务逻辑处理
        /// <summary>
        /// 保存业务逻辑处理
        /// </summary>
        /// <exception cref="BillHandleResultException">参数信息错误及单据过账失败异常处理</exception>
        private void SaveCore()
        {
            // Both helpers are built fresh on the current transaction's context, so SaveCore must
            // run after Save or Pass has opened IDbContext and begun the transaction.
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new VipAddMoneyBillDomainValidator(this.IDbContext, vipAddMoneyBillEntity);
            // Validation runs before any write. A failure is expected to surface as a
            // BillHandleResultException, which the callers turn into a returned result.
            Validator.ProcessValidation();
            // The header must be saved before the details, because for a new bill BillIndexSave
            // replaces the -1 id with the real one that the detail row and the later calls use.
            this.BillIndexSave();
            this.BillDetailDTSave();
            /* 保存多账户 */
            BaseUtil.SaveMultAtype(vipAddMoneyBillEntity.MultAType, this.vipAddMoneyBillEntity.BillNumberId, this.vipAddMoneyBillEntity.BillType);
            // Called with false at save time on the bill's id and type; what the flag selects is
            // decided inside BaseDomainService.
            BaseUtil.BillDealQTY(false, vipAddMoneyBillEntity.BillNumberId, vipAddMoneyBillEntity.BillType);

            // With the setting "0" the code seed is stored when the bill is saved; PassCore does
            // the same for "2". Any other value stores no seed in this class.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(this.vipAddMoneyBillEntity.BillNumberId, this.vipAddMoneyBillEntity.BillDate, vipAddMoneyBillEntity.BillType, vipAddMoneyBillEntity.BillCode);
            }
        }
        #endregion 保存业务逻辑处理

        #region 过账业务逻辑处理
        /// <summary>
        /// 过账业务逻辑处理
        /// </summary>
        /// <exception cref="BillHandleResultException">参数信息错误及单据过账失败异常处理</exception>
        private void PassCore()
        {
            // BaseUtil is rebuilt here because Pass may skip SaveCore, which is the only other
            // place it is set.
            BaseUtil = new BaseDomainService(IDbContext);
            int returnValue = 0;
            string strMsg = string.Empty;
            try
            {
                SqlDbParameters dapperParameters = new SqlDbParameters();
                // The current session's employee is recorded as the poster.
                dapperParameters.Add("@Poster", SessionManager.EID);
                dapperParameters.Add("@intBillNumberID", vipAddMoneyBillEntity.BillNumberId);
                dapperParameters.Add("@intBillType", (int)vipAddMoneyBillEntity.BillType);
                // The procedure reports through two output parameters: a return code and a
                // message.
                dapperParameters.Add("@intReturn", 0, DbType.Int32, direction: System.Data.ParameterDirection.Output);
                dapperParameters.Add("@strMsg", string.Empty, DbType.String, direction: System.Data.ParameterDirection.Output);

                IDbContext.Execute(
                    "GP_POST_VipCharge",
                    dapperParameters,
                    IDbContext.Transaction,
                    null,
                    System.Data.CommandType.StoredProcedure
                    );

                returnValue = dapperParameters.Get<int>("@intReturn");
                strMsg = dapperParameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // A negative code raises the procedure's message if it gave one. Otherwise the generic
            // failure text with the code is raised, for example "【-3】" for a return of -3.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnValue));
            }

            // Setting "2" stores the code seed only after a successful post, matching the "0" case
            // in SaveCore.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(this.vipAddMoneyBillEntity.BillNumberId, this.vipAddMoneyBillEntity.BillDate, vipAddMoneyBillEntity.BillType, vipAddMoneyBillEntity.BillCode);
            }
        }
        #endregion 过账业务逻辑处理

        #region 单据加载数据
        /// <summary>
        /// 单据加载数据
        /// </summary>
        /// <param name="billNumberID">单据ID</param>
        /// <returns>储值卡充值输出</returns>
        public VipAddMoneyBillOutputEntity LoadBill(long billNumberID)
        {
            // This instance is replaced by the query result, so the method never returns an empty
            // entity; a missing bill throws instead.
            VipAddMoneyBillOutputEntity result = new VipAddMoneyBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                // The charge row is inner-joined with a fixed bill type and with the card, so a
                // header with no matching charge row or card counts as missing. The AId -9999
                // marker is shown as a multi-account label, the after-charge amount is the
                // before-charge amount plus TotalMoney, and the card's deleted code is mapped to a
                // state text.
                string query = @"
                                    SELECT
	                                    cry.CID
	                                    ,cry.FullName AS cfullname
	                                    ,cry.Rate AS Rate
	                                    ,b.billnumberid
	                                    ,b.billtype
                                        ,CONVERT(varchar(100),b.billdate,23)  AS  billdate
	                                    ,b.billcode
	                                    ,b.comment
	                                    ,b.explain
	                                    ,b.sid,
	                                    CASE b.AId
		                                    WHEN -9999 THEN '【多账户】'
		                                    ELSE ai.FullName
	                                    END as afullname
	                                    ,b.did
	                                    ,d.FullName AS dfullname
	                                    ,b.eid
	                                    ,e.FullName AS efullname
	                                    ,b.Maker
	                                    ,maker.FullName AS MakerName
	                                    ,b.Poster
	                                    ,poster.FullName AS PosterName
	                                    ,b.Reviser
	                                    ,reviser.FullName AS ReviserName

	                                    ,b.bid
	                                    ,bt.fullname as bfullname
	                                    ,st.fullname as sfullname
	                                    ,b.aid
	                                    ,v.ID
	                                    ,b.PreferenceMoney
                                        ,b.PreferenceMoney AS NPreferenceMoney
                                         ,v.vipcardcode
                                        ,v.Name
	                                    ,b.TotalMoney
	                                    ,b.TotalMoney as  nTotalMoney
                                        ,b.TotalInMoney
                                        ,b.TotalInMoney as NTotalInMoney
                                        ,b.chargeofftotal as nchargeofftotal
	                                    ,vb.BeforeChargeMoney as vipczmoney
	                                    ,(vb.BeforeChargeMoney+b.TotalMoney) as  vipczhmoney,
	                                    case v.deleted when 0 then '启用' when 2 then '停用' when 3 then '挂失' else '' end as state,
	                                    CASE WHEN b.alertday = 9999 THEN NULL ELSE b.alertday END AS alertday,
	                                    b.Draft
	                                    ,v.id as vipid
                                        ,b.IfMulAccount
                                        ,CONVERT(varchar(100),vb.expirydate,23) AS EndDate
                                        ,b.ifaudit
                                    FROM Bill_VIPChargeIndex b
                                    INNER join   Bill_VipChargeBill vb on b.BillNumberId=vb.BillNumberId and vb.BillType=181
                                    INNER JOIN Bas_VipCard v on vb.VIPID = v.ID
                                    LEFT JOIN bas_department  d ON d.did=b.did
                                    LEFT JOIN bas_employee e ON b.EID=e.EID --经手人
                                    LEFT JOIN bas_employee maker ON maker.EID=b.Maker --制单人
                                    LEFT JOIN dbo.Bas_Employee reviser ON reviser.EID = b.Reviser  --修改人
                                    LEFT JOIN dbo.Bas_Employee poster ON poster.EID = b.Poster  --过账人
                                    LEFT JOIN (SELECT TOP 1 c.cid,c.FullName,c.Rate,c.sysrow FROM dbo.Ac_Currency c  WHERE   c.sysrow=1)  cry  ON cry.sysrow=1
                                    LEFT Join bas_btype bt on b.bid = bt.bid
                                    LEFT Join bas_stype st on b.sid = st.sid
                                   
                                    LEFT JOIN dbo.Ac_Items ai ON ai.AId=b.AID
                                    WHERE b.billnumberid =@billnumberid";
                // The first matching row is mapped onto the output entity by column name, so the
                // aliases in the query must match its property names.
                result = db.QueryFirstOrDefault<VipAddMoneyBillOutputEntity>(query, new { billnumberid = billNumberID });
                // A missing bill is logged with its id, and MessageException carries a shorter
                // message to the caller.
                if (result == null)
                {
                    IocInstance.Log.Error(string.Format("无单据数据,单据ID:{0}", billNumberID));
                    throw new MessageException("无单据数据!");
                }
                // The account lines are read on the same connection, keyed by the loaded header's
                // account, bill and multi-account flag.
                MultipleAccountQueryParams multAccountParams = new MultipleAccountQueryParams()
                {
                    AId = result.AID,
                    BillnumberId = result.BillNumberId,
                    BillType = result.BillType,
                    IfMulAccount = result.IfMulAccount
                };
                result.MultAType = this.multAccountAsBillService.GetAtypeDetails(db, multAccountParams);
            }
            // item refers to the same object as result, so the change below shows up in the
            // returned value.
            VipAddMoneyBillOutputEntity item = result;
            // Repeats the query's rule on the C# side: 9999 means no alert day and is returned as
            // null, and any other value is kept.
            item.AlertDay = result.AlertDay == 9999 ? (int?)null : result.AlertDay;
            return result;
        }
        #endregion 单据加载数据

        #region 更新单据头单
        /// <summary>
        /// 更新单据头单
        /// </summary>
        private void BillIndexSave()
        {
            // An id of -1 inserts a new header; any other id updates the existing one.
            if (vipAddMoneyBillEntity.BillNumberId == -1)// -1表示新单
            {
                int result = 0;

                try
                {
                    SqlDbParameters dapperParameters = new SqlDbParameters();

                    dapperParameters.Add("BillDate", vipAddMoneyBillEntity.BillDate);
                    dapperParameters.Add("BillCode", vipAddMoneyBillEntity.BillCode);
                    dapperParameters.Add("BillType", vipAddMoneyBillEntity.BillType);
                    dapperParameters.Add("BID", vipAddMoneyBillEntity.BID);
                    // The multi-account flag is derived from the line count: two or more account
                    // lines give true, and one line gives false.
                    dapperParameters.Add("IfMulAccount", vipAddMoneyBillEntity.MultAType.Count > 1);
                    dapperParameters.Add("AlertDay", vipAddMoneyBillEntity.AlertDay);
                    dapperParameters.Add("AID", vipAddMoneyBillEntity.AID);
                    // DealBID is filled from the entity's BID, not from its DealBID.
                    dapperParameters.Add("DealBID", vipAddMoneyBillEntity.BID);
                    dapperParameters.Add("EID", vipAddMoneyBillEntity.EID);
                    dapperParameters.Add("DID", vipAddMoneyBillEntity.DID);
                    dapperParameters.Add("SID", vipAddMoneyBillEntity.SID);
                    dapperParameters.Add("Maker", vipAddMoneyBillEntity.Maker);
                    dapperParameters.Add("TotalMoney", vipAddMoneyBillEntity.TotalMoney);
                    dapperParameters.Add("TotalInMoney", vipAddMoneyBillEntity.TotalInMoney);
                    dapperParameters.Add("PreferenceMoney", vipAddMoneyBillEntity.PreferenceMoney);
                    dapperParameters.Add("Period", vipAddMoneyBillEntity.Period);
                    dapperParameters.Add("Explain", vipAddMoneyBillEntity.Explain);
                    dapperParameters.Add("Comment", vipAddMoneyBillEntity.Comment);
                    // The header is always written as a draft; it is posting that changes this.
                    dapperParameters.Add("Draft", true);
                    dapperParameters.Add("IfAudit", vipAddMoneyBillEntity.IfAudit);
                    dapperParameters.Add("ImportType", vipAddMoneyBillEntity.ImportType);
                    dapperParameters.Add("ATID", vipAddMoneyBillEntity.ATID);
                    dapperParameters.Add("ARAPACID", vipAddMoneyBillEntity.ARAPACID);
                    dapperParameters.Add("IsCheckAccount", vipAddMoneyBillEntity.IsCheckAccount);
                    dapperParameters.Add("Reconciliation", vipAddMoneyBillEntity.Reconciliation);
                    // The insert procedure returns the new bill id through this output parameter.
                    dapperParameters.Add("@returnValue", 0, System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
                    IDbContext.Execute(
                        "Gp_InsertVIPChargeIndex",
                        dapperParameters,
                        IDbContext.Transaction,
                        null,
                        System.Data.CommandType.StoredProcedure
                        );
                    result = dapperParameters.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // A SqlException of severity 16 with a message passes that message through to
                    // the user; any other SQL error gets the generic creation text.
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
                // A negative return is treated as a failed insert and reported with its value.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", result));
                }
                // The entity now carries the database id, which the detail row, the multi-account
                // save and the audit calls all use.
                vipAddMoneyBillEntity.BillNumberId = result;
            }
            else
            {
                int returnValue = 0;
                string strMsg = string.Empty;
                try
                {
                    SqlDbParameters dapperParameters = new SqlDbParameters();

                    dapperParameters.Add("BillNumberId", vipAddMoneyBillEntity.BillNumberId);
                    dapperParameters.Add("BillDate", vipAddMoneyBillEntity.BillDate);
                    dapperParameters.Add("BillCode", vipAddMoneyBillEntity.BillCode);
                    dapperParameters.Add("BillType", vipAddMoneyBillEntity.BillType);
                    dapperParameters.Add("BID", vipAddMoneyBillEntity.BID);
                    dapperParameters.Add("IfMulAccount", vipAddMoneyBillEntity.MultAType.Count > 1);
                    dapperParameters.Add("AlertDay", vipAddMoneyBillEntity.AlertDay);
                    dapperParameters.Add("AID", vipAddMoneyBillEntity.AID);
                    dapperParameters.Add("DealBID", vipAddMoneyBillEntity.BID);
                    dapperParameters.Add("EID", vipAddMoneyBillEntity.EID);
                    dapperParameters.Add("DID", vipAddMoneyBillEntity.DID);
                    dapperParameters.Add("SID", vipAddMoneyBillEntity.SID);
                    // On update the reviser is the current session employee, while an insert
                    // records the entity's Maker.
                    dapperParameters.Add("Reviser", SessionManager.EID);
                    dapperParameters.Add("TotalMoney", vipAddMoneyBillEntity.TotalMoney);
                    dapperParameters.Add("TotalInMoney", vipAddMoneyBillEntity.TotalInMoney);
                    dapperParameters.Add("PreferenceMoney", vipAddMoneyBillEntity.PreferenceMoney);
                    dapperParameters.Add("Period", vipAddMoneyBillEntity.Period);
                    dapperParameters.Add("Explain", vipAddMoneyBillEntity.Explain);
                    dapperParameters.Add("Comment", vipAddMoneyBillEntity.Comment);
                    dapperParameters.Add("Draft", true);
                    dapperParameters.Add("IfAudit", vipAddMoneyBillEntity.IfAudit);
                    dapperParameters.Add("ImportType", vipAddMoneyBillEntity.ImportType);
                    dapperParameters.Add("ATID", vipAddMoneyBillEntity.ATID);
                    dapperParameters.Add("ARAPACID", vipAddMoneyBillEntity.ARAPACID);
                    dapperParameters.Add("IsCheckAccount", vipAddMoneyBillEntity.IsCheckAccount);
                    dapperParameters.Add("Reconciliation", vipAddMoneyBillEntity.Reconciliation);
                    dapperParameters.Add("@intReturn", 0, System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
                    dapperParameters.Add("@strMsg", string.Empty, DbType.String, direction: System.Data.ParameterDirection.Output);
                    IDbContext.Execute(
                        "Gp_UpdateVIPChargeIndex",
                        dapperParameters,
                        IDbContext.Transaction,
                        null,
                        System.Data.CommandType.StoredProcedure
                        );
                    returnValue = dapperParameters.Get<int>("@intReturn");
                    strMsg = dapperParameters.Get<string>("@strMsg");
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
                // -1 means the draft is invalid or deleted, and its own message is raised first.
                // Any other negative code gets the generic update text with the procedure's
                // message.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", strMsg));
                }
            }
        }
        #endregion 更新单据头单

        #region 更新单据明细
        /// <summary>
        /// 更新单据明细
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names set the order of the columns in the table sent to the procedure.
            // Reordering them changes which value lands in which column position.
            string[] strDtCols = new string[] {
                "BillNumberId",
                "BillType",
                "VIPID",
                "ExpiryDate",
                "BeforeChargeMoney",
                "AfterChargeMoney",
                "ChargeMoney",
                "TotalInMoney",
                "PreferenceMoney",
                "Draft",
                "RedWord",
                "Remarks",
                "ShowOrder"
            };

            // Columns added by name alone are string-typed, so every value below is stored in the
            // row as its string form.
            DataTable dt = new DataTable();
            foreach (string col in strDtCols)
            {
                dt.Columns.Add(col);
            }
            // Only one detail row is built, so ShowOrder is always 1.
            int showlineindex = 1;

            DataRow dr;
            dr = dt.NewRow();
            dr["BillNumberId"] = vipAddMoneyBillEntity.BillNumberId;
            dr["BillType"] = (int)vipAddMoneyBillEntity.BillType;
            dr["VIPID"] = vipAddMoneyBillEntity.vipid;
            dr["ExpiryDate"] = vipAddMoneyBillEntity.enddate;

            // The before and after balances and the charge amount come straight from the entity;
            // nothing here checks that after equals before plus the charge.
            dr["BeforeChargeMoney"] = vipAddMoneyBillEntity.vipczmoney;
            dr["AfterChargeMoney"] = vipAddMoneyBillEntity.vipczhmoney;
            dr["ChargeMoney"] = vipAddMoneyBillEntity.nTotalMoney;
            dr["TotalInMoney"] = vipAddMoneyBillEntity.TotalInMoney;
            dr["PreferenceMoney"] = vipAddMoneyBillEntity.PreferenceMoney;

            // Like the header, the detail is always stored as a draft.
            dr["Draft"] = true;
            dr["RedWord"] = vipAddMoneyBillEntity.RedWord;
            dr["Remarks"] = vipAddMoneyBillEntity.explain;
            dr["ShowOrder"] = showlineindex++;
            dt.Rows.Add(dr);
            int returnValue = 0;
            string strMsg = string.Empty;
            try
            {
                SqlDbParameters dapperParameters = new SqlDbParameters();

                // The whole one-row table is passed as a single parameter, with the same
                // return-code and message outputs as the other procedures.
                dapperParameters.Add("@details", dt);
                dapperParameters.Add("@intReturn", 0, System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
                dapperParameters.Add("@strMsg", string.Empty, DbType.String, direction: System.Data.ParameterDirection.Output);
                IDbContext.Execute(
                    "GP_InsertVipAddMoneyBatchBillDT",
                    dapperParameters,
                    IDbContext.Transaction,
                    null,
                    System.Data.CommandType.StoredProcedure
                    );
                returnValue = dapperParameters.Get<int>("@intReturn");
                strMsg = dapperParameters.Get<string>("@strMsg");
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);

                // Same handling as the header writes: a severity-16 SQL error shows its own
                // message, and any other error shows the generic detail-creation text.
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
            // A negative return shows the procedure's message when it gave one. Otherwise the
            // generic text carries the return code.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty( strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("创建单据明细失败，请确认后重试！【{0}】", returnValue));
            }
        }
        #endregion 更新单据明细
    }
}
