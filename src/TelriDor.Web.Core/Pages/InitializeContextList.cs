/*
 * Holds named initialization values for a page, keyed by string, each flagged as meant for the
 * client context or not. AddContext throws an EnCodeException coded KeyExists on a duplicate key
 * and otherwise returns the list for chaining. GetContext returns null for an unknown key.
 * GetAllContext hands out the live dictionary, so changes made through it change the list.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Pages
{
    public class InitializeContextList
    {
        private IDictionary<string, InitializeContextItem> list = new Dictionary<string, InitializeContextItem>();

        public InitializeContextList()
        {
            list = new Dictionary<string, InitializeContextItem>();
        }

        public InitializeContextList AddContext(string key, object value, bool isClientContext = false)
        {
            if (list.ContainsKey(key))
            {
                throw new EnCodeException("KeyExists", "键值重复");
            }
            else
            {
                list.Add(key, new InitializeContextItem
                {
                    Key = key,
                    Value = value,
                    IsClientContext = isClientContext
                });
            }
            // the list itself, so that a page can chain its entries
            return this;
        }

        public InitializeContextItem GetContext(string key)
        {
            if (!list.ContainsKey(key))
            {
                return null;
            }
            return list[key];
        }

        public IDictionary<string, InitializeContextItem> GetAllContext()
        {
            return list;
        }
    }

    /// <summary>
    /// One stored entry: its key, its value, and whether it belongs to the client context.
    /// </summary>
    [Serializable]
    public class InitializeContextItem
    {
        public string Key { get; set; }

        public bool IsClientContext { get; set; }

        public object Value { get; set; }
    }
}
