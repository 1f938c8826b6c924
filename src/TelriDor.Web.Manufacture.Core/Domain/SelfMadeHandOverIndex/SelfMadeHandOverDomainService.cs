/*
 * Keeps the quantities of self-made handover bills in step with the dispatch and task bills they
 * come from, as each procedure step hands goods on to the next step. LoadDispatchBill turns a
 * dispatch bill's procedure flow into step rows. Save checks and writes the header, the steps and
 * any new child handover records, and then RefreshHandOverQty and WriteBackHandOverRefer recompute
 * totals, states and reference flags on the source bills. HandOver and SaveAndHandOver record
 * child handover records for one step in their own transaction and roll quantities forward to the
 * next step. CreateTicketBill builds a work ticket from an audited bill, and GetEHandOverData
 * gathers dashboard figures for one employee.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.MiniProgram;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeHandOverIndex
{
    /// <summary>
    /// Save and its private helpers work on the context's connection and its current transaction.
    /// HandOver, SaveAndHandOver, the ticket methods and the dashboard methods instead open their
    /// own connections from IDbContextFactory. The public refresh methods take a connection from
    /// the caller and run inside whatever transaction it holds, so callers decide whether their
    /// writes commit together with the caller's own changes.
    /// </summary>
    public class SelfMadeHandOverDomainService : BillBaseDominService, ISelfMadeHandOverDomainService, ISaveBillDomainProvider<Bill_SelfMadeHandOverIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// Resolved once in the constructor. CreateTicketBill uses it only to ask for a new ticket
        /// bill code, and it skips that request when the container returned null, leaving the code
        /// as the new ticket template set it.
        /// </summary>
        protected IPublicAppService appService;

        /// <summary>
        /// Resolved once in the constructor. HandOver uses it to turn the incoming step save DTO,
        /// together with its child handover records, into a Bill_SelfMadeHandOverBill_Entity before
        /// any row is written, so mapping errors surface before the transaction begins.
        /// </summary>
        protected IGalbeniaObjectMapper _mapper;

        /// <summary>
        /// Resolved from the container when the instance is created, and it can be replaced through
        /// the setter afterwards. Its Error call returns a trace id, which HandOver and
        /// CreateTicketBill append to their failure messages only when the id is not empty.
        /// </summary>
        public ILogger Logger { get; set; }
            = FrameWorks.IocInstance.Resolve<ILogger>();

        /// <summary>
        /// Only the dog service arrives as a constructor argument, and it is handed straight to the
        /// base class; CheckBillIndex later validates through dog. The mapper and the application
        /// service are pulled from the global container here, so each instance keeps the ones it
        /// got at construction for its whole life.
        /// </summary>
        public SelfMadeHandOverDomainService(IDogsAppService dog) : base(dog)
        {
            _mapper = FrameWorks.IocInstance.Resolve<IGalbeniaObjectMapper>();
            appService = FrameWorks.IocInstance.Resolve<IPublicAppService>();
        }

        /// <summary>
        /// 加载生产调度单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public SelfMadeHandOverBillIndex_LoadBillDto LoadDispatchBill(DomainEntityContext context, long billnumberid, BillType billType,int handovertype, string relativeProductRowIDs)
        {
            // Builds a handover bill template from one dispatch bill without writing anything. The
            // header comes from the dispatch index row, and each detail is one procedure flow step
            // of a dispatch row that is not stopped, in the flow's showorder. When handovertype is
            // 2, only the product rows listed in relativeProductRowIDs are returned; any other
            // value returns the steps of every product row of the bill.
            var dto = new SelfMadeHandOverBillIndex_LoadBillDto();
            var db = context.dbContext;
            // The header query uses LEFT JOINs for the S type, department, employee and workshop
            // names, so a missing master record leaves that name null instead of dropping the
            // header. HandOverType is read from the dispatch header itself, so the template starts
            // with the handover type already stored on the dispatch bill.
            string sql = @"SELECT idx.[BillNumberID],idx.[BillType],idx.[SID],s.FullName AS SFullName,idx.[EID],em.FullName AS EFullName
		                    ,idx.[DID],d.FullName AS DFullName,idx.WID,W.FullName AS WFullName,idx.[Explain],idx.[Comment],idx.handovertype
                            FROM dbo.Bill_SelfMadeDispatchIndex idx       
	                        LEFT JOIN dbo.Bas_SType s ON s.SID=idx.SID                 
	                        LEFT JOIN dbo.Bas_Department d ON d.DID=idx.DID      
	                        LEFT JOIN dbo.Bas_Employee em ON em.EID=idx.EID
	                        LEFT JOIN dbo.Bas_Workshop W ON idx.WID = W.WID  
                            WHERE idx.BillNumberId=@billNumberID AND idx.BillType=@billType";
            // The same parameter set is reused for the detail query below. That query needs the
            // same bill number and type, and it receives the product row list as an extra
            // parameter later.
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billtype", billType);
            param.Add("@billnumberid", billnumberid);
            // QueryFirstOrDefault yields null when no dispatch header has this bill number and
            // type, and that null is turned into the exception below. Either way the empty dto
            // created above is replaced by the result of the query.
            dto = db.QueryFirstOrDefault<SelfMadeHandOverBillIndex_LoadBillDto>(sql, param);
            if (dto == null)
            {
                // A missing header stops the load before the detail query runs, so a caller never
                // gets steps without a header.
                throw new FatalException("单据不存在！");
            }
            // The receiveqty column is 0 when another flow row of the same dispatch product row
            // has this step as its next step, so only the first step starts with the full dispatch
            // Qty; later steps get their quantity from what the previous step hands over.
            sql =
                @"select hb.id,hb.billtype,hb.billnumberid,flow.id frombillid,flow.billtype frombilltype,flow.billnumberid frombillnumberid
                    , flow.PID,bas_p.UserCode pusercode,bas_p.FullName pfullname,db.ItemID,REPLACE(bpi.FullName,'я','/')  AS itemname,bas_p.IfUseGoodsNum,db.GoodsNumber,flow.SID,s.fullname sfullname
                    ,db.UID,dbo.F_Get_PtypeEntryCode(db.PID,db.UID) AS munitcode,bpu.FullName as unit,db.proceduretype
                    ,flow.ProcedureId,p.FullName,p.UserCode,flow.NextProcedureId,np.FullName nextfullname,np.UserCode nextusercode,flow.workgroupID,wg.usercode workgroupusercode,wg.fullname workgroupfullname
                    ,db.Qty,case when (select Top 1 1 from Bill_SelfMadeDispatchBill_ProcedureFlow where NextProcedureID=flow.ProcedureID and BillNumberId=flow.BillNumberId and BillType=flow.BillType and RelativeProductRowID=flow.RelativeProductRowID)=1 then 0 else db.Qty end receiveqty
                    ,db.ReceiveQty as ProductReceiveQty
                    ,'<button class=""Button dselect"" style=""height: 24px; line-height:24px"">移交</button>' handoverstr
                    ,'<a style=""text-decoration:underline; cursor:pointer"">登记</a>' registerstr,pf.AllowOverMove,case pf.AllowOverMove when 0 then '' else '√' end AllowOverMoveStr
                    , flow.EquipmentID, equipment.FullName equipmentfullname, equipment.UserCode equipmentUserCode
                    , flow.EID HandOverEID, e.FullName handoverefullname, e.UserCode handovereUserCode
                    , nflow.EID ReceiveEID, ne.FullName receiveefullname, ne.UserCode receiveeUserCode
                    , flow.WID,w.FullName wfullname, w.UserCode wUserCode
                    , nflow.WID nextwid, nw.FullName nextwfullname, nw.UserCode nextwUserCode
                    , db.BID,b.FullName bfullname, b.UserCode bUserCode
                    , idx.Billnumberid dispatchbillnumberid,idx.BillCode dispatchbillcode
                    ,[order].Billnumberid orderbillnumberid,[order].billcode orderbillcode
                    ,[plan].Billnumberid planbillnumberid,[plan].billcode planbillcode
                    ,task.Billnumberid taskbillnumberid,task.billcode taskbillcode
                    , flow.Remarks,flow.PricingType,db.Id FromDispatchBillID
                    from Bill_SelfMadeDispatchBill_ProcedureFlow flow
                    inner join Bill_SelfMadeDispatchBill db on flow.BillNumberId = db.BillNumberId and flow.BillType = db.BillType and flow.RelativeProductRowID = db.RelativeProductRowID
                    inner join Bill_SelfMadeTaskBill_ProcedureFlow pf on pf.BillNumberId=flow.FromBillNumberId and pf.BillType=flow.FromBillType and pf.ID=flow.FromBillID
                    inner join Bas_PType bas_p on flow.PID = bas_p.PID
                    LEFT JOIN dbo.Bas_PType_Item bpi ON bpi.ItemID = db.ItemID
                    LEFT JOIN dbo.Bas_PType_Unit bpu ON bpu.[UID]= db.[UID]
                    LEFT JOIN dbo.Bas_SType s ON s.SID=flow.SID
                    inner join Bas_Procedure p on flow.ProcedureId = p.ProcedureId
                    left join Bas_Procedure np on flow.NextProcedureId = np.ProcedureId
                    left join bas_workgroup wg on flow.WorkGroupID = wg.WorkGroupID
                    left join Bas_Equipment equipment on flow.EquipmentID = equipment.EquipmentID
                    left join Bas_employee e on flow.eid = e.eid
                    left join Bill_SelfMadeDispatchBill_ProcedureFlow nflow on flow.BillNumberId = nflow.BillNumberId and flow.BillType = nflow.BillType and flow.NextProcedureID = nflow.ProcedureID and flow.RelativeProductRowID=nflow.RelativeProductRowID
                    left join Bas_employee ne on nflow.eid = ne.eid
                    left join Bas_Workshop w on flow.WID = w.WID
                    left join Bas_Workshop nw on nflow.WID = nw.WID
                    left join Bas_BType b on b.bid = db.bid
                    inner join Bill_SelfMadeDispatchIndex idx on flow.BillNumberId = idx.BillNumberId and flow.BillType = idx.BillType
                    INNER JOIN  Bill_SelfMadeTaskBill_Product product on db.FromBillNumberID = product.BillNumberID AND db.FromBillType = product.BillType And db.FromBillId = product.id
                    left join Bill_SelfMadeOrderIndex[plan] on product.frombillnumberid =[plan].billnumberid and product.frombilltype =[plan].billtype
                    left join Bill_OrderIndex[order] on product.frombillnumberid =[order].billnumberid and product.frombilltype =[order].billtype
                    left join Bill_SelfMadeOrderIndex task on task.billnumberid = product.billnumberid and task.billtype = product.billtype
                    left join Bill_SelfMadeHandOverBill hb on hb.frombillid = flow.id and hb.frombillnumberid = flow.billnumberid and hb.frombilltype = flow.billtype
                    where db.IsStop=0 and flow.billnumberid=@billnumberid and flow.billtype=@billtype " + 
                    (handovertype == 2 ? "and flow.RelativeProductRowID in (select A from f_split(@relativeProductRowIDs,','))" : "") +
                    "  order by flow.showorder";
            // The parameter is always added, but the SQL only uses it when handovertype is 2; the
            // value is then a comma-separated list of RelativeProductRowID values split by
            // f_split.
            param.Add("@relativeProductRowIDs", relativeProductRowIDs);
            // Each row joins a flow step to its dispatch detail, to the task flow row it came from
            // (AllowOverMoveStr shows a tick when AllowOverMove is not 0), to the product, and to
            // the flow row of the next step, whose employee and workshop become the receiver. The
            // LEFT JOIN on Bill_SelfMadeHandOverBill fills id, billtype and billnumberid from a
            // handover step already made from this flow row; they are null otherwise. The inner
            // joins drop steps that lack a task flow row, a product, a procedure, a dispatch
            // header or a task product.
            var details = db.Query<SelfMadeHandOverBillDetail_LoadBillDto>(sql, param).ToList();
            details.ForEach(a =>
            {
                // RetainQty is what is still left to hand over on the step: received minus handed
                // over minus both kinds of scrap. For example, 100 received, 60 handed over, 3
                // material scrap and 2 self-made scrap leaves 35.
                a.RetainQty = a.ReceiveQty - a.HandOverQty - a.MaterialScrapQty - a.SelfMadeScrapQty;
            });
            // Each detail also carries the numbers and codes of the dispatch bill, of the task
            // product's own bill, and of its plan or sales order. The plan and the order are both
            // looked up from the task product's source bill, so either of them may be null.
            dto.Details = details;
            return dto;
        }

        #region 保存单据

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="context">数据库连接上下文</param>
        /// <returns></returns>
        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeHandOverIndex_Entity> context)
        {
            // Runs on the caller's dbContext and its current transaction. This method neither
            // begins nor commits a transaction, so when a check or a statement throws, rolling
            // back is left to the caller. Exceptions from the validators and from the database
            // calls propagate unchanged.
            var db = context.dbContext;
            var entity = context.Entity;

            // The database context and the entity are both required; every later step dereferences
            // them.
            if (db == null || entity == null) throw new NullReferenceException(nameof(Save));

            // The account activation check runs here and again inside CheckBillIndex, both times
            // against entity.TenantId.
            var billValidator = new CommonDomainValidator(context.dbContext);
            billValidator.CheckAccountActived(entity.TenantId);

            // The checks run before SaveCore, so a failed check stops the save before anything is
            // written to the database.
            CheckBillIndex(context);  //检查表头信息
            CheckBillDetails(context);  //检查表身信息

            // SaveCore writes the header and the steps and then refreshes the reference flags, and
            // where needed the quantities, on the dispatch and task bills that the steps point to.
            // For a new bill, entity.BillNumberID holds the inserted id once this returns, so the
            // result below reports the real bill number.
            SaveCore(context);  //执行数据库相关操作
            After_SaveCore(context); //执行保存后的相关操作

            // For a generated bill saved without a code, BillCode is empty, and the message then
            // shows no number.
            string message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode);

            // Only success reaches this point; every failure earlier in the method is thrown
            // rather than returned.
            return new BillHandleResult
            {
                BillNumberid = entity.BillNumberID,
                Type = MsgType.WithOk,
                Message = message
            };
        }


        /// <summary>
        /// Pre-posting check for a pass bill. It is delegated to the GP_Post_Before_CheckSelfMade
        /// stored procedure, with Bill_SelfMadeHandOverBill named as the detail table, and it runs
        /// inside db's current transaction, so a caller can run the check and its posting as one
        /// unit of work.
        /// </summary>
        public void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@intBillNumberID", entity.BillNumberID);
            param.Add("@intBillType", entity.BillType);
            param.Add("@strDetailTableName", "Bill_SelfMadeHandOverBill");
            // @intReturn and @strMsg are output parameters seeded with 0 and an empty string. They
            // only carry the procedure's answer after Execute has returned.
            param.AddOutParams("@intReturn", 0, DbType.Int32);
            param.AddOutParams("@strMsg", "", DbType.String);

            // The stored procedure reports failure through its out parameters: any non-zero
            // @intReturn is turned into a PromptException carrying @strMsg.
            db.Execute("GP_Post_Before_CheckSelfMade", param, db.Transaction, commandType: CommandType.StoredProcedure);

            // The outputs are read back from the same parameter object that was passed to Execute.
            int intReturn = param.Get<int>("@intReturn");
            string strMsg = param.Get<string>("@strMsg");

            if (intReturn != 0)
            {
                // The PromptException carries both the non-zero return code and the procedure's
                // message text. Nothing is thrown when the code is 0.
                throw new PromptException(intReturn, strMsg);
            }
        }

        /// <summary>
        ///     监测单据表头合理性
        /// </summary>
        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeHandOverIndex_Entity> context)
        {
            // The order of the checks is fixed: dog info, then token, then account, then account
            // activation, then the bill code. The first failure throws, so no later check runs
            // after it.
            var db = context.dbContext;
            var entity = context.Entity;

            // The dongle, token and account checks each throw with the message they return unless
            // their code is "SUCCESS".
            ResultInfo result_D = dog.ValidateDogInfo(db);
            BillHandleResultException.ThrowError(result_D.Code != "SUCCESS", result_D.Msg);

            ResultInfo result_T = dog.ValidateToken(db);
            BillHandleResultException.ThrowError(result_T.Code != "SUCCESS", result_T.Msg);

            // The account is validated against the master database name supplied by
            // ConnectionUtils.
            ResultInfo result_A = dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(result_A.Code != "SUCCESS", result_A.Msg);

            // A second validator bound to the same dbContext repeats the activation check that
            // Save already ran.
            var billValidator = new CommonDomainValidator(context.dbContext);
            billValidator.CheckAccountActived(entity.TenantId);

            // The bill code is checked unless the bill is generated and has no code; generated
            // blank bills may be saved without a code.
            if (!string.IsNullOrEmpty(entity.BillCode) || !entity.IfGenerate)  //空单编码允许为空
            {
                // The IfBillCode setting chooses between the plain bill-code check and the check
                // that asks for confirmation.
                if (!UserConfigSetting.IfBillCode)
                {
                    // Bill type, code and number are passed together. For a new bill the number is
                    // still 0 or below here, because CheckBillIndex runs before SaveCore inserts
                    // the header.
                    billValidator.CheckBillCode((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
                }
                else
                {
                    // Only this branch uses CheckBillCodeWithConfirm; both branches receive the
                    // same three arguments.
                    billValidator.CheckBillCodeWithConfirm((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
                }
            }
        }


        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeHandOverIndex_Entity> context)
        {
        }


        /// <summary>
        /// 保存表头表身数据到数据库
        /// </summary>
        private void SaveCore(DomainEntityContext<Bill_SelfMadeHandOverIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            // ifInsert stays true only when the header is inserted below. It forces the quantity
            // refresh even when IfUpdateData is false.
            bool ifInsert = true;
            // The source dispatch bill ids are read before the details are rewritten, so dispatch
            // bills that this save removes from the handover bill are still included in the
            // refresh.
            var frombillIds = db.Query<long>(@"select distinct frombillnumberid from bill_selfmadehandoverbill where billnumberid = @BillNumberID",  
                new {BillNumberID = entity.BillNumberID }, db.Transaction).ToList();
            // The union adds the dispatch bills referenced by the incoming details, so both old
            // and new sources get their totals and reference flags recomputed.
            frombillIds = frombillIds.Union(entity.Details.Select(t => t.FromBillNumberID)).ToList();
            // A BillNumberID of zero or less means a new bill: the header is inserted and the
            // generated id is written back to the entity before the details are saved.
            if (entity.BillNumberID <= 0)
            {
                // BillIndexSave returns the identity of the inserted header. Storing it on the
                // entity is what lets BillDetailSave write anything, because that method returns
                // early when the id is 0 or below.
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                // An existing header is overwritten in place; its steps are then rewritten by
                // BillDetailSave in the same way as for a new bill.
                BillIndexUpdate(context);
                ifInsert = false;
            }
            // Steps and new child handover records are written before any refresh, because both
            // refresh methods read the saved handover rows.
            BillDetailSave(context);
            var db1 = context.dbContext;
            var entity1 = context.Entity;
            // Totals are only recomputed for a new bill or when the caller marks the data as
            // changed; the reference flags below are always rewritten.
            if(ifInsert || entity.IfUpdateData)
            {
                // The refresh receives the union of old and new source dispatch bills. For
                // example, a bill that referred to dispatch bills 10 and 11 and now sends details
                // from 11 and 12 refreshes 10, 11 and 12. For a new bill the old set is empty, so
                // only the sources of the incoming details are refreshed.
                RefreshHandOverQty(entity1.BillNumberID, entity1.BillType, db1, frombillIds);
            }
            // This must run after BillDetailSave, because it reads the saved handover rows to
            // decide which flow steps are still referenced.
            WriteBackHandOverRefer(entity1.BillNumberID, entity1.BillType, db1, frombillIds);
        }


        /// <summary>
        /// 执行保存后操作
        /// </summary>
        private void After_SaveCore(DomainEntityContext<Bill_SelfMadeHandOverIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
        }
        #region 保存单据的子方法

        /// <summary>
        /// Inserts a new header row. CreateDate is stamped only here, and BillIndexUpdate never
        /// writes it, so a bill keeps the time of its first save.
        /// </summary>
        private long BillIndexSave(DomainEntityContext<Bill_SelfMadeHandOverIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            entity.CreateDate = DateTime.Now;
            // BillTime combines BillDate with the current time of day, matching what the update
            // statement does on the server.
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            // db.Insert returns the new identity, which SaveCore writes back into
            // entity.BillNumberID.
            return db.Insert(entity, db.Transaction);
        }

        /// <summary>
        /// Overwrites the header columns listed in the statement; columns that are not listed, such
        /// as CreateDate and TenantId, keep their stored values.
        /// </summary>
        private void BillIndexUpdate(DomainEntityContext<Bill_SelfMadeHandOverIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;

            // BillTime is computed on the server from the date part of @BillDate, converted with
            // style 23, joined to the current server time, converted with style 14. The server
            // clock therefore sets BillTime, while LastUpdateTime below comes from the
            // application's DateTime.Now.
            StringBuilder updateSql = new StringBuilder();
            updateSql.AppendLine("UPDATE dbo.Bill_SelfMadeHandOverIndex SET ");
            updateSql.AppendLine(@"[BillDate] =@BillDate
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
                            ,[WID] =@WID    
                            ,[HandOverType]=@HandOverType
                            ,[Auditor]=@Auditor
                            ,[AuditTime]=@AuditTime
                            ");

            // Both bill number and bill type must match, so a row of another bill type with the
            // same number is not touched.
            updateSql.AppendLine("WHERE BillnumberID=@billnumberid AND billtype=@billtype");

            SqlDbParameters updateParams = new SqlDbParameters();
            updateParams.Add("@billnumberid", entity.BillNumberID);
            updateParams.Add("@billtype", entity.BillType);
            updateParams.Add("@BillDate", entity.BillDate);
            updateParams.Add("@BillCode", entity.BillCode);
            updateParams.Add("@SID", entity.SID);
            updateParams.Add("@EID", entity.EID);
            updateParams.Add("@DID", entity.DID);
            updateParams.AddInt("@IfAudit", entity.IfAudit);
            updateParams.AddString("@Explain", entity.Explain);
            updateParams.AddString("@Comment", entity.Comment);
            // Maker is written back as the entity holds it, while Reviser becomes the current
            // user, so the creator stays and the last editor changes with each save.
            updateParams.Add("@Maker", entity.Maker);
            updateParams.Add("@Reviser", entity.CurrentEID);
            updateParams.Add("@LastUpdateTime", DateTime.Now);
            updateParams.Add("@WID", entity.WID);
            updateParams.Add("@HandOverType", entity.HandOverType);
            // The auditor is set to the current user only when the bill is being saved as audited;
            // otherwise it is reset to 0.
            int EID = entity.IfAudit == 1 ? entity.CurrentEID : 0;
            updateParams.Add("@Auditor", EID);
            // AuditTime is taken from the entity as sent, independently of the Auditor rule above,
            // so an unaudited save keeps whatever audit time the caller supplied.
            updateParams.Add("@AuditTime", entity.AuditTime);
            
            db.Execute(updateSql.ToString(), updateParams, db.Transaction);
        }

        /// <summary>
        /// Writes the steps of the bill and any new child handover records. It needs a header that
        /// already exists, since it works only with a positive BillNumberID, and it runs entirely
        /// inside db's current transaction.
        /// </summary>
        internal void BillDetailSave(DomainEntityContext<Bill_SelfMadeHandOverIndex_Entity> context)
        {
            var serialService = new SerialService();

            var db = context.dbContext;
            var entity = context.Entity;

            // A bill without a positive id has nothing to attach rows to, so nothing is written.
            // SaveCore always sets the id before it calls this method.
            if (entity.BillNumberID <= 0)
                return;

            var details = entity.Details;

            SqlDbParameters parameters = new SqlDbParameters();
            // This parameter set is used only by the final update, which links the new child
            // records to their parent step rows.
            parameters.Add("@billNumberID", entity.BillNumberID);

            // The identity of the multi-handover table is reseeded to the current maximum id
            // before inserting, so new rows continue from the highest existing id. When the table
            // is empty (max is 0) the reseed is skipped.
            int maxid = db.QueryFirstOrDefault<int>("select isnull(max(id),0) from Bill_SelfMadeHandOverBill_MultiHandOver ", null, db.Transaction);

            SqlDbParameters param_maxid = new SqlDbParameters();
            param_maxid.Add("@maxid", maxid);


            if (maxid != 0)
            {
                db.Execute($"DBCC checkident(Bill_SelfMadeHandOverBill_MultiHandOver,reseed, @maxid);", param_maxid, db.Transaction);
            }

            // ids collects the identities of the child records inserted in this call; only these
            // rows are relinked at the end.
            List<int> ids = new List<int>();
            foreach (var item in details)
            {
                // Each step takes the header's bill type, so the rows sent as the table-valued
                // parameter carry the type even when the client left it unset.
                item.BillType = entity.BillType;
                // Child handover records are only inserted when IfUpdateData is set; records that
                // already have an ID above zero are left as they are.
                if (item.Details != null && entity.IfUpdateData)
                {
                    foreach (var detail in item.Details)
                    {
                        if (detail.ID <= 0)
                        {
                            // Until the parent detail rows have their database ids, BillID
                            // temporarily holds the parent's ShowOrder. The update at the end of
                            // this method swaps it for the real parent ID.
                            detail.ShowOrder = item.Details.IndexOf(detail);
                            detail.BillNumberID = entity.BillNumberID;
                            detail.BillID = item.ShowOrder;
                            // Insert returns the new identity, which is collected so that the
                            // relinking update can be limited to these rows.
                            int id = db.Insert(detail, db.Transaction);
                            ids.Add(id);
                        }
                    }
                }
            }

            // The stored procedure receives every detail as a table-valued parameter and writes
            // the detail rows of this bill from it.
            var dt = db.ToTbTable<Bill_SelfMadeHandOverBill_Entity>("TB_Bill_SelfMadeHandOverBill_Detail", details);
            var detailParams = new SqlDbParameters();
            detailParams.Add("@billNumberID", entity.BillNumberID);
            detailParams.Add("@billType", entity.BillType);
            // The third argument names the SQL table type that the DataTable is sent as.
            detailParams.Add("@details", dt, "dbo.TB_Bill_SelfMadeHandOverBill_Detail");
            db.Execute("GP_Save_SelfMadeHandOverBill_Detail", detailParams, db.Transaction, commandType: CommandType.StoredProcedure);


            // The ids of the records inserted above are passed as a comma-separated list, so only
            // those rows get their BillID changed from ShowOrder to the parent ID. An empty list
            // matches no rows.
            parameters.Add("@newids", string.Join(",", ids));
            // This join depends on the stored procedure having saved each detail's ShowOrder
            // exactly as it was used for BillID above.
            db.Execute(
                $@"Update A set A.BillID = B.ID from Bill_SelfMadeHandOverBill_MultiHandOver A inner join Bill_SelfMadeHandOverBill B on A.BillNumberID = B.BillNumberID and A.BillID = B.ShowOrder Where A.BillNumberID = @BillNumberID AND A.ID IN (select * from f_split(@newids,','))", parameters, db.Transaction);
        }

        #endregion

        #endregion





        /// <summary>
        /// 生产工序交接单->移交抛单                         
        /// </summary>
        /// <param name="detail">明细数据</param>
        public BillResultOutput HandOver(Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save.SelfMadeHandOverBillDetail_SaveDto detail,bool IsApp = false)
        {
            // Records one handover for a step that is already saved, using its own connection and
            // transaction. It validates, inserts the first child record of the DTO, recomputes the
            // step totals and the received quantity of the next step, updates routing and audits
            // for app calls only, refreshes the source dispatch bill, commits, and only then may
            // push a message. Errors raised inside the try come back as a failed BillResultOutput
            // rather than as an exception.
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // A handover with no child record is refused before the transaction is opened.
                    if (detail.Details == null || detail.Details.Count <= 0)
                        return BillResultOutput.Failed("未找到移交数据！");
                    //1.转换为实体
                    var entity = _mapper.Map<Bill_SelfMadeHandOverBill_Entity>(detail);
                    //2.开启事务
                    db.BeginTransaction();
                    // The validator works on this connection, so its queries see the transaction
                    // just begun.
                    var billValidator = new CommonDomainValidator(db);
                    //检查关联生调单有效性
                    billValidator.CheckDispatchBillIndex(detail.FromBillType, detail.FromBillNumberID);
                    // @billID is the step row id. @BillNumberID and @BillType are reused by every
                    // statement below, and later steps add more parameters to the same set.
                    var param = new SqlDbParameters();
                    param.Add("@billID", detail.ID);
                    param.Add("@BillNumberID", detail.BillNumberID);
                    param.Add("@BillType", detail.BillType);
                    // The existence check matches on the step id alone, and top 1 limits the
                    // result to at most one row.
                    var ids = db.Select(
                        @"Select top 1 1 from Bill_SelfMadeHandOverBill_MultiHandOver where billID = @billID", param, db.Transaction)
                        .ToList();
                    // The handover is refused when a child record already exists for this step, or
                    // when the step or the bill has not been saved yet (id of 0 or less). In both
                    // cases the caller has to reload the bill.
                    if ((ids != null && ids.Count > 0) || (detail.BillNumberID <= 0 || detail.ID <= 0))
                        return BillResultOutput.Failed("单据状态已改变，请重新调入单据！");
                    //3.保存移交记录
                    var item = entity.Details[0];
                    item.BillID = detail.ID;
                    item.BillNumberID = detail.BillNumberID;
                    item.BillType = detail.BillType;
                    item.Remarks = detail.Remarks.AsEmptyIfNull();

                    // The current maximum child id is read inside the transaction, right before
                    // the reseed that follows.
                    int maxid = db.QueryFirstOrDefault<int>("select isnull(max(id),0) from Bill_SelfMadeHandOverBill_MultiHandOver ", null, db.Transaction);

                    SqlDbParameters param_maxid = new SqlDbParameters();
                    param_maxid.Add("@maxid", maxid);
                    // The multi-handover identity is reseeded to the current maximum before
                    // inserting; this call does it without checking for an empty table, unlike the
                    // other reseeds in this class.
                    db.Execute($"DBCC checkident(Bill_SelfMadeHandOverBill_MultiHandOver,reseed, @maxid);", param_maxid, db.Transaction);

                    // The new child id is kept both for the push message and for the ID returned
                    // to the caller.
                    int multiHandOverID = db.Insert(item, db.Transaction);

                    // The step's totals are recomputed from all its records that have IsHandOver =
                    // 1. The LEFT JOIN and ISNULL reset them to 0 when no such record exists.
                    db.Execute(
                        @"Update A Set A.HandOverQty = ISNULL(B.HandOverQty,0),A.QualifiedQty = ISNULL(B.QualifiedQty,0),A.ConcessionQty = ISNULL(B.ConcessionQty,0),A.MaterialScrapQty = ISNULL(B.MaterialScrapQty,0),A.SelfMadeScrapQty = ISNULL(B.SelfMadeScrapQty,0) From bill_selfmadehandoverbill 
                                     A LEFT JOIN (Select Sum(HandOverQty) AS HandOverQty,Sum(QualifiedQty) AS QualifiedQty,Sum(ConcessionQty) AS ConcessionQty,Sum(MaterialScrapQty) AS MaterialScrapQty,Sum(SelfMadeScrapQty) AS SelfMadeScrapQty,BillID 
                                     from Bill_SelfMadeHandOverBill_MultiHandOver Where IsHandOver = 1 Group By BillID) 
                                     B ON A.ID=B.BillID where A.ID = @BillID AND A.BillNumberID = @BillNumberID ", param, db.Transaction);

                    // The next step's received quantity is set to the sum handed over by every
                    // step that feeds into it, grouped per dispatch detail row. So two feeding
                    // steps handing over 30 and 20 give the next step 50.
                    db.Execute(
                        @"Update A Set A.ReceiveQty = ISNULL(B.HandOverQty,0) from bill_selfmadehandoverbill A 
                                     INNER JOIN (Select BillNumberID,NextProcedureID,Sum(HandOverQty) AS HandOverQty,FromDispatchBillID
                                                From bill_selfmadehandoverbill 
                                                where NextProcedureID=(SELECT NextProcedureID From bill_selfmadehandoverbill where ID=@BillID) AND BillNumberID = @BillNumberID
                                                Group By BillNumberID,NextProcedureID,FromDispatchBillID) B ON A.ProcedureID = B.NextProcedureID and A.BillNumberID = B.BillNumberID AND A.FromDispatchBillID = B.FromDispatchBillID WHERE A.BillNumberID = @BillNumberID", param, db.Transaction);

                    // The operator who does the handover can be different from the bill's maker,
                    // so it is written onto the step row.
                    param.Add("@Maker", detail.Maker);//移交操作人可改，需要记录移交操作人
                    db.Execute(@"Update A Set A.Maker = @Maker From Bill_SelfMadeHandOverBill A Where A.ID = @BillID", param, db.Transaction);

                    // Only app requests change workshop, group, next step and employees, and only
                    // app requests audit the bill automatically.
                    if (IsApp == true)
                    {
                        // The routing values come from the mapped child record, not from the step
                        // DTO's own fields.
                        param.Add("@NextWID", item.NextWID);
                        param.Add("@WID", item.WID);
                        param.Add("@WorkGroupID", item.WorkGroupID);
                        param.Add("@NextProcedureID", item.NextProcedureID);
                        param.Add("@ReceiveEID", item.ReceiveEID);
                        param.Add("@HandoverEID", item.HandOverEID);
                        
                        // The current step row gets the new routing first; the statements that
                        // follow read its ReceiveQty and its NextProcedureID after this change.
                        db.Execute($@"update Bill_SelfMadeHandOverBill set NextWid = @NextWID,WID = @WID,WorkGroupID = @WorkGroupID ,NextProcedureID = @NextProcedureID 
                            ,ReceiveEID = @ReceiveEID ,HandoverEID = @HandoverEID  
                            where billnumberid = @BillNumberID and id = @billID", param, db.Transaction);

                        // Steps pointing to the same next procedure that have not handed over
                        // anything yet take the received quantity of the current step.
                        db.Execute($@"update Bill_SelfMadeHandOverBill set ReceiveQty = (SELECT ReceiveQty from bill_selfmadehandoverbill
                            where billnumberid = @BillNumberID and id = @billID)
                            where billnumberid = @BillNumberID and NextProcedureID = @NextProcedureID  and handoverqty = 0", param, db.Transaction);

                        // This repeats the received-quantity rollup and also moves the next step's
                        // hand-over employee and workshop to the receiver of this handover.
                        db.Execute(@"Update A Set A.HandoverEID =@ReceiveEID,WID = @NextWID ,A.ReceiveQty = ISNULL(B.HandOverQty,0) from bill_selfmadehandoverbill A 
                                     INNER JOIN (Select BillNumberID,NextProcedureID,Sum(HandOverQty) AS HandOverQty,FromDispatchBillID
                                                From bill_selfmadehandoverbill 
                                                where NextProcedureID=(SELECT NextProcedureID From bill_selfmadehandoverbill where ID=@BillID) AND BillNumberID = @BillNumberID
                                                Group By BillNumberID,NextProcedureID,FromDispatchBillID) B ON A.ProcedureID = B.NextProcedureID and A.BillNumberID = B.BillNumberID AND A.FromDispatchBillID = B.FromDispatchBillID WHERE A.BillNumberID = @BillNumberID", param, db.Transaction);

                        // The header is returned only while it is still unaudited; an empty result
                        // means it was audited earlier and nothing more happens.
                        var result = db.Query<int>($@"select billnumberid from Bill_SelfMadeHandOverIndex
                                            where billnumberid = @BillNumberID and IfAudit = 0 ", param, db.Transaction).ToList();
                        // The bill is only audited, and the audit logged, when it is still
                        // unaudited, so repeated app handovers do not log more than one audit.
                        if(result.Count > 0)
                        {
                            // The audit time comes from the application server's clock and the
                            // auditor is the session user, not detail.Maker.
                            param.Add("@AuditTime", DateTime.Now);
                            param.Add("@Auditor", SessionManager.EID);

                            db.Execute(
                                @"Update A Set A.IfAudit = 1,A.AuditTime = @AuditTime,A.Auditor = @Auditor from bill_selfmadehandoverindex A 
                                      WHERE A.BillNumberID = @BillNumberID ", param, db.Transaction);
                            //写入单据操作记录
                            BillOperationLogHandler.RecordBillOperationLog(detail.BillNumberID, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, "dbo.Bill_SelfMadeHandOverIndex", true, BillOperationType.AuditedPass);
                        }
                    }
                    #region 更新工序交接表头的合格数量等
                    // RefreshHandOverQty takes a list, so the single source bill number is wrapped
                    // in a list of one.
                    List<long> billids = new List<long>();
                    billids.Add(entity.FromBillNumberID);
                    // Only the source dispatch bill of this step is refreshed, inside the same
                    // transaction, before the commit.
                    RefreshHandOverQty(detail.BillNumberID, detail.BillType, db, billids);
                    #endregion
                    // Every write above becomes visible together here; the push below runs outside
                    // the transaction.
                    db.Commit();
                    //4.推送小程序
                    if (item.QualifiedQty + item.ConcessionQty > 0)
                    {
                        // Reached only when qualified plus concession is above 0, so a record with
                        // 0 qualified, 0 concession and 5 scrapped sends nothing. The message
                        // lists only the new child record.
                        var ids1 = new List<int> { multiHandOverID };
                        new SendMessage().PacketData(detail.BillNumberID, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, ids1, false);
                    }
                    //5.返回成功！
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithOk,
                        State = BillHandleState.Success,
                        Message = "移交成功！",
                        ID = multiHandOverID
                    });
                }
                catch (BillHandleResultException ex)
                {
                    // A result exception keeps its own handle result, and this path returns it
                    // without the logging done for other errors.
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (Exception ex)
                {
                    // Any other exception rolls back and returns a trace id from the logger
                    // instead of the exception text.
                    db.Rollback();
                    string traceID = this.Logger.Error("移交异常", ex);
                    return BillResultOutput.Failed($"移交异常！{(!string.IsNullOrEmpty(traceID) ? "异常ID：" + traceID : string.Empty)}");
                }
            }
        }

        /// <summary>
        /// 生产工序交接单->保存并移交                         
        /// </summary>
        /// <param name="details">明细数据</param>
        public BillResultOutput SaveAndHandOver(List<Bill_SelfMadeHandOverBill_MultiHandOver_Entity> details, bool IsApp = false)
        {
            // Saves the full set of child handover records of one step as sent. Stored records
            // missing from the list are deleted, new ones are inserted and stored ones are
            // updated; then the step totals, the next step's received quantity and the source
            // dispatch bills are recomputed in one transaction. A null or empty list skips all of
            // this and still returns the success result.
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    db.BeginTransaction();
                    //1.检查移交记录未移交的未完成
                    if (details != null && details.Count > 0)
                    {
                        // At least one record in the list must be handed over; a list with no
                        // IsHandOver record at all is refused.
                        if (!details.Exists(t => t.IsHandOver))
                        {
                            // Throwing here lands in the catch below, which rolls back and
                            // rethrows, so the caller gets this exception rather than a result.
                            throw new BillHandleResultException("存在未移交记录，请移交后再次保存！");
                        }
                        // All records must belong to the same step; BillID and BillNumberID are
                        // taken from the first one.
                        var param = new SqlDbParameters();
                        param.Add("@BillID", details[0].BillID);
                        param.Add("@BillNumberID", details[0].BillNumberID);
                        // @IDs lists the stored records the client kept: records 5 and 8 give
                        // "5,8", and the string is empty when every record is new.
                        param.Add(
                            "@IDs",
                            string.Join(",", details.Where(t => t.ID > 0).Select(t => t.ID)));

                        // When the step row is not found, the source type and id fall back to 0
                        // before the dispatch bill check.
                        var detail = db.SelectFirstRow("Select frombillnumberid,frombilltype From Bill_SelfMadeHandOverBill Where ID=@BillID ", param, db.Transaction);

                        int frombilltype = detail?.GetValue<int>("frombilltype") ?? 0;
                        int frombillnumberid = detail?.GetValue<int>("frombillnumberid") ?? 0;

                        var billValidator = new CommonDomainValidator(db);
                        //检查关联生调单有效性
                        billValidator.CheckDispatchBillIndex(frombilltype, frombillnumberid);

                        foreach (var item in details)
                        {
                            // ShowOrder follows the position in the incoming list.
                            item.ShowOrder = details.IndexOf(item);
                            item.Remarks = item.Remarks.AsEmptyIfNull();
                        }

                        var insertDetails = details.Where(t => t.ID <= 0).ToList();
                        var updateDetails = details.Where(t => t.ID > 0).ToList();
                        //第一步先删除，避免ID相同的数据是旧数据
                        db.Execute(
                            @"Delete From Bill_SelfMadeHandOverBill_MultiHandOver where BillID=@BillID AND ID NOT IN (SELECT * FROM dbo.f_split(@IDs,','))", param, db.Transaction);

                        // The maximum is read after the delete, so when the deleted records held
                        // the highest ids, new records continue from the highest id that remains.
                        int maxid = db.QueryFirstOrDefault<int>("select isnull(max(id),0) from Bill_SelfMadeHandOverBill_MultiHandOver ", null, db.Transaction);

                        SqlDbParameters param_maxid = new SqlDbParameters();
                        param_maxid.Add("@maxid", maxid);
                        if(maxid != 0)
                        {
                            db.Execute($"DBCC checkident(Bill_SelfMadeHandOverBill_MultiHandOver,reseed, @maxid);", param_maxid, db.Transaction);
                        }
                        // New records (ID of 0 or less) are inserted and existing ones are updated
                        // field by field.
                        db.Insert(insertDetails, db.Transaction);
                        foreach (var item in updateDetails)
                        {
                            // Each stored record is updated on its own, inside the same
                            // transaction.
                            db.Update(item, db.Transaction);
                        }
                        #region 更新工序交接表头的合格数量等
                        // The step totals are recomputed from the records now stored. A step left
                        // with no IsHandOver record gets 0 in every total.
                        db.Execute(
                        @"Update A Set A.HandOverQty = ISNULL(B.HandOverQty,0),A.QualifiedQty = ISNULL(B.QualifiedQty,0),A.ConcessionQty = ISNULL(B.ConcessionQty,0),A.MaterialScrapQty = ISNULL(B.MaterialScrapQty,0),A.SelfMadeScrapQty = ISNULL(B.SelfMadeScrapQty,0) From bill_selfmadehandoverbill 
                                     A LEFT JOIN (Select Sum(HandOverQty) AS HandOverQty,Sum(QualifiedQty) AS QualifiedQty,Sum(ConcessionQty) AS ConcessionQty,Sum(MaterialScrapQty) AS MaterialScrapQty,Sum(SelfMadeScrapQty) AS SelfMadeScrapQty,BillID 
                                     from Bill_SelfMadeHandOverBill_MultiHandOver Where IsHandOver = 1 Group By BillID) 
                                     B ON A.ID=B.BillID where A.ID = @BillID AND A.BillNumberID = @BillNumberID ", param, db.Transaction);

                        // The next step's received quantity is rolled up again, per dispatch
                        // detail row, from what the steps feeding it now hold.
                        db.Execute(
                           @"Update A Set A.ReceiveQty = ISNULL(B.HandOverQty,0) from bill_selfmadehandoverbill A 
                                     INNER JOIN (Select BillNumberID,NextProcedureID,Sum(HandOverQty) AS HandOverQty,FromDispatchBillID
                                                From bill_selfmadehandoverbill 
                                                where NextProcedureID=(SELECT NextProcedureID From bill_selfmadehandoverbill where ID=@BillID) AND BillNumberID = @BillNumberID
                                                Group By BillNumberID,NextProcedureID,FromDispatchBillID) B ON A.ProcedureID = B.NextProcedureID and A.BillNumberID = B.BillNumberID AND A.FromDispatchBillID = B.FromDispatchBillID WHERE A.BillNumberID = @BillNumberID", param, db.Transaction);

                        // The source dispatch bills are read after the changes so the refresh
                        // below includes every dispatch bill this handover bill refers to.
                        var billnumberids = db.Query<long>(@"select distinct frombillnumberid from bill_selfmadehandoverbill where billnumberid = @BillNumberID", param, db.Transaction).ToList();
                        // lastids are the records that were not in the incoming id list, i.e. the
                        // ones inserted by this call; they are the records the push message refers
                        // to.
                        var lastids = db.Query<int>(
                            @"select id from Bill_SelfMadeHandOverBill_MultiHandOver 
                                            where billnumberid = @BillNumberID and billid = @BillID and id not in (SELECT * FROM dbo.f_split(@IDs,','))", param, db.Transaction)
                            .ToList();
                        // The last record in the list supplies the routing fields for app requests
                        // and decides whether a message is sent.
                        int count = details.Count() - 1;
                        if (IsApp == true)
                        {
                            param.Add("@NextWID", details[count].NextWID);
                            param.Add("@WID", details[count].WID);
                            param.Add("@WorkGroupID", details[count].WorkGroupID);
                            param.Add("@NextProcedureID", details[count].NextProcedureID);
                            param.Add("@ReceiveEID", details[count].ReceiveEID);
                            param.Add("@HandOverEID", details[count].HandOverEID);

                            // The step row takes the new routing before the next statement moves
                            // the receiver onto the steps of the next procedure.
                            db.Execute($@"update Bill_SelfMadeHandOverBill set NextWid = @NextWID,WID = @WID ,WorkGroupID = @WorkGroupID 
                            ,NextProcedureID = @NextProcedureID ,ReceiveEID = @ReceiveEID ,HandOverEID = @HandOverEID 
                            where billnumberid = @BillNumberID and id = @billID", param, db.Transaction);

                            // Steps of the next procedure get the receiver of this handover as
                            // their hand-over employee.
                            db.Execute(@"Update A Set A.HandoverEID =@ReceiveEID from bill_selfmadehandoverbill A 
                                      WHERE A.BillNumberID = @BillNumberID and ProcedureID = @NextProcedureID", param, db.Transaction);

                            // An unaudited header is audited once, as in HandOver, and the log
                            // entry is written only in that case.
                            var result = db.Query<int>($@"select billnumberid from Bill_SelfMadeHandOverIndex
                                            where billnumberid = @BillNumberID and IfAudit = 0 ", param, db.Transaction).ToList();
                            if(result.Count > 0)
                            {
                                param.Add("@AuditTime", DateTime.Now);
                                param.Add("@Auditor", SessionManager.EID);

                                db.Execute(
                                    @"Update A Set A.IfAudit = 1,A.AuditTime = @AuditTime,A.Auditor = @Auditor from bill_selfmadehandoverindex A 
                                      WHERE A.BillNumberID = @BillNumberID ", param, db.Transaction);
                                //写入单据操作记录
                                BillOperationLogHandler.RecordBillOperationLog(details[0].BillNumberID, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, "dbo.Bill_SelfMadeHandOverIndex", true, BillOperationType.AuditedPass);
                            }
                        }
                        // Runs after the routing and audit updates and before the commit, so every
                        // change of this call commits together.
                        RefreshHandOverQty(details[0].BillNumberID, details[0].BillType, db, billnumberids);
                        #endregion
                        // The commit comes before the push, so sending the message is not part of
                        // the transaction.
                        db.Commit();
                        //4.推送小程序
                        if (details[count].QualifiedQty + details[count].ConcessionQty > 0)
                        {
                            // The message names every record inserted in this call, while the
                            // condition checks only the last record of the list. A last record
                            // with 0 qualified and 0 concession therefore suppresses the message
                            // even when earlier new records carried good quantity.
                            new SendMessage().PacketData(details[0].BillNumberID, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, lastids, false);
                        }
                        
                    }
                    // Also returned, unchanged, when the list is null or empty.
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithOk,
                        State = BillHandleState.Success,
                        Message = "移交保存成功！"
                    });
                }
                catch (System.Exception ex)
                {
                    db.Rollback();
                    // The exception is rethrown after rollback; unlike HandOver, this method does
                    // not turn errors into a failed result.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 移交拉单后的回写操作
        /// </summary>
        /// <param name="db">db链接上下文</param>      
        public void WriteBackHandOverRefer(long billnumberid, int billType, IDbContext db, List<long> updateids)
        {
            // Recomputes the reference flags for every dispatch bill number in updateids, plus the
            // task flow rows those bills came from. Callers run it after the handover rows are
            // saved, because every flag is derived from which handover rows exist right now.
            var param = new SqlDbParameters();
            param.Add("@BillNumberID", billnumberid);
            param.Add("@BillType", billType);
            // The ids are joined with commas for f_split, so [12, 15] becomes "12,15".
            param.Add("@BillNumberIds", string.Join(",", updateids));
            //回写道工艺路线表
            db.Execute(
                @"Update A SET A.IsRefer=(CASE WHEN B.FromBillID > 0 THEN 1 ELSE 0 END) FROM Bill_SelfMadeDispatchBill_ProcedureFlow A LEFT JOIN bill_SelfMadeHandOverBill B ON A.ID = B.FromBillID and A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','));
                         Update A SET A.IsHandOverRefer=(CASE WHEN EXISTS(SELECT 1 FROM Bill_SelfMadeDispatchBill_ProcedureFlow WHERE BillNumberID=A.BillNumberID AND RelativeProductRowID=A.RelativeProductRowID AND IsRefer=1) THEN 1 ELSE 0 END) FROM Bill_SelfMadeDispatchBill A WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','));
                         Update A SET A.IsHandOverRefer=(CASE WHEN EXISTS(SELECT 1 FROM Bill_SelfMadeDispatchBill WHERE BillNumberID=A.BillNumberID AND IsHandOverRefer=1) THEN 1 ELSE 0 END),
                                      A.HandOverType=ISNULL((SELECT TOP 1 C.HandOverType From Bill_SelfMadeHandOverBill B INNER JOIN Bill_SelfMadeHandOverIndex C ON B.BillNumberID=C.BillNumberID AND B.BillType=C.BillType WHERE B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType),0) 
                         FROM Bill_SelfMadeDispatchIndex A WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','));
                         Update A SET A.IsHandOverRefer=(CASE WHEN EXISTS(
                         SELECT 1 FROM Bill_SelfMadeHandOverBill B INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow C ON B.FromBillNumberID = C.BillNumberID AND B.FromBillID = C.ID AND B.FromBillType = C.BillType Where C.FromBillNumberID = A.BillNumberID AND C.FromBillID = A.ID AND C.FromBillType = A.BillType) 
                         THEN 1 ELSE 0 END) FROM Bill_SelfMadeTaskBill_ProcedureFlow A 
                         INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow D ON A.ID = D.FromBillID AND A.BillType = D.FromBillType AND A.BillNumberID = D.FromBillNumberID
                        where D.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,',')) ", param, db.Transaction);

            // HandOverState of a dispatch detail: 0 when none of its flow steps is referenced, 1
            // when at least one detail of the product row is state 1 and none is 0, otherwise 2.
            db.Execute(
                @"Update A SET A.HandOverState=CASE WHEN (select count(*) from Bill_SelfMadeDispatchBill_ProcedureFlow WHERE RelativeProductRowID=A.RelativeProductRowID AND BillNumberID=A.BillNumberID AND IsRefer = 1)=0 THEN 0
                                      WHEN B.handovercount > 0 and B.nohandovercount = 0 THEN 1 ELSE 2 END
                                      FROM Bill_SelfMadeDispatchBill A LEFT JOIN 
                                      (select (SELECT count(*) from Bill_SelfMadeDispatchBill Where billnumberid = A.billnumberid AND relativeproductrowid=A.relativeproductrowid AND HandOverState=0) as nohandovercount,
                                      (SELECT count(*) from Bill_SelfMadeDispatchBill Where billnumberid = A.billnumberid AND relativeproductrowid=A.relativeproductrowid AND HandOverState=1) as handovercount,
                                      billnumberid,relativeproductrowid from bill_selfmadedispatchbill_procedureflow A) B ON A.BillNumberID=B.BillNumberID and A.RelativeProductRowID=B.RelativeProductRowID
                                      WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','))
                                      ", param, db.Transaction);
        }


        /// <summary>
        /// 刷新生调单工序里的移交数量
        /// </summary>
        public void RefreshHandOverQty(long billnumberid, int billType, IDbContext db, List<long> updateids)
        {
            // Recomputes totals from the stored child records instead of adding to them, in a
            // fixed order where each statement reads what the earlier ones wrote: flow step
            // totals; dispatch detail handed-over, qualified and concession quantities taken from
            // the last step (NextProcedureID 0) for procedure types 2 and 3; scrap per product
            // row; SumScrapQty; flow step state; dispatch detail state; header flag and totals;
            // then task flow and task product totals.
            var param = new SqlDbParameters();
            // @BillNumberID and @BillType are added, but the recomputations filter only on
            // @BillNumberIds. Whole dispatch bills are therefore refreshed, including quantities
            // from other handover bills; only the QC lookup at the end uses @BillNumberID.
            param.Add("@BillNumberID", billnumberid);
            // Float quantities follow one rule here: when FloatUID is above 0 and FloatUnitRate is
            // not 0, the float value is F_RoundQty(qty / FloatUnitRate), so 120 at a rate of 12
            // gives F_RoundQty(10); otherwise the stored float value is kept.
            param.Add("@BillType", billType);
            // A flow step gets HandOverState 1 when its qualified, concession and two scrap totals
            // reach the summed ReceiveQty of its handover rows: 40 + 5 + 3 + 2 = 50 against 50
            // gives 1, and against 60 gives 0. A step without handover rows compares against NULL
            // and gets 0.
            param.Add("@BillNumberIds", string.Join(",", updateids));
            // Flow step totals are summed over every handover row that points to the step, from
            // any handover bill, and steps with no records are reset to 0.
            db.Execute(
                @"Update A SET A.HandOverQty=ISNULL(C.HandOverQty,0),
                                      A.QualifiedQty=ISNULL(C.QualifiedQty,0),
                                      A.ConcessionQty=ISNULL(C.ConcessionQty,0),
                                      A.MaterialScrapQty=ISNULL(C.MaterialScrapQty,0),
                                      A.SelfMadeScrapQty=ISNULL(C.SelfMadeScrapQty,0)
                                      FROM Bill_SelfMadeDispatchBill_ProcedureFlow A 
                                      LEFT JOIN (Select Sum(D.HandOverQty) as HandOverQty,
                                      Sum(D.QualifiedQty) as QualifiedQty,
                                      Sum(D.ConcessionQty) as ConcessionQty,
                                      Sum(D.SelfMadeScrapQty) as SelfMadeScrapQty,
                                      Sum(D.MaterialScrapQty) as MaterialScrapQty,F.BillNumberID,F.BillType,F.ID from Bill_SelfMadeHandOverBill_MultiHandOver D
                                      INNER JOIN bill_SelfMadeHandOverBill E ON D.BillID = E.ID AND D.BillNumberID = E.BillNumberID AND D.BillType = E.BillType
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow F ON F.ID=E.FromBillID and F.BillNumberID=E.FromBillNumberID and F.BillType=E.FromBillType 
                                      WHERE D.IsHandOver=1 Group by F.BillNumberID,F.BillType,F.ID) 
                                      C ON A.BillNumberID = C.BillNumberID and A.BillType = C.BillType and A.ID = C.ID
                                      WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','))
                                      ", param, db.Transaction);

            //按生调单工序取合格数量
            db.Execute(
            @"Update A SET A.HandOverQty=ISNULL(D.HandOverQty,0),
                                      A.HandOverFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(D.HandOverQty,0)/A.FloatUnitRate) ELSE A.HandOverFloatQty END,
                                      A.QualifiedQty=ISNULL(D.QualifiedQty,0),
                                      A.QualifiedFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(D.QualifiedQty,0)/A.FloatUnitRate) ELSE A.QualifiedFloatQty END,
                                      A.ConcessionQty=ISNULL(D.ConcessionQty,0),
                                      A.ConcessionFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(D.ConcessionQty,0)/A.FloatUnitRate) ELSE A.ConcessionFloatQty END
                                      FROM Bill_SelfMadeDispatchBill A 
                                      LEFT JOIN Bill_SelfMadeDispatchBill_ProcedureFlow C ON C.RelativeProductRowID = A.RelativeProductRowID AND C.BillNumberID = A.BillNumberID
                                      LEFT JOIN bill_SelfMadeHandOverBill B ON C.ID=B.FromBillID and C.BillNumberID=B.FromBillNumberID and C.BillType=B.FromBillType AND B.NextProcedureID=0
                                      LEFT JOIN (select SUM(HandOverQty) AS HandOverQty,SUM(QualifiedQty) AS QualifiedQty,SUM(ConcessionQty) AS ConcessionQty,BillNumberID,BillType,BillID FROM Bill_SelfMadeHandOverBill_MultiHandOver Where IsHandOver=1 Group By BillNumberID,BillType,BillID) 
                                      D ON B.ID = D.BillID AND B.BillNumberID = D.BillNumberID AND B.BillType = D.BillType 
                                      where A.ProcedureType IN (2,3) AND A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,',')) ", param, db.Transaction);
            // This second pass uses an INNER JOIN to the last step's handover row; the first pass
            // reaches rows without one through its LEFT JOINs.
            db.Execute(
            @"Update A SET A.HandOverQty=ISNULL(D.HandOverQty,0),
                                      A.HandOverFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(D.HandOverQty,0)/A.FloatUnitRate) ELSE A.HandOverFloatQty END,
                                      A.QualifiedQty=ISNULL(D.QualifiedQty,0),
                                      A.QualifiedFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(D.QualifiedQty,0)/A.FloatUnitRate) ELSE A.QualifiedFloatQty END,
                                      A.ConcessionQty=ISNULL(D.ConcessionQty,0),
                                      A.ConcessionFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(D.ConcessionQty,0)/A.FloatUnitRate) ELSE A.ConcessionFloatQty END
                                      FROM Bill_SelfMadeDispatchBill A 
                                      LEFT JOIN Bill_SelfMadeDispatchBill_ProcedureFlow C ON C.RelativeProductRowID = A.RelativeProductRowID AND C.BillNumberID = A.BillNumberID
                                      INNER JOIN bill_SelfMadeHandOverBill B ON C.ID=B.FromBillID and C.BillNumberID=B.FromBillNumberID and C.BillType=B.FromBillType AND B.NextProcedureID=0
                                      LEFT JOIN (select SUM(HandOverQty) AS HandOverQty,SUM(QualifiedQty) AS QualifiedQty,SUM(ConcessionQty) AS ConcessionQty,BillNumberID,BillType,BillID FROM Bill_SelfMadeHandOverBill_MultiHandOver Where IsHandOver=1 Group By BillNumberID,BillType,BillID) 
                                      D ON B.ID = D.BillID AND B.BillNumberID = D.BillNumberID AND B.BillType = D.BillType 
                                      where A.ProcedureType IN (2,3) AND A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,',')) ", param, db.Transaction);
            //按生调单工序取报废合计
            db.Execute(
            @"Update A SET A.MaterialScrapQty=ISNULL(B.MaterialScrapQty,0),
                                      A.SelfMadeScrapQty=ISNULL(B.SelfMadeScrapQty,0),
                                      A.MaterialScrapFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(B.MaterialScrapQty,0)/A.FloatUnitRate) ELSE A.MaterialScrapFloatQty END,
                                      A.SelfMadeScrapFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(B.SelfMadeScrapQty,0)/A.FloatUnitRate) ELSE A.SelfMadeScrapFloatQty END
                                      FROM Bill_SelfMadeDispatchBill A LEFT JOIN 
                                        (SELECT SUM(D.MaterialScrapQty) AS MaterialScrapQty,SUM(D.SelfMadeScrapQty) AS SelfMadeScrapQty,A.BillNumberID,A.RelativeProductRowID 
                                        FROM Bill_SelfMadeDispatchBill_ProcedureFlow A 
                                        INNER JOIN bill_SelfMadeHandOverBill B 
                                        LEFT JOIN (SELECT ISNULL(SUM(MaterialScrapQty),0) AS MaterialScrapQty,ISNULL(SUM(SelfMadeScrapQty),0) AS SelfMadeScrapQty,BillNumberID,BillType,BillID FROM Bill_SelfMadeHandOverBill_MultiHandOver Where IsHandOver=1 Group By BillNumberID,BillType,BillID)
                                        D ON B.ID = D.BillID AND B.BillNumberID = D.BillNumberID AND B.BillType = D.BillType
                                        ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                        GROUP BY A.BillNumberID,A.RelativeProductRowID) B ON A.BillNumberID=B.BillNumberID and A.RelativeProductRowID=B.RelativeProductRowID
                                        WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','))
                                      ", param, db.Transaction);
            // SumScrapQty must be recomputed after the flow scrap totals above are updated.
            db.Execute(
            @"Update A SET A.SumScrapQty=A.SelfMadeScrapQty+A.MaterialScrapQty
                                      FROM Bill_SelfMadeDispatchBill_ProcedureFlow A 
                                      INNER JOIN bill_SelfMadeHandOverBill B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','))
                                      ", param, db.Transaction);

            //按生调单工序回写移交状态
            db.Execute(
            @"Update A SET A.HandOverState=CASE WHEN (QualifiedQty+ConcessionQty+MaterialScrapQty+SelfMadeScrapQty) >= B.ReceiveQty THEN 1
                                      ELSE 0 END
                                      FROM Bill_SelfMadeDispatchBill_ProcedureFlow A LEFT JOIN 
                                        (SELECT SUM(B.ReceiveQty) as ReceiveQty,B.FromBillID,B.FromBillNumberID,B.FromBillType
                                        FROM bill_SelfMadeHandOverBill B  
                                        GROUP BY B.FromBillID,B.FromBillNumberID,B.FromBillType) B ON A.BillNumberID=B.FromBillNumberID and A.ID=B.FromBillID and A.BillType = B.FromBillType
                                      WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','))
                                      ", param, db.Transaction);
            // The dispatch detail state is derived from the flow step states set just before, so
            // this must come after that statement.
            db.Execute(
            @"Update A SET A.SumScrapQty=A.SelfMadeScrapQty+A.MaterialScrapQty,
                                      A.SumScrapFloatQty=A.MaterialScrapFloatQty+A.SelfMadeScrapFloatQty,
                                      A.HandOverState=CASE WHEN (select count(*) from Bill_SelfMadeDispatchBill_ProcedureFlow WHERE RelativeProductRowID=A.RelativeProductRowID AND BillNumberID=A.BillNumberID AND IsRefer = 1)=0 THEN 0
                                      WHEN B.handovercount > 0 and B.nohandovercount = 0 THEN 1 ELSE 2 END
                                      FROM Bill_SelfMadeDispatchBill A LEFT JOIN 
                                      (select (SELECT count(*) from Bill_SelfMadeDispatchBill_ProcedureFlow Where billnumberid = A.billnumberid AND relativeproductrowid=A.relativeproductrowid AND HandOverState=0) as nohandovercount,
                                      (SELECT count(*) from Bill_SelfMadeDispatchBill_ProcedureFlow Where billnumberid = A.billnumberid AND relativeproductrowid=A.relativeproductrowid AND HandOverState=1) as handovercount,
                                      billnumberid,relativeproductrowid from bill_selfmadedispatchbill_procedureflow A Group By BillNumberID,RelativeProductRowID) B ON A.BillNumberID=B.BillNumberID and A.RelativeProductRowID=B.RelativeProductRowID
                                      WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','))
                                      ", param, db.Transaction);
            // Dispatch header IsHandOver: 0 with no handover rows, 2 while any detail is in state
            // 0 or 2, otherwise 1.
            db.Execute(
            @"update A SET A.IsHandOver=(CASE 
                         WHEN NOT EXISTS(SELECT 1 FROM Bill_SelfMadeHandOverBill WHERE FromBillNumberID = A.BillNumberId AND FromBillType = A.BillType) THEN 0
                         WHEN EXISTS(SELECT 1 FROM Bill_SelfMadeDispatchBill WHERE BillNumberID = A.BillNumberId AND BillType = A.BillType AND HandOverState IN (0,2)) THEN 2 ELSE 1 END) 
                         FROM Bill_SelfMadeDispatchIndex A WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','))
                         ", param, db.Transaction);
            // Header totals are the sums over the dispatch details after they were refreshed
            // above.
            db.Execute(
            @"Update A SET A.HandOverQty = ISNULL(B.HandOverQty,0),A.SumScrapQty = ISNULL(B.SumScrapQty,0)
                                      From Bill_SelfMadeDispatchIndex A LEFT JOIN 
                                      (SELECT SUM(SumScrapQty) AS SumScrapQty,SUM(HandOverQty) AS HandOverQty,BillNumberID,BillType FROM Bill_SelfMadeDispatchBill Group By BillNumberID,BillType) B ON A.BillNumberID = B.BillNumberID AND A.BillType = B.BillType
                                      WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','))
                                      ", param, db.Transaction);
            //写入任务工序的数数量
            db.Execute(
            @"Update D SET D.HandOverQty=ISNULL(C.HandOverQty,0),
                                      D.QualifiedQty=ISNULL(C.QualifiedQty,0),
                                      D.ConcessionQty=ISNULL(C.ConcessionQty,0),
                                      D.MaterialScrapQty=ISNULL(C.MaterialScrapQty,0),
                                      D.SelfMadeScrapQty=ISNULL(C.SelfMadeScrapQty,0)
                                      FROM Bill_SelfMadeTaskBill_ProcedureFlow D 
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow A ON D.ID = A.FromBillID AND D.BillNumberID = A.FromBillNumberID AND D.BillType = A.FromBillType
                                      INNER JOIN bill_SelfMadeHandOverBill B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      LEFT JOIN (SELECT FromBillNumberID,FromBillID,FromBillType,
                                                        SUM(HandOverQty) AS HandOverQty,SUM(QualifiedQty) AS QualifiedQty,
                                                        SUM(ConcessionQty) AS ConcessionQty,SUM(MaterialScrapQty) AS MaterialScrapQty,
                                                        SUM(SelfMadeScrapQty) AS SelfMadeScrapQty FROM Bill_SelfMadeDispatchBill_ProcedureFlow 
                                                        Group By FromBillNumberID,FromBillID,FromBillType) 
                                      C ON D.BillNumberID = C.FromBillNumberID and D.BillType = C.FromBillType and D.ID = C.FromBillID WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','))", param, db.Transaction);
            // Task product totals are the sums over all dispatch details taken from the same task
            // product. The float quantities are recomputed only when FloatUnitRate is not 0; this
            // statement does not check FloatUID.
            db.Execute(
            @"Update D SET D.HandOverQty=ISNULL(C.HandOverQty,0),
                                      D.QualifiedQty=ISNULL(C.QualifiedQty,0),
                                      D.ConcessionQty=ISNULL(C.ConcessionQty,0),
                                      D.MaterialScrapQty=ISNULL(C.MaterialScrapQty,0),
                                      D.SelfMadeScrapQty=ISNULL(C.SelfMadeScrapQty,0),
                                      D.HandOverFloatQty=CASE WHEN D.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(C.HandOverQty,0)/D.FloatUnitRate) ELSE D.HandOverFloatQty END,
                                      D.QualifiedFloatQty=CASE WHEN D.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(C.QualifiedQty,0)/D.FloatUnitRate) ELSE D.QualifiedFloatQty END,
                                      D.ConcessionFloatQty=CASE WHEN D.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(C.ConcessionQty,0)/D.FloatUnitRate) ELSE D.ConcessionFloatQty END,
                                      D.MaterialScrapFloatQty=CASE WHEN D.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(C.MaterialScrapQty,0)/D.FloatUnitRate) ELSE D.MaterialScrapFloatQty END,
                                      D.SelfMadeScrapFloatQty=CASE WHEN D.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(C.SelfMadeScrapQty,0)/D.FloatUnitRate) ELSE D.SelfMadeScrapFloatQty END
                                      FROM Bill_SelfMadeTaskBill_Product D
                                      INNER JOIN Bill_SelfMadeDispatchBill A ON D.ID = A.FromBillID AND D.BillNumberID = A.FromBillNumberID AND D.BillType = A.FromBillType
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow E ON E.BillNumberID = A.BillNumberID AND E.RelativeProductRowID = A.RelativeProductRowID
                                      INNER JOIN bill_SelfMadeHandOverBill B ON E.ID=B.FromBillID and E.BillNumberID=B.FromBillNumberID and E.BillType=B.FromBillType 
                                      LEFT JOIN (SELECT FromBillNumberID,FromBillID,FromBillType,
                                                        SUM(HandOverQty) AS HandOverQty,SUM(QualifiedQty) AS QualifiedQty,
                                                        SUM(ConcessionQty) AS ConcessionQty,SUM(MaterialScrapQty) AS MaterialScrapQty,
                                                        SUM(SelfMadeScrapQty) AS SelfMadeScrapQty FROM Bill_SelfMadeDispatchBill
                                                        Group By FromBillNumberID,FromBillID,FromBillType) 
                                      C ON D.BillNumberID = C.FromBillNumberID and D.BillType = C.FromBillType and D.ID = C.FromBillID WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','))", param, db.Transaction);


            //更新工序质检生调工序和生调单的最大完成质检数量,和生调工序是否质检/巡检完结
            if (UserConfigSetting.AllowSelfMadeQC)
            {
                // Only one source dispatch bill of this handover bill, the first one top 1 finds,
                // gets its QC flags rewritten, even when updateids holds several bills. With no
                // match QueryFirstOrDefault gives 0, and the update then matches only rows whose
                // bill number is 0.
                var frombillnumberid= db.QueryFirstOrDefault<long>("select top 1 frombillnumberid from bill_selfmadehandoverbill A where A.billnumberid = @billnumberid and A.frombilltype = 707 ", param, db.Transaction);
                // Runs after the dispatch detail quantities above, because the QC flags compare
                // against HandOverQty.
                this.WritePQDispatchHandle(frombillnumberid, db);
            }
        }


        /// <summary>
        /// Sets the QC and patrol-inspection done flags of one dispatch bill, first per detail and
        /// then on the header. Detail flags must be written first, because the header statement
        /// aggregates them.
        /// </summary>
        public void WritePQDispatchHandle(long BillNumberID, IDbContext db)
        {
            StringBuilder sql = new StringBuilder();
            // A detail is done when its reach quantity is not 0 and covers the quantity that
            // matters: Qty for procedure type 3, HandOverQty for type 2. For example, a type 3
            // detail with Qty 100 is done at QCReachQty 100 and not done at 99; other procedure
            // types always get 0.
            sql.Append($@"update Bill_SelfMadeDispatchBill set IsPQDone=case when PQReachQty<> 0 and ((Qty<=ISNULL(PQReachQty,0) and proceduretype=3) or (HandOverQty<=ISNULL(PQReachQty,0) and proceduretype=2)) then 1 else 0 end,IsQCDone=case when QCReachQty<>0 and ((Qty<=ISNULL(QCReachQty,0) and proceduretype=3) or (HandOverQty<=ISNULL(QCReachQty,0) and proceduretype=2)) then 1 else 0 end ");
            sql.Append($@"where BillnumberId=@billnumberid and Billtype=707; ");
            sql.Append($@"update A set A.IsQCDone=b.IsQCDone,A.IsPQDone=b.IsPQDone ");
            sql.Append($@"from Bill_SelfMadeDispatchIndex A ");
            // The header flag is 1 only when the count of details equals the count of done
            // details; three details with two of them done give 0.
            sql.Append($@"inner join (select BillNumberID,BillType,case when count(*) = sum(case when IsPQDone=1 then 1 else 0 end) then 1 else 0 end IsPQDone,case when count(*) = sum(case when IsQCDone=1 then 1 else 0 end) then 1 else 0 end IsQCDone from Bill_SelfMadeDispatchBill where BillnumberId=@billnumberid and Billtype=707 Group By BillnumberId,Billtype) ");
            sql.Append($@"b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
            // The lower-case anonymous property feeds @billnumberid in both statements; the bill
            // type is a literal inside the SQL, not a parameter.
            db.Execute(sql.ToString(), new { billnumberid = BillNumberID }, db.Transaction);
        }

        /// <summary>
        /// 写回交过账生调单的移交数量
        /// </summary>
        /// <param name="db">db链接上下文</param>
        public void WriteBackHandOverQty(long billnumberid, int billType, IDbContext db)
        {
            // Unlike RefreshHandOverQty, these statements add this bill's step quantities on top
            // of the stored totals of the dispatch flow, dispatch detail, task flow and task
            // product rows. Each call for the same bill adds them again, so the outcome depends on
            // how many times it runs.
            var param = new SqlDbParameters();
            // Every statement filters on these two values, so only rows reached from this bill's
            // steps change.
            param.Add("@BillNumberID", billnumberid);
            param.Add("@BillType", billType);

            // The header is 2 when any step row has handed over plus scrapped less than it
            // received, or received nothing; it is 1 when all are complete and 0 when there are no
            // handover rows.
            db.Execute(
                @"update A SET A.IsHandOver=(CASE 
                         WHEN NOT EXISTS(SELECT 1 FROM Bill_SelfMadeHandOverBill WHERE FromBillNumberID = A.BillNumberId AND FromBillType = A.BillType) THEN 0
                         WHEN EXISTS(SELECT 1 FROM Bill_SelfMadeHandOverBill D 
                         INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow E ON E.BillNumberId = D.FromBillNumberID AND E.ID = D.FromBillID AND E.BillType = D.FromBillType 
                         where E.BillNumberId = A.BillNumberId AND E.BillType = A.BillType AND (D.HandOverQty+D.SelfMadeScrapQty+D.MaterialScrapQty<D.ReceiveQty OR D.ReceiveQty=0)) THEN 2 
                         ELSE 1 END) 
                         FROM Bill_SelfMadeDispatchIndex A
                         INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow B ON A.BillNumberId = B.BillNumberId AND A.BillType = B.BillType
                         INNER JOIN Bill_SelfMadeHandOverBill C ON B.BillNumberId = C.FromBillNumberID AND B.ID = C.FromBillID AND B.BillType = C.FromBillType
                         WHERE C.BillNumberId = @BillNumberID AND C.BillType = @BillType", param, db.Transaction);

            // Flow step totals grow by the totals of the handover steps that point to them, so a
            // stored 20 with 15 handed over on this bill becomes 35.
            db.Execute(
                @"Update A SET A.HandOverQty=A.HandOverQty+B.HandOverQty,
                                      A.QualifiedQty=A.QualifiedQty+B.QualifiedQty,
                                      A.ConcessionQty=A.ConcessionQty+B.ConcessionQty,
                                      A.MaterialScrapQty=A.MaterialScrapQty+B.MaterialScrapQty,
                                      A.SelfMadeScrapQty=A.SelfMadeScrapQty+B.SelfMadeScrapQty
                                      FROM Bill_SelfMadeDispatchBill_ProcedureFlow A INNER JOIN bill_SelfMadeHandOverBill B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      where B.BillNumberID=@BillNumberID and B.BillType=@BillType", param, db.Transaction);
            // For procedure type 2, the detail's handed-over quantity is replaced with the
            // quantity of the last step (NextProcedureID = 0), and only when that quantity is
            // above 0.
            db.Execute(
                @"Update A SET A.HandOverQty=B.HandOverQty,
                                      A.HandOverFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(B.HandOverQty/A.FloatUnitRate) ELSE A.HandOverFloatQty END
                                      FROM Bill_SelfMadeDispatchBill A 
                                        INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow C ON C.RelativeProductRowID = A.RelativeProductRowID AND C.BillNumberID = A.BillNumberID
                                        INNER JOIN bill_SelfMadeHandOverBill B ON C.ID=B.FromBillID and C.BillNumberID=B.FromBillNumberID and C.BillType=B.FromBillType 
                                      where A.ProcedureType=2 AND B.NextProcedureID=0 AND B.HandOverQty>0 AND B.BillNumberID=@BillNumberID AND B.BillType=@BillType ", param, db.Transaction);
            // For other procedure types, the handed-over quantity is the smallest handed-over
            // quantity among the steps of the product row on this bill. For example, steps of 50,
            // 40 and 45 give 40.
            db.Execute(
                @"             UPDATE A SET A.HandOverQty = ISNULL(B.HandOverQty,0),A.HandOverFloatQty = CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(B.HandOverQty,0)/A.FloatUnitRate) ELSE A.HandOverFloatQty END
                                      FROM Bill_SelfMadeDispatchBill A
                                      INNER JOIN (
                                      SELECT MIN(A.HandOverQty) AS HandOverQty,B.BillNumberId,B.RelativeProductRowID FROM bill_SelfMadeHandOverBill A
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow B ON B.ID=A.FromBillID and B.BillNumberID=A.FromBillNumberID and B.BillType=A.FromBillType
                                      WHERE A.BillNumberId = @BillNumberID AND A.BillType = @BillType
                                      GROUP BY B.BillNumberId,B.RelativeProductRowID) B ON A.BillNumberId = B.BillNumberId AND A.RelativeProductRowID = B.RelativeProductRowID
                                      WHERE A.ProcedureType<>2;", param, db.Transaction);

            // Detail quantities grow by the sums over all steps of their product row on this bill,
            // and the float values grow by F_RoundQty(sum / FloatUnitRate) under the usual
            // FloatUID and rate condition.
            db.Execute(
                @"Update A SET A.QualifiedQty=A.QualifiedQty+B.QualifiedQty,
                                      A.ConcessionQty=A.ConcessionQty+B.ConcessionQty,
                                      A.MaterialScrapQty=A.MaterialScrapQty+B.MaterialScrapQty,
                                      A.SelfMadeScrapQty=A.SelfMadeScrapQty+B.SelfMadeScrapQty,
                                      A.QualifiedFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN A.QualifiedFloatQty+dbo.F_RoundQty(B.QualifiedQty/A.FloatUnitRate) ELSE A.QualifiedFloatQty END,
                                      A.ConcessionFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN A.ConcessionFloatQty+dbo.F_RoundQty(B.ConcessionQty/A.FloatUnitRate) ELSE A.ConcessionFloatQty END,
                                      A.MaterialScrapFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN A.MaterialScrapFloatQty+dbo.F_RoundQty(B.MaterialScrapQty/A.FloatUnitRate) ELSE A.MaterialScrapFloatQty END,
                                      A.SelfMadeScrapFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN A.SelfMadeScrapFloatQty+dbo.F_RoundQty(B.SelfMadeScrapQty/A.FloatUnitRate) ELSE A.SelfMadeScrapFloatQty END
                                      FROM Bill_SelfMadeDispatchBill A INNER JOIN 
                                        (SELECT SUM(B.QualifiedQty) AS QualifiedQty,SUM(B.ConcessionQty) AS ConcessionQty,SUM(B.MaterialScrapQty) AS MaterialScrapQty,SUM(B.SelfMadeScrapQty) AS SelfMadeScrapQty,A.BillNumberID,A.RelativeProductRowID 
                                        FROM Bill_SelfMadeDispatchBill_ProcedureFlow A 
                                        INNER JOIN bill_SelfMadeHandOverBill B 
                                        ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                        where B.BillNumberID=@BillNumberID and B.BillType=@BillType
                                        GROUP BY A.BillNumberID,A.RelativeProductRowID) B ON A.BillNumberID=B.BillNumberID and A.RelativeProductRowID=B.RelativeProductRowID 
                                      ", param, db.Transaction);

            // Task flow rows are reached through the dispatch steps made from them and grow by the
            // totals of this bill's matching handover steps.
            db.Execute(
                @"Update D SET D.HandOverQty=D.HandOverQty+B.HandOverQty,
                                      D.QualifiedQty=D.QualifiedQty+B.QualifiedQty,
                                      D.ConcessionQty=D.ConcessionQty+B.ConcessionQty,
                                      D.MaterialScrapQty=D.MaterialScrapQty+B.MaterialScrapQty,
                                      D.SelfMadeScrapQty=D.SelfMadeScrapQty+B.SelfMadeScrapQty
                                      FROM Bill_SelfMadeTaskBill_ProcedureFlow D 
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow A ON D.ID = A.FromBillID AND D.BillNumberID = A.FromBillNumberID AND D.BillType = A.FromBillType
                                      INNER JOIN bill_SelfMadeHandOverBill B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      where B.BillNumberID=@BillNumberID and B.BillType=@BillType", param, db.Transaction);
            // For procedure type 2, the task product's handed-over quantity is replaced with that
            // of the last step, only when that quantity is above 0.
            db.Execute(
                @"Update A SET A.HandOverQty=B.HandOverQty,
                                      A.HandOverFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(B.HandOverQty/A.FloatUnitRate) ELSE A.HandOverFloatQty END
                                      FROM Bill_SelfMadeTaskBill_Product A
                                        INNER JOIN Bill_SelfMadeTaskBill_ProcedureFlow C ON C.RelativeProductRowID = A.RelativeProductRowID AND C.BillNumberID = A.BillNumberID
                                        INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow D ON C.ID = D.FromBillID AND C.BillNumberID = D.FromBillNumberID AND C.BillType = D.FromBillType
                                        INNER JOIN bill_SelfMadeHandOverBill B ON D.ID=B.FromBillID and D.BillNumberID=B.FromBillNumberID and D.BillType=B.FromBillType 
                                      where A.ProcedureType=2 AND B.NextProcedureID=0 AND B.HandOverQty>0 AND B.BillNumberID=@BillNumberID AND B.BillType=@BillType ", param, db.Transaction);
            // For other procedure types the task product takes the smallest handed-over quantity
            // among the steps of each dispatch product row made from it; steps of 50, 40 and 45
            // give 40.
            db.Execute(
                @"             UPDATE A SET A.HandOverQty = ISNULL(B.HandOverQty,0),A.HandOverFloatQty = CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(B.HandOverQty,0)/A.FloatUnitRate) ELSE A.HandOverFloatQty END
                                      FROM Bill_SelfMadeTaskBill_Product A 
                                      INNER JOIN Bill_SelfMadeDispatchBill B ON B.FromBillID = A.ID AND B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType
                                      INNER JOIN (
                                      SELECT MIN(A.HandOverQty) AS HandOverQty,B.BillNumberId,B.RelativeProductRowID FROM bill_SelfMadeHandOverBill A
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow B ON B.ID=A.FromBillID and B.BillNumberID=A.FromBillNumberID and B.BillType=A.FromBillType
                                      WHERE A.BillNumberId = @BillNumberID AND A.BillType = @BillType
                                      GROUP BY B.BillNumberId,B.RelativeProductRowID) C ON B.BillNumberId = C.BillNumberId AND B.RelativeProductRowID = C.RelativeProductRowID
                                      WHERE A.ProcedureType<>2;", param, db.Transaction);

            // Task product quantities grow by the sums grouped by task flow product row, reached
            // through the dispatch steps and this bill's handover steps.
            db.Execute(
                @"Update A SET A.QualifiedQty=A.QualifiedQty+B.QualifiedQty,
                                      A.ConcessionQty=A.ConcessionQty+B.ConcessionQty,
                                      A.MaterialScrapQty=A.MaterialScrapQty+B.MaterialScrapQty,
                                      A.SelfMadeScrapQty=A.SelfMadeScrapQty+B.SelfMadeScrapQty,
                                      A.QualifiedFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN A.QualifiedFloatQty+dbo.F_RoundQty(B.QualifiedQty/A.FloatUnitRate) ELSE A.QualifiedFloatQty END,
                                      A.ConcessionFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN A.ConcessionFloatQty+dbo.F_RoundQty(B.ConcessionQty/A.FloatUnitRate) ELSE A.ConcessionFloatQty END,
                                      A.MaterialScrapFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN A.MaterialScrapFloatQty+dbo.F_RoundQty(B.MaterialScrapQty/A.FloatUnitRate) ELSE A.MaterialScrapFloatQty END,
                                      A.SelfMadeScrapFloatQty=CASE WHEN A.FloatUID > 0 AND A.FloatUnitRate <> 0 THEN A.SelfMadeScrapFloatQty+dbo.F_RoundQty(B.SelfMadeScrapQty/A.FloatUnitRate) ELSE A.SelfMadeScrapFloatQty END
                                      FROM Bill_SelfMadeTaskBill_Product A INNER JOIN 
                                        (SELECT SUM(B.QualifiedQty) AS QualifiedQty,SUM(B.ConcessionQty) AS ConcessionQty,SUM(B.MaterialScrapQty) AS MaterialScrapQty,SUM(B.SelfMadeScrapQty) AS SelfMadeScrapQty,C.BillNumberID,C.RelativeProductRowID 
                                        FROM Bill_SelfMadeTaskBill_ProcedureFlow C
                                        INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow A ON C.ID=A.FromBillID and C.BillNumberID=A.FromBillNumberID and C.BillType=A.FromBillType
                                        INNER JOIN bill_SelfMadeHandOverBill B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                        where B.BillNumberID=@BillNumberID and B.BillType=@BillType
                                        GROUP BY C.BillNumberID,C.RelativeProductRowID) B ON A.BillNumberID=B.BillNumberID and A.RelativeProductRowID=B.RelativeProductRowID 
                                      ", param, db.Transaction);
        }

        #region 单据拉单生成接口
        /// <summary>
        /// 生成工票
        /// </summary>
        /// <param name="billnumberID">调度工序交接单BillNumberID</param>
        /// <param name="CurrentEID">操作人员CurrentEID</param>
        /// <param name="generateType">生成类型 1-按派工工序生成,2=按移交明细生成,3=按移交批次生成</param>
        /// <returns>返回工票单号</returns>
        public BillResultOutput CreateTicketBill(long billnumberID, int CurrentEID, int TenantId, int generateType, bool IfReport = false, List<int> billids = null, bool IfShowModal = false)
        {
            // Loads the handover bill, refuses unaudited ones, starts a new ticket template and
            // copies header fields, then builds detail rows according to generateType and drops
            // rows with nothing left to report. With IfShowModal only the candidate ids are
            // returned; otherwise salaries are computed, a code is fetched and the ticket is
            // saved. A generateType other than 1, 2 or 3 adds no rows and ends with the no-ticket
            // message.
            try
            {
                // The bill manager is resolved on every call and serves the handover load, the
                // dispatch loads, the new ticket template and the save.
                var billManager = FrameWorks.IocInstance.Resolve<ISelfMadeBillManager>();
                //加载生产工序交接单
                var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                    new LoadBillInputDto
                    {
                        BillNumberID = billnumberID,
                        BillType = BillType.SELFMADE_HANDOVERBILL_VCHTYPE
                    },
                    BillType.SELFMADE_HANDOVERBILL_VCHTYPE);
                SelfMadeHandOverBillIndex_LoadBillDto loaddto = null;
                //单据不存在
                bool b = true;
                // Any error while loading is reported as "bill does not exist" instead of being
                // thrown.
                try
                {
                    // Any exception from LoadBill is swallowed here and reported below as a
                    // missing bill.
                    loaddto = billManager.LoadBill<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
                }
                catch
                {
                    b = false;
                }
                if (b == false || loaddto == null)
                    return new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, State = BillHandleState.Error, Message = "单据不存在！" });
                // Tickets are only generated from audited handover bills.
                if (loaddto.IfAudit == 0)
                {
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "单据未审核，无法生单!"
                    });
                }

                //新建工票单
                var mapper1 = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                    new LoadBillInputDto
                    {
                        BillNumberID = -1,
                        BillType = BillType.SELFMADE_TICKET_VCHTYPE
                    },
                    BillType.SELFMADE_TICKET_VCHTYPE);
                // BillNumberID -1 asks NewBill for a blank ticket template with its default
                // values, which is then mapped to the save DTO with a map created for this call.
                var loaddto1 = billManager.NewBill<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>(mapper1);
                var inputdto = loaddto1.MapTo<SelfMadeTicketBillIndex_LoadBillDto, SelfMadeTicketBillIndex_SaveDto>(cfg => cfg.CreateMap<SelfMadeTicketBillIndex_LoadBillDto, SelfMadeTicketBillIndex_SaveDto>());

                var loaddispatchdetails = new List<SelfMadeTicketBillDetail_SaveDto>();

                //表头赋值
                inputdto.EID = loaddto.EID;
                inputdto.EFullName = loaddto.EFullName;
                inputdto.DID = loaddto.DID;
                inputdto.DFullName = loaddto.DFullName;
                inputdto.Explain = loaddto.Explain;
                // The user-defined header fields are copied one by one: DIY fields 1 to 32,
                // display fields 33 to 50, and full-name fields 26 to 31.
                inputdto.UserDefineIndex = new UserDefineBillIndexDto();
                inputdto.UserDefineIndex.BillDIY_Ud1 = loaddto.BillDIY_Ud1;
                inputdto.UserDefineIndex.BillDIY_Ud2 = loaddto.BillDIY_Ud2;
                inputdto.UserDefineIndex.BillDIY_Ud3 = loaddto.BillDIY_Ud3;
                inputdto.UserDefineIndex.BillDIY_Ud4 = loaddto.BillDIY_Ud4;
                inputdto.UserDefineIndex.BillDIY_Ud5 = loaddto.BillDIY_Ud5;
                inputdto.UserDefineIndex.BillDIY_Ud6 = loaddto.BillDIY_Ud6;
                inputdto.UserDefineIndex.BillDIY_Ud7 = loaddto.BillDIY_Ud7;
                inputdto.UserDefineIndex.BillDIY_Ud8 = loaddto.BillDIY_Ud8;
                inputdto.UserDefineIndex.BillDIY_Ud9 = loaddto.BillDIY_Ud9;
                inputdto.UserDefineIndex.BillDIY_Ud10 = loaddto.BillDIY_Ud10;
                inputdto.UserDefineIndex.BillDIY_Ud11 = loaddto.BillDIY_Ud11;
                inputdto.UserDefineIndex.BillDIY_Ud12 = loaddto.BillDIY_Ud12;
                inputdto.UserDefineIndex.BillDIY_Ud13 = loaddto.BillDIY_Ud13;
                inputdto.UserDefineIndex.BillDIY_Ud14 = loaddto.BillDIY_Ud14;
                inputdto.UserDefineIndex.BillDIY_Ud15 = loaddto.BillDIY_Ud15;
                inputdto.UserDefineIndex.BillDIY_Ud16 = loaddto.BillDIY_Ud16;
                inputdto.UserDefineIndex.BillDIY_Ud17 = loaddto.BillDIY_Ud17;
                inputdto.UserDefineIndex.BillDIY_Ud18 = loaddto.BillDIY_Ud18;
                inputdto.UserDefineIndex.BillDIY_Ud19 = loaddto.BillDIY_Ud19;
                inputdto.UserDefineIndex.BillDIY_Ud20 = loaddto.BillDIY_Ud20;
                inputdto.UserDefineIndex.BillDIY_Ud21 = loaddto.BillDIY_Ud21;
                inputdto.UserDefineIndex.BillDIY_Ud22 = loaddto.BillDIY_Ud22;
                inputdto.UserDefineIndex.BillDIY_Ud23 = loaddto.BillDIY_Ud23;
                inputdto.UserDefineIndex.BillDIY_Ud24 = loaddto.BillDIY_Ud24;
                inputdto.UserDefineIndex.BillDIY_Ud25 = loaddto.BillDIY_Ud25;
                inputdto.UserDefineIndex.BillDIY_Ud26 = loaddto.BillDIY_Ud26;
                inputdto.UserDefineIndex.BillDIY_Ud27 = loaddto.BillDIY_Ud27;
                inputdto.UserDefineIndex.BillDIY_Ud28 = loaddto.BillDIY_Ud28;
                inputdto.UserDefineIndex.BillDIY_Ud29 = loaddto.BillDIY_Ud29;
                inputdto.UserDefineIndex.BillDIY_Ud30 = loaddto.BillDIY_Ud30;
                inputdto.UserDefineIndex.BillDIY_Ud31 = loaddto.BillDIY_Ud31;
                inputdto.UserDefineIndex.BillDIY_Ud32 = loaddto.BillDIY_Ud32;
                inputdto.UserDefineIndex.BillDisplay_Ud33 = loaddto.BillDisplay_Ud33;
                inputdto.UserDefineIndex.BillDisplay_Ud34 = loaddto.BillDisplay_Ud34;
                inputdto.UserDefineIndex.BillDisplay_Ud35 = loaddto.BillDisplay_Ud35;
                inputdto.UserDefineIndex.BillDisplay_Ud36 = loaddto.BillDisplay_Ud36;
                inputdto.UserDefineIndex.BillDisplay_Ud37 = loaddto.BillDisplay_Ud37;
                inputdto.UserDefineIndex.BillDisplay_Ud38 = loaddto.BillDisplay_Ud38;
                inputdto.UserDefineIndex.BillDisplay_Ud39 = loaddto.BillDisplay_Ud39;
                inputdto.UserDefineIndex.BillDisplay_Ud40 = loaddto.BillDisplay_Ud40;
                inputdto.UserDefineIndex.BillDisplay_Ud41 = loaddto.BillDisplay_Ud41;
                inputdto.UserDefineIndex.BillDisplay_Ud42 = loaddto.BillDisplay_Ud42;
                inputdto.UserDefineIndex.BillDisplay_Ud43 = loaddto.BillDisplay_Ud43;
                inputdto.UserDefineIndex.BillDisplay_Ud44 = loaddto.BillDisplay_Ud44;
                inputdto.UserDefineIndex.BillDisplay_Ud45 = loaddto.BillDisplay_Ud45;
                inputdto.UserDefineIndex.BillDisplay_Ud46 = loaddto.BillDisplay_Ud46;
                inputdto.UserDefineIndex.BillDisplay_Ud47 = loaddto.BillDisplay_Ud47;
                inputdto.UserDefineIndex.BillDisplay_Ud48 = loaddto.BillDisplay_Ud48;
                inputdto.UserDefineIndex.BillDisplay_Ud49 = loaddto.BillDisplay_Ud49;
                inputdto.UserDefineIndex.BillDisplay_Ud50 = loaddto.BillDisplay_Ud50;
                inputdto.UserDefineIndex.BillDIYFullname_Ud26 = loaddto.BillDIYFullname_Ud26;
                inputdto.UserDefineIndex.BillDIYFullname_Ud27 = loaddto.BillDIYFullname_Ud27;
                inputdto.UserDefineIndex.BillDIYFullname_Ud28 = loaddto.BillDIYFullname_Ud28;
                inputdto.UserDefineIndex.BillDIYFullname_Ud29 = loaddto.BillDIYFullname_Ud29;
                inputdto.UserDefineIndex.BillDIYFullname_Ud30 = loaddto.BillDIYFullname_Ud30;
                inputdto.UserDefineIndex.BillDIYFullname_Ud31 = loaddto.BillDIYFullname_Ud31;

                // When billids is given, only the steps whose ID is in it are kept.
                if (billids != null)
                {
                    // A null billids keeps every step. A list such as [3, 7] keeps steps 3 and 7,
                    // and an empty list removes every step, which leads to the no-ticket result.
                    loaddto.Details.RemoveAll(t => !billids.Contains(t.ID));
                }


                // Only steps with at least one handed-over record are used. Each one loads its
                // dispatch bill to get salary and pricing type from the matching flow row.
                foreach (var item in loaddto.Details.Where(t => t.Details.Exists(i => i.IsHandOver)).ToList())
                {
                    //加载生产调度单
                    var mapper2 = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                        new LoadBillInputDto
                        {
                            BillNumberID = item.FromBillNumberID,
                            BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE
                        },
                        BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                    // The whole dispatch bill is loaded once per step, also when several steps
                    // share one dispatch bill, in order to read one flow row's salary fields and
                    // pricing type.
                    var dispatchloaddto = billManager.LoadBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(mapper2);
                    // Find returns null when no flow row matches the step's source id, number and
                    // type; the next line then dereferences it, and the resulting exception ends
                    // in the general catch as a failed generation.
                    var dispatchdetail = dispatchloaddto.ProcedureFlows.Find(f => f.ID == item.FromBillID && f.BillNumberID == item.FromBillNumberID && f.BillType == item.FromBillType);
                    var dispatchdetail1 = dispatchloaddto.Details.Find(d => d.RelativeProductRowID == dispatchdetail.RelativeProductRowID);

                    if (generateType == 1)//按生产工序生产
                    {
                        //添加明细数据
                        #region

                        using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var param = new SqlDbParameters();
                            param.Add("@WorkGroupID", item.WorkGroupID);
                            // A step whose WorkGroupID has no member rows, including a WorkGroupID
                            // of 0, gives an empty list.
                            var eids = db.Query<int>($"select EID from Bas_WorkGroup_Employee where workgroupid=@WorkGroupID ", param).ToList();
                            // A workgroup with no members gives one row without an employee;
                            // otherwise each member gets a row with the whole quantity.
                            if (eids == null || eids.Count <= 0)
                            {
                                var inputdetail = new SelfMadeTicketBillDetail_SaveDto();
                                inputdetail.ProcedureID = item.ProcedureID;
                                inputdetail.PID = item.PID;
                                inputdetail.FullName = item.FullName;
                                inputdetail.WID = item.WID;
                                inputdetail.WorkGroupID = item.WorkGroupID;
                                inputdetail.ItemID = item.ItemID;
                                inputdetail.GoodsNumber = item.GoodsNumber;
                                inputdetail.BID = item.BID;
                                inputdetail.Remarks = item.Remarks;
                                // The ticket row's source fields point at the handover step, not
                                // at the dispatch flow row, so the ticket traces back to this
                                // handover bill.
                                inputdetail.FromBillID = item.ID;
                                inputdetail.FromBillNumberID = (int)item.BillNumberID;
                                inputdetail.FromBilltype = item.BillType;
                                inputdetail.UID = item.UID;
                                inputdetail.Salary = dispatchdetail.Salary;
                                inputdetail.SalaryHor = dispatchdetail.SalaryHor;
                                inputdetail.PricingType = dispatchdetail.PricingType;
                                // ReportType records which generateType produced the row: 1 here,
                                // 2 and 3 in the other branches.
                                inputdetail.ReportType = 1;
                                // ReportQty is what is not yet on a ticket. When part was already
                                // reported, the good quantity is that remainder and concession is
                                // 0; e.g. 100 handed over with 30 reported gives 70 qualified.
                                inputdetail.ReportQty = item.HandOverQty - item.ReportQty;
                                inputdetail.Qty = item.ReportQty > 0 ? item.HandOverQty - item.ReportQty : item.HandOverQty;
                                // With nothing reported yet, the step's own split is kept: 100
                                // handed over as 95 qualified and 5 concession gives Qty 100 and
                                // the same 95 and 5.
                                inputdetail.QualifiedQty = item.ReportQty > 0 ? item.HandOverQty - item.ReportQty : item.QualifiedQty;
                                inputdetail.ConcessionQty = item.ReportQty > 0 ? 0 : item.ConcessionQty;

                                inputdto.Details.Add(inputdetail);
                            }
                            else
                            {
                                foreach (var eid in eids)
                                {
                                    var inputdetail = new SelfMadeTicketBillDetail_SaveDto();
                                    inputdetail.ProcedureID = item.ProcedureID;
                                    inputdetail.PID = item.PID;
                                    inputdetail.FullName = item.FullName;
                                    inputdetail.WID = item.WID;
                                    inputdetail.WorkGroupID = item.WorkGroupID;
                                    inputdetail.ItemID = item.ItemID;
                                    inputdetail.GoodsNumber = item.GoodsNumber;
                                    inputdetail.BID = item.BID;
                                    inputdetail.Remarks = item.Remarks;
                                    inputdetail.FromBillID = item.ID;
                                    inputdetail.FromBillNumberID = (int)item.BillNumberID;
                                    inputdetail.FromBilltype = item.BillType;
                                    inputdetail.UID = item.UID;
                                    inputdetail.Salary = dispatchdetail.Salary;
                                    inputdetail.SalaryHor = dispatchdetail.SalaryHor;
                                    inputdetail.PricingType = dispatchdetail.PricingType;
                                    // Each member row gets its own EID but the same remaining
                                    // quantity as every other member row.
                                    inputdetail.EID = eid;
                                    inputdetail.ReportType = 1;
                                    inputdetail.ReportQty = item.HandOverQty - item.ReportQty;
                                    inputdetail.Qty = item.ReportQty > 0 ? item.HandOverQty - item.ReportQty : item.HandOverQty;
                                    inputdetail.QualifiedQty = item.ReportQty > 0 ? item.HandOverQty - item.ReportQty : item.QualifiedQty;
                                    inputdetail.ConcessionQty = item.ReportQty > 0 ? 0 : item.ConcessionQty;
                                    inputdto.Details.Add(inputdetail);
                                }
                            }
                        }

                        #endregion
                    }
                    else if (generateType == 2)//按生产移交明细生产
                    {
                        // One ticket row per child record that is handed over; records with
                        // IsHandOver false are skipped.
                        foreach (var item1 in item.Details)
                        {
                            if (item1.IsHandOver == true)
                            {
                                var inputdetail = new SelfMadeTicketBillDetail_SaveDto();
                                inputdetail.ProcedureID = item.ProcedureID;
                                inputdetail.PID = item.PID;
                                inputdetail.FullName = item.FullName;
                                inputdetail.WID = item.WID;
                                inputdetail.WorkGroupID = item.WorkGroupID;
                                inputdetail.ItemID = item.ItemID;
                                inputdetail.GoodsNumber = item.GoodsNumber;
                                inputdetail.BID = item.BID;
                                inputdetail.Remarks = item.Remarks;
                                inputdetail.FromBillID = item.ID;
                                inputdetail.FromBillNumberID = (int)item.BillNumberID;
                                inputdetail.FromBilltype = item.BillType;
                                // FromMultiHandOverID links the ticket row to the child record,
                                // which the candidate list below uses for this type.
                                inputdetail.FromMultiHandOverID = (int)item1.ID;
                                inputdetail.UID = item.UID;
                                // The per-record quantity is HandOverQty minus what was already
                                // reported on this record.
                                inputdetail.Qty = item1.HandOverQty - item1.ReportQty;
                                // For 50 handed over with 10 already reported, Qty is 40,
                                // qualified becomes 40 and concession becomes 0; with nothing
                                // reported the record's own qualified and concession values are
                                // kept.
                                inputdetail.QualifiedQty = item1.ReportQty > 0 ? inputdetail.Qty : item1.QualifiedQty;
                                inputdetail.ConcessionQty = item1.ReportQty > 0 ? 0 : item1.ConcessionQty;
                                inputdetail.Salary = dispatchdetail.Salary;
                                inputdetail.SalaryHor = dispatchdetail.SalaryHor;
                                inputdetail.PricingType = dispatchdetail.PricingType;
                                // The first EID assignment is overwritten below by the record's
                                // own hand-over employee.
                                inputdetail.EID = item.HandOverEID;
                                inputdetail.ReportType = 2;
                                inputdetail.ReportQty = item1.HandOverQty - item1.ReportQty;
                                // The record's hand-over employee is what the ticket row finally
                                // holds.
                                inputdetail.EID = item1.HandOverEID;
                                inputdto.Details.Add(inputdetail);
                            }
                        }
                    }
                    else if (generateType == 3)//按批次生产
                    {
                        #region

                        // One connection, without a transaction, serves the batch queries of every
                        // child record of this step.
                        using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            foreach (var item1 in item.Details)
                            {
                                var param = new SqlDbParameters();
                                param.Add("@ID", item1.ID);
                                // The batch rows replace the child record's in-memory Details, so
                                // each batch becomes its own ticket row below.
                                item1.Details =
                                    db.Query<Bill_SelfMadeHandOverBill_MultiHandOver_Qty_LoadBillDto>(
                                        "Select * from Bill_SelfMadeHandOverBill_MultiHandOver_Qty where MultiHandOverID = @ID ", param).ToList();
                                if (item1.Details != null)
                                {
                                    foreach (var item2 in item1.Details)
                                    {
                                        var inputdetail = new SelfMadeTicketBillDetail_SaveDto();
                                        inputdetail.ProcedureID = item.ProcedureID;
                                        inputdetail.PID = item.PID;
                                        inputdetail.FullName = item.FullName;
                                        inputdetail.WID = item.WID;
                                        // Workgroup, employee and used hours come from the batch
                                        // row, not from the step.
                                        inputdetail.WorkGroupID = item2.WorkGroupID;
                                        inputdetail.ItemID = item.ItemID;
                                        inputdetail.GoodsNumber = item.GoodsNumber;
                                        inputdetail.BID = item.BID;
                                        inputdetail.Remarks = item.Remarks;
                                        inputdetail.FromBillID = item.ID;
                                        inputdetail.FromBillNumberID = (int)item.BillNumberID;
                                        inputdetail.FromBilltype = item.BillType;
                                        inputdetail.FromMultiHandOverID = (int)item1.ID;
                                        inputdetail.UID = item.UID;
                                        // The batch quantity is good plus concession minus the
                                        // record's reported quantity, e.g. 40 + 5 - 10 = 35. With
                                        // nothing reported the good and concession split is kept
                                        // as is.
                                        inputdetail.Qty = item2.QualifiedQty + item2.ConcessionQty - item1.ReportQty;
                                        inputdetail.QualifiedQty = item1.ReportQty <= 0 ? item2.QualifiedQty : inputdetail.Qty;
                                        inputdetail.ConcessionQty = item1.ReportQty <= 0 ? item2.ConcessionQty : 0;
                                        inputdetail.Salary = dispatchdetail.Salary;
                                        inputdetail.SalaryHor = dispatchdetail.SalaryHor;
                                        inputdetail.EID = item2.EID;
                                        inputdetail.ReportHour = item2.UsedHours;
                                        // This branch takes the pricing type from the handover
                                        // step, while types 1 and 2 take it from the dispatch flow
                                        // row.
                                        inputdetail.PricingType = item.PricingType;
                                        inputdetail.ReportType = 3;
                                        // ReportQty equals the row's own qualified plus
                                        // concession, so the 35 from the batch example gives 35.
                                        inputdetail.ReportQty = inputdetail.QualifiedQty + inputdetail.ConcessionQty;
                                        inputdto.Details.Add(inputdetail);
                                    }
                                }
                            }
                        }

                        #endregion
                    }
                }

                //排除已工票记录的明细
                inputdto.Details.RemoveAll(t => t.ReportQty <= 0);
                // Rows that were fully reported are gone by now, so an empty list means the bill
                // has nothing left to put on a ticket.
                if (inputdto.Details.Count <= 0)
                    return new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, State = BillHandleState.Error, Message = "没有可生成的工票！" });

                //判断是否要弹出一个不合格选择框
                if (IfShowModal)
                {

                    var billids1 = new List<int>();
                    // Types 2 and 3 report child record ids and type 1 reports step ids. Type 1
                    // repeats a step id once per workgroup member, so three members give that id
                    // three times.
                    if (generateType == 2 || generateType == 3)
                        billids1 = inputdto.Details.Select(t => t.FromMultiHandOverID).ToList();
                    else
                        billids1 = inputdto.Details.Select(t => t.FromBillID).ToList();

                    // This path returns before any salary calculation, code request or save.
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithOk,
                        State = BillHandleState.Success,
                        Message = "有可生成的工票！",
                        MetaData = string.Join(",", billids1)
                    });
                }
                //根据数量分配重新计算数量
                foreach (var item in inputdto.Details)
                {
                    // __RowIndex ties each detail to the user-defined row built for it below.
                    item.__RowIndex = inputdto.Details.IndexOf(item);
                    item.MSalary = item.Salary;
                    // The M values copy the base-unit values with a unit rate of 1, so both sets
                    // of quantities start equal.
                    item.MUnitRate = 1;
                    item.MUID = item.UID;
                    item.MQty = item.Qty;
                    item.MQualifiedQty = item.QualifiedQty;
                    item.MReportQty = item.ReportQty;
                    item.MConcessionQty = item.ConcessionQty;
                    item.__RowIndex = inputdto.Details.IndexOf(item);
                    //重新计算报工明细中计件计时任取值
                    if (item.PricingType == 1)
                    {
                        // Pricing type 1 is paid by time: 8 hours at a SalaryHor of 25 give
                        // ToTotal(200), and piece pay is cleared.
                        item.Salary = 0;
                        item.MSalary = 0;
                        item.SumSalaryNum = 0;
                        item.SumSalaryHor = (item.ReportHour * item.SalaryHor).ToTotal();
                    }
                    else
                    {
                        // Every other pricing type is paid by piece, so the hour fields are
                        // cleared.
                        item.SalaryHor = 0;
                        item.ReportHour = 0;

                        // 35 reported at an MSalary of 2 gives ToTotal(70); without an MSalary
                        // value the piece sum keeps the value it already had.
                        if (item.MSalary.HasValue)
                            item.SumSalaryNum = (item.MReportQty * item.MSalary.Value).ToTotal();

                    }
                    // The total adds time pay, piece pay and OtherSalary, so one of the first two
                    // is always 0 after the branch above.
                    item.SumSalary = item.SumSalaryHor + item.SumSalaryNum + item.OtherSalary;
                }

                #region 工票添加UserDefine

                // User-defined detail rows are built in the same order as the ticket details and
                // linked to them through __RowIndex.
                inputdto.UserDefineDetail = new List<UserDefineBillDetailDto>();

                foreach (var detail in inputdto.Details)
                {
                    var userdefine = new UserDefineBillDetailDto();
                    // The detail user-defined fields are copied from the source step, matched on
                    // id, bill number and type.
                    var item = loaddto.Details.Find(t => t.ID == detail.FromBillID && t.BillNumberID == detail.FromBillNumberID && t.BillType == detail.FromBilltype);
                    // The source step is found by id, number and type, and every step that
                    // produced a ticket row is still in loaddto.Details, so a match exists.
                    userdefine.__RowIndex = detail.__RowIndex;
                    userdefine.BillDIY_Ud1 = item.BillDIY_Ud1;
                    userdefine.BillDIY_Ud2 = item.BillDIY_Ud2;
                    userdefine.BillDIY_Ud3 = item.BillDIY_Ud3;
                    userdefine.BillDIY_Ud4 = item.BillDIY_Ud4;
                    userdefine.BillDIY_Ud5 = item.BillDIY_Ud5;
                    userdefine.BillDIY_Ud6 = item.BillDIY_Ud6;
                    userdefine.BillDIY_Ud7 = item.BillDIY_Ud7;
                    userdefine.BillDIY_Ud8 = item.BillDIY_Ud8;
                    userdefine.BillDIY_Ud9 = item.BillDIY_Ud9;
                    userdefine.BillDIY_Ud10 = item.BillDIY_Ud10;
                    userdefine.BillDIY_Ud11 = item.BillDIY_Ud11;
                    userdefine.BillDIY_Ud12 = item.BillDIY_Ud12;
                    userdefine.BillDIY_Ud13 = item.BillDIY_Ud13;
                    userdefine.BillDIY_Ud14 = item.BillDIY_Ud14;
                    userdefine.BillDIY_Ud15 = item.BillDIY_Ud15;
                    userdefine.BillDIY_Ud16 = item.BillDIY_Ud16;
                    userdefine.BillDIY_Ud17 = item.BillDIY_Ud17;
                    userdefine.BillDIY_Ud18 = item.BillDIY_Ud18;
                    userdefine.BillDIY_Ud19 = item.BillDIY_Ud19;
                    userdefine.BillDIY_Ud20 = item.BillDIY_Ud20;
                    userdefine.BillDIY_Ud21 = item.BillDIY_Ud21;
                    userdefine.BillDIY_Ud22 = item.BillDIY_Ud22;
                    userdefine.BillDIY_Ud23 = item.BillDIY_Ud23;
                    userdefine.BillDIY_Ud24 = item.BillDIY_Ud24;
                    userdefine.BillDIY_Ud25 = item.BillDIY_Ud25;
                    userdefine.BillDIY_Ud26 = item.BillDIY_Ud26;
                    userdefine.BillDIY_Ud27 = item.BillDIY_Ud27;
                    userdefine.BillDIY_Ud28 = item.BillDIY_Ud28;
                    userdefine.BillDIY_Ud29 = item.BillDIY_Ud29;
                    userdefine.BillDIY_Ud30 = item.BillDIY_Ud30;
                    userdefine.BillDIY_Ud31 = item.BillDIY_Ud31;
                    userdefine.BillDIY_Ud32 = item.BillDIY_Ud32;
                    inputdto.UserDefineDetail.Add(userdefine);
                }

                #endregion

                inputdto.ImportType = -589;

                // makername stays empty when CurrentEID is 0 or below, and also when no employee
                // has that EID.
                string makername = "";
                if (CurrentEID > 0)
                {
                    using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var param = new SqlDbParameters();
                        param.Add("@EID", CurrentEID);
                        // The name lookup runs on its own connection, outside any transaction.
                        makername = db.QueryFirstOrDefault<string>($"Select FullName From bas_employee where EID = @EID ", param);
                    }
                }
                inputdto.MakerName = makername;
                inputdto.Maker = CurrentEID;

                // The bill code is only filled in when the application service was resolved.
                if (appService != null)
                {
                    // The code request describes a new ticket (number -1) with the header values
                    // already filled in.
                    var billcodedto = new BillCodeDto();
                    billcodedto.BillnumberId = -1;
                    billcodedto.BillType = inputdto.BillType;
                    billcodedto.EID = inputdto.EID;
                    billcodedto.EFullName = inputdto.EFullName;
                    billcodedto.DFullName = inputdto.DFullName;
                    billcodedto.SID = inputdto.SID;
                    billcodedto.MakerName = inputdto.MakerName;
                    billcodedto.BillDate = inputdto.BillDate;

                    // The ticket code is fixed here, before the save, and reported back in the
                    // success message.
                    inputdto.BillCode = appService.GetBillCode(billcodedto);
                }
                // The ticket is saved through the bill manager; the handover bill itself is not
                // changed here.
                var output = this.SaveTicketBill(inputdto, CurrentEID, TenantId);
                // Success is judged from the saved bill number, and the operation log is written
                // only then.
                if (output.Result.BillNumberid > 0)
                {
                    //单据操作记录
                    BillOperationLogHandler.RecordBillOperationLog(output.Result.BillNumberid, (int)BillType.SELFMADE_TICKET_VCHTYPE, "dbo.Bill_SelfMadeTicketIndex", true, IfReport ? BillOperationType.HandOverReportAutoAdd: BillOperationType.HandOverAutoAdd);
                    // The returned code is the one requested above, not one read back from the
                    // saved ticket.
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithOk,
                        State = BillHandleState.Success,
                        Message = "已生成工票【" + inputdto.BillCode + "】",
                        BillCode = inputdto.BillCode,
                        BillNumberid = inputdto.BillNumberID
                    });
                }
                // A save without a positive bill number passes the manager's result through as it
                // is, without an operation log.
                return output;
            }
            catch (BillHandleResultException ex)
            {
                // The handover bill number is logged with the result exception, which is then
                // returned as its own handle result.
                this.Logger.Error($"工序交接单->工票生成失败:billnumberid:{billnumberID}", ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Other exceptions give an Exception-type result whose text carries the trace id
                // only when the logger returned one.
                string traceID = this.Logger.Error("单据生成异常", ex);
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.Exception,
                    State = BillHandleState.Exception,
                    Message = "工序交接单->工票生成失败！" + (!string.IsNullOrEmpty(traceID) ? "异常ID：" + traceID : string.Empty)
                });
            }
        }

        /// <summary>
        /// 保存工票单                         
        /// </summary>
        /// <param name="dto">工票单保存DTO</param>
        /// <param name="EID">操作人员EID</param>
        /// <returns>返回直接保存工票单的结果</returns>
        public BillResultOutput SaveTicketBill(SelfMadeTicketBillIndex_SaveDto dto, int EID, int TenantId)
        {
            // Completes the ticket save DTO with tenant, current user and the generated flag, then
            // saves it through the bill manager's SaveWithNoValidate.
            var billManager = FrameWorks.IocInstance.Resolve<ISelfMadeBillManager>();
            dto.TenantId = TenantId;
            dto.CurrentEID = EID;
            // The ticket is marked as generated, as CreateTicketBill's tickets are.
            dto.IfGenerate = true;
            //生成工票
            var mapper = new DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto>(dto, BillType.SELFMADE_TICKET_VCHTYPE);
            // The manager's result is returned as it is, so callers check the bill number for
            // success.
            return billManager.SaveWithNoValidate<SelfMadeTicketBillIndex_SaveDto>(mapper);
        }

        /// <summary>
        /// 保存生产领料单                         
        /// </summary>
        /// <param name="dto">生产领料单保存DTO</param>
        /// <returns>返回直接保存领料单的结果</returns>
        public BillResultOutput SaveReceiveBill(SelfMadeReceiveBillIndex_SaveDto dto)
        {
            // Saves a production receive bill DTO through the bill manager's SaveWithNoValidate,
            // with nothing added to the DTO first.
            var billManager = FrameWorks.IocInstance.Resolve<ISelfMadeBillManager>();
            //生产领料申请单
            var mapper = new DefaultBillObjectMapper<SelfMadeReceiveBillIndex_SaveDto>(dto, BillType.SELFMADE_RECEIVEBILL_VCHTYPE);
            return billManager.SaveWithNoValidate<SelfMadeReceiveBillIndex_SaveDto>(mapper);
        }
        #endregion


        /// <summary>
        /// Returns the EID of the employee with IsSys = 1, or 0 when there is none. The dashboard
        /// queries treat a caller with that EID as seeing all employees.
        /// </summary>
        public int GetAdminEID()
        {
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                // QueryFirstOrDefault gives 0 when no employee has IsSys = 1; with several such
                // employees, the first row returned is used.
                return db.QueryFirstOrDefault<int>("select EID from bas_employee where IsSys = 1 ");
            }
        }


        /// <summary>
        /// Dashboard figures for one employee: suffix T is today, Y yesterday, W the last 7 days
        /// and M the last 30, counted in calendar days with DATEDIFF.
        /// </summary>
        public class EHandOverData
        {
            /// <summary>
            /// 今日派工数量
            /// </summary>
            public decimal DispatchQty_T { get; set; }
            /// <summary>
            /// 今日待交数量
            /// </summary>
            public decimal ReceiveQty_T { get; set; }
            /// <summary>
            /// 今日交接数量
            /// </summary>
            public decimal HandOverQty_T { get; set; }
            /// <summary>
            /// 今日交接良品数量
            /// </summary>
            public decimal QualifiedQty_T { get; set; }
            /// <summary>
            /// 今日交接让步数量
            /// </summary>
            public decimal ConcessionQty_T { get; set; }
            /// <summary>
            /// 今日交接自制品报废数量
            /// </summary>
            public decimal SelfmadeScrapQty_T { get; set; }
            /// <summary>
            /// 今日交接材料报废数量
            /// </summary>
            public decimal MaterialScrapQty_T { get; set; }
            /// <summary>
            /// 今日任务数量
            /// </summary>
            public decimal TaskQty_T { get; set; }
            /// <summary>
            /// 今日报工完成数量
            /// </summary>
            public decimal SelfReceiveQty_T { get; set; }
            /// <summary>
            /// 今日计件报工数量
            /// </summary>
            public decimal ReportQty_T { get; set; }
            /// <summary>
            /// 今日待交接数量
            /// </summary>
            public decimal WaitHandOverQty_T { get; set; }

            /// <summary>
            /// 昨日派工数量
            /// </summary>
            public decimal DispatchQty_Y { get; set; }
            /// <summary>
            /// 昨日待交数量
            /// </summary>
            public decimal ReceiveQty_Y { get; set; }
            /// <summary>
            /// 昨日交接数量
            /// </summary>
            public decimal HandOverQty_Y { get; set; }
            /// <summary>
            /// 昨日交接良品数量
            /// </summary>
            public decimal QualifiedQty_Y { get; set; }
            /// <summary>
            /// 昨日交接让步数量
            /// </summary>
            public decimal ConcessionQty_Y { get; set; }
            /// <summary>
            /// 昨日交接自制品报废数量
            /// </summary>
            public decimal SelfmadeScrapQty_Y { get; set; }
            /// <summary>
            /// 昨日交接材料报废数量
            /// </summary>
            public decimal MaterialScrapQty_Y { get; set; }
            /// <summary>
            /// 昨日任务数量
            /// </summary>
            public decimal TaskQty_Y { get; set; }
            /// <summary>
            /// 昨日报工完成数量
            /// </summary>
            public decimal SelfReceiveQty_Y { get; set; }
            /// <summary>
            /// 昨日计件报工数量
            /// </summary>
            public decimal ReportQty_Y { get; set; }
            /// <summary>
            /// 昨日待交接数量
            /// </summary>
            public decimal WaitHandOverQty_Y { get; set; }

            /// <summary>
            /// 本周派工数量
            /// </summary>
            public decimal DispatchQty_W { get; set; }
            /// <summary>
            /// 本周待交数量
            /// </summary>
            public decimal ReceiveQty_W { get; set; }
            /// <summary>
            /// 本周交接数量
            /// </summary>
            public decimal HandOverQty_W { get; set; }
            /// <summary>
            /// 本周交接良品数量
            /// </summary>
            public decimal QualifiedQty_W { get; set; }
            /// <summary>
            /// 本周交接让步数量
            /// </summary>
            public decimal ConcessionQty_W { get; set; }
            /// <summary>
            /// 本周交接自制品报废数量
            /// </summary>
            public decimal SelfmadeScrapQty_W { get; set; }
            /// <summary>
            /// 本周交接材料报废数量
            /// </summary>
            public decimal MaterialScrapQty_W { get; set; }
            /// <summary>
            /// 本周任务数量
            /// </summary>
            public decimal TaskQty_W { get; set; }
            /// <summary>
            /// 本周报工完成数量
            /// </summary>
            public decimal SelfReceiveQty_W { get; set; }
            /// <summary>
            /// 本周计件报工数量
            /// </summary>
            public decimal ReportQty_W { get; set; }
            /// <summary>
            /// 本周待交接数量
            /// </summary>
            public decimal WaitHandOverQty_W { get; set; }

            /// <summary>
            /// 本月派工数量
            /// </summary>
            public decimal DispatchQty_M { get; set; }
            /// <summary>
            /// 本月待交数量
            /// </summary>
            public decimal ReceiveQty_M { get; set; }
            /// <summary>
            /// 本月交接数量
            /// </summary>
            public decimal HandOverQty_M { get; set; }
            /// <summary>
            /// 本月交接良品数量
            /// </summary>
            public decimal QualifiedQty_M { get; set; }
            /// <summary>
            /// 本月交接让步数量
            /// </summary>
            public decimal ConcessionQty_M { get; set; }
            /// <summary>
            /// 本月交接自制品报废数量
            /// </summary>
            public decimal SelfmadeScrapQty_M { get; set; }
            /// <summary>
            /// 本月交接材料报废数量
            /// </summary>
            public decimal MaterialScrapQty_M { get; set; }
            /// <summary>
            /// 本月任务数量
            /// </summary>
            public decimal TaskQty_M { get; set; }
            /// <summary>
            /// 本月报工完成数量
            /// </summary>
            public decimal SelfReceiveQty_M { get; set; }
            /// <summary>
            /// 本月计件报工数量
            /// </summary>
            public decimal ReportQty_M { get; set; }
            /// <summary>
            /// 本月待交接数量
            /// </summary>
            public decimal WaitHandOverQty_M { get; set; }

            /// <summary>
            /// Filled by GetAppProductList, so it holds at most ten products in descending order of
            /// received quantity, or an empty list.
            /// </summary>
            public List<Product_App> ProductList { get; set; }
            /// <summary>
            /// 月结日
            /// </summary>
            public string MonthProcDate { get; set; }
            /// <summary>
            /// 是否有子品
            /// </summary>
            public bool UseSideProduct { get; set; }
            /// <summary>
            /// 有效预警
            /// </summary>
            public bool IfNewMessage { get; set; }
            /// <summary>
            /// 消息时间
            /// </summary>
            public string MessageTime { get; set; }

            /// <summary>
            ///  ERP设置
            /// </summary>
            public HashObject ErpSetting { get; set; }
        }

        /// <summary>
        /// One entry of the product ranking; percent is relative to the top product.
        /// </summary>
        public class Product_App
        {
            /// <summary>
            /// 名称
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// 编号
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// 数量
            /// </summary>
            public decimal value { get; set; }
            /// <summary>
            /// 比率
            /// </summary>
            public string percent { get; set; }
        }

        /// <summary>
        /// 子类EHandOverData取值
        /// </summary>
        /// <param name="EID">员工EID</param>
        /// <returns></returns>
        public EHandOverData GetEHandOverData(int EID)
        {
            // Runs the same six queries for four date ranges, today, yesterday, 7 and 30 days, and
            // fills the matching fields, then adds settings, the product list and the
            // newest-message flag. Every query uses this one connection without a transaction.
            var EHandOverData = new EHandOverData();
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                // The same two parameters serve every query below.
                param.Add("@EID", EID);
                // When the caller is the IsSys employee, each "= @EID OR @adminEID = @EID"
                // condition is true, so the figures cover all employees.
                var adminEID = GetAdminEID();
                // The IsSys EID is read on a separate connection before any figure is queried.
                param.Add("@adminEID",adminEID );

                // Handed-over, qualified, concession and scrap figures are sums over child
                // handover records where the employee is the hand-over employee, dated by
                // HandOverTime.
                var sql = @"select SUM(A.HandOverQty) as HandOverQty,
                                      SUM(A.QualifiedQty) as QualifiedQty,
                                      SUM(A.ConcessionQty) as ConcessionQty,
                                      SUM(A.SelfmadeScrapQty) as SelfmadeScrapQty,
                                      SUM(A.MaterialScrapQty) as MaterialScrapQty 
                                      from bill_selfmadehandoverbill_multihandover A 
                                      where (A.HandOverEID = @EID  OR @adminEID = @EID) ";
                // DATEDIFF in days counts calendar day boundaries, so 0 means the same calendar
                // day and 1 the previous one, whatever the time of day.
                var sql_T = sql + " AND DATEDIFF(DD, A.HandOverTime, GETDATE()) = 0 ";
                var sql_Y = sql + " AND DATEDIFF(DD, A.HandOverTime, GETDATE()) = 1 ";
                // The week and month ranges are inclusive day differences, so "<= 7" covers eight
                // calendar days including today.
                var sql_W = sql + " AND DATEDIFF(DD, A.HandOverTime, GETDATE()) <= 7 ";
                var sql_M = sql + " AND DATEDIFF(DD, A.HandOverTime, GETDATE()) <= 30 ";


                // Received quantity adds the first step's received quantity (0 when an earlier
                // step feeds it) to what others handed over to this employee as receiver. The
                // placeholders firstsqlwhere and secondsqlwhere are replaced with the date filter
                // of each range.
                var sql3 = @"select SUM(ISNULL(receiveqty,0)) as receiveqty from (
                                        select case WHEN EXISTS(SELECT 1 FROM bill_selfmadehandoverbill D Where D.BillNumberID =  A.BillNumberID and D.nextprocedureid = A.procedureid and D.FromDispatchBillID = A.FromDispatchBillID) THEN 0 ELSE A.ReceiveQty END as ReceiveQty
                                        from bill_selfmadehandoverbill A 
                                        inner join bill_selfmadehandoverindex B ON A.BillNumberID = B.BillNumberID AND A.BillType = B.BillType
                                        where (A.HandOverEID = @EID OR @adminEID = @EID OR A.ID IN (Select BillID From bill_selfmadehandoverbill_multihandover D where D.HandOverEID = @EID)) firstsqlwhere
                                        UNION All
                                        select SUM(A.HandOverQty) as receiveqty FROM 
                                        Bill_SelfMadeHandOverBill_MultiHandOver A
                                        INNER JOIN Bill_SelfMadeHandOverBill B ON A.BillID = B.ID AND A.BillType = B.BillType AND A.BillNumberID = B.BillNumberID
                                        Where B.NextProcedureID > 0 and (A.ReceiveEID = @EID OR @EID = @adminEID ) secondsqlwhere ) u
                                  ";
                // The step part is dated by the handover bill's BillDate and the receiver part by
                // the record's HandOverTime.
                var sql_T3 = sql3.Replace("firstsqlwhere", " AND DATEDIFF(DD, B.BillDate, GETDATE()) = 0 ").Replace("secondsqlwhere", " AND DATEDIFF(DD, A.HandOverTime, GETDATE()) = 0 ");
                var sql_Y3 = sql3.Replace("firstsqlwhere", " AND DATEDIFF(DD, B.BillDate, GETDATE()) = 1 ").Replace("secondsqlwhere", " AND DATEDIFF(DD, A.HandOverTime, GETDATE()) = 1 ");
                var sql_W3 = sql3.Replace("firstsqlwhere", " AND DATEDIFF(DD, B.BillDate, GETDATE()) <= 7 ").Replace("secondsqlwhere", " AND DATEDIFF(DD, A.HandOverTime, GETDATE()) <= 7 ");
                var sql_M3 = sql3.Replace("firstsqlwhere", " AND DATEDIFF(DD, B.BillDate, GETDATE()) <= 30 ").Replace("secondsqlwhere", " AND DATEDIFF(DD, A.HandOverTime, GETDATE()) <= 30 ");

                // DISTINCT on the dispatch detail id keeps a detail with several steps of this
                // employee from being counted more than once.
                var sql1 = @"SELECT SUM(DispatchQty) AS DispatchQty FROM (select DISTINCT C.ID,C.Qty AS DispatchQty from bill_selfmadedispatchbill_procedureflow A 
                                        INNER JOIN bill_selfmadedispatchbill C ON A.BillNumberID = C.BillNumberID AND A.RelativeProductRowID = C.RelativeProductRowID
                                        INNER JOIN bill_selfmadedispatchindex B ON A.BillNumberID = B.BillNumberID
                                        where (A.EID = @EID or @EID = @adminEID) AND B.IfAudit = 1 AND C.IsStop = 0 ";
                // Dispatch quantity counts only audited dispatch bills and details that are not
                // stopped, dated by the dispatch BillDate.
                var sql1_T = sql1 + " AND DATEDIFF(DD, B.BillDate, GETDATE()) = 0) A ";
                var sql1_Y = sql1 + " AND DATEDIFF(DD, B.BillDate, GETDATE()) = 1) A ";
                var sql1_W = sql1 + " AND DATEDIFF(DD, B.BillDate, GETDATE()) <= 7) A ";
                var sql1_M = sql1 + " AND DATEDIFF(DD, B.BillDate, GETDATE()) <= 30) A ";

                // These filters are appended to queries over single index tables or joins, and
                // they date rows by BillDate.
                var sql2_T = @" AND DATEDIFF(DD, BillDate, GETDATE()) = 0 ";
                var sql2_Y = @" AND DATEDIFF(DD, BillDate, GETDATE()) = 1 ";
                var sql2_W = @" AND DATEDIFF(DD, BillDate, GETDATE()) <= 7 ";
                var sql2_M = @" AND DATEDIFF(DD, BillDate, GETDATE()) <= 30 ";

                
                // Task quantity sums the header TotalQty of audited Bill_SelfMadeOrderIndex rows
                // with billtype 701.
                var sql4 = @"SELECT SUM(TotalQty) AS TaskQty FROM Bill_SelfMadeOrderIndex
                                        where (EID = @EID or @EID = @adminEID) AND IfAudit = 1  and billtype = 701 ";
                var sql4_T = sql4 + sql2_T;
                var sql4_Y = sql4 + sql2_Y;
                var sql4_W = sql4 + sql2_W;
                var sql4_M = sql4 + sql2_M;

                // Completed quantity sums the header TotalQty of non-draft Bill_SelfMadeIndex rows
                // with billtype 705.
                var sql5 = @"SELECT SUM(TotalQty) AS SelfReceiveQty FROM Bill_SelfMadeIndex
                                        where (EID = @EID or @EID = @adminEID) AND Draft = 0  and billtype = 705 ";
                var sql5_T = sql5 + sql2_T;
                var sql5_Y = sql5 + sql2_Y;
                var sql5_W = sql5 + sql2_W;
                var sql5_M = sql5 + sql2_M;

                // Report quantity sums reportqty over the detail rows of audited tickets with
                // billtype 709 whose header EID matches.
                var sql6 = @"select sum(reportqty) as ReportQty from Bill_SelfMadeTicketIndex A INNER JOIN Bill_SelfMadeTicketBill B 
                                     ON a.billtype = b.billtype and a.billnumberid = b.billnumberid
                                     where (a.EID = @EID or @EID = @adminEID) AND a.IfAudit = 1 and a.billtype = 709 ";
                var sql6_T = sql6 + sql2_T;
                var sql6_Y = sql6 + sql2_Y;
                var sql6_W = sql6 + sql2_W;
                var sql6_M = sql6 + sql2_M;

                // The waiting quantity below uses these handover and scrap figures, so this query
                // runs before the received query.
                var qty = db.SelectFirstRow(sql_T, param);
                if (qty != null)
                {
                    EHandOverData.HandOverQty_T = qty.GetValue<decimal>("handoverqty");
                    EHandOverData.QualifiedQty_T = qty.GetValue<decimal>("qualifiedqty");
                    EHandOverData.ConcessionQty_T = qty.GetValue<decimal>("concessionqty");
                    EHandOverData.SelfmadeScrapQty_T = qty.GetValue<decimal>("selfmadescrapqty");
                    EHandOverData.MaterialScrapQty_T = qty.GetValue<decimal>("materialscrapqty");
                }
                var qty1 = db.SelectFirstRow(sql_T3, param);
                if (qty1 != null)
                {
                    EHandOverData.ReceiveQty_T = qty1.GetValue<decimal>("receiveqty");
                    // The waiting quantity is received minus handed over minus both scraps, and
                    // never goes below 0. For example, 50 - 40 - 6 - 6 gives -2, which is shown as
                    // 0.
                    EHandOverData.WaitHandOverQty_T = EHandOverData.ReceiveQty_T - EHandOverData.HandOverQty_T - EHandOverData.SelfmadeScrapQty_T - EHandOverData.MaterialScrapQty_T;
                    if (EHandOverData.WaitHandOverQty_T < 0)
                        EHandOverData.WaitHandOverQty_T = 0;
                }
                // The dispatch figure depends on no other figure, so its position in the sequence
                // does not matter.
                var qty2 = db.SelectFirstRow(sql1_T, param);
                if (qty2 != null)
                {
                    EHandOverData.DispatchQty_T = qty2.GetValue<decimal>("dispatchqty");
                }
                var qty3 = db.SelectFirstRow(sql4_T, param);
                if (qty3 != null)
                {
                    EHandOverData.TaskQty_T = qty3.GetValue<decimal>("taskqty");
                }
                var qty5 = db.SelectFirstRow(sql5_T, param);
                if (qty5 != null)
                {
                    EHandOverData.SelfReceiveQty_T = qty5.GetValue<decimal>("selfreceiveqty");
                }
                var qty6 = db.SelectFirstRow(sql6_T, param);
                if (qty6 != null)
                {
                    EHandOverData.ReportQty_T = qty6.GetValue<decimal>("reportqty");
                }

                // Yesterday repeats the same six queries as today with the day difference set to
                // 1.
                var qty_Y = db.SelectFirstRow(sql_Y, param);
                if (qty_Y != null)
                {
                    EHandOverData.HandOverQty_Y = qty_Y.GetValue<decimal>("handoverqty");
                    EHandOverData.QualifiedQty_Y = qty_Y.GetValue<decimal>("qualifiedqty");
                    EHandOverData.ConcessionQty_Y = qty_Y.GetValue<decimal>("concessionqty");
                    EHandOverData.SelfmadeScrapQty_Y = qty_Y.GetValue<decimal>("selfmadescrapqty");
                    EHandOverData.MaterialScrapQty_Y = qty_Y.GetValue<decimal>("materialscrapqty");
                }
                var qty1_Y = db.SelectFirstRow(sql_Y3, param);
                if (qty1_Y != null)
                {
                    EHandOverData.ReceiveQty_Y = qty1_Y.GetValue<decimal>("receiveqty");
                    // 80 received, 60 handed over, 5 self-made scrap and 5 material scrap leave 10
                    // waiting for yesterday.
                    EHandOverData.WaitHandOverQty_Y = EHandOverData.ReceiveQty_Y - EHandOverData.HandOverQty_Y - EHandOverData.SelfmadeScrapQty_Y - EHandOverData.MaterialScrapQty_Y;
                    if (EHandOverData.WaitHandOverQty_Y < 0)
                        EHandOverData.WaitHandOverQty_Y = 0;
                }
                var qty1_1_Y = db.SelectFirstRow(sql1_Y, param);
                if (qty1_1_Y != null)
                {
                    EHandOverData.DispatchQty_Y = qty1_1_Y.GetValue<decimal>("dispatchqty");
                }
                var qty3_Y = db.SelectFirstRow(sql4_Y, param);
                if (qty3_Y != null)
                {
                    EHandOverData.TaskQty_Y = qty3_Y.GetValue<decimal>("taskqty");
                }
                var qty5_Y = db.SelectFirstRow(sql5_Y, param);
                if (qty5_Y != null)
                {
                    EHandOverData.SelfReceiveQty_Y = qty5_Y.GetValue<decimal>("selfreceiveqty");
                }
                var qty6_Y = db.SelectFirstRow(sql6_Y, param);
                if (qty6_Y != null)
                {
                    EHandOverData.ReportQty_Y = qty6_Y.GetValue<decimal>("reportqty");
                }

                // The week range repeats the sequence with the inclusive limit of 7 days.
                var qty_W = db.SelectFirstRow(sql_W, param);
                if (qty_W != null)
                {
                    EHandOverData.HandOverQty_W = qty_W.GetValue<decimal>("handoverqty");
                    EHandOverData.QualifiedQty_W = qty_W.GetValue<decimal>("qualifiedqty");
                    EHandOverData.ConcessionQty_W = qty_W.GetValue<decimal>("concessionqty");
                    EHandOverData.SelfmadeScrapQty_W = qty_W.GetValue<decimal>("selfmadescrapqty");
                    EHandOverData.MaterialScrapQty_W = qty_W.GetValue<decimal>("materialscrapqty");
                }
                var qty1_W = db.SelectFirstRow(sql_W3, param);
                if (qty1_W != null)
                {
                    EHandOverData.ReceiveQty_W = qty1_W.GetValue<decimal>("receiveqty");
                    // Like the other ranges, the waiting quantity is clamped at 0 when handovers
                    // and scrap exceed what was received.
                    EHandOverData.WaitHandOverQty_W = EHandOverData.ReceiveQty_W - EHandOverData.HandOverQty_W - EHandOverData.SelfmadeScrapQty_W - EHandOverData.MaterialScrapQty_W;
                    if (EHandOverData.WaitHandOverQty_W < 0)
                        EHandOverData.WaitHandOverQty_W = 0;
                }
                var qty1_1_W = db.SelectFirstRow(sql1_W, param);
                if (qty1_1_W != null)
                {
                    EHandOverData.DispatchQty_W = qty1_1_W.GetValue<decimal>("dispatchqty");
                }
                var qty3_W = db.SelectFirstRow(sql4_W, param);
                if (qty3_W != null)
                {
                    EHandOverData.TaskQty_W = qty3_W.GetValue<decimal>("taskqty");
                }
                var qty5_W = db.SelectFirstRow(sql5_W, param);
                if (qty5_W != null)
                {
                    EHandOverData.SelfReceiveQty_W = qty5_W.GetValue<decimal>("selfreceiveqty");
                }
                var qty6_W = db.SelectFirstRow(sql6_W, param);
                if (qty6_W != null)
                {
                    EHandOverData.ReportQty_W = qty6_W.GetValue<decimal>("reportqty");
                }

                // The month range repeats the sequence with the inclusive limit of 30 days.
                var qty_M = db.SelectFirstRow(sql_M, param);
                if (qty_M != null)
                {
                    EHandOverData.HandOverQty_M = qty_M.GetValue<decimal>("handoverqty");
                    EHandOverData.QualifiedQty_M = qty_M.GetValue<decimal>("qualifiedqty");
                    EHandOverData.ConcessionQty_M = qty_M.GetValue<decimal>("concessionqty");
                    EHandOverData.SelfmadeScrapQty_M = qty_M.GetValue<decimal>("selfmadescrapqty");
                    EHandOverData.MaterialScrapQty_M = qty_M.GetValue<decimal>("materialscrapqty");
                }
                var qty1_M = db.SelectFirstRow(sql_M3, param);
                if (qty1_M != null)
                {
                    EHandOverData.ReceiveQty_M = qty1_M.GetValue<decimal>("receiveqty");
                    EHandOverData.WaitHandOverQty_M = EHandOverData.ReceiveQty_M - EHandOverData.HandOverQty_M - EHandOverData.SelfmadeScrapQty_M - EHandOverData.MaterialScrapQty_M;
                    if (EHandOverData.WaitHandOverQty_M < 0)
                        EHandOverData.WaitHandOverQty_M = 0;
                }
                var qty1_1_M = db.SelectFirstRow(sql1_M, param);
                if (qty1_1_M != null)
                {
                    EHandOverData.DispatchQty_M = qty1_1_M.GetValue<decimal>("dispatchqty");
                }
                var qty3_M = db.SelectFirstRow(sql4_M, param);
                if (qty3_M != null)
                {
                    EHandOverData.TaskQty_M = qty3_M.GetValue<decimal>("taskqty");
                }
                var qty5_M = db.SelectFirstRow(sql5_M, param);
                if (qty5_M != null)
                {
                    EHandOverData.SelfReceiveQty_M = qty5_M.GetValue<decimal>("selfreceiveqty");
                }
                var qty6_M = db.SelectFirstRow(sql6_M, param);
                if (qty6_M != null)
                {
                    EHandOverData.ReportQty_M = qty6_M.GetValue<decimal>("reportqty");
                }
                // The month-end date and the side-product switch come from settings, not from the
                // employee's data.
                EHandOverData.MonthProcDate = StypeMonthProcSetting.MonthProcDate;
                EHandOverData.UseSideProduct = UserConfigSetting.allowsideproductfunction;

                // The product ranking opens its own connection, separate from the one used for the
                // figures above.
                EHandOverData.ProductList = GetAppProductList(EID);

                // Only the newest unread message is used: its send time is shown and the
                // new-message flag is set.
                string sql8 = $@"select sendtime from Sys_MessageReception a inner join  Sys_Message b on a.messageid = b.messageid
                                    where a.ifread = 0 and a.Recipient = @EID order by sendtime desc";
                var qty8 = db.SelectFirstRow(sql8, param);
                if (qty8 != null)
                {
                    EHandOverData.IfNewMessage = true;
                    // sendtime is read as a string, with an empty string as the default when the
                    // value is missing.
                    EHandOverData.MessageTime = qty8.GetValue<string>("sendtime", "");
                }

                return EHandOverData;
            }
        }


        /// <summary>
        /// 统计产品本月产量排名
        /// </summary>
        /// <param name="EID">操作人ID</param>
        /// <returns></returns>
        public List<Product_App> GetAppProductList(int EID)
        {
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                // Only @EID is passed; the two table functions restrict both stores and products
                // to what this employee may see.
                param.Add("@EID", EID);
                // The inner query ranks products by received quantity in the stores visible to the
                // employee; the outer query keeps the first 10 of those that the employee may also
                // see as products.
                string sql = $@"SELECT TOP 10 * FROM 
                                (SELECT TOP 10000 * FROM (select A.PID,P.FullName AS Name,P.UserCode AS Code,SUM(A.Qty) AS Value 
                                from Bill_SelfMadeReceiveBill_Product A 
                                INNER JOIN Bill_SelfMadeIndex B ON A.billnumberid = B.billnumberid AND A.BillType = B.BillType
                                INNER JOIN bas_ptype P ON A.PID = P.PID
                                Where B.Draft = 0 AND A.KID in (select fk.KID from F_BaseGetManDetailKType(@EID) fk)
                                group by A.PID,P.FullName,P.UserCode) A
                                order by a.Value desc) A
                                Where PID in (select fp.PID from F_BaseGetManDetailPType(@EID) fp) ";

                // The result is at most ten rows, already sorted by received quantity, highest
                // first.
                var product = db.Query<Product_App>(sql, param).ToList();
                if (product != null && product.Count > 0)
                {
                    // The top value is taken from the list itself, so the first product scores 100
                    // whenever that value is above 0.
                    decimal maxvalue = product.Max(t => t.value);
                    foreach (var item in product)
                    {
                        // With a top value of 0 or below, percent stays unset to avoid a division
                        // by zero. Otherwise, e.g. 30 against a top value of 120 gives "25%".
                        if (maxvalue > 0)
                        {
                            // The decimal ratio is not rounded: 40 against a top value of 120
                            // gives a string of 33.333 and many more threes, followed by a percent
                            // sign.
                            item.percent = (item.value / maxvalue * 100) + "%";
                        }
                    }
                    return product;
                }
                else
                {
                    // An empty list is returned instead of null, so callers can bind the result
                    // directly.
                    product = new List<Product_App>();
                }
                return product;
            }
        }

    }




}
