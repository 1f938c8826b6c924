/*
 * Fetches stock-check summary rows for the current session and reshapes them for display. The base
 * class is built with the session connection string. SetQueryParams copies page filters onto the
 * held queryParams, and Query turns them into named parameters, opens a context from the base
 * DbContextFactory and returns the table produced for Gp_StockCheckHzBill. GetQueryTable folds
 * rows that share cargo, user and name values into one row. GetResultTable and MergeTableRow do a
 * second merge keyed by type, and also by serial columns when serial relation is on, joining
 * serial lists through MergSerial.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.StockCheck.StockCheck
{
    /// <summary>
    /// Marked serializable, so every field this class and its base hold must be serializable as
    /// well.
    /// </summary>
    [Serializable]
    public class StockCheckHzDataProvider : MemoryDataProviderBase<StockCheckHzPageParam>
    {
        public StockCheckHzDataProvider(StockCheckHzPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Null nullable filters fall back to fixed defaults before they are sent: Flag becomes 1,
        /// ifserialcheck becomes -1 and ifwx becomes 0.
        /// </summary>
        protected override DataTable Query()
        {

            DataTable dataTable;

            SqlDbParameters dbParameters = new SqlDbParameters();
            // The operator comes from the live session, not from queryParams.OperatorId.
            dbParameters.Add("@OperatorId", SessionManager.EID);
            dbParameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            dbParameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            dbParameters.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            dbParameters.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            dbParameters.Add("@StypeId", queryParams.Sid.AsEmptyIfNull());
            dbParameters.Add("@Kid", queryParams.Kid.AsEmptyIfNull());
            dbParameters.Add("@Flag", queryParams.Flag ?? 1);
            dbParameters.Add("@ifserialcheck", queryParams.ifserialcheck ?? -1);


            dataTable = new DataTable();
            // The using block disposes the context when the call returns or throws, and any
            // exception from the query reaches the caller unchanged.
            using (IDbContext context = base.DbContextFactory.Create())
            {
                dbParameters.Add("@ifwx", queryParams.ifwx ?? 0);
                dbParameters.Add("@StypeId", UserInfoSetting.SID);

       
                dataTable = CustomDapperExtensions.QueryDataTable(context, "Gp_StockCheckHzBill", dbParameters);

            }
            return dataTable;
           
        }

        /// <summary>  
        /// 合并datatable  
        /// </summary>  
        /// <param name="dataTable"></param>  
        /// <returns></returns>  
        public DataTable GetQueryTable(DataTable dataTable)
        {
            // Folds rows whose cargoid, usercode, fullname and cargofullname all match into the
            // first of them, in place, and keeps the first-seen row order. For example, rows
            // A(stockqty 3), B(5), A(2) become A(5), B(5). The pairwise scan costs quadratic time
            // in the row count.
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                for (int j = i + 1; j < dataTable.Rows.Count; j++)
                {

                    // Keys are compared as strings, so a DBNull key matches an empty-string key.
                    if (dataTable.Rows[i]["cargoid"].ToString() == dataTable.Rows[j]["cargoid"].ToString() &&
                        dataTable.Rows[i]["usercode"].ToString() == dataTable.Rows[j]["usercode"].ToString() &&
                        dataTable.Rows[i]["fullname"].ToString() == dataTable.Rows[j]["fullname"].ToString() &&
                        dataTable.Rows[i]["cargofullname"].ToString() == dataTable.Rows[j]["cargofullname"].ToString())
                    {

                        // Sums are taken as Int64, so the merged quantity columns hold whole
                        // numbers. A DBNull in any of these nine columns makes Convert.ToInt64
                        // throw InvalidCastException.
                        dataTable.Rows[i]["stockmqty"] = Convert.ToInt64(dataTable.Rows[i]["stockmqty"]) + Convert.ToInt64(dataTable.Rows[j]["stockmqty"]); ;
                        dataTable.Rows[i]["stockqty"] = Convert.ToInt64(dataTable.Rows[i]["stockqty"]) + Convert.ToInt64(dataTable.Rows[j]["stockqty"]);
                        dataTable.Rows[i]["stockfloatqty"] = Convert.ToInt64(dataTable.Rows[i]["stockfloatqty"]) + Convert.ToInt64(dataTable.Rows[j]["stockfloatqty"]);
                        dataTable.Rows[i]["mqty"] = Convert.ToInt64(dataTable.Rows[i]["mqty"]) + Convert.ToInt64(dataTable.Rows[j]["mqty"]);
                        dataTable.Rows[i]["qty"] = Convert.ToInt64(dataTable.Rows[i]["qty"]) + Convert.ToInt64(dataTable.Rows[j]["qty"]);
                        dataTable.Rows[i]["floatqty"] = Convert.ToInt64(dataTable.Rows[i]["floatqty"]) + Convert.ToInt64(dataTable.Rows[j]["floatqty"]);
                        dataTable.Rows[i]["countmqty"] = Convert.ToInt64(dataTable.Rows[i]["countmqty"]) + Convert.ToInt64(dataTable.Rows[j]["countmqty"]);
                        dataTable.Rows[i]["countqty"] = Convert.ToInt64(dataTable.Rows[i]["countqty"]) + Convert.ToInt64(dataTable.Rows[j]["countqty"]);
                        dataTable.Rows[i]["countnqty"] = Convert.ToInt64(dataTable.Rows[i]["countnqty"]) + Convert.ToInt64(dataTable.Rows[j]["countnqty"]);
                        dataTable.Rows.Remove(dataTable.Rows[j]);
                        // Removing row j shifts every later row down by one, so j is stepped back
                        // to re-examine the row that moved into that slot. Without this, every
                        // second consecutive duplicate would be skipped.
                        j--;

                    }
                }
            }
            return dataTable;
        }




        /// <summary>
        /// Copies the page's filter values onto this instance's queryParams, so the next Query call
        /// sends them.
        /// </summary>
        public override void SetQueryParams(StockCheckHzPageParam argument)
        {
            queryParams.Kid = argument.Kid;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.BillType = argument.BillType;
            queryParams.Flag = argument.Flag;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
            queryParams.ifwx = argument.ifwx;
            queryParams.ifserialcheck = argument.ifserialcheck;
        }

        /// <summary> 
        /// 去掉datatable同类型的商品
        /// </summary> 
        /// <param name="dataTable"></param> 
        /// <returns></returns>  
        private DataTable GetResultTable(DataTable dataTable)
        {
            // Clone copies the columns and constraints but no rows, giving an empty table with the
            // same schema.
            DataTable resultTable = dataTable.Clone();
            foreach (DataRow objRow in dataTable.Rows)
            {
                bool exit = true;
                int index = -1;
                foreach (DataRow targRow in resultTable.Rows)
                {
                    // Reset on every pass, so index stays set only when the loop ends through the
                    // break on a match.
                    index = -1;
                    // With serial relation on, rows merge only when typeid, cargoid, ItemID and
                    // GoodsNumber all match; otherwise typeid alone decides.
                    if (UserConfigSetting.serialRelation)
                    {
                        #region 按串号
                        if (objRow["typeid"].ToString() == targRow["typeid"].ToString()
                            && objRow["cargoid"].ToString() == targRow["cargoid"].ToString()
                            && objRow["ItemID"].ToString() == targRow["ItemID"].ToString()
                            && objRow["GoodsNumber"].ToString() == targRow["GoodsNumber"].ToString())
                        {
                            index = resultTable.Rows.IndexOf(targRow);
                            break;
                        }
                        #endregion
                    }
                    else
                    {
                        #region 按普通模式
                        if (objRow["typeid"].ToString() == targRow["typeid"].ToString())
                        {
                            index = resultTable.Rows.IndexOf(targRow);
                            break;
                        }
                        #endregion
                    }


                }
                if (exit && index != -1)
                {
                    // A match folds this source row into the earlier result row, so the result
                    // keeps one row per key in first-seen order.
                    MergeTableRow(objRow, resultTable.Rows[index]);
                }
                else
                {
                    // Only the values are copied via ItemArray, because a DataRow that already
                    // belongs to the source table cannot be added to a second table.
                    resultTable.Rows.Add(objRow.ItemArray);
                }
            }
            return resultTable;
        }
        /// <summary> 
        /// 合并相等RowItem
        /// </summary> 
        /// <param name="objRow"></param> 
        /// <param name="targRow"></param> 
        private void MergeTableRow(DataRow objRow, DataRow targRow)
        {
            // In both branches, only the check quantities are summed. The target's qty, nQty,
            // checkNqty and CostPrice keep their first-row values, and the derived columns are
            // recomputed from them.
            if (UserConfigSetting.serialRelation)
            {
                //解决有合并的行时查询出来剔除已选的串号         
                string objserials = objRow["Serial"].ToString();
                string targserials = targRow["Serial"].ToString();
                targRow["Serial"] = MergSerial(objserials, targserials);
                string objcheckserials = objRow["StockCheckSerial"].ToString();
                string targcheckserials = targRow["StockCheckSerial"].ToString();
                targRow["StockCheckSerial"] = MergSerial(objcheckserials, targcheckserials);

                // Values are reparsed from their string form, so DBNull (empty string) makes
                // decimal.Parse throw FormatException. Mixed-case names such as CheckQty resolve
                // to the same column, because DataTable name lookup ignores case when only one
                // column matches.
                targRow["checkqty"] = decimal.Parse(targRow["checkqty"].ToString()) + decimal.Parse(objRow["checkqty"].ToString());
                targRow["checkmqty"] = decimal.Parse(targRow["checkmqty"].ToString()) + decimal.Parse(objRow["checkmqty"].ToString());
                targRow["countmqty"] = decimal.Parse(targRow["qty"].ToString()) - decimal.Parse(targRow["CheckQty"].ToString());
                // QtyMoney has to be written before CountMoney, which reads it. For example, qty
                // 10, CostPrice 2 and merged checkqty 9 give QtyMoney 20, CountMoney 9*2-20 = -2
                // and CountQty -1.
                targRow["QtyMoney"] = decimal.Parse(targRow["qty"].ToString()) * decimal.Parse(targRow["CostPrice"].ToString());
                targRow["CountMoney"] = decimal.Parse(targRow["checkqty"].ToString()) * decimal.Parse(targRow["CostPrice"].ToString()) - decimal.Parse(targRow["QtyMoney"].ToString());
                targRow["CountQty"] = decimal.Parse(targRow["checkqty"].ToString()) - decimal.Parse(targRow["qty"].ToString());
                targRow["CountnQty"] = decimal.Parse(targRow["checkNqty"].ToString()) - decimal.Parse(targRow["nQty"].ToString());
            }
            else
            {
                // A row merged by typeid alone can span several items and locations, so these
                // identity columns are blanked to zero or empty.
                targRow["ItemID"] = 0;
                targRow["itemname"] = "";
                targRow["cargoid"] = 0;
                targRow["GoodsNumber"] = 0;

                targRow["checkqty"] = decimal.Parse(targRow["checkqty"].ToString()) + decimal.Parse(objRow["checkqty"].ToString());
                targRow["checkmqty"] = decimal.Parse(targRow["checkmqty"].ToString()) + decimal.Parse(objRow["checkmqty"].ToString());
                targRow["countmqty"] = decimal.Parse(targRow["qty"].ToString()) - decimal.Parse(targRow["CheckQty"].ToString());
                targRow["QtyMoney"] = decimal.Parse(targRow["qty"].ToString()) * decimal.Parse(targRow["CostPrice"].ToString());
                targRow["CountMoney"] = decimal.Parse(targRow["checkqty"].ToString()) * decimal.Parse(targRow["CostPrice"].ToString()) - decimal.Parse(targRow["QtyMoney"].ToString());
                targRow["CountQty"] = decimal.Parse(targRow["checkqty"].ToString()) - decimal.Parse(targRow["qty"].ToString());

                targRow["CountnQty"] = decimal.Parse(targRow["checkNqty"].ToString()) - decimal.Parse(targRow["nQty"].ToString());
            }
        }
        /// <summary>
        /// 辅助串号
        /// </summary>
        /// <param name="objserials"></param>
        /// <param name="targserials"></param>
        /// <returns></returns>
        private string MergSerial(string objserials, string targserials)
        {
            // Both lists are split on the character 'я'. Each incoming serial not already present
            // in the target list is appended with that separator, and the untrimmed target string
            // is returned with the additions. For example, "a" and "b" give "bяa".
            string[] objSerial = objserials.Trim().Split('я');
            string[] targSerial = targserials.Trim().Split('я');

            foreach (string item in objSerial)
            {
                string queryName = "";
                try
                {
                    // First throws InvalidOperationException when nothing matches; the empty catch
                    // turns that into queryName staying empty, which marks the serial as missing.
                    queryName = targSerial.First(p => p == item);
                }
                catch { }
                if (string.IsNullOrEmpty(queryName))
                {
                    //没有找到

                    targserials += "я" + item;
                }
            }

            return targserials;
        }

        //// 设置 合计 行

        public override void AddSummaryItems(SummaryItemCollection items)
        {
           
            // Registers the lowercase column names that the summary row totals; every name must
            // match a column in the queried table.
            items.Add("qty");//账面数量
            items.Add("mqty");//账面锁库
            items.Add("floatqty");//账面浮动
            items.Add("stockmqty");//实存锁库
            items.Add("stockqty");//实存数量
            items.Add("stockfloatqty");//实存浮动

            items.Add("overmqty");//盘盈锁库
            items.Add("overqty");//盘盈数量
            items.Add("overnqty");//盘盈辅助数量

            items.Add("losemqty");//盘亏锁库
            items.Add("loseqty");//盘亏数量
            items.Add("losenqty");//盘亏辅助数量

            items.Add("countmqty");//盘亏合计锁库
            items.Add("countqty");
            items.Add("countnqty");
            items.Add("qtymoney");
            items.Add("countmoney");


        }
    }
}
