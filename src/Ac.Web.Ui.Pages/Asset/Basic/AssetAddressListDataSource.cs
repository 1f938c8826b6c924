using Galbenia.Web.Script;
using System;
using System.Data;
using Tallenex.Model.Asset;

namespace Ac.Web.Ui.Pages.Asset.Basic
{
    /// <summary>
    /// 资产地点列表: the rows of Ac_Bas_Asset_Address (the table the page's delete method works on).
    /// </summary>
    [Serializable]
    public class AssetAddressListDataSource : DbPagerDataSource
    {
        protected override DataTable DoQuery()
        {
            return DbManger.Queryable<Ac_Bas_Asset_Address_Db>().ToList().ToDataTable();
        }
    }
}
