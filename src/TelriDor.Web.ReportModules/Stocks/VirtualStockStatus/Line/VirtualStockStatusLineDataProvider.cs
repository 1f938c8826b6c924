/*
 * Serves rows for a paged virtual-stock grid by calling the stored procedure
 * Gp_VirtualStockStatus_Line and reshaping what it returns. SetQueryParams copies the page
 * parameters into queryParams, and SetOrders may rewrite queryParams.OrderBy. Query sends both to
 * the procedure, keeps the first result set as the grid page and the second as totals.
 * GetResultTable adds display columns to each row, using Translating and MyFormat to render
 * quantities as mixed-unit text when unit display is on. The totals live in sumData, which DoSum
 * hands back and AddSummaryItems maps onto grid column names.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Text.RegularExpressions;

namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Line
{
    ///  <summary>
    ///  表 虚拟库存表 的数据源
    /// </summary>
    [Serializable]
    public class VirtualStockStatusLineDataProvider : SpDataProviderBase<VirtualStockStatusLinePageParam>
    {
        /// <summary>
        /// Passes the session connection-string getter and the page argument to SpDataProviderBase,
        /// then sets IsFirstSkipQuery to false.
        /// </summary>
        public VirtualStockStatusLineDataProvider(VirtualStockStatusLinePageParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            IsFirstSkipQuery = false;
        }
        /// <summary>
        /// Copies the page's filters, unit options and sort settings into queryParams, which Query
        /// reads later. The OrderBy copied here is the value SetOrders replaces when a grid sort is
        /// applied.
        /// </summary>
        public override void SetQueryParams(VirtualStockStatusLinePageParam argument)
        {
            queryParams.PID = argument.PID;
            queryParams.KID = argument.KID;
            queryParams.PCID = argument.PCID;
            queryParams.EntryCode = argument.EntryCode;
            queryParams.Standard = argument.Standard;
            queryParams.Type = argument.Type;
            queryParams.ProducingArea = argument.ProducingArea;
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
            queryParams.SID = argument.SID;
            queryParams.UnitConvert = argument.UnitConvert;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.ShowStockStop = argument.ShowStockStop;
            queryParams.ShowZeroQty = argument.ShowZeroQty;
            queryParams.IfDisplayUnit = argument.IfDisplayUnit;
            queryParams.OrderBy = argument.OrderBy;
            queryParams.OrderType = argument.OrderType;
            queryParams.ParId = argument.ParId;
            queryParams.BrandID = argument.BrandID;
            queryParams.StockTypeID = argument.StockTypeID;
            queryParams.ShowStop = argument.ShowStop;
            queryParams.ShowZeroQty = argument.ShowZeroQty;
        }
        protected override DataTable Query(int first, int count)
        {
            // Turns the zero-based row offset into a one-based page number. With count 20: first 0
            // gives ceil(1/20) = 1, first 20 gives ceil(21/20) = 2, and first 40 gives ceil(41/20)
            // = 3. A count of 0 skips the division, leaving page 1 with @PageSize 0.
            decimal pageNo = 1;
            if (count != 0)
            {
                pageNo = Math.Ceiling((first + 1) / (decimal)count);
            }
            // String filters go through AsEmptyIfNull so the procedure receives empty text instead
            // of null. @szPeriod is always sent empty, and @virtualqtysql comes from user
            // configuration rather than from the page. @StockColumnCount is an output parameter
            // that is read back after the call.
            var parameters = new SqlDbParameters
            {
                {"@OperatorID",queryParams.OperatorID },
                {"@KID",queryParams.KID.AsEmptyIfNull() },
                {"@szPeriod", "" },
                {"@EntryCode", queryParams.EntryCode.AsEmptyIfNull() },
                {"@Standard", queryParams.Standard.AsEmptyIfNull()},
                {"@Type", queryParams.Type.AsEmptyIfNull()},
                {"@Area", queryParams.ProducingArea.AsEmptyIfNull()},
                {"@UserCode", queryParams.UserCode.AsEmptyIfNull() },
                {"@FullName", queryParams.FullName.AsEmptyIfNull() },
                {"@SID", queryParams.SID.AsEmptyIfNull()},
                {"@virtualqtysql",UserConfigSetting.VirtualQtySQL },
                {"@unitconvert", queryParams.UnitConvert },
                {"@PID", queryParams.PID },
                {"@PCID", queryParams.PCID },
                {"@showzeroqty", queryParams.ShowZeroQty },
                {"@OrderBy", queryParams.OrderBy.AsEmptyIfNull() },
                {"@showstop",queryParams.ShowStop },
                {"@BrandID",queryParams.BrandID.AsEmptyIfNull()},
                {"@StockTypeID",queryParams.StockTypeID.AsEmptyIfNull()},
                {"@PageNo",pageNo },
                {"@PageSize",count },
                {"@StockColumnCount",0,DbType.Int32,ParameterDirection.Output }
            };
            // The array must hold at least two result sets: index 0 is the page rows and index 1
            // the totals row. With fewer sets, the indexing below throws.
            DataTable[] dts = null;
            using (var dbContext = DbContextFactory.Create())
            {
                dts = dbContext.ExecuteProcedureEx("Gp_VirtualStockStatus_Line", parameters);
            }
            // Adds and fills the display columns on the page rows before they are returned.
            dts[0] = GetResultTable(dts[0]);
            // The total row count comes from the output parameter, read from the parameters
            // collection after the context has been disposed.
            SetItemCount(parameters.Get<int>("@StockColumnCount"));
            // Totals are replaced only when the second set has a row; otherwise sumData keeps the
            // values from the previous call. The keys keep the procedure's sum_ names and are
            // mapped to grid columns in AddSummaryItems.
            if (dts[1].Rows.Count > 0)
            {
                sumData.Clear();
                sumData.Add("sum_zmqty", dts[1].Rows[0]["sum_zmqty"]);
                sumData.Add("sum_xnkcqty", dts[1].Rows[0]["sum_xnkcqty"]);
                sumData.Add("sum_costtotal", dts[1].Rows[0]["sum_costtotal"]);
                sumData.Add("sum_rkqty", dts[1].Rows[0]["sum_rkqty"]);
                sumData.Add("sum_ckqty", dts[1].Rows[0]["sum_ckqty"]);
                sumData.Add("sum_kfhdqty", dts[1].Rows[0]["sum_kfhdqty"]);
                sumData.Add("sum_ycgdhqty", dts[1].Rows[0]["sum_ycgdhqty"]);
                sumData.Add("sum_yxsdhqty", dts[1].Rows[0]["sum_yxsdhqty"]);
                sumData.Add("sum_kxsdhqty", dts[1].Rows[0]["sum_kxsdhqty"]);
                sumData.Add("sum_saleqty", dts[1].Rows[0]["sum_saleqty"]);
                sumData.Add("sum_buyreferqty", dts[1].Rows[0]["sum_buyreferqty"]);
                sumData.Add("sum_salereferqty", dts[1].Rows[0]["sum_salereferqty"]);
            }
            return dts[0];
        }
        /// <summary>
        /// Changes the procedure's page table in place and returns it. Each row must carry
        /// baseunitname, unitname, sonnum, unitrate, unit2, qty and the other source quantity
        /// columns read below. Convert.ToDecimal throws on DBNull in sonnum, unitrate or any
        /// quantity read.
        /// </summary>
        public DataTable GetResultTable(DataTable dt)
        {
            // DoubleUnit from user configuration is one of the two switches, with IfDisplayUnit,
            // that must both be on for mixed-unit text.
            bool digitflag = UserConfigSetting.DoubleUnit;
            dt.Columns.Add("unitrelationship", typeof(string));
            bool ifDisplayUnit = queryParams.IfDisplayUnit;
            // With unit display on, every quantity column is typed string because it may hold text
            // such as a count of one unit plus a count of another. With it off, those columns are
            // typed decimal. dwgx, fzsl1 and fzsl2 are text in both cases.
            if (ifDisplayUnit)
            {
                dt.Columns.Add("dwgx", typeof(string));
                dt.Columns.Add("fzsl1", typeof(string));
                dt.Columns.Add("fzsl2", typeof(string));
                dt.Columns.Add("zmqty", typeof(string));
                dt.Columns.Add("jj", typeof(string));
                dt.Columns.Add("jc", typeof(string));
                dt.Columns.Add("sjczkc", typeof(string));
                dt.Columns.Add("rkqty", typeof(string));
                dt.Columns.Add("ckqty", typeof(string));
                dt.Columns.Add("kfhdqty", typeof(string));
                dt.Columns.Add("ycgdhqty", typeof(string));
                dt.Columns.Add("yxsdhqty", typeof(string));
                dt.Columns.Add("kxsdhqty", typeof(string));
                dt.Columns.Add("xnkcqty", typeof(string));
                dt.Columns.Add("saleqty1", typeof(string));
                dt.Columns.Add("buyreferqty1", typeof(string));
                dt.Columns.Add("salereferqty1", typeof(string));
            }
            else
            {
                dt.Columns.Add("dwgx", typeof(string));
                dt.Columns.Add("fzsl1", typeof(string));
                dt.Columns.Add("fzsl2", typeof(string));

                dt.Columns.Add("zmqty", typeof(decimal));
                dt.Columns.Add("jj", typeof(decimal));
                dt.Columns.Add("jc", typeof(decimal));
                dt.Columns.Add("sjczkc", typeof(decimal));
                dt.Columns.Add("rkqty", typeof(decimal));
                dt.Columns.Add("ckqty", typeof(decimal));
                dt.Columns.Add("kfhdqty", typeof(decimal));
                dt.Columns.Add("ycgdhqty", typeof(decimal));
                dt.Columns.Add("yxsdhqty", typeof(decimal));
                dt.Columns.Add("kxsdhqty", typeof(decimal));
                dt.Columns.Add("xnkcqty", typeof(decimal));
                dt.Columns.Add("saleqty1", typeof(decimal));
                dt.Columns.Add("buyreferqty1", typeof(decimal));
                dt.Columns.Add("salereferqty1", typeof(decimal));
            }
            string unitname = "";
            string baseunitname = "";
            decimal sonnum = 0;
            decimal unitrate = 0;
            foreach (DataRow dr in dt.Rows)
            {
                baseunitname = dr["baseunitname"].ToString();
                unitname = dr["unitname"].ToString();
                sonnum = Convert.ToDecimal(dr["sonnum"]);
                unitrate = Convert.ToDecimal(dr["unitrate"]);
                // dwgx needs sonnum 0, both unit names and a non-zero rate. It is built as "1" +
                // unit2 + "=" + the rate formatted to 4 places + the base unit name, and is left
                // empty otherwise.
                if (sonnum == 0 && unitname != "" && baseunitname != "" && unitrate != 0)
                {
                    dr["dwgx"] = "1" + dr["unit2"] + "=" + ApplicationUtil.FormatNumberZeroQty(unitrate, 4) + baseunitname;
                }
                else
                {
                    dr["dwgx"] = "";
                }

                // A non-zero sonnum blanks all three unit-relation cells for the row.
                if (sonnum != 0)
                {
                    dr["fzsl1"] = "";
                    dr["fzsl2"] = "";
                    dr["unitrelationship"] = "";
                }
                else
                {
                    // Unlike dwgx, unitrelationship is built even when a unit name is empty or the
                    // rate is zero. It uses unitname instead of unit2 and formats the rate with
                    // the TranslateRate digit setting.
                    dr["unitrelationship"] = "1" + dr["unitname"] + "=" + TelriDor.Web.Config.DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["unitrate"]), TelriDor.DigitType.TranslateRate) + dr["baseunitname"];
                    // This check guards the divisions by unitrate. fzsl1 passes qty divided by the
                    // rate to Translating, so the whole part is labelled with unitname and the
                    // fraction turns back into base units. For example, qty 30 with rate 12 gives
                    // 2.5, shown as "2" + unitname + "6" + baseunitname. fzsl2 shows the same
                    // quotient through FormatNumberZeroQty to 4 places, followed by unitname.
                    if (unitname != "" && baseunitname != "" && unitrate != 0)
                    {
                        dr["fzsl1"] = Translating(Convert.ToDecimal(dr["qty"]) / unitrate, unitrate, baseunitname, unitname);
                        dr["fzsl2"] = ApplicationUtil.FormatNumberZeroQty(Convert.ToDecimal(Convert.ToDecimal(dr["qty"]) / Convert.ToDecimal(dr["unitrate"])), 4) + unitname;
                    }
                    else
                    {
                        dr["fzsl1"] = "0";
                        dr["fzsl2"] = "0";
                    }
                }
                // Mixed-unit text is used only when both units are known, the rate is non-zero,
                // DoubleUnit is on and IfDisplayUnit is on. In that case the raw quantity, not
                // divided by the rate, goes to Translating.
                if (unitname != "" && baseunitname != "" && unitrate != 0 && digitflag && ifDisplayUnit)
                {
                    dr["zmqty"] = Translating(Convert.ToDecimal(dr["qty"]), unitrate, baseunitname, unitname);
                    dr["jj"] = Translating(Convert.ToDecimal(dr["borrowqty"]), unitrate, baseunitname, unitname);
                    dr["jc"] = Translating(Convert.ToDecimal(dr["lendqty"]), unitrate, baseunitname, unitname);
                    dr["sjczkc"] = Translating(Convert.ToDecimal(dr["factqty"]), unitrate, baseunitname, unitname);
                    dr["rkqty"] = Translating(Convert.ToDecimal(dr["rqty"]), unitrate, baseunitname, unitname);
                    dr["ckqty"] = Translating(Convert.ToDecimal(dr["cqty"]), unitrate, baseunitname, unitname);
                    dr["kfhdqty"] = Translating(Convert.ToDecimal(dr["kfhqty"]), unitrate, baseunitname, unitname);
                    dr["ycgdhqty"] = Translating(Convert.ToDecimal(dr["buyorderqty"]), unitrate, baseunitname, unitname);
                    dr["yxsdhqty"] = Translating(Convert.ToDecimal(dr["saleorderqty"]), unitrate, baseunitname, unitname);
                    dr["kxsdhqty"] = Translating(Convert.ToDecimal(dr["salecanqty"]), unitrate, baseunitname, unitname);
                    dr["xnkcqty"] = Translating(Convert.ToDecimal(dr["virtualqty"]), unitrate, baseunitname, unitname);
                    dr["saleqty1"] = Translating(Convert.ToDecimal(dr["saleqty"]), unitrate, baseunitname, unitname);
                    dr["buyreferqty1"] = Translating(Convert.ToDecimal(dr["buyreferqty"]), unitrate, baseunitname, unitname);
                    dr["salereferqty1"] = Translating(Convert.ToDecimal(dr["salereferqty"]), unitrate, baseunitname, unitname);
                }
                else
                {
                    // Every other case formats the raw quantity with the Qty digit setting. When
                    // IfDisplayUnit is off the target columns are decimal, so whatever
                    // FormattingData returns is stored through the column's decimal type.
                    dr["zmqty"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["qty"]), TelriDor.DigitType.Qty);
                    dr["jj"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["borrowqty"]), TelriDor.DigitType.Qty);
                    dr["jc"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["lendqty"]), TelriDor.DigitType.Qty);
                    dr["sjczkc"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["factqty"]), TelriDor.DigitType.Qty);
                    dr["rkqty"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["rqty"]), TelriDor.DigitType.Qty);
                    dr["ckqty"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["cqty"]), TelriDor.DigitType.Qty);
                    dr["kfhdqty"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["kfhqty"]), TelriDor.DigitType.Qty);
                    dr["ycgdhqty"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["buyorderqty"]), TelriDor.DigitType.Qty);
                    dr["yxsdhqty"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["saleorderqty"]), TelriDor.DigitType.Qty);
                    dr["kxsdhqty"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["salecanqty"]), TelriDor.DigitType.Qty);
                    dr["xnkcqty"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["virtualqty"]), TelriDor.DigitType.Qty);
                    dr["saleqty1"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["saleqty"]), TelriDor.DigitType.Qty);
                    dr["buyreferqty1"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["buyreferqty"]), TelriDor.DigitType.Qty);
                    dr["salereferqty1"] = TelriDor.Web.Config.DigitConfigSetting.FormattingData(Convert.ToDecimal(dr["salereferqty"]), TelriDor.DigitType.Qty);
                }
            }
            return dt;
        }
        /// <summary>
        /// 将现存量换算为1箱=137包+1包=21包
        /// </summary>
        /// <param name="qty">现存量</param>
        /// <param name="unitrate">1基本单位=?辅助单位</param>
        /// <param name="unit1">辅助单位1</param>
        /// <param name="unit2">辅助单位2</param>
        /// <returns></returns>
        public static string Translating(decimal qty, decimal unitrate, string unit1, string unit2)//unit1 换算前单位,unit2换算后单位
        {
            // Branches on the size of qty. Whole numbers keep unit2, values between 0 and 1 become
            // a rounded count of unit1, and larger values become whole unit2 plus the fraction
            // times unitrate in unit1. Zero gives "0" + unit1.
            decimal Remainder = 0;
            decimal integer = 0;
            String result = String.Empty;
            // Equal unit names skip conversion. The number, with trailing zeros trimmed, is
            // labelled with unit2, or the result is "0" + unit1 for zero.
            if (unit1 == unit2)
            {
                if (qty == 0)
                {
                    result = "0" + unit1;
                    return result;
                }
                result = MyFormat(qty) + unit2;
                return result;
            }
            // A value whose trimmed text is a whole number, such as 5.00 giving "5", is shown as
            // that number in unit2 with no remainder. Zero fails the non-zero test and falls
            // through to the last branch.
            if (Regex.IsMatch(MyFormat(qty), @"^-?[1-9]\d*$") && Math.Abs(qty) != 0)
            {
                result = MyFormat(qty) + unit2;
                return result;
            }
            // A fraction below one is turned wholly into unit1: it is rounded away from zero to 4
            // places, multiplied by the rate, then rounded to a whole count with banker's
            // rounding, keeping its sign. With rate 12, qty 0.25 gives 3 and qty -0.25 gives -3.
            // qty 0.125 with rate 4 gives 0.5, which rounds to 0.
            if (Math.Abs(qty) < 1 && Math.Abs(qty) > 0)
            {

                Remainder = Math.Round(Math.Round(qty, 4, MidpointRounding.AwayFromZero) * unitrate, 0);
                result = Convert.ToDecimal(MyFormat(Remainder)) + unit1;
                return result;
            }
            // For |qty| above one, the whole part comes from the absolute value, and the 4-place
            // fraction times unitrate is rounded to 4 places. qty 2.5 with rate 12 gives integer 2
            // and remainder 6.0000, shown as "2" + unit2 + "6" + unit1. A negative qty with a
            // remainder gets a leading minus on the whole text. A remainder of zero returns only
            // the whole part and unit2.
            if (Math.Abs(qty) > 1)
            {
                integer = Math.Floor(Math.Abs(qty));
                Remainder = Math.Round(Math.Round(Math.Abs(qty) - integer, 4, MidpointRounding.AwayFromZero) * unitrate, 4);
                if (Remainder == 0)
                {
                    result = MyFormat(integer) + unit2;
                    return result;
                }
                if (qty < 0)
                {
                    result = "-" + MyFormat(integer) + unit2 + Convert.ToDecimal(MyFormat(Remainder)) + unit1;
                    return result;
                }
                result = MyFormat(integer) + unit2 + Convert.ToDecimal(MyFormat(Remainder)) + unit1;
            }
            // Positive values above one pass this test with the result built just above. Only zero
            // is caught here, since every earlier branch excludes it.
            if (Math.Abs(qty) == 0)
            {
                result = "0" + unit1;
                return result;
            }
            return result;
        }
        /// <summary>
        /// 去掉小数点后面多余的0
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static string MyFormat(Decimal number)
        {
            // Splits the decimal's ToString text at '.' and trims trailing zeros from the
            // fraction, dropping the point when nothing is left. For example, 12.3400 gives
            // "12.34", 5.000 gives "5" and 7 gives "7". The split follows the current culture's
            // ToString output, so text without a '.' is returned unchanged.
            String Result = String.Empty;
            String[] strSplitList = number.ToString().Split('.');
            bool isZero = true;
            if (strSplitList.Length == 2)
            {
                foreach (char ch in strSplitList[1].ToCharArray())
                {
                    if (ch != '0')
                    {
                        isZero = false;
                        break;
                    }
                }
            }
            // && binds tighter than ||, so this reads as (two parts and all zeros) or (no fraction
            // part).
            if (strSplitList.Length == 2 && isZero == true || strSplitList.Length == 1)
            {
                Result = strSplitList[0];
            }
            else
            {
                Result = strSplitList[0] + "." + strSplitList[1].TrimEnd('0');
            }
            return Result;
        }
        /// <summary>
        /// Only the first order is used, so orders must be non-empty. Display columns filled by
        /// GetResultTable are mapped back to the procedure's source columns, so sorting by zmqty,
        /// for example, orders by qty rather than by the formatted text. Names not listed pass
        /// through unchanged.
        /// </summary>
        public override void SetOrders(DataOrder[] orders)
        {
            string fieldName = "";
            switch (orders[0].DataField)
            {
                case "unitrelationship":
                    fieldName = "unitrate";
                    break;
                case "zmqty":
                    fieldName = "qty";
                    break;
                case "xnkcqty":
                    fieldName = "virtualqty";
                    break;
                case "jc":
                    fieldName = "lendqty";
                    break;
                case "jj":
                    fieldName = "borrowqty";
                    break;
                case "sjczkc":
                    fieldName = "factqty";
                    break;
                case "rkqty":
                    fieldName = "rqty";
                    break;
                case "ckqty":
                    fieldName = "cqty";
                    break;
                case "kfhdqty":
                    fieldName = "kfhqty";
                    break;
                case "ycgdhqty":
                    fieldName = "buyorderqty";
                    break;
                case "yxsdhqty":
                    fieldName = "saleorderqty";
                    break;
                case "kxsdhqty":
                    fieldName = "salecanqty";
                    break;
                case "saleqty1":
                    fieldName = "saleqty";
                    break;
                case "buyreferqty1":
                    fieldName = "buyreferqty";
                    break;
                case "salereferqty1":
                    fieldName = "salereferqty";
                    break;
                default:
                    break;
            }
            var sortDorection = orders[0].Ascending ? "asc" : "desc";
            // The name is wrapped in square brackets with any ']' doubled, so @OrderBy carries one
            // bracketed identifier and a direction, such as " [qty] desc".
            var columnName = (string.IsNullOrEmpty(fieldName) ? orders[0].DataField : fieldName) ?? "";
            queryParams.OrderBy = " [" + columnName.Replace("]", "]]") + "] " + sortDorection;
            // Orders flagged BaseInfoExpand or ReportFormlula clear the procedure's OrderBy and
            // leave the sort to the base class.
            if (orders[0].BaseInfoExpand || orders[0].ReportFormlula)
            {
                queryParams.OrderBy = "";
                base.SetOrders(orders);
            }
        }
        /// <summary>
        /// Maps the sum_ totals stored by Query onto the grid's display column names, such as
        /// sum_saleqty onto saleqty1. costtotal keeps its name. Nothing is added while sumData is
        /// empty.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("zmqty", sumData["sum_zmqty"]);
                items.Add("xnkcqty", sumData["sum_xnkcqty"]);
                items.Add("costtotal", sumData["sum_costtotal"]);
                items.Add("rkqty", sumData["sum_rkqty"]);
                items.Add("ckqty", sumData["sum_ckqty"]);
                items.Add("kfhdqty", sumData["sum_kfhdqty"]);
                items.Add("ycgdhqty", sumData["sum_ycgdhqty"]);
                items.Add("yxsdhqty", sumData["sum_yxsdhqty"]);
                items.Add("kxsdhqty", sumData["sum_kxsdhqty"]);
                items.Add("saleqty1", sumData["sum_saleqty"]);
                items.Add("buyreferqty1", sumData["sum_buyreferqty"]);
                items.Add("salereferqty1", sumData["sum_salereferqty"]);
            }
        }
        /// <summary>
        /// Takes the item count from rowCount's intRowCount entry, or 0 when it is absent. Returns
        /// the totals Query last stored instead of running a separate sum query.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
    }
}
