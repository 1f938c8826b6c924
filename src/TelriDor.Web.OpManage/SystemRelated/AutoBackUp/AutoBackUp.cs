/*
 * Page controller for the list of scheduled backup plans. On Initialize it loads the plan list
 * into the page context under PainDataSource, and getDataSource returns the same list to the
 * client. NDelPlan removes a plan by name through a separately resolved BackUpJob.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Dto;
using TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Service;
using JalviTec.ORM;
namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp
{
    [IsLoginAttribute(WebSysType.Business)]
    public class AutoBackUp : ParamsPagerController
    {
        /// <summary>
        /// Service that turns the shared BackUpJob into the list shown on the page.
        /// </summary>
        public AutoBackUpService autobackupdata;

        public BackUpJob backupjob;

        public AutoBackUp() {
            this.autobackupdata = this.Resolve<AutoBackUpService>();
            this.backupjob = this.Resolve<BackUpJob>();
        }

        public override void Initialize()
        {
            base.Initialize();
            this.Context["PainDataSource"] = this.getDataSource();
        }

        
        /// <summary>
        /// 数据源
        /// </summary> 
        [WebMethod]
        public IHashObjectList getDataSource()
        {
            return this.autobackupdata.getDatasource(this.backupjob).list;
        }

        /// <summary>
        /// 删除计划
        /// </summary>
        [WebMethod]
        public bool NDelPlan(string name)
        {
            // Del only reads JobName, so a freshly resolved job with just the name set is enough.
            // Del logs and handles its own exceptions, so this method always returns true.
            BackUpJob job    = this.Resolve<BackUpJob>();
            job.JobName = name;
            job.Del();
            return true;
        }
    }
}
