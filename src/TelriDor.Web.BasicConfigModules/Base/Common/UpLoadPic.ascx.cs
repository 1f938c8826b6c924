/*
 * Builds the settings for an image upload form and saves an uploaded picture into a database table
 * chosen by the upload style. Initialize copies the page parameters into an object the form reads
 * and uses GetSaveMeth to name the WebMethod the client should call; that method then receives a
 * FileInfo holding the posted file and the owner ids. Each save method fills its result object
 * first, then checks the size with CheckFileSize and the extension. It reads the whole input
 * stream into a byte array and runs parameterized SQL through a context created from the IoC
 * factory. The product, employee and business-partner methods also mark the owner's lowest-_ID
 * picture as default when none is, set the owner's WithPic flag, and return the newest picture id.
 */
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using JalviTec.ORM;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.Common
{
    /// <summary>
    /// 图片上传页面
    /// </summary>
    [Galbenia.Web.Script.NeedLogin]
    public class UpLoadPic : Galbenia.Web.Script.Page
    {
        /// <summary>
        /// Fills the page Context with the save method name, the image-name flag, the form object
        /// and the size limit, all taken from pageParams after the base initialization has run.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // GetValue falls back to "" when the key is absent, so ptypeid is never null here.
            var ptypeid = pageParams.GetValue<string>("ptypeid", "").ToString();
            // eid and bid use ContainsKey checks, so a missing key becomes "" rather than going
            // through the indexer.
            var eid = pageParams.ContainsKey("eid") ? pageParams["eid"].ToString() : "";//职员ID
            var bid = pageParams.ContainsKey("bid") ? pageParams["bid"].ToString() : "";//往来ID

            // Only a method name string is stored here; the client uses it to choose which of the
            // WebMethods below receives the upload.
            this.Context["doSave"] = GetSaveMeth(pageParams);
            this.Context["showimgname"] = this.ShowImageName;
            var obj = new Galbenia.Web.Script.HashObject();
            // style is read with the indexer and no ContainsKey check, unlike eid and bid;
            // GetSaveMeth and ShowImageName read the same key.
            obj["style"] = pageParams["style"].ToString();
            obj["ptypeid"] = ptypeid;
            obj["eid"] = eid;
            obj["bid"] = bid;
            // pid is -1 when absent; SaveData treats a pid of "-1" as having no owner id and files
            // the picture under imgrandom instead.
            obj["pid"] = pageParams.GetValue<int>("pid", -1);
            obj["imgusername"] = "默认图片";
            // The random value comes back from the client as imgrandom, which the save methods
            // substitute for a missing owner id and the insurance upload stores as the bill guid.
            obj["imgrandom"] = pageParams["random"];
            obj["billtype"] = pageParams.ContainsKey("billtype") ? pageParams["billtype"] : "";
            obj["billnumberid"] = pageParams.ContainsKey("billnumberid") ? pageParams["billnumberid"] : "";
            // When no image list is passed, the form gets an empty HashObject rather than null.
            obj["imagelist0"] = pageParams.ContainsKey("imagelist0") ? pageParams["imagelist0"] : new Galbenia.Web.Script.HashObject();
            this.Context["obj"] = obj;
            // The same megabyte limit that CheckFileSize enforces on the server, handed to the
            // form.
            this.Context["fileuplimit"] = Core.Config.AppConfig.Current.MaxResponseFileMB;
        }

        /// <summary>
        /// Maps the style to a save method name; a style not in the table, such as "banner", makes
        /// TryGetValue leave saveMeth null, so "SaveImg" is returned.
        /// </summary>
        private object GetSaveMeth(IHashObject pageParams)
        {
            // The keys use the Dictionary default comparer and are case-sensitive, so "Ptype" does
            // not match "ptype" and falls back to SaveImg.
            var methList = new Dictionary<string, string>
            {
                {"ptype","SaveData" },
                {"etype","SaveEtypePic" },
                {"CompanyImage","SaveCompanyPic" },
                {"insurancebill","SaveInsuranceBill" },
                {"btype","SaveBtypePic" },
            };
            string saveMeth;
            methList.TryGetValue(pageParams.GetValue<string>("style"), out saveMeth);
            return saveMeth ?? "SaveImg";
        }

        /// <summary>
        /// The list passed to CheckExists names the same five styles that GetSaveMeth maps, so a
        /// new style added to one should be added to the other.
        /// </summary>
        private bool ShowImageName
        {
            get
            {
                return TelriDor.Web.BaseModules.Utils.ApplicationUtil.CheckExists(pageParams["style"].ToString(), "ptype,etype,CompanyImage,insurancebill,btype");
            }
        }

        //文件大小限定
        private void CheckFileSize(int size)
        {

            // A zero ContentLength is rejected before the extension check or any database work.
            if (size == 0)
            {
                throw new Exception("上传的文件不存在或没有内容");
            }
            var maxSize = Core.Config.AppConfig.Current.MaxResponseFileMB;
            // The megabyte limit is converted to bytes; with a limit of 2 the bound is 1024*1024*2
            // = 2,097,152, so a file of that size passes and one byte more throws.
            // Convert.ToDecimal also lets a limit of 0.5 give 524,288.
            if (size > 1024 * 1024 * Convert.ToDecimal(maxSize))
            {
                throw new Exception(string.Format("上传文件大小不能超过{0}M字节！", maxSize));
            }
        }

        #region 上传网络保险单

        /// <summary>
        /// 上传保险单附件
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Galbenia.Web.Script.HashObject SaveInsuranceBill(FileInfo fileInfo)
        {
            // Every success field is set before the checks and the insert, so a failure shows up
            // as an exception instead of a changed msg or re.
            var output = new Galbenia.Web.Script.HashObject();
            output["msg"] = "附件上传成功！";
            output["re"] = 0;
            // The insurance upload has no product, so a fixed ptypeid of "00000" is returned.
            output["ptypeid"] = "00000";
            output["style"] = fileInfo.style;
            var fileImg = fileInfo.fileImg;
            var size = fileImg.ContentLength;
            CheckFileSize(size);
            //检查附件类型
            var extensionName = System.IO.Path.GetExtension(fileImg.FileName).ToUpper();
            if (extensionName != ".PNG" && extensionName != ".JPG")
            {
                TelriDor.Web.BaseModules.Utils.ApplicationUtil.CheckError(true, "请上传png或者JPG格式的图片！");
            }
            // Every extension other than ".PNG" is recorded as image/pjpeg.
            var filltype = extensionName == ".PNG" ? "image/PNG" : "image/pjpeg";

            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var sqlparam = new TelriDor.DbConnection.SqlDbParameters();
                try
                {
                    var length = 0;
                    byte[] filedata;
                    // The whole upload is held in memory; the stream length is cast to int and
                    // used both as the array size and as the read count.
                    using (var stream = fileImg.InputStream)
                    {
                        length = (int)stream.Length;
                        filedata = new byte[length];
                        stream.Read(filedata, 0, length);
                    }

                    DateTime attachdate = System.DateTime.Now;//定义日期时间类型变量
                    sqlparam.Add("@billnumberid", fileInfo.billnumberid);
                    // The stored name is a new GUID with dashes turned into underscores plus the
                    // upper-cased extension, so the client's file name is not kept in this table.
                    sqlparam.Add("@fillname", System.Guid.NewGuid().ToString().Replace("-", "_") + extensionName);
                    sqlparam.Add("@filltype", filltype);
                    sqlparam.Add("@size", size);
                    sqlparam.Add("@comment", fileInfo.imgusername);
                    // The uploader comes from the session, not from FileInfo.
                    sqlparam.Add("@etypeid", SessionManager.EID);
                    sqlparam.Add("@attachdate", attachdate);
                    sqlparam.Add("@Data", filedata);
                    sqlparam.Add("@billindextype", 0);
                    // imgrandom links the attachment to its bill through billGuid.
                    sqlparam.Add("@billguid", fileInfo.imgrandom);
                    sqlparam.Add("@billtype", fileInfo.billtype);

                    // The transaction covers only the single insert; the output message is set
                    // before it and is returned only when the commit runs, while a failure is
                    // rolled back and passed on.
                    var tran = dbContext.BeginTransaction();

                    var sql = @"
                                            INSERT INTO [Bill_AttachFiles]([BillNumberId],[FileName],[FileType],[Size],[Comment],[EID],
                                                                           [AttachDate],[Data],[BillIndexType],[billGuid],[BillType])
                                             Values(@billnumberid,@fillname,@filltype,@size,@comment,@etypeid,@attachdate,@Data,@billindextype,@billguid,@billtype)


                             ";
                    dbContext.Execute(sql, sqlparam, tran);

                    dbContext.Commit();
                }
                catch
                {
                    dbContext.Rollback();
                    throw;
                }
            }
            return output;

        }

        #endregion

        /// <summary>
        /// 上传产品图片文件
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Galbenia.Web.Script.HashObject SaveImg(FileInfo fileInfo)
        {
            // Overwrites the image columns of the OA_Product row whose ID equals ptypeid instead
            // of adding a picture row.
            var output = new Galbenia.Web.Script.HashObject();
            output["msg"] = "产品图片发布成功！";
            output["re"] = 0;
            output["ptypeid"] = fileInfo.ptypeid;
            output["style"] = fileInfo.style;
            //保存产品主图
            var fileImg = fileInfo.fileImg;
            var size = fileImg.ContentLength;
            CheckFileSize(size);
            //检查附件类型
            var extensionName = System.IO.Path.GetExtension(fileImg.FileName).ToUpper();
            if (extensionName != ".PNG" && extensionName != ".JPG")
            {
                TelriDor.Web.BaseModules.Utils.ApplicationUtil.CheckError(true, "请上传png或者jpg格式的图片！");
            }
            var filltype = extensionName == ".PNG" ? "image/PNG" : "image/pjpeg";
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var sqlparam = new TelriDor.DbConnection.SqlDbParameters();
                var length = 0;
                byte[] filedata;
                using (var stream = fileImg.InputStream)
                {
                    length = (int)stream.Length;
                    filedata = new byte[length];
                    stream.Read(filedata, 0, length);
                }
                // The names here have no "@" while the SQL uses @pic and the others; the statement
                // relies on SqlDbParameters matching them.
                sqlparam.Add("pic", filedata);
                sqlparam.Add("length", length);
                sqlparam.Add("filename", fileImg.FileName);
                sqlparam.Add("type", filltype);
                sqlparam.Add("ptypeid", fileInfo.ptypeid);
                // The operator id comes from UserInfoSetting.UserTypeID, not from the session EID
                // that the insurance upload uses.
                sqlparam.Add("eid", Config.UserInfoSetting.UserTypeID);
                // If no OA_Product row has that ID, the update changes nothing and the success
                // message is still returned.
                dbContext.Execute("Update OA_Product set ImageFile = @pic , FileType = @type, FileName = @filename, FileLength = @length, ETypeID_OpeatorID = @eid  where ID = @ptypeid", sqlparam);

            }
            return output;
        }
        /// <summary>
        /// 产品栏目图片
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Galbenia.Web.Script.HashObject SaveData(FileInfo fileInfo)
        {
            // Stores a product picture as a new Bas_PType_Picture row, then updates the default
            // flag, WithPic and the cache, in that order.
            var output = new Galbenia.Web.Script.HashObject();
            output["re"] = 0;
            output["id"] = "0";
            output["msg"] = "产品图片发布成功！";
            output["style"] = fileInfo.style;
            //保存产品主图
            var fileImg = fileInfo.fileImg;
            var size = fileImg.ContentLength;
            CheckFileSize(size);
            //检查附件类型
            var extensionName = System.IO.Path.GetExtension(fileImg.FileName).ToUpper();
            // Unlike the insurance, SaveImg and company uploads, this method also accepts GIF.
            if (extensionName != ".PNG" && extensionName != ".JPG" && extensionName != ".GIF")
            {
                TelriDor.Web.BaseModules.Utils.ApplicationUtil.CheckError(true, "请上传PNG或者JPG或者GIF格式的图片！");
            }
            // Maps the upper-cased extension to a MIME type: ".PNG" gives image/PNG, ".JPG" gives
            // image/pjpeg, and anything else gives image/GIF.
            var filltype = "";
            if (extensionName == ".PNG")
            {
                filltype = "image/PNG";
            }
            else if (extensionName == ".JPG")
            {
                filltype = "image/pjpeg";
            }
            else
            {
                filltype = "image/GIF";
            }

            // ImgURL gets a GUID-based name, so two uploads of the same file make two distinct
            // rows.
            var fileName = System.Guid.NewGuid().ToString().Replace("-", "_") + extensionName;
            var filePath = "";
            // Only the exact string "-1" is replaced; the pictures are then grouped under the
            // imgrandom value, which is also what is returned as id.
            if (fileInfo.pid == "-1")
            {
                fileInfo.pid = fileInfo.imgrandom;
            }
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var sqlparam = new TelriDor.DbConnection.SqlDbParameters();
                //上传状态下是直接传上来的 ，如果是预上传，那么需要将涂层删除
                if (System.IO.File.Exists(filePath))
                {
                    sqlparam.Add("pid", fileInfo.pid);
                    sqlparam.Add("imgurl", fileName);

                    dbContext.Execute("DELETE dbo.Bas_PType_Picture WHERE PID=@pid AND ImgURL=@imgurl", sqlparam);
                }

                var length = 0;
                byte[] filedata;
                using (var stream = fileImg.InputStream)
                {
                    length = (int)stream.Length;
                    filedata = new byte[length];
                    stream.Read(filedata, 0, length);
                }
                sqlparam.Add("pid", fileInfo.pid);
                sqlparam.Add("name", fileInfo.imgusername);
                sqlparam.Add("imgurl", fileName);
                sqlparam.Add("pic", filedata);
                sqlparam.Add("length", length);
                sqlparam.Add("filename", fileImg.FileName);
                sqlparam.Add("type", filltype);

                dbContext.Execute("INSERT dbo.[Bas_PType_Picture] (PID,[Name],ImgURL,pic,length,filename,type) VALUES (@pid,@name,@imgurl,@pic,@length,@filename,@type)", sqlparam);
                // The count reuses the same parameter set as the insert, so @PID resolves to the
                // pid added above.
                var sql = "SELECT COUNT(*) FROM Bas_PType_Picture WHERE PID=@PID AND  IsDefault=1 ";
                // When the owner has no default picture, the one with the lowest _ID becomes
                // default; after a first upload that is the new row, and later uploads leave the
                // existing default alone.
                if (dbContext.ExecuteScalar<int>(sql, sqlparam) == 0)
                {
                    dbContext.Execute("UPDATE Bas_PType_Picture SET IsDefault=1 WHERE _ID IN( SELECT  TOP 1 _ID FROM Bas_PType_Picture WHERE PID = @PID ORDER BY _ID)", sqlparam);
                }

                dbContext.Execute("UPDATE dbo.Bas_PType SET WithPic=1 WHERE PID=@pid", sqlparam);
                // The highest _ID for the pid is taken as the new row, which holds as long as no
                // other insert for that pid runs between the two statements.
                var newrow = dbContext.SelectFirstRow("SELECT TOP 1 _ID FROM dbo.Bas_PType_Picture WHERE PID=@pid ORDER BY _ID DESC ", sqlparam);
                output["imgID"] = newrow["_id"];
            }
            // Returns the pid after any substitution, so a caller that sent "-1" gets the
            // imgrandom value back.
            output["id"] = fileInfo.pid;
            //设置缓存
            TelriDor.Web.Config.BaseInfoCache.BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", fileInfo.pid);
            return output;
        }
        /// <summary>
        /// 职员照片
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Galbenia.Web.Script.HashObject SaveEtypePic(FileInfo fileInfo)
        {
            // Stores an employee photo in Bas_EType_Picture with the same steps as SaveData, then
            // sets WithPic on Bas_Employee.
            var output = new Galbenia.Web.Script.HashObject();
            output["re"] = 0;
            output["id"] = "0";
            output["msg"] = "职员照片发布成功！";
            output["style"] = fileInfo.style;
            var fileImg = fileInfo.fileImg;
            var size = fileImg.ContentLength;
            CheckFileSize(size);
            //检查附件类型
            var extensionName = System.IO.Path.GetExtension(fileImg.FileName).ToUpper();
            if (extensionName != ".PNG" && extensionName != ".JPG" && extensionName != ".GIF")
            {
                TelriDor.Web.BaseModules.Utils.ApplicationUtil.CheckError(true, "请上传PNG或者JPG或者GIF格式的图片！");
            }
            var filltype = "";
            if (extensionName == ".PNG")
            {
                filltype = "image/PNG";
            }
            else if (extensionName == ".JPG")
            {
                filltype = "image/pjpeg";
            }
            else
            {
                filltype = "image/GIF";
            }

            var fileName = System.Guid.NewGuid().ToString().Replace("-", "_") + extensionName;
            // As with pid, only "-1" is replaced by imgrandom; the value returned as id is the one
            // actually written.
            if (fileInfo.eid == "-1")
            {
                fileInfo.eid = fileInfo.imgrandom;
            }
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var sqlparam = new TelriDor.DbConnection.SqlDbParameters();
                var length = 0;
                byte[] filedata;

                using (var stream = fileImg.InputStream)
                {
                    length = (int)stream.Length;
                    filedata = new byte[length];
                    stream.Read(filedata, 0, length);
                }

                sqlparam.Add("EID", fileInfo.eid);
                sqlparam.Add("name", fileInfo.imgusername);
                sqlparam.Add("imgurl", fileName);
                sqlparam.Add("pic", filedata);
                sqlparam.Add("length", length);
                sqlparam.Add("filename", fileImg.FileName);
                sqlparam.Add("type", filltype);
                dbContext.Execute("INSERT dbo.[Bas_EType_Picture] (EID,[Name],ImgURL,pic,length,filename,type) VALUES (@EID,@name,@imgurl,@pic,@length,@filename,@type)", sqlparam);
                // The insert uses @EID while the queries after it use @eid; a fresh parameter set
                // holding only @eid is used after the insert so each name is declared once.
                sqlparam = new TelriDor.DbConnection.SqlDbParameters();
                sqlparam.Add("eid", fileInfo.eid);
                // If the employee already has a default photo, the count is non-zero and the
                // update below is skipped.
                var sql = "SELECT COUNT(*) FROM Bas_EType_Picture WHERE EID=@eid AND  IsDefault=1 ";
                if (dbContext.ExecuteScalar<int>(sql, sqlparam) == 0)
                {
                    dbContext.Execute("UPDATE Bas_EType_Picture SET IsDefault=1 WHERE _ID IN( SELECT  TOP 1 _ID FROM Bas_EType_Picture WHERE EID = @eid ORDER BY _ID)", sqlparam);
                }
                dbContext.Execute("UPDATE Bas_Employee SET WithPic=1 WHERE EID=@eid", sqlparam);
                // The newest _ID for the employee is read back as imgID after the flag updates.
                var newrow = dbContext.SelectFirstRow("SELECT TOP 1 _ID FROM dbo.Bas_EType_Picture WHERE EID=@eid ORDER BY _ID DESC ", sqlparam);
                output["imgID"] = newrow["_id"];
            }
            output["id"] = fileInfo.eid;
            return output;
        }
        /// <summary>
        /// 公司图片
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Galbenia.Web.Script.HashObject SaveCompanyPic(FileInfo fileInfo)
        {
            // Inserts a new CompanyImage row with a fixed name on each call; nothing here removes
            // earlier rows.
            var output = new Galbenia.Web.Script.HashObject();
            output["re"] = 0;
            output["msg"] = "公司图片发布成功！";
            output["style"] = fileInfo.style;
            var fileImg = fileInfo.fileImg;
            var size = fileImg.ContentLength;
            this.CheckFileSize(size);
            //检查附件类型
            var extensionName = System.IO.Path.GetExtension(fileImg.FileName).ToUpper();
            // Only PNG and JPG are accepted for the company image, matching the insurance upload
            // rather than the GIF-accepting methods.
            if (extensionName != ".PNG" && extensionName != ".JPG")
            {
                TelriDor.Web.BaseModules.Utils.ApplicationUtil.CheckError(true, "请上传png或者jpg格式的图片！");
            }
            var filltype = extensionName == ".PNG" ? "image/PNG" : "image/pjpeg";
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var sqlparam = new TelriDor.DbConnection.SqlDbParameters();
                var length = 0;
                byte[] filedata;
                using (var stream = fileImg.InputStream)
                {
                    length = (int)stream.Length;
                    filedata = new byte[length];
                    stream.Read(filedata, 0, length);
                }

                // The row name is a fixed string and imgusername from the request is not used.
                sqlparam.Add("name", "公司图片");
                sqlparam.Add("pic", filedata);
                sqlparam.Add("type", filltype);
                dbContext.Execute("INSERT dbo.CompanyImage (PIC,[Name],type) VALUES (@pic,@name,@type)", sqlparam);

            }
            // ptypeid is set to the same fixed "00000" as the insurance upload.
            output["ptypeid"] = "00000";
            return output;
        }
        /// <summary>
        /// 往来图片
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Galbenia.Web.Script.HashObject SaveBtypePic(FileInfo fileInfo)
        {
            // Stores a business-partner picture in Bas_BType_Picture, then sets the default
            // picture and WithPic on Bas_BType.
            var output = new Galbenia.Web.Script.HashObject();
            output["id"] = "0";
            output["re"] = 0;
            output["msg"] = "往来图片发布成功！";
            output["style"] = fileInfo.style;
            var fileImg = fileInfo.fileImg;
            var size = fileImg.ContentLength;

            this.CheckFileSize(size);
            //检查附件类型
            var extensionName = System.IO.Path.GetExtension(fileImg.FileName).ToUpper();
            if (extensionName != ".PNG" && extensionName != ".JPG" && extensionName != ".GIF")
            {
                TelriDor.Web.BaseModules.Utils.ApplicationUtil.CheckError(true, "请上传PNG或者JPG或者GIF格式的图片！");
            }
            var filltype = "";
            if (extensionName == ".PNG")
            {
                filltype = "image/PNG";
            }
            else if (extensionName == ".JPG")
            {
                filltype = "image/pjpeg";
            }
            else
            {
                filltype = "image/GIF";
            }
            var fileName = System.Guid.NewGuid().ToString().Replace("-", "_") + extensionName;
            // Here both "00000" and "" count as a missing id, unlike the "-1" test used for pid
            // and eid; for example, bid "" with imgrandom "r1" stores the picture under "r1" and
            // returns "r1" as id.
            if (fileInfo.bid == "00000" || fileInfo.bid == "")
            {
                fileInfo.bid = fileInfo.imgrandom;
            }
            int length = 0;
            byte[] filedata;
            // The file is read before the database context is created, so a stream failure happens
            // before any connection is opened.
            using (var stream = fileImg.InputStream)
            {
                length = (int)stream.Length;
                filedata = new byte[length];
                stream.Read(filedata, 0, length);
            }

            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var sqlparam = new TelriDor.DbConnection.SqlDbParameters();
                sqlparam.Add("bid", fileInfo.bid);
                sqlparam.Add("name", fileInfo.imgusername);
                sqlparam.Add("imgurl", fileName);
                sqlparam.Add("pic", filedata);
                sqlparam.Add("length", length);
                sqlparam.Add("filename", fileImg.FileName);
                sqlparam.Add("type", filltype);
                dbContext.Execute("INSERT dbo.Bas_BType_Picture (BID,[Name],ImgURL,pic,length,filename,type) VALUES (@bid,@name,@imgurl,@pic,@length,@filename,@type)", sqlparam);
                // The same parameter set serves every statement below, since all of them use @bid.
                var sql = "SELECT COUNT(*) FROM Bas_BType_Picture WHERE BID=@bid AND  IsDefault=1 ";

                // As in SaveData, the lowest-_ID picture of the partner becomes default only when
                // no row is flagged yet.
                if (dbContext.ExecuteScalar<int>(sql, sqlparam) == 0)
                {
                    dbContext.Execute("UPDATE Bas_BType_Picture SET IsDefault=1 WHERE _ID IN( SELECT  TOP 1 _ID FROM Bas_BType_Picture WHERE BID = @bid ORDER BY _ID)", sqlparam);
                }
                dbContext.Execute("UPDATE Bas_BType SET WithPic=1 WHERE BID=@bid", sqlparam);

                // The highest _ID for the partner is returned as imgID, taken to be the row just
                // inserted.
                var newrow = dbContext.SelectFirstRow("SELECT TOP 1 _ID FROM dbo.Bas_BType_Picture WHERE BID=@bid ORDER BY _ID DESC ", sqlparam);
                output["imgID"] = newrow["_id"];
            }
            output["id"] = fileInfo.bid;
            return output;
        }
    }

    /// <summary>
    /// Carries the posted form values and files into the save methods; the methods shown read
    /// style, the owner ids, imgrandom, imgusername, billnumberid, billtype and fileImg.
    /// </summary>
    public class FileInfo
    {
        /// <summary>
        /// Each save method copies style unchanged into its output.
        /// </summary>
        public string style;

        public string ptypeid;
        public string pid;
        public string eid;
        public string bid;
        public string posid;
        /// <summary>
        /// Substituted for an owner id the client marks as missing, and stored as billGuid by the
        /// insurance upload.
        /// </summary>
        public string imgrandom;
        public string imgusername;
        public string billnumberid;
        public string billtype;
        public Galbenia.Web.Script.IHashObject imagelist0;
        public System.Web.HttpPostedFile fileImg1;
        public System.Web.HttpPostedFile fileImg2;
        public System.Web.HttpPostedFile fileImg3;
        public System.Web.HttpPostedFile fileImg4;
        public System.Web.HttpPostedFile fileImg5;
        /// <summary>
        /// The NotEmpty validator applies to fileImg, the only posted file the save methods read.
        /// </summary>
        [Galbenia.Web.Validation.Validators.NotEmpty]
        public System.Web.HttpPostedFile fileImg;
        public string bannerurl1;
        public string bannerurl2;
        public string bannerurl3;
        public string bannerurl4;
        public string bannerurl5;

    }
}
