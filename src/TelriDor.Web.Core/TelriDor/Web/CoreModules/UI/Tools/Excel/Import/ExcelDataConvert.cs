/*
 * Splits a flat sheet table, where a bill's header cells sit on its first row and its detail lines
 * follow, into one HashObject per bill. The MultiRowToSingleRow overloads walk the rows in order
 * and buffer them into a schema clone of the table. They flush the buffer through
 * DataTableConvertSingleRow whenever a row starts a new bill, and once more after the last row.
 * The ByNewRule variant decides with IsBillDetail instead of fixed key columns, and
 * MultyRowToSingleRowByThree builds a header, detail and sub-detail tree with IsSameFromRow. Only
 * consecutive rows are grouped.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using TelriDor.Web.Core;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    public partial class ExcelDataConvert
    {
        /// <summary>
        /// The key of a row's error message, as the imports' checks write it.
        /// </summary>
        public const string ErrMsgName = "ErrMsg";

        /// <summary>
        /// Groups rows for the two-detail import types. For PacketModel a row starts a new group
        /// when its ModelName cell is filled; for ProcedureFlowMode, when both UserCode and
        /// FullName are filled. For any other ExcelType no row splits, so the whole table becomes
        /// one group. Rows A(ModelName M1), b, c, D(ModelName M2), e give two groups: [A,b,c] and
        /// [D,e].
        /// </summary>
        public static List<IHashObject> MultiRowToSingleRow<U, V>(DataTable dt, string detailName1, string detailName2, ExcelType excelType)
               where U : new()
               where V : new()
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            int n = 0;
            List<IHashObject> obj = new List<IHashObject>();
            DataTable dtOther = dt.Clone();

            foreach (DataRow dr in dt.Rows)
            {
                // DBNull cells print as empty text, so they count as unfilled, and a missing key
                // column throws. A key row met while the buffer is empty, as on the first row,
                // simply starts the buffer.
                if (excelType == ExcelType.PacketModel)
                {
                    if (!string.IsNullOrEmpty(dr["ModelName"].ToString()))
                    {
                        if (dtOther.Rows.Count > 0)
                        {
                            obj.Add(DataTableConvertSingleRow<U, V>(dtOther, detailName1, detailName2));
                            dtOther = dt.Clone();
                        }
                    }
                }
                else if (excelType == ExcelType.ProcedureFlowMode)
                {
                    if (!string.IsNullOrEmpty(dr["UserCode"].ToString()) && !string.IsNullOrEmpty(dr["FullName"].ToString()))
                    {
                        if (dtOther.Rows.Count > 0)
                        {
                            obj.Add(DataTableConvertSingleRow<U, V>(dtOther, detailName1, detailName2));
                            dtOther = dt.Clone();
                        }
                    }
                }

                if (dtOther == null)
                {
                    dtOther = dt.Clone();
                }
                var row = dtOther.NewRow();
                row.ItemArray = dr.ItemArray;
                dtOther.Rows.Add(row);

                // The final flush runs after the last row is buffered, so the last group is kept.
                // The result has one entry per group, and is null for a null or empty table.
                if (n + 1 == dt.Rows.Count)
                {
                    obj.Add(DataTableConvertSingleRow<U, V>(dtOther, detailName1, detailName2));
                }

                n++;
            }

            return obj;
        }

        /// <summary>
        /// Single-detail form with per-type key columns, where one filled key cell is enough.
        /// IniStock splits on UserCode or KInCode, IniSubcontractMaterial on UserCode or BCode,
        /// IniWorkShop on UserCode or WCode, StandaradBom on BomCode, and every other type on
        /// UserCode or FullName. Blank detail rows are kept, since the flush calls
        /// DataTableConvertSingleRow without status.
        /// </summary>
        public static List<IHashObject> MultiRowToSingleRow<U>(DataTable dt, string detailName, ExcelType excelType) where U : new()
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            int n = 0;
            List<IHashObject> obj = new List<IHashObject>();
            DataTable dtOther = dt.Clone();

            foreach (DataRow dr in dt.Rows)
            {
                if (excelType == ExcelType.IniStock)
                {
                    if ((!string.IsNullOrEmpty(dr["UserCode"].ToString()) || !string.IsNullOrEmpty(dr["KInCode"].ToString())) && dtOther.Rows.Count > 0)
                    {
                        obj.Add(DataTableConvertSingleRow<U>(dtOther, detailName));
                        dtOther = dt.Clone();
                    }
                }

                else if (excelType == ExcelType.IniSubcontractMaterial)
                {
                    if ((!string.IsNullOrEmpty(dr["UserCode"].ToString()) || !string.IsNullOrEmpty(dr["BCode"].ToString())) && dtOther.Rows.Count > 0)
                    {
                        obj.Add(DataTableConvertSingleRow<U>(dtOther, detailName));
                        dtOther = dt.Clone();
                    }
                }

                else if (excelType == ExcelType.IniWorkShop)
                {
                    if ((!string.IsNullOrEmpty(dr["UserCode"].ToString()) || !string.IsNullOrEmpty(dr["WCode"].ToString())) && dtOther.Rows.Count > 0)
                    {
                        obj.Add(DataTableConvertSingleRow<U>(dtOther, detailName));
                        dtOther = dt.Clone();
                    }
                }
                else if (excelType == ExcelType.StandaradBom)
                {

                    if (!string.IsNullOrEmpty(dr["BomCode"].ToString()))
                    {
                        if (dtOther.Rows.Count > 0)
                        {
                            obj.Add(DataTableConvertSingleRow<U>(dtOther, detailName));
                            dtOther = dt.Clone();
                        }
                    }

                }
                else
                {
                    if (!string.IsNullOrEmpty(dr["UserCode"].ToString()) || !string.IsNullOrEmpty(dr["FullName"].ToString()))
                    {
                        if (dtOther.Rows.Count > 0)
                        {
                            obj.Add(DataTableConvertSingleRow<U>(dtOther, detailName));
                            dtOther = dt.Clone();
                        }
                    }
                }


                if (dtOther == null)
                {
                    dtOther = dt.Clone();
                }
                // ItemArray copies the cell values into a new row of the cloned schema; a row of
                // dt cannot be added to dtOther directly because it already belongs to dt.
                var row = dtOther.NewRow();
                row.ItemArray = dr.ItemArray;
                dtOther.Rows.Add(row);

                if (n + 1 == dt.Rows.Count)
                {
                    obj.Add(DataTableConvertSingleRow<U>(dtOther, detailName));
                }

                n++;
            }

            return obj;
        }

        /// <summary>
        /// Returns true when every property of T except the one named exp matches the same-named
        /// cell as text, with DBNull and null both printing as empty. Each such property must exist
        /// as a column, or the indexer throws. An int cell 5 against an int property 5 matches
        /// because both print "5"; dates match only if their default string forms agree.
        /// </summary>
        public static bool IsSameFromRow<T>(DataRow dataRow, T curObj, string exp = "")
        {
            PropertyInfo[] ps = (typeof(T)).GetProperties();
            int count = 0;
            foreach (PropertyInfo p in ps.Where(t => t.Name != exp))
            {
                //获取当前值
                object value = dataRow[p.Name];
                //获取比较值
                if (value != DBNull.Value)
                {
                    // The converted value is not kept; the call only makes a cell that cannot
                    // convert to the property type throw here.
                    Convert.ChangeType(value, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
                }
                object ovalue = p.GetValue(curObj);
                if (value != null || ovalue != null)
                {
                    string dVs = value != null ? Convert.ToString(value) : "";
                    string oVs = ovalue != null ? Convert.ToString(ovalue) : "";
                    if (!dVs.Equals(oVs))
                    {
                        count++;
                    }
                }
            }

            if (count <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds one HashObject per row through RowToHashObject, in table order; returns null for
        /// a null or empty table.
        /// </summary>
        public static List<IHashObject> DataTabelToList(DataTable dt)
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }

            List<IHashObject> obj = new List<IHashObject>();

            foreach (DataRow dr in dt.Rows)
            {
                obj.Add(RowToHashObject(dr));
            }

            return obj;
        }

        /// <summary>
        /// Builds a three-level tree from consecutive rows: a header T, its D details under
        /// detailName, and inside each D a List&lt;R&gt; held by the D property named rangeName,
        /// matched ignoring case. Rows (H1,D1,R1), (H1,D1,R2), (H1,D2,R3), (H2,D3,R4) give H1 with
        /// D1[R1,R2] and D2[R3], then H2 with D3[R4]. rangeName must match a property of D that can
        /// hold a List&lt;R&gt;.
        /// </summary>
        public static List<IHashObject> MultyRowToSingleRowByThree<T, D, R>(
            DataTable dt, string detailName, string rangeName)
            where T : new()
            where D : new()
            where R : new()
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            PropertyInfo[] pinfo1s = (typeof(D)).GetProperties();
            PropertyInfo[] pinfo2s = (typeof(R)).GetProperties();
            PropertyInfo rinfo = pinfo1s.FirstOrDefault(t => t.Name.Equals(rangeName, StringComparison.CurrentCultureIgnoreCase));
            List<IHashObject> result = new List<IHashObject>();

            List<D> dli = null;
            List<R> rli = null;
            T curObj = new T();
            D d =new D();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];

                // 初始化
                R r = DataRowConvertEntity<R>(row);
                // curObj starts as a default T, so the first row normally opens the first header.
                // Each header is added to result as soon as it opens, and later details reach it
                // through the shared dli list reference.
                if (!IsSameFromRow<T>(row, curObj, ""))
                {
                    curObj = DataRowConvertEntity<T>(row);
                    dli = new List<D>();
                    rli = new List<R>();
                    IHashObject header = ModelToHashTable<T>(curObj);
                    header.Add(detailName, dli);
                    result.Add(header);
                }

                // A new header always opens a new detail. Otherwise, a row whose D fields other
                // than the range list differ from the current detail opens one, and a matching row
                // only adds its R to that detail's list.
                if (dli.Count == 0 || !IsSameFromRow<D>(row, d, rinfo.Name))
                {
                    d = DataRowConvertEntity<D>(row);
                    rli = new List<R>() { r };
                    rinfo.SetValue(d, rli);
                    dli.Add(d);
                }
                else
                {
                    rli = (List<R>)rinfo.GetValue(d);
                    rli.Add(r);
                }
            }
            // Each header is added to the result when it starts, with its detail list attached.
            return result;
        }

        /// <summary>
        /// 转换成HashTable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <returns></returns>
        public static IHashObject ModelToHashTable<T>(T model)
        {
            IHashObject par = new HashObject();

            // Uses the declared type T rather than the runtime type, so properties found only on a
            // derived instance are left out; every public property is added, nulls included.
            PropertyInfo[] ps = (typeof(T)).GetProperties();
            foreach (PropertyInfo p in ps)
            {
                par.Add(p.Name, p.GetValue(model));
            }
            return par;
        }

        /// <summary>
        /// Groups rows by comparing each one with the first row of the current group through
        /// IsBillDetail, with T's properties as the header fields. Flushing passes status true, so
        /// rows whose U fields are all blank are dropped from the details, while header values
        /// still come from the group's first row.
        /// </summary>
        public static List<IHashObject> MultiRowToSingleRowByNewRule<T, U>(
            DataTable dt, string detailName, ExcelType excelType)
            where T : new()
            where U : new()
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            int n = 0;
            List<IHashObject> obj = new List<IHashObject>();
            DataTable dtOther = dt.Clone();
            PropertyInfo[] ps = (typeof(U)).GetProperties();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                if (dtOther.Rows.Count > 0)
                {
                    // A row that fills any header cell must match the group's first row on every T
                    // column, blank cells included, to stay in the group.
                    DataRow drLast = dtOther.Rows[0];
                    if (!IsBillDetail<T>(dr, drLast, excelType))
                    {
                        obj.Add(DataTableConvertSingleRow<U>(dtOther, detailName, true));
                        dtOther = dt.Clone();
                    }
                }

                if (dtOther == null)
                {
                    dtOther = dt.Clone();
                }
                var row = dtOther.NewRow();
                row.ItemArray = dr.ItemArray;
                dtOther.Rows.Add(row);

                if (n + 1 == dt.Rows.Count)
                {
                    obj.Add(DataTableConvertSingleRow<U>(dtOther, detailName, true));
                }

                n++;
            }

            return obj;
        }

        /// <summary>
        /// Returns true when row belongs to the bill opened by lastrow: either none of its T
        /// columns holds text, or all of them print the same as in lastrow. For StandaradBom,
        /// properties whose name ends in Ud once digits are removed, such as BillDIY_Ud12, are
        /// ignored in both checks. A name shorter than two characters after that removal makes
        /// Substring throw.
        /// </summary>
        private static bool IsBillDetail<T>(DataRow row, DataRow lastrow, ExcelType excelType) where T : new()
        {

            bool bl = true;
            T curObj = new T();
            var props = curObj.GetType().GetProperties();
            foreach (var p in props)
            {
                if (excelType == ExcelType.StandaradBom)
                {
                    string propp = System.Text.RegularExpressions.Regex.Replace(p.Name, @"\d", "");
                    if (propp.Substring(propp.Length - 2, 2) == "Ud")
                    {
                        continue;
                    }
                }

                if (row.Table.Columns.Contains(p.Name) && !string.IsNullOrEmpty(row[p.Name].ToString()))
                {
                    bl = false;
                    break;
                }
            }

            if (bl == false)
            {
                foreach (var p in props)
                {
                    if (excelType == ExcelType.StandaradBom)
                    {
                        string propp = System.Text.RegularExpressions.Regex.Replace(p.Name, @"\d", "");
                        if (propp.Substring(propp.Length - 2, 2) == "Ud")
                        {
                            continue;
                        }
                    }

                    // lastrow comes from a clone of the same schema, so any column found in row
                    // also exists there.
                    if (row.Table.Columns.Contains(p.Name) && row[p.Name].ToString() != lastrow[p.Name].ToString())
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
