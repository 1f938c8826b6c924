/*
 * Sets up the asset usage state list page. It registers the list's query scheme, puts each add,
 * update, delete, print and export permission into the page context, and supplies a new
 * AssetStateListDataSource for the grid.
 */
using Ac.IBusiness;
using Ac.IBusiness.S3Service;
using Ac.Model.Asset;
using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using Ac.Model.S3.Enum;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using SqlSugar;
using System.Linq.Expressions;
using Ac.Model.QueryParams.Asset;
using Ac.Model.QueryParams;
using Ac.Business.Core.Extension;

namespace Ac.Web.Ui.Pages.Asset.Basic
{
    public class AssetStateList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            //根据用例添加或修改Page.Context中的参数
            Context.SetQuerySchemeDataSource(QuerySchemeType.AssetStateList);

            // Each action gets its own flag so the page can enable it separately. The add and
            // update flags are the same ones the edit page checks before saving.
            Context["Limit_AssetState_Add"] = UserPermission.Limit_AssetState_Add;
            Context["Limit_AssetState_Update"] = UserPermission.Limit_AssetState_Update;
            Context["Limit_AssetState_Delete"] = UserPermission.Limit_AssetState_Delete;
            Context["Limit_AssetState_Print"] = UserPermission.Limit_AssetState_Print;
            Context["Limit_AssetState_Export"] = UserPermission.Limit_AssetState_Export;
            Context["GridDataSource"] = new AssetStateListDataSource();
        }

    }
}
