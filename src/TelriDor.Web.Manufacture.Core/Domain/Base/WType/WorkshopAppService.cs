/*
 * Inserts or updates, reads, starts or stops and deletes workshop records through stored
 * procedures and direct SQL, and defines the request, response and custom-field types those
 * operations use. Each service method creates its own context from the injected factory and keeps
 * it in the shared IDbContext property for the length of a using block. EditSave and DoStartStop
 * run their calls in a transaction that is committed on success and rolled back on error.
 * Deletions go from DeleteWtype or DeleteAllWtype to DeleteStopWtype, which calls
 * GP_DeleteBaseInfo once for each type id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using System.Data;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.FrameWorks.Dtos;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.WType
{
    /// <summary>
    /// Each method creates and disposes its own context, so no connection outlives a single call,
    /// but all methods write to the same IDbContext property while they run.
    /// </summary>
    public class WorkshopAppService : IWorkshopAppService, ITransientDependency
    {
        /// <summary>
        /// Set only by the factory constructor; an instance built with the parameterless
        /// constructor keeps this null, and every method that calls Create needs it set.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Holds the context of whichever method is running and is reassigned at the start of each
        /// using block.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        public WorkshopAppService() { }

        public WorkshopAppService(IDbContextFactory dbContextFactory)
        {
            this.DbContextFacotry = dbContextFactory;
        }

        /// <summary>
        /// Sends the workshop fields to GP_InsertWorkshop and reads back three output values. It
        /// then removes the custom-field row or writes it through GP_DoWorkshopUserDefine, all
        /// inside one transaction.
        /// </summary>
        public WorkshopEditResponse EditSave(WorkshopEditRequest request)
        {
            using (IDbContext = (DbContextFacotry.Create()))
            {
                IDbContext.BeginTransaction();
                try
                {
                    // Add insert query parameters
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@WID", request.WID);
                    param.Add("@Type", request.Type);
                    param.Add("@ParID", request.ParID);
                    param.Add("@UserCode", request.UserCode);
                    param.Add("@FullName", request.FullName);
                    param.Add("@Name", request.Name);
                    param.Add("@SID", request.SID);
                    param.Add("@EID", request.EID);
                    param.Add("@PyCode", request.PyCode);
                    param.Add("@Remarks", request.Remarks);
                    // The three output parameters must be registered before Execute so their
                    // values can be read afterwards; @msg is limited to 100 characters.
                    param.Add("@result", 0, DbType.Boolean, ParameterDirection.Output);
                    param.Add("@id", 0, DbType.Int32, ParameterDirection.Output);
                    param.Add("@msg", "", DbType.String, ParameterDirection.Output, 100);
                    IDbContext.Execute("GP_InsertWorkshop", param, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    // Output values are available only after Execute returns; @id is the workshop
                    // id the procedure reports and keys the custom-field write below.
                    var outWid = param.Get<int>("@id");
                    var result = param.Get<bool>("@result");
                    var msg = param.Get<string>("@msg");

                    // The part cache refresh runs before the result flag is checked, so it happens
                    // on both the failure and the success path.
                    TelriDor.Web.Config.BaseInfoCache.Ptype.PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
                    // A true @result means the procedure refused the save. The method returns
                    // Failure with the procedure's message and the request's Type, without
                    // reaching Commit.
                    if (result)
                        return new WorkshopEditResponse { Type = request.Type, Code = "Failure", Msg = msg };

                    // Null CustomItems skips both branches below, so a save without custom items
                    // leaves any stored custom row as it is.
                    var userDefineItem = request.CustomItems;
                    // The row counts as empty only when UD1–UD10 are 0, UD11–UD30 are null or "",
                    // and UD31–UD50 are zero. A single non-default field, such as UD12 = "A",
                    // sends the request to the write branch.
                    if (userDefineItem != null
                        && userDefineItem.UD1 == 0
                        && userDefineItem.UD2 == 0
                        && userDefineItem.UD3 == 0
                        && userDefineItem.UD4 == 0
                        && userDefineItem.UD5 == 0
                        && userDefineItem.UD6 == 0
                        && userDefineItem.UD7 == 0
                        && userDefineItem.UD8 == 0
                        && userDefineItem.UD9 == 0
                        && userDefineItem.UD10 == 0
                        && (userDefineItem.UD11 == null || userDefineItem.UD11 == "")
                        && (userDefineItem.UD12 == null || userDefineItem.UD12 == "")
                        && (userDefineItem.UD13 == null || userDefineItem.UD13 == "")
                        && (userDefineItem.UD14 == null || userDefineItem.UD14 == "")
                        && (userDefineItem.UD15 == null || userDefineItem.UD15 == "")
                        && (userDefineItem.UD16 == null || userDefineItem.UD16 == "")
                        && (userDefineItem.UD17 == null || userDefineItem.UD17 == "")
                        && (userDefineItem.UD18 == null || userDefineItem.UD18 == "")
                        && (userDefineItem.UD19 == null || userDefineItem.UD19 == "")
                        && (userDefineItem.UD20 == null || userDefineItem.UD20 == "")
                        && (userDefineItem.UD21 == null || userDefineItem.UD21 == "")
                        && (userDefineItem.UD22 == null || userDefineItem.UD22 == "")
                        && (userDefineItem.UD23 == null || userDefineItem.UD23 == "")
                        && (userDefineItem.UD24 == null || userDefineItem.UD24 == "")
                        && (userDefineItem.UD25 == null || userDefineItem.UD25 == "")
                        && (userDefineItem.UD26 == null || userDefineItem.UD26 == "")
                        && (userDefineItem.UD27 == null || userDefineItem.UD27 == "")
                        && (userDefineItem.UD28 == null || userDefineItem.UD28 == "")
                        && (userDefineItem.UD29 == null || userDefineItem.UD29 == "")
                        && (userDefineItem.UD30 == null || userDefineItem.UD30 == "")
                        && userDefineItem.UD31 == decimal.Zero
                        && userDefineItem.UD32 == decimal.Zero
                        && userDefineItem.UD33 == decimal.Zero
                        && userDefineItem.UD34 == decimal.Zero
                        && userDefineItem.UD35 == decimal.Zero
                        && userDefineItem.UD36 == decimal.Zero
                        && userDefineItem.UD37 == decimal.Zero
                        && userDefineItem.UD38 == decimal.Zero
                        && userDefineItem.UD39 == decimal.Zero
                        && userDefineItem.UD40 == decimal.Zero
                        && userDefineItem.UD41 == decimal.Zero
                        && userDefineItem.UD42 == decimal.Zero
                        && userDefineItem.UD43 == decimal.Zero
                        && userDefineItem.UD44 == decimal.Zero
                        && userDefineItem.UD45 == decimal.Zero
                        && userDefineItem.UD46 == decimal.Zero
                        && userDefineItem.UD47 == decimal.Zero
                        && userDefineItem.UD48 == decimal.Zero
                        && userDefineItem.UD49 == decimal.Zero
                        && userDefineItem.UD50 == decimal.Zero) {
                        // When every custom field is at its default, the workshop's custom row is
                        // deleted instead of being stored as a row of zeros and blanks.
                        SqlDbParameters wopParam = new SqlDbParameters();
                        wopParam.Add("@wid", userDefineItem.WID);
                        IDbContext.Execute("delete Bas_WorkShop_UserDefine where WID=@wid", param, IDbContext.Transaction);
                    }
                    else
                    {
                        // Reached when the item is null or has at least one non-default field; the
                        // null case writes nothing.
                        if (userDefineItem != null)
                        {
                            SqlDbParameters wopParamUD = new SqlDbParameters();
                            // Uses the id returned by GP_InsertWorkshop rather than the request's
                            // WID, so a newly created workshop gets its custom row under its new
                            // id.
                            wopParamUD.Add("@WID", outWid);
                            wopParamUD.Add("@UD1", userDefineItem.UD1);
                            wopParamUD.Add("@UD2", userDefineItem.UD2);
                            wopParamUD.Add("@UD3", userDefineItem.UD3);
                            wopParamUD.Add("@UD4", userDefineItem.UD4);
                            wopParamUD.Add("@UD5", userDefineItem.UD5);
                            wopParamUD.Add("@UD6", userDefineItem.UD6);
                            wopParamUD.Add("@UD7", userDefineItem.UD7);
                            wopParamUD.Add("@UD8", userDefineItem.UD8);
                            wopParamUD.Add("@UD9", userDefineItem.UD9);
                            wopParamUD.Add("@UD10", userDefineItem.UD10);
                            // Null text fields are sent as "", which matches the empty test above,
                            // where null and "" count the same.
                            wopParamUD.Add("@UD11", userDefineItem.UD11 ?? "");
                            wopParamUD.Add("@UD12", userDefineItem.UD12 ?? "");
                            wopParamUD.Add("@UD13", userDefineItem.UD13 ?? "");
                            wopParamUD.Add("@UD14", userDefineItem.UD14 ?? "");
                            wopParamUD.Add("@UD15", userDefineItem.UD15 ?? "");
                            wopParamUD.Add("@UD16", userDefineItem.UD16 ?? "");
                            wopParamUD.Add("@UD17", userDefineItem.UD17 ?? "");
                            wopParamUD.Add("@UD18", userDefineItem.UD18 ?? "");
                            wopParamUD.Add("@UD19", userDefineItem.UD19 ?? "");
                            wopParamUD.Add("@UD20", userDefineItem.UD20 ?? "");
                            wopParamUD.Add("@UD21", userDefineItem.UD21 ?? "");
                            wopParamUD.Add("@UD22", userDefineItem.UD22 ?? "");
                            wopParamUD.Add("@UD23", userDefineItem.UD23 ?? "");
                            wopParamUD.Add("@UD24", userDefineItem.UD24 ?? "");
                            wopParamUD.Add("@UD25", userDefineItem.UD25 ?? "");
                            wopParamUD.Add("@UD26", userDefineItem.UD26 ?? "");
                            wopParamUD.Add("@UD27", userDefineItem.UD27 ?? "");
                            wopParamUD.Add("@UD28", userDefineItem.UD28 ?? "");
                            wopParamUD.Add("@UD29", userDefineItem.UD29 ?? "");
                            wopParamUD.Add("@UD30", userDefineItem.UD30 ?? "");
                            wopParamUD.Add("@UD31", userDefineItem.UD31);
                            wopParamUD.Add("@UD32", userDefineItem.UD32);
                            wopParamUD.Add("@UD33", userDefineItem.UD33);
                            wopParamUD.Add("@UD34", userDefineItem.UD34);
                            wopParamUD.Add("@UD35", userDefineItem.UD35);
                            wopParamUD.Add("@UD36", userDefineItem.UD36);
                            wopParamUD.Add("@UD37", userDefineItem.UD37);
                            wopParamUD.Add("@UD38", userDefineItem.UD38);
                            wopParamUD.Add("@UD39", userDefineItem.UD39);
                            wopParamUD.Add("@UD40", userDefineItem.UD40);
                            wopParamUD.Add("@UD41", userDefineItem.UD41);
                            wopParamUD.Add("@UD42", userDefineItem.UD42);
                            wopParamUD.Add("@UD43", userDefineItem.UD43);
                            wopParamUD.Add("@UD44", userDefineItem.UD44);
                            wopParamUD.Add("@UD45", userDefineItem.UD45);
                            wopParamUD.Add("@UD46", userDefineItem.UD46);
                            wopParamUD.Add("@UD47", userDefineItem.UD47);
                            wopParamUD.Add("@UD48", userDefineItem.UD48);
                            wopParamUD.Add("@UD49", userDefineItem.UD49);
                            wopParamUD.Add("@UD50", userDefineItem.UD50);

                            // Runs in the same transaction as the insert, so a failure here also
                            // rolls back the workshop save.
                            IDbContext.Execute("GP_DoWorkshopUserDefine", wopParamUD, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                        }
                    }
                    IDbContext.Commit();
                    // Success always reports Type 1 and leaves WID and UserCode unset, whatever
                    // Type the request had.
                    return new WorkshopEditResponse { Type = 1, Code = "SUCCESS" };
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    // Only the message is carried on, as a plain Exception, so callers see the
                    // text but not the original exception type.
                    throw new Exception(ex.Message);
                }

            }
        }
        /// <summary>
        /// Returns a HashObject with a fixed set of lowercase keys. It is empty when the workshop
        /// row is missing, and the method throws when the workshop is outside the current session's
        /// permitted set.
        /// </summary>
        public object GetWorkshop(int wid)
        {
            using (IDbContext = (DbContextFacotry.Create()))
            {

                IDbContext.BeginTransaction();
                try
                {
                    var result = new Galbenia.Web.Script.HashObject();
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@WID", wid);
                    // The session's EID decides which workshops F_GetManAllWType returns for the
                    // permission check.
                    param.Add("@eid", SessionManager.EID);
                    var allWidRes =
                        IDbContext.SelectFirstRow("select * from dbo.F_GetManAllWType(@eid) where wid=@wid", param, IDbContext.Transaction);
                    // A workshop that is absent from the permitted set stops the read with an
                    // exception, before the detail query runs.
                    if ((allWidRes == null)) throw new Exception("该车间不在管辖的权限范围内！");

                    // The left join keeps workshops that have no matching employee, and ename then
                    // comes back null.
                    var row = IDbContext.SelectFirstRow(
                        @"select t.wid,t.typeid,t.[level],t.parid,
t.soncount,t.sonnum,t.usercode,t.name,t.fullname,t.pycode,t.sid, t.eid,
t.remarks,t.importtype,t.createdate,t.deleted,t.dataversion,l.fullname as ename
from dbo.bas_workshop t
left join dbo.bas_employee l on t.eid = l.eid
 where  wid =@WID", param, IDbContext.Transaction);

                    // A permitted id with no bas_workshop row returns an empty object rather than
                    // throwing.
                    if (row != null)
                    {
                        result["wid"] = row.GetValue<int>("wid");
                        result["typeid"] = row.GetValue<string>("typeid");
                        result["usercode"] = row.GetValue<string>("usercode");
                        result["fullname"] = row.GetValue<string>("fullname");
                        result["name"] = row.GetValue<string>("name");
                        result["sid"] = row.GetValue<int>("sid");
                        result["parid"] = row.GetValue<int>("parid");
                        result["eid"] = row.GetValue<int>("eid");
                        result["ename"] = row.GetValue<string>("ename");
                        result["pycode"] = row.GetValue<string>("pycode");
                        result["remarks"] = row.GetValue<string>("remarks");
                        result["deleted"] = row.GetValue<bool>("deleted");
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }


        }

        /// <summary>
        /// Calls GP_DoStartStopWorkshop with WID, Type and ParID and commits.
        /// </summary>
        public WorkshopEditResponse DoStartStop(WorkshopEditRequest request)
        {
            using (IDbContext = (DbContextFacotry.Create()))
            {
                IDbContext.BeginTransaction();
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@WID", request.WID);
                    param.Add("@Type", request.Type);
                    param.Add("@ParID", request.ParID);
                    IDbContext.Execute("GP_DoStartStopWorkshop", param, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
            // Always returns a response with default fields on success. Failures surface only as
            // exceptions.
            return new WorkshopEditResponse();
        }
        /// <summary>
        /// Turns the input's type ids into DeleteEntity items that all share the same
        /// IsDeleteCategory flag. It then maps the number of failed deletes to a result code and
        /// message.
        /// </summary>
        public DeleteWtypeOutput DeleteWtype(DeleteWtypeInput dto)
        {
            // Validation errors return code -1 with the first error's message, and nothing is
            // deleted.
            if (!dto.IsValid) return DeleteWtypeOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage);
            var deleteEntitys = new List<DeleteEntity>();

            try
            {
                foreach (var item in dto.DeletedTypeIds)
                {
                    deleteEntitys.Add(new DeleteEntity
                    {
                        Typeid = item,
                        IsDeleteson = dto.IsDeleteCategory
                    });
                }


                var result = Delete(deleteEntitys);
                // Delete returns the number of failed ids. For example, three ids with one failure
                // give 1, which yields code -1, the failure message and a count of 1. Zero
                // failures give code 0 and the success message.
                return DeleteWtypeOutput.Result(result > 0 ? -1 : 0, result > 0 ? "车间删除失败！" : "车间删除成功！", result);
            }
            catch (Exception ex)
            {
                // An exception thrown out of Delete, which happens when IsDeleteCategory is false,
                // becomes code -1 with the exception message.
                return DeleteWtypeOutput.Result(-1, ex.Message);
            }
        }
        /// <summary>
        /// Deletes each row's typeid without its child nodes, and keeps going after failures. It
        /// returns one error entry per failed row with the message and the row's fullname, so an
        /// empty list means every delete succeeded.
        /// </summary>
        public List<HashObject> DeleteAllWtype(HashObjectList data)
        {
            var errorData = new List<HashObject>();
            using (IDbContext = DbContextFacotry.Create())
            {
                // The loop runs over a list copy of data.
                foreach (IHashObject model in data.ToList())
                {
                    try
                    {
                        // A missing typeid is sent as "".
                        var deleteEntity = new DeleteEntity
                        {
                            Typeid = model.GetValue("typeid", ""),
                            IsDeleteson = false
                        };
                        DeleteStopWtype(deleteEntity, IDbContext);
                    }
                    catch (Exception ex)
                    {
                        var item = new HashObject();
                        item["error"] = ex.Message;
                        item["fullname"] = model.GetValue("fullname", "");
                        errorData.Add(item);
                    }
                }
                return errorData;
            }
        }

        /// <summary>
        /// Deletes each entity in order through one shared context. Whether a failure stops the
        /// loop or is counted depends only on the first entity's IsDeleteson flag; DeleteWtype
        /// gives every entity the same flag.
        /// </summary>
        public int Delete(List<DeleteEntity> entites)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                var result = 0;
                foreach (DeleteEntity item in entites)
                {
                    try
                    {
                        DeleteStopWtype(item, IDbContext);
                    }
                    catch (Exception ex)
                    {
                        // With the flag false, the first failure is rethrown and the remaining
                        // entities are not attempted. Deletes that already succeeded are not
                        // undone here, because no transaction is begun in this method.
                        if (!entites.FirstOrDefault().IsDeleteson)
                        {
                            throw ex;
                        }
                        else
                        {
                            // With the flag true, each failure adds one to the count and the loop
                            // continues.
                            result += 1;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Runs GP_DeleteBaseInfo for one workshop type id on the context it is given. No
        /// transaction argument is passed, unlike the transactional calls above.
        /// </summary>
        public void DeleteStopWtype(IEntity entity, IDbContext _dbContext)
        {

            var deleteEntity = entity as DeleteEntity;

            // An entity of any other type is also reported as ArgumentNullException, because the
            // as-cast gives null.
            if (deleteEntity == null) throw new ArgumentNullException(nameof(deleteEntity));

            var deleteParam = new SqlDbParameters();
            deleteParam.Add("@TypeId", deleteEntity.Typeid);
            // The table name, the delete type -1 and the current session EID as operator are
            // fixed; only the type id and the child-delete flag vary.
            deleteParam.Add("@dbname", "Bas_Workshop");
            deleteParam.Add("@deltype", -1);
            deleteParam.Add("@ifdeleteson", deleteEntity.IsDeleteson);
            deleteParam.Add("@OperatorID", SessionManager.EID);
            _dbContext.Execute("GP_DeleteBaseInfo", deleteParam, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Reads the custom-field row for one workshop id and maps it onto
        /// Bas_WorkShop_UserDefine_Entity. With no row, it returns whatever QueryFirstOrDefault
        /// gives for no match.
        /// </summary>
        public Bas_WorkShop_UserDefine_Entity GetWorkshopUserDefine(int wid)
        {
            using (IDbContext = (DbContextFacotry.Create()))
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@WID", wid);
                // UD31–UD50 are converted to float in SQL, and the mapper then sets them onto the
                // decimal properties of the entity.
                var sql = @"SELECT TOP 1 wid ,
 UD1 ,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,
 Convert(float, UD31) AS UD31, Convert(float, UD32) AS UD32, Convert(float, UD33) AS UD33, Convert(float, UD34) AS UD34, Convert(float, UD35) AS UD35,
 Convert(float, UD36) AS UD36, Convert(float, UD37) AS UD37, Convert(float, UD38) AS UD38, Convert(float, UD39) AS UD39, Convert(float, UD40) AS UD40,
 Convert(float, UD41) AS UD41, Convert(float, UD42) AS UD42, Convert(float, UD43) AS UD43, Convert(float, UD44) AS UD44, Convert(float, UD45) AS UD45,
 Convert(float, UD46) AS UD46, Convert(float, UD47) AS UD47, Convert(float, UD48) AS UD48, Convert(float, UD49) AS UD49, Convert(float, UD50) AS UD50  
from dbo.Bas_WorkShop_UserDefine where wid=@WID";
                try
                {
                    var result = IDbContext.QueryFirstOrDefault<Bas_WorkShop_UserDefine_Entity>(sql, param);
                    return result;
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

    }


    /// <summary>
    /// Input to EditSave and DoStartStop; Type is passed straight to the procedures and echoed on a
    /// failed save.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class WorkshopEditRequest
    {
        /// <summary>
        /// 0：新增，1：修改
        /// </summary>
        public int Type { get; set; }
        public int WID { get; set; }


        /// <summary>
        /// Not sent by EditSave, which passes only WID, Type, ParID, UserCode, FullName, Name, SID,
        /// EID, PyCode, Remarks and CustomItems.
        /// </summary>
        public string TypeID { get; set; }

        public int Level { get; set; }

        /// <summary>
        /// Kept as a string and passed to the procedures unchanged.
        /// </summary>
        public string ParID { get; set; }

        public int SonCount { get; set; }

        public int SonNum { get; set; }

        public string UserCode { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }

        public string PyCode { get; set; }

        public int SID { get; set; }

        public int DID { get; set; }

        public int EID { get; set; }

        public string Remarks { get; set; }

        public int ImportType { get; set; }

        public System.DateTime? CreateDate { get; set; }

        public bool Deleted { get; set; }

        public Byte[] DataVersion { get; set; }

        /// <summary>
        /// 自定义项
        /// </summary>
        public Bas_WorkShop_UserDefine_Entity CustomItems { get; set; }
    }

    /// <summary>
    /// Code and Msg come from ResultInfo; EditSave fills Code with "Failure" or "SUCCESS".
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class WorkshopEditResponse : ResultInfo
    {
        public WorkshopEditResponse() { }
        public WorkshopEditResponse(string code, string msg)
        {
            Code = code;
            Msg = msg;
        }
        public int WID { get; set; }
        public string UserCode { get; set; }
        //0：新增，1：修改
        public int Type { get; set; }
    }

    /// <summary>
    /// Flattens a BatchHandleResultEntity's counts and message into one output object, with
    /// optional id, code and full name.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BatchHandleOutput
    {
        public int Total { get; set; }
        public int Failed { get; set; }
        public string Message { get; set; }
        public int Id { get; set; }
        public string Code { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Arguments that are left out become 0 for Id and "" for Code and FullName; Total, Failed
        /// and Message are copied from the result.
        /// </summary>
        public static BatchHandleOutput Result(BatchHandleResultEntity result, int id = 0, string code = "", string fullname = "")
        {
            return new BatchHandleOutput
            {
                Code = code,
                Failed = result.Failed,
                Total = result.Total,
                Message = result.Message,
                Id = id,
                FullName = fullname
            };
        }
    }

    public class BatchHandleResultEntity : IEntity
    {
        public int Total { get; set; }
        public int Failed { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Fifty custom fields in three fixed groups; EditSave's empty test and its write follow the
    /// same grouping.
    /// </summary>
    [Serializable]
    public class Bas_WorkShop_UserDefine_Entity : IEntity
    {
        public int WID { get; set; }
        /// <summary>
        /// UD1–UD10 are integers, and 0 counts as empty.
        /// </summary>
        public int UD1 { get; set; }
        public int UD2 { get; set; }
        public int UD3 { get; set; }
        public int UD4 { get; set; }
        public int UD5 { get; set; }
        public int UD6 { get; set; }
        public int UD7 { get; set; }
        public int UD8 { get; set; }
        public int UD9 { get; set; }
        public int UD10 { get; set; }
        /// <summary>
        /// UD11–UD30 are text, and null or "" counts as empty.
        /// </summary>
        public string UD11 { get; set; }
        public string UD12 { get; set; }
        public string UD13 { get; set; }
        public string UD14 { get; set; }
        public string UD15 { get; set; }
        public string UD16 { get; set; }
        public string UD17 { get; set; }
        public string UD18 { get; set; }
        public string UD19 { get; set; }
        public string UD20 { get; set; }
        public string UD21 { get; set; }
        public string UD22 { get; set; }
        public string UD23 { get; set; }
        public string UD24 { get; set; }
        public string UD25 { get; set; }
        public string UD26 { get; set; }
        public string UD27 { get; set; }
        public string UD28 { get; set; }
        public string UD29 { get; set; }
        public string UD30 { get; set; }
        /// <summary>
        /// UD31–UD50 are decimals, and zero counts as empty.
        /// </summary>
        public decimal UD31 { get; set; }
        public decimal UD32 { get; set; }
        public decimal UD33 { get; set; }
        public decimal UD34 { get; set; }
        public decimal UD35 { get; set; }
        public decimal UD36 { get; set; }
        public decimal UD37 { get; set; }
        public decimal UD38 { get; set; }
        public decimal UD39 { get; set; }
        public decimal UD40 { get; set; }
        public decimal UD41 { get; set; }
        public decimal UD42 { get; set; }
        public decimal UD43 { get; set; }
        public decimal UD44 { get; set; }
        public decimal UD45 { get; set; }
        public decimal UD46 { get; set; }
        public decimal UD47 { get; set; }
        public decimal UD48 { get; set; }
        public decimal UD49 { get; set; }
        public decimal UD50 { get; set; }
    }

    /// <summary>
    /// DeleteWtype reads IsValid and Errors from the base type, along with DeletedTypeIds and
    /// IsDeleteCategory.
    /// </summary>
    public class DeleteWtypeInput : BillEntityDto, IDeletion
    {
        /// <summary>
        /// Implemented explicitly, so it is reachable only through IDeletion; the delete path here
        /// uses the string DeletedTypeIds instead.
        /// </summary>
        List<int> IDeletion.DeletedIds { get; set; }
        /// <summary>
        /// 要删除的车间分类ids
        /// </summary>
        public List<string> DeletedTypeIds { get; set; }

        /// <summary>
        /// 成功删除的时间
        /// </summary>
        public DateTime DeleteTime { get; set; }

        /// <summary>
        /// 是否删除子节点
        /// </summary>
        public bool IsDeleteCategory { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>
    /// DeleteStopWtype uses only Typeid and IsDeleteson.
    /// </summary>
    public class DeleteEntity : IEntity
    {
        public string Typeid { get; set; }
        public int ID { get; set; }
        public bool IsDeleteson { get; set; }
        public string Table { get; set; }
    }

}
