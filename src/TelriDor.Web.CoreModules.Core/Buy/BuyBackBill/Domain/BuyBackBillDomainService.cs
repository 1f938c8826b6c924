/*
 * Saves, posts and loads purchase-return bills through stored procedures and direct SQL. Save and
 * Pass each begin by reading the bill's audit status on a short-lived connection and turning away
 * bills that are under review. They then open one transaction held in the DbContext property, run
 * SaveCore and/or PassCore inside it, and commit or roll back. A BillHandleResultException thrown
 * inside becomes the returned result, and any other exception is rethrown after rollback. SaveCore
 * writes the header through BillIndexSave first, which gives a new bill its BillNumberID, then the
 * detail rows and the related records keyed by that ID. LoadBill stands apart and only reads a
 * header and its lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Data.SqlClient;
using AutoMapper;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;
using TelriDor;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain
{
    /// <summary>
    /// 采购退货单领域
    /// </summary>
    public class BuyBackBillDomainService : IBuyBackBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 实例化事务对象
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 采购退货单业务实体
        /// </summary>
        protected BuyBackBillEntity buyBackBillEntity { get; set; }

        /// <summary>
        /// 数据连接
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 领域基础业务对象
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 业务合法验证
        /// </summary>
        protected IBuyBackBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 多往来卡片业务
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Only the connection factory and the multi-account service are injected. DbContext,
        /// BaseUtil, Validator and buyBackBillEntity are set per call by Save, Pass and
        /// SaveCore/PassCore, so the private helpers work only after a public method has filled
        /// them.
        /// </summary>
        public BuyBackBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// 保存采购退货单
        /// </summary>
        public BillHandleResult Save(BuyBackBillEntity entity)
        {
            // A null bill is reported as NullReferenceException carrying the text "entity", before
            // any database work starts.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // Every private helper reads the bill from this property rather than from a parameter,
            // so it must be set before any of them runs. BillIndexSave later writes the new
            // BillNumberID back into it.
            buyBackBillEntity = entity;
            //审核对象
            IBillAuditingProvider auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // This default survives only when IsIni is true. In that case the status query and the
            // post-save audit step below are skipped entirely, so the index row is written with
            // Audited.
            buyBackBillEntity.IfAudit = IfAuditStatus.Audited;
            //审核状态 
            if (!buyBackBillEntity.IsIni)
            {
                // The status check uses its own connection, which is disposed before the save
                // transaction opens, so it takes no part in the later commit or rollback.
                using (DbContext dbconn = DbContextFacotry.Create())
                {
                    QueryBillStatusDto queryStatusDto = new QueryBillStatusDto()
                    {
                        BillnumberID = buyBackBillEntity.BillNumberID,
                        BillType = buyBackBillEntity.BillType
                    };
                    var status = auditProvider.QueryBillStatus(dbconn, queryStatusDto);

                    // A bill that was audited or rejected earlier is saved back as NoAudit so that
                    // it goes through auditing again. Any other status is kept as read.
                    buyBackBillEntity.IfAudit = status;
                    if (status == IfAuditStatus.Audited || status == IfAuditStatus.UnPassAudit)
                    {
                        buyBackBillEntity.IfAudit = IfAuditStatus.NoAudit;
                    }

                    // While the bill is under review (Auditing or WaitAudit), Save returns a Fail
                    // result without writing anything.
                    if (status == IfAuditStatus.Auditing || status == IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = buyBackBillEntity.BillNumberID,
                            Type = MsgType.Fail,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", buyBackBillEntity.BillCode)
                        };
                    }
                    // Unlike Pass, Save also refuses a bill whose audit has already been passed.
                    if (status == IfAuditStatus.Passed)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = buyBackBillEntity.BillNumberID,
                            Type = MsgType.Fail,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", buyBackBillEntity.BillCode)
                        };
                    }
                }
            }

            // The connection is assigned to the DbContext property rather than a local variable,
            // because SaveCore, BillIndexSave and BillDetailDTSave all execute against DbContext
            // and its Transaction.
            using (this.DbContext = DbContextFacotry.Create())
            {
                try
                {
                    DbContext.BeginTransaction();
                    // Any validation or procedure failure inside SaveCore surfaces as a
                    // BillHandleResultException, which the first catch turns into the returned
                    // result.
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException billRtEx)
                {
                    // Business failures are rolled back and returned as the result the exception
                    // carries, so the caller gets a message instead of an exception.
                    DbContext.Rollback();
                    return billRtEx.HandleResult;
                }
                catch
                {
                    // Any other failure is rolled back and then rethrown unchanged to the caller.
                    DbContext.Rollback();
                    throw;
                }
            }

            // This audit step runs only after the save transaction has committed. The results
            // returned below therefore describe the audit outcome, while the bill data itself is
            // already stored.
            if (!buyBackBillEntity.IsIni)
            {
                //把单据内容值映射到审核所需参数对象中
                var config = new MapperConfiguration(configExpression =>
                {
                    // Maps the header and its detail entities onto the audit parameter types by
                    // AutoMapper's default matching of member names. The configuration is rebuilt
                    // on every call.
                    configExpression.CreateMap<BuyBackBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<BuyBackBillDetailEntity, AuditingReasonDetailsParams>();
                });

                var mapper = config.CreateMapper();
                AuditingReasonParams auditParam = mapper.Map<AuditingReasonParams>(buyBackBillEntity);

                //发送预警消息与审核
                AuditingVerifyResult verifyRst = auditProvider.Verify(auditParam);
                // ForceError returns State Error with the verifier's message, but the bill saved
                // above stays committed.
                if (verifyRst.Result(AuditingResult.ForceError))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = buyBackBillEntity.BillNumberID,
                        State = BillHandleState.Error,
                        Type = MsgType.Fail,
                        Message = verifyRst.Msg
                    };
                }
                else if (verifyRst.Result(AuditingResult.SilencePass))
                {
                    // SilencePass reports success with the warning text in MetaData and type
                    // WarnConfirmOk, and it leaves the audit flag as it was written during the
                    // save.
                    return new BillHandleResult()
                    {
                        BillNumberid = buyBackBillEntity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WarnConfirmOk,
                        MetaData = verifyRst.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                }
                else if (verifyRst.Result(AuditingResult.Pass) || verifyRst.Result(AuditingResult.NoAudit))
                {
                    // Pass and NoAudit mark the bill Audited through a fresh connection outside
                    // the committed save transaction. A failure here does not undo the saved bill.
                    using (DbContext dbContext = DbContextFacotry.Create())
                    {
                        BillAuditUpdateDto auditUpDto = new BillAuditUpdateDto()
                        {
                            BillnumberID = buyBackBillEntity.BillNumberID,
                            BillType = buyBackBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.Audited,
                        };
                        auditProvider.UpdateBillIfAudit(dbContext, auditUpDto);
                    }
                }
            }

            // This result is reached when the bill is IsIni, or when the verifier returned none of
            // the handled results, or after the Audited update.
            return new BillHandleResult()
            {
                BillNumberid = buyBackBillEntity.BillNumberID,
                Type = MsgType.OK,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 过账采购退货单
        /// </summary>
        public BillHandleResult Pass(BuyBackBillEntity entity)
        {
            // A null bill is reported as NullReferenceException carrying the text "entity", before
            // any database work starts.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // Stored for the private helpers, exactly as in Save.
            buyBackBillEntity = entity;
            //审核对象
            IfAuditStatus auditingStatus = IfAuditStatus.NoAudit;
            IBillAuditingProvider auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
            //审核状态
            using (DbContext dbconn = DbContextFacotry.Create())
            {
                QueryBillStatusDto queryStatusDto = new QueryBillStatusDto()
                {
                    BillnumberID = buyBackBillEntity.BillNumberID,
                    BillType = buyBackBillEntity.BillType
                };
                // The status is kept in a local variable as well as on the entity, because it
                // decides later whether audit verification runs. The entity's copy may be reset to
                // NoAudit just below.
                auditingStatus = auditProvider.QueryBillStatus(dbconn, queryStatusDto);
                buyBackBillEntity.IfAudit = auditingStatus;
                if (auditingStatus == IfAuditStatus.Audited || auditingStatus == IfAuditStatus.UnPassAudit)
                {
                    buyBackBillEntity.IfAudit = IfAuditStatus.NoAudit;
                }

                // Only bills under review are refused here. A bill whose audit already Passed goes
                // on to be posted without being verified again.
                if (auditingStatus == IfAuditStatus.Auditing || auditingStatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = buyBackBillEntity.BillNumberID,
                        Type = MsgType.Fail,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", buyBackBillEntity.BillCode)
                    };
                }
            }

            // Every step of posting, including the optional re-save, the audit flag update and
            // PassCore, shares this single transaction.
            using (this.DbContext = DbContextFacotry.Create())
            {
                try
                {
                    DbContext.BeginTransaction();
                    // When either LimitSetting flag is on, the bill is saved again inside the
                    // posting transaction before it is posted. This rewrites the index and detail
                    // rows from the entity.
                    if (LimitSetting.LIMIT_BUY_BACK_BILL || LimitSetting.LIMIT_BUY_BACK_MODIFY)
                    {
                        SaveCore();
                    }

                    // Verification is skipped only for a bill already in Passed status. Every
                    // other status is verified again before posting.
                    if (auditingStatus != IfAuditStatus.Passed)
                    {
                        //把单据内容值映射到审核所需参数对象中
                        var config = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<BuyBackBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<BuyBackBillDetailEntity, AuditingReasonDetailsParams>();
                        });

                        var mapper = config.CreateMapper();
                        AuditingReasonParams auditParam = mapper.Map<AuditingReasonParams>(buyBackBillEntity);

                        //发送预警消息与审核
                        AuditingVerifyResult verifyRst = auditProvider.Verify(auditParam);
                        if (verifyRst.Result(AuditingResult.ForceError))
                        {
                            // Throwing instead of returning sends control to the catch below. That
                            // rolls back the re-save as well and returns this Fail result.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = buyBackBillEntity.BillNumberID,
                                Message = verifyRst.Msg,
                                Type = MsgType.Fail
                            });
                        }
                        else if (verifyRst.Result(AuditingResult.SilencePass))
                        {
                            // SilencePass commits whatever SaveCore wrote and returns at once, so
                            // PassCore does not run and the bill is not posted. The warning text
                            // goes back in MetaData.
                            DbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = buyBackBillEntity.BillNumberID,
                                State = BillHandleState.Success,
                                Type = MsgType.WarnConfirmOk,
                                MetaData = verifyRst.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        };

                        BillAuditUpdateDto auditUpDto = new BillAuditUpdateDto()
                        {
                            BillnumberID = buyBackBillEntity.BillNumberID,
                            BillType = buyBackBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.Audited,
                        };
                        // Unlike in Save, the Audited flag is written inside the posting
                        // transaction, so it is rolled back if PassCore fails.
                        auditProvider.UpdateBillIfAudit(DbContext, auditUpDto);
                    }

                    // Posting happens only after verification has passed or been skipped, and the
                    // commit below covers everything written since BeginTransaction.
                    PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException billRtEx)
                {
                    // Business failures, including the ForceError thrown above, are rolled back
                    // and returned as the carried result.
                    DbContext.Rollback();
                    return billRtEx.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }

            // Reached only when PassCore completed and the transaction committed.
            return new BillHandleResult()
            {
                BillNumberid = buyBackBillEntity.BillNumberID,
                Type = MsgType.OK,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 读取采购退货单
        /// </summary>
        public BuyBackBillOutputEntity LoadBill(long billNumberID)
        {
            // Reads a bill with its lines from two stored procedures on one connection, without a
            // transaction.
            BuyBackBillOutputEntity output = new BuyBackBillOutputEntity();

            using (IDbConnection conn = DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);

                // Only the first row of the header procedure is used, and extra rows are ignored.
                BuyBackBillOutputEntity billEntity = conn.Query<BuyBackBillOutputEntity>("[Web_Stat_BuyBillIndexDraftQuery]", new { billNumberID = billNumberID }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();

                // An unknown BillNumberID raises MessageException with the text "bill does not
                // exist" instead of returning null.
                if (billEntity == null)
                {
                    throw new MessageException("单据不存在");
                }

                output = (BuyBackBillOutputEntity)billEntity;

                // The detail procedure receives the same BillNumberID. An empty result leaves
                // Details as an empty list rather than null.
                List<BuyBackBillDetailOutputEntity> billDetails = conn
                    .Query<BuyBackBillDetailOutputEntity>("[Web_Stat_BuyBackBillDetailDraftQuery]",
                                                          new { billNumberID = billNumberID },
                                                          null,
                                                          true,
                                                          null,
                                                          CommandType.StoredProcedure)
                                                          .ToList();
                output.Details = billDetails;
            }

            return output;
        }

        /// <summary>
        /// 核心保存动作
        /// </summary>
        private void SaveCore()
        {
            // BaseUtil and Validator are rebuilt around the current DbContext on each call, so
            // they share its open transaction. SaveCore must therefore run inside the using block
            // of Save or Pass.
            BaseUtil = new BaseDomainService(DbContext);
            // Validation runs before anything is written, so a rejected bill leaves no rows behind
            // in the transaction.
            Validator = new BuyBackBillDomainValidator(DbContext, buyBackBillEntity);

            //验证
            Validator.ProcessValidation();

            //重新保存时移除草稿的业务影响
            if (buyBackBillEntity.IsIni && buyBackBillEntity.BillNumberID != -1)
            {
                // For an existing IsIni bill, the business effects recorded by an earlier save are
                // removed first. SaveIniBillEffect below then records them again from the current
                // data, which avoids counting them twice. A new bill still has the BillNumberID
                // -1, so there is nothing to remove.
                BaseUtil.DelIniBillEffect(buyBackBillEntity.BillNumberID, buyBackBillEntity.BillType);
            }

            //保存至单据索引表
            this.BillIndexSave();

            //保存单据明细
            this.BillDetailDTSave();

            //保存单据附件
            this.BaseUtil.SaveAnnex(buyBackBillEntity.BillType, buyBackBillEntity.FileIDList, buyBackBillEntity.BillNumberID);

            //保存多往来单位
            this.BaseUtil.SaveMultAtype(buyBackBillEntity.MultAType, buyBackBillEntity.BillNumberID, buyBackBillEntity.BillType);

            //保存单据完成数量
            this.BaseUtil.BillDealQTY(buyBackBillEntity.IsIni, buyBackBillEntity.BillNumberID, buyBackBillEntity.BillType);

            //保存自定义列
            this.BaseUtil.CustomColumnsSave(buyBackBillEntity.BillNumberID, (int)buyBackBillEntity.BillType, buyBackBillEntity.UserDefineIndex, buyBackBillEntity.UserDefineDetail);

            //保存种子
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // With BillCodeCreateTime "0" the code seed is saved here at save time. PassCore
                // handles the setting "2" at posting time instead.
                this.BaseUtil.SaveSeed(buyBackBillEntity.BillNumberID, buyBackBillEntity.BillDate.ToString(), buyBackBillEntity.BillType, buyBackBillEntity.BillCode);
            }

            //保存草稿的业务影响
            if (buyBackBillEntity.IsIni)
            {
                // The steps after BillIndexSave, such as annex, multi-account, quantities, custom
                // columns, seed and effects, all pass BillNumberID. They rely on BillIndexSave
                // having replaced -1 with the real ID, so that call must stay first. Virtual stock
                // is checked last, after every write in the transaction.
                BaseUtil.SaveIniBillEffect(buyBackBillEntity.BillNumberID, buyBackBillEntity.BillType);
            }

            //保存促销价
            BaseUtil.DealPromotePrice((int)buyBackBillEntity.BillType, buyBackBillEntity.BillNumberID, buyBackBillEntity.BillDate, buyBackBillEntity.BID, buyBackBillEntity.DealBID, buyBackBillEntity.KOutID, buyBackBillEntity.CID, buyBackBillEntity.SID, buyBackBillEntity.EID);

            //保存后验证虚拟库存的准确性
            this.Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// 核心过账动作
        /// </summary>
        private void PassCore()
        {
            // The posting validator is created against the same DbContext and bill, so it sees any
            // rows SaveCore has just written in this transaction.
            Validator = new BuyBackBillDomainValidator(DbContext, buyBackBillEntity);

            //过账验证
            Validator.PassProcessValidation();

            // BaseUtil is only needed here for the seed at the end of posting.
            BaseUtil = new BaseDomainService(DbContext);

            #region 更新原单已退货数量
            // Returned quantities are added to the source purchase lines only when the bill is not
            // Draft.
            if (!buyBackBillEntity.Draft)
            {
                //更新原单已退货数量
                foreach (var item in buyBackBillEntity.Details)
                {
                    // Lines with an OldBillNumberID of 0 are not linked to a source bill and are
                    // skipped.
                    if (item.OldBillNumberID != 0)
                    {
                        // ISNULL treats a missing count as zero. For example, a source line with
                        // BackQty NULL and a return of Qty 3 ends with BackQty 3, and a second
                        // return of 2 brings it to 5.
                        string sql = @"UPDATE bill_BuyBill SET BackQty=ISNULL(BackQty,0)+@qty,BackFloatQty=ISNULL(BackFloatQty,0)+@floatqty WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid ";
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@qty", item.Qty);
                        parameters.Add("@floatqty", item.FloatQty);
                        parameters.Add("@oldbillnumberid", item.OldBillNumberID);
                        parameters.Add("@oldid", item.OldBillID);

                        // The update runs inside the posting transaction, so a later failure in
                        // GP_Post_Buy also undoes these quantity increments.
                        DbContext.Execute(sql, parameters, DbContext.Transaction);
                    }
                }
            }
            #endregion

            // These defaults matter when the procedure call throws: the catch below reports a
            // system error and is then expected to leave this method.
            int _returnValue = 0;
            string _strMsg = string.Empty;

            try
            {
                SqlDbParameters tempParams = new SqlDbParameters();
                tempParams.Add("@Poster", SessionManager.EID);
                tempParams.Add("@intBillNumberID", buyBackBillEntity.BillNumberID);
                tempParams.Add("@intBillType", (int)buyBackBillEntity.BillType);
                tempParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                tempParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // The posting procedure receives the session user as poster together with the
                // bill's ID and type, and it reports its outcome through the two output
                // parameters.
                DbContext.Execute("GP_Post_Buy", tempParams, DbContext.Transaction, commandType: CommandType.StoredProcedure);

                // A negative @intReturn means posting failed. The procedure's own message is
                // raised when it is not empty; otherwise a generic message including the code is
                // raised, for example "…【-3】" for -3.
                _returnValue = tempParams.Get<int>("@intReturn");
                _strMsg = tempParams.Get<string>("@strMsg");
            }
            catch (Exception sex)
            {
                //创建数据库存储过程错误
                BillHandleResultException.ThrowError(true, ErrorType.Sys, sex);
            }

            //处理存储过程返回对象
            if (_returnValue < 0)
            {
                //业务错误
                BillHandleResultException.ThrowError((string.IsNullOrEmpty(_strMsg) == false), _strMsg);

                //默认错误
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", _returnValue));
            }

            //保存时生成单据编码
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // With BillCodeCreateTime "2" the code seed is saved only once posting succeeds.
                // Setting "0" is handled in SaveCore.
                this.BaseUtil.SaveSeed(buyBackBillEntity.BillNumberID, buyBackBillEntity.BillDate.ToString(), buyBackBillEntity.BillType, buyBackBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 保存至单据索引表
        /// </summary>
        private void BillIndexSave()
        {
            // The bill is inserted or updated depending on the BillNumberID: -1 marks a bill with
            // no index row yet.
            int _returnValue = 0;
            string _strMsg = string.Empty;

            //保存动作-无单据索引数据
            if (buyBackBillEntity.BillNumberID == -1)
            {
                #region 保存
                // The insert path sends Maker from the entity, always stores Draft as true, and
                // has the procedure return the new BillNumberID.
                _returnValue = 0;
                _strMsg = string.Empty;
                try
                {
                    SqlDbParameters temp_param = new SqlDbParameters();
                    temp_param.Add("@BillDate", buyBackBillEntity.BillDate);
                    temp_param.Add("@BillCode", buyBackBillEntity.BillCode);
                    temp_param.Add("@BillType", buyBackBillEntity.BillType);
                    temp_param.Add("@Comment", buyBackBillEntity.Comment);
                    temp_param.Add("@AID", buyBackBillEntity.AID);
                    temp_param.Add("@BID", buyBackBillEntity.BID);
                    temp_param.Add("@EID", buyBackBillEntity.EID);
                    temp_param.Add("@KOutID", buyBackBillEntity.KOutID);
                    temp_param.Add("@DID", buyBackBillEntity.DID);
                    temp_param.Add("@SID", buyBackBillEntity.SID);
                    temp_param.Add("@DealBID", buyBackBillEntity.DealBID);
                    temp_param.Add("@CID", buyBackBillEntity.CID);
                    temp_param.Add("@Rate", buyBackBillEntity.Rate);
                    temp_param.Add("@Maker", buyBackBillEntity.Maker);
                    temp_param.Add("@TotalMoney", buyBackBillEntity.TotalMoney);
                    temp_param.Add("@ntotalmoney", buyBackBillEntity.NTotalMoney);
                    temp_param.Add("@TotalInMoney", buyBackBillEntity.TotalInMoney);
                    temp_param.Add("@ntotalinmoney", buyBackBillEntity.NTotalInMoney);
                    temp_param.Add("@IniCompleteTotal", buyBackBillEntity.IniCompleteTotal);
                    temp_param.Add("@IniNCompleteTotal", buyBackBillEntity.IniNCompleteTotal);
                    temp_param.Add("@CompleteTotal", buyBackBillEntity.CompleteTotal);
                    temp_param.Add("@NCompleteTotal", buyBackBillEntity.NCompleteTotal);
                    temp_param.Add("@preferencemoney", buyBackBillEntity.PreferenceMoney);
                    temp_param.Add("@npreferencemoney", buyBackBillEntity.NPreferenceMoney);
                    temp_param.Add("@TotalQty", buyBackBillEntity.TotalQty);
                    temp_param.Add("@Discount", buyBackBillEntity.Discount);
                    temp_param.Add("@Tax", buyBackBillEntity.Tax);
                    temp_param.Add("@Period", buyBackBillEntity.Period);
                    temp_param.Add("@Explain", buyBackBillEntity.Explain);
                    // The index row is created as a draft. Detail rows are likewise written with
                    // Draft true, and posting is left to GP_Post_Buy.
                    temp_param.Add("@Draft", true);
                    temp_param.Add("@WayBillCode", buyBackBillEntity.WayBillcode);
                    temp_param.Add("@ArticlesNumber", buyBackBillEntity.ArticlesNumber);
                    temp_param.Add("@PackWay", buyBackBillEntity.PackWay);
                    temp_param.Add("@CarrierUnitID", buyBackBillEntity.CarrierUnitID);
                    temp_param.Add("@AlertDay", buyBackBillEntity.AlertDay);
                    // IfAudit carries the status that Save or Pass worked out before the
                    // transaction began.
                    temp_param.Add("@IfAudit", buyBackBillEntity.IfAudit);
                    // 新增红冲引用（原单）
                    temp_param.Add("@FromBillNumberID", buyBackBillEntity.FromBillNumberID);
                    temp_param.Add("@FromBillType", buyBackBillEntity.FromBillType);

                    //新增多往来标识
                    temp_param.Add("@IfMulAccount", (buyBackBillEntity.MultAType.Count > 1));
                    temp_param.Add("@isini", buyBackBillEntity.IsIni);
                    temp_param.Add("@ATID", buyBackBillEntity.ATID);
                    temp_param.Add("@ARAPACID", buyBackBillEntity.ARAPACID);
                    temp_param.Add("@DeliveryAddress", buyBackBillEntity.DeliveryAddress);
                    temp_param.Add("@IsLend", buyBackBillEntity.IsLend);
                    temp_param.Add("@importtype", buyBackBillEntity.ImportType);
                    temp_param.Add("@DiscountMoney", buyBackBillEntity.DiscountMoney);
                    temp_param.Add("@NDiscountMoney", buyBackBillEntity.NDiscountMoney);
                    temp_param.Add("@ServiceDiscountMoney", buyBackBillEntity.ServiceDiscountMoney);
                    temp_param.Add("@NServiceDiscountMoney", buyBackBillEntity.NServiceDiscountMoney);
                    temp_param.Add("@TaxMoney", buyBackBillEntity.TaxMoney);
                    temp_param.Add("@NTaxMoney", buyBackBillEntity.NTaxMoney);
                    temp_param.Add("@PrePriceNum", buyBackBillEntity.PrePriceNum);
                    temp_param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    // Among the parameters above, IfMulAccount is true only when MultAType holds
                    // more than one entry: two related accounts send true, and one or none send
                    // false.
                    DbContext.Execute("Gp_InsertBuyIndex", temp_param, DbContext.Transaction, commandType: CommandType.StoredProcedure);

                    // The output parameter holds either the new BillNumberID or a negative error
                    // code.
                    _returnValue = temp_param.Get<int>("@returnValue");
                }
                catch (SqlException nlssex)
                {
                    // The failure is logged before it is turned into a bill result.
                    this.Logger.Error(nlssex);
                    //自定义错误返回处理
                    if (nlssex.Class == 16 && string.IsNullOrEmpty(nlssex.Message) == false)
                    {
                        // A SqlException of severity class 16 with a message is passed through as
                        // the user-facing text. Other SQL failures get the generic index message.
                        BillHandleResultException.ThrowError(true, nlssex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {  //系统创建数据存储时错误
                    // Any non-SQL failure is logged and reported with the generic index message.
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative return becomes an error that includes the code, for example "… -2".
                if (_returnValue < 0)
                {
                    //默认错误
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", _returnValue));
                }
                // The new ID is written back onto the shared entity. Every later step of SaveCore
                // keys its rows by this value.
                buyBackBillEntity.BillNumberID = _returnValue;
                #endregion
            }
            else
            {
                #region 更新
                // The update path keeps the existing BillNumberID, records the session user as
                // Reviser instead of sending Maker, and reads both @intReturn and @strMsg.
                _returnValue = 0;
                _strMsg = string.Empty;

                try
                {
                    SqlDbParameters temp_param = new SqlDbParameters();
                    temp_param.Add("@BillNumberId", buyBackBillEntity.BillNumberID);
                    temp_param.Add("@BillDate", buyBackBillEntity.BillDate);
                    temp_param.Add("@BillCode", buyBackBillEntity.BillCode);
                    temp_param.Add("@BillType", buyBackBillEntity.BillType);
                    temp_param.Add("@Comment", buyBackBillEntity.Comment);
                    temp_param.Add("@AID", buyBackBillEntity.AID);
                    temp_param.Add("@BID", buyBackBillEntity.BID);
                    temp_param.Add("@EID", buyBackBillEntity.EID);
                    temp_param.Add("@KOutID", buyBackBillEntity.KOutID);
                    temp_param.Add("@DID", buyBackBillEntity.DID);
                    temp_param.Add("@SID", buyBackBillEntity.SID);
                    temp_param.Add("@DealBID", buyBackBillEntity.DealBID);
                    temp_param.Add("@CID", buyBackBillEntity.CID);
                    temp_param.Add("@Rate", buyBackBillEntity.Rate);
                    // The reviser comes from the current session, not from the submitted bill.
                    temp_param.Add("@Reviser", SessionManager.EID);
                    temp_param.Add("@TotalMoney", buyBackBillEntity.TotalMoney);
                    temp_param.Add("@ntotalmoney", buyBackBillEntity.NTotalMoney);
                    temp_param.Add("@TotalInMoney", buyBackBillEntity.TotalInMoney);
                    temp_param.Add("@ntotalinmoney", buyBackBillEntity.NTotalInMoney);
                    temp_param.Add("@IniCompleteTotal", buyBackBillEntity.IniCompleteTotal);
                    temp_param.Add("@IniNCompleteTotal", buyBackBillEntity.IniNCompleteTotal);
                    temp_param.Add("@CompleteTotal", buyBackBillEntity.CompleteTotal);
                    temp_param.Add("@NCompleteTotal", buyBackBillEntity.NCompleteTotal);
                    temp_param.Add("@preferencemoney", buyBackBillEntity.PreferenceMoney);
                    temp_param.Add("@npreferencemoney", buyBackBillEntity.NPreferenceMoney);
                    temp_param.Add("@TotalQty", buyBackBillEntity.TotalQty);
                    temp_param.Add("@Discount", buyBackBillEntity.Discount);
                    temp_param.Add("@Tax", buyBackBillEntity.Tax);
                    temp_param.Add("@Period", buyBackBillEntity.Period);
                    temp_param.Add("@Explain", buyBackBillEntity.Explain);
                    temp_param.Add("@WayBillCode", buyBackBillEntity.WayBillcode);
                    temp_param.Add("@ArticlesNumber", buyBackBillEntity.ArticlesNumber);
                    temp_param.Add("@PackWay", buyBackBillEntity.PackWay);
                    temp_param.Add("@CarrierUnitID", buyBackBillEntity.CarrierUnitID);
                    temp_param.Add("@AlertDay", buyBackBillEntity.AlertDay);
                    temp_param.Add("@IfAudit", buyBackBillEntity.IfAudit);
                    // 新增红冲引用（原单）
                    temp_param.Add("@FromBillNumberID", buyBackBillEntity.FromBillNumberID);
                    temp_param.Add("@FromBillType", buyBackBillEntity.FromBillType);

                    //新增多往来标识
                    temp_param.Add("@IfMulAccount", (buyBackBillEntity.MultAType.Count > 1));
                    temp_param.Add("@isini", buyBackBillEntity.IsIni);
                    temp_param.Add("@ATID", buyBackBillEntity.ATID);
                    temp_param.Add("@ARAPACID", buyBackBillEntity.ARAPACID);
                    temp_param.Add("@DeliveryAddress", buyBackBillEntity.DeliveryAddress);
                    temp_param.Add("@IsLend", buyBackBillEntity.IsLend);
                    temp_param.Add("@importtype", buyBackBillEntity.ImportType);
                    temp_param.Add("@DiscountMoney", buyBackBillEntity.DiscountMoney);
                    temp_param.Add("@NDiscountMoney", buyBackBillEntity.NDiscountMoney);
                    temp_param.Add("@ServiceDiscountMoney", buyBackBillEntity.ServiceDiscountMoney);
                    temp_param.Add("@NServiceDiscountMoney", buyBackBillEntity.NServiceDiscountMoney);
                    temp_param.Add("@TaxMoney", buyBackBillEntity.TaxMoney);
                    temp_param.Add("@NTaxMoney", buyBackBillEntity.NTaxMoney);
                    temp_param.Add("@PrePriceNum", buyBackBillEntity.PrePriceNum);
                    // @intReturn is the only value this code checks after the update.
                    temp_param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    temp_param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateBuyIndex", temp_param, DbContext.Transaction, commandType: CommandType.StoredProcedure);

                    // @strMsg is read here but does not affect the checks below, which look only
                    // at the return code.
                    _returnValue = temp_param.Get<int>("@intReturn");
                    _strMsg = temp_param.Get<string>("@strMsg");
                }
                catch (SqlException nlssex)
                {
                    Logger.Error(nlssex);
                    //自定义错误返回处理
                    if (nlssex.Class == 16 && string.IsNullOrEmpty(nlssex.Message) == false)
                    {
                        BillHandleResultException.ThrowError(true, nlssex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    //系统创建数据存储时错误
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                if (_returnValue < 0)
                {
                    // A return of -1 means the draft is invalid or has been deleted. Any other
                    // negative value falls through to the generic message with its code.
                    BillHandleResultException.ThrowError(_returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");

                    //默认错误
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", _returnValue));
                }
                #endregion
            }
        }

        /// <summary>
        /// 保存单据内容
        /// </summary>
        private void BillDetailDTSave()
        {
            // Each name here becomes a column of the table sent to GP_InsertBuyBackBillDT, in this
            // order. A column added here must also be given a value for each row below, and the
            // same name must be expected by the procedure.
            string[] arrColumns = new string[] { "BillNumberID", "PID", "Remarks", "TeamNo", "ID"
                ,"OldBillID","OldBillNumberID","OldBillType","InputCostPrice","GoodsCostOrder"
                ,"RedWord","GoodsNumber","ProduceDate","ValidDate","IniCompleteQTY","IniCompleteTotal","IniNCompleteTotal"
                ,"CompleteQTY","CompleteTotal","NCompleteTotal","GoodsCostPrice"
                ,"IsInputCostPrice","KID","SID","CostPrice","UID","Qty","Price","NPrice"
                ,"Total","NTotal","Discount","DiscountPrice","NDiscountPrice","DiscountTotal","NDiscountTotal"
                ,"Tax","TaxPrice","NTaxPrice","TaxTotal","NTaxTotal","TaxMoney","NTaxMoney"
                ,"MUID","IsBaseUnitID","MQty","MUnitRate","MUnitMsg","MPrice","NMPrice","MDiscountPrice","NMDiscountPrice","MTaxPrice","NMTaxPrice"
                ,"FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty"
                ,"CargoID","ItemID"
                ,"InvoiceQty","InvoiceFloatQty","InvoiceMoney","NInvoiceMoney","IsGift","PriceStyle","Draft","IsIni","PriceSource","ShowOrder"
                , "IsService"};

            //插入表时明细ID，自定义按顺序聚合后的数字
            int _DTshowOrder = 1;

            // Columns added by name alone are string-typed in DataTable, so each value assigned
            // below is stored in string form.
            DataTable Table = new DataTable();
            List<SerialEntity> serialList = new List<SerialEntity>();

            //有构造的列名暂视作最新数据库中的列名
            foreach (var mCol in arrColumns)
            {
                // All columns are created before any row is built, so every row has the full set.
                Table.Columns.Add(mCol);
            }

            // Each detail line produces one row and, through AppendSerialToTable, its serial
            // entries. A bill with no details sends an empty table.
            foreach (BuyBackBillDetailEntity item in this.buyBackBillEntity.Details)
            {
                // 判断是否是按单退货
                // 原单退退货数量，不能大于原单采购数量
                // 单价比较不做验证
                if (UserConfigSetting.QtyBuyBack)
                {
                    // The returned-quantity limit applies only when QtyBuyBack is on and the line
                    // points at a source bill.
                    if (item.OldBillNumberID > 0)
                    {
                        // The query returns a row only if enough remains on the source line in
                        // both units. For example, with Qty 10 and BackQty 7 only 3 remain, so a
                        // return of 4 finds no row.
                        string sql = @"SELECT ISNULL(Qty,0) AS Qty FROM bill_buybill WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid AND (ISNULL(Qty,0)-ISNULL(BackQty,0))>=@qty AND (ISNULL(FloatQty,0)-ISNULL(BackFloatQty,0))>=@floatqty";
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@qty", item.Qty);
                        parameters.Add("@floatqty", item.FloatQty);
                        parameters.Add("@oldbillnumberid", item.OldBillNumberID);
                        parameters.Add("@oldid", item.OldBillID);

                        // The check reads the source line within the save transaction, so it sees
                        // changes already made in this transaction.
                        var oldSaleQty = DbContext.Query(sql, parameters, DbContext.Transaction).FirstOrDefault();

                        // No matching row means the returned quantity exceeds what remains on the
                        // source purchase line, and the whole save is rejected.
                        BillHandleResultException.ThrowError(oldSaleQty == null, "按单退货的商品数量不能大于原采购入库单的商品数量！");
                    }
                }

                //记录序列号
                BaseUtil.AppendSerialToTable(serialList, item.Serial, item.Remarks1, item.Remarks2, buyBackBillEntity.BillNumberID, _DTshowOrder);

                //构造赋值
                DataRow newRow = Table.NewRow();
                // BillNumberID is already final here, because BillIndexSave runs before this
                // method in SaveCore.
                newRow["BillNumberID"] = buyBackBillEntity.BillNumberID;
                newRow["PID"] = item.PID;
                newRow["Remarks"] = item.Remarks;
                newRow["TeamNo"] = item.TeamNo;
                newRow["ID"] = item.ID;
                newRow["OldBillID"] = item.OldBillID;
                newRow["OldBillNumberID"] = item.OldBillNumberID;
                newRow["OldBillType"] = item.OldBillType;
                newRow["InputCostPrice"] = item.InputCostPrice;
                newRow["GoodsCostOrder"] = item.GoodsCostOrder;
                // RedWord is always written as 0 for these rows.
                newRow["RedWord"] = 0;
                newRow["GoodsNumber"] = item.GoodsNumber;
                newRow["ProduceDate"] = item.ProduceDate;
                newRow["ValidDate"] = item.ValidDate;
                newRow["IniCompleteQTY"] = item.IniCompleteQTY;
                newRow["IniCompleteTotal"] = item.IniCompleteTotal;
                newRow["IniNCompleteTotal"] = item.IniNCompleteTotal;
                newRow["CompleteQTY"] = item.CompleteQTY;
                newRow["CompleteTotal"] = item.CompleteTotal;
                newRow["NCompleteTotal"] = item.NCompleteTotal;
                // The line's own cost price is kept only when Costing is 3, or when Costing is 4
                // and the line's CostingMethod is 3. Every other case stores -1, for example
                // Costing 4 with CostingMethod 1.
                newRow["GoodsCostPrice"] = ((UserConfigSetting.Costing == 3) || (UserConfigSetting.Costing == 4 && item.CostingMethod == 3)) //成本转换单使用
                    ? item.GoodsCostPrice
                    : -1;
                newRow["IsInputCostPrice"] = item.IsInputCostPrice;
                newRow["KID"] = item.KID;
                // The SID comes from the bill header for every row, not from the line.
                newRow["SID"] = this.buyBackBillEntity.SID;
                newRow["CostPrice"] = item.CostPrice;
                newRow["UID"] = item.UID;
                newRow["Qty"] = item.Qty;
                newRow["Price"] = item.Price;
                newRow["NPrice"] = item.NPrice;
                newRow["Total"] = item.Total;
                newRow["NTotal"] = item.NTotal;
                newRow["Discount"] = item.Discount;
                newRow["DiscountPrice"] = item.DiscountPrice;
                newRow["NDiscountPrice"] = item.NDiscountPrice;
                newRow["DiscountTotal"] = item.DiscountTotal;
                newRow["NDiscountTotal"] = item.NDiscountTotal;
                newRow["Tax"] = item.Tax;
                newRow["TaxPrice"] = item.TaxPrice;
                newRow["NTaxPrice"] = item.NTaxPrice;
                newRow["TaxTotal"] = item.TaxTotal;
                newRow["NTaxTotal"] = item.NTaxTotal;
                newRow["TaxMoney"] = item.TaxMoney;
                newRow["NTaxMoney"] = item.NTaxMoney;
                newRow["MUID"] = item.MUID;
                // The row is flagged as base unit when the line's MUID equals its UID.
                newRow["IsBaseUnitID"] = (item.MUID == item.UID ? 1 : 0);
                newRow["MQty"] = item.MQty;
                newRow["MUnitRate"] = item.MUnitRate;
                newRow["MUnitMsg"] = item.MUnitMsg;
                newRow["MPrice"] = item.MPrice;
                newRow["NMPrice"] = item.NMPrice;
                newRow["MDiscountPrice"] = item.MDiscountPrice;
                newRow["NMDiscountPrice"] = item.NMDiscountPrice;
                newRow["MTaxPrice"] = item.MTaxPrice;
                newRow["NMTaxPrice"] = item.NMTaxPrice;
                newRow["FloatUID"] = item.FloatUID;
                newRow["FloatUnitRate"] = item.FloatUnitRate;
                newRow["FloatUnitMsg"] = item.FloatUnitMsg;
                newRow["FloatQty"] = item.FloatQty;
                newRow["CargoID"] = item.CargoID;
                newRow["ItemID"] = item.ItemID;
                newRow["InvoiceQty"] = item.InvoiceQty;
                newRow["InvoiceFloatQty"] = item.InvoiceFloatQty;
                newRow["InvoiceMoney"] = item.InvoiceMoney;
                newRow["NInvoiceMoney"] = item.NInvoiceMoney;
                newRow["IsGift"] = item.IsGift;
                newRow["PriceStyle"] = item.PriceStyle;
                // Detail rows are stored as drafts, matching the Draft flag that the insert path
                // writes on the index row.
                newRow["Draft"] = true;
                newRow["IsIni"] = this.buyBackBillEntity.IsIni;
                newRow["PriceSource"] = item.PriceSource;
                // The post-increment numbers rows 1, 2, 3 in order. The serial entries for a line
                // were appended just above with the same number, before it was incremented.
                newRow["ShowOrder"] = _DTshowOrder++;
                newRow["IsService"] = item.IsService;
                Table.Rows.Add(newRow);
            }

            #region 插入数据库

            //插入明细记录
            try
            {
                SqlDbParameters temp_param = new SqlDbParameters();
                // The whole set of detail rows is passed to the procedure in one call.
                temp_param.Add("@tb", Table);
                // Serial numbers gathered for all lines go in the same call, linked to their rows
                // by the show-order number.
                temp_param.Add("@Serials", serialList.ToDataTable());
                // Runs inside the current transaction, so a failure here also rolls back the index
                // row written earlier.
                DbContext.Execute("GP_InsertBuyBackBillDT", temp_param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException nlssex)
            {
                // Errors are logged and then mapped exactly as in BillIndexSave: a severity-16
                // message is passed through, and anything else gets the generic detail-save
                // message.
                Logger.Error(nlssex);
                //自定义错误返回处理
                if (nlssex.Class == 16 && string.IsNullOrEmpty(nlssex.Message) == false)
                {
                    BillHandleResultException.ThrowError(true, nlssex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建采购退货单明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                //系统创建数据存储时错误
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建采购退货单明细失败，请确认后重试！");
            }

            #endregion 插入数据库
        }
    }
}
