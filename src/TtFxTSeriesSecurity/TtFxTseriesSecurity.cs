/*
 * Runs the license dog check and the server calls around it. findDog stores the connection strings
 * in dbInfo and asks WebDog.validateDogRule for the dog state. It then fills a DogInfo from the
 * results and hands it to encryptProductInfoToDb, which picks a version number, builds a delimited
 * registration string and writes it through dataBaseOper. activateDogInformation, unbundlingUuid
 * and updateDog check local state and connectivity before calling the server, then update or
 * delete local records according to the returned DogErrorCode. All server calls go through
 * doExecServieceMenthed, and the request helpers add an encryptStr entry to the caller's
 * dictionary before serializing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web.Script.Serialization;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using Galbenia.Web.Core;
using System.Data;



namespace TtFxTSeriesSecurity
{
    public class TtFxTSeriesSecurity
    {

        public static void syncOnlineCheck(string productName, string sysdataDbConStr, string currentDbConStr, string writeLog, string towsd, int webConfigUseAcSystem=0)
        {
                // Hands the online sync to WebDog with the arguments unchanged and returns
                // nothing.
                WebDog.syncOnlineDog(productName, sysdataDbConStr, currentDbConStr, writeLog, towsd);
        }

        /// <summary>
        /// 查找软件狗
        /// </summary>
        /// <returns></returns>
        public static int findDog(string productName, string sysdataDbConStr, string currentDbConStr, string writeLog, string towsd, string isOnlineCheck = "0", int webConfigUseAcSystem = 0)
        {
            // Clears the shared dbInfo strings first, so a call that returns -101 leaves them
            // empty rather than holding the previous call's values.
            dbInfo.masterDbConStr = string.Empty;
            dbInfo.produceDbConStr = string.Empty;

            // A null or empty connection string stops the check with -101 before any database or
            // server access.
            if (string.IsNullOrEmpty(sysdataDbConStr) 
                || string.IsNullOrEmpty(currentDbConStr))
                return -101;

            // The desc methods return their input unchanged. findProductDog later reads
            // produceDbConStr from dbInfo, so these assignments must come before
            // encryptProductInfoToDb.
            dbInfo.masterDbConStr = EncryptUtils.descSysdataDbConnectionString(sysdataDbConStr);
            dbInfo.produceDbConStr = EncryptUtils.descCurrentDbConnectionString(currentDbConStr);

            int v = 0;
            //初始化pro
            dataBaseOper.createProInfo(productName, currentDbConStr);
            DogInfo verInfo = new DogInfo();

            ProductInfo udog = default(ProductInfo);
            RegisterData reg = default(RegisterData);
            CertInfo cert = default(CertInfo);

            string flag = AppUtils.getFlag();
            WebDog.oldDogFlag = false;//进行新软件狗验证判断的标识

            Dictionary<string, object> expiretime = new Dictionary<string, object>();

            // Fills udog, reg, cert and expiretime by reference, and only the else branch reads
            // them.
            WebDogMsg msg = WebDog.validateDogRule(productName, dbInfo.masterDbConStr, dbInfo.produceDbConStr, flag, ref udog, ref reg, ref cert, ref expiretime, writeLog, towsd, isOnlineCheck, "");//验证软件狗当前状态是否能够继续使用

            // The failure branch is taken only when none of the three OK flags is set. Local read,
            // web read or local write success alone is enough to reach the else branch.
            if ((msg & WebDogMsg.LOCAL_READ_OK) != WebDogMsg.LOCAL_READ_OK && (msg & WebDogMsg.WEB_READ_OK) != WebDogMsg.WEB_READ_OK && (msg & WebDogMsg.LOCAL_WRITE_OK) != WebDogMsg.LOCAL_WRITE_OK)
            {
                //软件狗过期
                if (verInfo.intDogSymbol != -1 && verInfo.ifDogValid.ToString() == "0")
                {
                    // Returns -5 without writing when the new DogInfo already shows a dog symbol
                    // other than -1 with ifDogValid 0.
                    return -5;
                }
                // In this branch the caller's setting decides isUseAcSystem, while the success
                // branch derives it from the product.
                verInfo.isUseAcSystem = webConfigUseAcSystem;
                // Writes the DogInfo defaults. Whether intDogSymbol is -1 decides which branch
                // encryptProductInfoToDb takes.
                v = encryptProductInfoToDb(productName, dbInfo.masterDbConStr, dbInfo.produceDbConStr, verInfo.intDogSymbol, verInfo.intDogUserCount, verInfo.intAccountNumber, verInfo.strRegClientName,
                              verInfo.strRegFlag, verInfo.strFirstUseDate, verInfo.strDogID, verInfo.strDogRegionCode,
                              verInfo.strUserCardNo, verInfo.strRegDate, verInfo.strDogType, verInfo.isUseAcSystem, verInfo.CentificateNo, verInfo.CentificateNum, verInfo.ifDogValid, verInfo.isTopDog, verInfo.remainDay
                              , verInfo.CorpTel, verInfo.Mobil, verInfo.EMail, verInfo.isSstages
                              , verInfo.isSstagesEndDate, verInfo.posUserCount);
                return v;
            }
            else
            {
                //当软件狗验证具备生成新的key数据条件时，生成数据
                verInfo.ifDogValid = 1;
                verInfo.isSstages = true;
                // A missing enddate gives an empty string. Otherwise the value is parsed with the
                // current culture and reformatted as yyyy-MM-dd with invariant formatting.
                verInfo.isSstagesEndDate = !expiretime.ContainsKey("enddate") ? "" : Convert.ToDateTime((string)expiretime["enddate"]).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                // Unlike enddate, rgday is indexed directly, so it must be present or a
                // KeyNotFoundException escapes findDog.
                verInfo.rgday = (string)expiretime["rgday"];
                verInfo.posDno = udog.PosDno;
                verInfo.posUserCount = udog.PosUserCount;
                // Symbol 5 is not -1, so encryptProductInfoToDb takes its found branch and maps
                // strDogType to a version.
                verInfo.intDogSymbol = 5;//软件狗状态
                verInfo.intDogUserCount = udog.UserNumber;
                verInfo.intAccountNumber = udog.AccountNumber;
                verInfo.strDogID = udog.DogNO;
                verInfo.strDogType = udog.ProductNO;
                verInfo.strRegClientName = reg.CorpName;
                verInfo.strRegFlag = reg.RegFlag.ToString();
                verInfo.strFirstUseDate = reg.FirstUseDate;
                verInfo.strDogRegionCode = reg.Area;
                verInfo.strUserCardNo = reg.UserCardNo;
                verInfo.strRegDate = reg.RegDate;
                verInfo.CorpTel = reg.CorpTel;
                verInfo.Mobil = reg.Mobil;
                verInfo.EMail = reg.EMail;
                verInfo.isTopDog = "1";
                // The product name compared here always gets 0. Any other product gets 1 only when
                // the dog's ProductNO is "06".
                verInfo.isUseAcSystem = productName == "T3" ? 0 : (udog.ProductNO == "06" ? 1 : 0);
                // Null or empty certificate codes become empty strings before the write.
                verInfo.CentificateNo = string.IsNullOrEmpty(cert.CertCode) ? "" : cert.CertCode;
                verInfo.CentificateNum = string.IsNullOrEmpty(cert.SafeCode) ? "" : cert.SafeCode;
                // Returns the positive CreateVlidate value on success, or zero or a negative code
                // on failure.
                v = encryptProductInfoToDb(productName, dbInfo.masterDbConStr, dbInfo.produceDbConStr, verInfo.intDogSymbol, verInfo.intDogUserCount, verInfo.intAccountNumber, verInfo.strRegClientName,
                             verInfo.strRegFlag, verInfo.strFirstUseDate, verInfo.strDogID, verInfo.strDogRegionCode,
                             verInfo.strUserCardNo, verInfo.strRegDate, verInfo.strDogType, verInfo.isUseAcSystem, verInfo.CentificateNo, verInfo.CentificateNum, verInfo.ifDogValid, verInfo.isTopDog, verInfo.remainDay
                             , verInfo.CorpTel, verInfo.Mobil, verInfo.EMail, verInfo.isSstages
                             , verInfo.isSstagesEndDate, verInfo.posUserCount);
                return v;
            }
        }


        /// <summary>
        /// 判定软件狗是否已经过期，超过了软件狗验证周期
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="sysdataDbConStr"></param>
        /// <param name="currentDbConStr"></param>
        /// <param name="retMsg"></param>
        /// <returns></returns>
        public static bool checkDogOutOfDateRange(string productName, string sysdataDbConStr, string currentDbConStr, ref string retMsg)
        {
            // The raw connection strings are forwarded without passing through the desc methods.
            return dataBaseOper.getDogLimitDaysOutOfDateRange(productName, sysdataDbConStr, currentDbConStr, ref retMsg);
        }

        /// <summary>
        /// 获取服务器狗信息
        /// </summary>
        /// <param name="udata"></param>
        /// <returns></returns>
        public static Dictionary<string, object> getVerificaDogInfo(Dictionary<string, object> udata, string defaultIp)
        {
            JavaScriptSerializer jsObj = new JavaScriptSerializer();

            //加密数据
            string encryptStr = AppUtils.EncryptClientData(udata);
            // Adds encryptStr to the caller's dictionary, so the caller sees the new key
            // afterwards, and a dictionary that already holds it throws ArgumentException. The
            // encrypted text is computed before the key is added.
            udata.Add("encryptStr", encryptStr);

            string jsonStr = jsObj.Serialize(udata);

            string webDatas = doExecServieceMenthed("getVerificaDogInfo", jsonStr, defaultIp);
            // The response must deserialize to a JSON object for the cast to succeed.
            return (Dictionary<string, object>)jsObj.DeserializeObject(webDatas);

        }


        /// <summary>
        /// 软件狗激活操作
        /// </summary>
        /// <returns></returns>
        public static int activateDogInformation(string productName, string sysdataDbConStr, IHashObject par, string wsd)
        {
            string msg = "";
            // Collects timestamped steps separated by ※. The text is written to the master
            // database log only on the path that reaches writeFxMasterDbLog.
            msg = msg + @"※" + string.Format("激活软件狗开始：{0}", DateTime.Now);
            int errorCode = 0;
            string masDb = EncryptUtils.descSysdataDbConnectionString(sysdataDbConStr);
            //首先验证账套是否已经激活
            errorCode = dataBaseOper.checkDogIsExists(productName, par, masDb);
            if (errorCode != 0)
            {   //已经存在账套正常使用
                errorCode = 6;
            }
            else
            {
                //调用服务器进行校验
                if (!string.IsNullOrEmpty(par.GetValue<string>("dogNumber")))
                {
                    msg = msg + @"※" + string.Format("网络查找开始：{0}", DateTime.Now);
                    if (!AppUtils.getIpConnect())
                    {
                        errorCode = 103;//标识网络故障
                    }
                    msg = msg + @"※" + string.Format("网络查找结束：{0}", DateTime.Now);

                    Dictionary<string, object> udata = new Dictionary<string, object>();
                    udata.Add("requestStamp", "");
                    udata.Add("dogNumber", par.GetValue<string>("dogNumber"));
                    udata.Add("registerCode", par.GetValue<string>("registerCode"));
                    udata.Add("dcompname", par.GetValue<string>("dcompname"));
                    udata.Add("flag", par.GetValue<string>("flag"));
                    udata.Add("version", productName);
                    // Sends this machine's hardware hash as uuid, along with the dog number,
                    // registration code, company name and flag.
                    udata.Add("uuid", AppUtils.GetHardWareInfoHash());

                    //调用主站验证方法
                    msg = msg + @"※" + string.Format("获取服务器软件狗数据开始：{0}", DateTime.Now);
                    // On code "0", the response must also pass DecryptValidServerData, otherwise
                    // its code is replaced with a nonzero value.
                    Dictionary<string, object> webDataInfo = getValidTseriesDogData(udata, wsd);
                    msg = msg + string.Format("获取服务器软件狗数据结束：{0}", DateTime.Now);
                    if (webDataInfo["DogErrorCode"].ToString() == "0")
                    {
                        // Local data is updated only on "0". updateCacheInfo takes the dictionary
                        // by ref, and the next line reads the code from whatever dictionary it
                        // leaves.
                        dataBaseOper.updateCacheInfo(ref webDataInfo, par, sysdataDbConStr, productName);
                    }
                    // The server's code becomes the result, so 0 means the activation went
                    // through.
                    errorCode = Convert.ToInt32(webDataInfo["DogErrorCode"]);
                }
                else
                {
                    errorCode = 100;

                }
                msg = msg + @"※" + string.Format("激活软件狗结束：{0}", DateTime.Now);
                dataBaseOper.writeFxMasterDbLog(productName, sysdataDbConStr, msg);
            }
            return errorCode;
        }


        /// <summary>
        /// 硬件解绑（实际执行的是更新操作）
        /// </summary>
        /// <param name="dno"></param>
        /// <param name="registerCode"></param>
        /// <param name="flag"></param>
        /// <param name="sysdataDbConStr"></param>
        /// <param name="wsd"></param>
        /// <returns></returns>
        public static string unbundlingUuid(string dno, string registerCode, int flag, string sysdataDbConStr, string wsd, string productName)
        {
            string masDb = EncryptUtils.descSysdataDbConnectionString(sysdataDbConStr);
            try
            {
                // When the dog is not bound for this flag in the master database, a fixed code is
                // returned before any network call.
                if (!dataBaseOper.checkDogIsBind(dno, flag, masDb))
                {
                    return "33554432";
                }
                //网络连通状态
                if (!AppUtils.getIpConnect())
                {
                    return "103";//标识网络故障
                }

                Dictionary<string, object> udata = new Dictionary<string, object>();
                udata.Add("dogNumber", dno);
                udata.Add("registerCode", registerCode);
                udata.Add("uuid", AppUtils.GetHardWareInfoHash());
                Dictionary<string, object> webDataInfo = UnbundlingUuid(udata, wsd);
                int returnCode = int.Parse(webDataInfo["DogErrorCode"].ToString());

                // Server codes 0 and 0x0800 (2048) both count as success and delete the local dog
                // record. Any other code is returned as text.
                if (returnCode == 0 || returnCode == 0x0800)
                {
                    dataBaseOper.DeleteDog(dno, productName, masDb);
                    return "0";
                }
                else
                {
                    return webDataInfo["DogErrorCode"].ToString();
                }
            }
            catch (Exception)
            {
                // Any exception, such as a non-numeric DogErrorCode in int.Parse or a missing key,
                // maps to this fixed string code.
                return "524288";
            }
        }

        /// <summary>
        /// 更新操作
        /// </summary>
        /// <param name="dno"></param>
        /// <returns></returns>
        public static int updateDog(string dno, string sysdataDbConStr, string productName, string wsd)
        {
            string masDb = EncryptUtils.descSysdataDbConnectionString(sysdataDbConStr);
            try
            {
                //没有传入软件狗号
                if (string.IsNullOrEmpty(dno))
                {
                    // Checks run in order: a missing dog number gives 100, not bound with flag 1
                    // gives 101, and no connectivity gives 103. Only then is the server called.
                    return 100;
                }
                //账套没有进行过解绑操作
                if (!dataBaseOper.checkDogIsBind(dno, 1, masDb))
                {
                    return 101;
                }
                //网络连通状态
                if (!AppUtils.getIpConnect())
                {
                    return 103;//标识网络故障
                }

                // Builds the request from local data, posts it to the same service method as
                // activation, and returns whatever updateFreshCacheDogData reports for the
                // response.
                Dictionary<string, object> webDataInfo = getUpdateTseriesDogData(dataBaseOper.updateSyncParams(masDb, productName, dno, 1),wsd);
                return dataBaseOper.updateFreshCacheDogData(masDb, productName, webDataInfo, 1);
            }
            catch (Exception)
            {
                // Any exception from the database, network or JSON becomes -1.
                return -1;
            }
        }



        /// <summary>
        /// 获取服务器TseriesSecurity验证狗的数据
        /// </summary>
        /// <param name="udata"></param>
        /// <returns></returns>
        public static Dictionary<string, object> getValidTseriesDogData(Dictionary<string, object> udata, string defaultIp)
        {
            JavaScriptSerializer jsObj = new JavaScriptSerializer();
            string encryptStr = AppUtils.EncryptClientData(udata);
            udata.Add("encryptStr", encryptStr);
            string jsonStr = jsObj.Serialize(udata);
            string webDatas = doExecServieceMenthed("getValidTseriesDogData", jsonStr, defaultIp);
            Dictionary<string, object> webDataInfo = (Dictionary<string, object>)jsObj.DeserializeObject(webDatas);
            // Only a success response is checked. If DecryptValidServerData returns false, the
            // code is replaced so callers treat it as a failure. Error responses pass through
            // unchanged.
            if (webDataInfo["DogErrorCode"].ToString() == "0")
            {
                if (!AppUtils.DecryptValidServerData(webDataInfo))
                    webDataInfo["DogErrorCode"] = "2097152";
            }
            return webDataInfo;

        }


        /// <summary>
        /// 获取截止日期
        /// </summary>
        /// <returns></returns>
        public static string getVerificaDate(string defaultIp)
        {
            JavaScriptSerializer jsObj = new JavaScriptSerializer();
            // Sends empty parameters and returns the deserialized value as text, so a JSON string
            // response comes back without its quotes.
            string webDatas = doExecServieceMenthed("getVerificaDate", "", defaultIp);
            Object data = jsObj.DeserializeObject(webDatas);
            return data.ToString();
        }

        /// <summary>
        /// 初始化产品信息
        /// </summary>
        /// <param name="ifFindDog"></param>
        /// <param name="personCount"></param>
        /// <param name="accountNum"></param>
        /// <param name="companyName"></param>
        /// <param name="regFlag"></param>
        /// <param name="erpUseDate"></param>
        /// <param name="erpDogNo"></param>
        /// <param name="erpAreaCode"></param>
        /// <param name="erpSeriaNo"></param>
        /// <param name="erpZCDate"></param>
        private static int encryptProductInfoToDb(string productName, string sysdataDbConStr, string currentDbConStr, int ifFindDog, int personCount, int accountNum, string companyName,
                        string regFlag, string erpUseDate, string erpDogNo, string erpAreaCode,
                        string erpSeriaNo, string erpZCDate, string dogType, int isUseAcSystem, string CentificateNo, string CentificateNum, int ifDogValid, string isTopDog, int remainDay
                        , string CorpTel, string Mobil, string EMail, bool isSstages
                        , string isSstagesEndDate, int posUser)
        {

            int returnCode = -1;
            //如果并未查询到相应的软件狗时，json为相应的格式
            int ver = 2;
            // Fields are separated by | @ # $ ^ & ; * in that order. This placeholder uses spaces
            // and fixed dates for the empty values.
            string json = "0|0@2000-01-01# $ ^ &2000-01-01;0*2000-01-01";
            Random rnd = new Random();

            // Any value other than -1, such as the 5 set by findDog on success, counts as found
            // and maps dogType through notFindProductDog. The -1 branch reads the version from the
            // database instead.
            if (ifFindDog != -1)
            {
                notFindProductDog(productName, dogType, ref ver);
                if (regFlag == "TR" || regFlag == "1")
                {
                    // A registered dog (regFlag "TR" or "1") gets full details in the form
                    // 1|1@use#dogNo$area^serial&regDate;posUser*.
                    json = "1|1@" + erpUseDate + "#" + erpDogNo + "$" + erpAreaCode + "^" + erpSeriaNo + "&" + erpZCDate + ";" + posUser + "*";
                }
                else
                {
                    // An unregistered dog is in demo mode. Area, serial and registration date stay
                    // blank or fixed, and the server date is appended after "*".
                    json = "1|0@" + erpUseDate + "#" + erpDogNo + "$ ^ &2000-01-01;" + posUser;
                    int remain = 30;//剩余演示天数
                    // The private overload falls back to the local date when the server call
                    // fails.
                    DateTime webVerify = DateTime.Parse(getVerificaDate());//从服务器端获取最新的验证日期，以免本地系统时间被修改
                    json = json + "*" + webVerify;
                    // Counts days of use so far. For example, a first use 31 days before the
                    // server date gives remain 31.
                    remain = (webVerify - Convert.ToDateTime(erpUseDate)).Days;
                    // With LimitDay 30, remain 31 or any negative remain returns -8 before
                    // anything is written, unless the server date equals the first-use date. A
                    // LimitDay of 0 always returns -8.
                    if (((remain >= WebDog.LimitDay || remain < 0) && webVerify.ToString("yyyy-MM-dd") != erpUseDate) || WebDog.LimitDay == 0)
                    {
                        returnCode = -8;
                        return returnCode;
                    }
                }
            }
            else
            {
                findProductDog(productName, dogType, ref ver);
                // With no dog found, the record is written with 5 users, 5 accounts and a blank
                // company name.
                personCount = 5;
                accountNum = 5;
                companyName = " ";

            }
            //生成唯一验证秘钥
            returnCode = AppUtils.CreateVlidate(rnd, ver);
            if (returnCode <= 0)
                return returnCode;

            //最后写入相应的注册信息
            int retwriteV = dataBaseOper.writeValidatePro(isUseAcSystem, erpDogNo, CentificateNo, CentificateNum, isTopDog, CorpTel, Mobil, EMail, isSstages
                   , isSstagesEndDate, accountNum, json, companyName, personCount, rnd, ver);

            // A failed write replaces the positive CreateVlidate result with -5.
            if (retwriteV != 0) returnCode = -5;

            return returnCode;
        }


        /// <summary>
        /// 未查到套app2.config指定的软件狗
        /// </summary>
        /// <param name="ver"></param>
        private static void notFindProductDog(string productName, string dogType, ref int ver)
        {
            // ToUpper makes the name comparison case-insensitive. The two branches differ only for
            // "06": 12 here, 14 for other products. Types outside "01" to "06" leave ver
            // unchanged.
            if (productName.ToUpper() == "T3")
            {
                switch (dogType)
                {
                    case "01":
                        ver = 0;
                        break;
                    case "02":
                        ver = 4;
                        break;
                    case "03":
                        ver = 6;
                        break;
                    case "04":
                        ver = 8;
                        break;
                    case "05":
                    case "06":
                        ver = 12;
                        break;
                }
            }
            else
            {
                switch (dogType)
                {
                    case "01":
                        ver = 0;
                        break;
                    case "02":
                        ver = 4;
                        break;
                    case "03":
                        ver = 6;
                        break;
                    case "04":
                        ver = 8;
                        break;
                    case "05":
                        ver = 12;
                        break;
                    case "06":
                        ver = 14;
                        break;
                }
            }
        }

        /// <summary>
        /// 查到该套系统指定的软件狗
        /// </summary>
        /// <param name="ver"></param>
        private static void findProductDog(string productName, string dogType, ref int ver)
        {
            // Reads the OffLine row from the account database in dbInfo.produceDbConStr, so
            // findDog must set that first.
            using (DbHelper db = AppUtils.CreateDbHelper(dbInfo.produceDbConStr))
            {
                string dog = ((IDictionary<string, object>)db.SelectFirstRow("SELECT TOP 1 SubValue FROM Sys_SysData1 WHERE SubName='OffLine'"))["subvalue"].ToString();
                if (productName.ToUpper() == "T3")
                {
                    // A value in the listed set is used directly as the version. Otherwise even
                    // values map to the next number, so "4" gives 5 and "8" gives 9, and unmatched
                    // values leave ver unchanged.
                    if (AppUtils.CheckExists(dog, "2,5,9"))
                    {
                        ver = Convert.ToInt16(dog);
                    }
                    else
                    {
                        switch (dog)
                        {
                            case "0":
                                ver = 2;
                                break;
                            case "4":
                                ver = 5;
                                break;
                            case "8":
                                ver = 9;
                                break;
                        }
                    }
                }
                else
                {
                    // Other products accept a longer list and also map "6" to 7. "05" and "06" map
                    // to 12 and 14, as in notFindProductDog.
                    if (AppUtils.CheckExists(dog, "2,5,7,9,11"))
                    {
                        ver = Convert.ToInt16(dog);
                    }
                    else
                    {
                        switch (dog)
                        {
                            case "0":
                                ver = 2;
                                break;
                            case "4":
                                ver = 5;
                                break;
                            case "6":
                                ver = 7;
                                break;
                            case "8":
                                ver = 9;
                                break;
                            case "05":
                                ver = 12;
                                break;
                            case "06":
                                ver = 14;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取验证日期方法
        /// </summary>
        /// <returns></returns>
        private static string getVerificaDate()
        {
            string date = "";
            try
            {
                // Always passes an empty defaultIp, so the default service base is used.
                string webDatas = doExecServieceMenthed("getVerificaDate", "","");
                // Strips the JSON quotes and reformats the date as yyyy-MM-dd. Any failure,
                // including a non-date error message, falls back to the local date.
                date = System.DateTime.Parse(webDatas.Replace("\"", "")).ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {
                date = System.DateTime.Now.ToString("yyyy-MM-dd");
            }
            return date;
        }

        /// <summary>
        /// 服务器调用默认处理
        /// </summary>
        /// <param name="menthed"></param>
        /// <param name="Jsparams"></param>
        /// <param name="defaultIp"></param>
        /// <returns></returns>
        private static string doExecServieceMenthed(string menthed, string Jsparams, string defaultIp)
        {
            // The method name is appended to this base as a final path segment.
            string defaultUrl = "http://license-server.example/Api/GWSApi";
            // A defaultIp equal to this marker value, compared case-insensitively after trimming,
            // switches to a second host and writes a marker line to a local file.
            if (!string.IsNullOrEmpty(defaultIp) && defaultIp.ToUpper().Trim() == "D753C1D5-7DF5-411D-AF65-F096630C25E9")
            {
                defaultUrl = "http://203.0.113.10/Api/GWSApi";
                writeTxtFile("TtFxTseriesBeginTest");
            }
            string url = $"{defaultUrl}/{menthed}";
            object outObj = WSHelper.NIWS( url, Jsparams, defaultIp);
            // A returned Exception becomes its message text, which callers then deserialize in
            // place of a response body.
            if (outObj is Exception)
            {
                Exception ex = outObj as Exception;
                return ex.Message;
            }
            else
                return (string)outObj;
        }

        //临时调试方法
        private static void writeTxtFile(string msg)
        {
            try
            {
                // File.Create overwrites the file, so only the latest message remains. IO errors
                // are ignored.
                FileStream fileStream = File.Create(@"C:/TtFxTseriesTest.txt");
                StreamWriter streamWriter = new StreamWriter(fileStream);

                streamWriter.WriteLine(msg);
                streamWriter.Close();
                fileStream.Close();
            }
            catch
            {
            }
        }



        /// <summary>
        /// 获取同步软件狗参数（in 内部使用）
        /// </summary>
        /// <param name="dogNo"></param>
        /// <param name="registercode"></param>
        /// <param name="version"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        private static Dictionary<string, string> SyncParams(string dogNo = "", string registercode = "", string version = "", int flag = 1)
        {
            // Returns one entry keyed by dogNo. Its value joins dogNo, registercode, version and
            // the hardware hash with semicolons, for example "A;R;V;" followed by the hash.
            return new Dictionary<string, string> { { dogNo, String.Concat(dogNo, ";", registercode, ";", version, ";", AppUtils.GetHardWareInfoHash()) } };
        }

        /// <summary>
        /// 解绑操作
        /// </summary>
        /// <param name="udata"></param>
        /// <returns></returns>
        private static Dictionary<string, object> UnbundlingUuid(Dictionary<string, object> udata, string defaultIp)
        {
            JavaScriptSerializer jsObj = new JavaScriptSerializer();
            string encryptStr = AppUtils.EncryptClientData(udata);
            // Like the other request helpers, this adds encryptStr to the caller's dictionary
            // before serializing it.
            udata.Add("encryptStr", encryptStr);
            string jsonStr = jsObj.Serialize(udata);
            string webDatas = doExecServieceMenthed("UnbundlingUuid", jsonStr,defaultIp);
            return (Dictionary<string, object>)jsObj.DeserializeObject(webDatas);
        }

        /// <summary>
        /// 获取更新的数据
        /// </summary>
        /// <param name="udata"></param>
        /// <param name="defaultIp"></param>
        /// <returns></returns>
        private static Dictionary<string, object> getUpdateTseriesDogData(Dictionary<string, object> udata, string defaultIp)
        {
            JavaScriptSerializer jsObj = new JavaScriptSerializer();
            string encryptStr = AppUtils.EncryptClientData(udata);
            udata.Add("encryptStr", encryptStr);
            string jsonStr = jsObj.Serialize(udata);
            // Posts to the same service method as getValidTseriesDogData and applies the same
            // decryption check to a success response.
            string webDatas = doExecServieceMenthed("getValidTseriesDogData", jsonStr,defaultIp);
            Dictionary<string, object> webDataInfo = (Dictionary<string, object>)jsObj.DeserializeObject(webDatas);
            if (webDataInfo["DogErrorCode"].ToString() == "0")
            {
                if (!AppUtils.DecryptValidServerData(webDataInfo))
                    webDataInfo["DogErrorCode"] = "2097152";
            }
            return webDataInfo;
        }

    }
}
