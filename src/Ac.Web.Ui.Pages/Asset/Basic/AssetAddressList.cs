/*
 * Sets up the asset location list page. It loads its query scheme, publishes one flag per
 * permission for the client and attaches the grid data source. A Delete web method removes rows by
 * id.
 */
using Ac.Model.Asset;
using Ac.Model.Enum.Report;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Linq;
using Tallenex.Model.Asset;

namespace Ac.Web.Ui.Pages.Asset.Basic
{
    /// <summary>
    /// 资产地点档案
    /// </summary>
    public class AssetAddressList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQuerySchemeDataSource(QuerySchemeType.AssetAddressList);

            Context["Limit_AssetAddress_Add"] = UserPermission.Limit_AssetAddress_Add;
            Context["Limit_AssetAddress_Update"] = UserPermission.Limit_AssetAddress_Update;
            Context["Limit_AssetAddress_Delete"] = UserPermission.Limit_AssetAddress_Delete;
            Context["Limit_AssetAddress_Print"] = UserPermission.Limit_AssetAddress_Print;
            Context["Limit_AssetAddress_Export"] = UserPermission.Limit_AssetAddress_Export;

            Context["GridDataSource"] = new AssetAddressListDataSource();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> Delete(long[] ids)
        {
            // Null or empty input is treated as success without touching the database.
            if (ids == null || ids.Length == 0)
            {
                return new ObjResult<bool>(true);
            }
            // All rows whose Id is in ids go in one call; data is true only when Deleteable
            // returns a value above zero, so ids that match nothing give false while the call
            // itself still succeeds.
            var r = DbManger.Deleteable<Ac_Bas_Asset_Address_Db>(p => ids.Contains(p.Id));
            return new ObjResult<bool>(true) { data = r > 0 };
        }
    }
}
