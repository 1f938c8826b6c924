/*
 * A page marked NeedLogin whose Initialize puts a pager data source into Context under
 * "ItemTypes". The source reads ItemTypeID, FullName and Comment from Bas_PType_ItemType through a
 * DbHelper on ConnectionUtils.GetSessionConnectionString.
 */
using System;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Versions;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem
{
    /// <summary>
    /// Page listing every item type.
    /// </summary>
    [NeedLogin]
    public class SearchItemType : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["ItemTypes"] = new SearchItemTypePagerDataSource();
        }
    }

    /// <summary>
    /// Lists all item types by id, without filters.
    /// </summary>
    [Serializable]
    public class SearchItemTypePagerDataSource : DbPagerDataSource
    {
        #region DbPagerDataSource 成员

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <returns>返回数据</returns>
        protected override DataTable DoQuery()
        {
            using (DbHelper dbHelper = this.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                // There is no IsCombined condition and no SetQueryParams override, so plain and
                // combined types always appear together.
                string strSql = "SELECT ItemTypeID,FullName,Comment FROM Bas_PType_ItemType order by ItemTypeID";
                return dbHelper.ExecuteSQL(strSql);
            }
        }
        #endregion
    }
}
