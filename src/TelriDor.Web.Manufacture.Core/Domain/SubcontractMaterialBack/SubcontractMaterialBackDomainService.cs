/*
 * Loads subcontract task-bill data into a return bill, saves the return bill, and runs the
 * stored-procedure checks required before posting. Save works in a fixed order: account activation
 * check, dog, token and account validation, then task-bill reference checks on every product and
 * material line. After that, SaveCore inserts or updates the header, and the product and material
 * services write the lines. The line services stamp each line with the header's BillNumberID, so
 * the header must be saved first. All database work goes through the context's dbContext and its
 * current transaction.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Domain;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterialBack;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterialBack
{
    public class SubcontractMaterialBackDomainService : BillBaseDominService, ISubcontractMaterialBackDomainService, ISaveBillDomainProvider<SubcontractMaterialBackBillIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// Both line services are created here rather than injected. Neither holds any fields, so
        /// one instance can serve every save.
        /// </summary>
        private readonly SubcontractMaterialBackProductDomainService productDomain;
        private readonly SubcontractMaterialMaterialBackDomainService materialDomain;
        /// <summary>
        /// Supplies the TenantId used by the account activation check in Save.
        /// </summary>
        private readonly ITelriDorSession session;

        public SubcontractMaterialBackDomainService(ITelriDorSession session, IDogsAppService dog) : base(dog)
        {
            this.session = session;
            this.materialDomain = new SubcontractMaterialMaterialBackDomainService();
            this.productDomain = new SubcontractMaterialBackProductDomainService();
        }

        /// <summary>
        /// BillNumberID may be a comma-separated list, but only its first entry is used to read the
        /// subcontract order header with employee and department names. The full string is passed
        /// to the product procedure. When the first entry is blank, the header query is skipped,
        /// and the returned DTO has only its Products and Details filled.
        /// </summary>
        public SubcontractMaterialBackBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, int BillType, string DetailIDs)
        {
            var BillInfo = new SubcontractMaterialBackBillIndex_LoadBillDto();
            if (BillNumberID.Split(',')[0] != "")
            {
                IDbContext db = context.dbContext;
            SqlDbParameters result = new SqlDbParameters();
                result.Add("@billtype", (int)TelriDor.Web.Models.BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
                result.Add("@billnumberid", BillNumberID.Split(',')[0]);

                BillInfo = db.Query<SubcontractMaterialBackBillIndex_LoadBillDto>(@"SELECT idx.EID,
                                       e.FullName AS efullname,
                                       idx.DID,d.FullName AS dfullname,
                                       idx.BillNumberID,
                                       idx.BillType 
                                       FROM dbo.Bill_SubcontractOrderIndex idx
                                       LEFT JOIN dbo.Bas_Employee e ON e.EID = idx.EID
                                       LEFT JOIN dbo.Bas_Department d ON d.DID = idx.DID
                                       WHERE idx.BillNumberID=@billnumberid AND idx.BillType=@billtype", result, db.Transaction).FirstOrDefault();

                // A non-blank number that matches no order header of the task bill type stops the
                // load with a MessageException.
                if (BillInfo == null)
                {
                    throw new MessageException("单据不存在");
                }
            }

            IDbContext db2 = context.dbContext;
            var dbParameters = new SqlDbParameters();
            dbParameters.Add("@BillNumberID", BillNumberID);
            dbParameters.Add("@BillType", BillType);
            dbParameters.Add("@DetailID", DetailIDs);
            var Products = db2.Query<SubcontractMaterialBackBill_Product_LoadBillDto>("Web_LoadBill_Product_SubcontractTaskBillDetail", dbParameters, db2.Transaction, commandType: CommandType.StoredProcedure).ToList();
            BillInfo.Products = Products;

            // This procedure receives DetailIDs as its BillNumberID argument and a fixed bill type
            // of 803, not the caller's BillNumberID and BillType.
            var Details = db2.Query<SubcontractMaterialBackBill_Material_LoadBillDto>("Web_LoadBill_Material_SubcontractTaskBillDetail", new { BillNumberID = DetailIDs, BillType = 803 }, db2.Transaction, commandType: CommandType.StoredProcedure).ToList();
            BillInfo.Details = Details;

            return BillInfo;
        }


        /// <summary>
        /// Throws NullReferenceException when the context has no db or no entity. Every check runs
        /// before SaveCore, so a failing check throws before any line is written. The result
        /// carries instance.BillNumberID, which for a new bill is the identity assigned during
        /// SaveCore, and a message containing the BillCode.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<SubcontractMaterialBackBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var instance = context.Entity;

            if (db == null || instance == null)
                throw new NullReferenceException("Save");

            //账户开户状态检查
            var accountValidator = new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(context.dbContext);
            accountValidator.CheckAccountActived(this.session.TenantId);

            //1、单据主表检查
            this.CheckBillIndex(context);

            //2、单据明细检查
            this.CheckBillDetails(context);

            //3、单据保存
            this.SaveCore(context);

            //5、返回单据编码
            var result1 = string.Format("编号为：{0}的单据保存成功！", instance.BillCode);
            var result = new BillHandleResult()
            {
                BillNumberid = instance.BillNumberID,
                Type = MsgType.WithOk,
                Message = result1,
                State = BillHandleState.Success
            };

            return result;
        }


        /// <summary>
        /// Runs three dog validations in turn. Any result whose Code is not SUCCESS is passed to
        /// ThrowError with its Msg, so later validations are reached only after the earlier ones
        /// succeed. The entity itself is not examined.
        /// </summary>
        private void CheckBillIndex(DomainEntityContext<SubcontractMaterialBackBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var inst = context.Entity;


            var err = this.dog.ValidateDogInfo(db);
            BillHandleResultException.ThrowError(err.Code != "SUCCESS", err.Msg);

            err = this.dog.ValidateToken(db);
            BillHandleResultException.ThrowError(err.Code != "SUCCESS", err.Msg);

            err = this.dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(err.Code != "SUCCESS", err.Msg);
        }


        /// <summary>
        /// Products and Details must both be non-null, or the foreach loops throw
        /// NullReferenceException. A product line with TaskBillType &gt; 0 always has its task
        /// header checked, and its task line is checked only when TaskBillID &gt; 0 as well. A
        /// material line is checked only at line level, and only when both values are positive.
        /// Lines with no task reference pass unchecked.
        /// </summary>
        private void CheckBillDetails(DomainEntityContext<SubcontractMaterialBackBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var inst = context.Entity;
            var validator = new CommonDomainValidator(context.dbContext);

            foreach (var item in inst.Products)
            {
                if (item.TaskBillType > 0)
                {
                    validator.CheckTaskBillIndex(item.TaskBillType, item.TaskBillNumberID);
                    if (item.TaskBillID > 0)
                    {
                        validator.CheckTaskBillProduct(item.TaskBillType, item.TaskBillNumberID, item.TaskBillID, item.__RowIndex);
                    }
                }
            }
            foreach (var item in inst.Details)
            {
                if (item.TaskBillType > 0 && item.TaskBillID > 0)
                {
                    validator.CheckTaskBillMaterial(item.TaskBillType, item.TaskBillNumberID, item.TaskBillID, item.__RowIndex);
                }
            }
        }

        /// <summary>
        /// A BillNumberID of zero or less takes the insert path: Draft is set to true, and the new
        /// identity is written back onto the entity. That write-back must happen before the line
        /// services run, because they copy inst.BillNumberID into every line. Any positive id takes
        /// the update path instead.
        /// </summary>
        private void SaveCore(DomainEntityContext<SubcontractMaterialBackBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var inst = context.Entity;

            //单据主表
            if (inst.BillNumberID <= 0)
            {
                inst.Draft = true;
                inst.BillNumberID = this.BillIndexSave(context);
            }
            else
            {
                this.BillIndexUpdate(context);
            }

            // Products are saved before materials. Both calls use the same entity and transaction,
            // so a throw in either leaves the transaction to the caller.
            this.productDomain.Save(context);
            this.materialDomain.Save(context);
        }

        /// <summary>
        /// Forces ImportType back to -999 whatever the caller set. BillTime is derived from
        /// BillDate by ToDayAppendNowTime. The value returned by db.Insert becomes the bill's
        /// BillNumberID.
        /// </summary>
        private long BillIndexSave(DomainEntityContext<SubcontractMaterialBackBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var inst = context.Entity;

            inst.ImportType = -999;
            inst.BillTime = DateTimeExtensions.ToDayAppendNowTime(inst.BillDate);
            return db.Insert(inst, db.Transaction);
        }

        /// <summary>
        /// Rewrites only the listed header columns. Draft, Maker, ImportType, Poster, CheckTime,
        /// Posttime and RedWord are not touched. The row is matched on both BillNumberID and
        /// BillType.
        /// </summary>
        private void BillIndexUpdate(DomainEntityContext<SubcontractMaterialBackBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var inst = context.Entity;

            var sb = new StringBuilder();
            sb.AppendLine("UPDATE dbo.Bill_SubcontractIndex SET ");
            // BillTime is rebuilt in SQL from the date part of @BillDate (style 23, yyyy-mm-dd)
            // and the server's current time of day from getdate() (style 14), so any time portion
            // of BillDate is discarded.
            sb.AppendLine(@"[BillDate] =@BillDate
                            ,[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[OtherInOutType] =@OtherInOutType
                            ,[EID] =@EID
                            ,[KInID] =@KInID
                            ,[TotalMoney] =@TotalMoney
                            ,[NTotalMoney] =@NTotalMoney
                            ,[DealBID] =@DealBID
                            ,[BID] =@BID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[TotalQty] =@TotalQty
                            ,[IfGetLastMatr] = @IfGetLastMatr
                            ,[IfAudit]=@IfAudit
                            ,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[DID] =@DID ");

            sb.AppendLine("WHERE BillnumberID=@billnumberid AND BillType=@billtype");

            var dbparams = new SqlDbParameters();
            dbparams.Add("@billnumberid", inst.BillNumberID);
            dbparams.Add("@billtype", inst.BillType);

            dbparams.Add("@BillDate", inst.BillDate);
            dbparams.Add("@BillCode", inst.BillCode);
            dbparams.Add("@IfGetLastMatr", inst.IfGetLastMatr);
            dbparams.Add("@SID", inst.SID);
            dbparams.Add("@OtherInOutType", inst.OtherInOutType);
            dbparams.Add("@KInID", inst.KInID);
            dbparams.Add("@EID", inst.EID);
            dbparams.Add("@TotalMoney", inst.TotalMoney.ToTotal());
            dbparams.Add("@NTotalMoney", inst.NTotalMoney.ToTotal());

            dbparams.Add("@DealBID", inst.DealBID);
            dbparams.Add("@BID", inst.BID);
            dbparams.Add("@Explain", inst.Explain);
            dbparams.Add("@Comment", inst.Comment);
            dbparams.Add("@TotalQty", inst.TotalQty.ToQty());
            dbparams.Add("@IfAudit", inst.IfAudit);
            // The reviser comes from the session's EID, not from the entity, and LastUpdateTime is
            // the application server's current time.
            dbparams.Add("@Reviser", SessionManager.EID);
            dbparams.Add("@LastUpdateTime", DateTime.Now);
            dbparams.Add("@DID", inst.DID);


            db.Execute(sb.ToString(), dbparams, db.Transaction);
        }

        public void Post_Before_Check(IDbContext db, PassBillIndexEntity entity)
        {
            SqlDbParameters dynParam = new SqlDbParameters();
            dynParam.Add("@intBillNumberID", entity.BillNumberID);
            dynParam.Add("@intBillType", entity.BillType);
            dynParam.Add("@strDetailTableName", "Bill_SubcontractMaterialBackBill");
            dynParam.AddOutParams("@intReturn", 0, DbType.Int32);
            dynParam.AddOutParams("@strMsg", "", DbType.String);
            db.Execute("GP_Post_Before_CheckSubcontract", dynParam, db.Transaction, null, CommandType.StoredProcedure);

            // The output parameters can be read only after Execute has run the procedure.
            int result = dynParam.Get<int>("@intReturn");
            string msg = dynParam.Get<string>("@strMsg");

            if (result != 0)
            {
                throw new PromptException(result, msg);
            }
            Post_Before_CheckSubcontractMaterialBack(db, entity);
        }


        /// <summary>
        /// Follows the same output-parameter contract as the general check, but sends no detail
        /// table name.
        /// </summary>
        private void Post_Before_CheckSubcontractMaterialBack(IDbContext db, PassBillIndexEntity entity)
        {
            SqlDbParameters dynParam = new SqlDbParameters();
            dynParam.Add("@intBillNumberID", entity.BillNumberID);
            dynParam.Add("@intBillType", entity.BillType);
            dynParam.AddOutParams("@intReturn", 0, DbType.Int32);
            dynParam.AddOutParams("@strMsg", "", DbType.String);
            db.Execute("GP_Post_Before_CheckSubcontractMaterialBack", dynParam, db.Transaction, null, CommandType.StoredProcedure);

            int result = dynParam.Get<int>("@intReturn");
            string msg = dynParam.Get<string>("@strMsg");

            if (result != 0)
            {
                throw new PromptException(result, msg);
            }
        }
    }

}
