/*
 * Saves a self-made task bill and loads source bills (plan bills, task bills, sales orders) into a
 * DTO that pre-fills a new task. Save validates licence, token, account and bill code, clears QC
 * settings when QC is disabled, and inserts or updates the index row. It then hands product,
 * material and procedure rows to three child domain services. Finally it runs SQL that adjusts a
 * referenced main task's redo and undone quantities, QC reject detail references and done flags.
 * Every step uses the caller's context.dbContext and its Transaction, so all writes of one save
 * share one transaction. Each load method calls stored procedures and, when the process function
 * is enabled, loads procedure-flow rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor;
using Galbenia.Dependency;
using Galbenia;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using System.Data;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCReject;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask
{
    public class SelfMadeTaskDoMainService : BillBaseDominService, ISelfMadeTaskDoMainService, ISaveBillDomainProvider<Bill_SelfMadeTaskOrderIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// The child services are created in the constructor rather than injected, and SaveCore
        /// passes each of them the same context.
        /// </summary>
        private readonly SelfMadeTaskMaterialDomainService materialDomain;
        private readonly SelfMadeTaskProductDomainService productDomain;
        private readonly SelfMadeTaskProcedureFlowDomainService procedureFlowDomain;
        private readonly ICacheDefineManager defineManager;
        private readonly ITelriDorSession session;
        public SelfMadeTaskDoMainService(ICacheDefineManager defineManager, ITelriDorSession session, IDogsAppService dog) : base(dog)
        {
            this.session = session;
            this.defineManager = defineManager;
            materialDomain = new SelfMadeTaskMaterialDomainService();
            productDomain = new SelfMadeTaskProductDomainService();
            procedureFlowDomain = new SelfMadeTaskProcedureFlowDomainService();
        }


        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure. The three dog checks
        /// each throw BillHandleResultException with the returned Msg when Code is anything other
        /// than "SUCCESS". Then the session tenant's account must be active, and then the bill code
        /// is checked against the bill type and BillNumberID.
        /// </summary>
        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {
            IDbContext dbContext = context.dbContext;
            Bill_SelfMadeTaskOrderIndex_Entity entity = context.Entity;
            var result = dog.ValidateDogInfo(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            result = dog.ValidateToken(dbContext);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            result = dog.ValidateAccount(dbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);

            var commonValidationBll = new CommonDomainValidator(context.dbContext);
            commonValidationBll.CheckAccountActived(session.TenantId);

            // IfBillCode selects the confirm variant of the bill code check; otherwise the plain
            // CheckBillCode is used.
            if (!UserConfigSetting.IfBillCode)
            {
                commonValidationBll.CheckBillCode((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            }
            else
            {
                //检测单号是重复
                commonValidationBll.CheckBillCodeWithConfirm((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            }
        }

        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {

        }

        /// <summary>
        /// Validation runs before any write, so a rejected bill leaves the database untouched.
        /// Before_SaveCore must precede SaveCore so the zeroed PQ fields are persisted.
        /// After_SaveCore must follow SaveCore because its SQL filters on BillNumberID, which a new
        /// bill only gets from the insert. The result carries that id and a success message
        /// containing BillCode.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;
            // A missing context or entity is reported as NullReferenceException with the message
            // "Save" instead of failing later inside a query.
            if (dbContext == null || entity == null)
            {
                throw new System.NullReferenceException("Save");
            }
            CheckBillIndex(context);
            CheckBillDetails(context);
            Before_SaveCore(context);
            SaveCore(context);
            After_SaveCore(context);
            var msg = string.Format("编号为：{0}的单据保存成功！", entity.BillCode);
            return new BillHandleResult()
            {
                BillNumberid = entity.BillNumberID,
                Type = MsgType.WithOk,
                Message = msg
            };

        }

        /// <summary>
        /// A BillNumberID of zero or less marks a new bill. The id returned by the insert is
        /// written back onto the entity before the child saves run, so their rows reference it. For
        /// example, a new bill with id 0 is inserted, receives 1234, and its products, materials
        /// and procedures are then saved under 1234.
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;
            if (entity.BillNumberID <= 0)
            {
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }
            materialDomain.Save(context);
            productDomain.Save(context);
            procedureFlowDomain.Save(context);
        }

        /// <summary>
        /// Only inserts set CreateDate; updates never touch it. BillTime is derived from BillDate
        /// through ToDayAppendNowTime. The value returned by Insert becomes the bill's
        /// BillNumberID.
        /// </summary>
        private long BillIndexSave(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;
            entity.CreateDate = System.DateTime.Now;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            return dbContext.Insert(entity, dbContext.Transaction);
        }

        private void BillIndexUpdate(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("UPDATE dbo.Bill_SelfMadeOrderIndex SET ");
            strSql.AppendLine(
            @"[BillDate] =@BillDate
                            ,[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[WID] =@WID
                            ,[EID] =@EID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[TotalQty] =@TotalQty 
                            ,[ImportType] =@ImportType
                            ,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime 
                            ,[DID] =@DID
                            ,IsReceive=@IsReceive
                            ,SelfMadeType=@SelfMadeType            
                            ,Auditor=@Auditor
                            ,IfGetLastMatr = @IfGetLastMatr
                            ,IsMain = @IsMain");
            // The match uses both BillNumberID and BillType, so a row with the same number under
            // another bill type is not changed.
            strSql.AppendLine("WHERE BillnumberID=@billnumberid and billtype=@billtype");
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", entity.BillNumberID);
            param.Add("@billtype", entity.BillType);
            param.Add("@BillDate", entity.BillDate);
            param.Add("@BillCode", entity.BillCode);
            param.Add("@SID", entity.SID);
            param.Add("@WID", entity.WID);
            param.Add("@EID", entity.EID);
            param.AddString("@Explain", entity.Explain, "");
            param.AddString("@Comment", entity.Comment, "");
            param.Add("@TotalQty", entity.TotalQty);
            param.AddInt("@ImportType", entity.ImportType);
            // Reviser is always the session user, not a value taken from the entity.
            param.Add("@Reviser", session.UserId);
            param.Add("@LastUpdateTime", System.DateTime.Now);
            param.Add("@IfGetLastMatr", entity.IfGetLastMatr);
            param.Add("@IsMain", entity.IsMain);


            param.Add("@DID", entity.DID);
            // Auditor becomes the session user only when IfAudit is 1. Any other value writes 0,
            // so saving an unaudited bill clears the auditor.
            param.Add("@Auditor", entity.IfAudit == 1 ? session.UserId : 0);


            param.Add("@SelfMadeType", entity.SelfMadeType);

            // IsReceive is true only when no product has IsReceive false. An empty Products list
            // makes Any return false, so such a bill is stored as received.
            if (entity.Products.Any(s => s.IsReceive == false))
            {
                param.Add("@IsReceive", false);
            }
            else
            {
                param.Add("@IsReceive", true);
            }


            dbContext.Execute(strSql.ToString(), param, dbContext.Transaction);
        }

        /// <summary>
        /// Product rows come from a stored procedure given BillNumberID, the DetailID string and
        /// the plan bill type. An empty result throws MessageException. The employee, department
        /// and warehouse header fields are copied from the first product row. Material rows come
        /// from a second procedure that receives DetailID, the bill type and IfGetLastMatr, but not
        /// BillNumberID.
        /// </summary>
        public TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.SelfMadeTaskOrderIndex_LoadBillDto LoadPlanBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr)
        {
            SelfMadeTaskOrderIndex_LoadBillDto backdto = new SelfMadeTaskOrderIndex_LoadBillDto();
            var dbContext = context.dbContext;
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@BillNumberID", BillNumberID);
            param.Add("@DetailID", DetailID);
            param.Add("@BillType", BillType.SELFMADE_PLAYBILL_VCHTYPE);
            List<SelfMadeTaskBill_Product_LoadBillDto> products = dbContext.Query<SelfMadeTaskBill_Product_LoadBillDto>("[Gp_LoadUpBill_PlanBillIndex]", param, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            if (products == null || products.Count <= 0)
            {
                throw new MessageException("单据不存在或单据产成品明细不匹配,请确认后重试!");
            }
            backdto.Products = products;
            backdto.EID = products[0].EID;
            backdto.EFullName = products[0].EFullName;
            backdto.DID = products[0].DID;
            backdto.DFullName = products[0].DFullName;
            backdto.WID = products[0].WID;
            backdto.WFullName = products[0].WFullname;
            List<SelfMadeTaskBill_LoadBillDto> details = dbContext.Query<SelfMadeTaskBill_LoadBillDto>("[Gp_LoadUpBill_PlanBillDetail]", 
                new { DetailID = DetailID, BillType = BillType.SELFMADE_PLAYBILL_VCHTYPE, IfGetLastMatr = IfGetLastMatr }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();

            backdto.Details = details;
            if (UserConfigSetting.allowprocessfunction)
            {
                // The procedure-flow query reuses the same param object as the product query.
                List<SelfMadeTaskBill_ProcedureFlow_LoadBillDto> procedures = dbContext.Query<SelfMadeTaskBill_ProcedureFlow_LoadBillDto>("[Gp_LoadUpBill_PlanBill_ProcedureFlow]", param, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                backdto.Procedure = procedures;
                // Procedure rows are keyed as "FromBillType_FromBillID". For example, type 5 and
                // id 17 give "5_17". A product whose key has rows takes ProcedureType,
                // ProcedureFlowID and ProcedureFlowUserCode from the first matching row. A product
                // with no match keeps its own values, because an ILookup indexer returns an empty
                // sequence for an unknown key.
                var list = procedures.ToLookup(s => string.Format("{0}_{1}", s.FromBillType, s.FromBillID));
                foreach (var p in backdto.Products)
                {
                    var pr = list[string.Format("{0}_{1}", p.FromBillType, p.FromBillID)];
                    if (pr != null && pr.Count() > 0)
                    {
                        var first = pr.FirstOrDefault();
                        p.ProcedureType = first.ProcedureType;
                        p.ProcedureFlowID = first.ProcedureFlowID;
                        p.ProcedureFlowUserCode = first.ProcedureFlowUserCode;
                    }
                }
            }
            return backdto;
        }

        /// <summary>
        /// Unlike the other loaders, IfGetLastMatr here is a bool that decides whether materials
        /// are queried at all; when it is false, Details is left unset. No header fields are copied
        /// from the products. Procedure rows are attached to the DTO but are not copied onto the
        /// products. The bill type is passed as long.
        /// </summary>
        public SelfMadeTaskOrderIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, long BillNumberID, string DetailID, bool IfGetLastMatr)
        {
            SelfMadeTaskOrderIndex_LoadBillDto backdto = new SelfMadeTaskOrderIndex_LoadBillDto();
            var dbContext = context.dbContext;
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@BillNumberID", BillNumberID);
            param.Add("@BillType", (long)BillType.SELFMADE_TASKBILL_VCHTYPE);
            param.Add("@DetailID", DetailID);
            List<SelfMadeTaskBill_Product_LoadBillDto> products = dbContext.Query<SelfMadeTaskBill_Product_LoadBillDto>("Web_LoadBill_Product_TaskBillDetail", param, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            if (products == null || products.Count == 0)
            {
                throw new MessageException("单据不存在");
            }
            backdto.Products = products;
            if (IfGetLastMatr)
            {
                List<SelfMadeTaskBill_LoadBillDto> details = dbContext.Query<SelfMadeTaskBill_LoadBillDto>("Web_LoadBill_Material_TaskBillDetail", new { @DetailID = DetailID, @BillType = (long)BillType.SELFMADE_TASKBILL_VCHTYPE }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                backdto.Details = details;
            }
            if (UserConfigSetting.allowprocessfunction)
            {
                List<SelfMadeTaskBill_ProcedureFlow_LoadBillDto> procedures = dbContext.Query<SelfMadeTaskBill_ProcedureFlow_LoadBillDto>("Web_LoadBill_Procedure_TaskBillDetail", new { @DetailID = DetailID, @BillType = (long)BillType.SELFMADE_TASKBILL_VCHTYPE }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                backdto.Procedure = procedures;
            }
            return backdto;
        }

        /// <summary>
        /// Loads a sales order as the source. Employee and department are copied from the first
        /// product row, but the warehouse is not. The material procedure receives only DetailID and
        /// IfGetLastMatr. Procedure-flow data is matched onto products the same way as in
        /// LoadPlanBill.
        /// </summary>
        public SelfMadeTaskOrderIndex_LoadBillDto LoadOrderBill(DomainEntityContext context, long BillNumberID, string DetailID, int IfGetLastMatr)
        {
            SelfMadeTaskOrderIndex_LoadBillDto backdto = new SelfMadeTaskOrderIndex_LoadBillDto();
            var dbContext = context.dbContext;
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@BillNumberID", BillNumberID);
            param.Add("@DetailID", DetailID);
            param.Add("@BillType", BillType.SALEORDER_VCHTYPE);
            List<SelfMadeTaskBill_Product_LoadBillDto> products = dbContext.Query<SelfMadeTaskBill_Product_LoadBillDto>("[Gp_TaskLoadUpBill_OrderBillIndex]", param, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            if (products == null || products.Count == 0)
            {
                throw new MessageException("单据不存在");
            }
            backdto.Products = products;
            backdto.EID = products[0].EID;
            backdto.EFullName = products[0].EFullName;
            backdto.DID = products[0].DID;
            backdto.DFullName = products[0].DFullName;

            List<SelfMadeTaskBill_LoadBillDto> details = dbContext.Query<SelfMadeTaskBill_LoadBillDto>("[Gp_TaskLoadUpBill_OrderBillDetail]", 
                new { DetailID = DetailID, IfGetLastMatr = IfGetLastMatr  }, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();

            backdto.Details = details;
            if (UserConfigSetting.allowprocessfunction)
            {
                List<SelfMadeTaskBill_ProcedureFlow_LoadBillDto> procedures = dbContext.Query<SelfMadeTaskBill_ProcedureFlow_LoadBillDto>("[Gp_TaskLoadUpOrderBill_ProcedureFlow]", param, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                backdto.Procedure = procedures;
                var list = procedures.ToLookup(s => string.Format("{0}_{1}", s.FromBillType, s.FromBillID));
                foreach (var p in backdto.Products)
                {
                    var pr = list[string.Format("{0}_{1}", p.FromBillType, p.FromBillID)];
                    if (pr != null && pr.Count() > 0)
                    {
                        var first = pr.FirstOrDefault();
                        p.ProcedureType = first.ProcedureType;
                        p.ProcedureFlowID = first.ProcedureFlowID;
                        p.ProcedureFlowUserCode = first.ProcedureFlowUserCode;
                    }
                }
            }
            return backdto;
        }

        public bool SaveAfterValidator(BillIndexEntity entity , IDbContext dbContext)
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorId", session.UserId);
            param.Add("@BillNumberID", entity.BillNumberID);
            param.Add("@BillType", entity.BillType);
            param.AddOutParams("@intReturn", 0, DbType.Int32);
            param.AddOutParams("@strMsg", "", DbType.String, 600);
            dbContext.Execute("GP_SelfMadeTaskBill_SaveAfterValidator", param, dbContext.Transaction, null, CommandType.StoredProcedure);
            if (param.Get<Int32>("@intReturn")!=0)
            {
                BillHandleResultException.ThrowStateError(param.Get<string>("@strMsg"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// When self-made QC is disabled, each product's PQType and PQRatio are zeroed before
        /// saving. As a result, WriteQCTaskHandle's header aggregate, which only counts PQType 1 or
        /// 2, finds no rows for this bill and leaves the header flags unchanged.
        /// </summary>
        private void Before_SaveCore(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {
            if (!UserConfigSetting.AllowSelfMadeQC)
            {
                
                foreach (var p in context.Entity.Products)
                {
                    p.PQType = 0;
                    p.PQRatio = 0;
                }
            }
        }

        /// <summary>
        /// These run in this order after the index and child rows are written, so their SQL reads
        /// this bill's stored product rows.
        /// </summary>
        private void After_SaveCore(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {
            WriteMainTaskHandle(context, false);
            WriteSelfMadeQCRejectState(context);
            WriteQCTaskHandle(context);
        }

        /// <summary>
        /// Acts only on bills that are not main tasks, whose product rows point at main task
        /// product rows through FromBillNumberID, FromBillType and FromBillID. isdeductions selects
        /// "+" or "-" for the update. When not deducting and IfAudit is not 1, wherestr adds " and
        /// 0=1", which empties both checks and the update. So after a save, quantities are only
        /// posted for audited bills. For example, IfAudit 0 with isdeductions false gives " and
        /// 0=1".
        /// </summary>
        private void WriteMainTaskHandle(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context, bool isdeductions)
        {
            if (!context.Entity.IsMain)
            {
                string strSql = "";
                SqlDbParameters p = new SqlDbParameters();
                string operate = isdeductions ? "-" : "+";
                string wherestr = isdeductions || context.Entity.IfAudit == 1 ? "" : " and 0=1 ";
                // Without a positive BillNumberID, strSql stays empty and nothing is executed.
                if (context.Entity.BillNumberID > 0)
                {
                    p.Add("@billnumberid", context.Entity.BillNumberID);
                    p.Add("@billtype", context.Entity.BillType);
                    if (!isdeductions)
                    {
                        // For each referenced main task line, sums this bill's FinishType 1
                        // quantities, counting only rows with ReachQty and ReachFloatQty of zero
                        // or less. If that sum exceeds the main line's DPQty minus UndoneDPQty, it
                        // throws with the 1-based row number min(showorder)+1. For example, DPQty
                        // 10, UndoneDPQty 4 and a sum of 7 gives 7 > 6, so it throws.
                        var result = context.dbContext.QueryFirstOrDefault(string.Format(@"Select TOP 1 b.showorder
                              from Bill_SelfMadeTaskBill_Product A
                              inner join (select frombillnumberid, frombilltype, frombillid, Sum(case FinishType when 1 then qty else 0 end) dqty,Sum(case FinishType when 1 then floatqty else 0 end) dfqty,
                              min(showorder) showorder
                              from Bill_SelfMadeTaskBill_Product
                              where billnumberid = @billnumberid and billtype = @billtype and frombilltype = {0} and FinishType=1 AND ReachQty<=0 and ReachFloatQty<=0 {1}
                              Group by frombillnumberid,frombilltype,frombillid) b on A.billnumberid = b.frombillnumberid and A.billtype = b.frombilltype and A.id = b.frombillid
                              where B.dqty > A.DPQty-a.UndoneDPQty; ", BillType.SELFMADE_TASKBILL_VCHTYPE.ToInt(), wherestr), p, context.dbContext.Transaction);
                        if (result != null)
                        {
                            throw new BillHandleResultException(string.Format("第{0}行，产成品次品的数量超过了主任务单的数量", result.showorder + 1));
                        }

                        // Applies the same check to FinishType 2 quantities, measured against
                        // TrashInStockQty minus UndoneTrashQty.
                        result = context.dbContext.QueryFirstOrDefault(string.Format(@"Select TOP 1 b.showorder
                              from Bill_SelfMadeTaskBill_Product A
                              inner join (select frombillnumberid, frombilltype, frombillid,
                              Sum(case FinishType when 2 then qty else 0 end) tqty,Sum(case FinishType when 2 then floatqty else 0 end) tfqty,min(showorder) showorder
                              from Bill_SelfMadeTaskBill_Product
                              where billnumberid = @billnumberid and billtype = @billtype and frombilltype = {0} and FinishType=2 AND ReachQty<=0 and ReachFloatQty<=0 {1}
                              Group by frombillnumberid,frombilltype,frombillid) b on A.billnumberid = b.frombillnumberid and A.billtype = b.frombilltype and A.id = b.frombillid
                              where B.tqty>A.TrashInStockQty-a.UndoneTrashQty; ", BillType.SELFMADE_TASKBILL_VCHTYPE.ToInt(), wherestr), p, context.dbContext.Transaction);
                        if (result != null)
                        {
                            throw new BillHandleResultException(string.Format("第{0}行，产成品废品的数量超过了主任务单入库废品的数量", result.showorder + 1));
                        }


                    }
                    // Placeholders 0 to 7 all receive the same operator, 8 the task bill type, and
                    // 9 the wherestr filter. Each referenced main line gets this bill's FinishType
                    // 1 totals added to or removed from its RedoDP and UndoneDP columns, and its
                    // FinishType 2 totals applied to its RedoTrash and UndoneTrash columns. The
                    // update's subquery has no FinishType=1/2 or Reach filters. For example, 3
                    // units of FinishType 1 and 2 of FinishType 2 add 3 to both DP pairs and 2 to
                    // both trash pairs.
                    strSql += string.Format(@"update A set a.RedoDPQty=a.RedoDPQty{0}b.dqty,a.RedoDPFloatQty=a.RedoDPFloatQty{1}b.dfqty,
                              a.RedoTrashQty=a.RedoTrashQty{2}b.tqty,a.RedoTrashFloatQty=a.RedoTrashFloatQty{3}b.tfqty,
                              a.UndoneDPQty=a.UndoneDPQty{4}b.dqty,a.UndoneDPFloatQty=a.UndoneDPFloatQty{5}b.dfqty,
                              a.UndoneTrashQty=a.UndoneTrashQty{6}b.tqty,a.UndoneTrashFloatQty=a.UndoneTrashFloatQty{7}b.tfqty
                              from Bill_SelfMadeTaskBill_Product A
                              inner join 
                              (select frombillnumberid,frombilltype,frombillid,Sum(case FinishType when 1 then qty else 0 end) dqty,Sum(case FinishType when 1 then floatqty else 0 end) dfqty,
                              Sum(case FinishType when 2 then qty else 0 end) tqty,Sum(case FinishType when 2 then floatqty else 0 end) tfqty
                              from Bill_SelfMadeTaskBill_Product 
                              where billnumberid=@billnumberid and billtype=@billtype and frombilltype={8} {9}
                              Group by frombillnumberid,frombilltype,frombillid) b on A.billnumberid=b.frombillnumberid and A.billtype=b.frombilltype and A.id=b.frombillid;",
                              operate, operate, operate, operate, operate, operate, operate, operate, BillType.SELFMADE_TASKBILL_VCHTYPE.ToInt(), wherestr);
                }
                if (!string.IsNullOrEmpty(strSql))
                {
                    context.dbContext.Execute(strSql, p, context.dbContext.Transaction);
                }

            }
        }



        /// <summary>
        /// First sets each product row's IsPQDone and IsQCDone to 1 when Qty is at most the reached
        /// quantity, with null counted as 0. For example, Qty 5 with a null QCReachQty gives 5
        /// &lt;= 0, so the flag is 0.
        /// </summary>
        private void WriteQCTaskHandle(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {
            StringBuilder sql = new StringBuilder();
            //更新自制生产任务子表 Bill_SelfMadeTaskBill_Product 的IsQCDone字段
            sql.Append("update Bill_SelfMadeTaskBill_Product set IsPQDone=case when Qty<=ISNULL(PQReachQty,0) then 1 else 0 end,IsQCDone=case when Qty<=ISNULL(QCReachQty,0) then 1 else 0 end ");
            sql.Append("where BillnumberId=@billnumberid and Billtype=@billtype; ");

            
            //更新自制战略任务单  Bill_SelfMadeTaskBill_Product 的IsQCDone字段
            sql.Append("update A set A.IsQCDone=b.IsQCDone,A.IsPQDone=b.IsPQDone,A.IsNoProcedurePQDone=b.IsNoProcedurePQDone ");
            sql.Append("from Bill_SelfMadeOrderIndex A ");
            sql.Append(@"inner join (select BillNumberID,BillType,case when count(*) = sum(case when IsPQDone=1 then 1 else 0 end) then 1 else 0 end IsPQDone,
                        case when sum(case when ProcedureType=1 then 1 else 0 end) = sum(case when ProcedureType=1 and ISNULL(IsPQDone,0)=1 then 1 else 0 end) then 1 else 0 end IsNoProcedurePQDone,
                        case when count(*) = sum(case when IsQCDone=1 then 1 else 0 end) then 1 else 0 end IsQCDone from Bill_SelfMadeTaskBill_Product 
                where BillnumberId=@billnumberid and Billtype=@billtype and (PQType=1 or PQType=2)  Group By BillnumberId,Billtype) ");
            sql.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");

            context.dbContext.Execute(sql.ToString(), new { billnumberid = context.Entity.BillNumberID, billtype = context.Entity.BillType }, context.dbContext.Transaction);
            
        }

        /// <summary>
        /// Runs only when at least one product has positive FromBillID, FromBillNumberID and
        /// FromBillType. Products are then grouped by those three values, and each group's Qty and
        /// FloatQty totals are written into the matching QC reject detail row, which is also marked
        /// as referenced. For example, two products from the same reject line with Qty 3 and 4
        /// write TaskReachQty 7.
        /// </summary>
        private void WriteSelfMadeQCRejectState(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {
            if (context.Entity.Products.Any(a => a.FromBillID > 0 && a.FromBillNumberID > 0 && a.FromBillType > 0))
            {
                List<Bill_SelfMadeQCRejectBillDetailEntity> entitys = new List<Bill_SelfMadeQCRejectBillDetailEntity>();

                foreach (var g in context.Entity.Products.GroupBy(s => new { s.FromBillNumberID, s.FromBillType, s.FromBillID }))
                {
                    entitys.Add(new Bill_SelfMadeQCRejectBillDetailEntity()
                    {
                        BillNumberID = g.Key.FromBillNumberID,
                        BillType = g.Key.FromBillType,
                        ID = g.Key.FromBillID,
                        TaskReachQty = g.Sum(a => a.Qty),
                        TaskReachFloatQty = g.Sum(a => a.FloatQty),
                        IsBillRefer = true
                    });
                    // Only the three listed columns are updated, and rows are matched on
                    // BillNumberID, BillType and ID.
                    context.dbContext.UpdateableRange<Bill_SelfMadeQCRejectBillDetailEntity>(entitys, context.dbContext.Transaction).
                        UpdateColumns(a => new { a.TaskReachQty, a.TaskReachFloatQty, a.IsBillRefer }).WhereColumns(a => new { a.BillNumberID, a.BillType, a.ID }).Execute();
                }
            }
        }
    }
}
