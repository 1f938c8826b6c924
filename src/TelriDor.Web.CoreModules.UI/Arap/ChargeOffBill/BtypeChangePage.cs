/*
 * Builds the context for a charge-off unit-change page from its request parameters. The charge-off
 * type chooses which pair of transfer options is offered and which one starts selected. The
 * outgoing and incoming unit ids are passed through to the page.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models.Bill;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Arap.ChargeOffBill
{
    public class BTypeChangePage : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            var chargeofftype = ((IDictionary<string, object>)pageParams)["chargeofftype"].ToString();
            var chargeoffbtypelist = "";
            // Type "0" offers options 0 and 1 with 0 preselected. Type "1" offers options 2 and 3
            // with 2 preselected. Any other type sets no option list but still preselects 2.
            if (chargeofftype == "0")
            {
                chargeoffbtypelist = "0=转出应收单位,1=转出应付单位";
                Context["chargeoffbtypelist"] = chargeoffbtypelist;
                Context["ridoValue"] = 0;
            }
            else if (chargeofftype == "1")
            {
                chargeoffbtypelist = "2=转出预收单位,3=转出预付单位";
                Context["chargeoffbtypelist"] = chargeoffbtypelist;
                Context["ridoValue"] = 2;
            }
            else
            {
                Context["ridoValue"] = 2;
            }
            Context["chargeofftype"] = chargeofftype;
            // A null bidout falls back to the integer 0; otherwise its string form is stored, so
            // btypeout may hold either an int or a string.
            if (((IDictionary<string, object>)pageParams)["bidout"] == null)
            {
                Context["btypeout"] = 0;
            }
            else
            {
                Context["btypeout"] = ((IDictionary<string, object>)pageParams)["bidout"].ToString();
            }
            Context["btypein"] = ((IDictionary<string, object>)pageParams)["bidin"].ToString();
        }
    }


}
