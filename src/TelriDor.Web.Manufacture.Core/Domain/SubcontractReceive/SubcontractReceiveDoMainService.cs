/*
 * Loads subcontract task bills or inspection reports into a receipt DTO, validates and saves the
 * receipt header, and writes the receipt's quantities back to upstream task and inspection lines.
 * Every method works through the IDbContext it is given, and most pass db.Transaction, so their
 * reads and writes join the caller's transaction and commit or roll back with it. Save runs
 * licence, token, account, bill-code and payment checks before SaveCore writes the header and then
 * hands the same context to the material and product detail services, in that order. Posting-time
 * work uses separate entry points: Post_Before_Check runs two stored-procedure gates,
 * WriteMainTaskHandle checks rework limits before it updates task lines, and
 * Post_Write_QCBillDataHandle updates the inspection lines.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Repository.Entitys.Bas;
using StypeEntity = TelriDor.Repository.Entitys.Bas.StypeEntity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractQC;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractTask;
using JalviTec.ORM;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive
{
    /// <summary>
    /// Receipt domain service. The dog service passed to the base constructor is the one
    /// CheckBillIndex reaches through the inherited dog member for its licence, token and account
    /// checks. Besides that, the session and the two detail services are its only fields, and all
    /// of them are readonly, so this class keeps no per-bill data in fields between calls.
    /// </summary>
    public class SubcontractReceiveDoMainService : BillBaseDominService, ISubcontractReceiveDoMainService, ISaveBillDomainProvider<Bill_SubcontractIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// Saves the receipt's material lines. SaveCore calls it before productDomain, and it reads
        /// the header id from the same context entity.
        /// </summary>
        private readonly SubcontractReceiveMaterialDomainService materialDomain;
        /// <summary>
        /// Saves the receipt's product lines after the materials, from the same context.
        /// </summary>
        private readonly SubcontractReceiveProductDomainService productDomain;
        /// <summary>
        /// Supplies TenantId for the account-active check and UserId, which BillIndexUpdate writes
        /// as Reviser whatever the entity holds.
        /// </summary>
        private readonly ITelriDorSession session;
        /// <summary>
        /// Only the session and the dog service come in from outside. Everything else the instance
        /// uses is created in this constructor.
        /// </summary>
        public SubcontractReceiveDoMainService(ITelriDorSession session, IDogsAppService dog)
            : base(dog)
        {
            this.session = session;
            // Both detail services are built here with no arguments. They get the database and the
            // bill only through the context passed to their Save calls.
            this.materialDomain = new SubcontractReceiveMaterialDomainService();
            this.productDomain = new SubcontractReceiveProductDomainService();
        }

        #region 单据操作

        /// <summary>
        /// 装载要生成入库通知单的任务单据 
        /// </summary>
        public SubcontractReceiveBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, string DetailID, string ProductDetailID)
        {
            // Starts as an empty DTO, so the product and material lists have a target even when
            // the header query is skipped. A found header replaces this object.
            SubcontractReceiveBillIndex_LoadBillDto returnBill = new SubcontractReceiveBillIndex_LoadBillDto();
            var db = context.dbContext;
            SqlDbParameters parames;
            List<SubcontractReceiveBill_Product_LoadBillDto> products;
            List<SubcontractReceiveBill_Material_LoadBillDto> details;
            // Only the first id of the comma-separated list is used to load the header. If the
            // first id is empty, the header is not queried and an empty DTO is returned with just
            // the detail lists. The full list is still passed to the product procedure.
            if (BillNumberID.Split(',')[0] != "")
            {
                parames = new SqlDbParameters();
                parames.Add("@billtype", BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
                // Takes the first id again, so for "12,15" the header is read for 12 only. A null
                // BillNumberID already throws at the Split in the condition above, before any
                // query runs.
                parames.Add("@billnumberid", BillNumberID.Split(',')[0]);
                // The LEFT JOINs keep the order row when its employee, department or currency is
                // missing, and those names then come back null. FirstOrDefault yields null only
                // when no order index row has this type and id.
                returnBill = db.Query<SubcontractReceiveBillIndex_LoadBillDto>(@"
                                                SELECT	idx.BillType
		                                                ,idx.Rate
		                                                ,cry.FullName AS cfullname
                                                        ,idx.CID
                                                        ,idx.EID
                                                        ,e.FullName AS efullname
                                                        ,idx.DID
                                                        ,d.fullname AS dfullname
                                                        ,idx.billnumberid
                                                FROM dbo.Bill_SubcontractOrderIndex idx
                                                LEFT JOIN dbo.Bas_Employee e ON idx.EID=e.EID
                                                LEFT JOIN dbo.Bas_Department d ON idx.DID=d.DID
                                                LEFT JOIN dbo.Ac_Currency cry ON cry.CID=idx.CID
                                                WHERE idx.BillType= @billtype AND idx.BillNumberId= @billnumberid     ",
                                                         parames

                ).FirstOrDefault();
                // A non-empty first id that matches no task bill stops the load here, so the
                // products and materials are never queried for it.
                if (returnBill == null)
                {
                    throw new FatalException("单据不存在！");
                }
            }

            // A fresh parameter set, because the header query used different names. All three id
            // lists go to the procedure exactly as the caller sent them, commas included.
            parames = new SqlDbParameters();
            parames.Add("@BillnumberIds", BillNumberID);
            parames.Add("@DetailID", DetailID);
            parames.Add("@ProductDetailID", ProductDetailID);
            products = db.Query<SubcontractReceiveBill_Product_LoadBillDto>("Gp_LoadUp_Product_SubcontractTaskBillDetail",
                                                   parames, commandType: CommandType.StoredProcedure).ToList<SubcontractReceiveBill_Product_LoadBillDto>();
            // Adds the upstream plan and sales-order codes to the product rows before they are
            // attached to the DTO.
            FillInfo(db, products);
            returnBill.products = products;

            // Materials are filtered only by DetailID. BillNumberID and ProductDetailID are not
            // passed to this procedure.
            details = db.Query<SubcontractReceiveBill_Material_LoadBillDto>("Gp_LoadUp_Material_SubcontractTaskBillDetail",
                                                              new { DetailID = DetailID }, commandType: CommandType.StoredProcedure).ToList<SubcontractReceiveBill_Material_LoadBillDto>();
            // The result holds the header fields (or the empty DTO), the products and the
            // materials.
            returnBill.details = details;
            return returnBill;
        }

        /// <summary>
        /// 填充上游单据信息
        /// </summary>
        /// <param name="products"></param>
        public void FillInfo(IDbContext db, List<SubcontractReceiveBill_Product_LoadBillDto> products)
        {
            // An empty list does nothing. Rows are changed in place, so the caller's list carries
            // the filled values and nothing needs to be returned.
            foreach (var item in products)
            {
                // Only product rows that point to a task bill look up their upstream plan and
                // sales order. An empty lookup result skips only that row, which keeps its
                // defaults.
                if (item.TaskBillNumberID > 0)
                {
                    // One stored-procedure call per qualifying row, each in the caller's
                    // transaction. The row's TaskBillID is sent as text in the procedure's
                    // TaskBillnumberids argument.
                    IHashObject upInfo = Gp_GetReceivgeBillUpBillInfo(db, item.TaskBillID.ToString());
                    if (upInfo == null)
                    {
                        continue;
                    }

                    // Missing keys fall back to an empty string or zero.
                    item.PlanBillCode = upInfo.GetValue<string>("planbillcode", "");
                    item.SaleOrderBillcode = upInfo.GetValue<string>("saleorderbillcode", "");
                    item.SaleOrderBillnumberId = upInfo.GetValue<int>("saleorderbillnumberid", 0);
                    item.SaleOrderBillType = upInfo.GetValue<int>("saleorderbilltype", 0);
                    item.PlanBillnumberId = upInfo.GetValue<int>("planbillnumberid", 0);
                    item.PlanBillType = upInfo.GetValue<int>("planbilltype", 0);
                }
            }

        }

        /// <summary>
        /// Runs the upstream-info procedure in the current transaction and returns its first row.
        /// FillInfo treats a null result as no upstream data for that row.
        /// </summary>
        private IHashObject Gp_GetReceivgeBillUpBillInfo(IDbContext db, string TaskBillnumberids)
        {
            return db.SelectFirstRow("[Gp_GetSubReceivgeBillUpBillInfo]", new
            {
                TaskBillnumberids = TaskBillnumberids
            }, db.Transaction, null, CommandType.StoredProcedure);
        }

        #endregion

        #region 单据拓展业务逻辑

        /// <summary>
        /// Checks the licence, the token, the account, the bill code and the payment limits before
        /// anything is written. A failed check throws, so nothing is saved.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SubcontractIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            // A missing context or entity throws before any validation or write. Every later step
            // needs both.
            if (db == null || entity == null)
            {
                throw new System.NullReferenceException("Save");
            }
            #region 验证，加工
            // Validation order: the tenant account state from the session's TenantId, then
            // CheckBillIndex, then CheckBillDetails. SaveCore starts only after all of them
            // return.
            CommonDomainValidator commonValidate = new CommonDomainValidator(context.dbContext);
            commonValidate.CheckAccountActived(session.TenantId);
            CheckBillIndex(context);
            CheckBillDetails(context);
            //要先保存单据头表获取到单据编号
            #endregion

            #region 保存

            SaveCore(context);
            #endregion

            // Built after SaveCore, so it shows the code as saved.
            string Message = string.Format(@"编号为：{0}的单据保存成功！", entity.BillCode);

            // BillNumberid is read after SaveCore, so a new bill returns the id just generated by
            // the insert and not its incoming zero or negative value.
            return new BillHandleResult()
            {
                BillNumberid = entity.BillNumberID,
                Type = MsgType.WithOk,
                Message = Message
            };
        }

        /// <summary>
        /// Writes the header by insert or update, then the detail lines, all on context.dbContext
        /// and its transaction.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SubcontractIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SubcontractIndex_Entity entity = context.Entity;

            // A BillNumberID of zero or less marks a new bill. It is inserted as a draft, and the
            // generated id is written back to the entity before the detail services save, because
            // they rely on that id.
            if (entity.BillNumberID <= 0)
            {
                // Only new bills are flagged as drafts. BillIndexUpdate's column list has no
                // Draft, so an update leaves the stored flag as it was.
                entity.Draft = true;
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                // The existing id is kept. The update matches on both BillNumberID and BillType.
                BillIndexUpdate(context);
            }

            // Materials are saved before products. Both read the BillNumberID that was set just
            // above.
            this.materialDomain.Save(context);
            this.productDomain.Save(context);
        }

        /// <summary>
        /// 保存BillIndex
        /// </summary>
        private long BillIndexSave(DomainEntityContext<Bill_SubcontractIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SubcontractIndex_Entity entity = context.Entity;
            // CreateDate is set only on insert. The update SQL has no CreateDate column, so the
            // first save time is kept on later saves.
            entity.CreateDate = DateTime.Now;
            // BillTime takes BillDate's day plus the time of saving, so bills on the same day keep
            // the order in which they were saved.
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            // The value returned by Insert becomes the new BillNumberID in SaveCore, and the
            // detail services read it from there.
            return db.Insert(entity, db.Transaction);
        }

        /// <summary>
        /// 更新BillIndex
        /// </summary>
        private void BillIndexUpdate(DomainEntityContext<Bill_SubcontractIndex_Entity> context)
        {
            // The statement is built in two parts so that the optional date clause can be placed
            // inside the SET list through String.Format.
            StringBuilder sqlBuilder = new StringBuilder();
            var db = context.dbContext;
            var entity = context.Entity;

            sqlBuilder.AppendLine(@" UPDATE Bill_SubcontractIndex SET ");
            // If IsAllModify is true, BillDate and BillTime are left as they are. Otherwise,
            // BillTime becomes the date part of @BillDate (style 23) joined with the current
            // server time of day (style 14).
            String substr = entity.IsAllModify ? "" : "BillDate = @BillDate,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101),";
            // substr goes in at {0}. It ends with a comma, so the SET list stays valid whether the
            // clause is present or empty. Columns not named here, such as Draft, CreateDate,
            // BillNumberID and BillType, keep their stored values. Every @name in this text needs
            // a matching parameter below, or the statement fails when it is executed.
            sqlBuilder.AppendLine(String.Format(@"  BillCode = @BillCode,
                                SID = @SID,
                                DID = @DID,
                                OtherInOutType =@OtherInOutType ,
                                Explain = @Explain,
                                Comment = @Comment,
                                TotalQty = @TotalQty,
                                IfAudit = @IfAudit ,
                                ImportType = @ImportType,
                                {0}
                                Maker = @Maker,
                                Reviser = @Reviser,
                                LastUpdateTime = @LastUpdateTime,
                                KInID = @KInID,
                                EID = @EID,
                                CID = @CID,
                                Rate = @Rate ,
                                Tax = @Tax,
                                TotalMoney = @TotalMoney ,
                                NTotalMoney = @NTotalMoney,
                                DealBID = @DealBID,
                                BID = @BID,
                                TotalInMoney = @TotalInMoney,
                                NTotalInMoney = @NTotalInMoney,
                                TaxMoney = @TaxMoney,
                                NTaxMoney = @NTaxMoney,
                                IfMulAccount = @IfMulAccount ,
                                AID = @AID ,
                                PreferenceMoney = @PreferenceMoney,
                                NPreferenceMoney = @NPreferenceMoney,
                                ProcessingCosts	= @ProcessingCosts,
			                    NProcessingCosts = @NProcessingCosts,
			                    OtherFee = @OtherFee,
			                    NOtherFee = @NOtherFee,
			                    TotalFee  = @TotalFee,
			                    NTotalFee = @NTotalFee,
                                [IfGetLastMatr] = @IfGetLastMatr,
                                [IfTrashInStock] = @IfTrashInStock
                                ,KOutID=@KOutID
                                ,IsAutoGenerateMaterBill=@IsAutoGenerateMaterBill
                                ,CargoID=@CargoID
                                ,ModifyProductionMaterialQty = @ModifyProductionMaterialQty
                                ,AlertDay = @AlertDay
                                ", substr));

            // Both key columns must match. If no row matches, the update touches nothing and no
            // error is raised here, because the result of Execute is not read.
            sqlBuilder.AppendLine("WHERE BillnumberID=@billnumberid AND Billtype=@billtype");

            SqlDbParameters parames = new SqlDbParameters();

            #region 条件
            // Key values for the WHERE clause, taken from the entity as it was loaded.
            parames.Add("@billnumberid", entity.BillNumberID);
            parames.Add("@billtype", entity.BillType);
            #endregion

            parames.Add("@BillDate", entity.BillDate);
            parames.Add("@BillCode", entity.BillCode);
            parames.Add("@SID", entity.SID);
            parames.Add("@DID", entity.DID);
            parames.Add("@OtherInOutType", entity.OtherInOutType);
            parames.AddString("@Explain", entity.Explain, "");
            parames.AddString("@Comment", entity.Comment, "");
            parames.Add("@TotalQty", entity.TotalQty);
            parames.Add("@IfGetLastMatr", entity.IfGetLastMatr);
            parames.AddInt("@IfAudit", entity.IfAudit, null);
            parames.AddInt("@ImportType", entity.ImportType, null);
            parames.Add("@Maker", entity.Maker);
            // Reviser is always the signed-in user, while Maker keeps the value that is already on
            // the entity.
            parames.Add("@Reviser", session.UserId);
            // LastUpdateTime comes from the application server clock, whereas the BillTime
            // expression in the SQL uses the database server's getdate().
            parames.Add("@LastUpdateTime", DateTime.Now);
            parames.Add("@KInID", entity.KInID);
            parames.Add("@EID", entity.EID);
            parames.AddInt("@CID", entity.CID, null);
            parames.Add("@Rate", entity.Rate);
            parames.Add("@Tax", entity.Tax);
            parames.Add("@TotalMoney", entity.TotalMoney);
            parames.Add("@NTotalMoney", entity.NTotalMoney);
            parames.Add("@DealBID", entity.DealBID);
            parames.Add("@BID", entity.BID);
            parames.Add("@TotalInMoney", entity.TotalInMoney);
            parames.Add("@NTotalMoney", entity.TotalMoney);
            parames.AddInt("@DealBID", entity.DealBID, null);
            parames.AddInt("@BID", entity.BID, null);
            parames.Add("@TotalInMoney", entity.TotalInMoney);
            parames.Add("@NTotalInMoney", entity.NTotalInMoney);
            parames.Add("@NTotalMoney", entity.NTotalMoney);
            parames.Add("@IfMulAccount", entity.IfMulAccount);
            parames.Add("@AID", entity.AID);
            parames.Add("@PreferenceMoney", entity.PreferenceMoney);
            parames.Add("@NPreferenceMoney", entity.NPreferenceMoney);
            parames.Add("@ProcessingCosts", entity.ProcessingCosts);
            parames.Add("@NProcessingCosts", entity.NProcessingCosts);
            parames.Add("@OtherFee", entity.OtherFee);
            parames.Add("@NOtherFee", entity.NOtherFee);
            parames.Add("@TotalFee", entity.TotalFee);
            parames.Add("@NTotalFee", entity.NTotalFee);
            parames.Add("@NTaxMoney", entity.NTaxMoney);
            parames.Add("@TaxMoney", entity.TaxMoney);
            parames.Add("@IfTrashInStock", entity.IfTrashInStock);
            parames.Add("@KOutID", entity.KOutID);
            parames.Add("@IsAutoGenerateMaterBill", entity.IsAutoGenerateMaterBill);
            parames.Add("@CargoID", entity.CargoID);
            parames.Add("@ModifyProductionMaterialQty", entity.ModifyProductionMaterialQty);
            parames.Add("@AlertDay", entity.AlertDay);
            // Runs in the caller's transaction, so this header update and the detail saves that
            // follow commit or roll back together.
            db.Execute(sqlBuilder.ToString(), parames, db.Transaction);

        }


        /// <summary>
        /// 检查单头
        /// </summary>
        /// <param name="context"></param>
        private void CheckBillIndex(DomainEntityContext<Bill_SubcontractIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            // resultInfo is reused for all three dog checks. Each result is tested before the next
            // call replaces it.
            var resultInfo = dog.ValidateDogInfo(db);
            // Each check must return the code "SUCCESS". Otherwise its message is thrown and the
            // checks after it are not run.
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);
            resultInfo = dog.ValidateToken(db);
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);
            // Only the account check also receives the master database name, taken from
            // ConnectionUtils.
            resultInfo = dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);

            CommonDomainValidator commonValidate = new CommonDomainValidator(context.dbContext);
            commonValidate.CheckAccountActived(session.TenantId);
            
            // The IfBillCode setting decides whether a duplicate bill code is checked strictly or
            // with a confirmation step.
            if (!UserConfigSetting.IfBillCode)
            {
                commonValidate.CheckBillCode((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            }
            else
            {
                commonValidate.CheckBillCodeWithConfirm((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            }

            // A PaymentSreceived setting of 1 turns off the payment checks. Otherwise, payment
            // plus preference may not exceed the bill amount and must carry the same sign.
            // Positive example: total 100, paid 80 and preference 30 give 100-80-30=-10, which is
            // rejected. Negative example: total -100, paid -80 and preference -30 give 10, which
            // is rejected. A total of zero follows the positive branch, so any payment above zero
            // fails.
            if (UserConfigSetting.PaymentSreceived != 1)
            {
                #region 验证在业务流程中，本单金额为正时，收付款金额不是正数则提示，本单金额为负，收付款金额不是负数则提示
                if (entity.NTotalMoney >= 0)
                {
                    BillHandleResultException.ThrowError(entity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                    // Passing example: total 100, paid 70 and preference 30 give 0. It is
                    // accepted, because only a result below zero fails.
                    if (entity.NTotalMoney - entity.NTotalInMoney - entity.NPreferenceMoney < 0)
                    {
                        BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                    }
                }
                else
                {
                    BillHandleResultException.ThrowError(entity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                    // Passing example: total -100, paid -70 and preference -30 give 0. It is
                    // accepted, because only a result above zero fails.
                    if (entity.NTotalMoney - entity.NTotalInMoney - entity.NPreferenceMoney > 0)
                    {
                        BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                    }
                }

                #endregion
            }
        }
        private void CheckBillDetails(DomainEntityContext<Bill_SubcontractIndex_Entity> context)
        {

        }

        public void Post_Before_Check(IDbContext db, PassBillIndexEntity entity)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);
            // The shared procedure is told which detail table holds this bill's lines.
            parameters.Add("@strDetailTableName", "Bill_SubcontractReceiveBill");
            // The output parameters start at 0 and an empty string and are read back by name after
            // Execute returns.
            parameters.AddOutParams("@intReturn", 0, DbType.Int32);
            parameters.AddOutParams("@strMsg", "", DbType.String);
            db.Execute("GP_Post_Before_CheckSubcontract", parameters, db.Transaction, commandType: CommandType.StoredProcedure);
            var Return = parameters.Get<Int32>("@intReturn");
            var Msg = parameters.Get<string>("@strMsg");
            // Any nonzero value blocks posting, positive or negative.
            if (Return != 0)
            {
                throw new PromptException(Return, Msg);
            }
            // Reached only when the shared check returned 0.
            Post_Before_CheckSubContractReceive(db, entity);
        }

        private void Post_Before_CheckSubContractReceive(IDbContext db, PassBillIndexEntity entity)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);
            parameters.AddOutParams("@intReturn", 0, DbType.Int32);
            parameters.AddOutParams("@strMsg", "", DbType.String);
            db.Execute("GP_Post_Before_CheckSubcontractReceive", parameters, db.Transaction, commandType: CommandType.StoredProcedure);
            var Return = parameters.Get<Int32>("@intReturn");
            var Msg = parameters.Get<string>("@strMsg");
            if (Return != 0)
            {
                throw new PromptException(Return, Msg);
            }
        }



        /// <summary>
        /// Writes the received QP, DP and scrap quantities of this receipt back to the subcontract
        /// task product lines. It runs inside the caller's transaction through db.Transaction.
        /// </summary>
        public void WriteMainTaskHandle(IDbContext db, PassBillIndexEntity input)
        {
            // The rework limits are checked before any quantity is written. An exception here
            // leaves the task lines unchanged for this call.
            Post_Before_CheckReceiveReworkQty(db, input);

            //专门汇总回写验收数量
            string strSql = "";

            // One parameter set serves the whole script, because the two statements below are
            // joined into one string and run in a single Execute call.
            SqlDbParameters parameters = new SqlDbParameters();
            // Each receipt line's FinishType decides where its quantity is added on the task
            // product line: 0 adds to QP, 1 adds to DP (concession) and 2 adds to Trash (scrap).
            // Only ProductType=1 lines are counted. When the receipt header has IfTrashInStock=1,
            // the trash-in-stock share is zero, so scrap does not raise InStockQty. Example: QP 8,
            // DP 2, Trash 3 with IfTrashInStock=0 adds 8+2+3=13 to InStockQty. With
            // IfTrashInStock=1 it adds 10.
            strSql += @"update A set 
                      A.QPQty=A.QPQty+B.QPQty,A.QPFloatQty=A.QPFloatQty+B.QPFloatQty,
                      A.DPQty=A.DPQty+B.DPQty,A.DPFloatQty=A.DPFloatQty+B.DPFloatQty,
                      A.TrashQty=A.TrashQty+B.TrashQty,A.TrashFloatQty=A.TrashFloatQty+B.TrashFloatQty,
                      A.TrashInStockQty=A.TrashInStockQty+B.TrashInStockQty,A.TrashInStockFloatQty=A.TrashInStockFloatQty+B.TrashInStockFloatQty,
                      A.InStockQty=A.InStockQty+B.QPQty+B.DPQty+B.TrashInStockQty,A.InStockFloatQty=A.InStockFloatQty+B.QPFloatQty+B.DPFloatQty+B.TrashInStockFloatQty
                      from Bill_SubcontractTaskBill_Product A
                      inner join Bill_SubcontractOrderIndex c on A.billnumberid=C.billnumberid and A.billtype=C.billtype
                      inner join 
                      (select taskbillnumberid,taskbilltype,taskbillid,
                      Sum(case when FinishType=0 then qty else 0 end) QPQty,
                      Sum(case when FinishType=0 then floatqty else 0 end) QPFloatQty,
                      Sum(case when FinishType=1 then qty else 0 end) DPQty,
                      Sum(case when FinishType=1 then floatqty else 0 end) DPFloatQty,
                      Sum(case when FinishType=2 then qty else 0 end) TrashQty,
                      Sum(case when FinishType=2 then floatqty else 0 end) TrashFloatQty,
                      case b.IfTrashInStock when 1 then 0 else (Sum(case when FinishType=2 then qty else 0 end)) end TrashInStockQty,
                      case b.IfTrashInStock when 1 then 0 else (Sum(case when FinishType=2 then floatqty else 0 end)) end TrashInStockFloatQty
                      from Bill_SubcontractReceiveBill_Product a
                      inner join Bill_SubcontractIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype
                      where a.billnumberid=@billnumberid and a.billtype=@billtype and a.ProductType=1
                      group by taskbillnumberid,taskbilltype,taskbillid,b.IfTrashInStock) b on a.billnumberid=b.taskbillnumberid and a.billtype=b.taskbilltype and a.id=b.taskbillid;";


            // In the cursor script appended below, take a rework line with FinishType 1 whose
            // receipt brings QP 3, DP 1 and Trash 2, with IfTrashInStock=0. Its original task line
            // changes by QP +3, DP -3-2=-5, Trash +2, TrashInStock +2 and UndoneDP -6. InStockQty
            // is then recomputed as QP+DP+TrashInStock, so the net change to it is 3-5+2=0.
            parameters.Add("@billnumberid", input.BillNumberID);
            parameters.Add("@billtype", input.BillType);

            //委外返工任务单和原任务单关联分派数量
            //返工任务单合格合格数量增加到原任务单合格数量，返工任务单让步数量=原任务单让步数量-大于主任务单让步数量的返工任务单让步数量
            //原任务单已完成欠合格量-返工任务单增加的合格量，原任务单已完成欠让收量-返工任务单增加的让步数量
            //原任务单已完成欠合格量=原任务单已完成欠合格量-大于主任务单让步数量的返工任务单让步数量
            //返工任务单合格合格数量增加到原任务单合格数量，返工任务废品数量=原任务单废品数量-大于主任务单废品数量的返工任务单废品数量
            //原任务单已完成欠合格量-返工任务单增加的合格量，原任务单已完成欠报废量-返工任务单增加的废品数量
            //原任务单已完成欠合格量=原任务单已完成欠合格量-大于主任务单废品数量的返工任务单废品数量，返工总数=返工合格数量+返工让步数量+返工废品数量，返工任务单欠返工量=返工任务单总数-反工总数，原任务单欠返工量=原任务单欠返工量-返工任务单总数
            strSql += @"declare @frombillnumberid BIGINT, @frombilltype INT, @frombillid BIGINT, @FinishType INT, @IfTrashInStock INT, @QPQty NUMERIC(28,8), @QPFloatQty NUMERIC(28,8), @DPQty NUMERIC(28,8), @DPFloatQty NUMERIC(28,8), @TrashQty NUMERIC(28,8), @TrashFloatQty NUMERIC(28,8), @TrashInStockQty NUMERIC(28,8), @TrashInStockFloatQty NUMERIC(28,8);
	                  begin
		                  declare a_test_main cursor for select a.frombillnumberid,a.frombilltype,a.frombillid,a.FinishType,b.IfTrashInStock,b.QPQty,b.QPFloatQty,b.DPQty,b.DPFloatQty,b.TrashQty,b.TrashFloatQty,b.TrashInStockQty,b.TrashInStockFloatQty
                                                         from Bill_SubcontractTaskBill_Product A
                                                         inner join 
                                                         (select a.taskbillnumberid,a.taskbilltype,a.taskbillid,b.IfTrashInStock,
                                                         Sum(case when FinishType=0 then qty else 0 end) QPQty,
                                                         Sum(case when FinishType=0 then floatqty else 0 end) QPFloatQty,
                                                         Sum(case when FinishType=1 then qty else 0 end) DPQty,
                                                         Sum(case when FinishType=1 then floatqty else 0 end) DPFloatQty,
                                                         Sum(case when FinishType=2 then qty else 0 end) TrashQty,
                                                         Sum(case when FinishType=2 then floatqty else 0 end) TrashFloatQty,
                                                         case b.IfTrashInStock when 1 then 0 else (Sum(case when FinishType=2 then qty else 0 end)) end TrashInStockQty,
                                                         case b.IfTrashInStock when 1 then 0 else (Sum(case when FinishType=2 then floatqty else 0 end)) end TrashInStockFloatQty
                                                         from Bill_SubcontractReceiveBill_Product a
                                                         inner join Bill_SubcontractIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype
                                                         where a.billnumberid=@billnumberid and a.billtype=@billtype and a.ProductType=1
                                                         group by taskbillnumberid,taskbilltype,taskbillid,b.IfTrashInStock) b on a.billnumberid=b.taskbillnumberid and a.billtype=b.taskbilltype and a.id=b.taskbillid
                                                         inner join Bill_SubcontractOrderIndex c on a.billnumberid=c.billnumberid and a.billtype=c.billtype
                                                         where c.IsMain=0 and A.FinishType in (1,2)
		                  open a_test_main;
		                  fetch next from a_test_main into @frombillnumberid, @frombilltype, @frombillid, @FinishType, @IfTrashInStock, @QPQty, @QPFloatQty, @DPQty, @DPFloatQty, @TrashQty, @TrashFloatQty, @TrashInStockQty, @TrashInStockFloatQty
		                  while  @@fetch_status=0
		                  begin
                             update Bill_SubcontractTaskBill_Product set 
                             QPQty=QPQty+@QPQty,QPFloatQty=QPFloatQty+@QPFloatQty,
                             DPQty=case @FinishType when 1 then DPQty-@QPQty-@TrashQty else DPQty+@DPQty end,
                             DPFloatQty=case @FinishType when 1 then DPFloatQty-@QPFloatQty-@TrashFloatQty else DPFloatQty+@DPFloatQty end,
                             TrashQty=case @FinishType when 1 then TrashQty+@TrashQty else TrashQty-@QPQty-@DPQty end,
                             TrashFloatQty=case @FinishType when 1 then TrashFloatQty+@TrashFloatQty else TrashFloatQty-@QPFloatQty-@DPFloatQty end,
                             TrashInStockQty=case @FinishType when 1 then (case @IfTrashInStock when 1 then TrashInStockQty else TrashInStockQty+@TrashInStockQty end) else (case @IfTrashInStock when 1 then TrashInStockQty-@QPQty-@DPQty-@TrashQty else TrashInStockQty-@QPQty-@DPQty end) end,
                             TrashInStockFloatQty=case @FinishType when 1 then (case @IfTrashInStock when 1 then TrashInStockFloatQty else TrashInStockFloatQty+@TrashInStockFloatQty end) else (case @IfTrashInStock when 1 then TrashInStockFloatQty-@QPFloatQty-@DPFloatQty-@TrashFloatQty else TrashInStockFloatQty-@QPFloatQty-@DPFloatQty end) end,
                             UndoneDPQty=case @FinishType when 1 then UndoneDPQty-@QPQty-@DPQty-@TrashQty else UndoneDPQty end,UndoneDPFloatQty=case @FinishType when 1 then UndoneDPFloatQty-@QPFloatQty-@DPFloatQty-@TrashFloatQty else UndoneDPFloatQty end,
                             UndoneTrashQty=case @FinishType when 2 then UndoneTrashQty-@QPQty-@DPQty-@TrashQty else UndoneTrashQty end,UndoneTrashFloatQty=case @FinishType when 2 then UndoneTrashFloatQty-@QPFloatQty-@DPFloatQty-@TrashFloatQty else UndoneTrashFloatQty end
                             where billnumberid=@frombillnumberid and billtype=@frombilltype and id=@frombillid;

                             update Bill_SubcontractTaskBill_Product set 
                             InStockQty=QPQty+DPQty+TrashInStockQty,InStockFloatQty=QPFloatQty+DPFloatQty+TrashInStockFloatQty
                             where billnumberid=@frombillnumberid and billtype=@frombilltype and id=@frombillid;

                             fetch next from a_test_main into @frombillnumberid, @frombilltype, @frombillid, @FinishType, @IfTrashInStock, @QPQty, @QPFloatQty, @DPQty, @DPFloatQty, @TrashQty, @TrashFloatQty, @TrashInStockQty, @TrashInStockFloatQty
                          end
		                  close a_test_main
		                  deallocate a_test_main
	                  end;";


            // FinishType 2 example with the same QP 3, DP 1 and Trash 2: the original line gets QP
            // +3, DP +1, Trash -4 and UndoneTrash -6. TrashInStock drops by 4, or by 6 when
            // IfTrashInStock=1. The first statement updates every task line the receipt points to,
            // rework lines included. The cursor then adjusts the original line each rework line
            // came from. Both run in the caller's transaction.
            db.Execute(strSql, parameters, db.Transaction);
        }

        /// <summary>
        /// A read-only check: it only queries and throws and never writes. The PromptException code
        /// 9 and the row number in the message point the user to the receipt line over the limit.
        /// </summary>
        private void Post_Before_CheckReceiveReworkQty(IDbContext db, PassBillIndexEntity entity)
        {
            // Groups this receipt's product lines (ProductType=1) by task line. It then keeps only
            // rework task lines (IsMain=0, FinishType 1 or 2) and sums them per original task
            // line: concession quantity into dqty and scrap quantity into tqty. It returns the
            // first original line whose stored DPQty or TrashQty is smaller than that sum.
            // Example: the original line has DPQty 10, and two rework receipts against it total
            // 12, so it is returned.
            string strSql = @"select TOP 1 b.showorder,a.DPQty,b.dqty,a.TrashQty,tqty,p.fullname from Bill_SubcontractTaskBill_Product a         
                        inner join (select A.frombillnumberid,a.frombilltype,a.frombillid,b.showorder,SUM(case A.FinishType when 1 then b.qty else 0 end) dqty,SUM(case A.FinishType when 2 then b.qty else 0 end) tqty from Bill_SubcontractTaskBill_Product A
                        inner join
                        (select taskbillnumberid, taskbilltype, taskbillid,
                        Sum(qty) Qty,MIN(ShowOrder) ShowOrder
                        from Bill_SubcontractReceiveBill_Product where billnumberid = @billnumberid and billtype = @billtype and producttype=1
                        group by taskbillnumberid,taskbilltype,taskbillid) b on a.billnumberid = b.taskbillnumberid and a.billtype = b.taskbilltype and a.id = b.taskbillid
                        inner join Bill_SubcontractOrderIndex c on a.billnumberid=c.billnumberid and a.billtype=c.billtype
                        where c.IsMain=0 and A.FinishType in (1,2) Group by A.frombillnumberid,a.frombilltype,a.frombillid,b.showorder) b on a.billnumberid = b.frombillnumberid and a.billtype = b.frombilltype and a.id = b.frombillid
                        inner join bas_ptype p on a.PID=p.PID
                        where a.DPQty<b.dqty or a.TrashQty<tqty;";
            // TOP 1 has no ORDER BY, so when several original lines are over their limit, any one
            // of them may be the one reported. The query runs in the caller's transaction, so it
            // sees rows written earlier in that transaction.
            dynamic obj = db.QueryFirstOrDefault(strSql, new
            {
                billnumberid = entity.BillNumberID,
                billtype = entity.BillType
            }, db.Transaction);
            // No row means every original line still has room for the rework quantities.
            if (obj != null)
            {
                // showorder is zero-based, so the message shows it plus one. The concession check
                // runs first, so only one message is raised even when both limits are exceeded.
                // Code 9 is passed to PromptException with the message.
                if (obj.DPQty < obj.dqty)
                {
                    // Quantities are shown through FormaDigit with the quantity precision setting.
                    // The dynamic values are cast to decimal for that call.
                    throw new PromptException(9, $@"第{obj.showorder + 1}行，调返工任务单，产成品（{obj.fullname}）验收数量合计{DigitConfigSetting.FormaDigit((decimal)obj.dqty, DigitType.Qty).ToString()}不能超过主任务单的入库次品数量{DigitConfigSetting.FormaDigit((decimal)obj.DPQty, DigitType.Qty).ToString()}，请修改验收数量。");
                }
                else if (obj.TrashQty < obj.tqty)
                {
                    // The scrap message mirrors the concession one and uses tqty and TrashQty.
                    throw new PromptException(9, $@"第{obj.showorder + 1}行，调返工任务单，产成品（{obj.fullname}）验收数量合计{DigitConfigSetting.FormaDigit((decimal)obj.tqty, DigitType.Qty).ToString()}不能超过主任务单的入库废品数量{DigitConfigSetting.FormaDigit((decimal)obj.TrashQty, DigitType.Qty).ToString()}，请修改验收数量。");
                }
            }
        }

        /// <summary>
        /// 装载要生成质检报告。
        /// </summary>
        public SubcontractReceiveBillIndex_LoadBillDto LoadQCBill(DomainEntityContext context, string BillNumberID, string DetailID)
        {
            // An empty BillNumberID returns null without querying. Only the first id of the list
            // is used for the header.
            if (string.IsNullOrEmpty(BillNumberID))
            {
                return null;
            }
            //获取返回对象(只读取直接上游的单据字段即可，不要读取多层级的单据字段)
            SubcontractReceiveBillIndex_LoadBillDto returnBill = new SubcontractReceiveBillIndex_LoadBillDto();

            var db = context.dbContext;
            // The inner joins require the employee, department, warehouse and dealer on the report
            // to exist. A report without any one of them is not found.
            var pq = db.Queryable<Bill_SubcontractQCBillEntityDto>()
                .InnerJoin<EmployeeEntity>((a, b) => a.EID == b.EID)
                .InnerJoin<DtypeEntity>((a, b, c) => a.DID == c.DID)
                .InnerJoin<StypeEntity>((a, b, c, d) => a.SID == d.SID)
                .InnerJoin<BtypeEntity>((a, b, c, d, e) => a.DealBID == e.BID)
                .Where(a => a.BillNumberId == Convert.ToInt64(BillNumberID.Split(',')[0])
                            && a.BillType == BillType.SUBCONTRACT_QCBILL_VCHTYPE.ToInt());
            // Maps the report header into the receipt DTO. EID, DID and SID are narrowed to int,
            // and the dealer id and name come from the BtypeEntity join.
            returnBill = pq.Select((a, b, c, d, e) => new SubcontractReceiveBillIndex_LoadBillDto
            {
                BillNumberID = a.BillNumberId,
                BillType = (BillType)a.BillType,
                EID = (int)a.EID,
                EFullName = b.FullName,
                DID = (int)a.DID,
                DFullName = c.FullName,
                SID = (int)a.SID,
                SFullName = d.FullName,
                DealBid = a.DealBID,
                DealBname = e.FullName

            }).Single();
            if(returnBill==null)
            {
                throw new MessageException("单据不存在");
            }

            //据源单号获取源单据的任务单ID
            var taskIds = db.Queryable<Bill_SubcontractQCBillEntity>().Where(a => a.BillNumberId == Convert.ToInt64(BillNumberID.Split(',')[0])
                                                                                  && DetailID.Split(',').Select(b=>Convert.ToInt64( b)).Contains(a.ID))
                                                                                  .Select(a => a.TaskBillNumberID).Distinct()
                                                                                  .ToList();

            // When several task bills match, only the first row is used for the dealer, currency
            // and rate.
            var order =  db.Queryable<Bill_SubcontractOrderIndexEntity>()
            .InnerJoin<BtypeEntity>((a, b) => a.DealBID == b.BID)
            .Where(a => taskIds.Contains(a.BillNumberID))
            .Select((a,b) => new { 
                BID=a.DealBID,
                BFullName=b.FullName,
                CID=a.CID,
                Rate=a.Rate
            }).First();
            // If no task bill with a matching dealer is found for the listed report lines, the
            // load stops here.
            if(order==null)
            {
                throw new MessageException("任务单据不存在");
            }
            // Dealer, currency and rate come from the task bill. Employee, department, warehouse
            // and the report's own dealer fields stay as they were read from the inspection
            // report.
            returnBill.Bid = order.BID;
            returnBill.Bfullname = order.BFullName;
            returnBill.Cid = order.CID;
            returnBill.Rate = order.Rate;
            // The loaded receipt is marked as a draft.
            returnBill.Draft = true;
            SqlDbParameters parames = new SqlDbParameters();

            // Here DetailID holds inspection report line ids, and it is passed unchanged as the
            // procedure's ProductDetailID.
            parames.Add("@ProductDetailID", DetailID);
            List<SubcontractReceiveBill_Product_LoadBillDto> products = db.Query<SubcontractReceiveBill_Product_LoadBillDto>("Gp_LoadUp_Product_SubcontractQCBillDetail",
                                                    parames, commandType: CommandType.StoredProcedure).ToList<SubcontractReceiveBill_Product_LoadBillDto>();
            // The same upstream enrichment as in the task-bill path.
            FillInfo(db, products);
            returnBill.products = products;
            //验收单详细无生产物料信息 取任务单详细非报废的
            List<SubcontractReceiveBill_Material_LoadBillDto> details = db.Query<SubcontractReceiveBill_Material_LoadBillDto>("Gp_LoadUp_Material_SubcontractTaskBillDetail",
                                     new { 
                                         DetailID=DetailID,
                                         TrashType=1
                                     }, commandType: CommandType.StoredProcedure).ToList<SubcontractReceiveBill_Material_LoadBillDto>();
            // Unlike LoadTaskBill, this path sends TrashType=1 along with the detail ids to the
            // material procedure.
            returnBill.details = details;

            return returnBill;
        }



        /// <summary>
        /// 回写质检表
        /// </summary>
        public void Post_Write_QCBillDataHandle(IDbContext db, PassBillIndexEntity input)
        {
            // Runs only for bill type 804 and only for receipt lines whose source type is 828.
            // Other bill types pass through without change. This first block handles lines that
            // come from a pass line of an inspection report (FromBillID>0 and FromFailBillID=0).
            // It moves the received quantity from the Refer columns to the Reach columns and the
            // Total columns of that inspection line. ISNULL makes a missing counter count as zero.
            string strSql = @"IF @billtype=804 AND EXISTS(
		                    SELECT BillNumberID
		                    FROM Bill_SubcontractReceiveBill_Product
		                    WHERE BillNumberID=@billnumberid AND BillType=@billtype AND FromBillType=828 AND FromBillID>0 AND FromFailBillID=0
	                    )
	                    BEGIN
		                    UPDATE a
		                    SET 
			                    ReachTotalQty=ISNULL(a.ReachTotalQty,0)+ISNULL(b.Qty,0),ReachFloatTotalQty=ISNULL(a.ReachFloatTotalQty,0)+ISNULL(b.FloatQty,0),
			                    ReachQty=ISNULL(a.ReachQty,0)+ISNULL(b.Qty,0),ReachFloatQty=ISNULL(a.ReachFloatQty,0)+ISNULL(b.FloatQty,0),
			                    ReferQty=ISNULL(a.ReferQty,0)-ISNULL(b.Qty,0),ReferFloatQty=ISNULL(a.ReferFloatQty,0)-ISNULL(b.FloatQty,0),
			                    ReferTotalQty=ISNULL(a.ReferTotalQty,0)-ISNULL(b.Qty,0),ReferFloatTotalQty=ISNULL(a.ReferFloatTotalQty,0)-ISNULL(b.FloatQty,0)
		                    FROM Bill_SubcontractQCBill a
		                    INNER JOIN
		                    (
			                    SELECT a.BillNumberID,a.BillType,a.ID,SUM(b.Qty) Qty,SUM(b.FloatQty) FloatQty
			                    FROM Bill_SubcontractQCBill a
			                    INNER JOIN  Bill_SubcontractReceiveBill_Product	b
			                    ON b.FromBillNumberID=a.BillNumberId
			                    AND b.FromBillType=a.BillType
			                    AND b.FromBillID=a.ID
			                    WHERE b.BillNumberID=@billnumberid AND b.BillType=@billtype AND b.FromBillType=828 AND b.FromBillID>0 AND b.FromFailBillID=0
			                    GROUP BY a.BillNumberID,a.BillType,a.ID
		                    ) b
		                    ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.ID=b.ID
	                    END


	                    IF @billtype=804 AND EXISTS(
		                    SELECT BillNumberID
		                    FROM Bill_SubcontractReceiveBill_Product
		                    WHERE BillNumberID=@billnumberid AND BillType=@billtype AND FromBillType=828 AND FromFailBillID>0
	                    )
	                    BEGIN
		                    UPDATE a
		                    SET 
			                    ReachQty=ISNULL(a.ReachQty,0)+ISNULL(b.Qty,0),ReachFloatQty=ISNULL(a.ReachFloatQty,0)+ISNULL(b.FloatQty,0),
			                    ReferQty=ISNULL(a.ReferQty,0)-ISNULL(b.Qty,0),ReferFloatQty=ISNULL(a.ReferFloatQty,0)-ISNULL(b.FloatQty,0)
		                    FROM Bill_SubcontractQCFailBill a
		                    INNER JOIN
		                    (
			                    SELECT a.BillNumberID,a.BillType,a.ID,SUM(b.Qty) Qty,SUM(b.FloatQty) FloatQty
			                    FROM Bill_SubcontractQCFailBill a
			                    INNER JOIN  Bill_SubcontractReceiveBill_Product	b
			                    ON b.FromBillNumberID=a.BillNumberId
			                    AND b.FromBillType=a.BillType
			                    AND b.FromFailBillID=a.ID
			                    WHERE b.BillNumberID=@billnumberid AND b.BillType=@billtype AND b.FromBillType=828 AND b.FromFailBillID>0
			                    AND a.FailType in (1,2)
			                    GROUP BY a.BillNumberID,a.BillType,a.ID
		                    ) b
		                    ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.ID=b.ID

		
		                    --让步接收不回写Bill_SubcontractQCBill的ReachQty数量，ReferQty数量，但是要写ReferTotalQty,ReachTotalQty

		                    UPDATE a
		                    SET 
			                    ConcessionReachQty=ISNULL(a.ConcessionReachQty,0)+ISNULL(b.ConcessionQty,0),ConcessionReachFloatQty=ISNULL(a.ConcessionReachFloatQty,0)+ISNULL(b.ConcessionFloatQty,0),
			                    ConcessionReferQty=ISNULL(a.ConcessionReferQty,0)-ISNULL(b.ConcessionQty,0),ConcessionReferFloatQty=ISNULL(a.ConcessionReferFloatQty,0)-ISNULL(b.ConcessionFloatQty,0),	
			                    TrashReachQty=ISNULL(a.TrashReachQty,0)+ISNULL(b.TrashQty,0),TrashReachFloatQty=ISNULL(a.TrashReachFloatQty,0)+ISNULL(b.TrashFloatQty,0),
			                    TrashReferQty=ISNULL(a.TrashReferQty,0)-ISNULL(b.TrashQty,0),TrashReferFloatQty=ISNULL(a.TrashReferFloatQty,0)-ISNULL(b.TrashFloatQty,0),	
			                    ReachTotalQty=ISNULL(a.ReachTotalQty,0)+ISNULL(b.ConcessionQty,0)+ISNULL(b.TrashQty,0),ReachFloatTotalQty=ISNULL(a.ReachFloatTotalQty,0)+ISNULL(b.ConcessionFloatQty,0)+ISNULL(b.TrashFloatQty,0),
			                    ReferTotalQty=ISNULL(a.ReferTotalQty,0)-ISNULL(b.ConcessionQty,0)-ISNULL(b.TrashQty,0),ReferFloatTotalQty=ISNULL(a.ReferFloatTotalQty,0)-ISNULL(b.ConcessionFloatQty,0)-ISNULL(b.TrashFloatQty,0)
		                    FROM Bill_SubcontractQCBill a
		                    INNER JOIN 
		                    (
                                SELECT a.BillNumberID,a.BillType,a.BillID,
                                SUM(case when FailType=1 then b.Qty else 0 end) ConcessionQty,SUM(case when FailType=1 then b.FloatQty else 0 end) ConcessionFloatQty,
                                SUM(case when FailType=2 then b.Qty else 0 end) TrashQty,SUM(case when FailType=2 then b.FloatQty else 0 end) TrashFloatQty
			                    FROM Bill_SubcontractQCFailBill a
			                    INNER JOIN  Bill_SubcontractReceiveBill_Product	b
			                    ON b.FromBillNumberID=a.BillNumberId
			                    AND b.FromBillType=a.BillType
			                    AND b.FromFailBillID=a.ID
			                    WHERE b.BillNumberID=@billnumberid AND b.BillType=@billtype AND b.FromBillType=828 AND b.FromFailBillID>0
			                    AND a.FailType in (1,2)
			                    GROUP BY a.BillNumberID,a.BillType,a.BillID
		                    ) b
		                    ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.ID=b.BillID

	                    END

	                    IF @billtype=804 AND EXISTS(
		                    SELECT BillNumberID
		                    FROM Bill_SubcontractReceiveBill_Product
		                    WHERE BillNumberID=@billnumberid AND BillType=@billtype AND FromBillType=828 AND FromBillID>0
	                    )
	                    BEGIN
		                    --回写IsDone，这里的IsDone对应Bill_SubcontractPQIndex中的IsDone

		                    UPDATE a
		                    SET 
			                    IsDone=CASE WHEN ISNULL(a.ReachQty,0)>=ISNULL(ISNULL(a.PQReachQty,0)-(ISNULL(a.ConcessionQty,0)+ISNULL(a.TrashQty,0)+ISNULL(a.RejectQty,0)) ,0) AND ISNULL(a.ConcessionReachQty,0)>=ISNULL(a.ConcessionQty,0) AND ISNULL(a.TrashReachQty,0)>=ISNULL(a.TrashQty,0) THEN 1 ELSE 0 END
		                    FROM Bill_SubcontractQCBill a
		                    INNER JOIN  Bill_SubcontractReceiveBill_Product	b
		                    ON b.FromBillNumberID=a.BillNumberId
		                    AND b.FromBillType=a.BillType
		                    AND b.FromBillID=a.ID
		                    WHERE b.BillNumberID=@billnumberid AND b.BillType=@billtype AND b.FromBillType=828 


		                    UPDATE a
		                    SET IsQCDone=CASE WHEN ISNULL(b.DoneCounts,0)=ISNULL(b.TotalCounts,0) THEN 1 ELSE 0 END
		                    FROM Bill_SubcontractPQIndex a
		                    INNER JOIN
		                    (
			                    SELECT a.BillNumberID,a.BillType,SUM(CASE WHEN a.IsDone=0 THEN 0 ELSE 1 END) DoneCounts,COUNT(*) TotalCounts
			                    FROM Bill_SubcontractQCBill a
			                    WHERE EXISTS
			                    (
				                    SELECT b.BillNumberID 
				                    FROM Bill_SubcontractReceiveBill_Product b
				                    WHERE b.FromBillNumberID=a.BillNumberId AND b.FromBillType=a.BillType
				                    AND b.BillNumberID=@billnumberid AND b.BillType=@billtype
			                    )
			                    GROUP BY a.BillNumberID,a.BillType
		                    ) b
		                    ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
	                    END";
            // The second block covers lines from failed inspection lines (FromFailBillID>0,
            // FailType 1 or 2). It moves quantity from Refer to Reach on the fail line. On the
            // parent report line it adds concession (FailType 1) and scrap (FailType 2) to their
            // own Reach columns and to ReachTotalQty. The third block marks a report line done
            // when ReachQty reaches PQReachQty minus Concession, Trash and Reject, and concession
            // and scrap reach their targets. Example: PQReachQty 100 with 5, 3 and 2 needs
            // ReachQty 90. IsQCDone becomes 1 only when every report line of that index is done.
            db.Execute(strSql, new
            {
                billnumberid = input.BillNumberID,
                billtype = input.BillType
            }, db.Transaction);


        }
        #endregion
    }


}
