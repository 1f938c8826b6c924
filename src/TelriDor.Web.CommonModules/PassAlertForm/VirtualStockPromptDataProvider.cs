/*
 * Turns a list of hash objects held in the page parameters into a DataTable for a virtual-stock
 * prompt, without any database call inside Query. The constructor hands the session connection
 * string getter and the parameters to MemoryDataProviderBase. SetQueryParams replaces the
 * parameters, and the next Query call rebuilds the table from them.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.PassAlertForm
{

    [Serializable]
    public class VirtualStockPromptDataProvider : MemoryDataProviderBase<VirtualStockPromptPageParam>
    {
        public VirtualStockPromptDataProvider(VirtualStockPromptPageParam queryParams) :
           base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            // Runs after the base constructor, so this value overrides whatever the base set.
            IsFirstSkipQuery = false;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {
            DataTable renturnTable = new DataTable();

            // Columns are added by name only, so each one is a string column. The names match the
            // keys read from every item below.
            renturnTable.Columns.Add("pid");
            renturnTable.Columns.Add("pusercode");
            renturnTable.Columns.Add("pfullname");
            renturnTable.Columns.Add("kid");
            renturnTable.Columns.Add("kusercode");
            renturnTable.Columns.Add("kfullname");
            renturnTable.Columns.Add("producedate");
            renturnTable.Columns.Add("validdate");
            renturnTable.Columns.Add("itemname");
            renturnTable.Columns.Add("goodsnumber");
            renturnTable.Columns.Add("cargofullname");
            renturnTable.Columns.Add("billqty");
            renturnTable.Columns.Add("vqty");

            // Each item becomes one row, in list order. An empty list gives a table with columns
            // and no rows, and a null list throws when foreach starts.
            foreach (IHashObject item in queryParams.VirtualStockTable)
            {
                DataRow row = renturnTable.NewRow();
                // The second argument of GetValue is 0 for ids, an empty string for text, and
                // decimal zero for the two quantities.
                row["pid"] = item.GetValue("pid", 0);
                row["pusercode"] = item.GetValue("pusercode", string.Empty);
                row["pfullname"] = item.GetValue("pfullname", string.Empty);
                row["kid"] = item.GetValue("kid", 0);
                row["kusercode"] = item.GetValue("kusercode", string.Empty);
                row["kfullname"] = item.GetValue("kfullname", string.Empty);
                row["producedate"] = item.GetValue("producedate", string.Empty);
                row["validdate"] = item.GetValue("validdate", string.Empty);
                row["itemname"] = item.GetValue("itemname", string.Empty);
                row["goodsnumber"] = item.GetValue("goodsnumber", string.Empty);
                row["cargofullname"] = item.GetValue("cargofullname", string.Empty);
                row["billqty"] = item.GetValue("billqty", decimal.Zero);
                row["vqty"] = item.GetValue("vqty", decimal.Zero);

                renturnTable.Rows.Add(row);
               
            }
            return renturnTable;
        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="argument">参数对象</param>
        public override void SetQueryParams(VirtualStockPromptPageParam argument)
        {
            // Only swaps the parameters; the table is rebuilt on the next Query call, not here.
            queryParams = argument;
        }
    }
}
