/*
 * Backs a stock report page that needs a login. Initialize puts a data provider built from the
 * page parameters into Context, along with the export and print permission settings. GetPageInfo
 * gives the page's permission ID and title. The SelectID web method turns a product user code into
 * its PID, returned as a string.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using Dapper;
using TelriDor.Versions;
using System.Data;
using TelriDor.Web.Config;
namespace TelriDor.Web.ReportModules.Stocks.GoodsEnsurePeriodSel
{
    [NeedLogin]
    public class GoodsEnsurePeriodSel : ReportBaseController<GoodsEnsurePeriodSelPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DataSource"] = new GoodsEnsurePeriodSelDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_GOODSVALIDDATE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_GOODSVALIDDATE_PRINT;
        }

         /// <summary>
        /// [按类型]商品查询SelectID
        /// </summary>
        /// <param name="pno"></param>
        /// <returns></returns>
        [WebMethod]
        public string SelectID(string pno)
        {
            // The helper uses the connection string from
            // ConnectionUtils.GetSessionConnectionString, and the using block disposes it on both
            // return paths.
            using (DbHelper sql = new DbHelper(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString))
            {
                sql.AddParameter("@usercode", pno);
                // If no product has this user code, "0" is returned. When several match, the first
                // PID is returned.
                var rows = sql.Select("select PID from Bas_PType where UserCode = @usercode");
                if (rows.Count == 0)
                    return "0";
                // The PID is turned into text and then parsed, so a null PID becomes an empty
                // string and Convert.ToInt32 throws a FormatException instead of returning a
                // value.
                var sid = Convert.ToInt32(rows[0]["PID"].ToString());

                return sid.ToString();
            }
        }

        /// <summary>
        /// 自动设置PageInfo
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo()
        {
           return new ReportPageInfo() { PageID = "LIMIT_GOODSVALIDDATE_QUERY", PageTitle = "商品保质期查询" };
       }
    }
}
