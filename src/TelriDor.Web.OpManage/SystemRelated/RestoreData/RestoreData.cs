/*
 * Page controller for restoring a database from a backup file. Initialize puts the server's
 * database names and a default backup folder into Context. The FileAdress web method hands the
 * chosen database name and backup file path to RestoreDataService.Restore and returns its status
 * message.
 */
using TelriDor;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Attributes;
using System;
using Galbenia.Web.Ajax;
using System.Collections.Generic;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using JalviTec.ORM;
using TelriDor.Web.OpManage.SystemRelated.RestoreData.Service;
using System.IO;
using TelriDor.Web.FrameWorks;


namespace TelriDor.Web.OpManage.SystemRelated.RestoreData
{
    [IsLogin(WebSysType.OpManage)]
    public  class RestoreData : ParamsPagerController
    {
        public RestoreDataService restoredataservice { get; }
        public RestoreData():base()
        {
            restoredataservice = Resolve<RestoreDataService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            Context["DbName"] = SelectDBName();

            // CreateDirectory on the existing base directory just returns its DirectoryInfo. The
            // default folder is "database" beside it; for example, a base of D:\site\web\ gives
            // D:\site\database.
            DirectoryInfo di = Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Context["path"] = Path.Combine(di.Parent.FullName, "database");
        }


        /// <summary>
        /// 选择数据库名
        /// </summary>
        /// <returns></returns>
        public List<string> SelectDBName()
        {
            // The list comes back sorted by name and includes every database on the server.
            List<string> namebase= restoredataservice.RestoreData();
            for (int i = 0; i < namebase.Count; i++)
            {
                namebase[i].ToString();
            }
            return namebase;
        }
        /// <summary>
        /// 还原数据库
        /// </summary>
        /// <param name="dbname">数据库名</param>
        /// <param name="folder">备份文件路径</param>
        /// <returns></returns>
        [WebMethod]
        public string FileAdress(string dbname, string folder)
        {
            // Throws NullReferenceException when either argument is null; otherwise the values
            // pass through unchanged.
            string name = dbname.ToString();
            string folde = folder.ToString();
            string res = restoredataservice.Restore(name, folde);
            return res;
        }
    }
    public class RestoreDataDataProvider
    {
        public RestoreDataDataProvider() { }
    }

    public class RestoreDataPageParam
    {
        public RestoreDataPageParam() { }
    }
}
