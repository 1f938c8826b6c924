/*
 * Pages a virtual stock status query through the Gp_VirtualStockStatus stored procedure and shapes
 * each returned row for display. SetQueryParams copies the page arguments into queryParams, and
 * SetOrders writes a grid sort into OrderBy on the same object. Query sends both to the procedure,
 * reads the total row count from an output parameter and keeps the first row of the second result
 * table as totals in sumData. GetResultTable adds display columns and fills them with formatted or
 * unit-split quantities using Translating and MyFormat. AddSummaryItems and DoSum then expose the
 * stored totals to the grid.
 */
using System;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Tree
{
    /// <summary>
    /// Marked Serializable, so any field added to this provider must itself be serializable.
    /// </summary>
    [Serializable]
    public class VirtualStockStausListDataProvider : SpDataProviderBase<VirtualStockStausListPageParam>
    {
        public VirtualStockStausListDataProvider(VirtualStockStausListPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {

        }
        /// <summary>
        /// 设置查询的条件参数
        /// </summary>
        /// <returns></returns>
        public override void SetQueryParams(VirtualStockStausListPageParam argument)
        {
            // These copied values are what Query and GetResultTable later read. A new filter must
            // be copied here as well as added to the parameter list in Query.
            queryParams.PID = argument.PID;
            queryParams.BillType = argument.BillType;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.KID = argument.KID;
            queryParams.EntryCode = argument.EntryCode;
            queryParams.Standard = argument.Standard;
            queryParams.Type = argument.Type;
            queryParams.ProducingArea = argument.ProducingArea;
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
            queryParams.UnitConvert = argument.UnitConvert;
            queryParams.ShowStockStop = argument.ShowStockStop;
            queryParams.PCID = argument.PCID;
            queryParams.ShowZeroQty = argument.ShowZeroQty;
            queryParams.IfDisplayUnit = argument.IfDisplayUnit;
            queryParams.Parid = argument.Parid;
            queryParams.BrandID = argument.BrandID;
            queryParams.StockTypeID = argument.StockTypeID;
            queryParams.ShowStop = argument.ShowStop;
            queryParams.SID = argument.SID;
        }

        protected override DataTable Query(int first, int count)
        {
            // A null or empty department ID is replaced by "00000" before it is sent as @Parid.
            string parid = queryParams.Parid;
            if (string.IsNullOrEmpty(queryParams.Parid))
                parid = "00000";
            decimal pageno = 1;
            // Converts the zero-based row offset into a one-based page number. For example, first
            // 20 and count 10 give ceil(21/10) = 3. A count of 0 keeps page 1, avoids division by
            // zero, and sends @PageSize as 0.
            if (count != 0)
            {
                pageno = Math.Ceiling((decimal)(first + 1) / count);
            }
            //标准参数
            var args = new SqlDbParameters();
            args.Add("@OperatorID", queryParams.OperatorID);
            args.Add("@Parid", parid);   // 部门ID
            args.Add("@KID", queryParams.KID.AsEmptyIfNull()); //商品小类ID
            args.Add("@PID", queryParams.PID.AsEmptyIfNull()); //商品ID
            args.Add("@EntryCode", queryParams.EntryCode.AsEmptyIfNull()); //商品条码
            args.Add("@Standard", queryParams.Standard.AsEmptyIfNull()); //商品规格
            args.Add("@Type", queryParams.Type.AsEmptyIfNull()); //商品型号
            args.Add("@Area", queryParams.ProducingArea.AsEmptyIfNull()); //商品产地
            args.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull()); //用户代码
            args.Add("@FullName", queryParams.FullName.AsEmptyIfNull()); //商品名称
            args.Add("@SID", queryParams.SID.AsEmptyIfNull());  //商品的快速索引码
            // Taken from the user configuration, not from the page parameters.
            args.Add("@virtualqtysql", UserConfigSetting.VirtualQtySQL);//含有参数符号的虚拟库存层次
            args.Add("@unitconvert", queryParams.UnitConvert);//显示单位
            args.Add("@PCID", queryParams.PCID.AsEmptyIfNull()); //品牌Id 
            args.Add("@showstop", queryParams.ShowStop);//显示停用
            args.Add("@showzeroqty", queryParams.ShowZeroQty);//显示零数量
            args.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());//库位组
            args.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());//库位类型
            // Written by SetOrders, which clears it when sorting is handed to the base class.
            args.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());// 自定义排序
            args.Add("@PageNo", pageno);//页数
            args.Add("@PageSize", count);//每页条数
            // Output parameter carrying the total row count; it is read back after the call and
            // passed to SetItemCount.
            args.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);//数据总条数
            DataTable[] ds = null;
            using (var dbContext = this.DbContextFactory.Create())
            {
                // Requires at least two result tables: the page rows first, then a totals row.
                ds = dbContext.ExecuteProcedureEx("Gp_VirtualStockStatus", args);
            }
            // Display columns are added before the table is returned, so callers get both the raw
            // and the formatted columns.
            ds[0] = GetResultTable(ds[0]);
            //设置数据总条数
            SetItemCount(args.Get<int>("@StockColumnCount"));
            // sumData is replaced only when a totals row exists. Keys keep the sum_ prefix here
            // and are renamed to grid columns in AddSummaryItems.
            if (ds[1].Rows.Count > 0)
            {
                sumData.Clear();
                sumData.Add("sum_zmqty", ds[1].Rows[0]["sum_zmqty"]); //总库存
                sumData.Add("sum_xnkcqty", ds[1].Rows[0]["sum_xnkcqty"]);
                sumData.Add("sum_costtotal", ds[1].Rows[0]["sum_costtotal"]);
                sumData.Add("sum_rkqty", ds[1].Rows[0]["sum_rkqty"]);
                sumData.Add("sum_ckqty", ds[1].Rows[0]["sum_ckqty"]);
                sumData.Add("sum_kfhdqty", ds[1].Rows[0]["sum_kfhdqty"]);
                sumData.Add("sum_ycgdhqty", ds[1].Rows[0]["sum_ycgdhqty"]);
                sumData.Add("sum_yxsdhqty", ds[1].Rows[0]["sum_yxsdhqty"]);
                sumData.Add("sum_kxsdhqty", ds[1].Rows[0]["sum_kxsdhqty"]);
                sumData.Add("sum_saleqty", ds[1].Rows[0]["sum_saleqty"]);
                sumData.Add("sum_buyreferqty", ds[1].Rows[0]["sum_buyreferqty"]);
                sumData.Add("sum_salereferqty", ds[1].Rows[0]["sum_salereferqty"]);
            }
            return ds[0];
        }

        /// <summary>
        /// 对查询出来的数据进行处理
        /// </summary>
        public DataTable GetResultTable(DataTable dt)
        {
            // IfDisplayUnit decides whether the added quantity columns are strings or decimals.
            // Together with the user's DoubleUnit setting, it also decides whether quantities are
            // split into secondary and base units.
            bool isDoubleUnit = UserConfigSetting.DoubleUnit;
            // Must run once per table, because Columns.Add throws DuplicateNameException for a
            // column name that already exists.
            dt.Columns.Add("unitrelationship", typeof(string));
            bool isDisplayUnit = queryParams.IfDisplayUnit;

            if (isDisplayUnit)
            {
                // Strings are needed here because the Translating path below writes unit names
                // into these cells, and that path runs only when IfDisplayUnit is true.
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
                // Without IfDisplayUnit the quantity columns are decimal, and they are filled by
                // the FormaDigit branch below.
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

            string unitname1, unitname2;
            decimal unitrate =0;
            decimal sonnum =0;
            foreach (DataRow row in dt.Rows)
            {
                unitname1 = row["baseunitname"].ToString();
                unitname2 = row["unitname"].ToString();
                // sonnum must not be DBNull, since Convert.ToDecimal throws InvalidCastException
                // on it; unitrate instead defaults to 1.
                sonnum = Convert.ToDecimal(row["sonnum"]);
                // A missing conversion rate counts as 1, meaning one secondary unit equals one
                // base unit.
                if (row["unitrate"] ==System.DBNull.Value)
                {
                    unitrate = 1;
                }
                else
                {
                    unitrate = Convert.ToDecimal(row["unitrate"]);
                }
                // dwgx is filled only when sonnum is 0, both unit names are present and the rate
                // is non-zero. For example, a rate of 12 gives "1" + unit2 + "=" + 12 formatted by
                // FormatNumberZeroQty with 4 + the base unit name.
                if (sonnum == 0 && unitname2 != "" && unitname1 != "" && unitrate != 0)
                {
                    row["dwgx"] = "1" + row["unit2"] + "=" + ApplicationUtil.FormatNumberZeroQty(unitrate, 4) + unitname1;
                }
                else {
                    row["dwgx"] = "" ;
                }

                // Rows with a non-zero sonnum get blank secondary-unit cells and no unit
                // relationship text.
                if (sonnum != 0)
                {
                    row["fzsl1"] = "";
                    row["fzsl2"] = "";
                    row["unitrelationship"] = "";                 

                }
                else
                {
                    // Written even when a unit name is empty or the rate is 0; only the fzsl cells
                    // check those conditions.
                    row["unitrelationship"] = "1" + row["unitname"] + "=" +DigitConfigSetting.FormaDigit(unitrate,DigitType.TranslateRate) + row["baseunitname"];
                    if (unitname2 != "" && unitname1 != "" && unitrate != 0)
                    {
                        // fzsl1 converts qty to secondary units and splits off the remainder as
                        // base units. For example, qty 30 at rate 12 gives 2.5, shown as "2" +
                        // unitname2 + "6" + unitname1. fzsl2 shows the same 2.5 as a single number
                        // followed by unitname2.
                        row["fzsl1"] = Translating(Convert.ToDecimal(row["qty"]) / unitrate, unitrate, unitname1, unitname2);
                        row["fzsl2"] = ApplicationUtil.FormatNumberZeroQty(Convert.ToDecimal(Convert.ToDecimal(row["qty"]) / unitrate), 4) + unitname2;
                    }
                    else {
                        // Without both unit names, or with a zero rate, the division is skipped
                        // and both cells hold "0".
                        row["fzsl1"] = "0";
                        row["fzsl2"] = "0";
                    }                  
                }

                // Unit-split text is written only when DoubleUnit and IfDisplayUnit are both on
                // and the row has a non-zero rate and two unit names. Otherwise each quantity is
                // formatted with the Qty digit setting.
                if (unitname2 != "" && unitname1 != "" && unitrate != 0 && isDoubleUnit && isDisplayUnit)
                {
                    row["zmqty"] = Translating(Convert.ToDecimal(row["qty"]), unitrate, unitname1, unitname2);
                    row["jj"] = Translating(Convert.ToDecimal(row["borrowqty"]), unitrate, unitname1, unitname2);
                    row["jc"] = Translating(Convert.ToDecimal(row["lendqty"]), unitrate, unitname1, unitname2);
                    row["sjczkc"] = Translating(Convert.ToDecimal(row["factqty"]), unitrate, unitname1, unitname2);
                    row["rkqty"] = Translating(Convert.ToDecimal(row["rqty"]), unitrate, unitname1, unitname2);
                    row["ckqty"] = Translating(Convert.ToDecimal(row["cqty"]), unitrate, unitname1, unitname2);
                    row["kfhdqty"] = Translating(Convert.ToDecimal(row["kfhqty"]), unitrate, unitname1, unitname2);
                    row["ycgdhqty"] = Translating(Convert.ToDecimal(row["buyorderqty"]) - 0, unitrate, unitname1, unitname2);
                    row["yxsdhqty"] = Translating(Convert.ToDecimal(row["saleorderqty"]) - 0, unitrate, unitname1, unitname2);
                    row["kxsdhqty"] = Translating(Convert.ToDecimal(row["salecanqty"]), unitrate, unitname1, unitname2);
                    row["xnkcqty"] = Translating(Convert.ToDecimal(row["virtualqty"]), unitrate, unitname1, unitname2);
                    row["saleqty1"] = Translating(Convert.ToDecimal(row["saleqty"]), unitrate, unitname1, unitname2);
                    row["buyreferqty1"] = Translating(Convert.ToDecimal(row["buyreferqty"]), unitrate, unitname1, unitname2);
                    row["salereferqty1"] = Translating(Convert.ToDecimal(row["salereferqty"]), unitrate, unitname1, unitname2);
                }
                else {
                    // Each display column mirrors a raw procedure column, the same pairs SetOrders
                    // maps back for sorting, e.g. zmqty from qty and xnkcqty from virtualqty.
                    row["zmqty"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["qty"]), DigitType.Qty);
                    row["jj"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["borrowqty"]), DigitType.Qty);
                    row["jc"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["lendqty"]), DigitType.Qty);
                    row["sjczkc"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["factqty"]), DigitType.Qty);
                    row["rkqty"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["rqty"]), DigitType.Qty);
                    row["ckqty"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["cqty"]), DigitType.Qty);
                    row["kfhdqty"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["kfhqty"]), DigitType.Qty);
                    row["ycgdhqty"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["buyorderqty"]), DigitType.Qty);
                    row["yxsdhqty"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["saleorderqty"]), DigitType.Qty);
                    row["kxsdhqty"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["salecanqty"]), DigitType.Qty);
                    row["xnkcqty"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["virtualqty"]), DigitType.Qty);
                    row["saleqty1"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["saleqty"]), DigitType.Qty);
                    // These two use FormattingData rather than FormaDigit.
                    row["buyreferqty1"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["buyreferqty"]),DigitType.Qty);
                    row["salereferqty1"] = DigitConfigSetting.FormattingData(Convert.ToDecimal(row["salereferqty"]),DigitType.Qty);
                }
                // price and costtotal are overwritten in place for every row, whatever the unit
                // flags are.
                row["price"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["price"]),DigitType.Price); //成本
                row["costtotal"] = DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["costtotal"]),DigitType.Total); //总成本
            }
            return dt;
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="qty">数量</param>
        /// <param name="unitrate">换算比</param>
        /// <param name="unit1">唯一单位</param>
        /// <param name="unit2">附属单位</param>
        /// <returns></returns>
        public static string Translating(decimal qty, decimal unitrate, string unit1, string unit2)
        {
            // Splits qty, given in secondary units, into whole secondary units plus base units via
            // unitrate. Equal unit names, or a whole number, give a single amount with unit2. For
            // example, 0.5 at rate 12 gives "6" + unit1, 2.5 at rate 12 gives "2" + unit2 + "6" +
            // unit1, and -2.5 gives the same with a leading "-". Exactly zero gives "0" + unit1.
            decimal wsm = 0;
            decimal zhs = 0;
            string m = string.Empty;
            if (unit1 == unit2)
            {
                if (qty == 0)
                {
                    m = "0" + unit1;
                }
                else
                {
                    m = MyFormat(qty) + unit2;
                }
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(MyFormat(qty), "^-?[1-9]\\d*$") && System.Math.Abs(qty) != 0)
            {
                m = MyFormat(qty) + unit2;
            }
            else if (System.Math.Abs(qty) < 1 && System.Math.Abs(qty) > 0)
            {
                // Below one secondary unit, only base units are shown. Math.Round(decimal, 0)
                // rounds the product to a whole number using midpoint-to-even rounding.
                wsm = Math.Round(Math.Round(qty, 4, MidpointRounding.AwayFromZero) * unitrate, 0);
                m = Convert.ToDecimal(MyFormat(wsm)) + unit1;
            }
            else if (System.Math.Abs(qty) > 1)
            {
                // Above one, the whole part and the remainder are computed on the absolute value
                // and the sign is added back as a leading "-". For example, 2.25 at rate 4 gives 2
                // and round(0.25*4, 4) = 1, so the result is "2" + unit2 + "1" + unit1.
                zhs = Math.Floor(Math.Abs(qty));
                wsm = Math.Round(Math.Round(Math.Abs(qty) - zhs, 4, MidpointRounding.AwayFromZero) * unitrate, 4);
                if (wsm == 0)
                {
                    m = MyFormat(zhs) + unit2;
                }
                else
                {
                    m = qty < 0 ? "-" + MyFormat(zhs) + unit2 + Convert.ToDecimal(MyFormat(wsm)) + unit1 : MyFormat(zhs) + unit2 + Convert.ToDecimal(MyFormat(wsm)) + unit1;
                }
            }
            else if (System.Math.Abs(qty) == 0)
            {
                m = "0" + unit1;
            }

            return m;

        }

             /// <summary>
        /// 格式化数字
        /// </summary>
        public static string MyFormat(decimal number)
        {
            // Removes trailing zeros from the decimal's ToString text and drops the point when
            // nothing is left after it: 12.500 gives "12.5", 3.000 gives "3", and 0.0400 gives
            // "0.04". It splits on '.', so it needs ToString to use a period as the decimal
            // separator.
            string mm = string.Empty;
            string[] s = number.ToString().Split('.');//进行字符分割
            bool flag = true;
            if (s.Length == 2)
            {
                foreach (char c in s[1].ToCharArray())
                {
                    if (c != '0')
                    {
                        flag = false; break;
                    }
                }
            }
            if ((s.Length == 2 && flag) || s.Length == 1)
            {
                mm = s[0];
            }
            else
            {
                mm = s[0] + "." + s[1].TrimEnd(new char[] { '0' });
            }
            return mm;
        }

        public override void SetOrders(DataOrder[] orders)
        {
            // Maps a sorted display column back to the raw column the procedure can order by; for
            // example, zmqty descending becomes "qty desc". Columns without a case, such as price,
            // are used as they stand. Only the first sort entry counts, and orders must hold at
            // least one element.
            string newOrder = "";
            switch (orders[0].DataField)
            {
                case "unitrelationship":
                    newOrder = "unitrate";
                    break;
                case "zmqty":
                    newOrder = "qty";
                    break;
                case "xnkcqty":
                    newOrder = "virtualqty";
                    break;
                case "jc":
                    newOrder = "lendqty";
                    break;
                case "jj":
                    newOrder = "borrowqty";
                    break;
                case "sjczkc":
                    newOrder = "factqty";
                    break;
                case "rkqty":
                    newOrder = "rqty";
                    break;
                case "ckqty":
                    newOrder = "cqty";
                    break;
                case "kfhdqty":
                    newOrder = "kfhqty";
                    break;
                case "ycgdhqty":
                    newOrder = "buyorderqty";
                    break;
                case "yxsdhqty":
                    newOrder = "saleorderqty";
                    break;
                case "kxsdhqty":
                    newOrder = "salecanqty";
                    break;
                case "saleqty1":
                    newOrder = "saleqty";
                    break;
                case "buyreferqty1":
                    newOrder = "buyreferqty";
                    break;
                case "salereferqty1":
                    newOrder = "salereferqty";
                    break;
            }

            string order = orders[0].Ascending ? "asc" : "desc";
            queryParams.OrderBy = (string.IsNullOrEmpty(newOrder) ? orders[0].DataField : newOrder) + " " + order;

            // For sorts on expanded base info or report formula columns, the procedure gets an
            // empty OrderBy and sorting is left to the base implementation.
            if (orders[0].BaseInfoExpand || orders[0].ReportFormlula)
            {
                queryParams.OrderBy = "";
                base.SetOrders(orders);
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Renames the sum_ keys stored by Query to grid column keys; sum_saleqty,
            // sum_buyreferqty and sum_salereferqty map to the columns ending in 1. When there are
            // no totals, nothing is added.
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

        protected override IHashObject DoSum(out int itemCount)
        {
            // Returns the totals Query stored. itemCount comes from the intRowCount entry of
            // rowCount, with 0 as the default passed to GetValue, not from @StockColumnCount.
            itemCount = rowCount.GetValue("intRowCount", 0);
            return sumData;
        }
    }
}
