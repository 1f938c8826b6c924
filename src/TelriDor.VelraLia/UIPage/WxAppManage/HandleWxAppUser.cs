/*
 * Backs a page for adding or editing a WeChat app user tied to an app-enabled operator. Initialize
 * fills the page context with the operator list and, when editing, the stored row. Save validates
 * the posted entity and rejects duplicate mobiles. It then pushes the user to a remote service and
 * writes the local table only if that call succeeds. GetWxAppUser, GetUserList and GetAccountInfo
 * supply the lookups, and HttpPost carries the remote request.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using JalviTec.ORM;
using TelriDor.VelraLia.UIPage.Other;

namespace TelriDor.VelraLia.UIPage.WxAppManage {
    /// <summary>
    /// Query parameters for the page; SysID stays "0" unless a record id is passed, and every
    /// branch below treats "0" as add mode.
    /// </summary>
    [Serializable]
    public class HandleWxAppUserParams : PageBaseParams {
        /// <summary>
        /// 编辑状态
        /// </summary>
		public String SysID { get; set; } = "0";			//新增或者编辑状态,0表示新增操作
    }

    /// <summary>
    /// Page controller: Initialize renders the form, and Save is the web method the form posts back
    /// to.
    /// </summary>
    public class HandleWxAppUser : ParamsPagerController<HandleWxAppUserParams> {

        public ILogger _logger { get; set; }
        public HandleWxAppUser()
            : base() {
            // The logger comes from the IoC container; Save uses it to record every message the
            // remote service returns.
            _logger = IocInstance.Resolve<ILogger>();
        }

        /// <summary>
        /// Fills the context keys the view reads: userlist, title, sysid, loginid, mobile, person,
        /// password and the edit flag.
        /// </summary>
        public override void Initialize() {
            //在这个函数里添加各种初始化
            base.Initialize();

            string sysid = "0",
                     loginid = "",
                    mobile = "",
                   person = "",
                   password = "",
                   strtitle = "新增用户";
            //用来判断操作的状态，是新增还是编辑
            base.Context["edit"] = false;

            // Builds "EID=FullName" pairs joined by commas; rows (5,"A") and (7,"B") give
            // "5=A,7=B," before the trailing comma is trimmed.
            string userlist = "";
            DataTable dtTmp = GetUserList();
            foreach (DataRow dr1 in dtTmp.Rows) {
                userlist = userlist + dr1["EID"].ToString() + "=" + dr1["FullName"].ToString() + ","; 
            }

            userlist = userlist.Trim().TrimEnd(',');

            //编辑
            if (pageParams.SysID != "0") {
                //设定现实的标题为编辑状态
                strtitle = "修改用户";
                base.Context["edit"] = true;
                // If no live row matches SysID, the loop runs zero times and the form shows empty
                // fields with sysid "0", though edit stays true.
                DataTable dt = GetWxAppUser(pageParams.SysID);
                foreach (DataRow dr in dt.Rows) {
                    sysid = dr["SysID"].ToString();
                    loginid = dr["LoginID"].ToString();
                    mobile = dr["Mobile"].ToString();
                    person = dr["Person"].ToString();
                    // The stored password is never sent to the page; a blank password field on
                    // save means keep the old one.
                    password = "";
                }
            }else {
                // In add mode the first operator is preselected, so an empty operator list leaves
                // loginid blank and Save will reject it.
                if (dtTmp.Rows.Count > 0)
                    loginid = dtTmp.Rows[0]["EID"].ToString();
            }

            base.Context["userlist"] = userlist;
            base.Context["title"] = strtitle;
            base.Context["sysid"] = sysid;
            base.Context["loginid"] = loginid;
            base.Context["mobile"] = mobile;
            base.Context["person"] = person;
            base.Context["password"] = password;
        }

        [WebMethod()]
        public string Save(HandleWxAppUserEntity data) {
            UtilityClass uc = new UtilityClass();
            ReturnModel res = new ReturnModel();
            res.ResCode = "0";
            try {

                // The mobile must be exactly eleven digits starting with 1.
                if (!Regex.Match(data.Mobile.Trim(), @"^[1]\d{10}$").Success) {
                    res.ResMessage = "手机号格式有误，请重新输入!";
                    return JsonConvert.SerializeObject(res);
                }
                // A blank password skips the letters-and-digits check; only non-blank passwords
                // must be alphanumeric.
                if (!string.IsNullOrEmpty(data.PassWord.Trim())) {
                    if (!Regex.Match(data.PassWord.Trim(), @"^[A-Za-z0-9]+$").Success) {
                        res.ResMessage = "密码只支持数字跟字母!";
                        return JsonConvert.SerializeObject(res);
                    }
                }
                // Editing with a blank password reloads the stored one so the remote push and the
                // UPDATE both keep it; a new user with a blank password is saved blank.
                if (data.SysID != "0" && string.IsNullOrEmpty(data.PassWord.Trim())) {
                    //编辑时密码留空则保留原密码
                    DataTable dtOld = GetWxAppUser(data.SysID.Trim());
                    if (dtOld.Rows.Count > 0)
                        data.PassWord = dtOld.Rows[0]["PassWord"].ToString();
                }
                // An empty or "0" LoginID means no operator was chosen.
                if (string.IsNullOrEmpty(data.LoginID.Trim()) || data.LoginID.Trim() == "0") {
                    res.ResMessage = "必须设置对应操作员!";
                    return JsonConvert.SerializeObject(res);
                }

                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create()) {
                    SqlDbParameters pars = new SqlDbParameters();

                    pars.Add("@LoginID", data.LoginID.Trim());
                    pars.Add("@Mobile", data.Mobile.Trim());
                    pars.Add("@Person", data.Person.Trim());
                    pars.Add("@PassWord", data.PassWord.Trim());
                    // One parameter set serves the duplicate check, the INSERT and the UPDATE;
                    // @SysID is unused by the INSERT.
                    pars.Add("@SysID", data.SysID.Trim());

                    string strWhere = "";
                    // When editing, the row's own SysID is excluded so keeping an unchanged mobile
                    // is not counted as a duplicate.
                    if(data.SysID != "0") {
                        strWhere += " AND SysID!=@SysID ";
                    }

                    string strSql = $@"
                        SELECT COUNT(*) FROM dbo.Ralmevel_Sys_WeChatUser WHERE Deleted=0 AND Mobile=@Mobile {strWhere}
                    ";
                    if (db.ExecuteSingle<int>(0, strSql, pars) > 0) {
                        res.ResMessage = "手机号重复!";
                        return JsonConvert.SerializeObject(res);
                    }

                    // The company code number and the account AGUID identify this tenant to the
                    // remote service.
                    string strCodeNumber = uc.GetCodeNumber(SessionManager.CompanyID);
                    string ZTCode = GetAccountInfo();

                    // Envelope for the remote call; Date is local time as yyyyMMddHHmmss, such as
                    // 20240101093000 style.
                    PostData data1 = new PostData {
                        ProductID = "WLTS3",
                        Version = "1.0",
                        Sign = "",
                        Method = "ServerApiInterface",
                        Date = global::System.DateTime.Now.ToString("yyyyMMddHHmmss")
                    };
                    Dictionary<string, Object> PostReqData = new Dictionary<string, Object>();
                    List<ZTUserModel> userList = new List<ZTUserModel>();
                    ZTUserModel m = new ZTUserModel();
                    m.CodeNumber = strCodeNumber;
                    m.ZTCode = ZTCode;
                    m.UserID = data.LoginID.Trim();
                    m.PassWord = data.PassWord.Trim();
                    m.Mobile = data.Mobile.Trim();
                    m.Person = data.Person.Trim();
                    m.Comment = "";
                    userList.Add(m);
                    // Sends a one-element user list in AddModify mode, so the same request covers
                    // both new and edited users.
                    PostReqData.Add("DataMode", "AddModify");
                    PostReqData.Add("UserData", userList);
                    data1.ReqData = PostReqData;
                    string urlData = JsonConvert.SerializeObject(data1);
                    string s = HttpPost("https://api.example/api/Backstage/SubmitServerZTUser", urlData);
                    ReturnModel poModel = JsonConvert.DeserializeObject<ReturnModel>(s);
                    _logger.Warn(poModel.ResMessage);
                    // The remote service signals failure with ResCode "0"; its message is passed
                    // back and the local table is left untouched.
                    if (poModel.ResCode == "0") {
                        res.ResMessage = poModel.ResMessage;
                        return JsonConvert.SerializeObject(res);
                    }

                    // The remote push comes first, so a failed local write after a successful push
                    // leaves the two sides out of step.
                    if (data.SysID == "0") {
                        strSql = $@"
                            INSERT INTO dbo.Ralmevel_Sys_WeChatUser ( WeChatID, LoginID, Mobile, Person, PassWord, Deleted, Comment )
                            VALUES	(   '', -- WeChatID - varchar(100)
		                                @LoginID, -- LoginID - int
		                                @Mobile, -- Mobile - varchar(50)
		                                @Person, -- Person - varchar(200)
		                                @PassWord, -- PassWord - varchar(100)
		                                0, -- Deleted - bit
		                                ''  -- Comment - varchar(1000)
		                                )
                        ";
                    } else {
                        strSql = $@"
                            UPDATE dbo.Ralmevel_Sys_WeChatUser SET LoginID=@LoginID,Mobile=@Mobile,Person=@Person,PassWord=@PassWord
                            WHERE SysID=@SysID
                        ";
                    }

                    int a = 0;
                    a = db.Execute(strSql, pars);

                    // Execute returns affected rows; an UPDATE whose SysID matches nothing returns
                    // 0 and reports save failure.
                    if (a > 0) {
                        res.ResCode = "1";
                        res.ResMessage = "保存成功!";
                        return JsonConvert.SerializeObject(res);
                    } else {
                        res.ResMessage = "保存失败!";
                        return JsonConvert.SerializeObject(res);
                    }
                }
            }
            catch (Exception ex) {
                res.ResMessage = ex.Message;
                return JsonConvert.SerializeObject(res);
            }
        }

        /// <summary>
        /// Returns at most one non-deleted row for SysID, or an empty table on any database error,
        /// so callers simply see no rows.
        /// </summary>
        public DataTable GetWxAppUser(string SysID) {
            try {
                object param = new { SysID = SysID };
                string strSql = $@"
                    SELECT TOP 1 SysID, LoginID, Mobile, Person, PassWord, Comment 
                    FROM dbo.Ralmevel_Sys_WeChatUser 
                    WHERE SysID=@SysID AND Deleted=0
                ";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create()) {
                    return db.QueryDataTable(strSql, param);
                }
            }
            catch (Exception) {
                return new DataTable();
            }
        }

        /// <summary>
        /// Lists app-enabled logins with their employee name and code; the Deleted filter on the
        /// joined table drops logins without a live employee. Errors yield an empty table.
        /// </summary>
        public DataTable GetUserList() {
            try {
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create()) {
                    string strSql = $@"
                        SELECT SL.EID,BE.Typeid,BE.UserCode,BE.FullName 
                        FROM dbo.Sys_Loginuser SL
                        LEFT JOIN dbo.Bas_Employee BE ON BE.EID = SL.EID 
                        WHERE SL.IsApp='1' AND BE.Deleted=0
                    ";
                    return db.QueryDataTable(strSql);
                }
            }
            catch (Exception) {
                return new DataTable();
            }
        }

        /// <summary>
        /// Payload item for the remote user service, filled from the saved entity plus tenant
        /// codes.
        /// </summary>
        public class ZTUserModel {
            public string CodeNumber { get; set; }
            public string ZTCode { get; set; }
            public string UserID { get; set; }
            public string PassWord { get; set; }
            public string Mobile { get; set; }
            public string Person { get; set; }
            public string Comment { get; set; }
        }

        /// <summary>
        /// Shape shared by this page's JSON replies and the remote service's replies; ResCode "1"
        /// means success locally.
        /// </summary>
        public class ReturnModel {
            public string ResCode { get; set; }
            public string ResMessage { get; set; }
            public object ResValue { get; set; }
        }

        /// <summary>
        /// Posts the JSON body synchronously and returns the response text read as UTF-8; network
        /// or HTTP errors throw to Save's catch.
        /// </summary>
        public string HttpPost(string url, string content) {
            string result = string.Empty;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            // Only this later ContentType assignment takes effect, so the body is sent as
            // text/json in UTF-8.
            req.ContentType = "text/json;charset=UTF-8";
            byte[] postData = Encoding.UTF8.GetBytes(content);
            req.ContentLength = postData.Length;
            using (Stream reqStream = req.GetRequestStream()) {
                reqStream.Write(postData, 0, postData.Length);
                reqStream.Close();
            }
            HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
            using (var reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8)) {
                result = reader.ReadToEnd();
            }
            resp.Close();

            return result;
        }

        /// <summary>
        /// Looks up the AGUID of the session's database in the master account list; returns an
        /// empty string when no database is set or no row matches.
        /// </summary>
        private string GetAccountInfo() {
            string AGUID = "";
            string DataBase = SessionManager.DataBase;
            if (DataBase.IsNullOrWhiteSpace()) {
                return AGUID;
            }
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster()) {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@DBName", DataBase);
                DataTable dt = db.QueryDataTable($@" SELECT AGUID, DBName, Used FROM dbo.FMD_AccountList WHERE DBName=@DBName ", pars);
                if (dt.Rows.Count > 0) {
                    AGUID = dt.Rows[0]["AGUID"].ToString();
                }
                return AGUID;
            }
        }
    }

    /// <summary>
    /// JSON body of Save; the lower-case property names match the keys the page posts.
    /// </summary>
    public class HandleWxAppUserEntity {
        [JsonProperty("sysid")]
        public String SysID { get; set; }
        [JsonProperty("loginid")]
        public String LoginID { get; set; }
        [JsonProperty("mobile")]
        public String Mobile { get; set; }
        [JsonProperty("person")]
        public String Person { get; set; }
        [JsonProperty("password")]
        public String PassWord { get; set; }
    }

    public class PostData {
        /// <summary>
        /// ProductID has a default here, and Save also sets it explicitly.
        /// </summary>
        public string ProductID { get; set; } = "WLTS3";
        public string Version { get; set; }
        public string Sign { get; set; }
        public string Method { get; set; }
        public string Date { get; set; }
        /// <summary>
        /// Holds the mode and payload under the DataMode and UserData keys.
        /// </summary>
        public Dictionary<string, Object> ReqData { get; set; }
    }
}
