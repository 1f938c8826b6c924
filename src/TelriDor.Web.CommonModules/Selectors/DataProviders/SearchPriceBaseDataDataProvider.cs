/*
 * Loads price base data for a selector by running Web_SearchPriceBaseData with the filters from
 * the page parameters, then reshapes the returned table in memory. The constructor passes the
 * session connection string and the parameters to MemoryDataProviderBase. SetQueryParams swaps in
 * a new parameter object, which the next Query call reads. After the database call, Query adds two
 * text columns and fills them from the packed stypedata value. It also rewrites three flag columns
 * from stored values into yes/no text for display.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.Repository;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 基础数据价格标记选择器
    /// </summary>
    [Serializable]
    public class SearchPriceBaseDataDataProvider : MemoryDataProviderBase<SearchPriceBaseDataPageParams>
    {
        public SearchPriceBaseDataDataProvider(SearchPriceBaseDataPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            DataTable dataTable = new DataTable();

            // Parameter names must match the ones Web_SearchPriceBaseData declares; values are
            // taken from queryParams with no null substitution.
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@priceusercode", queryParams.PriceFullName);
            sqlDbParameters.Add("@pricefullname", queryParams.PriceFullName);
            sqlDbParameters.Add("@cid", queryParams.Cid);
            sqlDbParameters.Add("@sid", queryParams.Sid);
            sqlDbParameters.Add("@state", queryParams.State);
            sqlDbParameters.Add("@explain", queryParams.Explain);
            sqlDbParameters.Add("@comment", queryParams.Comment);

            // The context is disposed once the table is read, so all later work runs on the
            // detached DataTable.
            using (IDbContext db = DbContextFactory.Create())
            {
                dataTable = db.QueryDataTable("Web_SearchPriceBaseData", sqlDbParameters);
            }

            // These columns are added after the query so every row has them; a row whose stypedata
            // does not split into at least two pieces leaves both unset.
            DataColumn sid = new DataColumn("sids");
            DataColumn stypenames = new DataColumn("stypenames");

            dataTable.Columns.Add(sid);
            dataTable.Columns.Add(stypenames);

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                if (dataTable.Rows[i]["stypedata"] != null && dataTable.Rows[i]["stypedata"] != DBNull.Value)
                {
                    // Splitting on '#' with empties dropped and then cutting the last character
                    // off each piece turns "A,B,#1,2,#" into "A,B," and "1,2,", giving stypenames
                    // "A,B" and sids "1,2". Because empty pieces are dropped, each piece has at
                    // least one character and Remove stays in range.
                    string[] stypedatas = dataTable.Rows[i]["stypedata"].ToString().Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                    if (stypedatas.Length > 1)
                    {
                        dataTable.Rows[i]["sids"] = stypedatas[1].Remove(stypedatas[1].Length - 1);
                        dataTable.Rows[i]["stypenames"] = stypedatas[0].Remove(stypedatas[0].Length - 1);
                    }
                }
                if (dataTable.Rows[i]["isfreeprice"] != null)
                {
                    // Only text exactly equal to "0" becomes 否 (no); any other text, including the
                    // empty text of a database null, becomes 是 (yes).
                    if (dataTable.Rows[i]["isfreeprice"].ToString() == "0")
                    {
                        dataTable.Rows[i]["isfreeprice"] = "否";
                    }
                    else
                    {
                        dataTable.Rows[i]["isfreeprice"] = "是";
                    }
                }
                // Same mapping as isfreeprice: "0" becomes 否, anything else 是.
                if (dataTable.Rows[i]["isunitprice"] != null)
                {
                    if (dataTable.Rows[i]["isunitprice"].ToString() == "0")
                    {
                        dataTable.Rows[i]["isunitprice"] = "否";
                    }
                    else
                    {
                        dataTable.Rows[i]["isunitprice"] = "是";
                    }
                }
                // Same mapping again: "0" becomes 否, anything else 是.
                if (dataTable.Rows[i]["isdiscount"] != null)
                {
                    if (dataTable.Rows[i]["isdiscount"].ToString() == "0")
                    {
                        dataTable.Rows[i]["isdiscount"] = "否";
                    }
                    else
                    {
                        dataTable.Rows[i]["isdiscount"] = "是";
                    }
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Stores the parameters for the next Query call; nothing is re-run here.
        /// </summary>
        public override void SetQueryParams(SearchPriceBaseDataPageParams queryParams)
        {
            this.queryParams = queryParams;
        }


    }
}
