/*
 * Shows and edits the application settings held in AppConfig.Current by walking its properties
 * through reflection. GetData flattens the property tree into a DataTable, and Initialize places
 * that table in Context for the page. SetAppConfig searches the same tree for a property named by
 * the key, converts and assigns the value, and raises the config event only when that works.
 * Restore acts on a new AppConfig rather than on Current. Results use ResultOutput codes: 0
 * success, 403 type mismatch, 404 unknown key, 500 restore failure.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace TelriDor.Web.OpManage.SystemRelated.SystemConfig
{
    public class SystemConfig : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["cacheItems"] = GetData();
        }

        [WebMethod]
        public DataTable GetData()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("key");
            dt.Columns.Add("value");
            dt.Columns.Add("description");
            dt.Columns.Add("datatype");
            dt.Columns.Add("parentid");
            dt.Columns.Add("id");
            // The Current, ConfigJsonFile and ConfigSection properties of the top object are left
            // out, and top-level rows get parentid 0.
            getConfigList(AppConfig.Current, dt, new List<string> { "Current", "ConfigJsonFile", "ConfigSection" }, "0");
            return dt;
        }

        [WebMethod]
        public ResultOutput Restore()
        {
            ResultOutput result = new ResultOutput("0", "", null);
            try
            {
                var appconfig = new AppConfig();
                appconfig.Restore();
            }
            catch
            {
                // Any exception from Restore is caught here and reported as code 500.
                result.Code = "500";
                result.Msg = "还原默认设置错误";
            }
            return result;
        }

        [WebMethod]
        public ResultOutput SetAppConfig(string key, object value)
        {
            ResultOutput result = new ResultOutput("0", "", null);
            // setConfig returns false only when no property in the tree has the key's name. A true
            // result can still carry code 403 if the conversion failed.
            var flag = setConfig(AppConfig.Current, key, value, result, new List<string> { "Current", "ConfigJsonFile", "ConfigSection" });
            if (flag)
            {
                //key无误
                if (result.Code == "0")
                {
                    AppConfig.Current.InvokeConfigEvent(key);
                }
            }
            else
            {
                result.Code = "404";
                result.Msg = "未找到对应key值";
            }
            return result;
        }

        /// <summary>
        /// Searches depth first, so nested class properties are searched before later siblings. If
        /// the key exists at several levels, the first one reached in property order is set. The
        /// exclusion list applies only to the top object, because recursive calls pass none.
        /// SkipHandlerAttribute is not checked here, so properties hidden from GetData can still be
        /// set.
        /// </summary>
        private bool setConfig(object obj, string key, object value, ResultOutput result, List<string> propertiesToExclude = null)
        {
            if (propertiesToExclude == null)
            {
                propertiesToExclude = new List<string>();
            }

            foreach (PropertyInfo property in obj.GetType().GetProperties())
            {
                if (!propertiesToExclude.Contains(property.Name))
                {
                    if (property.PropertyType.IsClass && property.PropertyType != typeof(string))
                    {
                        // Each nested object must be non-null, since the recursive call reads its
                        // type. A false result moves on to the next sibling.
                        if (setConfig(property.GetValue(obj), key, value, result))
                        {
                            return true;
                        }
                    }
                    else if (property.Name == key)
                    {
                        try
                        {
                            // For example, "30" for an int property becomes 30. "abc" throws
                            // instead, which gives code 403 and leaves the property unchanged.
                            var val = Convert.ChangeType(value, property.PropertyType);
                            property.SetValue(obj, val);
                        }
                        catch (Exception)
                        {
                            result.Code = "403";
                            result.Msg = "传入参数与指定key类型不一致";
                        }
                        // Returns true even after a failed conversion, so the search stops and the
                        // caller reports 403 rather than 404.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds one row per visited property, in depth-first order. For a nested Mail object with a
        /// Host string, the table gets Mail (Class, parentid 0, id g1) followed by Host (String,
        /// parentid g1).
        /// </summary>
        private void getConfigList(object obj, DataTable dt, List<string> propertiesToExclude = null, string parentid = "0")
        {
            if (propertiesToExclude == null)
            {
                propertiesToExclude = new List<string>();
            }

            foreach (PropertyInfo property in obj.GetType().GetProperties())
            {
                if (!propertiesToExclude.Contains(property.Name))
                {
                    // Ids are new GUIDs on every call, so row ids differ between successive
                    // GetData results.
                    var myguid = Guid.NewGuid().ToString("N");

                    // A property marked with SkipHandlerAttribute gets no row, and its nested
                    // members are not visited.
                    if (property.GetCustomAttributes(typeof(SkipHandlerAttribute), false).Length == 0)
                    {
                        if (property.PropertyType.IsClass && property.PropertyType != typeof(string))
                        {
                            DataRow row = dt.NewRow();   // 创建新行
                            row["key"] = property.Name;
                            row["value"] = "";
                            row["description"] = GetDescription(property);
                            row["datatype"] = "Class";
                            row["parentid"] = parentid;
                            row["id"] = myguid;
                            dt.Rows.Add(row);     // 添加
                            getConfigList(property.GetValue(obj), dt, null, myguid);
                        }
                        else
                        {
                            DataRow row = dt.NewRow();   // 创建新行
                            row["key"] = property.Name;
                            // A null value leaves the cell null instead of throwing.
                            row["value"] = property.GetValue(obj)?.ToString();
                            row["description"] = GetDescription(property);
                            row["datatype"] = property.PropertyType.Name;
                            row["parentid"] = parentid;
                            row["id"] = myguid;
                            dt.Rows.Add(row);     // 添加
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text of the first DescriptionAttribute, or an empty string when the property
        /// has none.
        /// </summary>
        private string GetDescription(PropertyInfo property)
        {
            object[] descriptionAttribute = property.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            if (descriptionAttribute.Length > 0)
            {
                System.ComponentModel.DescriptionAttribute descriptionAttributeInstance = (System.ComponentModel.DescriptionAttribute)descriptionAttribute[0];
                return descriptionAttributeInstance.Description;
            }
            return string.Empty;
        }
    }
}
