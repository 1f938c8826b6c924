/*
 * Page controller for creating a backup plan. Initialize fills the context with a suggested plan
 * name, the database list and a default server folder. AddJob then checks the folder, copies the
 * form fields onto the shared BackUpJob, makes sure the name is free, and asks
 * AutoBackUpDataService to create the job. Validation messages come back as strings, and null
 * means success.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System.IO;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Dto;
using TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Service;
using JalviTec.ORM;

namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp
{
    [IsLoginAttribute(WebSysType.Business)]
    public class AutoBackUpData : ParamsPagerController
    {   
        public AutoBackUpDataService autobackdata;
              
        public BackUpJob backupjob;

        public AutoBackUpData(){
            this.autobackdata = this.Resolve<AutoBackUpDataService>();
            this.backupjob = this.Resolve<BackUpJob>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // The suggested name ends in the current date in yyyy-MM-dd form, so plans made on
            // different days get different default names.
            this.Context["planName"] = "JalviTec_PlanInfo_" + DateTime.Now.ToString("yyyy-MM-dd");
            this.Context["getDBname"] = this.getDataSource();

            //服务器实际存放备份文件的文件夹
            var dir = Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // The default folder is named database and sits in the parent of the application base
            // directory. CreateDirectory on the base directory, which already exists, just yields
            // its DirectoryInfo.
            var temp =  System.IO.Path.Combine(dir.Parent.FullName, "database");
            this.Context["path"] = temp;
        }
        /// <summary>
        /// 获取数据库名称数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList getDataSource()
        {
            // A null list from the service becomes an empty list, so the client always gets a
            // collection.
            IHashObjectList list = this.autobackdata.getDatasource();

            return list != null ? list : new HashObjectList();
        }

        /// <summary>
        /// 新增计划
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public string AddJob(AutoBackUpDataDto dto)
        {
            

            // The checks run in this order and stop at the first failure. Directory.Exists looks
            // at the web server's local file system, so the folder must exist there.
            if (string.IsNullOrWhiteSpace(dto.path))
            {
                return "服务器上备份文件存放路径不能为空";
            }

            if (!Directory.Exists(dto.path))
            {
                return "服务器上备份文件存放路径不存在！";
            }
            

            // backUpJobs and this.backupjob are the same object, so the fields set here are what
            // NAddJob receives below.
            BackUpJob backUpJobs = this.backupjob;
            backUpJobs.JobName = dto.jobName;
            backUpJobs.Dbs = dto.dbs;
            backUpJobs.Path = dto.path.ToString();
            backUpJobs.Ext = dto.Ext;
            backUpJobs.H =dto.H;
            backUpJobs.M = dto.M;
            backUpJobs.S = dto.S;
            backUpJobs.N = dto.N;
            backUpJobs.IsCrtDir = dto.IsCrtDir;
            backUpJobs.IsDel = dto.IsDel;

            // ExistsJob returns true when the name is free. It also prepares msdb and the server
            // settings before the lookup, so it must run before NAddJob.
            if (!this.autobackdata.ExistsJob(backUpJobs))
            {
                return "不能创建此计划，此计划在数据库已经存在，请更换名称";
            }

            // NAddJob throws InvalidOperationException when creation fails, so only a successful
            // add reaches the null return.
            this.autobackdata.NAddJob(this.backupjob);

            return null;
        }
    }
}
