/*
 * Serves the operations-side data backup page to logged-in users. Initialize fills the page
 * context with database names from BackUpDataService and a default backup folder. Two AJAX methods
 * then take a BackUpDataDto: FileIsExists lets the page ask whether the chosen target file is
 * already there, and FileAdress hands the request to the service, which performs the backup.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.OpManage.SystemRelated.BackUpData.Service;
using Galbenia.Dependency;
using System;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.Web.OpManage.SystemRelated.BackUpData
{
    [IsLogin(WebSysType.OpManage)]
    public class BackUpData : ParamsPagerController
    {
        /// <summary>
        /// 备份数据服务对象
        /// </summary>
        public BackUpDataService backupdataservice { get; }
        public BackUpData()
        {
            backupdataservice = Resolve<BackUpDataService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            // The default folder is a "database" directory beside the application's base
            // directory, e.g. base D:\site\web gives D:\site\database. CreateDirectory is called
            // on the existing base directory only to get a DirectoryInfo and its Parent.
            Context["DbName"] = SelectDBName();
            var dir = System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Context["path"] = System.IO.Path.Combine(dir.Parent.FullName, "database");
        }
        /// <summary>
        /// 下拉列表名称查询
        /// </summary>
        public List<string> SelectDBName()
        {
            var result = backupdataservice.backupdata();
            return result;
        }

        /// <summary>
        /// 备份保存
        /// </summary>
        /// <param name="dto">下拉列表选择的数据库名称和选择的文件地址</param>
        [WebMethod()]
        public TelriDor.ResultInfo FileAdress(BackUpDataDto dto)
        {
            if (dto == null)
            {
                return new TelriDor.ResultInfo() { Code = "ERROR", Msg = "参数为空" };
            }
            return backupdataservice.backup(dto);
        }

        [WebMethod()]
        public TelriDor.ResultInfo FileIsExists(BackUpDataDto dto) {
            var result = new TelriDor.ResultInfo();
            if (dto == null)
            {
                return new TelriDor.ResultInfo() { Code = "ERROR", Msg = "参数为空" };
            }
            // Only an existing file at Folder produces FILE_EXISTS. A missing file, or a path that
            // names a directory, returns the result unchanged.
            if (System.IO.File.Exists(dto.Folder)) {
                result.Code = "FILE_EXISTS";
                result.Msg = "文件已经存在，是否覆盖？";
                return result;
            }
            return result;
        }
    }

    public class BackUpDataDataProvider
    {
    }

    public class BackUpDataPageParam
    {
    }
}
