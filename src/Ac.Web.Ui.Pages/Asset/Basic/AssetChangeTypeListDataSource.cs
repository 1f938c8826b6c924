using Galbenia.Web.Script;
using System;
using System.Data;
using Tallenex.Model.Asset;

namespace Ac.Web.Ui.Pages.Asset.Basic
{
    /// <summary>
    /// 资产变动类型列表: the rows of Ac_Bas_Asset_Change_Type (the table its edit page, AssetChangeTypeEdit, saves to).
    /// </summary>
    [Serializable]
    public class AssetChangeTypeListDataSource : DbPagerDataSource
    {
        protected override DataTable DoQuery()
        {
            return DbManger.Queryable<Ac_Bas_Asset_Change_Type_Db>().ToList().ToDataTable();
        }
    }
}
