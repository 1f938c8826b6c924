/*
 * Backs the add-account page: Initialize puts suggested defaults into Context, and the WebMethods
 * pass the submitted AddAccountDto straight to AddAccountService for the existence check and for
 * creating the account set.
 */
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.OpManage.AccountManagement.AddAccount.Dto;
using TelriDor.Web.OpManage.AccountManagement.AddAccount.Service;
using System;
using System.IO;
using System.Web;

namespace TelriDor.Web.OpManage.AccountManagement.AddAccount
{
    [IsLogin(WebSysType.Web)]
    public class AddAccount : ParamsPagerController
    {
        public AddAccountService addservice { get; }

        public AddAccount()
        {
            addservice = Resolve<AddAccountService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["prodcutclassify"] = 0;
            // Defaults are the product tag followed by today's yyyyMMdd; the code and name append
            // Code and Name, so the three suggestions always differ, as the validator requires.
            Context["dbname"] = VersionInfo.ProductTag + DateTime.Now.ToString("yyyyMMdd");
            Context["acode"] = VersionInfo.ProductTag + DateTime.Now.ToString("yyyyMMdd") + "Code";
            Context["aname"] = VersionInfo.ProductTag + DateTime.Now.ToString("yyyyMMdd") + "Name";

            // The backup file and database folder default to SysTools\S3_Data.bak and DataBase
            // under the parent of the application's base directory.
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory));
            DirectoryInfo Parent = directoryInfo.Parent;

            Context["backupfile"] = Path.Combine(Parent.FullName, "SysTools\\S3_Data.bak");
            Context["path"] = Path.Combine(Parent.FullName, "DataBase");
        }

        [WebMethod]
        public string IsCorrectDatabase(string database)
        {
            // Returns VersionInfo.ProductTag whatever database name is passed in.
            return VersionInfo.ProductTag.ToString();
        }

        /// <summary>
        /// 添加账套
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo AddAccountSave(AddAccountDto data)
        {
            return addservice.doAddAccount(data);
        }

        /// <summary>
        /// 是否存在账套
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public bool ExistAccount(AddAccountDto data)
        {
            return addservice.ExistAccount(data);
        }
    }
}
