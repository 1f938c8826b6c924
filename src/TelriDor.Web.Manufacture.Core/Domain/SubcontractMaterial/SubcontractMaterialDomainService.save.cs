/*
 * Saves a subcontract material bill and runs the pre-posting checks for it. Save checks that the
 * tenant account is active, runs the `dog` validations, checks each product and material line that
 * points at a task bill, and then writes the header before passing the same context to the product
 * and material savers. A new bill is inserted and gets its ID back, while an existing one is
 * updated in place by a hand-written UPDATE, so both child savers see a valid BillNumberID.
 * LoadTaskBill builds a load DTO from a task bill header and two stored procedures.
 * Post_Before_CheckSubcontract runs two stored-procedure checks in sequence, and either one raises
 * PromptException on a non-zero return code.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill;
using TelriDor.Web.Models;
using System;
using System.Linq;
using System.Text;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterial
{
    public class SubcontractMaterialDomainService : BillBaseDominService, ISubcontractMaterialDomainService, ISaveBillDomainProvider<SubcontractMaterialBillIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// The steps run in a fixed order: account check, header check, line checks, then persist.
        /// Nothing is written if any check throws. The returned BillNumberid is read after
        /// SaveCore, so for a new bill it is the ID the insert produced.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<SubcontractMaterialBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;

            // Both the database context and the bill must be present. If either is missing, a
            // NullReferenceException tagged "Save" is thrown before any check runs.
            if (db == null || entity == null)
            {
                throw new NullReferenceException("Save");
            }
            var validator = new CommonDomainValidator(context.dbContext);
            validator.CheckAccountActived(session.TenantId);
            CheckBillIndex(context);
            CheckBillDetails(context);
            SaveCore(context);
            string msg = $"编号为：{entity.BillCode}的单据保存成功！";
            return new BillHandleResult { BillNumberid = (context.Entity as SubcontractMaterialBillIndex_Entity).BillNumberID, Type = MsgType.WithOk, Message = msg, State = BillHandleState.Success };
        }

        /// <summary>
        /// 导入单据
        /// </summary>
        /// <param name="context"></param>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <param name="DetailID"></param>
        /// <returns></returns>
        public SubcontractMaterialBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, int BillType, string DetailID)
        {
            // Starts from an empty DTO so that, when no task bill header ID is given, the header
            // fields stay at their defaults and only Products and Details are filled.
            SubcontractMaterialBillIndex_LoadBillDto dto = new SubcontractMaterialBillIndex_LoadBillDto();
            var db = context.dbContext;
            // Only the first ID of a comma-separated list picks the header. For example, "15,16"
            // reads header 15, while the product procedure below still receives the full "15,16"
            // string. An empty first element skips the header query.
            if (BillNumberID.Split(',')[0] != "")
            {
                var parame = new SqlDbParameters();
                parame.Add("@billtype", (int)TelriDor.Web.Models.BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
                parame.Add("@billnumberid", BillNumberID.Split(',')[0]);
                string sql = @"SELECT idx.EID,
                                       e.FullName AS efullname,
                                       idx.DID,d.FullName AS dfullname,
                                       idx.BillNumberID,
                                       idx.BillType 
                                       FROM dbo.Bill_SubcontractOrderIndex idx
                                       LEFT JOIN dbo.Bas_Employee e ON e.EID = idx.EID
                                       LEFT JOIN dbo.Bas_Department d ON d.DID = idx.DID
                                       WHERE idx.BillNumberID=@billnumberid AND idx.BillType=@billtype";
                dto = db.Query<SubcontractMaterialBillIndex_LoadBillDto>(sql, parame, db.Transaction).FirstOrDefault();
                // If the ID matches no task bill of the subcontract task type, the load stops with
                // a message instead of returning a half-filled DTO.
                if (dto == null)
                    throw new MessageException("单据不存在");
            }

            var detailTableParme = new SqlDbParameters();
            detailTableParme.Add("@BillNumberID", BillNumberID);
            detailTableParme.Add("@BillType", BillType);
            detailTableParme.Add("@DetailID", DetailID);

            var products = db.Query<SubcontractMaterialBill_Product_LoadBillDto>(
                "Web_LoadBill_Product_SubcontractTaskBillDetail", detailTableParme,
                db.Transaction, true, null, System.Data.CommandType.StoredProcedure).ToList();
            dto.Products = products;

            // Material lines are looked up by the DetailID string passed as BillNumberID, with a
            // fixed type of 802. They do not use the BillNumberID and BillType arguments that the
            // product lookup uses.
            var forms = db.Query<SubcontractMaterialBill_Material_LoadBillDto>(
                "Web_LoadBill_Material_SubcontractTaskBillDetail", new
                {
                    BillNumberID = DetailID,
                    BillType = 802
                }, db.Transaction, true, null, System.Data.CommandType.StoredProcedure).ToList();
            dto.Details = forms;

            return dto;
        }

        /// <summary>
        /// Runs three `dog` checks in sequence against the current database. The first result whose
        /// Code is not "SUCCESS" throws with its Msg, so the later checks do not run.
        /// </summary>
        private void CheckBillIndex(DomainEntityContext<SubcontractMaterialBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            var dog = base.dog;

            //验证狗的有效日期
            ResultInfo info = dog.ValidateDogInfo(db);
            BillHandleResultException.ThrowError(info.Code != "SUCCESS", info.Msg);
            //验证狗中账套是否超期
            info = dog.ValidateToken(db);

            BillHandleResultException.ThrowError(info.Code != "SUCCESS", info.Msg);
            //验证本账套是否失效
            info = dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(info.Code != "SUCCESS", info.Msg);
        }

        #region 检查单据明细

        /// <summary>
        /// Only lines linked to a task bill (TaskBillType &gt; 0) are checked, and each line check
        /// also receives the line's __RowIndex.
        /// </summary>
        private void CheckBillDetails(DomainEntityContext<SubcontractMaterialBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;

            var validator = new CommonDomainValidator(context.dbContext);

            // Each linked product line gets a check against the task bill header, plus a line
            // check when a task line ID is also set.
            foreach (var detail in entity.Products)
            {
                if (detail.TaskBillType > 0)
                {
                    validator.CheckTaskBillIndex(detail.TaskBillType, detail.TaskBillNumberID);
                    if (detail.TaskBillID > 0)
                    {
                        validator.CheckTaskBillProduct(detail.TaskBillType, detail.TaskBillNumberID, detail.TaskBillID, detail.__RowIndex);
                    }
                }
            }

            // Material lines get no header check. They are checked only when both TaskBillType and
            // TaskBillID are positive.
            foreach (var detail in entity.Details)
            {
                if (detail.TaskBillType > 0)
                {
                    if (detail.TaskBillID > 0)
                    {
                        validator.CheckTaskBillMaterial(detail.TaskBillType, detail.TaskBillNumberID, detail.TaskBillID, detail.__RowIndex);
                    }
                }
            }
        }

        #endregion

        #region 保存单据数据

        /// <summary>
        /// The header must be written first, because a new bill's BillNumberID exists only after
        /// the insert and both child savers read it from the same entity.
        /// </summary>
        private void SaveCore(DomainEntityContext<SubcontractMaterialBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            // A BillNumberID of zero or below marks a new bill. It is saved as a draft, and the ID
            // returned by the insert is stored back on the entity.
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
        }

        private readonly SubcontractMaterialProductDomainService productDomain = new SubcontractMaterialProductDomainService();
        private readonly SubcontractMaterialMaterialDomainService materialDomain = new SubcontractMaterialMaterialDomainService();
        private readonly ITelriDorSession session;
        public SubcontractMaterialDomainService(ITelriDorSession session, IDogsAppService dog) : base(dog)
        {
            this.session = session;
        }

        /// <summary>
        /// Sets BillTime from BillDate before inserting the header, then returns the ID the insert
        /// gives back.
        /// </summary>
        private long BillIndexSave(DomainEntityContext<SubcontractMaterialBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;

            // An ImportType of 0 is treated like the entity's default of -999.
            entity.ImportType = entity.ImportType == 0 ? -999 : entity.ImportType;
            if (entity.ImportType == -609)
            {
                // For ImportType -609, BillTime is BillDate's day joined with the current clock
                // time minus one minute. For example, with the clock at 10:30:15 the time part
                // becomes 10:29:15.
                entity.BillTime = Convert.ToDateTime(entity.BillDate.FormatCN("yyyy-MM-dd") + " " + DateTime.Now.AddMinutes(-1).ToString("HH:mm:ss"));
            }
            else
            {
                entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            }
            var id = db.Insert(entity, db.Transaction);
            return id;
        }

        /// <summary>
        /// Updates the header row matched by BillNumberID and BillType. Maker, Poster, Draft,
        /// RedWord, the FromBill fields and any other column not listed keep their stored values.
        /// </summary>
        private void BillIndexUpdate(DomainEntityContext<SubcontractMaterialBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var entity = context.Entity;
            var sqlStr = new StringBuilder();
            sqlStr.AppendLine(@"UPDATE dbo.Bill_SubcontractIndex SET ");
            // When IsAllModify is false, BillDate is rewritten, and BillTime becomes the date part
            // of @BillDate (style 23) plus the database server's current time (style 14). When
            // IsAllModify is true, both columns stay as stored.
            var dynamicSql = entity.IsAllModify ? "" : ",[BillDate] =@BillDate,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)";
            sqlStr.AppendLine($@"[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[OtherInOutType] =@OtherInOutType
                            ,[EID] =@EID
                            ,[KOutID] =@KOutID
                            ,[TotalMoney] =@TotalMoney
                            ,[NTotalMoney] =@NTotalMoney
                            ,[DealBID] =@DealBID
                            ,[BID] =@BID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[TotalQty] =@TotalQty
                            ,[IfAudit]=@IfAudit
                            {dynamicSql}
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[DID] =@DID 
                            ,[IfGetLastMatr] = @IfGetLastMatr");

            sqlStr.AppendLine($"WHERE BillnumberID=@billnumberid AND BillType=@billtype");
            var updateParams = new SqlDbParameters();
            updateParams.Add("@billnumberid", entity.BillNumberID);
            updateParams.Add("@billtype", entity.BillType);
            updateParams.Add("@BillDate", entity.BillDate);
            updateParams.Add("@BillCode", entity.BillCode);
            updateParams.Add("@SID", entity.SID);
            updateParams.Add("@IfGetLastMatr", entity.IfGetLastMatr);
            updateParams.Add("@OtherInOutType", entity.OtherInOutType);
            updateParams.Add("@KOutID", entity.KOutID);
            updateParams.Add("@EID", entity.EID);
            updateParams.Add("@TotalMoney", entity.TotalMoney.ToTotal());
            updateParams.Add("@NTotalMoney", entity.NTotalMoney.ToTotal());
            updateParams.Add("@DealBID", entity.DealBID);
            updateParams.Add("@BID", entity.BID);
            updateParams.Add("@Explain", entity.Explain);
            updateParams.Add("@Comment", entity.Comment);
            updateParams.Add("@TotalQty", entity.TotalQty.ToQty());
            updateParams.Add("@IfAudit", entity.IfAudit);
            // Reviser comes from the session's EID rather than from entity.Reviser, and
            // LastUpdateTime is always the application's current time.
            updateParams.Add("@Reviser", SessionManager.EID);
            updateParams.Add("@LastUpdateTime", DateTime.Now);
            updateParams.Add("@DID", entity.DID);
            db.Execute(sqlStr.ToString(), updateParams, db.Transaction);
        }

        #endregion

        public void Post_Before_CheckSubcontract(IDbContext db, PassBillIndexEntity entity)
        {
            var parame = new SqlDbParameters();
            parame.Add("@intBillNumberID", entity.BillNumberID);
            parame.Add("@intBillType", entity.BillType);

            parame.Add("@strDetailTableName", "Bill_SubcontractMaterialBill");
            parame.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            parame.AddOutParams("@strMsg", "", System.Data.DbType.String);
            db.Execute("GP_Post_Before_CheckSubcontract", parame, db.Transaction, null, System.Data.CommandType.StoredProcedure);
            int intReturn = parame.Get<int>("@intReturn");
            string strMsg = parame.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                throw new PromptException(intReturn, strMsg);
            }
            Post_Before_CheckSubcontractMaterial(db, entity);
        }

        private void Post_Before_CheckSubcontractMaterial(IDbContext db, PassBillIndexEntity entity)
        {
            var parame = new SqlDbParameters();
            parame.Add("@intBillNumberID", entity.BillNumberID);
            parame.Add("@intBillType", entity.BillType);
            parame.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            parame.AddOutParams("@strMsg", "", System.Data.DbType.String);
            db.Execute("GP_Post_Before_CheckSubcontractMaterial", parame, db.Transaction, null, System.Data.CommandType.StoredProcedure);
            int intReturn = parame.Get<int>("@intReturn");
            string strMsg = parame.Get<string>("@strMsg");
            if (intReturn != 0)
            {
                throw new PromptException(intReturn, strMsg);
            }
        }
    }
}
