/*
 * Maps item rows in Bas_PQItems to TB_Bas_QcItem_Entity. It reads the whole table with plain SQL,
 * creates and changes rows through the stored procedures Gp_InsertQcItem and Gp_UpdateQcItem, and
 * hands delete and start/stop to the base repository after setting the table name. Side tables
 * keyed by the item id are kept alongside it: one row of fifty user-defined values in
 * Bas_PQItems_UserDefine, pictures in Bas_PQ_Picture, and attachments in Bas_AttachFiles. The
 * item's WithPic and withfile flags are updated to match those side tables. Every write passes
 * _dbContext.Transaction, so when the caller has opened a transaction, Insert and the later
 * custom-value, picture and file calls commit or roll back together. BatchModify sends a set of
 * items and field choices to GP_QcitemBatchModify in one call.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcItem;
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.QcItem
{
    /// <summary>
    /// 检测项库数据库操作类
    /// </summary>
    public class QcItemRepository : RepositoryBase<TB_Bas_QcItem_Entity>, IQcItemRepository
    {
        /// <summary>
        /// Every query below goes through _dbContext, which is not declared here and so comes from
        /// RepositoryBase. The context passed in therefore decides both the connection and the
        /// transaction that the writes join.
        /// </summary>
        public QcItemRepository(IDbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// 删除检测项
        /// </summary>
        public override void Delete(IEntity entity)
        {
            // Only a DeleteEntity is handled. Any other IEntity falls through, and the call does
            // nothing and raises no exception.
            if (entity is DeleteEntity deleteEntity)
            {
                // The table name is written onto the passed entity before delegating, so the base
                // delete acts on Bas_PQItems. The caller's object is changed as a side effect.
                deleteEntity.Table = "Bas_PQItems";
                base.Delete(deleteEntity);
            }
        }

        /// <summary>
        /// 获取所有检测项
        /// </summary>
        public override IQueryable<TB_Bas_QcItem_Entity> GetAll()
        {
            // The statement has no WHERE, so every row comes back, including rows whose deleted
            // column is set. PQID is aliased to Id so it fills the entity's Id. The WithPic and
            // withfile columns written further down are not selected.
            string sql = @"SELECT PQID as Id
              ,TypeID
              ,parid
              ,Level
              ,sonnum
              ,soncount
              ,FullName
              ,Name
              ,UserCode
              ,Comment
              ,EID
              ,IsBuy
              ,IsSelfmade
              ,IsSubcontract
              ,deleted
              ,PyCode
              ,pqnorm
              FROM dbo.Bas_PQItems; ";
            // AsQueryable only wraps the rows that Query returns. Any filter a caller adds runs
            // after the whole table has been read, not inside the SQL.
            return _dbContext.Query<TB_Bas_QcItem_Entity>(sql).AsQueryable();
        }

        /// <summary>
        /// 插入检测项
        /// </summary>
        public override int Insert(TB_Bas_QcItem_Entity entity)
        {

            // Parameter names must match those declared by Gp_InsertQcItem. TypeID, Level and the
            // other tree columns that GetAll returns are not sent from here.
            SqlDbParameters sqlDbParameter = new SqlDbParameters();
            sqlDbParameter.Add("@Parid", entity.Parid);
            // The target table name is passed to the procedure as a value rather than taken from
            // the entity.
            sqlDbParameter.Add("@DbName", "Bas_PQItems");
            sqlDbParameter.Add("@UserCode", entity.UserCode);
            sqlDbParameter.Add("@FullName", entity.FullName);
            sqlDbParameter.Add("@Name", entity.Name);
            sqlDbParameter.Add("@IsBuy", entity.IsBuy);
            sqlDbParameter.Add("@IsSelfMade", entity.IsSelfMade);
            sqlDbParameter.Add("@IsSubcontract", entity.IsSubcontract);
            sqlDbParameter.Add("@PqNorm", entity.PQNorm);
            sqlDbParameter.Add("@EID", entity.EID);
            sqlDbParameter.Add("@PyCode", entity.PyCode);
            sqlDbParameter.Add("@Comment", entity.Comment);
            sqlDbParameter.Add("@ImportType", entity.ImportType);
            sqlDbParameter.Add("@ShowOrder", entity.ShowOrder);
            // @returnValue is an Output Int32 whose value the procedure sets. The 0 given here is
            // only its starting value.
            sqlDbParameter.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

            // Runs inside _dbContext.Transaction, so before commit the new row can be seen by the
            // custom-value, picture and file statements issued in the same transaction.
            _dbContext.Execute("Gp_InsertQcItem", sqlDbParameter, _dbContext.Transaction, null, CommandType.StoredProcedure);

            // Read only after Execute has returned, because output parameter values are filled
            // once the command has run.
            return sqlDbParameter.Get<int>("@returnValue");
        }

        /// <summary>
        /// 更新检测项
        /// </summary>
        public override void Update(TB_Bas_QcItem_Entity entity)
        {
            // Eleven values are sent and no Id. Parid, ImportType and ShowOrder are not passed, so
            // Update cannot change them. Gp_UpdateQcItem chooses the row to change from these
            // values alone.
            SqlDbParameters sqlDbParameter = new SqlDbParameters();
            sqlDbParameter.Add("@TypeId", entity.TypeID);
            sqlDbParameter.Add("@UserCode", entity.UserCode);
            sqlDbParameter.Add("@FullName", entity.FullName);
            sqlDbParameter.Add("@Name", entity.Name);
            sqlDbParameter.Add("@PyCode", entity.PyCode);
            sqlDbParameter.Add("@Comment", entity.Comment);
            sqlDbParameter.Add("@IsBuy", entity.IsBuy);
            sqlDbParameter.Add("@IsSelfMade", entity.IsSelfMade);
            sqlDbParameter.Add("@IsSubcontract", entity.IsSubcontract);
            sqlDbParameter.Add("@PqNorm", entity.PQNorm);
            sqlDbParameter.Add("@EID", entity.EID);
            _dbContext.Execute("Gp_UpdateQcItem", sqlDbParameter, _dbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 插入检测项的自定义属性
        /// </summary>
        public void InsertCustomValue(CustomValueEntity customValueEntity, int pqid)
        {
            // A null entity means there is nothing to store, so the method returns without
            // touching the database.
            if (customValueEntity == null) return;

            // Skips the insert when every field counts as empty, but the rule is uneven. UD1 to
            // UD10 and UD31 to UD50 count as empty only when null, while UD11 to UD30 also count
            // as empty when "". Example: UD12 = "" with all other fields null is skipped, but UD2
            // = "" with all others null goes on and inserts a row with UD2 stored as "".
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null && customValueEntity.UD3 == null &&
                customValueEntity.UD4 == null && customValueEntity.UD5 == null && customValueEntity.UD6 == null &&
                customValueEntity.UD7 == null && customValueEntity.UD8 == null && customValueEntity.UD9 == null &&
                customValueEntity.UD10 == null &&
                (customValueEntity.UD11 == null || customValueEntity.UD11 == "") &&
                (customValueEntity.UD12 == null || customValueEntity.UD12 == "") &&
                (customValueEntity.UD13 == null || customValueEntity.UD13 == "") &&
                (customValueEntity.UD14 == null || customValueEntity.UD14 == "") &&
                (customValueEntity.UD15 == null || customValueEntity.UD15 == "") &&
                (customValueEntity.UD16 == null || customValueEntity.UD16 == "") &&
                (customValueEntity.UD17 == null || customValueEntity.UD17 == "") &&
                (customValueEntity.UD18 == null || customValueEntity.UD18 == "") &&
                (customValueEntity.UD19 == null || customValueEntity.UD19 == "") &&
                (customValueEntity.UD20 == null || customValueEntity.UD20 == "") &&
                (customValueEntity.UD21 == null || customValueEntity.UD21 == "") &&
                (customValueEntity.UD22 == null || customValueEntity.UD22 == "") &&
                (customValueEntity.UD23 == null || customValueEntity.UD23 == "") &&
                (customValueEntity.UD24 == null || customValueEntity.UD24 == "") &&
                (customValueEntity.UD25 == null || customValueEntity.UD25 == "") &&
                (customValueEntity.UD26 == null || customValueEntity.UD26 == "") &&
                (customValueEntity.UD27 == null || customValueEntity.UD27 == "") &&
                (customValueEntity.UD28 == null || customValueEntity.UD28 == "") &&
                (customValueEntity.UD29 == null || customValueEntity.UD29 == "") &&
                (customValueEntity.UD30 == null || customValueEntity.UD30 == "") &&
                customValueEntity.UD31 == null && customValueEntity.UD32 == null && customValueEntity.UD33 == null &&
                customValueEntity.UD34 == null && customValueEntity.UD35 == null && customValueEntity.UD36 == null &&
                customValueEntity.UD37 == null && customValueEntity.UD38 == null && customValueEntity.UD39 == null &&
                customValueEntity.UD40 == null && customValueEntity.UD41 == null && customValueEntity.UD42 == null &&
                customValueEntity.UD43 == null && customValueEntity.UD44 == null && customValueEntity.UD45 == null &&
                customValueEntity.UD46 == null && customValueEntity.UD47 == null && customValueEntity.UD48 == null &&
                customValueEntity.UD49 == null && customValueEntity.UD50 == null) return;
            // UD1 to UD30 are sent as "" when null, so those columns receive an empty string
            // rather than NULL.
            SqlDbParameters sqlDbParameter = new SqlDbParameters();
            sqlDbParameter.Add("@ud1", customValueEntity.UD1 ?? String.Empty);
            sqlDbParameter.Add("@ud2", customValueEntity.UD2 ?? String.Empty);
            sqlDbParameter.Add("@ud3", customValueEntity.UD3 ?? String.Empty);
            sqlDbParameter.Add("@ud4", customValueEntity.UD4 ?? String.Empty);
            sqlDbParameter.Add("@ud5", customValueEntity.UD5 ?? String.Empty);
            sqlDbParameter.Add("@ud6", customValueEntity.UD6 ?? String.Empty);
            sqlDbParameter.Add("@ud7", customValueEntity.UD7 ?? String.Empty);
            sqlDbParameter.Add("@ud8", customValueEntity.UD8 ?? String.Empty);
            sqlDbParameter.Add("@ud9", customValueEntity.UD9 ?? String.Empty);
            sqlDbParameter.Add("@ud10", customValueEntity.UD10 ?? String.Empty);
            sqlDbParameter.Add("@ud11", customValueEntity.UD11 ?? String.Empty);
            sqlDbParameter.Add("@ud12", customValueEntity.UD12 ?? String.Empty);
            sqlDbParameter.Add("@ud13", customValueEntity.UD13 ?? String.Empty);
            sqlDbParameter.Add("@ud14", customValueEntity.UD14 ?? String.Empty);
            sqlDbParameter.Add("@ud15", customValueEntity.UD15 ?? String.Empty);
            sqlDbParameter.Add("@ud16", customValueEntity.UD16 ?? String.Empty);
            sqlDbParameter.Add("@ud17", customValueEntity.UD17 ?? String.Empty);
            sqlDbParameter.Add("@ud18", customValueEntity.UD18 ?? String.Empty);
            sqlDbParameter.Add("@ud19", customValueEntity.UD19 ?? String.Empty);
            sqlDbParameter.Add("@ud20", customValueEntity.UD20 ?? String.Empty);
            sqlDbParameter.Add("@ud21", customValueEntity.UD21 ?? String.Empty);
            sqlDbParameter.Add("@ud22", customValueEntity.UD22 ?? String.Empty);
            sqlDbParameter.Add("@ud23", customValueEntity.UD23 ?? String.Empty);
            sqlDbParameter.Add("@ud24", customValueEntity.UD24 ?? String.Empty);
            sqlDbParameter.Add("@ud25", customValueEntity.UD25 ?? String.Empty);
            sqlDbParameter.Add("@ud26", customValueEntity.UD26 ?? String.Empty);
            sqlDbParameter.Add("@ud27", customValueEntity.UD27 ?? String.Empty);
            sqlDbParameter.Add("@ud28", customValueEntity.UD28 ?? String.Empty);
            sqlDbParameter.Add("@ud29", customValueEntity.UD29 ?? String.Empty);
            sqlDbParameter.Add("@ud30", customValueEntity.UD30 ?? String.Empty);
            // UD31 to UD50 are passed unchanged, so a null here is stored as NULL rather than "".
            sqlDbParameter.Add("@ud31", customValueEntity.UD31 ?? null);
            sqlDbParameter.Add("@ud32", customValueEntity.UD32 ?? null);
            sqlDbParameter.Add("@ud33", customValueEntity.UD33 ?? null);
            sqlDbParameter.Add("@ud34", customValueEntity.UD34 ?? null);
            sqlDbParameter.Add("@ud35", customValueEntity.UD35 ?? null);
            sqlDbParameter.Add("@ud36", customValueEntity.UD36 ?? null);
            sqlDbParameter.Add("@ud37", customValueEntity.UD37 ?? null);
            sqlDbParameter.Add("@ud38", customValueEntity.UD38 ?? null);
            sqlDbParameter.Add("@ud39", customValueEntity.UD39 ?? null);
            sqlDbParameter.Add("@ud40", customValueEntity.UD40 ?? null);
            sqlDbParameter.Add("@ud41", customValueEntity.UD41 ?? null);
            sqlDbParameter.Add("@ud42", customValueEntity.UD42 ?? null);
            sqlDbParameter.Add("@ud43", customValueEntity.UD43 ?? null);
            sqlDbParameter.Add("@ud44", customValueEntity.UD44 ?? null);
            sqlDbParameter.Add("@ud45", customValueEntity.UD45 ?? null);
            sqlDbParameter.Add("@ud46", customValueEntity.UD46 ?? null);
            sqlDbParameter.Add("@ud47", customValueEntity.UD47 ?? null);
            sqlDbParameter.Add("@ud48", customValueEntity.UD48 ?? null);
            sqlDbParameter.Add("@ud49", customValueEntity.UD49 ?? null);
            sqlDbParameter.Add("@ud50", customValueEntity.UD50 ?? null);
            // @id carries pqid into the PQID column. This value is the only link between the
            // user-defined row and its item.
            sqlDbParameter.Add("@id", pqid);
            // A plain insert with no existence check, so two calls for one pqid attempt two rows.
            // The upsert that handles an existing row is in UpdateCustomValue.
            _dbContext.Execute(
                @"insert into Bas_PQItems_UserDefine(PQID,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)
                values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50)",
                sqlDbParameter, _dbContext.Transaction);
        }

        /// <summary>
        /// 更新检测项的自定义属性
        /// </summary>
        public void UpdateCustomValue(CustomValueEntity customValueEntity, int pqid)
        {
            // A null entity leaves any stored user-defined row untouched. This differs from an
            // entity whose fields are all empty, which deletes the row below.
            if (customValueEntity == null) return;

            // Same emptiness rule as InsertCustomValue, with a different result. Here an all-empty
            // entity removes the stored row instead of doing nothing, so clearing every field of
            // an item deletes its user-defined record.
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null && customValueEntity.UD3 == null && customValueEntity.UD4 == null && customValueEntity.UD5 == null && customValueEntity.UD6 == null && customValueEntity.UD7 == null && customValueEntity.UD8 == null && customValueEntity.UD9 == null && customValueEntity.UD10 == null &&
               (customValueEntity.UD11 == null || customValueEntity.UD11 == "") &&
               (customValueEntity.UD12 == null || customValueEntity.UD12 == "") &&
               (customValueEntity.UD13 == null || customValueEntity.UD13 == "") &&
               (customValueEntity.UD14 == null || customValueEntity.UD14 == "") &&
               (customValueEntity.UD15 == null || customValueEntity.UD15 == "") &&
               (customValueEntity.UD16 == null || customValueEntity.UD16 == "") &&
               (customValueEntity.UD17 == null || customValueEntity.UD17 == "") &&
               (customValueEntity.UD18 == null || customValueEntity.UD18 == "") &&
               (customValueEntity.UD19 == null || customValueEntity.UD19 == "") &&
               (customValueEntity.UD20 == null || customValueEntity.UD20 == "") &&
               (customValueEntity.UD21 == null || customValueEntity.UD21 == "") &&
               (customValueEntity.UD22 == null || customValueEntity.UD22 == "") &&
               (customValueEntity.UD23 == null || customValueEntity.UD23 == "") &&
               (customValueEntity.UD24 == null || customValueEntity.UD24 == "") &&
               (customValueEntity.UD25 == null || customValueEntity.UD25 == "") &&
               (customValueEntity.UD26 == null || customValueEntity.UD26 == "") &&
               (customValueEntity.UD27 == null || customValueEntity.UD27 == "") &&
               (customValueEntity.UD28 == null || customValueEntity.UD28 == "") &&
               (customValueEntity.UD29 == null || customValueEntity.UD29 == "") &&
               (customValueEntity.UD30 == null || customValueEntity.UD30 == "") &&
               customValueEntity.UD31 == null && customValueEntity.UD32 == null && customValueEntity.UD33 == null && customValueEntity.UD34 == null && customValueEntity.UD35 == null && customValueEntity.UD36 == null && customValueEntity.UD37 == null && customValueEntity.UD38 == null && customValueEntity.UD39 == null && customValueEntity.UD40 == null && customValueEntity.UD41 == null && customValueEntity.UD42 == null && customValueEntity.UD43 == null && customValueEntity.UD44 == null && customValueEntity.UD45 == null && customValueEntity.UD46 == null && customValueEntity.UD47 == null && customValueEntity.UD48 == null && customValueEntity.UD49 == null && customValueEntity.UD50 == null)
            {
                SqlDbParameters sqlDbParameterDelete = new SqlDbParameters();
                sqlDbParameterDelete.Add("@pqid", pqid);
                // Deletes by PQID. If no row exists the statement affects nothing and raises no
                // error.
                _dbContext.Execute(
                    "delete Bas_PQItems_UserDefine where PQID=@pqid",
                    sqlDbParameterDelete, _dbContext.Transaction);
                // Returning here is required, because otherwise the upsert below would recreate
                // the row just deleted, filled with empty strings.
                return;
            }

            // Same mapping as in InsertCustomValue: UD1 to UD30 become "" when null, and UD31 to
            // UD50 keep null. The update therefore overwrites all fifty columns, including ones
            // the caller left null.
            var sqlDbParameter = new SqlDbParameters();
            sqlDbParameter.Add("@ud1", customValueEntity.UD1 ?? String.Empty);
            sqlDbParameter.Add("@ud2", customValueEntity.UD2 ?? String.Empty);
            sqlDbParameter.Add("@ud3", customValueEntity.UD3 ?? String.Empty);
            sqlDbParameter.Add("@ud4", customValueEntity.UD4 ?? String.Empty);
            sqlDbParameter.Add("@ud5", customValueEntity.UD5 ?? String.Empty);
            sqlDbParameter.Add("@ud6", customValueEntity.UD6 ?? String.Empty);
            sqlDbParameter.Add("@ud7", customValueEntity.UD7 ?? String.Empty);
            sqlDbParameter.Add("@ud8", customValueEntity.UD8 ?? String.Empty);
            sqlDbParameter.Add("@ud9", customValueEntity.UD9 ?? String.Empty);
            sqlDbParameter.Add("@ud10", customValueEntity.UD10 ?? String.Empty);
            sqlDbParameter.Add("@ud11", customValueEntity.UD11 ?? String.Empty);
            sqlDbParameter.Add("@ud12", customValueEntity.UD12 ?? String.Empty);
            sqlDbParameter.Add("@ud13", customValueEntity.UD13 ?? String.Empty);
            sqlDbParameter.Add("@ud14", customValueEntity.UD14 ?? String.Empty);
            sqlDbParameter.Add("@ud15", customValueEntity.UD15 ?? String.Empty);
            sqlDbParameter.Add("@ud16", customValueEntity.UD16 ?? String.Empty);
            sqlDbParameter.Add("@ud17", customValueEntity.UD17 ?? String.Empty);
            sqlDbParameter.Add("@ud18", customValueEntity.UD18 ?? String.Empty);
            sqlDbParameter.Add("@ud19", customValueEntity.UD19 ?? String.Empty);
            sqlDbParameter.Add("@ud20", customValueEntity.UD20 ?? String.Empty);
            sqlDbParameter.Add("@ud21", customValueEntity.UD21 ?? String.Empty);
            sqlDbParameter.Add("@ud22", customValueEntity.UD22 ?? String.Empty);
            sqlDbParameter.Add("@ud23", customValueEntity.UD23 ?? String.Empty);
            sqlDbParameter.Add("@ud24", customValueEntity.UD24 ?? String.Empty);
            sqlDbParameter.Add("@ud25", customValueEntity.UD25 ?? String.Empty);
            sqlDbParameter.Add("@ud26", customValueEntity.UD26 ?? String.Empty);
            sqlDbParameter.Add("@ud27", customValueEntity.UD27 ?? String.Empty);
            sqlDbParameter.Add("@ud28", customValueEntity.UD28 ?? String.Empty);
            sqlDbParameter.Add("@ud29", customValueEntity.UD29 ?? String.Empty);
            sqlDbParameter.Add("@ud30", customValueEntity.UD30 ?? String.Empty);
            sqlDbParameter.Add("@ud31", customValueEntity.UD31 ?? null);
            sqlDbParameter.Add("@ud32", customValueEntity.UD32 ?? null);
            sqlDbParameter.Add("@ud33", customValueEntity.UD33 ?? null);
            sqlDbParameter.Add("@ud34", customValueEntity.UD34 ?? null);
            sqlDbParameter.Add("@ud35", customValueEntity.UD35 ?? null);
            sqlDbParameter.Add("@ud36", customValueEntity.UD36 ?? null);
            sqlDbParameter.Add("@ud37", customValueEntity.UD37 ?? null);
            sqlDbParameter.Add("@ud38", customValueEntity.UD38 ?? null);
            sqlDbParameter.Add("@ud39", customValueEntity.UD39 ?? null);
            sqlDbParameter.Add("@ud40", customValueEntity.UD40 ?? null);
            sqlDbParameter.Add("@ud41", customValueEntity.UD41 ?? null);
            sqlDbParameter.Add("@ud42", customValueEntity.UD42 ?? null);
            sqlDbParameter.Add("@ud43", customValueEntity.UD43 ?? null);
            sqlDbParameter.Add("@ud44", customValueEntity.UD44 ?? null);
            sqlDbParameter.Add("@ud45", customValueEntity.UD45 ?? null);
            sqlDbParameter.Add("@ud46", customValueEntity.UD46 ?? null);
            sqlDbParameter.Add("@ud47", customValueEntity.UD47 ?? null);
            sqlDbParameter.Add("@ud48", customValueEntity.UD48 ?? null);
            sqlDbParameter.Add("@ud49", customValueEntity.UD49 ?? null);
            sqlDbParameter.Add("@ud50", customValueEntity.UD50 ?? null);
            sqlDbParameter.Add("@id", pqid);
            // One batch does the upsert. If a row for the pqid exists, all fifty columns are
            // overwritten; otherwise a new row is inserted. Example: the first save for item 12
            // inserts; a later save with only UD5 = "x" updates that row, setting UD5 to "x", UD1
            // to UD30 otherwise to "", and UD31 to UD50 to NULL.
            _dbContext.Execute(@"if exists(select 1 from Bas_PQItems_UserDefine where pqid=@id)
                   begin
                         update Bas_PQItems_UserDefine set ud1=@ud1,ud2=@ud2,ud3=@ud3, ud4=@ud4,ud5=@ud5,ud6=@ud6,ud7=@ud7,
                        ud8=@ud8,ud9=@ud9,ud10=@ud10,ud11=@ud11,ud12=@ud12,ud13=@ud13,ud14=@ud14,ud15=@ud15,ud16=@ud16,ud17=@ud17,ud18=@ud18,ud19=@ud19,ud20=@ud20,ud21=@ud21,ud22=@ud22,ud23=@ud23,ud24=@ud24,ud25=@ud25,ud26=@ud26,ud27=@ud27,ud28=@ud28,ud29=@ud29,ud30=@ud30,ud31=@ud31,ud32=@ud32,ud33=@ud33,ud34=@ud34,ud35=@ud35,ud36=@ud36,ud37=@ud37,ud38=@ud38,ud39=@ud39,ud40=@ud40,ud41=@ud41,ud42=@ud42,ud43=@ud43,ud44=@ud44,ud45=@ud45,ud46=@ud46,ud47=@ud47,ud48=@ud48,ud49=@ud49,ud50=@ud50 where pqid=@id
                   end
                   else begin
                    insert into Bas_PQItems_UserDefine ( pqid,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)
                    values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50) end",
                sqlDbParameter, _dbContext.Transaction);
        }


        /// <summary>
        /// 启动或停用
        /// </summary>
        public override void StopOrStart(IEntity entity)
        {
            // Only a StartOrStopEntity is handled. Any other IEntity is ignored without error.
            if (entity is StartOrStopEntity deleteEntity)
            {
                // Table is set on the caller's entity so that the base start/stop acts on
                // Bas_PQItems.
                deleteEntity.Table = "Bas_PQItems"; ;
                base.StopOrStart(deleteEntity);
            }
        }


        /// <summary>
        /// 批量修改检测项  
        /// </summary>
        public void BatchModify(BatchModifyEntity batchModifyEntity)
        {
            // batchModifyEntity is dereferenced directly, so a null argument throws
            // NullReferenceException at the next line.
            SqlDbParameters sqlDbParameter = new SqlDbParameters();
            // The bool is sent as the integer 1 or 0 rather than as a bool parameter.
            sqlDbParameter.Add("@IsPrefix", batchModifyEntity.IsPrefix ? 1 : 0);
            sqlDbParameter.Add("@FieldName", batchModifyEntity.FieldName);
            sqlDbParameter.Add("@FieldValue", batchModifyEntity.FieldValue);
            sqlDbParameter.Add("@FieldText", batchModifyEntity.FieldText);
            sqlDbParameter.Add("@IsBuySet", batchModifyEntity.IsBuySet);
            sqlDbParameter.Add("@IsSelfMadeSet", batchModifyEntity.IsSelfMadeSet);
            sqlDbParameter.Add("@IsSubcontractSet", batchModifyEntity.IsSubcontractSet);
            // SID falls back to 2 when the entity's SID is null.
            sqlDbParameter.Add("@SID", batchModifyEntity.SID ?? 2);
            sqlDbParameter.Add("@IsBuy", batchModifyEntity.IsBuy);
            sqlDbParameter.Add("@IsSelfMade", batchModifyEntity.IsSelfMade);
            sqlDbParameter.Add("@IsSubcontract", batchModifyEntity.IsSubcontract);
            sqlDbParameter.Add("@UserCode", batchModifyEntity.UserCode);
            sqlDbParameter.Add("@FullName", batchModifyEntity.FullName);
            sqlDbParameter.Add("@Pqnorm", batchModifyEntity.PqNorm);
            sqlDbParameter.Add("@Eids", batchModifyEntity.EID);
            // OperateID comes from SessionManager.EID, not from the entity, so its value depends
            // on session state at the moment of the call.
            sqlDbParameter.Add("@OperateID", SessionManager.EID);
            // Pqids is passed through AsEmptyIfNull before being sent. All target item ids reach
            // the procedure through this single parameter.
            sqlDbParameter.Add("@Pqids", batchModifyEntity.Pqids.AsEmptyIfNull());
            // Any exception from the procedure leaves this method. Nothing is rolled back here, so
            // the caller that owns _dbContext.Transaction decides what happens to the transaction.
            try
            {
                _dbContext.Execute("GP_QcitemBatchModify", sqlDbParameter, _dbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Precondition: entity.Id must already hold the saved item's id. It becomes the pictures'
        /// pqid and is the key for the WithPic and default-picture statements.
        /// </summary>
        public void SaveImanges(TB_Bas_QcItem_Entity entity)
        {
            // Picture rows whose pqid currently equals entity.Imgrandom are moved to entity.Id.
            string sql = "UPDATE dbo.Bas_PQ_Picture SET pqid = @pqid WHERE  pqid = @Imgrandom";

            var obj = new
            {
                pqid = entity.Id,
                Imgrandom = entity.Imgrandom

            };
            // Execute returns the number of affected rows. WithPic is set only when at least one
            // picture was moved, and nothing in this method ever sets it back to 0.
            int updateRes = _dbContext.Execute(sql, obj, _dbContext.Transaction);
            if (updateRes > 0)
            {
                _dbContext.Execute("UPDATE Bas_PQItems SET WithPic=1 WHERE pqid=@pqid",
                    new { pqid = entity.Id },
                    _dbContext.Transaction);
            }
            // Runs whether or not any picture moved, so it also covers pictures the item already
            // had.
            string strsql = @"SELECT COUNT(*) FROM Bas_PQ_Picture WHERE pqid=@pqid AND  IsDefault=1 ";
            // When none of the item's pictures is marked default, the one with the smallest _ID
            // becomes default. Example: pictures with _ID 7 and 9 and no default make 7 the
            // default. If the item has no pictures, the subquery is empty and nothing changes.
            if (_dbContext.ExecuteScalar<int>(strsql, new { pqid = entity.Id },
                _dbContext.Transaction) == 0)
            {
                //多张图片操作
                _dbContext.Execute(@"UPDATE Bas_PQ_Picture SET IsDefault=1 WHERE _ID IN( SELECT  TOP 1 _ID FROM Bas_PQ_Picture WHERE pqid = @pqid  ORDER BY _ID)",
                    new { pqid = entity.Id },
                    _dbContext.Transaction);
            }

        }
        /// <summary>
        /// 保存附件到检测项
        /// </summary>
        public void SaveFiles(string guid, int pqid)
        {
            // Attachment rows whose baseguid equals guid are linked to pqid. basetype is not set
            // here.
            _dbContext.Execute("UPDATE Bas_AttachFiles SET baseid=@pqid WHERE baseguid=@guid",
                   new { pqid = pqid, guid = guid },
                   _dbContext.Transaction);
            // The log table is matched on fileguid rather than baseguid, so only log rows whose
            // fileguid equals the same guid are linked.
            _dbContext.Execute("UPDATE Bas_AttachFiles_LOG SET baseid=@pqid WHERE fileguid=@guid",
                   new { pqid = pqid, guid = guid },
                   _dbContext.Transaction);
            // withfile is recomputed from every Bas_AttachFiles row of the item with basetype 8,
            // not only the rows linked above. isnull turns no match into 0. Example: one earlier
            // attachment of basetype 8 keeps withfile at 1 even if guid matched nothing.
            _dbContext.Execute("update Bas_PQItems Set withfile=isnull((select top 1 1 from Bas_AttachFiles where baseid=Bas_PQItems.pqid and basetype=8),0) where pqid=@pqid",
                   new { pqid = pqid },
                   _dbContext.Transaction);
        }
    }
}
