/*
 * Saves, posts and loads allot-price stock bills through stored procedures. Save checks the bill's
 * audit status on a short-lived connection, runs SaveCore in its own transaction, then maps the
 * committed bill to audit parameters and submits it to the audit provider. Pass does the same
 * status check, then in one transaction may save, may submit for audit, and calls PassCore to
 * post. SaveCore, PassCore, BillIndexSave and BillDetailDTSave share the fields
 * allotPriceBillEntity, DbContext, BaseUtil and Validator. A public method must set those fields
 * before the helpers run, so one instance should not serve overlapping calls.
 */
namespace TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain
{
  using Galbenia.Dependency;
  using AutoMapper;
  using TelriDor.DbConnection;
  using TelriDor.Web.BillPublicService.Auditing;
  using TelriDor.Web.Config;
  using TelriDor.Web.Core.Billings.Exceptions;
  using TelriDor.Web.CoreModules.Core.Common.Domain;
  using TelriDor.Web.CoreModules.Core.Common.Entities;
  using TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Validation;
  using TelriDor.Web.Models.Auditing;
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.SqlClient;
  using System.Linq;
  using TelriDor.Web.Core.Billings;
  using TelriDor.Web.FrameWorks;
  /// <summary>
  /// Holds per-call state in instance members, so each Save or Pass call overwrites what the
  /// previous call left in them.
  /// </summary>
  public class AllotPriceBillDomainService : IAllotPriceBillDomainService, ITransientDependency
  {
    /// <summary>
    /// Used only by the catch blocks of BillIndexSave and BillDetailDTSave; it defaults to the
    /// container's log and can be replaced through the setter.
    /// </summary>
    public ILogger Logger { get; set; } = IocInstance.Log;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="dbContextFacotry">连接对象</param>
    public AllotPriceBillDomainService(IDbContextFactory dbContextFacotry)
    {
      // The factory is only stored here; every public method opens its own contexts from it with
      // Create.
      this.DbContextFacotry = dbContextFacotry;
    }

    /// <summary>
    /// 数据库连接(事物)工厂
    /// </summary>
    protected DbContext DbContext { get; set; } = null;

    /// <summary>
    /// 业务对象
    /// </summary>
    protected AllotPriceBillEntity allotPriceBillEntity { get; set; }

    /// <summary>
    /// 数据库连接工厂
    /// </summary>
    protected IDbContextFactory DbContextFacotry { get; }

    /// <summary>
    /// 基础服务
    /// </summary>
    protected BaseDomainService BaseUtil { get; set; } = null;

    /// <summary>
    /// 验证服务
    /// </summary>
    protected IAllotPriceBillDomainValidator Validator { get; set; } = null;

    #region

    /// <summary>
    /// 保存验证
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public BillHandleResult Save(AllotPriceBillEntity entity)
    {
      // Rejects a null bill before any database work, using the type name as the message.
      if (entity == null)
        throw new NullReferenceException("AllotPriceBillEntity");
      // The field holds the caller's own object, so when BillIndexSave assigns a new BillNumberId
      // the caller's entity sees it too.
      this.allotPriceBillEntity = entity;

      #region 校验区
      // Resolved per call and used both before and after the save transaction.
      IBillAuditingProvider auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
      // The status check runs on a separate connection that closes before the save transaction
      // opens, so it is not part of that transaction.
      using (var DbContextCheck = DbContextFacotry.Create())
      {
        var param = new QueryBillStatusDto() { BillnumberID = this.allotPriceBillEntity.BillNumberId, BillType = this.allotPriceBillEntity.BillType };
        IfAuditStatus auditStatus = auditProvider.QueryBillStatus(DbContextCheck, param);
        // The queried status is copied onto the bill because BillIndexSave sends IfAudit to the
        // database; toAudit and AuditNoPass are reset to nonAudit, so a rejected bill that is
        // saved again is stored as not audited.
        this.allotPriceBillEntity.IfAudit = auditStatus;
        if (auditStatus == IfAuditStatus.toAudit || auditStatus == IfAuditStatus.AuditNoPass)
          this.allotPriceBillEntity.IfAudit = IfAuditStatus.nonAudit;
        // A bill being audited, or awaiting a delete audit, is refused with an error result and
        // nothing is written.
        if (auditStatus == IfAuditStatus.Auditing || auditStatus == IfAuditStatus.AuditingDelete)
        {
          return new BillHandleResult() { BillNumberid = this.allotPriceBillEntity.BillNumberId, Type = MsgType.Error, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.allotPriceBillEntity.BillCode) };
        }
        // Save also refuses an approved bill, whereas Pass lets an approved bill through and skips
        // resubmission.
        if (auditStatus == IfAuditStatus.AuditPass)
        {
          return new BillHandleResult() { BillNumberid = this.allotPriceBillEntity.BillNumberId, Type = MsgType.Error, Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", this.allotPriceBillEntity.BillCode) };
        }
      }
      #endregion

      // Assigning the field lets SaveCore and its helpers use this connection and transaction;
      // after the using block the field still refers to the disposed context.
      using (DbContext = DbContextFacotry.Create())
      {
        try
        {
          DbContext.BeginTransaction();
          this.SaveCore();
          // Commit happens only if SaveCore finishes. A BillHandleResultException rolls back and
          // its HandleResult is returned as the answer; any other exception rolls back and is
          // rethrown.
          DbContext.Commit();
        }
        catch (BillHandleResultException ex) { DbContext.Rollback(); return ex.HandleResult; }
        catch (Exception ex) { DbContext.Rollback(); throw ex; }
      }
      //在保存并审核之后添加提交审核逻辑
      #region 提交审核

      var config = new MapperConfiguration(configExpression =>
      {
        // The mapping configuration is built on every call; the second map covers detail entities
        // as well as the bill header.
        configExpression.CreateMap<AllotPriceBillEntity, AuditingReasonParams>();
        configExpression.CreateMap<AllotPriceBillDetailEntity, AuditingReasonDetailsParams>();
      });

      // Mapping runs after the commit, so a new bill is mapped with the BillNumberId that
      // BillIndexSave assigned.
      AuditingReasonParams data = config.CreateMapper().Map<AuditingReasonParams>(this.allotPriceBillEntity);

      // Verification happens after the save is committed, so a VerifyErro result reports an error
      // while the saved bill stays in the database, which is why State is Unknown.
      var dto = auditProvider.Verify(data);
      if (dto.Result(AuditingResult.VerifyErro))
      {
        return new BillHandleResult() { BillNumberid = this.allotPriceBillEntity.BillNumberId, State = BillHandleState.Unknown, Type = MsgType.Error, Message = dto.Msg };
      }
      else if (dto.Result(AuditingResult.AutoAudit))
      {
        // Automatic audit returns at once with PassProcess and the provider's message as MetaData;
        // the audit status is not updated.
        return new BillHandleResult() { BillNumberid = this.allotPriceBillEntity.BillNumberId, State = BillHandleState.Successful, Type = MsgType.PassProcess, MetaData = dto.Msg, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
      }
      else if (dto.Result(AuditingResult.NotAudit) || dto.Result(AuditingResult.VerifSucce))
      {
        // NotAudit and VerifSucce mark the bill toAudit on a third connection, outside the
        // committed save transaction; any other result falls through to the plain success below.
        using (var DbContextUpdate = DbContextFacotry.Create())
        {
          var updateDto = new BillAuditUpdateDto() { BillnumberID = this.allotPriceBillEntity.BillNumberId, BillType = this.allotPriceBillEntity.BillType, UpdateStatus = IfAuditStatus.toAudit };
          auditProvider.UpdateBillIfAudit(DbContextUpdate, updateDto);
        }
      }
      #endregion

      // Reached for NotAudit, VerifSucce and any result none of the branches matched.
      var result = new BillHandleResult() { BillNumberid = this.allotPriceBillEntity.BillNumberId, Type = MsgType.Successful, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
      return result;
    }


    /// <summary>
    /// 过账验证
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public BillHandleResult Pass(AllotPriceBillEntity entity)
    {
      // Rejects a null bill before any database work.
      if (entity == null)
        throw new NullReferenceException("entity");
      this.allotPriceBillEntity = entity;
      // Starts as nonAudit, is replaced by the queried status, and later decides whether the bill
      // must be submitted for audit.
      IfAuditStatus ifAudit = IfAuditStatus.nonAudit;
      BillHandleResult result = null;
      #region 校验区
      IBillAuditingProvider auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
      using (var DbContextCheck = DbContextFacotry.Create())
      {
        var param = new QueryBillStatusDto() { BillnumberID = this.allotPriceBillEntity.BillNumberId, BillType = this.allotPriceBillEntity.BillType };
        ifAudit = auditProvider.QueryBillStatus(DbContextCheck, param);
        this.allotPriceBillEntity.IfAudit = ifAudit;
        // As in Save, toAudit and AuditNoPass are reset to nonAudit before any save writes
        // IfAudit.
        if (ifAudit == IfAuditStatus.toAudit || ifAudit == IfAuditStatus.AuditNoPass)
          this.allotPriceBillEntity.IfAudit = IfAuditStatus.nonAudit;
        // Only the auditing states block posting here; AuditPass passes this check.
        if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.AuditingDelete)
        {
          return new BillHandleResult() { BillNumberid = this.allotPriceBillEntity.BillNumberId, Type = MsgType.Error, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.allotPriceBillEntity.BillCode) };
        }
      }
      #endregion

      // One transaction covers the optional save, the audit status update and the posting, so any
      // failure undoes all of them.
      using (DbContext = DbContextFacotry.Create())
      {
        try
        {
          DbContext.BeginTransaction();
          // The bill is saved first only when either limit setting is on. Otherwise posting works
          // on the bill already stored, and the entity's BillNumberId must already identify it.
          if (LimitSetting.LIMIT_PRICE_ALLOT_BILL || LimitSetting.LIMIT_PRICE_ALLOT_MODIFY)
          {
            this.SaveCore();
          }
          // An approved bill skips resubmission and goes straight to posting.
          if (ifAudit != IfAuditStatus.AuditPass)
          {
            #region 提交审核
            // Mapping runs after any SaveCore call in this transaction, so a newly created
            // BillNumberId is included.
            var config = new MapperConfiguration(configExpression =>
            {
              configExpression.CreateMap<AllotPriceBillEntity, AuditingReasonParams>();
              configExpression.CreateMap<AllotPriceBillDetailEntity, AuditingReasonDetailsParams>();
            });

            AuditingReasonParams data = config.CreateMapper().Map<AuditingReasonParams>(this.allotPriceBillEntity);

            var dto = auditProvider.Verify(data);
            if (dto.Result(AuditingResult.VerifyErro))
            {
              // Throwing here lets the catch below roll back the whole transaction, including any
              // save, and return this result.
              throw new BillHandleResultException(new BillHandleResult() { BillNumberid = this.allotPriceBillEntity.BillNumberId, Message = dto.Msg, Type = MsgType.Error });
            }
            else if (dto.Result(AuditingResult.AutoAudit))
            {
              // Automatic audit commits the save and returns before PassCore, so the bill is saved
              // but not posted, and the message reports a save.
              DbContext.Commit();
              result = new BillHandleResult()
              {
                BillNumberid = this.allotPriceBillEntity.BillNumberId,
                State = BillHandleState.Successful,
                Type = MsgType.PassProcess,
                MetaData = dto.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
              };
              return result;
            }
            else
            {
              // Every other result, including NotAudit and VerifSucce, marks the bill toAudit
              // inside this transaction and then carries on to posting.
              var updateDto = new BillAuditUpdateDto()
              {
                BillnumberID = this.allotPriceBillEntity.BillNumberId,
                BillType = this.allotPriceBillEntity.BillType,
                UpdateStatus = IfAuditStatus.toAudit
              };
              // This passes the shared transactional context, unlike Save, which updates the
              // status on a separate connection.
              auditProvider.UpdateBillIfAudit(this.DbContext, updateDto);
            }
            #endregion
          }

          // Posting runs last, so its validator sees any rows that SaveCore wrote in this
          // transaction.
          this.PassCore();
          DbContext.Commit();
        }
        catch (BillHandleResultException ex) { DbContext.Rollback(); return ex.HandleResult; }
        catch (Exception ex) { DbContext.Rollback(); throw ex; }
        // Set only when the try block completes; both catch blocks leave the method earlier.
        result = new BillHandleResult() { BillNumberid = this.allotPriceBillEntity.BillNumberId, Type = MsgType.Successful, Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) };
      }
      return result;
    }

    /// <summary>
    /// 保存功能实现
    /// </summary>
    private void SaveCore()
    {
      // SaveCore depends on the caller having opened DbContext and its transaction; both helpers
      // are rebuilt on that context for each call.
      this.BaseUtil = new BaseDomainService(this.DbContext);//实例化基础服务  
      this.Validator = new AllotPriceBillDomainValidator(this.DbContext, this.allotPriceBillEntity);//实例化验证服务
      // Structural validation runs before any write, so an invalid bill leaves nothing to roll
      // back from this step.
      this.Validator.ProcessValidation();//验证单据信息结构

      // The index must be saved first: for a new bill it replaces the -1 BillNumberId with the
      // real id, which the detail rows and the following calls all use.
      this.BillIndexSave();//单据索引保存
      this.BillDetailDTSave();//单据明细保存

      // Annexes, quantity handling and custom columns are all keyed by the BillNumberId now set on
      // the bill.
      this.BaseUtil.SaveAnnex(this.allotPriceBillEntity.BillType, this.allotPriceBillEntity.FileIDList, this.allotPriceBillEntity.BillNumberId);
      this.BaseUtil.BillDealQTY(false, this.allotPriceBillEntity.BillNumberId, this.allotPriceBillEntity.BillType);
      this.BaseUtil.CustomColumnsSave(this.allotPriceBillEntity.BillNumberId, (int)this.allotPriceBillEntity.BillType, this.allotPriceBillEntity.UserDefineIndex, this.allotPriceBillEntity.UserDefineDetail);
      // The seed is saved here only for setting "0"; PassCore handles "2", and other values save
      // no seed in this class.
      if (UserConfigSetting.BillCodeCreateTime == "0") //保存单据时，保存编码种子
        this.BaseUtil.SaveSeed(this.allotPriceBillEntity.BillNumberId, this.allotPriceBillEntity.BillDate, this.allotPriceBillEntity.BillType, this.allotPriceBillEntity.BillCode);//保存单据种子

      // The virtual stock check runs after all writes, so it sees the new rows inside the open
      // transaction, and a failure rolls them back.
      this.Validator.ValidateVirtualStockAfterSave();
    }

    /// <summary>
    /// 过账功能实现
    /// </summary>
    private void PassCore()
    {
      // A fresh validator is built even when SaveCore already made one, because SaveCore may have
      // been skipped; its posting check runs before the procedure call.
      this.Validator = new AllotPriceBillDomainValidator(this.DbContext, this.allotPriceBillEntity);//实例化验证服务
      this.Validator.PassProcessValidation();//验证是否为有效草稿单

      // Rebuilt for the same reason: when SaveCore did not run, BaseUtil may be null or tied to an
      // older context.
      this.BaseUtil = new BaseDomainService(this.DbContext);//实例化基础服务  

      #region 调用过账存储过程
      int backCode = 0;//返回值
      string backMsg = string.Empty;
      try
      {
        var param = new SqlDbParameters();
        // The poster comes from the current session, not from the bill's EID.
        param.Add("@Poster", SessionManager.EID);
        param.Add("@intBillNumberID", this.allotPriceBillEntity.BillNumberId);
        param.Add("@intBillType", (int)this.allotPriceBillEntity.BillType);
        param.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
        param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
        // Any exception from the call is turned into a database-type error by ThrowError, so it
        // leaves as a BillHandleResultException and Pass rolls back and returns it.
        this.DbContext.Execute("GP_Post_Stock", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
        backCode = param.Get<int>("@intReturn");
        backMsg = param.Get<string>("@strMsg");
      }
      catch (Exception ex) { BillHandleResultException.ThrowError(true, ErrorType.Database, ex); }
      // A negative return code is a failure. The first call carries the procedure's message when
      // it is not empty; otherwise its condition is false, and the second call reports the code,
      // for example -3 with an empty message gives the generic text ending in 【-3】.
      if (backCode < 0)
      {
        BillHandleResultException.ThrowError(!string.IsNullOrEmpty(backMsg), backMsg);
        BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", backCode));
      }
      #endregion
      // The seed is saved at posting time only for setting "2".
      if (UserConfigSetting.BillCodeCreateTime == "2") //过账时，保存编码种子
        this.BaseUtil.SaveSeed(this.allotPriceBillEntity.BillNumberId, this.allotPriceBillEntity.BillDate, this.allotPriceBillEntity.BillType, this.allotPriceBillEntity.BillCode);//保存单据种子
    }

    /// <summary>
    /// 保存单据索引
    /// </summary>
    private void BillIndexSave()
    {
      #region 保存草稿
      // A BillNumberId of -1 marks a bill not yet stored, so the insert procedure creates the
      // index and returns the new id in @returnValue.
      if (this.allotPriceBillEntity.BillNumberId == -1)
      {
        int backCode = 0;//返回值
        try
        {
          var param = new SqlDbParameters(); ;
          param.Add("@BillDate", this.allotPriceBillEntity.BillDate);
          param.Add("@BillCode", this.allotPriceBillEntity.BillCode);
          param.Add("@BillType", this.allotPriceBillEntity.BillType);
          param.Add("@EID", this.allotPriceBillEntity.EID);
          param.Add("@AllotAccepterID", this.allotPriceBillEntity.AllotAccepterID);
          param.Add("@KInID", this.allotPriceBillEntity.KInID);
          param.Add("@KOutID", this.allotPriceBillEntity.KOutID);
          param.Add("@DID", this.allotPriceBillEntity.DID);
          param.Add("@SID", this.allotPriceBillEntity.SID);
          param.Add("@Maker", this.allotPriceBillEntity.Maker);
          param.Add("@TotalMoney", this.allotPriceBillEntity.TotalMoney);
          param.Add("@TotalQty", this.allotPriceBillEntity.TotalQty);
          param.Add("@Period", this.allotPriceBillEntity.Period);
          param.Add("@Explain", this.allotPriceBillEntity.Explain);
          param.Add("@Comment", this.allotPriceBillEntity.Comment);
          // A new index is always created as a draft, whatever the bill's Draft value.
          param.Add("@Draft", true);//草稿
          param.Add("@IfAudit", this.allotPriceBillEntity.IfAudit);//审核状态
          param.Add("@ImportType", this.allotPriceBillEntity.ImportType);//单据导入方式
          param.Add("@ATID", this.allotPriceBillEntity.ATID);//调拨类型
          param.Add("@IfCargo", this.allotPriceBillEntity.IfCargo);//是否含有货道
          param.Add("@PrePriceNum", this.allotPriceBillEntity.PrePriceNum);//上游单据号

          param.Add("@returnValue", 0, System.Data.DbType.Int32, ParameterDirection.Output);
          this.DbContext.Execute("Gp_InsertStockIndex", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
          backCode = param.Get<int>("@returnValue");
        }
        catch (SqlException ex) { this.Logger.Error(ex); if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message)) BillHandleResultException.ThrowError(true, ex.Message); else BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！"); }
        catch (Exception ex) { this.Logger.Error(ex); BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！"); }
        // SQL errors of severity 16 that carry a message are shown as they are; other failures get
        // a generic message, and all are logged first. A negative return code is rejected with the
        // code appended.
        if (backCode < 0) BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", backCode));
        // From here on the bill carries the id from the database, for example 1024, and every
        // later step in the transaction uses it.
        this.allotPriceBillEntity.BillNumberId = backCode;//提取单据编码
        return;
      }
      #endregion
      #region 更新草稿
      else
      {
        // An existing bill is updated in place; the reviser comes from the session, and Draft,
        // Maker and PrePriceNum are not sent.
        int backCode = 0;//返回值
        string backMgr = string.Empty;//返回消息
        try
        {
          var param = new SqlDbParameters();
          param.Add("@BillNumberId", this.allotPriceBillEntity.BillNumberId);
          param.Add("@BillDate", this.allotPriceBillEntity.BillDate);
          param.Add("@BillCode", this.allotPriceBillEntity.BillCode);
          param.Add("@BillType", this.allotPriceBillEntity.BillType);
          param.Add("@EID", this.allotPriceBillEntity.EID);
          param.Add("@AllotAccepterID", this.allotPriceBillEntity.AllotAccepterID);
          param.Add("@KInID", this.allotPriceBillEntity.KInID);
          param.Add("@KOutID", this.allotPriceBillEntity.KOutID);
          param.Add("@DID", this.allotPriceBillEntity.DID);
          param.Add("@SID", this.allotPriceBillEntity.SID);
          param.Add("@Reviser", SessionManager.EID);
          param.Add("@TotalMoney", this.allotPriceBillEntity.TotalMoney);
          param.Add("@TotalQty", this.allotPriceBillEntity.TotalQty);
          param.Add("@Period", this.allotPriceBillEntity.Period);
          param.Add("@Explain", this.allotPriceBillEntity.Explain);
          param.Add("@Comment", this.allotPriceBillEntity.Comment);
          param.Add("@IfAudit", this.allotPriceBillEntity.IfAudit);//审核状态
          param.Add("@ImportType", this.allotPriceBillEntity.ImportType);//单据导入方式
          param.Add("@ATID", this.allotPriceBillEntity.ATID);//调拨类型
          param.Add("@IfCargo", this.allotPriceBillEntity.IfCargo);//是否含有货道

          param.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
          param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
          this.DbContext.Execute("Gp_UpdateStockIndex", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
          backCode = param.Get<int>("@intReturn");
          param.Get<string>("@strMsg");
        }
        catch (SqlException ex) { this.Logger.Error(ex); if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message)) BillHandleResultException.ThrowError(true, ex.Message); else BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！"); }
        catch (Exception ex) { this.Logger.Error(ex); BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！"); }
        // A return of -1 gets its own message for an invalid or deleted draft; any other negative
        // code, for example -2, falls through to the generic message ending in -2.
        if (backCode < 0)
        {
          BillHandleResultException.ThrowError(backCode == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
          BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", backCode));
        }
      }
      #endregion
    }

    /// <summary>
    /// 保存单据明细
    /// </summary>
    private void BillDetailDTSave()
    {
      // Columns are added in this order, so the row layout sent to the procedure follows this
      // list; a column added or renamed here must also be filled in the loop below.
      string[] colNames = new string[] {   "BillNumberId","Remarks","PID","ID","InputCostPrice","GoodsCostOrder","GoodsNumber","ProduceDate","ValidDate","GoodsCostPrice","IsInputCostPrice","SID","Qty","ReceiveQty","RefundQty","Price","Total","IsBaseUnitID",//以下列为移动数量专用
			    "UID","MUID","MQty","ReceiveMQty","RefundMQty","MUnitRate","MUnitMsg","MPrice",
			    "FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","ReceiveFloatQty","RefundFloatQty",
          "InCargoID","RedWord","OutCargoID", "ItemID","AllotBillNumberID","AllotBillID","ShowOrder","Draft",
          "KInID", "KOutID"
      };
      // The 1-based row number is shared by the serial entries and ShowOrder; it increments only
      // at ShowOrder, so both get the same value per row, for example 3 for the third detail.
      int i = 1;
      // DataColumns added by name alone are string-typed, so every value below is stored as text
      // in the table.
      DataTable details = new DataTable();
      List<SerialEntity> serials = new List<SerialEntity>();
      foreach (string names in colNames)//添加表头
      {
        details.Columns.Add(names);
      }
      foreach (var item in this.allotPriceBillEntity.Details)
      {
        // Serial entries for the row are gathered into one list, tagged with the bill id and row
        // number, and sent with the details in the same call.
        this.BaseUtil.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2, this.allotPriceBillEntity.BillNumberId, i);
        DataRow drNew = details.NewRow();
        drNew["BillNumberId"] = this.allotPriceBillEntity.BillNumberId;
        drNew["Remarks"] = item.Remarks;
        drNew["PID"] = item.PID;
        drNew["ID"] = item.ID;
        drNew["InputCostPrice"] = item.InputCostPrice;
        drNew["GoodsCostOrder"] = item.GoodsOrder;
        drNew["GoodsNumber"] = item.GoodsNumber;
        drNew["ProduceDate"] = item.ProduceDate;
        drNew["ValidDate"] = item.ValidDate;
        // The entered cost price is kept only when Costing is 3, or when it is 4 and the item's
        // CostingMethod is 3; in every other case -1 is sent.
        drNew["GoodsCostPrice"] = (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && item.CostingMethod == 3)) ? item.GoodsCostPrice : -1;

        drNew["IsInputCostPrice"] = item.IsInputCostPrice;
        // SID, RedWord and Draft come from the bill header and are repeated on every row, while
        // KInID and KOutID come from each item.
        drNew["SID"] = this.allotPriceBillEntity.SID;
        drNew["Qty"] = item.Qty;
        drNew["ReceiveQty"] = item.ReceiveQty;
        drNew["RefundQty"] = item.RefundQty;
        drNew["Price"] = item.Price;
        drNew["Total"] = item.Total;
        // 1 when the item's MUID equals its UID, otherwise 0.
        drNew["IsBaseUnitID"] = (item.MUID == item.UID) ? 1 : 0;
        drNew["UID"] = item.UID;
        drNew["MUID"] = item.MUID;
        drNew["MQty"] = item.MQty;
        drNew["ReceiveMQty"] = item.ReceiveMQty;
        drNew["RefundMQty"] = item.RefundMQty;
        drNew["MUnitRate"] = item.MUnitRate;
        drNew["MUnitMsg"] = item.MUnitMsg;
        drNew["MPrice"] = item.MPrice;
        drNew["FloatUID"] = item.FloatUID;
        drNew["FloatUnitRate"] = item.FloatUnitRate;
        drNew["FloatUnitMsg"] = item.FloatUnitMsg;
        drNew["FloatQty"] = item.FloatQty;
        drNew["ReceiveFloatQty"] = item.ReceiveFloatQty;
        drNew["RefundFloatQty"] = item.RefundFloatQty;
        drNew["InCargoID"] = item.InCargoID;
        drNew["RedWord"] = this.allotPriceBillEntity.RedWord;

        drNew["OutCargoID"] = item.OutCargoID;
        drNew["ItemID"] = item.ItemID;
        drNew["AllotBillNumberID"] = item.AllotBillNumberID;
        drNew["AllotBillID"] = item.AllotBillID;
        drNew["ShowOrder"] = i++;
        // Takes the bill's Draft flag, unlike the index insert, which always sends true.
        drNew["Draft"] = this.allotPriceBillEntity.Draft;
        drNew["KInID"] = item.KInID;
        drNew["KOutID"] = item.KOutID;
        details.Rows.Add(drNew);
      }

      try
      {
        var param = new SqlDbParameters();
        // A bill with no details still sends an empty table and an empty serial table.
        param.Add("@details", details);
        param.Add("@Serials", serials.ToDataTable());
        // Failures are logged and mapped to user messages in the same way as in BillIndexSave.
        this.DbContext.Execute("Gp_InsertMoveBjBillDT", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
      }
      catch (SqlException ex) { this.Logger.Error(ex); if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message)) BillHandleResultException.ThrowError(true, ex.Message); else BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！"); }
      catch (Exception ex) { this.Logger.Error(ex); BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！"); }
    }

    /// <summary>
    /// 装载单据
    /// </summary>
    /// <param name="billNumberID"></param>
    /// <returns></returns>
    public AllotPriceBillOutputEntity LoadBill(long billNumberID)
    {
      // The placeholder is replaced by the query result below.
      var model = new AllotPriceBillOutputEntity();
      using (var DbContext = this.DbContextFacotry.Create())
      {
        var param = new SqlDbParameters();
        param.Add("@billNumberID", billNumberID);
        // The index query gets its parameter from an anonymous object; only the first returned row
        // is used.
        var indexResult = DbContext.Query<AllotPriceBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();

        // A missing index row stops the load before any details are queried.
        if (indexResult == null)
          throw new MessageException("单据不存在");

        model = indexResult;

        // Details are read by the same bill id; no rows gives an empty list.
        var detailsResult = DbContext.Query<AllotPriceBillDetailOutputEntity>("[Web_Stat_AllotPriceBillDetailDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
        model.Details = detailsResult;
      }

      return model;
    }

    /// <summary>
    /// 调出申请-移库单装载
    /// </summary>
    /// <param name="billNumberID"></param>
    /// <param name="OrderIds"></param>
    /// <returns></returns>
    public AllotPriceBillOutputEntity LoadAllotApplyBill(long billNumberID,List<int> OrderIds)
    {
      // Builds a bill from an allot application together with selected order lines.
      var model = new AllotPriceBillOutputEntity();
      using (var DbContext = this.DbContextFacotry.Create())
      {
        var param = new SqlDbParameters();
        param.Add("@billNumberID", billNumberID);
        // The header comes from the application identified by billNumberID; only the first row is
        // used.
        var indexResult = DbContext.Query<AllotPriceBillOutputEntity>("[Web_AllotBillLoadAllotApplyBillIndex]", param, commandType: CommandType.StoredProcedure).FirstOrDefault();

        model = indexResult;

        param = new SqlDbParameters();
        // The ids are sent as one comma-separated string, for example [5, 9, 12] becomes "5,9,12",
        // and an empty list becomes an empty string; string.Join throws ArgumentNullException for
        // a null list.
        param.Add("@IDs", string.Join(",", OrderIds));
        // Detail lines are selected by the given ids alone; billNumberID is not passed to this
        // query.
        var detailsResult = DbContext.Query<AllotPriceBillDetailOutputEntity>("[Web_AllotBillLoadAllotApplyBillDetail]", param, commandType: CommandType.StoredProcedure).ToList();
        model.Details = detailsResult;
      }

      return model;
    }
    #endregion
  }
}
