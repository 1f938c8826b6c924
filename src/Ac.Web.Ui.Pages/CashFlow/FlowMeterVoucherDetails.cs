/*
 * Opens a voucher detail grid for one cash-flow item, handing the page parameters to its data
 * source and showing the trimmed item name.
 */
using Ac.Model.QueryParams.CashFlow;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.CashFlow
{
    public class FlowMeterVoucherDetails : Page<FlowMeterDetailsQueryParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["ItemName"] = pageParams.ItemName.Trim();
            Context["GridDataSource"] = new FlowMeterVoucherDetailsDataSource(pageParams);
        }
    }
}
