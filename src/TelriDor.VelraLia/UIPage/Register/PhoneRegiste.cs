/*
 * Serves the phone-version registration page. Initialize fills the page context with several
 * things: the current registration status, the province and city lists read from an embedded XML
 * resource, and any saved registration row. Submit validates the posted form and checks the S3 end
 * date, dog number and version before calling SaveRegistInfo. SaveRegistInfo first upserts the row
 * in Wlt_Sys_RegMain keyed by the company's code number, then posts the same data to the remote
 * registration service. Each answer goes back to the page as a JSON-serialized ReturnModel, and
 * Citylist is also exposed as a web method.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.Common;
using TelriDor.VelraLia.UIPage.Other;
using TelriDor.VelraLia.UIPage.Selector;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using static TelriDor.VelraLia.UIPage.Other.UtilityClass;
using TelriDor.Web;
using System.Xml;
using System.IO;
using System.Reflection;

namespace TelriDor.VelraLia.UIPage.Register
{
    public class PhoneRegister : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();

            InitS3DB ab = new InitS3DB();
            ab.InitS3DBWeb();

            string text = "";
            // The dog info decides the status text: no end date means unregistered, isstop 1 means
            // disabled, and otherwise the text reports usercount.
            S3DogInfo.S3WLTDogInfo wltdoginfo = new S3DogInfo().GetS3WLTGogInfo(SessionManager.EID.ToString(), ConnectionUtils.GetConnectionString(SessionManager.DataBase), SessionManager.CompanyID.ToString());

            if (string.IsNullOrEmpty(wltdoginfo.enddate))
            {
                text="未注册!";
            }
            else if (wltdoginfo.isstop == 1)
            {
                text="已停用!";
            }
            else
            {
                text="已注册,注册人数"+ wltdoginfo.usercount.ToString()+ "!";
            }

            // Builds a comma-separated PID=name list. Provincelist sets both PID and ProvinceName
            // to the XML element name, so provinces A and B give "A=A,B=B" once the trailing comma
            // is trimmed.
            List<Province> Provincelist = this.Provincelist();
            string proopts="";
            foreach (var m in Provincelist)
            {
                proopts = proopts + m.PID + "=" + m.ProvinceName + ",";
            }
            Context["provincelist"] = proopts.Trim(new char[] { ',' });
            // GetRegisterMain selects TOP 1, so the loop below runs at most once. With no saved
            // row, the defaults declared here stay in place.
            var dataTable = GetRegisterMain(SessionManager.CompanyID);
            string descode = "", company = "", person = "", mobile = "";
            decimal regusernum = 1;
            string paytype = "'00003'";
            string proname = "北京";
            string cityname = "北京";
            foreach (DataRow dr in dataTable.Rows)
            {
                descode = dr["DesCode"].ToString();
                company = dr["Company"].ToString();
                person = dr["Person"].ToString();
                mobile = dr["Mobile"].ToString();
                // A blank RegUserNum falls back to 1. Any other text goes through
                // Convert.ToDecimal, which throws if it is not numeric.
                regusernum = string.IsNullOrWhiteSpace(dr["RegUserNum"].ToString()) ? Convert.ToDecimal(1) : Convert.ToDecimal(dr["RegUserNum"].ToString());
                // PayType is wrapped in single quotes for the page. SaveRegistInfo trims those
                // quotes off before storing and posting, so '00003' round-trips as 00003.
                paytype = "'" + dr["PayType"].ToString() + "'";
                proname = dr["ProName"].ToString();
                cityname =  dr["CityName"].ToString();
            }
            Context["descode"] = descode;
            Context["company"] = company;
            Context["person"] = person;
            Context["mobile"] = mobile;
            Context["regusernum"] = regusernum;
            Context["paytype"] = paytype;
            Context["proname"] = proname;
            
            // Cities are loaded for the saved or default province name, which Citylist uses as an
            // element name in its XPath.
            List<City> Citylist = this.Citylist(proname);
            string citpts = "";
            foreach (var m in Citylist)
            {
                // The option value and the label are both the CID, which Citylist fills from the
                // City element's Name attribute.
                citpts = citpts + m.CID + "=" + m.CID + ",";
            }

            Context["citylist"] = citpts.Trim(new char[] { ',' });
            Context["cityname"] = cityname;

            Context["text"] = text;
        }
        /// <summary>
        /// Checks the posted fields in a fixed order and returns at the first failure with ReCode 0
        /// and a message. SaveRegistInfo is called only after every check passes. Each field is
        /// trimmed, so a field that arrives as null throws before any message is built.
        /// </summary>
        [WebMethod]
        public string Submit(RegisterInfoEntity data)
        {
            UtilityClass untiy = new UtilityClass();
            int outnum = 0;

            ReturnModel model2 = new ReturnModel();
            model2.ReCode = 0;

            // Example: 13812345678 passes. [1]+ takes the first 1, the second class takes 3, and
            // \d{9} takes the remaining nine digits. Anything shorter than eleven characters
            // cannot match.
            if (!Regex.Match(data.Mobile.Trim(), "^[1]+[1,2,3,4,5,6,7,8,9]+\\d{9}").Success)
            {
                model2.ReMessage="请输入正确的联系电话!";
                return (JsonConvert.SerializeObject(model2));
            }

            if (string.IsNullOrEmpty(data.Descode.Trim()))
            {
                model2.ReMessage = "请输入正确的代理商编号!";
                return (JsonConvert.SerializeObject(model2));
            }

            if (string.IsNullOrEmpty(data.Company.Trim()))
            {
                model2.ReMessage = "请输入正确的公司名称!";
                return (JsonConvert.SerializeObject(model2));
            }

            if (string.IsNullOrEmpty(data.Person.Trim()))
            {
                model2.ReMessage = "请输入正确的联系人!";
                return (JsonConvert.SerializeObject(model2));
            }

            // A blank or non-integer user count is rejected: "10" passes, while "10.5" and "ten"
            // fail.
            if (data.ReguserNum.Trim() == "" || !int.TryParse(data.ReguserNum.Trim(), out outnum))
            {
                model2.ReMessage = "请输入用户数!";
                return (JsonConvert.SerializeObject(model2));
            }

            if (data.ProName.Trim() == "" || data.CityName.Trim() == "")
            {
                model2.ReMessage = "请选择正确的地址";
                return (JsonConvert.SerializeObject(model2));
            }

            // BoolS3RegExpire returns an empty string only when an S3 end date exists and has not
            // passed. Any other text is sent to the client as the failure message.
            string nSubMsg = this.BoolS3RegExpire();
            if (!string.IsNullOrEmpty(nSubMsg))
            {
                model2.ReMessage=nSubMsg;
                return (JsonConvert.SerializeObject(model2));
            }

            string GraspDog = untiy.GetDogNo(SessionManager.CompanyID);

            // Rejects both a missing dog number and the one fixed value compared here.
            if (string.IsNullOrEmpty(GraspDog) || GraspDog== "106000000000")
            {
                model2.ReMessage = "未获取到S3的狗号!";
                return (JsonConvert.SerializeObject(model2));
            }
            if (string.IsNullOrEmpty(untiy.GetWLTVersion()))
            {
                model2.ReMessage = "未获取到物联通版本号!";
                return (JsonConvert.SerializeObject(model2));
            }

            try
            {
                // SaveRegistInfo returns ReCode 0 on every path, so success is decided here purely
                // by whether the message contains the in-progress phrase. A null message makes
                // Contains throw, which lands in the catch below.
                model2 = JsonConvert.DeserializeObject<ReturnModel>(SaveRegistInfo(data));
                if (model2.ReMessage.Contains("注册申请正在提交，请稍后！"))
                {
                    model2.ReCode = 1;
                }
                if (model2.ReCode == 1)
                {
                    // A successful result keeps the remote message, with the success text put in
                    // front of it.
                    model2.ReMessage = "提交成功!" + model2.ReMessage;
                }

                return (JsonConvert.SerializeObject(model2));

            }
            catch
            {
                // An exception from the save, the deserialization or the message check ends here
                // with ReCode 0, since model2 never reached ReCode 1 on those paths.
                model2.ReMessage = "注册过程出现错误,请联系软件开发商!";
                return (JsonConvert.SerializeObject(model2));
            }
        }



        /// <summary>
        /// Saves in two stages: a local upsert into Wlt_Sys_RegMain, then an HTTP post of the same
        /// fields to the registration service. A failure in either stage returns the network-error
        /// message, and a local failure skips the post.
        /// </summary>
        private string SaveRegistInfo(RegisterInfoEntity data)
        {
            UtilityClass untiy = new UtilityClass();
            GenerateId();
            // CodeNumber identifies the company's registration row. Both the existence check and
            // the write key on it, so repeated submits overwrite one row instead of adding rows.
            string CodeNumber = untiy.GetCodeNumberForRegister(SessionManager.CompanyID);

            RegisterReturnModel returnResult;

            PostData postData = new PostData();

            ReturnModel returnmodel2 = new ReturnModel();
            returnmodel2.ReCode = 0;
            bool isexist = false;
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                try
                {
                    var paraString = new SqlDbParameters();
                    paraString.Add("@CodeNumber", CodeNumber);
                    var testsql = $@" SELECT COUNT(*) FROM dbo.Wlt_Sys_RegMain WHERE CodeNumber=@CodeNumber ";
                    var count = db.QueryDataTable(testsql, paraString);

                    // COUNT(*) comes back as an int, so the cast is direct. Any count above zero
                    // switches the write to UPDATE.
                    if ((int)count.Rows[0][0] > 0)
                    {
                        isexist = true;
                    }

                    var parms = new SqlDbParameters();
                    parms.Add("@CodeNumber", CodeNumber);
                    parms.Add("@DesCode", data.Descode.Trim());
                    parms.Add("@Company", data.Company.Trim());                 //公司名称
                    parms.Add("@ProName", data.ProName.Trim());                 //省份
                    parms.Add("@CityName", data.CityName.Trim());               //城市
                    parms.Add("@Person", data.Person.Trim());                   //联系人
                    parms.Add("@Mobile", data.Mobile.Trim());                   //联系手机
                    parms.Add("@RegUserNum", data.ReguserNum.Trim());           //用户数
                    // Strips the single quotes that Initialize wraps around PayType.
                    parms.Add("@PayType", data.PayType.Trim(new char[] { '\'' })); //付款方式
                    parms.Add("@RegTypeID", "00001");
                    parms.Add("@EditionCode", "TYFX");
                    parms.Add("@GraspEdition",untiy.GetDogNo(SessionManager.CompanyID));
                    // Every save, whether new or repeated, sets RegStatus to 0 and Comment to
                    // empty. The UPDATE writes the same values as literals.
                    parms.Add("@RegStatus", "0");
                    parms.Add("@Comment", "");

                    string SQL = "";
                    if (isexist)
                    {
                        SQL = $@"UPDATE dbo.Wlt_Sys_RegMain SET DesCode=@DesCode,Company=@Company,ProName=@ProName,CityName=@CityName,Person=@Person,Mobile=@Mobile,
	                                                    RegUserNum=@RegUserNum,PayType=@PayType,RegTypeID=@RegTypeID,EditionCode=@EditionCode,GraspEdition=@GraspEdition,RegStatus='0',Comment=''
                                                    WHERE CodeNumber=@CodeNumber    ";
                    }
                    else
                    {
                        SQL = $@"INSERT INTO dbo.Wlt_Sys_RegMain ( CodeNumber, DesCode, Company, ProName,CityName, Person, Mobile, 
	                                                    RegUserNum,PayType, RegTypeID, EditionCode, GraspEdition, RegStatus, Comment )
                                                    VALUES  ( @CodeNumber, @DesCode,@Company,@ProName,@CityName,@Person,@Mobile,@RegUserNum,@PayType, @RegTypeID,
                                                              @EditionCode,@GraspEdition,@RegStatus, @Comment ) ";
                    }
                    db.Execute(SQL, parms);
                }
                catch (Exception)
                {
                    // Returning here means the remote service is not called when the local write
                    // fails.
                    returnmodel2.ReMessage = "注册时发生网络错误，请重试！";
                    return (JsonConvert.SerializeObject(returnmodel2));
                }
            }

            try
            {
                Dictionary<string, object> model = new Dictionary<string, object>();
                model.Add("DesCode", data.Descode.Trim());
                model.Add("ProductCode", "WLTS3X3");
                model.Add("GraspEdition", "TYFX");          //S3名称 
                model.Add("GraspDogNo", untiy.GetDogNo(SessionManager.CompanyID));
                model.Add("CodeNumber", CodeNumber);
                model.Add("PayType", data.PayType.Trim().Trim(new char[] { '\'' }));
                model.Add("RegType", "00001");
                model.Add("RegUserNum", data.ReguserNum.Trim());        //用户数
                model.Add("Version", untiy.GetWLTVersion() );  //产品版本
                model.Add("ProName", data.ProName.Trim());          //省份
                model.Add("CityName", data.CityName.Trim());        //城市
                model.Add("Compary", data.Company.Trim());          //公司名称
                model.Add("Person", data.Person.Trim());            //联系人
                model.Add("Mobile", data.Mobile.Trim());            //电话
               
                
                // The request timestamp uses the yyyyMMddHHmmss layout, fourteen digits with no
                // separators.
                postData.Date = DateTime.Now.ToString("yyyyMMddHHmmss");
                postData.Method= "SubmitProductReg";
                postData.Token="";
                postData.ReqData = model;

                // Only the remote ReMessage is copied into the result. Submit then judges the
                // outcome from that text. HTTP or deserialization failures fall into the catch
                // below.
                returnResult=JsonConvert.DeserializeObject<RegisterReturnModel>(untiy.HttpPost("http://register.example/MD5Decrypt.asmx/SubmitProductReg", postData));
                returnmodel2.ReMessage = returnResult.ReMessage;
                return (JsonConvert.SerializeObject(returnmodel2));
            }
            catch (Exception)
            {
                returnmodel2.ReMessage = "注册时发生网络错误，请重试！";
                return (JsonConvert.SerializeObject(returnmodel2));
            }
        }

        /// <summary>
        /// 获取注册信息
        /// </summary>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public DataTable GetRegisterMain(long companyID)
        {
            // Looks up the company's saved registration by code number and returns at most one
            // row. Any failure is rethrown as a plain Exception carrying only the original
            // message.
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    UtilityClass untiy = new UtilityClass();
                    string CodeNumber = untiy.GetCodeNumberForRegister(companyID);

                    var parms = new SqlDbParameters();
                    parms.Add("@CodeNumber", CodeNumber);

                    var query = $@"SELECT TOP 1 SysID, DesCode, Company, ProName, CityName, Person, Mobile, RegUserNum, PayType
                                                        FROM    dbo.Wlt_Sys_RegMain
                                                        WHERE   CodeNumber = @CodeNumber; ";
                    var dt = db.QueryDataTable(query, parms);
                    return dt;
                }
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Loads the embedded province/city XML resource. Each child element of the ProvinceCity
        /// root becomes a Province whose PID and ProvinceName both hold the element name.
        /// </summary>
        public List<Province> Provincelist()
        {
            List<Province> result = new List<Province>();            
            XmlDocument doc = new XmlDocument();
            Assembly nAssembly = Assembly.GetExecutingAssembly();           
            string nPath = nAssembly.GetName().Name + ".UIPage.Other.省市区.xml";
            Stream stream = nAssembly.GetManifestResourceStream(nPath);
            doc.Load(stream);
            XmlNode pNodeResult = doc.SelectSingleNode("/ProvinceCity");
            foreach (XmlNode child in pNodeResult.ChildNodes)
            {
                Province Province = new PhoneRegister.Province();
                Province.PID = child.Name;
                Province.ProvinceName = child.Name;
                result.Add(Province);

            }
            return result;
        }
        /// <summary>
        /// Serializes Citylist's result for callers that need JSON text.
        /// </summary>
        public string GetCityList(string pid)
        {
            return (JsonConvert.SerializeObject(this.Citylist(pid)));
        }
        /// <summary>
        /// Returns the City elements under the province element named pid. Each Name attribute is
        /// used as both CID and CityName, and ZipCode is left unset.
        /// </summary>
        [WebMethod]
        public List<City> Citylist(string pid)
        {
            XmlDocument doc = new XmlDocument();
            List<City> result = new List<City>();
            Assembly nAssembly = Assembly.GetExecutingAssembly();
            string nPath = nAssembly.GetName().Name + ".UIPage.Other.省市区.xml";
            Stream stream = nAssembly.GetManifestResourceStream(nPath);
            doc.Load(stream);


            // pid is spliced into the XPath as an element name. An empty pid gives
            // /ProvinceCity//City, which matches City elements at any depth, and a pid with no
            // matching element gives an empty list.
            string xnlPath = string.Format("/ProvinceCity/{0}/City", pid);
            foreach (XmlNode child in doc.SelectNodes(xnlPath))
            {
                City City = new PhoneRegister.City();
                // A City element without a Name attribute makes Attributes["Name"] null, and this
                // line then throws.
                City.CID = child.Attributes["Name"].Value;
                City.PID = pid;
                City.CityName = child.Attributes["Name"].Value;
                result.Add(City);
            }
            return result;         
        }
        /// <summary>
        /// Multiplies (byte + 1) over the 16 bytes of a new GUID. It then subtracts the current
        /// tick count and formats the difference as lowercase hexadecimal.
        /// </summary>
        private string GenerateId()
        {
            Int64 shortid = 1;
            byte[] bytes = Guid.NewGuid().ToByteArray();
            foreach (byte b in bytes)
            {
                shortid *= ((int)b + 1);
            }
            return String.Format("{0:x}", shortid - DateTime.Now.Ticks);
        }

        /// <summary>
        /// Returns a blocking message or an empty string. The empty string comes back only when an
        /// EndDate value exists and is not earlier than now.
        /// </summary>
        public string BoolS3RegExpire()
        {
            string nSubMsg = string.Empty;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The end date is read from the second row of the AccountNum/EndDate union. With
                // fewer than two rows, nSubMsg stays empty and the not-registered message is
                // returned.
                string sqlv = string.Format(@"    SELECT subvalue FROM Sys_SysData where SubName ='AccountNum'
                                                    UNION ALL
                                                    SELECT ISNULL(subvalue,'') subvalue FROM Sys_SysData where SubName ='EndDate'");
                DataTable dtsysdata = db.QueryDataTable(sqlv);
                if (dtsysdata.Rows.Count>1)
                {
                    nSubMsg = dtsysdata.Rows[1][0].ToString().Trim(); 
                }
                if (!string.IsNullOrEmpty(nSubMsg))
                {
                    // Convert.ToDateTime throws FormatException on text it cannot parse, and
                    // nothing in this method catches it.
                    DateTime dt1 = Convert.ToDateTime(nSubMsg);
                    DateTime dt2 = DateTime.Now;
                    TimeSpan dts1 = new TimeSpan(dt2.Ticks);
                    // dts2 is the end date minus now. An end date at midnight of today is already
                    // a fraction of a day negative, so it counts as expired.
                    TimeSpan dts2 = new TimeSpan(dt1.Ticks).Subtract(dts1);
                    if (dts2.TotalDays < 0)
                    {
                        return "您的S3系统已到期,暂不支持注册手机版!";
                    }
                    
                }
                else
                {
                    return "您还没注册S3系统,请先注册!";
                }
                
                return "";
            }
        }

        #region model

        /// <summary>
        /// Plain carrier built by Provincelist. PID and ProvinceName hold the same element name.
        /// </summary>
        public class Province
        {
            public String PID { set; get; }
            public String ProvinceName { set; get; }
        }

        /// <summary>
        /// Plain carrier built by Citylist. CID and CityName hold the same Name attribute, and
        /// Citylist leaves ZipCode unset.
        /// </summary>
        public class City
        {
            public String CID { set; get; }
            public String PID { set; get; }
            public String CityName { set; get; }
            public String ZipCode { set; get; }
        }

        #endregion
    }
    /// <summary>
    /// Form payload posted to Submit. JsonProperty maps the client's lower-case keys, and every
    /// field arrives as a string, including the user count, which Submit trims and validates.
    /// </summary>
    public class RegisterInfoEntity
    {
        [JsonProperty("subnumber")]
        public string SubNumber { set; get; }
        [JsonProperty("descode")]
        public string Descode { set; get; }
        [JsonProperty("company")]
        public string Company { set; get; }
        [JsonProperty("person")]
        public string Person { set; get; }
        [JsonProperty("mobile")]
        public string Mobile { set; get; }
        [JsonProperty("regusernum")]
        public string ReguserNum { set; get; }
        [JsonProperty("paytype")]
        public string PayType { set; get; }
        [JsonProperty("proname")]
        public string ProName { set; get; }
        [JsonProperty("cityname")]
        public string CityName { set; get; }
    }
    /// <summary>
    /// Result returned to the page: ReCode 1 marks a successful submit and 0 anything else, with
    /// ReMessage as the text to show.
    /// </summary>
    public class ReturnModel
    {
        public int ReCode { get; set; }
        public string ReMessage { get; set; }
    }
    /// <summary>
    /// Shape of the remote registration service reply. Unlike ReturnModel, its ReCode is a string.
    /// </summary>
    public class RegisterReturnModel
    {
        public string ReCode { get; set; }
        public string ReMessage { get; set; }
        public Object ReValue { get; set; }
    }
}
