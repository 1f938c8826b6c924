/*
 * Serves the read-only showcase of eco products. Initialize puts the type menu into the page
 * context, with an extra "All" entry whose nid is 0. When a type is chosen, the client calls the
 * GetOftenMenuData(int) web method, where id 0 means no filter, to get the products with an image
 * URL and a has-picture flag. getEcoProduct returns a value built from a product's nid by
 * UrlEncryptUtils.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.UrlEncrypt;
using TelriDor.Web.OpManage.Core;
using System.IO;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.EcoProduct
{
    [NeedLogin]
    public class EcoProductShow : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["menuList"] = GetOftenMenuData();
        }

        /// <summary>
        /// 获取常用菜单
        /// </summary>
        public IHashObjectList GetOftenMenuData()
        {
            // Adds an "All" row with nid 0 to the types, which matches the no-filter value of the
            // overload below; ORDER BY nid sorts the whole union.
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return ctx.Select(@"SELECT 0 AS nid,'全部' AS fullname,'' AS comment
                                    UNION ALL
                                    SELECT nid,fullname,comment FROM Sys_EcoProductType ORDER BY nid", null);
            }
        }

        /// <summary>
        /// 通过类型id获取常用菜单
        /// </summary>
        [WebMethod]
        public IHashObjectList GetOftenMenuData(int id)
        {
            // Builds each product's ptypeimg as an address of the shared BaseImage page for that
            // product. The rnd value CEILING(RAND()*900+100) lies between 100 and 1000; for
            // example, RAND 0.5 gives 550.
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlParams = new SqlDbParameters();
                string sql = "SELECT p.*,t.fullname as typename,\t@rootUrl+'FxBasic/Base/Common/BaseImage.gspx?rnd='+CAST(CEILING(RAND()*900+100) as NVARCHAR(200))+'&accountid='+@accountid+' &style=ecoproduct&productid='+\r\n" +
                    "\t\t\t\t\t CAST(P.NID AS NVARCHAR) as ptypeimg,ISNULL(ep.name,'') AS hasimg FROM Sys_EcoProduct p \r\n" +
                    "                                INNER JOIN Sys_EcoProductType t ON p.typenid = t.nid\r\n" +
                    "                                left JOIN Sys_EcoProduct_Picture ep ON p.nid = ep.productid where 1=1";
                // Only a nonzero id narrows the result to one type; @id is always added, even when
                // the query text does not use it.
                if (id != 0)
                {
                    sql = sql + "and t.nid=@id";
                }
                
                sqlParams.Add("@id", id);
                // The root path and account id are concatenated into the image URL in SQL, so the
                // account id is converted to a string here.
                sqlParams.Add("@rootUrl", WebUtils.AppRootPath);
                sqlParams.Add("@accountid", SessionManager.AccountId().ToString());
                return ctx.Select(sql,sqlParams);
            }
        }
     
        [WebMethod]
        [NeedSyncProxy]
        public string getEcoProduct(string nid)
        {
            // Passes the product nid to UrlEncryptUtils.getEcoProduct and returns its result
            // unchanged.
            return UrlEncryptUtils.getEcoProduct(nid);
        }

    }
}
