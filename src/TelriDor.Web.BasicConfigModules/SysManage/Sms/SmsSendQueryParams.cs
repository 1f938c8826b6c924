/*
 * A page with no logic of its own: Initialize only runs the base initialization.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms
{
    public class SmsSendQueryParams : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
