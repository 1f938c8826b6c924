using Galbenia.Web;
using Galbenia.Web.CMD;
using Galbenia.Web.CMDUI;
using Galbenia.Web.UI;
using Galbenia.Web.UI.Mvc;
using TelriDor.Web.CommonModules.CM;
using TelriDor.Web.CommonModules.Docs;
using TelriDor.Web.CommonModules.Flow;
using TelriDor.Web.Core.CM;
using TelriDor.Web.Core.Const;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Manufacture.SelfMade.SelfMadeDispatch;
using TelriDor.Web.Models;
using TelriDor.Web.Core.ReportEngine;
using AutoMapper;
using TelriDor.Web.ReportModules.Core;
using TelriDor.Utility;
using TelriDor.Web.Core.Pages.CustomPrint;
using TelriDor.Web.Core.Params;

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
