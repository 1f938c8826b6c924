/*
 * Serves a stored image or attachment as the raw HTTP response body, chosen by the style query
 * parameter. Initialize reads the query string and picks a tenant database through getDBName,
 * which uses the session account or else GetDBID's accountid parameter. It then runs one branch of
 * lookups, which leaves at most one DataRow: column 0 holds the bytes and the type column holds a
 * MIME type. Most picture styles take two queries: the first finds a PicID and the name of the
 * table holding its bytes, and the second reads pic from that table. GIFs are re-encoded as PNG,
 * other types are copied as stored, and an embedded not-found PNG is written when no typed row is
 * found.
 */
using System;
using System.Text.RegularExpressions;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using System.Data;
using System.IO;
using System.Drawing;
using TelriDor.Versions;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.Base.Common
{
    /// <summary>
    /// Derives from BinaryContent, whose Request, Response and End members are used here to send
    /// bytes rather than markup.
    /// </summary>
    public class BaseImage : BinaryContent
    {
        /// <summary>
        /// The whole request is handled in this method: the response is written and End is called
        /// before it returns.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // QueryString的参数
            string ptypeid = Request.QueryString["ptypeid"];
            string style = Request.QueryString["style"];
            string eid = Request.QueryString["eid"];
            string orderid = Request.QueryString["orderid"];
            string bid = Request.QueryString["bid"];
            string pid = Request.QueryString["pid"];
            string brandid = Request.QueryString["brandid"];
            string id = Request.QueryString["_id"];
            string picid = Request.QueryString["picid"];
            string pqid = Request.QueryString["pqid"];
            string tablename = Request.QueryString["pictablename"];
            // A missing or non-numeric orderid leaves order at 0, and the insurancebill and posadv
            // branches use that 0 as is.
            int order;
            int.TryParse(orderid, out order);

            // This local wraps the inherited response and shadows it, so every write below goes
            // through the wrapper.
            var Response = new System.Web.HttpResponse(this.Response);

            // An empty string comes back when no account id above 0 is found.
            var connectDBName = getDBName(Request);
     
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").CreateDbContext(connectDBName))
            {
                // get is the final row: column 0 must be the byte array and a column named type
                // the MIME type; pid_picture holds PicID and TableName from the first query of the
                // two-step styles.
                DataRow get = null;
                DataRow pid_picture = null;

                // 产品库产品图片连接
                if (style != "nopic") // 展示无图片 图片
                {
                    // The product's link row gives the PicID and the table name; the optional _id
                    // parameter narrows the match to one link row, otherwise TOP 1 takes whichever
                    // row the database returns first.
                    if (style == "ptype")
                    {
                        var sql = @"SELECT TOP 1 A.PicID,C.TableName FROM Bas_PType_Picture A
                                                    INNER JOIN Bas_Picture B on A.PicID = B.PicID
                                                    INNER JOIN Bas_PictureTable C ON C.TableId = B.TableID WHERE PID = @pid";

                        if (id != null)
                        {
                            sql = sql + " AND _ID=@id";
                        }
                        // Both pid and id are passed even when the SQL has no @id clause.
                        pid_picture = dbcontext.ExecuteFirstRowSQL(sql, new { pid, id });

                        // The table name read from Bas_PictureTable is concatenated into the SQL
                        // because a table cannot be a parameter; a null pid_picture leaves get
                        // null, which leads to the not-found image.
                        if (pid_picture != null)
                            get = dbcontext.ExecuteFirstRowSQL("select top 1  pic,b.ImgType AS type  from " + pid_picture["TableName"] + " d inner join Bas_Picture b on d.picid=b.picid where d.picid=@picid", new { picid = pid_picture["PicID"].ToString() });
                    }

                    else if (style == "btype")
                    {
                        // Same two-step lookup as ptype, keyed by bid in Bas_BType_Picture.
                        var sql = @"SELECT TOP 1 A.PicID,C.TableName FROM Bas_BType_Picture A
                                                    INNER JOIN Bas_Picture B on A.PicID = B.PicID
                                                    INNER JOIN Bas_PictureTable C ON C.TableId = B.TableID WHERE BID = @bid";

                        if (id != null)
                        {
                            sql = sql + " AND _ID=@id";
                        }
                        pid_picture = dbcontext.ExecuteFirstRowSQL(sql, new { bid, id });

                        if (pid_picture != null)
                            get = dbcontext.ExecuteFirstRowSQL("select top 1  pic,b.ImgType AS type  from " + pid_picture["TableName"] + " d inner join Bas_Picture b on d.picid=b.picid where d.picid=@picid", new { picid = pid_picture["PicID"].ToString() });

                    }
                    else if (style == "etype")
                    {
                        // Here the first row is indexed without a null test: when nothing matches,
                        // the indexing throws, the empty catch discards the error, and get stays
                        // null.
                        try
                        {
                            var sql = @"SELECT TOP 1 A.PicID,C.TableName FROM Bas_EType_Picture A
                                                    INNER JOIN Bas_Picture B on A.PicID = B.PicID
                                                    INNER JOIN Bas_PictureTable C ON C.TableId = B.TableID WHERE EID = @eid";
                            if (id != null)
                            {
                                sql = sql + " AND _ID=@id";
                            }
                            pid_picture = dbcontext.ExecuteFirstRowSQL(sql, new { eid, id });

                            get = dbcontext.ExecuteFirstRowSQL("select top 1  pic,b.ImgType AS type  from " + pid_picture["TableName"] + " d inner join Bas_Picture b on d.picid=b.picid where d.picid=@picid", new { picid = pid_picture["PicID"].ToString() });
                        }
                        catch
                        {
                        }
                    }
                    else if (style == "qcitem")
                    {
                        try
                        {
                            // Same guarded two-step lookup, keyed by pqid in Bas_PQ_Picture.
                            var sql = @"SELECT TOP 1 A.PicID,C.TableName FROM Bas_PQ_Picture A
                                                    INNER JOIN Bas_Picture B on A.PicID = B.PicID
                                                    INNER JOIN Bas_PictureTable C ON C.TableId = B.TableID WHERE PQID = @pqid";
                            if (id != null)
                            {
                                sql = sql + " AND _ID=@id";
                            }
                            pid_picture = dbcontext.ExecuteFirstRowSQL(sql, new { pqid, id });

                            get = dbcontext.ExecuteFirstRowSQL("select top 1  pic,b.ImgType AS type  from " + pid_picture["TableName"] + " d inner join Bas_Picture b on d.picid=b.picid where d.picid=@picid", new { picid = pid_picture["PicID"].ToString() });
                        }
                        catch
                        {
                        }
                    }
                    else if (style == "brandtype")
                    {
                        try
                        {
                            // Same guarded two-step lookup, keyed by brandid in
                            // Bas_Brand_RelativePicture.
                            var sql = @"SELECT TOP 1 A.PicID,C.TableName FROM Bas_Brand_RelativePicture A
                                                    INNER JOIN Bas_Picture B on A.PicID = B.PicID
                                                    INNER JOIN Bas_PictureTable C ON C.TableId = B.TableID WHERE BrandID = @brandid";
                            if (id != null)
                            {
                                sql = sql + " AND _ID=@id";
                            }
                            pid_picture = dbcontext.ExecuteFirstRowSQL(sql, new { brandid, id });

                            get = dbcontext.ExecuteFirstRowSQL("select top 1  pic,b.ImgType AS type  from " + pid_picture["TableName"] + " d inner join Bas_Picture b on d.picid=b.picid where d.picid=@picid", new { picid = pid_picture["PicID"].ToString() });
                        }
                        catch
                        {
                        }
                    }
                    else if (style == "CompanyImage")
                    {
                        try
                        {
                            // Takes the first row of CompanyImage with no filter; any database
                            // error leaves get null.
                            get = dbcontext.ExecuteFirstRowSQL("select pic,type from CompanyImage");
                        }
                        catch
                        {
                        }
                    }
                    else if (style == "insurancebill")
                    {
                        // The integer parsed from orderid serves as the attachment ID in
                        // Bill_AttachFiles.
                        get = insurancebill_DisplayImage(order, dbcontext);
                    }
                    else if (style == "khlogo")
                    {
                        // Reads the logo from the system database for the running product tag, and
                        // only rows with a non-empty logoimg qualify; the columns are aliased to
                        // pic and type so the output code treats the logo like any image.
                        get = dbcontext.ExecuteFirstRowSQL("select logoimg as pic,logotype as type from [SysDataDB].dbo.RWXsysadmin where DATALENGTH(logoimg)>0 and version='" + VersionInfo.ProductTag.ToString() + "'");
                    }

                    else if (style == "posadv")
                    {

                        // ptypeid is reused as the POS id, and order, 0 when orderid was missing,
                        // selects the advertisement picture.
                        get = dbcontext.ExecuteFirstRowSQL("select top 1 pic,imgtype AS type from Pos_AdvertisementPic where posid=@ptypeid and orderid = " + order + "", new { ptypeid });

                    }
                    else if (style == "picture")
                    {
                        // The table name comes straight from the query string, so it is used only
                        // if it consists of word characters, dots and square brackets;
                        // dbo.[PicTable] passes, while a name with a space or quote leaves get
                        // null.
                        if (tablename != null && Regex.IsMatch(tablename, @"^[\w\.\[\]]+$"))
                        {
                            get = dbcontext.ExecuteFirstRowSQL("select top 1 pic,b.ImgType AS type  from " + tablename + " d inner join Bas_Picture b on d.picid=b.picid where d.picid=@picid", new { picid });
                        }
                    }
                    else if (style == "attachfile")
                    {
                        // Aliasing data to pic keeps the bytes in column 0; storagetype decides
                        // whether those bytes come from the row or from a file.
                        get = dbcontext.ExecuteFirstRowSQL("select top 1 data as pic,filetype AS type,filepath,storagetype from Bill_AttachFiles where ID=@pid", new { pid });
                        // With storagetype 1, filepath is combined with the mapped application
                        // root and the whole file replaces column 0, so the shared output code
                        // needs no separate case.
                        if (get != null && get["storagetype"].ToString() == "1")
                        {
                            string path = get["filepath"].ToString();
                            FileStream sr = System.IO.File.OpenRead(Path.Combine(System.Web.HttpContext.Current.Server.MapPath(Galbenia.Web.Common.WebUtils.AppRootPath), path));
                            byte[] buffer = new byte[sr.Length];
                            sr.Read(buffer, 0, (int)sr.Length);
                            get[0] = buffer;
                            sr.Close();
                        }
                    }
                    else if (style == "attachfilebas")
                    {
                        // Same as attachfile, but it reads Bas_AttachFiles.
                        get = dbcontext.ExecuteFirstRowSQL("select top 1 data as pic,filetype AS type,filepath,storagetype from Bas_AttachFiles where ID=@pid", new { pid });
                        if (get != null && get["storagetype"].ToString() == "1")
                        {
                            string path = get["filepath"].ToString();
                            FileStream sr = System.IO.File.OpenRead(Path.Combine(System.Web.HttpContext.Current.Server.MapPath(Galbenia.Web.Common.WebUtils.AppRootPath), path));
                            byte[] buffer = new byte[sr.Length];
                            sr.Read(buffer, 0, (int)sr.Length);
                            get[0] = buffer;
                            sr.Close();
                        }
                    }
                    else
                    {
                        // Any other or missing style falls back to oa_product, with ptypeid used
                        // as the product ID.
                        get = dbcontext.ExecuteFirstRowSQL("select top 1 ImageFile as pic,FileType as type from oa_product where ID=@ptypeid", new { ptypeid });
                    }
                }

            // A row is used only when its type is non-empty; a DBNull type converts to an empty
            // string and is rejected too, so a null row, an unmatched lookup or style=nopic all
            // end in the not-found image.
            if (get != null && get["type"] != null && get["type"].ToString() != "")
                {
                    // Every query above puts the bytes in the first column, which is why the cast
                    // reads index 0.
                    byte[] buff = (byte[])get[0];
                    if (get["type"] != null)
                    {
                        if (get["type"].ToString() == "image/gif")
                        {
                            // GIF data is decoded with System.Drawing and saved as PNG; this path
                            // sets no ContentType.
                            Image.FromStream(new MemoryStream(buff)).Save(Response.OutputStream, System.Drawing.Imaging.ImageFormat.Png);
                        }
                        else if (get["type"] != null && String.Compare(get["type"].ToString(), "image/PNG", true) == 0)
                        {
                           
                         Response.OutputStream.Write(buff, 0, buff.Length);
                        

                            Response.ContentType = "image/PNG";
                        }
                        else
                        {
                          
                                Response.OutputStream.Write(buff, 0, buff.Length);
                          

                            // Other types are sent as stored with surrounding whitespace trimmed,
                            // so " image/jpeg " becomes image/jpeg.
                            Response.ContentType = get["type"].ToString().Trim();
                        }
                    }
                    else
                    {
                        Response.OutputStream.Write(buff, 0, buff.Length);
                    }
                }
                else
                {
                    byte[] buff;
                    // The fallback picture is an embedded manifest resource in this assembly, read
                    // whole into memory; no content type is set for it.
                    using (Stream stream = System.Reflection.Assembly.GetAssembly(typeof(BaseImage)).GetManifestResourceStream("TelriDor.Web.BasicConfigModules.images.notfound.png"))
                    {
                        int l = (int)(stream.Length);

                        buff = new byte[l];
                        stream.Read(buff, 0, l);
                    }
                  Response.OutputStream.Write(buff, 0, buff.Length);
                }
         }
            // End runs after the database context has been disposed and after either the found
            // image or the fallback has been written.
            End();


        }



        /// <summary>
        /// The integer ID is formatted into the SQL as a quoted literal, so 42 becomes ID='42'.
        /// </summary>
        private DataRow insurancebill_DisplayImage(int orderid, IDbContext db)
        {
            return db.ExecuteFirstRowSQL("select top 1 Data as pic,FileType as type from Bill_AttachFiles where ID='" + orderid + "'");
        }
        /// <summary>
        /// Reads accountid from the query string as a tenant id; a missing request, missing query
        /// string, missing or unparsable value, or any exception gives 0.
        /// </summary>
        private Int64 GetDBID()
        {
            try
            {
                if (base.Request == null)
                {
                    return 0;
                }
                if (base.Request.QueryString == null)
                {
                    return 0;
                }
                Int64 inttenantID = 0;
                if (Int64.TryParse((base.Request.QueryString["accountid"] ?? "").ToString(), out inttenantID))
                {
                    return inttenantID;
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Zero or negative ids from either source give an empty string; otherwise the id is turned
        /// into a tenant connection value through the same factory that opens the context.
        /// </summary>
        private string getDBName(System.Web.HttpRequest Request)
        {
            // 已登录的取当前账套的图片，未登录的才用链接的 accountid
            Int64 accountid = SessionManager.AccountId() > 0 ? SessionManager.AccountId() : GetDBID();
            if (accountid <= 0)
            {
                return string.Empty;
            }

            return IocInstance.Resolve<IDbContextFactory>("").GetTeantConnectionString(accountid, 0);
        }

    }
}
