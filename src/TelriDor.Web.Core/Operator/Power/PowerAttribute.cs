/*
 * Names a permission through FullName and marks whether it is written into the page context. It
 * can be applied to classes, enums and enum members. GetFieldTexts collects the attributes on
 * every public field of an enum type once and caches them by the type's full name. GetField finds
 * the attribute for one enum value by matching the member name. BasePageLimitAction uses it to
 * describe each flag it stores.
 */
using System;
using System.Linq;
using TelriDor.Web.Core.Operator.Common;
using System.Collections;
using System.Reflection;

namespace TelriDor.Web.Core.Operator.Power
{
    /// <summary>
    /// 权限设置属性
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false)]
    public class PowerAttribute : Attribute
    {
        /// <summary>
        /// Set only on instances collected by GetFieldTexts, linking the attribute back to the
        /// member it came from.
        /// </summary>
        private FieldInfo _fieldIno;
        /// <summary>
        /// 是否支持上下文 是 true
        /// 否 false
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="isContextBind"></param>
        public PowerAttribute(string fullName, bool isContextBind = false)
        {
            this.FullName = fullName;
            this.IsContextBind = isContextBind;
        }

        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; private set; }

        /// <summary>
        /// 是否写入上下文
        /// </summary>
        public bool IsContextBind { get; private set; }

        /// <summary>
        /// 获取枚举类型
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static PowerAttribute[] GetFieldTexts(Type enumType)
        {
            // This is double-checked: a lock-free test first, then a second test under the lock,
            // so each enum type is scanned once.
            if (!cachedPoewrEnum.Contains(enumType.FullName))
            {
                lock (syncRoot)
                {
                    if (!cachedPoewrEnum.Contains(enumType.FullName))
                    {
                        // Public fields of an enum are its members; its instance value field
                        // carries no PowerAttribute and drops out.
                        FieldInfo[] fields = enumType.GetFields();
                        ArrayList alist = new ArrayList();
                        foreach (FieldInfo fd in fields)
                        {
                            object[] objs = fd.GetCustomAttributes(typeof(PowerAttribute), false);
                            if (objs.Length >= 1)
                            {
                                ((PowerAttribute)objs[0])._fieldIno = fd;
                                alist.Add(objs[0]);
                            }
                        }

                        cachedPoewrEnum.Add(enumType.FullName, (PowerAttribute[])alist.ToArray(typeof(PowerAttribute)));
                    }
                }
            }

            return (PowerAttribute[])cachedPoewrEnum[enumType.FullName];
        }

        /// <summary>
        /// 获取枚举项值
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static PowerAttribute GetField(object enumValue)
        {
            // The cached array is never null, so a miss ends in the loop returning null.
            var enumTypes = GetFieldTexts(enumValue.GetType());
            if (enumTypes == null)
            {
                return null;
            }
            foreach (PowerAttribute attr in enumTypes)
            {
                // Values are matched by name, so a flags combination such as "A, B" or an
                // undefined number matches no member and yields null.
                if (attr._fieldIno.Name == enumValue.ToString())
                {
                    return attr;
                }
            }
            return null;
        }

        /// <summary>
        /// A synchronized Hashtable keyed by type full name; syncRoot only guards the scan-and-add
        /// step.
        /// </summary>
        private static Hashtable cachedPoewrEnum = Hashtable.Synchronized(new Hashtable());
        private static readonly object syncRoot = new object();
    }
}
