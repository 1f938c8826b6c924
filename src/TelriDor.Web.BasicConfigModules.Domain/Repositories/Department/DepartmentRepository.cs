/*
 * Reads and writes department records: GetAll selects rows from dbo.Bas_Department with plain SQL,
 * Insert and Update call the stored procedures Gp_InsertD and Gp_UpdateD, and Delete and
 * StopOrStart set the table name on their request before passing it to the base repository. Each
 * department can also have up to fifty extension values, stored in Bas_DType_UserDefine and keyed
 * by the DID column. InsertCustomValue and UpdateCustomValue write those values. Insert returns
 * the procedure's @returnValue, while the extension methods take the department's DID as a
 * separate argument, so a caller must already have that id before writing extension values. Every
 * write passes the context's current Transaction, so all of them join whatever transaction the
 * caller has open on that context.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Department;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Department
{
    /// <summary>
    /// The repository overrides the base's generic read and write members with SQL and procedures
    /// written for Bas_Department, and adds two writers for the extension table keyed by DID.
    /// </summary>
    public class DepartmentRepository:RepositoryBase<TB_Bas_Department_Entity>,IDepartmentRepository, ITransientDependency
    {
         /// <summary>
         /// The class keeps no state of its own. The context given to the base is the _dbContext
         /// that every method below runs against, and each write reuses that context's Transaction.
         /// </summary>
         public DepartmentRepository(IDbContext dbContext)
            :base(dbContext)
         {
         }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entity"></param>
        public override void Delete(IEntity entity)
        {
            // Only a DeleteEntity is acted on. Any other IEntity falls through, and the call
            // returns without touching the database or raising an error.
            if (entity is DeleteEntity deleteEntity)
            {
                // The table name is set here rather than by the caller, so the base delete always
                // gets Bas_Department, whatever Table the request arrived with.
                deleteEntity.Table = "Bas_Department";
                base.Delete(deleteEntity);
            }
        }

        /// <summary>
        /// 获取所有实体对象
        /// </summary>
        /// <returns>实体集</returns>
        public override IQueryable<TB_Bas_Department_Entity> GetAll()
        {
            // DID is aliased to Id so that the result fills the entity's Id, and the other columns
            // map by name. There is no WHERE clause, so every row comes back, including rows whose
            // deleted column is set. Any filtering is left to the caller.
            string strSql = @"SELECT p.DID as Id,
            p.typeid,
            p.parid,
            p.Level,
            p.sonnum,
            p.soncount,
            p.usercode,
            p.FullName,
            p.Name,
            p.Comment,
            p.deleted,
            p.Tel,
            p.LinkMan,
            p.Fax,
            p.PyCode,
            p.WdSyncFlag
            FROM dbo.Bas_Department p; ";
            // The rows returned by Query are wrapped with AsQueryable so the result matches the
            // IQueryable return type of the overridden member.
            return _dbContext.Query <TB_Bas_Department_Entity>(strSql).AsQueryable();
        }

        ///<inheritdoc />
        ///<summary>
        /// 插入一条数据
        ///</summary>
        ///<returns>返回主键</returns>
        public override int Insert(TB_Bas_Department_Entity entity)
        {
            // These parameter names must match the arguments that Gp_InsertD declares. The
            // entity's Id and Typeid are not sent, and the value returned to the caller comes from
            // the procedure's output parameter.
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@Parid", entity.Parid);
            // @DbName carries a fixed table name. It is not taken from the entity.
            dbParameters.Add("@DbName", "Bas_DepartMent");
            dbParameters.Add("@UserCode", entity.Usercode);
            dbParameters.Add("@FullName", entity.FullName);
            dbParameters.Add("@Name", entity.Name);
            dbParameters.Add("@Comment", entity.Comment);
            dbParameters.Add("@Tel", entity.Tel);
            dbParameters.Add("@LinkMan", entity.LinkMan);
            dbParameters.Add("@Fax", entity.Fax);
            dbParameters.Add("@PyCode", entity.PyCode);
            dbParameters.Add("@importType", entity.ImportType);
            // The parameter is declared as Int32 with Output direction so the procedure can write
            // back into it. The 0 given here is only its starting value.
            dbParameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

            // The call runs as a stored procedure inside the context's current transaction, so it
            // commits or rolls back with whatever else the caller does in that transaction.
            _dbContext.Execute("Gp_InsertD", dbParameters, _dbContext.Transaction, null, CommandType.StoredProcedure);
            // Output parameters are filled only after Execute completes, so this read must stay
            // after the call. The integer read here is the key that Insert hands back.
            return dbParameters.Get<int>("@returnValue");
        }

        ///<inheritdoc />
        ///<summary>
        /// 更新一个实体
        ///</summary>
        public override void Update(TB_Bas_Department_Entity entity)
        {
            // Gp_UpdateD receives the editable text fields plus typeid. Id, Parid and ImportType
            // are not among the values sent, so any change to them on the entity does not reach
            // the procedure through this call.
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@typeid", entity.Typeid);
            dbParameters.Add("@UserCode", entity.Usercode);
            dbParameters.Add("@FullName", entity.FullName);
            dbParameters.Add("@Name", entity.Name);
            dbParameters.Add("@Comment", entity.Comment);
            dbParameters.Add("@LinkMan", entity.LinkMan);
            dbParameters.Add("@Tel", entity.Tel);
            dbParameters.Add("@Fax", entity.Fax);
            dbParameters.Add("@PyCode", entity.PyCode);
            _dbContext.Execute("Gp_UpdateD", dbParameters, _dbContext.Transaction, null, CommandType.StoredProcedure);
        }

        
        /// <summary>
        /// 插入扩展信息
        /// </summary>
        /// <param name="customValueEntity"></param>
        /// <param name="did"></param>
        public void InsertCustomValue(CustomValueEntity customValueEntity, int did)
        {
            //没有扩展信息的直接返回
            if (customValueEntity == null)
            {
                // A null entity means no extension values were supplied, so nothing is written and
                // no error is raised.
                return;
            }
            // The set counts as blank when UD1–UD10 and UD31–UD50 are null and UD11–UD30 are null
            // or empty. An empty string counts as a value only in UD1–UD10. With UD1 = "" and
            // everything else null, a row is inserted; with only UD11 = "", the method returns
            // without writing. This test must stay in step with the one in UpdateCustomValue.
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null &&
                customValueEntity.UD3 == null &&
                customValueEntity.UD4 == null &&
                customValueEntity.UD5 == null &&
                customValueEntity.UD6 == null &&
                customValueEntity.UD7 == null &&
                customValueEntity.UD8 == null &&
                customValueEntity.UD9 == null &&
                customValueEntity.UD10 == null &&
                (customValueEntity.UD11 is null || customValueEntity.UD11 =="") &&
                (customValueEntity.UD12 is null || customValueEntity.UD12 =="") &&
                (customValueEntity.UD13 is null || customValueEntity.UD13 =="") &&
                (customValueEntity.UD14 is null || customValueEntity.UD14 =="") &&
                (customValueEntity.UD15 is null || customValueEntity.UD15 =="") &&
                (customValueEntity.UD16 is null || customValueEntity.UD16 =="") &&
                (customValueEntity.UD17 is null || customValueEntity.UD17 =="") &&
                (customValueEntity.UD18 is null || customValueEntity.UD18 =="") &&
                (customValueEntity.UD19 is null || customValueEntity.UD19 =="") &&
                (customValueEntity.UD20 is null || customValueEntity.UD20 =="") &&
                (customValueEntity.UD21 is null || customValueEntity.UD21 =="") &&
                (customValueEntity.UD22 is null || customValueEntity.UD22 =="") &&
                (customValueEntity.UD23 is null || customValueEntity.UD23 =="") &&
                (customValueEntity.UD24 is null || customValueEntity.UD24 =="") &&
                (customValueEntity.UD25 is null || customValueEntity.UD25 =="") &&
                (customValueEntity.UD26 is null || customValueEntity.UD26 =="") &&
                (customValueEntity.UD27 is null || customValueEntity.UD27 =="") &&
                (customValueEntity.UD28 is null || customValueEntity.UD28 =="") &&
                (customValueEntity.UD29 is null || customValueEntity.UD29 =="") &&
                (customValueEntity.UD30 is null || customValueEntity.UD30 =="") &&
                customValueEntity.UD31 == null &&
                customValueEntity.UD32== null &&
                customValueEntity.UD33 == null &&
                customValueEntity.UD34 == null &&
                customValueEntity.UD35== null &&
                customValueEntity.UD36== null &&
                customValueEntity.UD37 == null &&
                customValueEntity.UD38 == null &&
                customValueEntity.UD39 == null &&
                customValueEntity.UD40 == null &&
                customValueEntity.UD41 == null &&
                customValueEntity.UD42 == null &&
                customValueEntity.UD43 == null &&
                customValueEntity.UD44 == null &&
                customValueEntity.UD45 == null &&
                customValueEntity.UD46 == null &&
                customValueEntity.UD47 == null &&
                customValueEntity.UD48 == null &&
                customValueEntity.UD49 == null &&
                customValueEntity.UD50 == null)
            {
                // No row is inserted for a blank set, so a department can exist with no
                // Bas_DType_UserDefine row. UpdateCustomValue handles that case by inserting when
                // it finds no row.
                return;
            }
            // All fifty values and the DID are bound as parameters, never spliced into the SQL
            // text.
            SqlDbParameters dbParameters = new SqlDbParameters();
            // UD1–UD30 are replaced by string.Empty when null, so those columns receive an empty
            // string rather than NULL. For example, a set with only UD1 = "A" stores "A" in UD1
            // and "" in UD2 through UD30.
            dbParameters.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            dbParameters.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            dbParameters.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            dbParameters.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            dbParameters.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            dbParameters.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            dbParameters.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            dbParameters.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            dbParameters.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            dbParameters.Add("@ud10", customValueEntity.UD10 ?? string.Empty);
            dbParameters.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            dbParameters.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            dbParameters.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            dbParameters.Add("@ud14", customValueEntity.UD14 ?? string.Empty);
            dbParameters.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            dbParameters.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            dbParameters.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            dbParameters.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            dbParameters.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            dbParameters.Add("@ud20", customValueEntity.UD20 ?? string.Empty);
            dbParameters.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            dbParameters.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            dbParameters.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            dbParameters.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            dbParameters.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            dbParameters.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            dbParameters.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            dbParameters.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            dbParameters.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            dbParameters.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            // UD31–UD50 are passed as they are, with no empty-string replacement, unlike UD1–UD30.
            dbParameters.Add("@ud31", customValueEntity.UD31 ?? null);
            dbParameters.Add("@ud32", customValueEntity.UD32?? null);
            dbParameters.Add("@ud33", customValueEntity.UD33?? null);
            dbParameters.Add("@ud34", customValueEntity.UD34?? null);
            dbParameters.Add("@ud35", customValueEntity.UD35?? null);
            dbParameters.Add("@ud36", customValueEntity.UD36?? null);
            dbParameters.Add("@ud37", customValueEntity.UD37?? null);
            dbParameters.Add("@ud38", customValueEntity.UD38?? null);
            dbParameters.Add("@ud39", customValueEntity.UD39?? null);
            dbParameters.Add("@ud40", customValueEntity.UD40?? null);

            dbParameters.Add("@ud41", customValueEntity.UD41?? null);
            dbParameters.Add("@ud42", customValueEntity.UD42?? null);
            dbParameters.Add("@ud43", customValueEntity.UD43?? null);
            dbParameters.Add("@ud44", customValueEntity.UD44?? null);
            dbParameters.Add("@ud45", customValueEntity.UD45?? null);
            dbParameters.Add("@ud46", customValueEntity.UD46?? null);
            dbParameters.Add("@ud47", customValueEntity.UD47?? null);
            dbParameters.Add("@ud48", customValueEntity.UD48?? null);
            dbParameters.Add("@ud49", customValueEntity.UD49?? null);
            dbParameters.Add("@ud50", customValueEntity.UD50?? null);

            // @id carries the department key passed in as did and fills the DID column.
            dbParameters.Add("@id", did);
            // This is a plain insert with no existence check. For a DID that may already have a
            // row, UpdateCustomValue is the method that checks first.
            string strSql = @"insert into Bas_DType_UserDefine(DID,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,
UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)
                values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50)";
            // The insert joins the context's current transaction, like the department writes
            // above, so it can be grouped with Insert in one unit of work.
            _dbContext.Execute(strSql, dbParameters, _dbContext.Transaction, null, null);
        }

      

        /// <summary>
        /// 更新扩展信息
        /// </summary>
        /// <param name="customValueEntity"></param>
        /// <param name="did"></param>
        public void UpdateCustomValue(CustomValueEntity customValueEntity, int did)
        {
            //更新扩展信息
            if (customValueEntity == null)
            {
                // A null entity leaves any existing extension row untouched. Only a set that is
                // non-null but blank clears the row.
                return;
            }
            // This is the same blank test as in InsertCustomValue. Here, though, a blank set
            // deletes the stored row for this DID instead of just returning.
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null &&
                customValueEntity.UD3 == null &&
                customValueEntity.UD4 == null &&
                customValueEntity.UD5 == null &&
                customValueEntity.UD6 == null &&
                customValueEntity.UD7 == null &&
                customValueEntity.UD8 == null &&
                customValueEntity.UD9 == null &&
                customValueEntity.UD10 == null &&
                (customValueEntity.UD11 is null || customValueEntity.UD11 =="") &&
                (customValueEntity.UD12 is null || customValueEntity.UD12 =="") &&
                (customValueEntity.UD13 is null || customValueEntity.UD13 =="") &&
                (customValueEntity.UD14 is null || customValueEntity.UD14 =="") &&
                (customValueEntity.UD15 is null || customValueEntity.UD15 =="") &&
                (customValueEntity.UD16 is null || customValueEntity.UD16 =="") &&
                (customValueEntity.UD17 is null || customValueEntity.UD17 =="") &&
                (customValueEntity.UD18 is null || customValueEntity.UD18 =="") &&
                (customValueEntity.UD19 is null || customValueEntity.UD19 =="") &&
                (customValueEntity.UD20 is null || customValueEntity.UD20 =="") &&
                (customValueEntity.UD21 is null || customValueEntity.UD21 =="") &&
                (customValueEntity.UD22 is null || customValueEntity.UD22 =="") &&
                (customValueEntity.UD23 is null || customValueEntity.UD23 =="") &&
                (customValueEntity.UD24 is null || customValueEntity.UD24 =="") &&
                (customValueEntity.UD25 is null || customValueEntity.UD25 =="") &&
                (customValueEntity.UD26 is null || customValueEntity.UD26 =="") &&
                (customValueEntity.UD27 is null || customValueEntity.UD27 =="") &&
                (customValueEntity.UD28 is null || customValueEntity.UD28 =="") &&
                (customValueEntity.UD29 is null || customValueEntity.UD29 =="") &&
                (customValueEntity.UD30 is null || customValueEntity.UD30 =="") &&
                customValueEntity.UD31 == null &&
                customValueEntity.UD32 == null &&
                customValueEntity.UD33 == null &&
                customValueEntity.UD34 == null &&
                customValueEntity.UD35 == null &&
                customValueEntity.UD36 == null &&
                customValueEntity.UD37 == null &&
                customValueEntity.UD38 == null &&
                customValueEntity.UD39 == null &&
                customValueEntity.UD40 == null &&
                customValueEntity.UD41 == null &&
                customValueEntity.UD42 == null &&
                customValueEntity.UD43 == null &&
                customValueEntity.UD44 == null &&
                customValueEntity.UD45 == null &&
                customValueEntity.UD46 == null &&
                customValueEntity.UD47 == null &&
                customValueEntity.UD48 == null &&
                customValueEntity.UD49 == null &&
                customValueEntity.UD50 == null)
            {
                // A separate parameter set is built because the delete needs only @did.
                SqlDbParameters dbParametersDelete = new SqlDbParameters();
                dbParametersDelete.Add("@did", did);
                // When no row exists for the DID, the delete affects no rows. Repeating the clear,
                // or clearing a department that never had extensions, therefore changes nothing.
                _dbContext.Execute("delete Bas_DType_UserDefine where DID=@did", dbParametersDelete, _dbContext.Transaction, null, null);
                return;
            }
            // Parameters are bound exactly as in InsertCustomValue: UD1–UD30 become empty strings
            // when null, and UD31–UD50 are passed unchanged.
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            dbParameters.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            dbParameters.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            dbParameters.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            dbParameters.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            dbParameters.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            dbParameters.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            dbParameters.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            dbParameters.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            dbParameters.Add("@ud10", customValueEntity.UD10 ?? string.Empty);
            dbParameters.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            dbParameters.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            dbParameters.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            dbParameters.Add("@ud14", customValueEntity.UD14 ?? string.Empty);
            dbParameters.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            dbParameters.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            dbParameters.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            dbParameters.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            dbParameters.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            dbParameters.Add("@ud20", customValueEntity.UD20 ?? string.Empty);
            dbParameters.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            dbParameters.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            dbParameters.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            dbParameters.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            dbParameters.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            dbParameters.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            dbParameters.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            dbParameters.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            dbParameters.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            dbParameters.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            dbParameters.Add("@ud31", customValueEntity.UD31 ?? null);
            dbParameters.Add("@ud32", customValueEntity.UD32 ?? null);
            dbParameters.Add("@ud33", customValueEntity.UD33 ?? null);
            dbParameters.Add("@ud34", customValueEntity.UD34 ?? null);
            dbParameters.Add("@ud35", customValueEntity.UD35 ?? null);
            dbParameters.Add("@ud36", customValueEntity.UD36 ?? null);
            dbParameters.Add("@ud37", customValueEntity.UD37 ?? null);
            dbParameters.Add("@ud38", customValueEntity.UD38 ?? null);
            dbParameters.Add("@ud39", customValueEntity.UD39 ?? null);
            dbParameters.Add("@ud40", customValueEntity.UD40 ?? null);

            dbParameters.Add("@ud41", customValueEntity.UD41 ?? null);
            dbParameters.Add("@ud42", customValueEntity.UD42 ?? null);
            dbParameters.Add("@ud43", customValueEntity.UD43 ?? null);
            dbParameters.Add("@ud44", customValueEntity.UD44 ?? null);
            dbParameters.Add("@ud45", customValueEntity.UD45 ?? null);
            dbParameters.Add("@ud46", customValueEntity.UD46 ?? null);
            dbParameters.Add("@ud47", customValueEntity.UD47 ?? null);
            dbParameters.Add("@ud48", customValueEntity.UD48 ?? null);
            dbParameters.Add("@ud49", customValueEntity.UD49 ?? null);
            dbParameters.Add("@ud50", customValueEntity.UD50 ?? null);

            // The same @id drives both the existence check and the update or insert in the batch
            // below.
            dbParameters.Add("@id", did);
            // One batch chooses between update and insert. If a row exists for this DID, all fifty
            // columns are overwritten, so a field left null on the entity does not keep its old
            // stored value: UD1–UD30 become "" and UD31–UD50 take the passed value. If no row
            // exists, a new one is inserted, which covers departments that got no extension row
            // when they were created.
            string strSql = @"if exists(select 1 from Bas_DType_UserDefine where did=@id)
                   begin
                         update Bas_DType_UserDefine set ud1=@ud1,ud2=@ud2,ud3=@ud3, ud4=@ud4,ud5=@ud5,ud6=@ud6,ud7=@ud7,
                        ud8=@ud8,ud9=@ud9,ud10=@ud10,ud11=@ud11,ud12=@ud12,ud13=@ud13,ud14=@ud14,ud15=@ud15,ud16=@ud16,ud17=@ud17,ud18=@ud18, ud19=@ud19,ud20=@ud20,ud21=@ud21,ud22=@ud22,ud23=@ud23, ud24=@ud24,ud25=@ud25,ud26=@ud26,ud27=@ud27,
                        ud28=@ud28,ud29=@ud29,ud30=@ud30,ud31=@ud31,ud32=@ud32,ud33=@ud33, ud34=@ud34,ud35=@ud35,ud36=@ud36,ud37=@ud37,
                        ud38=@ud38,ud39=@ud39,ud40=@ud40,ud41=@ud41,ud42=@ud42,ud43=@ud43, ud44=@ud44,ud45=@ud45,ud46=@ud46,ud47=@ud47,
                        ud48=@ud48,ud49=@ud49,ud50=@ud50 where did=@id
                   end
                   else begin
                    insert into Bas_DType_UserDefine ( DID,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,
UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)
                    values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50) end";
            // The batch is sent as a single command under the context's current transaction.
            _dbContext.Execute(strSql, dbParameters, _dbContext.Transaction, null, null);
        }

          /// <summary>
          /// This follows the same pattern as Delete: the request's Table is forced to
          /// Bas_Department before the base handles the stop or start.
          /// </summary>
          public override void StopOrStart(IEntity entity)
        {
            // Any entity that is not a StartOrStopEntity is ignored without error, and nothing is
            // sent to the database.
            if (entity  is StartOrStopEntity customerEntity)
            {
                customerEntity.Table = "Bas_Department";
                base.StopOrStart(customerEntity);
            }
            
            
        }
    }
}
