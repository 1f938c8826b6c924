/*
 * Exposes web methods for the advanced-permission page, and each one forwards to an
 * AdvancedPermissionsService resolved once per controller instance. A caller can check whether the
 * encrypted account record exists, read the login name back out of it, save a new login and
 * password, or write a flag value. The controller adds no checks, so results and exceptions come
 * straight from the service.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.OpManage.DBManagement.AdvancedPermissions.Service;
using System;
using JalviTec.Standard.Encrypt;
using JalviTec.Standard.Encrypt.AES;

namespace TelriDor.Web.OpManage.DBManagement.AdvancedPermissions
{
    [IsLogin(WebSysType.WebGeneral)]
    public class AdvancedPermissions : ParamsPagerController
    {
 
        public AdvancedPermissionsService advanceservice { get; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public AdvancedPermissions()
        {
            // Resolved in the constructor, so every web method on this instance shares one
            // service, which opens a fresh database context on each call.
            advanceservice = Resolve<AdvancedPermissionsService>();
        }
        public override void Initialize()
        {

            base.Initialize();
        }
        [WebMethod]
        /// <summary>
        /// 查询是否验证过
        /// </summary>
        /// <returns></returns>
        public string FindAcAccount()
        {
            string findResult = "";
            // The service returns the row count as text, so the page sees "0" until a record has
            // been saved.
            findResult = advanceservice.find();
            return findResult;
        }
        [WebMethod]
        public string getUID()
        {

            return advanceservice.UserID();
        }


        [WebMethod]
        /// <summary>
        /// 写入验证码
        /// </summary>
        /// <param name="Checkdata"></param>
        /// <returns></returns>
        public bool ChangeState(string Checkdata)
        {

            advanceservice.changeState(Checkdata);
            // This always returns true: a failure in the service surfaces as an exception, never
            // as false.
            return true;
        }
        [WebMethod]
        public String getLogMsg(IHashObject data)
        {
            // The password arrives under the DBCommand key and is passed on as the service's
            // loginKey argument.
            string DBAccount = data["DBAccount"].ToString();
            string DBCommand = data["DBCommand"].ToString();

            return advanceservice.doAddAdvancePermission(DBAccount, DBCommand);
        }

    }
}
