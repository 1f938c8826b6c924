/*
 * Reads and writes stock records in Bas_Stock and their fifty user-defined values in
 * Bas_KType_UserDefine through the database context held by the base class. Inserts and updates of
 * the stock record go through stored procedures, while GetAll and the custom value methods send
 * SQL text. Every write passes _dbContext.Transaction, so it takes part in whatever transaction
 * the context currently holds. Delete and StopOrStart do no SQL themselves: they set the table
 * name on a wrapper entity and hand it to the base class. The custom value methods do not look the
 * record up and need its KID from the caller.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;
using System.Data;
using System.Linq;
using Galbenia.Dependency;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Stock
{
    /// <summary>
    /// Repository for TB_Bas_Stock_Entity that overrides the base CRUD members to match the
    /// Bas_Stock schema and adds methods for the user-defined value row keyed by KID.
    /// </summary>
    public class StockRepository : RepositoryBase<TB_Bas_Stock_Entity>, IStockRepository, ITransientDependency
    {
        /// <summary>
        /// The context is handed to the base class, which exposes it as _dbContext for every query
        /// and command below.
        /// </summary>
        public StockRepository(IDbContext dbContext) : base(dbContext)
        {

        }

        /// <summary>
        /// Only a DeleteEntity is acted on. Any other IEntity, including null, makes the method
        /// return without calling the base and without any error, so the caller gets no sign that
        /// nothing was deleted.
        /// </summary>
        public override void Delete(TelriDor.IEntity entity)
        {
            var deleteEntity = entity as DeleteEntity;
            if (deleteEntity != null)
            {
                // The table name is set on the passed object itself, so the caller's DeleteEntity
                // still carries "Bas_Stock" after the call.
                deleteEntity.Table = "Bas_Stock";//设置删除实体的表名，记得对应
                base.Delete(deleteEntity);
            }
        }

        /// <summary>
        /// Reads every row of Bas_Stock, because the SQL has no WHERE clause. Rows with deleted set
        /// are included, so callers must filter them out themselves.
        /// </summary>
        public override IQueryable<TB_Bas_Stock_Entity> GetAll()
        {
            // KID is aliased to Id so it maps onto the entity's Id property. Properties such as
            // ProvinceName, CityName, PostCode, Mobile and the negative-stock flags have no column
            // here, so they stay at their default values on the returned entities.
            var sql = @"SELECT KID as Id
          ,typeId
          ,parid
          ,level
          ,sonnum
          ,soncount
          ,FullName
          ,Name
          ,UserCode
          ,Comment
          ,deleted
          ,[Address]
          ,Tel
          ,LinkMan
          ,PyCode
          ,SID
          ,WdSyncFlag
          FROM dbo.Bas_Stock; ";

            // The fixed SQL has already gone to the database, so LINQ operators applied to the
            // returned IQueryable work on the rows it produced and do not change the SQL.
            return _dbContext.Query<TB_Bas_Stock_Entity>(sql).AsQueryable();
        }

        /// <summary>
        /// Adds a stock record through the stored procedure Gp_InsertK and returns the int that the
        /// procedure writes to its output parameter. Parid is sent here, while Update sends TypeId
        /// instead.
        /// </summary>
        public override int Insert(TB_Bas_Stock_Entity entity)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@Parid", entity.Parid);
            parameters.Add("@UserCode", entity.UserCode);
            parameters.Add("@FullName", entity.FullName);
            parameters.Add("@Name", entity.Name);
            parameters.Add("@Comment", entity.Comment);
            parameters.Add("@LinkMan", entity.LinkMan);
            parameters.Add("@Tel", entity.Tel);
            // The address value is taken from the entity's Add property, not from a property named
            // Address.
            parameters.Add("@Address", entity.Add);
            parameters.Add("@ProvinceName", entity.ProvinceName);
            parameters.Add("@CityName", entity.CityName);
            parameters.Add("@ExpAreaName", entity.ExpAreaName);
            parameters.Add("@PostCode", entity.PostCode);
            parameters.Add("@Mobile", entity.Mobile);
            parameters.Add("@PyCode", entity.PyCode);
            parameters.Add("@Sid", entity.SID);
            parameters.Add("@AllowNegativeStock", entity.AllowNegativeStock);
            parameters.Add("@AllowRealNegativeStock", entity.AllowRealNegativeStock);
            // The parameter name is passed exactly as written, including the trailing space.
            parameters.Add("@ImportType ", entity.ImportType);
            // Declared as an Int32 output parameter with a starting value of 0. Its value can only
            // be read after Execute has returned.
            parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
            _dbContext.Execute("Gp_InsertK", parameters, _dbContext.Transaction, null, CommandType.StoredProcedure);
            // Reads back the value the procedure assigned. If the procedure never sets it, the
            // result is whatever the provider returns for the output parameter, for example the
            // starting 0 or a database null.
            return parameters.Get<int>("@returnValue");
        }

        /// <summary>
        /// Changes a stock record through Gp_UpdateK. Unlike Insert, it sends TypeId but no Parid,
        /// no ImportType and no output parameter, so the method returns no result and the procedure
        /// alone decides which row changes.
        /// </summary>
        public override void Update(TB_Bas_Stock_Entity entity)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@TypeId", entity.TypeId);
            parameters.Add("@UserCode", entity.UserCode);
            parameters.Add("@FullName", entity.FullName);
            parameters.Add("@Name", entity.Name);
            parameters.Add("@Comment", entity.Comment);
            parameters.Add("@LinkMan", entity.LinkMan);
            parameters.Add("@Tel", entity.Tel);
            parameters.Add("@Address", entity.Add);
            parameters.Add("@PyCode", entity.PyCode);
            parameters.Add("@SID", entity.SID);
            parameters.Add("@AllowNegativeStock", entity.AllowNegativeStock);
            parameters.Add("@AllowRealNegativeStock", entity.AllowRealNegativeStock);
            parameters.Add("@ProvinceName", entity.ProvinceName);
            parameters.Add("@CityName", entity.CityName);
            parameters.Add("@ExpAreaName", entity.ExpAreaName);
            parameters.Add("@PostCode", entity.PostCode);
            parameters.Add("@Mobile", entity.Mobile);
            _dbContext.Execute("Gp_UpdateK", parameters, _dbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Inserts the user-defined value row for the stock record kid. It returns without writing
        /// when the entity is null or counts as empty. No check is made for an existing row, so
        /// this method fits a new record and UpdateCustomValue fits the other cases.
        /// </summary>
        public void InsertCustomValue(CustomValueEntity customValueEntity, int kid)
        {
            if (customValueEntity == null) return;
            // The emptiness test is not the same for every field. UD1–UD10 and UD31–UD50 count as
            // empty only when null, while UD11–UD30 count as empty when null or "". For example,
            // UD12 = "" with every other field null skips the insert, but UD5 = "" with every
            // other field null still inserts a row.
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null && customValueEntity.UD3 == null && customValueEntity.UD4 == null && customValueEntity.UD5 == null && customValueEntity.UD6 == null && customValueEntity.UD7 == null && customValueEntity.UD8 == null && customValueEntity.UD9 == null && customValueEntity.UD10 == null &&
                (customValueEntity.UD11 == null || customValueEntity.UD11 == "") && (customValueEntity.UD12 == null || customValueEntity.UD12 == "") && (customValueEntity.UD13 == null || customValueEntity.UD13 == "") && (customValueEntity.UD14 == null || customValueEntity.UD14 == "") && (customValueEntity.UD15 == null || customValueEntity.UD15 == "") &&
                (customValueEntity.UD16 == null || customValueEntity.UD16 == "") && (customValueEntity.UD17 == null || customValueEntity.UD17 == "") && (customValueEntity.UD18 == null || customValueEntity.UD18 == "") && (customValueEntity.UD19 == null || customValueEntity.UD19 == "") && (customValueEntity.UD20 == null || customValueEntity.UD20 == "") &&
                (customValueEntity.UD21 == null || customValueEntity.UD21 == "") && (customValueEntity.UD22 == null || customValueEntity.UD22 == "") && (customValueEntity.UD23 == null || customValueEntity.UD23 == "") && (customValueEntity.UD24 == null || customValueEntity.UD24 == "") && (customValueEntity.UD25 == null || customValueEntity.UD25 == "") &&
                (customValueEntity.UD26 == null || customValueEntity.UD26 == "") && (customValueEntity.UD27 == null || customValueEntity.UD27 == "") && (customValueEntity.UD28 == null || customValueEntity.UD28 == "") && (customValueEntity.UD29 == null || customValueEntity.UD29 == "") && (customValueEntity.UD30 == null || customValueEntity.UD30 == "") &&
                customValueEntity.UD31 == null && customValueEntity.UD32 == null && customValueEntity.UD33 == null && customValueEntity.UD34 == null && customValueEntity.UD35 == null && customValueEntity.UD36 == null && customValueEntity.UD37 == null && customValueEntity.UD38 == null && customValueEntity.UD39 == null && customValueEntity.UD40 == null &&
                customValueEntity.UD41 == null && customValueEntity.UD42 == null && customValueEntity.UD43 == null && customValueEntity.UD44 == null && customValueEntity.UD45 == null && customValueEntity.UD46 == null && customValueEntity.UD47 == null && customValueEntity.UD48 == null && customValueEntity.UD49 == null && customValueEntity.UD50 == null)
                return;
            var parameters = new SqlDbParameters();
            // UD1–UD30 are sent with null replaced by string.Empty, so those columns receive ''
            // rather than a database null.
            parameters.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            parameters.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            parameters.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            parameters.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            parameters.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            parameters.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            parameters.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            parameters.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            parameters.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            parameters.Add("@ud10", customValueEntity.UD10 ?? string.Empty);
            parameters.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            parameters.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            parameters.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            parameters.Add("@ud14", customValueEntity.UD14 ?? string.Empty);
            parameters.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            parameters.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            parameters.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            parameters.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            parameters.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            parameters.Add("@ud20", customValueEntity.UD20 ?? string.Empty);
            parameters.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            parameters.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            parameters.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            parameters.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            parameters.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            parameters.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            parameters.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            parameters.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            parameters.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            parameters.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            // For UD31–UD50 the "?? null" leaves the value as it is, so a null field is sent as a
            // null parameter rather than as an empty string.
            parameters.Add("@ud31", customValueEntity.UD31 ?? null);
            parameters.Add("@ud32", customValueEntity.UD32 ?? null);
            parameters.Add("@ud33", customValueEntity.UD33 ?? null);
            parameters.Add("@ud34", customValueEntity.UD34 ?? null);
            parameters.Add("@ud35", customValueEntity.UD35 ?? null);
            parameters.Add("@ud36", customValueEntity.UD36 ?? null);
            parameters.Add("@ud37", customValueEntity.UD37 ?? null);
            parameters.Add("@ud38", customValueEntity.UD38 ?? null);
            parameters.Add("@ud39", customValueEntity.UD39 ?? null);
            parameters.Add("@ud40", customValueEntity.UD40 ?? null);
            parameters.Add("@ud41", customValueEntity.UD41 ?? null);
            parameters.Add("@ud42", customValueEntity.UD42 ?? null);
            parameters.Add("@ud43", customValueEntity.UD43 ?? null);
            parameters.Add("@ud44", customValueEntity.UD44 ?? null);
            parameters.Add("@ud45", customValueEntity.UD45 ?? null);
            parameters.Add("@ud46", customValueEntity.UD46 ?? null);
            parameters.Add("@ud47", customValueEntity.UD47 ?? null);
            parameters.Add("@ud48", customValueEntity.UD48 ?? null);
            parameters.Add("@ud49", customValueEntity.UD49 ?? null);
            parameters.Add("@ud50", customValueEntity.UD50 ?? null);
            // The record key is bound as @id and written into the KID column. The values list puts
            // @id first to match the column order.
            parameters.Add("@id", kid);

            _dbContext.Execute(@"insert into Bas_kType_UserDefine(KID,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,
UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)
                values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50)", parameters, _dbContext.Transaction);
        }

        /// <summary>
        /// Brings the user-defined value row for kid in line with the entity. A null entity returns
        /// at once and leaves any existing row alone. An entity that counts as empty deletes the
        /// row. Any other entity updates the row if it exists and inserts it if it does not.
        /// </summary>
        public void UpdateCustomValue(CustomValueEntity customValueEntity, int kid)
        {
            if (customValueEntity == null) return;
            // Uses the same field-by-field emptiness rules as InsertCustomValue. Here, though, an
            // empty entity means "clear the values": the existing row is deleted instead of the
            // call being skipped.
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null && customValueEntity.UD3 == null && customValueEntity.UD4 == null && customValueEntity.UD5 == null && customValueEntity.UD6 == null && customValueEntity.UD7 == null && customValueEntity.UD8 == null && customValueEntity.UD9 == null && customValueEntity.UD10 == null &&
                (customValueEntity.UD11 == null || customValueEntity.UD11 == "") && (customValueEntity.UD12 == null || customValueEntity.UD12 == "") && (customValueEntity.UD13 == null || customValueEntity.UD13 == "") && (customValueEntity.UD14 == null || customValueEntity.UD14 == "") && (customValueEntity.UD15 == null || customValueEntity.UD15 == "") &&
                (customValueEntity.UD16 == null || customValueEntity.UD16 == "") && (customValueEntity.UD17 == null || customValueEntity.UD17 == "") && (customValueEntity.UD18 == null || customValueEntity.UD18 == "") && (customValueEntity.UD19 == null || customValueEntity.UD19 == "") && (customValueEntity.UD20 == null || customValueEntity.UD20 == "") &&
                (customValueEntity.UD21 == null || customValueEntity.UD21 == "") && (customValueEntity.UD22 == null || customValueEntity.UD22 == "") && (customValueEntity.UD23 == null || customValueEntity.UD23 == "") && (customValueEntity.UD24 == null || customValueEntity.UD24 == "") && (customValueEntity.UD25 == null || customValueEntity.UD25 == "") &&
                (customValueEntity.UD26 == null || customValueEntity.UD26 == "") && (customValueEntity.UD27 == null || customValueEntity.UD27 == "") && (customValueEntity.UD28 == null || customValueEntity.UD28 == "") && (customValueEntity.UD29 == null || customValueEntity.UD29 == "") && (customValueEntity.UD30 == null || customValueEntity.UD30 == "") &&
                customValueEntity.UD31 == null && customValueEntity.UD32 == null && customValueEntity.UD33 == null && customValueEntity.UD34 == null && customValueEntity.UD35 == null && customValueEntity.UD36 == null && customValueEntity.UD37 == null && customValueEntity.UD38 == null && customValueEntity.UD39 == null && customValueEntity.UD40 == null &&
                customValueEntity.UD41 == null && customValueEntity.UD42 == null && customValueEntity.UD43 == null && customValueEntity.UD44 == null && customValueEntity.UD45 == null && customValueEntity.UD46 == null && customValueEntity.UD47 == null && customValueEntity.UD48 == null && customValueEntity.UD49 == null && customValueEntity.UD50 == null)
            {
                // The delete uses its own parameter set with only @kid, because none of the UD
                // values are needed to remove the row.
                var parametersDelete = new SqlDbParameters();
                parametersDelete.Add("@kid", kid);
                _dbContext.Execute("delete Bas_KType_UserDefine where Kid=@kid", parametersDelete, _dbContext.Transaction);
                return;
            }
            var parameters = new SqlDbParameters();
            // UD1–UD30 get the same null-to-'' replacement as on insert, so an update overwrites
            // those columns with '' wherever the entity holds null.
            parameters.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            parameters.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            parameters.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            parameters.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            parameters.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            parameters.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            parameters.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            parameters.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            parameters.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            parameters.Add("@ud10", customValueEntity.UD10 ?? string.Empty);
            parameters.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            parameters.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            parameters.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            parameters.Add("@ud14", customValueEntity.UD14 ?? string.Empty);
            parameters.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            parameters.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            parameters.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            parameters.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            parameters.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            parameters.Add("@ud20", customValueEntity.UD20 ?? string.Empty);
            parameters.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            parameters.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            parameters.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            parameters.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            parameters.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            parameters.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            parameters.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            parameters.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            parameters.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            parameters.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            // UD31–UD50 are sent as they are, so a null here sets the column to a database null on
            // update.
            parameters.Add("@ud31", customValueEntity.UD31 ?? null);
            parameters.Add("@ud32", customValueEntity.UD32 ?? null);
            parameters.Add("@ud33", customValueEntity.UD33 ?? null);
            parameters.Add("@ud34", customValueEntity.UD34 ?? null);
            parameters.Add("@ud35", customValueEntity.UD35 ?? null);
            parameters.Add("@ud36", customValueEntity.UD36 ?? null);
            parameters.Add("@ud37", customValueEntity.UD37 ?? null);
            parameters.Add("@ud38", customValueEntity.UD38 ?? null);
            parameters.Add("@ud39", customValueEntity.UD39 ?? null);
            parameters.Add("@ud40", customValueEntity.UD40 ?? null);
            parameters.Add("@ud41", customValueEntity.UD41 ?? null);
            parameters.Add("@ud42", customValueEntity.UD42 ?? null);
            parameters.Add("@ud43", customValueEntity.UD43 ?? null);
            parameters.Add("@ud44", customValueEntity.UD44 ?? null);
            parameters.Add("@ud45", customValueEntity.UD45 ?? null);
            parameters.Add("@ud46", customValueEntity.UD46 ?? null);
            parameters.Add("@ud47", customValueEntity.UD47 ?? null);
            parameters.Add("@ud48", customValueEntity.UD48 ?? null);
            parameters.Add("@ud49", customValueEntity.UD49 ?? null);
            parameters.Add("@ud50", customValueEntity.UD50 ?? null);
            parameters.Add("@id", kid);

            // One batch checks for the row and then updates or inserts it, so the caller needs no
            // separate read. For example, if kid 7 already has a row, every UD column of that row
            // is replaced. If it has none, a new row with KID 7 is created with the same values.
            _dbContext.Execute(@"if exists(select 1 from Bas_KType_UserDefine where Kid=@id)
                   begin
                         update Bas_KType_UserDefine set ud1=@ud1,ud2=@ud2,ud3=@ud3, ud4=@ud4,ud5=@ud5,ud6=@ud6,ud7=@ud7,
                        ud8=@ud8,ud9=@ud9,ud10=@ud10,ud11=@ud11,ud12=@ud12,ud13=@ud13,ud14=@ud14,ud15=@ud15,ud16=@ud16,ud17=@ud17,ud18=@ud18, ud19=@ud19,ud20=@ud20,ud21=@ud21,ud22=@ud22,ud23=@ud23, ud24=@ud24,ud25=@ud25,ud26=@ud26,ud27=@ud27,
                        ud28=@ud28,ud29=@ud29,ud30=@ud30,ud31=@ud31,ud32=@ud32,ud33=@ud33, ud34=@ud34,ud35=@ud35,ud36=@ud36,ud37=@ud37,
                        ud38=@ud38,ud39=@ud39,ud40=@ud40,ud41=@ud41,ud42=@ud42,ud43=@ud43, ud44=@ud44,ud45=@ud45,ud46=@ud46,ud47=@ud47,
                        ud48=@ud48,ud49=@ud49,ud50=@ud50 where Kid=@id
                   end
                   else begin
                    insert into Bas_KType_UserDefine (KID,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,
UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)
                    values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50) end", parameters, _dbContext.Transaction);
        }

        /// <summary>
        /// Only a StartOrStopEntity is acted on. Any other IEntity, including null, makes the
        /// method return silently without calling the base.
        /// </summary>
        public override void StopOrStart(TelriDor.IEntity entity)
        {
            var stopOrStartEntity = entity as StartOrStopEntity; 
            if (stopOrStartEntity != null)
            {
                // As in Delete, the table name is written onto the caller's object before it is
                // handed to the base implementation.
                stopOrStartEntity.Table = "Bas_Stock";//设置表名，记得对应
                base.StopOrStart(stopOrStartEntity);
            }
        }
    }
}
