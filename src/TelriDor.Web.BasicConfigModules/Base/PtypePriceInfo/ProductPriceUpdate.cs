/*
 * Backs a batch price-update page for products. On load, Initialize fills the page context with
 * three comma-separated option lists: new-price targets, current-price sources and rounding
 * digits. Price labels come from Bas_PriceNameSet and fall back to built-in defaults. The client
 * later calls SavePrice, which checks the requested column names, operator and numbers. It then
 * builds an UPDATE fragment, a negative-clamp fragment and several filter fragments, stores them
 * all on the dto, and hands the dto to Save. productBaseInfoFilter and the Sql* helpers only turn
 * request values into those text fragments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Galbenia.Language;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypePriceInfo;
using TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;


namespace TelriDor.Web.BasicConfigModules.Base.PtypePriceInfo
{
    /// <summary>
    /// Page helper for the batch price form; the attribute makes the page require a signed-in user,
    /// and the page parameters come in as PmPriceInfoPageParams.
    /// </summary>
    [NeedLogin]
    public class ProductPriceUpdate : PmPIFPageHelper<PmPriceInfoPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            SetPriceNameShow();
            // "newList" always uses flag 0, so every entry is labelled with the new-price prefix
            // and the cost-price entry is left out.
            base.Context["newList"] = GetPrePrice(0);
            string strpreprice;
            // Combined items (IsComb "1") use flag 2, which gives the same entries as flag 1 but
            // without CostPrice, so average cost cannot be picked as a source for them.
            if (base.pageParams.IsComb == "1")
            {
                strpreprice = GetPrePrice(2);
            }
            else
            {
                strpreprice = GetPrePrice(1);
            }
            base.Context["list"] = strpreprice;
            // Rounding choices are built from the configured price digit count.
            base.Context["digitlist"] = GetDigitList(DigitType.Price);
        }

        /// <summary>
        /// Returns an empty page info; this page sets none of its properties.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }

        /// <summary>
        /// Builds "value=label" pairs for rounding from -1 up to the configured digit count. With 2
        /// digits the result is "-1=-1,0=0,1=1,2=2"; with 0 or a negative count the loop does not
        /// run and the result is "-1=-1,0=0".
        /// </summary>
        private object GetDigitList(DigitType price)
        {
            int content = DigitConfigSetting.GetRountDigit(price);
            string ret = "-1=-1,0=0,";
            for (int i = 1; i <= content; i++)
            {
                ret += string.Format("{0}={0},", i);
            }
            // 去除掉最后的逗号
            return ret.Substring(0, ret.Length - 1);
        }

        /// <summary>
        /// Returns "column=label" pairs joined by commas. Each label is a prefix plus a display
        /// name. flag 0 uses the new-price prefix, and any other flag uses the current-price
        /// prefix. Only columns whose LimitSetting switch is on are listed, in a fixed order. For
        /// example, flag 1 with only LIMIT_DEFAULT_BUYPRICE1 and LIMIT_CHECKCOSTPRICE on gives
        /// "prebuyprice1=现&lt;name&gt;,CostPrice=现成本均价". The part before "=" is the column name
        /// that later comes back as DestPriceFiled or SrcPriceFiled.
        /// </summary>
        private string GetPrePrice(int flag)
        {
            string preprice = "现";
            List<string> pricelist = new List<string>();
            if (flag == 0)
            {
                preprice = "新";
            }
            // The display names are read again from the database on every call, so one Initialize
            // runs the name query several times.
            var showname = this.SetPriceNameShow();

            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE1)
            {
                // The key must match one written by SetPriceNameShow; both branches there write
                // all nineteen keys used here, so these lookups find a value.
                pricelist.Add("prebuyprice1=" + preprice + ((IDictionary<string, object>)showname)["preBuyPrice1ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE2)
            {
                pricelist.Add("prebuyprice2=" + preprice + ((IDictionary<string, object>)showname)["preBuyPrice2ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE3)
            {
                pricelist.Add("prebuyprice3=" + preprice + ((IDictionary<string, object>)showname)["preBuyPrice3ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE4)
            {
                pricelist.Add("prebuyprice4=" + preprice + ((IDictionary<string, object>)showname)["preBuyPrice4ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE5)
            {
                pricelist.Add("prebuyprice5=" + preprice + ((IDictionary<string, object>)showname)["preBuyPrice5ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
            {
                pricelist.Add("topbuyprice=" + preprice + ((IDictionary<string, object>)showname)["topBuyPriceShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE1)
            {
                pricelist.Add("presaleprice1=" + preprice + ((IDictionary<string, object>)showname)["preSalePrice1ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE2)
            {
                pricelist.Add("presaleprice2=" + preprice + ((IDictionary<string, object>)showname)["preSalePrice2ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE3)
            {
                pricelist.Add("presaleprice3=" + preprice + ((IDictionary<string, object>)showname)["preSalePrice3ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE4)
            {
                pricelist.Add("presaleprice4=" + preprice + ((IDictionary<string, object>)showname)["preSalePrice4ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE5)
            {
                pricelist.Add("presaleprice5=" + preprice + ((IDictionary<string, object>)showname)["preSalePrice5ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE6)
            {
                pricelist.Add("presaleprice6=" + preprice + ((IDictionary<string, object>)showname)["preSalePrice6ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE7)
            {
                pricelist.Add("presaleprice7=" + preprice + ((IDictionary<string, object>)showname)["preSalePrice7ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE8)
            {
                pricelist.Add("presaleprice8=" + preprice + ((IDictionary<string, object>)showname)["preSalePrice8ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE9)
            {
                pricelist.Add("presaleprice9=" + preprice + ((IDictionary<string, object>)showname)["preSalePrice9ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE10)
            {
                pricelist.Add("presaleprice10=" + preprice + ((IDictionary<string, object>)showname)["preSalePrice10ShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
            {
                pricelist.Add("RetailPrice=" + preprice + ((IDictionary<string, object>)showname)["retailPriceShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE)
            {
                pricelist.Add("TopSalePrice=" + preprice + ((IDictionary<string, object>)showname)["topSalePriceShowName"].ToString());
            }
            if (LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
            {
                pricelist.Add("LowSalePrice=" + preprice + ((IDictionary<string, object>)showname)["lowSalePriceShowName"].ToString());
            }
            // The recent-price and reference-cost entries have no configurable name; their labels
            // are fixed text or come from the language resource.
            if (LimitSetting.LIMIT_CHECKRECPRICE)
            {
                pricelist.Add("RecAmgSTypeBuyPrice=" + preprice + "最近进价");
            }
            if (LimitSetting.LIMIT_CHECKREC_SALE_PRICE)
            {
                pricelist.Add("RecAmgSTypeSalePrice=" + preprice + "最近售价");
            }

            if (LimitSetting.LIMIT_REFERENCE_COSTPRICE)
            {
                pricelist.Add("ReferCostPrice=" + preprice + string.Format("{0}价", AppLanguage.GetText("PTYPE_REFERCOSTPRICE", "参考成本")));
            }

            // Average cost is offered only for flag 1, the source list for non-combined items.
            if (flag == 1 && LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                pricelist.Add("CostPrice=" + preprice + "成本均价");
            }
            // With every switch off this returns an empty string.
            return string.Join(",", pricelist.ToArray());
        }

        /// <summary>
        /// Maps each price column to its display name by row position in Bas_PriceNameSet, ordered
        /// by ID. Rows 0–4 are buy prices 1–5 and row 5 is the top buy price. Rows 6–15 are sale
        /// prices 1–10, and rows 16, 17 and 18 are retail, top sale and low sale. Column 2 is
        /// SetName, so an empty custom name falls back to a numbered default. With fewer than 19
        /// rows the positions can't be trusted, and every key gets an unnumbered generic label
        /// instead.
        /// </summary>
        private Galbenia.Web.Script.HashObject SetPriceNameShow()
        {
            DataTable dt = this.serachPriceNames();
            Galbenia.Web.Script.HashObject returnHashObject = new Galbenia.Web.Script.HashObject();
            // Rows past index 18 are ignored; only the first nineteen are read.
            if (dt.Rows.Count >= 19)
            {
                returnHashObject["preBuyPrice1ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[0][2].ToString())) ? dt.Rows[0][2].ToString() : "预设进价1");
                returnHashObject["preBuyPrice2ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[1][2].ToString())) ? dt.Rows[1][2].ToString() : "预设进价2");
                returnHashObject["preBuyPrice3ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[2][2].ToString())) ? dt.Rows[2][2].ToString() : "预设进价3");
                returnHashObject["preBuyPrice4ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[3][2].ToString())) ? dt.Rows[3][2].ToString() : "预设进价4");
                returnHashObject["preBuyPrice5ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[4][2].ToString())) ? dt.Rows[4][2].ToString() : "预设进价5");
                returnHashObject["preSalePrice1ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[6][2].ToString())) ? dt.Rows[6][2].ToString() : "预设售价1");
                returnHashObject["preSalePrice2ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[7][2].ToString())) ? dt.Rows[7][2].ToString() : "预设售价2");
                returnHashObject["preSalePrice3ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[8][2].ToString())) ? dt.Rows[8][2].ToString() : "预设售价3");
                returnHashObject["preSalePrice4ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[9][2].ToString())) ? dt.Rows[9][2].ToString() : "预设售价4");
                returnHashObject["preSalePrice5ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[10][2].ToString())) ? dt.Rows[10][2].ToString() : "预设售价5");
                returnHashObject["preSalePrice6ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[11][2].ToString())) ? dt.Rows[11][2].ToString() : "预设售价6");
                returnHashObject["preSalePrice7ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[12][2].ToString())) ? dt.Rows[12][2].ToString() : "预设售价7");
                returnHashObject["preSalePrice8ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[13][2].ToString())) ? dt.Rows[13][2].ToString() : "预设售价8");
                returnHashObject["preSalePrice9ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[14][2].ToString())) ? dt.Rows[14][2].ToString() : "预设售价9");
                returnHashObject["preSalePrice10ShowName"] = ((!string.IsNullOrEmpty(dt.Rows[15][2].ToString())) ? dt.Rows[15][2].ToString() : "预设售价10");
                returnHashObject["retailPriceShowName"] = ((!string.IsNullOrEmpty(dt.Rows[16][2].ToString())) ? dt.Rows[16][2].ToString() : "零售价");
                returnHashObject["topSalePriceShowName"] = ((!string.IsNullOrEmpty(dt.Rows[17][2].ToString())) ? dt.Rows[17][2].ToString() : "最高售价");
                returnHashObject["lowSalePriceShowName"] = ((!string.IsNullOrEmpty(dt.Rows[18][2].ToString())) ? dt.Rows[18][2].ToString() : "最低售价");
                returnHashObject["topBuyPriceShowName"] = ((!string.IsNullOrEmpty(dt.Rows[5][2].ToString())) ? dt.Rows[5][2].ToString() : "最高进价");
            }
            else
            {
                returnHashObject["preBuyPrice1ShowName"] = "预设进价";
                returnHashObject["preBuyPrice2ShowName"] = "预设进价";
                returnHashObject["preBuyPrice3ShowName"] = "预设进价";
                returnHashObject["preBuyPrice4ShowName"] = "预设进价";
                returnHashObject["preBuyPrice5ShowName"] = "预设进价";
                returnHashObject["preSalePrice1ShowName"] = "预设售价";
                returnHashObject["preSalePrice2ShowName"] = "预设售价";
                returnHashObject["preSalePrice3ShowName"] = "预设售价";
                returnHashObject["preSalePrice4ShowName"] = "预设售价";
                returnHashObject["preSalePrice5ShowName"] = "预设售价";
                returnHashObject["preSalePrice6ShowName"] = "预设售价";
                returnHashObject["preSalePrice7ShowName"] = "预设售价";
                returnHashObject["preSalePrice8ShowName"] = "预设售价";
                returnHashObject["preSalePrice9ShowName"] = "预设售价";
                returnHashObject["preSalePrice10ShowName"] = "预设售价";
                returnHashObject["retailPriceShowName"] = "零售价";
                returnHashObject["topSalePriceShowName"] = "最高售价";
                returnHashObject["lowSalePriceShowName"] = "最低售价";
                returnHashObject["topBuyPriceShowName"] = "最高进价";
            }

            return returnHashObject;
        }

        /// <summary>
        /// Reads FiledName, DefaultName and SetName for all price names. The ORDER BY ID is what
        /// makes the positional mapping in SetPriceNameShow valid.
        /// </summary>
        private DataTable serachPriceNames()
        {

            // The context is disposed when the using block ends; the DataTable it returned stays
            // usable after that.
            using (IDbContext dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return dbContext.QueryDataTable(@" SELECT ps.FiledName,ps.DefaultName,ps.SetName FROM  Bas_PriceNameSet ps ORDER BY ps.ID ");
            }
        }

        /// <summary>
        /// 批量设置价格
        /// </summary>
        [WebMethod]
        public bool SavePrice(PmPriceBatchDto dto, Galbenia.Web.Script.IHashObject data)
        {
            // Column names must be plain identifiers (a letter or underscore, then letters, digits
            // or underscores), and the operator must be a single + - * or /. Each is pasted
            // straight into the SQL text, so anything else ends the call with false before any SQL
            // is built.
            if (!IsSqlIdentifier(dto.DestPriceFiled) || !IsSqlIdentifier(dto.SrcPriceFiled) || !IsSqlOperator(dto.OperatorStr))
            {
                return false;
            }
            // The value and rounding digits are put back into invariant-culture text so SQL always
            // sees a dot as the decimal mark; if either fails to parse, the call returns false.
            string priceValue = SqlNumber(Convert.ToString(dto.Value, CultureInfo.InvariantCulture), null);
            string roundDecimals = SqlInteger(Convert.ToString(dto.RoundDecimals, CultureInfo.InvariantCulture));
            if (priceValue == null || roundDecimals == null)
            {
                return false;
            }
            StringBuilder updateSql = new StringBuilder(500);
            StringBuilder updateZeroSql = new StringBuilder(500);
            // The fragment stops after "=", and each branch below appends the expression. For
            // example, with Dest prebuyprice1, Src presaleprice1, operator "*", value 0.9 and 2
            // digits the result is "UPDATE Bas_PType_Price SET prebuyprice1 =
            // ROUND(ISNULL(a.presaleprice1, 0.0) * 0.9, 2)". The alias a is not declared in this
            // fragment.
            updateSql.AppendFormat(" UPDATE Bas_PType_Price SET {0} = ", dto.DestPriceFiled);
            // Clamps any negative result of the update to zero in the target column.
            updateZeroSql.AppendFormat(" UPDATE Bas_PType_Price SET {0} = 0 WHERE {0} < 0 ", dto.DestPriceFiled);
            // The target is compared without regard to case. For the two recent-price targets the
            // clamp text is replaced, and Bas_PType_STypePrice is deleted and refilled from
            // Bas_PType_Price with SID 2, using both recent buy and sale prices.
            if (dto.DestPriceFiled.ToLower().Equals("recamgstypebuyprice"))
            {
                updateSql.AppendFormat(" ROUND(ISNULL(a.{0}, 0.0) {1} {2}, {3}) ", dto.SrcPriceFiled, dto.OperatorStr, priceValue, roundDecimals);
                // Setting Length to 0 clears the generic clamp text so only the recent-price
                // statements stay.
                updateZeroSql.Length = 0;
                updateZeroSql.Append(" UPDATE Bas_PType_Price SET RecAmgSTypeBuyPrice = 0 WHERE RecAmgSTypeBuyPrice < 0 ");
                updateZeroSql.Append(" DELETE Bas_PType_STypePrice ");
                updateZeroSql.Append(@" INSERT INTO dbo.Bas_PType_STypePrice
                                                    (   SID,
                                                        PID,
                                                        UID,
                                                        RecPrice,
                                                        IsBaseUnitID,RecSalePrice
                                                    )
                                                    SELECT 2, PID, UID, RecAmgSTypeBuyPrice, IsBaseUnitID,RecAmgSTypeSalePrice FROM dbo.Bas_PType_Price ");
            }
            else if (dto.DestPriceFiled.ToLower().Equals("recamgstypesaleprice"))
            {
                updateSql.AppendFormat(" ROUND(ISNULL(a.{0}, 0.0) {1} {2}, {3}) ", dto.SrcPriceFiled, dto.OperatorStr, priceValue, roundDecimals);
                updateZeroSql.Length = 0;
                updateZeroSql.Append(" UPDATE Bas_PType_Price SET recamgstypeSaleprice = 0 WHERE recamgstypeSaleprice < 0 ");
                updateZeroSql.Append(" DELETE Bas_PType_STypePrice ");
                updateZeroSql.Append(@" INSERT INTO dbo.Bas_PType_STypePrice
                                                    (   SID,
                                                        PID,
                                                        UID,
                                                        RecPrice,
                                                        IsBaseUnitID,RecSalePrice
                                                    )
                                                    SELECT 2, PID, UID, RecAmgSTypeBuyPrice, IsBaseUnitID,RecAmgSTypeSalePrice FROM dbo.Bas_PType_Price ");
            }
            else if (dto.SrcPriceFiled.Equals("CostPrice"))
            {
                updateSql.AppendFormat(" ROUND(ISNULL(a.costprice, 0.0) {0} {1}, {2}) ", dto.OperatorStr, priceValue, roundDecimals);
            }
            else
            {
                updateSql.AppendFormat(" ROUND(ISNULL(a.{0}, 0.0) {1} {2}, {3}) ", dto.SrcPriceFiled, dto.OperatorStr, priceValue, roundDecimals);
            }
            // Writes the product, unit and pcid filters onto the dto before the price-range filter
            // is added.
            productBaseInfoFilter(dto, data);
            string filterstr = string.Empty;
            ((IDictionary<string, object>)data)["minprice"] = string.IsNullOrEmpty(data.GetValue<string>("minprice")) ? "-999999999" : data.GetValue<string>("minprice", "-999999999");
            ((IDictionary<string, object>)data)["maxprice"] = string.IsNullOrEmpty(data.GetValue<string>("maxprice")) ? "999999999" : data.GetValue<string>("maxprice", "999999999");
            // pricetype "0" or empty means no price-range filter. A missing pricetype (null) goes
            // to the else branch, fails the identifier check, and also ends with no filter.
            if (data.GetValue<string>("pricetype") == "0" || data.GetValue<string>("pricetype") == "")
            {
                filterstr = "";
            }
            else
            {
                string fild = data.GetValue<string>("pricetype");
                // The request names "recprice" and "recsaleprice" are mapped to their recent-price
                // columns; any other value is used as the column name as it is.
                if (fild == "recprice")
                {
                    fild = "RecAmgSTypeBuyPrice";
                }
                if (fild == "recsaleprice")
                {
                    fild = "RecAmgSTypeSalePrice";
                }
                if (IsSqlIdentifier(fild))
                {
                    // Bounds that are not numbers fall back to ±999999999. For example, pricetype
                    // presaleprice1 with min "10" gives "(ISNULL(presaleprice1,0)>=10 AND
                    // ISNULL(presaleprice1,0)<=999999999)".
                    filterstr = "(ISNULL(" + fild + ",0)>=" + SqlNumber(data.GetValue<string>("minprice"), "-999999999") + " AND ISNULL(" + fild + ",0)<=" + SqlNumber(data.GetValue<string>("maxprice"), "999999999") + ")";
                }
            }
            // Pricefilter is set only when there is a filter, with a leading AND so it can be
            // appended to an existing WHERE; otherwise it keeps whatever value the dto already
            // had.
            if (!string.IsNullOrEmpty(filterstr))
            {
                dto.Pricefilter = string.Format(" AND {0}", filterstr);
            }
            dto.UpdateSql = updateSql.ToString();
            dto.UpdateZeroSql = updateZeroSql.ToString();

            // The result of Save is returned as the method's result.
            bool done = Save(dto);
            return done;
        }

        /// <summary>
        /// Turns the search boxes into " AND ... LIKE '%x%'" clauses on the aliases p, PE, pA and
        /// u. A value is skipped when it is null, empty or exactly one space. Other values have
        /// spaces trimmed and single quotes doubled. A value of two or more spaces passes the check
        /// and trims to empty, giving LIKE '%%', which matches every non-null value.
        /// </summary>
        private void productBaseInfoFilter(PmPriceBatchDto dto, Galbenia.Web.Script.IHashObject data)
        {
            StringBuilder filterstr = new StringBuilder();
            string usercode = data.GetValue<string>("usercode");
            string entrycode = data.GetValue<string>("entrycode");
            string standard = data.GetValue<string>("standard");
            string type = data.GetValue<string>("type");
            string producingarea = data.GetValue<string>("area");
            // The ptypeid is copied to the dto as it is, with no checks or quoting.
            dto.PtypeidFilter = data.GetValue<string>("ptypeid");
            if (!string.IsNullOrEmpty(usercode) && usercode != " ")
            {
                filterstr.AppendFormat(" AND p.usercode LIKE '%{0}%' ", SqlText(usercode.Trim(' ')));
            }
            if (!string.IsNullOrEmpty(entrycode) && entrycode != " ")
            {
                filterstr.AppendFormat(" AND ISNULL(PE.entrycode,'') LIKE '%{0}%' ", SqlText(entrycode.Trim(' ')));
            }
            if (!string.IsNullOrEmpty(standard) && standard != " ")
            {
                filterstr.AppendFormat(" AND ISNULL(p.standard,'') LIKE '%{0}%' ", SqlText(standard.Trim(' ')));
            }
            if (!string.IsNullOrEmpty(type) && type != " ")
            {
                filterstr.AppendFormat(" AND ISNULL(p.type,'') LIKE '%{0}%' ", SqlText(type.Trim(' ')));
            }
            if (!string.IsNullOrEmpty(producingarea) && producingarea != " ")
            {
                filterstr.AppendFormat(" AND ISNULL(pA.ProducingArea,'') LIKE '%{0}%' ", SqlText(producingarea.Trim(' ')));
            }

            // The builder is cleared so it can be reused for the unit clause.
            dto.PtypeFilter = filterstr.ToString();
            filterstr.Length = 0;
            // Defaults to "" so Trim can't hit null. The emptiness test uses the trimmed text, but
            // the clause uses the untrimmed unit. Unitfilter is written only when a unit was
            // given.
            string unit = data.GetValue<string>("unit", "");
            if (!string.IsNullOrEmpty(unit.Trim(' ')))
            {
                filterstr.AppendFormat(" AND u.FullName LIKE '%{0}%'", SqlText(unit));
                dto.Unitfilter = filterstr.ToString();
                filterstr.Length = 0;
            }
            // pcid is passed on unchanged, with an empty string when it is absent.
            dto.Pcid = data.GetValue<string>("pcid", "");
        }

        private static bool IsSqlIdentifier(string name)
        {
            // Null or empty names fail here, before the regex is run.
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$");
        }

        private static bool IsSqlOperator(string op)
        {
            // Spaces or tabs around the operator are allowed, for example " * ", and are kept in
            // the SQL.
            return !string.IsNullOrEmpty(op) && Regex.IsMatch(op, @"^\s*[-+*/]\s*$");
        }

        private static string SqlText(string value)
        {
            // Doubles single quotes so the text stays inside a quoted SQL string literal; null is
            // returned as null.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Parses with invariant culture, where NumberStyles.Number allows a sign, thousands
        /// separators and a decimal point; "1,000.50" becomes "1000.50". Text that can't be parsed
        /// returns fallback, which may be null.
        /// </summary>
        private static string SqlNumber(string value, string fallback)
        {
            decimal number;
            if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return fallback;
        }

        /// <summary>
        /// Accepts only an invariant integer with an optional sign; "2" gives "2", and "2.5" or
        /// empty gives null.
        /// </summary>
        private static string SqlInteger(string value)
        {
            int number;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            return null;
        }
    }
}
