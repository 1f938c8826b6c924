/*
 * Backs a page where the current company sets up how its server is reached by a remote service.
 * Initialize fills the page context with a province list read from an embedded XML resource, the
 * company's saved Wlt_Sys_WeChatConfig row, and the cities of the saved province. Save checks and
 * normalises the posted entity, reconciles the stored company GUID with the current one, and then
 * inserts or updates the config row keyed by the company's code number. After a write that changes
 * rows, it pushes the server info and then the full account-set list to the remote service,
 * ignoring any failure there. Every remote call goes through HttpPost with a PostData JSON
 * envelope.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Common;
using TelriDor.VelraLia.UIPage.Other;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JalviTec.ORM;

namespace TelriDor.VelraLia.UIPage.WxAppManage
{
    public class WxAppLinkCfg : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // Runs before the config query below, so it is finished before this method reads any
            // table.
            InitS3DB iS = new InitS3DB();
            iS.InitS3DBWeb();

            //初始化省
            List<Province> plist = Provincelist();
            // Builds "PID=ProvinceName" pairs joined by commas; because Provincelist fills both
            // from the element name, provinces A and B give "A=A,B=B,", and the trailing comma is
            // cut by Trim(',').
            string provincelist = "";
            foreach (Province p in plist)
            {
                provincelist = provincelist+p.PID + "=" + p.ProvinceName + ",";
            }
            Context["provincelist"] = provincelist.Trim(',');

            // These defaults are what the page shows when the company has no saved row; province
            // and city start as 北京 so the city lookup below still gets a province name.
            string weburl = "";
            string company = "";
            string person = "";
            string mobile = "";
            string proname = "北京";
            string cityname = "北京";
            string comment = "";
            DataTable dt = this.GetWeChatConfig(SessionManager.CompanyID);
            // GetWeChatConfig selects TOP 1, so this loop runs once or not at all; with no row the
            // defaults above stay in place.
            foreach (DataRow r in dt.Rows)
            {
                weburl = r["WebUrl"].ToString();
                company = r["Company"].ToString();
                person = r["Person"].ToString();
                mobile = r["Mobile"].ToString();
                proname = r["ProName"].ToString();
                cityname = r["CityName"].ToString();
                comment = r["Comment"].ToString();
            }
            Context["weburl"] = weburl;
            Context["company"] = company;
            Context["person"] = person;
            Context["mobile"] = mobile;
            Context["proname"] = proname;

           
            // Cities are listed for the saved province, or for the default one. Each pair is
            // written as CID=CID, and Citylist fills CID from the City element's Name attribute.
            List<City> clist = Citylist(proname);
            string citylist = "";
            foreach (City c in clist)
            {
                citylist = citylist + c.CID + "=" + c.CID + ",";
            }
            Context["citylist"] = citylist.Trim(',');
            Context["cityname"] = cityname;
            Context["comment"] = comment;

        }

        /// <summary>
        /// Loads the embedded resource named after the executing assembly plus
        /// ".UIPage.Other.省市区.xml". Every child element of /ProvinceCity becomes one Province, with
        /// the element's name used as both PID and ProvinceName. The list keeps the document order.
        /// </summary>
        public List<Province> Provincelist()
        {
            List<Province> items = new List<Province>();
            XmlDocument doc = new XmlDocument();
            var assembly = Assembly.GetExecutingAssembly();
            string resourceName = assembly.GetName().Name + ".UIPage.Other.省市区.xml";
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            doc.Load(stream);
          
            foreach (XmlNode node in doc.SelectSingleNode("/ProvinceCity").ChildNodes)
            {
                Province item = new Province();
                item.PID = node.Name;
                item.ProvinceName = node.Name;
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// Returns the Citylist result for the same pid as a JSON array string.
        /// </summary>
        public string GetCityList(string pid)
        {
            var json = JsonConvert.SerializeObject(Citylist(pid));
            return json;
        }
        /// <summary>
        /// Reloads the embedded XML on every call and selects the City elements under the province
        /// element named pid. For pid "X" the path is "/ProvinceCity/X/City". An unknown name
        /// matches nothing and gives an empty list, while an empty pid gives "/ProvinceCity//City",
        /// which matches the cities of every province. A City without a Name attribute throws a
        /// NullReferenceException.
        /// </summary>
        [WebMethod]
        public List<City> Citylist(string pid)
        {
            XmlDocument doc = new XmlDocument();
            List<City> items = new List<City>();
            var assembly = Assembly.GetExecutingAssembly();
            string resourceName = assembly.GetName().Name + ".UIPage.Other.省市区.xml";
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            doc.Load(stream);
           
            string xpath = $"/ProvinceCity/{pid}/City";
            foreach (XmlNode node in doc.SelectNodes(xpath))
            {
                City item = new City();
                item.CID = node.Attributes["Name"].Value;
                item.PID = pid;
                item.CityName = node.Attributes["Name"].Value;
                items.Add(item);
            }
            return items;

        }

        /// <summary>
        /// Returns a serialized ReturnModel in which ResCode 0 means rejected or failed and 1 means
        /// saved. Only WebUrl and Company are checked before the database work starts.
        /// </summary>
        [WebMethod]
        public string Save(WxAppLinkCfgEntity data)
        {
            UtilityClass utilityClass = new UtilityClass();
            ReturnModel returnModel = new ReturnModel();
            returnModel.ResCode = 0;
            if (string.IsNullOrEmpty(data.WebUrl))
            {
                returnModel.ResMessage = "请输入合法的服务器地址!";
                return JsonConvert.SerializeObject(returnModel);
            }
            if (string.IsNullOrEmpty(data.Company))
            {
                returnModel.ResMessage = "请输入合法的公司名称!";
                return JsonConvert.SerializeObject(returnModel);
            }
            if (!data.WebUrl.Contains("http"))
            {
                data.WebUrl = "http://" + data.WebUrl.Trim().TrimEnd('/');
            }
            else
            {
                data.WebUrl = data.WebUrl.Trim().TrimEnd('/');
            }
            // Both values come from UtilityClass for the session company; codeNumber is the key of
            // the config row, and strGUID is compared with the stored CompanyGUID.
            string codeNumber = utilityClass.GetCodeNumber(SessionManager.CompanyID);
            string strGUID = utilityClass.GetDogNo(SessionManager.CompanyID);
            using (IDbContext innerConnection = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                string strsql="";
                //解决修改服务器或IP后，小微通知无法获得最新数据
                if (!string.IsNullOrEmpty(strGUID))
                {
                    strsql = @"
                        SELECT ISNULL(ConfigValue,'') ConfigValue FROM Wlt_Sys_SysConfig WHERE CoID='MainCompany' AND ConfigKey='CompanyGUID'
                    ";

                    // ISNULL and the "" default mean a missing row or a NULL value both read as an
                    // empty string, which then differs from any non-empty strGUID.
                    string  guid = innerConnection.ExecuteSingle<string>(defaultValue: "", strsql, null);
                    if (guid != strGUID) {
                        // The old code number sent to the remote side is DES.MD5Encrypt of the
                        // stored GUID, and the new one is the current codeNumber.
                        string guid_md5= DES.MD5Encrypt(guid);
                        //更新
                        SubmitServerMigrationModel submitServerMigrationModel = new SubmitServerMigrationModel();
                        submitServerMigrationModel.CodeNumberOld = guid_md5;
                        submitServerMigrationModel.CodeNumberNew = codeNumber;
                        PostData postData = new PostData()
                        {
                            ProductID = "WLTS3",
                            Version = "1.0",
                            Sign = "",
                            Method = "ServerApiInterface",
                            Date = DateTime.Now.ToString("yyyyMMddHHmmss"),
                            ReqData = submitServerMigrationModel
                        };
                        string submitServerMigrationJson = JsonConvert.SerializeObject(postData);
                        ReturnModel returnModelSubmit = null;
                        // A network error or a reply that is not JSON leaves returnModelSubmit
                        // null; the local keys then stay unchanged and Save carries on with the
                        // new code number.
                        try
                        {
                            returnModelSubmit = JsonConvert.DeserializeObject<ReturnModel>(HttpPost($"{"https://wxapp.service.example"}/api/Backstage/SubmitServerMigration", submitServerMigrationJson));
                        }
                        catch (Exception)
                        {

                        }
                        // Only ResCode 1 triggers the rewrite. Both UPDATEs match on the old
                        // values, so rows that already hold other values are left alone, and the
                        // two statements go out in a single Execute call.
                        if (returnModelSubmit != null && returnModelSubmit.ResCode == 1)
                        {
                            SqlDbParameters paramGuid = new SqlDbParameters();
                            paramGuid.Add("@NewGUID", strGUID);
                            paramGuid.Add("@OldGUID", guid);
                            paramGuid.Add("@NewCodeNumber", codeNumber);
                            paramGuid.Add("@OldCodeNumber", guid_md5);
                            strsql = $@"
                                UPDATE Wlt_Sys_SysConfig SET ConfigValue=@NewGUID WHERE ConfigValue=@OldGUID AND CoID='MainCompany' AND ConfigKey='CompanyGUID';
                                UPDATE Wlt_Sys_WeChatConfig SET CodeNumber=@NewCodeNumber WHERE CodeNumber=@OldCodeNumber;
                            ";
                            innerConnection.Execute(strsql, paramGuid);
                        }
                    }
                }
                // Every field is trimmed here, so a null ProName, CityName, Person, Mobile or
                // Comment throws a NullReferenceException out of Save before any row is written.
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@CodeNumber", codeNumber);
                param.Add("@Company", data.Company.Trim());
                param.Add("@ProName", data.ProName.Trim());
                param.Add("@CityName", data.CityName.Trim());
                param.Add("@Person", data.Person.Trim());
                param.Add("@Mobile", data.Mobile.Trim());
                param.Add("@WebUrl", data.WebUrl.Trim());
                param.Add("@Comment", data.Comment.Trim());
                strsql = $@"
                    SELECT SysID FROM Wlt_Sys_WeChatConfig WHERE CodeNumber=@CodeNumber
                ";
                // "0" is returned when no row exists for the code number, and that value selects
                // the INSERT branch.
                string id = innerConnection.ExecuteSingle<string>("0", strsql, param);
                if (id == "0")
                {
                    // Industry, Virtual and WebPort are not on the form and are stored as empty
                    // strings.
                    strsql = $@"
                        INSERT INTO dbo.Wlt_Sys_WeChatConfig ( CodeNumber, Company, Industry, ProName, CityName, Person, Mobile, Virtual,
										WebUrl, WebPort, Comment )
                        VALUES	(   @CodeNumber, -- CodeNumber - varchar(900)
			                        @Company, -- Company - varchar(500)
			                        '', -- Industry - varchar(50)
			                        @ProName, -- ProName - varchar(50)
			                        @CityName, -- CityName - varchar(50)
			                        @Person, -- Person - varchar(50)
			                        @Mobile, -- Mobile - varchar(50)
			                        '', -- Virtual - varchar(200)
			                        @WebUrl, -- WebUrl - varchar(200)
			                        '', -- WebPort - varchar(100)
			                        @Comment  -- Comment - varchar(1000)
			                        )
                    ";
                }
                else
                {
                    // The update is keyed by CodeNumber, so it changes every row with that code
                    // number.
                    strsql = $@"
                        UPDATE dbo.Wlt_Sys_WeChatConfig SET Company=@Company,ProName=@ProName,CityName=@CityName,Person=@Person,
                            Mobile=@Mobile,WebUrl=@WebUrl,Comment=@Comment
                        WHERE CodeNumber=@CodeNumber
                    ";
                }
                // SubmitServerInfo catches all of its own exceptions, so a remote failure never
                // turns a successful save into a failure result.
                int affectedRows = innerConnection.Execute(strsql, param);
                if (affectedRows > 0)
                {
                    SubmitServerInfo(data);
                    returnModel.ResCode = 1;
                    returnModel.ResMessage = "保存成功!";
                    return JsonConvert.SerializeObject(returnModel);
                }
                else
                {
                    returnModel.ResMessage = "保存失败!";
                    return JsonConvert.SerializeObject(returnModel);
                }
            }
        }

        /// <summary>
        /// Looks up the config by the code number derived from companyID and returns at most one
        /// row, with the columns Initialize reads. The table is empty when nothing has been saved.
        /// </summary>
        public DataTable GetWeChatConfig(long companyID)
        {
            using (IDbContext innerConnection = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                UtilityClass utilityClass = new UtilityClass();
                string codeNumber = utilityClass.GetCodeNumber(companyID);
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@CodeNumber", codeNumber);
                string strsql = $@"
                    SELECT TOP 1 WC.Company, WC.ProName, WC.CityName, WC.Person, WC.Mobile, WC.WebUrl, WC.Comment 
                    FROM dbo.Wlt_Sys_WeChatConfig WC
                    WHERE WC.CodeNumber=@CodeNumber
                ";
                DataTable dt = innerConnection.QueryDataTable(strsql, param, null, null, global::System.Data.CommandType.Text, true);
                return dt;
            }
        }

        /// <summary>
        /// Sends the saved settings to SubmitServerInfo with UseUserWeChatApp "0" and empty app ID
        /// and secret. Area joins province and city with a hyphen, so 北京 and 北京 give "北京-北京". The
        /// reply is parsed but not checked. SubmitServerZT follows, and because the whole body
        /// shares one catch, a failed info post also skips it.
        /// </summary>
        public void SubmitServerInfo(WxAppLinkCfgEntity data)
        {
            try
            {
                UtilityClass utilityClass = new UtilityClass();
                string codeNumber = utilityClass.GetCodeNumber(SessionManager.CompanyID);
                SubmitServerInfoModel submitServerInfo = new SubmitServerInfoModel();
                submitServerInfo.CodeNumber = codeNumber;
                submitServerInfo.UseUserWeChatApp = "0";
                submitServerInfo.WeChatAppID = "";
                submitServerInfo.WeChatAppSecret = "";
                submitServerInfo.ServerUrl = data.WebUrl.Trim();
                submitServerInfo.WebPort = "";
                submitServerInfo.Virtual = "";
                submitServerInfo.Compary = data.Company;
                submitServerInfo.Industry = "";
                submitServerInfo.Area = data.ProName + "-" + data.CityName;
                submitServerInfo.Person = data.Person;
                submitServerInfo.Mobile = data.Mobile;
                submitServerInfo.Version = utilityClass.GetWLTVersion();
                submitServerInfo.Comment = data.Comment;

                PostData postData = new PostData()
                {
                    ProductID = "WLTS3",
                    Version = "1.0",
                    Sign = "",
                    Method = "ServerApiInterface",
                    Date = DateTime.Now.ToString("yyyyMMddHHmmss"),
                    ReqData = submitServerInfo
                };
                string serverInfoJson = JsonConvert.SerializeObject(postData);
                JsonConvert.DeserializeObject<ReturnModel>(HttpPost($"{"https://wxapp.service.example"}/api/Backstage/SubmitServerInfo", serverInfoJson));
                SubmitServerZT(SessionManager.CompanyID);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads every non-deleted account set from FMD_AccountList and sends all of them with
        /// DataMode "FullRenewal", so each call resends the whole list. With no account sets, an
        /// empty ZTData list is still posted. The reply is not read, and every exception is
        /// swallowed.
        /// </summary>
        public void SubmitServerZT(long companyID)
        {
            try
            {
                UtilityClass utilityClass = new UtilityClass();
                string codeNumber = utilityClass.GetCodeNumber(companyID);
                string editionName = utilityClass.GetWLTVersion();
                List<SubmitServerZTModel> modellist = new List<SubmitServerZTModel>();
                PostData postData = new PostData();
                postData.ProductID = "WLTS3";
                postData.Version = "1.0";
                postData.Sign = "";
                postData.Method = "ServerApiInterface";
                postData.Date = DateTime.Now.ToString("yyyyMMddHHmmss");
                Dictionary<string, object> param = new Dictionary<string, object>();
                using (IDbContext innerConnection = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
                {
                    string strsql = $@"
                        SELECT  AGUID ZTCode, DBName ZTDBName, AName ZTName FROM dbo.FMD_AccountList WHERE ISDeleted=0
                    ";
                    DataTable dtZT = innerConnection.QueryDataTable(strsql, null, null, null, global::System.Data.CommandType.Text, true);
                    foreach (DataRow r in dtZT.Rows)
                    {
                        SubmitServerZTModel submitServerZT = new SubmitServerZTModel();
                        submitServerZT.CodeNumber = codeNumber;
                        submitServerZT.ZTCode = r["ZTCode"].ToString();
                        submitServerZT.ZTName = r["ZTName"].ToString();
                        submitServerZT.ZTDBName = r["ZTDBName"].ToString();
                        submitServerZT.EditionName = editionName;
                        submitServerZT.Comment = "";
                        modellist.Add(submitServerZT);
                    }
                    param.Add("DataMode", "FullRenewal");
                    param.Add("ZTData", modellist);
                    postData.ReqData = param;
                    string submitZTJson = JsonConvert.SerializeObject(postData);
                    HttpPost($"{"https://wxapp.service.example"}/api/Backstage/SubmitServerZT", submitZTJson);
                }
            }
            catch (Exception)
            {

            }
        }


        #region 公共
        /// <summary>
        /// POSTs the UTF-8 bytes of content and returns the response body decoded as UTF-8. The
        /// second ContentType assignment replaces the first, so "text/json;charset=UTF-8" is sent.
        /// GetResponse throws WebException for error status codes, and the callers above catch it.
        /// </summary>
        public string HttpPost(string url, string content)
        {
            string returnStr = string.Empty;
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentType = "text/json;charset=UTF-8";
            var data = Encoding.UTF8.GetBytes(content);
            request.ContentLength = data.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
                stream.Close();
            }
            var response = (HttpWebResponse)request.GetResponse();

            using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                returnStr = sr.ReadToEnd();
            }
            response.Close();
            return returnStr;
        }

        /// <summary>
        /// Both properties hold the XML element name of the province.
        /// </summary>
        public class Province
        {
            public string PID { get; set; }
            public string ProvinceName { get; set; }

        }

        /// <summary>
        /// Citylist sets CID and CityName to the same Name attribute and never sets ZipCode.
        /// </summary>
        public class City
        {
            public string CID { get; set; }
            public string PID { get; set; }
            public string CityName { get; set; }
            public string ZipCode { get; set; }
        }

        /// <summary>
        /// In Save, CodeNumberOld carries DES.MD5Encrypt of the stored GUID and CodeNumberNew
        /// carries the current code number.
        /// </summary>
        public class SubmitServerMigrationModel
        {
            //原服务器号
            public string CodeNumberOld { get; set; }
            //新服务器号（唯一）
            public string CodeNumberNew { get; set; }
        }
        /// <summary>
        /// Newtonsoft serializes this model under its property names, so the company name goes out
        /// under the key Compary exactly as spelled.
        /// </summary>
        public class SubmitServerInfoModel
        {
            //服务器号（唯一）
            public string CodeNumber { get; set; }
            //是否使用第三方微信小程序
            public string UseUserWeChatApp { get; set; }
            //小程序ID
            public string WeChatAppID { get; set; }
            //小程序密钥
            public string WeChatAppSecret { get; set; }
            //外网访问域名
            public string ServerUrl { get; set; }
            //外网访问端口
            public string WebPort { get; set; }
            //虚拟目录
            public string Virtual { get; set; }
            //公司名称
            public string Compary { get; set; }
            //行业
            public string Industry { get; set; }
            //省-市
            public string Area { get; set; }
            //联系人
            public string Person { get; set; }
            //手机号码
            public string Mobile { get; set; }
            //版本
            public string Version { get; set; }
            //备注
            public string Comment { get; set; }
        }

        public class SubmitServerZTModel
        {
            //服务器号（唯一）
            public string CodeNumber { get; set; }
            //账套标识（唯一）
            public string ZTCode { get; set; }
            //账套名称
            public string ZTName { get; set; }
            //账套数据库名
            public string ZTDBName { get; set; }
            //版本名称
            public string EditionName { get; set; }
            //备注
            public string Comment { get; set; }
        }

        /// <summary>
        /// Envelope for every remote call. The callers set ProductID to the same value as its
        /// default, leave Sign empty, stamp Date as a 14-digit local timestamp in yyyyMMddHHmmss
        /// format, and put the request model in ReqData.
        /// </summary>
        public class PostData
        {
            public string ProductID { get; set; } = "WLTS3";
            public string Version { get; set; }
            public string Sign { get; set; }
            public string Method { get; set; }
            public string Date { get; set; }
            public object ReqData { get; set; }

        }

        #endregion

    }

    /// <summary>
    /// The JsonProperty names bind the lowercase keys in the posted JSON, such as "weburl", to
    /// these properties.
    /// </summary>
    public class WxAppLinkCfgEntity
    {
        [JsonProperty("weburl")]
        public string WebUrl { get; set; }
        [JsonProperty("company")]
        public string Company { get; set; }
        [JsonProperty("person")]
        public string Person { get; set; }
        [JsonProperty("mobile")]
        public string Mobile { get; set; }
        [JsonProperty("proname")]
        public string ProName { get; set; }
        [JsonProperty("cityname")]
        public string CityName { get; set; }
        [JsonProperty("comment")]
        public string Comment { get; set; }

    }
    /// <summary>
    /// ResCode is an int here, read as 1 for success; WxAppUser has its own nested ReturnModel
    /// whose ResCode is a string.
    /// </summary>
    public class ReturnModel
    {
        public int ResCode { get; set; }

        public string ResMessage { get; set; }
    }
}
