/*
 * Saves, posts and loads combination-item sale return bills through stored procedures, and each
 * save or post runs inside a single transaction. Save and Pass open a context and store it, with
 * the incoming entity, in instance properties. The private helpers take no parameters and read
 * those properties, so they only work after that setup. Saving writes the bill index, then both
 * detail tables, then account, quantity, custom-column and code-seed data. Posting may run that
 * save first, then adds returned quantities to the source sale rows and calls the posting
 * procedure. A BillHandleResultException rolls the work back and is returned as a result; any
 * other exception rolls back and is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain
{
    /// <summary>
    /// 组合品销售退货单领域服务。
    /// </summary>
    public class CombinationSaleBackBillDomainService : ICombinationSaleBackBillDomainService, ITransientDependency
    {

        /// <summary>
        /// Set once by the constructor and read only by LoadBill, which uses it to fill the bill's
        /// account rows from the open context.
        /// </summary>
        MultipleAccountAsBillService multAccountAsBillService;
        /// <summary>
        /// 与数据库的上下文连接。
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 组合品销售退货单实体。
        /// </summary>
        protected CombinationSaleBackBillEntity CombinationSaleBackBillEntity { get; set; }

        /// <summary>
        /// 创建与数据库上下文连接的对象
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 基础业务的方法集合，与其他单据共用。
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 验证单据的方法。
        /// </summary>
        protected ICombinationSaleBackBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志记录方法。
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="dbContextFacotry">与数据库上下文对象连接的对象。</param>
        /// <param name="_multAccountAsBillService">多账户服务。</param>
        public CombinationSaleBackBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            // Only the factory is kept here and no context is opened. Save, Pass, LoadBill and
            // LoadDetail each create their own context when they are called.
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// 保存核心方法，保存单据时调用。
        /// </summary>
        private void SaveCore()
        {
            // A new helper and validator are built on every save because both are constructed from
            // the current DbContext. Save and Pass replace that context on every call, so
            // instances from an earlier call would hold a context that has already been disposed.
            BaseUtil = new BaseDomainService(DbContext);
            // The validator is given both the context and the entity stored by Save or Pass, so
            // the entity must be assigned before SaveCore runs.
            Validator = new CombinationSaleBackBillDomainValidator(DbContext, CombinationSaleBackBillEntity);

            //默认的验证规则
            Validator.ProcessValidation();

            // The index has to be written first. For a new bill, BillIndexSave replaces the
            // BillNumberId of -1 with the id returned by the insert procedure, and every later
            // step, including the detail rows, is keyed by that id.
            BillIndexSave();
            // Writes the combination rows and the single-item rows with two separate procedure
            // calls. Both sets take their BillNumberId from the entity, which the previous step
            // may just have updated.
            BillDetailDTSave();

            // The index already received IfMulAccount as MultAType.Count > 1; this call stores the
            // account rows themselves under the bill id.
            BaseUtil.SaveMultAtype(CombinationSaleBackBillEntity.MultAType, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillType);
            // Runs after the detail rows exist, because it is given only the bill id, the bill
            // type and IsIni rather than the rows.
            BaseUtil.BillDealQTY(CombinationSaleBackBillEntity.IsIni, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillType);
            // Stores the user-defined index and detail values under the bill id. BillType is cast
            // to int here, while the other helpers take it uncast.
            BaseUtil.CustomColumnsSave(CombinationSaleBackBillEntity.BillNumberId, (int)CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.UserDefineIndex, CombinationSaleBackBillEntity.UserDefineDetail);
            // The code seed is recorded at save time only when this setting is the string "0".
            // When it is "2", PassCore records it after a successful post. Any other value records
            // it in neither method of this class.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillDate, CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 过账核心方法。
        /// </summary>
        /// <param name="okResultMsg">判断过账成功时返回的信息。</param>
        private void PassCore(ref string okResultMsg)
        {
            // PassCore builds its own validator and helper, so it does not depend on SaveCore
            // having run. Pass skips SaveCore when both limit settings are off.
            Validator = new CombinationSaleBackBillDomainValidator(DbContext, CombinationSaleBackBillEntity);
            // Posting validation runs before any update below, so source quantities are only
            // touched after it passes.
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(DbContext);

            // Returned quantities are pushed back onto the source sale bill only when the entity
            // is not a draft. These updates share the transaction, so a posting failure further
            // down also undoes them.
            if (!CombinationSaleBackBillEntity.Draft)
            {
                // Each single-item detail that points at a source row (OldBillNumberID not 0) adds
                // its Qty and FloatQty to that row's BackQty and BackFloatQty in
                // Bill_Combin_SaleBillDetail. ISNULL treats a row that has never been returned as
                // 0; for example, BackQty NULL plus Qty 3 stores 3, and a second return of 2 makes
                // it 5.
                foreach (var d in CombinationSaleBackBillEntity.Details)
                {
                    if (d.OldBillNumberID != 0)
                    {
                        // The source row is found by its bill id and row ID together, taken from
                        // OldBillNumberID and OldBillID of the detail.
                        const string updateSql = @"UPDATE Bill_Combin_SaleBillDetail SET BackQty=ISNULL(BackQty,0)+@qty,BackFloatQty=ISNULL(BackFloatQty,0)+@floatqty WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid ";
                        SqlDbParameters updateParameters = new SqlDbParameters();
                        updateParameters.Add("@qty", d.Qty);
                        updateParameters.Add("@floatqty", d.FloatQty);
                        updateParameters.Add("@oldbillnumberid", d.OldBillNumberID);
                        updateParameters.Add("@oldid", d.OldBillID);
                        DbContext.Execute(updateSql, updateParameters, DbContext.Transaction);
                    }
                }
                // The same accumulation is applied to combination rows, against
                // Bill_Combin_SaleBill. Here any non-zero OldBillNumberID qualifies, while the
                // remaining-quantity check in GetBillDetailDT only runs for values greater than 0.
                foreach (var d in CombinationSaleBackBillEntity.DetailsCombination)
                {
                    if (d.OldBillNumberID != 0)
                    {
                        const string updateSql = @"UPDATE Bill_Combin_SaleBill SET BackQty=ISNULL(BackQty,0)+@qty,BackFloatQty=ISNULL(BackFloatQty,0)+@floatqty WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid ";
                        SqlDbParameters updateParameters = new SqlDbParameters();
                        updateParameters.Add("@qty", d.Qty);
                        updateParameters.Add("@floatqty", d.FloatQty);
                        updateParameters.Add("@oldbillnumberid", d.OldBillNumberID);
                        updateParameters.Add("@oldid", d.OldBillID);
                        DbContext.Execute(updateSql, updateParameters, DbContext.Transaction);
                    }
                }
            }

            #region 销售过账

            // state stays 0 unless the procedure sets @intReturn, and only a negative value is
            // treated as a failed post.
            int state = 0;
            string message = string.Empty;
            try
            {
                SqlDbParameters sqlParameters = new SqlDbParameters();
                // The poster recorded by the procedure is the EID of the current session, not the
                // maker or EID stored on the entity.
                sqlParameters.Add("@Poster", SessionManager.EID);
                sqlParameters.Add("@intBillNumberID", CombinationSaleBackBillEntity.BillNumberId);
                sqlParameters.Add("@intBillType", (int)CombinationSaleBackBillEntity.BillType);
                // Both output parameters are read back from the same parameter object after
                // Execute returns.
                sqlParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // Runs as a stored procedure on the open transaction, so its effects commit or
                // roll back together with the index, detail and BackQty writes.
                DbContext.Execute("GP_Post_Sale", sqlParameters, DbContext.Transaction, null, CommandType.StoredProcedure);

                state = sqlParameters.Get<int>("@intReturn");
                message = sqlParameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call or from reading its outputs becomes a
                // BillHandleResultException of type PassProcedureException. Pass then rolls back
                // and returns that exception's result instead of throwing.
                BillHandleResultException.ThrowError(true, ErrorType.PassProcedureException, ex);
            }
            // A negative return fails the post. The procedure's own message is used when it sent
            // one; otherwise a generic text carrying the code is raised. For example, state -3
            // with an empty message gives the text ending in 【-3】.
            if (state < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(message), message);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", state));
            }

            // With the "2" setting, the seed is written only after GP_Post_Sale has reported
            // success.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillDate, CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.BillCode);
            }

            // Bills with a VipId of 0 or less go through DealPromotePrice, and bills with a
            // positive VipId take the VIP branch below instead, so exactly one of the two runs.
            if (CombinationSaleBackBillEntity.VipId <= 0)
            {
                BaseUtil.DealPromotePrice((int)CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillDate, CombinationSaleBackBillEntity.BID, CombinationSaleBackBillEntity.DealBID, CombinationSaleBackBillEntity.KInID, CombinationSaleBackBillEntity.CID, CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.EID);
            }

            //会员积分单据过账处理
            if (CombinationSaleBackBillEntity.VipId > 0)
            {
                // The procedure's message is added to the success text only for VIP bills; for
                // other bills it is not used.
                if (message != "")
                {
                    // A newline separates each added message, so the text Pass returns can span
                    // several lines.
                    okResultMsg = okResultMsg + "\n" + message;
                }
                // CheckVipJF receives the message by reference and can extend the text that Pass
                // appends to its success message.
                BaseUtil.CheckVipJF(CombinationSaleBackBillEntity.VipId, CombinationSaleBackBillEntity.MultAType, ref okResultMsg);
            }
            #endregion
        }

        /// <summary>
        /// 单据过账的实现。
        /// </summary>
        /// <param name="entity">组合品销售退货单实体。</param>
        public BillHandleResult Pass(CombinationSaleBackBillEntity entity)
        {
            // The null check happens before any context is opened, so a null entity never starts a
            // transaction.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // The context is stored in the DbContext property rather than a local because every
            // private helper reads it from there. It is disposed when the using block ends, which
            // leaves the property pointing at a disposed context.
            using (DbContext = DbContextFacotry.Create(""))
            {
                // Every helper passes DbContext.Transaction to its commands, so all writes in this
                // call belong to this one transaction.
                DbContext.BeginTransaction();

                string message = string.Empty;

                // message collects text that PassCore appends for VIP bills; it stays empty for
                // other bills.
                try
                {
                    // The entity is stored before any helper runs, because SaveCore,
                    // BillDetailDTSave and PassCore all read it from this property.
                    this.CombinationSaleBackBillEntity = entity;

                    // When either limit setting is on, the full save (validation, index, details
                    // and the remaining steps) runs before posting.
                    if (LimitSetting.LIMIT_COMBINATION_SALE_BACK_BILL || LimitSetting.LIMIT_COMBINATION_SALE_BACK_MODIFY)
                    {
                        SaveCore();
                    }

                    // This condition is the exact complement of the one above, so exactly one of
                    // the two blocks runs. Here only the detail tables and BillDealQTY are
                    // rewritten, and the index is left as stored.
                    if (!LimitSetting.LIMIT_COMBINATION_SALE_BACK_BILL && !LimitSetting.LIMIT_COMBINATION_SALE_BACK_MODIFY)
                    {
                        // BaseUtil must be created here because BillDetailDTSave calls its
                        // promotion and serial helpers, and SaveCore, which normally creates it,
                        // did not run.
                        BaseUtil = new BaseDomainService(DbContext);

                        // This path relies on BillNumberId already being a stored bill id, because
                        // BillIndexSave does not run here and nothing else assigns one.
                        BillDetailDTSave();
                        BaseUtil.BillDealQTY(CombinationSaleBackBillEntity.IsIni, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillType);
                    }

                    // PassCore runs the posting procedure in the same transaction as the save
                    // steps above.
                    PassCore(ref message);

                    // The commit is reached only when saving and posting both completed without an
                    // exception.
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A business failure is returned as a result object rather than thrown, after
                    // every write in this call, including the BackQty updates, has been rolled
                    // back.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception also rolls back every write, then propagates to the
                    // caller.
                    DbContext.Rollback();

                    throw ex;
                };

                // BillNumberid is read from the entity, so a bill that was new gets the id
                // assigned by BillIndexSave. The code in the message comes from the argument.
                return new BillHandleResult
                {
                    BillNumberid = CombinationSaleBackBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！" + message
                };
            }
        }

        /// <summary>
        /// 单据保存的实现。
        /// </summary>
        /// <param name="entity">组合品销售退货单实体。</param>
        public BillHandleResult Save(CombinationSaleBackBillEntity entity)
        {
            // Same null guard as Pass; nothing is opened for a null entity.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // As in Pass, the context goes into the shared property so that SaveCore and its
            // helpers can use it.
            using (DbContext = DbContextFacotry.Create(""))
            {
                DbContext.BeginTransaction();

                try
                {
                    // The entity must be stored before SaveCore, which reads it through this
                    // property.
                    this.CombinationSaleBackBillEntity = entity;

                    // Saving alone never calls PassCore, so BackQty on the source rows is not
                    // changed and GP_Post_Sale is not called.
                    SaveCore();

                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Validation and procedure failures come back as their result after rollback,
                    // so no part of the bill stays written.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception rolls back and is rethrown to the caller.
                    DbContext.Rollback();

                    throw ex;
                };

                // For a new bill, BillNumberid here is the id written back by BillIndexSave, not
                // the -1 the caller sent.
                return new BillHandleResult
                {
                    BillNumberid = CombinationSaleBackBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = "编号为：" + entity.BillCode + "的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// 完善载入单据。
        /// </summary>
        /// <param name="billNumberID">载入单据的标识。</param>
        public CombinationSaleBackBillEntity LoadBill(long billNumberID)
        {
            // This instance is always replaced by the query result on the next step; it only gives
            // the variable a value.
            CombinationSaleBackBillEntity bill = new CombinationSaleBackBillEntity();
            // LoadBill opens its own local context and never touches the DbContext property, so it
            // can be called independently of Save and Pass. No transaction is used for these
            // reads.
            using (var dbContext = DbContextFacotry.Create(""))
            {
                // Only the first row returned by the index query is used. No row at all raises a
                // MessageException rather than returning null.
                bill = dbContext.Query<CombinationSaleBackBillEntity>("[Web_Stat_SaleBillIndexDraftQuery]", new { billNumberid = billNumberID }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (bill == null)
                {
                    throw new MessageException("单据不存在");
                }
                // The account query is keyed by the loaded index. The bool IfMulAccount is sent as
                // 1 or 0, for example true becomes 1.
                MultipleAccountQueryParams queryParams = new MultipleAccountQueryParams
                {
                    AId = bill.AID,
                    BillnumberId = bill.BillNumberId,
                    BillType = (int)bill.BillType,
                    IfMulAccount = bill.IfMulAccount ? 1 : 0
                };
                // The already open context is passed along, so the account rows are read over the
                // same connection as the index.
                bill.MultAType = multAccountAsBillService.GetAtypeDetails(dbContext, queryParams);

                // Combination rows and single-item rows come from two separate procedures, both
                // keyed by the id the caller passed in.
                bill.DetailsCombination = dbContext.Query<CombinationSaleBackBillDetailCombinationEntity>("[Web_Stat_CombinationBackBillDraftQuery]", new { billnumberid = billNumberID }, null, true, null, CommandType.StoredProcedure).ToList();
                bill.Details = dbContext.Query<CombinationSaleBackBillDetailEntity>("[Web_Stat_CombinationBackBillDetailDraftQuery]", new { billnumberid = billNumberID }, null, true, null, CommandType.StoredProcedure).ToList();
            }

            // An AlertDay of exactly 9999 is returned as null; every other value is kept, so 5
            // stays 5.
            bill.AlertDay = bill.AlertDay == 9999 ? null : bill.AlertDay;

            return bill;
        }

        /// <summary>
        /// 载入单品。
        /// </summary>
        /// <param name="ids">载入单品的标识。</param>
        public List<CombinationSaleBackBillDetailEntity> LoadDetail(string ids)
        {
            // The empty list is always replaced by the query result below.
            var detail = new List<CombinationSaleBackBillDetailEntity>();

            using (var context = DbContextFacotry.Create(""))
            {
                // ids is passed unchanged as a single string parameter; this method does not split
                // or check it.
                detail = context.Query<CombinationSaleBackBillDetailEntity>("[Web_Stat_CombinationBillDetailQuery]", new { ids }, null, true, null, CommandType.StoredProcedure).ToList();
            }

            return detail;

        }

        /// <summary>
        /// 保存单据索引数据。
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 takes the insert path, and any other value is treated as an
            // existing index to update.
            if (CombinationSaleBackBillEntity.BillNumberId == -1)
            {
                int state = 0;
                try
                {
                    SqlDbParameters dynamicParameters = new SqlDbParameters();
                    dynamicParameters.Add("@BillDate", CombinationSaleBackBillEntity.BillDate);
                    dynamicParameters.Add("@BillCode", CombinationSaleBackBillEntity.BillCode);
                    dynamicParameters.Add("@BillType", CombinationSaleBackBillEntity.BillType);
                    dynamicParameters.Add("@Comment", CombinationSaleBackBillEntity.Comment);
                    dynamicParameters.Add("@AID", CombinationSaleBackBillEntity.AID);
                    dynamicParameters.Add("@BID", CombinationSaleBackBillEntity.BID);
                    dynamicParameters.Add("@EID", CombinationSaleBackBillEntity.EID);
                    dynamicParameters.Add("@KInID", CombinationSaleBackBillEntity.KInID);
                    dynamicParameters.Add("@DID", CombinationSaleBackBillEntity.DID);
                    dynamicParameters.Add("@SID", CombinationSaleBackBillEntity.SID);
                    dynamicParameters.Add("@DealBID", CombinationSaleBackBillEntity.DealBID);
                    dynamicParameters.Add("@CID", CombinationSaleBackBillEntity.CID);
                    dynamicParameters.Add("@Rate", CombinationSaleBackBillEntity.Rate);
                    dynamicParameters.Add("@Maker", CombinationSaleBackBillEntity.Maker);
                    dynamicParameters.Add("@TotalMoney", CombinationSaleBackBillEntity.TotalMoney);
                    dynamicParameters.Add("@ntotalmoney", CombinationSaleBackBillEntity.NTotalMoney);
                    dynamicParameters.Add("@TotalInMoney", CombinationSaleBackBillEntity.TotalInMoney);
                    dynamicParameters.Add("@ntotalinmoney", CombinationSaleBackBillEntity.NTotalInMoney);
                    dynamicParameters.Add("@IniCompleteTotal", CombinationSaleBackBillEntity.IniCompleteTotal);
                    dynamicParameters.Add("@IniNCompleteTotal", CombinationSaleBackBillEntity.IniNCompleteTotal);
                    dynamicParameters.Add("@CompleteTotal", CombinationSaleBackBillEntity.CompleteTotal);
                    dynamicParameters.Add("@NCompleteTotal", CombinationSaleBackBillEntity.NCompleteTotal);
                    dynamicParameters.Add("@preferencemoney", CombinationSaleBackBillEntity.PreferenceMoney);
                    dynamicParameters.Add("@npreferencemoney", CombinationSaleBackBillEntity.NPreferenceMoney);
                    dynamicParameters.Add("@TotalQty", CombinationSaleBackBillEntity.TotalQty);
                    dynamicParameters.Add("@Discount", CombinationSaleBackBillEntity.Discount);
                    dynamicParameters.Add("@Tax", CombinationSaleBackBillEntity.Tax);
                    dynamicParameters.Add("@Period", CombinationSaleBackBillEntity.Period);
                    dynamicParameters.Add("@Explain", CombinationSaleBackBillEntity.Explain);
                    // The index is always inserted as a draft, whatever the entity's Draft value.
                    dynamicParameters.Add("@Draft", true);
                    dynamicParameters.Add("@WayBillCode", CombinationSaleBackBillEntity.WayBillcode);
                    dynamicParameters.Add("@ArticlesNumber", CombinationSaleBackBillEntity.ArticlesNumber);
                    dynamicParameters.Add("@PackWay", CombinationSaleBackBillEntity.PackWay);
                    dynamicParameters.Add("@CarrierUnitID", CombinationSaleBackBillEntity.CarrierUnitID);
                    dynamicParameters.Add("@AlertDay", CombinationSaleBackBillEntity.AlertDay);
                    dynamicParameters.Add("@IfAudit", CombinationSaleBackBillEntity.IfAudit);
                    dynamicParameters.Add("@VipCardID", CombinationSaleBackBillEntity.VipId);
                    dynamicParameters.Add("@FromBillNumberID", CombinationSaleBackBillEntity.FromBillNumberID);
                    dynamicParameters.Add("@FromBillType", CombinationSaleBackBillEntity.FromBillType);
                    // IfMulAccount is derived rather than taken from the entity: it is true only
                    // with two or more account rows, so a single row gives false. MultAType must
                    // not be null here.
                    dynamicParameters.Add("@IfMulAccount", CombinationSaleBackBillEntity.MultAType.Count > 1);
                    dynamicParameters.Add("@isini", CombinationSaleBackBillEntity.IsIni);
                    dynamicParameters.Add("@SettleStyle", CombinationSaleBackBillEntity.SettleStyle);
                    dynamicParameters.Add("@SettleState", CombinationSaleBackBillEntity.SettleState);
                    dynamicParameters.Add("@ARAPACID", CombinationSaleBackBillEntity.ARAPACID);
                    dynamicParameters.Add("@ATID", CombinationSaleBackBillEntity.Atid);
                    dynamicParameters.Add("@DeliveryAddress", CombinationSaleBackBillEntity.DeliveryAddress);
                    dynamicParameters.Add("@importtype", CombinationSaleBackBillEntity.ImportType);
                    dynamicParameters.Add("@DiscountMoney", CombinationSaleBackBillEntity.DiscountMoney);
                    dynamicParameters.Add("@NDiscountMoney", CombinationSaleBackBillEntity.NDiscountMoney);
                    dynamicParameters.Add("@ServiceDiscountMoney", CombinationSaleBackBillEntity.ServiceDiscountMoney);
                    dynamicParameters.Add("@NServiceDiscountMoney", CombinationSaleBackBillEntity.NServiceDiscountMoney);
                    dynamicParameters.Add("@TaxMoney", CombinationSaleBackBillEntity.TaxMoney);
                    dynamicParameters.Add("@NTaxMoney", CombinationSaleBackBillEntity.NTaxMoney);
                    dynamicParameters.Add("@PrePriceNum", CombinationSaleBackBillEntity.PrePriceNum);
                    // The single output parameter carries both outcomes: a negative value is an
                    // error code, and any other value is the new bill id.
                    dynamicParameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    DbContext.Execute("Gp_InsertSaleIndex", dynamicParameters, DbContext.Transaction, null, CommandType.StoredProcedure);
                    // The output value is only read when Execute returned without throwing.
                    state = dynamicParameters.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // The original exception is only logged; the caller receives a generic
                    // index-creation message.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // For example, a return of -2 fails with text ending in "-2", while 1050 becomes
                // the bill's id.
                if (state < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", state));
                }

                // Writing the id back is what lets the detail, account, quantity, custom-column
                // and seed steps key their rows to the new bill.
                CombinationSaleBackBillEntity.BillNumberId = state;
            }
            else
            {
                // The update path leaves BillNumberId unchanged, and its procedure reports a
                // status and a message separately.
                int state = 0;
                string message = string.Empty;

                try
                {
                    SqlDbParameters dynamicParameters = new SqlDbParameters();
                    dynamicParameters.Add("@BillNumberId", CombinationSaleBackBillEntity.BillNumberId);
                    dynamicParameters.Add("@BillDate", CombinationSaleBackBillEntity.BillDate);
                    dynamicParameters.Add("@BillCode", CombinationSaleBackBillEntity.BillCode);
                    dynamicParameters.Add("@BillType", CombinationSaleBackBillEntity.BillType);
                    dynamicParameters.Add("@Comment", CombinationSaleBackBillEntity.Comment);
                    dynamicParameters.Add("@AID", CombinationSaleBackBillEntity.AID);
                    dynamicParameters.Add("@BID", CombinationSaleBackBillEntity.BID);
                    dynamicParameters.Add("@EID", CombinationSaleBackBillEntity.EID);
                    dynamicParameters.Add("@KInID", CombinationSaleBackBillEntity.KInID);
                    dynamicParameters.Add("@DID", CombinationSaleBackBillEntity.DID);
                    dynamicParameters.Add("@SID", CombinationSaleBackBillEntity.SID);
                    dynamicParameters.Add("@DealBID", CombinationSaleBackBillEntity.DealBID);
                    dynamicParameters.Add("@CID", CombinationSaleBackBillEntity.CID);
                    dynamicParameters.Add("@Rate", CombinationSaleBackBillEntity.Rate);
                    // The update records the current session's EID as reviser and, unlike the
                    // insert, sends no Maker and no Draft value.
                    dynamicParameters.Add("@Reviser", SessionManager.EID);
                    dynamicParameters.Add("@TotalMoney", CombinationSaleBackBillEntity.TotalMoney);
                    dynamicParameters.Add("@ntotalmoney", CombinationSaleBackBillEntity.NTotalMoney);
                    dynamicParameters.Add("@TotalInMoney", CombinationSaleBackBillEntity.TotalInMoney);
                    dynamicParameters.Add("@ntotalinmoney", CombinationSaleBackBillEntity.NTotalInMoney);
                    dynamicParameters.Add("@IniCompleteTotal", CombinationSaleBackBillEntity.IniCompleteTotal);
                    dynamicParameters.Add("@IniNCompleteTotal", CombinationSaleBackBillEntity.IniNCompleteTotal);
                    dynamicParameters.Add("@CompleteTotal", CombinationSaleBackBillEntity.CompleteTotal);
                    dynamicParameters.Add("@NCompleteTotal", CombinationSaleBackBillEntity.NCompleteTotal);
                    dynamicParameters.Add("@preferencemoney", CombinationSaleBackBillEntity.PreferenceMoney);
                    dynamicParameters.Add("@npreferencemoney", CombinationSaleBackBillEntity.NPreferenceMoney);
                    dynamicParameters.Add("@TotalQty", CombinationSaleBackBillEntity.TotalQty);
                    dynamicParameters.Add("@Discount", CombinationSaleBackBillEntity.Discount);
                    dynamicParameters.Add("@Tax", CombinationSaleBackBillEntity.Tax);
                    dynamicParameters.Add("@Period", CombinationSaleBackBillEntity.Period);
                    dynamicParameters.Add("@Explain", CombinationSaleBackBillEntity.Explain);
                    dynamicParameters.Add("@WayBillCode", CombinationSaleBackBillEntity.WayBillcode);
                    dynamicParameters.Add("@ArticlesNumber", CombinationSaleBackBillEntity.ArticlesNumber);
                    dynamicParameters.Add("@PackWay", CombinationSaleBackBillEntity.PackWay);
                    dynamicParameters.Add("@CarrierUnitID", CombinationSaleBackBillEntity.CarrierUnitID);
                    dynamicParameters.Add("@AlertDay", CombinationSaleBackBillEntity.AlertDay);
                    dynamicParameters.Add("@IfAudit", CombinationSaleBackBillEntity.IfAudit);
                    dynamicParameters.Add("@VipCardID", CombinationSaleBackBillEntity.VipId);
                    dynamicParameters.Add("@FromBillNumberID", CombinationSaleBackBillEntity.FromBillNumberID);
                    dynamicParameters.Add("@FromBillType", CombinationSaleBackBillEntity.FromBillType);
                    dynamicParameters.Add("@IfMulAccount", CombinationSaleBackBillEntity.MultAType.Count > 1);
                    dynamicParameters.Add("@isini", CombinationSaleBackBillEntity.IsIni);
                    dynamicParameters.Add("@SettleStyle", CombinationSaleBackBillEntity.SettleStyle);
                    dynamicParameters.Add("@SettleState", CombinationSaleBackBillEntity.SettleState);
                    dynamicParameters.Add("@ARAPACID", CombinationSaleBackBillEntity.ARAPACID);
                    dynamicParameters.Add("@ATID", CombinationSaleBackBillEntity.Atid);
                    dynamicParameters.Add("@DeliveryAddress", CombinationSaleBackBillEntity.DeliveryAddress);
                    dynamicParameters.Add("@importtype", CombinationSaleBackBillEntity.ImportType);
                    dynamicParameters.Add("@DiscountMoney", CombinationSaleBackBillEntity.DiscountMoney);
                    dynamicParameters.Add("@NDiscountMoney", CombinationSaleBackBillEntity.NDiscountMoney);
                    dynamicParameters.Add("@ServiceDiscountMoney", CombinationSaleBackBillEntity.ServiceDiscountMoney);
                    dynamicParameters.Add("@NServiceDiscountMoney", CombinationSaleBackBillEntity.NServiceDiscountMoney);
                    dynamicParameters.Add("@TaxMoney", CombinationSaleBackBillEntity.TaxMoney);
                    dynamicParameters.Add("@NTaxMoney", CombinationSaleBackBillEntity.NTaxMoney);
                    dynamicParameters.Add("@PrePriceNum", CombinationSaleBackBillEntity.PrePriceNum);
                    dynamicParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    // @strMsg is sent as an empty string and replaced by whatever text the
                    // procedure returns.
                    dynamicParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    DbContext.Execute("Gp_UpdateSaleIndex", dynamicParameters, DbContext.Transaction, null, CommandType.StoredProcedure);
                    state = dynamicParameters.Get<int>("@intReturn");
                    message = dynamicParameters.Get<string>("@strMsg");
                }
                catch (Exception ex)
                {
                    // As on insert, the exception detail goes only to the log and the caller
                    // receives a generic update message.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // Unlike the insert path, no generic text is raised here; the only error text
                // comes from @strMsg.
                if (state < 0)
                {
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(message), message);
                }
            }
        }

        /// <summary>
        /// 保存单据明细数据。
        /// </summary>
        private void BillDetailDTSave()
        {
            // Every exception raised inside, whatever its type, including one from the quantity
            // checks in GetBillDetailDT, is logged and replaced by one generic detail-creation
            // error.
            try
            {
                // GetBillDetailDT fills this list as a side effect while it builds the rows.
                List<PromotionEntity> promotionDt = new List<PromotionEntity>();
                // true selects the combination rows (DetailsCombination), without serials.
                DataTable billDetailDt = GetBillDetailDT(true, CombinationSaleBackBillEntity, promotionDt);
                SqlDbParameters sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@details", billDetailDt);
                // The promotion list is converted with ToDataTable after the rows are built, so it
                // holds every promotion appended during the loop.
                sqlParameters.Add("@promotions", promotionDt.ToDataTable());

                // Combination rows are inserted before the single-item rows.
                DbContext.Execute("Gp_InsertCombinationSaleBackBillDT", sqlParameters, DbContext.Transaction, null, CommandType.StoredProcedure);


                // Fresh lists are used so that the second table's promotions do not include rows
                // already sent with the first.
                List<SerialEntity> serialDt = new List<SerialEntity>();
                promotionDt = new List<PromotionEntity>();

                // false selects the single-item rows (Details), and only this call passes a serial
                // list.
                DataTable billDetailCombinationDT = GetBillDetailDT(false, CombinationSaleBackBillEntity, promotionDt, serialDt);

                sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@details", billDetailCombinationDT);
                sqlParameters.Add("@Serials", serialDt.ToDataTable());
                sqlParameters.Add("@promotions", promotionDt.ToDataTable());

                // Sends the single-item rows together with their serials and promotions in one
                // procedure call.
                DbContext.Execute("Gp_InsertCombinationSaleBackBillDetailDT", sqlParameters, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取单据明细数据。
        /// </summary>
        private DataTable GetBillDetailDT(bool iscombination, CombinationSaleBackBillEntity bill, List<PromotionEntity> promotionDt, List<SerialEntity> serialDt = null)
        {
            // The two column lists differ: only the single-item set has GoodsNumber, ProduceDate,
            // ValidDate, FromCombinePID, Draft and IsIni, and the two sets put OldBillID and
            // RedWord in a different order. The table's columns follow the order of the names in
            // the selected list.
            string[] detailColumns;
            if (iscombination)
            {
                detailColumns = new string[]
                {
                   "BillNumberId","PID","Remarks","TeamNo","ID","RedWord","OldBillID","OldBillNumberID","OldBillType",
                   "CostPrice","InputCostPrice","GoodsCostOrder","GoodsCostPrice", "IsInputCostPrice","IniCompleteQTY","IniCompleteTotal","IniNCompleteTotal",
                   "CompleteQTY","CompleteTotal","NCompleteTotal","KID","SID","FromBillNumberID","FromBillID","FromBillType",
                   "UID","Qty","Price","NPrice","Total","NTotal","Discount","DiscountPrice","NDiscountPrice",
                   "DiscountTotal","NDiscountTotal","Tax","TaxPrice","NTaxPrice","TaxTotal",
                   "NTaxTotal","TaxMoney","NTaxMoney","MUID","IsBaseUnitID","MQty","MUnitRate","MUnitMsg","MPrice","NMPrice","MDiscountPrice",
                   "NMDiscountPrice","MTaxPrice","NMTaxPrice","FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","CargoID",
                   "ItemID","InvoiceQty","InvoiceMoney","NInvoiceMoney","IsGift","ReferCostPrice","PriceStyle","PriceSource","IfPromotion","FromCombineIndex","ShowOrder","IsService"
                };
            }
            else
            {
                detailColumns = new string[]
               {
                   "BillNumberID","PID","Remarks","TeamNo","ID","OldBillID","OldBillNumberID","OldBillType","RedWord",
                   "CostPrice","InputCostPrice","GoodsCostOrder","GoodsNumber","ProduceDate","ValidDate","GoodsCostPrice", "IsInputCostPrice","IniCompleteQTY","IniCompleteTotal","IniNCompleteTotal",
                   "CompleteQTY","CompleteTotal","NCompleteTotal","KID","SID","FromBillNumberID","FromBillID","FromBillType",
                   "UID","Qty","Price","NPrice","Total","NTotal","Discount","DiscountPrice","NDiscountPrice",
                   "DiscountTotal","NDiscountTotal","Tax","TaxPrice","NTaxPrice","TaxTotal",
                   "NTaxTotal","TaxMoney","NTaxMoney","MUID","IsBaseUnitID","MQty","MUnitRate","MUnitMsg","MPrice","NMPrice","MDiscountPrice",
                   "NMDiscountPrice","MTaxPrice","NMTaxPrice","FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","CargoID",
                   "ItemID","InvoiceQty","InvoiceMoney","NInvoiceMoney","IsGift","ReferCostPrice","PriceStyle","IfPromotion",
                   "FromCombinePID","FromCombineIndex","ShowOrder","Draft","IsIni","PriceSource","IsService"
               };
            }



            // Columns are added without a type, so DataTable gives each one the default string
            // type and every assigned value is stored as a string.
            DataTable result = new DataTable();

            foreach (string columnName in detailColumns)
            {
                result.Columns.Add(columnName);
            }

            // showOrder starts at 1 and is shared by rows, promotions and serials. Each detail's
            // promotions and serials receive the same number as its row, so for example the second
            // detail's promotions and row both get 2.
            int showOrder = 1;

            //组合品明细商品
            if (iscombination)
            {
                foreach (var detail in bill.DetailsCombination)
                {
                    // With QtySaleBack on, the query returns a row only if the source row's
                    // remaining quantity (Qty minus BackQty, with nulls as 0) covers this detail's
                    // Qty and the same holds for FloatQty. For example, source Qty 10 with BackQty
                    // 7 allows a return of up to 3, and a return of 4 finds no row.
                    if (UserConfigSetting.QtySaleBack && detail.OldBillNumberID>0) {
                        const string qtysql = @"SELECT ISNULL(Qty,0) AS Qty FROM Bill_Combin_SaleBill WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid AND (ISNULL(Qty,0)-ISNULL(BackQty,0))>=@qty AND (ISNULL(FloatQty,0)-ISNULL(BackFloatQty,0))>=@floatqty"; 
                                                SqlDbParameters updateParameters = new SqlDbParameters();
                                                updateParameters.Add("@qty", detail.Qty);
                                                updateParameters.Add("@floatqty", detail.FloatQty);
                                                updateParameters.Add("@oldbillnumberid", detail.OldBillNumberID);
                                                updateParameters.Add("@oldid", detail.OldBillID);
                        // The check reads inside the open transaction, before PassCore adds this
                        // return to BackQty.
                        var q = DbContext.Query(qtysql, updateParameters, DbContext.Transaction).FirstOrDefault();
                        // No matching row means the return exceeds what remains on the source row,
                        // and the bill is rejected.
                        BillHandleResultException.ThrowError(q == null, "按单退货的商品数量不能大于原组合品销售出库单的商品数量！");
                    }

                    //处理促销部分
                    BaseUtil.AppendPromotionToTable(promotionDt, detail.PromotionIDs, bill.BillNumberId, showOrder);

                    // Rows are added in detail order, so ShowOrder follows the order of
                    // DetailsCombination.
                    DataRow row = result.NewRow();

                    // Reads the id from the bill, so for a new bill this is the id just assigned
                    // by BillIndexSave.
                    row["BillNumberId"] = bill.BillNumberId;
                    row["PID"] = detail.PID;
                    row["Remarks"] = detail.Remarks;
                    row["TeamNo"] = detail.TeamNo;
                    row["ID"] = detail.ID;
                    row["RedWord"] = detail.RedWord;
                    row["OldBillID"] = detail.OldBillID;
                    row["OldBillNumberID"] = detail.OldBillNumberID;
                    row["OldBillType"] = detail.OldBillType;
                    row["CostPrice"] = detail.CostPrice;
                    row["InputCostPrice"] = detail.InputCostPrice;
                    row["GoodsCostOrder"] = detail.GoodsCostOrder;
                    row["GoodsCostPrice"] = detail.GoodsCostPrice;
                    row["IsInputCostPrice"] = detail.IsInputCostPrice;
                    row["IniCompleteQTY"] = detail.IniCompleteQTY;
                    row["IniCompleteTotal"] = detail.IniCompleteTotal;
                    row["IniNCompleteTotal"] = detail.IniNCompleteTotal;
                    row["CompleteQTY"] = detail.CompleteQTY;
                    row["CompleteTotal"] = detail.CompleteTotal;
                    row["NCompleteTotal"] = detail.NCompleteTotal;
                    row["KID"] = detail.KID;
                    // SID comes from the bill header, so every row gets the same value whatever
                    // the detail holds.
                    row["SID"] = bill.SID;
                    row["FromBillNumberID"] = detail.FromBillNumberID;
                    row["FromBillID"] = detail.FromBillID;
                    row["FromBillType"] = detail.FromBillType;
                    row["UID"] = detail.UID;
                    row["Qty"] = detail.Qty;
                    row["Price"] = detail.Price;
                    row["NPrice"] = detail.NPrice;
                    row["Total"] = detail.Total;
                    row["NTotal"] = detail.NTotal;
                    row["Discount"] = detail.Discount;
                    row["DiscountPrice"] = detail.DiscountPrice;
                    row["NDiscountPrice"] = detail.NDiscountPrice;
                    row["DiscountTotal"] = detail.DiscountTotal;
                    row["NDiscountTotal"] = detail.NDiscountTotal;
                    row["Tax"] = detail.Tax;
                    row["TaxPrice"] = detail.TaxPrice;
                    row["NTaxPrice"] = detail.NTaxPrice;
                    row["TaxTotal"] = detail.TaxTotal;
                    row["NTaxTotal"] = detail.NTaxTotal;
                    row["TaxMoney"] = detail.TaxMoney;
                    row["NTaxMoney"] = detail.NTaxMoney;
                    row["MUID"] = detail.MUID;
                    // IsBaseUnitID is derived rather than copied: true when MUID equals UID, for
                    // example 4 and 4, and false for 4 and 7.
                    row["IsBaseUnitID"] = detail.MUID == detail.UID;
                    row["MQty"] = detail.MQty;
                    row["MUnitRate"] = detail.MUnitRate;
                    row["MUnitMsg"] = detail.MUnitMsg;
                    row["MPrice"] = detail.MPrice;
                    row["NMPrice"] = detail.NMPrice;
                    row["MDiscountPrice"] = detail.MDiscountPrice;
                    row["NMDiscountPrice"] = detail.NMDiscountPrice;
                    row["MTaxPrice"] = detail.MTaxPrice;
                    row["NMTaxPrice"] = detail.NMTaxPrice;
                    row["FloatUID"] = detail.FloatUID;
                    row["FloatUnitRate"] = detail.FloatUnitRate;
                    row["FloatUnitMsg"] = detail.FloatUnitMsg;
                    row["FloatQty"] = detail.FloatQty;
                    row["CargoID"] = detail.CargoID;
                    row["ItemID"] = detail.ItemID;
                    row["InvoiceQty"] = detail.InvoiceQty;
                    row["InvoiceMoney"] = detail.InvoiceMoney;
                    row["NInvoiceMoney"] = detail.NInvoiceMoney;
                    row["IsGift"] = detail.IsGift;
                    row["ReferCostPrice"] = detail.ReferCostPrice;
                    row["PriceStyle"] = detail.PriceStyle;
                    row["PriceSource"] = detail.PriceSource;
                    row["IfPromotion"] = detail.IfPromotion;
                    row["FromCombineIndex"] = detail.FromCombineIndex;
                    // The post-increment gives this row the current number and advances it for the
                    // next detail's promotions, serials and row.
                    row["ShowOrder"] = showOrder++;
                    row["IsService"] = detail.IsService;
                    result.Rows.Add(row);
                }
            }
            else
            {
                //单品明细商品
                foreach (var detail in bill.Details)
                {
                    // The same remaining-quantity check is run for single-item rows, against
                    // Bill_Combin_SaleBillDetail.
                    if (UserConfigSetting.QtySaleBack && detail.OldBillNumberID>0) {
                        const string qtysql = @"SELECT ISNULL(Qty,0) AS Qty FROM Bill_Combin_SaleBillDetail WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid AND (ISNULL(Qty,0)-ISNULL(BackQty,0))>=@qty AND (ISNULL(FloatQty,0)-ISNULL(BackFloatQty,0))>=@floatqty"; 
                                                SqlDbParameters updateParameters = new SqlDbParameters();
                                                updateParameters.Add("@qty", detail.Qty);
                                                updateParameters.Add("@floatqty", detail.FloatQty);
                                                updateParameters.Add("@oldbillnumberid", detail.OldBillNumberID);
                                                updateParameters.Add("@oldid", detail.OldBillID);
                        var q = DbContext.Query(qtysql, updateParameters, DbContext.Transaction).FirstOrDefault();
                        BillHandleResultException.ThrowError(q == null, "按单退货的商品数量不能大于原组合品销售出库单的商品数量！");
                    }
                    //处理序列号部分
                    if (serialDt != null)
                    {
                        // Serials are only appended when a list was passed, which happens only for
                        // the single-item call from BillDetailDTSave.
                        BaseUtil.AppendSerialToTable(serialDt, detail.Serial, detail.Remarks1, detail.Remarks2, bill.BillNumberId, showOrder);
                    }
                    //处理促销部分
                    BaseUtil.AppendPromotionToTable(promotionDt, detail.PromotionIDs, bill.BillNumberId, showOrder);

                    DataRow row = result.NewRow();

                    // The key column here is spelled BillNumberID, while the combination set
                    // spells it BillNumberId.
                    row["BillNumberID"] = bill.BillNumberId;
                    row["PID"] = detail.PID;
                    row["Remarks"] = detail.Remarks;
                    row["TeamNo"] = detail.TeamNo;
                    row["ID"] = detail.ID;
                    row["OldBillID"] = detail.OldBillID;
                    row["OldBillNumberID"] = detail.OldBillNumberID;
                    row["OldBillType"] = detail.OldBillType;
                    row["RedWord"] = detail.RedWord;
                    row["CostPrice"] = detail.CostPrice;
                    row["InputCostPrice"] = detail.InputCostPrice;
                    row["GoodsCostOrder"] = detail.GoodsCostOrder;
                    row["GoodsNumber"] = detail.GoodsNumber;
                    row["ProduceDate"] = detail.ProduceDate;
                    row["ValidDate"] = detail.ValidDate;
                    row["GoodsCostPrice"] = detail.GoodsCostPrice;
                    row["IsInputCostPrice"] = detail.IsInputCostPrice;
                    row["IniCompleteQTY"] = detail.IniCompleteQTY;
                    row["IniCompleteTotal"] = detail.IniCompleteTotal;
                    row["IniNCompleteTotal"] = detail.IniNCompleteTotal;
                    row["CompleteQTY"] = detail.CompleteQTY;
                    row["CompleteTotal"] = detail.CompleteTotal;
                    row["NCompleteTotal"] = detail.NCompleteTotal;
                    row["KID"] = detail.KID;
                    // As for combination rows, SID is taken from the bill header rather than the
                    // detail.
                    row["SID"] = bill.SID;
                    row["FromBillNumberID"] = detail.FromBillNumberID;
                    row["FromBillID"] = detail.FromBillID;
                    row["FromBillType"] = detail.FromBillType;
                    row["UID"] = detail.UID;
                    row["Qty"] = detail.Qty;
                    row["Price"] = detail.Price;
                    row["NPrice"] = detail.NPrice;
                    row["Total"] = detail.Total;
                    row["NTotal"] = detail.NTotal;
                    row["Discount"] = detail.Discount;
                    row["DiscountPrice"] = detail.DiscountPrice;
                    row["NDiscountPrice"] = detail.NDiscountPrice;
                    row["DiscountTotal"] = detail.DiscountTotal;
                    row["NDiscountTotal"] = detail.NDiscountTotal;
                    row["Tax"] = detail.Tax;
                    row["TaxPrice"] = detail.TaxPrice;
                    row["NTaxPrice"] = detail.NTaxPrice;
                    row["TaxTotal"] = detail.TaxTotal;
                    row["NTaxTotal"] = detail.NTaxTotal;
                    row["TaxMoney"] = detail.TaxMoney;
                    row["NTaxMoney"] = detail.NTaxMoney;
                    row["MUID"] = detail.MUID;
                    // Derived the same way as for combination rows: true only when MUID equals
                    // UID.
                    row["IsBaseUnitID"] = detail.MUID == detail.UID;
                    row["MQty"] = detail.MQty;
                    row["MUnitRate"] = detail.MUnitRate;
                    row["MUnitMsg"] = detail.MUnitMsg;
                    row["MPrice"] = detail.MPrice;
                    row["NMPrice"] = detail.NMPrice;
                    row["MDiscountPrice"] = detail.MDiscountPrice;
                    row["NMDiscountPrice"] = detail.NMDiscountPrice;
                    row["MTaxPrice"] = detail.MTaxPrice;
                    row["NMTaxPrice"] = detail.NMTaxPrice;
                    row["FloatUID"] = detail.FloatUID;
                    row["FloatUnitRate"] = detail.FloatUnitRate;
                    row["FloatUnitMsg"] = detail.FloatUnitMsg;
                    row["FloatQty"] = detail.FloatQty;
                    row["CargoID"] =detail.CargoID;
                    row["ItemID"] = detail.ItemID;
                    row["InvoiceQty"] = detail.InvoiceQty;
                    row["InvoiceMoney"] = detail.InvoiceMoney;
                    row["NInvoiceMoney"] = detail.NInvoiceMoney;
                    row["IsGift"] = detail.IsGift;
                    row["ReferCostPrice"] = detail.ReferCostPrice;
                    row["PriceStyle"] = detail.PriceStyle;
                    row["IfPromotion"] = detail.IfPromotion;
                    row["FromCombinePID"] = detail.FromCombinePID;
                    row["FromCombineIndex"] = detail.FromCombineIndex;
                    // Shares the counter with the serial and promotion rows appended above for
                    // this detail.
                    row["ShowOrder"] = showOrder++;
                    // Draft and IsIni are taken per detail and exist only in the single-item
                    // column set.
                    row["Draft"] = detail.Draft;
                    row["IsIni"] = detail.IsIni;
                    row["PriceSource"] = detail.PriceSource;
                    row["IsService"] = detail.IsService;

                    result.Rows.Add(row);
                }
            }

            // The caller sends this table directly as the @details parameter of its insert
            // procedure.
            return result;
        }
    }
}
