/*
 * Serves the bill product price page. On initialisation it puts three values into the page
 * context: a comma-separated list of price columns the user may generate, the price table rows,
 * and the decimal-digit choices. The column list combines permission flags from LimitSetting with
 * display names read from Bas_PriceNameSet, and built-in names fill any gaps. The table rows come
 * from PriceTableUtils, which picks the business-type or product query from the page parameters
 * the base initialisation filled. GetPrePrice is also exposed as a web method, so the page can
 * request the column list again without reloading.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Language;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Core;
using TelriDor.Web.DataValidate;
using TelriDor.Web.FrameWorks;
using TelriDor.Repository;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Core.GalbeniaImplementaction;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules;
using TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.PageRefrences;
using TelriDor.Web.Models;
using TelriDor.Web.BasicConfigModules.Base.Stype.PageActions;

namespace TelriDor.Web.BasicConfigModules.Base.StypePriceInfo
{
    /// <summary>
    /// 单据商品单价控制器
    /// </summary>
    [NeedLogin]
    public class ProductPriceUpdateForBill : Stype_PmPIFPageHelper<StypePmPriceInfoPageAction, ProductPriceUpdateForBillPageParams>
    {

        /// <summary>
        /// Order matters: the base initialisation has to fill pageParams before GetPrePrice and
        /// PriceTableUtils read Generatetype and the filters.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The column list is computed on the server during load and placed under "list". Each
            // call runs the price name query again, because GetPrePrice calls SetPriceNameShow
            // every time.
            this.Context["list"] = GetPrePrice();

            // A new PriceTableUtils is created for each request. It opens and disposes its own
            // database context, so no connection is shared with the price name query.
            this.Context["source"] = new PriceTableUtils().GetData(this.pageParams);//生成价格表数据

            // The number of digit choices follows the price rounding setting, so changing that
            // setting changes the length of this list.
            this.Context["digitlist"] = GetDigitList();//业务类型为1的小数位数配置下拉列表

        }

        /// <summary>
        /// 获取价格表显示数字配置
        /// </summary>
        /// <returns></returns>
        private string GetDigitList()
        {
            // Builds "1=1,2=2,...,n=n" up to the configured wholesale price rounding digits. For
            // example, 3 gives "1=1,2=2,3=3". Zero or less gives an empty string, and the trailing
            // comma is trimmed only when something was added.
            int cos = DigitConfigSetting.GetRountDigit(DigitType.Price);
            // The list grows by plain string concatenation. This is fine for the small digit
            // counts a rounding setting allows.
            string dats = string.Empty;
            for (int i = 1; i <= cos; i++)
            {
                dats += string.Format("{0}={0},", i);
            }
            return dats.Length > 0 ? dats.Substring(0, dats.Length - 1) : dats;
        }

        /// <summary>
        /// 自动获取生成的价格类型
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetPrePrice()
        {
            // This prefix is put in front of every display name in the list, including the fixed
            // names for recent purchase price and cost. No entry appears without it.
            string NO = "现";


            // Entries keep the order of the checks below: purchase prices, then sale prices, then
            // retail, top sale and low sale, then the price columns that need permissions. The
            // page receives them in this order.
            List<string> list = new List<string>();
            // Every key looked up below is set in both branches of SetPriceNameShow, so ToString
            // never runs on a missing entry.
            var priceNames = SetPriceNameShow();

            // Each entry has the form key=prefix+name. For example, if only purchase price 1 and
            // retail are enabled and no custom names are set, the result is
            // "prebuyprice1=现预设进价1,RetailPrice=现零售价".
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE1)
                list.Add("prebuyprice1=" + NO + priceNames["preBuyPrice1ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE2)
                list.Add("prebuyprice2=" + NO + priceNames["preBuyPrice2ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE3)
                list.Add("prebuyprice3=" + NO + priceNames["preBuyPrice3ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE4)
                list.Add("prebuyprice4=" + NO + priceNames["preBuyPrice4ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE5)
                list.Add("prebuyprice5=" + NO + priceNames["preBuyPrice5ShowName"].ToString());



            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE1)
                list.Add("presaleprice1=" + NO + priceNames["preSalePrice1ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE2)
                list.Add("presaleprice2=" + NO + priceNames["preSalePrice2ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE3)
                list.Add("presaleprice3=" + NO + priceNames["preSalePrice3ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE4)
                list.Add("presaleprice4=" + NO + priceNames["preSalePrice4ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE5)
                list.Add("presaleprice5=" + NO + priceNames["preSalePrice5ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE6)
                list.Add("presaleprice6=" + NO + priceNames["preSalePrice6ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE7)
                list.Add("presaleprice7=" + NO + priceNames["preSalePrice7ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE8)
                list.Add("presaleprice8=" + NO + priceNames["preSalePrice8ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE9)
                list.Add("presaleprice9=" + NO + priceNames["preSalePrice9ShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE10)
                list.Add("presaleprice10=" + NO + priceNames["preSalePrice10ShowName"].ToString());

            // The retail, top sale and low sale keys start with a capital letter, unlike the pre*
            // keys. The page uses these keys exactly as written.
            if (LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
                list.Add("RetailPrice=" + NO + priceNames["retailPriceShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE)
                list.Add("TopSalePrice=" + NO + priceNames["topSalePriceShowName"].ToString());

            if (LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                list.Add("LowSalePrice=" + NO + priceNames["lowSalePriceShowName"].ToString());

            // The recent purchase price uses a fixed name, not one from the table. It depends on
            // the same permission flag as the cost column further down.
            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                list.Add("recprice=" + NO + "最近进价");

            // The top purchase price is added after the recent purchase price, even though its
            // name comes from row 5 of the table.
            if (LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
                list.Add("topbuyprice=" + NO + priceNames["topBuyPriceShowName"].ToString());

            // The cost column is offered only for the product listing, and only when cost prices
            // may be viewed.
            if (this.pageParams.Generatetype == "ptype" && LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                list.Add("cost=" + NO + "成本价");
            }
            // The reference cost entry uses the name from the language resource when the table has
            // enough rows. Otherwise it uses the built-in default.
            if (LimitSetting.LIMIT_REFERENCE_COSTPRICE)
            {
                list.Add("ReferCostPrice=" + NO + priceNames["referPriceShowName"].ToString());
            }

            // If no flag is set, the list is empty and the result is an empty string, not null.
            return string.Join(",", list.ToArray());
        }

        /// <summary>
        /// Maps each price key to its display name. The configured name is taken from the third
        /// column (SetName) of the price name table, and a built-in default is used when that name
        /// is empty. If the table has fewer than 19 rows, every default is used.
        /// </summary>
        private IHashObject SetPriceNameShow()
        {
            var PriceNameShow = new HashObject();


            // The row positions are fixed: rows 0-4 are purchase prices 1-5, row 5 is the top
            // purchase price, rows 6-15 are sale prices 1-10, and rows 16-18 are retail, top sale
            // and low sale prices. The query has no ORDER BY, so these positions depend on the
            // order in which the database returns rows.
            var dataPriceName = serachPriceNames();
            // Rows after index 18 are ignored. Index 2 is the third selected column, SetName. A
            // NULL SetName turns into an empty string through DBNull.ToString, so it also falls
            // back to the default.
            if (dataPriceName.Rows.Count >= 19)
            {
                PriceNameShow["preBuyPrice1ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[0][2].ToString()) ? dataPriceName.Rows[0][2].ToString() : "预设进价1";
                PriceNameShow["preBuyPrice2ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[1][2].ToString()) ? dataPriceName.Rows[1][2].ToString() : "预设进价2";
                PriceNameShow["preBuyPrice3ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[2][2].ToString()) ? dataPriceName.Rows[2][2].ToString() : "预设进价3";
                PriceNameShow["preBuyPrice4ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[3][2].ToString()) ? dataPriceName.Rows[3][2].ToString() : "预设进价4";
                PriceNameShow["preBuyPrice5ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[4][2].ToString()) ? dataPriceName.Rows[4][2].ToString() : "预设进价5";

                PriceNameShow["preSalePrice1ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[6][2].ToString()) ? dataPriceName.Rows[6][2].ToString() : "预设售价1";
                PriceNameShow["preSalePrice2ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[7][2].ToString()) ? dataPriceName.Rows[7][2].ToString() : "预设售价2";
                PriceNameShow["preSalePrice3ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[8][2].ToString()) ? dataPriceName.Rows[8][2].ToString() : "预设售价3";
                PriceNameShow["preSalePrice4ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[9][2].ToString()) ? dataPriceName.Rows[9][2].ToString() : "预设售价4";
                PriceNameShow["preSalePrice5ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[10][2].ToString()) ? dataPriceName.Rows[10][2].ToString() : "预设售价5";
                PriceNameShow["preSalePrice6ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[11][2].ToString()) ? dataPriceName.Rows[11][2].ToString() : "预设售价6";
                PriceNameShow["preSalePrice7ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[12][2].ToString()) ? dataPriceName.Rows[12][2].ToString() : "预设售价7";
                PriceNameShow["preSalePrice8ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[13][2].ToString()) ? dataPriceName.Rows[13][2].ToString() : "预设售价8";
                PriceNameShow["preSalePrice9ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[14][2].ToString()) ? dataPriceName.Rows[14][2].ToString() : "预设售价9";
                PriceNameShow["preSalePrice10ShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[15][2].ToString()) ? dataPriceName.Rows[15][2].ToString() : "预设售价10";

                PriceNameShow["retailPriceShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[16][2].ToString()) ? dataPriceName.Rows[16][2].ToString() : "零售价";
                PriceNameShow["topSalePriceShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[17][2].ToString()) ? dataPriceName.Rows[17][2].ToString() : "最高售价";
                PriceNameShow["lowSalePriceShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[18][2].ToString()) ? dataPriceName.Rows[18][2].ToString() : "最低售价";

                // Row 5 is assigned after the sale prices. The order of assignment does not
                // matter, because each key is written only once.
                PriceNameShow["topBuyPriceShowName"] = !string.IsNullOrEmpty(dataPriceName.Rows[5][2].ToString()) ? dataPriceName.Rows[5][2].ToString() : "最高进价";
                // The reference cost name always comes from the language resource and is not read
                // from the table. The fallback text here differs from the default used in the else
                // branch.
                PriceNameShow["referPriceShowName"] = AppLanguage.GetText("PTYPE_REFERCOSTPRICE", "参考成本");
            }
            else
            {
                // With fewer than 19 rows, no value is read from the table, even if some
                // configured names are present.
                PriceNameShow["preBuyPrice1ShowName"] = "预设进价1";
                PriceNameShow["preBuyPrice2ShowName"] = "预设进价2";
                PriceNameShow["preBuyPrice3ShowName"] = "预设进价3";
                PriceNameShow["preBuyPrice4ShowName"] = "预设进价4";
                PriceNameShow["preBuyPrice5ShowName"] = "预设进价5";

                PriceNameShow["preSalePrice1ShowName"] = "预设售价1";
                PriceNameShow["preSalePrice2ShowName"] = "预设售价2";
                PriceNameShow["preSalePrice3ShowName"] = "预设售价3";
                PriceNameShow["preSalePrice4ShowName"] = "预设售价4";
                PriceNameShow["preSalePrice5ShowName"] = "预设售价5";
                PriceNameShow["preSalePrice6ShowName"] = "预设售价6";
                PriceNameShow["preSalePrice7ShowName"] = "预设售价7";
                PriceNameShow["preSalePrice8ShowName"] = "预设售价8";
                PriceNameShow["preSalePrice9ShowName"] = "预设售价9";
                PriceNameShow["preSalePrice10ShowName"] = "预设售价10";

                PriceNameShow["retailPriceShowName"] = "零售价";
                PriceNameShow["topSalePriceShowName"] = "最高售价";
                PriceNameShow["lowSalePriceShowName"] = "最低售价";

                PriceNameShow["topBuyPriceShowName"] = "最高进价";
                PriceNameShow["referPriceShowName"] = "参考成本价";
            }
            return PriceNameShow;

        }


        /// <summary>
        /// Opens its own context for each call. The DataTable is filled before the context is
        /// disposed, so the caller can still read its rows.
        /// </summary>
        private DataTable serachPriceNames()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Reads all configured price names with no filter.
                var sql = $@" SELECT ps.FiledName,ps.DefaultName,ps.SetName FROM  Bas_PriceNameSet ps ORDER BY ps.ID ";
                // The query has no parameters and selects FiledName, DefaultName and SetName in
                // that order. The column positions SetPriceNameShow relies on come from this
                // select list, and the row positions come from the ORDER BY on ID.
                var dt = dbContext.QueryDataTable(sql, null, null, null, CommandType.Text);
                return dt;
            }
        }
    }
}
