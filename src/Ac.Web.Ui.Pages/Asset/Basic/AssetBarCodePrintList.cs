/*
 * Prepares the asset barcode print page by passing the user's query and print permissions to the
 * client; it has no server methods.
 */
using Ac.Web.Core;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Asset.Basic
{
    public class AssetBarCodePrintList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Limit_Report_AssetBarCode_Query"] = UserPermission.Limit_Report_AssetBarCode_Query;
            Context["Limit_Report_AssetBarCode_Print"] = UserPermission.Limit_Report_AssetBarCode_Print;
        }
    }
}
