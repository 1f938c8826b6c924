/*
 * Maps ADO.NET DataTable rows and hash objects onto typed objects by matching public property
 * names to column names or keys, and rewrites numeric properties in configured digit formats.
 * DataTableConvertBillEntityList splits a flat table into bills, using a non-empty BillCode to
 * mark where each bill starts. It hands each group of rows to DataTableConvertBillEntity, which
 * fills the header properties from the group's first row and turns every row of the group into a
 * detail object through DataRowConvertEntity. The EntityExtensions methods each read one property
 * as a decimal, format it by digit type and write it back.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace TelriDor.Web.CommonModules.EntityHelper
{
    public static class DataAssembly
    {
        /// <summary>
        /// datatable组装为实体
        /// </summary>
        /// <typeparam name="T">实体类</typeparam>
        /// <param name="dt">数据源</param>
        /// <returns></returns>
        public static List<T> DataTableConvertBillEntityList<T, U>(DataTable dt, List<string> detailNames) where T : new() where U : new()
        {
            // A null or empty table gives null, not an empty list, so callers must check for null.
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            int i = 0;
            List<T> list = new List<T>();
            // tempDt is an empty copy of dt's schema that gathers the rows of the bill being
            // built.
            DataTable tempDt = dt.Clone();
            foreach (var item in dt.Rows)
            {
                // A row with a non-empty BillCode starts a new bill, so the rows already gathered
                // form the previous bill. For BillCode values "A1", "", "", "B2", "" this yields
                // one bill of three rows and one of two. Rows before the first non-empty BillCode
                // join the first group.
                if ((item as DataRow)["BillCode"].ToString() != "" && tempDt.Rows.Count > 0)
                {
                    list.Add(DataTableConvertBillEntity<T, U>(tempDt, detailNames));
                    tempDt = dt.Clone();
                }
                if (tempDt == null)
                {
                    tempDt = dt.Clone();
                }
                var row = tempDt.NewRow();
                // The values are copied through ItemArray because a DataRow can belong to only one
                // table.
                row.ItemArray = (item as DataRow).ItemArray;
                tempDt.Rows.Add(row);
                // No later BillCode flushes the last group, so it is converted when the final row
                // is reached.
                if (i + 1 == dt.Rows.Count)
                {
                    list.Add(DataTableConvertBillEntity<T, U>(tempDt, detailNames));
                }
                i++;
            }

            return list;
        }
        /// <summary>
        /// 将表结构转为原单据实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="dt"></param>
        /// <param name="detailNames"></param>
        /// <returns></returns>
        public static T DataTableConvertBillEntity<T, U>(DataTable dt, List<string> detailNames) where T : new() where U : new()
        {

            if (dt == null || dt.Rows.Count == 0)
            {
                // For a class type T, default(T) is null.
                return default(T);
            }
            T entity = new T();
            List<U> Details = new List<U>();
            List<U> OtherDetails = null;
            // An InOrOut column turns on a second detail list for outbound rows.
            if (dt.Columns.Contains("InOrOut"))
            {
                OtherDetails = new List<U>();
            }
            PropertyInfo DetailInfo = null;
            PropertyInfo OtherDetailInfo = null;
            PropertyInfo[] propertys = entity.GetType().GetProperties();
            //变量所有列
            int i = 0;
            foreach (var item in dt.Rows)
            {
                DataRow dr = item as DataRow;
                //读取主体表的时候
                if (i == 0)
                {
                    //遍历所有实体属性
                    foreach (PropertyInfo pi in propertys)
                    {
                        //类型为主体类型的时候
                        if (pi != null && !detailNames.Contains(pi.Name) && dr.Table.Columns.Contains(pi.Name) && dr[pi.Name].ToString() != "")
                        {
                            pi.SetValue(entity, dr[pi.Name].ChangeType(pi.PropertyType), null);
                        }
                        else if (pi.Name == detailNames.First())
                        {
                            DetailInfo = pi;
                        }
                        else if (detailNames.Count > 1 && pi.Name == detailNames.Last())
                        {
                            OtherDetailInfo = pi;
                        }

                    }
                }
                //读取子表
                var detailEntity = DataRowConvertEntity<U>(dr);
                // Rows marked "出库" go to the outbound list. Every other row goes to Details,
                // including the first row that also supplied the header.
                if (OtherDetails != null && dr["InOrOut"].ToString() == "出库")
                {
                    OtherDetails.Add(detailEntity);
                }
                else
                {
                    Details.Add(detailEntity);
                }
                i++;


            }
            if (OtherDetails != null)
            {
                // This needs detailNames to hold a second name that matches a property of T
                // whenever the table has an InOrOut column.
                OtherDetailInfo.SetValue(entity, OtherDetails.ChangeType(OtherDetailInfo.PropertyType), null);
            }
            // The list is converted to the declared type of the detail property before it is
            // assigned.
            DetailInfo.SetValue(entity, Details.ChangeType(DetailInfo.PropertyType), null);
            return entity;
        }
        /// <summary>
        /// Each public property with a same-named column and a non-DBNull value is converted with
        /// ChangeType. Every other property keeps its default.
        /// </summary>
        public static T DataRowConvertEntity<T>(this DataRow dr) where T : new()
        {
            if (dr == null)
            {
                return default(T);
            }
            T entity = new T();
            foreach (PropertyInfo info in entity.GetType().GetProperties())
            {
                if (info != null && dr.Table.Columns.Contains(info.Name) && !(dr[info.Name] is DBNull))
                {
                    info.SetValue(entity, dr[info.Name].ChangeType(info.PropertyType), null);
                }
            }
            return entity;
        }
        /// <summary>
        /// By default the key looked up is the lower-cased property name; for example, BillCode is
        /// read from "billcode". With ignoreCapital false the exact property name is used. Null and
        /// DBNull values are skipped.
        /// </summary>
        public static T HashObjectConvertEntity<T>(this IHashObject dr, bool ignoreCapital=true) where T : new()
        {
            if (dr == null)
            {
                return default(T);
            }
            T entity = new T();
            foreach (PropertyInfo info in entity.GetType().GetProperties())
            {
                var name = info.Name.ToLower();
                if (!ignoreCapital)
                {
                    name= info.Name ;
                }
                if (info != null && dr.ContainsKey(name) && dr[name] != null && !(dr[name] is DBNull))
                {
                    info.SetValue(entity, dr[name].ChangeType(info.PropertyType), null);
                }
            }
            return entity;
        }
        /// <summary>
        /// datatable转为list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<T> DataTableConvertEntityList<T>(this DataTable dt) where T : new()
        {
            // As with the bill list, an empty table gives null instead of an empty list.
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            List<T> list = new List<T>();
            //遍历每行数据，转为列表
            foreach (var item in dt.Rows)
            {
                T entity = DataRowConvertEntity<T>(item as DataRow);
                list.Add(entity);
            }
            return list;
        }

        public static T ConvertObject<T>(object asObject) where T : new()
        {

            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            string str = jsonSerializer.Serialize(asObject);
            // The object is serialized to JSON and read back as T, so members are matched by name
            // between two shapes that may differ.
            return jsonSerializer.Deserialize<T>(str);
        }
    }

    public static class EntityExtensions
    {
        /// <summary>
        /// 将数据库值转换设置为有效的单价单位
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="propertyName"></param>

        public static void FormatPrice<T>(this T entity, string propertyName)
        {
            // A null property value is treated as 0, so an empty price becomes a formatted zero.
            entity.SetPropertyValue(propertyName, TelriDor.Web.Config.DigitConfigSetting.FormattingData(entity.GetDecimalValue(propertyName) ?? 0, DigitType.Price));
        }
        /// <summary>
        /// 将数据库值转换设置为有效的金额单位
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="propertyName"></param>

        public static void FormatTotal<T>(this T entity, string propertyName)
        {
            // Works the same as FormatPrice but uses the Total digit setting.
            entity.SetPropertyValue(propertyName, TelriDor.Web.Config.DigitConfigSetting.FormattingData(entity.GetDecimalValue(propertyName) ?? 0, DigitType.Total));
        }

        /// <summary>
        /// 将数据库值转换设置为有效的数量位
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="propertyName"></param>

        public static void FormatQty<T>(this T entity, string propertyName)
        {
            // Works the same as FormatPrice but uses the Qty digit setting.
            entity.SetPropertyValue(propertyName, TelriDor.Web.Config.DigitConfigSetting.FormattingData(entity.GetDecimalValue(propertyName) ?? 0, DigitType.Qty));
        }


    }
}
