/*
 * Serves an inventory-type picker page. Initialize builds a pager data source from the optional
 * "filter" page parameter and stores it in the page context. The data source later queries
 * Bas_InventoryType and returns either every row or only the rows whose UserCode or FullName
 * contains the filter. SetQueryParams lets a later paging request replace the filter before
 * DoQuery runs.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Data;
using System.Web;

namespace TelriDor.Web.CommonModules.Selectors.Forms.Base
{
    public class InventorySelector : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            if (this.pageParams.ContainsKey("filter"))
            {
                // A "filter" key that is present but holds null becomes an empty string, so the
                // provider never receives null.
                this.Context["PagerDataSource"] = new InventorySelectorPagerDataProvider((this.pageParams["filter"] ?? string.Empty).ToString());
            }
            else
            {
                this.Context["PagerDataSource"] = new InventorySelectorPagerDataProvider(string.Empty);
            }
        }
    }
    public class InventorySelectorPagerDataProvider : Galbenia.Web.Script.DbPagerDataSource
    {
        protected string FilterKey { get; set; }
        public InventorySelectorPagerDataProvider(string filter)
        {
            this.FilterKey = filter;
        }
        protected override DataTable DoQuery()
        {
            using (var helper = CreateDbHelper(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, true))
            {
                helper.AddParameter("@Filter", this.FilterKey);
                // The SQL itself tests @Filter, so an empty FilterKey returns every row with no
                // WHERE clause.
                return helper.ExecuteSQL(string.Format(@"IF @Filter = '' 
				                        SELECT 	c.ITID, c.UserCode,c.FullName,c.Comment FROM Bas_InventoryType c 
			                      ELSE
				                        SELECT 	c.ITID, c.UserCode,c.FullName,c.Comment FROM Bas_InventoryType c  
				                        WHERE UserCode LIKE '%'+@Filter+'%' OR FullName LIKE '%'+@Filter+'%'"));
            }
        }

        public override void SetQueryParams(Galbenia.Web.Script.IHashObject queryParams)
        {
            if (queryParams != null && queryParams.Count != 0)
            {
                // A null or empty params object keeps the previous filter. A null value from
                // GetValue becomes empty, which widens the next query to all rows.
                this.FilterKey = queryParams.GetValue<string>("filter") ?? string.Empty;
            }
        }
    }


}
