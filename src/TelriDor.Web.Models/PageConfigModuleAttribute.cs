/*
 * Marks BillType enum fields with the page config IDs for a header, an upper grid and a lower
 * grid. The static GetFieldInfo reads those attributes from the enum type by reflection and caches
 * one BillTypeWithConfigModule per field name in a shared synchronized Hashtable. It then returns
 * the entry whose key matches billtype.ToString().
 */
using System;
using System.Collections;
using System.Reflection;

namespace TelriDor.Web.Models
{
    /// <summary>
    /// 页面配置主表
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PageConfigModuleAttribute : Attribute
    {
        public PageConfigModuleAttribute(int headerId, int gridUpId, int gridDownId)
        {
            this.HeaderId = headerId;
            this.GridUpId = gridUpId;
            this.GridDownId = gridDownId;
        }

        /// <summary>
        /// Two-argument form for bills without a lower grid; GridDownId becomes 0.
        /// </summary>
        public PageConfigModuleAttribute(int headerId, int gridUpId) : this(headerId, gridUpId, 0)
        {
        }

        /// <summary>
        /// 单据表头
        /// </summary>
        public int HeaderId { get; set; }

        /// <summary>
        /// 单据上面的表格
        /// </summary>
        public int GridUpId { get; set; }

        /// <summary>
        /// 单据下面的表格
        /// </summary>
        public int GridDownId { get; set; }

        #region 静态方法

        /// <summary>
        /// Shared across all callers and threads; keys are enum field-name strings and values are
        /// boxed BillTypeWithConfigModule structs.
        /// </summary>
        private static Hashtable cachedEnum = Hashtable.Synchronized(new Hashtable());
        private static readonly object syncRoot = new object();

        /// <summary>
        /// 获取枚举值头部
        /// </summary>
        /// <param name="billtype">枚举值</param>
        /// <returns></returns>
        public static BillTypeWithConfigModule GetFieldInfo(BillType billtype)
        {
            if (!cachedEnum.Contains(billtype))
            {
                // The lock makes concurrent scans run one at a time. Each scan writes the same
                // keys with the same values, so repeated scans leave the cache unchanged.
                lock (syncRoot)
                {
                    // Reads every public field declared by the enum's type, not just the field for
                    // billtype, so one scan fills entries for all members.
                    FieldInfo[] fields = billtype.GetType().GetFields();
                    foreach (var field in fields)
                    {
                        PageConfigModuleAttribute fieldInfo = field.GetCustomAttribute<PageConfigModuleAttribute>();
                        Int32 headerId = 0;
                        Int32 gridDnId = 0;
                        Int32 gridUpId = 0;

                        // A member without the attribute still gets an entry, with all three IDs
                        // at 0.
                        if (fieldInfo != null)
                        {
                            headerId = fieldInfo.HeaderId;
                            gridDnId = fieldInfo.GridDownId;
                            gridUpId = fieldInfo.GridUpId;
                        }

                        var fieldInfoModel = new BillTypeWithConfigModule
                        {
                            HeaderId = headerId,
                            GridDownId = gridDnId,
                            GridUpId = gridUpId,
                        };

                        // Indexer assignment overwrites any existing entry for the name instead of
                        // throwing on a duplicate key.
                        cachedEnum[field.Name] = fieldInfoModel;
                    }
                }
            }

            // Looks up by billtype.ToString(), which is the member name for a defined enum value,
            // matching the keys stored above.
            return (BillTypeWithConfigModule)cachedEnum[billtype.ToString()];
        }
        #endregion

        [Serializable]
        public struct BillTypeWithConfigModule
        {
            public int HeaderId
            {
                get;
                set;
            }
            public int GridUpId
            {
                get; set;
            }
            public int GridDownId
            {
                get; set;
            }
        }
    }
}
