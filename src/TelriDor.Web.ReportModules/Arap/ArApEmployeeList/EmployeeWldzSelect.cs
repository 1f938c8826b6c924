/*
 * Page controller for choosing a counterparty unit in the reconciliation list. After the base
 * initialisation it copies the btypename page parameter into the view context, so the page can
 * show it.
 */
using Galbenia.Web.Exceptions;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using System;
using System.Security;
using System.Web;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApEmployeeList
{
    ///本类实现了往来对账选择单位
    public class EmployeeWldzSelect : ParamsPagerController<Entity>
    {
        public override void Initialize()
        {
            base.Initialize();

            this.Context["btypename"] = this.pageParams.btypename;
        }
    }
    
    [Serializable]
    public class Entity : PageBaseParams
    {
        public string btypename { get; set; }
    }
}
