/*
 * Exposes a report page controller that, on initialization, stores a promotion-price data provider
 * built from the page parameters in the page context under "PromoPrice". It also offers a
 * web-callable delete of promotion-price rows.
 */
using Galbenia.Web.Ajax;
using TelriDor.Versions;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Sale.SimplePromoPrice
{
    /// <summary>
    /// 特价促销明细
    /// </summary>
    public class SimplePromoPrice : ParamsPagerController<SimplePromoPricePagaParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["PromoPrice"] = new SimplePromoPriceDataProvider(pageParams);
        }

        /// <summary>
        /// --删除记录---
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        [WebMethod]
        public bool DelRecord(SimplePromoPricePagaParams page)
        {

            // Deletes every Bas_PromotePrice row matching both the promotion id and the uid from
            // the page parameters, so a promotion is only removed for that one unit. It returns
            // true when at least one row was removed and false when nothing matched.
            using (var dbContext = CreateDbContext())
            {
                var sqlDbParameters = new SqlDbParameters();    //参数
                sqlDbParameters.Add("@PromoteId", page.PromoteId);
                sqlDbParameters.Add("@uid", page.UId);

                var sqltxt = @"DELETE FROM Bas_PromotePrice WHERE PromoteId=@PromoteId and uid=@uid";

                return dbContext.Execute(sqltxt, sqlDbParameters) > 0;

            }

        }

    }
}
