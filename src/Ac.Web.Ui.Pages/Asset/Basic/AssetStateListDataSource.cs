using Galbenia.Web.Script;
using System;
using System.Data;
using Tallenex.Model.Asset;

namespace Ac.Web.Ui.Pages.Asset.Basic
{
    /// <summary>
    /// 资产使用状态列表: the rows of Ac_Bas_Asset_State (the table its edit page, AssetStateEdit, saves to).
    /// </summary>
    [Serializable]
    public class AssetStateListDataSource : DbPagerDataSource
    {
        protected override DataTable DoQuery()
        {
            return DbManger.Queryable<Ac_Bas_Asset_State_Db>().ToList().ToDataTable();
        }
    }
}
