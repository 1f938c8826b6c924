/*
 * Runs the self-made posting and serial-number steps, each as one stored procedure call on the
 * caller's IDbContext. Every method builds its own SqlDbParameters from the entity it is given,
 * adds the output pair @intReturn and @strMsg, executes inside db.Transaction and then reads both
 * outputs back. A nonzero @intReturn is turned into a PromptException carrying that code and
 * message, which stops the caller before any later step runs. The class keeps no fields, so calls
 * share nothing but the db context passed in. Each _AllModify method sends exactly the same inputs
 * as its plain twin and differs only in the procedure it names.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.PassVch
{
    public class SelfMadeBillPassService : ISelfMadeBillPassService, IPerThreadDependency
    {
        #region 过账

        #region 通用临时表过账
        /// <summary>
        /// 通用过账
        /// </summary>
        public void Pass_UpdateDraft(IDbContext db, UpdateDraftEntity entity)
        {
            // Kept in a local because the same object is read for the output values once Execute
            // returns.
            SqlDbParameters dbParameters = new SqlDbParameters();

            // Poster, BillNumberID and BillType are not declared on UpdateDraftEntity itself and
            // come from its PassBillIndexEntity base.
            dbParameters.Add("@Poster", entity.Poster);
            dbParameters.Add("@intBillNumberID", entity.BillNumberID);
            dbParameters.Add("@intBillType", entity.BillType);
            dbParameters.Add("@strIndexTableName", entity.IndexTableName);
            dbParameters.Add("@strProductTableName", entity.ProductTableName);
            // The entity's DetailsTableName is sent under the singular name @strDetailTableName;
            // these strings are matched against the procedure's parameter names.
            dbParameters.Add("@strDetailTableName", entity.DetailsTableName);

            // Outputs are seeded with 0 and an empty string and are registered before Execute so
            // the procedure can write them.
            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            // Passing db.Transaction makes this call part of the caller's open transaction, so its
            // changes stand or fall with the rest of the posting.
            db.Execute("GP_Post_UpdateDraft_Selfmade", dbParameters, db.Transaction
                , commandType: CommandType.StoredProcedure);

            // Read after Execute; the values are whatever the procedure wrote into the output
            // parameters.
            var returnValue = dbParameters.Get<Int32>("@intReturn");
            var msg = dbParameters.Get<string>("@strMsg");

            // Zero is success and the method simply returns; any other code, such as 2 with a
            // message text, becomes PromptException(2, message) and nothing after this point runs.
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
        public void Pass_UpdateSelfMadeTaskBill(IDbContext db, PassBillIndexEntity entity)
        {
            // Only the bill number ID and type are sent here, with no Poster or table names,
            // unlike Pass_UpdateDraft.
            SqlDbParameters dbParameters = new SqlDbParameters();

            dbParameters.Add("@intBillNumberID", entity.BillNumberID);
            dbParameters.Add("@intBillType", entity.BillType);
            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            // Same transaction rule as Pass_UpdateDraft: it joins db.Transaction, and a failure
            // reported through @intReturn is raised below.
            db.Execute("GP_Post_UpdateSelfMadeTaskBill", dbParameters, db.Transaction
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
        /// 序列号【自制件出库单 生产】
        /// </summary>
        public void Post_Serial_SelfMadeMaterial(IDbContext db, SelfMadeSerialPostEntity serialEntity)
        {
            // Nine inputs: DetailsTableName, BillDate, KID, EID and WID are declared on
            // SelfMadeSerialPostEntity, while Poster, BillNumberID, BillType and SID come from its
            // base.
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@strDetailTableName", serialEntity.DetailsTableName);
            dbParameters.Add("@Poster", serialEntity.Poster);
            dbParameters.Add("@intBillNumberID", serialEntity.BillNumberID);
            dbParameters.Add("@intBillType", serialEntity.BillType);
            dbParameters.Add("@datBillDate", serialEntity.BillDate);
            dbParameters.Add("@intKID", serialEntity.KID);
            dbParameters.Add("@intSID", serialEntity.SID);
            dbParameters.Add("@intWID", serialEntity.WID);
            dbParameters.Add("@intEID", serialEntity.EID);

            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            db.Execute("Gp_Serial_SelfMadeMaterial", dbParameters, db.Transaction
                , commandType: CommandType.StoredProcedure);

            var returnValue = dbParameters.Get<Int32>("@intReturn");
            var msg = dbParameters.Get<string>("@strMsg");

            if (returnValue != 0)
            {
                throw new PromptException(returnValue, msg);
            }
        }

        /// <summary>
        /// Whole-bill counterpart of Post_Serial_SelfMadeMaterial with identical inputs and
        /// outputs, but it runs Gp_Serial_SelfMadeMaterial_AllModify.
        /// </summary>
        public void Post_AllModify_Serial_SelfMadeMaterial(IDbContext db, SelfMadeSerialPostEntity serialEntity)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@strDetailTableName", serialEntity.DetailsTableName);
            dbParameters.Add("@Poster", serialEntity.Poster);
            dbParameters.Add("@intBillNumberID", serialEntity.BillNumberID);
            dbParameters.Add("@intBillType", serialEntity.BillType);
            dbParameters.Add("@datBillDate", serialEntity.BillDate);
            dbParameters.Add("@intKID", serialEntity.KID);
            dbParameters.Add("@intSID", serialEntity.SID);
            dbParameters.Add("@intWID", serialEntity.WID);
            dbParameters.Add("@intEID", serialEntity.EID);

            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            db.Execute("Gp_Serial_SelfMadeMaterial_AllModify", dbParameters, db.Transaction
                , commandType: CommandType.StoredProcedure);

            var returnValue = dbParameters.Get<Int32>("@intReturn");
            var msg = dbParameters.Get<string>("@strMsg");

            if (returnValue != 0)
            {
                throw new PromptException(returnValue, msg);
            }
        }


        /// <summary>
        /// Sends the same nine values as the material method, with EID listed before KID, to
        /// Gp_Serial_SelfMadeProduct.
        /// </summary>
        public void Post_Serial_SelfMadeProduct(IDbContext db, SelfMadeSerialPostEntity serialEntity)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@strDetailTableName", serialEntity.DetailsTableName);
            dbParameters.Add("@Poster", serialEntity.Poster);
            dbParameters.Add("@intBillNumberID", serialEntity.BillNumberID);
            dbParameters.Add("@intBillType", serialEntity.BillType);
            dbParameters.Add("@datBillDate", serialEntity.BillDate);
            dbParameters.Add("@intEID", serialEntity.EID);
            dbParameters.Add("@intKID", serialEntity.KID);
            dbParameters.Add("@intSID", serialEntity.SID);
            dbParameters.Add("@intWID", serialEntity.WID);

            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            db.Execute("Gp_Serial_SelfMadeProduct", dbParameters, db.Transaction
                , commandType: CommandType.StoredProcedure);

            var returnValue = dbParameters.Get<Int32>("@intReturn");
            var msg = dbParameters.Get<string>("@strMsg");

            if (returnValue != 0)
            {
                throw new PromptException(returnValue, msg);
            }
        }

        /// <summary>
        /// Counterpart of Post_Serial_SelfMadeProduct that names the _AllModify procedure; the two
        /// parameter lists are identical.
        /// </summary>
        public void Post_AllModify_Serial_SelfMadeProduct(IDbContext db, SelfMadeSerialPostEntity serialEntity)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@strDetailTableName", serialEntity.DetailsTableName);
            dbParameters.Add("@Poster", serialEntity.Poster);
            dbParameters.Add("@intBillNumberID", serialEntity.BillNumberID);
            dbParameters.Add("@intBillType", serialEntity.BillType);
            dbParameters.Add("@datBillDate", serialEntity.BillDate);
            dbParameters.Add("@intEID", serialEntity.EID);
            dbParameters.Add("@intKID", serialEntity.KID);
            dbParameters.Add("@intSID", serialEntity.SID);
            dbParameters.Add("@intWID", serialEntity.WID);

            dbParameters.AddOutParams("@intReturn", 0, DbType.Int32);
            dbParameters.AddOutParams("@strMsg", "", DbType.String);

            db.Execute("Gp_Serial_SelfMadeProduct_AllModify", dbParameters, db.Transaction
                , commandType: CommandType.StoredProcedure);

            var returnValue = dbParameters.Get<Int32>("@intReturn");
            var msg = dbParameters.Get<string>("@strMsg");

            // As in every method here, the exception carries the procedure's own code and text, so
            // callers receive them exactly as the procedure set them.
            if (returnValue != 0)
            {
                throw new PromptException(returnValue, msg);
            }
        }
        #endregion

        #endregion
    }
}
