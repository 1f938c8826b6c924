/*
 * Turns a list of HashObject records into a DataTable. Each key of the first record becomes a
 * string column, each record becomes one row, and cells are filled by enumeration position.
 */
using TelriDor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Common.Excel
{
    public static class ExtensionMethods
    {
        public static DataTable ToDataTable(this IList<HashObject> data)
        {
            DataTable dt = new DataTable();
            if (data.Count == 0)
            {
                // Empty input gives a table with no columns.
                return dt;
            }
            HashObject hoTemp = data[0];
            //添加列
            foreach (var item in hoTemp)
            {
                dt.Columns.Add(item.Key, Type.GetType("System.String"));
            }
            object[] objArr = new object[hoTemp.Count];
            foreach (var item in data)
            {
                int i = 0;
                foreach (var item1 in item)
                {
                    // Values are placed by position, so every record should list the same keys in
                    // the same order as the first record. The array is reused, and Rows.Add copies
                    // its values into each new row.
                    objArr[i++] = item1.Value;
                }
                dt.Rows.Add(objArr);
            }
            return dt;
        }
    }
}
