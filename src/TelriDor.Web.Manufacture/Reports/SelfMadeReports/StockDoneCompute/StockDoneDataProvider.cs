/*
 * Runs the stock-completeness calculation. The product rows in the query parameters are copied
 * into an in-memory DataTable, and that table goes to the stored procedure WEB_StockDoneCompute
 * together with the filter lists, text conditions, BOM level and operator id. The procedure's
 * result table is returned as the report data. A fixed set of quantity columns gets totals.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing.Entity;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockDoneCompute
{
    [Serializable]
    public class StockDoneDataProvider : ReportMemoryDataSource<StockDoneComputeParam>
    {
        /// <summary>
        /// The connection-string getter and the parameters go to the base class, and Query reads
        /// them through this.queryParams.
        /// </summary>
        public StockDoneDataProvider(StockDoneComputeParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }

        public override string reportName()
        {
            string returnValue = "库存配套计算";
            return returnValue;
        }

        public override void SetQueryParams(StockDoneComputeParam queryParams)
        {
            this.queryParams = queryParams;
        }

        /// <summary>
        /// 生成统计列
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            //封装统计列方法。
            items.Add("qty");
            // All six quantity columns get totals. Here the base overload with true, false and the
            // custom-text-sum setting runs before the plain overload, which is the reverse of the
            // order in the fee provider.
            items.Add("accountqty");
            items.Add("workshopqty");
            items.Add("subcontractqty");
            items.Add("totalqty");
            items.Add("doneqty");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
            base.AddSummaryItems(items);
        }

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters dbParams = new SqlDbParameters();

            #region 定义内存表参数

            // Each pair gives a column name and type. Together, in this order, they define the
            // table passed as @StockDoneProductResult, and every name here is also written by the
            // row-filling loop below.
            var tableParameters = new object[][] {
                new object[] { "RowIndex",       typeof(System.Int32) },
                new object[] { "Selected",       typeof(System.Boolean) },
                new object[] { "PID",            typeof(System.Int32) },
                new object[] { "ProductFullName",typeof(System.String) },
                new object[] { "ProductUserCode",typeof(System.String) },
                new object[] { "BomID",          typeof(System.Int32) },
                new object[] { "ItemID",         typeof(System.Int32) },
                new object[] { "Qty",            typeof(System.Decimal) },
                new object[] { "TotalQty",       typeof(System.Decimal) },
                new object[] { "AccountQty",     typeof(System.Decimal) },
                new object[] { "WorkShopQty",    typeof(System.Decimal) },
                new object[] { "SubcontractQty", typeof(System.Decimal) },
                new object[] { "DoneQty",        typeof(System.Decimal) }
            };

            // The columns are added in the order of the pairs above, so the first entry, RowIndex,
            // becomes column 0.
            System.Data.DataTable stockDoneTable = new System.Data.DataTable();
            foreach (object[] c in tableParameters)
            {
                string name = (string)c[0];
                Type type = (Type)c[1];
                stockDoneTable.Columns.Add(name, type);
            }

            List<StockDoneProduct> products = new List<StockDoneProduct>();
            products = this.queryParams.StockDoneProduct;

            // When the product list is null, the table still has all its columns but no rows, and
            // it is sent to the procedure in that empty form.
            if (products != null)
            {
                for (int i = 0; i < products.Count; i++)
                {
                    System.Data.DataRow row = stockDoneTable.NewRow();
                    // RowIndex is the product's position in the list, counted from 0. For example,
                    // the third product gets 2, which lets result rows be matched back to list
                    // entries.
                    row["RowIndex"] = i;
                    // Every other field is copied as it is from the product, and the quantities go
                    // into the decimal columns declared above.
                    row["Selected"] = products[i].Selected;
                    row["PID"] = products[i].PID;
                    row["ProductFullName"] = products[i].ProductFullName;
                    row["ProductUserCode"] = products[i].ProductUserCode;
                    row["BomID"] = products[i].BomID;
                    row["ItemID"] = products[i].ItemID;
                    row["Qty"] = products[i].Qty;
                    row["TotalQty"] = products[i].TotalQty;
                    row["AccountQty"] = products[i].AccountQty;
                    row["WorkShopQty"] = products[i].WorkShopQty;
                    row["SubcontractQty"] = products[i].SubcontractQty;
                    row["DoneQty"] = products[i].DoneQty;
                    stockDoneTable.Rows.Add(row);
                }
            }
            #endregion

            // A null id list is turned into an empty value, so the procedure never gets null for
            // the four filter lists.
            dbParams.Add("@PIDS", this.queryParams.PIDS.AsEmptyIfNull());
            dbParams.Add("@PtypeIDS", this.queryParams.PtypeIDS.AsEmptyIfNull());
            dbParams.Add("@BrandIDS", this.queryParams.BrandIDS.AsEmptyIfNull());
            dbParams.Add("@StockTypeIDS", this.queryParams.StockTypeIDS.AsEmptyIfNull());
            // A null or empty Comment, Explain or DiyConditon is sent as "", so the procedure sees
            // a single form for "no condition".
            dbParams.Add("@Comment", this.queryParams.Comment.IsNullOrEmpty() ? "" : this.queryParams.Comment);
            dbParams.Add("@Explain", this.queryParams.Explain.IsNullOrEmpty() ? "" : this.queryParams.Explain);
            // BomLevel, ShowData and RetunBomIDS are passed as they are, with no null handling.
            dbParams.Add("@BomLevel", this.queryParams.BomLevel);
            dbParams.Add("@DiyConditon", this.queryParams.DiyConditon.IsNullOrEmpty() ? "" : this.queryParams.DiyConditon);
            // The operator id comes from the session rather than from the client's parameters.
            dbParams.Add("@OperatorID", SessionManager.EID);
            dbParams.Add("@ShowData", this.queryParams.ShowData);
            dbParams.Add("@ReturnBomIDS", this.queryParams.RetunBomIDS);
            // The DataTable built above goes in as one parameter, which carries all the product
            // rows in a single call.
            dbParams.Add("@StockDoneProductResult", stockDoneTable);

            using (var dbConext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The result table is complete before the using block disposes the context.
                return dbConext.QueryDataTable("WEB_StockDoneCompute", dbParams, commandType: CommandType.StoredProcedure);
            }
        }
    }
}
