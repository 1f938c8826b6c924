/*
 * Saves, loads and checks subcontract back bills. Save validates the licence, token, account and
 * payment limits first. SaveCore then inserts or updates the index row, saves products and
 * materials through two helper services, and runs a procedure that updates the bill time, all on
 * the context's transaction. LoadReceiveBill reads a receive bill's header and its product and
 * material lines for filling a back bill. The approval methods call stored procedures and turn a
 * non-zero return code into a PromptException. WriteMainTaskHandle adds the bill's returned
 * quantities onto the linked task bill product lines.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.LoadBill;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractBack
{
    /// <summary>
    /// The class implements ISaveBillDomainProvider for the back bill index entity, and its Save
    /// method is the entry point for that contract. The other public methods each take a database
    /// context from the caller and use that context's transaction.
    /// </summary>
    public class SubcontractBackDomainService : BillBaseDominService, ISubcontractBackDomainService, ISaveBillDomainProvider<SubcontractBackBillIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// 分包领料出库单产品
        /// </summary>
        private readonly SubcontractBackProductDomainService productDomain;

        /// <summary>
        /// 分包领料出库单物料
        /// </summary>
        private readonly SubcontractBackMaterialDomainService materialDomain;
        /// <summary>
        /// The session supplies the TenantId for the account expiry check and the UserId that is
        /// written as Reviser on updates.
        /// </summary>
        private readonly ITelriDorSession session;
        #region 构造函数

        /// <summary>
        /// The dog service goes to the base constructor, and CheckBillIndex calls its validation
        /// methods through dog. The two detail services are created here rather than injected, so
        /// each instance of this service has its own pair.
        /// </summary>
        public SubcontractBackDomainService(ITelriDorSession session,
            IDogsAppService dog) : base(dog)
        {
            this.session = session;
            // The material and product services receive the same DomainEntityContext as the index
            // save, which is how they see the BillNumberID that SaveCore assigns.
            this.materialDomain = new SubcontractBackMaterialDomainService();
            this.productDomain = new SubcontractBackProductDomainService();

        }

        #endregion

        #region ISaveBillDomainProvider Members

        /// <summary>
        /// 保存委外领料出库单
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public TelriDor.Web.Core.Billings.BillHandleResult Save(DomainEntityContext<SubcontractBackBillIndex_Entity> context)
        {
            var dbcontext = context.dbContext;
            var entity = context.Entity;
            // The null check comes before any validation or database call, so a context without a
            // database or entity never reaches the account check.
            if (dbcontext == null || entity == null)
                throw new NullReferenceException("Save");
            //校验账套到期
            new CommonDomainValidator(context.dbContext).CheckAccountActived(session.TenantId);

            // The validation steps all run before SaveCore. An exception from any of them stops
            // Save before anything is written by this method.
            CheckBillIndex(context);
            CheckBillDetails(context);
            // SaveCore writes a new bill's generated ID back onto the entity, so the BillNumberid
            // in the returned result is the new ID for inserts and the existing one for updates.
            this.SaveCore(context);
            var errormsg = $"编号为：{entity.BillCode}的单据保存成功！";
            return new BillHandleResult
            {
                BillNumberid = entity.BillNumberID,
                Type = MsgType.WithOk,
                Message = errormsg
            };
        }

        /// <summary>
        /// 单据保存
        /// </summary>
        /// <param name="context"></param>
        private void SaveCore(DomainEntityContext<SubcontractBackBillIndex_Entity> context)
        {
            var dbcontext = context.dbContext;
            var entity = context.Entity;
            // A BillNumberID of 0 or less marks a new bill, which is inserted and given its
            // generated ID. Any other value updates the existing index row.
            if (entity.BillNumberID <= 0)
            {
                // The ID is written back onto the entity before the product and material saves,
                // which use the same context.
                entity.BillNumberID = this.BillIndexSave(context);
            }
            else
            {
                // The update path rewrites the index columns in place, and its WHERE clause
                // matches on both ID and bill type.
                this.BillIndexUpdate(context);
            }

            // Products and materials are saved after the index row exists. They also run inside
            // the same transaction as the index save.
            this.productDomain.Save(context);
            this.materialDomain.Save(context);

            #region 调用存储过程更新单据时间

            // The bill time procedure runs last so that it sees the index, products and materials
            // already written in this transaction.
            var myparement = new SqlDbParameters();
            // These parameters come from the entity after the insert or update, so a new bill
            // passes its freshly generated ID.
            myparement.Add("@billnumberid", entity.BillNumberID);
            myparement.Add("@BillType", entity.BillType);
            // Passing dbcontext.Transaction makes the procedure part of the same transaction as
            // the index and detail saves.
            dbcontext.Execute("GP_UPDATE_SUBCONTRACTBACK_BILLTIME", myparement, dbcontext.Transaction, null, CommandType.StoredProcedure);

            #endregion
        }

        /// <summary>
        /// 委外领料出库单索引新增
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private long BillIndexSave(DomainEntityContext<SubcontractBackBillIndex_Entity> context)
        {
            var dbcontext = context.dbContext;
            var entity = context.Entity;
            // New bills are always inserted as drafts, with BillTime set to the bill's date plus
            // the current time of day.
            entity.Draft = true;
            entity.BillTime =entity.BillDate.ToDayAppendNowTime();
            // The value Insert returns is used as the new BillNumberID, which SaveCore assigns
            // back to the entity.
            return dbcontext.Insert<SubcontractBackBillIndex_Entity>(entity, dbcontext.Transaction);
        }

        /// <summary>
        /// 委外领料出库单索引修改
        /// </summary>
        /// <param name="context"></param>
        private void BillIndexUpdate(DomainEntityContext<SubcontractBackBillIndex_Entity> context)
        {
            var dbcontext = context.dbContext;
            var entity = context.Entity;
            // Only the billTime fragment changes between calls. Every value in the statement is
            // passed as a parameter rather than concatenated.
            var sb = new StringBuilder();
            sb.AppendLine("UPDATE dbo.Bill_SubcontractIndex SET ");
            // With IsAllModify set, BillDate and BillTime are left as stored. Otherwise BillTime
            // is rebuilt from the bill's date plus the server's current time. For example, a
            // BillDate of 2020-03-05 with server time 14:22:10.123 gives 2020-03-05 14:22:10.123.
            var billTime = entity.IsAllModify ? "" : @",[BillDate] =@BillDate,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)";
            // Draft and the creation fields are not in this SET list, so an update keeps the
            // stored draft flag. IsAppended becomes 1 whenever BillDate differs from the database
            // server's current date, for example when a bill dated the previous day is saved, and
            // 0 when the dates match.
            sb.AppendLine($@"[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[OtherInOutType] =@OtherInOutType
                            ,[EID] =@EID
                            ,[CID] =@CID
                            ,[Rate] =@Rate
                            ,Tax = @Tax
                            ,[KOutID] =@KOutID
                            ,[TotalMoney] =@TotalMoney
                            ,[NTotalMoney] =@NTotalMoney
                            ,[ProcessingCosts] =@ProcessingCosts
                            ,[NProcessingCosts] =@NProcessingCosts
                            ,[OtherFee] =@OtherFee
                            ,[NOtherFee] =@NOtherFee
                            ,[TotalFee] =@TotalFee
                            ,[NTotalFee] =@NTotalFee
                            ,[TaxMoney] =@TaxMoney
                            ,[NTaxMoney] =@NTaxMoney
                            ,[TotalInMoney] =@TotalInMoney
                            ,[NTotalInMoney] =@NTotalInMoney
                            ,[IfMulAccount] =@IfMulAccount
                            ,[AID] =@AID
                            ,[PreferenceMoney] =@PreferenceMoney
                            ,[NPreferenceMoney] =@NPreferenceMoney
                            ,[DealBID] =@DealBID
                            ,[BID] =@BID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[TotalQty] =@TotalQty
                            ,[IfAudit]=@IfAudit
                            {billTime}
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[IsAppended] =case when cast(@BillDate AS date)<> CAST(getdate() AS date) THEN 1 ELSE 0 END
                            ,[DID] =@DID 
                            ,AlertDay=@AlertDay
                            ,ModifyProductionMaterialQty = @ModifyProductionMaterialQty");
            // Execute's return value is not checked, so an ID and type pair that matches no row
            // changes nothing and raises no error here.
            sb.AppendLine("WHERE BillnumberID=@billnumberid AND BILLTYPE=@BILLTYPE");
            var myarra = new SqlDbParameters();
            myarra.Add("@billnumberid", entity.BillNumberID);
            myarra.Add("@BILLTYPE", entity.BillType);
            myarra.Add("@BillDate", entity.BillDate);
            myarra.Add("@BillCode", entity.BillCode);
            myarra.Add("@SID", entity.SID);
            myarra.Add("@OtherInOutType", entity.OtherInOutType);
            myarra.Add("@KOutID", entity.KOutID);
            myarra.Add("@EID", entity.EID);
            myarra.Add("@CID", entity.CID);
            // The rate goes through ToExchangeRate, the tax through ToTax and every money field
            // through ToTotal before it is stored. IDs, flags, text and TotalQty are passed
            // unchanged.
            myarra.Add("@Rate", entity.Rate.ToExchangeRate());
            myarra.Add("@Tax", entity.Tax.ToTax());
            myarra.Add("@TotalMoney", entity.TotalMoney.ToTotal());
            myarra.Add("@NTotalMoney", entity.NTotalMoney.ToTotal());
            myarra.Add("@ProcessingCosts", entity.ProcessingCosts.ToTotal());
            myarra.Add("@NProcessingCosts", entity.NProcessingCosts.ToTotal());
            myarra.Add("@OtherFee", entity.OtherFee.ToTotal());
            myarra.Add("@NOtherFee", entity.NOtherFee.ToTotal());
            myarra.Add("@TotalFee", entity.TotalFee.ToTotal());
            myarra.Add("@NTotalFee", entity.NTotalFee.ToTotal());
            myarra.Add("@TaxMoney", entity.TaxMoney.ToTotal());
            myarra.Add("@NTaxMoney", entity.NTaxMoney.ToTotal());
            myarra.Add("@TotalInMoney", entity.TotalInMoney.ToTotal());
            myarra.Add("@NTotalInMoney", entity.NTotalInMoney.ToTotal());
            myarra.Add("@IfMulAccount", entity.IfMulAccount);
            myarra.Add("@AID", entity.AID);
            myarra.Add("@PreferenceMoney", entity.PreferenceMoney.ToTotal());
            myarra.Add("@NPreferenceMoney", entity.NPreferenceMoney.ToTotal());
            myarra.Add("@DealBID", entity.DealBID);
            myarra.Add("@BID", entity.BID);
            myarra.Add("@Explain", entity.Explain);
            myarra.Add("@Comment", entity.Comment);
            myarra.Add("@TotalQty", entity.TotalQty);
            myarra.Add("@IfAudit", entity.IfAudit);
            myarra.Add("@AlertDay", entity.AlertDay);
            // The reviser always comes from the session user and the update time from the server
            // clock, not from the incoming entity.
            myarra.Add("@Reviser", session.UserId);
            // LastUpdateTime uses the application server clock, while the BillTime and IsAppended
            // expressions above use the database server clock.
            myarra.Add("@LastUpdateTime", DateTime.Now);
            myarra.Add("@DID", entity.DID);
            myarra.Add("@ModifyProductionMaterialQty", entity.ModifyProductionMaterialQty);
            // The statement runs on the context's transaction, so it commits or rolls back
            // together with the product, material and bill time steps in SaveCore.
            dbcontext.Execute(sb.ToString(), myarra, dbcontext.Transaction);
        }

        /// <summary>
        /// 检查单据
        /// </summary>
        /// <param name="context"></param>
        private void CheckBillIndex(DomainEntityContext<SubcontractBackBillIndex_Entity> context)
        {
            var dbcontext = context.dbContext;
            var entity = context.Entity;

            // The licence, token and account checks run in this order, and the first one that
            // fails stops the save with its own message.
            var validateDogInfoResult = dog.ValidateDogInfo(dbcontext);
            // ThrowError raises when its condition is true. Any code other than the exact,
            // case-sensitive string "SUCCESS" stops the save and shows the message returned by the
            // dog service.
            BillHandleResultException.ThrowError(validateDogInfoResult.Code != "SUCCESS", validateDogInfoResult.Msg);


            var validateTokenResult = dog.ValidateToken(dbcontext);
            BillHandleResultException.ThrowError(validateTokenResult.Code != "SUCCESS", validateTokenResult.Msg);

            // The account check is given the master database name from ConnectionUtils as well as
            // the current context.
            var validateAccoutResult = dog.ValidateAccount(dbcontext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(validateAccoutResult.Code != "SUCCESS", validateAccoutResult.Msg);


            // The payment limits below apply only when the PaymentSreceived setting is not 1.
            if (UserConfigSetting.PaymentSreceived != 1)
            {
                // For a positive or zero bill, payment plus discount may not exceed the bill
                // amount. For example, NTotalMoney 100, NTotalInMoney 80 and NPreferenceMoney 30
                // gives 100 - 80 - 30 = -10, which is rejected.
                if (entity.NTotalMoney >= 0)
                {
                    // A zero or positive bill with a negative received amount is rejected before
                    // the balance check. For example, NTotalMoney 100 with NTotalInMoney -5 fails
                    // here.
                    BillHandleResultException.ThrowError(entity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                    if (entity.NTotalMoney - entity.NTotalInMoney - entity.NPreferenceMoney < 0)
                    {
                        // This overload raises without a condition, because the enclosing if has
                        // already found the limit broken.
                        BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                        return;
                    }
                }
                else
                {
                    // For a negative bill the signs flip. For example, NTotalMoney -100,
                    // NTotalInMoney -80 and NPreferenceMoney -30 give -100 + 80 + 30 = 10, which
                    // is above 0 and rejected. A positive NTotalInMoney on a negative bill is
                    // rejected first.
                    BillHandleResultException.ThrowError(entity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                    if (entity.NTotalMoney - entity.NTotalInMoney - entity.NPreferenceMoney > 0)
                    {
                        BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 检查单据明细
        /// </summary>
        /// <param name="context"></param>
        private void CheckBillDetails(DomainEntityContext<SubcontractBackBillIndex_Entity> context)
        {

        }

        #endregion

        /// <summary>
        ///  委外领料出库单载入委外接收单
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberIDs"></param>
        /// <param name="DetailIDs"></param>
        /// <returns></returns>
        public SubcontractBackBillIndex_LoadBillDto LoadReceiveBill(DomainEntityContext context, string BillNumberIDs, string DetailIDs)
        {
            // This empty DTO is replaced by the query result below, so a missing header is
            // detected through the null check rather than through this instance.
            var result = new SubcontractBackBillIndex_LoadBillDto();
            var dbcontext = context.dbContext;
            var sqlPara = new SqlDbParameters();
            // The header is read with the receive bill type, not with the back bill's own type.
            sqlPara.Add("@billtype", BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);
            // Only the first ID in the comma-separated list supplies the header fields. The
            // procedures below receive the full ID and detail lists.
            sqlPara.Add("@billnumberid", BillNumberIDs.Split(',')[0]);
            // The receive bill's kinid is returned as koutid, so the stock the goods came into
            // becomes the back bill's outgoing stock. LEFT JOINs keep the header row when an
            // employee, department, unit, stock or currency is missing, leaving that name null.
            // FirstOrDefault yields null when no row matches.
            result = dbcontext.Query<SubcontractBackBillIndex_LoadBillDto>(@"
                                                SELECT	idx.DealBID
		                                                ,db.FullName AS dealbname
		                                                ,idx.bid
		                                                ,b.FullName AS bfullname
		                                                ,idx.kinid AS koutid
		                                                ,stock.FullName AS koutfullname
		                                                ,idx.BillType
		                                                ,idx.Rate
		                                                ,cry.FullName AS cfullname
                                                        ,idx.CID
                                                        ,idx.EID
                                                        ,e.FullName AS efullname
                                                        ,idx.DID
                                                        ,d.fullname AS dfullname
                                                        ,idx.billnumberid
                                                        ,idx.ModifyProductionMaterialQty
                                                FROM dbo.Bill_SubcontractIndex idx
                                                LEFT JOIN dbo.Bas_Employee e ON idx.EID=e.EID
                                                LEFT JOIN dbo.Bas_Department d ON idx.DID=d.DID
                                                LEFT JOIN dbo.Bas_BType  b ON b.BID=idx.BID
                                                LEFT JOIN dbo.Bas_BType  db ON db.BID=idx.DealBID
                                                LEFT JOIN dbo.Bas_Stock stock ON idx.kinid=stock.KID
                                                LEFT JOIN dbo.Ac_Currency cry ON cry.CID=idx.CID
                                                WHERE idx.BillType= @billtype AND idx.BillNumberId= @billnumberid     ", sqlPara).FirstOrDefault();
            if (result == null)
            {
                // If the first receipt ID does not match a receive bill row, loading stops
                // before any detail query runs.
                throw new FatalException("单据不存在！");
            }

            // The full comma-separated ID and detail strings are passed unchanged. The procedures
            // decide how to split and match them.
            var sqlPara2 = new SqlDbParameters();
            sqlPara2.Add("@BillNumberIDs", BillNumberIDs);
            sqlPara2.Add("@DetailIDs", DetailIDs);

            // Products and materials are loaded with the same parameters, so both lists cover the
            // same receipts and details.
            var ds2 = dbcontext.Query<SubcontractBackBill_Product_LoadBillDto>("Gp_LoadUpBill_Product_ReceiveBillDetail", sqlPara2, dbcontext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            // Products go into Products and materials into Details. Both lists are materialised
            // with ToList while the transaction is open.
            result.Products = ds2;
            var ds3 = dbcontext.Query<SubcontractBackBill_Material_LoadBillDto>("Gp_LoadUpBill_Material_ReceiveBillDetail", sqlPara2, dbcontext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            result.Details = ds3;
            return result;
        }
       

        /// <summary>
        /// 委外领料出库单审核前检查
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        public void Post_Before_Check(IDbContext db, PassBillIndexEntity entity)
        {
            // Unlike the second check, this shared subcontract procedure is also told the receive
            // bill table name through @strDetailTableName.
            var myarray = new SqlDbParameters();
            myarray.Add("@intBillNumberID", entity.BillNumberID);
            myarray.Add("@intBillType", entity.BillType);
            myarray.Add("@strDetailTableName", "Bill_SubcontractReceiveBill");
            // The output parameters start as 0 and an empty string, and the procedure is expected
            // to set them. They are read back only after Execute returns.
            myarray.AddOutParams("@intReturn", 0, DbType.Int32);
            myarray.AddOutParams("@strMsg", "", DbType.String);
            // A non-zero @intReturn from the procedure is raised as a PromptException with the
            // procedure's message.
            db.Execute("GP_Post_Before_CheckSubcontract", myarray, db.Transaction, null, CommandType.StoredProcedure);
            var result = myarray.Get<int>("@intReturn");
            string msg = myarray.Get<string>("@strMsg");
            if (result != 0)
            {
                // PromptException carries both the numeric return code and the procedure's
                // message, so callers can tell which rule failed.
                throw new PromptException(result, msg);
            }

            // The back-bill check runs only after the shared subcontract check has returned 0.
            GP_Post_Before_CheckSubcontractBack(db, entity);
        }

        /// <summary>
        ///委外领料出库单审核前检查
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        private void GP_Post_Before_CheckSubcontractBack(IDbContext db, PassBillIndexEntity entity)
        {
            // This follows the same output-parameter pattern as Post_Before_Check, without the
            // table name parameter. It is reached only through Post_Before_Check, after the first
            // procedure has passed.
            var myarray = new SqlDbParameters();
            myarray.Add("@intBillNumberID", entity.BillNumberID);
            myarray.Add("@intBillType", entity.BillType);
            myarray.AddOutParams("@intReturn", 0, DbType.Int32);
            myarray.AddOutParams("@strMsg", "", DbType.String);
            db.Execute("GP_Post_Before_CheckSubcontractBack", myarray, db.Transaction, null, CommandType.StoredProcedure);
            var result = myarray.Get<int>("@intReturn");
            string msg = myarray.Get<string>("@strMsg");
            if (result != 0)
            {
                throw new PromptException(result, msg);
            }
        }

        /// <summary>
        /// 委外领料出库单审核 
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        public void Pass_UpdateSubcontractReceiveBill(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // The procedure gets the bill's ID and type and reports success as @intReturn 0. Any
            // other value is raised with @strMsg.
            var myarray = new SqlDbParameters();
            myarray.Add("@intBillNumberID", entity.BillNumberID);
            myarray.Add("@intBillType", entity.BillType);
            myarray.AddOutParams("@intReturn", 0, DbType.Int32);
            myarray.AddOutParams("@strMsg", "", DbType.String);
            // A non-zero return stops the approval with the procedure's message. Because this runs
            // on the caller's transaction, the caller decides whether to roll back.
            dbContext.Execute("GP_Post_UpdateSubcontractReceiveBill", myarray, dbContext.Transaction, null, CommandType.StoredProcedure);
            var result = myarray.Get<int>("@intReturn");
            string msg = myarray.Get<string>("@strMsg");
            if (result != 0)
            {
                throw new PromptException(result, msg);
            }
        }

        /// <summary>
        /// 记录从任务单发起完工验收退货
        /// </summary>
        /// <param name="db"></param>
        /// <param name="input"></param>
        public void WriteMainTaskHandle(IDbContext db, PassBillIndexEntity input)
        {
            // The batch holds two UPDATE statements, and both add quantities rather than set them,
            // so each call adds this bill's returns again. Each back product line is matched to
            // its receive product line and grouped by that line's task bill line. The FinishType
            // on the receive line picks the column: 0 goes to BackQP, 1 to BackDP and 2 to
            // BackTrash, and other values add 0. The first statement regroups the task lines by
            // their FromBill fields and adds the sums to the initial task line they came from. The
            // second adds the same sums to the directly linked task line. For example, a back line
            // with Qty 5 against a receive line with FinishType 1 adds 5 to BackDPQty on both
            // lines.
            var sql = "";
            var dynamicParameters = new SqlDbParameters();
            //退货单->完工验收单->任务单->初始任务单
            sql +=
@"--退货单->完工验收单->任务单->初始任务单
                      Update A Set 
                      BackQPQty=BackQPQty+b.QPQty,BackQPFloatQty=BackQPFloatQty+b.QPFloatQty,
                      BackDPQty=BackDPQty+b.DPQty,BackDPFloatQty=BackDPFloatQty+b.DPFloatQty,
                      BackTrashQty=BackTrashQty+b.TrashQty,BackTrashFloatQty=BackTrashFloatQty+b.TrashFloatQty
                      from Bill_SubcontractTaskBill_Product A 
                      inner join (
                      select a.FromBillNumberId,a.FromBillType,a.FromBillID,
                      Sum(b.QPQty) QPQty,Sum(b.QPFloatQty) QPFloatQty,Sum(b.DPQty) DPQty,Sum(b.DPFloatQty) DPFloatQty,Sum(b.TrashQty) TrashQty,Sum(b.TrashFloatQty) TrashFloatQty from Bill_SubcontractTaskBill_Product a 
                      inner join (select b.TaskBillNumberID,b.TaskBillType,b.TaskBillID,
                      Sum(case when b.FinishType=0 then a.Qty else 0 end) QPQty,
                      Sum(case when b.FinishType=0 then a.FloatQty else 0 end) QPFloatQty,
                      Sum(case when b.FinishType=1 then a.Qty else 0 end) DPQty,
                      Sum(case when b.FinishType=1 then a.FloatQty else 0 end) DPFloatQty,
                      Sum(case when b.FinishType=2 then a.Qty else 0 end) TrashQty,
                      Sum(case when b.FinishType=2 then a.FloatQty else 0 end) TrashFloatQty from Bill_SubcontractBackBill_Product a
                      inner join Bill_SubcontractReceiveBill_Product b on a.ReceiveBillNumberID=b.BillNumberId and a.ReceiveBillType=b.BillType and a.ReceiveBillID=b.ID
                      where a.BillNumberId=@billnumberid and a.BillType=@billtype
                      Group by b.TaskBillNumberID,b.TaskBillType,b.TaskBillID) b on a.BillNumberID=b.TaskBillNumberID and a.BillType=b.TaskBillType and a.ID=b.TaskBillID
                      Group by a.FromBillNumberId,a.FromBillType,a.FromBillID) B on a.BillNumberID=b.FromBillNumberId and a.BillType=b.FromBillType and a.ID=b.FromBillID;


                      --退货单->完工验收单->初始任务单
                      Update A Set 
                      BackQPQty=BackQPQty+b.QPQty,BackQPFloatQty=BackQPFloatQty+b.QPFloatQty,
                      BackDPQty=BackDPQty+b.DPQty,BackDPFloatQty=BackDPFloatQty+b.DPFloatQty,
                      BackTrashQty=BackTrashQty+b.TrashQty,BackTrashFloatQty=BackTrashFloatQty+b.TrashFloatQty
                      from Bill_SubcontractTaskBill_Product a 
                      inner join (select b.TaskBillNumberID,b.TaskBillType,b.TaskBillID,
                      Sum(case when b.FinishType=0 then a.Qty else 0 end) QPQty,
                      Sum(case when b.FinishType=0 then a.FloatQty else 0 end) QPFloatQty,
                      Sum(case when b.FinishType=1 then a.Qty else 0 end) DPQty,
                      Sum(case when b.FinishType=1 then a.FloatQty else 0 end) DPFloatQty,
                      Sum(case when b.FinishType=2 then a.Qty else 0 end) TrashQty,
                      Sum(case when b.FinishType=2 then a.FloatQty else 0 end) TrashFloatQty from Bill_SubcontractBackBill_Product a
                      inner join Bill_SubcontractReceiveBill_Product b on a.ReceiveBillNumberID=b.BillNumberId and a.ReceiveBillType=b.BillType and a.ReceiveBillID=b.ID
                      where a.BillNumberId=@billnumberid and a.BillType=@billtype
                      Group by b.TaskBillNumberID,b.TaskBillType,b.TaskBillID) b on a.BillNumberID=b.TaskBillNumberID and a.BillType=b.TaskBillType and a.ID=b.TaskBillID;";
            // Both statements filter the back bill products with these same two parameters, so
            // they work on one bill's lines.
            dynamicParameters.Add("@billnumberid", input.BillNumberID);
            dynamicParameters.Add("@billtype", input.BillType);
            // The batch runs on the caller's transaction, so a failure or rollback there also
            // undoes both quantity updates.
            db.Execute(sql, dynamicParameters, db.Transaction);
        }


    }
}
