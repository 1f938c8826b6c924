/*
 * Backs the remembered-product query report. Initialize hands the page parameters to a
 * MemoPtypeLineDataSource and publishes print, export and price-visibility flags.
 * DoDeleteBatchData removes the selected records together with their log entries.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations.Schema;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Models;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.DataSource;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.PageRefrences;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    /// <summary>
    /// 记忆商品
    /// </summary>
    public class MemoPtypeLine : ReportBaseController<MemoPtypeLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["MemoPtypeLineDataSource"] = new MemoPtypeLineDataSource(pageParams);
            Context["isPrint"] = LimitSetting.LIMIT_MEMOPTYPE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_MEMOPTYPE_EXPORT;
            // Each price text is empty when the user holds the matching view permission and "****"
            // otherwise.
            Context["costpriceText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["recpriceText"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";
            Context["ReportSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_PRICE_MANAGE_INFO_SEARCH",
                PageTitle = "记忆商品查询",
            };
        }

        /// <summary>
        /// A null array throws on ids.Length, and an empty one returns "" without opening a
        /// connection. For ids {3, 7}, the list "3,7" is used in both statements, and the result is
        /// the number of bas_ptype_record rows removed, as text.
        /// </summary>
        [WebMethod]
        public string DoDeleteBatchData(int[] ids)
        {
            if (ids.Length > 0)
            {
                using (var client = FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
                {
                    var strids = string.Join(",", ids);
                    // The log rows are found through the records' recordtype, so this must run
                    // before the records themselves are deleted, or the subquery would match
                    // nothing.
                    var sql = "delete from bas_ptype_record_log where recordtype in (select recordtype from bas_ptype_record where id in ("+ strids + "))";
                    client.Execute(sql);
                    sql = "delete from bas_ptype_record where id in ("+strids+")";
                    var count = 0;
                    count = client.Execute(sql);
                    return count.ToString();
                }
            }
            else
            {
                return "";
            }
        }
    }
}
