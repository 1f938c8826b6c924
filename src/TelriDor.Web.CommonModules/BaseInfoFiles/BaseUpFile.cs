/*
 * Manages attachment files tied to a base-data record, identified by BaseId and BaseType, or by a
 * GUID while BaseId is zero or less. Initialize puts the current attachment list and the upload
 * limits into the page context. UpLoadSaveData checks size and count, then stores the content in
 * the database, in a server folder per SessionManager.DataBase, or not at all. It writes the
 * Bas_AttachFiles row, refreshes the owner's withfile flag and inserts a log row in one context,
 * then returns the reloaded list. DeleteRowData undoes an attachment through the same flag and log
 * helpers.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.PictureManager;
using Galbenia.Web.Handlers;
using Galbenia.Web.Common;
using Galbenia.Configuration;
using TelriDor.Web.Config.BaseInfoCache;

namespace TelriDor.Web.CommonModules.BaseInfoFiles
{
    /// <summary>
    /// Page controller whose pageParams, from the base class, supply BaseID, BaseType and Guid to
    /// Initialize.
    /// </summary>
    public class BaseUpFile : ParamsPagerController<BillUpFilePageParam>
    {
        /// <summary>
        /// Set once, when the type is first used; the fallback reads the physical path from
        /// whatever request is current then. Server-stored uploads go in one subfolder per
        /// SessionManager.DataBase under it.
        /// </summary>
        internal static string FilePath = AppSettings.GetString("UploadFilePath", System.Web.HttpContext.Current.Request.PhysicalApplicationPath + @"UploadFiles\AttachFiles\");
        public override void Initialize()
        {
            base.Initialize();
            // GetBaseAttachFiles picks the GUID filter when BaseID parses to zero or less and the
            // BaseID filter otherwise.
            Context["BaseAttachFiles"] = GetBaseAttachFiles(pageParams.BaseID, pageParams.BaseType, pageParams.Guid);
            Context["fileuplimit"] = AppConfig.Current.MaxResponseFileMB;
            Context["LIMIT_ANNEX_UPLOAD"] = LimitSetting.LIMIT_ANNEX_UPLOAD;
            Context["LIMIT_ANNEX_DOWNLOAD"] = LimitSetting.LIMIT_ANNEX_DOWNLOAD;
            Context["LIMIT_ANNEX_DELETE"] = LimitSetting.LIMIT_ANNEX_DELETE;
        }

        [Galbenia.Web.Ajax.WebMethodAttribute]
        public HashObject UpLoadSaveData(FileInfo fileInfo)
        {
            // The reply starts as a success. A failed count check returns it with msg and re
            // unchanged, so callers can tell that case apart only by the maxFileCount key.
            HashObject backobj = new HashObject();
            backobj["msg"] = "附件上传成功！";
            backobj["re"] = 0;

            HttpPostedFile file = fileInfo.fileImg;
            var filesize = file.ContentLength;
            // This call sits outside any try. An empty or oversized file therefore reaches the
            // ajax caller as an exception, not as a field in backobj.
            FileSizeError(filesize);
            try
            {
                // MaxFileCount opens its own context and throws once the count limit is reached;
                // that exception is only logged here.
                MaxFileCount(fileInfo.BaseId, fileInfo.BaseType, fileInfo.BaseGuid);
            }
            catch (System.Exception ex)
            {
                this.Log.Log(TelriDor.LogLevel.Error, ex.Message, ex);
                backobj["maxFileCount"] = AppConfig.Current.MaxUpLoadFileCount;
                return backobj;
            }


            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {

                    var length = 0;
                    byte[] bytes;
                    // Three storage branches follow. One keeps the bytes in the Data column, one
                    // writes a server file and leaves bytes null, and any other setting stores
                    // only the metadata.
                    var storagetype = (StorageType)UserConfigSetting.StoreType;


                    fileInfo.StorageType = UserConfigSetting.StoreType;
                    if (storagetype == StorageType.PicToDatabase)
                    {
                        using (var stream = file.InputStream)
                        {
                            // The whole upload is read into one array sized from the stream
                            // length, cast to int.
                            length = (int)stream.Length;
                            bytes = new byte[length];
                            stream.Read(bytes, 0, length);
                        }
                    }
                    else if(storagetype == StorageType.PicToServerFile)
                    {
                        if (!Directory.Exists(System.IO.Path.Combine(FilePath, SessionManager.DataBase)))
                        {
                            Directory.CreateDirectory(System.IO.Path.Combine(FilePath, SessionManager.DataBase));
                        }

                        bytes = null;
                        // The alias is a new GUID with dashes turned to underscores, used as the
                        // disk file name with no extension. The stored FilePath joins the same
                        // parts with forward slashes, and DeleteRowData later combines that
                        // relative path with the application root to find the file.
                        fileInfo.FileAlias = Guid.NewGuid().ToString().Replace("-", "_");
                        fileInfo.FilePath = string.Join("/", new string[]
                            {
                                "UploadFiles",
                                "AttachFiles",
                                SessionManager.DataBase,
                                fileInfo.FileAlias
                            });
                        // OpenOrCreate with a fresh GUID name always creates a new file in
                        // practice.
                        using (var target = new FileStream(Path.Combine(FilePath, SessionManager.DataBase, fileInfo.FileAlias), System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                        {
                            file.InputStream.CopyTo(target);
                            target.Close();
                        }
                    }
                    else
                    {
                        // Neither the bytes nor a server path are kept, so the row holds only the
                        // file's metadata.
                        bytes = null;
                    }

                    var now = System.DateTime.Now;
                    var parameters = new SqlDbParameters();
                    parameters.Add("@baseid", fileInfo.BaseId);
                    parameters.Add("@fillname", System.IO.Path.GetFileName(file.FileName));
                    parameters.Add("@filltype", file.ContentType);
                    parameters.Add("@size", filesize);
                    parameters.Add("@comment", fileInfo.FileComment);
                    parameters.Add("@eid", SessionManager.EID);
                    parameters.Add("@attachdate", now);
                    parameters.Add("@Data", bytes);
                    parameters.Add("@basetype", fileInfo.BaseType);
                    parameters.Add("@baseguid", fileInfo.BaseGuid);
                    parameters.Add("@StorageType", fileInfo.StorageType);
                    // FilePath and FileAlias are set only in the server-file branch and are passed
                    // through AsEmptyTrimIfNull in the other branches.
                    parameters.Add("@FilePath",fileInfo.FilePath.AsEmptyTrimIfNull());
                    parameters.Add("@FileAlias", fileInfo.FileAlias.AsEmptyTrimIfNull());

                    // The Data column and its value are spliced in together only when bytes is
                    // non-null, keeping both lists the same length. The @Data parameter is added
                    // in every case.
                    var sql = @"INSERT INTO Bas_AttachFiles
                                                ( [BaseId] ,
                                                  [FileName] ,
                                                  [FileType] ,
                                                  [Size] ,
                                                  [Comment] ,
                                                  [EID],
                                                  [AttachDate] ,
                                                  " + (bytes == null ? "" : "[Data] ,") + @"
                                                  [BaseType],
                                                  [BaseGuid],                                                  
                                                  [FilePath],
                                                  [FileAlias],
                                                  [StorageType]
                                                )
                                         VALUES ( @baseid ,
                                                  @fillname,
                                                  @filltype,
                                                  @size,
                                                  @comment,
                                                  @eid ,
                                                  @attachdate ,
                                                  " + (bytes == null ? "" : "@Data ,") + @"
                                                  @basetype,
                                                  @baseguid,
                                                  @FilePath,
                                                  @FileAlias,
                                                  @StorageType
                                                )";

                    // The insert, the withfile update and the log insert all pass db.Transaction
                    // and are committed together further down.
                    db.Execute(sql, parameters, db.Transaction);

                    // These keys are the ones InsertFilesLog reads. filename is the raw client
                    // name here, and InsertFilesLog strips it to the bare file name.
                    IHashObject _datasource = new HashObject();
                    _datasource["baseid"] = fileInfo.BaseId;
                    _datasource["filename"] = file.FileName;
                    _datasource["size"] = filesize;
                    _datasource["comment"] = fileInfo.FileComment;
                    _datasource["eid"] = SessionManager.EID;
                    _datasource["attachdate"] = now;
                    _datasource["basetype"] = fileInfo.BaseType;
                    _datasource["baseguid"] = fileInfo.BaseGuid;

                    long pid;
                    // A BaseId that does not parse as a long skips the withfile refresh. "0" still
                    // parses, so a GUID-only record runs the update with key 0.
                    if (long.TryParse(fileInfo.BaseId, out pid))
                    {
                        AttchFileAfterDataHandle(pid, fileInfo.BaseType, db);
                    }

                    InsertFilesLog(db, _datasource, 1);

                    db.Commit();
                    // The cache refresh runs only after commit, for base type 1 (bas_ptype) and
                    // base type 7 (bas_btype).
                    if (fileInfo.BaseType == 1)
                    {
                        BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", fileInfo.BaseId);
                    }
                    if (fileInfo.BaseType == 7)
                    {
                        BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", fileInfo.BaseId);
                    }

                }
                catch (System.Exception ex)
                {
                    this.Log.Log(TelriDor.LogLevel.Error, ex.Message, ex);
                    // The error is logged, the database work is rolled back and the exception is
                    // rethrown to the caller.
                    db.Rollback();
                    throw;
                }
            }
            // The list is reloaded through a new context after this one is disposed, so it
            // includes the committed row.
            backobj["baseDataSource"] = UpLoadChangeDatasource(fileInfo);
            return backobj;




        }

        /// <summary>
        /// Throws when the existing count is at or above MaxUpLoadFileCount. With a limit of 10,
        /// nine existing files let the tenth upload through, and ten existing files block the
        /// eleventh. A baseid of zero or less counts by GUID without a basetype filter; otherwise
        /// it counts by baseid and basetype. A non-numeric baseid makes int.Parse throw.
        /// </summary>
        private void MaxFileCount(string baseid, int basetype, string baseguid)
        {
            // Uses its own context, outside the transaction of the upload.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var pars = new SqlDbParameters();
                pars.Add("@baseid", baseid);
                pars.Add("@basetype", basetype);
                pars.Add("@baseguid", baseguid);

                var strWhere = int.Parse(baseid) <= 0 ? " AND  baseGuid=@baseguid and baseid<=0 " : " AND  baseid=@baseid AND basetype = @basetype";
                var Query = "SELECT Count(*) as filecount From Bas_AttachFiles WHERE  1=1 " + strWhere;
                var dr = db.ExecuteFirstRowSQL(Query, pars);

                int Maxfilecount = AppConfig.Current.MaxUpLoadFileCount;
                if (Convert.ToInt32(dr["filecount"]) >= Maxfilecount)
                    throw new Exception(string.Format("最多只能增加{0}个附件!", Maxfilecount));
            }

        }

        /// <summary>
        /// An empty upload is rejected first. The limit is in megabytes, times 1048576. With a
        /// limit of 5, 5,242,880 bytes passes and 5,242,881 throws.
        /// </summary>
        private void FileSizeError(int size)
        {
            if (size == 0)
                throw new Exception("上传的文件不存在或没有内容");

            var filesizeLimit = AppConfig.Current.MaxResponseFileMB;
            if (size > 1048576m * Convert.ToDecimal(filesizeLimit))
                throw new Exception(string.Format("上传文件大小不能超过{0}M字节！", filesizeLimit));
        }

        /// <summary>
        /// Callers pass logtype 1 for an upload and 2 for a delete. The insert runs on the caller's
        /// transaction, so the log row commits or rolls back with the change it records. _params
        /// must hold baseid, filename, size, comment, eid, attachdate, baseguid and basetype, and a
        /// null filename throws on ToString.
        /// </summary>
        private void InsertFilesLog(IDbContext db, IHashObject _params, int logtype)
        {
            var pars = new SqlDbParameters();
            pars.Add("@baseid", _params["baseid"]);
            pars.Add("@OperateDate", DateTime.Now);
            pars.Add("@eid", SessionManager.EID);
            pars.Add("@logtype", logtype);
            pars.Add("@FileName", Path.GetFileName(_params["filename"].ToString()));
            pars.Add("@FileSize", _params["size"]);
            pars.Add("@FileComment", _params["comment"]);
            pars.Add("@FileUpEtype", _params["eid"]);
            pars.Add("@FileUpTime", _params["attachdate"]);
            pars.Add("@FileGUID", _params["baseguid"]);
            pars.Add("@basetype", _params["basetype"]);

            var sql = @"INSERT INTO Bas_AttachFiles_Log
           ([BaseId],
            [OperateDate],
            EID,
            [logtype],
            [FileName],
            [FileSize],
            [FileComment],
            FileUpLoader,
            FileUpLoadTime,
            FileGUID,
            [basetype])
            Values(@baseid,@OperateDate,@eid,@logtype,@FileName,@FileSize,@FileComment,@FileUpEtype,@FileUpTime,@FileGUID,@basetype)
                        ";
            db.Execute(sql, pars, db.Transaction);
        }

        /// <summary>
        /// Rebuilds the same shape Initialize puts in the context, so the page can replace its list
        /// after an upload.
        /// </summary>
        private IHashObject UpLoadChangeDatasource(FileInfo fileInfo)
        {
            return GetBaseAttachFiles(fileInfo.BaseId, fileInfo.BaseType, fileInfo.BaseGuid);
        }

        /// <summary>
        /// Returns the three key values plus a details table joined to the uploader's employee row.
        /// A file with no matching employee does not appear.
        /// </summary>
        public IHashObject GetBaseAttachFiles(string baseid, int basetype, string guid)
        {
            IHashObject result = new HashObject();
            result["baseid"] = baseid;
            result["basetype"] = basetype;
            result["baseguid"] = guid;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var pars = new SqlDbParameters();
                pars.Add("@baseid", baseid);
                pars.Add("@basetype", basetype);
                pars.Add("@baseguid", guid);
                pars.Add("@rootUrl", WebUtils.AppRootPath);
                pars.Add("@accountid", SessionManager.AccountId());

                // SizeK is size divided by 1024 in SQL. Image holds a preview URL, built from the
                // app root, the account id and the row id, only when FileType contains "image",
                // and is empty otherwise.
                var sql = @"      SELECT   baseid ,
                                        id ,
                                        filename ,
                                        filetype ,
                                        size ,
                                        comment ,
                                        e.EID ,
                                        e.FullName AS efullname,
                                        AttachDate,
                                        basetype ,
                                        CAST(size / 1024 AS NUMERIC(18, 0)) AS SizeK,baseguid,
                                        CASE WHEN FileType like '%image%' THEN @rootUrl+'FxBasic/Base/Common/BaseImage.gspx?accountid='+CAST(@accountid AS NVARCHAR)+'&style=attachfilebas&pid='+CAST(id AS NVARCHAR) ELSE '' END AS Image
                                FROM Bas_AttachFiles af INNER JOIN dbo.Bas_Employee e ON e.EID = af.EID
                                WHERE 1=1 and basetype = @basetype 
                                                ";
                // Both branches keep the basetype filter. An unsaved record, with baseid zero or
                // less, is matched by GUID, and a saved one by baseid. A non-numeric baseid makes
                // int.Parse throw.
                sql += int.Parse(baseid) <= 0 ? " AND  baseGuid=@baseguid " : " AND  baseid=@baseid";
                result["details"] = db.Select(sql, pars);
                return result;
            }
        }

        /// <summary>
        /// Returns the number of rows deleted: 0 if the id was not found, -1 after a logged and
        /// rolled-back failure.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethodAttribute]
        public int DeleteRowData(IHashObject row)
        {
            int Deleteid = 0;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {

                    var parameters = new SqlDbParameters();
                    // This method opens the transaction explicitly before the lookup, so the
                    // lookup, delete, flag update and log share it.
                    db.BeginTransaction();
                    parameters.Add("@id", row.GetValue<int>("id"));
                    var findsql = "select storagetype,filepath from Bas_AttachFiles where ID = @id";
                    var actype = db.QueryFirstOrDefault(findsql,parameters,db.Transaction);
                    // Only rows with storagetype 1 have a disk file removed, and only when a path
                    // is stored and the file exists.
                    if (actype != null && Convert.ToInt32(actype.storagetype) == 1)
                    {

                        string filepath = Convert.ToString(actype.filepath);
                        if(!string.IsNullOrEmpty(filepath)){
                            // The stored relative path is resolved against the mapped physical
                            // path of the application root.
                            filepath = Path.Combine(System.Web.HttpContext.Current.Server.MapPath(WebUtils.AppRootPath), filepath);

                            if (System.IO.File.Exists(filepath))
                            {
                                System.IO.File.Delete(filepath);
                            }
                        }

                    }


                    var sql = "DELETE FROM Bas_AttachFiles WHERE ID = @id";
                    Deleteid = db.Execute(sql, parameters, db.Transaction);
                    // row must carry id, baseid, basetype and the fields InsertFilesLog reads.
                    // basetype is unboxed straight to int, so it must arrive as a boxed int.
                    AttchFileAfterDataHandle(row.GetValue<long>("baseid"), (int)row["basetype"], db);
                    InsertFilesLog(db, row, 2);
                    db.Commit();
                    // After commit, only base type 1 refreshes its cache entry here.
                    if ((int)row["basetype"] == 1)
                    {
                        BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", row.GetValue<string>("baseid"));
                    }
                }
                catch (System.Exception ex)
                {
                    this.Log.Log(TelriDor.LogLevel.Error, ex.Message, ex);
                    db.Rollback();
                    Deleteid = -1;
                    return Deleteid;
                }
                return Deleteid;
            }
        }

        /// <summary>
        /// 附件增加、删除 都需要对单KEY是否有附件 所使用，保持附件数据的正确性
        /// </summary>
        void AttchFileAfterDataHandle(long baseid, int baseType, IDbContext IDbContext)
        {
            // Each branch sets withfile to 1 when at least one attachment of that base type still
            // points at the key, and to 0 otherwise. It runs on the caller's transaction, so it
            // sees the row just inserted or deleted. Base types other than 1, 2, 3, 7 and 8 leave
            // every flag untouched.
            if (baseType == 2)
            {
                IDbContext.Execute("update Bas_BomIndex Set withfile=isnull((select TOP 1 1 from Bas_AttachFiles where baseid=Bas_BomIndex.bomid and basetype=2),0) where bomid=@bomid", new { bomid = baseid }, IDbContext.Transaction);

            }
            else if (baseType == 3)
            {
                IDbContext.Execute("update Bas_OrderBomIndex Set withfile=isnull((select TOP 1 1 from Bas_AttachFiles where baseid=Bas_OrderBomIndex.bomid and basetype=3),0) where bomid=@bomid", new { bomid = baseid }, IDbContext.Transaction);
            }
            else if (baseType == 1)
            {
                IDbContext.Execute("update Bas_PType Set withfile=isnull((select TOP 1 1 from Bas_AttachFiles where baseid=Bas_PType.pid and basetype=1),0) where pid=@pid", new { pid = baseid }, IDbContext.Transaction);
            }
            else if (baseType == 7)
            {
                IDbContext.Execute("update Bas_BType Set withfile=isnull((select TOP 1 1 from Bas_AttachFiles where baseid=Bas_BType.Bid and basetype=7),0) where bid=@bid", new { bid = baseid }, IDbContext.Transaction);
            }
            else if (baseType == 8)
            {// 报价单
                IDbContext.Execute("update Bas_PQItems Set withfile=isnull((select TOP 1 1 from Bas_AttachFiles where baseid=Bas_PQItems.PQID and basetype= 8),0) where PQID=@PQID", new { PQID = baseid }, IDbContext.Transaction);
            }
        }

    }
}
