/*
 * Loads and saves self-made material bills and runs pre-audit checks on them. LoadTaskBill reads a
 * task bill header, its product rows (with procedure material attached) and its material rows into
 * one DTO. Save runs an account check, dog-service checks and task-bill link checks. SaveCore then
 * inserts or updates the index row and hands the same context to the product, material and
 * product-material-quantity savers, in that order, so each sees the final BillNumberID. All
 * database work uses the context's IDbContext and its current transaction.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.GetProcedureMaterial;
using TelriDor.Web.BillPublicService.GetProcedureMaterial.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial.LoadBill;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial
{
    public class SelfMadeMaterialDoMainService : BillBaseDominService, ISelfMadeMaterialDoMainService, ISaveBillDomainProvider<Bill_SelfMadeMaterialIndex_Entity>, IPerThreadDependency
    {
        private readonly SelfMadeMaterialMaterialDomainService materialDomain;
        private readonly SelfMadeMaterialProductDomainService productDomain;
        private readonly SelfMadeMaterialProductMaterialQtyDomainService productMaterialQtyDomain;
        private readonly ITelriDorSession session;

        public SelfMadeMaterialDoMainService(ITelriDorSession session,
            IDogsAppService dog) : base(dog)
        {
            this.session = session;
            this.materialDomain = new SelfMadeMaterialMaterialDomainService();
            this.productDomain = new SelfMadeMaterialProductDomainService();
            this.productMaterialQtyDomain = new SelfMadeMaterialProductMaterialQtyDomainService();
        }

        #region 任务加工单取数
        /// <summary>
        /// Builds the load DTO for one task bill. BillNumberID may be a comma-separated list: only
        /// its first item is used for the header query, while the whole string goes to the product
        /// procedure. BillType is passed to the product procedure only.
        /// </summary>
        public SelfMadeMeterialBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, int BillType, string DetailID)
        {
            SelfMadeMeterialBillIndex_LoadBillDto taskboundResult = new SelfMadeMeterialBillIndex_LoadBillDto();
            var db = context.dbContext;

            // An empty first item skips the header query, so the DTO keeps its default header
            // values and only Products and MaterialDetails are filled. For "12,15" the header is
            // read for 12.
            if (BillNumberID.Split(',')[0] != "")
            {
                var par = new SqlDbParameters();
                par.Add("@billtype", (int)TelriDor.Web.Models.BillType.SELFMADE_TASKBILL_VCHTYPE);
                par.Add("@billnumberid", BillNumberID.Split(',')[0]);
                taskboundResult = db.Query<SelfMadeMeterialBillIndex_LoadBillDto>(@"SELECT idx.EID,
                                                       e.FullName AS efullname,
                                                       idx.DID,d.FullName AS dfullname,
                                                       idx.BillNumberID,
                                                       idx.BillType 
                                                       FROM dbo.Bill_SelfMadeOrderIndex idx
                                                       LEFT JOIN dbo.Bas_Employee e ON e.EID = idx.EID
                                                       LEFT JOIN dbo.Bas_Department d ON d.DID = idx.DID
                                                       WHERE idx.BillNumberID=@billnumberid AND idx.BillType=@billtype", param: par, transaction: db.Transaction).FirstOrDefault();

                // A non-empty number with no matching header row stops the load with a message
                // exception rather than returning products without a header.
                if (taskboundResult == null)
                {
                    throw new MessageException("单据不存在");
                }
            }

            // This separate parameter set gives the stored procedure the raw, possibly
            // comma-separated BillNumberID and the caller's BillType.
            var param = new SqlDbParameters();
            param.Add("@BillNumberID", BillNumberID);
            param.Add("@BillType", BillType);
            param.Add("@DetailID", DetailID);

            List<SelfMadeMaterialBill_Product_LoadBillDto> products =
                db.Query<SelfMadeMaterialBill_Product_LoadBillDto>("Web_LoadBill_Product_TaskBillDetail",
                param: param, transaction: db.Transaction, commandType: System.Data.CommandType.StoredProcedure).ToList();

            ProcedureMaterialProvider matPro = new ProcedureMaterialProvider();

            // Procedure materials are fetched once for the whole bill, using the fixed type codes
            // 701 and 703, and are then matched to products in the loop below.
            IList<ProcedureMaterialEntity> procedureMaterialList = matPro.GetProcedureMaterial(new ProcedureMaterialProvider_InParams()
            {
                BillNumberID = BillNumberID,
                billtype = 701,
                DetailID = DetailID,
                inbilltype = 703
            }, db);

            products.ForEach(item =>
            {
                // Only products with a non-zero ProcedureType get procedure material attached; the
                // rest are returned as the procedure produced them.
                if (item.ProcedureType != 0)
                {
                    matPro.SetProcedureMaterial(procedureMaterialList, item, 0);
                }
            });

            taskboundResult.Products = products;

            // Materials are filtered only by DetailID and the fixed bill type 703; the bill number
            // is not passed to this procedure.
            var materials = db.Query<SelfMadeMaterialBill_Material_LoadBillDto>("Web_LoadBill_Material_TaskBillDetail", param: new { DetailID, @BillType = 703 },
                transaction: db.Transaction, commandType: System.Data.CommandType.StoredProcedure).ToList();

            taskboundResult.MaterialDetails = materials;

            return taskboundResult;
        }
        #endregion

        #region 保存单据

        /// <summary>
        /// Entry point for saving. A null database or entity throws NullReferenceException before
        /// any check runs. The checks run in order: tenant account active, dog validations, then
        /// task-bill links. Any failure throws before SaveCore writes anything. On success the
        /// result carries the BillNumberID, which for a new bill is the one assigned in SaveCore.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SelfMadeMaterialIndex_Entity doMainEntity = context.Entity;
            if (db == null || doMainEntity == null)
            {
                throw new NullReferenceException("Save");
            }

            new CommonDomainValidator(context.dbContext).CheckAccountActived(session.TenantId);
            CheckBillIndex(context);
            CheckBillDetails(context);
            SaveCore(context);

            string strMsg = $"编号为：{doMainEntity.BillCode}的单据保存成功！";
            return new BillHandleResult
            {
                BillNumberid = doMainEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = strMsg,
                State = BillHandleState.Success
            };
        }

        /// <summary>
        /// Runs three dog-service validations in sequence. The first one whose Code is not
        /// "SUCCESS" throws with its Msg, so the later ones are skipped. The entity itself is not
        /// examined here.
        /// </summary>
        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SelfMadeMaterialIndex_Entity doMainEntity = context.Entity;

            var dogResult = this.dog.ValidateDogInfo(db);//验证加密狗信息
            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);

            dogResult = this.dog.ValidateToken(db);//验证信息是否完整
            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);

            dogResult = this.dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);//验证账套信息
            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);
        }

        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context)
        {
            var doMainEntity = context.Entity;

            CommonDomainValidator commonDomain = new CommonDomainValidator(context.dbContext);
            foreach (var item in doMainEntity.Products)
            {
                // A product with a task bill type must point to an existing task bill header. A
                // positive TaskBillID also checks the task bill's product row, passing the row's
                // __RowIndex.
                if (item.TaskBillType > 0)
                {
                    commonDomain.CheckTaskBillIndex(item.TaskBillType, item.TaskBillNumberID);
                    if (item.TaskBillID > 0)
                    {
                        commonDomain.CheckTaskBillProduct(item.TaskBillType, item.TaskBillNumberID, item.TaskBillID, item.__RowIndex);
                    }
                }
            }

            foreach (var item in doMainEntity.Details)
            {
                // Material rows are checked only when both the task bill type and the row ID are
                // positive; unlike products, there is no header-only check.
                if (item.TaskBillType > 0 && item.TaskBillID > 0)
                {
                    commonDomain.CheckTaskBillMaterial(item.TaskBillType, item.TaskBillNumberID, item.TaskBillID, item.__RowIndex);
                }
            }
        }

        /// <summary>
        /// The index is saved first because the three detail savers pass doMainEntity.BillNumberID
        /// to their stored procedures, and for a new bill that value exists only after the insert.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context)
        {
            var db = context.dbContext;
            Bill_SelfMadeMaterialIndex_Entity doMainEntity = context.Entity;
            //Index

            if (doMainEntity.BillNumberID <= 0)
            {
                // A new bill (BillNumberID zero or negative) is always stored as a draft, and the
                // key returned by the insert replaces the placeholder on the entity.
                doMainEntity.Draft = true;      //如果是通过保存按钮操作的，则默认为草稿
                doMainEntity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }

            // All three savers run inside the context's transaction; if a later one throws, the
            // earlier writes are left for the transaction's owner to commit or roll back.
            this.productDomain.Save(context);
            this.materialDomain.Save(context);
            this.productMaterialQtyDomain.Save(context);
        }

        /// <summary>
        /// Fills the defaults that only a new bill needs, then inserts the entity through the ORM
        /// and returns the generated key.
        /// </summary>
        private long BillIndexSave(DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SelfMadeMaterialIndex_Entity doMainEntity = context.Entity;

            // An ImportType of 0 is replaced with -999 before the insert; any other value is kept.
            doMainEntity.ImportType = doMainEntity.ImportType == 0 ? -999 : doMainEntity.ImportType;
            doMainEntity.CreateDate = DateTime.Now;
            if (doMainEntity.ImportType == -610)//手动增加 根据使用手机的时间为准
            {
                // BillTime combines the BillDate day with the current clock time minus one minute.
                // Saving at 14:05:30 gives a time part of 14:04:30.
                doMainEntity.BillTime = Convert.ToDateTime(doMainEntity.BillDate.FormatCN("yyyy-MM-dd") + " " + DateTime.Now.AddMinutes(-1).ToString("HH:mm:ss"));    //单据时间          --临时编号（手动增加的订单专用）
            }
            else
            {
                doMainEntity.BillTime = doMainEntity.BillDate.ToDayAppendNowTime();  //单据时间
            }

            var billNumberId = db.Insert<Bill_SelfMadeMaterialIndex_Entity>(doMainEntity, db.Transaction);
            return billNumberId;
        }

        /// <summary>
        /// Overwrites the header row of an existing bill, matched by BillNumberID and BillType.
        /// CreateDate, Draft and ImportType are not touched, while Reviser and LastUpdateTime are
        /// refreshed on every update.
        /// </summary>
        private void BillIndexUpdate(DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SelfMadeMaterialIndex_Entity doMainEntity = context.Entity;

            var sql = new StringBuilder();
            sql.AppendLine("UPDATE dbo.Bill_SelfMadeIndex SET ");
            // When IsAllModify is false, BillDate is updated too, and BillTime is rebuilt in SQL
            // from BillDate's day plus the server's current time. When it is true, both columns
            // keep their stored values.
            var date = doMainEntity.IsAllModify ? "" : ",[BillDate] =@BillDate,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)";
            sql.AppendLine($@"[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[WInID] =@WID
                            ,[KOutID]=@KOutID
                            ,[EID] =@EID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[TotalQty] =@TotalQty
                            ,[TotalMoney] =@TotalMoney
                            ,[IfAudit]=@IfAudit
                            ,[OtherInOutType]=@OtherInOutType
                            {date}
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[IfGetLastMatr] = @IfGetLastMatr
                            ,[DID] =@DID ");
            sql.AppendLine("WHERE BillnumberID=@billnumberid AND BillType=@billtype");

            var par = new SqlDbParameters();
            par.Add("@billnumberid", doMainEntity.BillNumberID);
            par.Add("@billtype", doMainEntity.BillType);
            par.Add("@BillDate", doMainEntity.BillDate);
            par.Add("@BillCode", doMainEntity.BillCode);
            par.Add("@SID", doMainEntity.SID);
            par.Add("@KID", doMainEntity.KOutID);
            par.Add("@WID", doMainEntity.WInID);
            par.Add("@EID", doMainEntity.EID);
            par.Add("@KOutID", doMainEntity.KOutID);
            par.AddInt("@IfAudit", doMainEntity.IfAudit);
            par.AddString("@Explain", doMainEntity.Explain);
            par.AddString("@Comment", doMainEntity.Comment);
            par.Add("@TotalQty", doMainEntity.TotalQty.ToQty());
            par.Add("@TotalMoney", doMainEntity.TotalMoney.ToTotal());
            par.AddInt("@OtherInOutType", doMainEntity.OtherInOutType);
            // The reviser comes from SessionManager, not from the injected session used for the
            // tenant check.
            par.Add("@Reviser", SessionManager.EID);   //修改人编号
            par.Add("@LastUpdateTime", DateTime.Now);
            par.Add("@IfGetLastMatr", doMainEntity.IfGetLastMatr);
            par.Add("@DID", doMainEntity.DID);
            db.Execute(sql.ToString(), param: par, transaction: db.Transaction);
        }
        #endregion

        #region 审核自制加工单

        public void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            //校验加工单本身，自制品是否启用等
            var par = new SqlDbParameters();
            par.Add("@intBillNumberID", entity.BillNumberID);
            par.Add("@intBillType", entity.BillType);
            par.Add("@strDetailTableName", "Bill_SelfMadeMaterialBill");   //明细表名称    
            par.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            par.AddOutParams("@strMsg", "", System.Data.DbType.String);
            db.Execute("GP_Post_Before_CheckSelfMade", param: par, transaction: db.Transaction, commandType: System.Data.CommandType.StoredProcedure);

            int intReturn = par.Get<int>("@intReturn");
            string strMsg = par.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                throw new PromptException(intReturn, strMsg);
            }

            // The second check runs only if the first one returned 0.
            Post_Before_CheckSelfMadeMaterialBill(db, entity);
        }
        /// <summary>
        /// Same contract as the first check, but without a detail table name.
        /// </summary>
        private void Post_Before_CheckSelfMadeMaterialBill(IDbContext db, PassBillIndexEntity entity)
        {
            //校验加工单本身，自制品是否启用等
            var par = new SqlDbParameters();
            par.Add("@intBillNumberID", entity.BillNumberID);
            par.Add("@intBillType", entity.BillType);
            par.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            par.AddOutParams("@strMsg", "", System.Data.DbType.String);
            db.Execute("GP_Post_Before_CheckSelfMadeMaterialBill", param: par, transaction: db.Transaction, commandType: System.Data.CommandType.StoredProcedure);

            int intReturn = par.Get<int>("@intReturn");
            string strMsg = par.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                throw new PromptException(intReturn, strMsg);
            }
        }
        #endregion

        #region 添加自制加工单的已领料数量
        /// <summary>
        /// Adds this bill's collected quantities to the task bill's procedure-flow GetMaterialQty,
        /// so totals change each time it runs; calling it twice for the same bill adds the
        /// quantities twice.
        /// </summary>
        public void Post_Write_TaskMaterialQtyBillDataHandle(IDbContext db, PassBillIndexEntity input)
        {
            // GetMaterialQty rows with FromBillType 701 and positive source IDs are summed per
            // source row and added to the matching flow row. The join keeps only flow rows whose
            // ProcedureID equals the task bill's. For two rows of 3 and 4 against a flow row at
            // 10, the result is 17. With no matching rows, the EXISTS guard skips the update.
            var sql = @"if EXISTS(select top 1 1 from Bill_SelfMadeMaterialBill_Product_GetMaterialQty where billnumberid=@billnumberid and billtype=@billtype and FromBillType=701 and FromBillnumberId>0 and FromBillId>0)
                        begin
                            Update A Set A.GetMaterialQty = A.GetMaterialQty+ B.Qty
                            from Bill_SelfMadeTaskBill_ProcedureFlow A
                            inner join (
                            select FromBillType,FromBillnumberId,FromBillId,Sum(Qty) qty from Bill_SelfMadeMaterialBill_Product_GetMaterialQty 
                            where billnumberid=@billnumberid and billtype=@billtype and FromBillType=701 and FromBillnumberId>0 and FromBillId>0
                            group by FromBillType,FromBillnumberId,FromBillId
                            ) B on A.billnumberid=b.frombillnumberid and a.billtype=b.frombilltype and a.id=b.frombillid
                            inner join Bill_SelfMadeTaskBill C on A.billnumberid=C.billnumberid and A.billtype=c.billtype and C.ProcedureID=A.ProcedureID;
                        end";
            var param = new
            {
                billnumberid = input.BillNumberID,
                billtype = input.BillType
            };
            db.Execute(sql, param, db.Transaction);
        }
        #endregion


    }
}
