/*
 * Reads and writes brand records in Bas_Brand, along with their pictures in
 * Bas_Brand_RelativePicture and their fifty user-defined fields in Bas_Brand_UserDefine. Creating
 * and editing a brand go through the stored procedures Gp_InsertBrand and Gp_UpdateBrand, while
 * pictures and user-defined fields are written with inline SQL. SaveImanges reads the brand id
 * from entity.Id, and the two custom-value methods take it as the brandid argument, so these run
 * only once the brand row exists and its id is known. Delete and StopOrStart only tag the caller's
 * entity with the Bas_Brand table and pass it on to the shared base logic.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using System;
using System.Data;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.PtypeBrand
{
    /// <summary>
    /// Repository for the Bas_Brand table and its picture and user-defined field tables. Every
    /// statement here runs on _dbContext.Transaction, so the writes join whatever transaction the
    /// caller has open and are committed or rolled back with it.
    /// </summary>
    public class PtypeBrandRepository : RepositoryBase<TB_Bas_Brand_Entity>, IPtypeBrandRepository
    {

        /// <summary>
        /// The context goes to the base class, and every method here reaches it through the
        /// inherited _dbContext, using both its query methods and its Transaction.
        /// </summary>
        public PtypeBrandRepository(IDbContext dbContext)
            : base(dbContext)
        {

        }

        /// <summary>
        /// Only DeleteEntity instances are handled. The table name is set before the base delete
        /// runs so that the rows are removed from Bas_Brand. Any other entity type is ignored
        /// without an error.
        /// </summary>
        public override void Delete(IEntity entity)
        {
            // The as cast yields null for any entity that is not a DeleteEntity, and the null
            // check below uses that null to skip the base call.
            DeleteEntity model = entity as DeleteEntity;
            if (model != null)
            {
                // Table is set on the caller's own object, because model and entity are the same
                // reference, so after the call the caller's entity carries Bas_Brand as its Table.
                model.Table = "Bas_Brand";
                base.Delete(model);
            }
        }

        /// <summary>
        /// BrandID is aliased as Id so that it maps onto the entity's Id property. The query has no
        /// filter, so deleted brands are included, and callers filter on the deleted column
        /// themselves.
        /// </summary>
        public override IQueryable<TB_Bas_Brand_Entity> GetAll()
        {
            // Each call sends this same fixed statement with no parameters, so every row of
            // Bas_Brand is read no matter what the caller does with the result afterwards. TypeID
            // comes back as its own column beside Id, and Update identifies a brand by TypeId
            // rather than by Id.
            return _dbContext.Query<TB_Bas_Brand_Entity>("SELECT BrandID as Id,TypeID,ParID,Level,sonnum,soncount,FullName,Name,UserCode,Comment,SaleDiscount,deleted,PyCode,ImportType  FROM Bas_Brand ")
                .AsQueryable();
        }

        public override int Insert(TB_Bas_Brand_Entity entity)
        {
            // A fresh parameter set is built on each call. It holds both the inputs and the output
            // slot that Get reads once the procedure has run.
            var param = new SqlDbParameters();
            // Only Parid, UserCode, FullName, Name, Comment, PyCode, SaleDiscount and ImportType
            // are sent as inputs. TypeId, Level, sonnum, soncount and deleted on the entity are
            // not passed, so any values they hold play no part in the insert.
            param.Add("@Parid", entity.Parid);
            param.Add("@UserCode", entity.UserCode);
            param.Add("@FullName", entity.FullName);
            param.Add("@Name", entity.Name);

            param.Add("@Comment", entity.Comment);
            param.Add("@PyCode", entity.PyCode);
            param.Add("@SaleDiscount", entity.SaleDiscount);
            param.Add("@ImportType ", entity.ImportType );
            // The 0 here is only a placeholder. The procedure sets the real value, which is read
            // back after Execute completes.
            param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
             // Because the procedure runs on _dbContext.Transaction, the new brand row is visible
             // to later statements in the same transaction before any commit, such as the picture
             // and user-defined field writes.
             _dbContext.Execute("Gp_InsertBrand",param,_dbContext.Transaction,commandType:CommandType.StoredProcedure);

            return param.Get<int>("@returnValue");
        }

        /// <summary>
        /// Edits a brand through Gp_UpdateBrand, which identifies the brand by TypeId.
        /// </summary>
        public override void Update(TB_Bas_Brand_Entity entity)
        {
            // Only TypeId, UserCode, FullName, Name, Comment, PyCode and SaleDiscount are sent.
            // Parid and ImportType are left out, so this method cannot change a brand's parent or
            // import type. Id is not sent at all.
            var param = new SqlDbParameters();
            // TypeId must be filled in on the entity, because an entity carrying only Id gives the
            // procedure nothing that identifies the brand. GetAll supplies TypeId from the TypeID
            // column.
            param.Add("@TypeId", entity.TypeId);
            param.Add("@UserCode", entity.UserCode);
            param.Add("@FullName", entity.FullName);
            param.Add("@Name", entity.Name);
            param.Add("@Comment", entity.Comment);
            param.Add("@PyCode", entity.PyCode);
            param.Add("@SaleDiscount", entity.SaleDiscount);
            // The method returns nothing, so it does not tell the caller whether any brand matched
            // the TypeId.
            _dbContext.Execute("Gp_UpdateBrand", param, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Attaches pictures to a brand and makes sure the brand has one default picture. The first
        /// update moves rows whose BrandID column still holds the Imgrandom value over to the real
        /// brand id. Pictures can therefore be stored under that value before the brand is saved
        /// and claimed afterwards.
        /// </summary>
        public void SaveImanges(TB_Bas_Brand_Entity entity)
        {
            // WithPic is set only when at least one picture row was moved. A call that finds no
            // rows under Imgrandom leaves the existing WithPic value unchanged.
            if (_dbContext.Execute(@"UPDATE dbo.Bas_Brand_RelativePicture SET BrandID = @BrandID WHERE  BrandID = @Imgrandom",new { BrandID=entity.Id,Imgrandom=entity.Imgrandom},_dbContext.Transaction)>0)
            {
                // This statement and the ones below all key on entity.Id, so Id must already hold
                // the saved brand's id when SaveImanges is called. This update marks the brand row
                // itself, not a picture row. The method only ever sets WithPic to 1 and never
                // clears it, even when the brand is left with no pictures.
                _dbContext.Execute("UPDATE Bas_Brand SET WithPic=1 WHERE BrandID= @BrandID",new { BrandID=entity.Id} , _dbContext.Transaction);
            }

            // The default-picture check runs even when nothing was moved. This covers a brand
            // whose pictures already exist but none of them is marked as the default.
            string result = "SELECT COUNT(*) FROM Bas_Brand_RelativePicture WHERE BrandID= @BrandID AND  IsDefault=1 ";
            // COUNT(*) is read as an int and only the value 0 triggers the update below. For
            // example, with two rows already marked IsDefault the count is 2, so nothing changes.
            // This step adds a default when there is none but never removes extra defaults.
            if (_dbContext.ExecuteScalar<int>(result, new {BrandID=entity.Id}, _dbContext.Transaction)==0)
            {
                // When no row is marked IsDefault, the row with the lowest _ID becomes the
                // default. For example, if the rows have _ID 7, 9 and 12, row 7 is chosen. If the
                // brand has no pictures, the subquery is empty and nothing is updated.
                _dbContext.Execute("UPDATE Bas_Brand_RelativePicture SET IsDefault=1 WHERE _ID IN( SELECT  TOP 1 _ID FROM Bas_Brand_RelativePicture WHERE BrandID= @BrandID  ORDER BY _ID)", new { BrandID=entity.Id}, _dbContext.Transaction);
            }
        }

        /// <summary>
        /// Only StartOrStopEntity instances are handled. The table is set to Bas_Brand before the
        /// base enable or disable runs. Any other entity type is ignored without an error.
        /// </summary>
        public override void StopOrStart(IEntity entity)
        {
            // As in Delete, any other entity type becomes null here and the base call is skipped.
            StartOrStopEntity model = entity as StartOrStopEntity;
            if (model != null)
            {
                // Setting Table changes the caller's own StartOrStopEntity, because model is the
                // same object as entity.
                model.Table = "Bas_Brand";
                base.StopOrStart(model);
            }
        }

        /// <summary>
        /// Stores the user-defined fields for a newly added brand as one row in
        /// Bas_Brand_UserDefine. A null entity writes nothing. An entity that counts as blank under
        /// the test below also writes nothing, so no empty row is created.
        /// </summary>
        public void InsertCustomValue(CustomValueEntity customValueEntity, int brandid)
        {
            // A null entity returns before any parameter is built, so nothing is written and this
            // method raises no error for it.
            if (customValueEntity == null)
            {
                return;
            }
            // The blank test is not the same for every field. UD1-UD10 and UD31-UD50 count as
            // blank only when they are null. UD11-UD30 count as blank when they are null or "".
            // For example, UD5 = "" makes the row be written, while UD15 = "" alone does not.
            if (customValueEntity.UD1 == null
                && customValueEntity.UD2 == null
                && customValueEntity.UD3 == null
                && customValueEntity.UD4 == null
                && customValueEntity.UD5 == null
                && customValueEntity.UD6 == null
                && customValueEntity.UD7 == null
                && customValueEntity.UD8 == null
                && customValueEntity.UD9 == null
                && customValueEntity.UD10 == null
                )
            {
                // Each nested if goes on only while its field is null or "". The first field in
                // UD11-UD30 that holds text drops out of the nest and on to the insert. Only the
                // innermost block returns early.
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
                                                                                                // This test is reached only when UD1-UD30 all
                                                                                                // passed. For example, with only UD40 set to "x",
                                                                                                // this test fails and the method goes on. The row is
                                                                                                // then written with UD1-UD30 as "" and the other
                                                                                                // UD31-UD50 columns as null.
                                                                                                if (customValueEntity.UD31 == null
                                                                                                    && customValueEntity.UD32 == null
                                                                                                    && customValueEntity.UD33 == null
                                                                                                    && customValueEntity.UD34 == null
                                                                                                    && customValueEntity.UD35 == null
                                                                                                    && customValueEntity.UD36 == null
                                                                                                    && customValueEntity.UD37 == null
                                                                                                    && customValueEntity.UD38 == null
                                                                                                    && customValueEntity.UD39 == null
                                                                                                    && customValueEntity.UD40 == null
                                                                                                    && customValueEntity.UD41 == null
                                                                                                    && customValueEntity.UD42 == null
                                                                                                    && customValueEntity.UD43 == null
                                                                                                    && customValueEntity.UD44 == null
                                                                                                    && customValueEntity.UD45 == null
                                                                                                    && customValueEntity.UD46 == null
                                                                                                    && customValueEntity.UD47 == null
                                                                                                    && customValueEntity.UD48 == null
                                                                                                    && customValueEntity.UD49 == null
                                                                                                    && customValueEntity.UD50 == null)
                                                                                                {
                                                                                                    // Every field is blank, so no row is inserted for
                                                                                                    // this brand.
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
            // UD1-UD30 are sent as "" when null, so those columns get an empty string rather than
            // NULL. UD31-UD50 are passed through as they are, so a null there becomes a NULL
            // parameter value.
            var param = new SqlDbParameters();
            // The names @ud1 to @ud50 and @id must match the placeholders in the values list
            // below. The insert names its columns, so the values must follow the same order as the
            // column list, BrandID and then UD1 to UD50.
            param.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            param.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            param.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            param.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            param.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            param.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            param.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            param.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            param.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            param.Add("@ud10", customValueEntity.UD10 ?? string.Empty);
            param.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            param.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            param.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            param.Add("@ud14",customValueEntity.UD14 ?? string.Empty);
            param.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            param.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            param.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            param.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            param.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            param.Add("@ud20", customValueEntity.UD20 ?? string.Empty);
            param.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            param.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            param.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            param.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            param.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            param.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            param.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            param.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            param.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            param.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            param.Add("@ud31", customValueEntity.UD31 ?? null);
            param.Add("@ud32", customValueEntity.UD32 ?? null);
            param.Add("@ud33", customValueEntity.UD33 ?? null);
            param.Add("@ud34", customValueEntity.UD34 ?? null);
            param.Add("@ud35", customValueEntity.UD35 ?? null);
            param.Add("@ud36", customValueEntity.UD36 ?? null);
            param.Add("@ud37", customValueEntity.UD37 ?? null);
            param.Add("@ud38", customValueEntity.UD38 ?? null);
            param.Add("@ud39", customValueEntity.UD39 ?? null);
            param.Add("@ud40", customValueEntity.UD40 ?? null);
            param.Add("@ud41", customValueEntity.UD41 ?? null);
            param.Add("@ud42", customValueEntity.UD42 ?? null);
            param.Add("@ud43", customValueEntity.UD43 ?? null);
            param.Add("@ud44", customValueEntity.UD44 ?? null);
            param.Add("@ud45", customValueEntity.UD45 ?? null);
            param.Add("@ud46", customValueEntity.UD46 ?? null);
            param.Add("@ud47", customValueEntity.UD47 ?? null);
            param.Add("@ud48", customValueEntity.UD48 ?? null);
            param.Add("@ud49", customValueEntity.UD49 ?? null);
            param.Add("@ud50", customValueEntity.UD50 ?? null);
            // @id is the brandid argument, not a property of the entity. The caller supplies the
            // id returned by Insert.
            param.Add("@id", brandid);
            // This is a plain insert with no existence check. Calling it twice for the same brand
            // adds a second row unless the table prevents it.
            _dbContext.Execute(@"insert into Bas_Brand_UserDefine(BrandID,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,
UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)
                values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50)", param, _dbContext.Transaction);
        }

        /// <summary>
        /// Saves the user-defined fields of an existing brand. If all fields are blank, the brand's
        /// row is deleted. Otherwise the row is updated, or inserted if it does not exist yet. A
        /// null entity leaves the stored row untouched.
        /// </summary>
        public void UpdateCustomValue(CustomValueEntity customValueEntity, int brandid)
        {
            // The null check runs before the blank test, so a null entity never reaches the delete
            // further down.
            if (customValueEntity == null)
            {
                return;
            }
            // This uses the same blank test as InsertCustomValue. UD11-UD30 also treat "" as
            // blank, while the other fields count as blank only when null.
            if (customValueEntity.UD1 == null
                && customValueEntity.UD2 == null
                && customValueEntity.UD3 == null
                && customValueEntity.UD4 == null
                && customValueEntity.UD5 == null
                && customValueEntity.UD6 == null
                && customValueEntity.UD7 == null
                && customValueEntity.UD8 == null
                && customValueEntity.UD9 == null
                && customValueEntity.UD10 == null
                )
            {
                // As in InsertCustomValue, each level passes only when its field is null or "".
                // Only the innermost block deletes, so a field holding text anywhere sends control
                // past the delete to the write at the end.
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
                                                                                                // For example, take an entity with only UD12 = ""
                                                                                                // and every other field null. It passes every level
                                                                                                // and this test, so the brand's row is deleted. With
                                                                                                // UD2 = "" instead, the first test fails, and the
                                                                                                // row is rewritten with UD2 and the rest of UD1-UD30
                                                                                                // as "" and UD31-UD50 as null.
                                                                                                if (customValueEntity.UD31 == null
                                                                                                    && customValueEntity.UD32 == null
                                                                                                    && customValueEntity.UD33 == null
                                                                                                    && customValueEntity.UD34 == null
                                                                                                    && customValueEntity.UD35 == null
                                                                                                    && customValueEntity.UD36 == null
                                                                                                    && customValueEntity.UD37 == null
                                                                                                    && customValueEntity.UD38 == null
                                                                                                    && customValueEntity.UD39 == null
                                                                                                    && customValueEntity.UD40 == null
                                                                                                    && customValueEntity.UD41 == null
                                                                                                    && customValueEntity.UD42 == null
                                                                                                    && customValueEntity.UD43 == null
                                                                                                    && customValueEntity.UD44 == null
                                                                                                    && customValueEntity.UD45 == null
                                                                                                    && customValueEntity.UD46 == null
                                                                                                    && customValueEntity.UD47 == null
                                                                                                    && customValueEntity.UD48 == null
                                                                                                    && customValueEntity.UD49 == null
                                                                                                    && customValueEntity.UD50 == null)
                                                                                                {
                                                                                                    // Every field is blank, so the brand's stored row is
                                                                                                    // removed instead of being overwritten with empty
                                                                                                    // values. If no row exists, the delete affects
                                                                                                    // nothing.
                                                                                                    var par = new SqlDbParameters();
                                                                                                    // The delete uses its own parameter set named
                                                                                                    // @brandid, separate from the @id used by the write
                                                                                                    // below.
                                                                                                    par.Add("@brandid", brandid);
                                                                                                    // The WHERE clause matches on BrandID alone, so if
                                                                                                    // more than one row exists for the brand, all of
                                                                                                    // them are removed.
                                                                                                    _dbContext.Execute("delete Bas_Brand_UserDefine where BrandID=@brandid", par, _dbContext.Transaction);
                                                                                                    // Returning here keeps the write below from creating
                                                                                                    // the row again right after it was deleted.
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
            // Null handling matches InsertCustomValue. UD1-UD30 are sent as "" when null, and
            // UD31-UD50 are sent as NULL.
            var param = new SqlDbParameters();
            // UD1-UD30 are sent as "" when null, so a row written by this method never holds NULL
            // in those columns, while UD31-UD50 can.
            param.Add("@ud1", customValueEntity.UD1 ?? string.Empty);
            param.Add("@ud2", customValueEntity.UD2 ?? string.Empty);
            param.Add("@ud3", customValueEntity.UD3 ?? string.Empty);
            param.Add("@ud4", customValueEntity.UD4 ?? string.Empty);
            param.Add("@ud5", customValueEntity.UD5 ?? string.Empty);
            param.Add("@ud6", customValueEntity.UD6 ?? string.Empty);
            param.Add("@ud7", customValueEntity.UD7 ?? string.Empty);
            param.Add("@ud8", customValueEntity.UD8 ?? string.Empty);
            param.Add("@ud9", customValueEntity.UD9 ?? string.Empty);
            param.Add("@ud10", customValueEntity.UD10 ?? string.Empty);
            param.Add("@ud11", customValueEntity.UD11 ?? string.Empty);
            param.Add("@ud12", customValueEntity.UD12 ?? string.Empty);
            param.Add("@ud13", customValueEntity.UD13 ?? string.Empty);
            param.Add("@ud14", customValueEntity.UD14 ?? string.Empty);
            param.Add("@ud15", customValueEntity.UD15 ?? string.Empty);
            param.Add("@ud16", customValueEntity.UD16 ?? string.Empty);
            param.Add("@ud17", customValueEntity.UD17 ?? string.Empty);
            param.Add("@ud18", customValueEntity.UD18 ?? string.Empty);
            param.Add("@ud19", customValueEntity.UD19 ?? string.Empty);
            param.Add("@ud20", customValueEntity.UD20 ?? string.Empty);
            param.Add("@ud21", customValueEntity.UD21 ?? string.Empty);
            param.Add("@ud22", customValueEntity.UD22 ?? string.Empty);
            param.Add("@ud23", customValueEntity.UD23 ?? string.Empty);
            param.Add("@ud24", customValueEntity.UD24 ?? string.Empty);
            param.Add("@ud25", customValueEntity.UD25 ?? string.Empty);
            param.Add("@ud26", customValueEntity.UD26 ?? string.Empty);
            param.Add("@ud27", customValueEntity.UD27 ?? string.Empty);
            param.Add("@ud28", customValueEntity.UD28 ?? string.Empty);
            param.Add("@ud29", customValueEntity.UD29 ?? string.Empty);
            param.Add("@ud30", customValueEntity.UD30 ?? string.Empty);
            param.Add("@ud31", customValueEntity.UD31 ?? null);
            param.Add("@ud32", customValueEntity.UD32 ?? null);
            param.Add("@ud33", customValueEntity.UD33 ?? null);
            param.Add("@ud34", customValueEntity.UD34 ?? null);
            param.Add("@ud35", customValueEntity.UD35 ?? null);
            param.Add("@ud36", customValueEntity.UD36 ?? null);
            param.Add("@ud37", customValueEntity.UD37 ?? null);
            param.Add("@ud38", customValueEntity.UD38 ?? null);
            param.Add("@ud39", customValueEntity.UD39 ?? null);
            param.Add("@ud40", customValueEntity.UD40 ?? null);
            param.Add("@ud41", customValueEntity.UD41 ?? null);
            param.Add("@ud42", customValueEntity.UD42 ?? null);
            param.Add("@ud43", customValueEntity.UD43 ?? null);
            param.Add("@ud44", customValueEntity.UD44 ?? null);
            param.Add("@ud45", customValueEntity.UD45 ?? null);
            param.Add("@ud46", customValueEntity.UD46 ?? null);
            param.Add("@ud47", customValueEntity.UD47 ?? null);
            param.Add("@ud48", customValueEntity.UD48 ?? null);
            param.Add("@ud49", customValueEntity.UD49 ?? null);
            param.Add("@ud50", customValueEntity.UD50 ?? null);
            // @id appears three times in the batch below: in the exists test, in the update's
            // WHERE clause and in the insert's values. All three are bound to this one brandid.
            param.Add("@id", brandid);
            // The exists check and the write run as one batch, so a brand that never had
            // user-defined fields gets its row created here. All fifty columns are overwritten,
            // which means a field left null in the entity also clears the stored value.
            _dbContext.Execute(@"if exists(select 1 from Bas_Brand_UserDefine where BrandID=@id)
                   begin
                         update Bas_Brand_UserDefine set ud1=@ud1,ud2=@ud2,ud3=@ud3, ud4=@ud4,ud5=@ud5,ud6=@ud6,ud7=@ud7,
                        ud8=@ud8,ud9=@ud9,ud10=@ud10,ud11=@ud11,ud12=@ud12,ud13=@ud13,ud14=@ud14,ud15=@ud15,ud16=@ud16,ud17=@ud17,ud18=@ud18, ud19=@ud19,ud20=@ud20,ud21=@ud21,ud22=@ud22,ud23=@ud23, ud24=@ud24,ud25=@ud25,ud26=@ud26,ud27=@ud27,
                        ud28=@ud28,ud29=@ud29,ud30=@ud30,ud31=@ud31,ud32=@ud32,ud33=@ud33, ud34=@ud34,ud35=@ud35,ud36=@ud36,ud37=@ud37,
                        ud38=@ud38,ud39=@ud39,ud40=@ud40,ud41=@ud41,ud42=@ud42,ud43=@ud43, ud44=@ud44,ud45=@ud45,ud46=@ud46,ud47=@ud47,
                        ud48=@ud48,ud49=@ud49,ud50=@ud50 where BrandID=@id
                   end
                   else begin
                    insert into Bas_Brand_UserDefine (BrandID,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,
UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50)
                    values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15,@ud16,@ud17,@ud18,@ud19,@ud20,@ud21,@ud22,@ud23,@ud24,@ud25,@ud26,@ud27,@ud28,@ud29,@ud30,@ud31,@ud32,@ud33,@ud34,@ud35,@ud36,@ud37,@ud38,@ud39,@ud40,@ud41,@ud42,@ud43,@ud44,@ud45,@ud46,@ud47,@ud48,@ud49,@ud50) end", param, _dbContext.Transaction);

        }
        
    }
}
