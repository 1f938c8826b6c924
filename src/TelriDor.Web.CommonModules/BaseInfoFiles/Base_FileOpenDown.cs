/*
 * Serves one stored attachment, found by the "id" query string, either shown inline or sent as a
 * download. When "type" is "open", the stored MIME type is used and browsers are told not to sniff
 * the content. Every other type writes a download log row through InsertFilesLog and sends an
 * attachment header with a URL-encoded file name. The bytes then come either from a file on disk
 * (storage type 1) or from the row's Data column (storage type 0), after which End() finishes the
 * response.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Galbenia.Web.Script;
using System.IO;
using System.Web;
using Galbenia.Web.Common;
using TelriDor;
using JalviTec.Standard;

namespace TelriDor.Web.CommonModules.BaseInfoFiles
{
    /// <summary>档案文件查看打开下载</summary>
    public class Base_FileOpenDown : FileContent
    {
        public override void Initialize()
        {
            base.Initialize();

            // Both values can be null. A missing "type" falls through to the download branch.
            string id = Request.QueryString["id"];
            string type = Request.QueryString["type"];
            // This is the default content type, and only the "open" branch replaces it.
            Response.ContentType = "Application/Save";
            using (var db = DbHelper.GetContextDbHelper())
            {
                db.AddParameter("@id", id);
                // An unknown id gives no row, which is turned into a user-facing MessageException.
                DataRow _params = db.ExecuteFirstRowSQL(
                                                            @"   SELECT TOP 1
                                                                    [Data],
                                                                    FileName,
                                                                    filetype,
                                                                    baseid,
                                                                    EID,
                                                                    size,
                                                                    comment,
                                                                    attachdate,
                                                                    baseguid,
                                                                    basetype,
                                                                    StorageType,
                                                                    FilePath,
                                                                    FileAlias
                                                             FROM   dbo.Bas_AttachFiles
                                                             WHERE  id = @id");
                if (_params == null)
                    throw new MessageException("无相关附件，请确认后重试");
                if (type == "open")
                {
                    string _contentType = _params["filetype"].ToString();
                    Response.ContentType = _contentType;
                    Response.AppendHeader("X-Content-Type-Options", "nosniff");
                    // Every non-PDF type opened inline is sent with a sandbox policy, so active
                    // content such as HTML runs sandboxed. PDFs are left out of the sandbox.
                    if (!_contentType.Trim().StartsWith("application/pdf", StringComparison.OrdinalIgnoreCase))
                        Response.AppendHeader("Content-Security-Policy", "sandbox");
                }
                else
                {
                    // Logging happens before any bytes are sent, so a download that breaks off
                    // midway is still logged as type 3. Inline opens are never logged.
                    InsertFilesLog(db, _params, 3);
                    Response.AppendHeader("content-disposition", "attachment; filename=" + UTF_FileName(_params["FileName"].ToString()));
                }
                // Lowercase names such as "storagetype", "filepath" and "data" still find the
                // selected columns, because a DataRow name lookup falls back to case-insensitive
                // matching. A storage type other than "0" or "1" writes no body.
                if (_params["storagetype"].ToString() == "1")
                {
                    string _filestr = _params["filepath"].ToString();

                    // FilePath is taken as relative to the application root mapped on the server.
                    FileStream _file = File.OpenRead(Path.Combine(HttpContext.Current.Server.MapPath(WebUtils.AppRootPath), _filestr));

                    long _FileSize = _file.Length;
                    
                    // The file is streamed in 102400-byte chunks. For example, a 250000-byte file
                    // goes out as 102400, 102400 and 45200 bytes, and each chunk is flushed. The
                    // loop stops early if the client disconnects.
                    byte[] Buffer = new byte[102400L];
                    while (_FileSize > 0 && Response.IsClientConnected)
                    {
                        int _byteCount = _file.Read(Buffer, 0, Convert.ToInt32(102400L));
                        Response.OutputStream.Write(Buffer, 0, _byteCount);
                        Response.Flush();
                        _FileSize -= _byteCount;
                    }
                    _file.Close();
                    Response.Close();

                }
                else if (_params["storagetype"].ToString() == "0")
                {
                    // For inline storage, the whole blob is written in a single call.
                    var _data = (byte[])_params["data"];
                    Response.OutputStream.Write(_data, 0, _data.Length);
                }
            }
            End();

        }
        /// <summary>
        /// This reuses the caller's helper and copies the attachment's metadata into
        /// Bas_AttachFiles_Log. The attachment's eid and attachdate become FileUpLoader and
        /// FileUpLoadTime, and baseguid becomes FileGUID. OperateDate and EId record the current
        /// server time and session user.
        /// </summary>
        private void InsertFilesLog(DbHelper db, DataRow _params, int logtype)
        {
            db.AddParameter("@baseid", _params["baseid"]);
            db.AddParameter("@OperateDate", DateTime.Now);
            db.AddParameter("@eid", SessionManager.EID);
            db.AddParameter("@logtype", logtype);
            db.AddParameter("@FileName", _params["filename"]);
            db.AddParameter("@FileSize", _params["size"]);
            db.AddParameter("@FileComment", _params["comment"]);
            db.AddParameter("@FileUpEtype", _params["eid"]);
            db.AddParameter("@FileUpTime", _params["attachdate"]);
            db.AddParameter("@baseguid", _params["baseguid"]);
            db.AddParameter("@basetype", _params["basetype"]);
            string _Sql =
                            @"   INSERT   INTO dbo.Bas_AttachFiles_Log
                                            ( [BaseId] ,
                                              [OperateDate] ,
                                              [EId] ,
                                              [logtype] ,
                                              [FileName] ,
                                              [FileSize] ,
                                              [FileComment] ,
                                              FileUpLoader ,
                                              FileUpLoadTime ,
                                              FileGUID ,
                                              [basetype]
                                            )
                                   VALUES   ( @baseid ,
                                              @OperateDate ,
                                              @eid ,
                                              @logtype ,
                                              @FileName ,
                                              @FileSize ,
                                              @FileComment ,
                                              @FileUpEtype ,
                                              @FileUpTime ,
                                              @baseguid ,
                                              @basetype
                                            )
                            ";
            db.ExecuteNonQuerySQL(_Sql);
        }
        private static string UTF_FileName(string filename)
        {
            // The name is percent-encoded as UTF-8 so non-ASCII names survive in the header.
            // HttpUtility.UrlEncode also turns spaces into "+".
            return HttpUtility.UrlEncode(filename, System.Text.Encoding.UTF8);
        }

        private static Hashtable mimeMap = null;

        /// <summary>
        /// The table is built on the first call and kept in a static field. Path.GetExtension
        /// returns the extension with its dot, and the Hashtable compares keys case-sensitively. So
        /// ".PDF", no extension, or any unlisted extension falls back to application/octet-stream.
        /// </summary>
        private static string GetContentType(string filename)
        {
            string ext = Path.GetExtension(filename);

            if (mimeMap == null)
            {
                mimeMap = new Hashtable();
                mimeMap[".txt"] = "text/html;  charset=gb2312";
                mimeMap[".sql"] = "text/html;  charset=gb2312";
                mimeMap[".htm"] = "text/html;  charset=gb2312";
                mimeMap[".html"] = "text/html  charset=gb2312;";
                mimeMap[".xml"] = "text/xml";
                mimeMap[".gif"] = "image/gif";
                mimeMap[".jpg"] = "image/jpeg";
                mimeMap[".jpeg"] = "image/jpeg";
                mimeMap[".png"] = "image/x-png";
                mimeMap[".bmp"] = "image/bmp";
                mimeMap[".js"] = "x-javascript";
                mimeMap[".css"] = "text/css";
                mimeMap[".zip"] = "application/x-zip-compressed";
                mimeMap[".gz"] = "application/x-gzip";
                mimeMap[".pdf"] = "application/pdf";
                mimeMap[".xls"] = "application/x-msexcel";
                mimeMap[".swf"] = "application/x-shockwave-flash";
                mimeMap[".mid"] = "audio/mid";
            }

            return (string)(mimeMap[ext] ?? "application/octet-stream");
        }
    }
}
