/*
 * Saves, posts and loads combination sale-return bills, and builds the detail tables that the save
 * procedures receive. Save and Pass each open a context from the factory into the shared
 * IDbContext property, begin one transaction, and store the entity in a property. SaveCore then
 * validates the bill, writes its index and detail rows, and records accounts, quantities and
 * custom columns. Pass may run all or part of that save, then PassCore adds the returned amounts
 * to the source sale rows and calls the posting procedure. A BillHandleResultException rolls back
 * and becomes the returned result; any other exception rolls back and propagates. The private
 * helpers read IDbContext, CombinationSaleBackBillEntity and BaseUtil, so they only work after
 * Save or Pass has set them.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Validation;
using TelriDor.Web.FrameWorks;

#endregion

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain {
    /// <summary>
    ///   (SessionManager:用户管理)
    /// </summary>
    public class CombinationSaleBackBillDomainService : ICombinationSaleBackBillDomainService, ITransientDependency {
        /// <summary>
        /// Assigned by Save and Pass from a new context inside a using block, so it is usable only
        /// during those calls. Every private helper executes against it and its Transaction;
        /// LoadBill and LoadDetail use their own local contexts instead.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Defaults to IocInstance.Log. BillIndexSave and BillDetailDTSave use it to record the
        /// underlying exception before replacing it with a user-facing BillHandleResultException.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Only LoadBill uses it, to fill the bill's MultAType list from the same context the index
        /// was read with.
        /// </summary>
        private readonly MultipleAccountAsBillService multAccountAsBillService;
                /// <summary>
        ///   初始化组合品退货单domainservice(DbContextFactoryInstance:数据库访问实体工厂实例)
        /// </summary>
        public CombinationSaleBackBillDomainService(IDbContextFactory dbContextFacotry,
            MultipleAccountAsBillService _multAccountAsBillService) {
            this.DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// Each public method calls Create on this factory, so every Save, Pass, LoadBill or
        /// LoadDetail call works on its own connection.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Set at the start of Save and Pass. BillIndexSave writes a new BillNumberId back into it,
        /// and every later step reads that id from here.
        /// </summary>
        protected CombinationSaleBackBillEntity CombinationSaleBackBillEntity { get; set; }

        /// <summary>
        /// Built over the current IDbContext in SaveCore, PassCore and Pass's reduced-save branch.
        /// It must be rebuilt for each new context, because it holds the context it was constructed
        /// with.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Rebuilt in SaveCore and PassCore over the current context and entity, so a validator
        /// never outlives the transaction it checked.
        /// </summary>
        protected ICombinationSaleBackBillDomainValidator Validator { get; set; }

        /// <summary>
        /// The order matters. Validation runs before any write. BillIndexSave must come before the
        /// detail save, because for a new bill (BillNumberId -1) it assigns the real id. The detail
        /// rows, account rows, quantity handling, custom columns and seed all key on that id.
        /// </summary>
        private void SaveCore() {
            this.BaseUtil = new BaseDomainService(this.IDbContext);

            this.Validator = new CombinationSaleBackBillDomainValidator(this.IDbContext, this.CombinationSaleBackBillEntity);
            // Runs the save-time checks against the entity before anything is written, so a
            // rejected bill leaves no partial rows in the transaction.
            this.Validator.ProcessValidation(true, false);

            // Inserts or updates the index row; for a new bill this replaces BillNumberId with the
            // id the procedure returned.
            this.BillIndexSave();

            // Writes the combination rows first and then the component rows, both tagged with the
            // id set above.
            this.BillDetailDTSave();

            // Stores the bill's account split under the bill number and type; BillIndexSave has
            // already flagged the index as multi-account when MultAType holds more than one entry.
            this.BaseUtil.SaveMultAtype(this.CombinationSaleBackBillEntity.MultAType, this.CombinationSaleBackBillEntity.BillNumberId,
                this.CombinationSaleBackBillEntity.BillType);

            // Quantity handling for the saved bill, passing the IsIni flag along with the number
            // and type.
            this.BaseUtil.BillDealQTY(this.CombinationSaleBackBillEntity.IsIni, this.CombinationSaleBackBillEntity.BillNumberId, this.CombinationSaleBackBillEntity.BillType);

            // The bill type is cast to int here, while other BaseUtil calls receive the enum value
            // directly.
            this.BaseUtil.CustomColumnsSave(this.CombinationSaleBackBillEntity.BillNumberId,
                (int)this.CombinationSaleBackBillEntity.BillType, this.CombinationSaleBackBillEntity.UserDefineIndex,
                this.CombinationSaleBackBillEntity.UserDefineDetail);

            // With BillCodeCreateTime "0" the bill-code seed is recorded at save time. PassCore
            // records it for "2", and this file records it for no other value.
            if (Config.UserConfigSetting.BillCodeCreateTime == "0") {
                this.BaseUtil.SaveSeed(this.CombinationSaleBackBillEntity.BillNumberId, this.CombinationSaleBackBillEntity.BillDate,
                    this.CombinationSaleBackBillEntity.BillType, this.CombinationSaleBackBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Performs the posting steps inside the caller's transaction. It validates for posting,
        /// and for a non-draft bill adds each linked return quantity to the original sale rows. It
        /// then runs GP_Post_Sale and, on success, handles the seed, promotion prices or the VIP
        /// check. Messages meant for the caller are appended to okResultMsg.
        /// </summary>
        private void PassCore(ref string okResultMsg) {
            //审核处理

            this.Validator = new CombinationSaleBackBillDomainValidator(this.IDbContext, this.CombinationSaleBackBillEntity);
            // Posting has its own validation, separate from the save-time checks in SaveCore.
            this.Validator.PassProcessValidation();

            //审核处理
            this.BaseUtil = new BaseDomainService(this.IDbContext);

            // The source sale rows are only updated when the entity is not a draft; draft bills
            // post without changing returned quantities.
            if (!this.CombinationSaleBackBillEntity.Draft) {
                // Component rows with OldBillNumberID 0 are not linked to an earlier sale and are
                // skipped. For a linked row with Qty 3 and BackQty NULL, BackQty becomes 3, and a
                // later return of 2 makes it 5.
                foreach (var item in this.CombinationSaleBackBillEntity.Details) {
                    if (item.OldBillNumberID != 0) {
                        // ISNULL treats a never-returned row as 0, so the first return sets the
                        // column instead of leaving it NULL.
                        const string sql = @"UPDATE Bill_Combin_SaleBillDetail SET BackQty=ISNULL(BackQty,0)+@qty,BackFloatQty=ISNULL(BackFloatQty,0)+@floatqty WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid ";
                        var parameters = new SqlDbParameters().Add("@qty", item.Qty).Add("@floatqty", item.FloatQty)
                            .Add("@oldbillnumberid", item.OldBillNumberID).Add("@oldid", item.OldBillID);
                        // Runs inside the shared transaction, so if posting fails below, these
                        // increments are rolled back with everything else.
                        IDbContext.Execute(sql, parameters, IDbContext.Transaction);
                    }
                }
                // Same increment for combination rows, applied to Bill_Combin_SaleBill instead of
                // the detail table, and again only for rows linked to an earlier bill.
                foreach (var item in this.CombinationSaleBackBillEntity.DetailsCombination) {
                    if (item.OldBillNumberID != 0) {
                        const string sql = @"UPDATE Bill_Combin_SaleBill SET BackQty=ISNULL(BackQty,0)+@qty,BackFloatQty=ISNULL(BackFloatQty,0)+@floatqty WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid ";
                        var parameters = new SqlDbParameters().Add("@qty", item.Qty).Add("@floatqty", item.FloatQty)
                            .Add("@oldbillnumberid", item.OldBillNumberID).Add("@oldid", item.OldBillID);
                        IDbContext.Execute(sql, parameters, IDbContext.Transaction);
                    }
                }
            }

            // Defaults used when reading the procedure's outputs; only a negative result counts as
            // failure below.
            var result = 0;
            var strMsg = string.Empty;
            try {
                // The poster is the current session's EID. @intReturn and @strMsg are output
                // parameters read back after execution.
                var parameters = new SqlDbParameters().Add("@Poster", SessionManager.EID)
                    .Add("@intBillNumberID", this.CombinationSaleBackBillEntity.BillNumberId)
                    .Add("@intBillType", (int)this.CombinationSaleBackBillEntity.BillType).Add("@intReturn", 0,
                        DbType.Int32, ParameterDirection.Output).Add("@strMsg", string.Empty,
                            DbType.String, ParameterDirection.Output);
                // Posting is done by the GP_Post_Sale stored procedure inside the same transaction
                // as the save steps.
                IDbContext.Execute("GP_Post_Sale", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);

                // Outputs are only available after Execute returns, so they are read here.
                result = parameters.Get<int>("@intReturn");
                strMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex) {
                // An exception from the procedure is wrapped with ErrorType.PassError so it
                // surfaces as a posting error.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // A negative result is a failure. The first call reports the procedure's own message
            // when it gave one; otherwise the second reports the code, e.g. -3 gives
            // "单据过账失败，请确认后重试！【-3】".
            if (result < 0) {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", result));
            }

            // Counterpart of the "0" check in SaveCore: with BillCodeCreateTime "2" the seed is
            // recorded only once posting has succeeded.
            if (Config.UserConfigSetting.BillCodeCreateTime == "2") {
                this.BaseUtil.SaveSeed(this.CombinationSaleBackBillEntity.BillNumberId, this.CombinationSaleBackBillEntity.BillDate,
                    this.CombinationSaleBackBillEntity.BillType, this.CombinationSaleBackBillEntity.BillCode);
            }

            // Bills without a positive VipId, including 0, get DealPromotePrice with the bill's
            // parties and date. VIP bills take the branch below instead, so exactly one of the two
            // runs.
            if (!(this.CombinationSaleBackBillEntity.VipId > 0)) {
                this.BaseUtil.DealPromotePrice((int)this.CombinationSaleBackBillEntity.BillType,
                    this.CombinationSaleBackBillEntity.BillNumberId, this.CombinationSaleBackBillEntity.BillDate,
                    this.CombinationSaleBackBillEntity.BID, this.CombinationSaleBackBillEntity.DealBID,
                    this.CombinationSaleBackBillEntity.KInID, this.CombinationSaleBackBillEntity.CID,
                    this.CombinationSaleBackBillEntity.SID, this.CombinationSaleBackBillEntity.EID);
            }

            // For VIP bills the procedure's message is appended on a new line to okResultMsg, and
            // CheckVipJF may add its own text through the same ref string.
            if (this.CombinationSaleBackBillEntity.VipId > 0) {
                if (strMsg != "") okResultMsg += "\n" + strMsg;
                this.BaseUtil.CheckVipJF(this.CombinationSaleBackBillEntity.VipId, this.CombinationSaleBackBillEntity.MultAType, ref okResultMsg);
            }
        }

        /// <summary>
        ///   (BillHandleResult:单据过程结果)
        /// </summary>
        /// <param name="entity"> 组合品退货单实体对象 </param>
        public BillHandleResult Pass(CombinationSaleBackBillEntity entity) {
            // Rejects a null entity before any context or transaction is opened.
            if (entity == null) {
                throw new NullReferenceException("entity");
            }

            
            // The new context is assigned to the shared property so every helper uses it; it is
            // disposed when this block ends, after commit or rollback.
            using (IDbContext = this.DbContextFacotry.Create()) {
            // One transaction covers both the save steps and the posting, so a posting failure
            // also undoes the save.
            IDbContext.BeginTransaction();
            var okResultMsg = string.Empty;
            try {
                this.CombinationSaleBackBillEntity = entity;

                // With either limit setting on, the bill gets the full SaveCore: validation, index
                // write, details, accounts, quantities, custom columns and seed.
                if (Config.LimitSetting.LIMIT_COMBINATION_SALE_BACK_BILL || Config.LimitSetting.LIMIT_COMBINATION_SALE_BACK_MODIFY) {
                    this.SaveCore();
                }

                // With both settings off, the index, accounts, custom columns and save-time
                // validation are not written. Only the detail rows and quantity handling are
                // redone, so the entity must already carry the BillNumberId of an existing bill.
                if (!Config.LimitSetting.LIMIT_COMBINATION_SALE_BACK_BILL && !Config.LimitSetting.LIMIT_COMBINATION_SALE_BACK_MODIFY) {
                    // BaseUtil must be created here because SaveCore, which normally builds it,
                    // did not run, and GetBillDetailDT uses it.
                    this.BaseUtil = new BaseDomainService(this.IDbContext);

                    this.BillDetailDTSave();

                    this.BaseUtil.BillDealQTY(this.CombinationSaleBackBillEntity.IsIni, this.CombinationSaleBackBillEntity.BillNumberId, this.CombinationSaleBackBillEntity.BillType);

                }

                // Posting runs after either save path, against the same transaction and
                // BaseUtil-related state.
                this.PassCore(ref okResultMsg);

                //12.数据提交
                IDbContext.Commit();
            }
            catch (BillHandleResultException ex) {
                // Failures raised as BillHandleResultException roll back and are returned as a
                // result object rather than thrown to the caller.
                IDbContext.Rollback();
                return ex.HandleResult;
            }
            catch (Exception ex) {
                IDbContext.Rollback();
                // Any other exception rolls the transaction back and then propagates.
                throw ex;
            }

            // The success text includes okResultMsg, which is non-empty only when PassCore
            // appended procedure or VIP messages.
            return new BillHandleResult {
                BillNumberid = this.CombinationSaleBackBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = "编号为：" + entity.BillCode + "的单据过账成功！" + okResultMsg
            };
            }
        }

        /// <summary>
        /// 新增或修改保存
        /// </summary>
        /// <param name="entity">组合品退货单实体对象</param>
        public BillHandleResult Save(CombinationSaleBackBillEntity entity) {
            // Rejects a null entity before a context is created.
            if (entity == null) {
                throw new NullReferenceException("entity");
            }

           // Save runs only SaveCore in its own transaction; nothing is posted.
           using (IDbContext = this.DbContextFacotry.Create()) {
            IDbContext.BeginTransaction();

            try {
                this.CombinationSaleBackBillEntity = entity;

                // For a new bill this assigns BillNumberId, which is what the success result below
                // returns.
                this.SaveCore();

                // Commit only after every SaveCore step has completed, so index and details are
                // stored together or not at all.
                IDbContext.Commit();
            }
            catch (BillHandleResultException ex) {
                // Validation or procedure failures come back as the exception's HandleResult after
                // the rollback.
                IDbContext.Rollback();
                return ex.HandleResult;
            }
            catch (Exception ex) {
                IDbContext.Rollback();
                throw ex;
            }

            // BillNumberid carries the id assigned or kept by BillIndexSave, so the caller can
            // reload the bill with LoadBill.
            return new BillHandleResult {
                BillNumberid = this.CombinationSaleBackBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = "编号为：" + entity.BillCode + "的单据保存成功！"
            };
           }
        }

        /// <summary>
        /// 单据查询对象
        /// </summary>
        public CombinationSaleBackBillEntity LoadBill(long billNumberID) {
           // Replaced by the queried index row below; LoadBill either returns that row or throws.
           var entity = new CombinationSaleBackBillEntity();
            using (var context = DbContextFacotry.Create()) {
                var parameters = new SqlDbParameters().Add("@billNumberID", billNumberID);
                // Reads the index row through a stored procedure, using the anonymous object's
                // billNumberID as the parameter, and keeps the first row only.
                var combinationSaleBackBill = context.Query<CombinationSaleBackBillEntity>("[Web_Stat_SaleBillIndexDraftQuery]", new {billNumberID}, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // A missing bill throws MessageException instead of returning null.
                if (combinationSaleBackBill == null) throw new MessageException("单据不存在");
                //查询多账户使用的账户以及金额
                var getAtypeParams = new MultipleAccountQueryParams() {
                    AId = combinationSaleBackBill.AID,
                    BillnumberId = combinationSaleBackBill.BillNumberId,
                    BillType = (int)combinationSaleBackBill.BillType,
                    IfMulAccount = combinationSaleBackBill.IfMulAccount ? 1 : 0
                };
                // Account details are read with the same context, using the bill's AID, number,
                // type, and IfMulAccount converted from bool to 1 or 0.
                combinationSaleBackBill.MultAType = multAccountAsBillService.GetAtypeDetails(context, getAtypeParams);
                entity = combinationSaleBackBill;

                // Combination rows go to DetailsCombination and component rows to Details,
                // matching the two tables that GetBillDetailDT builds when saving.
                var detailsCombination = context.Query<CombinationSaleBackBillDetailCombinationEntity>(@"[Web_Stat_CombinationBackBillDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                entity.DetailsCombination = detailsCombination;
                //获取单据详细商品信息
                var details = context.Query<CombinationSaleBackBillDetailEntity>(@"[Web_Stat_CombinationBackBillDetailDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                entity.Details = details;
            }

            // A stored AlertDay of 9999 is returned as null; every other value, including null,
            // passes through unchanged.
            entity.AlertDay = (entity.AlertDay == 9999) ? null : entity.AlertDay;

            return entity;
        }

		/// <summary>
		/// Passes ids to the stored procedure as one string, so its format is whatever
		/// Web_Stat_CombinationBillDetailQuery parses. The result is the procedure's rows, or an
		/// empty list if there are none.
		/// </summary>
		public List<CombinationSaleBackBillDetailEntity> LoadDetail(string ids) {
            List<CombinationSaleBackBillDetailEntity> entityList = new List<CombinationSaleBackBillDetailEntity>();

            using (var context = DbContextFacotry.Create()) {
                entityList = context.Query<CombinationSaleBackBillDetailEntity>("[Web_Stat_CombinationBillDetailQuery]", new { ids }, commandType: CommandType.StoredProcedure).ToList();
            }

            return entityList;
        }

        #region 私有方法和共享方法

        /// <summary>
        ///   创建或更新组合品退货单索引表
        /// </summary>
        private void BillIndexSave() {
            // BillNumberId -1 marks a bill not yet stored: it is inserted through
            // Gp_InsertSaleIndex. Any other value updates the existing index row through
            // Gp_UpdateSaleIndex.
            if (this.CombinationSaleBackBillEntity.BillNumberId == -1) {
                //创建单据索引
                var returnValue = 0;
                try {
                    // Draft is always sent as true on insert. IfMulAccount is true only when
                    // MultAType has more than one entry, e.g. two accounts give true and one gives
                    // false, so MultAType must not be null.
                    var parameters = new SqlDbParameters().Add("@BillDate", this.CombinationSaleBackBillEntity.BillDate).Add("@BillCode", this.CombinationSaleBackBillEntity.BillCode)
                            .Add("@BillType", this.CombinationSaleBackBillEntity.BillType)
                            .Add("@Comment", this.CombinationSaleBackBillEntity.Comment)
                            .Add("@AID", this.CombinationSaleBackBillEntity.AID).Add("@BID", this.CombinationSaleBackBillEntity.BID)
                            .Add("@EID", this.CombinationSaleBackBillEntity.EID).Add("@KInID", this.CombinationSaleBackBillEntity.KInID)
                            .Add("@DID", this.CombinationSaleBackBillEntity.DID).Add("@SID", this.CombinationSaleBackBillEntity.SID)
                            .Add("@DealBID", this.CombinationSaleBackBillEntity.DealBID).Add("@CID", this.CombinationSaleBackBillEntity.CID)
                            .Add("@Rate", this.CombinationSaleBackBillEntity.Rate).Add("@Maker", this.CombinationSaleBackBillEntity.Maker)
                            .Add("@TotalMoney", this.CombinationSaleBackBillEntity.TotalMoney).Add("@ntotalmoney", this.CombinationSaleBackBillEntity.NTotalMoney)
                            .Add("@TotalInMoney", this.CombinationSaleBackBillEntity.TotalInMoney).Add("@ntotalinmoney", this.CombinationSaleBackBillEntity.NTotalInMoney)
                            .Add("@IniCompleteTotal", this.CombinationSaleBackBillEntity.IniCompleteTotal).Add("@IniNCompleteTotal", this.CombinationSaleBackBillEntity.IniNCompleteTotal)
                            .Add("@CompleteTotal", this.CombinationSaleBackBillEntity.CompleteTotal).Add("@NCompleteTotal", this.CombinationSaleBackBillEntity.NCompleteTotal)
                            .Add("@preferencemoney", this.CombinationSaleBackBillEntity.PreferenceMoney).Add("@npreferencemoney", this.CombinationSaleBackBillEntity.NPreferenceMoney)
                            .Add("@TotalQty", this.CombinationSaleBackBillEntity.TotalQty)
                            .Add("@Discount", this.CombinationSaleBackBillEntity.Discount).Add("@Tax", this.CombinationSaleBackBillEntity.Tax)
                            .Add("@Period", this.CombinationSaleBackBillEntity.Period).Add("@Explain", this.CombinationSaleBackBillEntity.Explain)
                            .Add("@Draft", true).Add("@WayBillCode", this.CombinationSaleBackBillEntity.WayBillcode)
                            .Add("@ArticlesNumber", this.CombinationSaleBackBillEntity.ArticlesNumber).Add("@PackWay", this.CombinationSaleBackBillEntity.PackWay)
                            .Add("@CarrierUnitID", this.CombinationSaleBackBillEntity.CarrierUnitID).Add("@AlertDay", this.CombinationSaleBackBillEntity.AlertDay)
                            .Add("@IfAudit", this.CombinationSaleBackBillEntity.IfAudit).Add("@VipCardID", this.CombinationSaleBackBillEntity.VipId)
                            .Add("@FromBillNumberID", this.CombinationSaleBackBillEntity.FromBillNumberID)
                            .Add("@FromBillType", this.CombinationSaleBackBillEntity.FromBillType)
                            .Add("@IfMulAccount", this.CombinationSaleBackBillEntity.MultAType.Count > 1)
                            .Add("@isini", this.CombinationSaleBackBillEntity.IsIni)
                            .Add("@SettleStyle", this.CombinationSaleBackBillEntity.SettleStyle).Add("@SettleState", this.CombinationSaleBackBillEntity.SettleState)
                            .Add("@ARAPACID", this.CombinationSaleBackBillEntity.ARAPACID)
                            .Add("@ATID", this.CombinationSaleBackBillEntity.Atid)
                            .Add("@DeliveryAddress", this.CombinationSaleBackBillEntity.DeliveryAddress).Add("@importtype", this.CombinationSaleBackBillEntity.ImportType)
                            .Add("@DiscountMoney", this.CombinationSaleBackBillEntity.DiscountMoney)
                            .Add("@NDiscountMoney", this.CombinationSaleBackBillEntity.NDiscountMoney)
                            .Add("@ServiceDiscountMoney", this.CombinationSaleBackBillEntity.ServiceDiscountMoney)
                            .Add("@NServiceDiscountMoney", this.CombinationSaleBackBillEntity.NServiceDiscountMoney)
                            .Add("@TaxMoney", this.CombinationSaleBackBillEntity.TaxMoney)
                            .Add("@NTaxMoney", this.CombinationSaleBackBillEntity.NTaxMoney).Add("@PrePriceNum", this.CombinationSaleBackBillEntity.PrePriceNum)
                            .Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertSaleIndex", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    // The new bill number is returned through the @returnValue output, readable
                    // only after Execute.
                    returnValue = parameters.Get<int>("@returnValue");
                }
                catch (Exception ex) {
                    // The exception is logged, and the caller sees only the generic index-creation
                    // message.
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative return is reported with its code, e.g. -1 gives "创建单据索引失败，请确认后重试！
                // -1".
                if (returnValue < 0) {
                    BillHandleResultException.ThrowError(
                        true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }

                // From here on, every step that reads BillNumberId (details, accounts, seed, the
                // result message) uses the new id.
                this.CombinationSaleBackBillEntity.BillNumberId = returnValue;
            }
            else {
                //更新单据索引
                var returnValue = 0;
                var strMsg = string.Empty;
                try {
                    // Unlike the insert, the update sends the current session's EID as Reviser
                    // instead of Maker, sends no Draft flag, and returns a message alongside the
                    // code.
                    var parameters = new SqlDbParameters().Add("@BillNumberId", this.CombinationSaleBackBillEntity.BillNumberId)
                            .Add("@BillDate", this.CombinationSaleBackBillEntity.BillDate).Add("@BillCode", this.CombinationSaleBackBillEntity.BillCode)
                            .Add("@BillType", this.CombinationSaleBackBillEntity.BillType)
                            .Add("@Comment", this.CombinationSaleBackBillEntity.Comment)
                            .Add("@AID", this.CombinationSaleBackBillEntity.AID).Add("@BID", this.CombinationSaleBackBillEntity.BID)
                            .Add("@EID", this.CombinationSaleBackBillEntity.EID).Add("@KInID", this.CombinationSaleBackBillEntity.KInID)
                            .Add("@DID", this.CombinationSaleBackBillEntity.DID).Add("@SID", this.CombinationSaleBackBillEntity.SID)
                            .Add("@DealBID", this.CombinationSaleBackBillEntity.DealBID).Add("@CID", this.CombinationSaleBackBillEntity.CID)
                            .Add("@Rate", this.CombinationSaleBackBillEntity.Rate).Add("@Reviser", SessionManager.EID)
                            .Add("@TotalMoney", this.CombinationSaleBackBillEntity.TotalMoney).Add("@ntotalmoney", this.CombinationSaleBackBillEntity.NTotalMoney)
                            .Add("@TotalInMoney", this.CombinationSaleBackBillEntity.TotalInMoney).Add("@ntotalinmoney", this.CombinationSaleBackBillEntity.NTotalInMoney)
                            .Add("@IniCompleteTotal", this.CombinationSaleBackBillEntity.IniCompleteTotal).Add("@IniNCompleteTotal", this.CombinationSaleBackBillEntity.IniNCompleteTotal)
                            .Add("@CompleteTotal", this.CombinationSaleBackBillEntity.CompleteTotal).Add("@NCompleteTotal", this.CombinationSaleBackBillEntity.NCompleteTotal)
                            .Add("@preferencemoney", this.CombinationSaleBackBillEntity.PreferenceMoney).Add("@npreferencemoney", this.CombinationSaleBackBillEntity.NPreferenceMoney)
                            .Add("@TotalQty", this.CombinationSaleBackBillEntity.TotalQty)
                            .Add("@Discount", this.CombinationSaleBackBillEntity.Discount).Add("@Tax", this.CombinationSaleBackBillEntity.Tax)
                            .Add("@Period", this.CombinationSaleBackBillEntity.Period).Add("@Explain", this.CombinationSaleBackBillEntity.Explain)
                            .Add("@WayBillCode", this.CombinationSaleBackBillEntity.WayBillcode)
                            .Add("@ArticlesNumber", this.CombinationSaleBackBillEntity.ArticlesNumber).Add("@PackWay", this.CombinationSaleBackBillEntity.PackWay)
                            .Add("@CarrierUnitID", this.CombinationSaleBackBillEntity.CarrierUnitID).Add("@AlertDay", this.CombinationSaleBackBillEntity.AlertDay)
                            .Add("@IfAudit", this.CombinationSaleBackBillEntity.IfAudit).Add("@VipCardID", this.CombinationSaleBackBillEntity.VipId)
                            .Add("@FromBillNumberID", this.CombinationSaleBackBillEntity.FromBillNumberID)
                            .Add("@FromBillType", this.CombinationSaleBackBillEntity.FromBillType)
                            .Add("@IfMulAccount", this.CombinationSaleBackBillEntity.MultAType.Count > 1)
                            .Add("@isini", this.CombinationSaleBackBillEntity.IsIni)
                            .Add("@SettleStyle", this.CombinationSaleBackBillEntity.SettleStyle).Add("@SettleState", this.CombinationSaleBackBillEntity.SettleState)
                            .Add("@ARAPACID", this.CombinationSaleBackBillEntity.ARAPACID)
                            .Add("@ATID", this.CombinationSaleBackBillEntity.Atid)
                            .Add("@DeliveryAddress", this.CombinationSaleBackBillEntity.DeliveryAddress).Add("@importtype", this.CombinationSaleBackBillEntity.ImportType)
                            .Add("@DiscountMoney", this.CombinationSaleBackBillEntity.DiscountMoney)
                            .Add("@NDiscountMoney", this.CombinationSaleBackBillEntity.NDiscountMoney)
                            .Add("@ServiceDiscountMoney", this.CombinationSaleBackBillEntity.ServiceDiscountMoney)
                            .Add("@NServiceDiscountMoney", this.CombinationSaleBackBillEntity.NServiceDiscountMoney)
                            .Add("@TaxMoney", this.CombinationSaleBackBillEntity.TaxMoney)
                            .Add("@NTaxMoney", this.CombinationSaleBackBillEntity.NTaxMoney).Add("@PrePriceNum", this.CombinationSaleBackBillEntity.PrePriceNum)
                            .Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output)
                            .Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    // Updates the existing index row inside the shared transaction.
                    IDbContext.Execute("Gp_UpdateSaleIndex", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@intReturn");
                    strMsg = parameters.Get<string>("@strMsg");
                }
                catch (Exception ex) {
                    // Logged, then reported with the generic index-update message.
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                // For an update, a negative return is reported with the procedure's own message
                // when it supplied one.
                if (returnValue < 0) {
                    BillHandleResultException.ThrowError(
                        !string.IsNullOrEmpty(strMsg), strMsg);
                }
            }
        }

        /// <summary>
        ///   创建组合品退货单单据明细
        /// </summary>
        private void BillDetailDTSave() {
            // Any exception in this block is logged and reported with the generic detail-failure
            // message. That includes a BillHandleResultException raised by the quantity check in
            // GetBillDetailDT.
            try {
                //创建组合品退货创建组合单详细DataTable
                var promotionDt = new List<PromotionEntity>();
                // Combination rows are built first, with a fresh promotion list and no serial
                // list.
                var detailCombinationDt = this.GetBillDetailDT(true, this.CombinationSaleBackBillEntity, promotionDt);

                //调用插入数据库存储过程
                var parameters = new SqlDbParameters()
                    .Add("@details", detailCombinationDt)
                    .Add("@promotions", promotionDt.ToDataTable());
                // Sends the combination rows and their promotions in one call.
                IDbContext.Execute("Gp_InsertCombinationSaleBackBillDT", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);

                //创建组合品退货单单详细DataTable
                var serialDt = new List<SerialEntity>();
                // A new list, so promotions gathered for combination rows are not sent again with
                // the component rows.
                promotionDt = new List<PromotionEntity>();
                // Component rows also collect serial entries, which are sent with them.
                var detailDt = this.GetBillDetailDT(false, this.CombinationSaleBackBillEntity, promotionDt, serialDt);

                //调用插入数据库存储过程
                parameters = new SqlDbParameters()
                    .Add("@details", detailDt)
                    .Add("@Serials", serialDt.ToDataTable())
                    .Add("@promotions", promotionDt.ToDataTable());
                // Sends the component rows, serials and promotions together in one procedure call.
                IDbContext.Execute("Gp_InsertCombinationSaleBackBillDetailDT", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex) {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        ///   创建DataTable
        /// </summary>
        /// <param name="iscombination"> 是否为组合品标记 </param>
        /// <param name="bill"> Bill实体对象 </param>
        /// <param name="promotionDt"> 促销商品dt </param>
        /// <param name="serialDt"> 串号dt </param>
        /// <returns> 明细DataTable </returns>
        private DataTable GetBillDetailDT(bool iscombination, CombinationSaleBackBillEntity bill,
            List<PromotionEntity> promotionDt, List<SerialEntity> serialDt = null) {
            // Chooses the column set for combination or component rows. Every name listed here
            // must also be assigned below, otherwise that cell stays DBNull.
            string[] columns;
            if (iscombination) {
                columns = new[] {
                    "BillNumberId", "PID", "Remarks", "TeamNo", "ID", "RedWord", "OldBillID", "OldBillNumberID",
                    "OldBillType", "CostPrice", "InputCostPrice", "GoodsCostOrder", "GoodsCostPrice", "IsInputCostPrice",
                    "IniCompleteQTY", "IniCompleteTotal", "IniNCompleteTotal",
                    "CompleteQTY", "CompleteTotal", "NCompleteTotal",
                    "KID", "SID", "FromBillNumberID", "FromBillID", "FromBillType",
                    "UID", "Qty", "Price", "NPrice", "Total", "NTotal",
                    "Discount", "DiscountPrice", "NDiscountPrice", "DiscountTotal", "NDiscountTotal",
                    "Tax", "TaxPrice", "NTaxPrice", "TaxTotal", "NTaxTotal", "TaxMoney", "NTaxMoney",
                    "MUID", "IsBaseUnitID", "MQty", "MUnitRate", "MUnitMsg", "MPrice", "NMPrice", "MDiscountPrice", "NMDiscountPrice", "MTaxPrice", "NMTaxPrice",
                    "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty", "CargoID", "ItemID", "InvoiceQty", "InvoiceMoney",
                    "NInvoiceMoney", "IsGift", "ReferCostPrice", "PriceStyle", "PriceSource", "IfPromotion", "FromCombineIndex", "ShowOrder", "IsService"
                };
            }
            else {
                // Component rows add GoodsNumber, ProduceDate, ValidDate, FromCombinePID, Draft
                // and IsIni, and place RedWord and PriceSource differently from the combination
                // set.
                columns = new[] {
                    "BillNumberID", "PID", "Remarks", "TeamNo", "ID", "OldBillID", "OldBillNumberID", "OldBillType",
                    "RedWord", "CostPrice", "InputCostPrice", "GoodsCostOrder", "GoodsNumber", "ProduceDate", "ValidDate", "GoodsCostPrice", "IsInputCostPrice",
                    "IniCompleteQTY", "IniCompleteTotal", "IniNCompleteTotal",
                    "CompleteQTY", "CompleteTotal", "NCompleteTotal", 
                    "KID", "SID", 
                    "FromBillNumberID", "FromBillID", "FromBillType",
                    "UID", "Qty", "Price", "NPrice", "Total", "NTotal",
                    "Discount", "DiscountPrice", "NDiscountPrice", "DiscountTotal", "NDiscountTotal",
                    "Tax", "TaxPrice", "NTaxPrice", "TaxTotal", "NTaxTotal", "TaxMoney", "NTaxMoney",
                    "MUID", "IsBaseUnitID", "MQty", "MUnitRate", "MUnitMsg", "MPrice", "NMPrice", "MDiscountPrice", "NMDiscountPrice", "MTaxPrice", "NMTaxPrice",
                    "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty", "CargoID", "ItemID",
                    "InvoiceQty", "InvoiceMoney", "NInvoiceMoney",
                    "IsGift", "ReferCostPrice", "PriceStyle", "IfPromotion", "FromCombinePID", "FromCombineIndex",
                    "ShowOrder", "Draft", "IsIni", "PriceSource", "IsService"
                };
            }
            // Columns added by name alone are of type string.
            var dt = new DataTable();
            foreach (var col in columns) {
                dt.Columns.Add(col);
            }

            //根据组合品退货单数据生成组合品退货单详细DataTable
            if (iscombination) {
                // Combination rows come from DetailsCombination.
                var details = bill.DetailsCombination;
                foreach (var detail in details) {
                    // With QtySaleBack on, each row linked to an earlier bill must fit what is
                    // left on the original combination row. For example, Qty 10 with BackQty 7
                    // leaves 3: returning 3 passes, returning 4 finds no row and fails. FloatQty
                    // is checked the same way.
                    if (TelriDor.Web.Config.UserConfigSetting.QtySaleBack && detail.OldBillNumberID > 0) {
                        string searchSql = "SELECT ISNULL(Qty,0) AS Qty FROM Bill_Combin_SaleBill WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid AND (ISNULL(Qty,0)-ISNULL(BackQty,0))>=@qty AND (ISNULL(FloatQty,0)-ISNULL(BackFloatQty,0))>=@floatqty";
                        var searchParameters = new SqlDbParameters().Add("@qty", detail.Qty).Add("@floatqty", detail.FloatQty)
                         .Add("@oldbillnumberid", detail.OldBillNumberID).Add("@oldid", detail.OldBillID);
                            var maxNumber = IDbContext.Query(searchSql, searchParameters, IDbContext.Transaction).FirstOrDefault();
                            // No matching row means the requested quantity exceeds what remains
                            // returnable, so the row is rejected.
                            BillHandleResultException.ThrowError(maxNumber == null, "按单退货的商品数量不能大于原组合品销售出库单的商品数量！");
                    }

                    //调用插入促销商品dt对象
                    this.BaseUtil.AppendPromotionToTable(promotionDt, detail.PromotionIDs, bill.BillNumberId, detail.__RowIndex);

                    var dr = dt.NewRow();
                    // Uses the bill's current id, already set by BillIndexSave for a new bill.
                    dr["BillNumberId"] = bill.BillNumberId;
                    dr["PID"] = detail.PID;
                    dr["Remarks"] = detail.Remarks;
                    dr["TeamNo"] = detail.TeamNo;
                    dr["ID"] = detail.ID;
                    dr["RedWord"] = detail.RedWord;
                    dr["OldBillID"] = detail.OldBillID;
                    dr["OldBillNumberID"] = detail.OldBillNumberID;
                    dr["OldBillType"] = detail.OldBillType;
                    dr["CostPrice"] = detail.CostPrice;
                    dr["InputCostPrice"] = detail.InputCostPrice;
                    dr["GoodsCostOrder"] = detail.GoodsCostOrder;
                    dr["GoodsCostPrice"] = detail.GoodsCostPrice;
                    dr["IsInputCostPrice"] = detail.IsInputCostPrice;
                    dr["IniCompleteQTY"] = detail.IniCompleteQTY;
                    dr["IniCompleteTotal"] = detail.IniCompleteTotal;
                    dr["IniNCompleteTotal"] = detail.IniNCompleteTotal;
                    dr["CompleteQTY"] = detail.CompleteQTY;
                    dr["CompleteTotal"] = detail.CompleteTotal;
                    dr["NCompleteTotal"] = detail.NCompleteTotal;
                    dr["KID"] = detail.KID;
                    // SID is taken from the bill header for every row, not from the detail.
                    dr["SID"] = bill.SID;
                    dr["FromBillNumberID"] = detail.FromBillNumberID;
                    dr["FromBillID"] = detail.FromBillID;
                    dr["FromBillType"] = detail.FromBillType;
                    dr["UID"] = detail.UID;
                    dr["Qty"] = detail.Qty;
                    dr["Price"] = detail.Price;
                    dr["NPrice"] = detail.NPrice;
                    dr["Total"] = detail.Total;
                    dr["NTotal"] = detail.NTotal;
                    dr["Discount"] = detail.Discount;
                    dr["DiscountPrice"] = detail.DiscountPrice;
                    dr["NDiscountPrice"] = detail.NDiscountPrice;
                    dr["DiscountTotal"] = detail.DiscountTotal;
                    dr["NDiscountTotal"] = detail.NDiscountTotal;
                    dr["Tax"] = detail.Tax;
                    dr["TaxPrice"] = detail.TaxPrice;
                    dr["NTaxPrice"] = detail.NTaxPrice;
                    dr["TaxTotal"] = detail.TaxTotal;
                    dr["NTaxTotal"] = detail.NTaxTotal;
                    dr["TaxMoney"] = detail.TaxMoney;
                    dr["NTaxMoney"] = detail.NTaxMoney;
                    dr["MUID"] = detail.MUID;
                    // True when the row's MUID equals its UID.
                    dr["IsBaseUnitID"] = detail.MUID == detail.UID;
                    dr["MQty"] = detail.MQty;
                    dr["MUnitRate"] = detail.MUnitRate;
                    dr["MUnitMsg"] = detail.MUnitMsg;
                    dr["MPrice"] = detail.MPrice;
                    dr["NMPrice"] = detail.NMPrice;
                    dr["MDiscountPrice"] = detail.MDiscountPrice;
                    dr["NMDiscountPrice"] = detail.NMDiscountPrice;
                    dr["MTaxPrice"] = detail.MTaxPrice;
                    dr["NMTaxPrice"] = detail.NMTaxPrice;
                    dr["FloatUID"] = detail.FloatUID;
                    dr["FloatUnitRate"] = detail.FloatUnitRate;
                    dr["FloatUnitMsg"] = detail.FloatUnitMsg;
                    dr["FloatQty"] = detail.FloatQty;
                    dr["CargoID"] = detail.CargoID;
                    dr["ItemID"] = detail.ItemID;
                    dr["InvoiceQty"] = detail.InvoiceQty;
                    dr["InvoiceMoney"] = detail.InvoiceMoney;
                    dr["NInvoiceMoney"] = detail.NInvoiceMoney;
                    dr["IsGift"] = detail.IsGift;
                    dr["ReferCostPrice"] = detail.ReferCostPrice;
                    dr["PriceStyle"] = detail.PriceStyle;
                    dr["PriceSource"] = detail.PriceSource;
                    dr["IfPromotion"] = detail.IfPromotion;
                    dr["FromCombineIndex"] = detail.FromCombineIndex;
                    // ShowOrder comes from __RowIndex, the same index used to key this row's
                    // promotions.
                    dr["ShowOrder"] = detail.__RowIndex;
                    dr["IsService"] = detail.IsService;
                    dt.Rows.Add(dr);
                }
            }
            else {
                // Component rows come from Details.
                var details = bill.Details;
                foreach (var detail in details) {
                    // Same remaining-quantity check as above, run against the original combination
                    // sale detail rows instead.
                    if (TelriDor.Web.Config.UserConfigSetting.QtySaleBack && detail.OldBillNumberID > 0) {
                        string searchSql = "SELECT ISNULL(Qty,0) AS Qty FROM Bill_Combin_SaleBillDetail WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid AND (ISNULL(Qty,0)-ISNULL(BackQty,0))>=@qty AND (ISNULL(FloatQty,0)-ISNULL(BackFloatQty,0))>=@floatqty";
                        var searchParameters = new SqlDbParameters().Add("@qty", detail.Qty).Add("@floatqty", detail.FloatQty)
                         .Add("@oldbillnumberid", detail.OldBillNumberID).Add("@oldid", detail.OldBillID);
                        var maxNumber = IDbContext.Query(searchSql, searchParameters,IDbContext.Transaction).FirstOrDefault();
                        BillHandleResultException.ThrowError(maxNumber == null, "按单退货的商品数量不能大于原组合品销售出库单的商品数量！");
                    }
                    // serialDt is null when the combination table is built, so serials are
                    // collected only for component rows, each keyed by __RowIndex.
                    if (serialDt != null) {
                        this.BaseUtil.AppendSerialToTable(serialDt, detail.Serial, detail.Remarks1, detail.Remarks2, bill.BillNumberId,
                            detail.__RowIndex);
                    }

                    //调用插入促销商品dt对象
                    this.BaseUtil.AppendPromotionToTable(promotionDt, detail.PromotionIDs, bill.BillNumberId, detail.__RowIndex);

                    var dr = dt.NewRow();
                    dr["BillNumberID"] = bill.BillNumberId;
                    dr["PID"] = detail.PID;
                    dr["Remarks"] = detail.Remarks;
                    dr["TeamNo"] = detail.TeamNo;
                    dr["ID"] = detail.ID;
                    dr["OldBillID"] = detail.OldBillID;
                    dr["OldBillNumberID"] = detail.OldBillNumberID;
                    dr["OldBillType"] = detail.OldBillType;
                    dr["RedWord"] = detail.RedWord;
                    dr["CostPrice"] = detail.CostPrice;
                    dr["InputCostPrice"] = detail.InputCostPrice;
                    dr["GoodsCostOrder"] = detail.GoodsCostOrder;
                    dr["GoodsNumber"] = detail.GoodsNumber;
                    dr["ProduceDate"] = detail.ProduceDate;
                    dr["ValidDate"] = detail.ValidDate;
                    dr["GoodsCostPrice"] = detail.GoodsCostPrice;
                    dr["IsInputCostPrice"] = detail.IsInputCostPrice;
                    dr["IniCompleteQTY"] = detail.IniCompleteQTY;
                    dr["IniCompleteTotal"] = detail.IniCompleteTotal;
                    dr["IniNCompleteTotal"] = detail.IniNCompleteTotal;
                    dr["CompleteQTY"] = detail.CompleteQTY;
                    dr["CompleteTotal"] = detail.CompleteTotal;
                    dr["NCompleteTotal"] = detail.NCompleteTotal;
                    dr["KID"] = detail.KID;
                    // As with combination rows, SID comes from the bill header.
                    dr["SID"] = bill.SID;
                    dr["FromBillNumberID"] = detail.FromBillNumberID;
                    dr["FromBillID"] = detail.FromBillID;
                    dr["FromBillType"] = detail.FromBillType;
                    dr["UID"] = detail.UID;
                    dr["Qty"] = detail.Qty;
                    dr["Price"] = detail.Price;
                    dr["NPrice"] = detail.NPrice;
                    dr["Total"] = detail.Total;
                    dr["NTotal"] = detail.NTotal;
                    dr["Discount"] = detail.Discount;
                    dr["DiscountPrice"] = detail.DiscountPrice;
                    dr["NDiscountPrice"] = detail.NDiscountPrice;
                    dr["DiscountTotal"] = detail.DiscountTotal;
                    dr["NDiscountTotal"] = detail.NDiscountTotal;
                    dr["Tax"] = detail.Tax;
                    dr["TaxPrice"] = detail.TaxPrice;
                    dr["NTaxPrice"] = detail.NTaxPrice;
                    dr["TaxTotal"] = detail.TaxTotal;
                    dr["NTaxTotal"] = detail.NTaxTotal;
                    dr["TaxMoney"] = detail.TaxMoney;
                    dr["NTaxMoney"] = detail.NTaxMoney;
                    dr["MUID"] = detail.MUID;
                    // True when the row's MUID equals its UID.
                    dr["IsBaseUnitID"] = detail.MUID == detail.UID;
                    dr["MQty"] = detail.MQty;
                    dr["MUnitRate"] = detail.MUnitRate;
                    dr["MUnitMsg"] = detail.MUnitMsg;
                    dr["MPrice"] = detail.MPrice;
                    dr["NMPrice"] = detail.NMPrice;
                    dr["MDiscountPrice"] = detail.MDiscountPrice;
                    dr["NMDiscountPrice"] = detail.NMDiscountPrice;
                    dr["MTaxPrice"] = detail.MTaxPrice;
                    dr["NMTaxPrice"] = detail.NMTaxPrice; 
                    dr["FloatUID"] = detail.FloatUID;
                    dr["FloatUnitRate"] = detail.FloatUnitRate;
                    dr["FloatUnitMsg"] = detail.FloatUnitMsg;
                    dr["FloatQty"] = detail.FloatQty;
                    dr["CargoID"] = detail.CargoID;
                    dr["ItemID"] = detail.ItemID;
                    dr["InvoiceQty"] = detail.InvoiceQty;
                    dr["InvoiceMoney"] = detail.InvoiceMoney;
                    dr["NInvoiceMoney"] = detail.NInvoiceMoney;
                    dr["IsGift"] = detail.IsGift;
                    dr["ReferCostPrice"] = detail.ReferCostPrice;
                    dr["PriceStyle"] = detail.PriceStyle;
                    dr["IfPromotion"] = detail.IfPromotion;
                    // Only component rows carry FromCombinePID; both tables carry
                    // FromCombineIndex.
                    dr["FromCombinePID"] = detail.FromCombinePID;
                    dr["FromCombineIndex"] = detail.FromCombineIndex;
                    // ShowOrder matches the __RowIndex used for this row's serials and promotions.
                    dr["ShowOrder"] = detail.__RowIndex;
                    // Draft and IsIni are taken from each detail row here, not from the bill
                    // header.
                    dr["Draft"] = detail.Draft;
                    dr["IsIni"] = detail.IsIni;
                    dr["PriceSource"] = detail.PriceSource;
                    dr["IsService"] = detail.IsService;
                    dt.Rows.Add(dr);
                }
            }

            // Rows appear in the same order as the entity's list. An empty list yields a table
            // with columns but no rows.
            return dt;
        }

        #endregion
    }
}
