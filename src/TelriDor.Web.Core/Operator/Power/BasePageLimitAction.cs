/*
 * Keeps a page's permission flags, keyed by enum value name. The setter describes each flag from
 * the PowerAttribute on its enum member and records flags marked for context binding in a second
 * dictionary. The getter answers false for any value never set. Subclasses supply their items
 * through GetLimitItem, which OperatorPage calls on construction.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Operator.Power
{
    /// <summary>
    /// BasePageLimitAction
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BasePageLimitAction<T> : IPageLimit
    {
        private System.Collections.Generic.IDictionary<string, LimitItem> powerItems;
        private IDictionary<string, bool> contextBindItems;

        /// <summary>
        /// 获取所有权限项
        /// </summary>
        /// <returns></returns>
        public virtual List<LimitItem> GetLimitItem()
        {
            // By default a page declares no items.
            return new List<LimitItem>();
        }

        /// <summary>
        /// BasePageLimitAction构造函数
        /// </summary>
        public BasePageLimitAction()
        {
            this.powerItems = new Dictionary<string, LimitItem>();
            this.contextBindItems = new Dictionary<string, bool>();
        }

        /// <summary>
        /// 是否启用该权限项
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool this[Enum e]
        {
            get
            {
                LimitItem item;
                // Items are keyed by ToString, so an unregistered value reads as false.
                if ((this.powerItems.TryGetValue(e.ToString(), out item)))
                {
                    return item.Value;
                }

                return false;
            }
            set
            {
                // An enum member without a PowerAttribute gives null here, and the next line then
                // throws.
                PowerAttribute attr = PowerAttribute.GetField(e);
                LimitItem item = new LimitItem();
                item.ParamName = attr.FullName;
                item.ParamKey = e.ToString();
                item.IsBindContext = attr.IsContextBind;
                item.Value = value;
                // Add throws on a repeated key, so each flag can be assigned only once per
                // instance.
                this.powerItems.Add(e.ToString(), item);
                if (attr.IsContextBind)
                    this.contextBindItems.Add(e.ToString(), value);
            }
        }
    }
}
