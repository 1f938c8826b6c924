/*
 * Validates subcontract fee bills, saves them, and posts or updates them through stored
 * procedures. Save checks that the tenant account is active, runs the header checks (validation
 * service results and the received/paid amount limits), then SaveCore. SaveCore either inserts a
 * new header or updates an existing one with hand-written SQL, then sends all detail rows to a
 * stored procedure as one table-valued parameter. Post and UpdateAllShared are separate public
 * entry points that each call one procedure and turn a nonzero return code into a state error
 * carrying the procedure's message. All database work runs on context.dbContext and its current
 * transaction, so the caller owns commit and rollback.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using System;
using System.Text;
using Galbenia.Dependency;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractFee
{
    /// <summary>
    /// The dog validation service is passed to the base class and used below as this.dog. The
    /// session supplies the tenant ID for the account check and the user ID for Reviser and Poster.
    /// </summary>
    public class SubcontractFeeDoMainService : BillBaseDominService, ISubcontractFeeDoMainService, IPerThreadDependency
    {
        private readonly ITelriDorSession session;

        public SubcontractFeeDoMainService(ITelriDorSession session, IDogsAppService dog) : base(dog)
        {
            this.session = session;
        }

        /// <summary>
        /// 单据主表检查
        /// </summary>
        /// <param name="context"></param>
        private void CheckBillIndex(DomainEntityContext<Bill_SubcontractFeeBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            // The three validations run in this order. Each must return Code "SUCCESS", or
            // ThrowError aborts with its Msg, so a failed check stops the ones after it.
            var result = this.dog.ValidateDogInfo(db);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
            result = this.dog.ValidateToken(db);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
            result = this.dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(result.Code != "SUCCESS", result.Msg);
            #region 校验收付款
            // When the setting equals 1, the whole received/paid amount block is skipped. A
            // NTotalMoney of exactly zero takes the positive branch.
            if (UserConfigSetting.PaymentSreceived != 1)//是否控制单据上的收/付款，默认为0  如果为1则不控制单据上的收付款。
            {
                //收付款控制
                if (entity.NTotalMoney >= 0)
                {
                    //加强安全性验证，对于收付款的控制验证（防止通过第三方程序越过软件验证保存数据）
                    BillHandleResultException.ThrowError(entity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                    // Preference money counts toward the settled amount. Example: NTotalMoney 100,
                    // NTotalInMoney 90 and NPreferenceMoney 10 give 0, which passes; raising
                    // NTotalInMoney to 95 gives -5, which throws.
                    if ((entity.NTotalMoney - entity.NTotalInMoney - entity.NPreferenceMoney) < 0) //以防意外剩下的优惠金额等于0.01  负数正常
                    {
                        BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                    }
                }
                else
                {
                    //加强安全性验证，对于收付款的控制验证（防止通过第三方程序越过软件验证保存数据）
                    BillHandleResultException.ThrowError(entity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");

                    // Mirror of the positive case. Example: NTotalMoney -100, NTotalInMoney -90
                    // and NPreferenceMoney -10 give 0, which passes; a preference of -15 gives 5,
                    // which is above zero and throws.
                    if ((entity.NTotalMoney - entity.NTotalInMoney - entity.NPreferenceMoney) > 0) //以防意外剩下的优惠金额等于-0.01  正数正常
                    {
                        BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 单据明细检查
        /// </summary>
        /// <param name="context"></param>
        private void CheckBillDetails(DomainEntityContext<Bill_SubcontractFeeBillIndex_Entity> context)
        {
        }

        /// <summary>
        /// Entry point for saving a bill. Both dbContext and Entity must be set, or a
        /// NullReferenceException named after Save is thrown before any check runs.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SubcontractFeeBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            if (db == null || entity == null)
            {
                throw new NullReferenceException(nameof(Save));
            }
            var domainValidator = new CommonDomainValidator(context.dbContext);
            // The tenant account must be active before any bill-specific validation happens.
            domainValidator.CheckAccountActived(this.session.TenantId);
            CheckBillIndex(context);
            CheckBillDetails(context);//保存前单据检查
            SaveCore(context);
            // Built after SaveCore, so for a new bill the returned BillNumberid is the identity
            // assigned by the insert.
            string msg = $"编号为：{entity.BillCode}的单据保存成功！";
            BillHandleResult result = new BillHandleResult
            {
                BillNumberid = entity.BillNumberID,
                Type = MsgType.WithOk,
                Message = msg,
            };
            return result;
        }

        /// <summary>
        /// 数据库-保存核心方法
        /// </summary>
        /// <param name="context"></param>
        private void SaveCore(DomainEntityContext<Bill_SubcontractFeeBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            //草稿标记--如果是编辑，草稿取表里原来的值；如果是增加，草稿取最后单据头保存时的值
            if (entity.BillNumberID <= 0)
            {
                entity.Draft = true;
            }

            //保存或更新单据头
            if (entity.BillNumberID <= 0)
            {
                // Insert returns the new identity, which is written back onto the entity so that
                // BillDetailDTSave and the Save result use it.
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }
            // 保存 或更新明细->包含自定义表头 和自定义明细
            BillDetailDTSave(context);
        }

        /// <summary>
        /// 数据-保存单据头
        /// </summary>
        private Int64 BillIndexSave(DomainEntityContext<Bill_SubcontractFeeBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            entity.CreateDate = DateTime.Now;
            // CreateDate comes from the application clock. BillTime is derived from BillDate by
            // ToDayAppendNowTime before the row is inserted.
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            return CustomDapperExtensions.Insert(db, entity, db.Transaction);
        }

        private void BillIndexUpdate(DomainEntityContext<Bill_SubcontractFeeBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            var sb = new StringBuilder();
            sb.AppendLine(@"UPDATE Bill_SubcontractShareFeeIndex SET ");
            // When IsAllModify is true, BillDate and BillTime keep their stored values. Otherwise
            // BillDate is set, and BillTime is rebuilt in SQL from the date part of @BillDate
            // (style 23) joined to the database server's current time of day (style 14).
            string sql3 = entity.IsAllModify ? "" : ",BillDate = @BillDate,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)";
            sb.AppendLine($@"[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[BID] =@BID
                            ,[DealBID] =@DealBID
                            ,[EID] =@EID
                            ,[DID] =@DID
                            ,[CID] =@CID
                            ,[Rate] =@Rate
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment  
                            {sql3}
                            ,[Maker] =@Maker 
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime  
                            ,[AID] =@AID   
                            ,[IfMulAccount] =@IfMulAccount     
                            ,[TotalMoney] =@TotalMoney  
                            ,[NTotalMoney] =@NTotalMoney  
                            ,[TotalInMoney] =@TotalInMoney  
                            ,[NTotalInMoney] =@NTotalInMoney    
                            ,[AlertDay] =@AlertDay  
                            ,[IfAudit] = @IfAudit
                                ");
            // The row is matched on both BillNumberID and BillType. Only the columns listed above
            // change, so fields such as Draft, CreateDate and Period keep their stored values.
            sb.AppendLine("WHERE BillnumberID=@billnumberid  AND billtype=@billtype");
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@billnumberid", entity.BillNumberID);
            p.Add("@BillType", entity.BillType);
            p.Add("@BillDate", entity.BillDate);
            p.Add("@BillCode", entity.BillCode);
            p.Add("@SID", entity.SID);
            p.Add("@BID", entity.BID);
            p.Add("@DealBID", entity.DealBID);
            p.Add("@EID", entity.EID);
            p.Add("@DID", entity.DID);
            p.Add("@CID", entity.CID);
            p.Add("@Rate", entity.Rate);
            p.Add("@IfAudit", entity.IfAudit);
            p.Add("@Explain", entity.Explain);
            p.Add("@Comment", entity.Comment);
            p.Add("@Maker", entity.Maker);
            // Reviser always comes from the session user, so any Reviser on the incoming entity is
            // ignored. LastUpdateTime uses the application server's clock.
            p.Add("@Reviser", session.UserId);
            p.Add("@LastUpdateTime", DateTime.Now);
            p.Add("@AID", entity.AID);
            p.Add("@IfMulAccount", entity.IfMulAccount);
            p.Add("@TotalMoney", entity.TotalMoney);
            p.Add("@NTotalMoney", entity.NTotalMoney);
            p.Add("@TotalInMoney", entity.TotalInMoney);
            p.Add("@NTotalInMoney", entity.NTotalInMoney);
            p.Add("@AlertDay", entity.AlertDay);
            db.Execute(sb.ToString(), p, db.Transaction);
        }

        /// <summary>
        /// 数据-保存单据明细
        /// </summary>
        private void BillDetailDTSave(DomainEntityContext<Bill_SubcontractFeeBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            var detailList = entity.Details;
            var p000 = new SqlDbParameters();
            //网页传过来放到表身上
            p000.Add("@billNumberID", entity.BillNumberID);
            p000.Add("@billType", entity.BillType);
            //关键参数:dbo.TB_Bill_SubcontractFeeBill是sql中对应的表类型名
            p000.Add("@details", detailList.ToDataTable(), "dbo.TB_Bill_SubcontractFeeBill");
            // The procedure receives the bill ID and type with every detail row, so adding or
            // replacing detail lines happens there, inside the caller's transaction.
            db.Execute("GP_Save_SubcontractFeeBill", p000, db.Transaction, null, System.Data.CommandType.StoredProcedure);
        }

        #region 过账保存

        /// <summary>
        /// 过账（商品、材料都通用）
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        public void Post(IDbContext db, Bill_SubcontractFeeBillIndex_Entity entity)
        {
            // Posting sends the header values to a single procedure. Poster is the current session
            // user, and the decimal amounts go through AddDecimal.
            var p2 = new SqlDbParameters();
            //网页传过来放到表身上
            p2.Add("@Poster", session.UserId);

            p2.Add("@intBillNumberID", entity.BillNumberID);
            p2.Add("@intBillType", entity.BillType);
            p2.Add("@datBillDate", entity.BillDate);
            p2.Add("@intBID", entity.BID);
            p2.Add("@intSID", entity.SID);
            p2.Add("@intEID", entity.EID);
            p2.Add("@intDID", entity.DID);
            p2.Add("@intCID", entity.CID);
            p2.Add("@intAID", entity.AID);
            p2.Add("@intIfMulAccount", entity.IfMulAccount);//是否多账款 
            p2.Add("@intPeriod", entity.Period);
            p2.AddDecimal("@decTotalMoney", entity.TotalMoney);
            p2.AddDecimal("@decTotalInMoney", entity.TotalInMoney);
            p2.AddDecimal("@decNTotalMoney", entity.NTotalMoney);
            p2.AddDecimal("@decNTotalInMoney", entity.NTotalInMoney);
            p2.Add("@intRedWord", entity.RedWord);
            // Charge-off BID and charge-off type are always sent as 0 from this path.
            p2.Add("@intChargeOffBID", 0);
            p2.Add("@intChargeOffType", 0);

            // Output parameters carry the result: an Int32 status and a message of up to 400
            // characters.
            p2.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            p2.AddOutParams("@strMsg", "", System.Data.DbType.String, 400);
            db.Execute("GP_Post_SubcontractFeeBill_ListTable", p2, db.Transaction, null, System.Data.CommandType.StoredProcedure);
            int intReturn = p2.Get<int>("@intReturn");
            string strMsg = p2.Get<string>("@strMsg");
            // A nonzero status is treated as failure. The procedure's message is thrown as a state
            // error, and the caller is expected to roll back the shared transaction.
            if (intReturn != 0)
            {
                //抛出信息后Caller中也会回滚-特此说明
                BillHandleResultException.ThrowStateError(strMsg);
            }
        }
        /// <summary>
        /// 更新单据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        public void UpdateAllShared(IDbContext db, PassBillIndexEntity entity)
        {
            //执行更新数据库存储过程  
            var p = new SqlDbParameters();
            // Unlike Post, Poster and PostTime come from the passed entity rather than the
            // session.
            p.Add("@Poster", entity.Poster);
            p.Add("@PostTime", entity.PostTime);
            p.Add("@BillNumberID", entity.BillNumberID);
            p.Add("@BillType", entity.BillType);
            p.Add("@IsAllModify", entity.IsAllModify); 

            p.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            // The message output here allows up to 600 characters, compared with 400 in Post.
            p.AddOutParams("@strMsg", "", System.Data.DbType.String, 600);
            db.Execute("GP_SubcontractFeeBill_Update", p, db.Transaction, null, System.Data.CommandType.StoredProcedure);
            int intReturn = p.Get<int>("@intReturn");
            string strMsg = p.Get<string>("@strMsg");
            // Same failure handling as Post: a nonzero status throws the procedure's message as a
            // state error.
            if (intReturn != 0)
            {
                //抛出信息后Caller中也会回滚-特此说明
                BillHandleResultException.ThrowStateError(strMsg);
            }
        }

        #endregion

    }
}
