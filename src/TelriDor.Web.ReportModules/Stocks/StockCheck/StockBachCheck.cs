/*
 * Supplies a fixed page title for this report controller and exposes one web method, callable from
 * the page script, that reads a product's service flag from bas_ptype. Each call opens its own
 * database context through the IoC container and disposes it before returning.
 */
using System;
using Galbenia.Web.Script;
using System.IO;
using TelriDor.Web.Core.Config;
using TelriDor.DbConnection;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.StockCheck.StockCheck;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Common.Dtos;


namespace TelriDor.Web.ReportModules.Stocks.StockCheck
{
    /// <summary>
    /// Page for batch stock counting.
    /// </summary>
    public class StockBachCheck : ReportBaseController<StockCheckPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "批量盘点"
            };
        }
        /// <summary>
        /// 根据pid号检查商品是否是服务类型
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public bool CheckIsServicePType(string pid)
        {
            // Returns false for an empty pid or an unknown product. It returns true only when
            // isservice reads "1".
            if (string.IsNullOrEmpty(pid)) return false;
            var flagOut = false;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The pid is sent as a named parameter instead of being joined into the SQL text.
                SqlDbParameters spp = new SqlDbParameters()
                {
                    { "@pid", pid }
                };
                // Only the first matching row is read, so any further rows with the same pid are
                // ignored.
                var pinfo = ctx.ExecuteFirstRowSQL("SELECT isservice FROM bas_ptype WHERE pid=@pid", spp);
                // The column value is compared as text, so a value of 1 or "1" matches, while a
                // DBNull becomes an empty string and gives false.
                if (pinfo != null)
                    flagOut = pinfo["isservice"].ToString().Equals("1");
            }
            return flagOut;
        }
    }
}
