/*
 * Loads a production task bill as the starting data for a material requisition bill and saves
 * requisition bills against it. LoadTaskBill reads one task header by SQL and its lines and
 * procedure flows through stored procedures. Save runs in order: account and licence checks, bill
 * code check, header insert or update, detail save through table-valued parameters, then
 * write-back of reference, hand-over and done flags. After that it runs an audit-only write-back
 * and the QC/PQ status refresh. Every write and most reads use the transaction carried by the
 * context's dbContext, so a failure in any step can roll back the whole save.
 */
#region
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using AutoMapper;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
#endregion

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex
{
    /// <summary>
    /// 生产任务领用【701】——领料单-Domain
    /// </summary>
    public partial class SelfMadeDispatchDomainService : BillBaseDominService, ISelfMadeDispatchDomainService, ISaveBillDomainProvider<Bill_SelfMadeDispatchIndex_Entity>, ITransientDependency
    {
        protected IPublicAppService appService;

        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>("");

        #region ctor

        public SelfMadeDispatchDomainService(IDogsAppService dog)
            : base(dog)
        {
            appService = IocInstance.Resolve<IPublicAppService>("");
        }

        #endregion

        #region 【701】生产任务领用——领料单LoadTaskBill

        /// <summary>
        /// 【701】生产任务领用——领料单LoadTaskBill
        /// </summary>
        /// <param name="context"></param>
        /// <param name="billnumberids"></param>
        /// <param name="productdetailids"></param>
        /// <param name="relativeproductrowids"></param>
        /// <returns></returns>
        public SelfMadeDispatchBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string billnumberids, string productdetailids, string relativeproductrowids)
        {
            // Starts as an empty DTO, so when the first id in billnumberids is blank the method
            // still returns lines and flows, just with no header fields filled in.
            var idx = new SelfMadeDispatchBillIndex_LoadBillDto();

            var db = context.dbContext;

            // Only the first comma-separated id picks the header: for "12,15" the header comes
            // from bill 12, while both ids go to the stored procedures below.
            if (billnumberids.Split(',')[0] != "")
            {
            var sql = $@"SELECT idx.billnumberid,idx.billtype,idx.EID,e.FullName AS efullname
                                                ,idx.DID,d.fullname AS dfullname
                                                ,idx.WID,w.fullname AS wfullname
                                                ,idx.Explain,idx.Comment
                                                FROM dbo.Bill_SelfMadeOrderIndex idx
                                                LEFT JOIN dbo.Bas_Employee e ON idx.EID=e.EID
                                                LEFT JOIN dbo.Bas_Department d ON idx.DID=d.DID
                                                LEFT JOIN dbo.Bas_Workshop w ON idx.WID=w.WID
                                                WHERE idx.BillType= @billtype AND idx.BillNumberId= @billnumberid     ";
                var param = new SqlDbParameters();
                param.Add("@billtype", BillType.SELFMADE_TASKBILL_VCHTYPE);
                param.Add("@billnumberid", billnumberids.Split(',')[0]);

                // FirstOrDefault gives null when no task bill of this type has that id, and the
                // method then fails with an error instead of returning a half-filled result.
                idx = db.Query<SelfMadeDispatchBillIndex_LoadBillDto>(sql, param).FirstOrDefault();
                if (idx == null)
                    throw new FatalException("单据不存在！");
            }

            // The full id lists are passed to the procedure as raw strings; productdetailids is
            // sent under the name bomdetailids, and relativeproductrowids is not used in this
            // method.
            var details =
                db.Query<SelfMadeDispatchBillDetail_LoadBillDto>("Gp_LoadBill_SelfMadeTask_ProductDetail", new
                    {
                        billnumberids = billnumberids,
                        bomdetailids = productdetailids
                    }, null, true, null, CommandType.StoredProcedure)
                    .ToList();
            idx.Details = details;

            var flows =
                db.Query<SelfMadeDispatchBillProcedureFlow_LoadBillDto>("Gp_LoadBill_SelfMadeTask_ProcedureFlowDetail", new
                    {
                        billnumberids = billnumberids,
                        bomdetailids = productdetailids
                    }, null, true, null, CommandType.StoredProcedure)
                    .ToList();
            idx.ProcedureFlows = flows;

            return idx;
        }
        #endregion

        #region 【701】生产任务领用——领料单Save

        /// <summary>
        /// Entry point for saving a requisition bill; a BillNumberID of zero or less is treated as
        /// a new bill in SaveCore.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> context)
        {
            #region Init

            var db = context.dbContext;
            var entity = context.Entity;
            // Both the connection and the bill are needed by every later step, so the save stops
            // here before any check or write runs.
            if (db == null || entity == null) throw new NullReferenceException("Save");

            #endregion

            var validator = new CommonDomainValidator(context.dbContext);
            validator.CheckAccountActived(entity.TenantId);

            #region Check
            CheckBillIndex(context);
            CheckBillDetails(context);
            #endregion
            // Checks come first so that nothing is written when validation throws; SaveCore then
            // does the header, lines and write-backs.
            SaveCore(context);

            // Runs after SaveCore so that it sees the saved lines and the final BillNumberID,
            // which is only known after an insert.
            After_SaveCore(context);


            var strMsg = string.Format("编号为：{0}的单据保存成功！", entity.BillCode);
            //保存成功
            return new BillHandleResult()
            {
                BillNumberid = entity.BillNumberID,
                Type = MsgType.WithOk,
                Message = strMsg,
                BillCode = entity.BillCode,
            };
        }


        #region Check

        /// <summary>
        /// 调用过账前过账检查方法
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        public void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            // Output parameters carry the result back: @intReturn is non-zero when the stored
            // procedure rejects the bill, and @strMsg holds the reason.
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@intBillNumberID", entity.BillNumberID);
            param.Add("@intBillType", entity.BillType);
            param.Add("@strDetailTableName", "Bill_SelfMadeDispatchBill");
            param.AddOutParams("@intReturn", 0, DbType.Int32);
            param.AddOutParams("@strMsg", "", DbType.String);

            db.Execute("GP_Post_Before_CheckSelfMade", param, db.Transaction,
                commandType: CommandType.StoredProcedure);

            int inti = param.Get<int>("@intReturn");
            string strMsg = param.Get<string>("@strMsg");
            // Any non-zero code is raised as a PromptException with the same code and message;
            // zero means the bill may be posted.
            if (inti != 0)
            {
                throw new PromptException(inti, strMsg);
            }
        }

        /// <summary>
        /// Checks the licence information, the token and the account group in that order, each
        /// failing at once with its own message when the result code isn't "SUCCESS".
        /// </summary>
        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            var dogResult = dog.ValidateDogInfo(db);
            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);

            dogResult = dog.ValidateToken(db);
            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);
            // 账户组不可用
            dogResult = dog.ValidateAccount(db, masterDBName: DbConnection.ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(dogResult.Code != "SUCCESS", dogResult.Msg);

            var validator = new CommonDomainValidator(context.dbContext);
            validator.CheckAccountActived(entity.TenantId);
            // The IfBillCode setting selects which bill code check is used; both get the bill
            // type, code and id, so an existing bill can be checked against its own code.
            if (!UserConfigSetting.IfBillCode)
            {
                validator.CheckBillCode((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            }
            else
            {
                validator.CheckBillCodeWithConfirm((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            }
        }

        /// <summary>
        /// 检查单据主体是否符合当前业务逻辑
        /// </summary>
        /// <param name="context"></param>
        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> context)
        {
        }

        #endregion

        #region SaveCore
        /// <summary>
        /// 保存前准备操作入口
        /// </summary>
        /// <param name="context"></param>
        private void SaveCore(DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> context)
        {

            // Collects every source task bill whose flags may change, so that
            // WriteBackDispatchRefer can recompute them after the lines are saved.
            var db = context.dbContext;
            var entity = context.Entity;
            // This read runs before BillDetailSave, so it sees the source ids stored by the last
            // save of this bill; the union adds the ids in the incoming lines, covering both old
            // and new sources.
            var billids = db.Query<long>(@"select distinct frombillnumberid from bill_selfmadedispatchbill_procedureflow where billnumberid = @BillNumberID AND FromBillType = 701", new { BillNumberID=entity.BillNumberID}, db.Transaction).ToList();
            billids = billids.Union(entity.Details.Select(t => t.FromBillNumberID)).ToList();

            if (entity.BillNumberID <= 0)
            {  //新建单据
                // The id returned by the insert is written back onto the entity so that the detail
                // save and write-backs below use the new bill's id.
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {///修改单据     
                BillIndexUpdate(context);
            }
            BillDetailSave(context);
            //领用被引用
            WriteBackDispatchRefer(entity.BillNumberID, entity.BillType, db, billids);
            RefreshIsDone(entity.BillNumberID, entity.BillType, db);

        }
        /// <summary>
        /// 保存单据主体
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private long BillIndexSave(DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> context)
        {

            var db = context.dbContext;
            var entity = context.Entity;

            // BillTime keeps the bill date but takes the current time of day, so bills dated the
            // same day still sort by when they were saved.
            entity.CreateDate = DateTime.Now;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();

            long billNumberID = db.Insert(entity, db.Transaction);
            
            return billNumberID;
        }

        /// <summary>
        /// 修改单据主体
        /// </summary>
        /// <param name="context"></param>
        private void BillIndexUpdate(DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> context)
        {

            var db = context.dbContext;
            var idx = context.Entity;

            StringBuilder sqlIdx = new StringBuilder();
            sqlIdx.AppendLine("UPDATE dbo.Bill_SelfMadeDispatchIndex SET ");
            sqlIdx.AppendLine(@"[BillDate] =@BillDate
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
                            ,[TotalQty]=@TotalQty
                            ,[HandOverType]=@HandOverType
                            ,[Auditor]=@Auditor
                            ,[AuditTime]=@AuditTime
                            ,[IsDone]=@IsDone
                            ,[IsStop]=@IsStop
                            ");
            sqlIdx.AppendLine("WHERE BillnumberID=@billnumberid AND billtype=@billtype");

            var param = new SqlDbParameters();

            param.Add("@billnumberid", idx.BillNumberID);
            param.Add("@billtype", idx.BillType);


            param.Add("@BillDate", idx.BillDate);
            param.Add("@BillCode", idx.BillCode);
            param.Add("@SID", idx.SID);
            param.Add("@EID", idx.EID);
            param.Add("@DID", idx.DID);
            param.AddInt("@IfAudit", idx.IfAudit);
            param.AddString("@Explain", idx.Explain, "");
            param.AddString("@Comment", idx.Comment, "");
            param.Add("@Maker", idx.Maker);
            // Reviser is the user doing this save, while Maker keeps the value already on the
            // bill.
            param.Add("@Reviser", idx.CurrentEID);
            param.Add("@LastUpdateTime", DateTime.Now);
            param.Add("@WID", idx.WID);
            param.Add("@TotalQty", idx.TotalQty);
            param.Add("@HandOverQty", idx.HandOverQty);
            param.Add("@HandOverType", idx.HandOverType);
            // Auditor is set only for an audited bill: with IfAudit 1 and CurrentEID 57 it stores
            // 57, otherwise 0.
            int auditor = idx.IfAudit == 1 ? idx.CurrentEID : 0;
            param.Add("@Auditor", auditor);
            param.Add("@AuditTime", idx.AuditTime);
            param.Add("@IsDone", idx.IsDone);
            param.Add("@IsStop",idx.IsStop);            


            db.Execute(sqlIdx.ToString(), param, db.Transaction);
        }
        /// <summary>
        /// 保存单据详情
        /// </summary>
        /// <param name="context"></param>
        internal void BillDetailSave(DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> context)
        {
            var serialService = new SerialService();

            var db = context.dbContext;
            var entity = context.Entity;
            var details = entity.Details;
            var procedureflows = entity.ProcedureFlows;

            var param = new SqlDbParameters();
            param.Add("@billNumberID", entity.BillNumberID);


            // Prepares each line before it is turned into a table parameter: the line takes the
            // header's bill type.
            foreach (var detail in details)
            {
                // With the double-unit setting on, a FloatUID of 0 becomes -1 and any other value
                // is kept (5 stays 5); with the setting off every line gets -1.
                detail.FloatUID = UserConfigSetting.DoubleUnit
                    ? (detail.FloatUID == 0 ? -1 : detail.FloatUID)
                    : -1;
                detail.BillType = entity.BillType;
            }

            // Lines and procedure flows are sent as whole tables to one stored procedure, so all
            // rows of the bill are written in a single call within the transaction.
            var detailsTable = db.ToTbTable("TB_Bill_SelfMadeDispatchBill_Detail", details);
            var flowDetailsTable = db.ToTbTable("TB_Bill_SelfMadeDispatchBill_ProcedureFlow", procedureflows);

            var param2 = new SqlDbParameters();
            param2.Add("@billNumberID", entity.BillNumberID);
            param2.Add("@billType", entity.BillType);
            param2.Add("@details", detailsTable, "dbo.TB_Bill_SelfMadeDispatchBill_Detail");
            param2.Add("@procedureflows", flowDetailsTable, "dbo.TB_Bill_SelfMadeDispatchBill_ProcedureFlow");

            db.Execute("GP_Save_SelfMadeDispatchBill_Detail",
                param2, db.Transaction, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// 其他操作
        /// </summary>
        /// <param name="context"></param>
        private void After_SaveCore(DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;

            // The quantity write-back runs only for audited bills; an unaudited save skips it but
            // still refreshes the QC status.
            if (entity.IfAudit == 1)
                WriteBackDispatchQty(entity.BillNumberID, entity.BillType, db);

            //更改品控处置完成状态
            WriteQCDispatchHandle(context);
        }

        /// <summary>
        /// 更新品控处置完成状态
        /// </summary>
        /// <param name="context"></param>
        private void WriteQCDispatchHandle(DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> context)
        {
            // The first statement sets each line's IsPQDone and IsQCDone: the reached quantity
            // must be non-zero and cover Qty for procedure type 3, or HandOverQty for type 2; any
            // other type, or a null reached quantity, gives 0.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update Bill_SelfMadeDispatchBill set IsPQDone=case when PQReachQty<> 0 and ((Qty<=ISNULL(PQReachQty,0) and proceduretype=3) or (HandOverQty<=ISNULL(PQReachQty,0) and proceduretype=2)) then 1 else 0 end,IsQCDone=case when QCReachQty<>0 and ((Qty<=ISNULL(QCReachQty,0) and proceduretype=3) or (HandOverQty<=ISNULL(QCReachQty,0) and proceduretype=2)) then 1 else 0 end ");
            strSql.Append("where BillnumberId=@billnumberid and Billtype=@billtype; ");
            strSql.Append("update A set A.IsQCDone=b.IsQCDone,A.IsPQDone=b.IsPQDone ");
            strSql.Append("from Bill_SelfMadeDispatchIndex A ");
            // The header is marked done only when every line is done: with 3 lines of which 2 have
            // IsQCDone=1, count is 3 and the sum 2, so the header's IsQCDone becomes 0.
            strSql.Append("inner join (select BillNumberID,BillType,case when count(*) = sum(case when IsPQDone=1 then 1 else 0 end) then 1 else 0 end IsPQDone,case when count(*) = sum(case when IsQCDone=1 then 1 else 0 end) then 1 else 0 end IsQCDone from Bill_SelfMadeDispatchBill where BillnumberId=@billnumberid and Billtype=@billtype Group By BillnumberId,Billtype) ");
            strSql.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");

            var param = new SqlDbParameters();
            param.Add("@billnumberid", context.Entity.BillNumberID);
            param.Add("@billtype", context.Entity.BillType);
            var db = context.dbContext;
            db.Execute(strSql.ToString(), param, db.Transaction);
        }
        #endregion

        #region Helper functions

        /// <summary>
        /// 获取生产任务领用需求单完成后产生的生产任务领用单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public IEnumerable<long> GetDispatchBillByTask(long billnumberid, int billType, IDbContext db)
        {
            // Returns the distinct requisition bills that have a line pointing at the given source
            // bill id and type; an empty result means nothing references it.
            var param = new SqlDbParameters();
            param.Add("@BillNumberID", billnumberid);
            param.Add("@BillType", billType);
           return db.Query<long>(@"select distinct BillNumberId from Bill_SelfMadeDispatchBill where FromBillNumberID=@BillNumberID AND FromBillType=@BillType",param, db.Transaction);
        }

        /// <summary>
        /// 更新生产任务领用被引用状态
        /// </summary>
        public void WriteBackDispatchRefer(long billnumberid, int billType, IDbContext db, List<long> updateids)
        {
            var param = new SqlDbParameters();
            param.Add("@BillNumberID", billnumberid);
            param.Add("@BillType", billType);
            // The ids are sent as one comma-joined string and split inside SQL by dbo.f_split, so
            // any number of source bills fits in a single parameter.
            param.Add("@BillNumberIds", string.Join(",", updateids));


            // The first update flags a task product line as referenced when any requisition line
            // points at it by line id, bill id and bill type, and clears the flag when none does,
            // so lines dropped from this bill are reset.
            db.Execute(@"Update A SET A.IsDispatchRefer=(CASE WHEN B.BillNumberId IS NULL THEN 0 ELSE 1 END)  FROM Bill_SelfMadeTaskBill_Product A 
                         Left JOIN bill_SelfMadeDispatchBill B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','));
                         Update A SET A.IsRefer = (CASE WHEN B.BillNumberId IS NULL THEN 0 ELSE 1 END) 
                         FROM Bill_SelfMadeTaskBill_ProcedureFlow A 
                         Left JOIN bill_SelfMadeDispatchBill_ProcedureFlow B ON A.ID = B.FromBillID and A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,','));

                         Update A SET A.IsDispatchRefer=CASE WHEN B.FromBillNumberID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeOrderIndex A 
                         LEFT JOIN (SELECT FromBillNumberID,FromBillType From bill_SelfMadeDispatchBill Group By FromBillNumberID,FromBillType) B 
                         ON A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType WHERE A.BillNumberID IN (select * from dbo.f_split(@BillNumberIds,',')) AND A.BillType = 701"
                , param, db.Transaction);

            // Hand-over state of this requisition bill: 0 when no hand-over bill references it, 2
            // when some line still has HandOverState 0 or 2, and 1 otherwise.
            db.Execute(@"update A SET A.IsHandOver=(CASE 
                         WHEN NOT EXISTS(SELECT 1 FROM Bill_SelfMadeHandOverBill WHERE FromBillNumberID = A.BillNumberId AND FromBillType = A.BillType) THEN 0
                         WHEN EXISTS(SELECT 1 FROM Bill_SelfMadeDispatchBill WHERE BillNumberID = A.BillNumberId AND BillType = A.BillType AND HandOverState IN (0,2)) THEN 2 ELSE 1 END) 
                         FROM Bill_SelfMadeDispatchIndex A Where A.BillNumberID = @BillNumberID AND A.BillType = @BillType
                         ", param, db.Transaction);
        }

        /// <summary>
        /// 更新单据明细及主体明细的完成状态
        /// </summary>
        public void RefreshIsDone(long billnumberid, int billType, IDbContext db)
        {
            // Done flags are computed from stored quantities, so this has to run after
            // BillDetailSave has written the lines.
            var param = new SqlDbParameters();
            param.Add("@BillNumberID", billnumberid);
            param.Add("@BillType", billType);
            //更新单据明细
            db.Execute(@"Update A SET A.IsDone = CASE WHEN A.ReceiveQty >= A.Qty OR A.IsStop = 1 THEN 1 ELSE 0 END From Bill_SelfMadeDispatchBill A Where A.BillNumberID = @BillNumberID AND A.BillType = @BillType", param, db.Transaction);
            //更新单据主体
            db.Execute(@"Update A SET A.IsDone = CASE WHEN EXISTS(SELECT 1 FROM Bill_SelfMadeDispatchBill WHERE BillNumberID = A.BillNumberId AND BillType = A.BillType AND IsDone = 0) THEN 0 ELSE 1 END From Bill_SelfMadeDispatchIndex A Where A.BillNumberID = @BillNumberID AND A.BillType = @BillType", param, db.Transaction);
        }
        #endregion

        #endregion
    }
}
