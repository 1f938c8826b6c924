/*
 * Extension helpers on strings for concatenation, version padding, JSON deserialization, trimmed
 * and case-insensitive comparison, date parsing and formatting, integer parsing, hierarchical type
 * codes built from five-character segments, delimiter membership tests, and typed reads from
 * Dictionary<string, object>. Most date helpers share one approach: parse with DateTime.TryParse
 * in the current culture, format with the invariant culture, then parse again, which strips parts
 * such as the time of day. GetValue delegates to convertValue, which applies special rules for
 * booleans, integers, enums and DBNull and returns the caller's default on failure. GenNewTypeID
 * and GetTypeIdOfFive both treat a type code as a run of five-digit segments, GenNewTypeID
 * shifting the last one.
 */
#region 引入命名空间

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Galbenia.Common;
using System.Globalization;
using Galbenia.Web.Script;
using System.Collections.Specialized;

#endregion

namespace TelriDor
{
    /// <summary>
    /// String的扩展方法
    /// </summary>
    public static class StringExtensions
    {
        public static string Append(this string obj, params string[] formatArg)
        {
            // Null, empty or whitespace-only input is returned as is, with nothing appended;
            // "a".Append("b", "c") gives "abc".
            if (string.IsNullOrWhiteSpace(obj))
            {
                return obj;
            }
            if (formatArg == null || formatArg.Count() <= 0)
            {
                return obj;
            }
            StringBuilder builder = new StringBuilder();
            builder.Append(obj);
            // StringBuilder appends nothing for a null item, so nulls in formatArg are skipped
            // silently.
            foreach (var item in formatArg)
            {
                builder.Append(item);
            }
            return builder.ToString();
        }

        /// <summary>
        /// 判断字符串是否是版本格式，不足不补充
        /// </summary>
        /// <param name="obj">对象</param>
        /// <param name="maxLen"></param>
        /// <returns></returns>
        public static string ToVersion(this string obj, int maxLen)
        {
            //判断是否含有版本号
            var arr = obj.Split('.');
            if (arr.Length == maxLen)
            {
                return obj;
            }
            IList<string> list = new List<string>(arr);
            for (int i = arr.Length; i < maxLen; i++)
            {
                list.Add("0");
            }
            return string.Join(".", list);
        }

        /// <summary>
        /// The JSON text as an object (objects and arrays as JSON tokens).
        /// </summary>
        public static object ToObject(this string obj)
        {
            return JsonConvert.DeserializeObject(obj);
        }

        public static T ToObject<T>(this string obj, bool camelCase = false, bool indented = false)
        {
            // Settings are built per call, so options set here never carry over between calls.
            JsonSerializerSettings settings = new JsonSerializerSettings();
            if (camelCase)
            {
                settings.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
            }
            if (indented)
            {
                settings.Formatting = Formatting.Indented;
            }
            // Date strings in the JSON are read through this converter's fixed year-month-day
            // hour:minute:second pattern.
            IsoDateTimeConverter timeConverter = new IsoDateTimeConverter();
            timeConverter.DateTimeFormat = "yyyy-MM-dd HH:mm:ss";//ES-4970	调用订单详情中关于时间的字段【RefundDate】报错
            // DataTable targets get Json.NET's DataTableConverter, which reads a JSON array of row
            // objects into table rows.
            if (typeof(T) == typeof(DataTable))
            {
                DataTableConverter convert = new DataTableConverter();
                settings.Converters.Add(convert);
            }
            // Inserted at the front so the date converter is consulted before the DataTable
            // converter.
            settings.Converters.Insert(0, timeConverter);
            return JsonConvert.DeserializeObject<T>(obj, settings);
        }

        /// <summary>
        /// ES-4948	【SaaS版】后台订单查询条件，收货人，物流单号查询均无结果（该代码有BUG）
        /// 增加对象是否相等的判断
        /// </summary>
        /// <param name="v"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static bool ToLowerEquals(this string v, string v2)
        {
            // Two nulls count as equal and a single null as unequal; otherwise surrounding spaces
            // and case are ignored, so " Abc" equals "abc ".
            if (v == null && v2 == null)
            {
                return true;
            }
            if (v == null && v2 != null || v != null && v2 == null)
            {
                return false;
            }
            return v.Trim().ToLower() == v2.Trim().ToLower();
        }

        public static string ToEmptyTrim(this string v)
        {
            // Besides trimming, the result is lowercased: " AbC " gives "abc", and null gives "".
            if (v == null)
            {
                return string.Empty;
            }
            else
            {
                return v.Trim().ToLower();
            }

        }

        public static string ToValueOfDefault(this string v,string defaultValue)
        {
            // Whitespace-only text counts as missing, so "  " gives defaultValue.
            if (!string.IsNullOrWhiteSpace(v))
            {
                return v;
            }
            else
            {
                return defaultValue;
            }
        }

        public static IList<string> SplitRemoveEmpty(this string value, char separator)
        {
            // "a,,b," gives a list of "a" and "b"; input made only of separators gives an empty
            // list, and a null value throws.
            var arr = value.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            if (arr == null || arr.Count()<=0)
            {
                return new List<string>();
            }
            return arr.ToList();
        }

        public static bool IsNullOrEmpty(this string v)
        {
            return string.IsNullOrEmpty(v);
        }

        public static DateTime LongDatetime(this string obj, string formmat = "yyyy-MM-dd HH:mm:ss")
        {
            // Defaults to a pattern that keeps the time, so the time of day survives the round
            // trip through FormatDate.
            return FormatDate(obj, formmat);
        }
        /// <summary>
        /// 字符串转日期
        /// </summary>
        /// <param name="obj">需转换的字符串</param>
        /// <param name="format">日期格式</param>
        /// <returns>日期型</returns>
        public static DateTime FormatDate(this string obj, string format = "yyyy-MM-dd")
        {
            try
            {
                //解决Convert.ToDateTime()对于“年年年年-月月-日日”的格式，出现格式错误问题

                DateTime dstTime = DateTime.MinValue;
                // TryParse uses the current culture; unparseable or null input yields
                // DateTime.MinValue rather than an exception.
                if (DateTime.TryParse(obj, out dstTime))
                {
                    // The parsed value is rendered with the requested pattern and parsed back, so
                    // parts the pattern omits are dropped: with the default "yyyy-MM-dd", a value
                    // at 14:30 returns midnight of that day.
                    return Convert.ToDateTime(dstTime.ToString(format, CultureInfo.InvariantCulture));
                }
                else
                    return DateTime.MinValue;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        public static DateTime ConverterDate(this string obj, DateTime defaultValue)
        {
            //解决Convert.ToDateTime()对于“年年年年-月月-日日”的格式，出现格式错误问题
            try
            {
                DateTime dstTime = DateTime.MinValue;
                // Same round trip as FormatDate with a fixed date-only pattern, but failure
                // returns defaultValue instead of DateTime.MinValue.
                if (DateTime.TryParse(obj, out dstTime))
                {
                    return Convert.ToDateTime(dstTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                }
                else
                    return defaultValue;
            }
            catch
            {
                return defaultValue;
            }


        }
        /// <summary>
        /// 格式化日期(格式2000-00-00)
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns></returns>
        public static string FormatDateCN(this string obj)
        {
            // Null and whitespace-only input short-circuit to ""; other text that is not a date
            // also yields "" through FormatDateCN_DefaultEmpty.
            if (obj == null)
            {
                return string.Empty;
            }
            if (string.IsNullOrWhiteSpace(obj))
            {
                return string.Empty;
            }
            return obj.FormatDateCN_DefaultEmpty();
        }
        /// <summary>
        /// 返回当天的日期并附带当前的时间 年月日 时分秒
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static DateTime ToDayAppendNowTime(this string obj)
        {
            // Joins the parsed date with the current clock time; if obj is empty or not a date,
            // only the time text remains and Convert.ToDateTime takes today's date, so the result
            // is the current moment without milliseconds.
            return Convert.ToDateTime(obj.FormatDateCN() + " " + DateTime.Now.ToString("HH:mm:ss"));
        }

        /// <summary>
        /// 格式化日期(格式2000-00-00),如果为空赋值""。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string FormatDateCN_DefaultEmpty(this string obj)
        {
            try
            {
                DateTime dstTime = DateTime.MinValue;
                // Parsed dates become zero-padded year-month-day text in the invariant culture;
                // anything TryParse rejects yields an empty string.
                if (DateTime.TryParse(obj, out dstTime))
                {
                    return dstTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
                else
                    return string.Empty;

            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 进行类型转换
        /// </summary>
        /// <param name="obj">对象</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns></returns>
        public static int ConvertInt(this string obj, int defaultValue)
        {
            // Null, whitespace, "12a" and values outside the int range all give defaultValue,
            // while "007" gives 7.
            if (IsNullOrWhiteSpace(obj))
            {
                return defaultValue;
            }
            int beginInt;
            if (int.TryParse(obj, out beginInt))
            {
                return beginInt;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 判断字符串是否非空
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static bool IsNotNullOrEmpty(this String v)
        {
            // True for whitespace-only text such as "  ", unlike IsNotNullOrWhiteSpace.
            return !( v.IsNullOrEmpty() );
        }

        /// <summary>
        /// Dictionary<string, object>:获取对应key的值
        /// </summary>
        /// <param name="dirItems"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        static object convertValue<T>(Dictionary<string, object> dirItems, String key, T defaultValue)
        {
            object val = null;
            try
            {
                //step1.查找是否有key的存在
                if (!dirItems.TryGetValue(key, out val))
                {
                    return defaultValue;
                }
                //step2.在获取值不为null的情况下，对类型进行转换
                Type conversion = typeof(T);
                Type outType = conversion;
                // Database nulls stored in the dictionary are treated like missing values.
                if (val == DBNull.Value)
                {
                    return defaultValue;
                }
                // outType receives a type from ReflectionUtils.IsPrimitiveType and is used later
                // for the enum case; ty gates the primitive shortcuts that follow.
                bool ty = ReflectionUtils.IsPrimitiveType(conversion, out outType);
                if (val != null && ty)
                {
                    if (conversion == typeof(bool) && val.GetType() == typeof(string))
                    {
                        // Only the text "1" reads as true; "0", "true" and any other string give
                        // false.
                        return ( string )val == "1";
                    }
                    if (conversion == typeof(int) && val.GetType() == typeof(bool))
                    {
                        // Booleans map to 1 and 0 when an int is requested.
                        return Convert.ToBoolean(val) ? 1 : 0;
                    }

                    //string转int的情况： 如果字符串为空，则返回事前设定的默认值，如果字符串不为空则进行int.tryParse，如果转换失败，则返回默认值
                    if (conversion == typeof(int) && val.GetType() == typeof(string))
                    {
                        // Blank strings give defaultValue and "42" gives 42; text that
                        // int.TryParse rejects, such as "abc", falls through to Convert.ChangeType
                        // below, which throws, so the catch logs it and returns defaultValue.
                        if (string.IsNullOrWhiteSpace(val.ToString()))
                        {
                            return defaultValue;
                        }
                        int rsInt = 0;
                        if (int.TryParse(val.ToString(), out rsInt))
                        {
                            return rsInt;
                        }
                    }
                }
                // When IsPrimitiveType reports an enum type distinct from T and the stored value
                // is not already an enum, the raw value, e.g. the int 2, becomes that enum's
                // member with value 2.
                if (val != null && outType != conversion && outType.IsEnum && !val.GetType().IsEnum)
                {
                    return ( T )Enum.ToObject(outType, val);
                }
                // A null value cannot become a value type, so defaultValue is returned instead.
                if (val == null && outType.IsSubclassOf(typeof(ValueType)))
                {
                    return defaultValue;
                }

                // Remaining cases use Convert.ChangeType with the current culture; a null value
                // for a reference type such as string gives null.
                return ( T )Convert.ChangeType(val, typeof(T));
            }
            catch (Exception dx)
            {
                // Failures are logged with the key and value, then the method falls through to
                // return defaultValue.
                Galbenia.Logging.Log.Error(string.Format("StringExtensions.convertValue执行过程中异常,键值为:{0},值为：{1}", key, val), dx);
            }
            return defaultValue;
        }

        /// <summary>
        /// Dictionary<string, object>:获取对应key的值
        /// 统一的取数据方法，如Dictionary<string, object> 等类型int类型处理
        /// </summary>
        /// <param name="dirItems"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T GetValue<T>(this Dictionary<string, object> dirItems, String key, T defaultValue = default)
        {
            try
            {
                // convertValue returns object, so this unboxes or casts to T; a result that does
                // not fit T is caught and replaced with defaultValue.
                return ( T )convertValue(dirItems, key, defaultValue);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
        
        public static bool IsNullOrWhiteSpace(this string v)
        {
            return string.IsNullOrWhiteSpace(v);
        }

        public static bool IsNotNullOrWhiteSpace(this string v)
        {
            return !IsNullOrWhiteSpace(v);
        }

        public static string AsEmptyIfNull(this string v)
        {
            if (v != null)
            {
                return v;
            }
            return string.Empty;
        }

        public static string AsEmptyTrimIfNull(this string v)
        {
            if (v != null)
            {
                // Other text is trimmed without changing case, unlike ToEmptyTrim, which also
                // lowercases.
                return v.Trim();
            }
            return string.Empty;
        }

     

        /// <summary>
        /// 判断类型编码长度是否为5的倍数
        /// </summary>
        /// <param name="v">类型编码</param>
        /// <returns></returns>
        public static bool IsMultipleOfFive(this string v)
        {
            // Null, empty and whitespace-only codes fail; otherwise only the length is checked, so
            // 10 characters pass and 7 fail.
            if (string.IsNullOrWhiteSpace(v))
            {
                return false;
            }
            return v.Length % 5 == 0;
        }
        

        /// <summary>
        /// 生成新的的类型ID
        /// </summary>
        /// <param name="typeid">老类型ID</param>
        /// <param name="number">产生的数值(例如同级别序列的增减数量)</param>
        /// <param name="newTypeId">返回值</param>
        /// <returns>如果生成失败则类型ID为无效</returns>
        public static bool GenNewTypeID(this string typeid, int number, out string newTypeId)
        {
            // newTypeId stays empty whenever the method returns false.
            newTypeId = string.Empty;
            try
            {
                //必须为5的倍数
                if (!IsMultipleOfFive(typeid))
                {
                    return false;
                }
                //商品长度，计算方式，取后5位，进行数值计算

                int typeLength = typeid.Length;
                // A single-segment code is shifted as a whole: "00003" with number 2 gives
                // "00005".
                if (typeLength == 5)
                {
                    // Convert.ToInt32 throws on non-digit text, which the catch turns into false.
                    string tmpStr0 = (Convert.ToInt32(typeid) + number).ToString();
                    // A sum longer than five digits cannot fit the segment, so "99999" plus 1
                    // fails.
                    if (tmpStr0.Length > 5)
                    {
                        newTypeId = string.Empty;
                        return false;
                    }
                    newTypeId = tmpStr0.PadLeft(5, '0');
                }
                else
                {
                    // Longer codes keep everything but the last five characters as the parent
                    // prefix: "0000100003" with number 2 gives "0000100005".
                    string tmpStr = typeid.Substring(0, typeLength - 5);
                    string tmpStr2 = (Convert.ToInt32(typeid.Substring(typeLength - 5)) + number).ToString();
                    if (tmpStr2.Length > 5)
                    {
                        newTypeId = string.Empty;
                        return false;
                    }
                    newTypeId = string.Format("{0}{1}", tmpStr, tmpStr2.PadLeft(5, '0'));
                }
                return true;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// 格式化输出数字
        /// </summary>
        /// <param name="v">格式化字符串</param>
        /// <param name="formatArg">格式化参数</param>
        /// <returns>格式化后字符串</returns>
        public static string FormatString(this string v, params string[] formatArg)
        {
            // The string[] is passed as the object[] argument list, so "{0}-{1}".FormatString("a",
            // "b") gives "a-b"; fewer arguments than placeholders throw a FormatException.
            return string.Format(v, formatArg);
        }

        public static string FormatString(this string v, params object[] formatArg)
        {
            return string.Format(v, formatArg);
        }


        //商品修改商品类型链式结构
        public static string GetTypeIdOfFive(this string v)
        {
            //已经为null- 返回空
            if (v.IsNullOrEmpty())
            {
                // Null and empty codes give "" before the length rule is applied.
                return string.Empty;
            }
            //如果类型小于5，抛错
            if (v.Length < 5)
            {
                throw new ArgumentOutOfRangeException("v", "参数长度不符合规范");
            }

            // Returns the first segment, the top-level code: "0000100003" gives "00001".
            return v.Substring(0, 5);
        }

        /// <summary>
        /// 根据分隔符，判断是否存在
        /// </summary>
        /// <param name="v"></param>
        /// <param name="arrString"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static bool CheckExists(this string v, string arrString, char separator = ',')
        {
            // A blank list is rejected with an exception rather than returning false.
            if (arrString.IsNullOrWhiteSpace())
            {
                throw new ArgumentOutOfRangeException("arrString");
            }
            // Items are compared exactly, case-sensitively and without trimming, so "b" is not
            // found in "a, b" because the item there is " b".
            var arr = arrString.Split(separator);
            foreach (var item in arr)
            {
                if (v == item)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 转换查询参数
        /// </summary>
        /// <param name="basePageParams"></param>
        /// <param name="queryString"></param>
        /// <returns></returns>
        public static P ConvertToType<P>(IDictionary<string, object> basePageParams, NameValueCollection queryString)
        {
            //将Params数据对象，转换成查询参数对象
            try
            {
                IDictionary<string, object> aparams = basePageParams;
                JavaScriptSerializer serial = JavaScriptSerializer.CreateInstance();

                List<string> queryParamTmp = new List<string>();
                //放入post查询参数
                IHashObject hash = new HashObject();
                if (aparams != null)
                {
                    // Dictionary keys go in first and are remembered, so a query-string key with
                    // the same name is skipped and the dictionary value wins.
                    queryParamTmp.AddRange(basePageParams.Keys);
                    foreach(var key in queryParamTmp)
                    {
                        hash.Add(key, basePageParams[key]);
                    }
                }

                //重复的参数，QueryString会被Post覆盖
                if (queryString != null)
                {
                    foreach (var key in queryString.AllKeys)
                    {
                        if (queryParamTmp.Contains(key))
                        {
                            continue;
                        }
                        hash.Add(key, queryString[key]);
                    }
                }
                // The merged hash is mapped onto P by the serializer; any exception while merging
                // or mapping returns default(P), which is null for reference types.
                return serial.ConvertToType<P>(hash);
            }
            catch
            {
                return default(P);
            }
        }


        /// <summary>
        ///扩展方法判断:指定的v (拆分的值),是否为指定的字符串 以逗号作为分隔符 进行分割
        /// </summary>
        public static bool SplitContains(this String v, String findValue, char separator = ',')
        {
            // Matching is exact and case-sensitive, as in CheckExists, so
            // "a,b,c".SplitContains("b") is true; a null v throws.
            String[] args = v.Split(separator);
            if (args.Length == 0)
            {
                return false;
            }
            int rs = Array.IndexOf(args, findValue);
            return rs >= 0;
        }
        public static  bool ListContains(this String list, String val)
        {
            // Null or empty lists give false; the separator is fixed to a comma, so
            // "a,b".ListContains("b") is true.
            if (string.IsNullOrEmpty(list)) return false;
            return (Array.IndexOf(list.Split(','), val) >= 0);
        }


        /// <summary>
        /// 反序列化字符串
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static T ListDeserialize<T>(this String v)
        {
            // Uses default Json.NET settings, without the date and DataTable converters that
            // ToObject<T> adds.
            return JsonConvert.DeserializeObject<T>(v);
        }

        /// <summary>
        /// DBNull.Value for a null or empty string (a procedure's parameter left open), else the string
        /// </summary>
        public static object AsDBNull(this string value)
        {
            // Only null and "" map to DBNull.Value; whitespace-only text is passed through as is.
            return string.IsNullOrEmpty(value) ? (object)DBNull.Value : value;
        }
    }
}
