/*
 * Serializable list of key and boolean pairs. AddItems appends a new BinderLimit on every call, so
 * a repeated key produces a second entry.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Pages
{
    [Serializable]
    public class BinderLimit
    {
        public string Key { get; set; }

        public bool Value { get; set; }
    }

    [Serializable]
    public class BinderLimitList : List<BinderLimit>
    {
        public BinderLimitList() : base()
        {

        }

        public void AddItems(string key, bool value)
        {
            this.Add(new BinderLimit { Key = key, Value = value });
        }


    }
}
