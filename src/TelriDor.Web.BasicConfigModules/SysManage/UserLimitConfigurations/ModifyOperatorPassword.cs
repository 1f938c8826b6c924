/*
 * Page controller for changing an operator's password, either in the local login store or through
 * a remote mini-program user service. Initialize picks the target user from the page parameters or
 * the session and puts that user's details and visibility flags into the page context.
 * ModifyPassword checks the new password's trimmed length is 6 to 20 characters. Unless an admin
 * is changing another user, it also checks the hashed old password before handing off to
 * OperatorConfigHelper. ModifyPasswordApp runs similar checks, gets a token and posts the change
 * through ModifyAppPassWord, then turns the remote code into a ResultInfo.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.MiniProgram;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;
using TelriDor.Web.CommonModules.MiniProgram;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    [NeedLogin]
    public class ModifyOperatorPassword : ParamsPagerController<ModifyOpertorPasswordPageParam>
    {


        #region 初始化
        public override void Initialize()
        {
            base.Initialize();
            // Every context value below comes from this one target user, so the EID chosen here
            // decides whose password the page edits.
            int eid = GetEid();
            var op = new OperatorConfigHelper();
            SysLoginUserEntity obj = op.GetLoginUser(eid);

            Context["UserId"] = obj.EID;
            Context["UserCode"] = obj.UserCode;
            Context["UserName"] = obj.FullName;
            Context["Phone"] = pageParams.Phone;
            Context["AppUserName"] = pageParams.UserName;
            // AllUserVisible is true only for an admin session when the target is not a system
            // user or the page is in app mode. AllUserVisibleCheck is also false in app mode. For
            // example, admin with IsSys true and IsApp false gives false for both.
            Context["AllUserVisible"] = GetAllUserVisible(obj);
            Context["AllUserVisibleCheck"] = GetAllUserVisible(obj) && !pageParams.IsApp;
            Context["IsApp"] = pageParams.IsApp;
        }

        private bool GetAllUserVisible(SysLoginUserEntity entity)
        {
            return SessionManager.IsAdmin && (!entity.IsSys || pageParams.IsApp);
        }

        /// <summary>
        /// 增加超级管理员修改人手机号
        /// </summary>
        /// <returns></returns>
        private int GetEid()
        {
            // Any EID other than -6666 is used as given. When the parameter equals -6666, the
            // logged-in session user is the target.
            if (pageParams.EID != -6666)
            {
                return pageParams.EID;
            }
            return SessionManager.EID;
        }
        #endregion
        #region 修改密码
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo ModifyPassword(ModifyOpertorPasswordDto dto)
        {
            // The session user's EID is recorded on the dto as the operator making the change,
            // whatever user is being edited.
            int isAdmin = SessionManager.EID;
            dto.Operator = isAdmin;
            // A null new password counts as empty, so it fails this check. Length is measured
            // after trimming, so "  abc  " counts as 3 characters and is rejected.
            var newpwd = (dto.NewPwd ?? "").Trim();
            if (newpwd.Length > 20 || newpwd.Length < 6)
            {
                ResultInfo res = new ResultInfo();
                res.Error("密码位数为6-20位");
                return res;
            }
            var op = new OperatorConfigHelper();
            var entity = op.GetLoginUser(dto.EID);
            // The old password is hashed with GetMd5 before comparing, so the stored Password is
            // compared in that hashed form.
            string pwd = ApplicationUtil.GetMd5(dto.OrgPwd);
            // The old-password check is skipped only when the session is admin and the target is a
            // different user. Non-admins, and admins editing themselves, must supply the correct
            // old password.
            if (SessionManager.IsAdmin == false || entity.EID == SessionManager.EID)
            {
                if (entity.Password != pwd)
                {
                    ResultInfo res = new ResultInfo();
                    res.Error("旧密码错误，请重新输入。");
                    return res;
                }
            }
            return op.ModifyPassword(dto);
        }


        /// <summary>
        /// 修改小程序密码
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo ModifyPasswordApp(ModifyOpertorPasswordDto dto)
        {
            int isAdmin = SessionManager.EID;
            dto.Operator = isAdmin;
            // The remote service identifies the user by UGuid, so without it no request is sent.
            if (string.IsNullOrEmpty(dto.UGuid))
            {
                ResultInfo res = new ResultInfo();
                res.Error("获取用户信息错误，请重新操作！");
                return res;
            }
            var newpwd = (dto.NewPwd ?? "").Trim();
            if (newpwd.Length > 20 || newpwd.Length < 6)
            {
                ResultInfo res = new ResultInfo();
                res.Error("密码位数为6-20位");
                return res;
            }
            var op = new OperatorConfigHelper();
            // Only non-admin sessions must give the old password, and the same flag tells the
            // remote service whether to check it.
            bool ValidatePwd = SessionManager.IsAdmin == false;
            if (ValidatePwd == true && string.IsNullOrEmpty(dto.OrgPwd))
            {
                ResultInfo res = new ResultInfo();
                res.Error("请填写原密码！");
                return res;
            }
            // An empty token stops the flow before any remote call.
            string token = MiniProgramBase.GetToken();
            if (!string.IsNullOrEmpty(token))
            {
                var result = ModifyAppPassWord(dto, ValidatePwd, token);
                // Only remote code 1 counts as success. Any other code is reported with the remote
                // message appended.
                if (result.code == 1)
                {
                    return new ResultInfo()
                    {
                        Msg = "修改密码成功！",
                        Code = "Success"
                    };
                }
                else
                {
                    return new ResultInfo()
                    {
                        Msg = "远程修改小程序用户错误：" + result.msg,
                        Code = "Error"
                    };
                }
            }
            else
            {
                return new ResultInfo()
                {
                    Msg = "获取token错误！",
                    Code = "Error"
                };
            }
        }

        /// <summary>
        /// Shape of the remote JSON reply; a code of 1 means success to ModifyPasswordApp.
        /// </summary>
        public class Response
        {
            public string msg { get; set; }
            public int code { get; set; }
        }

        /// <summary>
        /// Posts a form-urlencoded request with a bearer token to the mini-program address plus
        /// /api/user/modifypassword and returns the parsed reply. Network or HTTP exceptions are
        /// not caught here and propagate to the caller.
        /// </summary>
        public Response ModifyAppPassWord(ModifyOpertorPasswordDto dto, bool validatePwd, string token)
        {
            string aApiDomainURL = MiniProgramBase.GetMiniProgramAddress();
            string postData = "";
            int skipValidate = 0;
            if (!validatePwd)
            {
                // skipvalidate is 1 when the old password need not be checked, for example an
                // admin session, and 0 otherwise.
                skipValidate = 1;
            }
            #region 带验证密码
            string oldpassword = (dto.OrgPwd ?? "").Trim();
            // NewPwd is non-null here because both callers' length checks reject a null new
            // password.
            string newpassword = dto.NewPwd.Trim();
            if (string.IsNullOrEmpty(oldpassword))
            {
                // The literal "none" is sent in place of an empty old password, so the field is
                // never blank.
                oldpassword = "none";
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(aApiDomainURL + "/api/user/modifypassword");
            request.Method = "POST";
            request.CookieContainer = new CookieContainer();
            request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            request.Headers.Add("Authorization", "bearer " + token);
            postData = postData + "uguid=" + HttpUtility.UrlEncode(dto.UGuid);
            postData = postData + "&oldpassword=" + HttpUtility.UrlEncode(oldpassword);
            postData = postData + "&newpassword=" + HttpUtility.UrlEncode(newpassword);
            // The new password is sent twice, as newpassword and confirmpassword, so the two
            // always match.
            postData = postData + "&confirmpassword=" + HttpUtility.UrlEncode(newpassword);
            postData = postData + "&skipvalidate=" + skipValidate;
            postData = postData + "&openid=" + "none";
            byte[] data = Encoding.UTF8.GetBytes(postData);
            request.ContentLength = data.Length;
            // The timeout is in milliseconds, so 300000 allows five minutes for the whole request.
            request.Timeout = 300000;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                string responseContent = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8")).ReadToEnd();
                // The body is parsed as JSON only on status 200. Any other status that reaches
                // here becomes code 0 with the raw body in msg.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var viewReturnData = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>(responseContent);
                    return viewReturnData;
                }
                else
                {
                    return new Response() { msg = "请求失败！" + responseContent, code = 0 };
                }
            }
            #endregion
        }
        #endregion


        #region 工具函数
        [WebMethod]
        public ResultInfo ModifyPasswordByApp(int eid, string OrgPwd, string NewPwd)
        {
            // Builds a dto from plain arguments so app callers go through the same length and
            // old-password checks as ModifyPassword.
            ModifyOpertorPasswordDto dto = new ModifyOpertorPasswordDto();
            dto.EID = eid;
            dto.OrgPwd = OrgPwd;
            dto.NewPwd = NewPwd;
            return ModifyPassword(dto);
        }

        [WebMethod]
        public ResultInfo OrginalPasswordValidate(int eid, string orgPwd)
        {
            ResultInfo result = new ResultInfo();
            try
            {
                var op = new OperatorConfigHelper();
                // The candidate password is hashed the same way as in ModifyPassword before the
                // helper compares it with the stored value for that EID.
                string pwd = ApplicationUtil.GetMd5(orgPwd);
                var isCorrect = op.IsPasswordCorrect(eid, pwd);
                if (isCorrect == true)
                {
                    result.Success("密码验证成功");
                    return result;
                }
                else
                {
                    result.Error("密码错误");
                    return result;
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and its message is returned as an error result instead
                // of being rethrown.
                FrameWorks.IocInstance.Log.Error(e);
                result.Error(e.Message);
                return result;
            }
        }
        #endregion
    }
}
