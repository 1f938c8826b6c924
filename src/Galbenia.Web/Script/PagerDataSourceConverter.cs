/*
 * Turns a data source identifier held by the client back into a live pager data source. Type names
 * are XOR-mixed with a fixed key and Base64-encoded before they reach the client, and
 * GetDataSourceInstance reverses this, loads the type and builds it through reflection.
 * Constructor arguments are matched by name against page parameters. Simple types are converted
 * directly, and complex ones through JSON, then ObjectConverter, then per-property reflection, in
 * that order. Page URL, grid, formula, cache, column and summary settings are copied onto the
 * instance after construction.
 */
using Galbenia.Web.Ajax;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Galbenia.Web.Ajax.Serialization;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Utils;
using Galbenia.Common;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 数据源类型转换程序（防止用户在JS代码中使用JS编辑器修改GSPX文件）
    /// </summary>
    public class PagerDataSourceConverter
    {
        /// <summary>
        /// Encrypt and Decrypt share this key, so a value encoded with one key can't be read back
        /// with another.
        /// </summary>
        private static readonly string DefaultKey = "change-this-datasource-key";

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="assemblyQualifiedName"></param>
        /// <returns></returns>
        private static string Encrypt(string assemblyQualifiedName)
        {
            var key = DefaultKey;
            var buff = System.Text.Encoding.UTF8.GetBytes(assemblyQualifiedName);
            var keyBuff = System.Text.Encoding.UTF8.GetBytes(key);
            var buffNew = new byte[buff.Length];
            // Each UTF-8 byte is XORed with the key byte at i modulo the key length, so the key
            // repeats over longer names: with a 4-byte key, byte 6 uses key byte 2.
            for (int i = 0; i < buff.Length; i++)
            {
                buffNew[i] = (byte)(buff[i] ^ keyBuff[i % keyBuff.Length]);
            }
            // Base64 turns the mixed bytes into text that can be carried in page data.
            return Convert.ToBase64String(buffNew);
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="assemblyClientName"></param>
        /// <returns></returns>
        private static string Decrypt(string assemblyClientName)
        {
            var key = DefaultKey;
            // Throws FormatException when the input isn't Base64.
            var buff = Convert.FromBase64String(assemblyClientName);
            var keyBuff = System.Text.Encoding.UTF8.GetBytes(key);
            var buffNew = new byte[buff.Length];
            for (int i = 0; i < buff.Length; i++)
            {
                // XOR undoes itself, so running the same loop restores the bytes that Encrypt
                // mixed.
                buffNew[i] = (byte)(buff[i] ^ keyBuff[i % keyBuff.Length]);
            }
            // Bytes that aren't valid UTF-8 after the XOR decode to replacement characters rather
            // than throwing.
            return System.Text.Encoding.UTF8.GetString(buffNew);
        }

        /// <summary>
        /// 服务器端使用
        /// </summary>
        /// <param name="assemblyQualifiedName"></param>
        /// <returns></returns>
        public static string GetDataSourceTypeAssemblyClientName(string assemblyQualifiedName)
        {
            return Encrypt(assemblyQualifiedName);
        }

        /// <summary>
        /// 服务器端使用
        /// </summary>
        /// <param name="assemblyClientName"></param>
        /// <returns></returns>
        public static string GetDataSourceTypeAssemblyQualifiedName(string assemblyClientName)
        {
            // Also used on columndata, which is encoded the same way as the type name.
            return Decrypt(assemblyClientName);
        }

        /// <summary>
        /// Decodes datasourcetype to a type name, loads the type directly or as a plugin, and
        /// checks that it is a concrete IPagerDataSource. It then calls the type's first public
        /// constructor with arguments matched from pageParams, and copies the settings in
        /// dataSourceParams onto the new instance.
        /// </summary>
        public static IPagerDataSource GetDataSourceInstance(IHashObject dataSourceParams, IHashObject pageParams)
        {
            //从dataSourceParams可以获取数据源的类型及参数
            if (dataSourceParams == null || !dataSourceParams.ContainsKey("datasourcetype"))
            {
                throw new Exception("缺少数据源标识datasourcetype参数");
            }
            var dataSourceTypeManglingName = dataSourceParams.GetValue<string>("datasourcetype");
            if (string.IsNullOrWhiteSpace(dataSourceTypeManglingName))
            {
                throw new Exception("缺少数据源标识datasourcetype参数");
            }
            dataSourceTypeManglingName = GetDataSourceTypeAssemblyQualifiedName(dataSourceTypeManglingName);
            // Type.GetType without throwOnError returns null for a type it can't find, which lets
            // the plugin lookup run.
            Type t = Type.GetType(dataSourceTypeManglingName);
            if (t == null)
            {
                t = ResourceUtils.GetPluginClassType(dataSourceTypeManglingName);
                if (t == null)
                {
                    throw new Exception("数据源标识datasourcetype参数错误:无法加载类型" + dataSourceTypeManglingName);
                }
            }
            if (!typeof(IPagerDataSource).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)
            {
                throw new Exception("数据源标识datasourcetype参数错误:类型不是数据源" + dataSourceTypeManglingName);
            }
            // First() throws when the type has no public instance constructor; with several, the
            // one used depends on the order reflection returns them in.
            System.Reflection.ConstructorInfo ci = t.GetConstructors(BindingFlags.Public | BindingFlags.Instance).First();
            if (pageParams == null)
            {
                // Without pageParams, queryParams inside dataSourceParams is used, or an empty
                // HashObject when that entry isn't an IHashObject.
                pageParams = dataSourceParams["queryParams"] as IHashObject ?? new HashObject();
            }
            object[] parameters = PrepareConstructorParameters(ci, pageParams);
            IPagerDataSource ds = (IPagerDataSource)ci.Invoke(parameters);
            if (ds != null)
            {
                ds.PageUrl = dataSourceParams.GetValue<string>("pageurl");
                ds.GridExpandInfoId = dataSourceParams.GetValue<string>("grid_expand_info_id");
                ds.ShowBaseInfoExpand = dataSourceParams.GetValue<bool>("show_baseinfo_expand");
                //附加公式编辑器功能 start
                ds.HasReportFormula = dataSourceParams.GetValue<bool>("has_report_formula");
                // Formula existence is looked up only when the flag is set and a provider is
                // registered; otherwise ExistsReportFormula keeps its default.
                if(ds.HasReportFormula)
                {
                    if(Settings.IFormulaProvider != null)
                    {
                        ds.ExistsReportFormula = Settings.IFormulaProvider.IsExistForumla(ds.GridExpandInfoId);
                    }
                }
                //附加公式编辑器功能 end
                ds.ForeceFromCache = dataSourceParams.GetValue<bool>("forcecache", false);
                var columnData = dataSourceParams.GetValue<string>("columndata");
                if (!columnData.IsEmpty())
                {
                    // columndata arrives encoded like the type name, so it is decoded before being
                    // deserialized into per-column details.
                    ds.ColumnData = JsonSerializer.Deserialize<Dictionary<string, ColumnDetail>>(GetDataSourceTypeAssemblyQualifiedName(columnData));
                }
                ds.NeedSummary = dataSourceParams.GetValue<bool>("needsummary", false);
            }
            return ds;
        }

        #region 自动构造构造函数中的参数
        /// <summary>
        /// 自动从pageParams参数中匹配和构造到构造参数中
        /// </summary>
        /// <param name="constructor"></param>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        private static object[] PrepareConstructorParameters(System.Reflection.ConstructorInfo constructor, IHashObject pageParams)
        {
            // 获取构造函数的参数列表
            ParameterInfo[] parameters = constructor.GetParameters();
            object[] args = new object[parameters.Length];
            // pageParams is never null here, because GetDataSourceInstance substitutes one.
            HashObject paramKeys = new HashObject();
            // 处理每个参数
            pageParams.Keys.ToList().ForEach(paramName =>
            {
                // Maps lower-cased keys to the original keys so that parameter names match without
                // regard to case; when keys differ only in case, the last one enumerated wins.
                paramKeys[paramName.ToLower()] = paramName;
            });
            for (int i = 0; i < parameters.Length; i++)
            {
                var param = parameters[i];
                string name = param.Name;
                Type type = param.ParameterType;
                if (paramKeys.ContainsKey(name.ToLower()))
                {
                    // For example, a parameter userId matches the key UserID: paramKeys["userid"]
                    // gives "UserID", and that entry's value is converted to the parameter type.
                    args[i] = ConvertParameter(pageParams[paramKeys[name.ToLower()].ToString()], type);
                    continue;
                }

                // 检查是否是复杂对象
                if (IsComplexType(type) || typeof(IHashObject).IsAssignableFrom(type))
                {
                    // 创建复杂对象（将hashtable属性映射到对象属性）
                    args[i] = ConvertToComplexType(pageParams, type);
                }
                // 没有值时处理默认值
                else
                {
                    // An unmatched simple parameter gets default(T) for a value type, such as 0
                    // for int, and null otherwise; an unmatched complex parameter instead receives
                    // the whole pageParams mapped onto it.
                    args[i] = type.IsValueType ? Activator.CreateInstance(type) : null;
                }
            }
            return args;
        }

        // 判断是否是复杂类型（非基元类型、非字符串、非集合）
        private static bool IsComplexType(Type type)
        {
            // Anything that isn't simple, a dictionary, a sequence or object counts as complex, so
            // nullable types such as int? take the complex path; string is excluded because it is
            // simple, even though it is IEnumerable.
            return !IsSimpleOrConvertibleType(type) &&
                   !typeof(IDictionary).IsAssignableFrom(type) &&
                   !typeof(IEnumerable).IsAssignableFrom(type) &&
                   type != typeof(object);
        }

        // 判断是否是可直接转换的类型
        private static bool IsSimpleOrConvertibleType(Type type)
        {
            // IsPrimitive covers bool, char and the built-in numeric types except decimal, so
            // decimal and the other common structs are listed explicitly.
            return type.IsPrimitive ||
                   type.IsEnum ||
                   type == typeof(string) ||
                   type == typeof(decimal) ||
                   type == typeof(DateTime) ||
                   type == typeof(DateTimeOffset) ||
                   type == typeof(TimeSpan) ||
                   type == typeof(Guid);
        }

        private static object ConvertParameter(object value, Type targetType)
        {
            // null 处理
            if (value == null)
            {
                // null stays null, even for a value-type target.
                return null;
            }

            // 已匹配类型
            if (targetType.IsInstanceOfType(value))
            {
                return value;
            }

            // 简单类型转换
            if (IsSimpleOrConvertibleType(targetType))
            {
                if (targetType == typeof(bool))
                {
                    if (value is string str)
                    {
                        // Maps "1" and "0" to True and False, since Convert.ChangeType parses a
                        // bool only by name.
                        value = (str == "1" ? "True" : (str == "0" ? "False" : str));
                    }
                }
                try
                {
                    // Convert.ChangeType doesn't produce enums, Guid, TimeSpan or DateTimeOffset,
                    // so these fall into the default below: a string "3" for an enum parameter
                    // yields the enum's zero value.
                    return Convert.ChangeType(value, targetType);
                }
                catch
                {
                    // 无法转换，返回默认值
                    return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
                }
            }

            // 复杂类型转换
            if (IsComplexType(targetType))
            {
                // A value that isn't an IHashObject becomes null here, because
                // ConvertToComplexType returns null for null input.
                return ConvertToComplexType(value as IHashObject, targetType);
            }

            // 目标类型为 IHashObject 时直接返回
            if (typeof(IHashObject).IsAssignableFrom(targetType))
            {
                return value;
            }

            // 无法处理的类型，返回目标类型的默认值
            return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
        }

        // 复杂对象转换方法
        private static object ConvertToComplexType(IHashObject hashtable, Type targetType)
        {
            // A null source gives null, even for a value-type target.
            if (hashtable == null) return null;

            try
            {
                // 使用 System.Text.Json 进行序列化和反序列化，自动处理嵌套对象
                var json = JsonSerializer.Serialize(hashtable);
                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true // 启用大小写不敏感匹配
                };
                // Serialized with default options and read back without regard to case; JSON
                // properties that match nothing on the target are ignored.
                return JsonSerializer.Deserialize(json, targetType, options);
            }
            catch
            {
                try
                {
                    // Reached only when the JSON round trip throws, for example on a type without
                    // a usable constructor.
                    return ObjectConverter.ConvertObjectToType(hashtable, targetType, JavaScriptSerializer.CreateInstance(), "");
                }
                catch
                {
                    // 反射设置属性
                    try
                    {
                        // 创建目标对象实例
                        object instance = Activator.CreateInstance(targetType);

                        // Needs a parameterless constructor. Each matching writable property is
                        // filled through ConvertParameter, so nested complex values recurse, and
                        // any failure returns the default value.
                        foreach (var kvp in hashtable)
                        {
                            string key = kvp.Key.ToString();

                            // 忽略大小写匹配
                            var prop = targetType.GetProperty(key, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
                            if (prop != null && prop.CanWrite)
                            {
                                object convertedValue = ConvertParameter(kvp.Value, prop.PropertyType);
                                prop.SetValue(instance, convertedValue);
                            }
                        }

                        return instance;
                    }
                    catch
                    {
                        // 失败则返回默认实例
                        return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
                    }
                }
            }
        }
        #endregion
    }
}
