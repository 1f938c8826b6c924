/*
 * Registration page that shows and submits a company's product registration. Initialize fills
 * Context with three things: a province list read from an embedded province/city XML resource, the
 * saved registration detail for the session company (or defaults), and the cities of the saved
 * province. Submit validates the posted fields and hands off to SaveRegistInfo. That method first
 * registers remotely through a SOAP call and then inserts or updates the local Wlt_Sys_RegMain row
 * keyed by the encrypted code. Provincelist and Citylist reopen the XML resource on every call,
 * and Citylist is also exposed as a web method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using static TelriDor.VelraLia.UIPage.Register.PhoneRegister;
using TelriDor.VelraLia.UIPage.Other;
using System.Web;
using TelriDor.Versions;
using TelriDor.VelraLia.Common;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Xml;
using System.IO;
using TelriDor.VelraLia.UIPage.Center;
using TelriDor.Web.Config;
using TelriDor.Web;

namespace TelriDor.VelraLia.UIPage.Register
{
    public class PhoneRegisterFunction : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            #region 注册
            Context["text"] = "未注册!";
            var province_list = Provincelist();
            string plist = "";
            foreach (var a in province_list)
            {
                // Builds "PID=Name" pairs joined by commas, then Trim drops the trailing comma;
                // for example, provinces A and B give "A=A,B=B".
                plist += a.PID + "=" + a.ProvinceName + ",";
            }
            Context["provincelist"] = plist.Trim(',');

            //注册下拉列表选中
            DataTable dt = this.GetRegisterMain(SessionManager.CompanyID);

            // These defaults reach Context when the registration query returns no row, so a new
            // company sees pay type 00003 and 北京 as province and city.
            string descode = "", company = "", person = "", mobile = "";
            decimal regusernum = 0;
            string paytype = "00003";
            string proName = "北京";
            string cityName = "北京";

            // GetRegisterMain selects TOP 1, so this loop runs at most once; with more rows the
            // last one would win.
            foreach (DataRow row in dt.Rows)
            {
                descode = row["DesCode"].ToString();
                company = row["Company"].ToString();
                person = row["Person"].ToString();
                mobile = row["Mobile"].ToString();
                // A blank RegUserNum becomes 0, while a non-numeric one makes Convert.ToDecimal
                // throw out of Initialize.
                regusernum = string.IsNullOrWhiteSpace(row["RegUserNum"].ToString()) ? Convert.ToDecimal(0) : Convert.ToDecimal(row["RegUserNum"].ToString());
                paytype = row["PayType"].ToString();
                proName = row["ProName"].ToString();
                cityName = row["CityName"].ToString();
            }
            Context["descode"] = descode;
            Context["company"] = company;
            Context["person"] = person;
            Context["mobile"] = mobile;
            Context["regusernum"] = regusernum;
            Context["paytype"] = paytype;
            Context["proname"] = proName;
            Context["cityname"] = cityName;

            // The city list is looked up with the saved province name as the province path, so it only
            // finds cities when that name is a province element in the XML.
            var city_list = Citylist(proName);
            string clist = "";
            foreach (var a in city_list)
            {
                // Each entry pairs the province with the city's Name attribute, since Citylist
                // stores that name as CID.
                clist += a.PID + "=" + a.CID + ",";
            }
            Context["citylist"] = clist.Trim(',');
            #endregion
        }

        /// <summary>
        /// 省市下来列表
        /// </summary>
        public class Province
        {
            /// <summary>
            /// 省编码
            /// </summary>
            public string PID { get; set; }

            /// <summary>
            /// 省份
            /// </summary>
            public string ProvinceName { get; set; }
        }

        /// <summary>
        /// 市下拉列表
        /// </summary>
        public class City
        {
            /// <summary>
            /// 编码
            /// </summary>
            public string CID { get; set; }

            /// <summary>
            /// 省编码
            /// </summary>
            public string PID { get; set; }

            /// <summary>
            /// 城市名称
            /// </summary>
            public string CityName { get; set; }

            /// <summary>
            /// 邮编
            /// </summary>
            public string ZipCode { get; set; }
        }

        #region 提交保存
        /// <summary>
        /// Returns a JSON ReturnModel; ReCode starts at 1, and each failed check returns with its
        /// message before anything is saved.
        /// </summary>
        [WebMethod]
        public string Submit(RegisterInfoEntity data)
        {
            int num = 0;

            ReturnModel f_getReMessage = new ReturnModel();
            f_getReMessage.ReCode = 1;

            // The pattern is anchored only at the start: one or more 1s, then one or more of the
            // digits 1 to 9 or a comma, then nine digits. For 13812345678, "1", "3" and
            // "812345678" match, and characters after a match are not checked.
            if (!Regex.Match(data.Mobile.Trim(), @"^[1]+[1,2,3,4,5,6,7,8,9]+\d{9}").Success)
            {
                f_getReMessage.ReMessage = "请输入正确的联系电话!";
                return JsonConvert.SerializeObject(f_getReMessage);
            }
            if (string.IsNullOrEmpty(data.Descode.Trim()))
            {
                f_getReMessage.ReMessage = "请输入正确的代理商编号!";
                return JsonConvert.SerializeObject(f_getReMessage);
            }
            if (string.IsNullOrEmpty(data.Company.Trim()))
            {
                f_getReMessage.ReMessage = "请输入正确的公司名称!";
                return JsonConvert.SerializeObject(f_getReMessage);
            }
            if (string.IsNullOrEmpty(data.Person.Trim()))
            {
                f_getReMessage.ReMessage = "请输入正确的联系人!";
                return JsonConvert.SerializeObject(f_getReMessage);
            }
            // Only whole numbers in int range pass; for example, "20" passes while "20.5", " " or
            // "99999999999" fails.
            if (data.ReguserNum.Trim() == "" || !int.TryParse(data.ReguserNum.Trim(), out num))
            {
                f_getReMessage.ReMessage = "请输入用户数!";
                return JsonConvert.SerializeObject(f_getReMessage);
            }
            string result = string.Empty;
            try
            {
                // ReCode becomes 0 whenever SaveRegistInfo returns. That method returns its error
                // text for the failures it catches instead of throwing, so ReMessage can carry
                // either the remote answer or a network-error message.
                result = this.SaveRegistInfo(data);
                f_getReMessage.ReCode = 0;
                f_getReMessage.ReMessage = result;
                return JsonConvert.SerializeObject(f_getReMessage);
            }
            catch (Exception f_ex)
            {
                // Reached only by an exception escaping SaveRegistInfo; the exception's detail is
                // not returned to the client.
                f_getReMessage.ReMessage = "注册过程出现错误,请联系软件开发商!";
                return JsonConvert.SerializeObject(f_getReMessage);
            }

        }

        /// <summary>
        /// 保存注册体验的数据
        /// </summary>
        /// <returns></returns>
        private string SaveRegistInfo(RegisterInfoEntity data)
        {
            string str_msg = string.Empty;
            string codeNumber = GenerateId();
            string key = "<AES_KEY>";
            string codeKey = "WLTS3X3_" + GetDog();

            // keys, the output of DES.AesEncryptor_Base64 on the product prefix plus GetDog's
            // result, serves two purposes: it is the CodeNumber sent to the remote service and the
            // key that decides update versus insert in Wlt_Sys_RegMain.
            string keys = DES.AesEncryptor_Base64(codeKey, key);
            RegisterReturnModel registerReturn = new RegisterReturnModel();
            try
            {
                //公司注册在稽心平台上--这是远程调用 

                Hashtable ht = new Hashtable();
                // Key/value pairs passed with the SubmitProductReg method name to
                // QuerySoapWebService; key spellings such as Compary are used as they stand.
                ht.Add("DesCode", data.Descode.Trim());
                ht.Add("ProductCode", "WLTS3X3");
                ht.Add("GraspEdition", "TYFX");
                ht.Add("GraspDogNo", GetDog());
                ht.Add("CodeNumber", keys);
                ht.Add("PayType", data.PayType.Trim());
                ht.Add("RegType", "00001");
                ht.Add("RegUserNum", data.ReguserNum.Trim());
                ht.Add("Version", "v3.0");
                ht.Add("ProName", data.ProName.Trim());
                ht.Add("CityName", data.CityName.Trim());
                ht.Add("Compary", data.Company.Trim());
                ht.Add("Person", data.Person.Trim());
                ht.Add("Mobile", data.Mobile.Trim());
                //通过ws调用远程注册方法，获取注册到稽心平台的信息
                var text = SOAPPostHelper.QuerySoapWebService("http://reg.example/MD5Decrypt.asmx", "SubmitProductReg", ht);
                //序例化返回的值
                registerReturn = JsonConvert.DeserializeObject<RegisterReturnModel>(text);
            }
            catch (Exception ex)
            {
                // A failed remote call returns before any local write, so no Wlt_Sys_RegMain row
                // is touched.
                return "注册时发生网络错误，请重试！";
            }
            //获取返回的结果
            if (registerReturn != null)
            {
                // Only a non-null reply sets str_msg; an empty reply deserializes to null, which
                // leaves the message empty while the local row is still written.
                str_msg = registerReturn.ReMessage;
            }

            bool isExits = false;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                try
                {
                    #region 注册本地数据
                    SqlDbParameters dp = new SqlDbParameters();
                    dp.Add("@CodeNumber", keys);
                    //判断是否已注册
                    string strSql = " SELECT COUNT(*) FROM dbo.Wlt_Sys_RegMain WHERE CodeNumber=@CodeNumber ";
                    DataTable dtSource = db.QueryDataTable(strSql, dp);
                    // Any positive count marks the code as registered and switches the write to
                    // UPDATE.
                    if (dtSource.Rows.Count > 0 && Convert.ToInt32(dtSource.Rows[0][0]) > 0)
                    {
                        isExits = true;
                    }

                    SqlDbParameters dpss = new SqlDbParameters();
                    dpss.Add("@CodeNumber", keys);
                    dpss.Add("@DesCode", data.Descode.Trim());
                    dpss.Add("@Company", data.Company.Trim());
                    dpss.Add("@ProName", data.ProName.Trim());
                    dpss.Add("@CityName", data.CityName.Trim());
                    dpss.Add("@Person", data.Person.Trim());
                    dpss.Add("@Mobile", data.Mobile.Trim());
                    dpss.Add("@RegUserNum", data.ReguserNum.Trim());
                    dpss.Add("@PayType", data.PayType.Trim());
                    dpss.Add("@RegTypeID", "00001");
                    dpss.Add("@EditionCode", "TYFX");
                    dpss.Add("@GraspEdition", GetDog());
                    dpss.Add("@RegStatus", "0");
                    dpss.Add("@Comment", "");
                    string dbProcWltName = "";
                    if (isExits)
                    {
                        // The update sets RegStatus to '0' and Comment to empty as literals, so
                        // @RegStatus and @Comment are used only by the insert.
                        dbProcWltName = $@"UPDATE dbo.Wlt_Sys_RegMain SET DesCode=@DesCode,Company=@Company,ProName=@ProName,CityName=@CityName,Person=@Person,Mobile=@Mobile,
	                                                    RegUserNum=@RegUserNum,PayType=@PayType,RegTypeID=@RegTypeID,EditionCode=@EditionCode,GraspEdition=@GraspEdition,RegStatus='0',Comment=''
                                                    WHERE CodeNumber=@CodeNumber    ";
                    }
                    else
                    {
                        dbProcWltName = $@"INSERT INTO dbo.Wlt_Sys_RegMain ( CodeNumber, DesCode, Company, ProName,CityName, Person, Mobile, 
	                                                    RegUserNum,PayType, RegTypeID, EditionCode, GraspEdition, RegStatus, Comment )
                                                    VALUES  ( @CodeNumber, @DesCode,@Company,@ProName,@CityName,@Person,@Mobile,@RegUserNum,@PayType, @RegTypeID,
                                                              @EditionCode,@GraspEdition,@RegStatus, @Comment ) ";
                    }
                    // Both branches run through CustomDapperExtensions.Execute with the same
                    // parameter set, and its affected-row count is not checked.
                    CustomDapperExtensions.Execute(db, dbProcWltName, dpss, null, null, null);
                    #endregion

                    // The remote message is returned after the local save, so the caller shows the
                    // registration service's text.
                    return str_msg;
                }
                catch (Exception ex)
                {
                    // Database failures return the same network-error text as a failed remote
                    // call.
                    return "注册时发生网络错误，请重试！";
                }
            }
        }

        /// <summary>
        /// Reads the registration detail from Wlt_Sys_RegDetail for the CodeNumber that
        /// UtilityClass.GetCodeNumberForRegister gives the company. Any error is rethrown as a
        /// plain Exception carrying only the message.
        /// </summary>
        public DataTable GetRegisterMain(long companyID)
        {
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
                {
                    UtilityClass uc = new UtilityClass();
                    string CodeNumber = uc.GetCodeNumberForRegister(companyID);

                    SqlDbParameters dp = new SqlDbParameters();
                    dp.Add("@CodeNumber", CodeNumber);
                    string strSql = $@"SELECT TOP 1 SysID,DesCode, Company, ProName, CityName,
                                                           Person, Mobile, RegUserNum, PayType
                                                    FROM [dbo].[Wlt_Sys_RegDetail] WHERE CodeNumber=@CodeNumber ; ";
                    return db.QueryDataTable(strSql, dp);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Its result is used both inside codeKey and as GraspDogNo and GraspEdition, so those
        /// values always change together.
        /// </summary>
        public string GetDog()
        {
            return "";
        }
        #endregion

        #region 加载省份下拉列表
        /// <summary>
        /// 获取省列表
        /// </summary>
        /// <returns></returns>
        public List<Province> Provincelist()
        {
            List<Province> provincelist = new List<Province>();
            XmlDocument read = new XmlDocument();
            var assembly = global::System.Reflection.Assembly.GetExecutingAssembly();
            // The embedded resource name is the assembly name followed by the resource's folder
            // path. A missing resource gives a null stream, and read.Load then fails.
            string path = assembly.GetName().Name + ".UIPage.Other.省市区.xml";
            Stream stream = assembly.GetManifestResourceStream(path);
            read.Load(stream);

            XmlNodeList rootlist = read.SelectSingleNode("/ProvinceCity").ChildNodes;
            foreach (XmlNode row in rootlist)
            {
                // Each child element of the ProvinceCity root becomes one province, with the
                // element name used as both PID and ProvinceName.
                provincelist.Add(new Province()
                {
                    PID = row.Name,
                    ProvinceName = row.Name
                });
            }
            return provincelist;
        }

        /// <summary>
        /// Returns Citylist's result serialized as a JSON array of City objects.
        /// </summary>
        public string GetCityList(string pid)
        {
            var city_list = Citylist(pid);
            return JsonConvert.SerializeObject(city_list);
        }

        /// <summary>
        /// 根据省ID获取市列表
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public List<City> Citylist(string pid)
        {
            var assembly = global::System.Reflection.Assembly.GetExecutingAssembly();
            string path = assembly.GetName().Name + ".UIPage.Other.省市区.xml";
            Stream stream = assembly.GetManifestResourceStream(path);

            XmlDocument read = new XmlDocument();
            List<City> citylist = new List<City>();
            read.Load(stream);
            // pid becomes an XPath step. An empty pid gives "/ProvinceCity//City", which selects
            // every City element under the root, and a pid that is not a valid element name makes
            // SelectNodes throw.
            string xmlPath = string.Format("/ProvinceCity/{0}/City", pid);
            XmlNodeList rootlist = read.SelectNodes(xmlPath);
            foreach (XmlNode row in rootlist)
            {
                // CID and CityName both take the City element's Name attribute, and ZipCode stays
                // null. A City element without a Name attribute throws here.
                citylist.Add(new City()
                {
                    CID = row.Attributes["Name"].Value,
                    PID = pid,
                    CityName = row.Attributes["Name"].Value
                });
            }
            return citylist;
        }
        #endregion

        /// <summary>
        /// Multiplies (b + 1) over the 16 bytes of a new GUID into a long, subtracts the current
        /// tick count and formats the result as hexadecimal. With {0:x}, a negative long prints in
        /// its 16-digit two's-complement form.
        /// </summary>
        private string GenerateId()
        {
            long value = 1L;
            byte[] bytes = Guid.NewGuid().ToByteArray();  //字节数组
            foreach (var b in bytes)
            {
                value *= (b + 1);
            }
            string code = string.Format("{0:x}", value - DateTime.Now.Ticks); //转换成十六进制
            return code;
        }
    }
}
