/*
 * Sets up the asset change type list page by loading its query scheme, publishing the user's add,
 * update, delete, print and export permissions, and attaching the grid data source.
 */
using Ac.IBusiness.Asset.Basic;
using Ac.Model.Asset;
using Ac.Model.Enum.Report;
using Ac.Web.Core;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Asset.Basic
{
    /// <summary>
    /// 资产变动方式
    /// </summary>
    public class AssetChangeTypeList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQuerySchemeDataSource(QuerySchemeType.AssetChangeTypeList);

            Context["Limit_AssetChangeType_Add"] = UserPermission.Limit_AssetChangeType_Add;
            Context["Limit_AssetChangeType_Update"] = UserPermission.Limit_AssetChangeType_Update;
            Context["Limit_AssetChangeType_Delete"] = UserPermission.Limit_AssetChangeType_Delete;
            Context["Limit_AssetChangeType_Print"] = UserPermission.Limit_AssetChangeType_Print;
            Context["Limit_AssetChangeType_Export"] = UserPermission.Limit_AssetChangeType_Export;

            Context["GridDataSource"] = new AssetChangeTypeListDataSource();
        }
    }
}
