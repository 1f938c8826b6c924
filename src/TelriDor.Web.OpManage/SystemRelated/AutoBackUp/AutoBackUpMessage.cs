/*
 * Page controller for viewing a backup plan's details. getData passes the plan name and the shared
 * BackUpJob to AutoBackUpMessageService. getDataSource supplies the database dropdown from
 * AutoBackUpDataService and falls back to an empty list. Initialize adds nothing to the base
 * setup.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Dto;
using TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Service;

namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp
{
    [IsLoginAttribute(WebSysType.Business)]
    public class AutoBackUpMessage:ParamsPagerController
    {
        public AutoBackUpDataService autobackupdata;

        public AutoBackUpMessageService autobackdata;
        
        public BackUpJob backupjob;

        public AutoBackUpMessage() {
            this.autobackupdata = this.Resolve<AutoBackUpDataService>();
            this.autobackdata = this.Resolve<AutoBackUpMessageService>();
            this.backupjob = this.Resolve<BackUpJob>();
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 获取计划详细信息数据
        /// </summary>
        /// <param name="name">计划名称</param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList getData(string name)
        {
            // The shared BackUpJob is handed over along with the name; what is read from it is
            // decided by the message service.
            return this.autobackdata.getDatasource(name,this.backupjob);
        }

        /// <summary>
        /// 数据下拉表
        /// </summary>
        [WebMethod]
        public IHashObjectList getDataSource()
        {

            // Uses the same null-to-empty fallback as the create page, so both pages get the
            // database list the same way.
            IHashObjectList list = this.autobackupdata.getDatasource();

            return list != null ? list : new HashObjectList();
        }
    }
}
