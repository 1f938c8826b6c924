/*
 * Prepares a price filter page by filling Context during initialization. It loads the configured
 * price display names, builds the price choices from the user's price permissions and stores them
 * under "pricelist". It also stores the result of VersionInfo.IsS6Version under "IST6". Initialize
 * drives the whole flow: it calls SetPriceNameShow, which calls serachPriceNames once and writes
 * nineteen name keys, and then it reads those keys while building the list. The name table is
 * queried again on every initialization, and nothing is kept between requests.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using System.Data;
using JalviTec.ORM;
namespace TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo
{
    [NeedLogin]
    public class PmPriceInfoFilterInfo : Page
    {
        /// <summary>
        /// Builds the price choices as "key=name" pairs joined by commas, beginning with a
        /// placeholder under key 0; only the prices the user is permitted to see are added.
        /// </summary>
        public override void Initialize()
        {
            // Base initialization runs first, so anything the base stores under the same Context
            // keys is replaced by the values written below.
            base.Initialize();

            Context["IST6"] = TelriDor.Web.Core.VersionInfo.IsS6Version();

            // SetPriceNameShow must run first because the lines below read the display names it
            // stores.
            SetPriceNameShow();
            // The first entry has a trailing '=' and every later entry begins with a comma. With
            // only sale price 1 allowed and named "A", the result is "0=请选择价格=,presaleprice1=A".
            string priceList = "0=请选择价格=";

            // A false flag appends an empty string. The order of the finished list therefore
            // follows the order of these lines, not the row order of the name table, and the sale
            // prices come first.
            priceList += LimitSetting.LIMIT_DEFAULT_SALEPRICE1 ? ",presaleprice1=" + Context["preSalePrice1ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_SALEPRICE2 ? ",presaleprice2=" + Context["preSalePrice2ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_SALEPRICE3 ? ",presaleprice3=" + Context["preSalePrice3ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_SALEPRICE4 ? ",presaleprice4=" + Context["preSalePrice4ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_SALEPRICE5 ? ",presaleprice5=" + Context["preSalePrice5ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_SALEPRICE6 ? ",presaleprice6=" + Context["preSalePrice6ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_SALEPRICE7 ? ",presaleprice7=" + Context["preSalePrice7ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_SALEPRICE8 ? ",presaleprice8=" + Context["preSalePrice8ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_SALEPRICE9 ? ",presaleprice9=" + Context["preSalePrice9ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_SALEPRICE10 ? ",presaleprice10=" + Context["preSalePrice10ShowName"].ToString() : "";

            // The purchase prices follow the sale prices, and the highest purchase price is last
            // in this group under its own key, topbuyprice.
            priceList += LimitSetting.LIMIT_DEFAULT_BUYPRICE1 ? ",prebuyprice1=" + Context["preBuyPrice1ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_BUYPRICE2 ? ",prebuyprice2=" + Context["preBuyPrice2ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_BUYPRICE3 ? ",prebuyprice3=" + Context["preBuyPrice3ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_BUYPRICE4 ? ",prebuyprice4=" + Context["preBuyPrice4ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_BUYPRICE5 ? ",prebuyprice5=" + Context["preBuyPrice5ShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE ? ",topbuyprice=" + Context["topBuyPriceShowName"].ToString() : "";

            // The recent purchase price is offered only when IfSType is off, and also requires the
            // cost price permission.
            if (!TelriDor.Web.Config.UserConfigSetting.IfSType)
            {
                // This entry's label is fixed text, not a configured name, so SetPriceNameShow
                // provides nothing for it.
                priceList += LimitSetting.LIMIT_CHECKCOSTPRICE ? ",recprice=最近进价" : "";
            }
            // The retail, highest sale and lowest sale prices close the list, each behind its own
            // permission flag.
            priceList += LimitSetting.LIMIT_DEFAULT_RETAILPRICE ? ",retailprice=" + Context["retailPriceShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE ? ",topsaleprice=" + Context["topSalePriceShowName"].ToString() : "";
            priceList += LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE ? ",lowsaleprice=" + Context["lowSalePriceShowName"].ToString() : "";
            // With no price permission granted, the stored value is only the placeholder entry.
            Context["pricelist"] = priceList;

        }

        /// <summary>
        /// Both branches set the same nineteen keys that Initialize reads, so every display name it
        /// appends has a value whichever branch runs.
        /// </summary>
        private void SetPriceNameShow()
        {
            // The table is read again each time, so a renamed price shows up on the next page
            // load.
            DataTable dtpricename = serachPriceNames();
            // Names are taken from the first 19 rows by position in column 2, SetName: rows 0 to 4
            // are purchase prices 1 to 5, row 5 the highest purchase price, rows 6 to 15 sale
            // prices 1 to 10, then retail, highest sale and lowest sale. An empty name falls back
            // to the default label.
            if (dtpricename.Rows.Count >= 19)
            {
                // Index 2 is SetName because of the query's select list (FiledName, DefaultName,
                // SetName). A database null converts to an empty string through ToString, so it
                // takes the fallback as well. Any rows after the nineteenth are ignored.
                Context["preBuyPrice1ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[0][2].ToString()) ? dtpricename.Rows[0][2].ToString() : "预设进价1";
                Context["preBuyPrice2ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[1][2].ToString()) ? dtpricename.Rows[1][2].ToString() : "预设进价2";
                Context["preBuyPrice3ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[2][2].ToString()) ? dtpricename.Rows[2][2].ToString() : "预设进价3";
                Context["preBuyPrice4ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[3][2].ToString()) ? dtpricename.Rows[3][2].ToString() : "预设进价4";
                Context["preBuyPrice5ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[4][2].ToString()) ? dtpricename.Rows[4][2].ToString() : "预设进价5";
                // Sale prices begin at row 6 because row 5 holds the highest purchase price, which
                // is read last below.
                Context["preSalePrice1ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[6][2].ToString()) ? dtpricename.Rows[6][2].ToString() : "预设售价1";
                Context["preSalePrice2ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[7][2].ToString()) ? dtpricename.Rows[7][2].ToString() : "预设售价2";
                Context["preSalePrice3ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[8][2].ToString()) ? dtpricename.Rows[8][2].ToString() : "预设售价3";
                Context["preSalePrice4ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[9][2].ToString()) ? dtpricename.Rows[9][2].ToString() : "预设售价4";
                Context["preSalePrice5ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[10][2].ToString()) ? dtpricename.Rows[10][2].ToString() : "预设售价5";
                Context["preSalePrice6ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[11][2].ToString()) ? dtpricename.Rows[11][2].ToString() : "预设售价6";
                Context["preSalePrice7ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[12][2].ToString()) ? dtpricename.Rows[12][2].ToString() : "预设售价7";
                Context["preSalePrice8ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[13][2].ToString()) ? dtpricename.Rows[13][2].ToString() : "预设售价8";
                Context["preSalePrice9ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[14][2].ToString()) ? dtpricename.Rows[14][2].ToString() : "预设售价9";
                Context["preSalePrice10ShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[15][2].ToString()) ? dtpricename.Rows[15][2].ToString() : "预设售价10";
                Context["retailPriceShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[16][2].ToString()) ? dtpricename.Rows[16][2].ToString() : "零售价";
                Context["topSalePriceShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[17][2].ToString()) ? dtpricename.Rows[17][2].ToString() : "最高售价";
                Context["lowSalePriceShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[18][2].ToString()) ? dtpricename.Rows[18][2].ToString() : "最低售价";
                // This key is written last but reads row 5, which sits between the purchase and
                // sale price rows.
                Context["topBuyPriceShowName"] = !string.IsNullOrEmpty(dtpricename.Rows[5][2].ToString()) ? dtpricename.Rows[5][2].ToString() : "最高进价";
            }
            else
            {
                // With fewer than 19 rows, no row is used at all, even the ones present. All five
                // purchase prices share one unnumbered label and all ten sale prices share
                // another. For example, a table with 18 rows gives only fixed names.
                Context["preBuyPrice1ShowName"] = "预设进价";
                Context["preBuyPrice2ShowName"] = "预设进价";
                Context["preBuyPrice3ShowName"] ="预设进价";
                Context["preBuyPrice4ShowName"]="预设进价";
                Context["preBuyPrice5ShowName"]="预设进价";
                Context["preSalePrice1ShowName"]="预设售价";
                Context["preSalePrice2ShowName"]="预设售价";
                Context["preSalePrice3ShowName"] ="预设售价";
                Context["preSalePrice4ShowName"]="预设售价";
                Context["preSalePrice5ShowName"]="预设售价";
                Context["preSalePrice6ShowName"] = "预设售价";
                Context["preSalePrice7ShowName"] = "预设售价";
                Context["preSalePrice8ShowName"] = "预设售价";
                Context["preSalePrice9ShowName"] = "预设售价";
                Context["preSalePrice10ShowName"] = "预设售价";
                Context["retailPriceShowName"]="零售价";
                Context["topSalePriceShowName"]="最高售价";
                Context["lowSalePriceShowName"]="最低售价";
                Context["topBuyPriceShowName"]="最高进价";
            }
        }


        /// <summary>
        /// Returns every row of the name table with three columns in the order FiledName,
        /// DefaultName, SetName, which is the layout the index-based reads depend on.
        /// </summary>
        private DataTable serachPriceNames()
        {

            // The context is disposed when the method leaves the using block, after the table has
            // been returned.
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {


                // The rows are ordered by id, the order of the position-based mapping above.
                return context.QueryDataTable(@" SELECT ps.FiledName,ps.DefaultName,ps.SetName FROM  Bas_PriceNameSet ps ORDER BY ps.ID ");
            }

        }
    }
}
