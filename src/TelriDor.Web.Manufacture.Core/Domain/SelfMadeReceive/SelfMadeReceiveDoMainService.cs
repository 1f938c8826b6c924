/*
 * Builds, saves and approves finished-goods receipts drawn from production task, dispatch and QC
 * orders. Each Load method reads a header from one source index using the first id of a
 * comma-separated list. It then fills product lines from a stored procedure, enriches them through
 * FillInfo and attaches material lines. Save runs the dog, token, account and bill-code checks in
 * CheckBillIndex before SaveCore inserts or updates the header and hands the same context to the
 * material and product child services. At approval the check procedures run first, and the
 * write-back methods then add this receipt's quantities onto task, dispatch and QC lines inside
 * db.Transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using TelriDor;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Logger;
using Galbenia.Web.Script;
using Galbenia.Dependency;
using TelriDor.Repository.Entitys.Bas;
using StypeEntity = TelriDor.Repository.Entitys.Bas.StypeEntity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC;
using DbType = System.Data.DbType;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive
{
    /// <summary>
    /// Domain service for finished-goods receipts. It loads source orders into a new receipt, saves
    /// receipts, and at approval checks them and writes quantities back to task, dispatch and QC
    /// orders.
    /// </summary>
    public class SelfMadeReceiveDoMainService : BillBaseDominService, ISelfMadeReceiveDoMainService
        , ISaveBillDomainProvider<Bill_SelfMadeIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// Writes the receipt's material lines. SaveCore calls it with the whole save context,
        /// after the header and before productDomain.
        /// </summary>
        SelfMadeReceiveMaterialDomainService materialDomain;
        /// <summary>
        /// Writes the receipt's product lines. It is the last step of SaveCore, after the header
        /// and the materials.
        /// </summary>
        SelfMadeReceiveProductDomainService productDomain;
        /// <summary>
        /// Gives the tenant id for the account-state checks and the user id stored as Reviser when
        /// an existing header is updated.
        /// </summary>
        private readonly ITelriDorSession session;
        /// <summary>
        /// The material and product child services are created here, not injected, so each instance
        /// of this service has its own pair.
        /// </summary>
        public SelfMadeReceiveDoMainService(ITelriDorSession session, IDogsAppService dog)
            : base(dog)
        {
            this.session = session;
            materialDomain = new SelfMadeReceiveMaterialDomainService();
            productDomain = new SelfMadeReceiveProductDomainService();
        }
        #region 加载生产领料任务单
        /// <summary>
        /// Only the first comma-separated id is used to read the header. The whole list is still
        /// passed to the product procedure. If the first id is empty, the header comes back as an
        /// empty DTO and only products and materials are filled in.
        /// </summary>
        public SelfMadeReceiveBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, string DetailID, string ProductDetailID)
        {
            // Without this default, the products and details assignments below would hit a null
            // entity whenever the header query is skipped.
            SelfMadeReceiveBillIndex_LoadBillDto entity = new SelfMadeReceiveBillIndex_LoadBillDto();
            var db = context.dbContext;

            // For BillNumberID "12,15" the header is read for 12 only. For ",15" the first element
            // is empty and the header query is skipped. A null BillNumberID throws on Split.
            if (BillNumberID.Split(',')[0] != "")
            {
                #region 加载单表单据
                var param = new SqlDbParameters();
                // The header must be a task order of the task-bill type. An id that exists only
                // under another type is treated as missing.
                param.Add("@billtype", BillType.SELFMADE_TASKBILL_VCHTYPE);
                param.Add("@billnumberid", BillNumberID.Split(',')[0]);

                // LEFT JOINs keep the header when the employee or department row is absent,
                // leaving efullname or dfullname null. FirstOrDefault gives null when nothing
                // matches, and the check below turns that into an error.
                entity = db.Query<SelfMadeReceiveBillIndex_LoadBillDto>(@"
                                                SELECT	idx.BillType
                                                        ,idx.EID
                                                        ,e.FullName AS efullname
                                                        ,idx.DID
                                                        ,d.fullname AS dfullname
                                                        ,idx.billnumberid
                                                FROM dbo.Bill_SelfMadeOrderIndex idx
                                                LEFT JOIN dbo.Bas_Employee e ON idx.EID=e.EID
                                                LEFT JOIN dbo.Bas_Department d ON idx.DID=d.DID
                                                WHERE idx.BillType= @billtype AND idx.BillNumberId= @billnumberid     ", param).FirstOrDefault();

                // Stops the load when the first id names no task order of this bill type.
                if (entity == null)
                { throw new FatalException("单据不存在！"); }

                #endregion
            }

            // The product procedure gets the full comma-separated list, so lines of every listed
            // order can load even though the header came only from the first.
            var prams = new SqlDbParameters();
            prams.Add("@BillNumberID", BillNumberID);
            prams.Add("@DetailID", DetailID);
            prams.Add("@ProductDetailID", ProductDetailID);
            // Products must be loaded before FillInfo runs, because FillInfo builds its id list
            // from their TaskBillID values.
            var products = db.Query<SelfMadeReceiveBill_Product_LoadBillDto>("Gp_LoadUpBill_Product_TaskBillDetail", prams, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
            // FillInfo updates these DTOs in place, so the list stored on the entity already
            // carries the plan and sales-order fields.
            this.FillInfo(db, products);
            entity.products = products;

            // Materials are chosen by DetailID alone. Neither the order ids nor ProductDetailID
            // reach this procedure.
            var details = db.Query<SelfMadeReceiveBill_Material_LoadBillDto>("Gp_LoadUpBill_Material_TaskBillDetail", new { DetailID = DetailID }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
            entity.details = details;

            return entity;
        }

        /// <summary>
        /// Looks up plan and sales-order data for all products in one procedure call, using a
        /// comma-joined list of TaskBillID values, then copies it onto each product. Products with
        /// TaskBillNumberID of 0 or less keep their values.
        /// </summary>
        public void FillInfo(IDbContext db, List<SelfMadeReceiveBill_Product_LoadBillDto> products)
        {
            // Every product contributes its TaskBillID, whatever its TaskBillNumberID. The
            // positive-number rule is applied only later, when values are copied.
            var billnumberids = products.Select(product => product.TaskBillID);
            // For TaskBillIDs 3, 8 and 8 this gives "3,8,8". Duplicates stay in. An empty product
            // list gives an empty string, which is still sent to the procedure.
            var TaskBillnumberids = string.Join<int>(",", billnumberids);
            // One procedure call covers all products. The rows are then searched in memory once
            // per product, so a list of n products scans the result n times.
            var infoArray = Gp_GetReceivgeBillUpBillInfo(db, TaskBillnumberids);
            foreach (var product in products)
            {
                // The gate is TaskBillNumberID, but the lookup row is matched on TaskBillID.
                if (product.TaskBillNumberID > 0)
                {
                    // Rows are matched on the "id" column. -1 is used as the default so that a row
                    // with no id matches no product.
                    var info = infoArray.Where(item => item.GetValue("id", -1) == product.TaskBillID).FirstOrDefault();
                    // A product with no matching row keeps the values it was loaded with. Nothing
                    // is cleared.
                    if (info == null) { continue; }
                    // Text fields fall back to an empty string and ids and types fall back to 0.
                    // These are the defaults passed as GetValue's second argument.
                    product.PlanBillCode = info.GetValue("planbillcode", "");
                    product.EfullName = info.GetValue("efullname", "");
                    product.EID = info.GetValue("eid", 0);
                    product.SaleOrderBillcode = info.GetValue("saleorderbillcode", "");
                    product.BfullName = info.GetValue("bfullname", "");
                    product.SaleOrderBillnumberId = info.GetValue("saleorderbillnumberid", 0);
                    product.SaleOrderBillType = info.GetValue("saleorderbilltype", 0);
                    product.PlanBillnumberId = info.GetValue("planbillnumberid", 0);
                    product.PlanBillType = info.GetValue("planbilltype", 0);
                }

            }

        }

        /// <summary>
        /// Runs the lookup procedure in db.Transaction with the comma-joined ids as its single
        /// parameter. It returns the rows as a hash-object list read by column name.
        /// </summary>
        private IHashObjectList Gp_GetReceivgeBillUpBillInfo(IDbContext db, string TaskBillnumberids)
        {
            return db.Select("[Gp_GetReceivgeBillUpBillInfo]", new { lstbillnumberIds = TaskBillnumberids }, db.Transaction, null, System.Data.CommandType.StoredProcedure, true);
        }
        #endregion
        #region 保存单据
        /// <summary>
        /// 保存方法
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeIndex_Entity> context)
        {
            var db = context.dbContext;
            var bill = context.Entity;
            // Both the database context and the entity are needed before anything is written.
            if (db == null || bill == null)
            { throw new NullReferenceException("Save"); }
            // Checks that the account is active before the other checks run. CheckBillIndex
            // repeats this check.
            new CommonDomainValidator(context.dbContext).CheckAccountActived(session.TenantId);
            // Runs the dog info, token and account checks, then the bill-code check. The first
            // failure throws, and Save goes no further.
            CheckBillIndex(context);
            CheckBillDetails(context);
            // Runs only after the header checks pass, so a rejected bill writes nothing.
            SaveCore(context);
            // BillCode is read after SaveCore, so the message shows the code as saved.
            var msg = string.Format("编号为：{0}的单据保存成功！", bill.BillCode);
            // BillNumberid carries the id that SaveCore set, so for a new bill the caller receives
            // the key created by the insert.
            return new BillHandleResult()
            {
                BillNumberid = bill.BillNumberID,
                Type = MsgType.WithOk,
                Message = msg
            };
        }

        /// <summary>
        /// Does no validation of its own. It assumes Save has already run CheckBillIndex on the
        /// same context.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SelfMadeIndex_Entity> context)
        {
            var db = context.dbContext;
            var bill = context.Entity;
            // An id of 0 or less means a new bill. It is inserted as a draft and gets its id from
            // the insert, and the child services that save next rely on that id.
            if (bill.BillNumberID <= 0)
            {
                // Set on the entity before Insert so the new row is stored as a draft.
                bill.Draft = true;
                bill.BillNumberID = BillIndexSave(context);
            }
            else
            {
                // CreateDate and Draft are absent from the UPDATE, so an existing bill keeps the
                // values written at insert.
                BillIndexUpdate(context);
            }
            // Materials are saved before products. Both services read the header fields and
            // BillNumberID from the same context entity.
            materialDomain.Save(context);
            productDomain.Save(context);
        }

        /// <summary>
        /// 保存索引表
        /// </summary>
        /// <param name="context"></param>
        private long BillIndexSave(DomainEntityContext<Bill_SelfMadeIndex_Entity> context)
        {
            var db = context.dbContext;
            var bill = context.Entity;
            // CreateDate and BillTime are set only on insert. BillTime is BillDate with the
            // current time of day added.
            bill.CreateDate = DateTime.Now;
            bill.BillTime = bill.BillDate.ToDayAppendNowTime();
            // Insert returns the new key as a long, and SaveCore writes it back to BillNumberID.
            // db.Transaction is passed so the insert belongs to the caller's transaction.
            return db.Insert<Bill_SelfMadeIndex_Entity>(bill, db.Transaction);
        }

        private void BillIndexUpdate(DomainEntityContext<Bill_SelfMadeIndex_Entity> context)
        {
            var db = context.dbContext;
            var bill = context.Entity;
            // Builds one UPDATE statement. The allModify fragment enters the middle of its SET
            // list through the {0} placeholder of string.Format.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("UPDATE dbo.Bill_SelfMadeIndex SET ");
            // The BillDate and BillTime assignments are added only when IsAllModify is false.
            // BillTime keeps the bill's date with the server's current time.
            var allModify = bill.IsAllModify ? "" : ",[BillDate] =@BillDate,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)";
            // CONVERT style 23 turns @BillDate into yyyy-mm-dd text and style 14 gives the
            // server's hh:mi:ss:mmm. BillTime therefore joins the bill's day with the database
            // clock's time of day. Every other value is a parameter, and only the fixed allModify
            // text is formatted into the SQL.
            sql.AppendLine(string.Format(@"[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[DID] =@DID
                            ,[OtherInOutType] = @OtherInOutType   
                            ,[EID] =@EID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[IfAudit]=@IfAudit
                            {0}
                            ,[Maker] =@Maker 
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[KINID] =@KINID
                            ,[IsNormalCost] = @IsNormalCost
                            ,TotalQty=@TotalQty
                            ,Totalmoney=@Totalmoney
                            ,[IfGetLastMatr] = @IfGetLastMatr
                            ,[OtherFee] = @OtherFee
                            ,[IfTrashInStock] = @IfTrashInStock
                            ,KOutID=@KOutID
                            ,IsAutoGenerateMaterBill=@IsAutoGenerateMaterBill
                            ,CargoID=@CargoID
                            ,ModifyProductionMaterialQty = @ModifyProductionMaterialQty
                            ", allModify));

            // Id and type must both match. An entity whose BillType differs from the stored row
            // updates nothing, and the affected-row count from Execute is not checked.
            sql.AppendLine(@"WHERE BillnumberID=@billnumberid AND billtype=@billtype");
            var param = new SqlDbParameters();
            param.Add("@billnumberid", bill.BillNumberID);
            param.Add("@billtype", bill.BillType);
            param.Add("@TotalQty", bill.TotalQty);
            param.Add("@Totalmoney", bill.TotalMoney);
            // @BillDate is always added, even when IsAllModify leaves it out of the SET list. SQL
            // Server ignores a parameter that the statement never references.
            param.Add("@BillDate", bill.BillDate);
            param.Add("@BillCode", bill.BillCode);
            param.Add("@SID", bill.SID);
            param.Add("@DID", bill.DID);
            param.Add("@OtherInOutType", bill.OtherInOutType);
            param.Add("@EID", bill.EID);
            param.AddInt("@IfAudit", bill.IfAudit);
            param.AddString("@Explain", bill.Explain);
            param.AddString("@Comment", bill.Comment);
            // Maker comes from the entity, so the caller must send the stored maker back, or the
            // column is overwritten with whatever the entity holds.
            param.Add("@Maker", bill.Maker);
            // Reviser is always the current session user, whatever the entity holds.
            param.Add("@Reviser", session.UserId);
            param.Add("@IfGetLastMatr", bill.IfGetLastMatr);
            // LastUpdateTime uses the application server's clock, while BillTime in the SQL uses
            // the database server's getdate().
            param.Add("@LastUpdateTime", DateTime.Now);
            param.Add("@KINID", bill.KInID);
            param.Add("@IsNormalCost", bill.IsNormalCost);
            param.Add("@KOutID", bill.KOutID);
            param.Add("@IsAutoGenerateMaterBill", bill.IsAutoGenerateMaterBill);
            param.Add("@CargoID", bill.CargoID);
            param.Add("@OtherFee", bill.OtherFee);
            param.Add("@IfTrashInStock", bill.IfTrashInStock);
            param.Add("@ModifyProductionMaterialQty",bill.ModifyProductionMaterialQty);
            // Runs in db.Transaction, so the header update is committed or rolled back together
            // with the rest of the caller's transaction.
            db.Execute(sql.ToString(), param, db.Transaction);
        }
        #endregion
        #region 审核前检测
        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeIndex_Entity> context)
        {
            var db = context.dbContext;
            var input = context.Entity;

            //狗锁验证
            var vResult = dog.ValidateDogInfo(db);
            // ThrowError is given true when Code is anything other than "SUCCESS", and then uses
            // the returned Msg as the error text.
            BillHandleResultException.ThrowError(vResult.Code != "SUCCESS", vResult.Msg);

            //token验证            
            vResult = dog.ValidateToken(db);
            // The token check reuses vResult. The dog info result is no longer needed once it has
            // passed.
            BillHandleResultException.ThrowError(vResult.Code != "SUCCESS", vResult.Msg);

            //是否授权
            vResult = dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            // The account check is given the master database name from ConnectionUtils as well as
            // the tenant db context.
            BillHandleResultException.ThrowError(vResult.Code != "SUCCESS", vResult.Msg);

            //账套状态
            var commonDomainValidator = new CommonDomainValidator(context.dbContext);
            commonDomainValidator.CheckAccountActived(session.TenantId);
            //单据编号存在性
            if (!input.BillCode.IsNullOrEmpty() || !input.IfGenerate)
            {
                // The code check is skipped only when BillCode is empty and IfGenerate is true. An
                // empty code with IfGenerate false is still checked. With IfBillCode off, the
                // plain CheckBillCode is used.
                if (!UserConfigSetting.IfBillCode)
                {
                    commonDomainValidator.CheckBillCode((BillType)input.BillType, input.BillCode, input.BillNumberID);
                }
                else
                {
                    // With IfBillCode on, the confirm variant of the same code check is used
                    // instead.
                    commonDomainValidator.CheckBillCodeWithConfirm((BillType)input.BillType, input.BillCode, input.BillNumberID);
                }
            }
        }

        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeIndex_Entity> context)
        {
        }
        #endregion
        #region 审核前存储过程检测——存在任何返回值都不让审核
        //审核前保存检测自制单据检测
        public void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            // The general self-made check gets the receipt id, its type and the name of its
            // product table. It answers through @intReturn and @strMsg.
            var param = new SqlDbParameters();

            param.Add("@intBillNumberID", entity.BillNumberID);
            param.Add("@intBillType", entity.BillType);
            param.Add("@strDetailTableName", "Bill_SelfMadeReceiveBill");
            param.AddOutParams("@intReturn", 0, DbType.Int32);
            param.AddOutParams("@strMsg", "", DbType.String);
            // Runs in db.Transaction, so the procedure sees rows already written earlier in the
            // same approval.
            db.Execute("GP_Post_Before_CheckSelfMade", param, db.Transaction, null, System.Data.CommandType.StoredProcedure);

            // The output parameters can only be read after Execute returns. Any non-zero
            // @intReturn stops approval and passes the procedure's message to the user.
            var intReturn = param.Get<int>("@intReturn");
            var strMsg = param.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                // PromptException takes the procedure's return code and message unchanged.
                throw new PromptException(intReturn, strMsg);
            }
            // The receive-specific check runs only after the general self-made check returns 0.
            this.Post_Before_CheckSelfMadeReceive(db, entity);
        }
        /// <summary>
        /// 审核前保存检测自制单据检测
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        private void Post_Before_CheckSelfMadeReceive(IDbContext db, PassBillIndexEntity entity)
        {
            // Follows the same pattern as the general check but without a detail table name. The
            // receive procedure gets only the id and the type.
            var param = new SqlDbParameters();

            param.Add("@intBillNumberID", entity.BillNumberID);
            param.Add("@intBillType", entity.BillType);
            param.AddOutParams("@intReturn", 0, DbType.Int32);
            param.AddOutParams("@strMsg", "", DbType.String);
            // Shares db.Transaction with the general check, so both procedures see the same
            // uncommitted state.
            db.Execute("GP_Post_Before_CheckSelfMadeReceive", param, db.Transaction, null, System.Data.CommandType.StoredProcedure);

            // A non-zero return blocks approval in the same way as the general check.
            var intReturn = param.Get<int>("@intReturn");
            var strMsg = param.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                throw new PromptException(intReturn, strMsg);
            }

        }
        #endregion

        #region 回写生产任务单数量
        /// <summary>
        /// Runs inside db.Transaction during approval. It first updates the task lines this receipt
        /// points at, then carries the result back to the lines those task lines came from. Running
        /// it twice for the same receipt adds the quantities twice.
        /// </summary>
        public void WriteMainTaskHandle(IDbContext db, PassBillIndexEntity input)
        {
            // This check must run before either update. It reads the from-line DPQty and TrashQty
            // as they are before the cursor subtracts this receipt, so a receipt that would take
            // them below zero is stopped first.
            this.Post_Before_CheckReceiveReworkQty(db, input);
            // Starts empty and is built up with +=. The task-line UPDATE is appended first and the
            // from-line cursor after it.
            var sql_1 = "";
            var param_1 = new SqlDbParameters();
            // Adds this receipt's quantities, grouped by task line, onto
            // Bill_SelfMadeTaskBill_Product. FinishType 0 counts as QP, 1 as DP and 2 as Trash.
            // Only ProductType=1 rows take part. InStockQty grows by QP + DP + TrashInStock, so
            // with QP 5, DP 2, Trash 3 and IfTrashInStock=1 it grows by 7, not 10.
            sql_1 += @"update A set 
                      A.QPQty=A.QPQty+B.QPQty,A.QPFloatQty=A.QPFloatQty+B.QPFloatQty,
                      A.DPQty=A.DPQty+B.DPQty,A.DPFloatQty=A.DPFloatQty+B.DPFloatQty,
                      A.TrashQty=A.TrashQty+B.TrashQty,A.TrashFloatQty=A.TrashFloatQty+B.TrashFloatQty,
                      A.TrashInStockQty=A.TrashInStockQty+B.TrashInStockQty,A.TrashInStockFloatQty=A.TrashInStockFloatQty+B.TrashInStockFloatQty,
                      A.InStockQty=A.InStockQty+B.QPQty+B.DPQty+B.TrashInStockQty,A.InStockFloatQty=A.InStockFloatQty+B.QPFloatQty+B.DPFloatQty+B.TrashInStockFloatQty
                      from Bill_SelfMadeTaskBill_Product A
                      inner join Bill_SelfMadeOrderIndex c on A.billnumberid=C.billnumberid and A.billtype=C.billtype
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
                      from Bill_SelfMadeReceiveBill_Product a
                      inner join Bill_SelfMadeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype
                      where a.billnumberid=@billnumberid and a.billtype=@billtype and a.ProductType=1
                      group by taskbillnumberid,taskbilltype,taskbillid,b.IfTrashInStock) b on a.billnumberid=b.taskbillnumberid and a.billtype=b.taskbilltype and a.id=b.taskbillid;";
            // In the cursor, a from-line of FinishType 1 that receives QP 4, DP 1 and Trash 2
            // gains 4 QP and 2 Trash and loses 6 DP, because DP drops by QP plus Trash. Its
            // UndoneDPQty falls by 7. A second update then resets InStockQty to QP + DP +
            // TrashInStock.
            param_1.Add("@billnumberid", input.BillNumberID);
            // For a FinishType 2 from-line that receives QP 3 and DP 1 with IfTrashInStock 0, QP
            // grows by 3 and DP by 1. Trash and TrashInStock each fall by 4, and UndoneTrashQty
            // falls by 4. With IfTrashInStock 1, TrashInStock also loses any received Trash.
            param_1.Add("@billtype", input.BillType);

            // For each received line whose task line has IsMain=0 and FinishType 1 or 2, this
            // cursor moves the received amounts between the buckets of the task line named by
            // frombillnumberid/frombilltype/frombillid. The first statement has already added them
            // to the task line itself.
            sql_1 += @"declare @frombillnumberid BIGINT, @frombilltype INT, @frombillid BIGINT, @FinishType INT, @IfTrashInStock INT, @QPQty NUMERIC(28,8), @QPFloatQty NUMERIC(28,8), @DPQty NUMERIC(28,8), @DPFloatQty NUMERIC(28,8), @TrashQty NUMERIC(28,8), @TrashFloatQty NUMERIC(28,8), @TrashInStockQty NUMERIC(28,8), @TrashInStockFloatQty NUMERIC(28,8);
	                  begin
		                  declare a_test_main cursor for select a.frombillnumberid,a.frombilltype,a.frombillid,a.FinishType,b.IfTrashInStock,b.QPQty,b.QPFloatQty,b.DPQty,b.DPFloatQty,b.TrashQty,b.TrashFloatQty,b.TrashInStockQty,b.TrashInStockFloatQty
                                                         from Bill_SelfMadeTaskBill_Product A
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
                                                         from Bill_SelfMadeReceiveBill_Product a
                                                         inner join Bill_SelfMadeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype
                                                         where a.billnumberid=@billnumberid and a.billtype=@billtype and a.ProductType=1
                                                         group by taskbillnumberid,taskbilltype,taskbillid,b.IfTrashInStock) b on a.billnumberid=b.taskbillnumberid and a.billtype=b.taskbilltype and a.id=b.taskbillid
                                                         inner join Bill_SelfMadeOrderIndex c on a.billnumberid=c.billnumberid and a.billtype=c.billtype
                                                         where c.IsMain=0 and A.FinishType in (1,2)
		                  open a_test_main;
		                  fetch next from a_test_main into @frombillnumberid, @frombilltype, @frombillid, @FinishType,@IfTrashInStock, @QPQty, @QPFloatQty, @DPQty, @DPFloatQty, @TrashQty, @TrashFloatQty, @TrashInStockQty, @TrashInStockFloatQty
		                  while  @@fetch_status=0
		                  begin
                             update Bill_SelfMadeTaskBill_Product set 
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

                             update Bill_SelfMadeTaskBill_Product set 
                             InStockQty=QPQty+DPQty+TrashInStockQty,InStockFloatQty=QPFloatQty+DPFloatQty+TrashInStockFloatQty
                             where billnumberid=@frombillnumberid and billtype=@frombilltype and id=@frombillid;

                             fetch next from a_test_main into @frombillnumberid, @frombilltype, @frombillid, @FinishType,@IfTrashInStock, @QPQty, @QPFloatQty, @DPQty, @DPFloatQty, @TrashQty, @TrashFloatQty, @TrashInStockQty, @TrashInStockFloatQty
                          end
		                  close a_test_main
		                  deallocate a_test_main
	                  end;";

            // Both batches run as one command, sharing @billnumberid and @billtype.
            db.Execute(sql_1, param_1, db.Transaction);
        }

        /// <summary>
        /// 审核前检测返工验收数量不能超过主任务单的入库次品、废品数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        private void Post_Before_CheckReceiveReworkQty(IDbContext db, PassBillIndexEntity entity)
        {
            // Returns at most one from-line whose DP or Trash stock is smaller than the rework
            // quantity this receipt claims against it. Showorder is the lowest receipt row for
            // that task line, used only in the message.
            var sql = @"select TOP 1 b.showorder,a.DPQty,b.dqty,a.TrashQty,tqty,p.fullname from Bill_SelfMadeTaskBill_Product a         
                        inner join (select A.frombillnumberid,a.frombilltype,a.frombillid,b.showorder,SUM(case A.FinishType when 1 then b.qty else 0 end) dqty,SUM(case A.FinishType when 2 then b.qty else 0 end) tqty from Bill_SelfMadeTaskBill_Product A
                        inner join
                        (select taskbillnumberid, taskbilltype, taskbillid,
                        Sum(qty) Qty,MIN(ShowOrder) ShowOrder
                        from Bill_SelfMadeReceiveBill_Product where billnumberid = @billnumberid and billtype = @billtype and producttype=1
                        group by taskbillnumberid,taskbilltype,taskbillid) b on a.billnumberid = b.taskbillnumberid and a.billtype = b.taskbilltype and a.id = b.taskbillid
                        inner join Bill_SelfMadeOrderIndex c on a.billnumberid=c.billnumberid and a.billtype=c.billtype
                        where c.IsMain=0 and A.FinishType in (1,2) Group by A.frombillnumberid,a.frombilltype,a.frombillid,b.showorder) b on a.billnumberid = b.frombillnumberid and a.billtype = b.frombilltype and a.id = b.frombillid
                        inner join bas_ptype p on a.PID=p.PID
                        where a.DPQty<b.dqty or a.TrashQty<tqty; ";
            // The query runs in db.Transaction, so it sees this receipt's saved lines. row is
            // dynamic, so DPQty, dqty, TrashQty, tqty, showorder and fullname are resolved at run
            // time from the selected column names.
            dynamic row = db.QueryFirstOrDefault(sql, new { billnumberid = entity.BillNumberID, billtype = entity.BillType }, db.Transaction);
            // No row means every from-line has enough DP and Trash stock. The DP shortfall is
            // reported before the Trash one, so only one message is shown even if both are short.
            if (row != null)
            {
                // The decimal casts are needed because row is dynamic and FormaDigit takes a
                // decimal. default(DigitType) passes the enum's zero value.
                if (row.DPQty < row.dqty)
                {
                    // Showorder is zero-based, so one is added to give the row number the user
                    // sees.
                    throw new PromptException(9, string.Format("第{0}行，调返工任务单，产成品（{1}）验收数量合计{2}不能超过主任务单的入库次品数量{3}，请修改验收数量。",
                        row.showorder + 1,
                        row.fullname,
                        DigitConfigSetting.FormaDigit((decimal)row.dqty, default(DigitType)).ToString(),
                        DigitConfigSetting.FormaDigit((decimal)row.DPQty, default(DigitType)).ToString()));
                }
                // Reached only when the DP quantity is enough, so this reports the Trash shortfall
                // of the same from-line. Here dqty and tqty sum the rework task lines of
                // FinishType 1 and 2 respectively.
                if (row.TrashQty < row.tqty)
                {
                    throw new PromptException(9, string.Format("第{0}行，调返工任务单，产成品（{1}）验收数量合计{2}不能超过主任务单的入库废品数量{3}，请修改验收数量。",
                        row.showorder + 1,
                        row.fullname,
                        DigitConfigSetting.FormaDigit((decimal)row.tqty, default(DigitType)).ToString(),
                        DigitConfigSetting.FormaDigit((decimal)row.TrashQty, default(DigitType)).ToString()));
                }
            }
        }
        #endregion
        #region 返工任务单
        /// <summary>
        /// Works like LoadTaskBill but reads the header from the dispatch index. Materials are
        /// loaded by ProductDetailID with TaskBillType 1.
        /// </summary>
        public SelfMadeReceiveBillIndex_LoadBillDto LoadDispatchBill(DomainEntityContext context, string BillNumberID, string ProductDetailID)
        {
            // Starts empty so that a blank first id still returns an object to hold the products
            // and details.
            SelfMadeReceiveBillIndex_LoadBillDto entity = new SelfMadeReceiveBillIndex_LoadBillDto();
            var db = context.dbContext;

            // Only the first comma-separated id is used for the header. An empty first id gives an
            // empty header.
            if (BillNumberID.Split(',')[0] != "")
            {
                #region 加载单表单据
                var param = new SqlDbParameters();
                param.Add("@billtype", BillType.SELFMADE_TASKBILL_VCHTYPE);
                param.Add("@billnumberid", BillNumberID.Split(',')[0]);

                // LEFT JOINs keep the dispatch header when its employee or department row is
                // absent.
                entity = db.Query<SelfMadeReceiveBillIndex_LoadBillDto>(@"
                                                SELECT	idx.BillType
                                                        ,idx.EID
                                                        ,e.FullName AS efullname
                                                        ,idx.DID
                                                        ,d.fullname AS dfullname
                                                        ,idx.billnumberid
                                                FROM dbo.Bill_SelfMadeDispatchIndex idx
                                                LEFT JOIN dbo.Bas_Employee e ON idx.EID=e.EID
                                                LEFT JOIN dbo.Bas_Department d ON idx.DID=d.DID
                                                WHERE idx.BillType= @billtype AND idx.BillNumberId= @billnumberid     ", param).FirstOrDefault();

                // A first id that matches no dispatch header stops the load before any lines are
                // read.
                if (entity == null)
                { throw new FatalException("单据不存在！"); }

                #endregion
            }

            // The dispatch product procedure gets the full id list and ProductDetailID. It takes
            // no DetailID.
            var prams = new SqlDbParameters();
            prams.Add("@BillNumberID", BillNumberID);
            prams.Add("@ProductDetailID", ProductDetailID);
            var products = db.Query<SelfMadeReceiveBill_Product_LoadBillDto>("Gp_LoadUpBill_Product_DispatchBillDetail", prams, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
            // Dispatch products are enriched the same way as task products, through their
            // TaskBillID.
            this.FillInfo(db, products);
            entity.products = products;

            // Uses the same material procedure as LoadTaskBill, but with named BillNumberID and
            // TaskBillType arguments instead of DetailID.
            var details = db.Query<SelfMadeReceiveBill_Material_LoadBillDto>("Gp_LoadUpBill_Material_TaskBillDetail", new { BillNumberID = ProductDetailID, TaskBillType = 1 }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
            entity.details = details;

            return entity;
        }

        #endregion
        #region 质检单

        /// <summary>
        /// An empty id returns null, not an empty DTO. Callers must handle null.
        /// </summary>
        public SelfMadeReceiveBillIndex_LoadBillDto LoadQCBill(DomainEntityContext context, string BillNumberID, string DetailID)
        {
            // The raw list is kept for the product procedure. Only its first element is parsed for
            // the header query below.
            var taskBillNumberID = BillNumberID;
            // 数据支持验证
            if (string.IsNullOrEmpty(taskBillNumberID))
            {
                return null;
            }

            var entity = new SelfMadeReceiveBillIndex_LoadBillDto();

            var db = context.dbContext;

            // Only the first comma-separated id is used, and it must parse as a long. The inner
            // joins need the employee, department and store to exist, or no row comes back.
            var data = db
        .Queryable<Bill_SelfMadeQCBillEntity>()
        .InnerJoin<EmployeeEntity>((a, b) => a.EID == b.EID)
        .InnerJoin<DtypeEntity>((a, b, c) => a.DID == c.DID)
        .InnerJoin<StypeEntity>((a, b, c, d) => a.SID == d.SID)
        .Where((a, b, c, d) => a.BillNumberId == Convert.ToInt64(BillNumberID.Split(',')[0]) && a.BillType == BillType.SELFMADE_REJECTBILL_VCHTYPE.ToInt())
        .Select((a, b, c, d) => new SelfMadeReceiveBillIndex_LoadBillDto()
        {
            BillNumberID = a.BillNumberId,
            BillType = (BillType)a.BillType,
            EID = a.EID,
            EFullName = b.FullName,
            DID = a.DID,
            DFullName = c.FullName,
            SID = a.SID,
            SFullName = d.FullName
        })
        .Single();

            // With true as its first argument, ThrowError raises the error as in the dog checks,
            // so the lines after this block work on a QC order that was found.
            if (data == null)
            {
                // Raises the bill-not-exist message when no QC order matched.
                BillHandleResultException.ThrowError(true, "单据不存在！");
            }

            var param = new SqlDbParameters();
            // The product procedure receives the whole id text, not only the first id.
            param.Add("@BillNumberID", taskBillNumberID);
            param.Add("@DetailID", DetailID);

            var product = db.Query<SelfMadeReceiveBill_Product_LoadBillDto>("Gp_LoadUpBill_Product_QCBillDetail", param, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
            // QC products go through FillInfo in the same way as task and dispatch products.
            this.FillInfo(db, product);
            data.products = product;

            // Materials are loaded by DetailID with TaskBillType 1.
            var details = db.Query<SelfMadeReceiveBill_Material_LoadBillDto>("Gp_LoadUpBill_Material_TaskBillDetail", new { BillNumberID = DetailID, TaskBillType = 1 }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
            data.details = details;

            // Unlike the task and dispatch loads, this DTO also carries SID and SFullName from the
            // store join.
            return data;
        }
        #endregion
        #region 回写产量统计数据库
        public void Post_Write_DispatchBillDataHandle(IDbContext db, PassBillIndexEntity input)
        {
            // Runs only when some receipt lines point straight at a type-707 line. It adds the
            // received amounts to Bill_SelfMadeDispatchBill. A line's isdone becomes 1 once qty is
            // no longer above the new ReceiveQty. For example, qty 10 with ReceiveQty 6 plus 4
            // gives isdone 1.
            var sql = @"if EXISTS(select top 1 1 from Bill_SelfMadeReceiveBill_Product where billnumberid=@billnumberid and billtype=@billtype and FromBillType=707 and FromBillnumberId>0 and FromBillId>0)
                        begin
                            Update A set A.isdone=case when a.qty>A.ReceiveQty+B.AllQty then 0 else 1 end,A.ReceiveQty=A.ReceiveQty+B.AllQty,A.ReceiveFloatQty=A.ReceiveFloatQty+B.AllFloatQty,
                            A.ReachQty=A.ReachQty+B.ReachQty,A.ReachFloatQty=A.ReachFloatQty+B.ReachFloatQty,
                            A.ReceiveNormalQty=A.ReceiveNormalQty+B.NormalQty,A.ReceiveNormalFloatQty=A.ReceiveNormalFloatQty+B.NormalFloatQty,
                            A.ReceiveTrashQty=A.ReceiveTrashQty+B.TrashQty,A.ReceiveTrashFloatQty=A.ReceiveTrashFloatQty+B.TrashFloatQty
                            From Bill_SelfMadeDispatchBill A
                            inner join (select bsp.FromBillNumberID,bsp.FromBillType,bsp.FromBillID,
                            SUM(bsp.Qty) AllQty,SUM(bsp.FloatQty) AllFloatQty,
                            Case when bsi.IfTrashInStock=1 then SUM(case when bsp.FinishType=2 then 0 else bsp.Qty end) else SUM(bsp.Qty) end ReachQty,Case when bsi.IfTrashInStock=1 then SUM(case when bsp.FinishType=2 then 0 else bsp.FloatQty end) else SUM(bsp.FloatQty) end ReachFloatQty,
                            SUM(case when bsp.FinishType=2 then 0 else bsp.Qty end) NormalQty,SUM(case when bsp.FinishType=2 then 0 else bsp.FloatQty end) NormalFloatQty,
                            SUM(case when bsp.FinishType=2 then bsp.Qty else 0 end) TrashQty,SUM(case when bsp.FinishType=2 then bsp.FloatQty else 0 end) TrashFloatQty
                            from Bill_SelfMadeReceiveBill_Product bsp
                            inner join Bill_SelfMadeIndex bsi on bsp.BillNumberId=bsi.BillNumberId and bsi.BillType=bsp.BillType
                            where bsp.BillnumberId=@billnumberid and bsp.BillType=@billtype and bsp.ProductType=1
                            Group by bsp.FromBillNumberID,bsp.FromBillType,bsp.FromBillID,bsi.IfTrashInStock) B on A.Billnumberid=b.FromBillNumberID and A.BillType=b.FromBillType and A.ID=b.FromBillID
                            
                            update A set A.IsDone=b.IsDone,A.ReceiveQty=b.ReceiveQty,A.ReachQty=b.ReachQty
                            from dbo.Bill_SelfMadeDispatchIndex A
                            inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 else 0 end IsDone,sum(ReceiveQty) ReceiveQty,sum(ReachQty) ReachQty from Bill_SelfMadeDispatchBill a
                            inner join (select FromBillNumberID,FromBillType from Bill_SelfMadeReceiveBill_Product 
                            where BillNumberID=@billnumberId and BillType=@billType and FromBillType=707 and ProductType=1 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                            Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;
                        end;



                        if EXISTS(select top 1 1 from Bill_SelfMadePQSendBill pq
                                  inner join Bill_SelfMadeQCBill qc on qc.FromBillnumberId=pq.BillnumberId and qc.FromBillType=pq.BillType and qc.FromBillId=pq.ID
                                  inner join Bill_SelfMadeReceiveBill_Product product on product.FromBillNumberID=qc.BillNumberId AND product.FromBillType=qc.BillType AND product.FromBillID=qc.ID
                                  where product.billnumberid=@billnumberid and product.billtype=@billtype and pq.FromBillType=707 and pq.FromBillnumberId>0 and pq.FromBillId>0)
                        begin
                            Update A set A.isdone=case when a.qty>A.ReceiveQty+B.AllQty then 0 else 1 end,A.ReceiveQty=A.ReceiveQty+B.AllQty,A.ReceiveFloatQty=A.ReceiveFloatQty+B.AllFloatQty,
                            A.ReachQty=A.ReachQty+B.ReachQty,A.ReachFloatQty=A.ReachFloatQty+B.ReachFloatQty,
                            A.ReceiveNormalQty=A.ReceiveNormalQty+B.NormalQty,A.ReceiveNormalFloatQty=A.ReceiveNormalFloatQty+B.NormalFloatQty,
                            A.ReceiveTrashQty=A.ReceiveTrashQty+B.TrashQty,A.ReceiveTrashFloatQty=A.ReceiveTrashFloatQty+B.TrashFloatQty
                            From Bill_SelfMadeDispatchBill A
                            inner join (select pq.FromBillNumberID,pq.FromBillType,pq.FromBillID,
                            SUM(bsp.Qty) AllQty,SUM(bsp.FloatQty) AllFloatQty,
                            Case when bsi.IfTrashInStock=1 then SUM(case when bsp.FinishType=2 then 0 else bsp.Qty end) else SUM(bsp.Qty) end ReachQty,Case when bsi.IfTrashInStock=1 then SUM(case when bsp.FinishType=2 then 0 else bsp.FloatQty end) else SUM(bsp.FloatQty) end ReachFloatQty,
                            SUM(case when bsp.FinishType=2 then 0 else bsp.Qty end) NormalQty,SUM(case when bsp.FinishType=2 then 0 else bsp.FloatQty end) NormalFloatQty,
                            SUM(case when bsp.FinishType=2 then bsp.Qty else 0 end) TrashQty,SUM(case when bsp.FinishType=2 then bsp.FloatQty else 0 end) TrashFloatQty
                            from Bill_SelfMadePQSendBill pq
                            inner join Bill_SelfMadeQCBill qc on qc.FromBillnumberId=pq.BillnumberId and qc.FromBillType=pq.BillType and qc.FromBillId=pq.ID
                            inner join Bill_SelfMadeReceiveBill_Product bsp on bsp.FromBillNumberID=qc.BillNumberId AND bsp.FromBillType=qc.BillType AND bsp.FromBillID=qc.ID
                            inner join Bill_SelfMadeIndex bsi on bsp.BillNumberId=bsi.BillNumberId and bsi.BillType=bsp.BillType
                            where bsp.BillnumberId=@billnumberid and bsp.BillType=@billtype and bsp.ProductType=1
                            Group by pq.FromBillNumberID,pq.FromBillType,pq.FromBillID,bsi.IfTrashInStock) B on A.Billnumberid=b.FromBillNumberID and A.BillType=b.FromBillType and A.ID=b.FromBillID
                            
                            update A set A.IsDone=b.IsDone,A.ReceiveQty=b.ReceiveQty,A.ReachQty=b.ReachQty
                            from dbo.Bill_SelfMadeDispatchIndex A
                            inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 else 0 end IsDone,sum(ReceiveQty) ReceiveQty,sum(ReachQty) ReachQty from Bill_SelfMadeDispatchBill a
                            inner join (select pq.FromBillNumberID,pq.FromBillType from Bill_SelfMadePQSendBill pq
                            inner join Bill_SelfMadeQCBill qc on qc.FromBillNumberID=pq.BillNumberId AND qc.FromBillType=pq.BillType AND qc.FromBillID=pq.ID
                            inner join Bill_SelfMadeReceiveBill_Product product on product.FromBillNumberID=qc.BillNumberId AND product.FromBillType=qc.BillType AND product.FromBillID=qc.ID
                            where product.BillNumberID=@billnumberId and product.BillType=@billType and product.FromBillType=728 Group by pq.FromBillNumberID,pq.FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType
                            Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;
                        end";
            // The statement holds two separate IF blocks, and one receipt may trigger both. The
            // first handles lines pointing straight at type-707 dispatch lines. The second handles
            // lines that reach a dispatch line through a QC line and the PQ send line it came
            // from.
            var param = new SqlDbParameters();
            // In both blocks ReachQty leaves trash out when IfTrashInStock is 1. Lines of 8
            // non-trash and 2 FinishType 2 give ReceiveQty 10 but ReachQty 8. With IfTrashInStock
            // 0, both are 10.
            param.Add("@billnumberid", input.BillNumberID);
            // The dispatch header's IsDone is 1 only when every line of that order is done. Lines
            // with IsDone 1, 1 and 0 give count 3 and sum 2, so IsDone is 0. The header's
            // ReceiveQty and ReachQty are replaced by the sums over all its lines, not
            // incremented.
            param.Add("@billtype", input.BillType);
            // Runs in db.Transaction. The line updates add to the stored values, so running this
            // twice for one receipt counts the quantities twice.
            db.Execute(sql, param, db.Transaction);
        }


        //回写质检右单数量
        public void Post_Write_QCBillDataHandle(IDbContext db, PassBillIndexEntity input)
        {
            // Only receipts of type 705 write back. Lines from a type-728 QC line with
            // FromFailBillID=0 move their quantity from Refer to Reach on Bill_SelfMadeQCBill, for
            // both the per-line and the total fields. ISNULL treats missing values as zero.
            var sql = @"IF @billtype=705 AND EXISTS(
		                    SELECT BillNumberID
		                    FROM Bill_SelfMadeReceiveBill_Product
		                    WHERE BillNumberID=@billnumberid AND BillType=@billtype AND FromBillType=728 AND FromBillID>0 AND FromFailBillID=0
	                    )
	                    BEGIN
		                    UPDATE a
		                    SET 
			                    ReachTotalQty=ISNULL(a.ReachTotalQty,0)+ISNULL(b.Qty,0),ReachFloatTotalQty=ISNULL(a.ReachFloatTotalQty,0)+ISNULL(b.FloatQty,0),
			                    ReachQty=ISNULL(a.ReachQty,0)+ISNULL(b.Qty,0),ReachFloatQty=ISNULL(a.ReachFloatQty,0)+ISNULL(b.FloatQty,0),
			                    ReferQty=ISNULL(a.ReferQty,0)-ISNULL(b.Qty,0),ReferFloatQty=ISNULL(a.ReferFloatQty,0)-ISNULL(b.FloatQty,0),
			                    ReferTotalQty=ISNULL(a.ReferTotalQty,0)-ISNULL(b.Qty,0),ReferFloatTotalQty=ISNULL(a.ReferFloatTotalQty,0)-ISNULL(b.FloatQty,0)
		                    FROM Bill_SelfMadeQCBill a
		                    INNER JOIN
		                    (
			                    SELECT a.BillNumberID,a.BillType,a.ID,SUM(b.Qty) Qty,SUM(b.FloatQty) FloatQty
			                    FROM Bill_SelfMadeQCBill a
			                    INNER JOIN  Bill_SelfMadeReceiveBill_Product	b
			                    ON b.FromBillNumberID=a.BillNumberId
			                    AND b.FromBillType=a.BillType
			                    AND b.FromBillID=a.ID
			                    WHERE b.BillNumberID=@billnumberid AND b.BillType=@billtype AND b.FromBillType=728 AND b.FromBillID>0 AND b.FromFailBillID=0
			                    GROUP BY a.BillNumberID,a.BillType,a.ID
		                    ) b
		                    ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.ID=b.ID
	                    END


	                    IF @billtype=705 AND EXISTS(
		                    SELECT BillNumberID
		                    FROM Bill_SelfMadeReceiveBill_Product
		                    WHERE BillNumberID=@billnumberid AND BillType=@billtype AND FromBillType=728 AND FromFailBillID>0
	                    )
	                    BEGIN
		                    UPDATE a
		                    SET 
			                    ReachQty=ISNULL(a.ReachQty,0)+ISNULL(b.Qty,0),ReachFloatQty=ISNULL(a.ReachFloatQty,0)+ISNULL(b.FloatQty,0),
			                    ReferQty=ISNULL(a.ReferQty,0)-ISNULL(b.Qty,0),ReferFloatQty=ISNULL(a.ReferFloatQty,0)-ISNULL(b.FloatQty,0)
		                    FROM Bill_SelfMadeQCFailBill a
		                    INNER JOIN
		                    (
			                    SELECT a.BillNumberID,a.BillType,a.ID,SUM(b.Qty) Qty,SUM(b.FloatQty) FloatQty
			                    FROM Bill_SelfMadeQCFailBill a
			                    INNER JOIN  Bill_SelfMadeReceiveBill_Product	b
			                    ON b.FromBillNumberID=a.BillNumberId
			                    AND b.FromBillType=a.BillType
			                    AND b.FromFailBillID=a.ID
			                    WHERE b.BillNumberID=@billnumberid AND b.BillType=@billtype AND b.FromBillType=728 AND b.FromFailBillID>0
			                    AND a.FailType in (1,2)
			                    GROUP BY a.BillNumberID,a.BillType,a.ID
		                    ) b
		                    ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.ID=b.ID

		
		                    --让步接收不回写Bill_SelfMadeQCBill的ReachQty数量，ReferQty数量，但是要写ReferTotalQty,ReachTotalQty

		                    UPDATE a
		                    SET 
			                    ConcessionReachQty=ISNULL(a.ConcessionReachQty,0)+ISNULL(b.ConcessionQty,0),ConcessionReachFloatQty=ISNULL(a.ConcessionReachFloatQty,0)+ISNULL(b.ConcessionFloatQty,0),
			                    ConcessionReferQty=ISNULL(a.ConcessionReferQty,0)-ISNULL(b.ConcessionQty,0),ConcessionReferFloatQty=ISNULL(a.ConcessionReferFloatQty,0)-ISNULL(b.ConcessionFloatQty,0),	
			                    TrashReachQty=ISNULL(a.TrashReachQty,0)+ISNULL(b.TrashQty,0),TrashReachFloatQty=ISNULL(a.TrashReachFloatQty,0)+ISNULL(b.TrashFloatQty,0),
			                    TrashReferQty=ISNULL(a.TrashReferQty,0)-ISNULL(b.TrashQty,0),TrashReferFloatQty=ISNULL(a.TrashReferFloatQty,0)-ISNULL(b.TrashFloatQty,0),	
			                    ReachTotalQty=ISNULL(a.ReachTotalQty,0)+ISNULL(b.ConcessionQty,0)+ISNULL(b.TrashQty,0),ReachFloatTotalQty=ISNULL(a.ReachFloatTotalQty,0)+ISNULL(b.ConcessionFloatQty,0)+ISNULL(b.TrashFloatQty,0),
			                    ReferTotalQty=ISNULL(a.ReferTotalQty,0)-ISNULL(b.ConcessionQty,0)-ISNULL(b.TrashQty,0),ReferFloatTotalQty=ISNULL(a.ReferFloatTotalQty,0)-ISNULL(b.ConcessionFloatQty,0)-ISNULL(b.TrashFloatQty,0)
		                    FROM Bill_SelfMadeQCBill a
		                    INNER JOIN 
		                    (
                                SELECT a.BillNumberID,a.BillType,a.BillID,
                                SUM(case when FailType=1 then b.Qty else 0 end) ConcessionQty,SUM(case when FailType=1 then b.FloatQty else 0 end) ConcessionFloatQty,
                                SUM(case when FailType=2 then b.Qty else 0 end) TrashQty,SUM(case when FailType=2 then b.FloatQty else 0 end) TrashFloatQty
			                    FROM Bill_SelfMadeQCFailBill a
			                    INNER JOIN  Bill_SelfMadeReceiveBill_Product	b
			                    ON b.FromBillNumberID=a.BillNumberId
			                    AND b.FromBillType=a.BillType
			                    AND b.FromFailBillID=a.ID
			                    WHERE b.BillNumberID=@billnumberid AND b.BillType=@billtype AND b.FromBillType=728 AND b.FromFailBillID>0
			                    AND a.FailType in (1,2)
			                    GROUP BY a.BillNumberID,a.BillType,a.BillID
		                    ) b
		                    ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.ID=b.BillID

	                    END

	                    IF @billtype=705 AND EXISTS(
		                    SELECT BillNumberID
		                    FROM Bill_SelfMadeReceiveBill_Product
		                    WHERE BillNumberID=@billnumberid AND BillType=@billtype AND FromBillType=728 AND FromBillID>0
	                    )
	                    BEGIN
		                    --回写IsDone，这里的IsDone对应Bill_SelfMadePQIndex中的IsDone

		                    UPDATE a
		                    SET 
			                    IsDone=CASE WHEN ISNULL(a.ReachQty,0)>=ISNULL(ISNULL(a.PQReachQty,0)-(ISNULL(a.ConcessionQty,0)+ISNULL(a.TrashQty,0)+ISNULL(a.RejectQty,0)) ,0) AND ISNULL(a.ConcessionReachQty,0)>=ISNULL(a.ConcessionQty,0) AND ISNULL(a.TrashReachQty,0)>=ISNULL(a.TrashQty,0) THEN 1 ELSE 0 END
		                    FROM Bill_SelfMadeQCBill a
		                    INNER JOIN  Bill_SelfMadeReceiveBill_Product	b
		                    ON b.FromBillNumberID=a.BillNumberId
		                    AND b.FromBillType=a.BillType
		                    AND b.FromBillID=a.ID
		                    WHERE b.BillNumberID=@billnumberid AND b.BillType=@billtype AND b.FromBillType=728 


		                    UPDATE a
		                    SET IsQCDone=CASE WHEN ISNULL(b.DoneCounts,0)=ISNULL(b.TotalCounts,0) THEN 1 ELSE 0 END
		                    FROM Bill_SelfMadePQIndex a
		                    INNER JOIN
		                    (
			                    SELECT a.BillNumberID,a.BillType,SUM(CASE WHEN a.IsDone=0 THEN 0 ELSE 1 END) DoneCounts,COUNT(*) TotalCounts
			                    FROM Bill_SelfMadeQCBill a
			                    WHERE EXISTS
			                    (
				                    SELECT b.BillNumberID 
				                    FROM Bill_SelfMadeReceiveBill_Product b
				                    WHERE b.FromBillNumberID=a.BillNumberId AND b.FromBillType=a.BillType
				                    AND b.BillNumberID=@billnumberid AND b.BillType=@billtype
			                    )
			                    GROUP BY a.BillNumberID,a.BillType
		                    ) b
		                    ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
	                    END";

            // In the second block, lines pointing at a fail line of FailType 1 or 2 move Refer to
            // Reach on that fail line. The parent QC line then adds FailType 1 to its Concession
            // buckets and FailType 2 to its Trash buckets. Both also go into ReachTotalQty and out
            // of ReferTotalQty, while its plain ReachQty and ReferQty stay unchanged.
            var param = new SqlDbParameters();
            // The third block sets IsDone on each QC line this receipt touches. With PQReachQty
            // 100, ConcessionQty 5, TrashQty 3 and RejectQty 2, IsDone is 1 only if ReachQty is at
            // least 90, ConcessionReachQty is at least 5 and TrashReachQty is at least 3.
            param.Add("@billnumberid", input.BillNumberID);
            // IsQCDone on the joined PQ index row is 1 only when every QC line of the touched QC
            // order is done. This counts all of that order's lines, not only those this receipt
            // names, so 4 lines with 3 done give 0.
            param.Add("@billtype", input.BillType);
            // Runs in db.Transaction. Like the other write-backs, it moves quantities each time it
            // runs, so it belongs to a single approval of the receipt.
            db.Execute(sql, param, db.Transaction);
        }
        #endregion
    }
}
