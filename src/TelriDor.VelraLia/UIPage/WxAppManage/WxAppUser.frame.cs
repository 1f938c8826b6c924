/*
 * Lists the non-deleted rows of Wlt_Sys_WeChatUser, filtered by mobile and person, and deletes
 * selected users. The page parameters reach PhoneDataCleanProvider, where SetQueryParams trims
 * them before Query builds the SQL. DeleteWeChatUser first asks the remote service to delete the
 * users for the current code number and account set. Only when the remote reply's ResCode is not
 * "0" does it mark the matching local rows Deleted=1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.UIPage.Other;
using Newtonsoft.Json;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web;

namespace TelriDor.VelraLia.UIPage.WxAppManage
{
    public class WxAppUser:ParamsPagerController<WxAppUserPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            InitS3DB iS3 = new InitS3DB();
            iS3.InitS3DBWeb();

            // The provider is built from the current pageParams and exposed to the page under
            // "wechatuserlist".
            Context["wechatuserlist"] = new PhoneDataCleanProvider(pageParams);
        }

        /// <summary>
        /// Returns a serialized nested ReturnModel with ResCode "0" or "1". Any exception,
        /// including a null Mobile or an empty remote reply, is caught and its message returned as
        /// ResMessage.
        /// </summary>
        [WebMethod]
        public string DeleteWeChatUser(List<DeleteWeChatUserModel> data) {
            UtilityClass utilityClass = new UtilityClass();
            ReturnModel returnModel = new ReturnModel();
            returnModel.ResCode = "0";
            try
            {
                if (data == null || data.Count==0)
                {
                    returnModel.ResMessage = "删除用户失败!";
                    return JsonConvert.SerializeObject(returnModel);
                }
                // mobiles collects the raw numbers for the local update, so "a" and "b" become
                // "a,b"; the remote list gets each number trimmed instead.
                string mobiles = "";
                List<ZTUserModel> modellist = new List<ZTUserModel>();
                string codeNumber = utilityClass.GetCodeNumber(SessionManager.CompanyID);
                // Gives the AGUID of the session's database, or "" when the session has no
                // database name or no matching account set.
                string ztCode = GetAccountInfo();
                ZTUserModel ztUser = new ZTUserModel();
                foreach (var mobile in data)
                {
                    mobiles = mobiles + mobile.Mobile+",";
                    ztUser = new ZTUserModel();
                    ztUser.CodeNumber = codeNumber;
                    ztUser.ZTCode = ztCode;
                    ztUser.Mobile = mobile.Mobile.Trim();
                    ztUser.Comment = "";
                    modellist.Add(ztUser);
                }
                mobiles = mobiles.Trim().TrimEnd(',');
                PostData postData = new PostData()
                {
                    ProductID = "WLTS3",
                    Version = "1.0",
                    Sign = "",
                    Method = "ServerApiInterface",
                    Date = DateTime.Now.ToString("yyyyMMddHHmmss")
                };
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("DataMode", "Delete");
                param.Add("UserData", modellist);
                postData.ReqData = param;
                string ztUserjson = JsonConvert.SerializeObject(postData);
                ReturnModel returnModelSubmit = JsonConvert.DeserializeObject<ReturnModel>(HttpPost($"{"https://wxapp.service.example"}/api/Backstage/SubmitServerZTUser", ztUserjson));
                // Only ResCode "0" stops here and passes on the remote message; any other code,
                // including null, goes on to the local update.
                if (returnModelSubmit.ResCode == "0")
                {
                    returnModel.ResMessage = returnModelSubmit.ResMessage;
                    return JsonConvert.SerializeObject(returnModel);
                }
                // Each number gets its own parameter, so "a,b" gives @Mobile0 and @Mobile1 and the
                // clause IN (@Mobile0,@Mobile1).
                string[] mobileArr = mobiles.Split(',');
                List<string> mobileNames = new List<string>();
                SqlDbParameters paramMobile = new SqlDbParameters();
                for (int i = 0; i < mobileArr.Length; i++)
                {
                    mobileNames.Add("@Mobile" + i);
                    paramMobile.Add("@Mobile" + i, mobileArr[i]);
                }
                string strsql = $@"
                    UPDATE dbo.Wlt_Sys_WeChatUser SET Deleted=1 WHERE Mobile IN (" + string.Join(",", mobileNames) + @") 
                ";
                // Uses Create() rather than the CreateFxMaster() used for the account lookup. Rows
                // are matched by Mobile alone, and success is reported even when no row changes.
                using (IDbContext innerConnection = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    innerConnection.Execute(strsql, paramMobile);
                    returnModel.ResCode = "1";
                    returnModel.ResMessage = "删除成功!";
                    return JsonConvert.SerializeObject(returnModel);
                }


            }
            catch (Exception ex)
            {
                returnModel.ResMessage = ex.Message;
                return JsonConvert.SerializeObject(returnModel);
            }
        }

        #region 公共方法
        /// <summary>
        /// Works the same as WxAppLinkCfg.HttpPost: it posts UTF-8 JSON and returns the body, and
        /// any error status throws.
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
        /// A null or whitespace session database name returns "" without a query; otherwise the
        /// first matching row's AGUID is returned.
        /// </summary>
        private string GetAccountInfo()
        {
            string ztCode = "";
            string dbName = SessionManager.DataBase;
            if (dbName.IsNullOrWhiteSpace())
            {
                return ztCode;
            }
            using (IDbContext innerConnection = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                SqlDbParameters paramZT = new SqlDbParameters();
                paramZT.Add("@DBName", dbName);
                DataTable dtZT = innerConnection.QueryDataTable($@" SELECT AGUID, DBName, Used FROM dbo.FMD_AccountList WHERE DBName=@DBName ", paramZT, null, null, global::System.Data.CommandType.Text, true);
                if (dtZT.Rows.Count > 0)
                {
                    ztCode = dtZT.Rows[0]["AGUID"].ToString();
                }
                return ztCode;
            }
        }
        public class DeleteWeChatUserModel
        {
            public string Mobile { get; set; }
        }

        /// <summary>
        /// The delete request sets only CodeNumber, ZTCode, Mobile and Comment; UserID, PassWord
        /// and Person are serialized as null.
        /// </summary>
        public class ZTUserModel
        {
            //服务器号（唯一）
            public string CodeNumber { get; set; }
            //账套号（唯一）
            public string ZTCode { get; set; }
            //用户ID（登录账号）
            public string UserID { get; set; }
            //用户密码
            public string PassWord { get; set; }
            //手机号（唯一）
            public string Mobile { get; set; }
            //联系人
            public string Person { get; set; }
            //备注
            public string Comment { get; set; }
        }
        /// <summary>
        /// ResCode is a string here and is compared with "0"; ResValue is never set in this class.
        /// </summary>
        public class ReturnModel
        {
            public string ResCode { get; set; }

            public string ResMessage { get; set; }

            public object ResValue { get; set; }
        }
        #endregion
    }
    [Serializable]
    public class WxAppUserPageParam : PageBaseParams
    {
        
        /// <summary>
        /// The empty defaults leave the list unfiltered until the page supplies values.
        /// </summary>
        public string Mobile { get; set; }="";

        public string Person { get; set; } = "";
    }


    [Serializable]
    public class PhoneDataCleanProvider : MemoryDataProviderBase<WxAppUserPageParam>
    {
        /// <summary>
        /// The provider queries through the session connection string, and the base constructor
        /// receives false as its third argument.
        /// </summary>
        public PhoneDataCleanProvider(WxAppUserPageParam pageParams) : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
        }
        /// <summary>
        /// Each filter is added only when its value is non-empty, but both parameters are always
        /// bound. The values are wrapped in %, so "138" matches any mobile containing 138. The LEFT
        /// JOIN keeps users without a matching live employee, with a null FullName. Edit and
        /// Deleted are fixed label columns with the values 修改 and 删除. Errors are rethrown as a
        /// plain Exception that keeps only the message.
        /// </summary>
        protected override DataTable Query()
        {
            try
            {
                using (IDbContext innerConnection = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    string whereSql = "";
                    if (!string.IsNullOrEmpty(queryParams.Mobile))
                    {
                        whereSql += $@" AND WC.Mobile LIKE @Mobile ";
                    }
                    if (!string.IsNullOrEmpty(queryParams.Person))
                    {
                        whereSql += $@" AND WC.Person LIKE @Person ";
                    }
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@Mobile", "%" + queryParams.Mobile + "%");
                    param.Add("@Person", "%" + queryParams.Person + "%");
                    string strsql = $@"
                        SELECT WC.SysID,WC.LoginID,BE.FullName, WC.Mobile, WC.Person, WC.PassWord, WC.Comment,'修改' Edit,'删除' Deleted
                        FROM dbo.Wlt_Sys_WeChatUser WC
                        LEFT JOIN Bas_Employee BE ON WC.LoginID=BE.EID AND BE.Deleted=0
                        WHERE WC.Deleted=0 {whereSql} 
                    ";
                    return innerConnection.QueryDataTable(strsql, param, null, null, global::System.Data.CommandType.Text, true);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
        /// <summary>
        /// AsEmptyIfNull and Trim mean a null or whitespace-only filter becomes empty, so Query
        /// leaves it out.
        /// </summary>
        public override void SetQueryParams(WxAppUserPageParam pageParams)
        {
            queryParams.Mobile = pageParams.Mobile.AsEmptyIfNull().Trim();
            queryParams.Person = pageParams.Person.AsEmptyIfNull().Trim();
        }
    }
}
