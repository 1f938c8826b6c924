/*
 * Loads one partner's brand discount lines through Web_QueryBtypeBrandDiscountLine, filtered by
 * brand full name, brand user code and brand type, with the session operator passed along. The
 * partner id comes from the DTO given at construction. SetQueryParams clears the script cache and
 * swaps in only the three brand filters, so the next Query keeps the partner and sees the new
 * filters.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.DataSources
{
    [Serializable]
    public class BtypeBrandDiscountLineDataSource : MemoryDataProviderBase<BtypeBrandDiscountDto>
    {
        public BtypeBrandDiscountLineDataSource(BtypeBrandDiscountDto queryParams)
          : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }
        protected override DataTable Query()
        {
            SqlParameters pars = new SqlDbParameters();
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pit = new SqlDbParameters();
                pit.Add("@OperatorID", SessionManager.EID);
                pit.Add("@BId", this.queryParams.BID);
                // Null filters are sent as empty strings. Unlike the header source, an empty or
                // comma-separated BrandTypeID leads to no parent-id substitution here.
                pit.Add("@BrandFullName", queryParams.BrandFullName==null? "" : queryParams.BrandFullName);
                pit.Add("@BrandUserCode", queryParams.BrandUserCode == null ? "" : queryParams.BrandUserCode);
                pit.Add("@BrandtypeId", queryParams.BrandTypeID == null ? "" : queryParams.BrandTypeID);
                var dt = dbContext.QueryDataTable("Web_QueryBtypeBrandDiscountLine", pit);

                return dt;
            }
        }

        /// <summary>
        /// This empties the whole script cache provider, not only this source's entries. The
        /// brand filters are taken from the argument; the partner stays the page's own.
        /// </summary>
        public override void SetQueryParams(BtypeBrandDiscountDto argument)
        {
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            // Each filter is copied into the existing DTO instead of replacing the object. Any
            // field other than these three keeps the value it had at construction.
            queryParams.BrandFullName = argument.BrandFullName;
            queryParams.BrandUserCode = argument.BrandUserCode;
            queryParams.BrandTypeID = argument.BrandTypeID;
        }
    }
}
