/*
 * Attaches display text, an explanation and a rank to an enum type or to its fields, and provides
 * static helpers that read those descriptions back. GetFieldTexts is the core. On the first
 * request for an enum it collects the attribute instance of every described field, links each one
 * to its FieldInfo, and stores the array in a synchronized Hashtable keyed by the type's full
 * name. The other lookups call it and match on field name or display text. The FieldInfo-based
 * properties EnumValue and FieldName therefore work only on instances returned through that cache.
 */
using System;
using System.Collections;
using System.Reflection;
namespace TelriDor
{
    /// <summary>
    /// 枚举描述
    /// </summary>
    [AttributeUsage((AttributeTargets.Enum | AttributeTargets.Field))]
    public class EnumDescriptionAttribute : Attribute
    {
        #region 私有
        /// <summary>
        /// 显示文本
        /// </summary>
        private string _enumText = null;

        /// <summary>
        /// 排序号
        /// </summary>
        private int _enumRank = 0;

        /// <summary>
        /// 枚举说明
        /// </summary>
        private string _enumExplain = null;

        /// <summary>
        /// 枚举字段
        /// </summary>
        private FieldInfo _fieldIno;

        /// <summary>
        /// Maps an enum's full name to its array of described fields. Entries are added once and
        /// never removed, and the same array is handed out whenever the default order is requested.
        /// </summary>
        private static Hashtable cachedEnum = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Serializes the first build of an entry so two threads cannot both Add the same key,
        /// which Hashtable.Add would reject with an exception.
        /// </summary>
        private static readonly object syncRoot = new object();
        #endregion

        #region 构造
        /// <summary>
        /// Leaves text and explanation null and rank 0.
        /// </summary>
        public EnumDescriptionAttribute() : base()
        { }

        /// <summary>
        /// 枚举描述文本
        /// </summary>
        /// <param name="enumText">显示文本</param>
        /// <param name="enumRank">排序号,从小到大排序</param>
        /// <param name="enumExplain">枚举说明</param>
        public EnumDescriptionAttribute(string enumText, string enumExplain, int enumRank)
            : base()
        {
            // Every shorter constructor ends here. Text alone gives an empty explanation and rank
            // 5. Explanation with rank gives empty text. Text with explanation gives rank 0.
            _enumText = enumText;
            _enumRank = enumRank;
            _enumExplain = enumExplain;
        }

        /// <summary>
        /// 枚举描述文本
        /// </summary>
        /// <param name="enumText">显示文本</param>
        /// <param name="enumExplain">枚举说明</param>
        public EnumDescriptionAttribute(string enumText, string enumExplain)
            : this(enumText, enumExplain, 0)
        { }

        /// <summary>
        /// 枚举描述文本
        /// </summary>
        /// <param name="enumExplain">枚举说明</param>
        /// <param name="enumRank">排序号,从小到大排序</param>
        public EnumDescriptionAttribute(string enumExplain, int enumRank)
            : this("", enumExplain, enumRank)
        { }

        /// <summary>
        /// 枚举描述文本
        /// </summary>
        /// <param name="enumText">显示文本</param>
        public EnumDescriptionAttribute(string enumText)
            : this(enumText, "", 5)
        { }

        #endregion

        #region 属性
        /// <summary>
        /// 显示文本
        /// </summary>
        public string EnumText
        {
            get { return _enumText; }
        }

        /// <summary>
        /// 枚举说明
        /// </summary>
        public string EnumExplain
        {
            get { return _enumExplain; }
        }

        /// <summary>
        /// 排序号
        /// </summary>
        public int EnumRank
        {
            get { return _enumRank; }
        }

        /// <summary>
        /// 值
        /// </summary>
        public int EnumValue
        {
            // Unboxes the field's static value, so this works only for enums whose underlying type
            // is int; for other underlying types the cast throws InvalidCastException. _fieldIno
            // is set only inside GetFieldTexts.
            get { return (int)_fieldIno.GetValue(null); }
        }

        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName
        {
            get { return _fieldIno.Name; }
        }

        #endregion 属性

        #region 类方法
        /// <summary>
        /// 获取类型名称
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static string GetEnumText(Type enumType)
        {
            // Reads the attribute on the enum type itself, not on its fields, and returns empty
            // unless exactly one is present. This path does not use the cache.
            EnumDescriptionAttribute[] ary = (EnumDescriptionAttribute[])enumType.GetCustomAttributes(typeof(EnumDescriptionAttribute), false);
            if (ary.Length != 1)
            {
                return string.Empty;
            }
            return ary[0].EnumText;
        }

        /// <summary>
        /// 获取枚举值对应的名称
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetFieldText(object enumValue)
        {
            // Compares each field name with enumValue.ToString(), which is the member name for a
            // defined value. An undefined value prints as a number, matches no field, and yields
            // the empty result.
            EnumDescriptionAttribute[] enumTexts = EnumDescriptionAttribute.GetFieldTexts(enumValue.GetType(), EnumDescriptionSortType.Default);
            foreach (EnumDescriptionAttribute enumText in enumTexts)
            {
                if (enumText._fieldIno.Name == enumValue.ToString())
                {
                    return enumText.EnumText;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取枚举值对应的显示描述
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetFieldExplain(object enumValue)
        {
            // Same field-name match as GetFieldText, but returns the explanation instead of the
            // text.
            EnumDescriptionAttribute[] enumTexts = EnumDescriptionAttribute.GetFieldTexts(enumValue.GetType(), EnumDescriptionSortType.Default);
            foreach (EnumDescriptionAttribute enumText in enumTexts)
            {
                if (enumText._fieldIno.Name == enumValue.ToString())
                {
                    return enumText.EnumExplain;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 根据文本获取字段
        /// </summary>
        /// <param name="enumText"></param>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static EnumDescriptionAttribute GetField(string enumText, Type enumType)
        {
            // Compares display texts after trimming both sides, so " Open " finds a field
            // described as "Open". When texts repeat, the first match in field order wins.
            EnumDescriptionAttribute[] enumTexts = EnumDescriptionAttribute.GetFieldTexts(enumType);
            foreach (EnumDescriptionAttribute etype in enumTexts)
            {
                if (etype.EnumText.Trim() == enumText.Trim())
                {
                    return etype;
                }
            }

            return null;
        }

        /// <summary>
        /// 根据枚举值找对应的描述对象
        /// </summary>
        /// <param name="enumValue">枚举值</param>
        /// <returns>枚举描述</returns>
        public static EnumDescriptionAttribute GetField(object enumValue)
        {
            // Returns the whole attribute object, giving access to EnumValue, FieldName, text,
            // explanation and rank. Returns null when the value's name has no described field.
            EnumDescriptionAttribute[] enumTexts = EnumDescriptionAttribute.GetFieldTexts(enumValue.GetType());

            foreach (EnumDescriptionAttribute etype in enumTexts)
            {
                if (etype._fieldIno.Name == enumValue.ToString())
                {
                    return etype;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取所有的字段
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static EnumDescriptionAttribute[] GetFieldTexts(Type enumType)
        {
            // Default order is the order GetFields returned when the cache entry was built; no
            // sorting is done.
            return EnumDescriptionAttribute.GetFieldTexts(enumType, EnumDescriptionSortType.Default);
        }

        /// <summary>
        /// 获取所有的字段
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        /// <param name="sortType">排序类型:索引(与EnumDescription构造函数ex,text相反),显示文本,排序值</param>
        /// <returns>EnumDescription对应的对象集</returns>
        public static EnumDescriptionAttribute[] GetFieldTexts(Type enumType, EnumDescriptionSortType sortType)
        {
            EnumDescriptionAttribute[] enumTexts = null;
            // Double-checked build: the outer Contains skips the lock once the entry exists, and
            // the inner one stops a second thread from building it again.
            if (!cachedEnum.Contains(enumType.FullName))
            {
                lock (syncRoot)
                {
                    if (!cachedEnum.Contains(enumType.FullName))
                    {
                        // Enum members are public static fields, so every described member is
                        // found here; fields without the attribute are skipped.
                        FieldInfo[] fields = enumType.GetFields();
                        ArrayList arrtText = new ArrayList();
                        foreach (FieldInfo field in fields)
                        {
                            object[] ary = field.GetCustomAttributes(typeof(EnumDescriptionAttribute), false);
                            if (ary.Length >= 1)
                            {
                                ((EnumDescriptionAttribute)ary[0])._fieldIno = field;
                                // The instance returned by reflection is the one kept in the
                                // cache, so the _fieldIno set on it just above stays with the
                                // cached object.
                                arrtText.Add(ary[0]);
                            }
                        }
                        cachedEnum.Add(enumType.FullName,
                                       (EnumDescriptionAttribute[])
                                       arrtText.ToArray(typeof(EnumDescriptionAttribute)));
                    }
                }
            }
            enumTexts = (EnumDescriptionAttribute[])cachedEnum[enumType.FullName];
            // An enum with no described fields is cached as an empty array, then rejected with
            // NotSupportedException on this call and on every later one.
            if (enumTexts.Length == 0)
            {
                throw new NotSupportedException("枚举类型[" + enumType.Name + "]未定义属性EnumValueDescription");
            }

            // Sorting works on a copy, so the cached array keeps its default order for other
            // callers.
            if (sortType != EnumDescriptionSortType.Default)
                enumTexts = (EnumDescriptionAttribute[])enumTexts.Clone();
            // Exchange sort, ascending: for each position i, any later element that should come
            // first is swapped in. With ranks 3,1,2: at i=0 it swaps with 1, giving 1,3,2; at i=1
            // it swaps with 2, giving 1,2,3.
            for (int i = 0; i < enumTexts.Length; i++)
            {
                if (sortType == EnumDescriptionSortType.Default)
                    break;

                for (int j = i; j < enumTexts.Length; j++)
                {
                    bool isSort = false;
                    switch (sortType)
                    {
                        case EnumDescriptionSortType.DisplayText:
                            // string.Compare uses the current culture here, and a null text sorts
                            // before any non-null one.
                            if (string.Compare(enumTexts[i].EnumText, enumTexts[j].EnumText) > 0)
                                isSort = true;
                            break;

                        case EnumDescriptionSortType.Rank:
                            if (enumTexts[i].EnumRank > enumTexts[j].EnumRank)
                                isSort = true;
                            break;
                    }

                    if (isSort)
                    {
                        EnumDescriptionAttribute exchangeEnumText = enumTexts[i];
                        enumTexts[i] = enumTexts[j];
                        enumTexts[j] = exchangeEnumText;
                    }
                }
            }
            return enumTexts;
        }
        #endregion 类方法
    }
}
