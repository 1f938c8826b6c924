/*
 * Handle is the only entry point. It reads the audit status in a short-lived context of its own
 * and refuses bills under audit, as well as passed bills that are not being posted. It then opens
 * a second context and runs the index write, the audit verdict and the optional post inside one
 * transaction. A BillHandleResultException is rolled back and returned as the result; any other
 * exception is rolled back and rethrown. Every message goes through Result, which prefixes the
 * bill code.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Common.Domain
{
    /// <summary>
    /// Save and post of the stock bills whose entity is the stock index alone (lend, lend-back,
    /// borrow, borrow-back, stock allot, estimated stock-in and stock-out), as the other stock bills
    /// run them: the bill's audit state first, then its index through Gp_InsertStockIndex or
    /// Gp_UpdateStockIndex in one transaction, the audit scheme's verdict, and posting through
    /// GP_Post_Stock; the procedures take the bill type.
    /// </summary>
    public static class StockIndexBill
    {
        /// <summary>
        /// Saves the bill, and posts it when pass is set.
        /// </summary>
        public static BillHandleResult Handle(IDbContextFactory factory, StocksModules_IndexBaseModel entity, bool pass)
        {
            // A null entity throws before any database work is done.
            if (entity == null)
                throw new NullReferenceException("entity");
            // The audit provider is resolved from the container on every call and is used both
            // outside and inside the transaction.
            var auditing = IocInstance.Resolve<IBillAuditingProvider>();
            IfAuditStatus ifAudit;
            // The status is read in its own context, which is closed before the transaction's
            // context opens.
            using (var dbContext = factory.Create())
            {
                ifAudit = auditing.QueryBillStatus(dbContext, new QueryBillStatusDto { BillnumberID = entity.BillNumberID, BillType = entity.BillType });
            }
            // An Auditing or WaitAudit bill returns an error result with no further database work.
            if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                return Result(entity, MsgType.WithError, "目前正在审核，不允许此操作！");
            // a passed bill may still be posted, not saved again
            if (ifAudit == IfAuditStatus.AuditedPass && !pass)
                return Result(entity, MsgType.WithError, "已经审核通过，不允许此操作！");

            using (var dbContext = factory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    // TurnDown and NoNeedAudit are written back as OriginalDraft, while
                    // OriginalDraft and AuditedPass are kept, so a turned-down bill that is saved
                    // again goes back through Verify below.
                    IndexSave(dbContext, entity, ifAudit == IfAuditStatus.TurnDown || ifAudit == IfAuditStatus.NoNeedAudit ? IfAuditStatus.OriginalDraft : ifAudit);
                    // Only an AuditedPass bill skips the audit scheme, and it reaches this point
                    // only with pass set, so it goes straight to posting.
                    if (ifAudit != IfAuditStatus.AuditedPass)
                    {
                        var verify = auditing.Verify(new AuditingReasonParams { BillNumberId = entity.BillNumberID, BillType = entity.BillType, Maker = entity.Maker, SID = entity.SID, DID = entity.DID });
                        // Throwing here sends control to the catch below, which rolls back the
                        // index write and returns verify.Msg as the result.
                        if (verify.Result(AuditingResult.Error))
                            throw new BillHandleResultException(Result(entity, MsgType.WithError, verify.Msg));
                        // When a confirmation is needed, the saved index is committed and the
                        // method returns without posting even if pass is set, and the status is
                        // not changed to NoNeedAudit; the caller receives verify.Msg in MetaData.
                        if (verify.Result(AuditingResult.WithAuditConfirm))
                        {
                            dbContext.Commit();
                            var confirm = Result(entity, MsgType.WithAuditConfirm, "保存成功！");
                            confirm.State = BillHandleState.Success;
                            confirm.MetaData = verify.Msg;
                            return confirm;
                        }
                        // Otherwise the bill needs no audit, and that status is written in the
                        // same transaction as the index.
                        auditing.UpdateBillIfAudit(dbContext, new BillAuditUpdateDto { BillnumberID = entity.BillNumberID, BillType = entity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit });
                    }
                    // Post shares the transaction, so a posting failure also undoes the index save
                    // and the status change.
                    if (pass)
                        Post(dbContext, entity);
                    dbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    dbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    dbContext.Rollback();
                    throw;
                }
            }
            return Result(entity, MsgType.WithOk, pass ? "过账成功！" : "保存成功！");
        }

        private static BillHandleResult Result(StocksModules_IndexBaseModel entity, MsgType type, string message)
        {
            // Every message is the fixed prefix followed by the bill code and the given text, and
            // it carries the bill's current BillNumberID.
            return new BillHandleResult { BillNumberid = entity.BillNumberID, Type = type, Message = $"编号为：{entity.BillCode}的单据{message}" };
        }

        /// <summary>
        /// -1 marks a bill never saved: its index is inserted and the id returned becomes its
        /// BillNumberID; any other id updates its index.
        /// </summary>
        private static void IndexSave(IDbContext dbContext, StocksModules_IndexBaseModel entity, IfAuditStatus ifAudit)
        {
            // For example, a bill with BillNumberID -1 is inserted and gets a new id, while a bill
            // with 57 has index 57 updated.
            var isNew = entity.BillNumberID == -1;
            var parameters = new SqlDbParameters();
            if (!isNew)
                parameters.Add("@BillNumberId", entity.BillNumberID);
            parameters.Add("@BillDate", entity.BillDate);
            parameters.Add("@BillCode", entity.BillCode);
            parameters.Add("@BillType", entity.BillType);
            parameters.Add("@EID", entity.EID);
            parameters.Add("@DID", entity.DID);
            parameters.Add("@SID", entity.SID);
            // An insert records the entity's Maker, while an update records the session's EID as
            // reviser.
            parameters.Add(isNew ? "@Maker" : "@Reviser", isNew ? entity.Maker : SessionManager.EID);
            parameters.Add("@Explain", entity.Explain);
            parameters.Add("@Comment", entity.Comment);
            parameters.Add("@IfAudit", ifAudit);
            if (isNew)
            {
                // the index is written as a draft; only GP_Post_Stock posts it
                parameters.Add("@Draft", true);
                // The insert procedure returns the new index id here; a negative id throws, and
                // Handle rolls back.
                parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                dbContext.Execute("Gp_InsertStockIndex", parameters, dbContext.Transaction, commandType: CommandType.StoredProcedure);
                var id = parameters.Get<int>("@returnValue");
                BillHandleResultException.ThrowError(id < 0, $"创建单据索引失败，请确认后重试！ {id}");
                // The id is written back before commit, so Verify and Post use it; after a
                // rollback the entity still holds it.
                entity.BillNumberID = id;
                return;
            }
            parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
            dbContext.Execute("Gp_UpdateStockIndex", parameters, dbContext.Transaction, commandType: CommandType.StoredProcedure);
            var outData = parameters.Get<int>("@intReturn");
            // -1 is tested first so that it gets its own message; any other negative code reports
            // the procedure's @strMsg.
            BillHandleResultException.ThrowError(outData == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
            BillHandleResultException.ThrowError(outData < 0, $"更新单据索引失败，请确认后重试！ {parameters.Get<string>("@strMsg")}");
        }

        private static void Post(IDbContext dbContext, StocksModules_IndexBaseModel entity)
        {
            var parameters = new SqlDbParameters();
            // The poster is the session's EID, not the bill's maker.
            parameters.Add("@Poster", SessionManager.EID);
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", (int)entity.BillType);
            parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
            dbContext.Execute("GP_Post_Stock", parameters, dbContext.Transaction, commandType: CommandType.StoredProcedure);
            var outData = parameters.Get<int>("@intReturn");
            var message = parameters.Get<string>("@strMsg");
            // A negative code with a message reports that message; a negative code without one
            // reports the code itself; zero or above counts as success.
            BillHandleResultException.ThrowError(outData < 0 && !string.IsNullOrEmpty(message), message);
            BillHandleResultException.ThrowError(outData < 0, $"单据过账失败，请确认后重试！【{outData}】");
        }
    }
}
