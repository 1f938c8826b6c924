/*
 * Sets two context values for the price input page from the resel page parameter. A resel of "2"
 * gives TypeName rmstype with isquery false; any other value gives rtstype with isquery true.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Stype.Dtos;
using TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.PageRefrences;
using TelriDor.Web.Core.GalbeniaImplementaction;


namespace TelriDor.Web.BasicConfigModules.Base.StypePriceInfo
{
    [NeedLogin]
    public class Stype_PmPriceInfoInput : PageController
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["TypeName"] = (((HashObject)pageParams)["resel"].ToString() == "2") ? "rmstype" : "rtstype";
            Context["isquery"] = (((HashObject)pageParams)["resel"].ToString() == "2") ? false : true;

        }
    }
}
