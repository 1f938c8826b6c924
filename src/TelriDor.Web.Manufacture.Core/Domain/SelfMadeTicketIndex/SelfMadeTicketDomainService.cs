/*
 * Saves a self-made ticket bill, which is a header row plus detail rows, inside the caller's
 * transaction. It loads task, dispatch and handover source bills into a DTO that a new ticket can
 * pull lines from. It also recalculates the IsTicketRefer flags and the reported quantities on
 * those source bills. Save runs the checks first: the account, the dog info, the token and the
 * bill code. SaveCore then collects the old and new source ids before writing, inserts or updates
 * the header, saves the details and finally writes back the flags. Every write uses the context's
 * dbContext and its Transaction, so the later SQL sees the rows written by earlier steps.
 */
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using JalviTec.ORM;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTicketIndex
{
    /// <summary>
    /// 制票业务领域服务
    /// </summary>
    public class SelfMadeTicketDomainService : BillBaseDominService, ISelfMadeTicketDomainService, ISaveBillDomainProvider<Bill_SelfMadeTicketIndex_Entity>, ITransientDependency
    {

        /// <summary>
        /// 构造函数
        /// </summary> 
        /// <param name="dog"></param>
        public SelfMadeTicketDomainService(IDogsAppService dog)
            : base(dog)
        {
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="context">上下文</param>
        /// <returns></returns>
		public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            // Both the database context and the entity are needed by every later step, so a
            // missing one stops the save before any check or write runs.
            if (db == null || entity == null)
            {
                throw new NullReferenceException("Save");
            }
            // The tenant's account must be active before anything else runs; the check is expected
            // to throw when it is not.
            new CommonDomainValidator(context.dbContext).CheckAccountActived(entity.TenantId);
            // The checks run before SaveCore, so a failing check throws before any row is written.
            // Failures reach the caller as exceptions; this method has no failure return.
            CheckBillIndex(context);
            CheckBillDetails(context);
            SaveCore(context);
            After_SaveCore(context);
            // For a new bill, entity.BillNumberID now holds the key returned by the insert in
            // SaveCore, so the result reports the saved id rather than zero.
            var message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode);
            var result = new BillHandleResult
            {
                BillNumberid = entity.BillNumberID,
                Type = MsgType.WithOk,
                Message = message,
                BillCode = entity.BillCode
            };
            return result;
        }

        #region 保存验证

        /// <summary>
        /// 提交之前检查自制生产单
        /// </summary>
        /// <param name="db">数据连接</param>
		/// <param name="entity">单据大类实体</param>
        public void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            // Asks a stored procedure whether this bill may be posted, passing the bill id, its
            // type and the detail table name it should inspect.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);
            parameters.Add("@strDetailTableName", "Bill_SelfMadeTicketBill");
            // The procedure writes both outputs; the initial 0 and empty string are only seed
            // values for the out parameters.
            parameters.AddOutParams("@intReturn", 0, DbType.Int32);
            parameters.AddOutParams("@strMsg", "", DbType.String);
            //执行查询
            db.Execute("GP_Post_Before_CheckSelfMade", parameters, db.Transaction, commandType: CommandType.StoredProcedure);
            //获取结果
            int nReturn = parameters.Get<int>("@intReturn");
            string strMsg = parameters.Get<string>("@strMsg");
            // Zero means the check passed and the method returns normally. Any other code becomes
            // a PromptException that carries the procedure's code and message.
            if (nReturn != 0)
                throw new PromptException(nReturn, strMsg);
        }

        #endregion

        #region 保存业务

        /// <summary>
		/// 检查单据
		/// </summary>
		/// <param name="context">上下文</param>
		private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            //检查加密狗
            var rs = this.dog.ValidateDogInfo(db);
            BillHandleResultException.ThrowError(rs.Code != "SUCCESS", rs.Msg);
            //检查Token
            rs = this.dog.ValidateToken(db);
            BillHandleResultException.ThrowError(rs.Code != "SUCCESS", rs.Msg);
            //检查机构账号
            rs = this.dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(rs.Code != "SUCCESS", rs.Msg);
            var validator = new CommonDomainValidator(context.dbContext);
            validator.CheckAccountActived(entity.TenantId);
            // A config switch decides between the plain bill-code check and the variant that asks
            // for confirmation. Both get the bill type, the code and the current id, so an
            // existing bill can keep its own code.
            if (UserConfigSetting.IfBillCode == false)
            {
                validator.CheckBillCode((TelriDor.Web.Models.BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            }
            else
            {
                validator.CheckBillCodeWithConfirm((TelriDor.Web.Models.BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            }
        }

        /// <summary>
		/// 检查从表
		/// </summary>
		/// <param name="context">上下文</param>
		private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> context)
        {
        }

        /// <summary>
		/// 主保存逻辑
		/// </summary>
		/// <param name="context">上下文</param>
		private void SaveCore(DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            // These lookups run before the header and details are written, so they capture the
            // source bills the stored ticket referenced before this save. That lets a source
            // dropped in this edit still have its flag recalculated in WriteBackTicketRefer.
            var fromBillNumberIds = db.Query<long>("select distinct frombillnumberid from bill_selfmadeticketbill where billnumberid = @BillNumberID AND FromBillType = 701",
                        new { entity.BillNumberID }, db.Transaction).ToList();
            // Union merges the stored ids with the ids on the incoming details and removes
            // duplicates. For example, stored 5 and 7 with incoming 7 and 9 give 5, 7, 9.
            fromBillNumberIds = fromBillNumberIds.Union(entity.Details.Where(t => t.FromBilltype == (int)BillType.SELFMADE_TASKBILL_VCHTYPE).Select(t => t.FromBillNumberID)).ToList();

            var fromBillNumberIds1 = db.Query<long>("select distinct frombillnumberid from bill_selfmadeticketbill where billnumberid = @BillNumberID AND FromBillType = 707",
                        new { entity.BillNumberID }, db.Transaction).ToList();
            fromBillNumberIds1 = fromBillNumberIds1.Union(entity.Details.Where(t => t.FromBilltype == (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE).Select(t => t.FromBillNumberID)).ToList();

            var fromBillNumberIds2 = db.Query<long>("select distinct frombillnumberid from bill_selfmadeticketbill where billnumberid = @BillNumberID AND FromBillType = 708",
                        new { entity.BillNumberID }, db.Transaction).ToList();
            fromBillNumberIds2 = fromBillNumberIds2.Union(entity.Details.Where(t => t.FromBilltype == (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE).Select(t => t.FromBillNumberID)).ToList();

            // An id of zero or less marks a new bill. The insert's returned key is stored on the
            // entity before the details are saved, because BillDetailSave and the write-back both
            // read entity.BillNumberID.
            if (entity.BillNumberID <= 0)
            {
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }
            // The details are saved after the header so they carry the final bill id.
            BillDetailSave(context);
            // This runs last and inside the same transaction, so the flag queries see the detail
            // rows just saved. The three lists are the task, dispatch and handover id sets built
            // above.
            WriteBackTicketRefer(entity.BillNumberID, entity.BillType, db, fromBillNumberIds, fromBillNumberIds1, fromBillNumberIds2);
        }

        /// <summary>
        /// 保存头表
        /// </summary>
        /// <param name="context"></param>
        private long BillIndexSave(DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            // CreateDate is set only on insert; BillIndexUpdate never touches it, so the first
            // save's timestamp stays.
            entity.CreateDate = DateTime.Now;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            // Insert returns the new row's key, which SaveCore assigns to entity.BillNumberID.
            return db.Insert(entity, db.Transaction);
        }

        /// <summary>
        /// 更新头表
        /// </summary>
        /// <param name="context"></param> 
        private void BillIndexUpdate(DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;

            // Only the columns listed below are rewritten. Columns such as CreateDate and TenantId
            // keep the values they got at insert.
            var strSql = new System.Text.StringBuilder();
            strSql.AppendLine("UPDATE dbo.Bill_SelfMadeTicketIndex SET ");
            // BillTime joins the date part of @BillDate (style 23, year-month-day) with the
            // server's current time of day (style 14, hours to milliseconds). Editing the bill
            // date therefore keeps a full timestamp on that day.
            strSql.AppendLine(
                       @"[BillDate] =@BillDate
                            ,[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[EID] =@EID
                            ,[DID] =@DID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[IfAudit]=@IfAudit
                            ,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)
                            ,[Maker] =@Maker 
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[IfConcessionReport]=@IfConcessionReport
                            ,[Auditor]=@Auditor
                            ,[AuditTime]=@AuditTime
                            ,[IfExistAuditProcess]=@IfExistAuditProcess
                            ");
            // The row is matched on both id and type; when no row matches, the statement changes
            // nothing and no error is raised here.
            strSql.AppendLine("WHERE BillnumberID=@billnumberid AND billtype=@billtype");

            var parameters = new SqlDbParameters();
            parameters.Add("@billnumberid", entity.BillNumberID);
            parameters.Add("@billtype", entity.BillType);
            parameters.Add("@BillDate", entity.BillDate);
            parameters.Add("@BillCode", entity.BillCode);
            parameters.Add("@SID", entity.SID);
            parameters.Add("@EID", entity.EID);
            parameters.Add("@DID", entity.DID);
            parameters.AddInt("@IfAudit", entity.IfAudit);
            parameters.AddString("@Explain", entity.Explain, "");
            parameters.AddString("@Comment", entity.Comment, "");
            parameters.Add("@Maker", entity.Maker);
            // On update the reviser is the current user (CurrentEID), while Maker is written back
            // unchanged from the entity.
            parameters.Add("@Reviser", entity.CurrentEID);
            parameters.Add("@LastUpdateTime", DateTime.Now);
            parameters.Add("@IfConcessionReport", entity.IfConcessionReport);
            // Auditor is the current user only when IfAudit is 1, otherwise 0. For example,
            // IfAudit 1 with CurrentEID 12 stores 12; IfAudit 0 stores 0 whoever saves.
            var peopleid = entity.IfAudit == 1 ? entity.CurrentEID : 0;
            parameters.Add("@Auditor", peopleid);
            parameters.Add("@AuditTime", entity.AuditTime);
            parameters.Add("@IfExistAuditProcess", entity.IfExistAuditProcess);
            db.Execute(strSql.ToString(), parameters, db.Transaction);
        }

        /// <summary>
        /// 保存制票申请单明细
        /// </summary>
        internal void BillDetailSave(DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> context)
        {
            var serial = new SerialService();
            var db = context.dbContext;
            var entity = context.Entity;
            var details = entity.Details;
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@billNumberID", entity.BillNumberID);
            foreach (var row in details)
            {
                // The rows are changed in place before the table is built, so the table-valued
                // parameter carries these values. IsBaseUnitID is true when the row's UID equals
                // its MUID. Every row also gets the header's bill type.
                row.IsBaseUnitID = row.UID == row.MUID;
                row.BillType = entity.BillType;
            }
            // Turns the detail list into a table whose shape must match the SQL table type named
            // in the parameter below.
            var table = db.ToTbTable("TB_Bill_SelfMadeTicketBill_Detail", details);

            var parameters = new SqlDbParameters();
            parameters.Add("@billNumberID", entity.BillNumberID);
            parameters.Add("@billType", entity.BillType);
            // The typeName must be the server-side table type that the stored procedure declares
            // for @details, or the call fails.
            parameters.Add("@details", table, typeName: "dbo.TB_Bill_SelfMadeTicketBill_Detail");

            // The procedure receives the whole detail set along with the bill id and type. That id
            // is final at this point, because SaveCore assigns the insert's key first.
            db.Execute("GP_Save_SelfMadeTicketBill_Detail", parameters, db.Transaction, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
		/// 加载生产任务单
		/// </summary>
		public SelfMadeTicketBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberIDs, string productdetailids)
        {
            var nResultBill = new SelfMadeTicketBillIndex_LoadBillDto();
            var db = context.dbContext;
            // Only the first id of the comma list selects the header, and BillNumberIDs must not
            // be null because Split is called on it. For "12,15" the header comes from bill 12.
            // When the first element is empty, as in "" or ",15", no header is read and an empty
            // DTO is returned carrying only the details.
            if (BillNumberIDs.Split(',')[0] != "")
            {
                SqlDbParameters paramsss = new SqlDbParameters();
                paramsss.Add("@billtype", BillType.SELFMADE_TASKBILL_VCHTYPE);
                paramsss.Add("@billnumberid", BillNumberIDs.Split(',')[0]);
                //获取任务单头
                nResultBill = db.Query<SelfMadeTicketBillIndex_LoadBillDto>(@"
                                                SELECT	idx.BillType
                                                        ,idx.EID
                                                        ,e.FullName AS efullname
                                                        ,idx.DID
                                                        ,d.fullname AS dfullname
                                                        ,idx.billnumberid
                                                FROM dbo.Bill_SelfMadeOrderIndex idx
                                                LEFT JOIN dbo.Bas_Employee e ON idx.EID=e.EID
                                                LEFT JOIN dbo.Bas_Department d ON idx.DID=d.DID
                                                WHERE idx.BillType= @billtype AND idx.BillNumberId= @billnumberid     ",
                     paramsss, buffered: true).FirstOrDefault();
                // An unknown first id is fatal instead of returning a DTO without a header.
                if (nResultBill == null)
                    throw new FatalException("单据不存在！");
            }

            var parameter = new SqlDbParameters();
            // The detail procedure gets the full comma list and the product detail ids, not just
            // the first id, so lines from several task bills can be loaded under one header.
            parameter.Add("@BillNumberID", BillNumberIDs);
            parameter.Add("@ProductDetailID", productdetailids);
            var nResultBOB =
                db.Query<SelfMadeTicketBillDetail_LoadBillDto>("Gp_LoadBill_Ticket_ProductTaskBillDetail", parameter, commandType: CommandType.StoredProcedure, buffered: true);
            nResultBill.details = nResultBOB.ToList();
            return nResultBill;
        }
        /// <summary>
        /// 派工单拉单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="procedureFlowIds"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto LoadDispatchBill(DomainEntityContext context, long billnumberid, BillType billType, string procedureFlowIds)
        {
            var nResultBill = new SelfMadeTicketBillIndex_LoadBillDto();
            var db = context.dbContext;
            // The header comes from the dispatch index with its supplier, employee and department
            // names. The LEFT JOINs keep the header even when a referenced name row is missing.
            string strSql = @"SELECT idx.[BillNumberID],idx.[BillType],idx.[SID],s.FullName AS SFullName,idx.[EID],em.FullName AS EFullName
		                    ,idx.[DID],d.FullName AS DFullName,idx.[Explain],idx.[Comment]
                            FROM dbo.Bill_SelfMadeDispatchIndex idx       
	                        LEFT JOIN dbo.Bas_SType s ON s.SID=idx.SID                 
	                        LEFT JOIN dbo.Bas_Department d ON d.DID=idx.DID      
	                        LEFT JOIN dbo.Bas_Employee em ON em.EID=idx.EID
                            WHERE idx.BillNumberId=@billNumberID AND idx.BillType=@billType";
            SqlDbParameters paramss = new SqlDbParameters();
            paramss.Add("@billtype", billType);
            paramss.Add("@billnumberid", billnumberid);
            // One id and type pair is expected to identify one header; QueryFirstOrDefault returns
            // null when none matches.
            nResultBill = db.QueryFirstOrDefault<SelfMadeTicketBillIndex_LoadBillDto>(strSql, paramss);

            if (nResultBill == null)
                throw new FatalException("单据不存在！");

            SqlDbParameters parameter = new SqlDbParameters();
            // The details are chosen only by the procedure-flow id list; billnumberid is not
            // passed, so the caller must send flow ids that belong to this bill.
            parameter.Add("@procedureFlowIds", procedureFlowIds);
            var nResultBOB = db.Query<SelfMadeTicketBillDetail_LoadBillDto>("Gp_LoadBill_Ticket_DispatchBillDetail", parameter, commandType: CommandType.StoredProcedure, buffered: true);

            nResultBill.details = nResultBOB.ToList();
            return nResultBill;
        }

        /// <summary>
        /// 交接单拉单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="Ids"></param>
        /// <param name="introducemode"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto LoadHandOverBill(DomainEntityContext context, long billnumberid, BillType billType, string Ids, int introducemode)
        {
            var nResultBill = new SelfMadeTicketBillIndex_LoadBillDto();
            var db = context.dbContext;
            // Same header shape as the dispatch load, read from the handover index.
            string strSql = @"SELECT idx.[BillNumberID],idx.[BillType],idx.[SID],s.FullName AS SFullName,idx.[EID],em.FullName AS EFullName
		                    ,idx.[DID],d.FullName AS DFullName,idx.[Explain],idx.[Comment]
                            FROM dbo.Bill_SelfMadeHandOverIndex idx       
	                        LEFT JOIN dbo.Bas_SType s ON s.SID=idx.SID                 
	                        LEFT JOIN dbo.Bas_Department d ON d.DID=idx.DID      
	                        LEFT JOIN dbo.Bas_Employee em ON em.EID=idx.EID
                            WHERE idx.BillNumberId=@billNumberID AND idx.BillType=@billType";
            SqlDbParameters paramss = new SqlDbParameters();
            paramss.Add("@billtype", billType);
            paramss.Add("@billnumberid", billnumberid);
            nResultBill = db.QueryFirstOrDefault<SelfMadeTicketBillIndex_LoadBillDto>(strSql, paramss);

            if (nResultBill == null)
                throw new FatalException("单据不存在！");

            SqlDbParameters parameter = new SqlDbParameters();
            // The handover detail procedure takes the selected id list and the introduce mode; the
            // header id is not passed to it.
            parameter.Add("@Ids", Ids);
            parameter.Add("@IntroduceMode", introducemode);
            var nResultBOB = db.Query<SelfMadeTicketBillDetail_LoadBillDto>("Gp_Ticket_LoadHandOverBillDetail", parameter, commandType: CommandType.StoredProcedure, buffered: true);

            nResultBill.details = nResultBOB.ToList();
            return nResultBill;
        }

        /// <summary>
        /// 保存后处理
        /// </summary>
        /// <param name="context">上下文</param>
        private void After_SaveCore(DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
        }

        /// <summary>
        /// Sets IfExistAuditProcess on a single ticket header, matched by id and type, inside the
        /// caller's transaction.
        /// </summary>
        public void UpdateIfExistAuditProcess(long billnumberid, int billType, int value, IDbContext db)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BillNumberID", billnumberid);
            parameters.Add("@BillType", billType);
            parameters.Add("@value", value);

            db.Execute("update bill_SelfmadeTicketIndex set IfExistAuditProcess=@value Where BillNumberID = @BillNumberID and BillType = @BillType", parameters, db.Transaction);
        }

        #region 反写制票单关联情况
        /// <summary>
        /// Recomputes IsTicketRefer on the task, handover and dispatch bills named in the three
        /// lists, setting it on both line rows and headers. The flag is 1 when any ticket detail
        /// row in the whole table still references the row. For example, a task line used by
        /// tickets A and B stays 1 after A drops it.
        /// </summary>
        public void WriteBackTicketRefer(long billnumberid, int billType, IDbContext db, List<long> UpdateTaskIDs, List<long> UpdateDispatchIDs, List<long> UpdateHandOverIDs)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BillNumberID", billnumberid);
            parameters.Add("@BillType", billType);
            // Each id list is joined into a comma string, which the SQL splits with dbo.f_split to
            // limit the updates to those bills.
            parameters.Add("@TaskBillNumberIds", String.Join(",", UpdateTaskIDs));
            parameters.Add("@DispatchBillNumberIds", String.Join(",", UpdateDispatchIDs));
            parameters.Add("@HandOverBillNumberIds", String.Join(",", UpdateHandOverIDs));

            // Task lines are flagged by an exact match on line id, bill id and type. The LEFT JOIN
            // sets lines with no referencing ticket row back to 0. The task header update is also
            // limited to BillType 701.
            db.Execute(@"Update A SET A.IsTicketRefer=CASE WHEN B.FromBillID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeTaskBill_Product A 
                         LEFT JOIN (SELECT FromBillID,FromBillNumberID,FromBillType From bill_SelfMadeTicketBill Group By FromBillID,FromBillNumberID,FromBillType) B 
                         ON A.ID = B.FromBillID and A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType WHERE A.BillNumberID IN (select * from dbo.f_split(@TaskBillNumberIds,','));

                         Update A SET A.IsTicketRefer=CASE WHEN B.FromBillNumberID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeOrderIndex A 
                         LEFT JOIN (SELECT FromBillNumberID,FromBillType From bill_SelfMadeTicketBill Group By FromBillNumberID,FromBillType) B 
                         ON A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType WHERE A.BillNumberID IN (select * from dbo.f_split(@TaskBillNumberIds,',')) AND A.BillType = 701
                         ", parameters, db.Transaction);

            // Handover lines and headers are recalculated the same way, matched by line id and
            // then by bill id and type.
            db.Execute(@"Update A SET A.IsTicketRefer=CASE WHEN B.FromBillID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeHandOverBill A 
                         LEFT JOIN (SELECT FromBillID,FromBillNumberID,FromBillType From bill_SelfMadeTicketBill Group By FromBillID,FromBillNumberID,FromBillType) B 
                         ON A.ID = B.FromBillID and A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType WHERE A.BillNumberID IN (select * from dbo.f_split(@HandOverBillNumberIds,','));
                         
                         Update A SET A.IsTicketRefer=CASE WHEN B.FromBillNumberID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeHandOverIndex A 
                         LEFT JOIN (SELECT FromBillNumberID,FromBillType From bill_SelfMadeTicketBill Group By FromBillNumberID,FromBillType) B 
                         ON A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType WHERE A.BillNumberID IN (select * from dbo.f_split(@HandOverBillNumberIds,','));  
                        ", parameters, db.Transaction);

            // Dispatch procedure-flow lines and dispatch headers are recalculated the same way.
            db.Execute(@"Update A SET A.IsTicketRefer=CASE WHEN B.FromBillID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeDispatchBill_ProcedureFlow A 
                         LEFT JOIN (SELECT FromBillID,FromBillNumberID,FromBillType From bill_SelfMadeTicketBill Group By FromBillID,FromBillNumberID,FromBillType) B 
                         ON A.ID = B.FromBillID and A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType WHERE A.BillNumberID IN (select * from dbo.f_split(@DispatchBillNumberIds,','));

                         Update A SET A.IsTicketRefer=CASE WHEN B.FromBillNumberID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeDispatchIndex A 
                         LEFT JOIN (SELECT FromBillNumberID,FromBillType From bill_SelfMadeTicketBill Group By FromBillNumberID,FromBillType) B 
                         ON A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType WHERE A.BillNumberID IN (select * from dbo.f_split(@DispatchBillNumberIds,','));       
                        ", parameters, db.Transaction);
        }
        /// <summary>
        /// Recalculates reported quantities up the source chain, from handover to dispatch to task,
        /// for every source row reached from this ticket. Only tickets whose header IfAudit is 1 or
        /// 4 count. Each statement reads values written by the earlier ones, so the statements must
        /// keep their order.
        /// </summary>
        public void WriteBackReportQty(long billnumberid, int billType, IDbContext db)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BillNumberID", billnumberid);
            // Step 1 sets WorkGroupReportQty on each handover line to IniWorkGroupReportQty plus
            // the ReportType 1 quantities from audited tickets sourced from that line. The INNER
            // JOIN limits it to lines this ticket references.
            parameters.Add("@BillType", billType);
            //1.更新工序交接单
            db.Execute(@"Update A SET A.WorkGroupReportQty=A.IniWorkGroupReportQty+ISNULL(B.ReportQty,0)
                                      FROM Bill_SelfMadeHandOverBill A LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeTicketBill A
                                      INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberId=B.BillNumberId AND A.BillType = B.BillType
                                      WHERE B.IfAudit IN (1,4) AND A.ReportType = 1
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) B
                                      ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      INNER JOIN Bill_SelfMadeTicketBill C ON C.FromBillNumberID = A.BillNumberID AND C.FromBillType = A.BillType AND C.FromBillID = A.ID
                                      Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType
                                      ", parameters, db.Transaction);

            // The multi-handover rows under those lines get IniReportQty plus the audited
            // ReportType 2 or 3 quantities. These are matched both to the parent line and to
            // FromMultiHandOverID.
            db.Execute(@"Update A SET A.ReportQty=A.IniReportQty+ISNULL(B.ReportQty,0)
                                      FROM Bill_SelfMadeHandOverBill_MultiHandOver A INNER JOIN Bill_SelfMadeHandOverBill C
                                      ON A.BillID = C.ID AND A.BillNumberID = C.BillNumberID AND A.BillType = C.BillType
                                      LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType,A.FromMultiHandOverID From bill_SelfMadeTicketBill A
                                      INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberId=B.BillNumberId AND A.BillType = B.BillType
                                      WHERE B.IfAudit IN (1,4) AND A.ReportType IN (2,3)
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType,A.FromMultiHandOverID) B
                                      ON C.ID=B.FromBillID and C.BillNumberID=B.FromBillNumberID and C.BillType=B.FromBillType and A.ID = B.FromMultiHandOverID 
                                      INNER JOIN Bill_SelfMadeTicketBill D ON D.FromBillNumberID = A.BillNumberID AND D.FromBillType = A.BillType AND D.FromBillID = A.BillID
                                      Where D.BillNumberID = @BillNumberID AND D.BillType = @BillType
                                      ", parameters, db.Transaction);

            // This step needs the two updates above. A handover line's ReportQty is its
            // WorkGroupReportQty plus the multi-handover rows flagged IsHandOver = 1. For example,
            // 40 plus rows of 10 and 5 gives 55.
            db.Execute(@"Update A SET A.ReportQty=A.WorkGroupReportQty+ISNULL(B.ReportQty,0)
                                      FROM Bill_SelfMadeHandOverBill A LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,A.BillID,A.BillNumberID,A.BillType From Bill_SelfMadeHandOverBill_MultiHandOver A
                                      Where A.IsHandOver = 1
                                      Group By A.BillID,A.BillNumberID,A.BillType) B
                                      ON A.ID=B.BillID and A.BillNumberID=B.BillNumberID and A.BillType=B.BillType 
                                      INNER JOIN Bill_SelfMadeTicketBill C ON C.FromBillNumberID = A.BillNumberID AND C.FromBillType = A.BillType AND C.FromBillID = A.ID
                                      Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType
                                      ", parameters, db.Transaction);

            //2.更新派工单
            db.Execute(@"Update A SET A.ReportQty=A.IniReportQty+ISNULL(B.ReportQty,0)+ISNULL(C.ReportQty,0)
                                      FROM Bill_SelfMadeDispatchBill_ProcedureFlow A LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeTicketBill A
                                      INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberId=B.BillNumberId AND A.BillType = B.BillType
                                      WHERE B.IfAudit IN (1,4)
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) B
                                      ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType
                                      LEFT JOIN 
                                      (SELECT SUM(B.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeTicketBill B
                                      INNER JOIN bill_SelfMadeHandOverBill A ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType     
                                      INNER JOIN Bill_SelfMadeTicketIndex C ON B.BillNumberId=C.BillNumberId AND B.BillType = C.BillType  
                                      WHERE C.IfAudit IN (1,4)                  
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) C
                                      ON A.ID=C.FromBillID and A.BillNumberID=C.FromBillNumberID and A.BillType=C.FromBillType 
                                      INNER JOIN (
                                      SELECT A.FromBillNumberID,A.FromBillID,A.FromBillType From Bill_SelfMadeHandOverBill A
                                      INNER JOIN Bill_SelfMadeTicketBill B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType AND B.FromBillID = A.ID
                                      Where B.BillNumberID = @BillNumberID AND B.BillType = @BillType Group By A.FromBillNumberID,A.FromBillID,A.FromBillType
                                      UNION 
                                      SELECT A.FromBillNumberID,A.FromBillID,A.FromBillType From Bill_SelfMadeTicketBill A
                                      Where A.BillNumberID = @BillNumberID AND A.BillType = @BillType Group By A.FromBillNumberID,A.FromBillID,A.FromBillType
                                      ) D ON D.FromBillNumberID = A.BillNumberID AND D.FromBillID = A.ID AND D.FromBillType = A.BillType", parameters, db.Transaction);

            // Runs after the dispatch flow update above. That update sets each flow row to
            // IniReportQty plus the audited ticket quantity reported directly on it, plus the
            // ticket quantity on handover lines sourced from it. Here each dispatch product row
            // becomes the sum of its flow rows with the same BillNumberID and
            // RelativeProductRowID, with no initial amount. Only rows reached from this ticket,
            // directly or through a handover, are changed.
            db.Execute(@"Update A SET A.ReportQty=ISNULL(B.ReportQty,0)
                                      FROM Bill_SelfMadeDispatchBill A LEFT JOIN 
                                      (SELECT BillNumberID,RelativeProductRowID,SUM(ReportQty) AS ReportQty From Bill_SelfMadeDispatchBill_ProcedureFlow
                                      Group By BillNumberID,RelativeProductRowID) B
                                      ON A.RelativeProductRowID = B.RelativeProductRowID AND A.BillNumberID=B.BillNumberID 
                                      INNER JOIN (
                                      SELECT A.BillNumberID,A.RelativeProductRowID FROM Bill_SelfMadeDispatchBill_ProcedureFlow A
                                      INNER JOIN Bill_SelfMadeHandOverBill B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType AND B.FromBillID = A.ID
                                      INNER JOIN Bill_SelfMadeTicketBill C ON C.FromBillNumberID = B.BillNumberID AND C.FromBillType = B.BillType AND C.FromBillID = B.ID
                                      Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType Group By A.BillNumberID,A.RelativeProductRowID
                                      UNION 
                                      SELECT A.BillNumberID,A.RelativeProductRowID From Bill_SelfMadeDispatchBill_ProcedureFlow A
                                      INNER JOIN Bill_SelfMadeTicketBill B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType AND B.FromBillID = A.ID
                                      Where B.BillNumberID = @BillNumberID AND B.BillType = @BillType Group By A.BillNumberID,A.RelativeProductRowID
                                      ) C ON C.BillNumberID = A.BillNumberID AND C.RelativeProductRowID = A.RelativeProductRowID", parameters, db.Transaction);

            //3.更新任务单工序
            db.Execute(@"Update A SET A.ReportQty=A.IniReportQty+ISNULL(B.ReportQty,0)+ISNULL(C.ReportQty,0)
                                      FROM Bill_SelfMadeTaskBill_ProcedureFlow A LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,C.FromBillID,C.FromBillNumberID,C.FromBillType From bill_SelfMadeTicketBill A
                                      INNER JOIN bill_SelfMadeHandOverBill B ON A.FromBillNumberID = B.BillNumberID AND A.FromBillID = B.ID AND A.FromBillType = B.BillType
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow C ON B.FromBillNumberID = C.BillNumberID AND B.FromBillID = C.ID AND B.FromBillType = C.BillType
                                      INNER JOIN Bill_SelfMadeTicketIndex D ON A.BillNumberId=D.BillNumberId AND A.BillType = D.BillType
                                      WHERE D.IfAudit IN (1,4)
                                      Group By C.FromBillID,C.FromBillNumberID,C.FromBillType) B
                                      ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType
                                      LEFT JOIN 
                                      (SELECT SUM(B.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeTicketBill B
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow A ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      INNER JOIN Bill_SelfMadeTicketIndex C ON C.BillNumberId=B.BillNumberId AND C.BillType = B.BillType 
                                      WHERE C.IfAudit IN (1,4)                       
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) C
                                      ON A.ID=C.FromBillID and A.BillNumberID=C.FromBillNumberID and A.BillType=C.FromBillType 
                                      INNER JOIN (
                                      SELECT A.FromBillNumberID,A.FromBillID,A.FromBillType From Bill_SelfMadeDispatchBill_ProcedureFlow A
                                      INNER JOIN Bill_SelfMadeHandOverBill B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType AND B.FromBillID = A.ID
                                      INNER JOIN Bill_SelfMadeTicketBill C ON C.FromBillNumberID = B.BillNumberID AND C.FromBillType = B.BillType AND C.FromBillID = B.ID
                                      Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType Group By A.FromBillNumberID,A.FromBillID,A.FromBillType
                                      UNION 
                                      SELECT A.FromBillNumberID,A.FromBillID,A.FromBillType From Bill_SelfMadeDispatchBill_ProcedureFlow A
                                      INNER JOIN Bill_SelfMadeTicketBill B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType AND B.FromBillID = A.ID
                                      Where B.BillNumberID = @BillNumberID AND B.BillType = @BillType Group By A.FromBillNumberID,A.FromBillID,A.FromBillType
                                      ) D ON D.FromBillNumberID = A.BillNumberID AND D.FromBillID = A.ID AND D.FromBillType = A.BillType ", parameters, db.Transaction);

            //4.更新任务单产品行
            db.Execute(@"Update A SET A.ReportQty=ISNULL(B.ReportQty,0)
                                      FROM Bill_SelfMadeTaskBill_Product A LEFT JOIN 
                                      (SELECT BillNumberID,RelativeProductRowID,SUM(ReportQty) AS ReportQty From Bill_SelfMadeTaskBill_ProcedureFlow
                                      Group By BillNumberID,RelativeProductRowID) B
                                      ON A.RelativeProductRowID = B.RelativeProductRowID AND A.BillNumberID=B.BillNumberID 
                                      INNER JOIN (
                                      SELECT A.BillNumberID,A.RelativeProductRowID FROM Bill_SelfMadeTaskBill_ProcedureFlow A
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType AND B.FromBillID = A.ID
                                      INNER JOIN Bill_SelfMadeHandOverBill C ON C.FromBillNumberID = B.BillNumberID AND C.FromBillType = B.BillType AND C.FromBillID = B.ID
                                      INNER JOIN Bill_SelfMadeTicketBill D ON D.FromBillNumberID = C.BillNumberID AND D.FromBillType = C.BillType AND D.FromBillID = C.ID
                                      Where D.BillNumberID = @BillNumberID AND D.BillType = @BillType Group By A.BillNumberID,A.RelativeProductRowID
                                      UNION 
                                      SELECT A.BillNumberID,A.RelativeProductRowID From Bill_SelfMadeTaskBill_ProcedureFlow A
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType AND B.FromBillID = A.ID
                                      INNER JOIN Bill_SelfMadeTicketBill C ON C.FromBillNumberID = B.BillNumberID AND C.FromBillType = B.BillType AND C.FromBillID = B.ID
                                      Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType Group By A.BillNumberID,A.RelativeProductRowID
                                      ) C ON C.BillNumberID = A.BillNumberID AND C.RelativeProductRowID = A.RelativeProductRowID 
                                      Where A.ProcedureType in (2,3)", parameters, db.Transaction);

            // Comes after the task-flow update and the update of task product rows with
            // ProcedureType 2 or 3 above, which sum their flow rows. Rows with ProcedureType 0 or
            // 1 instead take the audited ticket quantity reported directly on them, plus the
            // ReportQty of the Ini_Bill_SelfMadeTaskBill_Product row with the same ID. Only rows
            // this ticket references directly are changed.
            db.Execute(@"Update A SET A.ReportQty=ISNULL(B.ReportQty,0)+ISNULL(D.ReportQty,0)
                                      FROM Bill_SelfMadeTaskBill_Product A LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeTicketBill A
                                      INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberId=B.BillNumberId AND A.BillType = B.BillType
                                      WHERE B.IfAudit IN (1,4)
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) B
                                      ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      INNER JOIN Bill_SelfMadeTicketBill C ON C.FromBillNumberID = A.BillNumberID AND C.FromBillType = A.BillType AND C.FromBillID = A.ID
                                      LEFT JOIN Ini_Bill_SelfMadeTaskBill_Product D ON D.ID = A.ID
                                      Where A.ProcedureType in (0,1) AND C.BillNumberID = @BillNumberID AND C.BillType = @BillType
                                      ", parameters, db.Transaction);
        }
        #endregion

        #endregion
    }
}
