/*
 * Declares four script pages for the period-registration area of account management. Each one
 * overrides Initialize only to call the base Initialize, so all page behaviour comes from
 * Galbenia.Web.Script.Page and these classes add no state or steps of their own.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;

namespace TelriDor.Web.OpManage.AccountManagement.PeriodRegister
{
    public class PeriodRegister: Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {

            base.Initialize();
        }
  
    }

    public class RegisterPage : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
      
    }
    public class RegisterStatusList : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
    public class TrusteeshipModel : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }

 
}
