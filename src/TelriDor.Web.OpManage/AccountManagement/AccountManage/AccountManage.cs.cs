/*
 * Serves the account-set management page. The constructor resolves an AccountManageService, and
 * Initialize fills the page Context with the SaaS flag, a data source built from pageParams and a
 * version string. Each WebMethod rejects a null or non-positive input itself before handing the
 * call to the service. Depending on the return type, a rejected input gets an ERROR result asking
 * the user to choose an account set, false, or an empty string, so the service never receives such
 * input.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Dto;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Service;
using TelriDor.Web.OpManage.AccountManagement.AddAccount.Dto;
using TelriDor.Web.OpManage.AccountManagement.AddAccount.Service;
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.OpManage.AccountManagement.AccountManage
{
    [IsLogin(WebSysType.Web)]
    public class AccountManage : ParamsPagerController
    {
        AccountManageService service { get; }

        public AccountManage()
        {
            // Resolved once per controller instance; every WebMethod below shares this one
            // service.
            service = Resolve<AccountManageService>(); 
        }

        public override void Initialize()
        {
            // The base setup runs before the page-specific Context keys are added.
            base.Initialize();
            Context["issaas"] = MasterConfigSettings.IsSaas;
            Context["AccountDataSource"] = new getDataSource(pageParams); 
            Context["VerInfo"] = getVersionInfo();
        }

        /// <summary>
        /// 执行渲染时：显示版本信息
        /// </summary>
        private string getVersionInfo()
        {
            // Any failure reading VersionInfo.GetVersion is logged and turned into a message
            // carrying the exception text and log ID, so the page still renders with that text in
            // place of the version.
            try
            {
                return VersionInfo.GetVersion;
            }
            catch (Exception ex)
            {
                string logId = IocInstance.Log.Error(ex);
                return string.Format("应用程序异常:{0},日志ID:{1}", ex.Message, logId);
            }
        }

        /// <summary>
        /// 激活账套
        /// </summary>
        /// <param name="AccountInfo"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo doActivedAccount(AccountManageDto AccountInfo)
        {
            if (AccountInfo == null)
            {
                return new ResultInfo { Code = "ERROR", Msg = "请选择账套" };
            }

            return service.doActivedAccount(AccountInfo);
        }

        /// <summary>
        /// 显示账套【数据节点】
        /// </summary>
        /// <param name="AccountInfo"></param>
        /// <returns></returns>
        [WebMethod]
        public bool doDisplayAccount(AccountManageDto AccountInfo)
        {
            if (AccountInfo == null)
            {
                // A null selection returns false without calling the service.
                return false;
            }

            return service.doDisplayAccount(AccountInfo);
        }

        /// <summary>
        /// 保存灰度开关
        /// </summary>
        /// <param name="AccountInfo"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo InvocationSave(AccountManageDto AccountInfo)
        {
            if (AccountInfo == null)
            {
                return new ResultInfo { Code = "ERROR", Msg = "请选择账套" };
            }

            return service.InvocationSave(AccountInfo);
        }

        /// <summary>
        /// 切换顺序
        /// </summary> 
        /// <returns></returns>
        [WebMethod]
        public ResultInfo AccountOrder(AccountOrderDto SAccountInfo)
        {
            if (SAccountInfo == null)
            {
                return new ResultInfo { Code = "ERROR", Msg = "请选择账套" };
            }


            return service.AccountOrders(SAccountInfo);
        }

        /// <summary>
        /// 账套移动到最前面
        /// </summary> 
        /// <returns></returns>
        [WebMethod]
        public ResultInfo AccountTop(AccountManageDto accountOrder)
        {

            // Same guard as the other account actions: null gives ERROR and the service is
            // skipped.
            if (accountOrder == null)
            {
                return new ResultInfo { Code = "ERROR", Msg = "请选择账套" };
            }

            return service.AccountTop(accountOrder);
        }

        /// <summary>
        /// 删除账套
        /// </summary>
        /// <param name="id">真实Id</param>
        /// <returns></returns>
        [WebMethod]
        public string doDelete(int id)
        {
            // Ids of zero or below return an empty string without calling the service; otherwise
            // the service's string is passed back unchanged.
            if (id <= 0)
            {
                return string.Empty;
            }

            return service.doDeleteAccount(id);
        }


    }
}
