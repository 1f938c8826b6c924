/*
 * Parameter type for the overflow bill page; the limit validator casts to it and reads the Ini and
 * BillNumberId values it inherits.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeOverFlow
{
    public class SelfMadeOverFlowBillPageParams : BillPageBaseParams
    {
    }
}
