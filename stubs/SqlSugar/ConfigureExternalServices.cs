// Stand-in replacement for the SqlSugar library: hooks that adjust the table and column mapping.
using System;
using System.Reflection;

namespace SqlSugar
{
    public class ConfigureExternalServices
    {
        public Action<PropertyInfo, EntityColumnInfo> EntityService { get; set; }
        public Action<Type, EntityInfo> EntityNameService { get; set; }
    }
}
