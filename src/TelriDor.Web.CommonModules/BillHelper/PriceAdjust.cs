/*
 * Builds the option lists for a bill's price-adjustment page and serves the two web methods that
 * compute adjusted prices. Initialize puts comma-separated field=label lists into Context:
 * new-price targets taken from the bill header, current-price references from the sale or purchase
 * price settings, and a list of rounding digits. The reference lists take their labels from the
 * names stored in Bas_PriceNameSet, so they are read from the database on every page load.
 * GetPrePrices and GetOldPrices pass the client's choices to stored procedures and return their
 * result tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// Page controller whose pageParams carry the bill type, and that bill type decides which price
    /// lists are offered.
    /// </summary>
    public class PriceAdjust : ParamsPagerController<PageParam.Selectors.PriceAdjustPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["title"] = "商品";
            this.Context["shownewvalue"] = true;
            // Input is switched off whenever LIMIT_PRICEQUOTIETY_MODIFY is set.
            this.Context["caninput"] = !Config.LimitSetting.LIMIT_PRICEQUOTIETY_MODIFY;

            int billtype = pageParams.billtype;
            string newpricelist = "";
            string oldpricelist = "";
            newpricelist = GetPrePrice(billtype, 0);             //dealListView 新价格
            // Bill types in this list get flag 2, which GetPrePrice routes to the purchase
            // references. All others get flag 1 and the sale references, so billtype 34 gives
            // purchase prices and billtype 11 gives sale prices.
            int i = (new List<int>() { 6, 34, 185, 301,144,145,146,400,401 }).Contains(billtype) ? 2 : 1;
            int j = i;
            oldpricelist = GetPrePrice(billtype, j);             //dealListView 当前价格

            this.Context["newpricelist"] = newpricelist;
            this.Context["nowpricelist"] = oldpricelist;
            this.Context["digitlist"] = GetDigitList();
            // Set to one more than the configured price digits. In digitlist, which begins with -1
            // and 0, the entry equal to the configured digits sits at zero-based position digits +
            // 1: with 2 digits this gives 3, pointing at "2".
            this.Context["digitselect"] =Config.DigitConfigSetting.GetRountDigit(DigitType.Price) + 1;
        }
        //价格调整页面的显示
        private string GetPrePrice(int billtype, int flag)
        {
            string priceList = string.Empty;
            // Flag 0 selects the bill-header targets and 1 the sale references; any other value,
            // not just 2, falls through to the purchase references.
            if (flag == 0)
            {
                priceList = getPrice(billtype);
            }
            else if (flag == 1)
            {
                priceList = getSalePrice();
            }
            else
            {
                priceList = getBuyPrice();
            }

            return priceList;
        }
        //NormalBill_PriceAdjust
        //拿去单据表头上的几个自定义参考价格
        private string getPrice(int billtype)
        {
            // Builds field=label pairs for the new-price targets; the unit-price label depends on
            // whether the bill type counts as a purchase bill.
            string pricename = Config.BillTypesHelper.IfBuyBill((BillType)billtype) ? "采购单价" : "销售单价";
            List<string> lstPrice = new List<string>();
            if (billtype == (int)BillType.PRICE_ALLOT_VCHTYPE)
            {
                // Allot bills use the mprice and price fields instead of the nmprice family, and
                // the base-unit price is offered only when double units are on.
                lstPrice.Add(string.Format("mprice={0}", "调拨价格"));
                if (Config.UserConfigSetting.DoubleUnit)//如果启用双单位，那么在这个列表添加基本单位
                {
                    lstPrice.Add(string.Format("price={0}", "基本单位调拨价格"));
                }
            }
            else
            {
                // Gridtype decides which extra entries sit beside the unit price: 1 adds the tax
                // price, 2 the discount price, 3 nothing, and any other value adds both.
                int cusomTaxDiscount = Config.UserConfigSetting.Gridtype;
                if (billtype == (int)BillType.RETAILSALE_VCHTYPE)
                {
                    // Retail sale bills always behave as Gridtype 2, giving unit price and
                    // discounted price whatever the user setting is.
                    cusomTaxDiscount = 2;
                }
                if (cusomTaxDiscount == 1)
                {
                    lstPrice.Add(string.Format("nmprice={0}", pricename));
                    lstPrice.Add("nmtaxprice=税后单价");
                }
                else if (cusomTaxDiscount == 2)
                {
                    lstPrice.Add(string.Format("nmprice={0}", pricename));
                    lstPrice.Add("nmdiscountprice=折后单价");
                }
                else if (cusomTaxDiscount == 3)  //不计费用
                {
                    lstPrice.Add(string.Format("nmprice={0}", pricename));
                }
                else
                {
                    lstPrice.Add(string.Format("nmprice={0}", pricename));
                    lstPrice.Add("nmdiscountprice=折后单价");
                    lstPrice.Add("nmtaxprice=税后单价");
                }
            }
            // Pairs are joined with commas and no spaces; Gridtype 1, for example, yields
            // nmprice=label,nmtaxprice=label.
            return String.Join(",", lstPrice.ToArray());
        }
        //NormalBill_PriceAdjustForSale
        //读取销售售价参考，如果参考的价格进行了重新修改了，操作员可能对应的参考价就会不一样，所以先读取，再添加到列表
        private string getSalePrice()
        {
            // The sale reference list always starts with oldprice. It then adds each sale price
            // field whose default limit flag is on, labelled with the name configured in
            // Bas_PriceNameSet.
            List<string> lstPrice = new List<string>();
            lstPrice.Add("oldprice=原价格");
            DataTable PriceName = new DataTable();
            IHashObject name = new HashObject();
            // The context is disposed once the name map is filled, and only the map is used after
            // that.
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                PriceName = dbContext.QueryDataTable("SELECT FiledName,SetName FROM dbo.Bas_PriceNameSet");
                for (int i = 0; i < PriceName.Rows.Count; i++)
                {
                    // Keys are lowercased so the lookups below, which use names like presaleprice1
                    // and retailprice, match however FiledName is cased. If a FiledName repeats,
                    // the last row's name wins.
                    name[PriceName.Rows[i]["FiledName"].ToString().ToLower()] = PriceName.Rows[i]["SetName"].ToString();
                }
            }
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE1)
                lstPrice.Add("presaleprice1=" + name["presaleprice1"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE2)
                lstPrice.Add("presaleprice2=" + name["presaleprice2"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE3)
                lstPrice.Add("presaleprice3=" + name["presaleprice3"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE4)
                lstPrice.Add("presaleprice4=" + name["presaleprice4"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE5)
                lstPrice.Add("presaleprice5=" + name["presaleprice5"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE6)
                lstPrice.Add("presaleprice6=" + name["presaleprice6"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE7)
                lstPrice.Add("presaleprice7=" + name["presaleprice7"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE8)
                lstPrice.Add("presaleprice8=" + name["presaleprice8"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE9)
                lstPrice.Add("presaleprice9=" + name["presaleprice9"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE10)
                lstPrice.Add("presaleprice10=" + name["presaleprice10"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
                lstPrice.Add("RetailPrice=" + name["retailprice"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE)
                lstPrice.Add("TopSalePrice=" + name["topsaleprice"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                lstPrice.Add("LowSalePrice=" + name["lowsaleprice"]);

            return String.Join(",", lstPrice.ToArray());
        }
        //NormalBill_PriceAdjustForPurchase
        //读取采购价参考，如果参考的价格进行了重新修改了，操作员可能对应的参考价就会不一样，所以先读取，再添加到列表
        private string getBuyPrice()
        {
            // Purchase counterpart of getSalePrice, with the same oldprice first entry and name
            // map, but using the five purchase price flags, retail price and top buy price.
            List<string> lstPrice = new List<string>();
            lstPrice.Add("oldprice=原价格");
            DataTable PriceName = new DataTable();
            IHashObject name = new HashObject();
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                PriceName = dbContext.QueryDataTable("SELECT FiledName,SetName FROM dbo.Bas_PriceNameSet");
                for (int i = 0; i < PriceName.Rows.Count; i++)
                {
                    name[PriceName.Rows[i]["FiledName"].ToString().ToLower()] = PriceName.Rows[i]["SetName"].ToString();
                }
            }
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_BUYPRICE1)
                lstPrice.Add("prebuyprice1=" + name["prebuyprice1"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_BUYPRICE2)
                lstPrice.Add("prebuyprice2=" + name["prebuyprice2"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_BUYPRICE3)
                lstPrice.Add("prebuyprice3=" + name["prebuyprice3"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_BUYPRICE4)
                lstPrice.Add("prebuyprice4=" + name["prebuyprice4"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_BUYPRICE5)
                lstPrice.Add("prebuyprice5=" + name["prebuyprice5"]);
            // The retail price entry is governed by the same LIMIT_DEFAULT_RETAILPRICE flag as in
            // the sale list.
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
                lstPrice.Add("RetailPrice=" + name["retailprice"]);
            if (TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
                lstPrice.Add("TopBuyPrice=" + name["topbuyprice"]);

            return String.Join(",", lstPrice.ToArray());
        }


        /// <summary>
        /// Builds value=label pairs for every rounding choice from -1 up to the configured price
        /// digits. With 2 digits the result is -1=-1,0=0,1=1,2=2; with 0 or fewer it is only
        /// -1=-1,0=0.
        /// </summary>
        private string GetDigitList()
        {
            int cdigit = Config.DigitConfigSetting.GetRountDigit(DigitType.Price);
            string digit = "-1=-1,0=0,";
            for (int i = 1; i <= cdigit; i++)
            {
                digit = digit + string.Format("{0}={0},", i);
            }

            // Drops the trailing comma. The string is never empty, because it starts with the two
            // fixed pairs.
            return digit.Substring(0, digit.Length - 1);
        }

        #region 本地方法
        //计算调整后价格
        [WebMethod]
        public DataTable GetPrePrices(IHashObject Param)
        {
            // Runs GP_Bill_PriceAdjust with every client value passed as a string, leaving parsing
            // and calculation to the procedure, and returns its result table as is.
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var dbParams = new TelriDor.DbConnection.SqlDbParameters();
                dbParams.Add("@typeids", Param.GetValue<string>("typeids"));
                dbParams.Add("@pricetype", Param.GetValue<string>("pricetype"));
                dbParams.Add("@flag", Param.GetValue<string>("flag"));
                dbParams.Add("@values", Param.GetValue<string>("values"));
                dbParams.Add("@d_float", Param.GetValue<string>("d_float"));
                dbParams.Add("@stypeid", Param.GetValue<string>("stypeid"));
                dbParams.Add("@cid", Param.GetValue<string>("cid"));
                // unitids is the one value given an explicit default, an empty string, for when
                // the client leaves it out.
                dbParams.Add("@unitids", Param.GetValue<string>("unitids",string.Empty));
                return dbContext.QueryDataTable("GP_Bill_PriceAdjust", dbParams, null, null, CommandType.StoredProcedure);
            }
        }

        //1.NormalBill_PriceAdjust 普通表格价格调整预警
        //2.NormalBill_PriceAdjustForSale  NormalBill_PriceAdjustListForSale销售格式价格调整预警
        //3.NormalBill_PriceAdjustForPurchase 采购格式价格调整预警
        //上述几个页面中的新价格方案，计算调整后价格10、0.1等
        [WebMethod]
        public DataTable GetOldPrices(IHashObject Param)
        {
            // Follows the same pattern as GetPrePrices but calls GP_Bill_PriceAdjust2, sending
            // oldprice in place of pricetype and leaving out stypeid and cid.
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var dbParams = new TelriDor.DbConnection.SqlDbParameters();
                dbParams.Add("@typeids", Param.GetValue<string>("typeids"));
                dbParams.Add("@oldprice", Param.GetValue<string>("oldprice"));
                dbParams.Add("@flag", Param.GetValue<string>("flag"));
                dbParams.Add("@values", Param.GetValue<string>("values"));//新价格调整预警工具栏调整
                dbParams.Add("@d_float", Param.GetValue<string>("d_float"));
                dbParams.Add("@unitids", Param.GetValue<string>("unitids",string.Empty));
                return dbContext.QueryDataTable("GP_Bill_PriceAdjust2", dbParams, null, null, CommandType.StoredProcedure);
            }
        }
        #endregion
    }
}
