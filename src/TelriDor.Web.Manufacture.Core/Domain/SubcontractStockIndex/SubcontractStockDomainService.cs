/*
 * Saves subcontract loss and overflow stock bills, and checks such a bill before it is posted.
 * Save runs the account, dog, token, bill-code and bill-date checks, and any failed check throws
 * before anything is written. SaveCore then inserts or updates the header row. After that,
 * BillDetailSave writes the detail rows and their serials through a stored procedure. The detail
 * save is keyed by the BillNumberID that the header step has just set, so it must run after the
 * header step. Every statement uses the IDbContext and transaction carried in the caller's
 * context. Post_Before_CheckSubcontract hands the posting check to a stored procedure and turns a
 * nonzero result code into an exception.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using TelriDor.Web.Config;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.Serial.Entity;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractStockIndex
{
    /// <summary>
    /// The dog service passed to the constructor goes to the base class and is used by
    /// CheckBillIndex as the field dog.
    /// </summary>
    public class SubcontractStockDomainService : BillBaseDominService, ISubcontractStockDomainService, ISaveBillDomainProvider<Bill_SubcontractStockIndex_Entity>, ITransientDependency
    {
        public SubcontractStockDomainService(IDogsAppService dog) : base(dog) { }

        #region 过账前检查分包加工单

        /// <summary>过账前检查分包加工单（报损单/报溢单）</summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        /// <exception cref="PromptException"></exception>
        public void Post_Before_CheckSubcontract(IDbContext db, PassBillIndexEntity entity)
        {
            SqlDbParameters sqlParams = new SqlDbParameters();
            sqlParams.Add("@intBillNumberID", entity.BillNumberID);
            sqlParams.Add("@intBillType", entity.BillType);
            // The loss bill type maps to the loss table; every other type, overflow included, maps
            // to the overflow table.
            sqlParams.Add("@strDetailTableName", entity.BillType == (int)BillType.SUBCONTRACT_LOSS_VCHTYPE ? "Bill_SubcontractLossBill" : "Bill_SubcontractOverFlowBill");
            // Both output parameters are filled by the procedure and read back from the same
            // parameter set after Execute.
            sqlParams.AddOutParams("@intReturn", 0, DbType.Int32);
            sqlParams.AddOutParams("@strMsg", "", DbType.String);
            db.Execute("GP_Post_Before_CheckSubcontract", sqlParams, db.Transaction, null, CommandType.StoredProcedure);

            int intReturn = sqlParams.Get<int>("@intReturn");
            string strMsg = sqlParams.Get<string>("@strMsg");

            //返回0表示正常状态
            if (intReturn != 0)
            {
                // Zero means the check passed; any other code is thrown as a PromptException
                // carrying the procedure's code and message.
                throw new PromptException(intReturn, strMsg);
            }
        }

        #endregion

        #region 库存单据通用 --------------------------------------------------------------------------------------------------------

        /// <summary>
        /// 保存库存单据
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public BillHandleResult Save(DomainEntityContext<Bill_SubcontractStockIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SubcontractStockIndex_Entity model = context.Entity;
            // A context with no connection or no entity is rejected before any check or write
            // runs.
            if (db == null || model == null)
                throw new NullReferenceException("Save");

            #region 校验

            new CommonDomainValidator(context.dbContext).CheckAccountActived(model.TenantId);
            // Each check throws on failure, so a bill that fails validation leaves the database
            // untouched.
            CheckBillIndex(context);
            CheckBillDetails(context);

            #endregion

            #region 保存

            SaveCore(context);

            #endregion

            // BillNumberID holds the newly inserted id for a new bill, so the result points at the
            // saved row in both the insert and update cases.
            string message = string.Format("编号为：{0}的单据保存成功！", model.BillCode);
            return new BillHandleResult { BillNumberid = model.BillNumberID, Type = TelriDor.Web.Core.Billings.MsgType.WithOk, Message = message };
        }

        private void CheckBillIndex(DomainEntityContext<Bill_SubcontractStockIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SubcontractStockIndex_Entity entity = context.Entity;
            TelriDor.ResultInfo checkResult;
            //check dog begin
            checkResult = dog.ValidateDogInfo(db);
            BillHandleResultException.ThrowError(checkResult.Code != "SUCCESS", checkResult.Msg);

            //check token
            checkResult = dog.ValidateToken(db);
            BillHandleResultException.ThrowError(checkResult.Code != "SUCCESS", checkResult.Msg);

            //check account
            checkResult = dog.ValidateAccount(db, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(checkResult.Code != "SUCCESS", checkResult.Msg);

            CommonDomainValidator validator = new CommonDomainValidator(context.dbContext);
            validator.CheckAccountActived(entity.TenantId);

            // The IfBillCode setting chooses between the plain bill-code check and the variant
            // with confirmation; both receive the bill's current BillNumberID.
            if (!UserConfigSetting.IfBillCode)
                validator.CheckBillCode((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            else
                validator.CheckBillCodeWithConfirm((BillType)entity.BillType, entity.BillCode, entity.BillNumberID);
            //单据日期验证
            validator.CheckBillDateWhenStypeIndependentOpen(db, entity.SID, false, entity.BillDate.ToString("yyyy-MM-dd"), entity.Draft, (BillType)entity.BillType);

        }

        private void CheckBillDetails(DomainEntityContext<Bill_SubcontractStockIndex_Entity> context)
        {
        }

        private void SaveCore(DomainEntityContext<Bill_SubcontractStockIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SubcontractStockIndex_Entity entity = context.Entity;

            // A BillNumberID of zero or less marks a new bill. For example, 0 makes the bill a
            // draft, inserts it, and replaces 0 with the returned id before BillDetailSave runs.
            if (entity.BillNumberID <= 0)
            {
                entity.Draft = true;
                entity.BillNumberID = BillIndexSave(context);
            }
            else
            {
                BillIndexUpdate(context);
            }

            BillDetailSave(context);
        }

        private long BillIndexSave(DomainEntityContext<Bill_SubcontractStockIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SubcontractStockIndex_Entity entity = context.Entity;
            // CreateDate is set only on insert; the update statement never touches it.
            entity.CreateDate = DateTime.Now;
            // BillTime is derived from BillDate by the ToDayAppendNowTime extension.
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            // The value returned by Insert becomes the bill's BillNumberID in SaveCore.
            return db.Insert(entity, db.Transaction);
        }

        private void BillIndexUpdate(DomainEntityContext<Bill_SubcontractStockIndex_Entity> context)
        {
            IDbContext db = context.dbContext;
            Bill_SubcontractStockIndex_Entity entity = context.Entity;
            StringBuilder sql = new StringBuilder();
            // The SET list has no Draft or CreateDate columns, so an update leaves both as they
            // were.
            sql.AppendLine("UPDATE dbo.Bill_SubcontractStockIndex SET ");
            // BillTime is rebuilt in SQL from the date part of @BillDate (style 23) and the
            // database server's current time (style 14), while LastUpdateTime comes from the
            // application clock.
            sql.AppendLine(@"[BillDate] =@BillDate
                            ,[BillCode] =@BillCode
                            ,[SID] =@SID
                            ,[DID] =@DID
                            ,[EID] =@EID
                            ,[Explain] =@Explain 
                            ,[Comment] =@Comment 
                            ,[IfAudit]=@IfAudit
                            ,[ImportType] =@ImportType
                            ,[BillTime] =convert(datetime,CONVERT(varchar(100), @BillDate, 23)+' '+convert(varchar(100),getdate(),14),101)
                            ,[Maker] =@Maker 
                            ,[Reviser] =@Reviser
                            ,[LastUpdateTime] =@LastUpdateTime
                            ,[OtherInOutType] =@OtherInOutType
                            ,[DealBID] =@DealBID
                            ,[BID]=@BID
                            ,[TotalQty]=@TotalQty
                            ,[TotalMoney]=@TotalMoney
                            ,[PrePriceNum]=@PrePriceNum
                            ");
            // The row is matched on both id and bill type, so an id paired with the wrong type
            // updates nothing.
            sql.AppendLine("WHERE BillnumberID=@billnumberid AND billtype=@billtype");

            SqlDbParameters dBParameters = new SqlDbParameters();
            //Update
            dBParameters.Add("@billnumberid", entity.BillNumberID);
            dBParameters.Add("@billtype", entity.BillType);
            dBParameters.Add("@BillDate", entity.BillDate);
            dBParameters.Add("@BillCode", entity.BillCode);
            dBParameters.Add("@SID", entity.SID);
            dBParameters.Add("@DID", entity.DID);
            dBParameters.Add("@EID", entity.EID);
            dBParameters.AddInt("@IfAudit", entity.IfAudit);
            dBParameters.AddString("@Explain", entity.Explain);
            dBParameters.AddString("@Comment", entity.Comment);
            dBParameters.AddInt("@ImportType", entity.ImportType);
            dBParameters.AddInt("@OtherInOutType", entity.OtherInOutType);
            dBParameters.Add("@Maker", entity.Maker);
            // Reviser is the current user (CurrentEID); Maker is written back from the entity
            // unchanged.
            dBParameters.Add("@Reviser", entity.CurrentEID);
            dBParameters.Add("@LastUpdateTime", DateTime.Now);
            dBParameters.Add("@DealBID", entity.DealBID);
            dBParameters.Add("@BID", entity.BID);
            dBParameters.Add("@TotalQty", entity.TotalQty);
            dBParameters.Add("@TotalMoney", entity.TotalMoney);
            dBParameters.Add("@PrePriceNum", entity.PrePriceNum);
            db.Execute(sql.ToString(), dBParameters, db.Transaction);
        }

        /// <summary>
        /// One serial list is collected across all detail rows and sent in the same procedure call
        /// as the details.
        /// </summary>
        internal void BillDetailSave(DomainEntityContext<Bill_SubcontractStockIndex_Entity> context)
        {
            SerialService serSrevice = new SerialService();
            List<SerialEntity> serials = new List<SerialEntity>();

            IDbContext db = context.dbContext;
            Bill_SubcontractStockIndex_Entity entity = context.Entity;

            #region 列表单据

            // The entity is cast to the subtype that matches its bill type. A bill type that is
            // neither loss nor overflow saves no details.
            if (entity.BillType == (int)BillType.SUBCONTRACT_LOSS_VCHTYPE)
            {
                List<Bill_SubcontractLossBillDetail_Entity> details = (entity as Bill_SubcontractLossBill_Entity).Details;
                foreach (Bill_SubcontractLossBillDetail_Entity s in details)
                {
                    // A row is marked as base unit when its MUID equals its UID.
                    s.IsBaseUnitID = s.MUID == s.UID;
                    // With DoubleUnit off, FloatUID is always -1. With it on, 0 becomes -1 and any
                    // other value is kept; for example, 5 stays 5 and 0 becomes -1.
                    s.FloatUID = UserConfigSetting.DoubleUnit ? (s.FloatUID == 0 ? -1 : s.FloatUID) : -1;

                    // Each detail row takes its bill type from the header, because the shared
                    // table type carries both kinds of bill.
                    s.BillType = entity.BillType;
                    // The serial, both remarks, the bill id and the row's ShowOrder are appended,
                    // so serials stay tied to their row.
                    serSrevice.AppendSerialToTable(serials, s.Serial, s.Remarks1, s.Remarks2, entity.BillNumberID, s.ShowOrder);
                }
                // Loss and overflow details share one table type and one save procedure; the two
                // are told apart only by @billType.
                DataTable dtTable = db.ToTbTable<Bill_SubcontractLossBillDetail_Entity>("TB_Bill_SubcontractStockBill_Detail", details, null);
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@billNumberID", entity.BillNumberID);
                sqlParams.Add("@billType", entity.BillType);
                sqlParams.Add("@details", dtTable, "dbo.TB_Bill_SubcontractStockBill_Detail");
                sqlParams.Add("@serials", serials.ToDataTable());
                db.Execute("GP_Save_SubcontractStockBill_Detail", sqlParams, db.Transaction, null,
                    CommandType.StoredProcedure);
                // Returning here keeps the overflow branch from being evaluated for a loss bill.
                return;
            }
            // The overflow branch repeats the same normalisation and save steps with the overflow
            // detail type.
            if (entity.BillType == (int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE)
            {
                List<Bill_SubcontractOverFlowBillDetail_Entity> details =
                    (entity as Bill_SubcontractOverFlowBill_Entity).Details;
                foreach (var s in details)
                {
                    s.IsBaseUnitID = s.MUID == s.UID;
                    s.FloatUID = UserConfigSetting.DoubleUnit ? (s.FloatUID == 0 ? -1 : s.FloatUID) : -1;

                    s.BillType = entity.BillType;
                    serSrevice.AppendSerialToTable(serials, s.Serial, s.Remarks1, s.Remarks2, entity.BillNumberID, s.ShowOrder);
                }
                DataTable dtTable = db.ToTbTable<Bill_SubcontractOverFlowBillDetail_Entity>("TB_Bill_SubcontractStockBill_Detail", details, null);
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@billNumberID", entity.BillNumberID);
                sqlParams.Add("@billType", entity.BillType);
                sqlParams.Add("@details", dtTable, "dbo.TB_Bill_SubcontractStockBill_Detail");
                sqlParams.Add("@serials", serials.ToDataTable());
                db.Execute("GP_Save_SubcontractStockBill_Detail", sqlParams, db.Transaction, null,
                    CommandType.StoredProcedure);
            }
            #endregion
        }

        #endregion

    }
}
