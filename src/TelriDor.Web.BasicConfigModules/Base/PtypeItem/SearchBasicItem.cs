/*
 * Lists the items of one category for a search page. Initialize publishes the category id and a
 * SearchBasicItemPagerDataSource in Context, and that data source shares the controller's
 * pageParams object. DoQuery selects ItemID, UserCode and FullName for the category, optionally
 * narrowed by a substring of code or name, ordered by ItemID. SetQueryParams replaces the category
 * and filter from the request and invalidates the cache.
 */
using System;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem
{
    [NeedLogin]
    public class SearchBasicItem : ParamsPagerController<SearchBasicItemPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["itemtypeid"] = pageParams.ItemTypeId;
            Context["BasicItems"] = new SearchBasicItemPagerDataSource(this.pageParams);
        }
    }

    [Serializable]
    public class SearchBasicItemPagerDataSource : DbPagerDataSource<SearchBasicItemPageParams>
    {
        protected SearchBasicItemPageParams Params { get; set; }

        public SearchBasicItemPagerDataSource(SearchBasicItemPageParams pageParams)
        {
            this.Params = pageParams;
        }

        #region DbPagerDataSource 成员

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <returns>返回数据</returns>
        protected override DataTable DoQuery()
        {
            using (DbHelper dbHelper = this.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                // ItemTypeId is an int and is formatted straight into the SQL text; the filter
                // goes in as a parameter.
                string strSql = string.Format("SELECT ItemID,UserCode,FullName FROM Bas_PType_Item where ItemTypeID ={0}", Params.ItemTypeId);
                HashObject para = new HashObject();
                if (!string.IsNullOrEmpty(Params.Filter))
                {
                    strSql = strSql + " AND (UserCode like @filter or FullName like @filter )";
                    // Wrapping the filter in % matches it anywhere, for example "ab" matches
                    // "xaby". Any % or _ typed in the filter also acts as a LIKE wildcard.
                    para.Add("@filter", "%" + Params.Filter + "%");
                }
                strSql = strSql + " ORDER BY ItemID";
                return dbHelper.ExecuteSQL(strSql, para);
            }
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // An empty or null request returns before InvalidateCache, so the cached result stays
            // in use.
            if (queryParams == null || queryParams.Count == 0) return;
            this.Params.ItemTypeId = queryParams.GetValue<int>("itemtypeid");
            this.Params.Filter = queryParams.GetValue<string>("filter");
            // The cache is invalidated after both values change, so the next DoQuery uses them.
            this.InvalidateCache();
        }

        #endregion
    }

    /// <summary>
    /// Carries the category and search text that the controller and data source share.
    /// </summary>
    [Serializable]
    public class SearchBasicItemPageParams : PageBaseParams
    {
        /// <summary>
        /// 物品类别ID
        /// </summary>
        public int ItemTypeId { get; set; }
        /// <summary>
        /// 查询字段
        /// </summary>
        public string Filter { get; set; }
    }
}
