/*
 * Builds the display data for a page that edits the stored prices of one product unit. Initialize
 * fills the shared base.Context dictionary with several things: the incoming price values, the
 * product's unit list, a mask string and a read-only flag for each price, the cost-price
 * visibility keys, and a label for each price. Price values come straight from the page
 * parameters. The unit list comes from a stored procedure, and the labels come from the
 * bas_PriceNameSet table. Permission flags on LimitSetting decide, price by price, whether a value
 * is shown or replaced by four asterisks.
 */
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.PageRefrences;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.OpManage;
using System.Text;
using System.Web;
using TelriDor.Web.Core.Pages;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo
{
	[NeedLogin]
	public class PmPriceInfoModify : PmPIFPageHelper <PmPriceInfoModifyPageParams>
	{
		/// <summary>
		/// Runs base.Initialize before anything reads pageParams. Each helper after it writes its
		/// own distinct set of Context keys, so the helpers can be reordered among themselves but
		/// must stay after the base call.
		/// </summary>
		public override void Initialize()
		{
            base.Initialize();
            // The page parameter is passed through unchanged to the template key.
            base.Context["ifshowrefer"] = base.pageParams.IsBaseUnitID;
            // Every price value travels to the template inside this one hash object under the
            // single key "pds".
            base.Context["pds"] = setPds(base.pageParams);
            base.Context["ptypeunits"] = GetPtypeUnits(base.pageParams);
            SetContextLimit();
            SetTextReadOnly();
            SetContextButton();            
            base.Context["ReplaceCaption"] = new PriceNameSetUtils().GetListData();
            base.Context["isdoubleunit"] = UserConfigSetting.DoubleUnit;
            SetPriceNameShow();
        }
        /// <summary>
        /// Returns an empty ReportPageInfo; no report metadata is set for this page.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }

        /// <summary>
        /// Copies the page parameters into a HashObject with lowercase keys. Only the code and the
        /// full name are URL-decoded. For example, "A%20B" or "A+B" both become "A B", because
        /// UrlDecode treats '+' as a space. All other values, including sfullname, are stored
        /// exactly as received.
        /// </summary>
        private IHashObject setPds(PmPriceInfoModifyPageParams PageParams)
        {
            IHashObject result = new HashObject();
            result["pid"] = PageParams.pid;
            result["usercode"] = HttpUtility.UrlDecode(PageParams.Usercode);
            result["fullname"] = HttpUtility.UrlDecode(PageParams.Fullname);
            result["stypeid"] = PageParams.Stypeid;
            result["sfullname"] = PageParams.Sfullname;
            // The unit id is exposed under the key "unittypeid", not "uid".
            result["unittypeid"] = PageParams.Uid;
            result["recprice"] = PageParams.Recprice;
            result["recsaleprice"] = PageParams.RecSaleprice;
            result["presaleprice1"] = PageParams.PreSaleprice1;
            result["presaleprice2"] = PageParams.PreSaleprice2;
            result["presaleprice3"] = PageParams.PreSaleprice3;
            result["presaleprice4"] = PageParams.PreSaleprice4;
            result["presaleprice5"] = PageParams.PreSaleprice5;
            result["presaleprice6"] = PageParams.PreSaleprice6;
            result["presaleprice7"] = PageParams.PreSaleprice7;
            result["presaleprice8"] = PageParams.PreSaleprice8;
            result["presaleprice9"] = PageParams.PreSaleprice9;
            result["presaleprice10"] = PageParams.PreSaleprice10;
            result["retailprice"] = PageParams.Retailprice;
            result["topsaleprice"] = PageParams.Topsaleprice;
            result["lowsaleprice"] = PageParams.Lowsaleprice;
            result["prebuyprice1"] = PageParams.Prebuyprice1;
            result["prebuyprice2"] = PageParams.Prebuyprice2;
            result["prebuyprice3"] = PageParams.Prebuyprice3;
            result["prebuyprice4"] = PageParams.Prebuyprice4;
            result["prebuyprice5"] = PageParams.Prebuyprice5;
            result["topbuyprice"] = PageParams.Topbuyprice;
            result["refercostprice"] = PageParams.ReferCostPrice;
            return result;
        }

        /// <summary>
        /// Returns the product's units as comma-separated "unitid=FullName" pairs, filtered by the
        /// product id and the current operator. For example, rows (1, Box) and (2, Piece) give
        /// "1=Box,2=Piece". A product with no unit rows gives an empty string.
        /// </summary>
        public static string GetPtypeUnits(PmPriceInfoModifyPageParams pageparms)
        {
            // The context is disposed when the using block ends, so the DataTable is fully read
            // before the method returns.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                StringBuilder sb = new StringBuilder();
                string unitname = pageparms.UnitName;
                var paramsDb = new SqlDbParameters();
                // SessionManager.EID scopes the stored procedure's result to the logged-in
                // operator.
                paramsDb.Add("@operatorid", SessionManager.EID);
                paramsDb.Add("@ptypeid", pageparms.Typeid);
                var dt = context.QueryDataTable("Web_GetPmPriceInfoUnits", paramsDb, null, null, CommandType.StoredProcedure);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Concatenating a DBNull cell yields an empty string, so a row with no name
                    // appears as "1=".
                    sb.Append(dt.Rows[i]["unitid"] + "=" + dt.Rows[i]["FullName"] + ",");
                }
                // With no rows the builder is empty, and this guard also stops Substring from
                // being called with a length of -1.
                if (sb.Length <= 1) return string.Empty;
                // Drops the trailing comma left by the loop.
                return sb.ToString().Substring(0, sb.Length - 1);
            }
        }

        /// <summary>
        /// For each price field the key gets "" when the matching LimitSetting flag is true and
        /// "****" when it is false. The read-only flags in SetTextReadOnly use the same flags, so a
        /// change to one method's flag mapping must be mirrored in the other.
        /// </summary>
        private void SetContextLimit()
        {
            base.Context["prebuyprice1Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE1 ? "" : "****";
            base.Context["prebuyprice2Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE2 ? "" : "****";
            base.Context["prebuyprice3Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE3 ? "" : "****";
            base.Context["prebuyprice4Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE4 ? "" : "****";
            base.Context["prebuyprice5Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE5 ? "" : "****";
            base.Context["recpriceText"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";
            base.Context["topbuypriceText"] = LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE ? "" : "****";
            base.Context["presaleprice1Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1 ? "" : "****";
            base.Context["presaleprice2Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2 ? "" : "****";
            base.Context["presaleprice3Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3 ? "" : "****";
            base.Context["presaleprice4Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4 ? "" : "****";
            base.Context["presaleprice5Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE5 ? "" : "****";
            base.Context["presaleprice6Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE6 ? "" : "****";
            base.Context["presaleprice7Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE7 ? "" : "****";
            base.Context["presaleprice8Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE8 ? "" : "****";
            base.Context["presaleprice9Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE9 ? "" : "****";
            base.Context["presaleprice10Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE10 ? "" : "****";
            base.Context["retailpriceText"] = LimitSetting.LIMIT_DEFAULT_RETAILPRICE ? "" : "****";
            base.Context["topsalepriceText"] = LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE ? "" : "****";
            base.Context["lowsalepriceText"] = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE ? "" : "****";
            base.Context["recpriceText"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";
            base.Context["recsalepriceText"] = LimitSetting.LIMIT_CHECKREC_SALE_PRICE ? "" : "****";
            // referpriceText pairs with the refercostprice value in pds through
            // LIMIT_REFERENCE_COSTPRICE.
            base.Context["referpriceText"] = LimitSetting.LIMIT_REFERENCE_COSTPRICE ? "" : "****";
        }
        /// <summary>
        /// Writes the inverse of each permission flag under the same key name prefixed with "b". A
        /// true value here means the user lacks that permission, which is the same case in which
        /// SetContextLimit masks the value.
        /// </summary>
        private void SetTextReadOnly()
        {
            base.Context["bprebuyprice1Text"] = !LimitSetting.LIMIT_DEFAULT_BUYPRICE1;
            base.Context["bprebuyprice2Text"] = !LimitSetting.LIMIT_DEFAULT_BUYPRICE2;
            base.Context["bprebuyprice3Text"] = !LimitSetting.LIMIT_DEFAULT_BUYPRICE3;
            base.Context["bprebuyprice4Text"] = !LimitSetting.LIMIT_DEFAULT_BUYPRICE4;
            base.Context["bprebuyprice5Text"] = !LimitSetting.LIMIT_DEFAULT_BUYPRICE5;
            base.Context["brecpriceText"] = !LimitSetting.LIMIT_CHECKRECPRICE;
            base.Context["btopbuypriceText"] = !LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE;
            base.Context["bpresaleprice1Text"] = !LimitSetting.LIMIT_DEFAULT_SALEPRICE1;
            base.Context["bpresaleprice2Text"] = !LimitSetting.LIMIT_DEFAULT_SALEPRICE2;
            base.Context["bpresaleprice3Text"] = !LimitSetting.LIMIT_DEFAULT_SALEPRICE3;
            base.Context["bpresaleprice4Text"] = !LimitSetting.LIMIT_DEFAULT_SALEPRICE4;
            base.Context["bpresaleprice5Text"] = !LimitSetting.LIMIT_DEFAULT_SALEPRICE5;
            base.Context["bpresaleprice6Text"] = !LimitSetting.LIMIT_DEFAULT_SALEPRICE6;
            base.Context["bpresaleprice7Text"] = !LimitSetting.LIMIT_DEFAULT_SALEPRICE7;
            base.Context["bpresaleprice8Text"] = !LimitSetting.LIMIT_DEFAULT_SALEPRICE8;
            base.Context["bpresaleprice9Text"] = !LimitSetting.LIMIT_DEFAULT_SALEPRICE9;
            base.Context["bpresaleprice10Text"] = !LimitSetting.LIMIT_DEFAULT_SALEPRICE10;
            base.Context["bretailpriceText"] = !LimitSetting.LIMIT_DEFAULT_RETAILPRICE;
            base.Context["btopsalepriceText"] = !LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE;
            base.Context["blowsalepriceText"] = !LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE;
            base.Context["brecsalepriceText"] = !LimitSetting.LIMIT_CHECKREC_SALE_PRICE;
            base.Context["brecpriceText"] = !LimitSetting.LIMIT_CHECKRECPRICE;
            base.Context["breferpriceText"] = !LimitSetting.LIMIT_REFERENCE_COSTPRICE;
        }
        /// <summary>
        /// Sets the cost-price masks and the first four sale-price keys. LIMIT_CHECKCOSTPRICE acts
        /// as a master gate: when it is false, both cost keys are masked no matter what the
        /// buy-price flag says.
        /// </summary>
        private void SetContextButton()
        {
            bool eshowbool = LimitSetting.LIMIT_CHECKCOSTPRICE;
            if (!eshowbool)
            {
                base.Context["showcostprice5"] = "****";
                base.Context["showcostprice"] = "****";
            }
            else
            {
                // Cost is visible but this key additionally requires the first preset buy-price
                // permission. If that permission is absent, this key is masked while showcostprice
                // stays visible.
                base.Context["showcostprice5"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE1 ? "" : "****";
                // Inside this branch eshowbool is already true, so this condition always yields
                // "".
                base.Context["showcostprice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            }
            // eshow carries the raw cost permission as a boolean, unlike the mask strings above
            // it.
            base.Context["eshow"] = eshowbool;
            // s1 to s4 hold the same mask strings as presaleprice1Text to presaleprice4Text under
            // shorter keys.
            base.Context["s1"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1 ? "" : "****";
            base.Context["s2"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2 ? "" : "****";
            base.Context["s3"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3 ? "" : "****";
            base.Context["s4"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4 ? "" : "****";
            // e1 to e4 are the raw sale permissions, not inverted, which is the opposite polarity
            // to the b-prefixed flags.
            base.Context["e1"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1;
            base.Context["e2"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2;
            base.Context["e3"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3;
            base.Context["e4"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4;
        }

        /// <summary>
        /// Reads column index 2 of each row, which is SetName in the query's column order, and maps
        /// rows to fields by position. Rows 0 to 4 are preset buy prices 1 to 5, row 5 is the top
        /// buy price, rows 6 to 15 are preset sale prices 1 to 10, and rows 16, 17 and 18 are
        /// retail, top sale and low sale. An empty or DBNull SetName falls back to the built-in
        /// numbered label.
        /// </summary>
        private void SetPriceNameShow()
        {
            DataTable priceNames = serachPriceNames();
            // Every index up to 18 is read, so at least 19 rows are needed. A table with 18 rows
            // takes the fallback branch instead of throwing.
            if (priceNames.Rows.Count >= 19)
            {
                base.Context["preBuyPrice1ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[0][2].ToString()) ? priceNames.Rows[0][2].ToString() : "预设进价1";//预设进价1
                base.Context["preBuyPrice2ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[1][2].ToString()) ? priceNames.Rows[1][2].ToString() : "预设进价2";//预设进价2
                base.Context["preBuyPrice3ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[2][2].ToString()) ? priceNames.Rows[2][2].ToString() : "预设进价3";//预设进价3
                base.Context["preBuyPrice4ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[3][2].ToString()) ? priceNames.Rows[3][2].ToString() : "预设进价4";//预设进价4
                base.Context["preBuyPrice5ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[4][2].ToString()) ? priceNames.Rows[4][2].ToString() : "预设进价5";//预设进价5
                base.Context["preSalePrice1ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[6][2].ToString()) ? priceNames.Rows[6][2].ToString() : "预设售价1";//预设售价1
                base.Context["preSalePrice2ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[7][2].ToString()) ? priceNames.Rows[7][2].ToString() : "预设售价2";//预设售价2
                base.Context["preSalePrice3ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[8][2].ToString()) ? priceNames.Rows[8][2].ToString() : "预设售价3";//预设售价3
                base.Context["preSalePrice4ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[9][2].ToString()) ? priceNames.Rows[9][2].ToString() : "预设售价4";//预设售价4
                base.Context["preSalePrice5ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[10][2].ToString()) ? priceNames.Rows[10][2].ToString() : "预设售价5";//预设售价5
                base.Context["preSalePrice6ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[11][2].ToString()) ? priceNames.Rows[11][2].ToString() : "预设售价6";//预设售价6
                base.Context["preSalePrice7ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[12][2].ToString()) ? priceNames.Rows[12][2].ToString() : "预设售价7";//预设售价7
                base.Context["preSalePrice8ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[13][2].ToString()) ? priceNames.Rows[13][2].ToString() : "预设售价8";//预设售价8
                base.Context["preSalePrice9ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[14][2].ToString()) ? priceNames.Rows[14][2].ToString() : "预设售价9";//预设售价9
                base.Context["preSalePrice10ShowName"] = !string.IsNullOrEmpty(priceNames.Rows[15][2].ToString()) ? priceNames.Rows[15][2].ToString() : "预设售价10";//预设售价10
                base.Context["retailPriceShowName"] = !string.IsNullOrEmpty(priceNames.Rows[16][2].ToString()) ? priceNames.Rows[16][2].ToString() : "零售价";//零售价
                base.Context["topSalePriceShowName"] = !string.IsNullOrEmpty(priceNames.Rows[17][2].ToString()) ? priceNames.Rows[17][2].ToString() : "最高售价";//最高售价
                base.Context["lowSalePriceShowName"] = !string.IsNullOrEmpty(priceNames.Rows[18][2].ToString()) ? priceNames.Rows[18][2].ToString() : "最低售价";//最低售价
                // The top buy price is read from row 5, out of sequence, because it sits between
                // the buy prices and the sale prices in the table order.
                base.Context["topBuyPriceShowName"] = !string.IsNullOrEmpty(priceNames.Rows[5][2].ToString()) ? priceNames.Rows[5][2].ToString() : "最高进价";//最高进价
            }
            else
            {
                // Without enough rows, the five buy-price labels share one unnumbered text and the
                // ten sale-price labels share another.
                base.Context["preBuyPrice1ShowName"] = "预设进价";//预设进价1
                base.Context["preBuyPrice2ShowName"] = "预设进价";//预设进价2
                base.Context["preBuyPrice3ShowName"] = "预设进价";//预设进价3
                base.Context["preBuyPrice4ShowName"] = "预设进价";//预设进价4
                base.Context["preBuyPrice5ShowName"] = "预设进价";//预设进价5
                base.Context["preSalePrice1ShowName"] = "预设售价";//预设售价1
                base.Context["preSalePrice2ShowName"] = "预设售价";//预设售价2
                base.Context["preSalePrice3ShowName"] = "预设售价";//预设售价3
                base.Context["preSalePrice4ShowName"] = "预设售价";//预设售价4
                base.Context["preSalePrice5ShowName"] = "预设售价";//预设售价5
                base.Context["preSalePrice6ShowName"] = "预设售价";//预设售价6
                base.Context["preSalePrice7ShowName"] = "预设售价";//预设售价7
                base.Context["preSalePrice8ShowName"] = "预设售价";//预设售价8
                base.Context["preSalePrice9ShowName"] = "预设售价";//预设售价9
                base.Context["preSalePrice10ShowName"] = "预设售价";//预设售价10
                base.Context["retailPriceShowName"] = "零售价";//零售价
                base.Context["topSalePriceShowName"] = "最高售价";//最高售价
                base.Context["lowSalePriceShowName"] = "最低售价";//最低售价
                base.Context["topBuyPriceShowName"] ="最高进价";//最高进价
            }
        }

        /// <summary>
        /// The rows come back in id order (4013 to 4031 for the 19 price fields), the fixed
        /// positions that SetPriceNameShow expects.
        /// </summary>
        private DataTable serachPriceNames()
        {
            // A separate, short-lived context is opened for this query and disposed before the
            // table is returned.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Reads the whole table with no filter. The column order matters because callers
                // index by position, and index 2 is SetName.
                string sqlsel = " SELECT ps.FiledName,ps.DefaultName,ps.SetName FROM  bas_PriceNameSet ps ORDER BY ps.ID ";
                // No parameters are needed since the SQL text is fixed.
                return context.QueryDataTable(sqlsel, null, null, null, CommandType.Text);
            }
        }
    }
}
