/*
 * Copies the report's filter values from the incoming page parameters into the view context under
 * new keys, and turns the includeqc parameter into a boolean flag.
 */
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Arap.OverduePayable
{
    public class OutDateGetLjInput : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["startDate"] = this.pageParams["LDDate1"].ToString();
            this.Context["endDate"] = this.pageParams["LDDate2"].ToString();
            this.Context["qx1"] = this.pageParams["XQDate1"].ToString();
            this.Context["qx2"] = this.pageParams["XQDate2"].ToString();
            // The keys cross over here: the Explain parameter is stored as comment and the Note
            // parameter as explain.
            this.Context["comment"] = this.pageParams["Explain"].ToString();
            this.Context["explain"] = this.pageParams["Note"].ToString();
            this.Context["billcode"] = this.pageParams["billcode"].ToString();
            // Only the exact string "1" sets the flag; "0", "true" or any other text gives false.
            if (this.pageParams["includeqc"].ToString() == "1")
            {
                this.Context["includeqc"] = true;
            }
            else
            {
                this.Context["includeqc"] = false;
            }
        }
    }
}
