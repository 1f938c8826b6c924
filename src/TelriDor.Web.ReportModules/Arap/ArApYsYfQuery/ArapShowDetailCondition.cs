/*
 * Prepares the advance receipts and payments detail query page. After base setup it writes the
 * start and end dates from its page parameters into the view context as strings, and GetPageInfo
 * gives the page its title.
 */
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery
{
    public class ArapShowDetailCondition : ReportBaseController<Reponestparamars>
    {
        public override void Initialize()
        {
            base.Initialize();

            this.Context["endDate"] = ApplicationUtil.GetCruDate();
            // The invariant format yields year-month-day with zero-padded month and day, whatever
            // the server culture is.
            this.Context["startDate"] = pageParams.startdate.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            this.Context["endDate"] = pageParams.enddate.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "预收预付明细查询"
            };
        }
    }

    public class Reponestparamars : PageBaseParams
    {
        public DateTime startdate { get; set; }

        public DateTime enddate { get; set; }
    }
}
