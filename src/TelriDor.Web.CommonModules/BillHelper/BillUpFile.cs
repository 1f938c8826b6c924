/*
 * Handles bill attachments: listing, uploading, deleting and a batch move of stored file contents
 * from the database to disk. Every operation creates its own database context through IocInstance.
 * The two upload methods check size and count limits first, store the file, and then write the
 * attachment row through the GP_BillEnclosure stored procedure. After that they refresh the bill's
 * WithFile flag, add a log row and return the refreshed attachment list. Deletion runs in a
 * transaction, removes any server-side file, and calls the same flag and log helpers. A
 * BillNumberid of "-1" marks a bill identified only by its guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Ajax = Galbenia.Web.Ajax;
using JalviTec.ORM;
using Galbenia;
using Galbenia.Web.Common;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.PictureManager;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// Page controller whose pageParams (a BillUpFilePageParam) identify the bill: number id, guid,
    /// bill type and index type. The web methods are called from the page and from mobile clients.
    /// </summary>
    public class BillUpFile : ParamsPagerController<BillUpFilePageParam>
    {
        /// <summary>
        /// 附件文件存放目录
        /// </summary>
        internal static string FilePath = Galbenia.Configuration.AppSettings.GetString("UploadFilePath", System.Web.HttpContext.Current.Request.PhysicalApplicationPath + @"UploadFiles\AttachFiles\");
        public override void Initialize()
        {
            base.Initialize();
            // Preloads the attachment list for the bill in pageParams so the page renders with its
            // current files.
            Context["BillAttachFiles"] = GetBillAttachFiles(pageParams);
            // Same per-file megabyte limit that FileSizeError enforces on the server.
            Context["fileuplimit"] = Core.Config.AppConfig.Current.MaxResponseFileMB;
            //大小存储单位为MB
            Context["LIMIT_ANNEX_UPLOAD"] = TelriDor.Web.Config.LimitSetting.LIMIT_ANNEX_UPLOAD;
            Context["LIMIT_ANNEX_DOWNLOAD"] = TelriDor.Web.Config.LimitSetting.LIMIT_ANNEX_DOWNLOAD;
            Context["LIMIT_ANNEX_DELETE"] = TelriDor.Web.Config.LimitSetting.LIMIT_ANNEX_DELETE;
        }


        /// <summary>
        /// 重写获取附件列表的方法
        /// </summary>
        /// <param name="_params"></param>
        /// <returns></returns>
        [Ajax.WebMethod]
        public IHashObject GetBillAttachFiles(BillUpFilePageParam _params)
        {
            // The result echoes the bill identifiers back next to the "details" rows, so the
            // client can reuse them on later calls.
            IHashObject result = new HashObject();
            result["billnumberid"] = _params.BillNumberid;
            result["billtype"] = _params.BillType;
            result["billindextype"] = _params.BillindexType;
            result["billguid"] = _params.Guid;
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", _params.BillNumberid);
                parameters.Add("@billguid", _params.Guid);
                parameters.Add("@billindextype", _params.BillindexType);
                parameters.Add("@billtype", _params.BillType);
                // rootUrl and accountid are only used to build the Image link for rows whose
                // FileType contains "image"; other rows get an empty string.
                parameters.Add("@rootUrl", WebUtils.AppRootPath);
                parameters.Add("@accountid", SessionManager.AccountId());
                // The inner join with Bas_Employee drops attachments whose EID has no employee
                // row. SizeK is size divided by 1024, so a size of 2048 gives 2.
                var sql = @"      SELECT   billnumberid ,
                                        id ,
                                        filename ,
                                        filetype ,
                                        size ,
                                        comment ,
                                        e.EID ,
                                        e.FullName AS efullname,
                                        AttachDate,
                                        billindextype ,
                                        billguid ,
                                        billtype ,
                                        CAST(size / 1024 AS NUMERIC(18, 0)) AS SizeK,
                                        CASE WHEN FileType like '%image%' THEN @rootUrl + 'FxBasic/Base/Common/BaseImage.gspx?accountid='+CAST(@accountid AS NVARCHAR)+'&style=attachfile&pid='+CAST(id AS NVARCHAR) ELSE '' END AS Image
                                FROM Bill_AttachFiles af INNER JOIN dbo.Bas_Employee e ON e.EID = af.EID
                                WHERE billindextype = @billindextype
                                        AND billtype = @billtype
                                                ";

                // A "-1" number id means the bill is not saved yet, so attachments are matched by
                // guid. Otherwise they are matched by number id. Both branches still filter on
                // billindextype and billtype.
                sql = sql + (_params.BillNumberid == "-1" ? " AND  billGuid=@billguid" : " AND  billnumberid=@billnumberid");

                result["details"] = context.Select(sql, parameters);

                return result;
            }
        }
        [Ajax.WebMethod]
        public int DeleteRowData(IHashObject row)
        {
            // Web entry point for the desktop page. The row must carry "id" for the delete and the
            // log fields InsertFilesLog reads.
            return deleteFile(row);
        }
        public int deleteFile(IHashObject row)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Stays 0 when no attachment has the given id; the transaction is still committed
                // with nothing changed.
                int result = 0;

                try
                {
                    var parameters = new SqlDbParameters();

                    // Starts the transaction that the row delete, the WithFile update and the log
                    // insert share. Any exception rolls all of them back and returns -1.
                    context.BeginTransaction();
                    var id = row.GetValue<int>("id");
                    parameters.Add("@id", id);
                    var sqlstr = "select billnumberid,billtype,storagetype,filepath from Bill_AttachFiles where ID = @id";
                    // storagetype and filepath are read first because the row holding them is
                    // deleted below.
                    dynamic newrow = context.QueryFirstOrDefault(sqlstr, parameters, context.Transaction);
                    if (newrow != null)
                    {
                        var billnumberid = Convert.ToInt32(newrow.billnumberid);
                        var billtype = Convert.ToInt32(newrow.billtype);
                        var storageType = Convert.ToInt32(newrow.storagetype);
                        var filepath = Convert.ToString(newrow.filepath);
                        // The disk file is removed only for server-file storage. It is deleted
                        // before the row delete and is not undone by Rollback. The stored relative
                        // filepath is resolved against the mapped application root.
                        if (!string.IsNullOrEmpty(filepath) && storageType == (int)TelriDor.Web.Core.PictureManager.StorageType.PicToServerFile)
                        {
                            //删除物理文件
                            string imgUrl = System.IO.Path.Combine(HttpContext.Current.Server.MapPath(WebUtils.AppRootPath), filepath);
                            if (System.IO.File.Exists(imgUrl))
                            {
                                System.IO.File.Delete(imgUrl);
                            }
                        }
                        var sql = "DELETE FROM Bill_AttachFiles WHERE ID = @id";
                        // The number of rows deleted, normally 1, becomes the return value unless
                        // a later step throws.
                        result = context.Execute(sql, parameters, context.Transaction);
                        //更新单据有无file表标示

                        UpdateTableFile(context, billtype, billnumberid);
                        // Log type 2 marks a deletion. The logged values come from the caller's
                        // row, not from the deleted database row.
                        InsertFilesLog(context, row, 2);
                    }
                    context.Commit();
                }
                catch (Exception e)
                {
                    Log.Log(LogLevel.Error, e.Message, e);
                    context.Rollback();
                    result = -1;
                }
                return result;
            }
        }


        /// <summary>
        /// 上传文件后保存附件
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        [Ajax.WebMethod()]
        public HashObject UpLoadSaveData(FileInfo fileInfo)
        {
            // Defaults to success. When the count limit is hit, the method returns early with
            // these defaults plus "maxFileCount", so the client detects that case by that key.
            var result = new HashObject();
            result["msg"] = "附件上传成功！";
            result["re"] = 0;
            var file = fileInfo.fileImg;
            var pic_length = file.ContentLength;
            // Runs outside any try, so an empty or oversize file throws straight to the caller and
            // nothing is stored.
            FileSizeError(pic_length);
            try
            {
                // A count-limit exception is logged and turned into the maxFileCount response
                // instead of propagating.
                MaxFileCount(fileInfo.BillnumberId, fileInfo.BillGuid, fileInfo.BillindexType, fileInfo.BillType);
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                result["maxFileCount"] = TelriDor.Web.Core.Config.AppConfig.Current.MaxUpLoadFileCount;
                return result;
            }
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    Int32 length = 0;
                    Byte[] s;
                    // UserConfigSetting.StoreType picks where the file content goes, and the same
                    // value is recorded on the row as StorageType. Any value other than the two
                    // handled leaves s null and writes no content.
                    StorageType storageType = (StorageType)TelriDor.Web.Config.UserConfigSetting.StoreType;
                    fileInfo.StorageType = TelriDor.Web.Config.UserConfigSetting.StoreType;
                    if (storageType == StorageType.PicToDatabase)
                    {
                        using (var stream = file.InputStream)
                        {
                            // Reads the whole upload into memory with a single Read call, sized
                            // from the stream length.
                            length = (int)stream.Length; //整个文件转化成Byte[]
                            s = new byte[length];
                            stream.Read(s, 0, length);
                        }
                    }
                    else if (storageType == StorageType.PicToServerFile)
                    {
                        if (!System.IO.Directory.Exists(System.IO.Path.Combine(FilePath, SessionManager.DataBase)))
                        {
                            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(FilePath, SessionManager.DataBase));
                        }
                        //写文件
                        s = null;
                        // A fresh guid with hyphens swapped for underscores becomes the disk file
                        // name, so uploads with the same original name never collide.
                        fileInfo.FileAlias = Guid.NewGuid().ToString().Replace("-", "_");
                        // Stored relative path uses forward slashes:
                        // UploadFiles/AttachFiles/<database>/<alias>. deleteFile later combines it
                        // with the mapped application root to find the file.
                        fileInfo.FilePath = string.Join("/", new string[] { "UploadFiles", "AttachFiles", SessionManager.DataBase, fileInfo.FileAlias });
                        // OpenOrCreate is used, but since the alias is new the target file is
                        // always created empty here.
                        using (var stream = new System.IO.FileStream(System.IO.Path.Combine(FilePath, SessionManager.DataBase, fileInfo.FileAlias), System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                        {
                            file.InputStream.CopyTo(stream);
                            stream.Close();
                        }
                    }
                    else
                    {
                        s = null;
                    }

                    //插入附件记录
                    DateTime now = DateTime.Now;
                    // "fillname" and "filltype" are the stored procedure's parameter names; the
                    // path is stripped from the client's file name.
                    var parameters = new SqlDbParameters();
                    parameters.Add("@billnumberid", fileInfo.BillnumberId);
                    parameters.Add("@fillname", System.IO.Path.GetFileName(file.FileName));
                    parameters.Add("@filltype", file.ContentType);
                    parameters.Add("@size", pic_length);
                    parameters.Add("@comment", fileInfo.Comment);
                    parameters.Add("@eid", SessionManager.EID);
                    parameters.Add("@attachdate", now);
                    // @Data is added only for database storage. Server-file storage passes
                    // FilePath and FileAlias instead, and those two are empty strings for database
                    // storage.
                    if (null != s)
                        parameters.Add("@Data", s);
                    parameters.Add("@billindextype", fileInfo.BillindexType);
                    parameters.Add("@billguid", fileInfo.BillGuid);
                    parameters.Add("@billtype", fileInfo.BillType);
                    parameters.Add("@StorageType", fileInfo.StorageType);
                    parameters.Add("@FilePath", fileInfo.FilePath.AsEmptyTrimIfNull());
                    parameters.Add("@FileAlias", fileInfo.FileAlias.AsEmptyTrimIfNull());
                    context.Execute("GP_BillEnclosure", parameters, context.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    //更新单据有无file表标示
                    UpdateTableFile(context, fileInfo.BillType, Convert.ToInt32(fileInfo.BillnumberId));

                    var bll = new HashObject();
                    bll["billnumberid"] = fileInfo.BillnumberId;
                    // The full client file name is logged; InsertFilesLog reduces it to the file
                    // name part.
                    bll["filename"] = file.FileName;
                    bll["size"] = pic_length;
                    bll["comment"] = fileInfo.Comment;
                    bll["eid"] = SessionManager.EID;
                    bll["attachdate"] = now;
                    bll["billguid"] = fileInfo.BillGuid;
                    bll["billindextype"] = fileInfo.BillindexType;
                    bll["billtype"] = fileInfo.BillType;

                    // Log type 1 marks an upload.
                    InsertFilesLog(context, bll, 1);
                    context.Commit();
                }
                catch (Exception e)
                {
                    // Logs the error, rolls back and rethrows, so the client sees the failure and
                    // no refreshed list is returned.
                    Log.Log(LogLevel.Error, e.Message, e);
                    context.Rollback();
                    throw;
                }
            }
            // Re-reads the list with a new context after commit, so the response includes the new
            // attachment.
            result["billDataSource"] = UpLoadChangeDatasource(fileInfo);
            return result;
        }

        /// <summary>
        /// Moves stored content from the database to disk in batches of up to 200 rows with
        /// storagetype 0. Each row gets a new guid alias, its bytes are written under FilePath, and
        /// the row is updated to storagetype 1 with data cleared.
        /// </summary>
        [Ajax.WebMethod]
        public TelriDor.ResultOutput AttachDataBaseToServer()
        {
            var result = new TelriDor.ResultOutput();
            int total = 0;
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var list = context.Select("select top 200 id,data,filename from Bill_AttachFiles a where a.storagetype=0 ");
                // The total is counted before any conversion, so it includes this batch. With 450
                // pending rows, one call returns count 450 and at most 200 converted, so the
                // client calls again until nothing remains.
                total = context.QueryFirstOrDefault<int>("select count(*) from Bill_AttachFiles a where a.storagetype=0 ");
                int currentnum = 0;
                foreach (var row in list)
                {
                    try
                    {
                        // Rows whose data is null fail this cast or the write. They are logged and
                        // skipped, stay at storagetype 0, and are picked up again on the next
                        // call.
                        var bytes = (byte[])row["data"];
                        if (!System.IO.Directory.Exists(System.IO.Path.Combine(FilePath, SessionManager.DataBase)))
                        {
                            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(FilePath, SessionManager.DataBase));
                        }
                        var FileAlias = Guid.NewGuid().ToString().Replace("-", "_");
                        var filePath = string.Join("/", new string[] { "UploadFiles", "AttachFiles", SessionManager.DataBase, FileAlias });
                        using (var stream = new System.IO.FileStream(System.IO.Path.Combine(FilePath, SessionManager.DataBase, FileAlias), System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                        {
                            stream.Write(bytes, 0, bytes.Length);
                            stream.Close();
                        }

                        var param = new SqlDbParameters();
                        var id = row["id"].ToString();
                        param.Add("@id", id);
                        param.Add("@filealias", FileAlias);
                        param.Add("@filepath", filePath);
                        // Each update runs on its own with no transaction, so rows converted
                        // before a failure stay converted.
                        context.Execute(@"update Bill_AttachFiles set data = null,storagetype=1,filealias=@filealias,filepath=@filepath where id=@id ", param);
                        currentnum++;
                    }

                    catch (Exception e)
                    {
                        // Per-row failures are only logged. The response still reports "Success"
                        // and counts only the rows that converted.
                        Log.Log(LogLevel.Error, e.Message, e);
                    }
                }
                result.Code = "Success";
                result.Msg = "转换成功！";
                result.ResultData = new { count = total, currentcount = currentnum };
                return result;
            }
        }

        /// <summary>
        /// Maps the upload's FileInfo onto a page param so the post-upload response uses the same
        /// query as the page list.
        /// </summary>
        private IHashObject UpLoadChangeDatasource(FileInfo fileInfo)
        {
            var pageParams = new BillUpFilePageParam();
            pageParams.BillNumberid = fileInfo.BillnumberId;
            pageParams.Guid = fileInfo.BillGuid;
            // Both upload methods declare FileInfo.BillType as int; this Convert.ToInt32 passes it
            // straight through.
            pageParams.BillType = Convert.ToInt32(fileInfo.BillType);
            pageParams.BillindexType = fileInfo.BillindexType;
            return GetBillAttachFiles(pageParams);
        }

        /// <summary>
        /// 插入附件日志
        /// </summary>
        /// <param name="db"></param>
        /// <param name="_params"></param>
        /// <param name="logtype"></param>
        private void InsertFilesLog(IDbContext db, IHashObject _params, int logtype)
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", _params["billnumberid"]);
            param.Add("@OperateDate", DateTime.Now);
            param.Add("@eid", SessionManager.EID);
            param.Add("@logtype", logtype);
            // Throws if "filename" is missing, because ToString is called on the value. The other
            // keys are passed as they are.
            param.Add("@FileName", System.IO.Path.GetFileName(_params["filename"].ToString()));
            param.Add("@FileSize", _params["size"]);
            param.Add("@FileComment", _params["comment"]);
            param.Add("@FileUpEtype", _params["eid"]);
            param.Add("@FileUpTime", _params["attachdate"]);
            param.Add("@billguid", _params["billguid"]);
            param.Add("@billindextype", _params["billindextype"]);
            param.Add("@billtype", _params["billtype"]);

            string sql = @"INSERT INTO Bill_AttachFiles_Log
           ([BillNumberId],
            [OperateDate],
            EID,
            [logtype],
            [FileName],
            [FileSize],
            [FileComment],
            FileUpLoader,
            FileUpLoadTime,
            FileGUID,
            [BillIndexType],
            [billtype])
            Values(@billnumberid,@OperateDate,@eid,@logtype,@FileName,@FileSize,@FileComment,@FileUpEtype,@FileUpTime,@billguid,@billindextype,@billtype)
                        ";

            db.Execute(sql, param, db.Transaction);

        }


        /// <summary>
        /// 根据billType判断当前单据有无file表，有就更新表标示
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billtype"></param>
        /// <param name="billnumberid"></param>
        public void UpdateTableFile(IDbContext db, int billtype, int billnumberid)
        {
            var sType = billtype.ToBillType();
            var tableName = BillTypeOfTable.GetIndexTable(sType);
            var sql = string.Format(@"IF EXISTS(SELECT 1 FROM Bill_AttachFiles WHERE BillType = @BillType and BillNumberId =@BillNumberId)
                        begin
                            UPDATE {0} set WithFile = 1 where BillType = @BillType and BillNumberId =@BillNumberId;
                        end
                        else
                        begin
                            UPDATE {1} set WithFile = 0 where BillType = @BillType and BillNumberId =@BillNumberId;
                        end", tableName, tableName);
            var parmeter = new SqlDbParameters();
            parmeter.Add("@BillType", billtype);
            parmeter.Add("@BillNumberId", billnumberid);
            db.Execute(sql, parmeter, db.Transaction);
        }

        /// <summary>
        /// 判断文件大小
        /// </summary>
        /// <param name="size"></param>
        private void FileSizeError(int size)
        {

            // A zero-length upload is rejected, as is an upload that is missing its content.
            if (size == 0)
            {
                throw new Exception("上传的文件不存在或没有内容");
            }
            var maxResponseFileMB = TelriDor.Web.Core.Config.AppConfig.Current.MaxResponseFileMB;//上传限制
            // The limit is in bytes: with MaxResponseFileMB 2, 2,097,152 bytes passes and
            // 2,097,153 throws. Decimal conversion allows fractional MB settings.
            if (size > 1024 * 1024 * Convert.ToDecimal(maxResponseFileMB))
            {
                throw new Exception(string.Format("上传文件大小不能超过{0}M字节！", maxResponseFileMB));
            }
        }
        /// <summary>
        /// 获取现有附件数量并与总允许上传的附件数量比较
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billguid"></param>
        /// <param name="billindextype"></param>
        /// <param name="billtype"></param>
        private void MaxFileCount(string billnumberid, string billguid, string billindextype, int billtype)
        {
            // Uses its own context, separate from the upload's, so the count is read before any
            // new row is added.
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", billnumberid);
                parameters.Add("@billguid", billguid);
                parameters.Add("@billtype", billtype);
                parameters.Add("@billindextype", billindextype);
                // The guid branch requires billnumberid -1 but ignores billtype. The saved-bill
                // branch filters billtype. Both share the billindextype filter.
                var billNoStr = billnumberid == "-1" ? " AND  billGuid=@billguid and billnumberid=-1 " : " AND  billnumberid=@billnumberid AND billtype = @billtype";
                var sql = "SELECT Count(*) as filecount From Bill_AttachFiles WHERE  billindextype=@billindextype " + billNoStr;
                var dataRow = context.ExecuteFirstRowSQL(sql, parameters);

                var maxFileCount = TelriDor.Web.Core.Config.AppConfig.Current.MaxUpLoadFileCount;//总允许上传的附件数量

                // The upload is refused once the existing count reaches the limit. With a limit of
                // 10 and 10 files present it throws, so at most 10 are ever stored.
                if (Convert.ToInt32(dataRow["filecount"]) >= maxFileCount)
                {
                    throw new Exception(string.Format("最多只能增加{0}个附件!", maxFileCount));
                }
            }
        }
        /// <summary>
        /// Mobile upload: the same checks and flow as UpLoadSaveData, but content always goes to
        /// the database. StorageType, FilePath and FileAlias are not passed to the stored
        /// procedure.
        /// </summary>
        [Ajax.WebMethod()]
        public object AppUpLoadSaveData(FileInfo fileInfo)
        {
            try
            {
                var result = new HashObject();
                result["msg"] = "附件上传成功！";
                // "restrict" is true only when the count limit stopped the upload.
                result["restrict"] = false;
                var file = fileInfo.fileImg;
                var pic_length = file.ContentLength;
                // Size errors, and database errors rethrown below, reach the outer catch and come
                // back as a plain message string instead of a HashObject.
                FileSizeError(pic_length);
                try
                {
                    MaxFileCount(fileInfo.BillnumberId, fileInfo.BillGuid, fileInfo.BillindexType, fileInfo.BillType);
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    result["maxFileCount"] = TelriDor.Web.Core.Config.AppConfig.Current.MaxUpLoadFileCount;
                    result["restrict"] = true;
                    return result;
                }

                using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    try
                    {
                        Int32 length = 0;
                        Byte[] s;
                        using (var stream = file.InputStream)
                        {
                            length = (int)stream.Length; //整个文件转化成Byte[]
                            s = new byte[length];
                            stream.Read(s, 0, length);
                        }

                        // Uses the FileName field of fileInfo rather than the posted file's own
                        // name, both for storage and for the log.
                        var filename = System.IO.Path.GetFileName(fileInfo.FileName);
                        var filetype = file.ContentType;
                        // For these image extensions the content type is rebuilt from the name, so
                        // the Image link in listings appears. "photo.JPG" gives "image/jpg" and
                        // "a.jpeg" gives "image/jpeg".
                        if (filename.ToLower().EndsWith(".png") || filename.ToLower().EndsWith(".jpg") || filename.ToLower().EndsWith(".jpeg") || filename.ToLower().EndsWith(".gif"))
                        {
                            var filetypes = filename.Split('.');
                            // Split always returns at least one element, so the last element is
                            // the extension after the final dot.
                            if (filetypes.Length >= 1)
                            {
                                filetype = "image/" + filetypes[filetypes.Length - 1].ToLower();
                            }
                        }


                        //插入附件记录
                        DateTime now = DateTime.Now;
                        var parameters = new SqlDbParameters();
                        parameters.Add("@billnumberid", fileInfo.BillnumberId);
                        parameters.Add("@fillname", System.IO.Path.GetFileName(fileInfo.FileName));
                        parameters.Add("@filltype", filetype);
                        parameters.Add("@size", pic_length);
                        parameters.Add("@comment", fileInfo.Comment);
                        parameters.Add("@eid", SessionManager.EID);
                        parameters.Add("@attachdate", now);
                        // @Data is always sent because this path stores content only in the
                        // database.
                        parameters.Add("@Data", s);
                        parameters.Add("@billindextype", fileInfo.BillindexType);
                        parameters.Add("@billguid", fileInfo.BillGuid);
                        parameters.Add("@billtype", fileInfo.BillType);
                        context.Execute("GP_BillEnclosure", parameters, context.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                        //更新单据有无file表标示
                        UpdateTableFile(context, fileInfo.BillType, Convert.ToInt32(fileInfo.BillnumberId));

                        var bll = new HashObject();
                        bll["billnumberid"] = fileInfo.BillnumberId;
                        bll["filename"] = fileInfo.FileName;
                        bll["size"] = pic_length;
                        bll["comment"] = fileInfo.Comment;
                        bll["eid"] = SessionManager.EID;
                        bll["attachdate"] = now;
                        bll["billguid"] = fileInfo.BillGuid;
                        bll["billindextype"] = fileInfo.BillindexType;
                        bll["billtype"] = fileInfo.BillType;

                        InsertFilesLog(context, bll, 1);
                        context.Commit();
                    }
                    catch (Exception e)
                    {
                        // Rolls back and rethrows, and the outer catch turns the exception into
                        // its message text.
                        Log.Log(LogLevel.Error, e.Message, e);
                        context.Rollback();
                        throw;
                    }
                }
                // After the commit the refreshed list is built with the same desktop query, whose
                // image links use AppRootPath.
                result["billDataSource"] = UpLoadChangeDatasource(fileInfo);//附件上传后返回的值
                return result;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// 移动端获取单据附件列表的方法
        /// </summary>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        [Ajax.WebMethod()]
        public object AppGetFileList(string pageParams)
        {
            // A null or malformed JSON string fails here, before any database work.
            var _params1 = Newtonsoft.Json.JsonConvert.DeserializeObject<BillUpFilePageParam>(pageParams);
            var result = new HashObject();
            result["billnumberid"] = _params1.BillNumberid;
            result["billtype"] = _params1.BillType;
            result["billindextype"] = _params1.BillindexType;
            result["billguid"] = _params1.Guid;
            var numSearchUtil = new BillUISearchUtil();
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var res = numSearchUtil.GetRootUrl();
                var parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", _params1.BillNumberid);
                parameters.Add("@billguid", _params1.Guid);
                parameters.Add("@billindextype", _params1.BillindexType);
                parameters.Add("@billtype", _params1.BillType);
                parameters.Add("@rootUrl", WebUtils.AppRootPath);
                parameters.Add("@accountid", SessionManager.AccountId());
                parameters.Add("@res", res);
                // @res is joined to a path with a leading slash, unlike the desktop query, which
                // appends to AppRootPath directly.
                var sql = @"      SELECT   billnumberid ,
                                        id ,
                                        filename ,
                                        filetype ,
                                        size ,
                                        comment ,
                                        e.EID ,
                                        e.FullName AS efullname,
                                        AttachDate,
                                        billindextype ,
                                        billguid ,
                                        billtype ,
                                        CAST(size / 1024 AS NUMERIC(18, 0)) AS SizeK,
                                        CASE WHEN FileType like '%image%' THEN @res + '/FxBasic/Base/Common/BaseImage.gspx?accountid='+CAST(@accountid AS NVARCHAR)+'&style=attachfile&pid='+CAST(id AS NVARCHAR) ELSE '' END AS Image
                                FROM Bill_AttachFiles af INNER JOIN dbo.Bas_Employee e ON e.EID = af.EID
                                WHERE billindextype = @billindextype
                                        AND billtype = @billtype
                                                ";

                // The same "-1" rule applies: unsaved bills are matched by guid, saved ones by
                // number id.
                sql = sql + (_params1.BillNumberid == "-1" ? " AND  billGuid=@billguid" : " AND  billnumberid=@billnumberid");

                result["details"] = context.Select(sql, parameters);

                return result;
            }

        }

        /// <summary>
        /// 移动端删除附件
        /// </summary>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        [Ajax.WebMethod()]
        public object AppDelFileList(string pageParams)
        {
            var _params1 = Newtonsoft.Json.JsonConvert.DeserializeObject<AppBillUpFilePageParam>(pageParams);

            var result = new HashObject();
            result.Add("id", _params1.id);
            result.Add("billnumberid", _params1.BillNumberid);
            result.Add("filename", _params1.FileName);
            result.Add("size", _params1.size);
            result.Add("comment", _params1.comment);
            result.Add("eid", _params1.eid);
            result.Add("attachdate", _params1.attachdate);
            result.Add("billguid", _params1.Guid);
            result.Add("billindextype", _params1.BillindexType);
            result.Add("billtype", _params1.BillType);

            // Returns the deleteFile result: the rows deleted, 0 when the id is not found, or -1
            // on failure.
            return deleteFile(result);
        }
    }
}
