/*
 * Turns a DataTable read from an Excel sheet into IHashObject records, either one per row or one
 * per group of rows. The MultiRowToSingleRow overloads walk the rows, start a new group when a row
 * carries a key column for the given ExcelType, and hand each finished group to
 * DataTableConvertSingleRow. That method maps every row of the group to entities through
 * DataRowConvertEntity and stores them as a list under the detail name. It also copies the
 * remaining columns from the group's first row as header fields. Empty or null tables yield null
 * rather than an empty list.
 */
using TelriDor;
using TelriDor.Web.CoreModules.Application;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    /// <summary>
    /// excel 格式转换
    /// </summary>
    public class ExcelDataConvert
    {
        /// <summary>
        /// 两个明细 对象转换(期初库存特殊需求？？？)
        /// </summary>
        /// <typeparam name="U">实体对象</typeparam>
        /// <typeparam name="V">实体对象</typeparam>
        /// <param name="dt">excel数据流</param>
        /// <param name="detailName1">明细对象名称1</param>
        /// <param name="detailName2">明细对象名称2</param>
        /// <returns>集合对象</returns>
        public static List<IHashObject> MultiRowToSingleRow<U, V>(DataTable dt, string detailName1, string detailName2, ExcelType excelType) where U : new() where V : new()
        {
            // Callers get null, not an empty list, for a missing or empty sheet.
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            int i = 0;
            List<IHashObject> list = new List<IHashObject>();
            // Clone copies only the schema, so each group starts as an empty table with the same
            // columns as the sheet.
            DataTable tempTable = dt.Clone();
            foreach (DataRow row in dt.Rows)
            {
                // A non-empty ModelName opens a new group, and the rows gathered so far are
                // flushed first. The Rows.Count check keeps a key on the very first row from
                // flushing an empty group.
                if (excelType == ExcelType.PacketModel && !string.IsNullOrEmpty(row["ModelName"].ToString()) && (tempTable.Rows.Count > 0))
                {
                    list.Add(DataTableConvertSingleRow<U,V>(tempTable, detailName1, detailName2));
                    tempTable = dt.Clone();
                }
                if (tempTable == null)
                {
                    tempTable = dt.Clone();
                }
                DataRow tempRow = tempTable.NewRow();
                // A row of dt cannot be added to tempTable directly, so its values are copied into
                // a row created by the group table.
                tempRow.ItemArray = row.ItemArray;
                tempTable.Rows.Add(tempRow);
                // The last row closes whatever group is open, so every row lands in exactly one
                // group.
                if (i + 1 == dt.Rows.Count)
                {
                    list.Add(DataTableConvertSingleRow<U,V>(tempTable, detailName1, detailName2));
                }
                i++;
            }
            return list;
        }

        /// <summary>
        /// 多行转换为单行
        /// </summary>
        /// <typeparam name="U">实体对象</typeparam>
        /// <param name="dt">excel数据流</param>
        /// <param name="detailName">明细对象名称</param>
        /// <returns>集合对象</returns>
        public static List<IHashObject> MultiRowToSingleRow<U>(DataTable dt, string detailName, ExcelType excelType) where U : new()
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            int i = 0;
            List<IHashObject> list = new List<IHashObject>();
            DataTable tempTable = dt.Clone();
            foreach (DataRow row in dt.Rows)
            {
                // Each ExcelType has its own key columns. A row with UserCode or the type's second
                // key column starts a new record, and rows without them are further detail lines
                // of the current record. Every column named here must exist in dt, or the row
                // indexer throws.
                if (excelType == ExcelType.IniStock)
                {
                    if ((!string.IsNullOrEmpty(row["UserCode"].ToString()) || !string.IsNullOrEmpty(row["KInCode"].ToString())) && (tempTable.Rows.Count > 0))
                    {
                        list.Add(DataTableConvertSingleRow<U>(tempTable, detailName));
                        tempTable = dt.Clone();
                    }
                }
                else if (excelType == ExcelType.IniSubcontractMaterial)
                {
                    if ((!string.IsNullOrEmpty(row["UserCode"].ToString()) || !string.IsNullOrEmpty(row["BCode"].ToString())) && (tempTable.Rows.Count > 0))
                    {
                        list.Add(DataTableConvertSingleRow<U>(tempTable, detailName));
                        tempTable = dt.Clone();
                    }
                }
                else if (excelType == ExcelType.IniWorkShop)
                {
                    if ((!string.IsNullOrEmpty(row["UserCode"].ToString()) || !string.IsNullOrEmpty(row["WCode"].ToString())) && (tempTable.Rows.Count > 0))
                    {
                        list.Add(DataTableConvertSingleRow<U>(tempTable, detailName));
                        tempTable = dt.Clone();
                    }
                }
                else
                {
                    // Worked example: rows A (UserCode X), B (blank), C (UserCode Y) and D (blank)
                    // give groups [A,B] and [C,D]. At C the two gathered rows are flushed, and D,
                    // being last, flushes [C,D]. Blank rows before the first keyed row join the
                    // first group.
                    if (!string.IsNullOrEmpty(row["UserCode"].ToString()) || !string.IsNullOrEmpty(row["FullName"].ToString()))
                    {
                        if (tempTable.Rows.Count > 0)
                        {
                            list.Add(DataTableConvertSingleRow<U>(tempTable, detailName));
                            tempTable = dt.Clone();
                        }
                    }
                }
                if (tempTable == null)
                {
                    tempTable = dt.Clone();
                }
                DataRow tempRow = tempTable.NewRow();
                tempRow.ItemArray = row.ItemArray;
                tempTable.Rows.Add(tempRow);
                if (i + 1 == dt.Rows.Count)
                {
                    list.Add(DataTableConvertSingleRow<U>(tempTable, detailName));
                }
                i++;
            }
            return list;
        }

        /// <summary>
        /// 数据表转换为集合
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <returns></returns>
        public static List<IHashObject> DataTabelToList(DataTable dt)
        {
            // Unlike the grouping methods, this maps one row to one record with no entity
            // conversion.
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            List<IHashObject> lsit = new List<IHashObject>();
            foreach (DataRow row in dt.Rows)
            {
                lsit.Add(RowToHashObject(row));
            }
            return lsit;
        }

        public static IHashObject RowToHashObject(DataRow dr)
        {
            IHashObject row = new HashObject();
            for (int i = 0; i < dr.Table.Columns.Count; i++)
            {
                // Values are copied as they are, so empty cells stay DBNull and no type conversion
                // happens.
                row.Add(dr.Table.Columns[i].ColumnName, dr[dr.Table.Columns[i].ColumnName]);
            }
            return row;
        }

        /// <summary>
        /// 多个明细数据转单条
        /// </summary>
        /// <typeparam name="T1">实体对象</typeparam>
        /// <typeparam name="T2">实体对象</typeparam>
        /// <param name="dt">excel数据流</param>
        /// <param name="DetailName1">实体对象名称</param>
        /// <param name="DetailName2">实体对象名称</param>
        /// <returns>集合对象</returns>
        public static IHashObject DataTableConvertSingleRow<T1, T2>(DataTable dt, string DetailName1, string DetailName2) where T1 : new() where T2 : new()
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            IHashObject resultValue = new HashObject();
            List<T1> sourceList = new List<T1>();
            List<T2> excuteList = new List<T2>();

            int rowIndex = 0;
            foreach (DataRow dataRow in dt.Rows)
            {
                // Every row is mapped to both entity types, and each mapping ignores columns that
                // match none of its properties.
                T1 master = DataRowConvertEntity<T1>(dataRow);
                if (master != null)
                {
                    sourceList.Add(master);
                }
                T2 row = DataRowConvertEntity<T2>(dataRow);
                if (row != null)
                {
                    excuteList.Add(row);
                }
                rowIndex++;
            }

            // Both lists hold one entry per row of the group, in row order.
            resultValue.Add(DetailName1, sourceList);
            resultValue.Add(DetailName2, excuteList);

            //基本信息
            T1 fristMaster = Activator.CreateInstance<T1>();
            // Only T1 properties decide which columns are treated as detail fields, so a column
            // matching only a T2 property is still copied to the header.
            var masterProperties = fristMaster.GetType().GetProperties();
            // Header values come from the group's first row, and values in the same columns on
            // later rows are not read here.
            DataRow frist = dt.Rows[0];
            for (int r = 0; r < dt.Columns.Count; r++)
            {
                var property = masterProperties.Any(p => p.Name == dt.Columns[r].ColumnName);
                // RowId is copied even when T1 has such a property, so the record keeps the first
                // row's RowId beside the detail lists.
                if (!property || dt.Columns[r].ColumnName == "RowId")
                {
                    resultValue.Add(dt.Columns[r].ColumnName, frist[dt.Columns[r].ColumnName]);
                }
            }
            return resultValue;
        }

        /// <summary>
        /// 将数据表转换为动态对象
        /// </summary>
        /// <typeparam name="T">实体对象</typeparam>
        /// <param name="dt">数据表</param>
        /// <param name="DetailName">实体对象名称</param>
        /// <returns>动态对象</returns>
        public static IHashObject DataTableConvertSingleRow<T>(DataTable dt, string DetailName) where T : new()
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            IHashObject resultValue = new HashObject();

            List<T> sourceList = new List<T>();
            int rowIndex = 0;
            foreach (DataRow dataRow in dt.Rows)
            {
                T master = DataRowConvertEntity<T>(dataRow);
                if (master != null)
                {
                    sourceList.Add(master);
                }
                rowIndex++;
            }

            resultValue.Add(DetailName, sourceList);
            T fristMaster = Activator.CreateInstance<T>();
            var masterProperties = fristMaster.GetType().GetProperties();
            DataRow frist = dt.Rows[0];
            for (int r = 0; r < dt.Columns.Count; r++)
            {
                var property = masterProperties.Any(p => p.Name == dt.Columns[r].ColumnName);
                // Example: with columns UserCode, Qty and RowId and an entity having Qty and
                // RowId, the record gets UserCode and RowId from the first row plus the list,
                // while Qty appears only in the list.
                if (!property || dt.Columns[r].ColumnName == "RowId")
                {
                    resultValue.Add(dt.Columns[r].ColumnName, frist[dt.Columns[r].ColumnName]);
                }
            }
            //转换动态对象
            return resultValue;
        }

        /// <summary>
        /// 数据行转换为动态对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static T DataRowConvertEntity<T>(DataRow dr) where T : new()
        {
            if (dr == null)
            {
                return default(T);
            }
            T obj = Activator.CreateInstance<T>();
            // Properties are matched to columns by exact name, and properties without a column
            // keep the values set by the parameterless constructor.
            foreach (var parameter in obj.GetType().GetProperties())
            {
                try
                {
                    // DBNull cells are skipped, so an empty Excel cell leaves the property at its
                    // constructor value instead of failing the conversion.
                    if (parameter != null && dr.Table.Columns.Contains(parameter.Name) && !(dr[parameter.Name] is DBNull))
                    {
                        // A failure while converting or setting one property is swallowed by the
                        // catch below, leaving that property unset while the others are still
                        // filled.
                        parameter.SetValue(obj, dr[parameter.Name].ChangeType(parameter.PropertyType), null);
                    }
                }
                catch (System.Exception)
                {
                }
            }
            return obj;
        }
    }
}
