/*
 * A date-entry report page that puts an end date and the Btypeid parameter into the script context
 * and gives the page its title through GetPageInfo. Tenetiy carries the incoming page parameters.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.ReportModules.Common.ReportTraveler
{
    public class DateRanger : ReportBaseController<Tenetiy>
    {
        public override void Initialize()
        {
            base.Initialize();
            // An end date in the parameters is passed through unchanged; when it is null or empty,
            // today's date formatted as yyyy-MM-dd is used instead.
            if (!string.IsNullOrEmpty(pageParams.EndData))
            { 
                Context["enddate"] = pageParams.EndData;
            }
            else
            {
                DateTime t = DateTime.Now;
                string res = t.ToString("yyyy-MM-dd");
                Context["enddate"] = res;   
            }
           
            Context["Btypeid"] = pageParams.Btypeid;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageTitle= "请输入日期" }; 
        }
    }

    [Serializable]
    public class Tenetiy : PageBaseParams
    {
        public string StartData { get; set; }
        public string EndData { get; set; }
        public string Btypeid { get; set; }
    }
}
