/*
 * Reads and writes rows of the Bas_SType table and the custom values for those rows in
 * Bas_SType_UserDefine. GetAll returns every row from one fixed SELECT. Insert and Update send the
 * entity's fields, plus SessionManager.EID, to the stored procedures Gp_InsertS and Gp_UpdateS.
 * The two custom-value methods write fifteen string columns keyed by the row's sid. Every write
 * runs on the transaction taken from the context cast to IORMContext, so these calls join whatever
 * transaction that context currently holds. Delete and StopOrStart only point a generic entity at
 * the Bas_SType table and hand it to the base class.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stype;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Stype
{
    /// <summary>
    /// Overrides the base repository's CRUD members for TB_Bas_Stype_Entity and adds the
    /// custom-value writes that IStypeRepository exposes.
    /// </summary>
    public class StypeRepository : RepositoryBase<TB_Bas_Stype_Entity>, IStypeRepository
    {
        #region 构造方法

        /// <summary>
        /// Passes the context to the base class; the query and write methods below reach it through
        /// _dbContext.
        /// </summary>
        public StypeRepository(IDbContext dbContext) : base(dbContext) { }

        #endregion

        #region 重写方法

        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="entity"></param>
        public override void Delete(TelriDor.IEntity entity)
        {
            // An entity that is not a DeleteEntity fails the as-cast, so nothing is deleted and no
            // exception is raised.
            DeleteEntity delEntity = entity as DeleteEntity;
            if (delEntity != null)
            {
                // Sets the target table on the caller's object before the base delete runs, so the
                // base class acts on Bas_SType whatever Table held before.
                delEntity.Table = "Bas_SType";
                base.Delete(delEntity);
            }
        }

        /// <summary>
        /// 查询所有的对象集合
        /// </summary>
        /// <returns></returns>
        public override System.Linq.IQueryable<TB_Bas_Stype_Entity> GetAll()
        {
            // SID is aliased to Id so the key maps onto the entity's Id property. The statement
            // has no WHERE clause, so every row is read, including ones whose deleted column is
            // set.
            var sql = @"SELECT SID as Id
                          ,TypeId
                          ,parid
                          ,[Level]
                          ,sonnum
                          ,soncount
                          ,FullName
                          ,Name
                          ,UserCode
                          ,Comment
                          ,LinkMan
                          ,[Address]
                          ,Tel
                          ,PostCode
                          ,TaxNo
                          ,Bank
                          ,Account
                          ,deleted
                          ,PyCode
                          ,ClientBID
                          ,ProviderBID
                          ,PriceType
                          ,AFID1
                          ,AFID2
                          ,AFID3
                          ,AFID4
                          ,IfAssetsIni
                          ,IsSelfVerify
                          ,VerifyID
                          ,calcFullName
                          ,IsUpLoad
                      FROM dbo.Bas_SType; ";
            // The SQL text is fixed, so LINQ filters a caller applies to the returned queryable
            // are not added to this statement.
            return _dbContext.Query<TB_Bas_Stype_Entity>(sql).AsQueryable();
        }

        /// <summary>
        /// 新增对象
        /// </summary>
        /// <param name="entity"></param>
        public override int Insert(TB_Bas_Stype_Entity entity)
        {
            // Name is sent as @SimpleName. The entity's Id is not sent, so the procedure does not
            // receive it as input.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@Parid", entity.Parid);
            parameters.Add("@UserCode", entity.UserCode);
            parameters.Add("@FullName", entity.FullName);
            parameters.Add("@SimpleName", entity.Name);
            parameters.Add("@Comment", entity.Comment);
            parameters.Add("@LinkMan", entity.LinkMan);
            parameters.Add("@Tel", entity.Tel);
            parameters.Add("@Address", entity.Address);
            parameters.Add("@PyCode", entity.PyCode);
            parameters.Add("@PostCode", entity.PostCode);
            parameters.Add("@TaxNo", entity.TaxNo);
            parameters.Add("@Bank", entity.Bank);
            parameters.Add("@Account", entity.Account);
            parameters.Add("@ClientBID", entity.ClientBID);
            parameters.Add("@ProviderBID", entity.ProviderBID);
            parameters.Add("@PriceType", entity.PriceType);
            parameters.Add("@AFID1", entity.AFID1);
            parameters.Add("@AFID2", entity.AFID2);
            parameters.Add("@AFID3", entity.AFID3);
            parameters.Add("@AFID4", entity.AFID4);
            parameters.Add("@isselfverify", entity.isselfverify);
            parameters.Add("@verifyid", entity.verifyid);
            parameters.Add("@calcFullName", entity.calcFullName);
            // @EID is filled from SessionManager.EID, as Update does.
            parameters.Add("@EID", SessionManager.EID);

            // Runs Gp_InsertS as a stored procedure on the context's current transaction rather
            // than as plain SQL text.
            _dbContext.Execute("Gp_InsertS", parameters, ((IORMContext)_dbContext).Transaction, null, CommandType.StoredProcedure);
            // Returns the Id the entity held before the call. Nothing here reads a value back from
            // the procedure, so a caller that left Id at 0 gets 0.
            return entity.Id;
        }

        /// <summary>
        /// 更新对象
        /// </summary>
        /// <param name="entity"></param>
        public override void Update(TB_Bas_Stype_Entity entity)
        {
            // The row is identified by SID, not Id. Unlike Insert, no @Parid is sent.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@SID", entity.SID);
            parameters.Add("@UserCode", entity.UserCode);
            parameters.Add("@FullName", entity.FullName);
            parameters.Add("@SimpleName", entity.Name);
            parameters.Add("@Comment", entity.Comment);
            parameters.Add("@LinkMan", entity.LinkMan);
            parameters.Add("@Tel", entity.Tel);
            parameters.Add("@Address", entity.Address);
            parameters.Add("@PyCode", entity.PyCode);
            parameters.Add("@PostCode", entity.PostCode);
            parameters.Add("@TaxNo", entity.TaxNo);
            parameters.Add("@Bank", entity.Bank);
            parameters.Add("@Account", entity.Account);
            parameters.Add("@ClientBID", entity.ClientBID);
            parameters.Add("@ProviderBID", entity.ProviderBID);
            parameters.Add("@PriceType", entity.PriceType);
            parameters.Add("@AFID1", entity.AFID1);
            parameters.Add("@AFID2", entity.AFID2);
            parameters.Add("@AFID3", entity.AFID3);
            parameters.Add("@AFID4", entity.AFID4);
            parameters.Add("@isselfverify", entity.isselfverify);
            parameters.Add("@verifyid", entity.verifyid);
            parameters.Add("@calcFullName", entity.calcFullName);
            parameters.Add("@EID", SessionManager.EID);
            // Uses the same transaction source as Insert, so an update and its custom-value write
            // can be committed or rolled back together.
            _dbContext.Execute("Gp_UpdateS", parameters, ((IORMContext)_dbContext).Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 插入自定义字段值
        /// </summary>
        /// <param name="customValueEntity"></param>
        public void InsertCustomValue(CustomValueEntity customValueEntity, int sid)
        {
            // A null argument returns at once, so no Bas_SType_UserDefine row is created for this
            // sid.
            if (customValueEntity == null)
                return;
            SqlDbParameters parameters = new SqlDbParameters();
            // Each null UD value is sent as an empty string, so the column stores '' rather than
            // NULL. For example, a null UD3 is written as ''.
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
            parameters.Add("@id", sid);
            // The positional INSERT has no column list, so it depends on the table's columns being
            // sid followed by ud1 through ud15 in that order. It always inserts; use
            // UpdateCustomValue when a row for this sid may already exist.
            _dbContext.Execute("insert into Bas_SType_UserDefine values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15)", parameters, ((IORMContext)_dbContext).Transaction);
        }

        /// <summary>
        /// 更新自定义字段值
        /// </summary>
        /// <param name="customValueEntity"></param>
        public void UpdateCustomValue(CustomValueEntity customValueEntity,int sid)
        {
            if (customValueEntity == null)
                return;
            // Builds the same fifteen parameters as InsertCustomValue, with the same null-to-empty
            // mapping, so both paths store identical values.
            SqlDbParameters parameters = new SqlDbParameters();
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
            parameters.Add("@id", sid);
            // Acts as an upsert: an existing row for the sid has all fifteen columns overwritten,
            // and a missing row is inserted. A record saved earlier without custom values
            // therefore gets its row on its first update.
            _dbContext.Execute(@"if exists(select 1 from Bas_SType_UserDefine where sid=@id)
                   begin
                         update Bas_SType_UserDefine set ud1=@ud1,ud2=@ud2,ud3=@ud3, ud4=@ud4,ud5=@ud5,ud6=@ud6,ud7=@ud7,
                        ud8=@ud8,ud9=@ud9,ud10=@ud10,ud11=@ud11,ud12=@ud12,ud13=@ud13,ud14=@ud14,ud15=@ud15 where sid=@id
                   end
                   else begin
                    insert into Bas_SType_UserDefine values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15) end", parameters, ((IORMContext)_dbContext).Transaction);
        }

        /// <summary>
        /// 启用或停用SType
        /// </summary>
        /// <param name="entity"></param>
        public override void StopOrStart(TelriDor.IEntity entity)
        {
            // As with Delete, an entity of any other type is ignored without error.
            StartOrStopEntity stopStartEntity = entity as StartOrStopEntity;
            if (stopStartEntity != null)
            {
                // Sets the target table on the caller's object so that the base start/stop logic
                // acts on Bas_SType.
                stopStartEntity.Table = "Bas_SType";
                base.StopOrStart(stopStartEntity);
            }
        }
        #endregion
    }
}
