/*
 * Extension helpers for DataTable. SelectTop copies the first N rows along with the schema.
 * CopyColumns builds a new table holding only the named columns, with their original types.
 * DataTableToList creates one object per row and fills the public properties whose names match a
 * column.
 */
using System.Collections.Generic;
using System.Data;

namespace System;

public static class DataTableExtension
{
    #region DataTable select top
    /// <summary>
    /// datatable subtable
    /// </summary>
    /// <param name="dt">DataTable</param>
    /// <param name="topItem">top count</param>
    /// <returns></returns>
    public static DataTable SelectTop(this DataTable dt, int topItem)
    {
        // A topItem at or above the row count returns a full copy. A negative topItem skips the
        // loop and returns an empty table with the same schema.
        if (dt.Rows.Count <= topItem)
        {
            return dt.Copy();
        }

        // Clone copies the schema without rows. ImportRow then copies each row's values and row
        // state.
        DataTable childTable = dt.Clone();
        for (int i = 0; i < topItem; i++)
        {
            childTable.ImportRow(dt.Rows[i]);
        }

        return childTable;
    }
    #endregion

    #region 复制指定列到新的表格中，列名和列类型一致
    /// <summary>
    /// 把原始表中复制中几列构建新的表
    /// </summary>
    /// <param name="sourceTable"></param>
    /// <param name="columnNames"></param>
    /// <returns></returns>
    public static DataTable CopyColumns(this DataTable sourceTable, string[] columnNames)
    {
        DataTable newTable = new DataTable();

        foreach (var columnName in columnNames)
        {
            // An absent name makes Columns[columnName] return null, so the DataType access throws.
            // A repeated name makes Add throw.
            newTable.Columns.Add(columnName, sourceTable.Columns[columnName].DataType);
        }

        foreach (DataRow row in sourceTable.Rows)
        {
            var newRow = newTable.NewRow();

            foreach (var columnName in columnNames)
            {
                newRow[columnName] = row[columnName];
            }
            newTable.Rows.Add(newRow);
        }

        return newTable;
    }
    #endregion

    public static List<TResult> DataTableToList<TResult>(this DataTable dt) where TResult : class, new()
    {
        //创建一个属性的列表
        List<System.Reflection.PropertyInfo> prlist = new List<System.Reflection.PropertyInfo>();
        //获取TResult的类型实例  反射的入口
        Type t = typeof(TResult);
        //获得TResult 的所有的Public 属性 并找出TResult属性和DataTable的列名称相同的属性(PropertyInfo) 并加入到属性列表
        Array.ForEach<System.Reflection.PropertyInfo>(t.GetProperties(), p => { if (dt.Columns.IndexOf(p.Name) != -1) prlist.Add(p); });
        //创建返回的集合

        List<TResult> oblist = new List<TResult>();

        // Cells holding DBNull leave the property at its default. SetValue throws when a column's
        // value type cannot be assigned to the property, for example an int column to a string
        // property.
        foreach (DataRow row in dt.Rows)
        {
            //创建TResult的实例
            TResult ob = new TResult();
            //找到对应的数据  并赋值
            prlist.ForEach(p => { if (row[p.Name] != DBNull.Value) p.SetValue(ob, row[p.Name], null); });
            //放入到返回的集合中.
            oblist.Add(ob);
        }
        return oblist;
    }

}
