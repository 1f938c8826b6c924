/*
 * Reads and writes employee records for the Bas_Employee table, its Bas_Employee_Assist companion,
 * a per-employee custom-value table and a picture table. Reads use one joined SQL query. Inserts
 * and updates of the main record go through stored procedures, which are given every field as a
 * named parameter. Custom values and pictures use inline SQL. Each write passes
 * _dbContext.Transaction, so a caller can save the main record, its custom values and its pictures
 * as one unit. The employee key that Insert returns is the key that InsertCustomValue,
 * UpdateCustomValue and SaveImanges then use.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Etype;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Etype
{
    /// <summary>
    /// Repository for TB_Bas_Employee_Entity. It overrides the base read, insert, update, delete
    /// and stop/start members, and adds methods for the custom-value row and the picture rows that
    /// belong to one employee. It holds no state of its own beyond the base class's _dbContext.
    /// </summary>
    public class EtypeRepository : RepositoryBase<TB_Bas_Employee_Entity>, IEtypeRepository
    {
        /// <summary>
        /// Hands the context to RepositoryBase, which keeps it as _dbContext. Every query and
        /// command in this class goes through that context.
        /// </summary>
        public EtypeRepository(IDbContext dbContext)
            : base(dbContext)
        {
        }

        /// <summary>
        /// Deletes an employee by passing the request on to the base class's delete after pointing
        /// it at the Bas_Employee table.
        /// </summary>
        public override void Delete(TelriDor.IEntity entity)
        {
            // Only a DeleteEntity is acted on. Any other entity type, or null, makes the as-cast
            // yield null, and the method then returns without deleting anything and without
            // throwing.
            var m = entity as DeleteEntity;
            if (m != null)
            {
                // The table name is written onto the caller's entity before the base call, so the
                // base delete works on Bas_Employee. The caller's object keeps this value
                // afterwards.
                m.Table = "Bas_Employee";
                base.Delete(m);
            }
        }

        /// <summary>
        /// Returns employee rows built from one SQL statement. Each row combines a Bas_Employee row
        /// with its matching Bas_Employee_Assist row.
        /// </summary>
        public override IQueryable<TB_Bas_Employee_Entity> GetAll()
        {
            // The inner join on EID drops any employee that has no Bas_Employee_Assist row. There
            // is no WHERE clause, so rows flagged in e.deleted are returned as well, and callers
            // must filter them if needed. e.EID is aliased to Id to fill the entity key. BonusRate
            // is selected without a table prefix, so it must be a column name that only one of the
            // two joined tables has.
            return _dbContext.Query<TB_Bas_Employee_Entity>(@"SELECT  e.EID as Id,
                                                                                e.typeid ,
                                                                                e.Parid ,
                                                                                e.level ,
                                                                                e.soncount ,
                                                                                e.sonnum ,
                                                                                e.FullName ,
                                                                                e.Name ,
                                                                                e.UserCode ,
                                                                                e.DID ,
                                                                                e.SID ,
                                                                                e.PyCode ,
                                                                                e.deleted ,
                                                                                e.IsDownLoad ,
                                                                                e.WdSyncFlag ,
                                                                                e.WithPic ,
                                                                                ea.EID ,
                                                                                ea.Tel ,
                                                                                ea.Address ,
                                                                                ea.Comment ,
                                                                                ea.Sex ,
                                                                                ea.Nation ,
                                                                                ea.Knowledge ,
                                                                                ea.Blood ,
                                                                                ea.Health ,
                                                                                ea.IDcard ,
                                                                                ea.Birthday ,
                                                                                ea.Marriage ,
                                                                                ea.Job ,
                                                                                ea.Job2 ,
                                                                                ea.JobTime ,
                                                                                ea.Tel2 ,
                                                                                ea.Mob ,
                                                                                ea.Mail ,
                                                                                ea.political ,
                                                                                ea.nat_place ,
                                                                                ea.college ,
                                                                                ea.for_language ,
                                                                                ea.reg_place ,
                                                                                ea.com_level ,
                                                                                ea.weight ,
                                                                                ea.stature ,
                                                                                ea.fam_status ,
                                                                                ea.informer ,
                                                                                ea.speciality ,
                                                                                ea.for_lan_level ,
                                                                                ea.PostCode ,
                                                                                ea.QQ ,
                                                                                ea.MSN ,
                                                                                ea.Blog ,
                                                                                ea.mBlog ,
                                                                                ea.MaxPre ,
                                                                                ea.BuyerMinvalue ,
                                                                                ea.SaleMinvalue ,
                                                                                BonusRate
                                                                                FROM dbo.Bas_Employee e INNER JOIN dbo.Bas_Employee_Assist ea ON ea.EID = e.EID ; ").AsQueryable();
        }

        /// <summary>
        /// Creates an employee through the Gp_InsertE stored procedure. It writes the new key that
        /// the procedure produces back onto the entity and also returns that key.
        /// </summary>
        public override int Insert(TB_Bas_Employee_Entity entity)
        {
            // Parameters are matched to the procedure by name, so each name here must match a
            // parameter of Gp_InsertE. The order in which they are added does not matter.
            var dp = new SqlDbParameters();
            // A fixed table name is sent as @DbName alongside the field values. Update does not
            // send this parameter.
            dp.Add("@DbName", "Bas_Employee");
            dp.Add("@UserCode", entity.UserCode);
            dp.Add("@FullName", entity.FullName);
            dp.Add("@Tel", entity.Tel);
            dp.Add("@Address", entity.Address);
            dp.Add("@Comment", entity.Comment);
            dp.Add("@Sex", entity.Sex);
            dp.Add("@Nation", entity.Nation);
            dp.Add("@Knowledge", entity.Knowledge);
            dp.Add("@Blood", entity.Blood);
            dp.Add("@Health", entity.Health);
            dp.Add("@IDCard", entity.IDcard);
            dp.Add("@BirthDay", entity.Birthday);
            dp.Add("@Marriage", entity.Marriage);
            dp.Add("@Job", entity.Job);
            dp.Add("@Job2", entity.Job2);
            dp.Add("@Jobtime", entity.JobTime);
            dp.Add("@Mob", entity.Mob);
            dp.Add("@Mail", entity.Mail);
            dp.Add("@Political", entity.Political);
            dp.Add("@Nat_place", entity.Nat_place);
            dp.Add("@Tel2", entity.Tel2);
            dp.Add("@College", entity.College);
            dp.Add("@For_language", entity.For_language);
            dp.Add("@Reg_place", entity.Reg_place);
            dp.Add("@Com_level", entity.Com_level);
            dp.Add("@Weight", entity.Weight);
            dp.Add("@Stature", entity.Stature);
            dp.Add("@Fam_status", entity.Fam_status);
            dp.Add("@Informer", entity.Informer);
            dp.Add("@Speciality", entity.Speciality);
            dp.Add("@For_lan_level", entity.For_lan_level);
            dp.Add("@PostCode", entity.PostCode);
            dp.Add("@DID", entity.DID);
            dp.Add("@PyCode", entity.PyCode);
            dp.Add("@MaxPre", entity.MaxPre);
            // The entity's TichengRate goes to @tichengRate here, while Update sends the same
            // property as @BonusRate. Each name has to match its own procedure's parameter.
            dp.Add("@tichengRate", entity.TichengRate);
            dp.Add("@SID", entity.SID);
            dp.Add("@QQ", entity.QQ);
            dp.Add("@MSN", entity.Msn);
            dp.Add("@Blog", entity.Blog);
            dp.Add("@mBlog", entity.MBlog);
            dp.Add("@Buyerminvalue", entity.BuyerMinvalue);
            dp.Add("@Saleminvalue", entity.SaleMinvalue);
            // Parid and ImportType are sent only on insert. Update does not pass them, so those
            // values are set once, at creation.
            dp.Add("@Parid", entity.Parid);
            dp.Add("@ImportType", entity.ImportType);
            // This is an output parameter that the procedure fills with the new employee key. The
            // value 0 is only there to create the Int32 slot.
            dp.Add("@ID", 0, dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
            // Runs as a stored-procedure call inside the context's current transaction. A failure
            // inside the procedure surfaces here as an exception, before entity.Id is assigned.
            _dbContext.Execute("Gp_InsertE", dp, _dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            // Reads the output value after the call returns. For example, if the procedure sets
            // @ID to 125, then entity.Id becomes 125 and 125 is returned, ready for
            // InsertCustomValue and SaveImanges.
            entity.Id = dp.Get<int>("@ID");
            return entity.Id;
        }

        /// <summary>
        /// Saves changes to an employee through the Gp_UpdateE stored procedure, with the same
        /// field set as Insert apart from a few parameters. Nothing is read back from the
        /// procedure.
        /// </summary>
        public override void Update(TB_Bas_Employee_Entity entity)
        {
            var dp = new SqlDbParameters();

            // Typeid is sent here but not on insert. Parid, ImportType and @DbName, which Insert
            // sends, are left out. The entity's Id is not passed as a parameter.
            dp.Add("@Typeid", entity.Typeid);
            dp.Add("@UserCode", entity.UserCode);
            dp.Add("@FullName", entity.FullName);
            dp.Add("@Tel", entity.Tel);
            dp.Add("@Address", entity.Address);
            dp.Add("@Comment", entity.Comment);
            dp.Add("@Sex", entity.Sex);
            dp.Add("@Nation", entity.Nation);
            dp.Add("@Knowledge", entity.Knowledge);
            dp.Add("@Blood", entity.Blood);
            dp.Add("@Health", entity.Health);
            dp.Add("@IDCard", entity.IDcard);
            dp.Add("@BirthDay", entity.Birthday);
            dp.Add("@Marriage", entity.Marriage);
            dp.Add("@Job", entity.Job);
            dp.Add("@Job2", entity.Job2);
            dp.Add("@Jobtime", entity.JobTime);
            dp.Add("@Mob", entity.Mob);
            dp.Add("@Mail", entity.Mail);
            dp.Add("@Political", entity.Political);
            dp.Add("@Nat_place", entity.Nat_place);
            dp.Add("@Tel2", entity.Tel2);
            dp.Add("@College", entity.College);
            dp.Add("@For_language", entity.For_language);
            dp.Add("@Reg_place", entity.Reg_place);
            dp.Add("@Com_level", entity.Com_level);
            dp.Add("@Weight", entity.Weight);
            dp.Add("@Stature", entity.Stature);
            dp.Add("@Fam_status", entity.Fam_status);
            dp.Add("@Informer", entity.Informer);
            dp.Add("@Speciality", entity.Speciality);
            dp.Add("@For_lan_level", entity.For_lan_level);
            dp.Add("@PostCode", entity.PostCode);
            dp.Add("@DID", entity.DID);
            dp.Add("@PyCode", entity.PyCode);
            dp.Add("@MaxPre", entity.MaxPre);
            // The same TichengRate property that Insert sends as @tichengRate is named @BonusRate
            // for this procedure.
            dp.Add("@BonusRate", entity.TichengRate);
            dp.Add("@SID", entity.SID);
            dp.Add("@QQ", entity.QQ);
            dp.Add("@MSN", entity.Msn);
            dp.Add("@Blog", entity.Blog);
            dp.Add("@mBlog", entity.MBlog);
            dp.Add("@Buyerminvalue", entity.BuyerMinvalue);
            dp.Add("@Saleminvalue", entity.SaleMinvalue);

            // Executes inside the context's current transaction. The entity is not changed by this
            // call.
            _dbContext.Execute("Gp_UpdateE", dp, _dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
        }
        /// <summary>
        /// Stores the custom values UD1 to UD50 for the employee with key eid. It adds one row to
        /// Bas_EType_UserDefine, unless the values count as empty.
        /// </summary>
        public void InsertCustomValue(CustomValueEntity customValueEntity, int eid)
        {
            // A null set of values is treated as nothing to store, and no row is written.
            if (customValueEntity == null)
            {
                return;
            }
            // The emptiness test is not the same across the three ranges. UD1 to UD10 must be
            // null, UD11 to UD30 may be null or empty, and UD31 to UD50 must be null. Only when
            // all fifty pass does the method return without inserting. For example, UD11 = "" with
            // everything else null skips the insert, but UD1 = "" with everything else null
            // inserts a row.
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null && customValueEntity.UD3 == null && customValueEntity.UD4 == null && customValueEntity.UD5 == null && customValueEntity.UD6 == null && customValueEntity.UD7 == null && customValueEntity.UD8 == null && customValueEntity.UD9 == null && customValueEntity.UD10 == null)
            {
                // From UD11 through UD30, each nested level lets an empty string count as absent.
                // Any non-empty value in this range exits the chain and leads to the insert.
                if (customValueEntity.UD11 == null || customValueEntity.UD11 == "")
                {
                    if (customValueEntity.UD12 == null || customValueEntity.UD12 == "")
                    {
                        if (customValueEntity.UD13 == null || customValueEntity.UD13 == "")
                        {
                            if (customValueEntity.UD14 == null || customValueEntity.UD14 == "")
                            {
                                if (customValueEntity.UD15 == null || customValueEntity.UD15 == "")
                                {
                                    if (customValueEntity.UD16 == null || customValueEntity.UD16 == "")
                                    {
                                        if (customValueEntity.UD17 == null || customValueEntity.UD17 == "")
                                        {
                                            if (customValueEntity.UD18 == null || customValueEntity.UD18 == "")
                                            {
                                                if (customValueEntity.UD19 == null || customValueEntity.UD19 == "")
                                                {
                                                    if (customValueEntity.UD20 == null || customValueEntity.UD20 == "")
                                                    {
                                                        if (customValueEntity.UD21 == null || customValueEntity.UD21 == "")
                                                        {
                                                            if (customValueEntity.UD22 == null || customValueEntity.UD22 == "")
                                                            {
                                                                if (customValueEntity.UD23 == null || customValueEntity.UD23 == "")
                                                                {
                                                                    if (customValueEntity.UD24 == null || customValueEntity.UD24 == "")
                                                                    {
                                                                        if (customValueEntity.UD25 == null || customValueEntity.UD25 == "")
                                                                        {
                                                                            if (customValueEntity.UD26 == null || customValueEntity.UD26 == "")
                                                                            {
                                                                                if (customValueEntity.UD27 == null || customValueEntity.UD27 == "")
                                                                                {
                                                                                    if (customValueEntity.UD28 == null || customValueEntity.UD28 == "")
                                                                                    {
                                                                                        if (customValueEntity.UD29 == null || customValueEntity.UD29 == "")
                                                                                        {
                                                                                            if (customValueEntity.UD30 == null || customValueEntity.UD30 == "")
                                                                                            {
                                                                                                // Reaching this point means UD1 to UD30 are all
                                                                                                // absent. The last check requires UD31 to UD50 to be
                                                                                                // strictly null before the method skips the insert.
                                                                                                if (customValueEntity.UD31 == null && customValueEntity.UD32 == null && customValueEntity.UD33 == null && customValueEntity.UD34 == null && customValueEntity.UD35 == null && customValueEntity.UD36 == null && customValueEntity.UD37 == null && customValueEntity.UD38 == null && customValueEntity.UD39 == null && customValueEntity.UD40 == null && customValueEntity.UD41 == null && customValueEntity.UD42 == null && customValueEntity.UD43 == null && customValueEntity.UD44 == null && customValueEntity.UD45 == null && customValueEntity.UD46 == null && customValueEntity.UD47 == null && customValueEntity.UD48 == null && customValueEntity.UD49 == null && customValueEntity.UD50 == null)
                                                                                                {
                                                                                                    return;
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Parameter handling differs by range. UD1 to UD30 have null replaced with an empty
            // string, so those columns receive "" rather than NULL. UD31 to UD50 are passed
            // through unchanged, so a missing value there is stored as NULL.
            var dp = new SqlDbParameters();
            // For example, if UD1 is null it is sent as "", and if UD1 is "abc" it is sent as
            // "abc".
            dp.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            dp.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            dp.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            dp.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            dp.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            dp.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            dp.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            dp.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            dp.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            dp.Add("@ud10", customValueEntity.UD10 ?? string.Empty);
            dp.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            dp.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            dp.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            dp.Add("@ud14", customValueEntity.UD14 ?? string.Empty);
            dp.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            dp.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            dp.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            dp.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            dp.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            dp.Add("@ud20", customValueEntity.UD20 ?? string.Empty);
            dp.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            dp.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            dp.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            dp.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            dp.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            dp.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            dp.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            dp.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            dp.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            dp.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            // Coalescing with a null string leaves the value as it was. UD31 to UD50 therefore
            // reach the database as NULL whenever the property is null.
            dp.Add("@ud31", customValueEntity.UD31 ?? (string)null);
            dp.Add("@ud32", customValueEntity.UD32 ?? (string)null);
            dp.Add("@ud33", customValueEntity.UD33 ?? (string)null);
            dp.Add("@ud34", customValueEntity.UD34 ?? (string)null);
            dp.Add("@ud35", customValueEntity.UD35 ?? (string)null);
            dp.Add("@ud36", customValueEntity.UD36 ?? (string)null);
            dp.Add("@ud37", customValueEntity.UD37 ?? (string)null);
            dp.Add("@ud38", customValueEntity.UD38 ?? (string)null);
            dp.Add("@ud39", customValueEntity.UD39 ?? (string)null);
            dp.Add("@ud40", customValueEntity.UD40 ?? (string)null);
            dp.Add("@ud41", customValueEntity.UD41 ?? (string)null);
            dp.Add("@ud42", customValueEntity.UD42 ?? (string)null);
            dp.Add("@ud43", customValueEntity.UD43 ?? (string)null);
            dp.Add("@ud44", customValueEntity.UD44 ?? (string)null);
            dp.Add("@ud45", customValueEntity.UD45 ?? (string)null);
            dp.Add("@ud46", customValueEntity.UD46 ?? (string)null);
            dp.Add("@ud47", customValueEntity.UD47 ?? (string)null);
            dp.Add("@ud48", customValueEntity.UD48 ?? (string)null);
            dp.Add("@ud49", customValueEntity.UD49 ?? (string)null);
            dp.Add("@ud50", customValueEntity.UD50 ?? (string)null);
            // The employee key is sent as @id and becomes the EID column of the new row.
            dp.Add("@id", eid);
            // This is a plain insert with no existence check. Calling it a second time for the
            // same eid relies on the table's own constraints, and UpdateCustomValue is the method
            // that handles an existing row.
            _dbContext.Execute(@"insert into Bas_EType_UserDefine(EID,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)
                values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50)", dp, _dbContext.Transaction);
        }

        /// <summary>
        /// Brings the custom-value row for employee eid in line with the given values. It deletes
        /// the row when every value counts as empty; otherwise it updates the existing row, or
        /// inserts one if none exists.
        /// </summary>
        public void UpdateCustomValue(CustomValueEntity customValueEntity, int eid)
        {
            if (customValueEntity == null)
            {
                return;
            }
            // This uses the same per-range emptiness test as InsertCustomValue: UD1 to UD10 null,
            // UD11 to UD30 null or empty, and UD31 to UD50 null. Here, passing the test removes
            // the stored row instead of just skipping the write.
            if (customValueEntity.UD1 == null && customValueEntity.UD2 == null && customValueEntity.UD3 == null && customValueEntity.UD4 == null && customValueEntity.UD5 == null && customValueEntity.UD6 == null && customValueEntity.UD7 == null && customValueEntity.UD8 == null && customValueEntity.UD9 == null && customValueEntity.UD10 == null)
            {
                if (customValueEntity.UD11 == null || customValueEntity.UD11 == "")
                {
                    if (customValueEntity.UD12 == null || customValueEntity.UD12 == "")
                    {
                        if (customValueEntity.UD13 == null || customValueEntity.UD13 == "")
                        {
                            if (customValueEntity.UD14 == null || customValueEntity.UD14 == "")
                            {
                                if (customValueEntity.UD15 == null || customValueEntity.UD15 == "")
                                {
                                    if (customValueEntity.UD16 == null || customValueEntity.UD16 == "")
                                    {
                                        if (customValueEntity.UD17 == null || customValueEntity.UD17 == "")
                                        {
                                            if (customValueEntity.UD18 == null || customValueEntity.UD18 == "")
                                            {
                                                if (customValueEntity.UD19 == null || customValueEntity.UD19 == "")
                                                {
                                                    if (customValueEntity.UD20 == null || customValueEntity.UD20 == "")
                                                    {
                                                        if (customValueEntity.UD21 == null || customValueEntity.UD21 == "")
                                                        {
                                                            if (customValueEntity.UD22 == null || customValueEntity.UD22 == "")
                                                            {
                                                                if (customValueEntity.UD23 == null || customValueEntity.UD23 == "")
                                                                {
                                                                    if (customValueEntity.UD24 == null || customValueEntity.UD24 == "")
                                                                    {
                                                                        if (customValueEntity.UD25 == null || customValueEntity.UD25 == "")
                                                                        {
                                                                            if (customValueEntity.UD26 == null || customValueEntity.UD26 == "")
                                                                            {
                                                                                if (customValueEntity.UD27 == null || customValueEntity.UD27 == "")
                                                                                {
                                                                                    if (customValueEntity.UD28 == null || customValueEntity.UD28 == "")
                                                                                    {
                                                                                        if (customValueEntity.UD29 == null || customValueEntity.UD29 == "")
                                                                                        {
                                                                                            if (customValueEntity.UD30 == null || customValueEntity.UD30 == "")
                                                                                            {
                                                                                                // Every one of the fifty values is absent at this
                                                                                                // point. Clearing all custom values therefore leaves
                                                                                                // no row behind, rather than a row of empty strings
                                                                                                // and NULLs.
                                                                                                if (customValueEntity.UD31 == null && customValueEntity.UD32 == null && customValueEntity.UD33 == null && customValueEntity.UD34 == null && customValueEntity.UD35 == null && customValueEntity.UD36 == null && customValueEntity.UD37 == null && customValueEntity.UD38 == null && customValueEntity.UD39 == null && customValueEntity.UD40 == null && customValueEntity.UD41 == null && customValueEntity.UD42 == null && customValueEntity.UD43 == null && customValueEntity.UD44 == null && customValueEntity.UD45 == null && customValueEntity.UD46 == null && customValueEntity.UD47 == null && customValueEntity.UD48 == null && customValueEntity.UD49 == null && customValueEntity.UD50 == null)
                                                                                                {
                                                                                                    // A separate parameter set is built because only the
                                                                                                    // key is needed for the delete.
                                                                                                    var dp2 = new SqlDbParameters();
                                                                                                    dp2.Add("@eid", eid);
                                                                                                    // Removes every Bas_EType_UserDefine row with this
                                                                                                    // EID, in the same transaction, and then skips the
                                                                                                    // upsert below.
                                                                                                    _dbContext.Execute(@"delete Bas_EType_UserDefine where EID=@eid", dp2, _dbContext.Transaction);
                                                                                                    return;
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The values are prepared exactly as in InsertCustomValue. UD1 to UD30 have null
            // turned into "", and UD31 to UD50 keep null, so the update and insert branches store
            // the same values.
            var dp = new SqlDbParameters();
            dp.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            dp.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            dp.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            dp.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            dp.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            dp.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            dp.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            dp.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            dp.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            dp.Add("@ud10", customValueEntity.UD10 ?? string.Empty);
            dp.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            dp.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            dp.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            dp.Add("@ud14", customValueEntity.UD14 ?? string.Empty);
            dp.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            dp.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            dp.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            dp.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            dp.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            dp.Add("@ud20", customValueEntity.UD20 ?? string.Empty);
            dp.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            dp.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            dp.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            dp.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            dp.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            dp.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            dp.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            dp.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            dp.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            dp.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            // Null passes through for UD31 to UD50. An update therefore sets these columns back to
            // NULL when a value is no longer given.
            dp.Add("@ud31", customValueEntity.UD31 ?? (string)null);
            dp.Add("@ud32", customValueEntity.UD32 ?? (string)null);
            dp.Add("@ud33", customValueEntity.UD33 ?? (string)null);
            dp.Add("@ud34", customValueEntity.UD34 ?? (string)null);
            dp.Add("@ud35", customValueEntity.UD35 ?? (string)null);
            dp.Add("@ud36", customValueEntity.UD36 ?? (string)null);
            dp.Add("@ud37", customValueEntity.UD37 ?? (string)null);
            dp.Add("@ud38", customValueEntity.UD38 ?? (string)null);
            dp.Add("@ud39", customValueEntity.UD39 ?? (string)null);
            dp.Add("@ud40", customValueEntity.UD40 ?? (string)null);
            dp.Add("@ud41", customValueEntity.UD41 ?? (string)null);
            dp.Add("@ud42", customValueEntity.UD42 ?? (string)null);
            dp.Add("@ud43", customValueEntity.UD43 ?? (string)null);
            dp.Add("@ud44", customValueEntity.UD44 ?? (string)null);
            dp.Add("@ud45", customValueEntity.UD45 ?? (string)null);
            dp.Add("@ud46", customValueEntity.UD46 ?? (string)null);
            dp.Add("@ud47", customValueEntity.UD47 ?? (string)null);
            dp.Add("@ud48", customValueEntity.UD48 ?? (string)null);
            dp.Add("@ud49", customValueEntity.UD49 ?? (string)null);
            dp.Add("@ud50", customValueEntity.UD50 ?? (string)null);
            dp.Add("@id", eid);
            // A single batch either updates the existing row or inserts a new one, chosen by
            // whether any row has EID equal to @id. If several rows share that EID, the update
            // rewrites all of them. Sending this as one command keeps the existence check and the
            // write inside the same call and transaction.
            _dbContext.Execute(@"if exists(select 1 from Bas_EType_UserDefine where eid=@id)
                   begin
                         update Bas_EType_UserDefine set ud1=@ud1,ud2=@ud2,ud3=@ud3, ud4=@ud4,ud5=@ud5,ud6=@ud6,ud7=@ud7,
                        ud8=@ud8,ud9=@ud9,ud10=@ud10,ud11=@ud11,ud12=@ud12,ud13=@ud13,ud14=@ud14,ud15=@ud15,ud16=@ud16,ud17=@ud17,ud18=@ud18,ud19=@ud19,ud20=@ud20,ud21=@ud21,ud22=@ud22,ud23=@ud23,ud24=@ud24,ud25=@ud25,ud26=@ud26,ud27=@ud27,ud28=@ud28,ud29=@ud29,ud30=@ud30,ud31=@ud31,ud32=@ud32,ud33=@ud33,ud34=@ud34,ud35=@ud35,ud36=@ud36,ud37=@ud37,ud38=@ud38,ud39=@ud39,ud40=@ud40,ud41=@ud41,ud42=@ud42,ud43=@ud43,ud44=@ud44,ud45=@ud45,ud46=@ud46,ud47=@ud47,ud48=@ud48,ud49=@ud49,ud50=@ud50 where eid=@id
                   end
                   else begin
                    insert into Bas_EType_UserDefine(EID,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)
                values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50) end", dp, _dbContext.Transaction);
        }

        /// <summary>
        /// Attaches pictures to an employee and makes sure one of its pictures is marked as the
        /// default. It relies on entity.Id already holding the employee key, as Insert sets it.
        /// </summary>
        public void SaveImanges(TB_Bas_Employee_Entity entity)
        {
            // Picture rows whose EID currently equals entity.Imgrandom are re-keyed to the
            // employee's Id. The affected-row count from this update decides whether the employee
            // is flagged as having pictures. When no rows match, the flag is left unchanged.
            if (_dbContext.Execute("UPDATE dbo.Bas_EType_Picture SET EID = @eid WHERE  EID = @Imgrandom", new { eid = entity.Id, Imgrandom = entity.Imgrandom }, _dbContext.Transaction) > 0)
            {
                // WithPic is only ever set to 1 here. It is not cleared when no pictures are
                // attached.
                _dbContext.Execute("UPDATE Bas_Employee SET WithPic=1 WHERE EID=@EID", new { @EID = entity.Id }, _dbContext.Transaction);
            }
            //设置第一个图片为默认图片
            var sqlcount = "SELECT COUNT(*) FROM Bas_EType_Picture WHERE EID=@EID AND  IsDefault=1 ";
            // This runs after the re-keying, so pictures attached a moment earlier are included in
            // the count. If the employee already has a default picture, that picture is kept.
            if (_dbContext.ExecuteScalar<int>(sqlcount, new { @EID = entity.Id }, _dbContext.Transaction) == 0)
            {
                // When no default exists, the picture with the lowest _ID becomes the default. For
                // example, for _ID values 42, 17 and 30, row 17 is marked. If the employee has no
                // pictures, the statement changes nothing.
                _dbContext.Execute("UPDATE Bas_EType_Picture SET IsDefault=1 WHERE _ID IN( SELECT  TOP 1 _ID FROM Bas_EType_Picture WHERE EID = @eid  ORDER BY _ID)", new { eid = entity.Id }, _dbContext.Transaction);
            }
        }

        /// <summary>
        /// Switches an employee between stopped and started by handing the request to the base
        /// class, set to the Bas_Employee table.
        /// </summary>
        public override void StopOrStart(TelriDor.IEntity entity)
        {
            // Only a StartOrStopEntity is acted on. Any other type or null falls through without
            // an error and nothing is changed.
            var m = entity as StartOrStopEntity;
            if (m != null)
            {
                // The table name is stored on the caller's entity before the base call uses it,
                // and it stays set there afterwards.
                m.Table = "Bas_Employee";
                base.StopOrStart(m);
            }
        }
    }
}
