/*
 * Sets up a paged equipment-status selector: after base initialization it puts a data provider
 * built from the page parameters into Context, limits the pager to five numeric buttons, and shows
 * the header check box only when IfMult is set.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using System.Web;

namespace TelriDor.Web.CommonModules.ReportSelectors.EquipmentStatus
{
    public class EquipmentStatusSelector : ParamsPagerController<EquipmentStatusSelectorParam>
    {

        public override void Initialize()
        {
            base.Initialize();
            Context["datatable"] = new EquipmentStatusSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            Context["ShowHeaderCheckBox"] = this.pageParams.IfMult;
        }

    }
}
