/*
 * Maintains branch records in Bas_SType and their side tables through stored procedures and inline
 * SQL. Insert and Update each create one IDbContext and begin a transaction. They run the main
 * procedure, then write the user-defined columns, and on update the bill-type settings, before
 * committing. On any exception they roll back and rethrow. Start, Stop and Delete loop over type
 * ids with a DbHelper, reading each row from Bas_Stype before calling a base-info procedure. The
 * remaining methods read code values and a branch's user-defined row.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;
using TelriDor.Web.BasicConfigModules.Base.Stype.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System;
using System.Data;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.Services
{
    using System;
    using System.Data;
    using Galbenia.Web.Script;
    using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
    using TelriDor.Web.BasicConfigModules.Base.Stype.Dtos;
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using TelriDor;
    using TelriDor.DbConnection;
    using JalviTec.ORM;

    /// <summary>
    /// 分支机构服务
    /// </summary>
    public class STypeService : ISTypeService
    {
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="dto">增加Dto</param>
        /// <returns>影响的行数</returns>
        public int Insert(STypeCreationDto dto)
        {

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();

                // ParId, UserCode and FullName are passed as given, while the optional text fields
                // go through AsEmptyIfNull.
                parms.Add("@ParId", dto.ParId);
                parms.Add("@UserCode", dto.UserCode);
                parms.Add("@FullName", dto.FullName);
                parms.Add("@SimpleName", dto.Name.AsEmptyIfNull());

                parms.Add("@Comment", dto.Comment.AsEmptyIfNull());
                parms.Add("@LinkMan", dto.LinkMan.AsEmptyIfNull());
                parms.Add("@Tel", dto.Tel.AsEmptyIfNull());
                parms.Add("@Address", dto.Address.AsEmptyIfNull());
                parms.Add("@PyCode", dto.PyCode.AsEmptyIfNull());
                parms.Add("@PostCode", dto.PostCode.AsEmptyIfNull());
                parms.Add("@TaxNo", dto.TaxNo.AsEmptyIfNull());
                parms.Add("@Bank", dto.Bank.AsEmptyIfNull());
                parms.Add("@account", dto.Account.AsEmptyIfNull());
                parms.Add("@BTypeId1", dto.BtypeId1);
                parms.Add("@BTypeId2", dto.BtypeId2);
                parms.Add("@PriceType", dto.PriceType);
                parms.Add("@AFId1", dto.AFId1);
                parms.Add("@AFId2", dto.AFId2);
                parms.Add("@AFId3", dto.AFId3);
                parms.Add("@AFId4", dto.AFId4);
                parms.Add("@isselfverify", dto.IsSelfverify);
                parms.Add("@CalcFullname", dto.CalcFullName.AsEmptyIfNull());
                parms.Add("@Eid", dto.Eid);
                parms.Add("@verifyid", dto.VerifyId);

                // The transaction begins only after all parameters are built; every database step
                // from here to Commit sits inside the try so that a failure reaches Rollback.
                var connection = context.BeginTransaction();
                try
                {
                    // The procedure's return value is taken as the new branch id; a negative value
                    // is treated as failure and thrown, which lands in the catch below and rolls
                    // back.
                    dto.Id = context.ExecuteReturnValueProcedure("GP_InsertS", parms, connection);
                    if (dto.Id < 0)
                    {
                        throw new Exception("添加分支机构信息失败！");
                    }

                    // Must follow the id assignment because InsertCustomValue writes dto.Id as the
                    // key of the user-defined row; an exception here also rolls back the branch
                    // insert.
                    InsertCustomValue(dto, context);
                    context.Commit();
                }
                catch (Exception ex)
                {
                    context.Rollback();
                    // Callers receive a plain Exception carrying only the original message, after
                    // the rollback has run.
                    throw new Exception(ex.Message);
                }
                // Success returns 1 regardless of how many rows the procedure touched; failure
                // never returns and surfaces only as an exception.
                return 1;
            }


        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="dto">修改Dto</param>
        /// <returns>影响行数</returns>
        public int Update(StypeModifyDto dto)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The transaction begins inside the try, so an exception from BeginTransaction
                    // itself also goes to Rollback.
                    var connection = context.BeginTransaction();

                    var parms = new SqlDbParameters();
                    // Unlike Insert, no ParId or BTypeId1/BTypeId2 is sent, so this update cannot
                    // move a branch or change those two departments.
                    parms.Add("@SID", dto.Id);
                    parms.Add("@UserCode", dto.UserCode);
                    parms.Add("@FullName", dto.FullName);
                    parms.Add("@SimpleName", dto.Name.AsEmptyIfNull());
                    parms.Add("@Comment", dto.Comment.AsEmptyIfNull());
                    parms.Add("@LinkMan", dto.LinkMan.AsEmptyIfNull());
                    parms.Add("@Tel", dto.Tel.AsEmptyIfNull());
                    parms.Add("@Address", dto.Address.AsEmptyIfNull());
                    parms.Add("@PyCode", dto.PyCode.AsEmptyIfNull());
                    parms.Add("@PostCode", dto.PostCode.AsEmptyIfNull());
                    parms.Add("@TaxNo", dto.TaxNo.AsEmptyIfNull());
                    parms.Add("@Account", dto.Account.AsEmptyIfNull());
                    parms.Add("@Bank", dto.Bank.AsEmptyIfNull());
                    parms.Add("@PriceType", dto.PriceType);
                    parms.Add("@AFId1", dto.AFID1);
                    parms.Add("@AFId2", dto.AFID2);
                    parms.Add("@AFId3", dto.AFID3);
                    parms.Add("@AFId4", dto.AFID4);
                    parms.Add("@isselfverify", dto.IsSelfVerify);
                    parms.Add("@verifyid", dto.VerifyID);
                    parms.Add("@calcFullName", dto.CalcFullName.AsEmptyIfNull());
                    parms.Add("@EID", dto.Eid);
                    // The procedure's return value is ignored here; failure is detected only
                    // through exceptions.
                    context.ExecuteReturnValueProcedure("GP_UpdateS", parms, connection);

                    // Custom values and bill-type settings are written before Commit, so an
                    // exception in either rolls back the main update as well.
                    UpdateCustomValue(dto, context);
                    SaveBillATypeConfigs(dto, context);

                    context.Commit();
                }
                catch (Exception ex)
                {
                    context.Rollback();
                    throw new Exception(ex.Message);
                }
            }


            return 1;
        }

        /// <summary>
        /// Protected virtual so a subclass can replace how bill-type settings are stored. When
        /// IsSelfVerify is 0, every Ac_BillAtype row for the branch is deleted and the deleted-row
        /// count is returned. Otherwise Gp_UpdateSAtype is called once per option and 1 is
        /// returned. For example, IsSelfVerify 1 with two options gives two procedure calls and a
        /// result of 1. A null BillATypeOptions in that branch throws inside Update's try and is
        /// rolled back.
        /// </summary>
        protected virtual int SaveBillATypeConfigs(StypeModifyDto dto, IDbContext db)
        {
            if (dto.IsSelfVerify == 0)
            {
                var billParms = new SqlDbParameters();
                billParms.Add("@SID", dto.Id);
                return db.Execute("DELETE FROM Ac_BillAtype WHERE SID=@SID", billParms);
            }
            foreach (var item in dto.BillATypeOptions)
            {
                var billParms = new SqlDbParameters();
                // Name is the bill type id and Value the AFID; Value is an object, so its database
                // type depends on what the caller placed there.
                billParms.Add("@billtypeid", item.Name);
                billParms.Add("@AFID", item.Value);
                billParms.Add("@SID", dto.Id);
                db.ExecuteReturnValueProcedure("Gp_UpdateSAtype", billParms);

            }
            return 1;
        }

        /// <summary>
        /// Re-enables each listed branch in order. The first id that is missing, already enabled
        /// (deleted 0) or has children (sonnum above 0) throws, and later ids are not processed.
        /// For example, a row with deleted 1 and sonnum 0 passes the checks and reaches
        /// GP_DeleteBaseInfo.
        /// </summary>
        public int Start(STypeStartDto dto)
        {
            using (var helper = DbHelper.GetContextDbHelper())
            {
                foreach (var typeid in dto.StartedTypeIds)
                {
                    helper.AddParameter("@typeid", typeid);
                    var result = helper.SelectFirstRow("SELECT deleted,sonnum,usercode FROM Bas_Stype WHERE TypeID=@TypeID");
                    if (result == null)
                    {
                        throw new Exception(string.Format("分支机构基本信息有误,请检查后重试！"));
                    }
                    if (result.GetValue<int>("deleted") == 0)
                    {
                        throw new Exception(string.Format("分支机构[{0}]已经启用！", result.GetValue<string>("usercode")));
                    }
                    if (result.GetValue<int>("sonnum") > 0)
                    {
                        throw new Exception(string.Format("分支机构[{0}]存在子节点！", result.GetValue<string>("usercode")));
                    }
                    // @typeid is added again after the lookup before the procedure parameters are
                    // built.
                    helper.AddParameter("@typeid", typeid);
                    helper.AddParameter("@dbname", "Bas_SType");
                    // The enable path uses deltype 1 and ifdeleteson 1, with the enterprise id
                    // from SessionManager.EID sent as @OperatorID.
                    helper.AddParameter("@deltype", 1);
                    helper.AddParameter("@ifdeleteson", 1);
                    helper.AddParameter("@OperatorID", SessionManager.EID);
                    helper.ExecuteNonQueryProcedure("GP_DeleteBaseInfo");
                }
                return 1;
            }
        }

        /// <summary>
        /// Mirror of Start: each branch must exist, be enabled (deleted not 1) and have no
        /// children. It is then disabled through Gp_StopBaseInfo with deltype 0. The first failing
        /// id throws and stops the loop.
        /// </summary>
        public int Stop(STypeStopDto dto)
        {
            using (var helper = DbHelper.GetContextDbHelper())
            {
                foreach (var typeid in dto.StopedTypeIds)
                {
                    helper.AddParameter("@typeid", typeid);
                    var result = helper.SelectFirstRow("SELECT deleted,sonnum,usercode FROM Bas_Stype WHERE TypeID=@TypeID");
                    if (result == null)
                    {
                        throw new Exception(string.Format("分支机构基本信息有误,请检查后重试！"));
                    }
                    if (result.GetValue<int>("deleted") == 1)
                    {
                        throw new Exception(string.Format("分支机构[{0}]已经停用！", result.GetValue<string>("usercode")));
                    }
                    if (result.GetValue<int>("sonnum") > 0)
                    {
                        throw new Exception(string.Format("分支机构[{0}]存在子节点！", result.GetValue<string>("usercode")));
                    }
                    helper.AddParameter("@typeid", typeid);
                    helper.AddParameter("@dbname", "Bas_Stype");
                    helper.AddParameter("@deltype", 0);
                    helper.ExecuteNonQueryProcedure("Gp_StopBaseInfo");
                }
                return 1;
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="dto">删除Dto</param>
        /// <returns>影响行数</returns>
        public int Delete(STypeDeletionDto dto)
        {
            // The counter only goes down, once per failed id. A fully successful call returns 0,
            // and a negative result counts failures that were skipped when IsDeleteCategory is
            // true. For example, 3 ids with 1 failure return -1.
            int EffectRows = 0;
            using (var helper = DbHelper.GetContextDbHelper())
            {
                foreach (var typeid in dto.DeletedIds)
                {
                    try
                    {
                        helper.AddParameter("@typeid", typeid);
                        // Only existence is checked here; unlike Start and Stop, a deleted or
                        // parent branch is passed to the procedure.
                        var result = helper.SelectFirstRow("SELECT deleted,sonnum,usercode FROM Bas_Stype WHERE TypeID=@TypeID");
                        if (result == null)
                        {
                            throw new Exception(string.Format("分支机构基本信息有误,请检查后重试！"));
                        }

                        helper.AddParameter("@typeid", typeid);
                        helper.AddParameter("@dbname", "Bas_Stype");
                        // deltype -1 selects deletion in GP_DeleteBaseInfo, and IsDeleteCategory
                        // is mapped to 1 or 0 for @ifdeleteson.
                        helper.AddParameter("@deltype", -1);
                        helper.AddParameter("@ifdeleteson", dto.IsDeleteCategory ? 1 : 0);
                        helper.AddParameter("@OperatorID", SessionManager.EID);
                        helper.ExecuteNonQueryProcedure("GP_DeleteBaseInfo");
                    }
                    catch (Exception)
                    {
                        EffectRows--;
                        // With IsDeleteCategory false, the first failure is rethrown with its
                        // original stack, and later ids are not attempted. With it true, the loop
                        // continues past failures.
                        if (!dto.IsDeleteCategory)
                        {
                            throw;
                        }
                    }
                }
                return EffectRows;
            }
        }


        #region private
        /// <summary>
        /// No row is written when CustomData is null. Null UD fields become empty strings. The
        /// positional VALUES list puts the branch id first, then ud1 to ud15, so it relies on that
        /// column order in Bas_SType_UserDefine.
        /// </summary>
        protected void InsertCustomValue(STypeCreationDto dto, IDbContext db)
        {
            if (dto.CustomData == null)
                return;

            var parms = new SqlDbParameters();
            parms.Add("@ud1", dto.CustomData.UD1 ?? string.Empty);
            parms.Add("@ud2", dto.CustomData.UD2 ?? string.Empty);
            parms.Add("@ud3", dto.CustomData.UD3 ?? string.Empty);
            parms.Add("@ud4", dto.CustomData.UD4 ?? string.Empty);
            parms.Add("@ud5", dto.CustomData.UD5 ?? string.Empty);
            parms.Add("@ud6", dto.CustomData.UD6 ?? string.Empty);
            parms.Add("@ud7", dto.CustomData.UD7 ?? string.Empty);
            parms.Add("@ud8", dto.CustomData.UD8 ?? string.Empty);
            parms.Add("@ud9", dto.CustomData.UD9 ?? string.Empty);
            parms.Add("@ud10", dto.CustomData.UD10 ?? string.Empty);
            parms.Add("@ud11", dto.CustomData.UD11 ?? string.Empty);
            parms.Add("@ud12", dto.CustomData.UD12 ?? string.Empty);
            parms.Add("@ud13", dto.CustomData.UD13 ?? string.Empty);
            parms.Add("@ud14", dto.CustomData.UD14 ?? string.Empty);
            parms.Add("@ud15", dto.CustomData.UD15 ?? string.Empty);
            parms.Add("@id", dto.Id);

            db.Execute(@"insert into Bas_SType_UserDefine values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15)", parms);

        }

        /// <summary>
        /// Upserts the user-defined row keyed by sid: it updates all fifteen columns when a row
        /// exists and otherwise inserts with the same positional layout as InsertCustomValue. Null
        /// CustomData skips the write, and null fields are stored as empty strings.
        /// </summary>
        protected void UpdateCustomValue(StypeModifyDto dto, IDbContext db)
        {
            if (dto.CustomData == null)
                return;

            var parms = new SqlDbParameters();
            parms.Add("@ud1", dto.CustomData.UD1 ?? string.Empty);
            parms.Add("@ud2", dto.CustomData.UD2 ?? string.Empty);
            parms.Add("@ud3", dto.CustomData.UD3 ?? string.Empty);
            parms.Add("@ud4", dto.CustomData.UD4 ?? string.Empty);
            parms.Add("@ud5", dto.CustomData.UD5 ?? string.Empty);
            parms.Add("@ud6", dto.CustomData.UD6 ?? string.Empty);
            parms.Add("@ud7", dto.CustomData.UD7 ?? string.Empty);
            parms.Add("@ud8", dto.CustomData.UD8 ?? string.Empty);
            parms.Add("@ud9", dto.CustomData.UD9 ?? string.Empty);
            parms.Add("@ud10", dto.CustomData.UD10 ?? string.Empty);
            parms.Add("@ud11", dto.CustomData.UD11 ?? string.Empty);
            parms.Add("@ud12", dto.CustomData.UD12 ?? string.Empty);
            parms.Add("@ud13", dto.CustomData.UD13 ?? string.Empty);
            parms.Add("@ud14", dto.CustomData.UD14 ?? string.Empty);
            parms.Add("@ud15", dto.CustomData.UD15 ?? string.Empty);
            parms.Add("@id", dto.Id);

            db.Execute(@"if exists(select 1 from Bas_SType_UserDefine where sid=@id)
                   begin
                         update Bas_SType_UserDefine set ud1=@ud1,ud2=@ud2,ud3=@ud3, ud4=@ud4,ud5=@ud5,ud6=@ud6,ud7=@ud7,
                        ud8=@ud8,ud9=@ud9,ud10=@ud10,ud11=@ud11,ud12=@ud12,ud13=@ud13,ud14=@ud14,ud15=@ud15 where sid=@id
                   end
                   else begin
                    insert into Bas_SType_UserDefine values(@id,@ud1,@ud2,@ud3,@ud4,@ud5,@ud6,@ud7,@ud8,@ud9,@ud10,@ud11,@ud12,@ud13,@ud14,@ud15) end"
       , parms);
        }

        #endregion

        #region 自定义栏位

        /// <summary>
        /// 获取自定义类型值
        /// </summary>
        /// <param name="codeTypeID">自定义类型id</param>
        /// <returns></returns>
        public DataTable GetCodeValue(int codeTypeID)
        {
            // Returns only values not marked Deleted for the given code type, ordered by
            // ShowOrder; an unknown type id yields an empty table.
            using (var helper = DbHelper.GetContextDbHelper())
            {
                helper.AddParameter("@codeTypeID", codeTypeID);
                return helper.ExecuteSQL("select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder");
            }
        }

        /// <summary>
        /// 获取自定义栏位值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IHashObject GetCustomValueDto(int id)
        {
            // Returns the branch's user-defined row via SelectFirstRow, the same call that Start
            // and Stop treat as null when nothing matches.
            using (var helper = DbHelper.GetContextDbHelper())
            {
                helper.AddParameter("@id", id);
                return helper.SelectFirstRow("select * from Bas_SType_UserDefine where sid=@id");
            }
        }


        #endregion
    }
}
