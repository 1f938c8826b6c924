/*
 * Runs the subcontract posting and serial-number steps, each as one stored procedure call on the
 * caller's IDbContext. Every method fills a new SqlDbParameters from its entity, registers
 * @intReturn and @strMsg as outputs, executes inside db.Transaction and reads both outputs once
 * the call returns. A nonzero @intReturn is raised as a PromptException with that code and
 * message, halting the caller's sequence. The class holds no fields, so nothing carries over
 * between calls. Each _AllModify method sends the same inputs as its plain twin and only names a
 * different procedure.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.PassVch
{
    /// <summary>
    /// Every method returns void; a failure the procedure reports comes back to the caller as a
    /// PromptException.
    /// </summary>
    public  class SubcontractBillPassService : ISubcontractBillPassService, IPerThreadDependency
    {
        #region 过账

        #region 通用临时表过账
        /// <summary>
        /// 通用过账
        /// </summary>
        public  void Pass_UpdateDraft(IDbContext db, UpdateDraftEntity entity)
        {
            // A local, because the outputs are read from this same object after Execute.
            SqlDbParameters dbParameters = new SqlDbParameters();

            // Poster, BillNumberID and BillType are inherited from PassBillIndexEntity; the three
            // table names are UpdateDraftEntity's own.
            dbParameters.Add("@Poster", entity.Poster);
            dbParameters.Add("@intBillNumberID", entity.BillNumberID);
            dbParameters.Add("@intBillType", entity.BillType);
            dbParameters.Add("@strIndexTableName", entity.IndexTableName);
            dbParameters.Add("@strProductTableName", entity.ProductTableName);
            dbParameters.Add("@strDetailTableName", entity.DetailsTableName);

            // Both outputs start at 0 and an empty string and are filled by the procedure; they
            // are added before Execute.
            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            // Runs within db.Transaction, so this call commits or rolls back together with the
            // caller's other work on the same context.
            db.Execute("GP_Post_UpdateDraft_Subcontract", dbParameters, db.Transaction
                , commandType: CommandType.StoredProcedure);

            var returnValue = dbParameters.Get<Int32>("@intReturn");
            var msg = dbParameters.Get<string>("@strMsg");

            // Zero returns normally; a code such as 5 with message text becomes PromptException(5,
            // text) and ends the method.
            if (returnValue != 0)
            {
                throw new PromptException(returnValue, msg);
            }
        }
        #endregion


        #region 生产别的主表调用

        /// <summary>
        /// 过账内部过账 【修改 生产加工单】
        /// </summary>
        public  void Pass_UpdateSubcontractTaskBill(IDbContext db, PassBillIndexEntity entity)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();

            // Only the bill number ID and type are sent; there is no Poster and there are no table
            // names.
            dbParameters.Add("@intBillNumberID", entity.BillNumberID);
            dbParameters.Add("@intBillType", entity.BillType);
          
            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            // Same output handling as Pass_UpdateDraft, but against
            // GP_Post_UpdateSubcontractTaskBill.
            db.Execute("GP_Post_UpdateSubcontractTaskBill", dbParameters, db.Transaction
                , commandType: CommandType.StoredProcedure);

            var returnValue = dbParameters.Get<Int32>("@intReturn");
            var msg = dbParameters.Get<string>("@strMsg");

            if (returnValue != 0)
            {
                throw new PromptException(returnValue, msg);
            }
        }
        #endregion
        #endregion

        #region 序列号

        #region 生产序列号

        /// <summary>
        /// 序列号【委外加工出库单 明细】
        /// </summary>
        public  void Post_Serial_SubcontractProduct(IDbContext db, SubcontractSerialPostEntity serialEntity)
        {
            // Eight inputs: BillDate, EID, KID and DealBID come from SubcontractSerialPostEntity,
            // the rest from its base; unlike the self-made serial calls, no table name or WID is
            // sent, while DealBID is.
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@Poster", serialEntity.Poster);
            dbParameters.Add("@intBillNumberID", serialEntity.BillNumberID);
            dbParameters.Add("@intBillType", serialEntity.BillType);
            dbParameters.Add("@datBillDate", serialEntity.BillDate);
            dbParameters.Add("@intEID", serialEntity.EID);
            dbParameters.Add("@intKID", serialEntity.KID);
            dbParameters.Add("@intSID", serialEntity.SID);
            // DealBID is an int on the entity and is sent as @intDealBID in all four serial
            // methods of this class.
            dbParameters.Add("@intDealBID", serialEntity.DealBID);

            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            // Joins db.Transaction like the posting calls, so the serial changes can be rolled
            // back together with the bill's other changes.
            db.Execute("GP_Serial_SubcontractProduct", dbParameters, db.Transaction
                , commandType: CommandType.StoredProcedure);

            var returnValue = dbParameters.Get<Int32>("@intReturn");
            var msg = dbParameters.Get<string>("@strMsg");

            if (returnValue != 0)
            {
                throw new PromptException(returnValue, msg);
            }
        }

        /// <summary>
        /// Identical inputs to Post_Serial_SubcontractProduct; only the procedure name,
        /// GP_Serial_SubcontractProduct_AllModify, differs.
        /// </summary>
        public  void Post_AllModify_Serial_SubcontractProduct(IDbContext db, SubcontractSerialPostEntity serialEntity)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@Poster", serialEntity.Poster);
            dbParameters.Add("@intBillNumberID", serialEntity.BillNumberID);
            dbParameters.Add("@intBillType", serialEntity.BillType);
            dbParameters.Add("@datBillDate", serialEntity.BillDate);
            dbParameters.Add("@intEID", serialEntity.EID);
            dbParameters.Add("@intKID", serialEntity.KID);
            dbParameters.Add("@intSID", serialEntity.SID);
            dbParameters.Add("@intDealBID", serialEntity.DealBID);

            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            db.Execute("GP_Serial_SubcontractProduct_AllModify", dbParameters, db.Transaction
                , commandType: CommandType.StoredProcedure);

            var returnValue = dbParameters.Get<Int32>("@intReturn");
            var msg = dbParameters.Get<string>("@strMsg");

            if (returnValue != 0)
            {
                throw new PromptException(returnValue, msg);
            }
        }
        /// <summary>
        /// 序列号【委外加工出库单 材料】
        /// </summary>
        public  void Post_Serial_SubcontractMaterial(IDbContext db, SubcontractSerialPostEntity serialEntity)
        {
            // Seven inputs: the product call's list without EID.
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@Poster", serialEntity.Poster);
            dbParameters.Add("@intBillNumberID", serialEntity.BillNumberID);
            dbParameters.Add("@intBillType", serialEntity.BillType);
            dbParameters.Add("@datBillDate", serialEntity.BillDate);
            dbParameters.Add("@intKID", serialEntity.KID);
            dbParameters.Add("@intSID", serialEntity.SID);
            dbParameters.Add("@intDealBID", serialEntity.DealBID);

            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            db.Execute("Gp_Serial_Subcontract", dbParameters, db.Transaction
                , commandType: CommandType.StoredProcedure);

            var returnValue = dbParameters.Get<Int32>("@intReturn");
            var msg = dbParameters.Get<string>("@strMsg");

            if (returnValue != 0)
            {
                throw new PromptException(returnValue, msg);
            }
        }

        /// <summary>
        /// Whole-bill counterpart of Post_Serial_SubcontractMaterial with the same seven inputs,
        /// calling Gp_Serial_Subcontract_AllModify.
        /// </summary>
        public  void Post_AllModify_Serial_SubcontractMaterial(IDbContext db, SubcontractSerialPostEntity serialEntity)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@Poster", serialEntity.Poster);
            dbParameters.Add("@intBillNumberID", serialEntity.BillNumberID);
            dbParameters.Add("@intBillType", serialEntity.BillType);
            dbParameters.Add("@datBillDate", serialEntity.BillDate);
            dbParameters.Add("@intKID", serialEntity.KID);
            dbParameters.Add("@intSID", serialEntity.SID);
            dbParameters.Add("@intDealBID", serialEntity.DealBID);

            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            db.Execute("Gp_Serial_Subcontract_AllModify", dbParameters, db.Transaction
                , commandType: CommandType.StoredProcedure);

            var returnValue = dbParameters.Get<Int32>("@intReturn");
            var msg = dbParameters.Get<string>("@strMsg");

            // As everywhere in this class, the thrown exception carries the procedure's own code
            // and text unchanged.
            if (returnValue != 0)
            {
                throw new PromptException(returnValue, msg);
            }
        }
        #endregion


        #endregion
    }
}
