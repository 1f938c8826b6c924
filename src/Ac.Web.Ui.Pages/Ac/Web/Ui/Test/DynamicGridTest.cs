/*
 * Test page whose CreateTable returns a DataTable with columns Name (string), Age (int) and Time
 * (DateTime). The table holds two rows whose cells are all DBNull, followed by two filled rows.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Test
{
    /// <summary>
    /// 动态表格页面测试
    /// </summary>
    public class DynamicGridTest : Page
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 创建动态表格Table的数据源
        /// </summary>
        /// <returns></returns>
        public DataTable CreateTable( )
        {
            var t = new DataTable();
            t.Columns.Add("Name", typeof(string));

            var ageCol = new DataColumn("Age", typeof(int));
            var timeCol = new DataColumn("Time", typeof(DateTime));
            t.Columns.Add(ageCol);
            t.Columns.Add(timeCol);
            // Both this row and the parameterless Rows.Add() below produce rows whose cells are
            // all DBNull.
            var r = t.NewRow();
            t.Rows.Add(r);
            t.Rows.Add();

            var r2 = t.NewRow();
            r2[0] = "张三";
            r2[1] = 23;
            r2["Time"] = DateTime.Now;
            t.Rows.Add(r2);
            // The values map to columns by position: Name, Age, Time.
            t.Rows.Add("李四", 25, DateTime.Now);
            return t;
        }
    }
}
