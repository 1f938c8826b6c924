/*
 * Supplies the parameter types, data providers and page controllers for bill attachment pages and
 * two related pages. The attachment log page and the business-unit credit page follow one pattern:
 * a controller's Initialize builds a memory data provider from its pageParams and stores it in
 * Context, and the provider's Query fills a DataTable through a new DbContextFactory context.
 * Bill_FileOpenDown reads one Bill_AttachFiles row by id, writes a Bill_AttachFiles_Log entry
 * through the same DbHelper on downloads, and sends the content either from a file under the
 * application root (StorageType 1) or from the row's Data column (StorageType 0).
 * EntryCodeContrast only picks a quantity title from the bill type.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Data;
using System.IO;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// 附件文件上传公用方法
    /// </summary>
    public class FileInfo
    {
        /// <summary>
        /// 用户自定义图片文件
        /// </summary>
        [Galbenia.Web.Validation.Validators.NotEmpty]
        public System.Web.HttpPostedFile fileImg;
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillnumberId;
        /// <summary>
        /// 用户备注信息
        /// </summary>
        public string Comment;
        /// <summary>
        /// 单据类业
        /// </summary>
        public string BillindexType;
        /// <summary>
        /// 单据 GUID
        /// </summary>
        public string BillGuid;
        /// <summary>
        /// 订单类型
        /// </summary>
        public int BillType;
        /// <summary>
        /// 存储方式
        /// </summary>
        public int StorageType;
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath;
        /// <summary>
        /// 文件别名
        /// </summary>
        public string FileAlias;
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName;
    }

    /// <summary>
    /// 对文件上传页面（BillUpFile.aspx）传递的参数进行说明业务逻辑解析
    /// </summary>
    [Serializable]
    public class BillUpFilePageParam : PageBaseParams
    {
        //单据序号
        public string BillNumberid { get; set; } = "-1";

        /// <summary>
        /// Has no initializer, so it stays 0 unless the page supplies a value.
        /// </summary>
        public int BillType { get; set; }

        public string BillindexType { get; set; }

        public string Guid { get; set; }
    }

    /// <summary>
    /// 对文件上传页面（BillUpFile.aspx）传递的参数进行说明业务逻辑解析
    /// </summary>
    [Serializable]
    public class AppBillUpFilePageParam : BillUpFilePageParam
    {
        //单据序号
        public int id { get; set; }

        public int eid { get; set; }

        public string FileName { get; set; }

        public string comment { get; set; }

        public string attachdate { get; set; }

        public int size { get; set; }
    }

    /// <summary>
    /// BillFileLog.aspx 生成页面javaScript脚本片段
    /// </summary>
    public class BillUpFileLog : ParamsPagerController<BillUpFileLogPageParam>
    {
        /// <summary>
        /// Runs the base initialization first, then exposes a log provider under the
        /// UpFileLogSource key, built from the pageParams the controller holds at that point.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["UpFileLogSource"] = new BillUpFileLogProvider(pageParams);
        }
    }

    /// <summary>
    /// All filters are strings and reach the stored procedure unchanged; only the two dates have
    /// defaults.
    /// </summary>
    [Serializable]
    public class BillUpFileLogPageParam : PageBaseParams
    {
        public string EId { get; set; }

        /// <summary>
        /// 查看人
        /// </summary>
        public string FileUpEtypeID { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillnumberId { get; set; }

        /// <summary>
        /// 单据 GUID
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// 单据类业
        /// </summary>
        public string BillindexType { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate { get; set; } = StypeMonthProcSetting.SysStartDate;

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; } = DateTime.Now.ToString();
    }

    /// <summary>
    /// 附件日志处理
    /// </summary>
    [Serializable]
    public class BillUpFileLogProvider : TelriDor.Web.Core.DataProviderQuery.MemoryDataProviderBase<BillUpFileLogPageParam>
    {
        /// <summary>
        /// Uses the session connection string and passes true to the base; IsFirstSkipQuery is then
        /// set to false after base construction, overriding whatever value the base gave it.
        /// </summary>
        public BillUpFileLogProvider(BillUpFileLogPageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            IsFirstSkipQuery = false;
        }

        /// <summary>
        /// Builds nine parameters and runs the stored procedure WEB_BillUpFileLog; the whole result
        /// is returned as one DataTable for the memory provider.
        /// </summary>
        protected override DataTable Query()
        {
            var p = new TelriDor.DbConnection.SqlDbParameters();
            // The operator is always the logged-in user from SessionManager.EID, whatever the page
            // sends; EId is passed as a separate filter below.
            p.Add("@OperatorID", SessionManager.EID);//操作人
            p.Add("@startdate", queryParams.StartDate);
            p.Add("@EndDate", queryParams.EndDate);
            p.Add("@EId", queryParams.EId);
            p.Add("@FileUpEtypeID", queryParams.FileUpEtypeID);
            p.Add("@billnumberid", queryParams.BillnumberId);

            p.Add("@guid", queryParams.Guid);
            p.Add("@billindextype", queryParams.BillindexType);
            p.Add("@billtype", queryParams.BillType);
            using (var db = DbContextFactory.Create())
            {
                // The DataTable is returned from inside the using block, so the context is
                // disposed after the query completes.
                return db.QueryDataTable("WEB_BillUpFileLog", p, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Replaces the stored parameter object, so later Query calls use the new filters.
        /// </summary>
        public override void SetQueryParams(BillUpFileLogPageParam queryParams)
        {
            this.queryParams = queryParams;
        }
    }

    /// <summary>
    /// 附件查看下载
    /// </summary>
    public class Bill_FileOpenDown : FileContent
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Both values are read raw from the query string and are null when absent.
            string id = Request.QueryString["id"];
            string type = Request.QueryString["type"];
            // type is compared to "open" case-sensitively, so any other value, including a missing
            // one, takes the download branch.
            FileOpenDown(id, type);
        }

        /// <summary>
        /// 公共方法
        /// </summary>
        /// <param name="id">文档ID</param>
        /// <param name="type">下载操作类型 open、DownLoad</param>
        public void FileOpenDown(string id, string type)
        {
            // Set before the lookup; it stays in place on the download branch and is replaced by
            // the stored filetype only when opening.
            this.Response.ContentType = "Application/Save";
            using (var db = DbHelper.GetContextDbHelper())
            {
                db.AddParameter("@id", id);
                // Data must stay the first column: the database branch reads it by index 0.
                var row = db.ExecuteFirstRowSQL(@"   SELECT TOP 1
                                                                    [Data],
                                                                    FileName,
                                                                    filetype,
                                                                    billnumberid,
                                                                    EID,
                                                                    size,
                                                                    comment,
                                                                    attachdate,
                                                                    billguid,
                                                                    billindextype,
                                                                    billtype,
                                                                    StorageType,
                                                                    FilePath,
                                                                    FileAlias
                                                             FROM   dbo.Bill_AttachFiles
                                                             WHERE  id = @id");
                // A missing id results in a MessageException instead of an empty response.
                if (row != null)
                {
                    if (type == "open")
                        this.Response.ContentType = row["filetype"].ToString();
                    else
                    {
                        // Only downloads are logged, with logtype 3, and the log row is written
                        // before any content is sent.
                        InsertFilesLog(db, row, 3);
                        // The name is URL-encoded as UTF-8; for example "a b.pdf" is sent as
                        // "a+b.pdf".
                        this.Response.AppendHeader("content-disposition", "attachment; filename=" + UTF_FileName(row["FileName"].ToString()));
                    }

                    // The storage type is compared as text: "1" means a file on disk, "0" means
                    // bytes in the row, and any other value writes no body.
                    if (row["storagetype"].ToString()=="1")
                    {
                        string path = row["FilePath"].ToString();
                        // FilePath is combined with the mapped application root; if FilePath is
                        // itself rooted, Path.Combine returns it unchanged.
                        var tempFile = Path.Combine(System.Web.HttpContext.Current.Server.MapPath(WebUtils.AppRootPath), path);

                        using (var stream = File.OpenRead(tempFile))
                        {
                            long stream_length = stream.Length;
                            // Sends the file in 100 KB chunks; for a 250 KB file, the reads return
                            // 102400, 102400 and 51200 bytes, and the loop ends when the remaining
                            // count reaches 0 or the client disconnects.
                            byte[] buffer = new byte[1024 * 100];
                            while (stream_length > 0 && Response.IsClientConnected)
                            {
                                int length = stream.Read(buffer, 0, Convert.ToInt32(1024 * 100));
                                Response.OutputStream.Write(buffer, 0, length);
                                Response.Flush();
                                stream_length = stream_length - length;
                            }
                        }
                        // Only the disk branch closes the response here; the database branch
                        // relies on End below.
                        this.Response.Close();
                    }
                    else if (row["storagetype"].ToString() == "0")
                    {
                        // The Data column is cast directly to a byte array and written in one
                        // call.
                        Byte[] Filedata = (Byte[])row[0];
                        this.Response.OutputStream.Write(Filedata, 0, Filedata.Length);
                    }

                }
                else
                    throw new MessageException("无相关附件，请确认后重试");
            }
            // Runs after the helper is disposed and is not reached when the MessageException is
            // thrown.
            this.End();
        }

        /// <summary>
        /// app 下载附件
        /// </summary>
        /// <param name="id">文档ID</param>
        [Galbenia.Web.Ajax.WebMethod]
        public object AppDownFile(string id)
        {
            // Stays null only if the lookup fails, and in that case the exception prevents a
            // return.
            byte[] res = null;
            // Unlike FileOpenDown, this method always logs, and it returns the bytes to the Ajax
            // caller instead of writing to the response.
            using (var db = DbHelper.GetContextDbHelper())
            {
                db.AddParameter("@id", id);
                // The query is the same as FileOpenDown without FileAlias; Data again sits at
                // index 0 for the database case.
                var row = db.ExecuteFirstRowSQL(@"   SELECT TOP 1
                                                                    [Data],
                                                                    FileName,
                                                                    filetype,
                                                                    billnumberid,
                                                                    EID,
                                                                    size,
                                                                    comment,
                                                                    attachdate,
                                                                    billguid,
                                                                    billindextype,
                                                                    billtype,
                                                                    StorageType,
                                                                    FilePath
                                                             FROM   dbo.Bill_AttachFiles
                                                             WHERE  id = @id");
                if (row != null)
                {
                    // The log row is written before the content is read, so a missing disk file
                    // still leaves a logged download.
                    InsertFilesLog(db, row, 3);
                    // Only storage type "1" reads from disk; every other value falls back to the
                    // Data column.
                    if (row["storagetype"].ToString() == "1")
                        res = File.ReadAllBytes(Path.Combine(System.Web.HttpContext.Current.Server.MapPath(WebUtils.AppRootPath), row["FilePath"].ToString()));
                    else
                        res = (byte[])row[0];
                }
                else
                    throw new MessageException("无相关附件，请确认后重试");
            }
            // The caller receives the raw byte array as the method result.
            return res;
        }

        /// <summary>
        /// 向单据附件操作日志表中插入记录
        /// </summary>
        private void InsertFilesLog(DbHelper db, DataRow _params, int logtype)
        {
            // All file details come from the fetched attachment row, so the log records the file's
            // state at the time of access.
            db.AddParameter("@billnumberid", _params["billnumberid"]);
            db.AddParameter("@OperateDate", System.DateTime.Now);
            // @eid is the current session user, while @FileUpEtype (the row's eid) goes into
            // FileUpLoader.
            db.AddParameter("@eid", SessionManager.EID);
            db.AddParameter("@logtype", logtype);
            db.AddParameter("@FileName", _params["filename"]);
            db.AddParameter("@FileSize", _params["size"]);
            db.AddParameter("@FileComment", _params["comment"]);
            db.AddParameter("@FileUpEtype", _params["eid"]);
            db.AddParameter("@FileUpTime", _params["attachdate"]);
            // The row's billguid is stored in the FileGUID column.
            db.AddParameter("@billguid", _params["billguid"]);
            db.AddParameter("@billindextype", _params["billindextype"]);
            db.AddParameter("@billtype", _params["billtype"]);
            string sql = @"   INSERT   INTO dbo.Bill_AttachFiles_Log
                                            ( [BillNumberId] ,
                                              [OperateDate] ,
                                              [EId] ,
                                              [logtype] ,
                                              [FileName] ,
                                              [FileSize] ,
                                              [FileComment] ,
                                              FileUpLoader ,
                                              FileUpLoadTime ,
                                              FileGUID ,
                                              [BillIndexType] ,
                                              [billtype]
                                            )
                                   VALUES   ( @billnumberid ,
                                              @OperateDate ,
                                              @eid ,
                                              @logtype ,
                                              @FileName ,
                                              @FileSize ,
                                              @FileComment ,
                                              @FileUpEtype ,
                                              @FileUpTime ,
                                              @billguid ,
                                              @billindextype ,
                                              @billtype
                                            )
                            ";
            // Runs on the caller's DbHelper, so the insert shares the caller's connection and
            // parameter collection.
            db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// UTF_FileName
        /// </summary>
        private static string UTF_FileName(string filename)
        {
            // Used only for the content-disposition header, so non-ASCII names travel as
            // percent-encoded UTF-8.
            return System.Web.HttpUtility.UrlEncode(filename, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// 获取文件类型
        /// </summary>
        private static string GetContentType(string filename)
        {
            // The extension includes the leading dot and is empty when there is none; an empty key
            // matches nothing in the map.
            string ext = System.IO.Path.GetExtension(filename);
            // The static map is filled lazily on the first call and then reused by every instance.
            if (mimeMap == null)
            {
                mimeMap = new System.Collections.Hashtable();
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
            // Hashtable keys compare case-sensitively here, so ".JPG" or an unlisted extension
            // returns application/octet-stream.
            return (string)mimeMap[ext] ?? "application/octet-stream";
        }

        /// <summary>
        /// mimeMap
        /// </summary>
        private static Hashtable mimeMap;
    }

    /// <summary>
    /// BTypeArLimit.aspx 生成页面javaScript脚本片段
    /// </summary>
    public class BTypeArLimit : ParamsPagerController<BTypeArLimitPageParam>
    {
        /// <summary>
        /// Exposes the credit-limit provider, then stores one of two label strings under third,
        /// chosen by the UsedThirdPartyPay setting.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["BTypeArLimitDataSource"] = new BTypeArLimitDataProvider(pageParams);
            Context["third"] = Config.UserConfigSetting.UsedThirdPartyPay ? "结算" : "往来";
        }
    }

    [Serializable]
    public class BTypeArLimitPageParam : PageBaseParams
    {
        public int SID { get; set; }

        public int BID { get; set; }
    }

    /// <summary>
    /// 往来单位查询
    /// </summary>
    [Serializable]
    public class BTypeArLimitDataProvider : TelriDor.Web.Core.DataProviderQuery.MemoryDataProviderBase<BTypeArLimitPageParam>
    {
        /// <summary>
        /// Follows the same construction as the log provider: session connection string, true for
        /// the base, then IsFirstSkipQuery set to false.
        /// </summary>
        public BTypeArLimitDataProvider(BTypeArLimitPageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            IsFirstSkipQuery = false;
        }

        protected override DataTable Query()
        {
            var p = new TelriDor.DbConnection.SqlDbParameters();

            // The same @SID filters both halves of the UNION ALL.
            p.Add("@SID", queryParams.SID);
            p.Add("@BID", queryParams.BID);
            // UNION ALL aligns columns by position, so PreARTotal lands in YsTotal and PreAPTotal
            // in YfTotal. Rows attach to every leaf unit whose TypeId is a prefix of theirs:
            // B.TypeId '0001' matches M rows '0001' and '00010002'. A stored credit of '-1' counts
            // as 0. fhje = credit + ystotal - artotal - yftotal + aptotal; credit 1000, ys 200, ar
            // 500, yf 100, ap 50 gives 650. ljwfh sums TaxTotal minus ReachTaxTotal over
            // non-stopped type 300 orders.
            string sql = @"
                SELECT B.BID
                    , B.UserCode
                    , B.FullName
                    , ISNULL(M.ARLimit, 0) AS ArLimit
                    , ISNULL(M.Artotal, 0) AS Artotal
                    , ISNULL(M.ystotal, 0) AS ystotal
                    , ISNULL(M.Aptotal, 0) AS aptotal
                    , ISNULL(M.yftotal, 0) AS yftotal
                    , ISNULL(M.fhje, 0) AS fhje
                    , ISNULL(A.ljwfh, 0) AS ljwfh
                FROM dbo.Bas_BType B
                LEFT JOIN(
                        SELECT B.BID
                            , M.SID
                            , SUM(ISNULL(M.ARTotal, 0)) AS artotal
                            , SUM(ISNULL(M.YsTotal, 0)) AS ystotal
                            , SUM(ISNULL(M.APTotal, 0)) AS aptotal
                            , SUM(ISNULL(M.YfTotal, 0)) AS yftotal
                            , SUM(ISNULL(M.Credit, 0)) AS ARLimit
                            , SUM(ISNULL(M.Credit, 0)) + SUM(ISNULL(M.YsTotal, 0)) - SUM(ISNULL(M.ARTotal, 0)) - SUM(ISNULL(M.YfTotal, 0)) + SUM(ISNULL(M.APTotal, 0)) AS fhje
                        FROM dbo.Bas_BType B
                        LEFT JOIN(
                            SELECT bbc.BID
                                , b.typeId
                                , bbc.SID
                                , CASE bbc.Credit WHEN '-1' THEN '0' ELSE bbc.Credit END  AS Credit
                                , 0 AS ArTotal
                                , 0 AS ApTotal
                                , 0 AS YsTotal
                                , 0 AS YfTotal
                            FROM dbo.Bas_Btype_Credit bbc
                            INNER JOIN dbo.Bas_BType b ON bbc.BID = b.BID
                            WHERE bbc.SID = @SID

                            UNION ALL

                            SELECT mba.BID
                                , b.typeId
                                , mba.SID
                                , 0 AS Credit
                                , mba.ARTotal
                                , mba.APTotal
                                , mba.PreARTotal
                                , mba.PreAPTotal
                            FROM dbo.Main_BType_ARAPTotal mba
                            INNER JOIN dbo.Bas_BType b ON mba.BID = b.BID
                            WHERE mba.SID = @SID
                            ) M ON LEFT(M.TypeId, LEN(B.TypeId)) = B.TypeId
                        WHERE B.deleted = 0 AND B.sonnum = 0
                        GROUP BY B.BID, M.SID
                    ) M ON B.BID = M.BID
                LEFT JOIN(
                    SELECT bi.BID
                        , (SUM(ISNULL(TaxTotal, 0)) - SUM(ISNULL(ReachTaxTotal, 0))) AS ljwfh
                    FROM dbo.Bill_OrderBill O
                    INNER JOIN dbo.Bill_OrderIndex BI ON O.billNumberID = BI.BillNumberId
                    WHERE O.IsStop <> 1 AND BI.BillType IN(300) AND BI.BID = @BID
                    GROUP BY bi.BID
                    ) A ON A.BID = B.BID
                    WHERE B.BID = @BID";
            // A new context is used per query and disposed once the table is returned.
            using (var db = DbContextFactory.Create())
            {
                // Runs as plain SQL text with the two parameters, unlike the log provider's stored
                // procedure.
                return db.QueryDataTable(sql, p);
            }
        }

        /// <summary>
        /// Replaces the stored parameters so later queries use the new SID and BID.
        /// </summary>
        public override void SetQueryParams(BTypeArLimitPageParam queryParams)
        {
            this.queryParams = queryParams;
        }
    }

    /// <summary>
    /// 条码数据比对
    /// </summary>
    public class EntryCodeContrast : ParamsPagerController<ThisParam>
    {
        /// <summary>
        /// Sets qtytitle to one label for SALE_VCHTYPE and another for BUY_VCHTYPE; any other bill
        /// type leaves it as an empty string.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            string title = string.Empty;
            // The two checks are independent ifs, so at most one matches, since a bill type value
            // equals only one constant.
            if (this.pageParams.billType == (int)BillType.SALE_VCHTYPE)
            {
                title = "销售";
            }
            if (this.pageParams.billType == (int)BillType.BUY_VCHTYPE)
            {
                title = "采购";
            }
            this.Context["qtytitle"] = title;
        }
    }

    [Serializable]
    public class ThisParam : PageBaseParams
    {
        /// <summary>
        /// Compared against the integer values of the BillType enum members.
        /// </summary>
        public int billType { get; set; }
    }
}
