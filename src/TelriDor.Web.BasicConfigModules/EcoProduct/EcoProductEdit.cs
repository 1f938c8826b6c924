/*
 * Backs the page that creates or edits one eco product. Initialize loads the type list, the
 * product's employee logins with their passwords decrypted, and its picture ids, and hands them to
 * the page together with a fresh newguid. A picture can be uploaded through SaveData before the
 * product exists: it is stored with ProductId 0 and the newguid as picguid. Save then writes the
 * product through a stored procedure, replaces its employee rows with re-encrypted passwords, and
 * attaches the pending picture by its picguid, all in one transaction. doDelPic clears pictures
 * that were never attached, and ecoProductEmployeeSource serves the employee query as a report
 * table.
 */
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Validation;
using Galbenia.Web.Validation.Validators;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data.Common;
using TelriDor.Web.Models;
using TelriDor.Web.OpManage.Core;
using System.IO;
using Microsoft.AspNetCore.Http;
using JalviTec.Standard.Encrypt.AES;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http.Extensions;

namespace TelriDor.Web.BasicConfigModules.EcoProduct
{
    /// <summary>
    /// Edit page for a single product, driven by EcoProductEditPageParam, where a nid of 0 is
    /// treated throughout as a product not yet saved.
    /// </summary>
    [NeedLogin]
    public class EcoProductEdit : ParamsPagerController<EcoProductEditPageParam>
    {
        /// <summary>
        /// The newguid built here goes to the page and must come back unchanged in SaveData,
        /// doDelPic and Save, because it is the only link between an uploaded picture and a product
        /// that has no nid yet.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            getSys_EcoProductType(pageParams);
            // For example, EID 7 and a Guid hash of 12345 give "newguid7-12345". The EID prefix
            // keeps keys of different operators apart, and the hash part can be negative.
            string newguid = string.Format("newguid{0}-{1}", SessionManager.EID, Guid.NewGuid().GetHashCode().ToString());
            HashObject obj = new HashObject();
            obj["grid"] = GetEmployee(pageParams);
            obj["newguid"] = newguid;
            obj["nid"] = pageParams.nid;
            // For a new product this finds nothing, since the newguid was just created, so the
            // result is an empty string.
            obj["etypeImgid"] = getImageId(pageParams, newguid);
            obj["accountid"] = SessionManager.AccountId();
            // typenid is passed through so the page can preselect the type in the list built by
            // getSys_EcoProductType.
            Context["listvalue"] = pageParams.typenid;
            Context["obj"] = obj;
        }
        /// <summary>
        /// Returns the orderid of every picture of the product, joined with commas; for example,
        /// rows with orderid 5 and 9 give "5,9", and no rows give "".
        /// </summary>
        private string getImageId(EcoProductEditPageParam PageParams,string newguid)
        {
            string result = "";
            var sqlParams = new SqlDbParameters();
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The same parameter carries either the nid or the newguid, and the query below is
                // chosen to match: saved products are found by productid, unsaved ones by picguid.
                sqlParams.Add("productid", (PageParams.nid == 0 ? newguid : PageParams.nid.ToString()));
                string sql = @"select * from Sys_EcoProduct_Picture where productid = @productid";
                if(PageParams.nid == 0)
                {
                    sql = @"select * from Sys_EcoProduct_Picture where picguid = @productid";
                }
                var temp = ctx.Select(sql, sqlParams);
                foreach (var param in temp)
                {
                    result = string.IsNullOrEmpty(result) ? param["orderid"].ToString() : result + "," + param["orderid"].ToString();
                }

                
            }
            return result;
        }

        /// <summary>
        /// Loads the product's employee logins through Web_QueryEcoProductEmployee and turns each
        /// stored password back into plain text for the edit grid.
        /// </summary>
        private IHashObjectList GetEmployee(EcoProductEditPageParam queryParams)
        {
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@OperatorId", SessionManager.EID);
            sqlParams.Add("@productnid", queryParams.nid);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var r = ctx.Select("Web_QueryEcoProductEmployee", sqlParams, null, null, CommandType.StoredProcedure);
                foreach (var i in r)
                {
                    // Each row is decrypted with the ztkey of its own row, trimmed, which is the
                    // same trimmed key Save encrypts with, so a row without a ztkey is decrypted
                    // with an empty key.
                    i["ecofullnamepwd"] = AESUtils.Descrypt(i.GetValue<string>("ecofullnamepwd", ""), i.GetValue<string>("ztkey", "").Trim());
                }
                return r;
            }
        }
        /// <summary>
        /// 获取生态系统类型存到listview
        /// </summary>
        private void getSys_EcoProductType(EcoProductEditPageParam PageParams)
        {
            string isExists = string.Empty;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {  
                var temp = ctx.Select(@"select * from Sys_EcoProductType order by fullname", null);
                foreach (var param in temp)
                {
                    // Builds a "nid=fullname" list sorted by fullname; for example, types (2, A)
                    // and (1, B) give "2=A,1=B". A comma or equals sign inside a fullname would
                    // break this format.
                    isExists = string.IsNullOrEmpty(isExists) ? param["nid"].ToString() + "=" + param["fullname"].ToString() : isExists + "," + param["nid"].ToString() + "=" + param["fullname"].ToString();
                }

            }
            Context["ecoproducttypelist"] = isExists;
        }

        /// <summary>
        /// 保存生态产品信息
        /// </summary>
        /// <param name="data">页面传来的表头数据</param>
        /// <returns>保存是否成功</returns>
        [WebMethod]
        public int Save(IHashObject data)
        {
            // status keeps -1 unless the procedure returns a value, and only 0 leads to the
            // dependent writes and the commit.
            int status = -1;
            int productid = 0;
            string key = string.Empty;
            var sqlParams = new SqlDbParameters();
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The transaction opened here spans the product procedure, the employee rewrite
                // and the picture attach, so a failure in any step leaves none of them behind once
                // the transaction is rolled back or dropped.
                ctx.BeginTransaction();
                sqlParams.Add("@Operatorid", SessionManager.EID);
                sqlParams.Add("@nid", data.GetValue<string>("nid", "0"));
                sqlParams.Add("@usercode", data.GetValue<string>("usercode", ""));
                sqlParams.Add("@fullname", data.GetValue<string>("fullname", ""));
                sqlParams.Add("@typenid", data.GetValue<string>("typenid", ""));
                sqlParams.Add("@siteurl", data.GetValue<string>("siteurl", ""));
                sqlParams.Add("@loginurl", data.GetValue<string>("loginurl", ""));
                sqlParams.Add("@loginpage", data.GetValue<string>("loginpage", ""));
                sqlParams.Add("@ztname", data.GetValue<string>("ztname", ""));
                sqlParams.Add("@ztdbname", data.GetValue<string>("ztdbname", ""));
                sqlParams.Add("@comment", data.GetValue<string>("comment", ""));
                sqlParams.Add("@ntype", data.GetValue<string>("ntype", ""));
                sqlParams.Add("@ztkey", data.GetValue<string>("ztkey", ""));
                sqlParams.Add("@content", data.GetValue<string>("content", ""));
                status = ctx.ExecuteReturnValueProcedure("Gp_DealEcoProduct", sqlParams);
                if (status == 0)
                {
                    sqlParams.Add("@usercode", data.GetValue<string>("usercode", ""));
                    // The product's nid is looked up again by usercode, so the nid of a newly
                    // created product can be found; this relies on usercode matching exactly one
                    // Sys_EcoProduct row.
                    var temp = ctx.ExecuteFirstRowSQL("select nid,ztkey from Sys_EcoProduct where usercode = @usercode", sqlParams);
                    productid = (int)temp["nid"];
                    // The key is read back from the saved row, not taken from the request, so
                    // passwords are encrypted with the key the database actually holds.
                    key = temp["ztkey"].ToString().Trim();

                    sqlParams.Add("@productnid", productid.ToString());
                    // The employee list is replaced as a whole: all old rows are deleted, then
                    // every row in the grid is inserted again, so an empty grid leaves the product
                    // with no employees.
                    ctx.Execute(@"delete from Sys_EcoProductEmployee where productnid = @productnid", sqlParams, ctx.Transaction);
                    // data["grid"] must be an object array of IHashObject items, or the cast
                    // throws and the transaction is not committed.
                    foreach (IHashObject param in (object[])data["grid"])
                    {
                        sqlParams.Add("@productnid", productid.ToString());
                        sqlParams.Add("@loginuserid", param.GetValue<string>("eid", ""));
                        sqlParams.Add("@usercode", param.GetValue<string>("ecousercode", ""));
                        sqlParams.Add("@username", param.GetValue<string>("ecofullname", ""));
                        // Plain passwords from the grid are stored AES-encrypted under the
                        // product's ztkey; GetEmployee and ecoProductEmployeeSource reverse this
                        // with the same trimmed key.
                        sqlParams.Add("@userpwd", AESUtils.Encrypt(param.GetValue<string>("ecofullnamepwd", ""), key));
                        ctx.Execute("insert into Sys_EcoProductEmployee(productnid,loginuserid,usercode,username,userpwd)values(@productnid,@loginuserid,@usercode,@username,@userpwd)", sqlParams, ctx.Transaction);
                    }

                    sqlParams.Add("@productnid", productid.ToString());
                    sqlParams.Add("@picguid", data["newguid"]);
                    // Attaches a picture uploaded before the first save, found by the page's
                    // newguid. For a product that already existed, its pictures were stored under
                    // its nid, so this normally matches nothing.
                    ctx.Execute("update Sys_EcoProduct_Picture set productid = @productnid where picguid = @picguid", sqlParams, ctx.Transaction);


                    ctx.Commit();
                }
                else
                {
                    // Any nonzero status from Gp_DealEcoProduct rolls back, and that status is
                    // returned to the page unchanged.
                    ctx.Rollback();
                }
            }
            return status;
        }

        /// <summary>
        /// 保存上传图片
        /// </summary>
        /// <param name="fileInfo">文件信息</param>
        /// <returns>保存是否成功</returns>
        [WebMethod]
        public HashObject SaveData(FileInfo fileInfo)
        {
            
            IHashObject tempObj;
            int orderId = 0;

            HashObject retObj = new HashObject();
            // Defaults describe success; every failure is reported by throwing instead of changing
            // re or msg.
            retObj["re"] = 0;
            retObj["ptypeid"] = "00000";
            retObj["msg"] = "生态产品照片发布成功！";


            IFormFile file = fileInfo.imageFile1;
            long length = file.Length;
            // Checks run in order: empty file, then size above 1,048,576 bytes (1 MB), then
            // extension. All of them run before the database is touched.
            if (length == 0)
            {
                throw new Exception("上传的文件" + fileInfo.id.ToString() + "不存在或没有内容");
            }
            if (length > 1024 * 1024)
            {
                throw new Exception("上传文件大小不能超过1M字节");
            }
            // The extension is upper-cased, so ".jpg" and ".Png" pass, while ".jpeg" or a file
            // with no extension is rejected.
            string extension = Path.GetExtension(file.FileName).ToUpper();

            if (extension != ".GIF" && extension != ".JPG" && extension != ".PNG")
            {
                throw new Exception("请上传jpg、gif、png格式的图片！");
            }
            var sqlParams = new SqlDbParameters();
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Normalizes a missing nid to "0", so an empty string and "0" both mean an unsaved
                // product keyed by newguid.
                fileInfo.nid = (string.IsNullOrEmpty(fileInfo.nid) || fileInfo.nid == "0") ? "0" : fileInfo.nid;

                sqlParams.Add("@productid", fileInfo.nid == "0" ? fileInfo.newguid : fileInfo.nid);
                string sql = "select top 1 1 from Sys_EcoProduct_Picture where productid = @productid";
                if (fileInfo.nid == "0")
                {
                    sql = "select top 1 1 from Sys_EcoProduct_Picture where picguid = @productid";
                }
                DataRow row = ctx.ExecuteFirstRowSQL(sql, sqlParams);
                // Only one picture per product is allowed; a second upload throws until the first
                // is removed with doImgDelete or doDelPic.
                if (row != null)
                {
                    throw new Exception("目前只支持一张图片！");
                }
                int Size = 0;
                byte[] b;
                using (Stream filestream = file.OpenReadStream())
                {
                    // The whole file is read into memory in a single buffer, which the 1 MB limit
                    // above keeps small.
                    Size = (int)filestream.Length;

                    //初始化Byte类型数组
                    b = new Byte[Size];
                    //从流中读入数据到传入的Byte数组中
                    filestream.Read(b, 0, Size);
                }
                // New products store ProductId "0" together with picguid; Save later replaces the
                // 0 with the real nid, and doDelPic deletes only rows that still hold 0.
                sqlParams.Add("@nid", fileInfo.nid);
                sqlParams.Add("@picguid", fileInfo.newguid);
                sqlParams.Add("@Name", file.FileName);
                sqlParams.Add("@ImgURL", file.FileName);
                sqlParams.Add("@pic", b);
                sqlParams.Add("@length", Size);
                sqlParams.Add("@filename", file.FileName);
                sqlParams.Add("@type", fileInfo.imageFile1.ContentType);

                // The insert and SELECT @@IDENTITY run as one batch, so the new row's identity
                // comes back as column ID and is returned below as orderId.
                tempObj = ctx.SelectFirstRow(@"INSERT INTO dbo.Sys_EcoProduct_Picture(ProductId,picguid,name,imgurl,pic,length,filename,type)values(@nid,@picguid,@Name,@ImgURL,@pic,@length,@filename,@type) SELECT @@IDENTITY AS ID",
                    sqlParams);

            }
            retObj["nid"] = fileInfo.nid;
            retObj["orderId"] = tempObj.GetValue<int>("id", 0);
            return retObj;
        }

        /// <summary>
        /// 删除已上传的图片
        /// </summary>
        /// <returns>删除是否成功</returns>
        [WebMethod]
        public HashObject doImgDelete(HashObject obj)
        {
            // Deletes one picture identified by product nid and orderId; when nothing matches, re
            // becomes -1 instead of an exception being thrown.
            HashObject retObj = new HashObject();

            retObj["re"] = 0;
            retObj["msg"] = "图片删除成功！";
            int n = 0;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlParams = new SqlDbParameters();
                sqlParams.Add("@nid", obj["nid"].ToString());
                sqlParams.Add("@orderId", obj["orderId"].ToString());
                n = ctx.Execute("delete from Sys_EcoProduct_Picture where ProductId=@nid AND OrderID=@orderId", sqlParams);
                if (n == 0)
                {
                    retObj["re"] = -1;
                    retObj["msg"] = "无图片信息！";
                }
            }
            return retObj;
        }

        /// <summary>
        /// Discards a picture uploaded for a product that was never saved; rows already attached to
        /// a product are kept by the productid = 0 condition, and any exception is swallowed, so
        /// the caller gets no result.
        /// </summary>
        [WebMethod]
        public void doDelPic(string newguid)
        {
            try
            {
                using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var sqlParams = new SqlDbParameters();
                    sqlParams.Add("newguid", newguid);
                    ctx.Execute("delete from Sys_EcoProduct_Picture where picguid = @newguid and productid = 0", sqlParams);
                }
            }
            catch (Exception)
            { }
        }


        /// <summary>
        /// Returns true when at least one picture row has the given orderid.
        /// </summary>
        [WebMethod]
        [NeedSyncProxy]
        //检查订单图片是否存在
        public bool checkPicExists(string orderid)
        {
            bool returnTrue = false;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlParams = new SqlDbParameters();
                sqlParams.Add("orderid", orderid);

                DataRow row = ctx.ExecuteFirstRowSQL("select top 1 1 from Sys_EcoProduct_Picture where orderid = @orderid ", sqlParams);
                if (row != null)
                {
                    returnTrue = true;
                }

            }
            return returnTrue;

        }



    }


    /// <summary>
    /// Report data source that returns the same employee list as GetEmployee, but as a DataTable
    /// with passwords decrypted row by row.
    /// </summary>
    [Serializable]
    public class ecoProductEmployeeSource : ReportMemoryDataSource<EcoProductEditPageParam>
    {
        public ecoProductEmployeeSource(EcoProductEditPageParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument)
        {
 
        }

        protected override DataTable Query()
        {
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@OperatorId", SessionManager.EID);
            sqlParams.Add("@productnid", queryParams.nid);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var r = ctx.QueryDataTable("Web_QueryEcoProductEmployee", sqlParams, null, null, CommandType.StoredProcedure);
                foreach (DataRow i in r.Rows)
                {
                    // Passwords are decrypted in place in the table, using each row's own trimmed
                    // ztkey.
                    i["ecofullnamepwd"] = AESUtils.Descrypt(i["ecofullnamepwd"].ToString(), i["ztkey"].ToString().Trim());
                }
                return r;
            }
        }

        public override void SetQueryParams(EcoProductEditPageParam argument)
        {
            this.queryParams = argument;
        }


        public override string reportName()
        {
            return "生态产品";
        }
    }

    /// <summary>
    /// Form fields posted with an upload to SaveData: newguid and nid choose the picture's owner,
    /// and id is used only in the error message for an empty file.
    /// </summary>
    public class  FileInfo
    {
        public string newguid;
        public int id;
        public string typeid;
        public string nid;
        [NotEmpty]
        public IFormFile imageFile1;
        
    }

    [Serializable]
    public class EcoProductEditPageParam : PageBaseParams
    {
        /// <summary>
        /// Product nid from the query string; 0 means a new product in getImageId, GetEmployee and
        /// the page.
        /// </summary>
        public int nid { get; set; }

        public int typenid { get; set; }

        public string usercode { get; set; }

    }


}
