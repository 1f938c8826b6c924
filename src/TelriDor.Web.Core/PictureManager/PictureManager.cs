/*
 * Serves the controller layer for uploading, querying and deleting pictures and for linking them
 * to base data. Uploads are handed to the IPicUpLoad implementation registered under the
 * configured storage type's name. Queries and deletions call stored procedures on a tenant's
 * basic-components connection, built each time from the same factory and user identifier.
 * Deletions first remove picture files from the cloud store or the upload folder, using file names
 * read from Bas_Picture by ID, and only then call the delete procedure. The nested PicDatasource
 * runs the same picture query as GetPictures through the base data-provider class.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Configuration;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Common;
using Galbenia.Web.Extensions;
using Galbenia.Web.Script;
using CSRedis;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// 图片管理门面类
    /// 只对控制层提供服务
    /// </summary>
    public class PictureManager : IPictureManager, ITransientDependency
    {
        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;
        private readonly IIocManager _iocManager;
        private ILogger Logger { get; set; }

        private readonly IPictureManagerConfiguration _config;
        /// <summary>
        /// Thread-static, so the nested PicDatasource built on the same request thread gets the
        /// connection string of the PictureManager constructed on that thread.
        /// </summary>
        [ThreadStatic]
        private static string _connString;

        public PictureManager(IIocManager iocManager,
            IPictureManagerConfiguration config,
            IUserIdentifier userIdentifier,
            IDbContextFactory dbfactory)
        {
            _iocManager = iocManager;
            _config = config;
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
            Logger = NullLogger.Instance;
            // A context is created here only to read its ConnectionString. Each new PictureManager
            // overwrites the thread-static value for its thread, so a later PicDatasource on that
            // thread takes the most recently constructed manager's tenant.
            _connString =
                _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId,
                    ComponentInBasicComponents.Basic).ConnectionString;
        }

        /// <summary>
        /// 图片上传
        /// </summary>
        /// <returns></returns>
        public ResultOutput<PictureResultSet> UpLoad(List<PictureDto> dtos)
        {
            if (_config == null)
                throw new FatalException(string.Format("参数{0}错误。", nameof(_config)));
            // The storage type picks the log action and also, through ToString(), the name under
            // which the IPicUpLoad service is resolved, such as PicToDatabase for
            // PicUploadWithDBAppService.
            var storageType = _config.StorageType();
            IUserIdentifier user = _userIdentifier;
            IDbContextFactory dbfactory = _dbfactory;
            LogAction logAction;
            switch (storageType)
            {
                case StorageType.PicToBravaDor:
                    logAction = LogAction.UploadToCloud;
                    break;
                case StorageType.PicToDatabase:
                    logAction = LogAction.UploadToDB;
                    break;
                // Any storage type other than the two listed, PicToServerFile included, is logged
                // as a folder upload.
                default:
                    logAction = LogAction.UploadToFolder;
                    break;
            }
            // The log entry is written before the upload runs, so it is recorded even when the
            // upload fails.
            PictureManagerLog.RecordLog(user, dbfactory, logAction);
            return _iocManager.Resolve<IPicUpLoad>(storageType.ToString()).Execute(dtos);
        }

        /// <summary>
        /// 图片查询
        /// </summary>
        /// <returns></returns>
        public DataTable GetPictures(PictureDto dto)
        {
            if (_config == null)
                throw new FatalException(string.Format("参数{0}错误。", nameof(_config)));
            // On any exception the error is logged and this empty table is returned, so callers
            // cannot tell a failure from a query with no rows.
            var dt = new DataTable();
            using (IDbContext conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.Basic))
            {
                try
                {
                    //还要去传参数人的账套ID，以进行账套隔离
                    SqlDbParameters sqlDbParameters = new SqlDbParameters();
                    sqlDbParameters.Add("@FOLDERID", dto.FolderID);
                    sqlDbParameters.Add("@PicState", dto.PicState);
                    sqlDbParameters.Add("@PicName", dto.Name ?? "");
                    sqlDbParameters.Add("@rootURL", WebUtils.AppRootPath);
                    sqlDbParameters.Add("@AccountID", SessionManager.AccountId());
                    return conn.QueryDataTable(
                        sql: "Web_QueryPicture",
                        param: sqlDbParameters,
                        dbTransaction: null,
                        timeout: null,
                        mandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    conn.Rollback();
                }
            }
            return dt;
        }

        /// <summary>
        /// 同时删除图片关联资料
        /// 文件         SQL
        /// |             |
        /// 0             1
        ///        2
        /// </summary>
        /// <returns></returns>
        public ResultOutput BatchDeletePicture(PictureDto dto)
        {
            if (_config == null)
                throw new FatalException(string.Format("参数{0}错误。", nameof(_config)));
            PictureManagerLog.RecordLog(_userIdentifier, _dbfactory, LogAction.DeleteFromBatch);
            ResultOutput output = new ResultOutput();

            // dto.PicIDs is a comma-separated ID list. GetPicIds keeps only the IDs stored in the
            // cloud here, and later those stored as server files, so each group goes to its own
            // file deleter.
            var picids = GetPicIds(dto.PicIDs, StorageType.PicToBravaDor);
            if (!string.IsNullOrEmpty(picids))
            {
                // Files are deleted before the procedure call because their names are read from
                // Bas_Picture by these IDs.
                output = DeleteCloundFiles(picids);
                if (output.Code == "ERROR")
                    Logger.Error(output.Msg);
            }

            picids = GetPicIds(dto.PicIDs, StorageType.PicToServerFile);
            if (!string.IsNullOrEmpty(picids))
            {
                // Assigning output here replaces any cloud result, so when both groups exist only
                // the server-file outcome is returned; a failure in either is only logged and the
                // procedure below still runs.
                output = DeleteServerFiles(picids);
                if (output.Code == "ERROR")
                    Logger.Error(output.Msg);
            }
            using (IDbContext conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.Basic))
            {
                try
                {
                    SqlDbParameters sqlDbParameters = new SqlDbParameters();
                    sqlDbParameters.Add("@PicIDs", dto.PicIDs);
                    sqlDbParameters.Add("@FolderID", dto.FolderID);
                    // The procedure gets the full, unfiltered ID list and the folder, whatever
                    // each picture's storage type.
                    conn.QueryDataTable(
                        sql: "Gp_BatchDeletePicture",
                        param: sqlDbParameters,
                        dbTransaction: null,
                        timeout: null,
                        mandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    // A procedure failure replaces any earlier result with an error.
                    output.Code = "ERROR";
                    output.Error("图片删除失败！");
                    conn.Rollback();
                }
            }
            return output;
        }

        /// <summary>
        /// 按ID删除图片：each picture is deleted as a batch of one, and its result is given back
        /// under its ID.
        /// </summary>
        public ResultOutput<List<PictureResult>> DelFilesById(int[] Id)
        {
            var output = new ResultOutput<List<PictureResult>> { ResultData = new List<PictureResult>() };
            foreach (var id in Id ?? new int[0])
            {
                var deleted = BatchDeletePicture(new PictureDto { PicIDs = id.ToString() });
                output.ResultData.Add(new PictureResult { PicID = id, Code = deleted.Code, Msg = deleted.Msg });
                // One failed ID marks the whole output as an error, yet the loop goes on, so later
                // IDs are still processed and each entry keeps its own Code and Msg.
                if (deleted.Code == "ERROR")
                    output.Error(deleted.Msg);
            }
            return output;
        }

        /// <summary>
        /// 批量关联资料
        /// </summary>
        /// <returns></returns>
        public ResultOutput BatchSetPictureRelative(PictureDto dto)
        {
            if (_config == null)
                throw new FatalException(string.Format("参数{0}错误。", nameof(_config)));
            PictureManagerLog.RecordLog(_userIdentifier, _dbfactory, LogAction.DeleteFromBatch);
            ResultOutput output = new ResultOutput();
            using (IDbContext conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.Basic))
            {
                try
                {
                    SqlDbParameters sqlDbParameters = new SqlDbParameters();
                    sqlDbParameters.Add("@PicIDs", dto.PicIDs);
                    sqlDbParameters.Add("@FolderID", dto.FolderID);
                    sqlDbParameters.Add("@baseTypeIDS", dto.BaseTypeIDS);
                    // The operator is taken from the session, not from the DTO.
                    sqlDbParameters.Add("@OperatorID", SessionManager.EID);
                    sqlDbParameters.Add("@SetdefaultPic", dto.IsSetDefaultPic);
                    // Execute is used because no result set is read; an exception is logged and
                    // turned into an error result.
                    conn.Execute(
                        sql: "Gp_BatchSetPictureRelative",
                        param: sqlDbParameters,
                        transaction: null,
                        commandTimeout: null,
                        commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    output.Code = "ERROR";
                    output.Error("图片关联基础资料失败！");
                    conn.Rollback();
                }
            }
            return output;
        }

        /// <summary>
        ///  批量获取图片资料
        /// </summary>
        /// <returns></returns>
        public DataTable GetImgList(int baseID, string type)
        {
            if (baseID == 0)
            {
                baseID = 999999;
            }
            // Unlike the other methods, nothing is caught here, so procedure errors reach the
            // caller.
            using (IDbContext conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.Basic))
            {
                //还要去传参数人的账套ID，以进行账套隔离
                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@BaseID", baseID);
                sqlDbParameters.Add("@Type", type);
                sqlDbParameters.Add("@AccountID", SessionManager.AccountId());
                return conn.QueryDataTable(
                    sql: "Web_GetBaseImgList",
                    param: sqlDbParameters,
                    dbTransaction: null,
                    timeout: null,
                    mandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 删除图片
        /// </summary>
        /// <returns></returns>
        public ResultOutput DeletePicture(string picid, string folderid, int StoreType, int BaseID, bool DeletePictureRelation)
        {
            if (_config == null)
                throw new FatalException(string.Format("参数{0}错误。", nameof(_config)));
            PictureManagerLog.RecordLog(_userIdentifier, _dbfactory, LogAction.DeleteFromBase);
            ResultOutput output = new ResultOutput();

            // StoreType 2 deletes the file from the cloud and 1 deletes it from the upload folder,
            // but only when DeletePictureRelation is true; otherwise only the procedure below runs
            // and output stays a fresh result.
            if (StoreType == 2 & DeletePictureRelation)
            {
                output = DeleteCloundFiles(picid);
            }

            if (StoreType == 1 & DeletePictureRelation)
            {
                output = DeleteServerFiles(picid);
            }

            // Only a file deletion can have set ERROR at this point; it is logged and the
            // procedure still runs.
            if (output.Code == "ERROR")
                Logger.Error(output.Msg);

            using (IDbContext conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.Basic))
            {
                try
                {
                    SqlDbParameters sqlDbParameters = new SqlDbParameters();
                    sqlDbParameters.Add("@PicID", picid);
                    sqlDbParameters.Add("@FolderID", folderid);
                    sqlDbParameters.Add("@BaseID", BaseID);
                    conn.QueryDataTable(
                        sql: "Gp_DeletePicture",
                        param: sqlDbParameters,
                        dbTransaction: null,
                        timeout: null,
                        mandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    output.Code = "ERROR";
                    output.Error("图片删除失败！");
                    conn.Rollback();
                }
            }
            return output;
        }

        private List<string> GetFileNameByPicIDsAndType(string picids, StorageType storagetype)
        {
            List<string> lstResult = new List<string>();

            List<string> lstIds = new List<string>();
            using (IDbContext conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.Basic))
            {
                try
                {
                    // Only pictures whose storagetype matches are returned, so IDs of other
                    // storage types are ignored.
                    string sql = "select filename from Bas_Picture where storagetype=@storagetype and picid in (select a from dbo.f_split(@PicIDs,','))";
                    SqlDbParameters sqlDbParameters = new SqlDbParameters();
                    sqlDbParameters.Add("@PicIDs", picids);
                    sqlDbParameters.Add("@storagetype", storagetype);

                    lstIds = conn.Query<string>(
                        sql: sql,
                        param: sqlDbParameters,
                        transaction: null,
                        buffered: true).ToList();

                    // Server-file names are returned as stored, because DeleteServerFiles joins
                    // them straight onto the upload path.
                    if (storagetype == StorageType.PicToServerFile)
                        return lstIds;

                    foreach (string item in lstIds)
                    {
                        // Cloud names keep only the second '_'-separated part, so "a_b_c" gives
                        // "b"; a name without '_' throws, and the catch returns the names
                        // collected so far.
                        lstResult.Add(item.Split('_')[1]);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and an empty or partial list is returned, so the file
                    // deleters then remove fewer files without failing.
                    Logger.Error(ex.Message);
                }
            }
            return lstResult;
        }

        private ResultOutput DeleteCloundFiles(string picids)
        {
            ResultOutput output = new ResultOutput();
            #region 删除管家婆云文件
            string token = string.Empty;
            BravaDorManager ralvoriaMgr = new BravaDorManager();
            // GetToken returns the token and reports trouble through its out argument: any
            // non-empty text there means the account check failed, and the method stops before
            // touching files.
            string tokenStr = ralvoriaMgr.GetToken(_config.BravaDor(), out token);
            if (!string.IsNullOrEmpty(token))
            {
                Logger.Error("删除图片：管家婆云账户验证异常信息：" + token);
                output.Code = "ERROR";
                output.Error("管家婆云验证账户出错！");
                return output;
            }

            //获取需要删除的文件列表
            var fileList = GetFileNameByPicIDsAndType(picids, StorageType.PicToBravaDor);
            // The out argument is reused for the delete call's error text, so a non-empty value
            // afterwards means the deletion failed.
            ralvoriaMgr.DeletedFile(tokenStr, fileList, out token);

            if (!string.IsNullOrEmpty(token))
            {
                Logger.Error("删除图片：管家婆云账户验证异常信息：" + token);
                output.Code = "ERROR";
                output.Error("管家婆云文件删除失败！");
            }
            #endregion
            return output;
        }

        private ResultOutput DeleteServerFiles(string picids)
        {
            ResultOutput output = new ResultOutput();

            var fileList = GetFileNameByPicIDsAndType(picids, StorageType.PicToServerFile);
            // The default path is built before the setting is read, so HttpContext.Current must
            // exist even when UploadFilePath is configured; the default is the UploadFiles folder
            // under the application path, in a subfolder named after the session's database.
            var uploadpath = AppSettings.GetString("UploadFilePath", Path.Combine(System.Web.HttpContext.Current.Request.PhysicalApplicationPath, @"UploadFiles", SessionManager.DataBase));
            foreach (var file in fileList)
            {
                var fullname = Path.Combine(uploadpath, file);
                // Missing files are skipped, and the returned result never carries an error; a
                // failing File.Delete throws to the caller.
                if (File.Exists(fullname))
                {
                    File.Delete(fullname);
                }

            }
            return output;
        }
        /// <summary>
        /// 批量删除图片 根据存储模式获取不同的pictureId
        /// </summary>
        /// <param name="PicIDs">筛选前的图片ID</param>
        /// <param name="storageType">存储模式</param>
        /// <returns></returns>
        private string GetPicIds(string PicIDs, StorageType storageType)
        {
            string picids = "";
            // Joins the split IDs with Bas_Picture on the given storage type and concatenates the
            // matches with FOR XML PATH, for example ",5,9". STUFF strips the leading comma to
            // give "5,9", and ISNULL turns no match into an empty string, which the callers test
            // for.
            string sql = "SELECT ISNULL((SELECT STUFF((SELECT ','+a FROM dbo.f_split(@PicIDs,',') f inner join dbo.Bas_Picture b ON f.a=b.PicID  where StorageType=@StorageType " +
                       " FOR XML PATH('')),1,1,'')),'') ";
            using (IDbContext conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.Basic))
            {
                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@PicIDs", PicIDs);
                sqlDbParameters.Add("@StorageType", storageType);
                picids = conn.ExecuteScalar<string>(sql, param: sqlDbParameters);
            }
            return picids;
        }

        /// <summary>
        /// 数据源
        /// </summary>
        [Serializable]
        public class PicDatasource : MemoryDataProviderBase<PictureDto>
        {
            private readonly string _dsConnString;

            public PicDatasource(PictureDto dto)
                : base(_connString, dto, true)
            {
                // Keeping the value in an instance field ties it to this object, so Query is
                // unaffected if the thread-static field changes later or Query runs on another
                // thread.
                _dsConnString = _connString;
                IsFirstSkipQuery = false;
            }

            public override void SetQueryParams(PictureDto argument)
            {
                // Query reads its procedure parameters from the queryParams stored here.
                queryParams = argument;
            }

            protected override DataTable Query()
            {
                // This uses the connection string captured when this data source was built.
                using (IDbContext conn = DbContextFactory.CreateDbContext(_dsConnString))
                {
                    //还要去传参数人的账套ID，以进行账套隔离
                    SqlDbParameters sqlDbParameters = new SqlDbParameters();
                    // Same procedure and parameters as GetPictures, but errors are not caught
                    // here.
                    sqlDbParameters.Add("@FOLDERID", queryParams.FolderID);
                    sqlDbParameters.Add("@PicState", queryParams.PicState);
                    sqlDbParameters.Add("@PicName", queryParams.Name);
                    sqlDbParameters.Add("@rootURL", WebUtils.AppRootPath);
                    sqlDbParameters.Add("@AccountID", SessionManager.AccountId());
                    return conn.QueryDataTable(
                        sql: "Web_QueryPicture",
                        param: sqlDbParameters,
                        dbTransaction: null,
                        timeout: null,
                        mandType: CommandType.StoredProcedure);
                }
            }
        }
    }
}
