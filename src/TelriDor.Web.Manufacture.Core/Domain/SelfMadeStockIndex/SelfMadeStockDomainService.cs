/*
 * Saves stock loss and overflow bills and runs a stored-procedure check before posting them. Save
 * validates first, then SaveCore either inserts the header (taking the new BillNumberID) or
 * updates it in place. BillDetailSave then writes the detail lines and serial numbers, so it needs
 * the header ID to be set already. Every database call uses the context's current transaction, so
 * the header and detail writes commit or roll back together with the caller's work. The bill type
 * chooses between the loss and overflow paths, both in the pre-post check and in the detail save.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.Serial.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using JalviTec.ORM;
using TelriDor;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeStockIndex
{
	/// <summary>
	/// Handles both self-made loss and self-made overflow bills, telling them apart only by
	/// entity.BillType.
	/// </summary>
	public class SelfMadeStockDomainService : BillBaseDominService, ISelfMadeStockDomainService, ISaveBillDomainProvider<Bill_SelfMadeStockIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// The dog service goes to the base class, which exposes it as the dog field used by
        /// CheckBillIndex.
        /// </summary>
        public SelfMadeStockDomainService(IDogsAppService dog)
           : base(dog)
        {
        }

        /// <summary>
        /// Asks GP_Post_Before_CheckSelfMade whether the bill may be posted and throws a
        /// PromptException carrying the procedure's own code and message when it may not.
        /// </summary>
        public void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {

            var parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", entity.BillNumberID);
            parameters.Add("@intBillType", entity.BillType);
            // The loss type gets Bill_SelfMadeLossBill; any other type, not only overflow, gets
            // Bill_SelfMadeOverFlowBill.
            parameters.Add("@strDetailTableName", entity.BillType == (int)BillType.SELFMADE_LOSS_VCHTYPE ? "Bill_SelfMadeLossBill" : "Bill_SelfMadeOverFlowBill");
            parameters.AddOutParams("@intReturn", 0, DbType.Int32);
            parameters.AddOutParams("@strMsg", "", DbType.String);
            db.Execute("GP_Post_Before_CheckSelfMade", parameters, db.Transaction, null, CommandType.StoredProcedure);
            // The output parameters are filled only once Execute has run, so they must be read
            // after the call.
            int code = parameters.Get<int>("@intReturn");
            string msg = parameters.Get<string>("@strMsg");
            if (code != (int)ResultCode.SUCCESS)
            {
                throw new PromptException(code, msg);
            }
        }

        /// <summary>
        /// Runs the checks first, then writes header and details, and returns the saved
        /// BillNumberID with a success message built from the bill code.
        /// </summary>
        public BillHandleResult Save(DomainEntityContext<Bill_SelfMadeStockIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SelfMadeStockIndex_Entity entity = context.Entity;
            // Stops before any validation or write if the context has no database or no entity.
            if (db == null || entity == null) throw new NullReferenceException("Save");

            CommonDomainValidator validator = new CommonDomainValidator(context.dbContext);
            validator.CheckAccountActived(entity.TenantId);

            // Checks run before SaveCore, so a failed check throws before any row is written.
            CheckBillIndex(context);
            CheckBillDetails(context);

            SaveCore(context);

            string msg = string.Format("编号为：{0}的单据保存成功！", entity.BillCode);
            
            return new BillHandleResult { BillNumberid = entity.BillNumberID, Type = MsgType.WithOk, Message = msg };
        }
        
        private void CheckBillIndex(DomainEntityContext<Bill_SelfMadeStockIndex_Entity> context)
        {
            IDbContext dbcontext = context.dbContext;
            Bill_SelfMadeStockIndex_Entity entity = context.Entity;
            // Runs three dog checks in this order, and each one throws BillHandleResultException
            // with the service's message unless its Code is exactly "SUCCESS".
            ResultInfo resultInfo = dog.ValidateDogInfo(dbcontext);
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);

            resultInfo = dog.ValidateToken(dbcontext);
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);

            // The account check runs against the master database named by
            // ConnectionUtils.GetFxMasterDBName, not only the bill's own database.
            resultInfo = dog.ValidateAccount(dbcontext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);

            CommonDomainValidator validator = new CommonDomainValidator(context.dbContext);
            validator.CheckAccountActived(entity.TenantId);
            // The IfBillCode setting picks the bill-code check: CheckBillCode when it is off,
            // CheckBillCodeWithConfirm when it is on.
            if (!UserConfigSetting.IfBillCode)
            {
                validator.CheckBillCode((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            }
            else
            {
                validator.CheckBillCodeWithConfirm((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            }
            // The bill date is passed as a yyyy-MM-dd string together with the draft flag and bill
            // type.
            validator.CheckBillDateWhenStypeIndependentOpen(dbcontext, entity.SID, false, entity.BillDate.ToString("yyyy-MM-dd"), entity.Draft, (BillType)entity.BillType);
        }

        private void CheckBillDetails(DomainEntityContext<Bill_SelfMadeStockIndex_Entity> context)
        {
        }

        private void SaveCore(DomainEntityContext<Bill_SelfMadeStockIndex_Entity> context)
        {
            IDbContext dbcontext = context.dbContext;
            Bill_SelfMadeStockIndex_Entity entity = context.Entity;

            //先保存主单信息
            if (entity.BillNumberID <= 0)
            {
				entity.Draft = true;
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }

            //再次保存明细单据
            BillDetailSave(context);
        }

        private long BillIndexSave(DomainEntityContext<Bill_SelfMadeStockIndex_Entity> context)
        {
            IDbContext dbcontext = context.dbContext;
            Bill_SelfMadeStockIndex_Entity entity = context.Entity;

			long billNumberId = 0;

            // CreateDate is set only on insert; BillIndexUpdate leaves it alone.
            entity.CreateDate = DateTime.Now;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            
            // The value Insert returns becomes the bill's BillNumberID.
            billNumberId= dbcontext.Insert(entity,dbcontext.Transaction);

			return billNumberId;
        }

        private void BillIndexUpdate(DomainEntityContext<Bill_SelfMadeStockIndex_Entity> context)
        {
            IDbContext dbcontext = context.dbContext;
            Bill_SelfMadeStockIndex_Entity entity = context.Entity;

            StringBuilder sb = new StringBuilder();
            // BillTime is rebuilt in SQL from the date part of @BillDate (style 23) plus the
            // server's current time (style 14). An update therefore replaces the stored time of
            // day with the server's clock.
            sb.AppendLine(@"UPDATE dbo.Bill_SelfMadeStockIndex SET ");
            sb.AppendLine(@"[BillDate] =@BillDate
                            ,[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[DID] =@DID
                            ,[EID] =@EID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[IfAudit]=@IfAudit
                            ,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)
                            ,[Maker] =@Maker 
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[OtherInOutType] =@OtherInOutType
                            ,[WINID] =@WINID
                            ,[WOutID]=@WOutID
                            ,[TotalQty]=@TotalQty
                            ,[TotalMoney]=@TotalMoney
                            ,[PrePriceNum]=@PrePriceNum
                            ");
            // The row must match both ID and type, so an entity whose type differs from the stored
            // row updates nothing.
            sb.AppendLine(@"WHERE BillnumberID=@billnumberid AND billtype=@billtype");

            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@billnumberid", entity.BillNumberID);
            sqlDbParameters.Add("@billtype", entity.BillType);

            sqlDbParameters.Add("@BillDate", entity.BillDate);
            sqlDbParameters.Add("@BillCode", entity.BillCode);
            sqlDbParameters.Add("@SID", entity.SID);
            sqlDbParameters.Add("@DID", entity.DID);
            sqlDbParameters.Add("@EID", entity.EID);
            sqlDbParameters.AddInt("@IfAudit", entity.IfAudit);
            sqlDbParameters.AddString("@Explain", entity.Explain, "");
            sqlDbParameters.AddString("@Comment", entity.Comment, "");
            sqlDbParameters.AddInt("@OtherInOutType", entity.OtherInOutType);
            sqlDbParameters.Add("@Maker", entity.Maker);
            // Reviser is taken from CurrentEID, while Maker is written back unchanged from the
            // entity.
            sqlDbParameters.Add("@Reviser", entity.CurrentEID);
            // LastUpdateTime uses the application server's clock, unlike BillTime, which uses the
            // database server's.
            sqlDbParameters.Add("@LastUpdateTime", DateTime.Now);
            sqlDbParameters.Add("@WINID", entity.WInID);
            sqlDbParameters.Add("@WOutID", entity.WOutID);
            sqlDbParameters.Add("@TotalQty", entity.TotalQty);
            sqlDbParameters.Add("@TotalMoney", entity.TotalMoney);
            sqlDbParameters.Add("@PrePriceNum", entity.PrePriceNum);

            dbcontext.Execute(sb.ToString(), sqlDbParameters, dbcontext.Transaction);
        }

        /// <summary>
        /// Writes all detail lines and their serial numbers in one stored-procedure call per bill,
        /// so it must run after the header has a BillNumberID. A bill type other than loss or
        /// overflow writes no details.
        /// </summary>
        internal void BillDetailSave(DomainEntityContext<Bill_SelfMadeStockIndex_Entity> context)
        {
            SerialService serialService = new SerialService();
            List<SerialEntity> serials = new List<SerialEntity>();//序列号集合

            IDbContext dbcontext = context.dbContext;
            Bill_SelfMadeStockIndex_Entity entity = context.Entity;

            //报损单
            if (entity.BillType == (int)BillType.SELFMADE_LOSS_VCHTYPE)
            {

                // For the loss type the entity must be a Bill_SelfMadeLossBill_Entity; the cast
                // yields null otherwise.
                List<Bill_SelfMadeLossBillDetail_Entity> details = (entity as Bill_SelfMadeLossBill_Entity).Details;
                foreach (var detail in details)
                {
                    // IsBaseUnitID is true when the line's MUID equals its UID.
                    detail.IsBaseUnitID = detail.MUID == detail.UID;
                    // When DoubleUnit is off, FloatUID is always -1. When it is on, 0 becomes -1
                    // and any other value is kept, so FloatUID 5 stays 5.
                    detail.FloatUID = UserConfigSetting.DoubleUnit == false ? -1 : detail.FloatUID == 0 ? -1 : detail.FloatUID;
                    detail.BillType = entity.BillType; ;

                    // Serials from every line go into one shared list, each tagged with the bill
                    // ID and the line's ShowOrder so the procedure can match them to their line.
                    serialService.AppendSerialToTable(serials, detail.Serial, detail.Remarks1, detail.Remarks2, entity.BillNumberID, detail.ShowOrder);
                }

                // The loss and overflow details share the table type
                // TB_Bill_SelfMadeStockBill_Detail, and both branches call the same procedure.
                DataTable tbDetail = dbcontext.ToTbTable("TB_Bill_SelfMadeStockBill_Detail", details);

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", entity.BillNumberID);
                parameters.Add("@billType", entity.BillType);
                parameters.Add("@details", tbDetail, "dbo.TB_Bill_SelfMadeStockBill_Detail");
                parameters.Add("@serials", serials.ToDataTable<SerialEntity>());

                dbcontext.Execute("GP_Save_SelfMadeStockBill_Detail", parameters, dbcontext.Transaction, null, CommandType.StoredProcedure);
            }
            //报溢单
            else if (entity.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE)
            {

                // For the overflow type the entity must be a Bill_SelfMadeOverFlowBill_Entity,
                // mirroring the loss branch.
                List<Bill_SelfMadeOverFlowBillDetail_Entity> details = (entity as Bill_SelfMadeOverFlowBill_Entity).Details;
                foreach (var detail in details)
                {
                    detail.IsBaseUnitID = detail.MUID == detail.UID;
                    detail.FloatUID = UserConfigSetting.DoubleUnit == false ? -1 : detail.FloatUID == 0 ? -1 : detail.FloatUID;
                    detail.BillType = entity.BillType; ;

                    serialService.AppendSerialToTable(serials, detail.Serial, detail.Remarks1, detail.Remarks2, entity.BillNumberID, detail.ShowOrder);
                }

                DataTable tbDetail = dbcontext.ToTbTable("TB_Bill_SelfMadeStockBill_Detail", details);

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", entity.BillNumberID);
                parameters.Add("@billType", entity.BillType);
                parameters.Add("@details", tbDetail, "dbo.TB_Bill_SelfMadeStockBill_Detail");
                parameters.Add("@serials", serials.ToDataTable());

                dbcontext.Execute("GP_Save_SelfMadeStockBill_Detail", parameters, dbcontext.Transaction, null, CommandType.StoredProcedure);
            }
        }
    }
}
