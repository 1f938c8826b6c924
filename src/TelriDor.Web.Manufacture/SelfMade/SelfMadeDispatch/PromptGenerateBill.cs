using Galbenia.Web;
using Galbenia.Web.UI;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Manufacture.SelfMade.SelfMadeDispatch;
using TelriDor.Web.Models;
using AutoMapper;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeDispatch
{
    /// <summary>
    /// Page with no behaviour of its own beyond the base initialization; everything comes from
    /// Galbenia.Web.Script.Page.
    /// </summary>
    public class PromptGenerateBill : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
