/*
 * Data source behind the category selector's filter box. It runs the Web_PtypeCategorySelector
 * procedure with the typed filter text, the operator, the type and the product id, and returns the
 * rows as a DataTable. Its parameters come either from the constructor or from SetQueryParams,
 * which converts the posted hash into PtypeCategoryPageParams.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Dtos;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory
{
    /// <summary>
    /// 商品类别选择树管理器
    /// </summary>   
    public partial class PtypeCategorySelector : ParamsPagerController<PtypeCategoryPageParams>
    {
        #region 筛选器加载器

        /// <summary>
        /// 筛选器数据源
        /// </summary>
        [Serializable]
        public class PtypeCategoryFilterSource : DbPagerDataSource<PtypeCategoryPageParams>
        {
            public PtypeCategoryFilterSource(PtypeCategoryPageParams pageParams)
            {
                this.queryParams = pageParams;
            }

            #region IDataProvider<IHashObject> 成员

            protected override DataTable DoQuery()
            {
                // With no params or an empty filter, it returns an empty DataTable and never opens
                // a database connection.
                if (queryParams == null || String.IsNullOrEmpty(this.queryParams.Filter))
                    return new DataTable();

                using (var dbHelper = CreateDbHelper(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, true))
                {

                    dbHelper.AddParameter("@OperatorID", queryParams.OperatorID);
                    dbHelper.AddParameter("@Filter", queryParams.Filter);
                    dbHelper.AddParameter("@TypeId", queryParams.TypeID);
                    dbHelper.AddParameter("@ptypeid", queryParams.PID);
                    // This is the same procedure that LoadChilds and LoadAllChilds call, but here
                    // it also receives the filter, TypeID and PID.
                    return dbHelper.ExecuteProcedure("Web_PtypeCategorySelector");
                }
            }

            public override void SetQueryParams(IHashObject queryParams)
            {
                // A non-null hash with no entries is ignored and keeps the current params. A null
                // hash still goes on to the base call and the conversion.
                if (queryParams != null && queryParams.Count == 0)
                    return;

                base.SetQueryParams(queryParams);

                this.queryParams = ConvertToType<PtypeCategoryPageParams>(queryParams);
            }

            #endregion
        }

        #endregion
    }
}
