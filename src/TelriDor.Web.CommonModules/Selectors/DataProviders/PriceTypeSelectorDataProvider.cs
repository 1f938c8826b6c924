/*
 * Builds the rows of a price-type dropdown. Query picks the sale or purchase list from
 * queryParams.Type, and each list method loads one price record for the chosen unit through a
 * stored procedure. It then walks the visible price-name entries and converts each price by the
 * currency's basis type and rate. The stock cost price comes from a scalar database function, is
 * scaled by the unit rate, and is left out for some bill types. Two static helpers map a numeric
 * price type to a price field name.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using System.Linq;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 价格下拉框源
    /// </summary>
    [Serializable]
    public class PriceTypeSelectorDataProvider : SelectorSpDataProviderBase<PriceTypeSelectorPageParam>
    {
        public PriceTypeSelectorDataProvider(PriceTypeSelectorPageParam queryParams) : base(queryParams)
        {
        }

        /// <summary>
        /// The first and count arguments are not used; any nonzero Type yields the purchase list
        /// and zero yields the sale list.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            //判断是销售还是采购
            if (Convert.ToInt32(queryParams.Type) != 0)
                return GetBuyPriceTypeList();
            else
            {
                return GetSalePriceTypeList();
            }
        }

        /// <summary>
        /// 获取库存成本价
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        public decimal GetStockCostPrice(int pid, int kid)
        {
            using (IDbContext context = DbContextFactory.Create())
            {
                // PriceDot passes the configured price rounding digits, so the database function
                // rounds to the same precision the page uses.
                var price = context.Query("SELECT dbo.F_GetStockCostPrice(@pid,@kid,@PriceDot) AS price"
                    , new { pid = pid, kid = kid, PriceDot = DigitConfigSetting.GetRountDigit(DigitType.Price) }).FirstOrDefault();

                // Yields 0 when the query returns no row or a null price.
                return price != null && price.price != null ? Convert.ToDecimal(price.price) : 0;
            }
        }

        #region [销售价格信息]

        /// <summary>
        /// 获取销售价格信息
        /// </summary>
        /// <returns></returns>
        private DataTable GetSalePriceTypeList()
        {
            // Null when the procedure returns no row whose uid matches MUID; in that case value
            // stays 0 for ordinary price fields.
            var currentPrice = this.GetAllPrice();
            var salePriceNameSet = IocInstance.Resolve<PriceNameSetUtils>("");
            var salePriceNames = salePriceNameSet.GetSalePriceTypeListBillRecSale
                (
                    2
                );
            var dt = new DataTable();
            dt.Columns.Add("name");
            dt.Columns.Add("value");
            dt.Columns.Add("ismult");
            dt.Columns.Add("rate");
            dt.Columns.Add("munitrate");
            dt.Columns.Add("goodscostprice");
            decimal value = 0;
            var basisType = GetBasisType(queryParams.CID);
            // Only entries flagged visible become rows; each entry's field names the column read
            // from the price record and its text is the label shown.
            foreach (IHashObject item in salePriceNames.Where(v => v.GetValue<bool>("visible")))
            {
                if (currentPrice != null)
                {
                    value = currentPrice.GetValue<decimal>(item.GetValue<string>("field"));
                }
                var r = dt.NewRow();

                r["name"] = item.GetValue<string>("text");

                if (item.GetValue<string>("field") == "goodscostprice")// 库存成本价
                {
                    // The continue comes before Rows.Add, so the new row is dropped and retail
                    // bill type 184 gets no cost-price option.
                    if (queryParams.BillType == 184)//商品零售单没有库存成本价
                        continue;
                    decimal stockCostPrice = GetStockCostPrice(queryParams.PID, queryParams.KID);
                    // Scales the per-base-unit cost to the selected unit, with a null MUnitRate
                    // counting as 1. For example, 2.5 × 12 gives 30.
                    stockCostPrice = (stockCostPrice * (queryParams.MUnitRate ?? 1)).ToPrice();
                    // Basis type 1 multiplies by Rate and any other type divides. For example, 30
                    // with Rate 6.5 gives 195 under type 1, or 30 / 6.5 rounded to price digits
                    // otherwise.
                    r["value"] = (basisType == 1) ? (stockCostPrice * queryParams.Rate).FormaDigit(DigitType.Price) : (stockCostPrice / queryParams.Rate).FormaDigit(DigitType.Price);
                }
                else if (item.GetValue<string>("field") == "recsaleprice")// 最近销售价
                {
                    // The recent-sale-price entry shows the amgrecstypesaleprice column rather
                    // than a column named recsaleprice.
                    value = currentPrice.GetValue<decimal>("amgrecstypesaleprice");
                    r["value"] = basisType == 1 ? (value * queryParams.Rate).FormaDigit(DigitType.Price) : (value / queryParams.Rate).FormaDigit(DigitType.Price);
                }
                else
                {
                    // Ordinary fields use the value read from the price record at the top of this
                    // iteration, converted by the same basis-type rule.
                    r["value"] = basisType == 1 ? (value * queryParams.Rate).FormaDigit(DigitType.Price) : (value / queryParams.Rate).FormaDigit(DigitType.Price);
                }
                // Holds the same basis type as basisType, fetched again with a separate query for
                // every row.
                r["ismult"] = GetBasisType(queryParams.CID);
                r["rate"] = queryParams.Rate;
                r["munitrate"] = queryParams.MUnitRate;
                dt.Rows.Add(r);
            }
            return dt;
        }
        #endregion

        #region [购进价格信息]

        /// <summary>
        /// 获取购进价格信息
        /// </summary>
        /// <returns></returns>
        private DataTable GetBuyPriceTypeList()
        {
            // Mirrors the sale list, but starts from the purchase price-name entries and excludes
            // the cost price for other bill types.
            var buyPriceNameSet = IocInstance.Resolve<PriceNameSetUtils>("");

            var currentPrice = this.GetAllPrice();
            var buyPriceNames = buyPriceNameSet.GetBuyPriceTypeListBillRecSale(
                    2
                );
            var dt = new DataTable();
            dt.Columns.Add("name");
            dt.Columns.Add("value");
            dt.Columns.Add("ismult");
            dt.Columns.Add("rate");
            dt.Columns.Add("munitrate");
            dt.Columns.Add("goodscostprice");
            decimal value = 0;
            var basisType = GetBasisType(queryParams.CID);
            foreach (IHashObject item in buyPriceNames.Where(v => v.GetValue<bool>("visible")))
            {
                if (currentPrice != null)
                {
                    value = currentPrice.GetValue<decimal>(item.GetValue<string>("field"));
                }
                var r = dt.NewRow();
                r["name"] = item.GetValue<string>("text");

                if (item.GetValue<string>("field") == "goodscostprice")// 库存成本价
                {
                    // Purchase bill types 185 and 204 skip the cost-price row before it is added.
                    if (queryParams.BillType == 185 || queryParams.BillType == 204)//商品采购单 商品合并采购单没有库存成本价
                        continue;
                    decimal stockCostPrice = GetStockCostPrice(queryParams.PID, queryParams.KID);
                    // Converts the cost to the selected unit exactly as the sale list does before
                    // the rate is applied.
                    stockCostPrice = (stockCostPrice * (queryParams.MUnitRate ?? 1)).ToPrice();
                    r["value"] = (basisType == 1 ? (stockCostPrice * queryParams.Rate) : (stockCostPrice / queryParams.Rate)).FormaDigit(DigitType.Price);
                }
                else if (item.GetValue<string>("field") == "recsaleprice")// 最近销售价
                {
                    value = currentPrice.GetValue<decimal>("amgrecstypesaleprice");
                    // Applies the rate rule before formatting, which gives the same result as the
                    // sale list's formatting of each branch.
                    r["value"] = (basisType == 1 ? (value * queryParams.Rate) : (value / queryParams.Rate)).FormaDigit(DigitType.Price);
                }
                else
                {
                    r["value"] = (basisType == 1 ? (value * queryParams.Rate) : (value / queryParams.Rate)).FormaDigit(DigitType.Price);
                }
                r["ismult"] = GetBasisType(queryParams.CID);
                r["rate"] = queryParams.Rate;
                r["munitrate"] = queryParams.MUnitRate;
                dt.Rows.Add(r);
            }
            return dt;
        }

        #endregion

        #region  [公共方法]
        /// <summary>
        /// 价格明细源
        /// </summary>
        /// <returns></returns>
        private IHashObject GetAllPrice()
        {
            // Every filter the procedure takes comes from queryParams, including bill date, VIP
            // card and input price.
            var sqlParams = new SqlDbParameters();
            using (IDbContext context = this.DbContextFactory.Create())
            {
                sqlParams.Add("@MUID", queryParams.MUID);
                sqlParams.Add("@PID", queryParams.PID);
                sqlParams.Add("@CID", queryParams.CID);
                sqlParams.Add("@SID", queryParams.SID);
                sqlParams.Add("@BID", queryParams.BID);
                sqlParams.Add("@DealBID", queryParams.DealBID);
                sqlParams.Add("@BillType", queryParams.BillType);
                sqlParams.Add("@KID", queryParams.KID);
                sqlParams.Add("@EID", queryParams.EID);
                sqlParams.Add("@BillDate", queryParams.BillDate);
                sqlParams.Add("@VipCardNo", queryParams.VipCardNo);
                sqlParams.Add("@InputPrice", queryParams.InputPrice);
                // The procedure can return rows for several units; only the first row whose uid
                // equals MUID is kept, otherwise null.
                return context.Select("Web_QueryConvertUnitPriceInfo", sqlParams, commandType: CommandType.StoredProcedure).Where(item => item.GetValue<int>("uid") == queryParams.MUID).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取结算形式
        /// </summary>
        private int GetBasisType(int cid)
        {
            // BasisType decides whether prices are multiplied or divided by the exchange rate for
            // the currency cid.
            string sql = @"SELECT BasisType FROM dbo.Ac_Currency WHERE cid = @cid";
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return context.QuerySingle<int>(sql, new { cid = cid });
            }
        }
        #endregion

        /// <summary>
        /// Left empty, so the parameters given to the constructor stay the ones every query uses.
        /// </summary>
        public override void SetQueryParams(PriceTypeSelectorPageParam argument)
        {

        }

        /// <summary>
        /// 获取销售对应的价格字段(明细中默认销售价格等于当前档位价格)
        /// </summary>        
        public static string GetSalePricetype(object d)
        {
            // Any type outside 1–13 returns this empty string.
            string price = "";
            int pricetype = Convert.ToInt32(d);
            // Types 1–10 map to numbered preset sale prices, so 3 gives "presaleprice3"; 11 maps
            // to retail, 12 to top and 13 to lowest sale price.
            if (pricetype >= 1 && pricetype <= 10)
                price = "presaleprice" + pricetype;
            else if (pricetype == 11)
                price = "retailprice";
            else if (pricetype == 12)
                price = "topsaleprice";
            else if (pricetype == 13)
                price = "lowsaleprice";

            return price;
        }

        /// <summary>
        /// 获取采购对应的价格字段(明细中默认采购价格等于采购价)
        /// </summary>        
        public static string GetBuyPricetype(object d)
        {
            // Any type outside 1–7 returns this empty string.
            string price = "";
            int pricetype = Convert.ToInt32(d);
            // Types 1–5 map to numbered preset buy prices, so 2 gives "prebuyprice2"; 6 maps to
            // top buy price and 7 to retail price.
            if (pricetype >= 1 && pricetype <= 5)
                price = "prebuyprice" + pricetype;
            else if (pricetype == 6)
                price = "topbuyprice";
            else if (pricetype == 7)
                price = "retailprice";
            return price;
        }


    }
}
