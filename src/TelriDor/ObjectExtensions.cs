/*
 * Extension helpers for formatting numbers, casting and converting values, reading and writing
 * object properties by name through reflection, reading request parameters with fallback defaults,
 * and turning objects into HashObject instances through JSON. The property getters and
 * SetPropertyValue all resolve members through GetPropertyInfo, which matches names
 * case-insensitively after trimming. ChangeType turns conversion failures into null and the
 * request readers turn them into the caller's default, while ToFormatDigit, To and the typed
 * getters let exceptions escape. The request readers read HttpContext.Current, so outside a web
 * request they fall back to the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using System.Web;
using Galbenia.Web.Script;
using System.Globalization;
using Newtonsoft.Json;

namespace TelriDor
{
    /// <summary>
    /// 基本对象的扩展方法
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        ///  转换值为字符串
        /// </summary>
        /// <param name="number">将要转换的数字</param>
        /// <param name="roundDigit">保留小数点</param>
        /// <returns></returns>
        public static string ToFormatDigit(this object number, int roundDigit, bool displyZero = false, MidpointRounding midpointRound = MidpointRounding.AwayFromZero)
        {
            // The input is parsed from its ToString text with the current culture, so numbers,
            // numeric strings and anything whose text is a number qualify; a null input throws a
            // NullReferenceException here before the check.
            decimal n = 0M;
            if (decimal.TryParse(number.ToString(), out n))
            {
                string formatNum = string.Empty;
                // Builds one optional "#" digit per decimal place; a roundDigit of 0 or less
                // leaves it empty.
                for (int i = 1; i <= roundDigit; i++)
                {
                    formatNum += "#";
                }
                // With displyZero set, the "#0.##" style pattern drops trailing zeros: 3.456
                // rounded to 2 places gives "3.46", and 3.5 gives "3.5". Otherwise the fixed-point
                // pattern pads, so 3.5 with roundDigit 2 gives "3.50".
                if (displyZero)
                {
                    return Math.Round(n, roundDigit, midpointRound).ToString("#0." + formatNum);
                }
                else
                {
                    // Rounding happens before formatting, using the given midpoint rule; with the
                    // default AwayFromZero, 2.345 to 2 places gives "2.35" rather than the
                    // round-half-to-even "2.34".
                    return Math.Round(n, roundDigit, midpointRound).ToString("f" + roundDigit);
                }
            }
            // Reached only when the text does not parse as a decimal, e.g. "abc" or an empty
            // string.
            throw new Exception("执行ToFormatDigit方法时，参数:number的值必须为数值类型");
        }

        /// <summary>
        /// 把对象转换成指定类型，如果不能转换成指定类型，则引发异常
        /// </summary>
        /// <typeparam name="T">模板类型</typeparam>
        /// <param name="obj">源对象</param>
        /// <returns>模板类型</returns>
        public static T As<T>(this Object obj) where T : class
        {
            // A plain cast, so an object of another type throws InvalidCastException and null
            // passes through as null.
            return (T)obj;
        }

        /// <summary>
        /// Converts to a value type with the invariant culture, so "1.5" becomes 1.5 for a double
        /// whatever the thread culture; failures throw rather than return a default.
        /// </summary>
        public static T To<T>(this Object obj) where T : struct
        {
            // Guid does not implement IConvertible, so Convert.ChangeType cannot target it; its
            // type converter parses the text form instead.
            if (typeof(T) == typeof(Guid))
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(obj.ToString());
            }
            return (T)Convert.ChangeType(obj, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Uses default equality for T, so 3.IsIn(1, 2, 3) is true; a null list array throws.
        /// </summary>
        public static bool IsIn<T>(this T item, params T[] list)
        {
            return list.Contains(item);
        }

        /// <summary>
        /// 获取某个对象的的属性值
        /// </summary>
        /// <typeparam name="T">模板类型</typeparam>
        /// <param name="entity">对象</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns></returns>
        public static PropertyInfo GetPropertyInfo<T>(this T entity, string propertyName)
        {
            // Matches on the runtime type's public properties, not on T, so a value typed as a
            // base class still finds derived properties; " Name " and "name" both match a property
            // called Name. A null entity throws.
            var propInfoList = entity.GetType().GetProperties().Where(item => item.Name.ToLower().Trim() == propertyName.ToLower().Trim());
            if (propInfoList == null)
            {
                return null;
            }
            // When several properties differ only by letter case, whichever reflection lists first
            // wins; no match gives null.
            return propInfoList.FirstOrDefault();
        }

        /// <summary>
        /// 获取属性对象的值
        /// </summary>
        /// <typeparam name="T">模板类型</typeparam>
        /// <param name="entity">对象</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns></returns>
        public static string GetStringValue<T>(this T entity, string propertyName)
        {
            // A missing property and a property holding null both give an empty string, so callers
            // cannot tell the two apart.
            var propInfo = GetPropertyInfo<T>(entity, propertyName);
            if (propInfo == null || propInfo.GetValue(entity) == null)
            {
                return string.Empty;
            }
            return propInfo.GetValue(entity).ToString();
        }

        /// <summary>
        /// 获取属性对象的值
        /// </summary>
        /// <typeparam name="T">模板类型</typeparam>
        /// <param name="entity">对象</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns></returns>
        public static int? GetIntValue<T>(this T entity, string propertyName)
        {
            // A missing property or null value gives null; other values go through
            // Convert.ToInt32, so "12" gives 12, 2.5 gives 2 and 3.5 gives 4 (round half to even),
            // and non-numeric text throws.
            var propInfo = GetPropertyInfo<T>(entity, propertyName);
            if (propInfo == null)
            {
                return null;
            }
            var val = propInfo.GetValue(entity);
            if (val == null)
            {
                return null;
            }
            return Convert.ToInt32(val);
        }

        /// <summary>
        /// 获取属性对象的值
        /// </summary>
        /// <typeparam name="T">模板类型</typeparam>
        /// <param name="entity">对象</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns></returns>
        public static decimal? GetDecimalValue<T>(this T entity, string propertyName)
        {
            // Same lookup as GetIntValue; values go through Convert.ToDecimal, so non-numeric text
            // throws instead of yielding null.
            var propInfo = GetPropertyInfo<T>(entity, propertyName);
            if (propInfo == null)
            {
                return null;
            }
            var val = propInfo.GetValue(entity);
            if (val == null)
            {
                return null;
            }
            return Convert.ToDecimal(val);
        }

        /// <summary>
        /// 获取属性对象的值
        /// </summary>
        /// <typeparam name="T">模板类型</typeparam>
        /// <param name="entity">对象</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns></returns>
        public static bool? GetBoolValue<T>(this T entity, string propertyName)
        {
            // Convert.ToBoolean accepts "True"/"False" text and numbers (non-zero is true); other
            // text such as "1" throws a FormatException.
            var propInfo = GetPropertyInfo<T>(entity, propertyName);
            if (propInfo == null)
            {
                return null;
            }
            var val = propInfo.GetValue(entity);
            if (val == null)
            {
                return null;
            }
            return Convert.ToBoolean(val);
        }

        /// <summary>
        /// 获取属性对象的值
        /// </summary>
        /// <typeparam name="T">模板类型</typeparam>
        /// <param name="entity">对象</param>
        /// <param name="propertyName">属性名称</param>
        /// <returns></returns>
        public static DateTime? GetDateTimeValue<T>(this T entity, string propertyName)
        {
            var propInfo = GetPropertyInfo<T>(entity, propertyName);
            if (propInfo == null)
            {
                return null;
            }
            var val = propInfo.GetValue(entity);
            if (val == null)
            {
                return null;
            }
            // Round-trips through the short date text, so the time of day is dropped: a value at
            // 14:30 comes back as midnight of the same day. DateTime.Parse throws on text that is
            // not a date; ConverterDate falls back to DateTime.MinValue if the short text cannot
            // be parsed back.
            string tmpStr = DateTime.Parse(val.ToString()).ToShortDateString();
            return tmpStr.ConverterDate(DateTime.MinValue);

        }

        /// <summary>
        /// Returns the property value only when it is a List&lt;U&gt;; a missing property, a null
        /// value or any other collection type gives null.
        /// </summary>
        public static List<U> GetEntityList<T, U>(this T entity, string propertyName) where U : new()
        {
            var propInfo = GetPropertyInfo<T>(entity, propertyName);
            if (propInfo == null)
            {
                return null;
            }
            return propInfo.GetValue(entity) as List<U>;

        }


        /// <summary>
        /// 设置对象的属性值
        /// </summary>
        /// <typeparam name="T">模板类型</typeparam>
        /// <param name="entity">对象</param>
        /// <param name="propertyName">属性名称</param>
        /// <param name="propertyValue">属性值</param>
        public static void SetPropertyValue<T>(this T entity, string propertyName, object propertyValue)
        {
            // The incoming value is converted to the property's type with the current thread
            // culture through ChangeType, which yields null when conversion fails; an unmatched
            // name leaves the object untouched.
            var propInfo = GetPropertyInfo<T>(entity, propertyName);

            if (propInfo != null)
            {
                propInfo.SetValue(entity, ChangeType(propertyValue, propInfo.PropertyType), null);
            }
        }

        /// <summary>
        /// 安全Get获取QueryString参数值,如果没有值或者类型转换失败时返回默认值
        /// </summary>
        /// <param name="key">查询参数名</param>
        /// <param name="value">默认返回值</param>
        /// <returns></returns>
        public static T RequestQueryStringParam<T>(string key, T value)
        {
            // Any failure inside the try, including a missing HttpContext outside a request or
            // text that does not convert, ends in the catch and returns the default.
            try
            {
                //这个问题是QueryString["x"]="" 不是null 所以没有返回默认值的
                if (HttpContext.Current.Request.QueryString[key] == null)
                {
                    // Reached only when the key is absent; the default is run through the same
                    // conversion as a read value.
                    return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                }
                else
                {
                    // An empty value is still converted: for T of string it returns "", while for
                    // int the conversion of "" throws and the catch supplies the default, so
                    // ?page=abc with default 1 also gives 1.
                    return (T)Convert.ChangeType(HttpContext.Current.Request.QueryString[key], typeof(T), CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// 安全Post获取表单参数值,如果没有值或者类型转换失败时返回默认值
        /// </summary>
        /// <param name="key">表单参数值</param>
        /// <param name="value">默认返回值</param>
        /// <returns></returns>
        public static T RequestFromParam<T>(string key, T value)
        {
            // Same flow as RequestQueryStringParam, but reading posted form fields instead of the
            // query string.
            try
            {
                //这个问题是QueryString["x"]="" 不是null 所以没有返回默认值的
                if (HttpContext.Current.Request.Form[key] == null)
                {
                    return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                }
                else
                {
                    return (T)Convert.ChangeType(HttpContext.Current.Request.Form[key], typeof(T), CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
        }


        /// <summary>
        ///安全获取 QueryString参数值,如果没有值或者类型转换失败时返回默认值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static DateTime? RequestQueryStringParamDateTime(string key, DateTime? value)
        {
            try
            {
                //这个问题是QueryString["x"]="" 不是null 所以没有返回默认值的
                if (HttpContext.Current.Request.QueryString[key] == null)
                {
                    // 缺少、为空或无法解析时都返回调用方给的默认值
                    return value;
                }
                else
                {
                    // Empty text falls back to the default instead of reaching Convert.ToDateTime,
                    // which parses non-empty text with the current culture.
                    if (!String.IsNullOrEmpty(HttpContext.Current.Request.QueryString[key]))
                    {
                        return Convert.ToDateTime(HttpContext.Current.Request.QueryString[key]);
                    }
                    return value;
                }
            }
            catch
            {
                // Unparseable text such as ?from=abc lands here and returns the default.
                return value;
            }
        }
        /// <summary>
        /// 安全获取 Post表单参数值,如果没有值或者类型转换失败时返回默认值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static DateTime? RequestFromParamDateTime(string key, DateTime? value)
        {
            try
            {
                //这个问题是QueryString["x"]="" 不是null 所以没有返回默认值的
                if (HttpContext.Current.Request.Form[key] == null)
                {
                    // 与 QueryString 版本一样，取不到日期时返回调用方给的默认值
                    return value;
                }
                else
                {
                    // Same handling as the query-string version, applied to the posted form field.
                    if (!String.IsNullOrEmpty(HttpContext.Current.Request.Form[key]))
                    {
                        return Convert.ToDateTime(HttpContext.Current.Request.Form[key]);
                    }
                    return value;
                }
            }
            catch
            {
                return value;
            }
        }
        /// <summary>
        /// Uses the calling thread's current culture, so "1,5" converts to the double 1.5 under a
        /// culture with a comma decimal separator but not under the invariant culture.
        /// </summary>
        public static object ChangeType(this object obj, Type conversionType)
        {
            return ChangeType(obj, conversionType, System.Threading.Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// 转换类型（是Convert.ChangeType的增强版）
        /// </summary>
        /// <param name="obj">值</param>
        /// <param name="conversionType">转换的类型</param>
        public static object ChangeType(object obj, Type conversionType, IFormatProvider provider)
        {
            // 获取类型
            Type nullableType = Nullable.GetUnderlyingType(conversionType);
            // For nullable targets such as int?, null gives null and conversion goes to the
            // underlying type: "12" to int? gives 12, while "abc" gives null.
            if (nullableType != null)
            {
                // The explicit empty-string test covers decimal?; for other nullable types an
                // empty string reaches the try, and the failed conversion yields null as well.
                if (obj == null || (obj.Equals("") && nullableType == typeof(decimal)))
                    return null;

                try
                {
                    return Convert.ChangeType(obj, nullableType, provider);   //如果出错，返回值为null
                }
                catch
                {
                    return null;
                }
            }

            // Enum targets parse the value's text with Enum.Parse, which accepts member names
            // (case-sensitive) or numeric text; any failure, including a null obj, an unknown name
            // or an unsupported conversion, returns null.
            try
            {
                // 转换类型
                if (typeof(Enum).IsAssignableFrom(conversionType))
                    return Enum.Parse(conversionType, obj.ToString());
                else
                    return Convert.ChangeType(obj, conversionType, provider);
            }
            catch { return null; }
        }

        /// <summary>
        /// Round-trips through the JSON text produced by ToJsonString, with lowerproperty passed
        /// on, and reads it back as a HashObject, so the entity must serialize to a JSON object.
        /// </summary>
        public static HashObject ToHashObject(this object entity, bool includeNull = false, bool lowerproperty = false)
        {
            return JsonConvert.DeserializeObject<HashObject>(entity.ToJsonString(null, true, false, lowerproperty));
        }

        /// <summary>
        /// Same JSON round trip but read as a list, so the entity must serialize to a JSON array;
        /// otherwise JsonConvert throws.
        /// </summary>
        public static List<HashObject> ToHashObjectList(this object entity, bool includeNull = false)
        {
            return JsonConvert.DeserializeObject<List<HashObject>>(entity.ToJsonString(null, false, false, true));
        }
    }
}
