/*
 * A serializable page parameter class derived from PageBaseParams that holds fifteen string
 * properties and no logic.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.BillHelper
{

    [Serializable]
    public class HeadBaseDetailPageParam : PageBaseParams
    {
        public string btype { get; set; }

        public string denominated { get; set; }

        public string etype { get; set; }

        public string eid { get; set; }

        public string stockout { get; set; }

        public string stockin { get; set; }

        public string stock { get; set; }

        public string flag { get; set; }

        public string ratype { get; set; }

        public string stypeid { get; set; }

        public string billtype { get; set; }

        public string cid { get; set; }

        public string btypeid { get; set; }

        public string denominatedid { get; set; }

        public string btype1 { get; set; }
    }

}
