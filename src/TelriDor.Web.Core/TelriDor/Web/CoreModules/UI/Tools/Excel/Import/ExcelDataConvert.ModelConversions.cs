/*
 * Maps between ADO.NET rows, HashObject dictionaries and plain model objects by matching column,
 * key and property names through reflection. DataRowConvertEntity is the row-to-model step that
 * both DataTableConvertSingleRow overloads call for each row. Those overloads put the resulting
 * models in a list under a detail key and add the first row's remaining columns as header values.
 * The other methods copy properties between models or out of a HashObject, optionally rewriting
 * names on the way. Two comparers check models field by field over their value-type and string
 * properties.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using System.Data;
using System.Reflection;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    public partial class ExcelDataConvert
    {
        /// <summary>
        /// Copies every column of the row into a new HashObject keyed by column name; DBNull cells
        /// are stored as DBNull.Value rather than null.
        /// </summary>
        public static IHashObject RowToHashObject(DataRow dr)
        {
            IHashObject obj = new HashObject();
            for (int i = 0; i < dr.Table.Columns.Count; i++)
            {
                obj.Add(dr.Table.Columns[i].ColumnName, dr[dr.Table.Columns[i].ColumnName]);
            }

            return obj;
        }

        /// <summary>
        /// Collapses all rows of one bill into a single HashObject: each row becomes both a U and a
        /// V, kept in two lists under DetailName1 and DetailName2, and the header fields come from
        /// row 0. With columns UserCode, Qty and RowId, U having Qty and RowId, and three rows, the
        /// result holds two lists of three items plus UserCode and RowId taken from the first row.
        /// Returns null for a null or empty table.
        /// </summary>
        public static IHashObject DataTableConvertSingleRow<U, V>(DataTable dt, string DetailName1, string DetailName2)
            where U : new()
            where V : new()
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            IHashObject obj = new HashObject();
            List<U> list = new List<U>();
            List<V> listV = new List<V>();
            int n = 0;

            foreach (DataRow dr in dt.Rows)
            {
                U result = DataRowConvertEntity<U>(dr);
                list.Add(result);
                V resultV = DataRowConvertEntity<V>(dr);
                listV.Add(resultV);
                n++;
            }

            obj.Add(DetailName1, list);
            obj.Add(DetailName2, listV);

            U cur = new U();
            PropertyInfo[] infos = cur.GetType().GetProperties();
            DataRow frid = dt.Rows[0];
            // Only U's property names decide which columns are detail columns, so a column that
            // matches only a V property is copied as a header value too. RowId is copied from row
            // 0 even though it is also a detail field.
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                //非明细字段及RowId取首行的值
                if (!infos.Any(p => p.Name == dt.Columns[i].ColumnName) || dt.Columns[i].ColumnName == "RowId")
                {
                    obj.Add(dt.Columns[i].ColumnName, frid[dt.Columns[i].ColumnName]);
                }
            }
            return obj;
        }

        /// <summary>
        /// Single-detail form of the method above. With status set, a row is left out of the list
        /// when every U column other than rowid, in any letter case, is DBNull or whitespace.
        /// Header values still come from row 0 even if that row was left out.
        /// </summary>
        public static IHashObject DataTableConvertSingleRow<U>(DataTable dt, string DetailName,bool status=false)
            where U : new()
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            IHashObject obj = new HashObject();
            List<U> list = new List<U>();
            int n = 0;
            U cur = new U();
            PropertyInfo[] infos = cur.GetType().GetProperties();
            foreach (DataRow dr in dt.Rows)
            {
                // ste stays true while every checked cell of this row is blank; one filled cell
                // clears it and marks the row as a real detail line.
                bool ste = true;
                if (status)
                {
                    foreach (var info in infos)
                    {
                        // Properties without a same-named column are ignored here, so a U with no
                        // matching columns at all makes every row count as blank and the list ends
                        // up empty.
                        if (info.Name.ToLower() != "rowid" && dt.Columns.Contains(info.Name) &&  dr[info.Name]!=DBNull.Value &&!string.IsNullOrWhiteSpace(Convert.ToString(dr[info.Name])))
                        {
                            ste = false;
                            break;
                        }
                    }
                }
                if (!status||!ste)
                {
                    U result = DataRowConvertEntity<U>(dr);
                    list.Add(result);
                }
                n++;
            }

            // The list is stored even when status filtered out every row, so the detail key is
            // present in every non-null result.
            obj.Add(DetailName, list);

            DataRow frid = dt.Rows[0];
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                //非明细字段及RowId取首行的值
                if (!infos.Any(p => p.Name == dt.Columns[i].ColumnName) || dt.Columns[i].ColumnName == "RowId")
                {
                    obj.Add(dt.Columns[i].ColumnName, frid[dt.Columns[i].ColumnName]);
                }
            }
            return obj;
        }

        /// <summary>
        /// DataRow对象 映射生成类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="dr"></param>
        public static void DataRowInsertEntity<T>(T model, DataRow dr) where T : new()
        {
            if (dr == null)
            {
                return;
            }
            if (model == null)
            {
                model = new T();
            }
            // Properties are read from the runtime type of model, so a derived instance also gets
            // its own extra properties filled. A cell that is DBNull, or whose column is missing,
            // leaves the property at its current value.
            PropertyInfo[] ps = (model.GetType()).GetProperties();
            foreach (PropertyInfo p in ps)
            {
                // Failures from conversion or the setter, such as a read-only property or text
                // that does not convert, are swallowed per property, so one bad cell leaves only
                // that property unchanged.
                try
                {
                    if (p != null && dr.Table.Columns.Contains(p.Name) && !(dr[p.Name] is DBNull))
                    {
                        p.SetValue(model, ObjectExtensions.ChangeType(dr[p.Name], p.PropertyType), null);
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// 根据DataRow对象 转换成对应实体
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
            // Starts from a fresh T, so every property without a matching non-DBNull column, or
            // whose conversion throws and is swallowed below, keeps its default value. Column
            // lookups by name ignore letter case.
            T model = new T();
            PropertyInfo[] ps = (model.GetType()).GetProperties();
            foreach (PropertyInfo p in ps)
            {
                try
                {
                    if (p != null && dr.Table.Columns.Contains(p.Name) && !(dr[p.Name] is DBNull))
                    {
                        p.SetValue(model, ObjectExtensions.ChangeType(dr[p.Name], p.PropertyType), null);
                    }
                }
                catch (Exception) { }
            }
            return model;
        }

        /// <summary>
        /// 根据一个对象的数据属性赋值给另外对象
        /// </summary>
        /// <typeparam name="U"></typeparam>
        /// <returns></returns>
        public static T ModelToModelOther<U, T>(U model, string firstname, string nextname)
                  where U : new()
                  where T : new()
        {
            if (model == null)
            {
                return default(T);
            }

            // Target properties drive the copy: only those whose name contains nextname take part.
            // Each one reads the source property whose name is the target name with every nextname
            // replaced by firstname; with nextname "Son" and firstname "", target CommentSon reads
            // source Comment. Source names match case-sensitively.
            T bill = new T();
            //目标对象集合
            PropertyInfo[] billinfos = bill.GetType().GetProperties();
            //原对象集合
            PropertyInfo[] deliveryinfos = model.GetType().GetProperties();
            foreach (PropertyInfo dinfo in billinfos)
            {
                try
                {
                    string definename = dinfo.Name;
                    if (!definename.Contains(nextname))
                    {
                        continue;
                    }
                    definename = dinfo.Name.Replace(nextname, firstname);
                    PropertyInfo deinfo = deliveryinfos.FirstOrDefault(v => v.Name == definename);
                    if (deinfo != null)
                    {
                        object delivervalue = deinfo.GetValue(model);
                        if (dinfo != null)
                        {
                            // A null source value, or one whose text is empty, sets a string
                            // target to the empty string and leaves any other target type at its
                            // default.
                            if (delivervalue != null && !string.IsNullOrEmpty(delivervalue.ToString()))
                                dinfo.SetValue(bill, ObjectExtensions.ChangeType(delivervalue, dinfo.PropertyType));
                            else
                            {
                                if (dinfo.PropertyType == typeof(string))
                                {
                                    dinfo.SetValue(bill, ObjectExtensions.ChangeType("", dinfo.PropertyType));
                                }
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is rethrown as a plain Exception whose message begins with the
                    // target property name and ends with the original message. This includes a
                    // conversion error, and a null or empty nextname rejected by Contains or
                    // Replace.
                    throw new Exception(dinfo.Name + "数据类型错误,原因：" + ex.Message);
                }
            }
            return bill;
        }
        /// <summary>
        /// 根据IHashObject的数据属性赋值给model
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T HashObjectToModelOther<T>(IHashObject obj, string firstname, string nextname) where T : new()
        {
            if (obj == null)
            {
                return default(T);
            }

            T curObj = new T();
            var props = curObj.GetType().GetProperties();
            foreach (var p in props)
            {
                try
                {
                    // Key lookup mirrors ModelToModelOther, using the property name with nextname
                    // replaced by firstname. Unlike HashObjectToModel, a string property whose key
                    // is absent is still set to the empty string.
                    string propName = p.Name;
                    if (!propName.Contains(nextname))
                    {
                        continue;
                    }
                    propName = p.Name.Replace(nextname, firstname);
                    if (obj.ContainsKey(propName))
                    {
                        // Values are handled as trimmed text, so a whitespace-only entry counts as
                        // empty. A null value under a present key throws on ToString and is
                        // rethrown below with the property name.
                        string objValue = obj[propName].ToString().Trim();
                        if (p != null)
                        {
                            if (!string.IsNullOrEmpty(objValue.ToString()))
                                p.SetValue(curObj, ObjectExtensions.ChangeType(objValue, p.PropertyType));
                            else
                            {
                                if (p.PropertyType == typeof(string))
                                {
                                    p.SetValue(curObj, ObjectExtensions.ChangeType("", p.PropertyType));
                                }
                            }
                        }
                    }
                    else if (p.PropertyType == typeof(string))
                    {
                        p.SetValue(curObj, ObjectExtensions.ChangeType("", p.PropertyType));
                    }

                }
                catch (Exception ex)
                {
                    throw new Exception(p.Name + "数据类型错误,原因：" + ex.Message);
                }
            }
            return curObj;
        }

        /// <summary>
        /// 将HashObject转换成实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T HashObjectToModel<T>(IHashObject obj, bool IsSon = false) where T : new()
        {
            if (obj == null)
            {
                return default(T);
            }

            T curObj = new T();
            var props = curObj.GetType().GetProperties();
            foreach (var p in props)
            {
                try
                {
                    string propName = p.Name;

                    // For a detail model, property names are mapped to the keys that the detail
                    // part of the hash uses. BillDIY_Ud3 reads BillDIY_UdS3, BillDIYFullname_Ud3
                    // reads BillDIYFullname_UdS3, the listed names such as ReachDate read
                    // ReachDateSon, and two fee totals read differently named keys.
                    if (IsSon)
                    {
                        if (p.Name.IndexOf("BillDIY_Ud") > -1)
                        {
                            propName = p.Name.Replace("BillDIY_Ud", "BillDIY_UdS");
                        }

                        if (p.Name.IndexOf("BillDIYFullname_Ud") > -1)
                        {
                            propName = p.Name.Replace("BillDIYFullname_Ud", "BillDIYFullname_UdS");
                        }

                        if (p.Name == "comment" || p.Name == "KtypeInfo" || p.Name == "ReachDate" || p.Name == "RequestDate" || p.Name == "DealBtypeInfo" || p.Name == "StartDate" || p.Name == "EndDate" || p.Name == "SuggestOrderDate" || p.Name == "OutKtypeInfo" || p.Name == "InKtypeInfo")
                        {
                            propName = p.Name + "Son";
                        }
                        if (p.Name == "NTotalInMoney")
                        {
                            propName = "NFeeTotalInMoney";
                        }
                        // propName still equals p.Name for NTotalFee, since no earlier branch
                        // renames it, so this acts as a test on the property name.
                        if (propName == "NTotalFee")
                        {
                            propName = "NFeeShare";
                        }
                    }

                    // An absent key leaves the property at its default, string properties
                    // included; a present but blank value blanks only string properties.
                    if (obj.ContainsKey(propName))
                    {
                        string objValue = obj[propName].ToString().Trim();
                        if (p != null)
                        {
                            if (!string.IsNullOrEmpty(objValue.ToString()))
                                p.SetValue(curObj, ObjectExtensions.ChangeType(objValue, p.PropertyType));
                            else
                            {
                                if (p.PropertyType == typeof(string))
                                {
                                    p.SetValue(curObj, ObjectExtensions.ChangeType("", p.PropertyType));
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    throw new Exception(p.Name + "数据类型错误,原因：" + ex.Message);
                }
            }
            return curObj;
        }

        /// <summary>
        /// Compares two models over their value-type properties, nullable ones included, and their
        /// string properties. Error and count fields and two money fields are skipped, and
        /// reference-type properties other than string are not compared. Both models must be
        /// non-null, because GetValue on a null instance throws.
        /// </summary>
        public static bool ModelEqualModel<T>(T model1, T model2) where T : new()
        {
            PropertyInfo[] ps = typeof(T).GetProperties().Where(t => t.PropertyType.IsValueType || t.PropertyType == typeof(string)).ToArray();
            foreach (PropertyInfo p in ps)
            {
                if (p.Name.Equals("ErrMsg") || p.Name.Equals("ErrNum") || p.Name.Equals("DetailNum") || p.Name.Equals("NPreferenceMoney") || p.Name.Equals("ChangeMoney"))
                    continue;
                object value1 = p.GetValue(model1);
                object value2 = p.GetValue(model2);
                // Two nulls count as equal; otherwise the boxed values are compared with Equals,
                // so strings compare by exact text and numbers by value.
                if (value1 != null || value2 != null)
                {
                    if ((value1 == null && value2 != null) || (value1 != null && value2 == null))
                        return false;
                    if (!value1.Equals(value2))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same comparison as ModelEqualModel with a different skip list. RowId and
        /// RelativeProductRowID are ignored, so rows from different positions can still match,
        /// while NPreferenceMoney and ChangeMoney are compared.
        /// </summary>
        public static bool ImportModelEqualModel<T>(T model1, T model2) where T : new()
        {
            PropertyInfo[] ps = typeof(T).GetProperties().Where(t => t.PropertyType.IsValueType || t.PropertyType == typeof(string)).ToArray();
            foreach (PropertyInfo p in ps)
            {
                if (p.Name.Equals("RowId") ||p.Name.Equals("RelativeProductRowID") || p.Name.Equals("ErrMsg") || p.Name.Equals("ErrNum") || p.Name.Equals("DetailNum"))
                    continue;
                object value1 = p.GetValue(model1);
                object value2 = p.GetValue(model2);
                if (value1 != null || value2 != null)
                {
                    if ((value1 == null && value2 != null) || (value1 != null && value2 == null))
                        return false;
                    if (!value1.Equals(value2))
                        return false;
                }
            }
            return true;
        }
    }
}
