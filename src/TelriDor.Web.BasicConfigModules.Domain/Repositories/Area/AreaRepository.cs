/*
 * Reads and writes administrative area records: rows come from dbo.Bas_AreaType, while area
 * inserts and updates go through the stored procedures Gp_InsertArea and Gp_UpdateArea. Up to
 * fifty user-defined values per area live in a second table, Bas_ARType_UserDefine, one row per
 * ARID. InsertCustomValue and UpdateCustomValue write that row with parameterised SQL. Delete and
 * StopOrStart only stamp the table name and hand the work to the base repository. Every write
 * passes _dbContext.Transaction, so it joins whatever transaction the context currently holds, and
 * the caller controls commit or rollback.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Area;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using System.Data;
using System.Linq;
using System;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Area
{
    /// <summary>
    /// 行政区划 数据层
    /// </summary>
    public class AreaRepository : RepositoryBase<TB_Bas_AreaType_Entity>, IAreaRepository
    {
        /// <summary>
        /// The context goes to the base class, and every query in this repository runs through the
        /// _dbContext inherited from it.
        /// </summary>
        public AreaRepository(IDbContext dbContext)
            : base(dbContext)
        {

        }

        /// <summary>
        /// Only a DeleteEntity is handled; any other IEntity, or null, makes the method return
        /// without deleting anything and without raising an error.
        /// </summary>
        public override void Delete(IEntity entity)
        {
            var deleteEntity = entity as DeleteEntity;
            if (deleteEntity != null)
            {
                // The table name must be set before the base call, because the base Delete is
                // given only this entity and gets its target table from it.
                deleteEntity.Table = "Bas_AreaType";
                base.Delete(deleteEntity);
            }
        }

        /// <summary>
        /// Returns every area row, including rows whose deleted flag is set, since the SQL has no
        /// WHERE clause.
        /// </summary>
        public override IQueryable<TB_Bas_AreaType_Entity> GetAll()
        {
            // ARID is aliased to Id so the key maps onto the entity's Id property; the other
            // columns map by name.
            string sql =
            @"SELECT ARID as Id
              ,TypeID
              ,parid
              ,Level
              ,sonnum
              ,soncount
              ,FullName
              ,Name
              ,UserCode
              ,Comment
              ,TEL
              ,LinkMan
              ,sysflag
              ,deleted
              ,PyCode
              ,ifCanEdit
              ,ifCanClass
              ,ifCanDel
              FROM dbo.Bas_AreaType; ";

            // Filters a caller adds to the returned IQueryable are not part of this SQL text, so
            // the database always reads the whole table.
            return _dbContext.Query<TB_Bas_AreaType_Entity>(sql).AsQueryable();
        }

        public override int Insert(TB_Bas_AreaType_Entity entity)
        {
            var sqlParameters = new SqlDbParameters();
            // Parid is sent only on insert; Update never passes it, so an area's parent cannot be
            // changed through this repository's Update.
            sqlParameters.Add("@Parid", entity.Parid);
            // The procedure receives the target table name as a fixed parameter rather than from
            // the entity.
            sqlParameters.Add("@DbName", "Bas_AreaType");
            sqlParameters.Add("@UserCode", entity.UserCode);
            sqlParameters.Add("@FullName", entity.FullName);
            sqlParameters.Add("@Name", entity.Name);
            sqlParameters.Add("@Tel", entity.TEL);
            sqlParameters.Add("@LinkMan", entity.LinkMan);
            sqlParameters.Add("@PyCode", entity.PyCode);
            sqlParameters.Add("@Comment", entity.Comment);
            sqlParameters.Add("@ImportType", entity.ImportType);
            // The output parameter starts at 0 and is declared Int32, so the Get<int> read after
            // execution matches its type.
            sqlParameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

            // Runs as a stored procedure inside the context's current transaction; the null
            // argument is passed in the slot before the command type.
            _dbContext.Execute("Gp_InsertArea", sqlParameters, _dbContext.Transaction, null, CommandType.StoredProcedure);

            // Output parameters can be read only after Execute returns.
            return sqlParameters.Get<int>("@returnValue");
        }

        /// <summary>
        /// Updates an existing area identified by TypeID; ImportType and Parid are not sent, so the
        /// procedure cannot receive new values for them from here.
        /// </summary>
        public override void Update(TB_Bas_AreaType_Entity entity)
        {
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@TypeId", entity.TypeID);
            sqlParameters.Add("@UserCode", entity.UserCode);
            sqlParameters.Add("@FullName", entity.FullName);
            sqlParameters.Add("@Name", entity.Name);
            sqlParameters.Add("@Tel", entity.TEL);
            sqlParameters.Add("@LinkMan", entity.LinkMan);
            sqlParameters.Add("@PyCode", entity.PyCode);
            sqlParameters.Add("@Comment", entity.Comment);

            // No value is returned, so callers cannot learn from this method whether a row matched
            // TypeId.
            _dbContext.Execute("Gp_UpdateArea", sqlParameters, _dbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 第二张表 插入或更新自定义数据
        /// </summary>
        public void InsertCustomValue(CustomValueEntity customValueEntity, int arid)
        {
            // A null entity means there is nothing to save and no database call is made.
            if (customValueEntity == null)
                return;
            // An entity counts as empty only under mixed rules: UD1–UD10 and UD31–UD50 must be
            // null, while UD11–UD30 may be null or "". For example, if UD12 is "" and all other
            // fields are null, nothing is written; if UD1 is "" and all others are null, a row is
            // inserted.
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null &&
                customValueEntity.UD3 == null && customValueEntity.UD4 == null &&
              customValueEntity.UD5 == null && customValueEntity.UD6 == null &&
              customValueEntity.UD7 == null && customValueEntity.UD8 == null &&
              customValueEntity.UD9 == null && customValueEntity.UD10 == null &&
              (customValueEntity.UD11 == null || customValueEntity.UD11 == "") && (customValueEntity.UD12 == null || customValueEntity.UD12 == "") &&
              (customValueEntity.UD13 == null || customValueEntity.UD13 == "") && (customValueEntity.UD14 == null || customValueEntity.UD14 == "") &&
              (customValueEntity.UD15 == null || customValueEntity.UD15 == "") && (customValueEntity.UD16 == null || customValueEntity.UD16 == "") &&
              (customValueEntity.UD17 == null || customValueEntity.UD17 == "") && (customValueEntity.UD18 == null || customValueEntity.UD18 == "") &&
              (customValueEntity.UD19 == null || customValueEntity.UD19 == "") && (customValueEntity.UD20 == null || customValueEntity.UD20 == "") &&
              (customValueEntity.UD21 == null || customValueEntity.UD21 == "") && (customValueEntity.UD22 == null || customValueEntity.UD22 == "") &&
              (customValueEntity.UD23 == null || customValueEntity.UD23 == "") && (customValueEntity.UD24 == null || customValueEntity.UD24 == "") &&
              (customValueEntity.UD25 == null || customValueEntity.UD25 == "") && (customValueEntity.UD26 == null || customValueEntity.UD26 == "") &&
              (customValueEntity.UD27 == null || customValueEntity.UD27 == "") && (customValueEntity.UD28 == null || customValueEntity.UD28 == "") &&
              (customValueEntity.UD29 == null || customValueEntity.UD29 == "") && (customValueEntity.UD30 == null || customValueEntity.UD30 == "") &&
              customValueEntity.UD31 == null && customValueEntity.UD32 == null && customValueEntity.UD33 == null && customValueEntity.UD34 == null &&
               customValueEntity.UD35 == null && customValueEntity.UD36 == null && customValueEntity.UD37 == null && customValueEntity.UD38 == null &&
                customValueEntity.UD39 == null && customValueEntity.UD40 == null && customValueEntity.UD41 == null && customValueEntity.UD42 == null &&
                  customValueEntity.UD43 == null && customValueEntity.UD44 == null && customValueEntity.UD45 == null && customValueEntity.UD46 == null &&
                    customValueEntity.UD47 == null && customValueEntity.UD48 == null && customValueEntity.UD49 == null && customValueEntity.UD50 == null)
                return;
            // All fifty UD parameters plus @id are added, because the INSERT below names every
            // column.
            var sqlParameters = new SqlDbParameters();
            // Null values in UD1–UD30 are stored as empty strings, so an inserted row never holds
            // NULL in those columns.
            sqlParameters.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            sqlParameters.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            sqlParameters.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            sqlParameters.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            sqlParameters.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            sqlParameters.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            sqlParameters.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            sqlParameters.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            sqlParameters.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            sqlParameters.Add("@ud10", customValueEntity.UD10 ?? string.Empty);
            sqlParameters.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            sqlParameters.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            sqlParameters.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            sqlParameters.Add("@ud14", customValueEntity.UD14 ?? string.Empty);
            sqlParameters.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            sqlParameters.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            sqlParameters.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            sqlParameters.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            sqlParameters.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            sqlParameters.Add("@ud20", customValueEntity.UD20 ?? string.Empty);
            sqlParameters.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            sqlParameters.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            sqlParameters.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            sqlParameters.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            sqlParameters.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            sqlParameters.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            sqlParameters.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            sqlParameters.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            sqlParameters.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            sqlParameters.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            // The ?? null leaves UD31–UD50 unchanged, so a null value there is sent as null and
            // not replaced with an empty string.
            sqlParameters.Add("@ud31", customValueEntity.UD31 ?? null);
            sqlParameters.Add("@ud32", customValueEntity.UD32 ?? null);
            sqlParameters.Add("@ud33", customValueEntity.UD33 ?? null);
            sqlParameters.Add("@ud34", customValueEntity.UD34 ?? null);
            sqlParameters.Add("@ud35", customValueEntity.UD35 ?? null);
            sqlParameters.Add("@ud36", customValueEntity.UD36 ?? null);
            sqlParameters.Add("@ud37", customValueEntity.UD37 ?? null);
            sqlParameters.Add("@ud38", customValueEntity.UD38 ?? null);
            sqlParameters.Add("@ud39", customValueEntity.UD39 ?? null);
            sqlParameters.Add("@ud40", customValueEntity.UD40 ?? null);
            sqlParameters.Add("@ud41", customValueEntity.UD41 ?? null);
            sqlParameters.Add("@ud42", customValueEntity.UD42 ?? null);
            sqlParameters.Add("@ud43", customValueEntity.UD43 ?? null);
            sqlParameters.Add("@ud44", customValueEntity.UD44 ?? null);
            sqlParameters.Add("@ud45", customValueEntity.UD45 ?? null);
            sqlParameters.Add("@ud46", customValueEntity.UD46 ?? null);
            sqlParameters.Add("@ud47", customValueEntity.UD47 ?? null);
            sqlParameters.Add("@ud48", customValueEntity.UD48 ?? null);
            sqlParameters.Add("@ud49", customValueEntity.UD49 ?? null);
            sqlParameters.Add("@ud50", customValueEntity.UD50 ?? null);


            // The area key becomes the ARID of the custom row, which links it to its Bas_AreaType
            // record.
            sqlParameters.Add("@id", arid);

            // This is a plain INSERT with no existence check, so calling it again for the same
            // arid attempts a second row; UpdateCustomValue is the path that checks first.
            _dbContext.Execute("insert into Bas_ARType_UserDefine(ARID,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)\r\n                values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50)", sqlParameters, _dbContext.Transaction);


        }

        /// <summary>
        /// Synchronises the custom row for arid with the entity: an all-empty entity deletes the
        /// row, and any other entity updates the row or inserts it.
        /// </summary>
        public void UpdateCustomValue(CustomValueEntity customValueEntity, int arid)
        {
            // Unlike an empty entity, a null entity leaves any stored custom row untouched.
            if (customValueEntity == null)
                return;
            // This uses the same emptiness rules as InsertCustomValue: null only for UD1–UD10 and
            // UD31–UD50, and null or "" for UD11–UD30.
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null &&
                customValueEntity.UD3 == null && customValueEntity.UD4 == null &&
              customValueEntity.UD5 == null && customValueEntity.UD6 == null &&
              customValueEntity.UD7 == null && customValueEntity.UD8 == null &&
              customValueEntity.UD9 == null && customValueEntity.UD10 == null &&
              (customValueEntity.UD11 == null || customValueEntity.UD11 == "") && (customValueEntity.UD12 == null || customValueEntity.UD12 == "") &&
              (customValueEntity.UD13 == null || customValueEntity.UD13 == "") && (customValueEntity.UD14 == null || customValueEntity.UD14 == "") &&
              (customValueEntity.UD15 == null || customValueEntity.UD15 == "") && (customValueEntity.UD16 == null || customValueEntity.UD16 == "") &&
              (customValueEntity.UD17 == null || customValueEntity.UD17 == "") && (customValueEntity.UD18 == null || customValueEntity.UD18 == "") &&
              (customValueEntity.UD19 == null || customValueEntity.UD19 == "") && (customValueEntity.UD20 == null || customValueEntity.UD20 == "") &&
              (customValueEntity.UD21 == null || customValueEntity.UD21 == "") && (customValueEntity.UD22 == null || customValueEntity.UD22 == "") &&
              (customValueEntity.UD23 == null || customValueEntity.UD23 == "") && (customValueEntity.UD24 == null || customValueEntity.UD24 == "") &&
              (customValueEntity.UD25 == null || customValueEntity.UD25 == "") && (customValueEntity.UD26 == null || customValueEntity.UD26 == "") &&
              (customValueEntity.UD27 == null || customValueEntity.UD27 == "") && (customValueEntity.UD28 == null || customValueEntity.UD28 == "") &&
              (customValueEntity.UD29 == null || customValueEntity.UD29 == "") && (customValueEntity.UD30 == null || customValueEntity.UD30 == "") &&
              customValueEntity.UD31 == null && customValueEntity.UD32 == null && customValueEntity.UD33 == null && customValueEntity.UD34 == null &&
               customValueEntity.UD35 == null && customValueEntity.UD36 == null && customValueEntity.UD37 == null && customValueEntity.UD38 == null &&
                customValueEntity.UD39 == null && customValueEntity.UD40 == null && customValueEntity.UD41 == null && customValueEntity.UD42 == null &&
                  customValueEntity.UD43 == null && customValueEntity.UD44 == null && customValueEntity.UD45 == null && customValueEntity.UD46 == null &&
                    customValueEntity.UD47 == null && customValueEntity.UD48 == null && customValueEntity.UD49 == null && customValueEntity.UD50 == null)
            {
                //如果已经存在表2记录，自定义大offer节点不存在自定义数据，则删除数据库保存的记录
                var sqlParameters1 = new SqlDbParameters();
                // The delete uses its own parameter set, because the main set is built only when
                // there is data to save.
                sqlParameters1.Add("@arid", arid);
                // Deleting when no row exists affects nothing, so this branch is harmless for
                // areas that never had custom data.
                _dbContext.Execute("delete Bas_ARType_UserDefine where ARID=@arid", sqlParameters1, _dbContext.Transaction);
                return;
            }

            // The parameter set is rebuilt with the same defaults as InsertCustomValue, so an
            // updated row and a freshly inserted row store null the same way.
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            sqlParameters.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            sqlParameters.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            sqlParameters.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            sqlParameters.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            sqlParameters.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            sqlParameters.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            sqlParameters.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            sqlParameters.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            sqlParameters.Add("@ud10", customValueEntity.UD10 ?? string.Empty);
            sqlParameters.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            sqlParameters.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            sqlParameters.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            sqlParameters.Add("@ud14", customValueEntity.UD14 ?? string.Empty);
            sqlParameters.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            sqlParameters.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            sqlParameters.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            sqlParameters.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            sqlParameters.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            sqlParameters.Add("@ud20", customValueEntity.UD20 ?? string.Empty);
            sqlParameters.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            sqlParameters.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            sqlParameters.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            sqlParameters.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            sqlParameters.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            sqlParameters.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            sqlParameters.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            sqlParameters.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            sqlParameters.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            sqlParameters.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            // The UPDATE below sets all fifty columns, so a null UD31–UD50 clears the stored value
            // to NULL instead of keeping the old one.
            sqlParameters.Add("@ud31", customValueEntity.UD31 ?? null);
            sqlParameters.Add("@ud32", customValueEntity.UD32 ?? null);
            sqlParameters.Add("@ud33", customValueEntity.UD33 ?? null);
            sqlParameters.Add("@ud34", customValueEntity.UD34 ?? null);
            sqlParameters.Add("@ud35", customValueEntity.UD35 ?? null);
            sqlParameters.Add("@ud36", customValueEntity.UD36 ?? null);
            sqlParameters.Add("@ud37", customValueEntity.UD37 ?? null);
            sqlParameters.Add("@ud38", customValueEntity.UD38 ?? null);
            sqlParameters.Add("@ud39", customValueEntity.UD39 ?? null);
            sqlParameters.Add("@ud40", customValueEntity.UD40 ?? null);
            sqlParameters.Add("@ud41", customValueEntity.UD41 ?? null);
            sqlParameters.Add("@ud42", customValueEntity.UD42 ?? null);
            sqlParameters.Add("@ud43", customValueEntity.UD43 ?? null);
            sqlParameters.Add("@ud44", customValueEntity.UD44 ?? null);
            sqlParameters.Add("@ud45", customValueEntity.UD45 ?? null);
            sqlParameters.Add("@ud46", customValueEntity.UD46 ?? null);
            sqlParameters.Add("@ud47", customValueEntity.UD47 ?? null);
            sqlParameters.Add("@ud48", customValueEntity.UD48 ?? null);
            sqlParameters.Add("@ud49", customValueEntity.UD49 ?? null);
            sqlParameters.Add("@ud50", customValueEntity.UD50 ?? null);
            // @id serves both the existence check and the WHERE clause or ARID value in the batch.
            sqlParameters.Add("@id", arid);

            // A single batch checks for a row with this ARID, then either overwrites every UD
            // column or inserts a new row. For example, if an area already has a row and only UD2
            // is supplied, UD1 becomes '' and UD31 becomes NULL.
            _dbContext.Execute("if exists(select 1 from Bas_ARType_UserDefine where ARID=@id)\r\n                   begin\r\n                         update Bas_ARType_UserDefine set ud1=@ud1,ud2=@ud2,ud3=@ud3, ud4=@ud4,ud5=@ud5,ud6=@ud6,ud7=@ud7,\r\n                        ud8=@ud8,ud9=@ud9,ud10=@ud10,ud11=@ud11,ud12=@ud12,ud13=@ud13,ud14=@ud14,ud15=@ud15,ud16=@ud16,ud17=@ud17,ud18=@ud18,ud19=@ud19,ud20=@ud20,ud21=@ud21,ud22=@ud22,ud23=@ud23,ud24=@ud24,ud25=@ud25,ud26=@ud26,ud27=@ud27,ud28=@ud28,ud29=@ud29,ud30=@ud30,ud31=@ud31,ud32=@ud32,ud33=@ud33,ud34=@ud34,ud35=@ud35,ud36=@ud36,ud37=@ud37,ud38=@ud38,ud39=@ud39,ud40=@ud40,ud41=@ud41,ud42=@ud42,ud43=@ud43,ud44=@ud44,ud45=@ud45,ud46=@ud46,ud47=@ud47,ud48=@ud48,ud49=@ud49,ud50=@ud50 where ARID=@id\r\n                   end\r\n                   else begin\r\n                    insert into Bas_ARType_UserDefine ( ARID,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)\r\n                    values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50) end", sqlParameters, _dbContext.Transaction);

        }

        /// <summary>
        /// This has the same shape as Delete: only a StartOrStopEntity is acted on, and any other
        /// IEntity makes the call a silent no-op.
        /// </summary>
        public override void StopOrStart(IEntity entity)
        {
            var startOrStopEntity = entity as StartOrStopEntity;
            if (startOrStopEntity != null)
            {
                // The table name is set here for the base StopOrStart, which receives nothing else
                // that names the target table.
                startOrStopEntity.Table = "Bas_AreaType";
                base.StopOrStart(startOrStopEntity);
            }
        }
    }
}
