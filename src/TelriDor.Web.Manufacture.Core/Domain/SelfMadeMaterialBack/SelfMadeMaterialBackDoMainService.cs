/*
 * Saves, loads and posts self-made material back bills against a database context. Save runs the
 * account, dog and task-bill row checks and then SaveCore. SaveCore inserts or updates the index
 * row before passing the same context to the product, material and back-quantity helpers, which
 * write entity.BillNumberID into their rows. LoadTaskBill builds a load DTO from a task bill
 * index, a product stored procedure and a material stored procedure. At posting time, one method
 * runs check procedures that throw on a non-zero return, and the other adds returned quantities
 * onto task bill procedure flow rows.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.GetProcedureMaterial;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack.LoadBill;
using TelriDor.Web.Models;
using Galbenia.Dependency;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack
{
    public class SelfMadeMaterialBackDoMainService : BillBaseDominService, ISelfMadeMaterialBackDoMainService, ITransientDependency
    {
        private readonly SelfMadeMaterialMaterialBackDomainService materialDomain;
        private readonly SelfMadeMaterialBackProductDomainService productDomain;
        private readonly SelfMadeMaterialProductMaterialBackQtyDomainService selfMadeMaterialProductMaterialBackQtyDomainService;

        /// <summary>
        /// Supplies the TenantId for the account check in Save.
        /// </summary>
        private readonly ITelriDorSession session;
        public SelfMadeMaterialBackDoMainService(ITelriDorSession session, IDogsAppService dog) : base(dog)
        {
            this.session = session;
            // The helpers are created here rather than injected. SaveCore calls each of them with
            // the same context after the index row is written.
            materialDomain = new SelfMadeMaterialMaterialBackDomainService();
            productDomain = new SelfMadeMaterialBackProductDomainService();
            selfMadeMaterialProductMaterialBackQtyDomainService = new SelfMadeMaterialProductMaterialBackQtyDomainService();
        }

        /// <summary>
        /// BillNumberID may hold several comma-separated numbers. Only the first is used to read
        /// the task bill index, while the full string goes to the product procedure and the
        /// procedure-material provider. DetailID alone selects the materials.
        /// </summary>
        public SelfMadeMaterialBackBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, string DetailID)
        {
            var dbSqlConnectionBridge = context.dbContext;

            SelfMadeMaterialBackBillIndex_LoadBillDto index = new SelfMadeMaterialBackBillIndex_LoadBillDto();
            // When the first comma part is empty, as with ",12", the index lookup is skipped. The
            // blank DTO created above still receives products and materials, so it carries no
            // employee or department.
            if(BillNumberID.Split(',')[0] != "")
            {
                #region 加载订单索引

                var sqlIdx = @"SELECT idx.EID,
                                       e.FullName AS efullname,
                                       idx.DID,d.FullName AS dfullname,
                                       idx.BillNumberID,
                                       idx.BillType 
                                       FROM dbo.Bill_SelfMadeOrderIndex idx
                                       LEFT JOIN dbo.Bas_Employee e ON e.EID = idx.EID
                                       LEFT JOIN dbo.Bas_Department d ON d.DID = idx.DID
                                       WHERE idx.BillNumberID=@billnumberid AND idx.BillType=@billtype";

                SqlDbParameters idxparams = new SqlDbParameters();
                idxparams.Add("@billtype", (int)BillType.SELFMADE_TASKBILL_VCHTYPE);
                idxparams.Add("@billnumberid", BillNumberID.Split(',')[0]);

                // FirstOrDefault yields null when no index row matches both the number and the
                // task bill type, and that case becomes a MessageException.
                index = dbSqlConnectionBridge.Query<SelfMadeMaterialBackBillIndex_LoadBillDto>(sqlIdx, idxparams).FirstOrDefault();
                if (index == null)
                {
                    throw new MessageException("单据不存在");
                }
                #endregion
            }
            #region 加载产品
            SqlDbParameters paramsProduct = new SqlDbParameters();
            // The product procedure gets the raw, possibly comma-separated BillNumberID and the
            // material back bill type, not the task bill type used for the index.
            paramsProduct.Add("@BillNumberID",BillNumberID);
            paramsProduct.Add("@BillType", (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE);
            paramsProduct.Add("@DetailID", DetailID);

            List<SelfMadeMaterialBackBill_Product_LoadBillDto> lstProduct = dbSqlConnectionBridge.Query<SelfMadeMaterialBackBill_Product_LoadBillDto>("Web_LoadBill_Product_TaskBillDetail", paramsProduct, commandType: CommandType.StoredProcedure).ToList();

            var matPro = new ProcedureMaterialProvider();
            // Procedure materials are fetched once for all products, and the loop below hands this
            // one list to SetProcedureMaterial for each product that qualifies.
            var procedureMaterialList = matPro.GetProcedureMaterial(new ProcedureMaterialProvider_InParams()
            {
                BillNumberID = BillNumberID,
                billtype = 701,
                DetailID = DetailID,
                inbilltype = 704
            }, dbSqlConnectionBridge);

            lstProduct.ForEach(item =>
            {
                // Only products with a non-zero ProcedureType get procedure materials set. Rows
                // with ProcedureType 0 keep what the product procedure returned.
                if (item.ProcedureType != 0)
                {
                    matPro.SetProcedureMaterial<SelfMadeMaterialBackBill_Product_LoadBillDto>(procedureMaterialList, item, 0);
                }
            });

            index.Products = lstProduct;
            #endregion

            #region 加载材料信息
            var sqlMaterylaStr = "Web_LoadBill_Material_TaskBillDetail";
            // The material procedure is keyed on DetailID and a fixed inBillType, so BillNumberID
            // has no effect on which materials come back.
            List<SelfMadeMaterialBackBill_Material_LoadBillDto> materials = dbSqlConnectionBridge.Query<SelfMadeMaterialBackBill_Material_LoadBillDto>(sqlMaterylaStr, new { DetailID = DetailID, inBillType=704 }, commandType: CommandType.StoredProcedure).ToList();
            index.MaterialDetails = materials;
            #endregion
            return index;
        }

        /// <summary>
        /// Runs its checks in a fixed order before any write: active account, then dog and token,
        /// then task-bill rows. A failing check throws before the index row is touched. On success
        /// the result carries BillNumberID, which after a first save is the value returned by the
        /// insert.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;

            if (dbContext == null || entity == null)
                throw new NullReferenceException("Save");

            var domainValidator = new CommonDomainValidator(context.dbContext);
            domainValidator.CheckAccountActived(this.session.TenantId);

            CheckBillIndex(context);

            CheckBillDetails(context);

            SaveCore(context);
            var successMsg = string.Format("编号为：{0}的单据保存成功！", entity.BillCode);
            return new BillHandleResult()
            {
                BillNumberid = entity.BillNumberID,
                Type = MsgType.WithOk,
                Message = successMsg,
                State = BillHandleState.Success
            };
        }

        /// <summary>
        /// Checks only the dog service: dog info, then token, then account against the master
        /// database name. Each result must have Code "SUCCESS". The first failure throws with that
        /// result's Msg, and the later checks do not run.
        /// </summary>
        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;

            var result = dog.ValidateDogInfo(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
            result = dog.ValidateToken(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
            result = dog.ValidateAccount(dbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
        }

        /// <summary>
        /// A product row with TaskBillType &gt; 0 has its task bill index checked, and its product
        /// row is also checked when TaskBillID &gt; 0. A material row is checked only when both
        /// values are positive. __RowIndex goes with each row check. Products and Details must both
        /// be non-null, or the foreach throws.
        /// </summary>
        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;
            var checker = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(context.dbContext);
            foreach (var detail in entity.Products)
            {
                if (detail.TaskBillType > 0)
                {
                    checker.CheckTaskBillIndex(detail.TaskBillType, detail.TaskBillNumberID);
                    if (detail.TaskBillID > 0)
                    {
                        checker.CheckTaskBillProduct(detail.TaskBillType, detail.TaskBillNumberID, detail.TaskBillID, detail.__RowIndex);
                    }
                }
            }

            foreach (var detail in entity.Details)
            {
                if (detail.TaskBillType > 0 && detail.TaskBillID > 0)
                {
                    checker.CheckTaskBillMaterial(detail.TaskBillType, detail.TaskBillNumberID, detail.TaskBillID, detail.__RowIndex);
                }
            }
        }

        /// <summary>
        /// A BillNumberID of 0 or less means a new bill. It is marked Draft and inserted, and the
        /// returned key replaces the ID before the helpers run, because they copy
        /// entity.BillNumberID into their rows. Any positive ID updates the existing index row
        /// instead and leaves Draft unchanged.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;
            if (entity.BillNumberID <= 0)
            {
                entity.Draft = true;
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }
            productDomain.Save(context);
            materialDomain.Save(context);
            this.selfMadeMaterialProductMaterialBackQtyDomainService.Save(context);
        }

        /// <summary>
        /// Overwrites ImportType with -999 and CreateDate with the current time, whatever the
        /// caller sent, and derives BillTime from BillDate via ToDayAppendNowTime. The long that
        /// Insert returns becomes the bill's number.
        /// </summary>
        private long BillIndexSave(DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;
            entity.ImportType = -999;
            entity.CreateDate = DateTime.Now;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            return dbContext.Insert(entity);
        }

        /// <summary>
        /// Rewrites the editable columns of the row that matches both BillNumberID and BillType.
        /// CreateDate, Maker, ImportType, Draft, RedWord and PostTime are not in the SET list and
        /// keep their stored values. Reviser comes from SessionManager.EID rather than the entity,
        /// and LastUpdateTime from DateTime.Now.
        /// </summary>
        private void BillIndexUpdate(DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;

            StringBuilder sqlIndex = new StringBuilder();
            sqlIndex.AppendLine("UPDATE dbo.Bill_SelfMadeIndex SET ");
            // BillTime keeps the date part of @BillDate (CONVERT style 23) and appends the
            // database server's current time of day (style 14). Editing a bill therefore resets
            // its time but not its day.
            sqlIndex.AppendLine(@"[BillDate] =@BillDate
                            ,[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[WOutID] =@WID
                            ,[KInID]=@KID
                            ,[EID] =@EID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[TotalQty] =@TotalQty
                            ,[TotalMoney] =@TotalMoney
                            ,[IfAudit]=@IfAudit
                            ,[OtherInOutType]=@OtherInOutType
                            ,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[IfGetLastMatr] = @IfGetLastMatr
                            ,[DID] =@DID ");
            sqlIndex.AppendLine("WHERE BillnumberID=@billnumberid  AND BillType=@billtype");

            SqlDbParameters paramsIndex = new SqlDbParameters();
            paramsIndex.Add("@billnumberid", entity.BillNumberID);
            paramsIndex.Add("@billtype", entity.BillType);
            paramsIndex.Add("@BillDate", entity.BillDate);
            paramsIndex.Add("@BillCode", entity.BillCode);
            paramsIndex.Add("@SID", entity.SID);
            // KInID and WOutID bind through the @KID and @WID names used in the SET list, so here
            // the parameter names differ from the property names.
            paramsIndex.Add("@KID", entity.KInID);
            paramsIndex.Add("@WID", entity.WOutID);
            paramsIndex.Add("@EID", entity.EID);
            paramsIndex.AddInt("@IfAudit", entity.IfAudit);
            paramsIndex.AddString("@Explain",entity.Explain);
            paramsIndex.AddString("@Comment",entity.Comment);
            paramsIndex.Add("@TotalQty", entity.TotalQty.ToQty());
            paramsIndex.Add("@TotalMoney", entity.TotalMoney.ToTotal());
            paramsIndex.AddInt("@OtherInOutType", entity.OtherInOutType);
            paramsIndex.Add("@Reviser", SessionManager.EID);

            paramsIndex.Add("@LastUpdateTime", DateTime.Now);
            paramsIndex.Add("@DID", entity.DID);
            paramsIndex.Add("@IfGetLastMatr", entity.IfGetLastMatr);
            dbContext.Execute(sqlIndex.ToString(), paramsIndex);
        }

        public void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            SqlDbParameters paramsList = new SqlDbParameters();
            paramsList.Add("@intBillNumberID", entity.BillNumberID);
            paramsList.Add("@intBillType", entity.BillType);
            paramsList.Add("@strDetailTableName", "Bill_SelfMadeMaterialBackBill");
            paramsList.AddOutParams("@intReturn", 0, DbType.Int32);
            paramsList.AddOutParams("@strMsg", "", DbType.String);
            db.Execute("GP_Post_Before_CheckSelfMade", paramsList, commandType: CommandType.StoredProcedure);
            // The output values are read back from the same parameter object after Execute.
            var result = paramsList.Get<int>("@intReturn");
            var msg = paramsList.Get<string>("@strMsg");
            if (result != 0)
            {
                throw new PromptException(result, msg);
            }
            Post_Before_CheckSelfMadeMaterialBill(db, entity);
        }

        /// <summary>
        /// Follows the same return-code rule as the caller but passes no detail table name.
        /// </summary>
        private void Post_Before_CheckSelfMadeMaterialBill(IDbContext db, PassBillIndexEntity entity)
        {
            SqlDbParameters paramsList = new SqlDbParameters();
            paramsList.Add("@intBillNumberID", entity.BillNumberID);
            paramsList.Add("@intBillType", entity.BillType);
            paramsList.AddOutParams("@intReturn", 0, DbType.Int32);
            paramsList.AddOutParams("@strMsg", "", DbType.String);
            db.Execute("GP_Post_Before_CheckSelfMadeMaterialBackBill", paramsList, commandType: CommandType.StoredProcedure);
            var result = paramsList.Get<int>("@intReturn");
            var msg = paramsList.Get<string>("@strMsg");
            if (result != 0)
            {
                throw new PromptException(result, msg);
            }
        }

        // 将退料数量累加到任务单的工序流程
        public void Post_Write_TaskMaterialQtyBillDataHandle(IDbContext db, PassBillIndexEntity input)
        {
            // Applies only this bill's GetMaterialQty rows that have FromBillType 701 and positive
            // FromBillnumberId and FromBillId. Each adds its Qty to BackMaterialQty on the
            // procedure flow row with the same number, type and id, but only where a task bill row
            // shares that ProcedureID. IF EXISTS skips the update when no such row exists. The
            // update is additive, so running it twice for one bill adds the quantities twice.
            string sqlPost_Write_TaskMaterialQtyBillDataHandle =
            "if EXISTS(select top 1 1 from Bill_SelfMadeMaterialBackBill_Product_GetMaterialQty where billnumberid=@billnumberid and billtype=@billtype and FromBillType=701 and FromBillnumberId>0 and FromBillId>0)" +
                        " begin" +
                            " Update A Set A.BackMaterialQty = A.BackMaterialQty+ B.Qty" +
                            " from Bill_SelfMadeTaskBill_ProcedureFlow A" +
                            " inner join Bill_SelfMadeMaterialBackBill_Product_GetMaterialQty B on A.billnumberid=b.frombillnumberid and a.billtype=b.frombilltype and a.id=b.frombillid" +
                            " inner join Bill_SelfMadeTaskBill C on A.billnumberid=C.billnumberid and A.billtype=c.billtype and C.ProcedureID=A.ProcedureID" +
                            " where b.billnumberid=@billnumberid and b.billtype=@billtype and b.FromBillType=701 and b.FromBillnumberId>0 and b.FromBillId>0" +
                        " end";

            SqlDbParameters paramsPost_UpdateTaskReportQtyHandle = new SqlDbParameters();
            paramsPost_UpdateTaskReportQtyHandle.Add("@billnumberid", input.BillNumberID);
            paramsPost_UpdateTaskReportQtyHandle.Add("@billtype", input.BillType);

            db.Execute(sqlPost_Write_TaskMaterialQtyBillDataHandle, paramsPost_UpdateTaskReportQtyHandle);
        }
    }
}
