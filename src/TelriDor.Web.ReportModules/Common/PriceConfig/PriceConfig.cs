/*
 * Fills the page's script context with price-column data for a template. First it sets one flag
 * per price kind from the permission settings: five buy prices, ten sale prices, retail, top sale,
 * low sale and top buy. Then retrunPriceName reads the display names stored in Bas_PriceNameSet.
 * The two steps share only the Context dictionary, through paired keys such as showbuyprice1 and
 * showbuyprice1name. A price kind with no matching row gets a flag but no name key from this code.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using System.Web;

namespace TelriDor.Web.ReportModules.Common.PriceConfig
{
    public class PriceConfig : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            #region 返回 进销成本价名称

            // Each buy-price flag is copied straight from its LimitSetting value under
            // showbuypriceN, with N from 1 to 5.
            Context["showbuyprice1"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE1;
            Context["showbuyprice2"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE2;
            Context["showbuyprice3"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE3;
            Context["showbuyprice4"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE4;
            Context["showbuyprice5"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE5;

            // Sale prices use the showrecprice prefix and run from 1 to 10, so these keys do not
            // follow the SALEPRICE wording of the LimitSetting names.
            Context["showrecprice1"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1;
            Context["showrecprice2"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2;
            Context["showrecprice3"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3;
            Context["showrecprice4"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4;
            Context["showrecprice5"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE5;
            Context["showrecprice6"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE6;
            Context["showrecprice7"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE7;
            Context["showrecprice8"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE8;
            Context["showrecprice9"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE9;
            Context["showrecprice10"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE10;

            // Top buy is set here with the single-price flags, while its name key is set among the
            // buy names in retrunPriceName.
            Context["showretailprice"] = LimitSetting.LIMIT_DEFAULT_RETAILPRICE;
            Context["showtopsaleprice"] = LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE;
            Context["showlowsaleprice"] = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE;
            Context["showtopbuyprice"] = LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE;

            #endregion

            // The name lookup runs after the flags and adds the matching ...name keys next to
            // them.
            retrunPriceName();
        }

        /// <summary>
        /// 从数据库里 获取 和保存的价格名称
        /// </summary>
        public void retrunPriceName()
        {
            // A database context is resolved from the IoC container for this one query and
            // disposed when the using block ends.
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The parameter collection stays empty because the query has no placeholders.
                SqlDbParameters dbParams = new SqlDbParameters();

                var sql = "SELECT FiledName,SetName FROM dbo.Bas_PriceNameSet";

                // Column 0 is FiledName and column 1 is SetName, following the SELECT order; the
                // index reads below depend on that order.
                var drArr = db.QueryDataTable(sql, dbParams);

                // Each row is checked against every field name in turn with plain ifs, not
                // else-if, though at most one can match. Rows with any other FiledName are
                // ignored, and if two rows share a FiledName, the later row's name overwrites the
                // earlier one.
                for (int i = 0; i < drArr.Rows.Count; i++)
                {

                    // ToString on a DBNull cell returns an empty string, so a null SetName becomes
                    // an empty display name and a null FiledName matches nothing.
                    var name = drArr.Rows[i][1].ToString();
                    var filedName = drArr.Rows[i][0].ToString();
                    // Matching is exact and case-sensitive, so a row stored as prebuyprice1 sets
                    // nothing.
                    if (filedName == "PreBuyPrice1")
                    {
                        Context["showbuyprice1name"] = name;
                    }
                    if (filedName == "PreBuyPrice2")
                    {
                        Context["showbuyprice2name"] = name;
                    }
                    if (filedName == "PreBuyPrice3")
                    {
                        Context["showbuyprice3name"] = name;
                    }
                    if (filedName == "PreBuyPrice4")
                    {
                        Context["showbuyprice4name"] = name;
                    }
                    if (filedName == "PreBuyPrice5")
                    {
                        Context["showbuyprice5name"] = name;
                    }
                    if (filedName == "TopBuyPrice")
                    {
                        Context["showtopbuypricename"] = name;
                    }
                    // PreSalePrice fields map to showrecprice keys; for example, a PreSalePrice3
                    // row sets showrecprice3name.
                    if (filedName == "PreSalePrice1")
                    {
                        Context["showrecprice1name"] = name;
                    }
                    if (filedName == "PreSalePrice2")
                    {
                        Context["showrecprice2name"] = name;
                    }
                    if (filedName == "PreSalePrice3")
                    {
                        Context["showrecprice3name"] = name;
                    }
                    if (filedName == "PreSalePrice4")
                    {
                        Context["showrecprice4name"] = name;
                    }
                    if (filedName == "PreSalePrice5")
                    {
                        Context["showrecprice5name"] = name;
                    }
                    if (filedName == "PreSalePrice6")
                    {
                        Context["showrecprice6name"] = name;
                    }
                    if (filedName == "PreSalePrice7")
                    {
                        Context["showrecprice7name"] = name;
                    }
                    if (filedName == "PreSalePrice8")
                    {
                        Context["showrecprice8name"] = name;
                    }
                    if (filedName == "PreSalePrice9")
                    {
                        Context["showrecprice9name"] = name;
                    }
                    if (filedName == "PreSalePrice10")
                    {
                        Context["showrecprice10name"] = name;
                    }
                    // These last three cases pair with the showretailprice, showtopsaleprice and
                    // showlowsaleprice flags set in Initialize.
                    if (filedName == "RetailPrice")
                    {
                        Context["showretailpricename"] = name;
                    }
                    if (filedName == "TopSalePrice")
                    {
                        Context["showtopsalepricename"] = name;
                    }
                    if (filedName == "LowSalePrice")
                    {
                        Context["showlowsalepricename"] = name;
                    }
                }

            }
        }
    }
}
