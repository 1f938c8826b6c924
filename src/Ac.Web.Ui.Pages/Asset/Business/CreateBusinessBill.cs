/*
 * Chooses the two hint texts for the bill-generation dialog from the BillType page parameter: one
 * describes one bill per selected document, the other a single combined bill.
 */
using Ac.Model.Enum;
using Ac.Model.Enum.Bill;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Asset.Business
{
    public class CreateBusinessBill : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // A missing parameter is read as 0 before the cast to BillType.
            var billType = (BillType)pageParams.GetValue("BillType", 0);
            if (billType == BillType.AssetChangeBill)
            {
                Context["Tip1"] = "按所选的资产减少单逐张生成应收增加单";
                Context["Tip2"] = "按所选的资产减少单汇总生成一张应收增加单";
            }
            else if (billType == BillType.AssetEntryBill)
            {
                Context["Tip1"] = "按所选的资产批量入账单逐张生成应付增加单";
                Context["Tip2"] = "按所选的资产批量入账单汇总生成一张应付增加单";
            }
            else
            {
                // Any other bill type blanks both hints.
                Context["Tip1"] = string.Empty;
                Context["Tip2"] = string.Empty;
            }
        }
    }
}
